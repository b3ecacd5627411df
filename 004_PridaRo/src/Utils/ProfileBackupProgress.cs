/*
 * Carries a read-only snapshot of backup progress and lets backup loops ask, through the same
 * progress object, whether to keep going.
 */
namespace PridaRo.Utils
{
    internal sealed class ProfileBackupProgress
    {
        public int Percentage { get; init; }
        public int ProcessedFiles { get; init; }
        public int TotalFiles { get; init; }
        public string CurrentFile { get; init; }
        public long CurrentBytes { get; init; }
        public long TotalBytes { get; init; }
    }

    internal static class ProfileBackupControl
    {
        public static bool ShouldContinue(System.IProgress<ProfileBackupProgress> progress)
        {
            // Only a reporter that also implements IProfileBackupControl can pause or stop the
            // loop; any other reporter, including null, lets it continue.
            if (progress is not IProfileBackupControl control)
            {
                return true;
            }

            // WaitIfPaused is called before cancellation is read.
            control.WaitIfPaused();
            return !control.IsCancellationRequested;
        }
    }
}
