namespace NorteNix.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WelneNiaResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WelneNiaResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorteNix.Properties.WelneNiaResources", typeof(WelneNiaResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActivateDriveEncryptionStatus_ActivatingEncryption {
            get {
                return ResourceManager.GetString("ActivateDriveEncryptionStatus_ActivatingEncryption", resourceCulture);
            }
        }
        
        public static string ActivateDriveEncryptionStatus_Complete {
            get {
                return ResourceManager.GetString("ActivateDriveEncryptionStatus_Complete", resourceCulture);
            }
        }
        
        public static string ActivateDriveEncryptionStatus_Failed {
            get {
                return ResourceManager.GetString("ActivateDriveEncryptionStatus_Failed", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_EncryptionDescriptionOneDrv {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_EncryptionDescriptionOneDrv", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_EncryptionDescriptionOneDrvBold {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_EncryptionDescriptionOneDrvBold", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_EncryptionDescriptionRemDrv {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_EncryptionDescriptionRemDrv", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_EncryptionDescriptionRemDrvBold {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_EncryptionDescriptionRemDrvBold", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_IntegrityCheckFailed {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_IntegrityCheckFailed", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_OneDrive {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_OneDrive", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_PageAction {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_PageAction", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_PageDescription {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_PageDescription", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_PageSubDescription {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_PageSubDescription", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_PageTitle {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_PageTitle", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_RemovableMedia {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_RemovableMedia", resourceCulture);
            }
        }
        
        public static string DriveEncryptionSelection_StepTitle {
            get {
                return ResourceManager.GetString("DriveEncryptionSelection_StepTitle", resourceCulture);
            }
        }
        
        public static string Plugin_DisplayName {
            get {
                return ResourceManager.GetString("Plugin_DisplayName", resourceCulture);
            }
        }
        
        public static string Plugin_StatusFailure {
            get {
                return ResourceManager.GetString("Plugin_StatusFailure", resourceCulture);
            }
        }
        
        public static string Plugin_StatusFailureHPDriveLock {
            get {
                return ResourceManager.GetString("Plugin_StatusFailureHPDriveLock", resourceCulture);
            }
        }
        
        public static string Plugin_StatusFailureWithException {
            get {
                return ResourceManager.GetString("Plugin_StatusFailureWithException", resourceCulture);
            }
        }
        
        public static string Plugin_StatusSkipped {
            get {
                return ResourceManager.GetString("Plugin_StatusSkipped", resourceCulture);
            }
        }
        
        public static string Plugin_StatusSuccess {
            get {
                return ResourceManager.GetString("Plugin_StatusSuccess", resourceCulture);
            }
        }
        
        public static string WelneNiaException_Backup_Not_Selected {
            get {
                return ResourceManager.GetString("WelneNiaException_Backup_Not_Selected", resourceCulture);
            }
        }
        
        public static string WelneNiaException_Error {
            get {
                return ResourceManager.GetString("WelneNiaException_Error", resourceCulture);
            }
        }
        
        public static string WelneNiaException_HPLockEnabled {
            get {
                return ResourceManager.GetString("WelneNiaException_HPLockEnabled", resourceCulture);
            }
        }
        
        public static string WelneNiaException_OneDrv_Upload_Failed {
            get {
                return ResourceManager.GetString("WelneNiaException_OneDrv_Upload_Failed", resourceCulture);
            }
        }
    }
}
