/*
 * Thin static wrappers over a native library's exports for disk encryption: switching it on and
 * off, asking whether it is active or its integrity check failed, and backing the key up to a
 * removable drive or into a byte buffer. Each public Do method forwards its call and passes the
 * native result straight back.
 */
using System;
using System.Runtime.InteropServices;

namespace NorteNix.Model
{
    public sealed class NativeMethods
    {
        const int MAXBUFFERSIZE = 8192;
        [DllImport("DPAdminFVE.dll")]
        private static extern int CreateBackupFile([Out]byte[] buffer, int bufferSize, out int returnBufferSize);

        [DllImport("DPAdminFVE.dll")]
        private static extern int BackupToRemovableDrive(char driveLetter);

        [DllImport("DPAdminFVE.dll")]
        private static extern int ActivateDiskEncryption(out Int32 driveActivationStatus);

        [DllImport("DPAdminFVE.dll")]
        private static extern bool IsIntegrityCheckFailed();

        [DllImport("DPAdminFVE.dll")]
        private static extern bool IsFveActive();

        [DllImport("DPAdminFVE.dll")]
        private static extern int DeactivateDiskEncryption();

        public static int DoCreateBackupFile(out byte[] buffer)
        {
            // The native call fills at most 8192 bytes and reports how many it wrote; the array is
            // then shrunk to that count, so a reported size of 300 gives a 300-byte buffer.
            buffer = new byte[MAXBUFFERSIZE];
            int returnSize = 0;
            int errorResult = CreateBackupFile(buffer, MAXBUFFERSIZE, out returnSize);
            Array.Resize(ref buffer, returnSize);
            return errorResult;
        }

        public static int DoBackupToRemovableDrive(char driveLetter)
        {
            return BackupToRemovableDrive(driveLetter);
        }

        public static int DoActivateDiskEncryption(out int driveActivationStatus)
        {
            return ActivateDiskEncryption(out driveActivationStatus);
        }

        public static bool DoIsIntegrityCheckFailed()
        {
            return IsIntegrityCheckFailed();
        }

        public static bool DoIsFveActive()
        {
            return IsFveActive();
        }

        public static int DoDeactivateDiskEncryption()
        {
            return DeactivateDiskEncryption();
        }
    }
}
