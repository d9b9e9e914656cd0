/*
 * Hosts a check box and an IPEndpointControl side by side in a flow panel so they can sit in a
 * tool strip. The properties read and write those child controls directly. The children's change
 * events are re-raised as this item's own events with the tool strip item as sender, so
 * subscribers never deal with the inner controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using System.Net;

namespace BRATAZO.Dalie64PlugIn
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    public class ToolStripDeviceAddress : ToolStripControlHost
    {
        private FlowLayoutPanel _flPanel;
        private CheckBox _checkBox;
        private IPEndpointControl _ipControl;
        public ToolStripDeviceAddress() : base (new FlowLayoutPanel())
        {
            // The base constructor has already wrapped the new panel, and Control returns it, so
            // the children below are added to the hosted panel.
            _flPanel = (FlowLayoutPanel)Control;
            _flPanel.BackColor = Color.Transparent;
            _flPanel.Dock = DockStyle.Fill;
            _checkBox = new CheckBox();
            _checkBox.Size = new Size(15, 20);
            _checkBox.Checked = false;
            _checkBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            _flPanel.Controls.Add(_checkBox);
            _ipControl = new IPEndpointControl();
            _flPanel.Controls.Add(_ipControl);
            ToolTipText = Bratazo.LocalizedText.Get("TOOLSTRIP_ADDRESS_TOOLTIPTEXT", "Device Adress");
            _ipControl.IPAdressChanged += new EventHandler(IpControl_IPAdressChanged);
            _ipControl.PortChanged += new EventHandler(IpControl_PortChanged);
        }
        public event EventHandler IPAdressChanged;
        public event EventHandler PortChanged;
        public event EventHandler IPEnabledChanged;
        #region --- Eigenschaften ---
        public bool IPEnabled
        {
            get { return _checkBox.Checked; }
            set { _checkBox.Checked = value; }
        }

        public ushort Port
        {
            get { return _ipControl.Port; }
            set { _ipControl.Port = value; }
        }
        public IPAddress IPAddress
        {
            get { return _ipControl.IPAddress; }
            set { _ipControl.IPAddress = value; }
        }
        #endregion

        #region --- Event handling ---
        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Each forwarder checks for subscribers before raising and passes the original
            // EventArgs on unchanged.
            if (IPEnabledChanged != null)
            {
                IPEnabledChanged(this, e);
            }
        }

        private void IpControl_PortChanged(object sender, EventArgs e)
        {
            if (PortChanged != null)
            {
                PortChanged(this, e);
            }
        }

        private void IpControl_IPAdressChanged(object sender, EventArgs e)
        {
            if (IPAdressChanged != null)
            {
                IPAdressChanged(this, e);
            }
        }
        #endregion
    }
}
