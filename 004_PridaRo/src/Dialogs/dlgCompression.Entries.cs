/*
 * Manages the list of files and folders queued for compression in this dialog. It adds folder
 * paths, measures them in the background, removes and opens entries, recomputes totals, and
 * enables or disables the proceed button and options for the selected archive type. A folder added
 * through DoAddFolderPaths goes in as a placeholder row and raises pendingFolderEnumerations while
 * GetFolderSize scans it on a worker thread. CalcTotalSize then refreshes the totals, and
 * UpdateCompressionOptionsState keeps proceed disabled while that counter is above zero. Rejected
 * inputs collect in a CompressionAddResult, which ShowAddRejectionInfobar reports one category at
 * a time. CAB and SQX file-count and size checks run either for one candidate folder or for the
 * whole list.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Input;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using SevenZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Lzw;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics.Arm;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WinUIEx;
using CommunityToolkit.WinUI.Helpers;
using Windows.ApplicationModel;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Networking;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.Storage.Pickers;
using Windows.UI;
using PridaRo;
using PridaRo.Models;
using PridaRo.Utils;
using static PridaRo.Utils.ComprEnums;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WindowEx
    {
        /// <summary>
        /// Returns every path it did not add, grouped by reason. Accepted folders get a placeholder
        /// row at once, and GetFolderSize fills in the real size and counts later. Blank and
        /// missing paths land in Duplicates along with real duplicates, so one infobar lists them
        /// all.
        /// </summary>
        private async Task<CompressionAddResult> DoAddFolderPaths(IReadOnlyList<string> inFolders)
        {
            var rejected = new CompressionAddResult();
            // A single-file stream archive takes exactly one file, so every folder is rejected
            // before any list change or disk access. A null input still returns an empty result.
            if (IsSingleFileStreamArchiveSelected())
            {
                if (inFolders != null)
                {
                    rejected.Duplicates.AddRange(inFolders);
                }
                return rejected;
            }

            // A null or empty input returns the empty result without touching the controls.
            if (inFolders == null || inFolders.Count == 0) return rejected;

            // The sub-folder option is switched on here ahead of the additions. CalcTotalSize
            // later sets it again from the real folder count.
            cbComprAddSubFolders.IsEnabled = true;

            foreach (var path in inFolders)
            {
                if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                {
                    rejected.Duplicates.Add(path);
                    continue;
                }

                var entry = new DirectoryInfo(path);

                // Each row gets its own command pair. The handlers find the target row by
                // comparing the command parameter with aHashCode, so every entry needs the unique
                // GUID string assigned below.
                var deleteCommand = new StandardUICommand(StandardUICommandKind.Delete);
                deleteCommand.ExecuteRequested += DeleteCommand_ExecuteRequested;
                var openCommand = new StandardUICommand(StandardUICommandKind.Open);
                openCommand.ExecuteRequested += OpenCommand_ExecuteRequested;
                var icon = new BitmapImage(new Uri("ms-appx:///Assets/png/folder-32-alt.png"));

                // The size, counts and icon are placeholders until the scan finishes. A null
                // aStorageItem together with aIsFolder tells OpenCommand_ExecuteRequested to
                // resolve the folder from aFullPath.
                var lEntry = new CompressionEntry()
                {
                    aItemName = entry.Name,
                    aPath = entry.FullName,
                    aFullPath = entry.FullName,
                    aIsFolder = true,
                    aSize = FormatSize(0, sSuffixes, pSuffixes),
                    aSizeOrig = 0,
                    aDate = "",
                    aDateOrig = DateTime.Now,
                    aHashCode = Guid.NewGuid().ToString(),
                    aDeleteCommand = deleteCommand,
                    aOpenCommand = openCommand,
                    aCount = GetResString("localizedMessage5547ADF37863"),
                    aCountOrig = 0,
                    aSubFolder = GetResString("localizedMessageFEB2B3637545"),
                    aSubFolderOrig = 0,
                    aIcon = icon,
                    aStorageItem = null,
                };

                // The duplicate test uses exact string equality of aPath among folder rows only. A
                // file row with the same path does not block the folder.
                if (EntryList.Where(item => item.aIsFolder && item.aPath == lEntry.aPath).Count() <= 0)
                {
                    // New folders go to the top of the list. ItemsSource is reassigned so the view
                    // shows the inserted row.
                    EntryList.Insert(0, lEntry);
                    lvEntries.ItemsSource = EntryList;
                    // The counter is raised before the state refresh so proceed stays disabled for
                    // the whole scan. Task.Yield lets the UI draw the new row before the
                    // validation and scan below.
                    pendingFolderEnumerations++;
                    await UpdateCompressionOptionsState();
                    await Task.Yield();

                    // The CAB count check runs before scanning. On failure the row is removed and
                    // the counter is lowered here, because this continue sits outside the try
                    // whose finally would otherwise do it. Math.Max keeps the counter from going
                    // below zero.
                    if (IsCabArchiveSelected() && !TryValidateCabFolderFileCount(entry.FullName, out var cabErrorMessage))
                    {
                        EntryList.Remove(lEntry);
                        pendingFolderEnumerations = Math.Max(0, pendingFolderEnumerations - 1);
                        CalcTotalSize();
                        rejected.CabFileCountErrors.Add(cabErrorMessage);
                        continue;
                    }

                    // The finally block lowers the counter and refreshes the button state. It runs
                    // when the scan throws and also on the SQX continue, so a failed folder never
                    // leaves proceed disabled for good.
                    try
                    {
                        await GetFolderSize(entry.FullName, lEntry);

                        CalcTotalSize();

                        // The SQX limits are checked only after the scan. On failure the row is
                        // removed, totals are recalculated, and the message is collected for the
                        // infobar.
                        if (IsSqxArchiveSelected() && !TryValidateSqxFolderLimits(entry.FullName, out var sqxErrorMessage))
                        {
                            EntryList.Remove(lEntry);
                            CalcTotalSize();
                            rejected.SqxLimitErrors.Add(sqxErrorMessage);
                            continue;
                        }
                    }
                    finally
                    {
                        pendingFolderEnumerations = Math.Max(0, pendingFolderEnumerations - 1);
                        await UpdateCompressionOptionsState();
                    }
                }
                else
                {
                    // A folder that is already listed is reported by its full path and no new row
                    // is added.
                    rejected.Duplicates.Add(lEntry.aFullPath);
                }
            }

            return rejected;
        }

        /// <summary>
        /// Overload for callers that hold a StorageFolder. It forwards the folder's Path to the
        /// string version.
        /// </summary>
        private async Task<ulong> GetFolderSize (StorageFolder folder, CompressionEntry lEntry)
        {
            return await GetFolderSize(folder.Path, lEntry);
        }

        /// <summary>
        /// Scans the folder on the thread pool, then updates the matching row on the calling
        /// context. The scan returns a tuple of total bytes, file count and directory count. The
        /// method returns the byte total even when the row no longer exists.
        /// </summary>
        private async Task<ulong> GetFolderSize(string folderPath, CompressionEntry lEntry)
        {
            var stats = await Task.Run(() =>
            {
                // Both listings recurse into subdirectories and skip inaccessible ones, so the counts
                // cover every readable nested level. For
                // example, a folder holding a/x.txt and b/ gives 1 file and 2 subfolders.
                var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 };
                var files = Directory.GetFiles(folderPath, "*", options);
                var dirs = Directory.GetDirectories(folderPath, "*", options);
                // The size is the sum of each file's Length, taken as long and converted to ulong.
                // For example, files of 1000 and 500 bytes give 1500.
                var size = (ulong)files.Sum(path => new FileInfo(path).Length);
                return (size, files.Length, dirs.Length);
            });

            // The placeholder PNG is replaced with the large folder icon from FileUtils.
            IRandomAccessStream iconStream = await FileUtils.GetFolderIcon(mFolderSize.large);
            BitmapImage icon = new BitmapImage();
            icon.SetSource(iconStream);

            // If the entry was removed while the scan was running, IndexOf returns -1 and the
            // row update is skipped.
            int idx = EntryList.IndexOf(lEntry);
            if (idx < 0) return stats.size;
            // Item2 is the file count and Item3 the subfolder count from the tuple. For example, 3
            // files of 1500 bytes in 2 subfolders give aSizeOrig 1500, aCountOrig 3 and
            // aSubFolderOrig 2. The display strings get resource prefixes.
            EntryList[idx].aSize = FormatSize((long)stats.size, sSuffixes, pSuffixes);
            EntryList[idx].aSizeOrig = stats.size;
            EntryList[idx].aIcon = icon;
            EntryList[idx].aSubFolder = GetResString("isoCreationSubfoldersCount") + stats.Item3.ToString();
            EntryList[idx].aSubFolderOrig = stats.Item3;
            EntryList[idx].aCount = GetResString("isoCreationFilesCount") + stats.Item2.ToString();
            EntryList[idx].aCountOrig = stats.Item2;

            // The fields are assigned straight on the entry. Clearing and resetting ItemsSource
            // makes the list re-read every row.
            lvEntries.ItemsSource = null;
            lvEntries.ItemsSource = EntryList;
            return stats.size;
        }

        /// <summary>
        /// A parameter that matches an entry's aHashCode removes only that row. With no parameter
        /// or no match, every selected row is removed instead, and totals are recalculated either
        /// way.
        /// </summary>
        private void DeleteCommand_ExecuteRequested(XamlUICommand sender, ExecuteRequestedEventArgs args)
        {
            if (args.Parameter != null)
            {
                // The loop returns right after Remove, because continuing a foreach over a
                // collection that was just changed would throw.
                foreach (CompressionEntry item in EntryList)
                {
                    if (item.aHashCode == (args.Parameter as string))
                    {
                        EntryList.Remove(item);
                        CalcTotalSize();
                        return;
                    }
                }
            }

            if (lvEntries.SelectedItems.Count > 0)
            {
                // SelectedItems is copied with ToList first, because removing rows from EntryList
                // changes the selection while the loop runs.
                foreach (CompressionEntry item in lvEntries.SelectedItems.ToList())
                {
                    EntryList.Remove(item);
                }
            }

            CalcTotalSize();
        }

        // Open the folder or file
        private async void OpenCommand_ExecuteRequested(XamlUICommand sender, ExecuteRequestedEventArgs args)
        {
            // Acts only for a parameter that matches an entry. Unlike delete, there is no fallback
            // to the selected rows.
            if (args.Parameter != null)
            {
                foreach (CompressionEntry item in EntryList)
                {
                    if (item.aHashCode == (args.Parameter as string))
                    {
                        // An entry whose aStorageItem is a folder, or a folder entry added by path
                        // (aStorageItem null), opens as a folder. Anything else goes to the file
                        // branch and is cast to StorageFile.
                        if (item.aStorageItem?.IsOfType(StorageItemTypes.Folder) == true || item.aIsFolder)
                        {
                            // Open a folder (LaunchFolderAsync takes folder launcher options)
                            var launcherOptions = new Windows.System.FolderLauncherOptions();

                            // Folders added by path have no StorageFolder, so one is looked up
                            // from aFullPath before launching.
                            var folder = item.aStorageItem as StorageFolder ?? await StorageFolder.GetFolderFromPathAsync(item.aFullPath);
                            await Windows.System.Launcher.LaunchFolderAsync(folder, launcherOptions);
                        }
                        else
                        {
                            // Open a file
                            var launcherOptions = new Windows.System.LauncherOptions()
                            {
                                TreatAsUntrusted = true
                            };

                            // Non-folder rows are cast to StorageFile. The options set
                            // TreatAsUntrusted, which lets Windows show its warning before opening
                            // the file.
                            await Windows.System.Launcher.LaunchFileAsync((StorageFile)item.aStorageItem, launcherOptions);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the totals from the raw fields of every row, so it must run again after each
        /// scan, add or removal. Each folder row counts itself plus its subfolders. For example,
        /// one folder row with aSubFolderOrig 2 and aCountOrig 5 gives 3 folders and 5 files.
        /// Because the method is async void, callers cannot await the state refresh at its end.
        /// </summary>
        private async void CalcTotalSize()
        {
            TotalArcSize = 0;
            TotalArcFiles = 0;
            TotalArcFolders = 0;

            foreach (var item in EntryList)
            {
                TotalArcSize += item.aSizeOrig;
                TotalArcFiles += item.aCountOrig;
                if (item.aIsFolder) TotalArcFolders += (1 + item.aSubFolderOrig);
            }

            // Folders still being scanned add 0 until GetFolderSize fills in their values.
            txtTotalSize.Text = FormatSize((long)TotalArcSize, sSuffixes, pSuffixes);
            txtTotalFiles.Text = TotalArcFiles.ToString();
            txtTotalFolders.Text = TotalArcFolders.ToString();
            btnComprRemoveAll.IsEnabled = EntryList.Count > 0;
            // The sub-folder option is enabled only when at least one folder, nested ones
            // included, is in the totals.
            cbComprAddSubFolders.IsEnabled = TotalArcFolders > 0;
            await UpdateCompressionOptionsState();
        }

        /// <summary>
        /// Recomputes proceed from the busy flags, the list and the scan counter. Folder backup
        /// mode allows proceeding with an empty list. The blocks below can override the first
        /// result, so their order decides the final state.
        /// </summary>
        private async Task UpdateCompressionOptionsState()
        {
            btnProceed.IsEnabled = !isPreparingInputs &&
                                   !isProceeding &&
                                   EntryList != null &&
                                   (FolderBackupMode || EntryList.Count > 0) &&
                                   pendingFolderEnumerations == 0;

            // The settings pages are updated first so that the folder backup block can collapse
            // pages and force values afterwards without being undone.
            UpdateArchiveSettingsPages();

            // Folder backup mode pins the mode and attribute options to fixed values, disables
            // them, and hides the advanced, readme and signature pages.
            if (FolderBackupMode)
            {
                ZipCompressionModeOptions.Visibility = Visibility.Collapsed;
                cbComprMode.SelectedIndex = 0;
                cbComprAddSubFolders.IsChecked = true;
                cbComprAddSubFolders.IsEnabled = false;
                cbAddOnlyWithArchive.IsChecked = false;
                cbAddOnlyWithArchive.IsEnabled = false;
                cbResetArchiveAttribute.IsChecked = false;
                cbResetArchiveAttribute.IsEnabled = false;
                cbAddHiddenSystem.IsChecked = true;
                cbAddHiddenSystem.IsEnabled = false;
                cbObfuscation.IsChecked = false;
                cbObfuscation.IsEnabled = false;
                cbStrictObfuscation.IsChecked = false;
                cbExportObfuscatedNemsList.IsChecked = false;
                AdvancedSettings.Visibility = Visibility.Collapsed;
                ReadmeSettings.Visibility = Visibility.Collapsed;
                SignatureSettings.Visibility = Visibility.Collapsed;
            }

            // For single-file stream archives, proceed needs exactly one entry and that entry must
            // not be a folder. This replaces the earlier proceed rule.
            if (ArcFile is not null &&
                IsSingleFileStreamArchive(ArcFile.Name))
            {
                string singleAlgorithm = Path.GetExtension(ArcFile.Name).ToUpperInvariant();
                bool hasSingleFile = EntryList != null &&
                                     EntryList.Count == 1 &&
                                     !EntryList[0].aIsFolder;

                btnProceed.IsEnabled = !isPreparingInputs &&
                                       !isProceeding &&
                                       hasSingleFile &&
                                       pendingFolderEnumerations == 0;

                // A non-empty list that breaks the one-file rule shows the warning. Otherwise the
                // infobar closes only when its title is this warning, so other messages stay open.
                if (!hasSingleFile && EntryList != null && EntryList.Count > 0)
                {
                    ShowInfoBar(GetResString("localizedMessageE1B58FD3D630"),
                                string.Format(GetResString("localizedMessageC03A09A8E268"), singleAlgorithm),
                                InfoBarSeverity.Warning);
                }
                else if (InfoBar1.Title == GetResString("localizedMessageE1B58FD3D630"))
                {
                    InfoBar1.IsOpen = false;
                }
            }

            // The add buttons and drop target are refreshed on every state update.
            ApplySingleFileStreamInputState();

            // When this control is null, the UPX level handling below is skipped.
            if (cbComprLevelBrutal == null)
            {
                return;
            }

            // The level at index 6 needs the UPX executable at the preferences path and at least
            // one file row with a supported extension. Without both, a selection at index 6 falls
            // back to index 2.
            bool hasUpxPath = File.Exists(prefs.AdvancedUpxExePath);
            bool hasUpxEntry = hasUpxPath &&
                               EntryList != null &&
                               EntryList.Any(entry => !entry.aIsFolder && IsUpxSupportedFileName(entry.aItemName));

            cbComprLevelBrutal.IsEnabled = hasUpxEntry;
            if (!hasUpxEntry && cbComprLevel.SelectedIndex == 6)
            {
                cbComprLevel.SelectedIndex = 2;
            }

            // Folder rows are not searched here. When only folders could hold a supported file, a
            // background check starts, and isCheckingUpxEntries stops a second one while it runs.
            if (hasUpxPath &&
                !hasUpxEntry &&
                EntryList != null &&
                EntryList.Any(entry => entry.aIsFolder) &&
                !isCheckingUpxEntries)
            {
                _ = CheckUpxSupportedFoldersAsync();
            }
        }

        /// <summary>
        /// Folders can never be added to a single-file stream archive. Adding files and dropping
        /// onto the list are allowed only while the list is empty. Each control is null-checked
        /// before use.
        /// </summary>
        private void ApplySingleFileStreamInputState()
        {
            bool isSingleFileStream = IsSingleFileStreamArchiveSelected();
            bool hasEntries = HasAnyCompressionEntry();

            if (btnComprAddFolder != null)
            {
                btnComprAddFolder.IsEnabled = !isSingleFileStream;
            }

            if (btnComprAddFiles != null)
            {
                btnComprAddFiles.IsEnabled = !isSingleFileStream || !hasEntries;
            }

            if (lvEntries != null)
            {
                lvEntries.AllowDrop = !isSingleFileStream || !hasEntries;
            }
        }

        /// <summary>
        /// The flag is cleared in finally, so a later state update can start a new check even if
        /// this one throws.
        /// </summary>
        private async Task CheckUpxSupportedFoldersAsync()
        {
            isCheckingUpxEntries = true;
            try
            {
                bool hasUpxEntry = await HasUpxSupportedEntries();
                cbComprLevelBrutal.IsEnabled = hasUpxEntry;
            }
            finally
            {
                isCheckingUpxEntries = false;
            }
        }

        /// <summary>
        /// Stops at the first match. File rows are tested by name, and folder rows are searched on
        /// disk.
        /// </summary>
        private async Task<bool> HasUpxSupportedEntries()
        {
            foreach (CompressionEntry entry in EntryList)
            {
                if (!entry.aIsFolder && IsUpxSupportedFileName(entry.aItemName))
                {
                    return true;
                }

                if (entry.aIsFolder && await FolderContainsUpxSupportedFile(entry.aFullPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overload for StorageFolder callers. It forwards the folder's Path.
        /// </summary>
        private async Task<bool> FolderContainsUpxSupportedFile(StorageFolder folder)
        {
            return await FolderContainsUpxSupportedFile(folder.Path);
        }

        /// <summary>
        /// Searches depth first, testing the files at each level before descending into
        /// subdirectories. A blank or missing path returns false. The method has no asynchronous
        /// I/O of its own, so the whole walk runs on the calling thread.
        /// </summary>
        private async Task<bool> FolderContainsUpxSupportedFile(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath) || !Directory.Exists(folderPath))
            {
                return false;
            }

            foreach (string filePath in Directory.EnumerateFiles(folderPath))
            {
                if (IsUpxSupportedFileName(Path.GetFileName(filePath)))
                {
                    return true;
                }
            }

            foreach (string directoryPath in Directory.EnumerateDirectories(folderPath))
            {
                if (await FolderContainsUpxSupportedFile(directoryPath))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The extension is lowered before comparing. For example, SETUP.EXE gives .exe and
        /// matches, while a name without an extension gives an empty string and does not.
        /// </summary>
        private static bool IsUpxSupportedFileName(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            return extension == ".exe" ||
                   extension == ".ocx" ||
                   extension == ".vbx" ||
                   extension == ".dll";
        }

        /// <summary>
        /// Shows only the first non-empty category, in this order: CAB oversized files, CAB count
        /// errors, SQX oversized files, SQX limit errors, then duplicates. File lists are appended
        /// after the formatted header, one name per line, each ending in a newline.
        /// </summary>
        private void ShowAddRejectionInfobar(CompressionAddResult rejected) {
            if (rejected == null || !rejected.HasRejectedItems) return;

            if (rejected.CabOversizedFiles.Count > 0)
            {
                string maxSizeText = FormatSize(CabMaxSupportedFileSize, sSuffixes, pSuffixes);
                string message = string.Format(GetResString("localizedMessage21FC914F5E08"), rejected.CabOversizedFiles.Count, maxSizeText);

                foreach (string item in rejected.CabOversizedFiles)
                {
                    message += $"{item}\n";
                }

                ShowInfoBar(GetResString("localizedMessageDE38DC10350F"), message, InfoBarSeverity.Error);
                return;
            }

            if (rejected.CabFileCountErrors.Count > 0)
            {
                ShowInfoBar(GetResString("localizedMessageAC68371113E5"), string.Join("\n", rejected.CabFileCountErrors), InfoBarSeverity.Error);
                return;
            }

            if (rejected.SqxOversizedFiles.Count > 0)
            {
                // The size shown for SQX uses long.MaxValue formatted with the same size suffixes.
                string maxSizeText = FormatSize(long.MaxValue, sSuffixes, pSuffixes);
                string message = string.Format(GetResString("localizedMessage04E9CD3F2A08"), rejected.SqxOversizedFiles.Count, maxSizeText);

                foreach (string item in rejected.SqxOversizedFiles)
                {
                    message += $"{item}\n";
                }

                ShowInfoBar(GetResString("localizedMessage9918A1406577"), message, InfoBarSeverity.Error);
                return;
            }

            if (rejected.SqxLimitErrors.Count > 0)
            {
                ShowInfoBar(GetResString("localizedMessageB2DFF9941CF3"), string.Join("\n", rejected.SqxLimitErrors), InfoBarSeverity.Error);
                return;
            }

            ShowErrorInfobar(rejected.Duplicates);
        }

        /// <summary>
        /// In single-file stream mode the path list is not shown, and the single-file warning
        /// appears instead. Otherwise the header carries the count, the rejected paths follow one
        /// per line, and the title is a fixed literal.
        /// </summary>
        private void ShowErrorInfobar(List<string> rej)
        {
            if (rej == null || rej.Count == 0) return;

            if (IsSingleFileStreamArchiveSelected())
            {
                ShowInfoBar(GetResString("localizedMessageE1B58FD3D630"),
                            string.Format(GetResString("localizedMessageC03A09A8E268"),
                                          Path.GetExtension(ArcFile.Name).ToUpperInvariant()),
                            InfoBarSeverity.Warning);
                return;
            }

            string mMessage = string.Format(GetResString("localizedMessageC94934A68F7E"), rej.Count.ToString());
            foreach (string msg in rej)
            {
                mMessage += $"{msg}\n";
            }

            ShowInfoBar("Error!", mMessage, InfoBarSeverity.Error);
        }

        /// <summary>
        /// All messages share InfoBar1, so each call overwrites whatever it showed before.
        /// </summary>
        private void ShowInfoBar(string mTitle, string mMessage, InfoBarSeverity mSeverity = InfoBarSeverity.Informational)
        {
            InfoBar1.Title = mTitle;
            InfoBar1.Message = mMessage;
            InfoBar1.Severity = mSeverity;
            InfoBar1.IsOpen = true;
        }

        private bool IsSingleFileStreamArchiveSelected()
        {
            return ArcFile is not null && IsSingleFileStreamArchive(ArcFile.Name);
        }

        private bool IsCabArchiveSelected()
        {
            return ArcFile is not null && IsCabArchive(ArcFile.Name);
        }

        private bool IsSqxArchiveSelected()
        {
            return ArcFile is not null && FileUtils.IsSqxType(Path.GetExtension(ArcFile.Name));
        }

        /// <summary>
        /// Returns an empty string when the CAB limits hold, and otherwise the joined error text.
        /// The checkbox, path mode, paths and a copy of the list are read on the calling thread
        /// before Task.Run, since the worker must not touch UI controls.
        /// </summary>
        private async Task<string> ValidateCabLimitsAsync()
        {
            if (!IsCabArchiveSelected() || EntryList == null)
            {
                return string.Empty;
            }

            bool includeSubfolders = cbComprAddSubFolders.IsChecked.GetValueOrDefault();
            var pathMode = GetSelectedZipPathStorage();
            var filePathMode = ArchivePathStorageHelper.GetDragDropFilePathMode(pathMode, UseDragDropPathPolicy);
            string? archivePath = ArcFile?.Path;
            string archiveTargetPath = ArchiveTargetPath;
            var entries = EntryList.ToList();

            return await Task.Run(() =>
            {
                var missingFiles = new List<string>();
                // The count starts from the names already in the archive at archivePath, and the
                // helpers add to the same set. The total count is therefore compared against
                // CabMaxSupportedFileCount.
                var existingNames = GetExistingCabEntryNames(archivePath);
                var addedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var selectedFolders = entries.Where(entry => entry.aIsFolder)
                                             .Select(entry => entry.aFullPath)
                                             .Where(path => !string.IsNullOrWhiteSpace(path))
                                             .ToList();

                foreach (var entry in entries)
                {
                    if (entry.aIsFolder)
                    {
                        if (!Directory.Exists(entry.aFullPath))
                        {
                            continue;
                        }

                        AddCabFilesFromFolder(entry.aFullPath, includeSubfolders, pathMode, archiveTargetPath, existingNames, addedNames, missingFiles, null);
                    }
                    else
                    {
                        // A file that lies under a selected folder is skipped, so it is not
                        // counted twice when that folder's contents are added.
                        if (IsFileCoveredBySelectedFolder(entry.aFullPath, selectedFolders, includeSubfolders))
                        {
                            continue;
                        }

                        AddCabFile(entry.aFullPath, filePathMode, archiveTargetPath, existingNames, addedNames, missingFiles, null);
                    }

                    // The scan stops early once the count limit is exceeded and at least 10 files
                    // are in missingFiles, which is already enough to report both errors.
                    if (existingNames.Count > CabMaxSupportedFileCount && missingFiles.Count >= 10)
                    {
                        break;
                    }
                }

                if (existingNames.Count <= CabMaxSupportedFileCount && missingFiles.Count == 0)
                {
                    return string.Empty;
                }

                var errors = new List<string>();
                if (existingNames.Count > CabMaxSupportedFileCount)
                {
                    errors.Add(string.Format(GetResString("localizedMessage6C07CCD32971"), CabMaxSupportedFileCount, existingNames.Count));
                }

                // The entries in missingFiles are reported with the CAB maximum file size, one
                // path per line after the formatted header.
                if (missingFiles.Count > 0)
                {
                    string maxSizeText = FileUtils.FormatSize(CabMaxSupportedFileSize, sSuffixes, pSuffixes);
                    errors.Add(string.Format(GetResString("localizedMessage16FC2BCCC083"), maxSizeText) +
                               string.Join("\n", missingFiles));
                }

                return string.Join("\n", errors);
            });
        }

        /// <summary>
        /// Checks one candidate folder on the calling thread against the names of the current and
        /// pending entries. Only the file count decides the result, and the missingFiles list it
        /// fills is not reported here.
        /// </summary>
        private bool TryValidateCabFolderFileCount(string candidateFolderPath, out string message)
        {
            message = string.Empty;
            var existingNames = GetCurrentCabEntryNamesWithPendingEntries();
            var addedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            bool includeSubfolders = cbComprAddSubFolders.IsChecked.GetValueOrDefault();
            var pathMode = GetSelectedZipPathStorage();

            var missingFiles = new List<string>();
            AddCabFilesFromFolder(candidateFolderPath, includeSubfolders, pathMode, ArchiveTargetPath, existingNames, addedNames, missingFiles, null);

            if (existingNames.Count <= CabMaxSupportedFileCount)
            {
                return true;
            }

            message = string.Format(GetResString("localizedMessage98CD7BDFDA74"),
                                    CabMaxSupportedFileCount,
                                    existingNames.Count,
                                    candidateFolderPath);
            return false;
        }

        /// <summary>
        /// Runs synchronously and mirrors the CAB check. It starts from the file count of the
        /// existing archive, which the helpers raise through ref, then reports count and size
        /// errors as one joined message. It returns true when SQX is not selected or the list is
        /// null.
        /// </summary>
        private bool TryValidateSqxLimits(out string message)
        {
            message = string.Empty;

            if (!IsSqxArchiveSelected() || EntryList == null)
            {
                return true;
            }

            var missingFiles = new List<string>();
            ulong existingCount = GetExistingSqxFileCount(ArcFile?.Path);
            bool includeSubfolders = cbComprAddSubFolders.IsChecked.GetValueOrDefault();
            var selectedFolders = EntryList.Where(entry => entry.aIsFolder)
                                           .Select(entry => entry.aFullPath)
                                           .Where(path => !string.IsNullOrWhiteSpace(path))
                                           .ToList();

            foreach (var entry in EntryList)
            {
                if (entry.aIsFolder)
                {
                    AddSqxFolderLimits(entry.aFullPath, includeSubfolders, ref existingCount, missingFiles);
                }
                else
                {
                    if (IsFileCoveredBySelectedFolder(entry.aFullPath, selectedFolders, includeSubfolders))
                    {
                        continue;
                    }

                    AddSqxFileLimits(entry.aFullPath, ref existingCount, missingFiles);
                }

                // As in the CAB check, the loop stops once the count is over the limit and 10
                // files have been collected.
                if (existingCount > SqxMaxSupportedFileCount && missingFiles.Count >= 10)
                {
                    break;
                }
            }

            if (existingCount <= SqxMaxSupportedFileCount && missingFiles.Count == 0)
            {
                return true;
            }

            var errors = new List<string>();
            if (existingCount > SqxMaxSupportedFileCount)
            {
                errors.Add(string.Format(GetResString("localizedMessage387D5A68C23C"),
                                         SqxMaxSupportedFileCount,
                                         existingCount));
            }

            if (missingFiles.Count > 0)
            {
                string maxSizeText = FileUtils.FormatSize(long.MaxValue, sSuffixes, pSuffixes);
                errors.Add(string.Format(GetResString("localizedMessageC4929FDE85BB"), maxSizeText) +
                           string.Join("\n", missingFiles));
            }

            message = string.Join("\n", errors);
            return false;
        }
    }
}
