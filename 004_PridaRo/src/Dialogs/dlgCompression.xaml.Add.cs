/*
 * Turns files the user picked into rows of the dialog's compression list and reports any file it
 * refused, sorted by the reason. For each file it checks the rules of the selected archive type:
 * the single-file-stream mode, the CAB size limit and the SQX size limit. It then builds a
 * CompressionEntry with display and raw values, icon and row commands. Entries go into the shared
 * EntryList and the list view is then refreshed. A recursive helper collects every file and
 * subfolder below a folder into caller-supplied lists.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression
    {
        // Return type with different result categories
        public sealed class CompressionAddResult
        {
            /// <summary>
            /// Also receives every offered path when single-file-stream mode refuses the whole add,
            /// not only real name clashes.
            /// </summary>
            public List<string> Duplicates { get; } = new();
            public List<string> CabOversizedFiles { get; } = new();
            public List<string> SqxOversizedFiles { get; } = new();
            public List<string> CabFileCountErrors { get; } = new();
            public List<string> SqxLimitErrors { get; } = new();

            /// <summary>
            /// True as soon as any of the five lists holds at least one path.
            /// </summary>
            public bool HasRejectedItems =>
                Duplicates.Count + CabOversizedFiles.Count + SqxOversizedFiles.Count + CabFileCountErrors.Count + SqxLimitErrors.Count > 0;

            public void Merge(CompressionAddResult other)
            {
                // A null result is ignored, so callers can merge optional results without
                // checking; other lists are appended in order and duplicates are kept.
                if (other == null) return;
                Duplicates.AddRange(other.Duplicates);
                CabOversizedFiles.AddRange(other.CabOversizedFiles);
                SqxOversizedFiles.AddRange(other.SqxOversizedFiles);
                CabFileCountErrors.AddRange(other.CabFileCountErrors);
                SqxLimitErrors.AddRange(other.SqxLimitErrors);
            }
        }

        private async Task<CompressionAddResult> AddStorageItemsToCompressionListAsync(
            IReadOnlyList<StorageFile> inFiles)
        {
            var result = new CompressionAddResult();

            // Handle "single file stream" archive mode
            if (IsSingleFileStreamArchiveSelected())
            {
                // Single-file-stream mode accepts exactly one file and only into an empty list;
                // otherwise nothing is added and the offered paths are returned as duplicates.
                if (HasAnyCompressionEntry() || inFiles is null || inFiles.Count != 1)
                {
                    // If user tried to add more than one file or there is already an entry,
                    // we just rely on the caller to show an error message box.
                    if (inFiles is not null)
                    {
                        result.Duplicates.AddRange(inFiles.Select(file => file.Path));
                    }

                    return result;
                }
            }

            // Common path: add each file to EntryList
            foreach (var file in inFiles)
            {
                var tmpEntry = new CompressionEntry();

                // Each row gets its own Delete and Open commands wired to the dialog handlers; a
                // command built for a file rejected below is simply dropped.
                StandardUICommand deleteTool = new StandardUICommand(StandardUICommandKind.Delete);
                deleteTool.ExecuteRequested += DeleteCommand_ExecuteRequested;

                var openPlainTool = new StandardUICommand(StandardUICommandKind.Open);
                openPlainTool.ExecuteRequested += OpenCommand_ExecuteRequested;

                var itemProps = await file.GetBasicPropertiesAsync();

                // Size limit filters
                if (IsCabArchiveSelected() && itemProps.Size > 2147483647)
                {
                    // 2147483647 is int.MaxValue, so a file of 2,147,483,648 bytes or more is
                    // refused for CAB and skipped without stopping the loop.
                    result.CabOversizedFiles.Add(file.Path);
                    continue;
                }

                // SQX has its own limit in SqxMaxSupportedFileSize; the CAB check runs first.
                if (IsSqxArchiveSelected() && itemProps.Size > SqxMaxSupportedFileSize)
                {
                    result.SqxOversizedFiles.Add(file.Path);
                    continue;
                }

                tmpEntry.aItemName = Path.GetFileName(file.Name);
                tmpEntry.aPath = Path.GetDirectoryName(file.Path);
                tmpEntry.aFullPath = file.Path;
                tmpEntry.aIsFolder = false;
                // The formatted string is for display only; aSizeOrig keeps the raw byte count
                // beside it.
                tmpEntry.aSize = FileUtils.FormatSize(
                    (long)itemProps.Size,
                    sSuffixes,
                    pSuffixes);
                tmpEntry.aSizeOrig = itemProps.Size;
                tmpEntry.aDate = itemProps.DateModified.ToString();
                tmpEntry.aDateOrig = itemProps.DateModified.LocalDateTime;
                tmpEntry.aHashCode = file.GetHashCode().ToString();
                tmpEntry.aDeleteCommand = deleteTool;
                tmpEntry.aOpenCommand = openPlainTool;
                tmpEntry.aCount = "";
                // A file row counts as one item, shown with an empty count text.
                tmpEntry.aCountOrig = 1;

                var bmp = FileUtils.GetFileIcon(Path.GetExtension(file.Name), FileUtils.mIconSize.mLarge);
                tmpEntry.aIcon = bmp;
                tmpEntry.aStorageItem = file;

                // A duplicate is a file row with the same name in the same directory; folder rows
                // never clash. Adding C:\a\x.txt twice leaves one row and reports C:\a\x.txt.
                bool exists = EntryList.Any(item =>
                    !item.aIsFolder &&
                    item.aItemName == tmpEntry.aItemName &&
                    item.aPath == tmpEntry.aPath);

                if (!exists)
                {
                    EntryList.Add(tmpEntry);
                }
                else
                {
                    string duplicatedPath = Path.Combine(tmpEntry.aPath, tmpEntry.aItemName);
                    result.Duplicates.Add(duplicatedPath);
                }
            }

            // Rebinding after the loop and recomputing the total once covers every file added in
            // this call.
            lvEntries.ItemsSource = EntryList;
            CalcTotalSize();

            return result;
        }

        /// <summary>
        /// Depth-first: a folder's own files are listed before its subfolders are descended. Each
        /// subfolder enters folderList before its contents are listed, and the starting folder
        /// itself is never added.
        /// </summary>
        async Task EnumerateFilesRecursively(StorageFolder folder, List<StorageFile> fileList, List<StorageFolder> folderList)
        {
            // Enumerate files in the current folder
            var files = await folder.GetFilesAsync();
            foreach (var file in files)
            {
                fileList.Add(file);
            }

            // Enumerate subfolders and recursively enumerate their files
            var subfolders = await folder.GetFoldersAsync();
            foreach (var subfolder in subfolders)
            {
                folderList.Add(subfolder);
                await EnumerateFilesRecursively(subfolder, fileList, folderList);
            }
        }
    }
}
