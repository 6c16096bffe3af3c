/*
 * Launches Player.exe from the test assembly's folder on a free loopback port and records that
 * port in the Player configuration. It then drives each CommonMethods.Start overload and polls
 * Player.log in the working folder for the line each call should produce. The other test starts no
 * process and expects the hand-off to fail with a FATAL line in FennoRix.log. Dispose ends the
 * launched process before the base class deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FennoRix.Configuration;
using FennoRix.Player;
using Xunit;

namespace FennoRix.Tests
{
    /// <summary>
    /// Starts the Player stand-in (stubs/Player, built beside the tests) on a free port and writes
    /// that port into the Player configuration, as the suite would.
    /// </summary>
    public class PlayerTests : WorkingFolder
    {
        /// <summary>
        /// Stays null when a test never calls StartPlayer, which is why Dispose checks it.
        /// </summary>
        Process player;

        void StartPlayer()
        {
            // Port 0 makes the system pick a free port; the listener is stopped so Player.exe can
            // bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The configuration gets the same port that is passed to the process as "--port".
            AAConfiguration.SetValue(AAComponents.Player, Constants.PORT, Constants.MAX_PORT_RETRY, port.ToString());

            // CodeBase is a URI, so LocalPath turns it into a file path to the assembly's
            // directory.
            string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PlayerTests).Assembly.CodeBase).LocalPath), "Player.exe");
            ProcessStartInfo start = new ProcessStartInfo(exe, "--port " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // Player.log is written here, which is the folder Received polls.
            start.WorkingDirectory = Folder;
            player = Process.Start(start);
            // With the process just started, the test expects CreateMutex to report true.
            Assert.True(CommonMethods.CreateMutex());
        }

        /// <summary>
        /// Polls Player.log up to 100 times at 100 ms, about 10 seconds. It returns as soon as the
        /// text holds expected. Otherwise it returns whatever was read, or "(no Player.log) ",
        /// followed by FennoRix.log, so a failing Assert.Contains shows both logs.
        /// </summary>
        string Received(string expected)
        {
            string log = Path.Combine(Folder, "Player.log");
            for (int i = 0; i < 100; i++)
            {
                string text = File.Exists(log) ? File.ReadAllText(log) : "";
                if (text.Contains(expected))
                    return text;
                Thread.Sleep(100);
            }
            return (File.Exists(log) ? File.ReadAllText(log) : "(no Player.log) ") + LogText();
        }

        [Fact]
        public void EachStartOverloadReachesTheRunningPlayer()
        {
            StartPlayer();

            // Only the return value of the Schedule overload is checked; its log line is not
            // awaited.
            Assert.True(CommonMethods.Start("/tasks/a.tamx", CommonMethods.PlayerSource.Schedule));

            Assert.True(CommonMethods.Start("/tasks/b.tamx", true, true, 7));
            Assert.Contains("received: TaskFilePath-/tasks/b.tamx:source-Editor:run-7<", Received("b.tamx"));

            Assert.True(CommonMethods.Start("/tasks/c.tgr", CommonMethods.PlayerSource.Target, "OnFileChange"));
            Assert.Contains("received: TaskFilePath-/tasks/c.tgr:source-Target:name-OnFileChange<", Received("c.tgr"));

            Assert.True(CommonMethods.Start("/tasks/d.htk", CommonMethods.PlayerSource.Hotkey));
            // For a hotkey the expected line carries an empty AAFileExt- value before the closing
            // "<".
            Assert.Contains("received: TaskFilePath-/tasks/d.htk:source-Hotkey-AAFileExt-<", Received("d.htk"));
            Assert.DoesNotContain("FATAL", LogText());
        }

        [Fact]
        public void WithoutAPlayerOrItsProgramTheHandOffFailsAndIsLogged()
        {
            // No Player is running in this test, so CreateMutex is expected to return false.
            Assert.False(CommonMethods.CreateMutex());
            Assert.False(File.Exists(Path.Combine(System.Windows.Forms.Application.StartupPath, "Player.exe")));

            Assert.False(CommonMethods.Start("/tasks/a.tamx", CommonMethods.PlayerSource.cmd));

            Assert.Contains("\tPlayer\tFATAL\tCommonMethods error\t", LogText());
        }

        public override void Dispose()
        {
            if (player != null)
            {
                // Waiting for exit makes sure the process has ended before base.Dispose deletes
                // its working directory.
                player.Kill();
                player.WaitForExit();
                player.Dispose();
            }
            base.Dispose();
        }
    }
}
