/*
 * Moves an extracted tree from a staging folder into a destination on a thread-pool thread. It
 * first walks the staging tree, rejecting reparse points and collecting directories and files.
 * Each item's relative path is then mapped into the destination through
 * ExtractionPathSafety.Destination, and any target that matches a source archive aborts the
 * commit. Each file is copied to a temporary file beside its target and then moved into place. The
 * optional checkpoint is awaited between items and between chunks, resolveConflict decides what
 * happens to existing files, and the other callbacks report progress for each item.
 */
namespace PridaRo.Utils;

internal static class ShellExtractionCommit
{
    /// <summary>
    /// Task.Run keeps both the walk and the copy off the caller's thread. The returned task faults
    /// or cancels with whatever CommitCoreAsync throws.
    /// </summary>
    internal static Task CommitAsync(string staging, string destination,
        IReadOnlySet<string> archives,
        Func<string, Task<bool?>> resolveConflict, Func<Task>? checkpoint = null,
        Action<string>? reportFile = null,
        Action<Progress>? progress = null, Action<string, bool>? completed = null) =>
        Task.Run(() => CommitCoreAsync(staging, destination, archives, resolveConflict,
            checkpoint, reportFile, progress, completed));

    private static async Task CommitCoreAsync(string staging, string destination,
        IReadOnlySet<string> archives,
        Func<string, Task<bool?>> resolveConflict, Func<Task>? checkpoint,
        Action<string>? reportFile,
        Action<Progress>? progress, Action<string, bool>? completed)
    {
        ExtractionPathSafety.RejectReparsePoints(staging);
        var items = new List<(string Path, bool IsDirectory)>();
        // A directory is added to items when it is popped, before its entries are listed, so every
        // parent comes before its contents and is created first.
        var pending = new Stack<string>();
        pending.Push(staging);
        while (pending.Count > 0)
        {
            if (checkpoint != null) await checkpoint();
            string folder = pending.Pop();
            // The staging root itself is not an item; the comparison ignores case.
            if (!string.Equals(folder, staging, StringComparison.OrdinalIgnoreCase))
                items.Add((folder, true));
            foreach (string entry in Directory.EnumerateFileSystemEntries(folder))
            {
                ExtractionPathSafety.RejectReparsePoints(entry);
                // Each entry is checked for reparse points before Directory.Exists is called, so
                // the walk does not descend through a link.
                if (Directory.Exists(entry)) pending.Push(entry);
                else items.Add((entry, false));
            }
        }

        long done = 0;
        string commitPath = ExtractionPathSafety.Destination(destination, ".");
        // Committing here must never replace an archive that is still being read.
        if (archives.Contains(commitPath))
            throw new IOException(
                string.Format(StringUtils.GetResString("shellExtractionOverwriteSource"), commitPath));
        // The destination root is created even when the staging folder is empty.
        Directory.CreateDirectory(commitPath);
        var copyBuffer = new byte[256 * 1024];
        foreach (var item in items)
        {
            if (checkpoint != null) await checkpoint();
            string target = ExtractionPathSafety.Destination(destination,
                Path.GetRelativePath(staging, item.Path));
            if (archives.Contains(target))
                throw new IOException(string.Format(
                    StringUtils.GetResString("shellExtractionOverwriteSource"), target));
            long fileSize = item.IsDirectory ? 0L : new FileInfo(item.Path).Length;
            progress?.Invoke(new Progress(target, done, items.Count, 0, fileSize));
            if (item.IsDirectory)
                Directory.CreateDirectory(target);
            else
            {
                reportFile?.Invoke(target);
                bool replace = false;
                if (File.Exists(target))
                {
                    // A null answer cancels the whole commit. false skips the file but still
                    // counts it as done. true sets replace so that File.Move overwrites the
                    // existing file.
                    bool? replaceFile = await resolveConflict(target);
                    if (replaceFile == null) throw new OperationCanceledException();
                    if (!replaceFile.Value) { progress?.Invoke(new Progress(target, ++done, items.Count, 0, fileSize)); continue; }
                    replace = true;
                }
                // Keep the temporary file in the destination directory because the final result must
                // remain contained there.
                string temporary = Path.Combine(Path.GetDirectoryName(target)!,
                    ".zgx-" + Guid.NewGuid().ToString("N") + ".tmp");
                try
                {
                    // Write the complete copy before committing it. A cancellation or
                    // I/O error may discard the temporary file, but must never leave a partial target.
                    using (var source = new FileStream(item.Path, FileMode.Open, FileAccess.Read, FileShare.Read, 256 * 1024, true))
                    using (var output = new FileStream(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None, 256 * 1024, true))
                    {
                        long copied = 0;
                        int read;
                        // One 256 KiB buffer is reused for every file, since items are copied one
                        // at a time.
                        while ((read = await source.ReadAsync(copyBuffer)) > 0)
                        {
                            if (checkpoint != null) await checkpoint();
                            await output.WriteAsync(copyBuffer.AsMemory(0, read));
                            copied += read;
                            // Done stays fixed while a file is being copied and only Bytes grows.
                            // For example, a 600 KiB file reports 256, 512 and then 600 KiB.
                            progress?.Invoke(new Progress(target, done, items.Count, copied, fileSize));
                        }
                    }
                    // Commit preserves the modification time like a normal extraction.
                    if (checkpoint != null) await checkpoint();
                    File.SetLastWriteTimeUtc(temporary, File.GetLastWriteTimeUtc(item.Path));
                    // The target is checked again right before the move, after the awaited copy
                    // and checkpoint.
                    ExtractionPathSafety.RejectReparsePoints(target);
                    File.Move(temporary, target, replace);
                }
                finally
                {
                    // After a successful move the temporary file no longer exists, so this deletes
                    // it only when the copy or the move failed.
                    if (File.Exists(temporary)) File.Delete(temporary);
                }
            }
            completed?.Invoke(target, item.IsDirectory);
            // Done rises once per item, whether the file was copied or skipped, so after the last
            // item Done equals Total.
            progress?.Invoke(new Progress(target, ++done, items.Count, fileSize, fileSize));
        }
    }

    /// <summary>
    /// Done and Total count items, while Bytes and FileSize are byte counts for the current file.
    /// </summary>
    internal sealed record Progress(string Path, long Done, long Total, long Bytes, long FileSize);
}
