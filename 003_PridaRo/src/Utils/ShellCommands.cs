/*
 * Turns a shell context-menu command line into a validated request, maps extraction command ids to
 * destination plans, copies staged extracted files into their final destination, and tracks
 * progress for display. Parse checks the argument layout and looks up the command id in a
 * tab-separated catalog embedded as a resource. ShellExtractionPlan then computes one destination
 * per archive, adding numbered suffixes to clashing folders. CommitAsync walks the staging tree,
 * copies each file through a temporary file and reports through callbacks, and its Progress
 * records feed ShellExtractionProgress.Commit. ShellExtractionProgress needs BeginCommit before
 * Commit updates count, and Complete freezes it at 100 percent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace PridaRo.Utils
{
    /// <summary>
    /// Holds the command id from the second argument and the fully qualified, normalized paths that
    /// follow the "--" separator.
    /// </summary>
    internal sealed record ShellCommandRequest(string CommandId, IReadOnlyList<string> Paths)
    {
        internal const string Switch = "--shell-command";

        /// <summary>
        /// Matching is ordinal, so the switch must come first and be exactly cased; an empty array
        /// is never a shell command.
        /// </summary>
        internal static bool IsShellCommand(string[] arguments) =>
            arguments.Length != 0 && string.Equals(arguments[0], Switch, StringComparison.Ordinal);

        /// <summary>
        /// True only when the switch is followed by one of the extraction ids below; the remaining
        /// arguments are not checked here.
        /// </summary>
        internal static bool IsQuickExtraction(string[] arguments) =>
            IsShellCommand(arguments) && arguments.Length > 1 && IsExtractionCommand(arguments[1]);

        internal static bool IsExtractionCommand(string commandId) =>
            commandId is "extract-here" or "extract-folder" or "extract-all-to" or "extract-to" or
                "extract-all-here" or "extract-all-folders" or "extract-all-to-folders";

        /// <summary>
        /// The expected layout is switch, command id, "--", then at least one path, so fewer than
        /// four arguments or a missing separator fails. Example: ["--shell-command",
        /// "extract-here", "--", "C:\a.zip"] yields id extract-here with one path.
        /// </summary>
        internal static ShellCommandRequest Parse(string[] arguments)
        {
            if (!IsShellCommand(arguments) || arguments.Length < 4 || arguments[2] != "--")
                throw new InvalidDataException(StringUtils.GetResString("shellCommandSyntax"));

            using Stream catalogStream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("PridaRo.ShellContextMenu.Commands.tsv")
                ?? throw new InvalidOperationException(StringUtils.GetResString("shellCommandCatalogMissing"));
            using StreamReader catalog = new(catalogStream);

            // Each catalog line must have exactly four tab-separated fields; field 0 is matched
            // against the command id and field 3 gives the selection kind. A later matching line
            // overwrites an earlier one, and a malformed line anywhere fails the whole parse, even
            // after a match.
            string? selection = null;
            for (string? line; (line = catalog.ReadLine()) != null;)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                string[] fields = line.Split('\t');
                if (fields.Length != 4) throw new InvalidDataException(StringUtils.GetResString("shellCommandCatalogInvalid"));
                if (fields[0] == arguments[1]) selection = fields[3];
            }
            if (selection == null)
                throw new InvalidDataException(string.Format(StringUtils.GetResString("shellCommandUnknown"), arguments[1]));

            string[] paths = arguments.Skip(3).ToArray();
            if (paths.Length > 10000 ||
                ((selection is "single" or "obfuscate" or "deobfuscate") && paths.Length != 1) ||
                (selection == "multiple" && paths.Length < 2))
                throw new InvalidDataException(StringUtils.GetResString("shellCommandSelectionInvalid"));

            for (int index = 0; index < paths.Length; ++index)
            {
                string path = paths[index];
                // Rejects blank entries, embedded NUL characters and relative or drive-relative
                // paths. GetFullPath then collapses segments such as "..", so later comparisons
                // see canonical forms.
                if (string.IsNullOrWhiteSpace(path) || path.IndexOf('\0') >= 0 || !Path.IsPathFullyQualified(path))
                    throw new InvalidDataException(StringUtils.GetResString("shellCommandAbsolutePaths"));
                paths[index] = Path.GetFullPath(path);
            }
            // Wraps the array read-only so holders of the request cannot change the validated
            // list.
            return new ShellCommandRequest(arguments[1], Array.AsReadOnly(paths));
        }
    }

    /// <summary>
    /// ChooseDestination sends output to a caller-supplied folder instead of beside each archive;
    /// SeparateFolders gives each archive its own subfolder named after it.
    /// </summary>
    internal sealed record ShellExtractionPlan(bool ChooseDestination, bool SeparateFolders)
    {
        /// <summary>
        /// Unknown ids throw, so every id accepted by IsExtractionCommand must appear in one of
        /// these arms.
        /// </summary>
        internal static ShellExtractionPlan FromCommand(string id) => id switch
        {
            "extract-here" or "extract-all-here" => new(false, false),
            "extract-folder" or "extract-all-folders" => new(false, true),
            "extract-all-to" or "extract-to" => new(true, false),
            "extract-all-to-folders" => new(true, true),
            _ => throw new ArgumentOutOfRangeException(nameof(id))
        };

        /// <summary>
        /// Example: for C:\in\data.tar.gz with SeparateFolders and no chosen destination, the
        /// directory is C:\in and the folder is data.tar, because only the last extension is
        /// stripped, giving C:\in\data.tar.
        /// </summary>
        internal string GetDestination(string archive, string chosenDestination)
        {
            string directory = ChooseDestination ? chosenDestination : Path.GetDirectoryName(archive)!;
            if (string.IsNullOrWhiteSpace(directory) || !Path.IsPathFullyQualified(directory))
                throw new InvalidDataException(StringUtils.GetResString("shellExtractionDestinationAbsolute"));
            if (!SeparateFolders) return Path.GetFullPath(directory);

            // Trailing spaces and dots are trimmed from the folder name, and a name left empty
            // falls back to Archive, so an archive named .zip lands in a folder named Archive.
            string folder = Path.GetFileNameWithoutExtension(archive).TrimEnd(' ', '.');
            if (string.IsNullOrWhiteSpace(folder)) folder = "Archive";
            return Path.GetFullPath(Path.Combine(directory, folder));
        }

        /// <summary>
        /// Returns one destination per archive in input order. Without SeparateFolders, duplicates
        /// are kept because the archives share one directory.
        /// </summary>
        internal IReadOnlyList<string> GetDestinations(IReadOnlyList<string> archives, string chosenDestination)
        {
            string[] candidates = archives.Select(archive => GetDestination(archive, chosenDestination)).ToArray();
            var literal = new HashSet<string>(candidates, StringComparer.OrdinalIgnoreCase);
            var reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var destinations = new string[candidates.Length];
            for (int index = 0; index < candidates.Length; ++index)
            {
                string destination = candidates[index];
                // When a folder has already been handed out, suffixes count up from 2, skipping
                // any name that equals another archive's own candidate or was already reserved,
                // ignoring case. Example: a.zip from two directories extracted to chosen folder X
                // both yield X\a, so the second becomes X\a (2).
                if (SeparateFolders && !reserved.Add(destination))
                {
                    int suffix = 2;
                    do destination = candidates[index] + " (" + suffix++ + ")";
                    while (literal.Contains(destination) || !reserved.Add(destination));
                }
                destinations[index] = destination;
            }
            return destinations;
        }
    }

    internal static class ShellExtractionCommit
    {
        /// <summary>
        /// Done and Total count items, folders and files alike, while Bytes and FileSize describe
        /// the file currently being copied.
        /// </summary>
        internal sealed record Progress(string Path, long Done, long Total, long Bytes, long FileSize);

        /// <summary>
        /// Runs the commit on the thread pool. resolveConflict returns true to replace, false to
        /// skip and null to cancel, and checkpoint is awaited before each directory scan, each item
        /// and each chunk copied.
        /// </summary>
        internal static Task CommitAsync(
            string staging,
            string destination,
            IReadOnlySet<string> archives,
            Func<string, Task<bool?>> resolveConflict,
            Func<Task>? checkpoint = null,
            Action<string>? reportFile = null,
            Action<Progress>? progress = null,
            Action<string, bool>? completed = null)
            => Task.Run(() => CommitCoreAsync(
                staging, destination, archives, resolveConflict, checkpoint, reportFile, progress, completed));

        private static async Task CommitCoreAsync(
            string staging,
            string destination,
            IReadOnlySet<string> archives,
            Func<string, Task<bool?>> resolveConflict,
            Func<Task>? checkpoint,
            Action<string>? reportFile,
            Action<Progress>? progress,
            Action<string, bool>? completed)
        {
            // The staging tree is listed completely before anything is copied, depth-first with a
            // stack, with reparse-point checks on the root and on each entry. The staging root
            // itself is not an item, and each folder is listed before its contents, so creating
            // targets in list order works.
            ExtractionPathSafety.RejectReparsePoints(staging);
            var items = new List<(string Path, bool Directory)>();
            var pending = new Stack<string>([staging]);
            while (pending.Count > 0)
            {
                if (checkpoint != null) await checkpoint();
                string directory = pending.Pop();
                if (!string.Equals(directory, staging, StringComparison.OrdinalIgnoreCase)) items.Add((directory, true));
                foreach (string path in Directory.EnumerateFileSystemEntries(directory))
                {
                    ExtractionPathSafety.RejectReparsePoints(path);
                    if (Directory.Exists(path)) pending.Push(path);
                    else items.Add((path, false));
                }
            }

            long done = 0;
            string root;
            // Resolves the destination root through ExtractionPathSafety and stops if it matches
            // one of the source archives.
            root = ExtractionPathSafety.Destination(destination, ".");
            if (archives.Contains(root)) throw new IOException(string.Format(StringUtils.GetResString("shellExtractionOverwriteSource"), root));
            Directory.CreateDirectory(root);
            var buffer = new byte[256 * 1024];
            foreach ((string sourcePath, bool directory) in items)
            {
                if (checkpoint != null) await checkpoint();
                // Each target is the item's path relative to staging, resolved again under the
                // destination, and it is checked against the archive set so no source archive is
                // overwritten.
                string target = ExtractionPathSafety.Destination(destination, Path.GetRelativePath(staging, sourcePath));
                if (archives.Contains(target)) throw new IOException(string.Format(StringUtils.GetResString("shellExtractionOverwriteSource"), target));
                // Progress is reported before each item with zero bytes, during copying with
                // running bytes, and afterwards with done incremented.
                long size = directory ? 0 : new FileInfo(sourcePath).Length;
                progress?.Invoke(new Progress(target, done, items.Count, 0, size));
                if (directory)
                {
                    Directory.CreateDirectory(target);
                }
                else
                {
                    reportFile?.Invoke(target);
                    bool replace = false;
                    // An existing file goes to resolveConflict: null cancels the whole commit,
                    // false counts the file as done and skips it, and true sets replace for the
                    // final move.
                    if (File.Exists(target))
                    {
                        bool? choice = await resolveConflict(target);
                        if (!choice.HasValue) throw new OperationCanceledException();
                        if (!choice.Value)
                        {
                            progress?.Invoke(new Progress(target, ++done, items.Count, 0, size));
                            continue;
                        }
                        replace = true;
                    }
                    // Data is first copied into a uniquely named temporary file in the target's
                    // folder, so the target is replaced only by a move once the copy is complete.
                    // The finally block deletes the temporary file if the move did not happen.
                    string temporary = Path.Combine(Path.GetDirectoryName(target)!,
                        ".zgx-" + Guid.NewGuid().ToString("N") + ".tmp");
                    try
                    {
                        using (var stream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, 256 * 1024, true))
                        using (var output = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 256 * 1024, true))
                        {
                            long copied = 0;
                            for (int read; (read = await stream.ReadAsync(buffer)) > 0;)
                            {
                                if (checkpoint != null) await checkpoint();
                                await output.WriteAsync(buffer.AsMemory(0, read));
                                copied += read;
                                progress?.Invoke(new Progress(target, done, items.Count, copied, size));
                            }
                        }
                        if (checkpoint != null) await checkpoint();
                        // The source's modification time is carried over, and the target is
                        // checked for reparse points just before the move.
                        File.SetLastWriteTimeUtc(temporary, File.GetLastWriteTimeUtc(sourcePath));
                        ExtractionPathSafety.RejectReparsePoints(target);
                        File.Move(temporary, target, replace);
                    }
                    finally
                    {
                        if (File.Exists(temporary)) File.Delete(temporary);
                    }
                }
                // Reached for directories and copied files, but not for skipped files.
                completed?.Invoke(target, directory);
                progress?.Invoke(new Progress(target, ++done, items.Count, size, size));
            }
        }
    }

    /// <summary>
    /// Progress state that reads and changes its fields only under gate. With includesCommit,
    /// staging records only the total, and the percentage is driven by the commit phase alone.
    /// </summary>
    internal sealed class ShellExtractionProgress
    {
        internal sealed record Snapshot(string Name, int Percent, long Done, long Total, long Bytes, long FileSize);

        /// <summary>
        /// True while a commit is expected but has not started and the work is not finished.
        /// </summary>
        internal bool IsPreparing { get { lock (gate) return includesCommit && !committing && !finished; } }

        private readonly object gate = new();
        private readonly bool includesCommit;
        private Snapshot snapshot = new("", 0, 0, 0, 0, 0);
        private bool committing, finished;

        internal ShellExtractionProgress(bool includesCommit) => this.includesCommit = includesCommit;

        internal Snapshot Read() { lock (gate) return snapshot; }

        /// <summary>
        /// Ignored once the commit has started or finished. A new name given without bytes or
        /// fileSize resets both to zero, so the previous file's sizes are not shown.
        /// </summary>
        internal void Stage(string? name = null, long? done = null, long? total = null, long? bytes = null, long? fileSize = null, double? percent = null)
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
                    Bytes = bytes ?? (name != null ? 0 : snapshot.Bytes),
                    FileSize = fileSize ?? (name != null ? 0 : snapshot.FileSize)
                };
                // Uses percent when given, otherwise Done/Total, then floors and clamps it to
                // 0–100. The shown percentage never goes down and stays at most 99 until Complete;
                // Done 3 of Total 7 gives 42.86, floored to 42.
                int value = (int)Math.Floor(Math.Clamp(percent ?? (snapshot.Total > 0 ? snapshot.Done * 100.0 / snapshot.Total : 0), 0, 100));
                snapshot = snapshot with { Percent = Math.Max(snapshot.Percent, Math.Min(99, value)) };
            }
        }

        internal void BeginCommit()
        {
            lock (gate)
            {
                if (finished) return;
                committing = true;
                // Resets everything except Total, so the commit phase starts counting from zero
                // percent.
                snapshot = new("", 0, 0, snapshot.Total, 0, 0);
            }
        }

        internal void Commit(ShellExtractionCommit.Progress progress)
        {
            lock (gate)
            {
                if (!committing || finished) return;
                // Percent is floored from Done/Total and clamped between the previous percent and
                // 99. Example: Done 1 of Total 3 gives 33, and a later lower value still shows 33.
                int value = progress.Total > 0 ? (int)Math.Floor(100.0 * progress.Done / progress.Total) : 0;
                snapshot = new(progress.Path, Math.Clamp(value, snapshot.Percent, 99), progress.Done, progress.Total, progress.Bytes, progress.FileSize);
            }
        }

        /// <summary>
        /// Sets finished so later Stage, BeginCommit and Commit calls are ignored, and pins the
        /// percentage at 100.
        /// </summary>
        internal void Complete() { lock (gate) { finished = true; snapshot = snapshot with { Percent = 100 }; } }
    }
}
