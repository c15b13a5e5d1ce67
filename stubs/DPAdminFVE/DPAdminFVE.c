/*
 * Stand-in for DPAdminFVE.dll, the native full-disk-encryption library, which is not to be had.
 * It encrypts nothing: it keeps in the process whether encryption is active and the recovery
 * record that activation makes. Environment variables choose the rest:
 *   DPADMINFVE_ACTIVATION_TYPE   0 Software, 1 Hardware, 2 HPLock (default 0)
 *   DPADMINFVE_INTEGRITY_FAILED  1 makes IsIntegrityCheckFailed report a failure
 *   DPADMINFVE_FAIL              the name of a function, which then returns a nonzero code
 * Built as libDPAdminFVE.so, where Mono looks for DPAdminFVE.dll:
 *   gcc -shared -fPIC -o libDPAdminFVE.so DPAdminFVE.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define FVE_ERROR 1
#define KEY_GROUPS 8

static int active;
static char record[128];
static int record_length;

static int fails(const char *function)
{
    const char *name = getenv("DPADMINFVE_FAIL");
    return name != NULL && strcmp(name, function) == 0;
}

int ActivateDiskEncryption(int *driveActivationStatus)
{
    const char *type = getenv("DPADMINFVE_ACTIVATION_TYPE");
    int i;

    if (fails("ActivateDiskEncryption"))
        return FVE_ERROR;
    srand((unsigned)time(NULL) ^ (unsigned)clock());
    record_length = sprintf(record, "Recovery key:");
    for (i = 0; i < KEY_GROUPS; i++)
        record_length += sprintf(record + record_length, "%c%06d", i == 0 ? ' ' : '-', rand() % 1000000);
    active = 1;
    *driveActivationStatus = type != NULL ? atoi(type) : 0;
    return 0;
}

int DeactivateDiskEncryption(void)
{
    if (fails("DeactivateDiskEncryption"))
        return FVE_ERROR;
    active = 0;
    return 0;
}

int IsFveActive(void)
{
    return active;
}

int IsIntegrityCheckFailed(void)
{
    const char *failed = getenv("DPADMINFVE_INTEGRITY_FAILED");
    return failed != NULL && strcmp(failed, "1") == 0;
}

int CreateBackupFile(unsigned char *buffer, int bufferSize, int *returnBufferSize)
{
    *returnBufferSize = 0;
    if (fails("CreateBackupFile") || !active || record_length > bufferSize)
        return FVE_ERROR;
    memcpy(buffer, record, record_length);
    *returnBufferSize = record_length;
    return 0;
}

int BackupToRemovableDrive(char driveLetter)
{
    (void)driveLetter;
    if (fails("BackupToRemovableDrive") || !active)
        return FVE_ERROR;
    return 0;
}
