/*
 * Backs the drive-encryption page that the security-setup wizard shows. The constructor passes the
 * model's EncryptionStatus change on as a change of EncryptionStatusText, so bindings to the text
 * refresh when the status moves. The action command is built once, on first read. It starts the
 * model's ActivateEncryption with a success callback and a failure callback, and both callbacks
 * write the result into the shared PluginStatus singleton. OneDriveSelectionChanged opens the
 * sign-in dialog, and if the user does not complete it, it clears the model's OneDrive backup
 * choice.
 */
using DigitalPersona.Application.SDK.Plugin.SecuritySetup;
using DigitalPersona.Application.SDK.Site;
using DigitalPersona.Application.SDK.Site.SecuritySetup;
using NorteNix.Common;
using NorteNix.Properties;
using NorteNix.View;
using SecuritySetupPlugin.Model;

namespace NorteNix.ViewModel
{
    /// <summary>
    /// View model of the encryption page: the wizard reads its header and runs its action command,
    /// which activates encryption and reports the result to the plug-in's status.
    /// </summary>
    public class WelneNiaDriveEncryptionSelectionViewModel : BindableBase, IPageHeader, IPageCommands
    {
        private RelayCommand _actionCommand;

        public WelneNiaDriveEncryptionSelectionViewModel(WelneNiaDriveEncryptionSelectionModel model)
        {
            Model = model;
            Model.PropertyChanged += (sender, e) =>
            {
                // Only EncryptionStatus is passed on; every other property change from the model
                // is ignored here.
                if (e.PropertyName == "EncryptionStatus")
                {
                    OnPropertyChanged("EncryptionStatusText");
                }
            };
        }

        public WelneNiaDriveEncryptionSelectionModel Model { get; private set; }

        public ISecuritySetupSite Wizard
        {
            // Read from Plugin.Singleton on each access rather than stored, so it always reflects
            // that plug-in's current Site.
            get { return Plugin.Singleton.Site; }
        }

        public string EncryptionStatusText
        {
            get
            {
                // Every status other than Complete and Failed shows the in-progress text.
                switch (Model.EncryptionStatus)
                {
                    case WelneNiaDriveEncryptionSelectionModel.ActivateEncryptionStatus.Complete:
                        return WelneNiaResources.ActivateDriveEncryptionStatus_Complete;
                    case WelneNiaDriveEncryptionSelectionModel.ActivateEncryptionStatus.Failed:
                        return WelneNiaResources.ActivateDriveEncryptionStatus_Failed;
                    default:
                        return WelneNiaResources.ActivateDriveEncryptionStatus_ActivatingEncryption;
                }
            }
        }

        #region IPageHeader

        public string StepTitle
        {
            get { return WelneNiaResources.DriveEncryptionSelection_StepTitle; }
        }

        public string Title
        {
            get { return WelneNiaResources.DriveEncryptionSelection_PageTitle; }
        }

        public string Description
        {
            get { return WelneNiaResources.DriveEncryptionSelection_PageDescription; }
        }

        public string SubDescription
        {
            get { return WelneNiaResources.DriveEncryptionSelection_PageSubDescription; }
        }

        #endregion

        #region IPageCommands

        public string ActionName
        {
            get { return WelneNiaResources.DriveEncryptionSelection_PageAction; }
        }

        public System.Windows.Input.ICommand ActionCommand
        {
            get
            {
                // Built on first read and cached, so every later read returns the same command.
                if (_actionCommand == null)
                {
                    _actionCommand = new RelayCommand((parameter) =>
                    {
                        Model.ActivateEncryption(() =>
                        {
                            // Success sets only Type, so a Description written by an earlier
                            // failed run stays in place.
                            PluginStatus.Singleton.Type = PluginStatusType.Success;
                        }, (ex) =>
                        {
                            PluginStatus.Singleton.Type = PluginStatusType.Failure;
                            // An HP drive lock replaces the exception text with a fixed message,
                            // whatever the exception says.
                            if (Model.DriveActivationStatus == WelneNiaDriveEncryptionSelectionModel.DriveActivationType.HPLock)
                            {
                                PluginStatus.Singleton.Description = WelneNiaResources.Plugin_StatusFailureHPDriveLock;
                            }
                            else
                            {
                                PluginStatus.Singleton.Description = ex.Message;
                            }
                        });
                    });
                }
                return _actionCommand;
            }
        }

        #endregion

        /// <summary>
        /// Asks the user to sign in to OneDrive; without a sign-in, OneDrive is no longer a backup target.
        /// </summary>
        public void OneDriveSelectionChanged()
        {
            WelneNiaOneDriveSigninWindow signinWindow = new WelneNiaOneDriveSigninWindow();
            // ShowDialog returns bool?, so false and null both count as not signed in; the sign-in
            // view model sets DialogResult true only when it found a token.
            if (signinWindow.ShowDialog() != true)
            {
                Model.BackupToOneDrive = false;
            }
        }
    }
}
