/*
 * Hosts one device's views as tabs over a single shared model, the Dalie64Controller instance,
 * with a toolbar for the device address and transfers and a status bar for progress.
 * StartForThisDevice must run first: it resets and fills the model, builds the views, binds the
 * address editor to the model and shows the window modally. Only one view is active at a time.
 * Showing, tab switches, closing and each transfer call ViewDidDisappear on the old view before
 * ViewDidAppear on the new or same one. The window is its own IProgressIndicator, passed to the
 * controller's read and write calls.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// The plug-in's main window for one device: the views, the device address, reading from
    /// and writing to the device, and a progress bar the views drive.
    /// </summary>
    public class MainDialog : Form, IProgressIndicator
    {
        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly ToolStripDeviceAddress _address = new ToolStripDeviceAddress();
        private readonly ToolStripButton _readButton = new ToolStripButton();
        private readonly ToolStripButton _writeButton = new ToolStripButton();
        private readonly ToolStripButton _aboutButton = new ToolStripButton();
        private readonly TabControl _tabs = new TabControl();
        private readonly StatusStrip _statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel _progressText = new ToolStripStatusLabel();
        private readonly ToolStripProgressBar _progressBar = new ToolStripProgressBar();
        /// <summary>
        /// Device given to StartForThisDevice and handed to each view by AddView.
        /// </summary>
        private IDevice _device;

        public MainDialog()
        {
            Text = Bratazo.LocalizedText.Get("PLUGIN_TITLE", "DALI gateway IP");
            ClientSize = new Size(1100, 600);
            StartPosition = FormStartPosition.CenterParent;

            _address.AutoSize = false;
            _address.Size = new Size(190, 25);
            _readButton.Text = Bratazo.LocalizedText.Get("BUTTON_READDEVICE", "Read from device");
            _readButton.Click += new EventHandler(ReadButton_Click);
            _writeButton.Text = Bratazo.LocalizedText.Get("BUTTON_WRITEDEVICE", "Write to device");
            _writeButton.Click += new EventHandler(WriteButton_Click);
            _aboutButton.Text = Bratazo.LocalizedText.Get("BUTTON_ABOUT", "About");
            _aboutButton.Alignment = ToolStripItemAlignment.Right;
            _aboutButton.Click += new EventHandler(AboutButton_Click);
            _toolStrip.Items.AddRange(new ToolStripItem[] { _address, new ToolStripSeparator(), _readButton, _writeButton, _aboutButton });

            _tabs.Dock = DockStyle.Fill;
            _tabs.Deselecting += new TabControlCancelEventHandler(Tabs_Deselecting);
            _tabs.Selected += new TabControlEventHandler(Tabs_Selected);

            _progressText.Spring = true;
            _progressText.TextAlign = ContentAlignment.MiddleLeft;
            _progressBar.Size = new Size(200, 16);
            _statusStrip.Items.AddRange(new ToolStripItem[] { _progressText, _progressBar });

            Controls.Add(_tabs);
            Controls.Add(_toolStrip);
            Controls.Add(_statusStrip);
        }

        /// <summary>
        /// Relies on AddView having placed the view as the only control of its tab page.
        /// </summary>
        private ContentView CurrentView
        {
            get { return (ContentView)_tabs.SelectedTab.Controls[0]; }
        }

        /// <summary>
        /// Loads the model for this device (its host parameters, then the data the plug-in saved
        /// in it), shows the window modally and saves the model into the device when it closes.
        /// </summary>
        public void StartForThisDevice(IDevice device, IntPtr hWndOwner)
        {
            _device = device;
            Dalie64Controller controller = Dalie64Controller.Instance;
            // The controller is one shared instance, so it is cleared first. The host parameters
            // are loaded next, and the XML the plug-in saved, if any, is applied on top of them.
            controller.Clear();
            ETSParameter etsParameter = new ETSParameter(device);
            controller.Initialize(etsParameter);
            byte[] data = etsParameter.Data;
            if (data != null)
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the parser from fetching any external resource the saved
                // XML might refer to.
                doc.XmlResolver = null;
                // The saved bytes are decoded as UTF-16 little-endian text (Encoding.Unicode).
                doc.LoadXml(Encoding.Unicode.GetString(data));
                controller.Initialize(doc.DocumentElement);
            }
            // The views are made from the model just loaded.
            AddView(new Templates.TemplatesView(), Bratazo.LocalizedText.Get("MENU_VIEW_TEMPLATES", "Colour Control"));
            AddView(new Comissioning.CommissioningView(), Bratazo.LocalizedText.Get("MENU_VIEW_COMMISSIONING", "Commissioning"));
            AddView(new Scenes.ScenesView(), Bratazo.LocalizedText.Get("MENU_VIEW_SCENES", "Scenes"));

            // The editor is filled before the handlers are attached, so any change events these
            // assignments raise do not write back into the controller.
            _address.IPEnabled = controller.IPEnabled;
            _address.IPAddress = controller.IP;
            _address.Port = controller.Port;
            _address.IPEnabledChanged += delegate { controller.IPEnabled = _address.IPEnabled; };
            _address.IPAdressChanged += delegate { controller.IP = _address.IPAddress; };
            _address.PortChanged += delegate { controller.Port = _address.Port; };

            ShowDialog(Control.FromHandle(hWndOwner));
        }

        private void AddView(ContentView view, string title)
        {
            view.Device = _device;
            TabPage page = new TabPage(title);
            view.Dock = DockStyle.Fill;
            page.Controls.Add(view);
            _tabs.TabPages.Add(page);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The first tab is selected when the window appears, so its view is activated here.
            CurrentView.ViewDidAppear();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The view lets go of the model before the controller serializes it.
            CurrentView.ViewDidDisappear();
            Dalie64Controller.Instance.Serialize();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Deselecting fires while the old tab is still selected, so its view is taken from the
        /// event's page. Selected then fires with the new tab current, so CurrentView gives the new
        /// view.
        /// </summary>
        private void Tabs_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            ((ContentView)e.TabPage.Controls[0]).ViewDidDisappear();
        }

        private void Tabs_Selected(object sender, TabControlEventArgs e)
        {
            CurrentView.ViewDidAppear();
        }

        private void ReadButton_Click(object sender, EventArgs e)
        {
            // The dialog passes itself as the progress indicator the controller reports to.
            TransferWithDevice(delegate(DeviceConnection connection) { Dalie64Controller.Instance.ReadAll(connection, this); });
        }

        private void WriteButton_Click(object sender, EventArgs e)
        {
            TransferWithDevice(delegate(DeviceConnection connection) { Dalie64Controller.Instance.Write(connection, this); });
        }

        /// <summary>
        /// The current view lets go of the model before the transfer and shows it again after.
        /// </summary>
        private void TransferWithDevice(Action<DeviceConnection> transfer)
        {
            ContentView view = CurrentView;
            view.ViewDidDisappear();
            view.TransferWithDevice(transfer);
            view.ViewDidAppear();
        }

        private void AboutButton_Click(object sender, EventArgs e)
        {
            // The about box is disposed once its modal display ends.
            using (AboutBox about = new AboutBox())
            {
                about.ShowDialog(this);
            }
        }

        public void SetProgressText(string text)
        {
            _progressText.Text = text;
        }

        public void SetProgressValue(int value)
        {
            // ToolStripProgressBar throws for a value outside its range, so the value is clamped:
            // with the default range 0..100, 130 becomes 100 and -5 becomes 0.
            _progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, value));
        }

        public void ResetProgressIndicator()
        {
            _progressText.Text = string.Empty;
            _progressBar.Value = 0;
        }
    }
}
