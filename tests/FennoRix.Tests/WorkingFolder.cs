using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share the registry's working folder, the process's statics and the Player's name.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FennoRix.Tests
{
    /// <summary>
    /// Points the registry value WorkingFolder (Mono keeps its own registry) at a new folder of
    /// the test, and puts the old value back afterwards.
    /// </summary>
    public abstract class WorkingFolder : IDisposable
    {
        const string KeyPath = @"Software\Common Components\Settings\Main";
        readonly object previous;
        protected readonly string Folder;

        protected WorkingFolder()
        {
            Folder = Path.Combine(Path.GetTempPath(), "fennorix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                previous = key.GetValue("WorkingFolder");
                key.SetValue("WorkingFolder", Folder);
            }
        }

        protected string LogText()
        {
            string log = Path.Combine(Folder, "FennoRix.log");
            return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
        }

        public virtual void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                if (previous == null)
                    key.DeleteValue("WorkingFolder", false);
                else
                    key.SetValue("WorkingFolder", previous);
            }
            Directory.Delete(Folder, true);
        }
    }
}
