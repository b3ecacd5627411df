using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.Storage.Pickers;
using Newtonsoft.Json;
using Vanara.PInvoke;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using WinRT.Interop;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;
using System.Drawing;        // for GraphicsUnit
using System.Drawing.Drawing2D;
using System.Drawing.Imaging; // for BitmapData / ImageLockMode
using System.Drawing.Printing;
using System.Drawing.Text;    // for TextRenderingHint
using System.IO.Compression;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Versioning;
using Windows.UI.ViewManagement;
using WinUIEx;
using Microsoft.UI.Dispatching;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;

namespace PridaRo {
    public sealed partial class CorePage : Page {
        /// <summary>
        /// Extracts a nested archive entry to a temporary location while showing
        /// a loading dialog, and returns the full path.
        /// </summary>
        private async Task<string> ExtractNestedArchiveToTemp(ArcEntry entry) {
            ContentDialog loadingDialog = new ContentDialog {
                XamlRoot = Content.XamlRoot,
                Title = GetResString("nestedOpeningTitle"),
                Content = new StackPanel {
                    Children = {
                        new TextBlock {
                            Text = string.Format(GetResString("nestedExtractProgressMessage"), entry.Filename, entry.FileOrigSizeFmt),
                            TextWrapping = TextWrapping.Wrap
                        },
                        new ProgressBar {
                            IsIndeterminate = true,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            Margin = new Thickness(0, 16, 0, 0)
                        }
                    }
                }
            };

            // ShowAsync is started but not awaited so the extraction can run while the dialog is
            // open; awaiting it here would block until the user closes the dialog.
            IAsyncOperation<ContentDialogResult> showOperation = loadingDialog.ShowAsync();
            // Yielding lets the dialog's show operation begin before extraction starts, so Hide in
            // the finally block has an open dialog to close.
            await Task.Yield();

            try {
                // Entries inside folders carry their path in FileFullFileName; top-level entries
                // may leave it blank, so Filename is the fallback.
                string relativePath = string.IsNullOrWhiteSpace(entry.FileFullFileName)
                    ? entry.Filename
                    : entry.FileFullFileName;

                return await ExtractFileToTemp(relativePath);
            }
            finally {
                // Runs on success and on failure, so an exception from extraction never leaves the
                // loading dialog on screen.
                loadingDialog.Hide();
                // Awaiting the show operation after Hide lets the dialog finish closing before the
                // caller can open another ContentDialog, since only one can be open at a time.
                await showOperation;
            }
        }

