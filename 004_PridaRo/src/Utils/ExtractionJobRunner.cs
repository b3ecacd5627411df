/*
 * Tracks the progress of an extraction job for display, with all state guarded by one lock so
 * readers on other threads always get a whole snapshot. Calls are expected in the order Stage
 * during preparation, then BeginCommit, then Commit, and finally Complete. Complete may come at
 * any point and makes later Stage and Commit calls do nothing. The percentage never drops within a
 * phase and stays at 99 or below until Complete sets it to 100. When a commit phase is expected,
 * Stage only records the total, and Commit supplies the file details.
 */
using System;

namespace PridaRo.Utils
{
    internal sealed class ShellExtractionProgress
    {
        /// <summary>
        /// When true, staging records only the total, because per-file detail is reported later
        /// through Commit.
        /// </summary>
        private readonly bool includesCommit;
        private readonly object gate = new();
        private bool committing, finished;
        private Snapshot snapshot = new("", 0, 0, 0, 0, 0);

        /// <summary>
        /// True only before BeginCommit or Complete, and only when a commit phase was announced at
        /// construction.
        /// </summary>
        internal bool IsPreparing
        {
            get
            {
                lock (gate)
                    return includesCommit && !committing && !finished;
            }
        }

        internal ShellExtractionProgress(bool includesCommit) => this.includesCommit = includesCommit;

        internal Snapshot Read()
        {
            lock (gate) return snapshot;
        }

        /// <summary>
        /// Passing a name starts a new file, so Bytes and FileSize drop to 0 unless they are given
        /// too. Without an explicit percent it is worked out from done and total: done 3 of total 8
        /// gives 37.5, floored to 37, then capped at 99.
        /// </summary>
        internal void Stage(string? name = null, long? done = null, long? total = null,
            long? bytes = null, long? fileSize = null, double? percent = null)
        {
            lock (gate)
            {
                if (committing || finished) return;
                if (includesCommit)
                {
                    snapshot = snapshot with { Total = total ?? snapshot.Total };
                    return;
                }
                snapshot = snapshot with
                {
                    Name = name ?? snapshot.Name,
                    Done = done ?? snapshot.Done,
                    Total = total ?? snapshot.Total,
                    Bytes = bytes ?? (name is null ? snapshot.Bytes : 0),
                    FileSize = fileSize ?? (name is null ? snapshot.FileSize : 0)
                };
                var calculated = (int)Math.Floor(Math.Clamp(
                    percent ?? (snapshot.Total > 0 ? snapshot.Done * 100.0 / snapshot.Total : 0), 0, 100));
                // The percentage never moves backward.
                snapshot = snapshot with { Percent = Math.Max(snapshot.Percent, Math.Min(99, calculated)) };
            }
        }

        internal void BeginCommit()
        {
            lock (gate)
            {
                if (finished) return;
                committing = true;
                // Only Total carries over, so the commit phase starts again from 0 percent.
                snapshot = new("", 0, 0, snapshot.Total, 0, 0);
            }
        }

        internal void Commit(ShellExtractionCommit.Progress progress)
        {
            lock (gate)
            {
                if (!committing || finished) return;
                // Snapshot.Percent is at most 99 here, so the clamp's lower bound never exceeds
                // its upper bound. For example, a previous 40 and a new 35 keeps 40, and 100 is
                // held at 99.
                var calculated = progress.Total > 0 ? (int)Math.Floor(100.0 * progress.Done / progress.Total) : 0;
                snapshot = new(progress.Path, Math.Clamp(calculated, snapshot.Percent, 99),
                    progress.Done, progress.Total, progress.Bytes, progress.FileSize);
            }
        }

        internal void Complete()
        {
            lock (gate)
            {
                // Works in any state and only sets the finished flag, so later Stage and Commit
                // calls are ignored.
                finished = true;
                snapshot = snapshot with { Percent = 100 };
            }
        }

        internal sealed record Snapshot(string Name, int Percent, long Done, long Total,
            long Bytes, long FileSize);
    }

    /// <summary>
    /// Invokes the callback directly on the reporting thread; no synchronization context is
    /// captured.
    /// </summary>
    internal sealed class CallbackProgress<T>(Action<T> report) : IProgress<T>
    {
        public void Report(T value) => report(value);
    }
}
