/*
 * Callbacks a compression run uses: it reads the cancel and pause flags through these, and sends
 * out preparing notes, progress per entry and per file, and notices tagged with a
 * CompressionNoticeKind.
 */
namespace PridaRo.Utils;

internal interface ICompressionInteraction
{
    bool IsCancellationRequested { get; }

    bool IsPaused { get; }

    void ReportPreparing(string entry);

    void ReportDeterminate();

    void ReportProgress(string entry, int done, int total, long bytes, long size);

    void ReportFileProgress(string entry, long bytes, long size);

    void Notify(string title, string message, CompressionNoticeKind kind);
}
