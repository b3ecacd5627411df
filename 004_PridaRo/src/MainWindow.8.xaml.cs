using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using SharpCompress.Common;
using System;
using System.CodeDom;
using System.Diagnostics.Metrics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection.Emit;
using Vanara.PInvoke;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace PridaRo
{
    public sealed partial class MainWindow : WinUIEx.WindowEx
    {

        // Helper method to update close menu states
        private void UpdateCloseMenuState()
        {
            // Closing "other" tabs needs at least two tabs; closing all needs at least one. The
            // menu and toolbar copies stay in step.
            bool canCloseMultipleTabs = tab1.TabItems.Count > 1;
            bool canCloseAnyTabs = tab1.TabItems.Count > 0;

            mnuCloseOtherTabs.IsEnabled = canCloseMultipleTabs;
            mnuBtnCloseOtherTabs.IsEnabled = canCloseMultipleTabs;
            mnuCloseAllTabs.IsEnabled = canCloseAnyTabs;
            mnuBtnCloseAllTabs.IsEnabled = canCloseAnyTabs;
        }



        private async void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var clipboard = Clipboard.GetContent();

                // The marker is matched by exact key, by a fixed literal key, and by a
                // case-insensitive scan, so a marker written with different casing still counts.
                bool hasMarker =
                    clipboard.Properties.ContainsKey(CLIP_MARKER_FORMAT)
                    || clipboard.Properties.ContainsKey("ElmeNex.Marker")
                    || clipboard.Properties.Any(kvp =>
                        string.Equals(kvp.Key, CLIP_MARKER_FORMAT, StringComparison.OrdinalIgnoreCase));

                bool hasFileData = false;
                long totalClipboardBytes = 0;

                // 1) classic storage items
                if (clipboard.Contains(StandardDataFormats.StorageItems))
                {
                    hasFileData = true;
                    var items = await clipboard.GetStorageItemsAsync();
                    foreach (var it in items)
                    {
                        if (it is Windows.Storage.StorageFile f)
                        {
                            var p = await f.GetBasicPropertiesAsync();
                            // Only StorageFile entries add to the total, so a clipboard holding
                            // only folders sums to zero and is then refused as empty.
                            totalClipboardBytes += (long)p.Size;
                        }
                    }
                }
                // 2) VIRTUAL FILE content detected (Copilot / Microsoft Store apps)
                else if (clipboard.Properties.ContainsKey("System.Software.TupleProperties") ||
                         clipboard.AvailableFormats.Any(f => f.Contains("FileContent")) ||
                         clipboard.Properties.Any(kvp =>
                             kvp.Key == "System.Software.TupleProperties" ||
                             (kvp.Value?.ToString()?.Contains("FileContent") ?? false)))
                {
                    hasFileData = true;
                    System.Diagnostics.Debug.WriteLine("[ClipboardPaste] Detected virtual file content (Copilot/Store app format)");

                    // Try to estimate size from properties if available
                    if (clipboard.Properties.TryGetValue("System.FileSize", out var sizeObj))
                    {
                        if (long.TryParse(sizeObj.ToString(), out long size))
                            totalClipboardBytes = size;
                    }

                    // If we still don't have size, set a marker (actual size will be checked later)
                    if (totalClipboardBytes == 0)
                    {
                        totalClipboardBytes = 1024; // Placeholder, will be updated if we can read it
                    }
                }
                // 3) filename list (CF_HDROP preserved as format name)
                else if (clipboard.AvailableFormats.Contains("FileNameW"))
                {
                    hasFileData = true;
                    var nameObj = await clipboard.GetDataAsync("FileNameW") as string[];
                    if (nameObj != null)
                    {
                        foreach (var name in nameObj)
                        {
                            // A path that no longer exists or can't be opened is skipped, so one
                            // missing file does not stop the sum over the rest.
                            try
                            {
                                var file = await StorageFile.GetFileFromPathAsync(name);
                                var p = await file.GetBasicPropertiesAsync();
                                totalClipboardBytes += (long)p.Size;
                            }
                            catch { }
                        }
                    }
                }

                // A paste needs all three: the app's own marker, some file payload, and a nonzero
                // byte total. Virtual file content always passes the size test because it falls
                // back to 1024 bytes when no size property can be read.
                if (!hasMarker || !hasFileData || totalClipboardBytes == 0)
                {
                    await ShowMsgBoxAsync(
                        RS_("dlgPasteNoZipFiles.Title") ?? "No ZIP files to paste",
                        RS_("dlgPasteNoZipFiles.Message") ?? "The clipboard does not contain any ElmeNex-specific files to paste.");
                    return;
                }

                // time-based warning
                if (currentOperation == FileOperation.Copy && (DateTime.Now - lastCopyTime).TotalMilliseconds < MIN_COPY_DELAY_MS)
                {
                    await ShowMsgBoxAsync(
                        RS_("dlgPasteCopyFast.Title"),
                        RS_("dlgPasteCopyFast.Message"));
                }
                if (currentOperation == FileOperation.Cut && (DateTime.Now - lastCutTime).TotalMilliseconds < MIN_CUT_DELAY_MS)
                {
                    await ShowMsgBoxAsync(
                        RS_("dlgPasteCutFast.Title"),
                        RS_("dlgPasteCutFast.Message"));
                }

                // hash check, dialog and paste workflow
                string clipboardHash = await ComputeClipboardHashAsync(clipboard);
                var mruPath = GetMruFilePath(tab1.SelectedItem as SandBarTabItem);
                if (clipboardHash == lastClipboardHash && File.Exists(mruPath))
                {
                    await ShowMsgBoxAsync(
                        RS_("dlgPasteAlreadyInArchive.Title"),
                        RS_("dlgPasteAlreadyInArchive.Message"));
                    return;
                }

                lastClipboardHash = clipboardHash;

                ContentDialog customDialog = new ContentDialog
                {
                    Title = RS_("dlgPaste.Title") ?? "Paste Options",
                    Content = RS_("dlgPaste.Message") ?? "What would you like to do with the clipboard content?",
                    PrimaryButtonText = RS_("dlgPaste.Primary") ?? "Paste in Archive",
                    SecondaryButtonText = RS_("dlgPaste.Secondary") ?? "Extract Here",
                    CloseButtonText = RS_("Cancel") ?? "Cancel",
                    DefaultButton = ContentDialogButton.Primary,
                    XamlRoot = this.Content.XamlRoot
                };

                customDialog.PrimaryButtonClick += (s, args) =>
                {
                    selectedOption = DialogButton.Primary;
                    args.Cancel = false;
                };

                customDialog.SecondaryButtonClick += async (s, args) =>
                {
                    selectedOption = DialogButton.Secondary;
                    args.Cancel = false;
                };

                customDialog.CloseButtonClick += async (s, args) =>
                {
                    selectedOption = DialogButton.Close;
                    args.Cancel = false;
                };

                // Escape hides the dialog and sets Close itself, so the switch below takes the
                // cancel path.
                customDialog.KeyDown += async (s, args) =>
                {
                    if (args.Key == Windows.System.VirtualKey.Escape)
                    {
                        customDialog.Hide();
                        selectedOption = DialogButton.Close;
                    }
                };

                // Reset before showing so a dialog closed by any route not handled here ends in
                // the default branch and does nothing.
                selectedOption = DialogButton.None;
                await customDialog.ShowAsync();

                switch (selectedOption)
                {
                    case DialogButton.Primary:
                        {
                            var tabItem = tab1.SelectedItem as SandBarTabItem;
                            string archivePath = GetMruFilePath(tabItem);

                            if (!File.Exists(archivePath))
                            {
                                await ShowMsgBoxAsync(
                                    RS_("dlgNoArchive.Title") ?? "No archive open",
                                    RS_("dlgNoArchive.Message") ?? "Please open or create an archive first."
                                );
                                return;
                            }

                            // The temp folder is emptied first so files from an earlier paste are
                            // not written into the archive again.
                            string tempDir = EnsureArchiveTempDir(archivePath);

                            if (Directory.Exists(tempDir))
                                Directory.Delete(tempDir, true);

                            Directory.CreateDirectory(tempDir);

                            // Pasted files land in the temp folder, the tab is marked modified,
                            // and only then is the archive saved, so the save picks them up. The
                            // list is refilled after the save so it shows the written archive.
                            await DropHelper.OnPasting(tabItem!, tempDir);
                            Modified(tabItem!, true);
                            ExtractionTargetPath = tempDir;

                            SaveZipArchive(tabItem!);
                            PopulateZipFilesList(tabItem!, archivePath);
                            UpdateStatusBarInfo();
                            lastClipboardHash = await ComputeClipboardHashAsync(clipboard);

                            if (FavoritesWindow.Current != null)
                                FavoritesWindow.Current.UpdateFavoritesInfo(archivePath);

                            // Removed only on success; if any step above throws, the folder stays
                            // until the next paste empties it.
                            Directory.Delete(tempDir, true);

                            break;
                        }

                    case DialogButton.Secondary:
                        {
                            var tabItem = tab1.SelectedItem as SandBarTabItem;
                            string archivePath = GetMruFilePath(tabItem);

                            if (!File.Exists(archivePath))
                            {
                                await ShowMsgBoxAsync(
                                    RS_("dlgNoArchive.Title") ?? "No archive open",
                                    RS_("dlgNoArchive.Message") ?? "Please open or create an archive first."
                                );
                                return;
                            }

                            // A path with no parent folder, such as a root, falls back to the
                            // process's current directory.
                            string archiveDir = Path.GetDirectoryName(archivePath) ?? Environment.CurrentDirectory;
                            ExtractionTargetPath = archiveDir;

                            await DropHelper.OnPasting(tabItem!, archiveDir);
                            lastClipboardHash = await ComputeClipboardHashAsync(clipboard);

                            if (FavoritesWindow.Current != null)
                                FavoritesWindow.Current.UpdateFavoritesInfo(archivePath);

                            break;
                        }

                    case DialogButton.Close:
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                await LogCentral.LogAsync("btnPaste_Click error: " + ex.Message, false, true);
                await ShowMsgBoxAsync(
                    RS_("dlgPasteError.Title") ?? "Paste Error",
                    $"{RS_("dlgPasteError.Message") ?? "There was an error pasting files:"}\n{ex.Message}");
            }
        }




        private void MenuBarItem_Loading(FrameworkElement sender, object args)
        {
        }

        // Aggiorna la sfx
        private void mnuActions_Loading(FrameworkElement sender, object args)
        {            
            // Queued at low priority so the menu items copy the toolbar states after pending UI
            // work has run, not while the menu is still loading.
            this.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, async () =>
            {
                mnuActionsAdd.IsEnabled = btnAddFiles.IsEnabled;
                mnuActionsExtract.IsEnabled = btnExtract.IsEnabled;
                mnuActionsExtractTo.IsEnabled = btnExtract.IsEnabled;
                UpdateSfxAvailability();
                await UpdateFileMenuStateAsync();
            });
        }

        private async void btnTest_Click_1(object sender, RoutedEventArgs e)
        {
            string archivePath = GetMruFilePath(tab1.SelectedItem as SandBarTabItem);

            // The clipboard monitor is paused for the test and turned back on at every exit,
            // including both early returns.
            tmrClipboardMonitor.Enabled = false;
            // The lock check comes before the existence check, so a locked file gets the "in use"
            // message rather than "not found".
            if (FileIsOpenInOtherApp(archivePath))
            {
                await ShowMsgBoxAsync("DLG181_INFO", RS_("DLG181_MESSAGE")!.Replace("$1", Path.GetFileName(archivePath)), this.Content.XamlRoot);
                tmrClipboardMonitor.Enabled = true;
                return;
            }

            if (!File.Exists(archivePath))
            {
                await ShowMsgBoxAsync("DLG180_INFO", RS_("DLG180_MESSAGE")!.Replace("$1", Path.GetFileName(archivePath)), this.Content.XamlRoot);
                tmrClipboardMonitor.Enabled = true;
                return;
            }


            lblFile.Text = "";
            grdCounters.Visibility = Visibility.Visible;
            grdFileInfo.Visibility = Visibility.Visible;

            tmrClipboardMonitor.Enabled = true;
        }


        private async void lvHomeMru_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvHomeMru.SelectedItem is HomePageMruItem item)
            {
                if (string.IsNullOrWhiteSpace(item.Path))
                    return;

                if (!File.Exists(item.Path))
                {
                    await ShowMsgBoxAsync(
                        RS_("DLG189_INFO"),
                        RS_("DLG189_MESSAGE")!.Replace("$1",item.Path));
                    return;
                }

                // Use the same flow used elsewhere to add a new tab/archive
                try
                {
                    var currentTab = tab1.SelectedItem as SandBarTabItem;
                    // The recent path goes in just before the current tab's entry. If that entry
                    // is not in the list, IndexOf gives -1, Insert throws, and the catch below
                    // shows the open-failed message.
                    MRUFilePath.Insert(MRUFilePath.IndexOf(GetMruFilePath(currentTab)), item.Path);
                    var newtab = AddZipTab(item.Path);
                    // Optionally switch to the newly added tab if AddZipTab did not already
                    if (tab1 != null)
                    {
                        // Taken before the switch so the toggle is refreshed for the tab that was
                        // selected before, not the new one.
                        object currentSelection = tab1.SelectedItem;

                        if (newtab != null)
                        {
                            // UpdateLayout forces the tab strip to render the new selection at
                            // once, before the buttons and frame below are updated.
                            tab1.SelectedItem = newtab;
                            tab1.UpdateLayout();

                            // The add, clipboard and extract buttons follow whether a tab was
                            // created, so they are off when AddZipTab returns null.
                            btnAddFiles.IsEnabled = true;
                            btnClipboardZipMethod.IsEnabled = true;
                            btnExtract.IsEnabled = true;
                        }
                        else
                        {
                            btnAddFiles.IsEnabled = false;
                            btnClipboardZipMethod.IsEnabled = false;
                            btnExtract.IsEnabled = false;
                        }

                        UpdateToggle(currentSelection as SandBarTabItem);
                    }

                    // A selection that is not among the tabs (for example the result tab) sends
                    // the view back to the home page with no tab selected.
                    if (!tab1.TabItems.Contains(tab1.SelectedItem))
                    {
                        frmBottom.Navigate(typeof(HomePage));
                        tab1.SelectedIndex = -1;
                    }

                    if (tabMresult  != null)
                        tabMresult.IsSelected = false;

                    // The home frame shows only when no archive tab is selected and is hidden
                    // behind an open one.
                    if (tab1.SelectedIndex == -1)
                    {
                        frmBottom.Visibility = Visibility.Visible;
                        frmBottom.Navigate(typeof(HomePage));
                    }
                    else
                    {
                        frmBottom.Visibility = Visibility.Collapsed;
                    }
                }
                catch (Exception ex)
                {
                    await ShowMsgBoxAsync(
                        RS_("dlgOpenFailed.Title") ?? "Open Failed",
                        $"{RS_("dlgOpenFailed.Message") ?? "Failed to open archive:"}\n{ex.Message}");
                }
            }
        }
    }

}
