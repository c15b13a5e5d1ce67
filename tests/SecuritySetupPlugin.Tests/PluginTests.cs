/*
 * Checks the plug-in object, its status and its installer. The first test points the
 * SecureDocDirectory registry value at a temporary folder, builds two plug-ins, and expects one
 * initialization line from each in the log file below that folder. The second test checks how
 * ApplyCommand turns the status type into a description. The third checks that the installer
 * writes and removes the wizard's registration key. SavedRegistryKey puts each registry key it
 * touches back afterwards.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DigitalPersona.Application.SDK.Site;
using Microsoft.Win32;
using NorteNix;
using NorteNix.Properties;
using NorteNix.ViewModel;
using SecuritySetupPlugin.Model;
using Xunit;

namespace SecuritySetupPlugin.Tests
{
    public class PluginTests
    {
        [Fact]
        public void LoadingLogsToTheSecureDocDirectoryAndReportsItsStatus()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string log = Path.Combine(directory, "UserData", "HPDE Logs", "HPDE_QSWLog.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            using (SavedRegistryKey settings = new SavedRegistryKey(@"Software\WelneNia"))
            {
                settings.Set("SecureDocDirectory", directory + Path.DirectorySeparatorChar);
                try
                {
                    Plugin first = new Plugin();
                    Plugin second = new Plugin();

                    Assert.Equal(WelneNiaResources.Plugin_DisplayName, second.DisplayName);
                    Assert.False(string.IsNullOrEmpty(second.DisplayName));
                    // The status of every plug-in is the shared PluginStatus singleton.
                    Assert.Same(PluginStatus.Singleton, second.Status);
                    // The singleton is the plug-in built last, not the first.
                    Assert.Same(second, Plugin.Singleton);
                }
                finally
                {
                    // Removing and disposing the listeners that the plug-ins added flushes and
                    // closes the log before it is read and its folder deleted.
                    foreach (TextWriterTraceListener listener in Trace.Listeners.OfType<TextWriterTraceListener>().ToList())
                    {
                        Trace.Listeners.Remove(listener);
                        listener.Dispose();
                    }
                }
            }
            // The second plug-in appended to the file that the first created.
            Assert.Equal(new[] { "QSW Initialized", "QSW Initialized" }, File.ReadAllLines(log).Where(line => line.Length > 0));
            Directory.Delete(directory, true);
        }

        [Fact]
        public void ApplyTurnsTheStatusIntoItsDescription()
        {
            PluginStatus status = new PluginStatus();
            // An untouched status applies as success.
            status.ApplyCommand.Execute(null);
            Assert.Equal(WelneNiaResources.Plugin_StatusSuccess, status.Description);

            WelneNiaDriveEncryptionSelectionViewModel page = new WelneNiaDriveEncryptionSelectionViewModel(new WelneNiaDriveEncryptionSelectionModel());
            page.Model.BackupToRemovableDrive = false;
            page.Model.BackupToOneDrive = false;
            // With no backup target the action fails; status sees that failure only if it is the
            // current PluginStatus singleton.
            PumpedContext.RunAction(page);
            string failure = status.Description;
            status.ApplyCommand.Execute(null);

            Assert.Equal(PluginStatusType.Failure, status.Type);
            // Apply wraps the earlier description: a failure message M becomes
            // Plugin_StatusFailureWithException formatted with M.
            Assert.Equal(string.Format(WelneNiaResources.Plugin_StatusFailureWithException, failure), status.Description);
        }

        [Fact]
        public void InstallRegistersThePluginAndUninstallOrRollbackRemovesIt()
        {
            const string registration = @"Software\SecuritySetup\Plugins\NorteNix";
            using (new SavedRegistryKey(registration))
            {
                PluginInstaller installer = new PluginInstaller();
                Hashtable state = new Hashtable();

                // One state table goes through Install, Uninstall and Rollback.
                installer.Install(state);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registration))
                {
                    // The stored assembly-qualified name must resolve back to Plugin.
                    Assert.Equal(typeof(Plugin), Type.GetType((string)key.GetValue("Type")));
                    Assert.Equal(typeof(Plugin).Assembly.Location, key.GetValue("Path"));
                    Assert.Equal(2000, key.GetValue("Order"));
                }
                installer.Uninstall(state);
                Assert.Null(Registry.LocalMachine.OpenSubKey(registration));

                installer.Install(state);
                // Rollback right after Install must remove the key just as Uninstall does.
                installer.Rollback(state);
                Assert.Null(Registry.LocalMachine.OpenSubKey(registration));
            }
        }
    }
}
