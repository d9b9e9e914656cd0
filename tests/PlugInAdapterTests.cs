/*
 * Tests UiPlugInAdapter, the object the host calls to open the plug-in for a device, to copy
 * settings from one device to others, to check a device and to accept associations. The window is
 * opened the way the host does it: SetObjects with one device, then ShowModal. ModalHandler
 * answers any message box that appears. The nested Report class records the texts of warnings
 * raised by the device check.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Templates;
using EIBA.Interop.EtecDOM;
using Xunit;
using ZALLANEX.DALIgatewayIP;

namespace Dalie64PlugIn.Tests
{
    public class PlugInAdapterTests
    {
        [Fact]
        public void ShowModal_OpensTheMainWindowWithTheTemplatesViewForTheDevice()
        {
            Device device = TestSupport.LoadDevice();
            TemplatesView view = null;

            // The view is captured while the window is open and inspected after it has closed.
            TestSupport.OpenPlugIn(device, dialog => view = TestSupport.Find<TemplatesView>(dialog, "TemplatesView"));

            Assert.Same(device, view.Device);
            // After closing, PlugInData holds Base64 of UTF-16 text that starts with the
            // controller's root element, so the model is saved as XML in that parameter.
            Assert.StartsWith("<Dalie64Controller>", System.Text.Encoding.Unicode.GetString(Convert.FromBase64String((string)TestSupport.Parameter(device, "PlugInData").Value)));
        }

        [Fact]
        public void SetObjectsAndShowModal_RefuseWhatTheHostMustNotPass()
        {
            UiPlugInAdapter adapter = new UiPlugInAdapter();

            // SetObjects accepts exactly one object, and that object must be a Device.
            Assert.Throws<ArgumentException>(() => adapter.SetObjects(2, new object[] { TestSupport.LoadDevice(), TestSupport.LoadDevice() }));
            Assert.Throws<ArgumentException>(() => adapter.SetObjects(1, new object[] { "not a device" }));
            // Without a device from SetObjects, ShowModal shows a box titled Error and then
            // throws. The handler closes the box so the call can return.
            using (ModalHandler modal = new ModalHandler())
            {
                Assert.Throws<InvalidOperationException>(() => adapter.ShowModal(IntPtr.Zero));
                Assert.Equal(new[] { "Error" }, modal.Titles);
            }
        }

        [Fact]
        public void TransferParameters_CopiesTheNonPageValuesOfTheMasterToEachTarget()
        {
            Device master = TestSupport.LoadDevice();
            Device first = TestSupport.LoadDevice();
            Device second = TestSupport.LoadDevice();
            // Settings is the page value: the test expects it to stay empty on every target while
            // ECG_02 and CurrentPort are copied.
            TestSupport.Parameter(master, "Settings").Value = "master page";
            TestSupport.Parameter(master, "ECG_02").Value = "Stairs";
            TestSupport.Parameter(master, "CurrentPort").Value = "5001";
            DomCollection<Device> targets = new DomCollection<Device> { first, second };

            new UiPlugInAdapter().TransferParameters(master, targets, null);

            foreach (Device target in targets)
            {
                Assert.Equal("Stairs", TestSupport.Parameter(target, "ECG_02").Value);
                Assert.Equal("5001", TestSupport.Parameter(target, "CurrentPort").Value);
                Assert.Equal("", TestSupport.Parameter(target, "Settings").Value);
            }
        }

        [Fact]
        public void CheckDevice_WarnsOnlyWhenNoCommunicationObjectHasAnAssociation()
        {
            // Three cases: a single object without an association, two objects of which one has an
            // association, and no objects at all. Only the first and the last are reported, so one
            // association anywhere is enough, and an empty device also warns.
            Device unassigned = new Device("unassigned");
            unassigned.Add(new DeviceCommunicationObject());
            Device assigned = new Device("assigned");
            DeviceCommunicationObject used = new DeviceCommunicationObject();
            // Creating an Association over used.Associations is what gives used an association in
            // this test.
            new Association((Associations)used.Associations);
            assigned.Add(new DeviceCommunicationObject());
            assigned.Add(used);
            Report report = new Report();
            UiPlugInAdapter adapter = new UiPlugInAdapter();

            adapter.CheckDevice(unassigned, report);
            adapter.CheckDevice(assigned, report);
            adapter.CheckDevice(new Device("empty"), report);

            Assert.Equal(new[] { "Device 'unassigned' has no group addresses assigned", "Device 'empty' has no group addresses assigned" }, report.Texts.ToArray());
        }

        [Fact]
        public void OnAddAssociation_IsRefusedWhileTheDialogIsClosed()
        {
            Association association = new Association(new Associations());
            UiPlugInAdapter other = new UiPlugInAdapter();
            // Starts non-null so that Assert.Null proves the call ran inside the open window and
            // did not throw.
            Exception whileOpen = new Exception("not run");

            // This adapter never opens a window of its own. It is refused before any window is
            // open and accepted while another adapter's window is open, so the check follows the
            // open dialog, not the adapter.
            COMException refused = Assert.Throws<COMException>(() => other.OnAddAssociation(association));
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog => whileOpen = Record.Exception(() => other.OnAddAssociation(association)));

            // 0x80070005 is the access-denied HRESULT.
            Assert.Equal(unchecked((int)0x80070005), refused.ErrorCode);
            Assert.Null(whileOpen);
        }

        /// <summary>
        /// Collects check texts in arrival order; any severity other than a warning fails the test
        /// inside ReportError.
        /// </summary>
        private class Report : ICheckReportError
        {
            public readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();

            public void ReportError(EtecCheckSeverity severity, string text, object source)
            {
                Assert.Equal(EtecCheckSeverity.ecsWarning, severity);
                Texts.Add(text);
            }
        }
    }
}
