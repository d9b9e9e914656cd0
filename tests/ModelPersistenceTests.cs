/*
 * Checks that edits made to the controller model in one opening of the plug-in come back in a
 * later opening for the same Device. It also checks that names and the gateway address are
 * exchanged with the device's parameters. Each opening goes through TestSupport.OpenPlugIn, whose
 * callback runs while the main window is shown and reads the process-wide
 * Dalie64Controller.Instance. Whatever the first callback changes must therefore be in the device
 * before the second callback checks it.
 */
using System.Linq;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Templates;
using EIBA.Interop.EtecDOM;
using Xunit;

namespace Dalie64PlugIn.Tests
{
    public class ModelPersistenceTests
    {
        [Fact]
        public void TheModelIsSavedIntoTheDeviceAndLoadedAtTheNextOpen()
        {
            // The same Device is handed to both openings, so the second opening reads what the
            // first one wrote into it.
            Device device = TestSupport.LoadDevice();
            TestSupport.OpenPlugIn(device, dialog =>
            {
                Dalie64Controller c = Dalie64Controller.Instance;
                ETSECG ecg = c.ECGs[3];
                Group group = c.Groups[2];
                ecg.Description = "Desk";
                group.Description = "Office";
                // Membership is read back later through the ECG's Group property, not through the
                // group.
                group.AddECG(ecg);
                ecg.DeviceECG = c.DeviceECGs[5];
                c.Scenes[1].Description = "Evening";
                c.Scenes[1].DimmTimeSpan = (TimeSpanEnum)4;
                // Scene items refer to model objects. After reloading they must resolve to the
                // reopened controller's own Group and ETSECG instances, which Assert.Same checks
                // below.
                c.Scenes[1].Items.Add(new SceneItem { Item = group, Value = 200 });
                c.Scenes[1].Items.Add(new SceneItem { Item = ecg, Value = 100 });
                c.Efx[0].Mode = 3;
                c.Efx[0].Steps.Add(new EffectStep { Item = group, ValuePercent = 50, TimeSpan = (TimeSpanEnum)250 });
                // A step holding an EffectDelay carries no value or time; only its type is checked
                // after reloading.
                c.Efx[0].Steps.Add(new EffectStep { Item = new EffectDelay() });
                c.Tpls[0].Mode = TplMode.Controlled;
                c.Tpls[0].Members.Add(group);
                c.Tpls[0].Members.Add(ecg);
                // The raw values 127 and 254, day time 0x94 and weekday mask 0x41 are expected
                // back as "50;100;0;0", 18:40 and Monday plus Sunday.
                c.Tpls[0].Commands.Add(new TplCmd(0, TplFunc.ColourRGBW).setValue(127, 254, 0, 0).setDayTime(0x94).setWeekdays(0x41));
            });

            TestSupport.OpenPlugIn(device, dialog =>
            {
                Dalie64Controller c = Dalie64Controller.Instance;
                Assert.Equal("Desk", c.ECGs[3].Description);
                // Assert.Same requires references to the controller's own objects, not equal
                // copies.
                Assert.Same(c.Groups[2], c.ECGs[3].Group);
                Assert.Same(c.DeviceECGs[5], c.ECGs[3].DeviceECG);
                Assert.Equal("Office", c.Groups[2].Description);
                Scene scene = c.Scenes[1];
                Assert.Equal("Evening", scene.Description);
                Assert.Equal((TimeSpanEnum)4, scene.DimmTimeSpan);
                Assert.Same(c.Groups[2], scene.Items[0].Item);
                Assert.Equal(200, scene.Items[0].Value);
                Assert.Same(c.ECGs[3], scene.Items[1].Item);
                Assert.Equal(100, scene.Items[1].Value);
                Effect effect = c.Efx[0];
                Assert.Equal(3, effect.Mode);
                Assert.Same(c.Groups[2], effect.Steps[0].Item);
                Assert.Equal(50, effect.Steps[0].ValuePercent);
                Assert.Equal((TimeSpanEnum)250, effect.Steps[0].TimeSpan);
                Assert.IsType<EffectDelay>(effect.Steps[1].Item);
                Tpl tpl = c.Tpls[0];
                Assert.Equal(TplMode.Controlled, tpl.Mode);
                // Member order is kept, so the group added first still comes before the ECG.
                Assert.Equal(new ControllerItem[] { c.Groups[2], c.ECGs[3] }, tpl.Members);
                TplCmd cmd = tpl.Commands.Single();
                Assert.Equal(TplFunc.ColourRGBW, cmd.CmdFunc);
                Assert.Equal("50;100;0;0", cmd.CmdValue.ToString());
                Assert.Equal(18, cmd.CmdHour);
                Assert.Equal(40, cmd.CmdMinute);
                Assert.Equal(Weekdays.Monday | Weekdays.Sunday, cmd.CmdWeekdays);
            });
        }

        [Fact]
        public void NamesComeFromTheHostParametersAndTheAddressBarWritesBack()
        {
            Device device = TestSupport.LoadDevice();
            // The parameters ECG_01 and Group_02 are expected as the names of ECGs[0] and
            // Groups[1]: one-based in the parameter name, zero-based in the collection.
            TestSupport.Parameter(device, "ECG_01").Value = "Reception";
            TestSupport.Parameter(device, "Group_02").Value = "Lobby";
            // Captured in the callback and checked after the window has closed.
            string ecgName = null, groupName = null;

            TestSupport.OpenPlugIn(device, dialog =>
            {
                ecgName = Dalie64Controller.Instance.ECGs[0].Name;
                groupName = Dalie64Controller.Instance.Groups[1].Name;
                // The endpoint control's text boxes in order: the address first, the port second.
                TextBox[] boxes = TestSupport.All<TextBox>(TestSupport.All<IPEndpointControl>(dialog).Single()).ToArray();
                boxes[0].Text = "10.0.0.7";
                boxes[1].Text = "5001";
                // After a valid address and port, three invalid edits follow: a truncated address,
                // an empty address and a non-numeric port. The asserts expect the last valid pair
                // to stay in the parameters.
                boxes[0].Text = "10.0.0";
                boxes[0].Text = "";
                boxes[1].Text = "port";
            });

            Assert.Equal("Reception", ecgName);
            Assert.Equal("Lobby", groupName);
            Assert.Equal("10.0.0.7", TestSupport.Parameter(device, "CurrentIP").Value);
            // Convert.ToString compares the port as text, whatever type the parameter value holds.
            Assert.Equal("5001", System.Convert.ToString(TestSupport.Parameter(device, "CurrentPort").Value));
        }
    }
}
