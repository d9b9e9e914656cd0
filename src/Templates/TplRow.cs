/*
 * Shows one TplCmd as a single table row and lets the user edit it: a function list, a value
 * editor, hour and minute spinners, a fade-time list and seven weekday checkboxes. The constructor
 * fills the controls from the command while _IgnoreEvent holds back the handlers. After that, each
 * handler writes its control's value back into the same command object and raises OnValueChanged
 * with the row as sender. Clicks raise OnSelectionChanged, but Selected only recolours the row, so
 * the owner decides which row is selected. The fade-time list is rebuilt to match the kind of
 * function chosen.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    public class TplRow : UserControl, IDisposable
    {
        public delegate void ValueChangedListener(object TheSender);
        /// <summary>
        /// Raised after an edit has already been stored in the command; the sender is always this
        /// row, never the inner control.
        /// </summary>
        public event ValueChangedListener OnValueChanged;

        public delegate void SelectionChangedListener(object TheSender);
        /// <summary>
        /// Raised by clicks on the row, its layout panel and, when a command was given, the value
        /// editor.
        /// </summary>
        public event SelectionChangedListener OnSelectionChanged;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tblLayoutPanel;
        private System.Windows.Forms.CheckBox chkSunday;
        private System.Windows.Forms.CheckBox chkSaturday;
        private System.Windows.Forms.CheckBox chkFriday;
        private System.Windows.Forms.CheckBox chkThursday;
        private System.Windows.Forms.CheckBox chkWednesday;
        private System.Windows.Forms.CheckBox chkTuesday;
        private System.Windows.Forms.CheckBox chkMonday;
        private System.Windows.Forms.ComboBox cbFadeTime;
        private System.Windows.Forms.ComboBox cbFunc;
        private NumericTime udMinute;
        private NumericTime udHour;
        private ValueEditor valEditor;

        /// <summary>
        /// The command that this row edits in place; it is null for rows built with the
        /// parameterless constructor.
        /// </summary>
        private TplCmd _DataItem;
        /// <summary>
        /// TplRow_Load uses this to stack rows vertically at RowIndex times Height.
        /// </summary>
        private int _RowIndex;
        /// <summary>
        /// While true, handlers neither store values nor raise events; it is true during
        /// construction and while a fade list is being rebuilt.
        /// </summary>
        private bool _IgnoreEvent;
        private bool _Selected;

        #region Properties

        public int RowIndex {
            get { return _RowIndex; }
        }

        public TplCmd Command {
            get { return _DataItem; }
        }

        public bool Selected
        {
            get
            {
                return (_Selected);
            }
            set
            {
                // Repaints only when the value actually changes.
                if (value != _Selected)
                {
                    _Selected = value;
                    this.BackColor = value ? SystemColors.Highlight : SystemColors.Window;
                }
            }
        }

        #endregion Properties

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Initialization

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tblLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkSunday = new System.Windows.Forms.CheckBox();
            this.chkSaturday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkWednesday = new System.Windows.Forms.CheckBox();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.cbFunc = new System.Windows.Forms.ComboBox();
            this.cbFadeTime = new System.Windows.Forms.ComboBox();
            this.udMinute = new BRATAZO.Dalie64PlugIn.Templates.NumericTime(); 
            this.udHour = new BRATAZO.Dalie64PlugIn.Templates.NumericTime();
            this.valEditor = new BRATAZO.Dalie64PlugIn.Templates.ValueEditor();
            this.tblLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHour)).BeginInit();
            this.SuspendLayout();
            // 
            // tblLayoutPanel
            // 
            this.tblLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tblLayoutPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tblLayoutPanel.ColumnCount = 12;
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 48F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tblLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));

            this.tblLayoutPanel.Controls.Add(this.chkSunday, 11, 0);
            this.tblLayoutPanel.Controls.Add(this.chkSaturday, 10, 0);
            this.tblLayoutPanel.Controls.Add(this.chkFriday, 9, 0);
            this.tblLayoutPanel.Controls.Add(this.chkThursday, 8, 0);
            this.tblLayoutPanel.Controls.Add(this.chkWednesday, 7, 0);
            this.tblLayoutPanel.Controls.Add(this.chkTuesday, 6, 0);
            this.tblLayoutPanel.Controls.Add(this.chkMonday, 5, 0);
            this.tblLayoutPanel.Controls.Add(this.cbFunc, 0, 0);
            this.tblLayoutPanel.Controls.Add(this.cbFadeTime, 4, 0);
            this.tblLayoutPanel.Controls.Add(this.udMinute, 3, 0);
            this.tblLayoutPanel.Controls.Add(this.udHour, 2, 0);
            this.tblLayoutPanel.Controls.Add(this.valEditor, 1, 0);
            this.tblLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tblLayoutPanel.Name = "tblLayoutPanel";
            this.tblLayoutPanel.RowCount = 1;
            this.tblLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblLayoutPanel.Size = new System.Drawing.Size(751, 24);
            this.tblLayoutPanel.TabIndex = 0;
            this.tblLayoutPanel.Click += new System.EventHandler(TplRow_Click);
            // 
            // chkSunday
            // 
            this.chkSunday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkSunday.Location = new System.Drawing.Point(729, 4);
            this.chkSunday.Name = "chkSunday";
            this.chkSunday.Size = new System.Drawing.Size(13, 16);
            this.chkSunday.TabIndex = 0;
            this.chkSunday.UseVisualStyleBackColor = true;
            this.chkSunday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkSaturday
            // 
            this.chkSaturday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkSaturday.Location = new System.Drawing.Point(703, 4);
            this.chkSaturday.Name = "chkSaturday";
            this.chkSaturday.Size = new System.Drawing.Size(12, 16);
            this.chkSaturday.TabIndex = 1;
            this.chkSaturday.UseVisualStyleBackColor = true;
            this.chkSaturday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkFriday
            // 
            this.chkFriday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkFriday.Location = new System.Drawing.Point(679, 4);
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Size = new System.Drawing.Size(12, 16);
            this.chkFriday.TabIndex = 2;
            this.chkFriday.UseVisualStyleBackColor = true;
            this.chkFriday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkThursday
            // 
            this.chkThursday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkThursday.Location = new System.Drawing.Point(655, 4);
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Size = new System.Drawing.Size(12, 16);
            this.chkThursday.TabIndex = 3;
            this.chkThursday.UseVisualStyleBackColor = true;
            this.chkThursday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkWednesday
            // 
            this.chkWednesday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkWednesday.Location = new System.Drawing.Point(631, 4);
            this.chkWednesday.Name = "chkWednesday";
            this.chkWednesday.Size = new System.Drawing.Size(12, 16);
            this.chkWednesday.TabIndex = 4;
            this.chkWednesday.UseVisualStyleBackColor = true;
            this.chkWednesday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkTuesday
            // 
            this.chkTuesday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkTuesday.Location = new System.Drawing.Point(607, 4);
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Size = new System.Drawing.Size(12, 16);
            this.chkTuesday.TabIndex = 5;
            this.chkTuesday.UseVisualStyleBackColor = true;
            this.chkTuesday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // chkMonday
            // 
            this.chkMonday.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkMonday.Location = new System.Drawing.Point(583, 4);
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Size = new System.Drawing.Size(12, 16);
            this.chkMonday.TabIndex = 6;
            this.chkMonday.UseVisualStyleBackColor = true;
            this.chkMonday.CheckedChanged += new System.EventHandler(this.Weekday_CheckedChanged);
            // 
            // cbFunc
            // 
            this.cbFunc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFunc.FormattingEnabled = true;
            this.cbFunc.Location = new System.Drawing.Point(2, 2);
            this.cbFunc.Margin = new System.Windows.Forms.Padding(1);
            this.cbFunc.Name = "cbFunc";
            this.cbFunc.Size = new System.Drawing.Size(145, 21);
            this.cbFunc.TabIndex = 8;
            this.cbFunc.SelectedIndexChanged += new System.EventHandler(this.cbFunc_SelectedIndexChanged);
            // 
            // cbFadeTime
            // 
            this.cbFadeTime.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.cbFadeTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFadeTime.FormattingEnabled = true;
            this.cbFadeTime.Location = new System.Drawing.Point(518, 2);
            this.cbFadeTime.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.cbFadeTime.Name = "cbFadeTime";
            this.cbFadeTime.Size = new System.Drawing.Size(48, 21);
            this.cbFadeTime.TabIndex = 7;
            this.cbFadeTime.SelectedIndexChanged += new System.EventHandler(this.cbFadeTime_SelectedIndexChanged);
            // 
            // udMinute
            // 
            this.udMinute.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.udMinute.Location = new System.Drawing.Point(459, 2);
            this.udMinute.Margin = new System.Windows.Forms.Padding(1, 1, 3, 1);
            this.udMinute.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            this.udMinute.Name = "udMinute";
            this.udMinute.Size = new System.Drawing.Size(44, 20);
            this.udMinute.TabIndex = 16;
            this.udMinute.ValueChanged += new System.EventHandler(udMinute_ValueChanged);
            // 
            // udHour
            // 
            this.udHour.Anchor = ((AnchorStyles)(AnchorStyles.Right | AnchorStyles.Top));
            this.udHour.Location = new System.Drawing.Point(412, 2);
            this.udHour.Margin = new System.Windows.Forms.Padding(3, 1, 1, 1);
            this.udHour.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
            this.udHour.Name = "udHour";
            this.udHour.Size = new System.Drawing.Size(44, 20);
            this.udHour.TabIndex = 15;
            this.udHour.ValueChanged += new System.EventHandler(udHour_ValueChanged);
            // 
            // valEditor
            // 
            this.valEditor.BackColor = System.Drawing.Color.Transparent;
            this.valEditor.Location = new System.Drawing.Point(167, 1);
            this.valEditor.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.valEditor.Name = "valEditor";
            this.valEditor.Size = new System.Drawing.Size(195, 20);
            this.valEditor.TabIndex = 17;
            // 
            // TplRow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tblLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = "TplRow";
            this.Size = new System.Drawing.Size(751, 24);
            this.Load += new System.EventHandler(this.TplRow_Load);
            this.Click += new System.EventHandler(this.TplRow_Click);
            this.Resize += new System.EventHandler(TplRow_Resize);
            this.tblLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.udMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udHour)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code

        /// <summary>
        /// Passes no command and index -1, so no control gets a value loaded.
        /// </summary>
        public TplRow()
            : this(null, -1)
        {
        }

        /// <summary>
        /// Fills cbFunc first so the saved function can be selected by index, then copies every
        /// field of the command into its control.
        /// </summary>
        public TplRow(TplCmd TheData, int TheRowIndex)
        {
            _IgnoreEvent = true;
            _Selected = false;
            InitializeComponent();

            _DataItem = TheData;
            _RowIndex = TheRowIndex;

            string sDescription, sText;
            // Distinct, because an alias such as FadeInRed would list its value a second time.
            foreach (TplFunc func in Enum.GetValues(typeof(TplFunc)).Cast<TplFunc>().Distinct())
            {
                if (func != 0)
                {
                    sDescription = EnumHelper.GetDescription(func);
                    // Builds the text key from the description, so "Fade In" looks up FUNC_FADE_IN
                    // and falls back to the description itself.
                    sText = Bratazo.LocalizedText.Get("FUNC_" + sDescription.ToUpper().Replace(' ', '_'), sDescription);
                    cbFunc.Items.Add(sText);
                }
            }

            if (TheData != null)
            {
                cbFunc.SelectedIndex = (int)_DataItem.CmdFunc - 1;

                valEditor.Value = _DataItem.CmdValue;
                valEditor.OnValueChanged += new ValueEditor.ValueChangedListener(valEditor_OnValueChanged);
                valEditor.Click += new EventHandler(TplRow_Click);

                udHour.Value = _DataItem.CmdHour;
                udMinute.Value = _DataItem.CmdMinute;

                // SetMinValue and SetMaxValue take no fade time. Functions from FadeInRed upward
                // use the ColourFadeIn list, and lower ones use the ValueFadeIn list.
                if ((_DataItem.CmdFunc == TplFunc.SetMinValue) || (_DataItem.CmdFunc == TplFunc.SetMaxValue))
                {
                    cbFadeTime.Visible = false;
                }
                else if (_DataItem.CmdFunc >= TplFunc.FadeInRed)
                {
                    setCFadeInValues();
                    cbFadeTime.SelectedIndex = Utils.CEnum2Index(_DataItem.CmdFadeTime.CFadeTime);
                }
                else
                {
                    setVFadeInValues();
                    cbFadeTime.SelectedIndex = Utils.VEnum2Index(_DataItem.CmdFadeTime.VFadeTime);
                }

                // The weekday boxes sit in columns 5 to 11. Column 5+i is paired with the i-th
                // Weekdays value in enum order and checked when that flag is set in CmdWeekdays.
                int nPos = 5;
                foreach (Weekdays day in Enum.GetValues(typeof(Weekdays)))
                {
                    Control cbWDay = tblLayoutPanel.GetControlFromPosition(nPos++, 0);
                    if ((cbWDay != null) && (cbWDay is CheckBox))
                    {
                        (cbWDay as CheckBox).Checked = ((_DataItem.CmdWeekdays & day) != 0);
                    }
                }
            }
            // Handlers are switched on only now, so loading the controls above wrote nothing back.
            _IgnoreEvent = false;
        }

        #endregion Initialization

        /// <summary>
        /// Stores the new value in the command before notifying listeners.
        /// </summary>
        private void valEditor_OnValueChanged(object TheSender)
        {
            _DataItem.CmdValue = (TheSender as ValueEditor).Value;

            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }

        /// <summary>
        /// Builds a new row at the given index around _DataItem.Clone().
        /// </summary>
        public TplRow Clone(int NewIndex)
        {
            return new TplRow(_DataItem.Clone(), NewIndex);
        }

        #region Event Handling 

        /// <summary>
        /// Widens the row to the parent's client width and places it by index. With a height of 24,
        /// index 3 lands at y = 72.
        /// </summary>
        private void TplRow_Load(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                this.Width = this.Parent.ClientSize.Width;
                this.Location = new System.Drawing.Point(0, _RowIndex * this.Height);
            }
        }

        private void TplRow_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.LightGray, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Skipped during construction; otherwise it repaints and clears any text highlight in the
        /// function combo.
        /// </summary>
        private void TplRow_Resize(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                this.Refresh();
                cbFunc.SelectionLength = 0;
            }
        }

        private void TplRow_Click(object sender, EventArgs e)
        {
            if (OnSelectionChanged != null)
            {
                OnSelectionChanged(this);
            }
        }

        private void Weekday_CheckedChanged(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                TableLayoutPanelCellPosition pos = tblLayoutPanel.GetPositionFromControl(sender as Control);
                // Turns the column back into a flag bit. Column 7 gives 1 << 2 = 4, which assumes
                // the i-th Weekdays value is 1 << i.
                _DataItem.setWeekday((Weekdays)(1 << (pos.Column - 5)), (sender as CheckBox).Checked);
                dispatchValueChanged(sender);
            }
        }

        private void cbFunc_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                // Comparing the kind before and after tells whether the value editor must switch
                // its value type; colour functions reset it every time.
                bool wasValueFunc = (_DataItem.CmdFunc < TplFunc.FadeInRed);
                _DataItem.CmdFunc = (TplFunc)(cbFunc.SelectedIndex + 1);
                bool isValueFunc = (_DataItem.CmdFunc < TplFunc.FadeInRed);

                if ((wasValueFunc != isValueFunc) || (_DataItem.CmdFunc >= TplFunc.FadeInRed))
                {
                    valEditor.setValueType(_DataItem.CmdValue.ValType);
                }

                // Switching function rebuilds the fade list to match its kind. It shows the stored
                // fade time where the list has it, else its first entry, which is then stored.
                cbFadeTime.Visible = ((_DataItem.CmdFunc != TplFunc.SetMinValue) && (_DataItem.CmdFunc != TplFunc.SetMaxValue));
                if (cbFadeTime.Visible)
                {
                    if (isValueFunc)
                    {
                        setVFadeInValues();
                        cbFadeTime.SelectedIndex = Math.Max(0, Utils.VEnum2Index(_DataItem.CmdFadeTime.VFadeTime));
                    }
                    else
                    {
                        setCFadeInValues();
                        cbFadeTime.SelectedIndex = Math.Max(0, Utils.CEnum2Index(_DataItem.CmdFadeTime.CFadeTime));
                    }
                    // Called directly because SelectedIndex may stay the same, for example at 0,
                    // and then raise no event, which would leave the fade time unstored for the
                    // new kind.
                    cbFadeTime_SelectedIndexChanged(cbFadeTime, EventArgs.Empty);
                }
                cbFunc.SelectionLength = 0;

                dispatchValueChanged(sender);
            }
        }

        private void setCFadeInValues()
        {
            // Saves and restores the flag so a call made during construction keeps handlers
            // suppressed. Clearing and rebinding the list fires SelectedIndexChanged, which must
            // not write into the command.
            bool bIgnoreSaved = _IgnoreEvent;
            _IgnoreEvent = true;
            // The binding is removed before Items.Clear because WinForms does not allow Items to
            // change while a DataSource is set.
            cbFadeTime.DataSource = null;
            cbFadeTime.Items.Clear();
            cbFadeTime.DataSource = EnumHelper.ToList(typeof(ColourFadeIn));
            cbFadeTime.DisplayMember = "Value";
            cbFadeTime.ValueMember = "Key";
            _IgnoreEvent = bIgnoreSaved;
        }

        private void setVFadeInValues()
        {
            bool bIgnoreSaved = _IgnoreEvent;
            _IgnoreEvent = true;
            cbFadeTime.DataSource = null;
            cbFadeTime.Items.Clear();
            cbFadeTime.DataSource = EnumHelper.ToList(typeof(ValueFadeIn));
            cbFadeTime.DisplayMember = "Value";
            cbFadeTime.ValueMember = "Key";
            _IgnoreEvent = bIgnoreSaved;
        }

        private void cbFadeTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                // Maps the list index back to the fade enum of the current kind and stores it as a
                // byte.
                if (_DataItem.CmdFunc >= TplFunc.FadeInRed)
                {
                    _DataItem.setFadeTime((byte)Utils.Index2CEnum(cbFadeTime.SelectedIndex));
                }
                else
                {
                    _DataItem.setFadeTime((byte)Utils.Index2VEnum(cbFadeTime.SelectedIndex));
                }
                cbFadeTime.SelectionLength = 0;
                dispatchValueChanged(sender);
            }
        }

        private void udHour_ValueChanged(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                // The spinner limits hour to 0 to 23; minute is 0 to 50 in steps of 10, so both
                // fit in a byte.
                _DataItem.setHour((byte)udHour.Value);
                dispatchValueChanged(sender);
            }
        }

        private void udMinute_ValueChanged(object sender, EventArgs e)
        {
            if (!_IgnoreEvent)
            {
                _DataItem.setMinute((byte)udMinute.Value);
                dispatchValueChanged(sender);
            }
        }

        /// <summary>
        /// The sender argument is ignored; listeners always receive the row.
        /// </summary>
        private void dispatchValueChanged(Object sender)
        {
            if (OnValueChanged != null)
            {
                OnValueChanged(this);
            }
        }

        #endregion Event Handling
    }
}
