using System;
using System.Windows.Forms;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Base of the views the main window shows. Its progress calls drive the progress bar of the
    /// window it sits in.
    /// </summary>
    public class ContentView : UserControl, IProgressIndicator
    {
        private Bratazo.Diagnostics.Trace _trace;

        /// <summary>
        /// The host device the plug-in was opened for.
        /// </summary>
        public IDevice Device { get; set; }

        protected Bratazo.Diagnostics.Trace Trace
        {
            get
            {
                if (_trace == null)
                {
                    _trace = new Bratazo.Diagnostics.Trace("DALI", GetType().Name, true);
                }
                return _trace;
            }
        }

        /// <summary>
        /// Sets the localized texts of the view's controls; called when the view loads.
        /// </summary>
        protected virtual void SetTexts()
        {
        }

        /// <summary>
        /// Called when the view is shown and again after the model was reloaded.
        /// </summary>
        public virtual void ViewDidAppear()
        {
        }

        /// <summary>
        /// Called before the view is hidden, the model reloaded or the window closed.
        /// </summary>
        public virtual void ViewDidDisappear()
        {
        }

        public void ShowMessageBox(string title, string text)
        {
            MessageBox.Show(this, text, title);
        }

        /// <summary>
        /// Runs a transfer through a connection to the address set in the address bar; a
        /// failure is shown as sync error.
        /// </summary>
        public void TransferWithDevice(Action<IPDeviceConnection> transfer)
        {
            Dalie64Controller controller = Dalie64Controller.Instance;
            using (new WaitCursor())
            {
                try
                {
                    using (IPDeviceConnection connection = new IPDeviceConnection(controller.IPEnabled ? controller.IP : null, controller.Port, Handle, Device))
                    {
                        transfer(connection);
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("TransferWithDevice", e);
                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address") + Environment.NewLine + e.Message);
                }
                ResetProgressIndicator();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SetTexts();
        }

        public void SetProgressText(string text)
        {
            IProgressIndicator indicator = FindForm() as IProgressIndicator;
            if (indicator != null) indicator.SetProgressText(text);
        }

        public void SetProgressValue(int value)
        {
            IProgressIndicator indicator = FindForm() as IProgressIndicator;
            if (indicator != null) indicator.SetProgressValue(value);
        }

        public void ResetProgressIndicator()
        {
            IProgressIndicator indicator = FindForm() as IProgressIndicator;
            if (indicator != null) indicator.ResetProgressIndicator();
        }
    }
}
