using System.Globalization;

namespace BRATAZO.Dalie64PlugIn
{
    public static class Ets3Helper
    {
        /// <summary>
        /// Locale id of the language the host runs in: the user's UI language.
        /// </summary>
        public static int CurrentRunningEts3Language
        {
            get { return CultureInfo.CurrentUICulture.LCID; }
        }
    }
}
