/*
 * Model behind the drive encryption selection page: it tracks removable drives and whether the
 * OneDrive host resolves, keeps the two backup choices in step with them, and runs activation
 * followed by key backup. The constructor checks once, then a DispatcherTimer repeats both checks
 * every 15 seconds. ActivateEncryption runs the native calls on a worker task, posts
 * EncryptionStatus steps through the caller's synchronization context, reports through callbacks,
 * and switches encryption off again if a backup step failed.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using NorteNix;
using NorteNix.Common;

namespace SecuritySetupPlugin.Model
{
    public class WelneNiaDriveEncryptionSelectionModel : BindableBase, IAsyncModel
    {
        /// <summary>
        /// The native activation status is cast straight to this enum, so values map by position: 0
        /// Software, 1 Hardware, 2 HPLock.
        /// </summary>
        public enum DriveActivationType
        {
            Software,
            Hardware,
            HPLock
        }

        public enum SelectionState
        {
            SelectingBackup,
            ActivatingEncryption
        }

        /// <summary>
        /// Progress steps posted during ActivateEncryption for the view to show; Complete is set
        /// only on the success path and Failed only in its catch.
        /// </summary>
        public enum ActivateEncryptionStatus
        {
            NotStarted,
            CreatingBackupFiles,
            BackupFilesOneDrive,
            BackupFilesRemovableMedia,
            ActivatingEncryption,
            Complete,
            Failed
        }

        public ObservableCollection<DriveInfo> RemovableDrives { get; set; }

        private DriveInfo _selectedDrive;
        public DriveInfo SelectedDrive
        {
            get
            {
                return _selectedDrive;
            }
            set
            {
                SetProperty(ref _selectedDrive, value);
            }
        }

        private bool _internetAvailable;
        public bool InternetAvailable
        {
            get
            {
                return _internetAvailable;
            }
            set
            {
                SetProperty(ref _internetAvailable, value);
            }
        }

        private bool _backupToRemovableDrive;
        public bool BackupToRemovableDrive
        {
            get
            {
                return _backupToRemovableDrive;
            }
            set
            {
                SetProperty(ref _backupToRemovableDrive, value);
            }
        }

        private bool _backupToOneDrive;
        public bool BackupToOneDrive
        {
            get
            {
                return _backupToOneDrive;
            }
            set
            {
                SetProperty(ref _backupToOneDrive, value);
            }
        }

        /// <summary>
        /// _lockObj guards only LoadRemovableDrives, so two scans cannot interleave their edits to
        /// RemovableDrives.
        /// </summary>
        DispatcherTimer _timer;
        object _lockObj = new object();

        private SelectionState _currentState;
        public SelectionState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                SetProperty(ref _currentState, value);
            }
        }

        private DriveActivationType _driveActivationStatus;
        public DriveActivationType DriveActivationStatus
        {
            get
            {
                return _driveActivationStatus;
            }
        }

        private bool _isIntegrityCheckFailed;
        public bool IsIntegrityCheckFailed
        {
            get
            {
                return _isIntegrityCheckFailed;
            }
            set
            {
                SetProperty(ref _isIntegrityCheckFailed, value);
            }
        }

        private bool _isBackupFailed;
        public bool IsBackupFailed
        {
            get
            {
                return _isBackupFailed;
            }
            set
            {
                SetProperty(ref _isBackupFailed, value);
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            private set
            {
                SetProperty(ref _isBusy, value);
            }
        }

        private ActivateEncryptionStatus _encryptionStatus;
        public ActivateEncryptionStatus EncryptionStatus
        {
            get
            {
                return _encryptionStatus;
            }
            private set
            {
                SetProperty(ref _encryptionStatus, value);
            }
        }

        public WelneNiaDriveEncryptionSelectionModel()
        {
            this.RemovableDrives = new ObservableCollection<DriveInfo>();
            this.IsIntegrityCheckFailed = NorteNix.Model.NativeMethods.DoIsIntegrityCheckFailed();
            // Drives are scanned before the connection check, so on this first pass OneDrive
            // backup is switched on only when no removable drive has already taken the choice.
            LoadRemovableDrives(true);
            CheckInternetAccess(true);
            // One immediate tick repeats both checks before the first 15-second interval elapses.
            _timer_Tick(null, null);
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 15);
            _timer.Tick += _timer_Tick;
            _timer.Start();
        }

        ~WelneNiaDriveEncryptionSelectionModel()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            // Both calls pass false, so a drive or connection found later may switch the backup
            // choice on. The name lookup can wait until it times out, so it runs off the UI thread.
            LoadRemovableDrives(false);
            Task.Run(() => CheckInternetAccess(false));
        }

        public void LoadRemovableDrives(bool initialCheck)
        {
            lock (_lockObj)
            {
                // The previous selection is captured before the collection changes, both to
                // restore it by name and to tell a newly appeared drive from one already selected.
                var currentSelectedDrive = _selectedDrive;

                var driveList = DriveInfo.GetDrives();
                foreach (var drive in driveList)
                {
                    if (drive.IsReady &&
                        (drive.DriveType == DriveType.Removable) &&
                        !RemovableDrives.Contains(drive))
                    {
                        RemovableDrives.Add(drive);
                    }
                }

                // remove any unplugged drives
                for (int i = RemovableDrives.Count - 1; i >= 0; i--)
                {
                    if (!driveList.Contains(RemovableDrives[i]))
                    {
                        RemovableDrives.RemoveAt(i);
                    }
                }

                if (RemovableDrives.Count > 0)
                {
                    // Choose the selected removable drive from the collection so selection works as expected after polling
                    // otherwise selection clears after each polling update because the old object is no longer in the collection
                    int selectedItemIndex = -1;
                    for (int i = 0; i < RemovableDrives.Count; i++)
                    {
                        if ((currentSelectedDrive != null) && (string.Compare(RemovableDrives[i].Name, currentSelectedDrive.Name) == 0))
                        {
                            selectedItemIndex = i;
                            break;
                        }
                    }

                    // A previous selection found by name stays selected; otherwise the first
                    // listed drive is chosen. Example: with E:\ selected and E:\ and F:\ present,
                    // E:\ stays; if only F:\ remains, F:\ at index 0 is selected.
                    if (currentSelectedDrive != null && (selectedItemIndex != -1))
                    {
                        SelectedDrive = RemovableDrives[selectedItemIndex];
                    }
                    else
                    {
                        SelectedDrive = RemovableDrives[0];
                    }
                    // Backup to a removable drive is switched on when one appears; while a drive
                    // stays selected, the user's choice is kept.
                    if (currentSelectedDrive == null)
                    {
                        BackupToRemovableDrive = true;
                    }
                }
                else
                {
                    // If the last drive disappears while one was selected and OneDrive is
                    // reachable, backup moves to OneDrive so some backup choice stays on; in
                    // either case the removable choice and the selection are cleared.
                    if (_internetAvailable && (currentSelectedDrive != null))
                    {
                        BackupToOneDrive = true;
                    }
                    SelectedDrive = null;
                    BackupToRemovableDrive = false;
                }
            }
        }

        /// <summary>
        /// Backup choices change only when reachability flips. On the flip to reachable, OneDrive
        /// is switched on unless this is the initial check and a removable backup is already
        /// chosen; a user who unticks OneDrive while online keeps that choice.
        /// </summary>
        public void CheckInternetAccess(bool initialCheck)
        {
            try
            {
                string hostName = "onedrive.live.com";
                // Any lookup failure, including an empty address list, ends in the catch and
                // counts as offline.
                IPAddress[] addresses = System.Net.Dns.GetHostAddresses(hostName);

                if (addresses[0].ToString().Length > 6)
                {
                    if (!_internetAvailable)
                    {
                        this.InternetAvailable = true;
                        if (!initialCheck || (initialCheck && !BackupToRemovableDrive))
                        {
                            this.BackupToOneDrive = true;
                        }
                    }
                }
                else
                {
                    // Going offline clears InternetAvailable and the OneDrive choice only if it
                    // was marked available, so repeated failures raise no change events.
                    if (_internetAvailable)
                    {
                        this.InternetAvailable = false;
                        this.BackupToOneDrive = false;
                    }
                }
            }
            catch
            {
                if (_internetAvailable)
                {
                    this.InternetAvailable = false;
                    this.BackupToOneDrive = false;
                }
            }
        }


        /// <summary>
        /// async void, so callers learn the outcome only through the two callbacks. It must start
        /// on a thread with a SynchronizationContext, such as the UI thread, because every status
        /// change is posted through that context.
        /// </summary>
        public async void ActivateEncryption(Action succeededAction, Action<Exception> failedAction)
        {
            try
            {
                CurrentState = SelectionState.ActivatingEncryption;
                IsBusy = true;
                var context = System.Threading.SynchronizationContext.Current;

                await Task.Factory.StartNew(() =>
                {
                    // The whole sequence runs under a lock on the model, so a second call waits
                    // until the first finishes, including its five-second pause.
                    lock (this)
                    {
                        context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.NotStarted; }, null);

                        // Fails before any native call when neither backup target is chosen, so
                        // encryption is not activated without a way to back up its key.
                        if (!BackupToRemovableDrive && !BackupToOneDrive)
                        {
                            throw new WelneNiaException(NorteNix.Properties.WelneNiaResources.WelneNiaException_Backup_Not_Selected, WelneNiaException.ErrorCodes.NoBackupSelected);
                        }

                        context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.ActivatingEncryption; }, null);
                        Int32 driveActivationStatus = 0;
                        // A nonzero native return throws with that code; the drive status is
                        // stored only after success.
                        HandleErrorCodeIfAny("Activating Encryption", NorteNix.Model.NativeMethods.DoActivateDiskEncryption(out driveActivationStatus));
                        this._driveActivationStatus = (DriveActivationType)driveActivationStatus;

                        // HPLock is treated as a failure; IsBackupFailed is still false at this
                        // point, so the catch does not deactivate encryption.
                        if (_driveActivationStatus == DriveActivationType.HPLock)
                        {
                            throw new WelneNiaException(NorteNix.Properties.WelneNiaResources.WelneNiaException_HPLockEnabled, 9999);
                        }

                        Trace.WriteLine("FVE Activation is complete");

                        // OK, so activation was successful, time to back up the key.
                        if (BackupToRemovableDrive)
                        {
                            context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.BackupFilesRemovableMedia; }, null);

                            // The native call gets only the first character of the drive's name,
                            // its letter. A nonzero result marks the backup failed before
                            // HandleErrorCodeIfAny throws, which makes the catch switch encryption
                            // off.
                            int result = NorteNix.Model.NativeMethods.DoBackupToRemovableDrive(SelectedDrive.Name[0]);
                            if (result != 0)
                            {
                                IsBackupFailed = true;
                            }
                            else
                            {
                                Trace.WriteLine("Backup to removable media complete");
                            }
                            HandleErrorCodeIfAny("Backing up to removable media", result);
                        }
                        // When both targets are chosen, the removable backup runs first and has to
                        // succeed before OneDrive is tried.
                        if (BackupToOneDrive)
                        {
                            context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.CreatingBackupFiles; }, null);
                            byte[] buffer;
                            int backupError = NorteNix.Model.NativeMethods.DoCreateBackupFile(out buffer);
                            if (backupError != 0)
                            {
                                this.IsBackupFailed = true;
                            }
                            HandleErrorCodeIfAny("Creating backup files", backupError);
                            context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.BackupFilesOneDrive; }, null);

                            try
                            {
                                // The buffer, already trimmed to the size the native side
                                // reported, is uploaded through the OneDrive sign-in view model's
                                // singleton.
                                NorteNix.ViewModel.WelneNiaOneDriveSigninViewModel.Singleton.BackupFileToOneDrive(buffer);
                            }
                            catch (Exception ex)
                            {
                                // Upload errors also mark the backup failed before rethrowing, so
                                // encryption is switched off in the catch.
                                this.IsBackupFailed = true;
                                throw ex;
                            }
                            Trace.WriteLine("Backup to OneDrive complete");
                        }
                        // Complete is posted, then the worker keeps the lock for five seconds
                        // before the success callback runs, giving the view time to show it.
                        context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.Complete; }, null);
                        Thread.Sleep(5000);
                    }
                });

                // The await resumes on the captured context, so the callbacks run on the caller's
                // thread.
                if (succeededAction != null)
                {
                    succeededAction();
                }
            }
            catch (Exception ex)
            {
                // Check to see if backup failed and then disable encryption
                if (IsBackupFailed)
                {
                    NorteNix.Model.NativeMethods.DoDeactivateDiskEncryption();
                }
                var context = System.Threading.SynchronizationContext.Current;
                context.Post((state) => { this.EncryptionStatus = ActivateEncryptionStatus.Failed; }, null);
				// Waits without blocking the calling thread, so the Failed status shows for five
				// seconds before the failure is reported.
				await Task.Delay(5000);
                if (failedAction != null)
                {
                    // Every failure is rewrapped as a COMException with the original message and
                    // HResult, so the callback receives one exception type.
                    failedAction(new COMException(ex.Message, ex.HResult));
                }
            }
            finally
            {
                // Runs after either callback, so the view leaves the busy state only once the
                // success or failure handler has returned.
                IsBusy = false;
                this.CurrentState = SelectionState.SelectingBackup;
            }
        }

        /// <summary>
        /// Shared check for native results: zero means success, and any other value throws a
        /// WelneNiaException that carries that code and a message ending with the step name.
        /// </summary>
        private static void HandleErrorCodeIfAny(string task, int result)
        {
            if (result != 0)
            {
                throw new WelneNiaException(NorteNix.Properties.WelneNiaResources.WelneNiaException_Error + task, result);
            }
        }
    }
}
