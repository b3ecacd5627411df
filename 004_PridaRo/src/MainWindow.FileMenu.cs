/*
 * Handles the file menu, clipboard paste, Help About dialog and recent-file list for the main
 * window. Paste support has two parts. UpdateFileMenuStateAsync decides whether the Paste item is
 * enabled, and DoClipboardPaste acts on the same clipboard items. Both read the currently selected
 * tab's page through GetCurrentCorePage, and their result depends on whether a tab is open.
 * Archives are opened through a new session folder and DoCreateTab, after which the work panel is
 * shown.
 */
using Microsoft.UI.Xaml.Controls;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{

    public sealed partial class MainWindow : WindowEx
    {

        #region Events
        // Attende l'avvio differito e mostra le associazioni dei file
        private async Task ShowFileAssociationsDialogAsync()
        {
            try
            {
                // The ??= starts the deferred startup tasks only on the first call and caches the
                // task in the field, so later calls await the same task instead of running it
                // again.
                await (deferredStartupTasks ??= RunDeferredStartupTasks());

                dlgFileAssociations dlgFileAssociationsWindow = new dlgFileAssociations();
                // The preference flag is set only when the dialog is actually shown, not when it
                // is created or if creation fails.
                dlgFileAssociationsWindow.Shown += (_, _) =>
                {
                    prefs.FileAssociationsDialogShown = true;
                };
                await dlgFileAssociationsWindow.ShowModalAsync(this);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the awaited startup tasks, is reported instead
                // of escaping.
                ShowApplicationError(ex);
            }
        }

        // Abilita / disabilita elementi del menu file
        private async Task UpdateFileMenuStateAsync()
        {
            // Paste starts disabled, so it stays off if the clipboard has no storage items or any
            // later step throws.
            mnuPaste.IsEnabled = false;
            try
            {
                var content = Clipboard.GetContent();
                if (content.Contains(StandardDataFormats.StorageItems))
                {
                    var items = await content.GetStorageItemsAsync();
                    var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

                    // Calcola se c'è almeno un archivio
                    bool hasArchive = items
                        .OfType<StorageFile>()
                        .Any(file => FileUtils.IsArchive(file.Path));

                    // Calcola se c'è almeno un elemento non-archivio
                    bool hasNonArchive = items
                        .Any(item => !(item is StorageFile sf && FileUtils.IsArchive(sf.Path)));

                    // With a tab open, Paste is enabled for a mix of archives and other items, or
                    // for any items the page can accept while it is not blocked as a ZIP bomb. For
                    // example, one archive plus one text file enables Paste even when page.CanAdd
                    // is false. With no tab open, at least one file must have an extension in
                    // OpenFileFilters, compared case-insensitively.
                    mnuPaste.IsEnabled = page != null
                        ? ((hasArchive && hasNonArchive) || (items.Count > 0 && page.CanAdd && !page.IsExtractionBlockedByZipBomb))
                        : items.OfType<StorageFile>()
                                        .Any(f => FileUtils.OpenFileFilters.Contains(
                                            Path.GetExtension(f.Name), StringComparer.OrdinalIgnoreCase));
                }
                else
                {
                    mnuPaste.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                // Clipboard access errors are treated as nothing to paste.
                mnuPaste.IsEnabled = false;
            }
        }
        #endregion


        #region Pannello file
        async void DoMnuNewArchive()
        {
            DoNewArchive();
        }

        async void DoMnuOpenArchive()
        {
            DoPickArchive();
        }

        // Gestisce il paste archivi from the clipboard
        private async void DoClipboardPaste()
        {
            try
            {
            // Only storage items, meaning files and folders, are handled, and an empty list ends
            // the paste early.
            var content = Clipboard.GetContent();
            if (!content.Contains(StandardDataFormats.StorageItems))
                return;

            var items = await content.GetStorageItemsAsync();
            if (items.Count == 0)
                return;

            // Gestione archivi multipli / mix archivi + non-archivi
            if (await HandleMixedArchiveItemsAsync(items))
                return;

            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);

            // With no tab open, only the first file with an openable extension is used and the
            // rest of the items are ignored.
            if (page is null)
            {
                // Nessun tab aperto: usa il primo archivio presente
                var zipItem = items
                    .OfType<StorageFile>()
                    .FirstOrDefault(f => FileUtils.OpenFileFilters.Contains(
                        System.IO.Path.GetExtension(f.Name), StringComparer.OrdinalIgnoreCase));
                if (zipItem == null)
                    return;
                // Each opened archive gets its own session folder and name before its tab is
                // created.
                string sessionFolder = FileUtils.CreateSessionFolder(out string sessionName);
                DoCreateTab(zipItem, sessionFolder, sessionName, false);
                ToggleShowWorkPanel(true);
            }
            else
            {
                // Tab presente: verifica flag blocco ZIP-bomb
                if (!page.CanAdd || page.IsExtractionBlockedByZipBomb)
                    return;

                // Mostra il dialog per aggiunta archivi
                dlgPasteFiles dlgWindow = new()
                {
                    XamlRoot = Content.XamlRoot,
                    mPasteFilesList = items.ToList()
                };
                var result = await dlgWindow.ShowAsync();
                // Any result other than the primary button cancels the paste.
                if (result == ContentDialogResult.Primary)
                {
                    if (dlgWindow.PasteToEveryArchive)
                    {
                        // The query skips tabs with no active file, tabs that cannot add, tabs
                        // blocked as a ZIP bomb, and tabs whose active file name fails CanDoAdd.
                        // It is evaluated when the foreach runs.
                        var filteredPages = from tab in tab1.TabItems.OfType<TabViewItem>()
                                            select GetCurrentCorePage(tab) into page1
                                            where page1?.ActiveFile != null
                                               && page1.CanAdd
                                               && !page1.IsExtractionBlockedByZipBomb
                                               && FileUtils.CanDoAdd(page1.ActiveFile.Name)
                                            select page1;

                        // The archives are updated one after another because each add is awaited
                        // before the next starts.
                        foreach (var filteredPage in filteredPages)
                            await filteredPage.AddStorageItemsToCurrentArchiveAsync(items);
                    }
                    else
                    {
                        await page.AddStorageItemsToCurrentArchiveAsync(items);
                    }
                }
            }
            }
            catch (Exception ex)
            {
                // Errors from any step of the paste, including dialogs and archive writes, are
                // shown to the user.
                ShowApplicationError(ex);
            }
        }

        // Mostra il dialog per incollare i file
        async void DoShowPasteFiles()
        {
            // This dialog opens with no paste file list set.
            await new dlgPasteFiles { XamlRoot = Content.XamlRoot }.ShowAsync();
        }

        #endregion


        #region Help
        /// <summary>
        /// Shows the About dialog with cache information.
        /// </summary>
        async void DoHelpAbout()
        {
            dlgAbout dlgWindow = new dlgAbout
            {
                XamlRoot = this.Content.XamlRoot
            };

            // Load diagnostics before showing the dialog
            await dlgWindow.LoadCacheInformationAsync();

            // The dialog is shown only after the cache information has finished loading.
            await dlgWindow.ShowAsync();
        }

        #endregion

        #region Logica MRU

        private async void LvHomeMru_SelectionChanged()
        {
            // Nothing happens when the recent-file list is empty.
            if (lvHomeMru.Items.Count > 0)
            {

                try
                {
                    // If the selection is not an MruHomeItem, or the file cannot be opened, the
                    // catch stops the rest of the steps and the selection is not cleared.
                    string fullFileName = (lvHomeMru.SelectedItem as MruHomeItem).mFullFileName;

                    StorageFile file = await StorageFile.GetFileFromPathAsync(fullFileName);
                    string sessionFolder = FileUtils.CreateSessionFolder(out string sessionName);
                    DoCreateTab(file, sessionFolder, sessionName, false);

                    // The path is recorded in the recent-file list only after its tab has been
                    // created.
                    var mruManager = new MruManager("ElmeNex");
                    mruManager.AddOrUpdateItem(fullFileName);
                    ToggleShowWorkPanel(true);

                    // Clearing the selection lets the user pick the same entry again later.
                    lvHomeMru.SelectedItems.Clear();
                }
                catch
                {
                    Thread.Sleep(1);
                }
            }
        }
        #endregion
    }
}
