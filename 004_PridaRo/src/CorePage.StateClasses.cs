/*
 * Nested helper classes of CorePage that hold the state a callback needs: export jobs, nested
 * archive loading, archive updates, progress reporting, copying to several destinations, WIM font
 * scanning, renaming and deleting entries, ZIP password prompts, installer staging cleanup, and
 * small name and path predicates. Each class keeps public fields that must be filled before its
 * methods run. Its instance methods can then be passed as delegates, event handlers or task
 * bodies. Several classes create a handler delegate lazily with ??= and store it in a field, so
 * repeated calls reuse one instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DiscUtils.Wim;
using Ionic.Zip;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class CorePage : Page
{
    /// <summary>
    /// Needs page, outputPath, format, archiveDetails, entries, exportProgress and exportWait set
    /// before Export runs.
    /// </summary>
    private sealed class StructuredExportState
    {
        public CorePage page;

        public string outputPath;

        public ArchiveFileListStructuredFormat format;

        public Dictionary<string, string> archiveDetails;

        public List<ArchiveFileListPdfEntry> entries;

        public IProgress<int> exportProgress;

        public dlgWait exportWait;

        private Action<int, int> progressHandler;

        private Action completedHandler;

        internal void Export()
        {
            // The folder tree is built from the FullName of every entry, so it matches the entry
            // list that is passed alongside it.
            ArchiveFileListStructuredExporter.Export(outputPath, format, page.ActiveFile.Name, archiveDetails, entries, CorePage.BuildArchiveFolderTree(entries.Select(entry => entry.FullName)), progressHandler ??= delegate(int completed, int total)
            {
                // Converts completed/total to a whole percent, e.g. 3 of 8 gives 37.5, which
                // Math.Round (to even) turns into 38.
                exportProgress.Report((int)Math.Round(completed * 100d / total));
            }, completedHandler ??= delegate
            {
                // Sets the wait dialog to 100 on completion, whatever percentage was last
                // reported.
                exportWait.SetProgress(100.0);
            });
        }
    }

    /// <summary>
    /// Packs the active archive's name, the given header and SHA-256 text, localized UI labels and
    /// the page's column set into one ArchiveFileListHtmlData for the HTML exporter.
    /// </summary>
    private sealed class HtmlExportState
    {
        public CorePage page;

        public string outputPath;

        public string headerText;

        public string archiveSha256;

        public List<ArchiveFileListPdfEntry> htmlEntries;

        public dlgWait exportWait;

        /// <summary>
        /// Public, so a handler assigned by the caller is used as is; only when it is null is the
        /// default one created and stored.
        /// </summary>
        public Action completedHandler;

        internal void Export()
        {
            ArchiveFileListHtmlExporter.Export(outputPath, new ArchiveFileListHtmlData
            {
                ArchiveName = this.page.ActiveFile.Name,
                HeaderText = headerText,
                Sha256 = archiveSha256,
                FilesTabTitle = StringUtils.GetResString("exportFileListHtmlFilesTab"),
                FoldersTabTitle = StringUtils.GetResString("exportFileListHtmlFoldersTab"),
                SearchPlaceholder = StringUtils.GetResString("exportFileListHtmlSearch"),
                NoFilesText = StringUtils.GetResString("exportFileListHtmlNoFiles"),
                LoadingText = StringUtils.GetResString("exportFileListHtmlLoading"),
                CopyShaLabel = StringUtils.GetResString("exportFileListHtmlCopySha"),
                CopiedShaLabel = StringUtils.GetResString("exportFileListHtmlCopiedSha"),
                FolderRootName = this.page.ActiveFile.Name,
                Entries = htmlEntries,
                Columns = this.page.GetExportFileListHtmlColumns()
            }, this.completedHandler ?? (this.completedHandler = delegate
            {
                this.exportWait.SetProgress(100.0);
            }));
        }
    }

    /// <summary>
    /// Binds the nested archive and its extracted path so that PopulateNestedArchiveChildren can be
    /// run as a parameterless delegate, with the fixed value 1 as its third argument.
    /// </summary>
    private sealed class NestedArchiveLoadState
    {
        public CorePage page;

        public NestedArchiveInfo nestedArchive;

        public string extractedArchivePath;

        internal void PopulateChildren()
        {
            this.page.PopulateNestedArchiveChildren(nestedArchive, extractedArchivePath, 1);
        }
    }

    private sealed class ModifiedFilesUpdateState
    {
        internal void UpdateFiles()
        {
            page.UpdateFilesInActiveArchive(modifiedFiles);
        }

        public CorePage page;

        public List<ModifiedTemporaryFile> modifiedFiles;
    }

    /// <summary>
    /// Binds a ring and a bar to the page so the update methods take only an int, the shape an
    /// IProgress&lt;int&gt; callback expects.
    /// </summary>
    private sealed class ProgressUpdateState
    {
        internal void UpdateRing(int value)
        {
            page.UpdateProgressRing(pRing, value);
        }

        internal void UpdateFile(int value)
        {
            page.UpdateProgressFile(pCurrent, value);
        }

        public CorePage page;

        public ProgressRing pRing;

        public ProgressBar pCurrent;
    }

    private sealed class MultiCopyState
    {
        public dlgMultiOpen dlgMO;

        public dlgMoCopyProgress moProgress;

        public List<object> selItems;

        public string sArc;

        public string cSession;

        public CorePage page;

        /// <summary>
        /// async void, so no caller can await or observe failures; every exception is therefore
        /// caught here and reported through an info bar.
        /// </summary>
        internal async void RunCopyAsync()
        {
            try
            {
                int sucCount = 0;
                int errCount = 0;
                // Destinations are copied one after another, each call getting a new empty list
                // and the same options from the dialog.
                foreach (string selDestPath in dlgMO.moResults)
                {
                    if (await moProgress.DoMoCopy(selItems, sArc, selDestPath, cSession, new List<string>(), dlgMO.moKeepPath, dlgMO.moDelOriginal, dlgMO.moSelectedCompressionLevel, dlgMO.moSelectedOverwriteMode))
                    {
                        sucCount++;
                        // Only destinations that succeeded have their tab reloaded.
                        await page.mWindow.ReloadTabPageOfAsync(selDestPath);
                    }
                    else
                    {
                        errCount++;
                    }
                }
                if (errCount == 0)
                {
                    // sucCount counts destinations, while selItems.Count counts items, e.g. 2
                    // destinations and 5 items give the arguments 2 and 5.
                    page.ShowInfoBar(StringUtils.GetResString("localizedMessageD5DE36A2B7AC"), string.Format(StringUtils.GetResString("localizedMessage82812194FA84"), sucCount, selItems.Count), InfoBarSeverity.Success);
                }
                else
                {
                    page.ShowInfoBar(StringUtils.GetResString("localizedMessageC36E0249523B"), string.Format(StringUtils.GetResString("localizedMessage7721EC231BBA"), sucCount, errCount), InfoBarSeverity.Warning);
                }
            }
            catch (Exception ex)
            {
                page.ShowInfoBar(StringUtils.GetResString("localizedMessage8F06995D226A"), ex.Message, InfoBarSeverity.Error);
            }
            finally
            {
                // Runs on success, partial failure or exception: the progress dialog is closed,
                // and the session folder and everything in it are removed if it still exists.
                moProgress.Complete();
                if (Directory.Exists(cSession))
                {
                    Directory.Delete(cSession, true);
                }
            }
        }
    }

    /// <summary>
    /// WaitForExit blocks the thread it runs on until the process ends.
    /// </summary>
    private sealed class ProcessWaitState
    {
        internal void WaitForExit()
        {
            process.WaitForExit();
        }

        public Process process;
    }

    private sealed class ModifiedFileUpdateState
    {
        internal void UpdateFile()
        {
            page.UpdateFileInActiveArchive(archiveEntryName, temporaryPath);
        }

        public CorePage page;

        public string temporaryPath;

        public string archiveEntryName;
    }

    /// <summary>
    /// Compares element names with ordinal, case-sensitive string equality.
    /// </summary>
    private sealed class ElementNameFilter
    {
        internal bool IsRowElement(FrameworkElement x)
        {
            return x.Name == rowElementName;
        }

        internal bool IsHeaderElement(FrameworkElement x)
        {
            return x.Name == headerElementName;
        }

        public string rowElementName;

        public string headerElementName;
    }

    private sealed class NameFilter
    {
        internal bool Matches(FrameworkElement x)
        {
            return x.Name == name;
        }

        public string name;
    }

    private sealed class WimFontScanState
    {
        internal void ShowScanTitle()
        {
            page.dWait.SetTitleMsg(string.Format(StringUtils.GetResString("waitScanningWimImage"), this.dImage.VolumeLabel));
        }

        internal async Task ScanAsync()
        {
            // Searches the whole image from its root, including subfolders, for files matching
            // searchPattern.
            foreach (string text in this.dImage.GetFiles("", this.searchPattern, SearchOption.AllDirectories))
            {
                string fileName;

                fileName = Path.GetFileName(text);
                // Keys are bare file names, so when two folders hold a file of the same name only
                // the first one found is kept.
                if (!this.fontFiles.ContainsKey(fileName))
                {
                    // The stored value prefixes the in-image path with the image ID and a
                    // backslash, e.g. "2" and "Fonts\a.ttf" give "2\Fonts\a.ttf".
                    this.fontFiles.Add(fileName, this.imageID + "\\" + text);
                    // The message is set through the page's DispatcherQueue; it reads
                    // fontFiles.Count when it executes, not when it was queued.
                    this.page.DispatcherQueue.TryEnqueue(this.countUpdateHandler ??= delegate()
                    {
                        this.page.dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsCount"), this.fontFiles.Count));
                    });
                }

                // Awaited once per file, so every file found gives a short pause before the scan
                // continues.
                await Task.Delay(1);
            }
        }

        /// <summary>
        /// Shows the final count directly, for use after the scan.
        /// </summary>
        internal void ShowFontCount()
        {
            page.dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsCount"), fontFiles.Count));
        }

        public CorePage page;

        public WimFileSystem dImage;

        public string searchPattern;

        public Dictionary<string, string> fontFiles;

        public string imageID;

        public DispatcherQueueHandler countUpdateHandler;
    }

    private sealed class RenameEntriesState
    {
        /// <summary>
        /// Returns the exception instead of throwing; null means the rename succeeded.
        /// </summary>
        internal Exception Rename()
        {
            try
            {
                if (FileUtils.IsZipType(this.ext))
                {
                    page.RenameZipEntries(oldPath, newPath);
                }
                else if (FileUtils.Is7zType(ext))
                {
                    page.RenameSevenZipEntries(oldPath, newPath);
                }
                else if (IsTarArchivePath(page.ActiveFile.Path))
                {
                    page.RenameTarEntries(oldPath, newPath);
                }
                else if (FileUtils.IsSqxType(this.ext))
                {
                    page.RenameSqxEntries(oldPath, newPath);
                }
                else
                {
                    // Returned, not thrown, so the caller handles it the same way as a failed
                    // rename.
                    return new InvalidOperationException(StringUtils.GetResString("mnuRenameUnsupportedArchiveMessage"));
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        public CorePage page;

        public string oldPath;

        public string ext;

        public string newPath;
    }

    private sealed class RenameProgressState
    {
        internal void OnDialogOpened(ContentDialog _, ContentDialogOpenedEventArgs __)
        {
            // TrySetResult ignores later Opened events once the task is complete.
            renameProgressLoaded.TrySetResult(true);
        }

        public TaskCompletionSource<bool> renameProgressLoaded;
    }

    /// <summary>
    /// The same selected path list serves all three formats; the caller chooses which method to
    /// run.
    /// </summary>
    private sealed class DeleteEntriesState
    {
        internal void DeleteZip()
        {
            page.DeleteZipEntries(selectedArchivePaths);
        }

        internal void DeleteSevenZip()
        {
            page.DeleteSevenZipEntries(selectedArchivePaths);
        }

        internal void DeleteTar()
        {
            page.DeleteTarEntries(selectedArchivePaths);
        }

        public CorePage page;

        public List<string> selectedArchivePaths;
    }

    private sealed class ZipPasswordPromptState
    {
        /// <summary>
        /// async void; the outcome reaches the awaiting code only through completion, either as a
        /// result or as the caught exception.
        /// </summary>
        internal async void PromptAsync()
        {
            try
            {
                dlgAskPassword dlgPasswordEntry = new dlgAskPassword();
                // A ContentDialog must have a XamlRoot to be shown, so it takes the page's.
                dlgPasswordEntry.XamlRoot = page.Content.XamlRoot;
                dlgPasswordEntry.FirstTry = true;
                dlgPasswordEntry.aFile = entryName;
                dlgPasswordEntry.InitialApplyPasswordToAll = applyPasswordToAll;
                dlgPasswordEntry.PasswordForZipEntryExtraction = true;
                dlgAskPassword askDialog = dlgPasswordEntry;
                askDialog.PrepareDialog();
                await askDialog.ShowAsync();
                // Result order is cancel, skip, password, apply-to-all; a cancelled dialog always
                // yields an empty password.
                completion.SetResult(new ZipEntryPasswordResult(askDialog.dCancel, askDialog.dSkip, askDialog.dCancel ? string.Empty : askDialog.dPassword, askDialog.dApplyPswToAll));
            }
            catch (Exception exception)
            {
                completion.SetException(exception);
            }
        }

        public CorePage page;

        public string entryName;

        public bool applyPasswordToAll;

        public TaskCompletionSource<ZipEntryPasswordResult> completion;
    }

    private sealed class ZipEntrySelectionFilter
    {
        internal bool Matches(ZipEntry entry)
        {
            // Directories never match; a file must be among the selected paths, and when
            // encryptedOnly is set it must also use encryption.
            return !entry.IsDirectory && IsSelectedArchivePath(entry.FileName, selectedPaths) && (!encryptedOnly || entry.UsesEncryption);
        }

        public List<string> selectedPaths;

        public bool encryptedOnly;
    }

    private sealed class InstallerStagingState
    {
        internal bool IsMissing(string path)
        {
            // True when the file that maps to this path inside the staging folder does not exist.
            return !File.Exists(GetInstallerStagingPath(staging, path));
        }

        internal async Task CleanupAsync()
        {
            // Makes up to five tries: failures on tries 0 to 3 wait 500 ms and retry, and on try 4
            // the filters fail and the exception propagates.
            int attempt = 0;
            while (true)
            {
                try
                {
                    if (Directory.Exists(staging))
                    {
                        foreach (string path in Directory.EnumerateFiles(staging, "*", new EnumerationOptions
                        {
                            RecurseSubdirectories = true,
                            AttributesToSkip = FileAttributes.ReparsePoint
                        }))
                        {
                            // Attributes such as read-only are cleared first, because a recursive
                            // delete fails on read-only files; reparse points are skipped when
                            // enumerating.
                            File.SetAttributes(path, FileAttributes.Normal);
                        }
                        Directory.Delete(staging, true);
                    }
                    // Also leaves the loop when the staging folder does not exist.
                    break;
                }
                catch (IOException) when (attempt < 4)
                {
                    await Task.Delay(500);
                }
                catch (UnauthorizedAccessException) when (attempt < 4)
                {
                    await Task.Delay(500);
                }

                attempt++;
            }
        }

        public string staging;
    }

    private sealed class FontFolderFilter
    {
        internal bool IsInSource(FontsEntry file)
        {
            // Prefix check is ordinal and ignores case.
            return file.fFontPath.StartsWith(sourcePrefix, StringComparison.OrdinalIgnoreCase);
        }

        internal string GetRelativePath(FontsEntry file)
        {
            // Drops the prefix, strips leading slashes and uses backslashes, e.g.
            // "img/Fonts/a.ttf" with prefix "img" becomes "Fonts\a.ttf".
            return file.fFontPath.Substring(sourcePrefix.Length).TrimStart(new char[]
            {
                '\\',
                '/'
            }).Replace('/', '\\');
        }

        internal bool IsInFolder(string path)
        {
            // An empty folder matches every path; otherwise the trailing backslash keeps "Font"
            // from matching "Fonts\a.ttf", and the folder itself does not match.
            return folder.Length == 0 || path.StartsWith(folder + "\\", StringComparison.OrdinalIgnoreCase);
        }

        public string sourcePrefix;

        public string folder;
    }

    private sealed class ChoiceSelectionState
    {
        internal void OnSelectionChanged(object _, SelectionChangedEventArgs __)
        {
            // SelectedIndex is -1 when nothing is selected, so the primary button is enabled only
            // while an item is chosen.
            this.choose.IsPrimaryButtonEnabled = this.choices.SelectedIndex >= 0;
        }

        public ContentDialog choose;

        public ListView choices;
    }

    private sealed class LoadedState
    {
        internal void OnLoaded(object _, RoutedEventArgs __)
        {
            // TrySetResult lets Loaded fire more than once without throwing.
            loaded.TrySetResult(true);
        }

        public TaskCompletionSource<bool> loaded;
    }
}
