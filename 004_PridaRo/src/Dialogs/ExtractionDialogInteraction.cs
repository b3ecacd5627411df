/*
 * Adapts the extraction progress dialog to IExtractionInteraction, so extraction code can report
 * progress, honor pause and cancel, and ask for passwords or overwrite decisions. Most members
 * forward straight to the dialog. Password prompts are marshalled to the dialog's UI thread and
 * completed through a task.
 */
using System;
using System.Threading.Tasks;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    internal sealed class ExtractionDialogInteraction(dlgExtrProgress dialog) : IExtractionInteraction
    {
        public bool HasCanceled
        {
            get => dialog.HasCanceled;
            set => dialog.HasCanceled = value;
        }

        public async Task CheckpointAsync()
        {
            // Polls every 100 ms while paused. Cancelling during a pause ends the wait, and either
            // way cancellation surfaces as OperationCanceledException.
            while (dialog.IsPaused && !dialog.HasCanceled)
                await Task.Delay(100);
            if (dialog.HasCanceled)
                throw new OperationCanceledException();
        }

        public Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry)
        {
            // Continuations run asynchronously, so the awaiting extraction code does not resume
            // inline on the UI thread when the result is set.
            var result = new TaskCompletionSource<ExtractionPasswordResult>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            var queued = dialog.DispatcherQueue.TryEnqueue(async delegate
            {
                try
                {
                    var value = await dialog.RequestExtractionPasswordAsync(entry, applyToAll, firstTry);
                    result.TrySetResult(new ExtractionPasswordResult(value.Cancel, value.Skip, value.Password, value.ApplyAll));
                }
                catch (Exception ex)
                {
                    result.TrySetException(ex);
                }
            });
            // TryEnqueue returns false when the queue no longer accepts work, so the caller gets
            // an exception instead of a task that never completes.
            if (!queued)
                result.TrySetException(new InvalidOperationException(StringUtils.GetResString("shellExtractionClosing")));
            return result.Task;
        }

        public void ReportStagePercent(int percent) => dialog.ReportShellStagePercent(percent);
        public void SetTotalEntries(long count) => dialog.SetTotalEntries(count);
        public void SetCurrentEntry(string name) => dialog.SetCurrentEntry(name);
        public void UpdateProgress(long done, long total, bool updateLog = true) =>
            dialog.UpdateProgress(done, total, updateLog);
        public void UpdateFileProgress(long done, long total) => dialog.UpdateFileProgress(done, total);
        public void UpdateCrcCheckedCount(long count) => dialog.UpdateCrcCheckedCount(count);
        public void RecordExtractedEntry(string name, bool directory, bool committed = false) =>
            dialog.RecordExtractedEntry(name, directory, committed);
        public Task<string> ResolveOverwriteAsync(string target, DateTime entryTime) =>
            dialog.ResolveDirectOverwriteAsync(target, entryTime);
    }
}
