/*
 * Kinds of restore script that can go with a backup; None is the zero default.
 */
namespace PridaRo.Utils;

internal enum BackupRestoreScript
{
    None,
    PowerShell,
    Bash,
}
