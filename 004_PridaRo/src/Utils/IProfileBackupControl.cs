/*
 * A profile backup reports ProfileBackupProgress through the inherited IProgress Report, reads
 * IsCancellationRequested and calls WaitIfPaused on this control.
 */
using System;

namespace PridaRo.Utils;

internal interface IProfileBackupControl : IProgress<ProfileBackupProgress>
{
    bool IsCancellationRequested { get; }

    void WaitIfPaused();
}
