// Does the engineering host's part, and no more: loads a device from its device file, opens the
// plug-in for it, and saves the device file when the plug-in's window is closed.
using System;
using System.Windows.Forms;

using EIBA.Interop.EtecDOM;
using ZALLANEX.DALIgatewayIP;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "stubs/EtecDOM/device.xml";
            Device device = Device.Load(path);
            Application.EnableVisualStyles();
            UiPlugInAdapter adapter = new UiPlugInAdapter();
            adapter.SetObjects(1, new object[] { device });
            adapter.ShowModal(IntPtr.Zero);
            device.Save(path);
        }
    }
}
