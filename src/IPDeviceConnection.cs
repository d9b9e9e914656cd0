using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Talks to the gateway at ip:port over TCP. A request is the operation ('R' read, 'W'
    /// write), the property id, the element count (UInt16), the data length (Int32) and the
    /// data; the reply is a status byte (0 done), the data length and the data, or the error
    /// text when the status is not 0. Numbers are little-endian.
    /// </summary>
    public class IPDeviceConnection : DeviceConnection
    {
        public const byte REQUEST_READ = (byte)'R';
        public const byte REQUEST_WRITE = (byte)'W';
        private const int TIMEOUT_MS = 5000;

        private readonly IPAddress _ip;
        private readonly ushort _port;
        private TcpClient _client;
        private BinaryReader _reader;
        private BinaryWriter _writer;

        /// <summary>
        /// hWnd and device serve the host's own bus access, which this plug-in does not have:
        /// without an address (ip null) every call fails.
        /// </summary>
        public IPDeviceConnection(IPAddress ip, ushort port, IntPtr hWnd, IDevice device)
        {
            _ip = ip;
            _port = port;
        }

        public override void Connect()
        {
            if (_client != null) return;
            if (_ip == null)
            {
                throw new InvalidOperationException(Bratazo.LocalizedText.Get("MSG_NO_DEVICEADDRESS", "The device address is switched off: the gateway can only be reached over IP."));
            }
            TcpClient client = new TcpClient(_ip.AddressFamily);
            client.ReceiveTimeout = TIMEOUT_MS;
            client.SendTimeout = TIMEOUT_MS;
            try
            {
                IAsyncResult result = client.BeginConnect(_ip, _port, null, null);
                if (!result.AsyncWaitHandle.WaitOne(TIMEOUT_MS))
                {
                    throw new TimeoutException(string.Format("No answer from {0}:{1}", _ip, _port));
                }
                client.EndConnect(result);
            }
            catch
            {
                client.Close();
                throw;
            }
            _client = client;
            _reader = new BinaryReader(client.GetStream());
            _writer = new BinaryWriter(client.GetStream());
        }

        public override void Disconnect()
        {
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }

        public override byte[] ReadProperty(PropertyType type, ushort count, bool reconnect)
        {
            if (reconnect) Disconnect();
            return Request(REQUEST_READ, type, count, new byte[0]);
        }

        public override void WriteProperty(PropertyType type, byte[] data, ushort count)
        {
            Request(REQUEST_WRITE, type, count, data);
        }

        public override byte[] ReadFirmwareProperty()
        {
            return Request(REQUEST_READ, PropertyType.PropertyTypeFirmware, 1, new byte[0]);
        }

        private byte[] Request(byte operation, PropertyType type, ushort count, byte[] data)
        {
            Connect();
            try
            {
                _writer.Write(operation);
                _writer.Write((byte)type);
                _writer.Write(count);
                _writer.Write(data.Length);
                _writer.Write(data);
                _writer.Flush();
                byte status = _reader.ReadByte();
                byte[] reply = _reader.ReadBytes(_reader.ReadInt32());
                if (status != 0)
                {
                    throw new IOException(Encoding.UTF8.GetString(reply));
                }
                return reply;
            }
            catch
            {
                // A broken exchange leaves the stream out of step: the next call starts afresh.
                Disconnect();
                throw;
            }
        }
    }
}
