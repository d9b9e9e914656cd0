using System.Windows.Forms;

using BRATAZO.Dalie64PlugIn;
using BRATAZO.Dalie64PlugIn.Comissioning;
using BRATAZO.Dalie64PlugIn.Templates;
using Xunit;

namespace Dalie64PlugIn.Tests
{
    public class ControlsTests
    {
        private static void Type(TextBox box, string text)
        {
            box.SelectionStart = box.Text.Length;
            box.SelectedText = text;
        }

        [Fact]
        public void ValueEditor_ClampsAndUndoesBadInput()
        {
            using (Form form = new Form())
            {
                ValueEditor editor = new ValueEditor();
                form.Controls.Add(editor);
                form.Show();
                TextBox first = TestSupport.Find<TextBox>(editor, "txtVal1");

                editor.Value = new TplValue { ValType = BRATAZO.Dalie64PlugIn.Templates.ValueType.ScaleValue, ScaleVal = 15 };
                Type(first, "0");
                Assert.Equal("100", first.Text);
                Assert.Equal(100, editor.Value.ScaleVal);
                editor.Value = new TplValue { ValType = BRATAZO.Dalie64PlugIn.Templates.ValueType.ScaleValue, ScaleVal = 15 };
                Type(first, "x");
                Assert.Equal("15", first.Text);
                Assert.Equal(15, editor.Value.ScaleVal);

                editor.Value = new TplValue { ValType = BRATAZO.Dalie64PlugIn.Templates.ValueType.XY_Value };
                first.Text = "";
                Type(first, "0.");
                Assert.Equal("0.", first.Text);
                Type(first, "5");
                Assert.Equal(0.5f, editor.Value.XYVal.X);
                Type(first, "9");
                Assert.Equal("0.59", first.Text);
                first.Text = "";
                Type(first, "2");
                Assert.Equal(1f, editor.Value.XYVal.X);
            }
        }

        [Fact]
        public void AboutBox_ShowsTheAssemblysTitleAndVersion()
        {
            TestSupport.OpenPlugIn(TestSupport.LoadDevice(), dialog =>
            {
                string title = null, version = null;
                using (new ModalHandler(about => { title = about.Text; version = TestSupport.Find<Label>(about, "labelVersion").Text; about.Close(); }))
                {
                    TestSupport.ClickTool(dialog, "About");
                }
                Assert.Equal("DALI gateway IP", title);
                Assert.Equal("Version: 1.0.0.0", version);
            });
        }

        [Fact]
        public void KeyCtrlDataGridView_CopiesTheWholeTextOfTheEditedCell()
        {
            using (Form form = new Form())
            {
                TestGrid grid = new TestGrid();
                grid.Columns.Add("name", "Name");
                grid.Rows.Add("Office lamp");
                form.Controls.Add(grid);
                form.Show();
                grid.CurrentCell = grid.Rows[0].Cells[0];
                grid.BeginEdit(false);
                Clipboard.SetText("before");

                Assert.True(grid.PressCtrlC());
                Assert.Equal("Office lamp", Clipboard.GetText());
            }
        }

        private class TestGrid : KeyCtrlDataGridView
        {
            public bool PressCtrlC()
            {
                Message msg = Message.Create(Handle, 0x100, (System.IntPtr)Keys.C, System.IntPtr.Zero);
                return ProcessCmdKey(ref msg, Keys.C | Keys.Control);
            }
        }
    }
}
