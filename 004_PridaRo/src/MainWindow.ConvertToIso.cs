/*
 * Converts a source archive into the format of a chosen destination file. It first extracts the
 * source into a throwaway folder under the session folder. Next it shows the compression options
 * dialog on the extracted items and fills the returned CompressionParcel so that entries are
 * stored relative to the extraction folder. For 7z and CAB output it also carries over the source
 * entries' archive attribute and timestamps. It then runs the progress dialog and deletes the
 * working folder whatever the outcome. A second helper opens the attributes editor for the
 * selected tab's active file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using SevenZip;
using Windows.Storage;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Returns true only when compression finished, and false on failed extraction, a cancel in
        /// any dialog, an error notification or, for non-7z output, an incomplete run. The finally
        /// block runs on every one of these exits.
        /// </summary>
        private async Task<bool> ConvertArchiveToIsoAsync(string sourcePath, StorageFile destinationFile, string archiveType)
        {
            // A 32-hex-digit GUID without hyphens gives each conversion its own work folder inside
            // the shared session folder.
            string sessionGuid = Guid.NewGuid().ToString("N");
            string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
            string workRoot = Path.Combine(sessionFolder, "iso-conversion", sessionGuid);
            string extractDirectory = Path.Combine(workRoot, "extract");
            // WinUI allows only one ContentDialog open at a time, so this working dialog is shown
            // without awaiting and is hidden before the modal options dialog appears.
            ContentDialog conversionDialog = CreateIsoConversionWorkingDialog();
            _ = conversionDialog.ShowAsync();

            try
            {
                // An early return here still reaches the finally block, so a partial extraction is
                // removed.
                if (!await ExtractArchiveToFolderAsync(sourcePath, extractDirectory))
                    return false;

                StorageFolder extractedFolder = await StorageFolder.GetFolderFromPathAsync(extractDirectory);
                // Only top-level items are listed; the options dialog receives them as the roots
                // to compress.
                IReadOnlyList<IStorageItem> sourceItems = await extractedFolder.GetItemsAsync();

                dlgCompression compressionDialog = new dlgCompression
                {
                    ArcFile = destinationFile,
                    StorageItems = sourceItems,
                    Session = sessionFolder,
                    PageGuid = pageGuid,
                    DefaultZipPathStorage = PridaRo.Utils.ComprEnums.zipPathStorage.Relative,
                    UseDragDropPathPolicy = false,
                    OptionsOnlyMode = true,
                    ForceRelativePathStorage = true,
                    ForceZipArchiveAttributeReset = FileUtils.IsZipType(destinationFile.Path)
                };
                // The working dialog must close here, or the options dialog could not open.
                conversionDialog.Hide();
                await compressionDialog.ShowModalAsync(this);
                if (!compressionDialog.DoContinue)
                    return false;

                // The options picked in the dialog are kept, but destination, session, relative
                // base folder and path storage are overwritten so the dialog cannot change them.
                CompressionParcel parcel = compressionDialog.compParcel;
                parcel.cArchive = destinationFile;
                parcel.cSessionFolder = sessionFolder;
                parcel.cPageGuid = pageGuid;
                parcel.cArchiveTargetPath = string.Empty;
                parcel.cRelativeBaseFolder = extractDirectory;
                parcel.cZipPathStorage = PridaRo.Utils.ComprEnums.zipPathStorage.Relative;
                parcel.cUseDragDropPathPolicy = false;
                bool isSevenZipOutput = FileUtils.Is7zType(destinationFile.Path) ||
                                        FileUtils.IsCabType(destinationFile.Path);
                // Keys are full paths compared case-insensitively, so "...\extract\Docs\a.txt" and
                // "...\extract\docs\A.TXT" share one entry.
                if (FileUtils.IsCabType(destinationFile.Path))
                {
                    // Record the timestamps of the extracted files before the CAB is built.
                    parcel.cCabSourceLastWriteTimes = Directory.EnumerateFiles(
                            extractDirectory, "*", SearchOption.AllDirectories)
                        .ToDictionary(
                            Path.GetFullPath,
                            File.GetLastWriteTime,
                            StringComparer.OrdinalIgnoreCase);

                    // ZIP sources keep their original entry dates.
                    if (FileUtils.IsZipType(sourcePath))
                        PreserveZipTimestampsForCab(sourcePath, extractDirectory,
                            parcel.cCabSourceLastWriteTimes);
                }

                if (FileUtils.Is7zType(destinationFile.Path))
                {
                    parcel.c7zPreserveFileAttributes = true;
                    parcel.c7zPreserveArchiveAttribute = false;
                }

                // ISO sources are not opened here; for the others the original archive is read
                // again only to collect per-entry metadata.
                if (isSevenZipOutput && !FileUtils.IsISOType(sourcePath))
                {
                    using SevenZipExtractor sourceInspector = new SevenZipExtractor(sourcePath);
                    Dictionary<string, bool> sourceAttributes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                    // The dictionary starts as a copy of the CAB times recorded above, or empty
                    // for 7z output.
                    Dictionary<string, DateTime> sourceTimes = parcel.cCabSourceLastWriteTimes != null
                        ? new Dictionary<string, DateTime>(parcel.cCabSourceLastWriteTimes, StringComparer.OrdinalIgnoreCase)
                        : new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
                    foreach (ArchiveFileInfo archiveEntry in sourceInspector.ArchiveFileData)
                    {
                        if (archiveEntry.IsDirectory)
                            continue;

                        // The key uses the same full-path form as the disk scan above, so archive
                        // entries line up with the extracted files.
                        string normalizedPath = Path.GetFullPath(
                            Path.Combine(extractDirectory,
                                NormalizeIsoEntryPath(archiveEntry.FileName)));
                        // For example, attributes 0x21 (read-only plus archive) give 0x21 & 32 =
                        // 32, so true, while 0x01 gives false.
                        sourceAttributes[normalizedPath] =
                            (archiveEntry.Attributes & 32) != 0; // FILE_ATTRIBUTE_ARCHIVE
                        // Entries whose LastWriteTime is DateTime.MinValue carry no date and are
                        // not written into the dictionary.
                        if (!FileUtils.IsCabType(destinationFile.Path) &&
                            archiveEntry.LastWriteTime != DateTime.MinValue)
                            sourceTimes[normalizedPath] = archiveEntry.LastWriteTime;
                    }
                    // Both 7z and CAB settings receive the same dictionary instance.
                    parcel.c7zSourceArchiveAttributes = sourceAttributes;
                    parcel.cCabSourceArchiveAttributes = sourceAttributes;
                    if (FileUtils.IsCabType(destinationFile.Path))
                        parcel.cCabSourceLastWriteTimes = sourceTimes;
                }

                // Any existing file at the destination path is removed so compression writes a new
                // file.
                if (File.Exists(destinationFile.Path))
                    File.Delete(destinationFile.Path);

                // The Brutal level needs extra options first, and cancelling that dialog ends the
                // conversion.
                if (parcel.cZipCompressionLevel == PridaRo.Utils.ComprEnums.zipComprLevel.Brutal)
                {
                    dlgUpxOptions dialog = new dlgUpxOptions { XamlRoot = ((Window)this).Content.XamlRoot };
                    await dialog.ShowAsync();
                    if (!dialog.DoContinue)
                        return false;
                    parcel.cUpxOptions = dialog.Options;
                }

                dlgComprProgress compressionProgress = new dlgComprProgress
                {
                    XamlRoot = ((Window)this).Content.XamlRoot,
                    DoObfuscation = compressionDialog.DoObfuscation,
                    DoStrictObfuscation = compressionDialog.DoStrictObfuscation,
                    cParcel = parcel
                };

                await compressionProgress.ShowAsync();
                await ShowCompressionNotification(compressionProgress);

                // An error notification is raised as an application error carrying the progress
                // dialog's message.
                if (compressionProgress.NotificationSeverity == InfoBarSeverity.Error)
                {
                    ShowApplicationError(new InvalidOperationException(
                        compressionProgress.NotificationMessage));
                    return false;
                }
                if (compressionProgress.HasCanceled)
                    return false;
                // For 7z output an incomplete run is not treated as failure; every other format
                // must report successful completion.
                if (!FileUtils.Is7zType(destinationFile.Path) &&
                    !compressionProgress.IsCompletedSuccessfully)
                    return false;

                // The archiveType argument decides this step, not the destination's extension.
                if (archiveType.Equals("cab", StringComparison.OrdinalIgnoreCase))
                {
                    // Keep the working dialog up until the CAB release gate has finished.
                    conversionDialog.ShowAsync();
                    // The wait runs on the thread pool so the UI thread stays responsive while the
                    // working dialog is shown again.
                    await Task.Run(() =>
                        CompressorHelper.WaitForOutOfProcessCabReleaseGateCompletion(this));
                }
                return true;
            }
            finally
            {
                // Only the per-conversion work folder is deleted, and the session folder stays.
                // Deletion errors are swallowed so cleanup never replaces the method's result or
                // exception.
                conversionDialog.Hide();
                try
                {
                    if (Directory.Exists(workRoot))
                        Directory.Delete(workRoot, true);
                }
                catch { }
            }
        }

        private async void ShowAttributesEditorForActiveFile()
        {
            // Assumes a tab is selected and its page has an active file. Nothing further happens
            // after the editor closes.
            string activeFilePath = GetCurrentCorePage((TabViewItem)tab1.SelectedItem).ActiveFile.Path;
            dlgAttributesEditor attributesEditor = new dlgAttributesEditor
            {
                XamlRoot = ((Window)this).Content.XamlRoot,
                aFile = activeFilePath
            };
            await attributesEditor.ShowAsync();
        }
    }
}
