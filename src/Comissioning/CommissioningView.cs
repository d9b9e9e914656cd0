/*
 * Shows one grid row for each planned ECG of the controller singleton, with a toolbar whose
 * buttons run the controller's transfer and clearing calls. The device buttons go through
 * TransferWithDevice, which opens the connection and reports its own failures. After every button
 * the grid is rebuilt from the controller. Only the description column can be edited, and each
 * edit is written back to the ECG at the same row index, so rows must keep the order of ECGs. The
 * _filling flag keeps that write-back out of the rebuild.
 */
using System;
using System.Windows.Forms;

using Bratazo;

namespace BRATAZO.Dalie64PlugIn.Comissioning
{
    /// <summary>
    /// Lists the 64 ECGs as the host project plans them, with what Synchronize found in the
    /// device, and runs the commissioning calls of the controller. The descriptions are edited
    /// here: they are what WriteDescription and Commissioning send.
    /// </summary>
    public class CommissioningView : ContentView
    {
        /// <summary>
        /// Position of the description column in the order the columns are added below; it is the
        /// only editable column and the only one written back.
        /// </summary>
        private const int COLUMN_DESCRIPTION = 2;

        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly KeyCtrlDataGridView _grid = new KeyCtrlDataGridView();
        /// <summary>
        /// True while FillGrid adds rows, so any CellValueChanged raised by the fill is not taken
        /// as a user edit.
        /// </summary>
        private bool _filling;

        public CommissioningView()
        {
            Dalie64Controller c = Dalie64Controller.Instance;
            // The first five buttons need the gateway and run inside TransferWithDevice; the two
            // clearing buttons only change the model and need no connection.
            AddButton(LocalizedText.Get("BUTTON_SYNCHRONIZE", "Synchronize"), delegate { TransferWithDevice(connection => c.Synchronize(connection, this)); });
            AddButton(LocalizedText.Get("BUTTON_SYNCHRONIZEETS", "Take device types"), delegate { TransferWithDevice(connection => c.SynchronizeETS(connection, this)); });
            AddButton(LocalizedText.Get("BUTTON_COMMISSIONING", "Commissioning"), delegate { TransferWithDevice(connection => c.Commissioning(connection, this)); });
            AddButton(LocalizedText.Get("BUTTON_READDESCRIPTION", "Read descriptions"), delegate { TransferWithDevice(connection => c.ReadDescription(connection, this)); });
            AddButton(LocalizedText.Get("BUTTON_WRITEDESCRIPTION", "Write descriptions"), delegate { TransferWithDevice(connection => c.WriteDescription(connection, this)); });
            AddButton(LocalizedText.Get("BUTTON_CLEARTARGETS", "Clear targets"), delegate { c.ClearTargetECGs(); });
            AddButton(LocalizedText.Get("BUTTON_CLEARDUMMIES", "Clear dummies"), delegate { c.ClearDummies(); });

            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.Columns.Add("number", LocalizedText.Get("COLUMN_NUMBER", "No."));
            _grid.Columns.Add("name", LocalizedText.Get("COLUMN_NAME", "Name"));
            _grid.Columns.Add("description", LocalizedText.Get("COLUMN_DESCRIPTION", "Description"));
            _grid.Columns.Add("group", LocalizedText.Get("COLUMN_GROUP", "Group"));
            _grid.Columns.Add("type", LocalizedText.Get("COLUMN_TYPE", "Type"));
            _grid.Columns.Add("device", LocalizedText.Get("COLUMN_DEVICE", "In the device"));
            foreach (DataGridViewColumn column in _grid.Columns)
            {
                // Every column except description becomes read-only.
                column.ReadOnly = column.Index != COLUMN_DESCRIPTION;
            }
            _grid.CellValueChanged += new DataGridViewCellEventHandler(Grid_CellValueChanged);

            Controls.Add(_grid);
            Controls.Add(_toolStrip);
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Rebuilding here lets the grid catch up with changes made in other views or a
            // reloaded model.
            FillGrid();
        }

        /// <summary>
        /// Runs an action of the toolbar; the grid then shows the result, or what stayed after
        /// an error.
        /// </summary>
        private void AddButton(string text, Action action)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.Click += delegate
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The clearing calls have no handler of their own, so their errors are shown
                    // here with the button's text as the title.
                    ShowMessageBox(text, e.Message);
                }
                // Runs after success and after failure, so the grid shows whatever state the
                // action left.
                FillGrid();
            };
            _toolStrip.Items.Add(button);
        }

        private void FillGrid()
        {
            _filling = true;
            _grid.Rows.Clear();
            // Row i holds ECGs[i]; Grid_CellValueChanged finds the ECG by this row index.
            foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
            {
                string device = string.Empty;
                // A planned target slot takes precedence over the current device link, shown for
                // example as "planned: Lamp, Group 3".
                if (ecg.TargetDeviceECG != null)
                {
                    device = string.Format(LocalizedText.Get("COMMISSIONING_TARGET", "planned: {0}"), Describe(ecg.TargetDeviceECG));
                }
                else if (ecg.DeviceECG != null)
                {
                    device = Describe(ecg.DeviceECG);
                }
                _grid.Rows.Add(ecg.Number, ecg.Name, ecg.Description, ecg.GroupName, ecg.TypeString, device);
            }
            _filling = false;
        }

        private static string Describe(DeviceECG ecg)
        {
            // With GroupNumber 3 this gives "Lamp, Group 3"; an ECG without a group gives "Lamp,
            // Group -".
            string group = ecg.HasGroup ? (ecg.GroupNumber).ToString() : "-";
            return string.Format("{0}, {1} {2}", ecg.Name, LocalizedText.Get("GROUP", "Group"), group);
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the header row.
            if (!_filling && e.ColumnIndex == COLUMN_DESCRIPTION && e.RowIndex >= 0)
            {
                // Convert.ToString turns a cleared cell, whose value is null, into an empty
                // description.
                Dalie64Controller.Instance.ECGs[e.RowIndex].Description = Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
        }
    }
}
