/*
 * Gives the full path of pluginSetup.exe in the folder the running application started from.
 */
using System.IO;
using System.Windows.Forms;

namespace FennoRix
{
    public static class Common
    {
        /// <summary>
        /// pluginSetup.exe beside the application.
        /// </summary>
        public static string PluginSetupPath
        {
            get { return Path.Combine(Application.StartupPath, "pluginSetup.exe"); }
        }
    }
}
