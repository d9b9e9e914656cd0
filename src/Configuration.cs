/*
 * Lazily creates one shared instance for plug-in settings. Its DataPath names the folder where
 * import and export dialogs start.
 */
using System;

namespace BRATAZO.Dalie64PlugIn
{
    public class Configuration
    {
        private static Configuration _instance;

        private Configuration()
        {
        }

        public static Configuration Instance
        {
            get
            {
                if (_instance == null) _instance = new Configuration();
                return _instance;
            }
        }

        /// <summary>
        /// Folder the import and export dialogs start in.
        /// </summary>
        public string DataPath
        {
            // Looked up on every read and not cached; it is the current user's Documents folder.
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
        }
    }
}
