using System.Reflection;

namespace BRATAZO.Dalie64PlugIn
{
    public partial class AboutBox : System.Windows.Forms.Form
    {
        public AboutBox()
        {
            InitializeComponent();
            // GetExecutingAssembly returns the assembly that holds this code, so the dialog
            // describes this plug-in and not the host application that loaded it.
            System.Reflection.Assembly assembly = Assembly.GetExecutingAssembly();
            labelVersion.Text = "Version: " + assembly.GetName().Version;
            object[] attrArray;
            attrArray = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            if (attrArray != null && attrArray.Length > 0) { labelCompany.Text = ((AssemblyCompanyAttribute)attrArray[0]).Company; }
            attrArray = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
            if (attrArray != null && attrArray.Length > 0) { labelName.Text = ((AssemblyTitleAttribute)attrArray[0]).Title; this.Text = ((AssemblyTitleAttribute)attrArray[0]).Title; }
            attrArray = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            if (attrArray != null && attrArray.Length > 0) { labelCopyRight.Text = "Copyright: " + ((AssemblyCopyrightAttribute)attrArray[0]).Copyright; }
        }

        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
