/*
 * Tests the templates view of the main window. Its areas are the TplRow controls that edit a
 * template's commands inside the TplContent panel, the mode and member trees of the selected
 * template, and file export and import. Row edits go through the rows' context menus with
 * TestSupport.ClickMenu. Each result is checked on the Tpl objects of Dalie64Controller.Instance,
 * so the rows and the model must stay in step. Private methods of the view and rows are reached
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Templates;
using Xunit;

namespace Dalie64PlugIn.Tests
{
    public class TemplatesViewTests
    {
        /// <summary>
        /// Sorted by RowIndex, so index 0 is the first row as laid out.
        /// </summary>
        private static TplRow[] Rows(Control content)
        {
            return content.Controls.OfType<TplRow>().OrderBy(row => row.RowIndex).ToArray();
        }

        [Fact]
        public void CommandsAreAddedInsertedCopiedRemovedAndSorted()
        {
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog =>
            {
                Control content = TestSupport.Find<Panel>(dialog, "TplContent");
                Tpl tpl = Dalie64Controller.Instance.Tpls[0];
                // Two commands are added from the panel's own menu; hours 20 and 8 tell them
                // apart.
                TestSupport.ClickMenu(content, "addCommandToolStripMenuItem");
                TestSupport.ClickMenu(content, "addCommandToolStripMenuItem");
                TestSupport.Find<NumericUpDown>(Rows(content)[0], "udHour").Value = 20;
                TestSupport.Find<NumericUpDown>(Rows(content)[1], "udHour").Value = 8;

                // Inserting at the second row puts a new command before it: 20, new, 8.
                TestSupport.ClickMenu(Rows(content)[1], "insertCommandToolStripMenuItem");

                // Copying row 0 appends a command with hour 20, which becomes the fourth row.
                TestSupport.ClickMenu(Rows(content)[0], "copyCommandToolStripMenuItem");
                TplRow copy = Rows(content)[3];
                // OnClick is not public, so it is invoked through reflection to select the copy
                // the way a click does.
                copy.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(copy, new object[] { EventArgs.Empty });
                Assert.True(copy.Selected);
                // Removing the inserted row leaves hours 20, 8, 20.
                TestSupport.ClickMenu(Rows(content)[1], "removeCommandToolStripMenuItem");
                Assert.Equal(new byte[] { 20, 8, 20 }, tpl.Commands.Select(cmd => cmd.CmdHour));
                // The copy is a separate command object, not a second reference to the first one.
                Assert.NotSame(tpl.Commands[0], tpl.Commands[2]);

                TplRow[] unsorted = Rows(content);
                // Sorting by time reorders the commands to 8, 20, 20 and rebuilds the rows. The
                // new rows follow the new order, and every old row is disposed.
                TestSupport.ClickMenu(Rows(content)[0], "sortByTimeToolStripMenuItem");
                Assert.Equal(new byte[] { 8, 20, 20 }, tpl.Commands.Select(cmd => cmd.CmdHour));
                Assert.Equal(tpl.Commands, Rows(content).Select(row => row.Command));
                Assert.All(unsorted, row => Assert.True(row.IsDisposed));
            });
        }

        [Fact]
        public void RowEditsReachTheCommand()
        {
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog =>
            {
                Control content = TestSupport.Find<Panel>(dialog, "TplContent");
                Tpl tpl = Dalie64Controller.Instance.Tpls[0];
                TestSupport.ClickMenu(content, "addCommandToolStripMenuItem");
                TplRow row = Rows(content).Single();
                List<object> senders = new List<object>();
                row.OnValueChanged += senders.Add;
                ComboBox function = TestSupport.Find<ComboBox>(row, "cbFunc");
                ComboBox fade = TestSupport.Find<ComboBox>(row, "cbFadeTime");
                // Six functions, the last being Colour RGBW.
                Assert.Equal(6, function.Items.Count);
                Assert.Equal("Colour RGBW", function.Items[5]);

                // The colour fade list has no 256 s (id 18): its first entry is shown and stored.
                fade.SelectedIndex = 18;
                function.SelectedIndex = 3;
                Assert.Equal(0, fade.SelectedIndex);
                Assert.Equal(ColourFadeIn.CFadeIn0, tpl.Commands.Single().CmdFadeTime.CFadeTime);
                // Fade index 5 survives the switch to Colour RGBW because the colour fade list has
                // an entry at that index.
                fade.SelectedIndex = 5;
                function.SelectedIndex = 5;
                Assert.Equal(5, fade.SelectedIndex);
                TestSupport.Find<TextBox>(row, "txtVal1").Text = "10";
                TestSupport.Find<TextBox>(row, "txtVal2").Text = "20";
                TestSupport.Find<TextBox>(row, "txtVal3").Text = "30";
                TestSupport.Find<TextBox>(row, "txtVal4").Text = "40";
                // Hour and minute are stored as set: 18 and 40.
                TestSupport.Find<NumericUpDown>(row, "udHour").Value = 18;
                TestSupport.Find<NumericUpDown>(row, "udMinute").Value = 40;
                // A new command starts with every weekday set. Clearing Monday and Sunday leaves
                // Tuesday through Saturday.
                TestSupport.Find<CheckBox>(row, "chkMonday").Checked = false;
                TestSupport.Find<CheckBox>(row, "chkSunday").Checked = false;
                // The last fade choice, index 3 of the colour list, is stored as CFadeIn3.
                fade.SelectedIndex = 3;

                TplCmd cmd = tpl.Commands.Single();
                Assert.Equal(TplFunc.ColourRGBW, cmd.CmdFunc);
                Assert.Equal("10;20;30;40", cmd.CmdValue.ToString());
                Assert.Equal(18, cmd.CmdHour);
                Assert.Equal(40, cmd.CmdMinute);
                Assert.Equal(Weekdays.Tuesday | Weekdays.Wednesday | Weekdays.Thursday | Weekdays.Friday | Weekdays.Saturday, cmd.CmdWeekdays);
                Assert.Equal(ColourFadeIn.CFadeIn3, cmd.CmdFadeTime.CFadeTime);
                // Row edits mark the template as changed.
                Assert.True(tpl.IsDirty);
                // Every OnValueChanged event passes the row itself as the sender.
                Assert.All(senders, sender => Assert.Same(row, sender));
            });
        }

        [Fact]
        public void ModeAndMembersOfTheSelectedTemplate()
        {
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog =>
            {
                Dalie64Controller c = Dalie64Controller.Instance;
                TreeView templates = TestSupport.Find<TreeView>(dialog, "treeViewTpl");
                TreeView items = TestSupport.Find<TreeView>(dialog, "treeViewItems");
                ComboBox mode = TestSupport.Find<ComboBox>(dialog, "cboxTplMode");
                // Setting Controlled turns Efx[1].Mode from 1 into 3, and Disabled sets it back to
                // 1.
                c.Efx[1].Mode = 1;
                // The second template under the root node.
                templates.SelectedNode = templates.Nodes[0].Nodes[1];

                mode.SelectedIndex = (int)TplMode.Controlled;
                Assert.Equal(TplMode.Controlled, c.Tpls[1].Mode);
                Assert.Equal(3, c.Efx[1].Mode);
                mode.SelectedIndex = (int)TplMode.Disabled;
                Assert.Equal(1, c.Efx[1].Mode);

                // Child 2 of the items tree is Groups[2] and child 16 is ECGs[0]. Members follow
                // the order in which they are checked, and unchecking removes only that member.
                items.Nodes[0].Nodes[2].Checked = true;
                items.Nodes[0].Nodes[16].Checked = true;
                Assert.Equal(new ControllerItem[] { c.Groups[2], c.ECGs[0] }, c.Tpls[1].Members);
                items.Nodes[0].Nodes[2].Checked = false;
                Assert.Equal(new ControllerItem[] { c.ECGs[0] }, c.Tpls[1].Members);
            });
        }

        [Fact]
        public void AllTemplatesGoToXmlAndOneToCsvAndBack()
        {
            // Temporary files made before the window opens and deleted after it closes.
            string xmlFile = Path.GetTempFileName();
            string csvFile = Path.GetTempFileName();
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog =>
            {
                TemplatesView view = TestSupport.Find<TemplatesView>(dialog, "TemplatesView");
                // The export and import methods are private and take a file path; call invokes one
                // by name.
                Action<string, string> call = (method, file) => typeof(TemplatesView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { file });
                Tpl tpl = Dalie64Controller.Instance.Tpls[0];
                tpl.Commands.Add(new TplCmd(0, TplFunc.ColourXY).setValue(0x0D, 0x50, 0x3A, 0x54).setFadeTime(5).setDayTime(0x42).setWeekdays(0x1F));
                tpl.Commands.Add(new TplCmd(0, TplFunc.SetValue).setValue(128).setFadeTime(18).setDayTime(0x93).setWeekdays(0x60));
                // Each command's XML is the reference for both round trips.
                string[] saved = tpl.Commands.Select(cmd => cmd.ToXml(new System.Xml.XmlDocument()).OuterXml).ToArray();

                // Export all, clear, import: the same two commands come back.
                call("ExportAllTemplates", xmlFile);
                tpl.Commands.Clear();
                call("ImportAllTemplates", xmlFile);
                Assert.Equal(saved, tpl.Commands.Select(cmd => cmd.ToXml(new System.Xml.XmlDocument()).OuterXml));

                // The CSV holds only the selected template, here Tpls[0].
                call("ExportTemplate", csvFile);
                // Two bad lines are appended: one with too few columns, and one whose last field
                // is not a valid value. The next assert expects both to be skipped.
                File.AppendAllText(csvFile, "3;ColourXY;not enough columns\n4;SetValue;50;;;;0;08;20;1x1\n");
                call("ImportTemplate", csvFile);
                // The import appends: the two existing commands are followed by the two read from
                // the file.
                Assert.Equal(saved.Concat(saved), tpl.Commands.Select(cmd => cmd.ToXml(new System.Xml.XmlDocument()).OuterXml));
                Assert.Equal(2, TestSupport.Find<Panel>(dialog, "TplContent").Controls.OfType<TplRow>().Count());

                // An unclosed root element makes the XML unreadable, and the .missing path does
                // not exist. Each import shows a Template Import Error box instead of throwing out
                // of the invoked method.
                File.WriteAllText(xmlFile, "<Templates>");
                using (ModalHandler messages = new ModalHandler())
                {
                    call("ImportAllTemplates", xmlFile);
                    call("ImportTemplate", xmlFile + ".missing");
                    Assert.Equal(new[] { "Template Import Error", "Template Import Error" }, messages.Titles);
                }
            });
            File.Delete(xmlFile);
            File.Delete(csvFile);
        }
    }
}
