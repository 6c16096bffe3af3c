/*
 * Hands a task file to the Player. Each Start overload packs the path, a PlayerSource name and an
 * optional step line or trigger name into one tagged message string. If a process named Player is
 * already running, the message goes to it through AsynchronousClient.StartClient. Otherwise a new
 * player process is started with the message on its command line, elevated through the shell when
 * configuration asks for it. Every overload returns true once the hand-off call returns, and logs
 * any exception as fatal and returns false.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using FennoRix.Configuration;
using System.IO;
using System.ComponentModel;

namespace FennoRix.Player
{
    public class CommonMethods
    {
        /// <summary>
        /// Start writes the member name from ToString, such as Hotkey, into the message rather than
        /// its number, so renaming a member changes the text the Player receives.
        /// </summary>
        public enum PlayerSource
        {
            Target = 0,
            Schedule = 1,
            Hotkey = 2,
            Pushed = 3,
            Push = 4,
            Mui = 5,
            Editor = 6,
            cmd = 7
        };

        /// <summary>
        /// Returns true when the process list holds at least one process named Player, matched
        /// without the .exe extension. The Start overloads use the result to choose between
        /// messaging a running Player and launching a new one.
        /// </summary>
        public static bool CreateMutex()
        {
            bool PlayerStarted = false;

            Process[] pname = System.Diagnostics.Process.GetProcessesByName("Player");
            if (pname.Length > 0)
            {
                PlayerStarted = true;
            }
            else
            {
                PlayerStarted = false;
            }

            return PlayerStarted;
        }

        public static void StartPlayerUsingProcess(string args)
        {
            // The setting defaults to false when absent, and Equals compares case-sensitively, so
            // only the exact text true turns on elevation.
            string useElevation = AAConfiguration.GetValue(AAComponents.Main, AAConfigurationKeys.Setup, AAConfigurationSubKeys.Main_StartPlayerInElevatedMode, "false");

            if (useElevation.Equals("true"))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // The runas verb takes effect only through shell execution. With shell execution
                // on, WorkingDirectory, the startup folder here, is where the relative FileName is
                // looked up.
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                startInfo.FileName = "FennoRix.Player.Process.exe";
                // Both branches wrap the message between the same two fixed words, so the started
                // process receives the same argument text either way.
                startInfo.Arguments = "PlayerDotExeNotStarted " + args + " AANotRestartEvent";
                startInfo.WorkingDirectory = Application.StartupPath;
                Process.Start(startInfo);
            }
            else
            {
                // Without elevation, the launch targets Player.exe by its full path in the startup
                // folder, a different executable from the elevated branch.
                Process.Start(Path.Combine(Application.StartupPath, "Player.exe"), "PlayerDotExeNotStarted " + args + " AANotRestartEvent");
            }
        }

        /// <summary>
        /// Example: C:\Jobs\Run.HTK gives the extension .htk after ToLower and returns -AAFileExt-.
        /// A .tgr file, any other extension or no extension returns an empty string.
        /// </summary>
        private static string FilePathExtensionReplacement(string filePathOrext)
        {
            string extensionMarker = string.Empty;
            string ext = Path.GetExtension(filePathOrext).ToLower();
            switch (ext)
            {
                case ".tgr":
                    break;
                case ".htk":
                    extensionMarker = "-AAFileExt-";
                    break;
            }

            return extensionMarker;
        }

        public static bool Start(string taskFilePath, PlayerSource source)
        {
            bool statusCode = false;
            try
            {

                // The right side is evaluated before the assignment, so
                // FilePathExtensionReplacement still sees the caller's path. For C:\Jobs\Run.htk
                // from Hotkey, the text becomes
                // TaskFilePath-C:\Jobs\Run.htk:source-Hotkey-AAFileExt- followed by the fixed
                // trailing string.
                taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + source.ToString() + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";

                if (CreateMutex())
                {
                    AsynchronousClient.StartClient(taskFilePath);
                    // True means only that the message was handed off without an exception; it
                    // does not confirm that the Player accepted the task.
                    statusCode = true;
                }
                else
                {
                    StartPlayerUsingProcess(taskFilePath);
                    statusCode = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in building the message, contacting the Player or starting
                // the process, is logged as FATAL and leaves the result false.
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, "CommonMethods error", string.Empty, ex);
            }
            return statusCode;
        }

        /// <summary>
        /// The source is always tagged as Editor. The text depends only on isRunFromStep, because
        /// the debug and non-debug branches build identical strings.
        /// </summary>
        public static bool Start(string taskFilePath, bool isDebugMode, bool isRunFromStep, int RunFromStepLine)
        {
            bool statusCode = false;
            try
            {
                if (isDebugMode & isRunFromStep)
                {
                    taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + PlayerSource.Editor.ToString() + ":run-" + RunFromStepLine.ToString() + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";
                }
                else if (isDebugMode)
                {
                    taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + PlayerSource.Editor.ToString() + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";
                }
                else if (isRunFromStep)
                {
                    taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + PlayerSource.Editor.ToString() + ":run-" + RunFromStepLine.ToString() + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";
                }
                else
                {
                    taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + PlayerSource.Editor.ToString() + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";
                }

                if (CreateMutex())
                {
                    AsynchronousClient.StartClient(taskFilePath);
                    statusCode = true;
                }
                else
                {
                    StartPlayerUsingProcess(taskFilePath);
                    statusCode = true;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, "CommonMethods error", string.Empty, ex);
            }

            return statusCode;
        }

        public static bool Start(string taskFilePath, PlayerSource source, string trgName)
        {
            bool statusCode = false;
            try
            {

                // Inserts :name- and the trigger name after the source, so Schedule with Daily
                // gives ...:source-Schedule:name-Daily. A null trgName concatenates as empty text.
                taskFilePath = "TaskFilePath-" + taskFilePath + ":source-" + source.ToString() + ":name-" + trgName + FilePathExtensionReplacement(taskFilePath) + "<unreadable>";

                if (CreateMutex())
                {
                    AsynchronousClient.StartClient(taskFilePath);
                    statusCode = true;
                }
                else
                {
                    StartPlayerUsingProcess(taskFilePath);
                    statusCode = true;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, "CommonMethods error", string.Empty, ex);
            }
            return statusCode;
        }
    }



}
