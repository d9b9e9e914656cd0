/*
 * Tests the colour command of the scenes view. The first test reads scenes from a TestGateway, a
 * local gateway server that records each command it receives as bytes. It sets a colour for a
 * group item and for an ECG item and compares the bytes sent. The second test runs against a
 * gateway without template support, with the address bar off and then on. It checks which messages
 * appear and that nothing reaches the gateway.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Scenes;
using Xunit;

namespace Dalie64PlugIn.Tests
{
    public class ScenesViewTests
    {
        [Fact]
        public void ColourForAGroupAndAnEcgItem_RecallsSetsLevelAndColourAndStoresTheScene()
        {
            using (TestGateway gateway = new TestGateway())
            {
                TestSupport.OpenPlugIn(gateway.Device, dialog =>
                {
                    // With the address bar on, the plug-in uses the gateway address held in the
                    // device's parameters.
                    TestSupport.SwitchAddress(dialog);
                    // The read fills scene 1 with the items whose node texts are asserted at the
                    // end.
                    TestSupport.ClickTool(dialog, "Read from device");
                    ScenesView view = TestSupport.ShowView<ScenesView>(dialog);
                    TreeView tree = TestSupport.All<TreeView>(view).Single();
                    // Commands already sent, including those of the read, are left out of the
                    // comparison.
                    int before = gateway.Server.Commands.Count;

                    tree.SelectedNode = tree.Nodes[0].Nodes[0];
                    // The handler is set up before the click because the colour dialog is modal
                    // and blocks ClickTool until it is closed.
                    using (new ModalHandler(colour =>
                    {
                        TestSupport.Find<ComboBox>(colour, "cboxColorFunc").SelectedIndex = 2;
                        TestSupport.Find<TextBox>(colour, "txtVal1").Text = "10";
                        TestSupport.Find<TextBox>(colour, "txtVal2").Text = "20";
                        TestSupport.Find<TextBox>(colour, "txtVal3").Text = "30";
                        TestSupport.Find<TextBox>(colour, "txtVal4").Text = "40";
                        TestSupport.Find<Button>(colour, "btnOK").PerformClick();
                    }))
                    {
                        TestSupport.ClickTool(view, "Colour...");
                    }
                    tree.SelectedNode = tree.Nodes[0].Nodes[1];
                    using (new ModalHandler(colour =>
                    {
                        // For an ECG item the function list is disabled and only one value, 2700,
                        // is entered.
                        Assert.False(TestSupport.Find<ComboBox>(colour, "cboxColorFunc").Enabled);
                        TestSupport.Find<TextBox>(colour, "txtVal1").Text = "2700";
                        TestSupport.Find<Button>(colour, "btnOK").PerformClick();
                    }))
                    {
                        TestSupport.ClickTool(view, "Colour...");
                    }

                    // The node texts stay unchanged after the colour edits.
                    Assert.Equal(new[] { "Scene 1: Evening", "Group 4: 200", "ECG 1: 100" }, new[] { tree.Nodes[0], tree.Nodes[0].Nodes[0], tree.Nodes[0].Nodes[1] }.Select(node => node.Text));
                    // Four commands for the group item, then four for the ECG item, compared as
                    // hyphenated hex.
                    Assert.Equal(new[] { "07-00-00", "08-03-C8", "06-19-33-4C-66-03-02-00", "06-00-00", "07-00-00", "0B-00-64", "04-72-01-00-00-00-01-00", "06-00-00" },
                        gateway.Server.Commands.Skip(before).Select(command => BitConverter.ToString(command)));
                });
            }
        }

        [Fact]
        public void ColourWithoutTemplateSupportOrWithoutAddress_ShowsWhyNothingWasSet()
        {
            using (TestGateway gateway = new TestGateway(templates: false))
            {
                TestSupport.OpenPlugIn(gateway.Device, dialog =>
                {
                    // This test does not read from the gateway, so the scene item is added to the
                    // model directly.
                    Dalie64Controller.Instance.Scenes[2].Items.Add(new SceneItem { Item = Dalie64Controller.Instance.Groups[0], Value = 50 });
                    ScenesView view = TestSupport.ShowView<ScenesView>(dialog);
                    TreeView tree = TestSupport.All<TreeView>(view).Single();
                    tree.SelectedNode = tree.Nodes[2].Nodes[0];
                    // With the address bar off a Sync Error box follows the colour dialog; with it
                    // on, a Warning box follows.
                    foreach (bool addressOn in new[] { false, true })
                    {
                        TestSupport.SwitchAddress(dialog, addressOn);
                        using (ModalHandler windows = new ModalHandler(window =>
                        {
                            // The colour dialog is filled and confirmed; any other window is a
                            // message box and is simply closed.
                            if (window is BRATAZO.Dalie64PlugIn.Scenes.ColorDialog)
                            {
                                TestSupport.Find<TextBox>(window, "txtVal1").Text = "3000";
                                TestSupport.Find<Button>(window, "btnOK").PerformClick();
                            }
                            else
                            {
                                window.Close();
                            }
                        }))
                        {
                            TestSupport.ClickTool(view, "Colour...");
                            Assert.Equal(new[] { "Colour Control", addressOn ? "Warning" : "Sync Error" }, windows.Titles);
                        }
                    }
                    // Neither case sends a command.
                    Assert.Empty(gateway.Server.Commands);
                });
            }
        }
    }
}
