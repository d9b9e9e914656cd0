/*
 * Edits one TplValue through up to four text boxes: one box for a scale or temperature value, two
 * for XY and four for RGBW. Assigning Value stores it and then fills the boxes. Each text change
 * is parsed back into the stored value by ValEditor_TextChanged, which clamps out-of-range input,
 * undoes input it cannot parse and notifies OnValueChanged subscribers with the control as sender.
 * setValueType switches the kind of value and reruns the Value setter to rebuild the layout.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    public partial class ValueEditor : UserControl
    {
        public ValueEditor()
        {
            InitializeComponent();
        }

        #region --- Delegates ---

        public delegate void ValueChangedListener(object TheSender);

        #endregion

        #region --- Events ---

        /// <summary>
        /// Backing delegate for OnValueChanged. It stays null until a subscriber is added, so every
        /// raise checks for null first.
        /// </summary>
        private ValueChangedListener _ValueChangedListener = null;
        public event ValueChangedListener OnValueChanged
        {
            add { _ValueChangedListener += value; }
            remove { _ValueChangedListener -= value; }
        }
        #endregion

        #region --- Properties ---
        private TplValue _Value;
        public TplValue Value
        {
            get { return _Value; }
            set 
            { 
                // Stored before the boxes are filled because each Text assignment below raises
                // TextChanged, and the handler must parse against the new value type.
                _Value = value;
                switch(value.ValType)
                {
                    default:
                        txtVal1.Text = string.Empty;
                        txtVal2.Text = string.Empty;
                        txtVal3.Text = string.Empty;
                        txtVal4.Text = string.Empty;
                        txtVal2.Visible = false;
                        txtVal3.Visible = false;
                        txtVal4.Visible = false;
                        break;
                    case ValueType.ScaleValue:
                        txtVal1.Text = value.ScaleVal.ToString();
                        // The single box spans two of the four 25 percent columns; the XY and RGBW
                        // cases set the span back to one.
                        tblValuePanel.SetColumnSpan(txtVal1, 2);
                        txtVal2.Visible = false;
                        txtVal3.Visible = false;
                        txtVal4.Visible = false;
                        break;
                    case ValueType.TemperaturValue:
                        txtVal1.Text = value.Temperatur.ToString();
                        tblValuePanel.SetColumnSpan(txtVal1, 2);
                        txtVal2.Visible = false;
                        txtVal3.Visible = false;
                        txtVal4.Visible = false;
                        break;
                    case ValueType.XY_Value:
                        txtVal1.Text = value.XYVal.X.ToString();
                        tblValuePanel.SetColumnSpan(txtVal1, 1);
                        txtVal2.Text = value.XYVal.Y.ToString();
                        txtVal2.Visible = true;
                        txtVal3.Visible = false;
                        txtVal4.Visible = false;
                        break;
                    case ValueType.RGBW_Value:
                        txtVal1.Text = value.RGBWVal.R.ToString();
                        tblValuePanel.SetColumnSpan(txtVal1, 1);
                        txtVal2.Text = value.RGBWVal.G.ToString();
                        txtVal3.Text = value.RGBWVal.B.ToString();
                        txtVal4.Text = value.RGBWVal.W.ToString();
                        txtVal2.Visible = true;
                        txtVal3.Visible = true;
                        txtVal4.Visible = true;
                        break;  
                }
            }
        }
        public void setValueType(ValueType TheType)
        {
            // Only a real change of kind rebuilds the boxes, and reassigning Value reruns the
            // setter's layout and text filling.
            if (_Value.ValType != TheType)
            {
                _Value.ValType = TheType;
                Value = _Value;
            }
        }
        #endregion

        #region --- Event Handling ---

        private void ValEditor_TextChanged(object sender, EventArgs e)
        {
            // Each case parses only the boxes that belong to the current value type, so for scale,
            // temperature and XY values, changes in unused boxes are ignored.
            switch(_Value.ValType)
            {
                case ValueType.ScaleValue :
                    if (sender == txtVal1)
                    {
                        if (byte.TryParse(txtVal1.Text, out _Value.ScaleVal))
                        {
                            // A byte parse accepts 0 to 255. For example, "250" is cut to 100,
                            // while "300" or an empty box fails and is undone. Rewriting the text
                            // raises this handler again with "100".
                            if (_Value.ScaleVal > 100)
                            {
                                _Value.ScaleVal = 100; 
                                txtVal1.Text = _Value.ScaleVal.ToString();
                            }
                            if(_ValueChangedListener != null) _ValueChangedListener(this);
                        }
                        else
                        {
                            // The undo changes the text and raises TextChanged again, so the
                            // restored text is parsed back into the value.
                            UndoEdit(txtVal1);
                        }
                    }
                    break;

                case ValueType.TemperaturValue :
                    if (sender == txtVal1)
                    {
                        // Any whole number from 0 to 65535 is accepted without clamping.
                        if(ushort.TryParse(txtVal1.Text, out _Value.Temperatur))
                        {
                            if(_ValueChangedListener != null) _ValueChangedListener(this);
                        }
                        else
                        {
                            UndoEdit(txtVal1);
                        }
                    }
                    break;

                case ValueType.XY_Value :
                    // Two textboxes with X / Y value
                    if (sender == txtVal1 || sender == txtVal2)
                    {
                        float fValue;
                        string strValue = (sender as TextBox).Text;
                        // Commas become dots and the text is parsed with the invariant culture, so
                        // "0,5" and "0.5" both give 0.5. Only values above 1.0 are clamped;
                        // negative numbers pass unchanged.
                        if(float.TryParse(strValue.Replace(',','.'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out  fValue))
                        {
                            if (fValue > 1.0) 
                            {
                                fValue = 1.0f;
                                (sender as TextBox).Text = fValue.ToString();
                            }
                            if (sender == txtVal1)
                            {
                                _Value.XYVal.X = fValue;
                            }
                            else
                            {
                                _Value.XYVal.Y = fValue;
                            }
                            if (_ValueChangedListener != null) _ValueChangedListener(this);
                        }
                        else if (strValue.Length > 0 && !Char.IsNumber(strValue,strValue.Length-1)
                            && strValue[strValue.Length-1] != '.' && strValue[strValue.Length - 1] != ',')
                        {
                            // Unparsable text is kept while it still ends in a digit, dot or
                            // comma, so partial input such as "," can still be completed. Text
                            // ending in any other character, for example "0.5x", is undone.
                            UndoEdit(sender as TextBox);
                        }
                    }
                    break;

                case ValueType.RGBW_Value :
                    byte value;
                    if (byte.TryParse((sender as TextBox).Text, out value))
                    {
                        // Every RGBW box takes 0 to 100, so for example "180" becomes 100, and the
                        // sender decides which channel is written.
                        if (value > 100) 
                        {
                            value = 100;
                            (sender as TextBox).Text = value.ToString();
                        }
                        if (sender == txtVal1) 
                        {
                            _Value.RGBWVal.R = value;
                        }
                        else if (sender == txtVal2) 
                        {
                            _Value.RGBWVal.G = value;
                        }
                        else if (sender == txtVal3) 
                        {
                            _Value.RGBWVal.B = value;
                        }
                        else if (sender == txtVal4) 
                        {
                            _Value.RGBWVal.W = value;
                        }
                        if (_ValueChangedListener != null) _ValueChangedListener(this);
                    }
                    else
                    {
                        UndoEdit(sender as TextBox);
                    }
                    break;
            }
        }

        private void UndoEdit(TextBox Sender)
        {
            if (Sender.CanUndo)
            {
                Sender.Undo();
                // Undo runs only when the box has an edit to revert. Clearing the buffer
                // afterwards keeps a later undo from bringing the rejected text back.
                Sender.ClearUndo();
            }
        }
        #endregion
    }
}
