/*
 * A DataGridView subclass that takes over Ctrl+C while a cell is being edited. It copies the
 * editing control's whole text to the clipboard and marks the key as handled. Every other key, and
 * Ctrl+C outside edit mode, goes to the base handling.
 */
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn.Comissioning
{
    public class KeyCtrlDataGridView : DataGridView
    {
        private System.ComponentModel.IContainer components;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // STRG + C
            if (msg.Msg == 0x100 || msg.Msg == 0x104)
            {
                if (keyData == (Keys.C | Keys.Control) && IsCurrentCellInEditMode)
                {
                    Control editControl = this.EditingControl;
                    // Clipboard.SetText rejects an empty string, so an empty editor copies
                    // nothing. The key is still swallowed by the return below.
                    if (editControl != null && editControl.Text.Length > 0)
                    {
                        Clipboard.SetText(editControl.Text);
                    }
                    // Returning true ends command-key processing here, so the grid's own copy of
                    // selected cells does not run while a cell is being edited.
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
