/*
 * Keeps an IPv4 address and a port in two side-by-side text boxes and in two fields behind them.
 * The properties write both the field and the box. Typing goes through each box's TextChanged
 * handler, which stores the value and raises the matching event only when the text parses and
 * differs from the stored value.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Edits an IPv4 address and a port. Only a complete address (four parts) or a valid port
    /// is taken; empty or malformed text changes nothing.
    /// </summary>
    public class IPEndpointControl : UserControl
    {
        private readonly TextBox _addressBox;
        private readonly TextBox _portBox;
        private IPAddress _ipAddress;
        private ushort _port;

        public event EventHandler IPAdressChanged;
        public event EventHandler PortChanged;

        public IPEndpointControl()
        {
            _addressBox = new TextBox();
            _addressBox.Location = new Point(0, 0);
            _addressBox.Size = new Size(105, 20);
            _addressBox.TextChanged += new EventHandler(AddressBox_TextChanged);
            _portBox = new TextBox();
            _portBox.Location = new Point(110, 0);
            _portBox.Size = new Size(50, 20);
            _portBox.TextChanged += new EventHandler(PortBox_TextChanged);
            Controls.Add(_addressBox);
            Controls.Add(_portBox);
            Size = new Size(162, 21);
        }

        public IPAddress IPAddress
        {
            get { return _ipAddress; }
            // The field is stored before the text, so the TextChanged handler fired by this
            // assignment finds an equal address and raises no event. Null gives an empty box,
            // which the handler ignores.
            set
            {
                _ipAddress = value;
                _addressBox.Text = value != null ? value.ToString() : string.Empty;
            }
        }

        public ushort Port
        {
            get { return _port; }
            set
            {
                _port = value;
                // Port 0 shows as an empty box. Empty text fails ushort.TryParse, so _port stays
                // 0.
                _portBox.Text = value != 0 ? value.ToString() : string.Empty;
            }
        }

        private void AddressBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ip;
            if (_addressBox.Text.Split('.').Length == 4 && IPAddress.TryParse(_addressBox.Text, out ip) && !ip.Equals(_ipAddress))
            {
                _ipAddress = ip;
                if (IPAdressChanged != null)
                {
                    IPAdressChanged(this, e);
                }
            }
        }

        private void PortBox_TextChanged(object sender, EventArgs e)
        {
            ushort port;
            if (ushort.TryParse(_portBox.Text, out port) && port != _port)
            {
                _port = port;
                if (PortChanged != null)
                {
                    PortChanged(this, e);
                }
            }
        }
    }
}
