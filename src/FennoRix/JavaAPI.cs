/*
 * Prepares a Java program's runtime so the Java Access Bridge can reach it. SetJresetting is the
 * entry point: CurrentJreSelection asks a helper console program for the window's JRE folder and
 * bitness, and starts the matching bridge. IsPathExist then checks that folder, and when files are
 * missing a CopyJavaFiles method copies bundled DLLs into it, records the path and bit in the
 * config files and shows setup steps. JavaWindowRun starts the bridge from the configured bitness
 * instead. javarunflag, IsJava64BitFlag and TAJREPath are static state shared by all these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;

namespace FennoRix
{
    public static class JavaAPI
    {
        [DllImport("user32.dll")]
        public static extern int FindWindow(string strclassName, string strWindowName);
        [DllImport("user32.dll")]
        static extern int GetWindowText(int hWnd, StringBuilder text, int count);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        
        /// <summary>
        /// The two nested classes bind the same Windows_run export from the 32 and 64 bit bridge
        /// DLLs. P/Invoke loads a DLL only on the first call, so only the library for the chosen
        /// bitness is loaded.
        /// </summary>
        private class AccessBridge32
        {
            [DllImport("WindowsAccessBridge.DLL", EntryPoint = "Windows_run")]
            public static extern void WindowsRun();
        }
        private class AccessBridge64
        {
            [DllImport("WindowsAccessBridge-64.DLL", EntryPoint = "Windows_run")]
            public static extern void WindowsRun();
        }

        /// <summary>
        /// List of 64 bit Jave Files
        /// </summary>
        public static string[] strFiles64 = { @"bin\ajrt.dll", @"bin\awt.dll", @"bin\decora_sse.dll", @"bin\fontmanager.dll", 
                                                  @"bin\hprof.dll", @"bin\instrument.dll", @"bin\jaccess.dll"};
        /// <summary>
        /// List of 32 bit Java Files
        /// </summary>
        public static string[] strFiles32 = { @"bin\ajrt.dll", @"bin\awt.dll", @"bin\decora_sse.dll", @"bin\fontmanager.dll",
                                                  @"bin\hprof.dll", @"bin\instrument.dll", @"bin\jaccess.dll"
                                                  };
        /// <summary>
        /// Relative folder under a JRE root that the copy methods and IsPathExist build paths from,
        /// for example "C:\X\" plus this gives "C:\X\jre6".
        /// </summary>
        public static string javafolders = "jre6";
        public static string _javaPath;
        /// <summary>
        /// Mixes "/" with the "\\" the callers append, which Windows file APIs accept as
        /// separators.
        /// </summary>
        public static string javaBinfolders = "jre6/bin";
        /// <summary>
        /// Guards both bridge start paths so Windows_run is called only once per process. Whichever
        /// of JavaWindowRun or CurrentJreSelection succeeds first sets it, and the other then skips
        /// the bridge call.
        /// </summary>
        public static bool javarunflag = false;
        /// <summary>
        /// Is Java running in 64 bit flag
        /// </summary>
        private static bool _isJava64BitFlag = false;
        /// <summary>
        /// Set from the config by JavaWindowRun and from the helper output by CurrentJreSelection;
        /// SetJresetting reads it to choose between the 32 and 64 bit file bundles.
        /// </summary>
        public static bool IsJava64BitFlag
        {
            get { return _isJava64BitFlag; }
            set { _isJava64BitFlag = value; }
        }
        /// <summary>
        ///  Reads from the configuration whether Java is 64 bit.
        /// </summary>
        public static bool GetjavaBitFlag()
        {
            try
            {
                // An empty string is the default when the key is absent. Only the exact text "64"
                // yields true; "32", "", other text or any exception from the config read all give
                // false.
                String value = Configuration.AAConfiguration.GetValue(Configuration.AAComponents.Main, "Preferences", "JavaBit", "");
                if (value.Equals("64")) return true;
                else return false;
            }
            catch { return false; }
        }
        /// <summary>
        /// Runs the Java access bridge (Windows_run()) method on all active Java Windows.
        /// </summary>
        public static void JavaWindowRun()
        {
            try
            {
                // If a bridge call throws, for example when the DLL can't be loaded, control jumps
                // to the empty catch before javarunflag is set, so a later call tries again.
                if (!javarunflag)
                {
                    if (GetjavaBitFlag())
                    {
                        System.Threading.Thread.Sleep(200);
                        AccessBridge64.WindowsRun();
                        System.Threading.Thread.Sleep(200);
                        AccessBridge64.WindowsRun();
                        // The flag is set only after both bridge calls return, so a failed start
                        // leaves the previous bitness in place.
                        IsJava64BitFlag = true;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(200);
                        AccessBridge32.WindowsRun();
                        System.Threading.Thread.Sleep(200);
                        AccessBridge32.WindowsRun();
                        IsJava64BitFlag = false;
                    }
                    javarunflag = true;
                }
            }
            catch { }
        }
        /// <summary>
        ///  Check Java Bin Path exist or not? 
        /// </summary>
        private static bool IsPathExist(string strPath)
        {
            // strPath must end with a separator, as CurrentJreSelection's result does. With
            // "C:\Java\jre\" this checks "C:\Java\jre\jre6/bin\java.exe" and then
            // "C:\Java\jre\bin\jaccess.jar"; both must exist for true.
            string topath = strPath + javaBinfolders + "\\java.exe";
            if (System.IO.File.Exists(topath))
            {
                topath = strPath + "bin\\jaccess.jar";
                if (System.IO.File.Exists(topath))
                {
                    return true;
                }
                else { return false; }
            }
            else { return false; }
        }
        /// <summary>
        /// Asks the Java console helper for the java path of the window and runs the matching access bridge
        /// </summary>
        private static void CurrentJreSelection(IntPtr value)
        {
            // With the DynamicJava setting off, nothing runs here, and TAJREPath and the bitness
            // keep whatever values they already had.
            if (SettingsSectionTypes.PublicSettings.Default.DynamicJava)
            {
                try
                {
                    if (System.IO.File.Exists(Application.StartupPath + "\\tajavarunconsole.exe"))
                    {
                        // The window handle is passed to the helper as its numeric text, and its
                        // standard output is expected to contain the path of a java.exe.
                        SubprocessResult s = Subprocess.RunProgram(Application.StartupPath + "\\tajavarunconsole.exe", value.ToString(), 1000);
                        if (s.Stdout.Length > 0)
                        {
                            // The text up to "java.exe" is cut off, its directory taken, and then
                            // that directory's parent, ending with a separator as IsPathExist needs.
                            // For example "C:\Java\jre\bin\java.exe" gives "C:\Java\jre\bin" and
                            // then "C:\Java\jre\". If the output lacks "java.exe", IndexOf returns
                            // -1 and Substring throws before the bitness or the bridge is touched;
                            // the catch below swallows that, and both keep their old values.
                            TAJREPath = System.IO.Path.GetDirectoryName(s.Stdout.Substring(0, s.Stdout.IndexOf("java.exe")));
                            TAJREPath = System.IO.Directory.GetParent(TAJREPath).ToString() + System.IO.Path.DirectorySeparatorChar;
                            // Any "64" anywhere in the output, path text included, selects the 64
                            // bit bridge. Unlike JavaWindowRun, the bitness is updated even when
                            // the bridge has already been started.
                            if (s.Stdout.Contains("64"))
                            {
                                IsJava64BitFlag = true;
                                if (!javarunflag)
                                {
                                    System.Threading.Thread.Sleep(200);
                                    AccessBridge64.WindowsRun();
                                    System.Threading.Thread.Sleep(200);
                                    AccessBridge64.WindowsRun();

                                    javarunflag = true;
                                }
                            }
                            else
                            {
                                IsJava64BitFlag = false;
                                if (!javarunflag)
                                {
                                    System.Threading.Thread.Sleep(200);
                                    AccessBridge32.WindowsRun();
                                    System.Threading.Thread.Sleep(200);
                                    AccessBridge32.WindowsRun();

                                    javarunflag = true;
                                }
                            }
                        }
                    }
                }
                catch { }
            }
        }
        private static string _tajrepath;

        /// <summary>
        /// Assigned only in CurrentJreSelection, so it stays null until the helper has run, and
        /// SetJresetting then passes that value on to IsPathExist and the copy methods.
        /// </summary>
        public static string TAJREPath
        {
            get { return _tajrepath; }
            set { _tajrepath = value; }
        }
        private static bool _isJavaCreateExe = false;

        /// <summary>
        /// When true, SetJresetting returns null at once, with no helper call, path check or copy.
        /// </summary>
        public static bool IsJavaCreateExe
        {
            get { return _isJavaCreateExe; }
            set { _isJavaCreateExe = value; }
        }
        /// <summary>
        /// Returns null when IsJavaCreateExe is set, "" when the JRE folder already holds java.exe
        /// and jaccess.jar, and "64" or "32" after a copy attempt and the instruction dialog.
        /// </summary>
        public static string SetJresetting(IntPtr winHnd)
        {
            if (IsJavaCreateExe) return null;

            // Must run before the path check, since it fills TAJREPath and IsJava64BitFlag, which
            // the rest of this method reads.
            CurrentJreSelection(winHnd);
            if (!IsPathExist(TAJREPath))
            {
                if (IsJava64BitFlag)
                {
                    // The copy method's bool result isn't read, so the dialog below appears
                    // whether or not the copy succeeded.
                    CopyJavaFiles64_64(TAJREPath);
                    MessageBox.Show("64 bit" + " is Not Found in the below directory, \n\n" + TAJREPath+"\n\n"+
                                    "Please Follow the Below steps to run Java Apps.\n\n"+
                                     "Go to that directory\n"+
                                     TAJREPath+"\n"+
                                     "Creat a directory called jre6 (if not created)\n"+
                                     TAJREPath+"/jre6\n"+
                                     "Copy the content of jre to\n"+
                                     TAJREPath+"/jre6\n"+
                                     "Plz Restart the Ellevel Application to run Java Apps",
                                      Routines.GetProductTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return "64";
                    
                }
                else
                {
                    CopyJavaFiles32_32(TAJREPath);
                    MessageBox.Show("32 bit" + " is Not Found in the below directory, \n\n" + TAJREPath + "\n\n" +
                                   "Please Follow the Below steps to run Java Apps.\n\n" +
                                    "Go to that directory\n" +
                                    TAJREPath + "\n" +
                                    "Creat a directory called jre6 (if not created)\n" +
                                    TAJREPath + "/jre6\n" +
                                    "Copy the content of jre to\n" +
                                    TAJREPath + "/jre6\n" +
                                    "Plz Restart the Ellevel Application to run Java Apps",
                                     Routines.GetProductTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    return "32";
                }
            }
            return "";
        }
        /// <summary>
        ///  copy the 32 bit java files to slected directory?
        /// </summary>
        private static bool CopyJavaFiles32_32(string strPath)
        {
            try
            {
                for (int i = 0; i < strFiles32.Length; i++)
                {
                    // The array order matters. Entries 0 to 4 go under javafolders, entry 4 is
                    // also copied under lib by its file name, and entries after 4 go under
                    // javaBinfolders by their file names. With strPath "C:\X\", entry 0 lands at
                    // "C:\X\jre6\bin\ajrt.dll" and entry 5 at "C:\X\jre6\bin\instrument.dll".
                    if (i > 4)
                        System.IO.File.Copy(Application.StartupPath + "\\jre32\\" + strFiles32[i], strPath + javaBinfolders + "\\" + System.IO.Path.GetFileName(strFiles32[i]), true);
                    else
                    {
                        // Entries 0 to 4 keep their "bin\" prefix, so they land under jre6\bin.
                        // The lib copy of entry 4 is made from the same source file right after
                        // it.
                        System.IO.File.Copy(Application.StartupPath + "\\jre32\\" + strFiles32[i], strPath + javafolders + "\\" + strFiles32[i], true);
                        if (i == 4)
                            System.IO.File.Copy(Application.StartupPath + "\\jre32\\" + strFiles32[i], strPath + @"lib\" + System.IO.Path.GetFileName(strFiles32[i]), true);
                    }
                }
                //If found a different folder is overwriting its settings in Main.config file
                SetBit(strPath, "32");
            }
            catch 
            {
                // Reached on any exception, whether from File.Copy, including a target DLL held
                // open by a running Java process, or from SetBit.
                MessageBox.Show("Java Files are copied \nJava is already running \nPlease close all running java ");
                return false;
               
            }
            return true;
        }
        /// <summary>
        ///  Set the config value in appsa.exe.config and main.config
        /// </summary>
        private static void SetValueTokey(string path ,string javapath,string bit)
        {
            // Gated by the same DynamicJava setting as CurrentJreSelection, so with it off neither
            // config file changes.
            if (SettingsSectionTypes.PublicSettings.Default.DynamicJava)
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, Load doesn't fetch external DTDs or entities referenced by the
                // file.
                document.XmlResolver = null;
                document.Load(path);
                XmlNode node1 = null;
                // Section that collects one Bitsetting child per recorded pair of path and bit.
                XmlNode newsection = document.SelectSingleNode("configuration/ApplicationSettings/FennoRix.Configuration.Main/JavaBitJreSelection");
                if (newsection == null)
                {
                    // Parent for a newly created section. If this element is missing too, node1
                    // stays null, the new section is never attached, and the save below writes the
                    // document with no new entry while the two SetValue calls still run.
                    node1 = document.SelectSingleNode("configuration/ApplicationSettings/FennoRix.Configuration.Main");
                    newsection = document.CreateElement("JavaBitJreSelection");
                }
                else
                {
                    foreach (XmlNode node2 in newsection.ChildNodes)
                    {
                        // Path and bit are compared case-insensitively. A matching pair returns
                        // before any save or SetValue call, so repeated calls don't add
                        // duplicates; a new path or bit adds another Bitsetting.
                        if (node2["Path"] != null && node2["Bit"] != null && node2["Path"].InnerText.ToLower().Equals(javapath.ToLower()) && node2["Bit"].InnerText.ToLower().Equals(bit.ToLower()))
                        {
                            return;
                        }
                    }
                }

                {
                    XmlNode node3 = document.CreateElement("Bitsetting");
                    {
                        XmlNode pathnode = document.CreateElement("Path");
                        {
                            XmlNode bitnode = document.CreateElement("Bit");
                            // Both values are stored lowercased, which keeps them consistent with
                            // the case-insensitive match above.
                            pathnode.InnerText = javapath.ToLower();
                            bitnode.InnerText = bit.ToLower();
                            node3.AppendChild(pathnode);
                            node3.AppendChild(bitnode);
                            newsection.AppendChild(node3);
                            if (node1 != null)
                            {
                                node1.AppendChild(newsection);
                            }
                            // The new entry is saved to the XML file first. Then the same pair is
                            // written through the configuration API under the Main component.
                            document.Save(path);
                            Configuration.AAConfiguration.SetValue(Configuration.AAComponents.Main, "JavaBitJreSelection", "Path", javapath.ToLower());
                            Configuration.AAConfiguration.SetValue(Configuration.AAComponents.Main, "JavaBitJreSelection", "Bit", bit.ToLower());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Set the java  bit in config files..
        /// </summary>
        private static void SetBit(string path, string bit)
        {
            try
            {
                // Each config file found in the working folder is updated on its own. A missing
                // file is skipped; if neither exists, nothing is written and no error is raised.
                if (System.IO.File.Exists(System.IO.Path.Combine(GetApplicationPath(), "appsa.exe.config")))
                {
                    SetValueTokey(System.IO.Path.Combine(GetApplicationPath(), "appsa.exe.config"), path, bit);
                }
                if (System.IO.File.Exists(System.IO.Path.Combine(GetApplicationPath(), "main.exe.config")))
                {
                    SetValueTokey(System.IO.Path.Combine(GetApplicationPath(), "main.exe.config"), path, bit);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Main, Log.LogTypes.FATAL, "Unable to change the java bit ", String.Empty, ex);
                // Rethrows after logging, so the calling copy method's catch decides what the user
                // sees.
                throw;
            }
        }
        /// <summary>
        ///  copy the 64 bit java files to slected directory?
        /// </summary>
        private static bool CopyJavaFiles64_64(string strPath)
        {
            try
            {
                for (int i = 0; i < strFiles64.Length; i++)
                {
                    // Same index mapping as the 32 bit loop, but the files are read from the jre64
                    // folder under the startup path.
                    if (i > 4)
                        System.IO.File.Copy(Application.StartupPath + "\\jre64\\" + strFiles64[i], strPath + javaBinfolders + "\\" + System.IO.Path.GetFileName(strFiles64[i]), true);
                    else
                    {
                        System.IO.File.Copy(Application.StartupPath + "\\jre64\\" + strFiles64[i], strPath + javafolders + "\\" + strFiles64[i], true);
                        if (i == 4)
                            System.IO.File.Copy(Application.StartupPath + "\\jre64\\" + strFiles64[i], strPath + @"lib\" + System.IO.Path.GetFileName(strFiles64[i]), true);
                    }
                }

                //If found a different folder is overwriting its settings in Main.config file
                SetBit(strPath, "64");
            }
            catch 
            {
                MessageBox.Show(" Java Files are copied \n \n Java is already running \n Please close all running java ");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the working folder that SetBit searches for config files, from the
        /// WorkingFolder value under the current user's registry key.
        /// </summary>
        public static string GetApplicationPath()
        {

            string keyPath = @"Software\Common Components\Settings\Main";
            string keyName = "WorkingFolder";
            string startfolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\APPS";
            try
            {
                // Opened writable because the key may be created and the default value stored on
                // first use.
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPath, true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                if (key.GetValue(keyName) != null)
                {
                    startfolder = key.GetValue(keyName).ToString();
                }
                else
                {
                    // On first use the default Documents\APPS path is written back, so later calls
                    // return the same folder from the registry.
                    key.SetValue(keyName, startfolder, Microsoft.Win32.RegistryValueKind.String);
                }
                key.Close();
            }
            catch { }
            return startfolder;
        }
    }
}
