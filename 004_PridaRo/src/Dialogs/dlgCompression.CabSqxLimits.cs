/*
 * Checks whether pending archive input stays within the SQX and CAB format limits, and handles the
 * compression dialog's list, signature, password and read-me interactions. For SQX, the entry
 * count already in the archive, plus every file reachable from the dialog's entry list, is
 * compared against the format's file-count and file-size limits; a separate check covers volume
 * splitting. For CAB, a case-insensitive set of stored entry names is built from the existing
 * archive plus the names each pending file would receive, so that file replacements and renamed
 * duplicates are counted correctly. The drop handler runs the check for the selected method on
 * each dropped item before adding it to EntryList, so each later item is validated against the
 * earlier ones. The remaining handlers keep buttons, brushes and visibility in step with the
 * signature picture, password fields and read-me text box.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization.Metadata;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Vanara.PInvoke;
using WinRT.Interop;
using WinUIEx;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.UI.Popups;
using PridaRo.Models;
using PridaRo.Utils;
using PridaRo.Code;
using Windows.Storage.Pickers;
using Windows.System;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WindowEx
    {
        /// <summary>
        /// Returns true when adding candidateFolderPath keeps both limits; otherwise message gets
        /// one localized paragraph per broken limit, joined with newlines. A candidate that is not
        /// an existing folder adds nothing, so the result then reflects only what is already
        /// listed.
        /// </summary>
        private bool TryValidateSqxFolderLimits(string candidateFolderPath, out string message)
        {
            message = string.Empty;

            // The baseline counts the files already inside the archive and every pending entry, so
            // the candidate is judged on the total the archive would end up holding.
            ulong resultingFileCount = GetCurrentSqxFileCountWithPendingEntries();
            bool includeSubfolders = cbComprAddSubFolders.IsChecked == true;
            List<string> oversizedFiles = new();

            // The candidate folder is walked with the same subfolder setting the list uses, adding
            // to the running count and collecting at most ten oversized paths.
            AddSqxFolderLimits(candidateFolderPath, includeSubfolders, ref resultingFileCount, oversizedFiles);

            if (resultingFileCount <= SqxMaxSupportedFileCount && oversizedFiles.Count == 0)
                return true;

            List<string> messages = new();

            if (resultingFileCount > SqxMaxSupportedFileCount)
                messages.Add(string.Format(
                    StringUtils.GetResString("localizedMessageE0F1DAE18ADC"),
                    SqxMaxSupportedFileCount,
                    resultingFileCount,
                    candidateFolderPath));

            // Up to ten oversized file paths are appended one per line after the localized text.
            if (oversizedFiles.Count > 0)
            {
                string limit = FileUtils.FormatSize(long.MaxValue, sSuffixes, pSuffixes);
                messages.Add(string.Format(
                    StringUtils.GetResString("localizedMessageDAE80F361810"),
                    limit) + string.Join("\n", oversizedFiles));
            }

            message = string.Join("\n", messages);
            return false;
        }
        /// <summary>
        /// Returns true when no splitting is selected or the split settings are usable; otherwise
        /// message explains the first rule broken, checked in the order minimum size, existing
        /// archive, volume count.
        /// </summary>
        private bool TryValidateSqxVolumeSettings(out string message)
        {
            message = string.Empty;

            ulong volumeSize = GetSelectedSqxVolumeSize();

            // Zero is the no-split selection, so none of the volume rules apply.
            if (volumeSize == 0)
                return true;

            if (volumeSize < SqxMinVolumeSize)
            {
                string minSize = FileUtils.FormatSize(
                    133120L,
                    sSuffixes,
                    pSuffixes);

                message = string.Format(
                    StringUtils.GetResString("localizedMessageDC5C4DB71BA0"),
                    minSize);
                return false;
            }

            // Splitting is refused when the target archive already exists with content; an empty
            // or missing file passes.
            if (File.Exists(ArcFile?.Path) && new FileInfo(ArcFile.Path).Length > 0)
            {
                message = StringUtils.GetResString("localizedMessage50F80A17444E");
                return false;
            }

            // Ceiling division without overflow: TotalArcSize 250 with volumeSize 100 gives (249 /
            // 100) + 1 = 3 volumes, and an empty total still counts as one volume.
            ulong volumeCount = TotalArcSize == 0 ? 1 : ((TotalArcSize - 1) / volumeSize) + 1;

            if (volumeCount > SqxMaxVolumeCount)
            {
                message = string.Format(
                    StringUtils.GetResString("localizedMessage0DB7C17FF3A0"),
                    SqxMaxVolumeCount,
                    volumeCount);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the volume combo box index to a size in bytes; index 0, any unlisted index and a
        /// missing combo box all give 0, meaning no splitting.
        /// </summary>
        private ulong GetSelectedSqxVolumeSize()
        {
            return cbSqxVolumeSize?.SelectedIndex switch
            {
                1 => 1474560,
                2 => 10485760,
                3 => 104857600,
                4 => 681574400,
                5 => 734003200,
                6 => 4294967296,
                _ => 0
            };
        }

        /// <summary>
        /// Totals the archive's current entry count plus every file the pending entries would add,
        /// counting a listed file only once when a listed folder already covers it.
        /// </summary>
        private ulong GetCurrentSqxFileCountWithPendingEntries()
        {
            ulong resultingFileCount = GetExistingSqxFileCount(ArcFile?.Path);
            bool includeSubfolders = cbComprAddSubFolders.IsChecked == true;
            List<string> oversizedFiles = new();
            // Folder paths are gathered first so that loose files inside them are not counted a
            // second time by IsFileCoveredBySelectedFolder.
            var selectedFolders = EntryList
                .Where(entry => entry.aIsFolder)
                .Select(entry => entry.aFullPath)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .ToList();

            foreach (var entry in EntryList)
            {
                if (entry.aIsFolder)
                {
                    AddSqxFolderLimits(entry.aFullPath, includeSubfolders, ref resultingFileCount, oversizedFiles);
                    continue;
                }

                if (!IsFileCoveredBySelectedFolder(entry.aFullPath, selectedFolders, includeSubfolders))
                    AddSqxFileLimits(entry.aFullPath, ref resultingFileCount, oversizedFiles);
            }

            return resultingFileCount;
        }

        /// <summary>
        /// Opens the archive only for listing; a blank path, a missing file, an empty file or any
        /// failure while reading gives 0, so a new archive starts from no entries.
        /// </summary>
        private static ulong GetExistingSqxFileCount(string archivePath)
        {
            if (string.IsNullOrWhiteSpace(archivePath) ||
                !File.Exists(archivePath) ||
                new FileInfo(archivePath).Length == 0)
                return 0;

            try
            {
                using var archive = SqxArchive.OpenForListing(archivePath);
                return (ulong)(archive?.ReadEntries().Count ?? 0);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds every file under folderPath to the running count through AddSqxFileLimits; a blank
        /// or missing folder adds nothing.
        /// </summary>
        private static void AddSqxFolderLimits(
            string folderPath,
            bool includeSubfolders,
            ref ulong resultingFileCount,
            List<string> oversizedFiles)
        {
            if (string.IsNullOrWhiteSpace(folderPath) || !Directory.Exists(folderPath))
                return;

            SearchOption searchOption = includeSubfolders
                ? SearchOption.AllDirectories
                : SearchOption.TopDirectoryOnly;

            try
            {
                // Files are enumerated lazily, so the early exit below avoids walking the rest of
                // a large tree.
                foreach (string filePath in Directory.EnumerateFiles(folderPath, "*", searchOption))
                {
                    AddSqxFileLimits(filePath, ref resultingFileCount, oversizedFiles);

                    // Once the count is over the limit and ten oversized files are recorded,
                    // further files cannot change whether the check fails, so the walk stops and
                    // the count stays a lower bound.
                    if (resultingFileCount > SqxMaxSupportedFileCount && oversizedFiles.Count >= 10)
                        return;
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Counts one existing file and records it as oversized while fewer than ten are held;
        /// paths that are blank or no longer exist are skipped and not counted.
        /// </summary>
        private static void AddSqxFileLimits(
            string filePath,
            ref ulong resultingFileCount,
            List<string> oversizedFiles)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return;

            resultingFileCount++;

            FileInfo fileInfo = new FileInfo(filePath);
            if (oversizedFiles.Count < 10 && (ulong)fileInfo.Length > SqxMaxSupportedFileSize)
                oversizedFiles.Add(filePath);
        }
        /// <summary>
        /// Builds the set of normalized entry names the CAB would contain after adding all pending
        /// entries; its size is the resulting file count.
        /// </summary>
        private HashSet<string> GetCurrentCabEntryNamesWithPendingEntries()
        {
            // Existing names seed the result, so a pending file stored under a name the archive
            // already holds replaces it and does not raise the count.
            HashSet<string> resultingCabEntries = GetExistingCabEntryNames(ArcFile?.Path);
            // Only names produced by this pass are tracked here, so renaming for duplicates
            // happens among new files and not against entries already in the archive.
            HashSet<string> newCabEntries = new(StringComparer.OrdinalIgnoreCase);
            bool includeSubfolders = cbComprAddSubFolders.IsChecked == true;
            ComprEnums.zipPathStorage pathMode = GetSelectedZipPathStorage();
            // Loose files may use a different path mode from folders, taken from the helper
            // according to the drag-and-drop policy.
            ComprEnums.zipPathStorage filePathMode = ArchivePathStorageHelper.GetDragDropFilePathMode(
                pathMode,
                UseDragDropPathPolicy);
            List<string> oversizedFiles = new();
            var selectedFolders = EntryList
                .Where(entry => entry.aIsFolder)
                .Select(entry => entry.aFullPath)
                .Where(path => !string.IsNullOrWhiteSpace(path))
                .ToList();

            foreach (var entry in EntryList)
            {
                if (entry.aIsFolder)
                {
                    if (Directory.Exists(entry.aFullPath))
                        AddCabFilesFromFolder(
                            entry.aFullPath,
                            includeSubfolders,
                            pathMode,
                            ArchiveTargetPath,
                            resultingCabEntries,
                            newCabEntries,
                            oversizedFiles);

                    continue;
                }

                if (!IsFileCoveredBySelectedFolder(entry.aFullPath, selectedFolders, includeSubfolders))
                    AddCabFile(
                        entry.aFullPath,
                        filePathMode,
                        ArchiveTargetPath,
                        resultingCabEntries,
                        newCabEntries,
                        oversizedFiles);
            }

            return resultingCabEntries;
        }
        /// <summary>
        /// Index 1 stores full paths and index 2 stores no path; every other index, including -1
        /// for no selection, falls back to relative paths.
        /// </summary>
        private ComprEnums.zipPathStorage GetSelectedZipPathStorage()
        {
            return cbComprPathMode.SelectedIndex switch
            {
                1 => ComprEnums.zipPathStorage.FullPath,
                2 => ComprEnums.zipPathStorage.NoPath,
                _ => ComprEnums.zipPathStorage.Relative
            };
        }

        /// <summary>
        /// Reads the stored names of an existing CAB into a case-insensitive set; a blank, missing
        /// or empty archive and any read failure all give an empty set.
        /// </summary>
        private static HashSet<string> GetExistingCabEntryNames(string archivePath)
        {
            var entryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (string.IsNullOrWhiteSpace(archivePath) ||
                !File.Exists(archivePath) ||
                new FileInfo(archivePath).Length == 0)
                return entryNames;

            try
            {
                var cabInfo = new Microsoft.Deployment.Compression.Cab.CabInfo(archivePath);
                foreach (var cabEntry in cabInfo.GetFiles())
                    entryNames.Add(NormalizeCabEntryName(GetCabEntryArchivePath(cabEntry)));
            }
            catch
            {
            }

            return entryNames;
        }

        /// <summary>
        /// Adds the files of one folder and, when requested, recurses into each subfolder; the walk
        /// stops early once the count is over the limit and ten oversized files are held.
        /// </summary>
        private static void AddCabFilesFromFolder(
            string folderPath,
            bool includeSubfolders,
            ComprEnums.zipPathStorage pathMode,
            string archiveTargetPath,
            HashSet<string> resultingCabEntries,
            HashSet<string> newCabEntries,
            List<string> oversizedFiles,
            string? relativeBaseFolder = null)
        {
            if (resultingCabEntries.Count > CabMaxSupportedFileCount && oversizedFiles.Count >= 10)
                return;

            try
            {
                // The base defaults to the parent of the top folder, so stored paths begin with
                // that folder's own name; recursion passes the same base down so nested files keep
                // paths relative to it.
                relativeBaseFolder ??= Directory.GetParent(folderPath)?.FullName ?? folderPath;

                // Only the top level is enumerated here and subfolders are handled by recursion,
                // so an access or I/O error in one subfolder is caught inside that call without
                // ending the walk of its siblings.
                foreach (string filePath in Directory.EnumerateFiles(folderPath, "*", SearchOption.TopDirectoryOnly))
                {
                    AddCabFile(filePath, pathMode, archiveTargetPath, resultingCabEntries, newCabEntries, oversizedFiles, relativeBaseFolder);

                    if (resultingCabEntries.Count > CabMaxSupportedFileCount && oversizedFiles.Count >= 10)
                        return;
                }

                if (!includeSubfolders)
                    return;

                foreach (string subFolderPath in Directory.EnumerateDirectories(folderPath, "*", SearchOption.TopDirectoryOnly))
                {
                    AddCabFilesFromFolder(
                        subFolderPath,
                        true,
                        pathMode,
                        archiveTargetPath,
                        resultingCabEntries,
                        newCabEntries,
                        oversizedFiles,
                        relativeBaseFolder);

                    if (resultingCabEntries.Count > CabMaxSupportedFileCount && oversizedFiles.Count >= 10)
                        return;
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Works out the stored name for one existing file, renames it if another new file already
        /// took it, records it in both sets and notes it when it exceeds the CAB size limit.
        /// </summary>
        private static void AddCabFile(
            string filePath,
            ComprEnums.zipPathStorage pathMode,
            string archiveTargetPath,
            HashSet<string> resultingCabEntries,
            HashSet<string> newCabEntries,
            List<string> oversizedFiles,
            string? relativeBaseFolder = null)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                return;

            string candidateEntryName = GetCabCandidateEntryName(filePath, pathMode, archiveTargetPath, relativeBaseFolder);
            candidateEntryName = GetUniqueCabCandidateEntryName(newCabEntries, candidateEntryName);

            newCabEntries.Add(NormalizeCabEntryName(candidateEntryName));
            // Adding to a HashSet ignores a name already present, which is how a file that
            // replaces an existing archive entry adds nothing to the count.
            resultingCabEntries.Add(NormalizeCabEntryName(candidateEntryName));

            if (oversizedFiles.Count < 10 && new FileInfo(filePath).Length > CabMaxSupportedFileSize)
                oversizedFiles.Add(filePath);
        }

        /// <summary>
        /// With NoPath only the file name is kept; otherwise the path relative to the base folder
        /// is stored, and the helper then applies the path mode and the archive target folder.
        /// </summary>
        private static string GetCabCandidateEntryName(
            string filePath,
            ComprEnums.zipPathStorage pathMode,
            string archiveTargetPath,
            string? relativeBaseFolder = null)
        {
            // A loose file has no folder base, so the helper chooses one for that single file and
            // path mode.
            relativeBaseFolder ??= ArchivePathStorageHelper.GetSingleFileRelativeBaseFolder(filePath, pathMode);

            return ArchivePathStorageHelper.BuildArchiveEntryName(
                pathMode == ComprEnums.zipPathStorage.NoPath
                    ? Path.GetFileName(filePath)
                    : ArchivePathStorageHelper.GetStoredPath(filePath, relativeBaseFolder, pathMode),
                pathMode,
                archiveTargetPath);
        }

        /// <summary>
        /// Returns entryName unchanged when no new entry uses it; otherwise numbers it, e.g.
        /// "docs\a.txt" becomes "docs\a_1.txt", or "docs\a_2.txt" if that is taken too.
        /// </summary>
        private static string GetUniqueCabCandidateEntryName(HashSet<string> newCabEntries, string entryName)
        {
            string normalizedName = NormalizeCabEntryName(entryName);
            if (!newCabEntries.Contains(normalizedName))
                return entryName;

            string directory = Path.GetDirectoryName(entryName) ?? string.Empty;
            string fileName = Path.GetFileNameWithoutExtension(entryName);
            string extension = Path.GetExtension(entryName);
            int counter = 1;
            string candidateEntryName;

            do
            {
                // Names without a directory part are numbered without Path.Combine so that no
                // separator is added.
                candidateEntryName = string.IsNullOrEmpty(directory)
                    ? $"{fileName}_{counter}{extension}"
                    : Path.Combine(directory, $"{fileName}_{counter}{extension}");
                counter++;
            }
            while (newCabEntries.Contains(NormalizeCabEntryName(candidateEntryName)));

            return candidateEntryName;
        }

        /// <summary>
        /// Rebuilds an entry's full stored path from its folder and name, e.g. Path "sub" and Name
        /// "a.txt" give "sub\a.txt"; a null entry gives an empty string.
        /// </summary>
        private static string GetCabEntryArchivePath(Microsoft.Deployment.Compression.Cab.CabFileInfo entry)
        {
            if (entry == null)
                return string.Empty;

            string fileName = entry.Name ?? string.Empty;
            string relativePath = entry.Path ?? string.Empty;
            string combinedPath = string.IsNullOrWhiteSpace(relativePath)
                ? fileName
                : Path.Combine(relativePath, fileName);

            // Forward slashes become the platform separator and separators at either end are
            // trimmed, so that names read from the archive match pending names built locally.
            return combinedPath
                .Replace('/', Path.DirectorySeparatorChar)
                .Trim(Path.DirectorySeparatorChar);
        }

        private static string NormalizeCabEntryName(string entryName)
        {
            return ArchivePathStorageHelper.NormalizeArchiveTargetPath(entryName);
        }
        /// <summary>
        /// Tells whether filePath is already included by one of the listed folders: anywhere below
        /// it when subfolders are included, or directly inside it otherwise.
        /// </summary>
        private static bool IsFileCoveredBySelectedFolder(
            string filePath,
            IEnumerable<string> selectedFolders,
            bool includeSubfolders)
        {
            if (string.IsNullOrWhiteSpace(filePath) || selectedFolders == null)
                return false;

            string normalizedFilePath = NormalizeFileSystemPath(filePath);

            foreach (var selectedFolder in selectedFolders)
            {
                if (string.IsNullOrWhiteSpace(selectedFolder))
                    continue;

                // The trailing separator is removed so that one is appended below, making
                // "C:\Data" match "C:\Data\x.txt" but not "C:\Data2\x.txt".
                string normalizedFolder = NormalizeFileSystemPath(selectedFolder).TrimEnd(
                    Path.DirectorySeparatorChar,
                    Path.AltDirectorySeparatorChar);

                if (includeSubfolders)
                {
                    if (normalizedFilePath.StartsWith(
                        normalizedFolder + Path.DirectorySeparatorChar,
                        StringComparison.OrdinalIgnoreCase))
                        return true;
                    continue;
                }

                // Without subfolders only the file's immediate parent folder counts.
                if (string.Equals(
                    Path.GetDirectoryName(normalizedFilePath),
                    normalizedFolder,
                    StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Makes paths absolute and drops trailing separators so that different spellings of the
        /// same folder compare equal.
        /// </summary>
        private static string NormalizeFileSystemPath(string path)
        {
            return Path.GetFullPath(path).TrimEnd(
                Path.DirectorySeparatorChar,
                Path.AltDirectorySeparatorChar);
        }

        private bool HasAnyCompressionEntry()
        {
            return EntryList != null && EntryList.Count > 0;
        }
        /// <summary>
        /// The guard makes the setup run only on the first Loaded event, while the preparation
        /// status stays visible for the whole setup.
        /// </summary>
        private async void CompressionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInitialized) return;
            isInitialized = true;

            InputPreparationStatus.Visibility = Visibility.Visible;

            try
            {
                UpdateCompressionArchiveHeader();
                Init7zipSettings();
                await InitializeCompressionWindowAsync();
                // The preparing flag is cleared after inputs are ready and before the option state
                // is refreshed.
                isPreparingInputs = false;
                await UpdateCompressionOptionsState();
            }
            catch (Exception ex)
            {
                // A setup failure blocks proceeding and shows the exception text in an error bar.
                DoContinue = false;
                btnProceed.IsEnabled = false;
                ShowInfoBar(
                    StringUtils.GetResString("dlgComprProgressErrorTitle"),
                    ex.Message,
                    InfoBarSeverity.Error);
            }
            finally
            {
                InputPreparationStatus.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Without an archive file the header is hidden; otherwise it shows the archive name and a
        /// large icon for it.
        /// </summary>
        private void UpdateCompressionArchiveHeader()
        {
            if (ArcFile == null)
            {
                grdComprArchiveHeader.Visibility = Visibility.Collapsed;
                return;
            }

            dlgComprArcName.Text = ArcFile.Name;
            dlgComprArcIcon.Source = FileUtils.GetFileIcon(
                ArcFile.Name,
                FileUtils.mIconSize.mXLarge);
        }

        private void lvEntries_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            // Hover buttons are shown only for mouse and pen, since touch has no hover to hide
            // them again.
            if (e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Pen
                || e.Pointer.PointerDeviceType == Microsoft.UI.Input.PointerDeviceType.Mouse)
            {
                Microsoft.UI.Xaml.VisualStateManager.GoToState(sender as Control, "HoverButtonsShown", true);
            }
        }

        private void lvEntries_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            Microsoft.UI.Xaml.VisualStateManager.GoToState(sender as Control, "HoverButtonsHidden", true);
        }

        private void btnComprRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            // The total size is recalculated after the list is emptied, so the shown size does not
            // keep the removed entries.
            EntryList.Clear();
            CalcTotalSize();
        }

        private async void lvEntries_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags carrying storage items get the custom caption.
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
                e.DragUIOverride.Caption = StringUtils.GetResString("localizedMessage332");

        }
        private async void lvEntries_Drop(object sender, DragEventArgs e)
        {
            // Each dropped item is validated against the list as it stands at that moment,
            // including items already added from this drop, then added, ignored with a message, or
            // reported as the archive itself.
            if (e.DataView.Contains(StandardDataFormats.StorageItems))
            {
                e.Handled = true;

                var items = await e.DataView.GetStorageItemsAsync();
                foreach (var item in items)
                {
                    string candidatePath = item.Path ?? string.Empty;
                    // Case-insensitive comparison flags a drop of the target archive itself, which
                    // is never validated or added.
                    bool isOtherItemDrop = item.Path?.ToLower() == ArcFile?.Path.ToLower();
                    bool candidateLimitExceeds = false;
                    bool cabOverflowExceeds = false;

                    if (CompressionMethodSelected == ComprEnums.CompressionMethods.Sqx
                        && !isOtherItemDrop)
                    {
                        candidateLimitExceeds = !TryValidateSqxFolderLimits(
                            candidatePath,
                            out string validationMessage);

                        if (candidateLimitExceeds)
                            HandleIgnoredDroppedFile(
                                candidatePath,
                                validationMessage.Split(new[] { "\n\n" }, StringSplitOptions.None).FirstOrDefault()
                                ?? validationMessage);
                    }

                    if (CompressionMethodSelected == ComprEnums.CompressionMethods.Cab
                        && !isOtherItemDrop)
                    {
                        cabOverflowExceeds = !TryValidateCabFolderFileCount(
                            candidatePath,
                            out string validationMessage);

                        if (cabOverflowExceeds)
                            HandleIgnoredDroppedFile(
                                candidatePath,
                                validationMessage.Split(new[] { "\n\n" }, StringSplitOptions.None).FirstOrDefault()
                                ?? validationMessage);
                    }

                    // An item is added only when it is not the target archive and neither method's
                    // check failed; a failed check is reported by HandleIgnoredDroppedFile and is
                    // not added.
                    if (item.Path.ToLower() != ArcFile?.Path.ToLower() && !candidateLimitExceeds && !cabOverflowExceeds)
                        EntryList.Add(new CompressionEntry(item.Path, item.IsOfType(StorageItemTypes.Folder)));
                    else if (item.Path.ToLower() == ArcFile?.Path.ToLower())
                        ShowInfoBar(
                            StringUtils.GetResString("title100"),
                            StringUtils.GetResString("msgCmt4002"),
                            Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                }
                // Counts and total size are refreshed once after the whole drop instead of per
                // item.
                UpdateLocalFileCount();
                CalcTotalSize();
            }
        }
        /// <summary>
        /// Loads a JPEG chosen as the signature picture, previews it scaled down to fit 120 pixels,
        /// and saves a resized PNG copy for the signature.
        /// </summary>
        private async void btnSignPictureLoad_Click(object sender, RoutedEventArgs e)
        {
            var picker = new Windows.Storage.Pickers.FileOpenPicker();
            picker.FileTypeFilter.Add(".jpg");

            var hwnd = WindowNative.GetWindowHandle(this);
            // The picker has to be tied to this window's handle before it can be shown from a
            // desktop app.
            InitializeWithWindow.Initialize(picker, hwnd);

            var file = await picker.PickSingleFileAsync();

            if (file != null)
            {
                var properties = await file.Properties.GetImagePropertiesAsync();
                var width = (int)properties.Width;
                var height = (int)properties.Height;
                int reduceFactor = 1;

                // Calc dimension reduction factor;
                for (int i = 1; i < 4; i++)
                {
                    // The OR steps the factor through 3, 7 and 15: a 1000 by 800 picture gives 333
                    // and then 142 pixels wide, both over 120, so it ends at 15, giving 66 by 53;
                    // if no step fits, the factor stays 15.
                    reduceFactor |= (int)Math.Pow(2, i);
                    if (width / reduceFactor <= 120 && height / reduceFactor <= 120)
                        break;
                }

                // Set BitmapImage source
                var bitmapImage = new BitmapImage(new Uri(file.Path))
                {
                    DecodePixelWidth = width / reduceFactor,
                    DecodePixelHeight = height / reduceFactor
                };
                imgSignaturePic.Source = bitmapImage;

                // Save as Png file, in the program's data folder beside userpic.png (the signature builders read it)
                StorageFile pngfile = await (await StorageFolder.GetFolderFromPathAsync(FileUtils.GetZGAppData())).CreateFileAsync("user.png", CreationCollisionOption.ReplaceExisting);

                // 50kb max size for digital signature
                await FileUtils.ResizeAndSavePngImage(file, pngfile, (Int32)(120 / reduceFactor));
                // Marking the picture as modified is what later lets the restore button be
                // re-enabled when the signature option is chosen again.
                UserPicModified = true;
                btnSignPictureRestore.IsEnabled = true;
            }


        }
        /// <summary>The signature tab's picture: the profile picture, or the system one for "---SYSTEM---".</summary>
        private async Task<BitmapImage> GetProfilePictureAsync()
        {
            BitmapImage bmp2 = new();
            try
            {
                // The Uri constructor throws on a null or malformed path, which sends control to
                // the system picture below.
                bmp2.UriSource = new Uri(prefs.UserProfilePicture);
            }
            catch
            {
                bmp2 = await UserUtils.GetUserSystemPicture(false);
            }
            return bmp2;
        }
        private async void btnSignPictureRestore_Click(object sender, RoutedEventArgs e)
        {
            // Restoring puts back the profile picture, clears the modified flag and disables the
            // button until a new picture is loaded.
            imgSignaturePic.Source = await GetProfilePictureAsync();
            btnSignPictureRestore.IsEnabled = false;
            UserPicModified = false;
        }
        private void rgbZgSign_Click(object sender, RoutedEventArgs e)
        {
            if (rgbZgSign.IsChecked == true)
            {
                // Reset User picture if changed
                btnSignPictureRestore.IsEnabled = UserPicModified ? true : false;
            }
        }
        private void rgbNoSign_Click(object sender, RoutedEventArgs e)
        {
            btnSignPictureRestore.IsEnabled = false;
        }
        private void rgbVcfSign_Click(object sender, RoutedEventArgs e)
        {
            btnSignPictureRestore.IsEnabled = false;
        }
        /// <summary>
        /// Writes the signature details as indented JSON to user.json in the local cache folder,
        /// replacing any earlier file, and returns that file, or null on any failure.
        /// </summary>
        private async Task<StorageFile> CreateZgSignJsonFile()
        {
            try
            {
                StorageFile jsFile = await ApplicationData.Current.LocalCacheFolder.CreateFileAsync("user.json", CreationCollisionOption.ReplaceExisting);

                // Create Json structure
                ZgSignInfo jsonUser = new ZgSignInfo(1, prefs.UserDisplayName, signEmail.Text, prefs.UserProfileTitle, prefs.UserProfileCompany, prefs.UserProfilePicture);

                // Serialization goes through the generated context's type info for ZgSignInfo; if
                // the context has none, the exception is caught and null is returned.
                ZgSignJsonSerializerContext zgSignJsonSerializerContext = new(new JsonSerializerOptions() { WriteIndented = true });
                JsonTypeInfo jsonTypeInfo = zgSignJsonSerializerContext.GetTypeInfo(typeof(ZgSignInfo)) ?? throw new InvalidOperationException();
                string jsonString = System.Text.Json.JsonSerializer.Serialize(jsonUser, jsonTypeInfo);
                await FileIO.WriteTextAsync(jsFile, jsonString);
                return jsFile;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Writes a vCard 2.1 to user.vcf in the local cache folder, one property per
        /// CRLF-terminated line with values inserted as they are, and returns the file or null on
        /// any failure.
        /// </summary>
        private async Task<StorageFile> CreateVcardFile()
        {
            try
            {
                StorageFile vfsFile = await ApplicationData.Current.LocalCacheFolder.CreateFileAsync("user.vcf", CreationCollisionOption.ReplaceExisting);

                // Create vCard content
                var strb = new System.Text.StringBuilder()
                .Append("BEGIN:VCARD\r\n")
                .Append("VERSION:2.1\r\n")
                .Append("N;CHARSET=ISO-8859-1:")
                .Append(signName.Text)
                .Append("\r\n")
                .Append("TITLE:")
                .Append(prefs.UserProfileTitle)
                .Append("\r\n")
                .Append("X-MICROSOFT-JOBTITLE:")
                .Append(prefs.UserProfileTitle)
                .Append("\r\n")
                .Append("EMAIL:")
                .Append(signEmail.Text)
                .Append("\r\n")
                .Append("TEL:")
                .Append(prefs.UserProfileTelePhone)
                .Append("\r\n")
                .Append("ORG;CHARSET=ISO-8859-1:")
                .Append(prefs.UserProfileCompany)
                .Append("\r\n")
                .Append("URL:")
                .Append(prefs.UserProfileWeb)
                .Append("\r\n")
                .Append("END:VCARD\r\n");

                string vCardcontent = strb.ToString();

                await FileIO.WriteTextAsync(vfsFile, vCardcontent);
                return vfsFile;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Confirmation is enabled only while the first field has text.
            pbConfirmPassword.IsEnabled = pbPassword.Password != string.Empty ? true : false;

            // UsePassword is true only when both fields are non-empty and identical, so each field
            // change recomputes it.
            UsePassword = ComparePass();

            int strength = calcPassStrength(pbPassword.Password);
            prStrength.Value = strength;

            // Bands: 0 is gray, 1 to 29 red, 30 to 59 orange, and 60 or more green.
            if (strength == 0)
                prStrength.Foreground = new SolidColorBrush(Colors.Gray);
            else if (strength < 30)
                prStrength.Foreground = new SolidColorBrush(Colors.Red);
            else if (strength >= 30 && strength < 60)
                prStrength.Foreground = new SolidColorBrush(Colors.Orange);
            else if (strength >= 60)
                prStrength.Foreground = new SolidColorBrush(Colors.ForestGreen);
        }
        private void pbConfirmPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UsePassword = ComparePass();
        }
        /// <summary>
        /// Returns false when either field is empty, otherwise whether the two match exactly.
        /// </summary>
        private bool ComparePass()
        {
            if (pbPassword.Password == string.Empty || pbConfirmPassword.Password == string.Empty)
                return false;

            if (pbPassword.Password == pbConfirmPassword.Password)
                return true;

            return false;
        }
        private async void cbComprEncryptionAlgo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire while the page is still building, before the warning panel
            // exists.
            if (spAlgoWarning == null) return;
            if (cbComprEncryptionAlgo.SelectedIndex < 0) return;   // Let's go if a method has been selected

            if (cbComprEncryptionAlgo.SelectedIndex == 1)               // AES 256 encryption: 
            {
                spAlgoWarning.Visibility = Visibility.Visible;          // - Show a warning message
            }
            else
            {
                spAlgoWarning.Visibility = Visibility.Collapsed;
            }
            // Index 0 disables every password control; any other index enables them and shows the
            // strength bar.
            if (cbComprEncryptionAlgo.SelectedIndex == 0)
            {
                // No encryption
                pbPassword.IsEnabled = false;           // Disable Password input
                pbConfirmPassword.IsEnabled = false;    // Disable Password confirmation input
                cbPasswordReveal.IsEnabled = false;     // Disable Reveal Button
                brdMOP.Visibility = Visibility.Collapsed;           // Hide Min len
                spPswStrength.Visibility = Visibility.Collapsed;    // Hide Strength indicator
            }
            else
            {   // Encryption

                pbPassword.IsEnabled = true;            // Enable Password input
                pbConfirmPassword.IsEnabled = true;     // Enable Password confirmation input
                cbPasswordReveal.IsEnabled = true;      // Enable Reveal Button
                spPswStrength.Visibility = Visibility.Visible;      // Show Strength indicator

                // The minimum length box appears only when the internet check succeeds and the
                // dictionary JSON is available.
                if (await NetUtils.IsInternetAvailable() && FileUtils.IsDictJsonAvailable())
                    brdMOP.Visibility = Visibility.Visible;         // Show Min len
                else
                    brdMOP.Visibility = Visibility.Collapsed;       // Hide Min len
            }
        }
        /// <summary>
        /// Lets the user pick text files and loads them into the read-me box.
        /// </summary>
        private async void abLoadReadMe_Click(object sender, RoutedEventArgs e)
        {
            var openPicker = new Windows.Storage.Pickers.FileOpenPicker
            {
                ViewMode = PickerViewMode.Thumbnail,
                SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary,
                CommitButtonText = StringUtils.GetResString("localizedMessage184")
            };
            openPicker.FileTypeFilter.Add(".txt");

            var hwnd = WindowNative.GetWindowHandle(this);
            InitializeWithWindow.Initialize(openPicker, hwnd);

            // Call the Windows File Picker
            var files = await openPicker.PickMultipleFilesAsync();

            // Each picked file replaces the box text, so with several files the last one read is
            // what remains.
            if (files != null)
            foreach (var file in files)
            {
                // Read file text content
                var fileText = await Windows.Storage.FileIO.ReadTextAsync(file);
                tbReadMe.Text = fileText;
            }

        }
        private void abClearReadme_Click(object sender, RoutedEventArgs e)
        {
            tbReadMe.Text = string.Empty;
        }
        private void tbReadMe_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Undo, redo and clear are refreshed on each text change so the buttons match the
            // box's history.
            abClearReadme.IsEnabled = (tbReadMe.Text != string.Empty ? true : false);
            abReadMeRedo.IsEnabled = tbReadMe.CanRedo;
            abReadMeUndo.IsEnabled = tbReadMe.CanUndo;
        }
        private void tbReadMe_SelectionChanged(object sender, RoutedEventArgs e)
        {
            abCopyReadMe.IsEnabled = (tbReadMe.SelectionLength > 0 ? true : false);
        }
        /// <summary>
        /// Only a non-empty selection is copied; the button is enabled by the selection handler
        /// only while text is selected.
        /// </summary>
        private void abCopyReadMe_Click(object sender, RoutedEventArgs e)
        {
            // Copy selection into the Clipboard
            string selectedText = tbReadMe.SelectedText;
            if (!string.IsNullOrEmpty(selectedText))
            {
                DataPackage dataPackage = new DataPackage();
                dataPackage.SetText(selectedText);
                Clipboard.SetContent(dataPackage);
            }
        }
        private async void abPasteReadMe_Click(object sender, RoutedEventArgs e)
        {
            // Get clipboard content
            var dataPackageView = Clipboard.GetContent();

            // Ensure available content is text
            if (dataPackageView.Contains(StandardDataFormats.Text))
            {
                // Get content
                var getClipboardText = await dataPackageView.GetTextAsync();

                // Save pointer position
                var selectionStart = tbReadMe.SelectionStart;

                // Insert clipboard content at cursor pos
                tbReadMe.Text = tbReadMe.Text.Insert(selectionStart, getClipboardText);

                // Restore cursor position
                tbReadMe.SelectionStart = selectionStart + getClipboardText.Length;
            }
        }
        /// <summary>
        /// Ctrl+Z and Ctrl+Y are handled here so the undo and redo buttons are refreshed right
        /// after each step; marking the event handled keeps the box from applying the same step
        /// again.
        /// </summary>
        private void tbReadMe_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Control)
            {
                // The flag records that Control went down, so a following Z or Y key is treated as
                // a shortcut.
                isCtrlKeyPressed = true;
            }
            else if (isCtrlKeyPressed && e.Key == VirtualKey.Z)
            {
                // Handle Ctrl+Z (Undo)
                tbReadMe.Undo();
                abReadMeRedo.IsEnabled = tbReadMe.CanRedo;
                abReadMeUndo.IsEnabled = tbReadMe.CanUndo;
                e.Handled = true; // Mark the event as handled to prevent default behavior
            }
            else if (isCtrlKeyPressed && e.Key == VirtualKey.Y)
            {
                // Handle Ctrl+Y (Redo)
                tbReadMe.Redo();
                abReadMeRedo.IsEnabled = tbReadMe.CanRedo;
                abReadMeUndo.IsEnabled = tbReadMe.CanUndo;
                e.Handled = true; // Mark the event as handled to prevent default behavior
            }
        }

    }
}
