using System.Linq;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Comissioning;
using Xunit;
using PropertyType = BRATAZO.Dalie64PlugIn.DeviceConnection.PropertyType;

namespace Dalie64PlugIn.Tests
{
    public class CommissioningViewTests
    {
        [Fact]
        public void CommissioningAppliesWhatSynchronizeFound()
        {
            using (TestGateway gateway = new TestGateway())
            {
                TestSupport.OpenPlugIn(gateway.Device, dialog =>
                {
                    Dalie64Controller c = Dalie64Controller.Instance;
                    TestSupport.SwitchAddress(dialog);
                    CommissioningView view = TestSupport.ShowView<CommissioningView>(dialog);
                    c.Groups[5].AddECG(c.ECGs[0]);

                    TestSupport.ClickTool(view, "Synchronize");
                    Assert.Equal(new[] { 0, 1, 2, 3 }, c.ECGs.Where(ecg => ecg.TargetDeviceECG != null).Select(ecg => ecg.Index));
                    Assert.Equal("planned: ECG 1, Group 4", TestSupport.All<DataGridView>(view).Single().Rows[0].Cells[5].Value);
                    TestSupport.ClickTool(view, "Commissioning");
                    Assert.Equal(new byte[] { 0x28, 5, 0x06, 16, 0x01, 32, 0x81, 32, 0xFF }, gateway.Server.Property(PropertyType.PropertyTypeEVG_Sync).Take(9));
                    TestSupport.ClickTool(view, "Synchronize");

                    Assert.DoesNotContain(c.ECGs, ecg => ecg.TargetDeviceECG != null);
                    Assert.Equal("ECG 1, Group 6", TestSupport.All<DataGridView>(view).Single().Rows[0].Cells[5].Value);
                });
            }
        }

        [Fact]
        public void DescriptionsTypedInTheGridGoToTheDeviceAndComeBack()
        {
            using (TestGateway gateway = new TestGateway())
            {
                TestSupport.OpenPlugIn(gateway.Device, dialog =>
                {
                    TestSupport.SwitchAddress(dialog);
                    CommissioningView view = TestSupport.ShowView<CommissioningView>(dialog);
                    DataGridView grid = TestSupport.All<DataGridView>(view).Single();
                    grid.Rows[1].Cells[2].Value = "Corridor";
                    grid.Rows[63].Cells[2].Value = "Garden";

                    TestSupport.ClickTool(view, "Write descriptions");
                    grid.Rows[1].Cells[2].Value = "";
                    grid.Rows[63].Cells[2].Value = "";
                    TestSupport.ClickTool(view, "Read descriptions");

                    Assert.Equal("Corridor", grid.Rows[1].Cells[2].Value);
                    Assert.Equal("Garden", grid.Rows[63].Cells[2].Value);
                    Assert.Equal("", grid.Rows[0].Cells[2].Value);
                });
            }
        }

        [Fact]
        public void TakingTheDeviceTypesAlsoTakesTheirGroups()
        {
            using (TestGateway gateway = new TestGateway())
            {
                TestSupport.OpenPlugIn(gateway.Device, dialog =>
                {
                    Dalie64Controller c = Dalie64Controller.Instance;
                    TestSupport.SwitchAddress(dialog);
                    CommissioningView view = TestSupport.ShowView<CommissioningView>(dialog);
                    using (ModalHandler questions = new ModalHandler(box => TestSupport.All<Button>(box).Single(button => button.Text == "Yes").PerformClick()))
                    {
                        TestSupport.ClickTool(view, "Take device types");
                        Assert.Equal(Enumerable.Repeat("Synchronization", 4), questions.Titles);
                    }

                    Assert.Equal(new[] { 0x28, 0x06, 0x01, 0x81 }, c.ECGs.Take(4).Select(ecg => ecg.ExtendedType));
                    Assert.Same(c.Groups[3], c.ECGs[0].Group);
                    Assert.Null(c.ECGs[2].Group);
                    Assert.Same(c.Groups[0], c.ECGs[3].Group);
                });
            }
        }
    }
}
