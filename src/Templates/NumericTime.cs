using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    /// <summary>
    /// An up-down box for hours and minutes, shown with two digits ("08").
    /// </summary>
    public class NumericTime : NumericUpDown
    {
        protected override void UpdateEditText()
        {
            base.UpdateEditText();
            string text = ((int)Value).ToString("00");
            if (Text != text)
            {
                ChangingText = true;
                Text = text;
            }
        }
    }
}
