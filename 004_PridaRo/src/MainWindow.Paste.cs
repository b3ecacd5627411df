/*
 * Implements the window's paste command, keeps the close, actions and file menus in step with the
 * open tabs and toolbar, runs an archive test, and opens entries from the home recent list. Paste
 * refreshes the file menu first, then checks the clipboard for file data and a byte total, asks in
 * a dialog whether to add the files to the selected tab's archive or copy them beside it, and then
 * does that. The test handler detaches the clipboard listener while it checks the archive and
 * reattaches it before each return. Opening a recent entry records it, creates a session folder
 * and a tab, then selects that tab and shows or hides the work panel.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;
using System;
using System.IO;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace PridaRo
{
    public sealed partial class MainWindow : WinUIEx.WindowEx
    {

        // Helper method to update close menu states
        private void UpdateCloseMenuState()
        {
            // Closing the other tabs needs at least two tabs, because one stays open; closing all
            // needs at least one. With a single tab, the first flag is false and the second is
            // true.
            bool canCloseMultipleTabs = tab1.TabItems.Count > 1;
            bool canCloseAnyTabs = tab1.TabItems.Count > 0;

            // Each pair of controls gets the same flag, so the two never disagree.
            mnuCloseOtherTabs.IsEnabled = canCloseMultipleTabs;
            mnuBtnCloseOtherTabs.IsEnabled = canCloseMultipleTabs;
            mnuCloseAllTabs.IsEnabled = canCloseAnyTabs;
            mnuBtnCloseAllTabs.IsEnabled = canCloseAnyTabs;
        }



        private async void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            // The whole flow is inside one try, so a clipboard, file or dialog failure ends in the
            // log and an error dialog instead of escaping this async void handler.
            try
            {
                // The clipboard view is read once here. Both paste branches below later read their
                // storage items from this same view.
                var clipboard = Clipboard.GetContent();

                // Whether this window can paste the clipboard is decided by the newer paste's
                // check (UpdateFileMenuStateAsync), which enables or disables the Paste item.
                await UpdateFileMenuStateAsync();
                // The enabled state set by the refresh above stands in for the clipboard check, so
                // this handler does not inspect the clipboard a second time.
                bool hasMarker = mnuPaste.IsEnabled;

                bool hasFileData = false;
                // Sum in bytes of the readable files. It stays 0 when no file size can be read.
                long totalClipboardBytes = 0;

                // 1) classic storage items
                if (clipboard.Contains(StandardDataFormats.StorageItems))
                {
                    // Only files add to the total. A clipboard holding only folders still counts
                    // as file data but sums to 0, so it gets the no-files message below.
                    hasFileData = true;
                    var items = await clipboard.GetStorageItemsAsync();
                    foreach (var it in items)
                    {
                        if (it is Windows.Storage.StorageFile f)
                        {
                            var p = await f.GetBasicPropertiesAsync();
                            // The size property is unsigned, so it is cast to long before it is
                            // added.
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
                    // This case is matched by a marker property key, by a format name containing
                    // "FileContent", or by a property value whose text contains it. No content is
                    // read at this point.
                    hasFileData = true;
                    System.Diagnostics.Debug.WriteLine("[ClipboardPaste] Detected virtual file content (Copilot/Store app format)");

                    // Try to estimate size from properties if available
                    if (clipboard.Properties.TryGetValue("System.FileSize", out var sizeObj))
                    {
                        // The size is parsed from the value's text. A non-numeric value leaves the
                        // total at 0, and the fallback below then applies.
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
                    // The data is used only as a string array. Any other type gives null, adds no
                    // bytes, and leads to the no-files message.
                    var nameObj = await clipboard.GetDataAsync("FileNameW") as string[];
                    if (nameObj != null)
                    {
                        foreach (var name in nameObj)
                        {
                            // Each path is opened on its own, and a failing one is skipped by the
                            // empty catch. If three names are listed and one file was deleted, the
                            // total comes from the other two.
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

                // A paste needs all three: the Paste item enabled, some file payload, and a nonzero
                // byte total. Virtual file content always passes the size test because it falls
                // back to 1024 bytes when no size property can be read.
                if (!hasMarker || !hasFileData || totalClipboardBytes == 0)
                {
                    // Any one missing condition produces this same message.
                    await ShowMessageDialogAsync(
                        R("dlgPasteNoFilesTitle"),
                        R("dlgPasteNoFilesMessage"));
                    return;
                }

                // dialog and paste workflow
                ContentDialog customDialog = new ContentDialog
                {
                    Title = R("dlgPasteOptionsTitle"),
                    Content = R("dlgPasteOptionsMessage"),
                    PrimaryButtonText = R("dlgPasteOptionsPrimary"),
                    SecondaryButtonText = R("dlgPasteOptionsSecondary"),
                    CloseButtonText = R("commonCancel"),
                    DefaultButton = ContentDialogButton.Primary,
                    XamlRoot = this.Content.XamlRoot
                };

                // The button handlers write this variable, and it is read after the dialog closes.
                // It is reset just before showing, so a dialog closed without any button click
                // leads to the None case.
                ContentDialogResult selectedOption = ContentDialogResult.None;
                customDialog.PrimaryButtonClick += (s, args) =>
                {
                    selectedOption = ContentDialogResult.Primary;
                    // Leaving Cancel false lets the dialog close after the click.
                    args.Cancel = false;
                };

                customDialog.SecondaryButtonClick += async (s, args) =>
                {
                    selectedOption = ContentDialogResult.Secondary;
                    args.Cancel = false;
                };

                customDialog.CloseButtonClick += async (s, args) =>
                {
                    selectedOption = ContentDialogResult.None;
                    args.Cancel = false;
                };

                customDialog.KeyDown += async (s, args) =>
                {
                    // Escape hides the dialog directly and records None, which reaches the return
                    // in the switch.
                    if (args.Key == Windows.System.VirtualKey.Escape)
                    {
                        customDialog.Hide();
                        selectedOption = ContentDialogResult.None;
                    }
                };

                selectedOption = ContentDialogResult.None;
                // The result returned by ShowAsync is not used. The choice is taken from
                // selectedOption.
                await customDialog.ShowAsync();

                switch (selectedOption)
                {
                    case ContentDialogResult.Primary:
                        {
                            var tabItem = tab1.SelectedItem as TabViewItem;
                            // The null-conditional chain gives null when no tab is selected or the
                            // page has no active file. File.Exists(null) returns false, so those
                            // cases also get the no-archive message.
                            string archivePath = GetCurrentCorePage(tabItem)?.ActiveFile?.Path;

                            if (!File.Exists(archivePath))
                            {
                                await ShowMessageDialogAsync(
                                    R("dlgPasteNoArchiveTitle"),
                                    R("dlgPasteNoArchiveMessage")
                                );
                                return;
                            }

                            // The page writes the pasted files into the archive, saves it and reads
                            // the list again, so it shows the written archive.
                            await GetCurrentCorePage(tabItem).AddStorageItemsToCurrentArchiveAsync(await clipboard.GetStorageItemsAsync());

                            break;
                        }

                    case ContentDialogResult.Secondary:
                        {
                            var tabItem = tab1.SelectedItem as TabViewItem;
                            string archivePath = GetCurrentCorePage(tabItem)?.ActiveFile?.Path;

                            if (!File.Exists(archivePath))
                            {
                                await ShowMessageDialogAsync(
                                    R("dlgPasteNoArchiveTitle"),
                                    R("dlgPasteNoArchiveMessage")
                                );
                                return;
                            }

                            // The current directory is used only when GetDirectoryName returns
                            // null.
                            string archiveDir = Path.GetDirectoryName(archivePath) ?? Environment.CurrentDirectory;

                            // The pasted files are copied into the archive's folder; a name already
                            // there gets a unique one.
                            var archiveFolder = await StorageFolder.GetFolderFromPathAsync(archiveDir);
                            // OfType keeps only files, so folders on the clipboard are not copied.
                            // Pasting a.txt into a folder that already has a.txt creates a copy
                            // named "a (2).txt".
                            foreach (var pastedFile in (await clipboard.GetStorageItemsAsync()).OfType<StorageFile>())
                                await pastedFile.CopyAsync(archiveFolder, pastedFile.Name, NameCollisionOption.GenerateUniqueName);

                            break;
                        }

                    // Cancel, Close and Escape all end here, with no archive or folder changed.
                    case ContentDialogResult.None:
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                // The log gets only the exception message. The dialog shows that message on a new
                // line after the localized text.
                ApplicationLog.Write("btnPaste_Click error: " + ex.Message);
                await ShowMessageDialogAsync(
                    R("dlgPasteErrorTitle"),
                    $"{R("dlgPasteErrorMessage")}\n{ex.Message}");
            }
        }




        private void MenuBarItem_Loading(FrameworkElement sender, object args)
        {
        }

        // Aggiorna la sfx
        private void mnuActions_Loading(FrameworkElement sender, object args)
        {            
            // The updates are queued at low priority on the window's dispatcher queue instead of
            // running inside the Loading event. The add and extract menu items copy the enabled
            // state of the toolbar buttons, and both extract items follow the same button.
            this.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, async () =>
            {
                mnuActionsAdd.IsEnabled = btnAddFiles.IsEnabled;
                mnuActionsExtract.IsEnabled = btnExtract.IsEnabled;
                mnuActionsExtractTo.IsEnabled = btnExtract.IsEnabled;
                UpdateSfxAvailability();
                // This is the same refresh that sets the Paste item state used by btnPaste_Click.
                await UpdateFileMenuStateAsync();
            });
        }

        private async void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // When no page is found, page is null and archivePath is null, which the existence
            // checks below treat as a missing file.
            CorePage page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            string archivePath = page?.ActiveFile?.Path;

            // The clipboard listener stays detached while the archive is checked and tested. It is
            // reattached before each of the three returns.
            Clipboard.ContentChanged -= Clipboard_ContentChanged;
            // An existing archive whose temporary preview file has not been released blocks the
            // test, and the message names the file.
            if (File.Exists(archivePath) && !CorePage.IsTemporaryPreviewFileReleased(archivePath))
            {
                await ShowMessageDialogAsync(R("temporaryFileInUseTitle"), RF("temporaryFileInUseMessage", Path.GetFileName(archivePath)));
                Clipboard.ContentChanged += Clipboard_ContentChanged;
                return;
            }

            if (!File.Exists(archivePath))
            {
                await ShowMessageDialogAsync(R("localizedMessage5643EE8194E3"), R("localizedMessageE70419A6D246"));
                Clipboard.ContentChanged += Clipboard_ContentChanged;
                return;
            }


            // The test and any repair are done by the page. This handler only awaits the result.
            await page.TestAndRepairZipAsync();

            Clipboard.ContentChanged += Clipboard_ContentChanged;
        }


        private async void lvHomeMru_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvHomeMru.SelectedItem is MruHomeItem item)
            {
                // A blank or whitespace path is ignored with no message. A path to a missing file
                // shows a not-found dialog.
                if (string.IsNullOrWhiteSpace(item.mFullFileName))
                    return;

                if (!File.Exists(item.mFullFileName))
                {
                    await ShowMessageDialogAsync(
                        R("mainFileNotFoundTitle"),
                        R("mainFileNotFoundMessage"));
                    return;
                }

                // Use the same flow used elsewhere to add a new tab/archive
                try
                {
                    // The recent path moves to the top of the saved recent list.
                    new MruManager("ElmeNex").AddOrUpdateItem(item.mFullFileName);
                    // Each open creates its own session folder. Its path and name are passed to
                    // DoCreateTab along with the file.
                    string sessionFolder = FileUtils.CreateSessionFolder(out string sessionName);
                    var newtab = await DoCreateTab(await StorageFile.GetFileFromPathAsync(item.mFullFileName), sessionFolder, sessionName, false);
                    // Optionally switch to the newly added tab if DoCreateTab did not already
                    if (tab1 != null)
                    {
                        if (newtab != null)
                        {
                            // The new tab's item is selected, and a layout pass is forced right
                            // away.
                            tab1.SelectedItem = newtab.myTabItem;
                            tab1.UpdateLayout();

                            // The add and extract buttons follow whether a tab was
                            // created, so they are off when DoCreateTab returns null.
                            btnAddFiles.IsEnabled = true;
                            btnExtract.IsEnabled = true;
                        }
                        else
                        {
                            btnAddFiles.IsEnabled = false;
                            btnExtract.IsEnabled = false;
                        }
                    }

                    // When the selection is not one of the tabs, the work panel is hidden and the
                    // selection is cleared to -1.
                    if (!tab1.TabItems.Contains(tab1.SelectedItem))
                    {
                        ToggleShowWorkPanel(false);
                        tab1.SelectedIndex = -1;
                    }

                    // The home panel shows only when no archive tab is selected and is hidden
                    // behind an open one.
                    if (tab1.SelectedIndex == -1)
                    {
                        ToggleShowWorkPanel(false);
                    }
                    else
                    {
                        ToggleShowWorkPanel(true);
                    }
                }
                catch (Exception ex)
                {
                    // A failure while opening or creating the tab shows the file name and the
                    // exception message. By then, the recent-list update above has already been
                    // made.
                    await ShowMessageDialogAsync(
                        R("localizedMessageF23CEC729757"),
                        RF("errOpenArchive", Path.GetFileName(item.mFullFileName), ex.Message));
                }
            }
        }
    }

}
