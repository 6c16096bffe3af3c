/*
 * Provides a string-to-string dictionary with its own XML reading and writing, and PluginSettings,
 * which checks for and prepares Silverlight and Flash debugger support. The installation checks
 * read registry keys under HKEY_LOCAL_MACHINE and HKEY_CLASSES_ROOT and test whether files exist.
 * IsSLInstalled and ConfigureSLStartup move the process-wide current directory into a folder taken
 * from a registry default value. PluginSL and PluginFlashFlex run separate setup executables,
 * elevating them through the shell when CheckUACStatus reports missing rights, and return their
 * exit codes. The private helpers run a setup tool and create or delete configuration files,
 * reporting failure as false with an error message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using System.Management;

namespace FennoRix
{
    /// <summary>
    /// Each entry is written as an item element holding a key and a value element. Each of those
    /// wraps the string as XmlSerializer writes it, and ReadXml expects exactly that nesting back.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<string, string>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            // Returning null is allowed for IXmlSerializable; no schema is offered.
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(string));
            XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(string));

            // IsEmptyElement must be read before Read moves off the node. For an empty dictionary
            // element, Read steps past it and nothing is added.
            bool wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Each pass consumes one complete item. MoveToContent skips whitespace and comments,
            // so the loop test next sees either another item or the closing dictionary tag.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                string key = (string)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                string value = (string)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // Add throws ArgumentException on a key already present, so XML with a repeated
                // key, or a key already in this dictionary, aborts the read.
                this.Add(key, value);

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Consumes the closing dictionary tag, leaving the reader after this element for the
            // caller.
            reader.ReadEndElement();
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(string));
            XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(string));

            // The root element is written by the caller's XmlSerializer, not here. Entries appear
            // in the dictionary's enumeration order.
            foreach (string key in this.Keys)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                string value = this[key];
                valueSerializer.Serialize(writer, value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    public class PluginSettings
    {
        /// <summary>
        /// Both file names are relative, so IsSLInstalled looks for them in whatever the current
        /// directory is at the time of the check.
        /// </summary>
        private const string APACHE_SL_FILE_PATH = "System.Windows.dll";
        private const string APACHE_SL_FILE_PATH_X64 = "System.Windows.ni.dll";
        private const string APACHE_SL_MM_FILE_PATH = "mm.cfg";
        /// <summary>
        /// {0} receives a folder path. CreateMMCFG supplies one ending in a separator, so the
        /// loader file name joins directly onto it.
        /// </summary>
        private const string APACHE_SL_MM_CONTENT = "PreloadSwf={0}AAMainLoader.swf\r\nTraceOutputFileEnable=0";

        private const string APACHE_FLASHFLEX_MM_CONTENT = "[.NET Framework Debugging Control]\r\nGenerateTrackingInfo=1\r\nAllowOptimize=0";
        private const string APACHE_FLASHFLEX_FILE_PATH = "dbgshim.dll";
        /// <summary>
        /// The default value of this HKEY_CLASSES_ROOT key holds a DLL path, and the folder of that
        /// path is what InstallationFolderSL returns.
        /// </summary>
        private const string APACHE_FLASHFLEX_FOLDER_PATH = "CLSID\\{DFEAF541-F3E1-4c24-ACAC-99C30715084A}\\InprocServer32";

        private const string APACHE_SL_FILE_PATH_ORIG_LOC = "System.Windows.ini";

        private string busyMessage;

        /// <summary>
        /// Reads the registry on every access. A missing key leaves OpenSubKey returning null, so
        /// GetValue throws NullReferenceException, and any such exception becomes an empty string
        /// here.
        /// </summary>
        private string InstallationFolderSL
        {
            get
            {
                try
                {
                    return InstallationFolderPathSL();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        public bool IsSLInstalled()
        {
            string workingDir = Directory.GetCurrentDirectory();
            try
            {
                // Switches into the folder so the relative File.Exists calls look there. If the
                // folder is empty, the helper leaves the directory unchanged and the files are
                // sought in the original directory.
                SetDirectoryUntilExit(workingDir, this.InstallationFolderSL);
                // True only when both files exist; either one missing gives false.
                if (File.Exists(APACHE_SL_FILE_PATH) && File.Exists(APACHE_SL_FILE_PATH_X64))
                    return true;
                else
                    return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            finally
            {
                // The arguments are swapped, so this call sets the current directory back to
                // workingDir. It reads the registry again to get the folder for its exit handler.
                SetDirectoryUntilExit(this.InstallationFolderSL, workingDir);
            }
        }
        /// <summary>
        /// Does nothing when path is null or empty. Otherwise it sets the process-wide current
        /// directory, which affects every thread, to path. Each call also adds a handler to this
        /// process's Exited event that sets the directory to workingDir.
        /// </summary>
        internal void SetDirectoryUntilExit(string workingDir, string path)
        {
            if (string.IsNullOrEmpty(path))
                return;

            Process process = Process.GetCurrentProcess();
            process.Exited += delegate(object o, EventArgs e) { Directory.SetCurrentDirectory(workingDir); };
            Directory.SetCurrentDirectory(path);
        }
        private string InstallationFolderPathSL()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(APACHE_FLASHFLEX_FOLDER_PATH))
            {
                // An empty name reads the key's default value. A value that is missing or not a
                // string ends up as empty, and the result is then empty.
                string val = key.GetValue(string.Empty, string.Empty) as string;
                if (string.IsNullOrEmpty(val))
                    return string.Empty;

                // Example: C:\Tools\agent.dll gives C:\Tools.
                return DirectoryName(val);
            }
        }

        /// <summary>
        /// Invalid characters or an over-long path yield an empty string. A root path such as C:\
        /// makes Path.GetDirectoryName return null, and callers test the result with IsNullOrEmpty.
        /// </summary>
        private string DirectoryName(string regPath)
        {
            try
            {
                return Path.GetDirectoryName(regPath);
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
            catch (PathTooLongException)
            {
                return string.Empty;
            }
        }

        public string InstallationFolderFlashFlex
        {
            get
            {
                try
                {
                    // ExpandEnvironmentVariables leaves an undefined variable as literal text.
                    // With windir set to C:\Windows, the result is
                    // C:\Windows\System32\Macromed\Flash.
                    return Environment.ExpandEnvironmentVariables(@"%windir%\System32\Macromed\Flash");
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Runs the setup executable from the startup folder and waits for it, then returns its
        /// exit code. Any exception, such as a declined elevation prompt making Start fail, returns
        /// 1, which the caller cannot tell apart from the child itself exiting with 1.
        /// </summary>
        public int PluginSL()
        {
            int exitCode = 0;
            try
            {
                Process Proc = new Process();
                Proc.StartInfo = new ProcessStartInfo(System.Windows.Forms.Application.StartupPath + "\\FennoRix.Plugin.SL.Setup.exe");
                Proc.StartInfo.Arguments = "PluginSL";
                Proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // The child runs elevated when this process lacks full rights. The runas verb
                // takes effect only through the shell, which cannot redirect the error output.
                bool elevate = !CheckUACStatus();
                if (elevate)
                    Proc.StartInfo.Verb = "runas";

                Proc.StartInfo.UseShellExecute = elevate;
                Proc.StartInfo.RedirectStandardError = !elevate;
                // CreateNoWindow has no effect when shell execution is on. In that elevated case,
                // the hidden WindowStyle is what keeps the window out of sight.
                Proc.StartInfo.CreateNoWindow = true;
                Proc.Start();
                // Read to its end, so a child that fills the error pipe cannot block the wait.
                if (!elevate)
                    Proc.StandardError.ReadToEnd();
                Proc.WaitForExit();
                exitCode = Proc.ExitCode;
            }
            catch (Exception)
            {
                exitCode = 1;
            }

            return exitCode;
        }

        /// <summary>
        /// Same sequence as PluginSL for the FlashFlex setup executable, with the same elevation
        /// rule and the same exit code 1 on any exception.
        /// </summary>
        public int PluginFlashFlex()
        {
            int exitCode = 0;
            try
            {
                Process Proc = new Process();
                Proc.StartInfo = new ProcessStartInfo(System.Windows.Forms.Application.StartupPath + "\\FennoRix.Plugin.FlashFlex.Setup.exe");
                Proc.StartInfo.Arguments = "PluginFlashFlex";
                Proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                bool elevate = !CheckUACStatus();
                if (elevate)
                    Proc.StartInfo.Verb = "runas";

                Proc.StartInfo.UseShellExecute = elevate;
                Proc.StartInfo.RedirectStandardError = !elevate;
                Proc.StartInfo.CreateNoWindow = true;
                Proc.Start();
                if (!elevate)
                    Proc.StandardError.ReadToEnd();
                Proc.WaitForExit();
                exitCode = Proc.ExitCode;
            }
            catch (Exception)
            {
                exitCode = 1;
            }

            return exitCode;
        }

        /// <summary>
        /// Returns false only when EnableLUA reads as the integer 1 and the current identity is not
        /// in the Administrators role. A missing key, a missing value (GetValue returns null, so
        /// the call throws), or a disabled EnableLUA all give true.
        /// </summary>
        public bool CheckUACStatus()
        {
            string systemUACKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            RegistryKey uacKey = Registry.LocalMachine.OpenSubKey(systemUACKeyPath, false);
            bool val = false;

            try
            {
                if (uacKey != null)
                    val = uacKey.GetValue("EnableLUA").Equals(1);
            }
            catch
            {
                return true;
            }
            finally
            {
                if (uacKey != null)
                    uacKey.Close();
            }

            if (val)
            {
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                // With UAC on, a non-elevated token of an administrator account does not pass
                // IsInRole, so it also returns false and the setup calls elevate.
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                    return false;
            }

            return true;
        }

        public bool CheckFlashDebuggerInstall()
        {
            bool status = false;
            try
            {
                bool isFlashIEDebuggerPlayerInstalled = IsFlashIEDebuggerPlayerInstalled();
                bool isFlashPluginDebuggerPlayerInstalled = IsFlashPluginDebuggerPlayerInstalled();
                string flashFolder = Environment.ExpandEnvironmentVariables(@"%windir%\System32\Macromed\Flash");
                string dll = flashFolder + "\\" + APACHE_FLASHFLEX_FILE_PATH;
                // All three conditions must hold: the ActiveX version matches, the plugin version
                // matches, and the DLL exists in the Flash folder. Any exception on the way gives
                // false.
                if (isFlashIEDebuggerPlayerInstalled)
                {
                    if (isFlashPluginDebuggerPlayerInstalled)
                    {
                        if (File.Exists(dll))
                            status = true;
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }
            return status;
        }

        public bool IsFlashIEDebuggerPlayerInstalled()
        {
            string Flashkey = @"SOFTWARE\Macromedia\FlashPlayerActiveX";
            string FlashValue = "Version";
            bool found = false;
            try
            {
                RegistryKey flashKey = Registry.LocalMachine.OpenSubKey(Flashkey, false);
                if (flashKey != null)
                {
                    object val = flashKey.GetValue(FlashValue);
                    flashKey.Close();
                    if (val != null)
                    {
                        // Only this exact Version text counts. Any other value, or a missing key
                        // or value, leaves found false, and any exception is swallowed with the
                        // same result.
                        if (val.ToString().Equals("10.1.51.66"))
                        {
                            found = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return found;
        }

        public bool IsFlashPluginDebuggerPlayerInstalled()
        {
            string FlashPluginKey = @"SOFTWARE\Macromedia\FlashPlayerPlugin";
            string FlashPluginValue = "Version";
            bool found = false;
            try
            {
                RegistryKey flashPluginKey = Registry.LocalMachine.OpenSubKey(FlashPluginKey, false);
                if (flashPluginKey != null)
                {
                    object val = flashPluginKey.GetValue(FlashPluginValue);
                    flashPluginKey.Close();
                    if (val != null)
                    {
                        // Same exact-match rule as the ActiveX check, applied to the
                        // FlashPlayerPlugin key.
                        if (val.ToString().Equals("10.1.51.66"))
                        {
                            found = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return found;
        }

        private bool CheckSLDeveloperRuntimeInstalled()
        {
            bool installed = false;

            // Runs only when PROCESSOR_ARCHITECTURE has no "64" in it, on a 32-bit system, which
            // has no Wow6432node branch, so either key counts.
            if (DoesWinOSNot64BitEditionIA64())
            {
                string key64bit = @"SOFTWARE\Microsoft\MicrosoftSilverlightSDK";
                string key32bit = @"SOFTWARE\Wow6432node\Microsoft\MicrosoftSilverlightSDK";

                try
                {
                    // OpenSubKey returns null for a missing key rather than throwing, so each key
                    // is tested for null, and only opened keys are closed.
                    RegistryKey value64bit = Registry.LocalMachine.OpenSubKey(key64bit);
                    RegistryKey value32bit = Registry.LocalMachine.OpenSubKey(key32bit);

                    if (value64bit != null || value32bit != null)
                        installed = true;
                    if (value64bit != null)
                        value64bit.Close();
                    if (value32bit != null)
                        value32bit.Close();
                }
                catch (Exception)
                {
                }
            }

            return installed;
        }

        private bool DoesWinOSNot64BitEditionIA64()
        {
            bool flag = false;
            // Example: x86 gives true, while AMD64 or IA64 give false. If the variable is unset,
            // Contains is called on null and throws NullReferenceException.
            string osType = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            if (osType.Contains("64"))
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            return flag;
        }

        public PluginSettings()
        {
            // The constructor only sets this message text; it touches no registry, files or
            // directories.
            busyMessage = "pluginSetup.exe is performing the operation. Please wait...";
        }


        /// <summary>
        /// Changes the current directory to the registry-derived folder for the run and never
        /// restores it; an empty folder makes SetCurrentDirectory throw, which returns false.
        /// </summary>
        private bool ConfigureSLStartup(string args, out string errorMsg)
        {
            errorMsg = string.Empty;
            ProcessStartInfo psi = new ProcessStartInfo(FennoRix.Common.PluginSetupPath);
            psi.Arguments = args;
            psi.UseShellExecute = false;
            // Redirecting either stream requires UseShellExecute to be false, so this run is never
            // elevated through the shell.
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                Directory.SetCurrentDirectory(this.InstallationFolderSL);
                using (Process p = Process.Start(psi))
                {
                    // Reads standard output to the end before waiting, and drains the error output
                    // meanwhile, so a child that fills either pipe cannot block; the output can close
                    // before the child has exited.
                    p.BeginErrorReadLine();
                    using (StreamReader sr = p.StandardOutput)
                    {
                        string s = sr.ReadToEnd();
                        // The child's standard output is echoed to this process's console.
                        Console.Write(s);
                    }

                    p.WaitForExit();
                    // Exit code 0 means success. Any other code returns false with the fixed
                    // message, whatever the child actually reported.
                    if (p.ExitCode == 0)
                        return true;
                    else
                    {
                        errorMsg = "Installation failed !! Possible reason : Silverlight is not installed/installed in non-standard location !!";
                        return false;
                    }
                }
            }
            catch (System.IO.FileNotFoundException fe)
            {
                // Both catches behave alike, returning false with the exception's message in
                // errorMsg.
                errorMsg = fe.Message;
                return false;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the debugging-control text only when the file is absent. An existing file is left
        /// untouched, and the method still returns true.
        /// </summary>
        private bool ConfigureMMCFG(string filePath, out string errorMsg)
        {
            try
            {
                errorMsg = string.Empty;
                if (!File.Exists(filePath))
                {
                    FileStream fileStream = new FileStream(filePath, FileMode.OpenOrCreate);

                    // Encoding.Unicode.GetBytes produces UTF-16 little-endian bytes without a
                    // byte-order mark.
                    Byte[] content = Encoding.Unicode.GetBytes(APACHE_FLASHFLEX_MM_CONTENT);
                    fileStream.Write(content, 0, content.Length);
                    fileStream.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                return false;
            }
        }

        private bool UnConfigureMMCFG(string filePath, out string errorMsg)
        {
            // A file that does not exist counts as success.
            errorMsg = string.Empty;
            try
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                errorMsg = e.Message;
            }
            return false;
        }

        private bool CreateMMCFG(string filePath, out string errorMsg)
        {
            try
            {
                errorMsg = string.Empty;
                string textConent = string.Empty;
                // For the SL player type the file is always rebuilt. The delete makes
                // AppendAllText start a new file, and there is a 50 ms pause between the delete
                // and the write.
                if (Routines.PlayerType == RunTimeType.SL)
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);

                    Thread.Sleep(50);

                    // Example: a BaseDirectory of C:\App\ gives PreloadSwf=C:\App\AAMainLoader.swf
                    // followed by the trace line.
                    textConent = string.Format(APACHE_SL_MM_CONTENT, AppDomain.CurrentDomain.BaseDirectory);
                    File.AppendAllText(filePath, textConent, Encoding.UTF8);
                }
                else if (!File.Exists(filePath) && (Routines.PlayerType != RunTimeType.SL))
                {
                    // Application.StartupPath has no trailing separator, so one is appended.
                    // C:\App becomes C:\App\ before the loader file name is joined on.
                    textConent = string.Format(APACHE_SL_MM_CONTENT, Application.StartupPath + Path.DirectorySeparatorChar);
                    File.AppendAllText(filePath, textConent, Encoding.UTF8);
                }
                return true;
            }
            catch (Exception e)
            {
                errorMsg = e.Message;
                return false;
            }
        }
    }
}
