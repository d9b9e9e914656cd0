// Stand-in for the DALI gateway device: not the device's firmware, only a plain program that
// keeps the gateway's properties as bytes (sized as DeviceConnection.ByteCount says), answers
// reads and stores writes on 127.0.0.1, and acts on the commands the plug-in sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

using BRATAZO.Dalie64PlugIn;
using PropertyType = BRATAZO.Dalie64PlugIn.DeviceConnection.PropertyType;

namespace Gateway
{
    public class GatewayServer : IDisposable
    {
        private readonly Dictionary<PropertyType, byte[]> _properties = new Dictionary<PropertyType, byte[]>();
        private readonly List<byte[]> _commands = new List<byte[]>();
        private readonly string _stateFile;
        private readonly TextWriter _log;
        private TcpListener _listener;

        /// <summary>
        /// Starts from the state file; without template support the firmware property gives
        /// version 1.0 instead of the file's.
        /// </summary>
        public GatewayServer(string stateFile, bool templates, TextWriter log)
        {
            _stateFile = stateFile;
            _log = log;
            foreach (PropertyType type in Enum.GetValues(typeof(PropertyType)))
            {
                _properties[type] = new byte[DeviceConnection.ByteCount(type)];
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(stateFile);
            foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                byte[] bytes = _properties[(PropertyType)Enum.Parse(typeof(PropertyType), element.GetAttribute("name"))];
                byte fill = byte.Parse(element.GetAttribute("fill"), NumberStyles.HexNumber);
                string[] hex = element.GetAttribute("hex").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = i < hex.Length ? byte.Parse(hex[i], NumberStyles.HexNumber) : fill;
                }
            }
            if (!templates)
            {
                _properties[PropertyType.PropertyTypeFirmware] = new byte[] { 1, 0 };
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1 at this port (0: a free one) and gives the port it took.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Thread thread = new Thread(Accept) { IsBackground = true };
            thread.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// A copy of a property's bytes as the gateway holds them now.
        /// </summary>
        public byte[] Property(PropertyType type)
        {
            lock (_properties) return (byte[])_properties[type].Clone();
        }

        /// <summary>
        /// Every command and extended command written, in order.
        /// </summary>
        public List<byte[]> Commands
        {
            get { lock (_properties) return _commands.ToList(); }
        }

        public void Dispose()
        {
            if (_listener != null) _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    Thread thread = new Thread(() => Serve(client)) { IsBackground = true };
                    thread.Start();
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
            catch (ObjectDisposedException)
            {
                // Stopped before the next accept began.
            }
        }

        /// <summary>
        /// The device side of IPDeviceConnection's framing: request operation, property id,
        /// count (UInt16), length (Int32) and data; reply status, length and data.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (BinaryReader reader = new BinaryReader(client.GetStream()))
            using (BinaryWriter writer = new BinaryWriter(client.GetStream()))
            {
                try
                {
                    while (true)
                    {
                        byte operation = reader.ReadByte();
                        PropertyType type = (PropertyType)reader.ReadByte();
                        ushort count = reader.ReadUInt16();
                        byte[] data = reader.ReadBytes(reader.ReadInt32());
                        byte[] reply;
                        byte status = 0;
                        lock (_properties)
                        {
                            if (!_properties.ContainsKey(type))
                            {
                                status = 1;
                                reply = Encoding.UTF8.GetBytes("unknown property " + (int)type);
                            }
                            else if (operation == IPDeviceConnection.REQUEST_READ)
                            {
                                reply = _properties[type];
                            }
                            else
                            {
                                Array.Copy(data, _properties[type], Math.Min(data.Length, _properties[type].Length));
                                if (type == PropertyType.PropertyTypeCommand || type == PropertyType.PropertyTypeExtCommand)
                                {
                                    _commands.Add(data);
                                }
                                if (type == PropertyType.PropertyTypeCommand)
                                {
                                    Execute(data[0]);
                                }
                                reply = new byte[0];
                            }
                        }
                        byte[] shown = operation == IPDeviceConnection.REQUEST_READ ? reply : data;
                        _log.WriteLine("{0} {1} count={2}: {3}", (char)operation, type, count,
                            shown.Length <= 8 ? BitConverter.ToString(shown) : shown.Length + " bytes");
                        writer.Write(status);
                        writer.Write(reply.Length);
                        writer.Write(reply);
                        writer.Flush();
                    }
                }
                catch (EndOfStreamException)
                {
                    // The plug-in closed the link.
                }
                catch (IOException)
                {
                    // The link broke.
                }
            }
        }

        /// <summary>
        /// Runs a command and reports it done (byte 0 is 0, byte 1 a count) in the command
        /// property. 0x18 applies the DeviceSwap pairs, 0x1A saves the state file; the scene and
        /// level commands are only recorded.
        /// </summary>
        private void Execute(byte command)
        {
            byte count = 0;
            if (command == 0x18)
            {
                count = SwapDevices();
            }
            else if (command == 0x1A)
            {
                Save();
            }
            _properties[PropertyType.PropertyTypeCommand] = new byte[] { 0x00, count, 0x00 };
        }

        /// <summary>
        /// Each pair i (target slot, group byte) other than FF FF moves the ECG of the target
        /// slot to slot i, by swapping the two entries of the sync table, and gives it the group
        /// (bit 7, the DT6 mark, left out).
        /// </summary>
        private byte SwapDevices()
        {
            byte[] swap = _properties[PropertyType.PropertyTypeDeviceSwap];
            byte[] sync = _properties[PropertyType.PropertyTypeEVG_Sync];
            byte count = 0;
            for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
            {
                int target = swap[2 * i];
                if (target == 0xFF && swap[2 * i + 1] == 0xFF) continue;
                byte type = sync[2 * i];
                sync[2 * i] = sync[2 * target];
                sync[2 * target] = type;
                sync[2 * target + 1] = sync[2 * i + 1];
                sync[2 * i + 1] = (byte)(swap[2 * i + 1] & 0x7F);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Writes every property as hex up to its trailing run of one byte value, which is kept
        /// as fill.
        /// </summary>
        private void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Gateway");
            doc.AppendChild(root);
            foreach (KeyValuePair<PropertyType, byte[]> property in _properties)
            {
                byte[] bytes = property.Value;
                byte fill = bytes[bytes.Length - 1];
                int length = bytes.Length;
                while (length > 0 && bytes[length - 1] == fill) length--;
                XmlElement element = doc.CreateElement("Property");
                element.SetAttribute("name", property.Key.ToString());
                element.SetAttribute("fill", fill.ToString("X2"));
                element.SetAttribute("hex", BitConverter.ToString(bytes, 0, length).Replace('-', ' '));
                root.AppendChild(element);
            }
            doc.Save(_stateFile);
        }
    }
}
