/*
 * Exercises JavaAPI's static Java helpers and PluginSettings' Silverlight and Flash checks against
 * the per-test working folder, the configuration and the registry. JavaAPI keeps its state in
 * statics, so the constructor clears its flags before every test. Private steps are reached by
 * reflection. Registry keys the tests add under HKLM, the JavaAPI.DynamicJava setting and
 * PROCESSOR_ARCHITECTURE are put back in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using FennoRix.Configuration;
using FennoRix.SettingsSectionTypes;
using Microsoft.Win32;
using Xunit;

namespace FennoRix.Tests
{
    public class PluginTests : WorkingFolder
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with both JavaAPI flags false
        /// whatever an earlier test left.
        /// </summary>
        public PluginTests()
        {
            JavaAPI.javarunflag = false;
            JavaAPI.IsJava64BitFlag = false;
        }

        [Fact]
        public void OnlyA64PreferenceMeansJava64Bit()
        {
            // With no JavaBit preference the result is false; "32" keeps it false, and only "64"
            // turns it true.
            Assert.False(JavaAPI.GetjavaBitFlag());
            AAConfiguration.SetValue(AAComponents.Main, "Preferences", "JavaBit", "32");
            Assert.False(JavaAPI.GetjavaBitFlag());
            AAConfiguration.SetValue(AAComponents.Main, "Preferences", "JavaBit", "64");
            Assert.True(JavaAPI.GetjavaBitFlag());
        }

        [Theory]
        [InlineData("64", true)]
        [InlineData("32", false)]
        public void JavaWindowRunStartsTheBridgeOfThePreference(string bit, bool is64)
        {
            // The flag starts as the opposite of the expected value, so the assertion below proves
            // JavaWindowRun set it.
            JavaAPI.IsJava64BitFlag = !is64;
            AAConfiguration.SetValue(AAComponents.Main, "Preferences", "JavaBit", bit);

            JavaAPI.JavaWindowRun();

            Assert.True(JavaAPI.javarunflag);
            Assert.Equal(is64, JavaAPI.IsJava64BitFlag);
        }

        [Fact]
        public void SetJresettingSkipsForExesAndFindsAnInstalledJre()
        {
            // With IsJavaCreateExe set, SetJresetting is expected to return null without touching
            // the JRE path; the flag is cleared again for the second half.
            JavaAPI.IsJavaCreateExe = true;
            Assert.Null(JavaAPI.SetJresetting(IntPtr.Zero));
            JavaAPI.IsJavaCreateExe = false;

            // Builds a JRE tree with empty jre6/bin/java.exe and bin/jaccess.jar files. TAJREPath
            // is given a trailing "/" because the subpaths are appended to it directly.
            string jre = Path.Combine(Folder, "jre") + "/";
            Directory.CreateDirectory(jre + "jre6/bin");
            Directory.CreateDirectory(jre + "bin");
            File.WriteAllText(jre + "jre6/bin/java.exe", "");
            File.WriteAllText(jre + "bin/jaccess.jar", "");
            JavaAPI.TAJREPath = jre;

            Assert.Equal("", JavaAPI.SetJresetting(IntPtr.Zero));
        }

        [Fact]
        public void SetBitRecordsTheBitnessInEachConfigFileOnce()
        {
            // main's file holds the JavaBitJreSelection section already, appsa's gets it on the first call.
            string section = "<configuration><ApplicationSettings><FennoRix.Configuration.Main>{1}</FennoRix.Configuration.Main></ApplicationSettings><{0}/></configuration>";
            // {0} becomes an empty marker element after ApplicationSettings and {1} becomes the
            // content of the Main section. So appsa starts without JavaBitJreSelection and main
            // starts with an empty one.
            File.WriteAllText(Path.Combine(Folder, "appsa.exe.config"), string.Format(section, "appsa", ""));
            File.WriteAllText(Path.Combine(Folder, "main.exe.config"), string.Format(section, "main", "<JavaBitJreSelection/>"));
            // SetBit is private static and takes the JRE path and the bitness as strings.
            MethodInfo setBit = typeof(JavaAPI).GetMethod("SetBit", BindingFlags.Static | BindingFlags.NonPublic);
            // DynamicJava is switched on only for the two calls and reset in finally so later
            // tests see it off.
            PublicSettings.Default.DynamicJava = true;
            try
            {
                // Two identical calls: the checks below require exactly one JavaBitJreSelection
                // section and one Bitsetting per file, so the second call must not add another.
                setBit.Invoke(null, new object[] { "/opt/Java/JRE/", "64" });
                setBit.Invoke(null, new object[] { "/opt/Java/JRE/", "64" });
            }
            finally
            {
                PublicSettings.Default.DynamicJava = false;
            }

            foreach (string name in new[] { "appsa", "main" })
            {
                XmlDocument document = new XmlDocument();
                document.Load(Path.Combine(Folder, name + ".exe.config"));
                // The marker element must still be present, so the file is expected to be edited
                // in place.
                Assert.NotNull(document.SelectSingleNode("configuration/" + name));
                Assert.Equal(1, document.SelectNodes("//JavaBitJreSelection").Count);
                XmlNodeList entries = document.SelectNodes("configuration/ApplicationSettings/FennoRix.Configuration.Main/JavaBitJreSelection/Bitsetting");
                Assert.Equal(1, entries.Count);
                // The path is expected in lower case: "/opt/Java/JRE/" comes back as
                // "/opt/java/jre/".
                Assert.Equal("/opt/java/jre/", entries[0]["Path"].InnerText);
                Assert.Equal("64", entries[0]["Bit"].InnerText);
            }
            Assert.Equal("/opt/java/jre/", AAConfiguration.GetValue(AAComponents.Main, "JavaBitJreSelection", "Path", ""));
            Assert.Equal("64", AAConfiguration.GetValue(AAComponents.Main, "JavaBitJreSelection", "Bit", ""));
        }

        [Fact]
        public void SilverlightStepsFindTheSdkAndTheLoaderAndReportAMissingFolder()
        {
            PluginSettings plugins = new PluginSettings();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;

            // Index 1 holds the out argument; reflection copies the out value back into this array
            // after Invoke.
            object[] startup = { "PluginSL", null };
            Assert.False((bool)typeof(PluginSettings).GetMethod("ConfigureSLStartup", flags).Invoke(plugins, startup));
            Assert.NotEqual("", startup[1]);

            string mmcfg = Path.Combine(Folder, "mm.cfg");
            // mm.cfg is expected to begin with a PreloadSwf line pointing at AAMainLoader.swf in
            // the startup path, ended by CRLF.
            Assert.True((bool)typeof(PluginSettings).GetMethod("CreateMMCFG", flags).Invoke(plugins, new object[] { mmcfg, null }));
            Assert.StartsWith("PreloadSwf=" + Path.Combine(System.Windows.Forms.Application.StartupPath, "AAMainLoader.swf") + "\r\n", File.ReadAllText(mmcfg));

            string architecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            // The architecture variable is forced to x86 for the check and restored in finally.
            // The empty SDK key is created under HKLM\SOFTWARE\Microsoft for the check to find.
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "x86");
            try
            {
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\MicrosoftSilverlightSDK").Close();
                Assert.True((bool)typeof(PluginSettings).GetMethod("CheckSLDeveloperRuntimeInstalled", flags).Invoke(plugins, null));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", architecture);
                // Passing false means no exception if the key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MicrosoftSilverlightSDK", false);
            }
        }

        [Fact]
        public void PluginChecksAnswerFromWhatIsInstalled()
        {
            PluginSettings plugins = new PluginSettings();
            Assert.Equal(1, plugins.PluginSL());
            Assert.True(plugins.CheckUACStatus());

            string directory = Directory.GetCurrentDirectory();
            // Besides answering false, IsSLInstalled must leave the current directory as it found
            // it.
            Assert.False(plugins.IsSLInstalled());
            Assert.Equal(directory, Directory.GetCurrentDirectory());

            Assert.False(plugins.IsFlashIEDebuggerPlayerInstalled());
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Macromedia\FlashPlayerActiveX"))
                    key.SetValue("Version", "10.1.51.66");
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Macromedia\FlashPlayerPlugin"))
                    key.SetValue("Version", "11.0.1.152");
                Assert.True(plugins.IsFlashIEDebuggerPlayerInstalled());
                Assert.False(plugins.IsFlashPluginDebuggerPlayerInstalled());

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Macromedia\FlashPlayerPlugin"))
                    key.SetValue("Version", "10.1.51.66");
                Assert.True(plugins.IsFlashPluginDebuggerPlayerInstalled());
                Assert.False(plugins.CheckFlashDebuggerInstall());
            }
            finally
            {
                // Deleting the whole Macromedia tree removes both keys, whichever assertion
                // failed.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Macromedia", false);
            }
        }
    }
}
