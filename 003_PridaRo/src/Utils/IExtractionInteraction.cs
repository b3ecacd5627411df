/*
 * Declares a three-value admin policy mode and the callback contract an extraction routine uses to
 * honour cancellation, ask for passwords, and report stage, entry, byte, CRC and extracted-entry
 * progress.
 */
using System.Threading.Tasks;

namespace PridaRo.Utils;

public enum AdminPolicyMode
{
    Unlocked,
    Locked,
    Enforced
}

internal interface IExtractionInteraction
{
    bool HasCanceled { get; set; }
    Task CheckpointAsync();
    Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry);
    void ReportStagePercent(int percent);
    void SetTotalEntries(long count);
    void SetCurrentEntry(string name);
    void UpdateProgress(long done, long total, bool updateLog = true);
    void UpdateFileProgress(long done, long total);
    void UpdateCrcCheckedCount(long count);
    void RecordExtractedEntry(string name, bool directory, bool committed = false);
}
