using System.Drawing;

namespace BRATAZO.Dalie64PlugIn.Properties
{
    /// <summary>
    /// The plug-in's images. The artwork is not part of this source: each is a blank placeholder
    /// of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap PlugIn_Title { get { return new Bitmap(132, 155); } }

        internal static Bitmap DaliControl_e64 { get { return new Bitmap(132, 155); } }

        internal static Bitmap import { get { return new Bitmap(16, 16); } }

        internal static Bitmap export { get { return new Bitmap(16, 16); } }
    }
}
