using System.Threading.Tasks;

namespace PridaRo.Utils;

/// <summary>
/// Contract between an extraction job and its UI for progress, passwords and checkpoints.
/// </summary>
internal interface IExtractionInteraction
{
    /// <summary>
    /// Settable so both the job and the UI can mark the run canceled.
    /// </summary>
    bool HasCanceled { get; set; }

    /// <summary>
    /// Awaited between steps so the job can pause or stop there.
    /// </summary>
    Task CheckpointAsync();

    /// <summary>
    /// firstTry tells the UI whether an earlier password was rejected; applyToAll offers the answer
    /// for later entries.
    /// </summary>
    Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry);

    void ReportStagePercent(int percent);

    void SetTotalEntries(long count);

    void SetCurrentEntry(string name);

    void UpdateProgress(long done, long total, bool updateLog = true);

    void UpdateFileProgress(long done, long total);

    void UpdateCrcCheckedCount(long count);

    void RecordExtractedEntry(string name, bool directory, bool committed = false);

    /// <summary>
    /// Asked before a file that already exists is written: returns the path to write (the file
    /// itself, or a free name beside it), or null to keep the file and skip the entry; a cancel
    /// throws OperationCanceledException. Without an answer the file is replaced.
    /// </summary>
    Task<string> ResolveOverwriteAsync(string target, System.DateTime entryTime) => Task.FromResult(target);
}
