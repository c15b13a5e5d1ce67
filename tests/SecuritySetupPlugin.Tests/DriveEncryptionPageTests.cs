/*
 * Runs the encryption page's action command against the encryption library behind NativeMethods.
 * The tests check the plug-in status, whether encryption ends up active, and the page's status
 * text. Each test starts with encryption off and no backup target. It then chooses targets and
 * injected failures through environment variables before running the action through PumpedContext.
 */
using System;
using System.IO;
using DigitalPersona.Application.SDK.Site;
using NorteNix;
using NorteNix.Model;
using NorteNix.Properties;
using NorteNix.ViewModel;
using SecuritySetupPlugin.Model;
using Xunit;

namespace SecuritySetupPlugin.Tests
{
    public class DriveEncryptionPageTests
    {
        /// <summary>
        /// The page writes to PluginStatus.Singleton while the assertions read this instance, so
        /// the two agree only if constructing a PluginStatus makes it the singleton.
        /// </summary>
        readonly PluginStatus _status = new PluginStatus();
        readonly WelneNiaDriveEncryptionSelectionViewModel _page;

        public DriveEncryptionPageTests()
        {
            // The library's state outlives a test, so each one begins by switching encryption off.
            NativeMethods.DoDeactivateDiskEncryption();
            _page = new WelneNiaDriveEncryptionSelectionViewModel(new WelneNiaDriveEncryptionSelectionModel());
            _page.Model.BackupToOneDrive = false;
            _page.Model.BackupToRemovableDrive = false;
        }

        void SelectRemovableDrive()
        {
            // Takes the first drive the system lists; nothing checks that it is removable.
            _page.Model.SelectedDrive = DriveInfo.GetDrives()[0];
            _page.Model.BackupToRemovableDrive = true;
        }

        [Fact]
        public void BackupToARemovableDriveActivatesEncryption()
        {
            SelectRemovableDrive();
            PumpedContext.RunAction(_page);

            Assert.Equal(PluginStatusType.Success, _status.Type);
            Assert.True(NativeMethods.DoIsFveActive());
            Assert.Equal(WelneNiaResources.ActivateDriveEncryptionStatus_Complete, _page.EncryptionStatusText);
        }

        [Fact]
        public void FailuresAreReportedAndAFailedBackupTurnsEncryptionOff()
        {
            bool failedShownWhileBusy = false;
            _page.PropertyChanged += (sender, e) =>
            {
                // Records whether the failure text appeared while the model was still busy, that
                // is, before the action finished.
                failedShownWhileBusy |= _page.Model.IsBusy && _page.EncryptionStatusText == WelneNiaResources.ActivateDriveEncryptionStatus_Failed;
            };
            PumpedContext.RunAction(_page);
            Assert.True(failedShownWhileBusy);
            Assert.Equal(PluginStatusType.Failure, _status.Type);
            Assert.Contains(WelneNiaResources.WelneNiaException_Backup_Not_Selected, _status.Description);
            Assert.False(NativeMethods.DoIsFveActive());
            Assert.Equal(WelneNiaResources.ActivateDriveEncryptionStatus_Failed, _page.EncryptionStatusText);

            SelectRemovableDrive();
            // Activation type 2 leads the model to report an HP drive lock: the fixed HP message
            // replaces the exception text, and encryption stays active.
            using (new EnvironmentSetting("DPADMINFVE_ACTIVATION_TYPE", "2"))
            {
                PumpedContext.RunAction(_page);
            }
            Assert.Equal(PluginStatusType.Failure, _status.Type);
            Assert.Equal(WelneNiaResources.Plugin_StatusFailureHPDriveLock, _status.Description);
            Assert.True(NativeMethods.DoIsFveActive());

            using (new EnvironmentSetting("DPADMINFVE_FAIL", "BackupToRemovableDrive"))
            {
                PumpedContext.RunAction(_page);
            }
            Assert.Equal(PluginStatusType.Failure, _status.Type);
            Assert.Contains(WelneNiaResources.WelneNiaException_Error, _status.Description);
            Assert.False(NativeMethods.DoIsFveActive());
        }

        [Fact]
        public void TheModelTakesAnIntegrityCheckFailureFromTheLibrary()
        {
            Assert.False(_page.Model.IsIntegrityCheckFailed);
            using (new EnvironmentSetting("DPADMINFVE_INTEGRITY_FAILED", "1"))
            {
                // A fresh model is built because the page's model was created before the variable
                // was set.
                Assert.True(new WelneNiaDriveEncryptionSelectionModel().IsIntegrityCheckFailed);
            }
        }
    }
}