        /// <summary>
        /// Loads an SVG file into an image source; returns null when loading fails.
        /// </summary>
        private static async Task<SvgImageSource?> LoadSvgImageSourceAsync(string svgFilePath) {
            try {
                SvgImageSource svgSource = new SvgImageSource();
                // The file stream is disposed when SetSourceAsync completes, so the SVG must be
                // fully read by then.
                using (FileStream svgStream = new FileStream(svgFilePath, FileMode.Open, FileAccess.Read)) {
                    await svgSource.SetSourceAsync(svgStream.AsRandomAccessStream());
                    return svgSource;
                }
            }
            catch (Exception) {
                // Any failure, including a missing file or invalid SVG markup, gives null instead
                // of an exception, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// Shows the multi-open dialog for selecting archives, then prepares
        /// a session subdirectory and a progress dialog for copying the selected entries.
        /// </summary>
        private async Task OpenMultipleArchiveExtract() {
            dlgMultiOpen dlgMO = new dlgMultiOpen {
                XamlRoot = Content.XamlRoot
            };

            // One path per open tab
            List<string> mruPaths = new List<string>();
            // The dialog receives the archive path of every open tab as its list of candidates.
            foreach (var tab in mWindow.mruTabEntries) {
                mruPaths.Add(tab.tabArcPath);
            }

            dlgMO.moLaunchingArchive = ActiveFile.Path;
            dlgMO.mArchiveInput = mruPaths;

            await dlgMO.ShowAsync();
            // An empty result means the user picked no archives or closed the dialog, so nothing
            // is copied and no session folder is made.
            if (dlgMO.moResults.Count == 0) {
                // No archives selected
                ShowInfoBar(GetResString("localizedMessageDDB5D5B8BB21"), GetResString("localizedMessageE97CCD92180A"), InfoBarSeverity.Warning);
                return;
            }

            // The selection is copied into a list so later changes to the list view's selection do
            // not alter the items being copied.
            List<object> selItems = ((IList<object>)lv1.SelectedItems).Cast<object>().ToList();
            if (selItems.Count == 0) {
                ShowInfoBar(GetResString("localizedMessageDDB5D5B8BB21"), GetResString("localizedMessage7DB6C11665B9"), InfoBarSeverity.Warning);
                return;
            }

            string sArc = ActiveFile.Path;
            // A GUID without hyphens, such as "mc-3f2a9c0e...", gives every multi-copy run its own
            // folder under the current session, so runs never share files.
            string cSession = Path.Combine(CurrentSession, "mc-" + Guid.NewGuid().ToString("N"));
            if (!Directory.Exists(cSession)) { Directory.CreateDirectory(cSession); }

            dlgMoCopyProgress moProgress = new dlgMoCopyProgress {
                XamlRoot = this.mWindow.Content.XamlRoot,
                TaskbarOwnerWindow = this.mWindow.GetWindowHandle()
            };

            // Deliberately not awaited, so the copy progress stays visible while the rest of this
            // method and the queued work run.
            _ = moProgress.ShowAsync();

            // Queued to the dispatcher so the copy starts only after the progress dialog has
            // started opening; the copy closes the progress dialog when it ends.
            DispatcherQueue.TryEnqueue(new MultiCopyState {
                dlgMO = dlgMO,
                moProgress = moProgress,
                selItems = selItems,
                sArc = sArc,
                cSession = cSession,
                page = this
            }.RunCopyAsync);
        }

        private async void mnuCopyToArchive_Click(object sender, RoutedEventArgs e) {
            await OpenMultipleArchiveExtract();
        }

        /// <summary>
        /// Main function to read archive file, will call all specific read functions
        /// </summary>
        private async Task<bool> ReadArchive(StorageFile? inFile) {
            // Reset breadcrumb history
            breadcrumbHistory.Clear();
            // Index -1 with an empty history means no position; registering the root path with an
            // empty string then makes it entry 0.
            breadcrumbHistoryIndex = -1;
            breadcrumbHistoryNavigationInProgress = false;
            RegisterBreadcrumbHistory(string.Empty);

            // Prepare progress dialog
            DoShowLoadingDialog = prefs.AdvancedShowEntriesProgress > 0;

            // Clear file icon cache for new archive
            fileIconCache.Clear();
            // The icon and type caches hold entries from the previous archive and would show stale
            // results if left filled.
            fileTypeCache.Clear();
            // Clear all folder indexes
            zipFolderIndex.Clear();
            cabFolderIndex.Clear();
            tarFolderIndex.Clear();
            sevenZipFolderIndex.Clear();
            isoFolderIndex.Clear();
            // Clear ISO bootable data structures
            isoBootImages.Clear();
            isoBootFolder = null;
            // Clear optimized folder index
            folderChildrenIndex.Clear();
            // Clear all drag and extraction caches
            archiveFolderViewCache.Clear();
            dragFolderFileIndex.Clear();
            dragFolderDirectoryIndex.Clear();
            dragExtractionCache.Clear();
            // Extracted nested-archive state belongs to the previous archive and is discarded
            // before the new one is read.
            ClearNestedArchiveState();

            // Reset entries lists
            zEntries = new List<ArcEntry>();
            ArcEntries = new List<ArcEntry>();

            // DirList
            DirList = new List<string>();

            // Initialize list of extensions for the archive
            aExtensions = new List<string>();

            // The archive type is chosen from this extension, so a renamed file takes the reader
            // of its new extension.
            string sExt = Path.GetExtension(inFile.Path);

            // Reset password var for SevenZipSharp
            szpsw = string.Empty;

            // Handle different archive types
            try {
                // Called inside the try block so that rejecting an unsupported type is reported by
                // ShowArchiveReadErrorAsync and returns false.
                ReleaseChannel.RequireArchiveSupport(inFile.Path);

                // Update icon
                xIcon.Source = (Microsoft.UI.Xaml.Media.ImageSource)GetFileIcon(inFile.Path, mIconSize.mLarge) ??
                               GetRootNodeIcon(sExt);

                // Set template selector for all types
                SetTemplateSelector(sExt, this);

                // Set path in sbPathTip
                sbPathTip.Content = string.Format(GetResString("sbPathTipMsg"), Path.GetDirectoryName(ActiveFile.Path));

                // Order matters: the first type test that matches wins, and anything no test
                // claims falls through to SevenZipSharp at the end.
                if (IsWimType(sExt)) {
                    // Reset dictionary
                    dicWimImages = new();

                    // Read WIM
                    await ReadWimCoreAsync(inFile.Path);
                }
                else if (IsVMType(sExt)) { // Read virtual machine disk
                    // Read VHD
                    await ReadVhdCoreAsync(inFile.Path);
                }
                else if (IsZipType(sExt)) {
                    // Check for zip bomb
                    if (prefs.SecurityEnableZipBombCheck && !(await ScanForBomb(inFile.Path, Content.XamlRoot))) {
                        // A failed bomb scan blocks extraction but the listing is still read.
                        BlockExtractionBecauseZipBomb();
                    }
                    // ZIP and SQX return their reader's own result; the other branches return true
                    // unless they throw.
                    // An obfuscated ZIP (its comment's marker) asks for its .deob map when the setting says so;
                    // a damaged one gets the test-and-repair offer of OpenArchiveAtPathAsync's ZipException handler.
                    bool askForDeobfuscation;
                    try { askForDeobfuscation = prefs.SecurityAskForDeobfuscationFileAtReading && FileUtils.IsZipObfuscated(inFile.Path); }
                    catch (ICSharpCode.SharpZipLib.Zip.ZipException) { askForDeobfuscation = false; }
                    return await OpenArchiveAtPathAsync(null, askForDeobfuscation);
                }
                else if (IsCabType(sExt)) {
                    await ReadCabCoreAsync(inFile.Path);
                }
                else if (IsTarArchivePath(inFile.Path)) {
                    await ReadTarCoreAsync(inFile.Path);
                }
                else if (IsISOType(sExt)) {
                    await ReadIso(inFile.Path);
                }
                else if (sExt.Equals(".z", StringComparison.OrdinalIgnoreCase)) {
                    ReadUnixCompress(inFile.Path);
                }
                else if (IsSqxType(sExt)) {
                    return await ReadSqx(inFile.Path);
                }
                else {
                    // Reset password string; ok for 7z list
                    szpsw = string.Empty;

                    // Check if password is required and ask one
                    if (DoesSevenZipExtractorNeedsPassword(inFile.Path)) {
                        // Create dialog
                        dlgAskPassword dap = new dlgAskPassword();
                        dap.XamlRoot = Content.XamlRoot;
                        dap.FirstTry = true; // is first call, so tell it to dialog
                        dap.PasswordForSevenZipList = true;
                        dap.aFile = inFile.Path;

                        await dap.ShowAsync();

                        // Canceling the password prompt stops the open; otherwise the entered
                        // password is stored in szpsw for SevenZipSharp.
                        if (dap.dCancel) {
                            await ShowMessage(GetResString("errOpenUserCanceled"));
                            return false;
                        }
                        else {
                            szpsw = dap.dPassword;
                            dap = null;
                        }
                    }

                    // Read archive with SevenZipSharp
                    await ReadSevenZipCoreAsync(inFile.Path, false, true, true, "");
                }
            }
            catch (Exception ex) {
                // Any exception from a reader is shown to the user and turned into false, so
                // callers never receive the exception.
                await ShowArchiveReadErrorAsync(inFile.Path, ex);
                return false;
            }
            return true;
        }
    }
}
