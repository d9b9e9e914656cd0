using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using EIBA.Interop.EtecDOM;
using Xunit;
using ZALLANEX.DALIgatewayIP;

// The plug-in keeps one controller for the whole process, and the windows share one display.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalie64PlugIn.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// A fresh copy of the device file shipped in stubs/EtecDOM.
        /// </summary>
        public static Device LoadDevice()
        {
            return Device.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.xml"));
        }

        public static DeviceParameter Parameter(Device device, string name)
        {
            return device.DeviceParameters.Cast<DeviceParameter>().Single(p => p.Name == name);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T) yield return (T)child;
                foreach (T inner in All<T>(child)) yield return inner;
            }
        }

        /// <summary>
        /// Opens the plug-in for the device as the host does; whileOpen runs in the main window,
        /// which is closed afterwards.
        /// </summary>
        public static void OpenPlugIn(Device device, Action<MainDialog> whileOpen)
        {
            UiPlugInAdapter adapter = new UiPlugInAdapter();
            adapter.SetObjects(1, new object[] { device });
            using (new ModalHandler(form => { whileOpen((MainDialog)form); form.Close(); }))
            {
                adapter.ShowModal(IntPtr.Zero);
            }
        }

        /// <summary>
        /// Switches the address bar on, so the plug-in uses the address in the device's
        /// parameters, or off.
        /// </summary>
        public static void SwitchAddress(MainDialog dialog, bool on = true)
        {
            All<CheckBox>(ToolBar(dialog)).Single().Checked = on;
        }

        /// <summary>
        /// Clicks a button of the toolbar that the window or view holds.
        /// </summary>
        public static void ClickTool(Control owner, string text)
        {
            ToolBar(owner).Items.Cast<ToolStripItem>().Single(item => item.Text == text).PerformClick();
        }

        private static ToolStrip ToolBar(Control owner)
        {
            return owner.Controls.OfType<ToolStrip>().Single(strip => !(strip is StatusStrip));
        }

        /// <summary>
        /// Selects the tab of the main window that holds the view, as a click on it does.
        /// </summary>
        public static T ShowView<T>(MainDialog dialog) where T : ContentView
        {
            TabControl tabs = All<TabControl>(dialog).Single();
            T view = All<T>(dialog).Single();
            tabs.SelectedTab = (TabPage)view.Parent;
            return view;
        }

        /// <summary>
        /// Opens the control's context menu with the message a right click sends, and clicks an
        /// item of it.
        /// </summary>
        public static void ClickMenu(Control source, string itemName)
        {
            const int WM_CONTEXTMENU = 0x7B;
            System.Drawing.Point point = source.PointToScreen(new System.Drawing.Point(5, 5));
            object[] message = { Message.Create(source.Handle, WM_CONTEXTMENU, source.Handle, (IntPtr)((point.Y << 16) | point.X)) };
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, message);
            source.ContextMenuStrip.Items[itemName].PerformClick();
            source.ContextMenuStrip.Close();
        }
    }

    /// <summary>
    /// The gateway stand-in on a free loopback port, started from a copy of its state file,
    /// and a device whose address parameters point at it.
    /// </summary>
    internal sealed class TestGateway : IDisposable
    {
        private readonly string _stateFile = Path.GetTempFileName();
        public readonly Gateway.GatewayServer Server;
        public readonly Device Device = TestSupport.LoadDevice();
        public readonly ushort Port;

        public TestGateway(bool templates = true)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.xml"), _stateFile, true);
            Server = new Gateway.GatewayServer(_stateFile, templates, TextWriter.Null);
            TestSupport.Parameter(Device, "CurrentIP").Value = "127.0.0.1";
            Port = (ushort)Server.Start(0);
            TestSupport.Parameter(Device, "CurrentPort").Value = Port.ToString();
        }

        public void Dispose()
        {
            Server.Dispose();
            File.Delete(_stateFile);
        }
    }

    /// <summary>
    /// Answers the modal windows that a call opens: the topmost one is handed to the handler
    /// while the call waits in its modal loop, once a turn of that loop has passed since it
    /// appeared (so it has been shown); the handler closes it. Windows already open when it is
    /// made are not its own. Titles keeps every title. While
    /// the handler runs, windows it opens are left to another ModalHandler. A failure in the
    /// handler closes the window and is thrown again on Dispose.
    /// </summary>
    internal sealed class ModalHandler : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        private readonly HashSet<Form> _seen = new HashSet<Form>();
        public readonly List<string> Titles = new List<string>();
        private bool _busy;
        private Exception _error;

        public ModalHandler() : this(form => form.Close())
        {
        }

        public ModalHandler(Action<Form> handler)
        {
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            _timer.Tick += delegate
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !before.Contains(f));
                if (_busy || top == null || top.Disposing || _seen.Add(top))
                {
                    return;
                }
                _busy = true;
                Titles.Add(top.Text);
                try
                {
                    handler(top);
                }
                catch (Exception e)
                {
                    _error = _error ?? e;
                    top.Close();
                }
                _busy = false;
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
            if (_error != null) throw new Exception("modal window handler failed", _error);
        }
    }
}
