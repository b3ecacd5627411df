/*
 * Lays out the main window's toolbar to fit its container and drives the home screen's
 * recent-archive list, drag and drop, archive picking, comparison and sharing. When the container
 * is resized, UpdateToolbarLayout either keeps every button and switches to automatic small icons
 * (no-overflow preference), or moves buttons into the overflow flyout in a fixed priority order
 * until the measured width fits. LoadMRU rebuilds one shared list, mruHomeList, which feeds the
 * home list view, the combo box and two Open Recent flyouts. Sharing keeps the items in pending
 * fields because the share data is read later in the DataRequested handler, so
 * EnsureShareDataTransferManager must subscribe before the share UI is shown.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Input;
using WinUIEx;
using Windows.Graphics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PridaRo.Utils;
using ABI.Microsoft.UI.Xaml.Markup;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Called with the container's new width; a non-positive width means the caller had none,
        /// so the container's ActualWidth or else the window width is used. In no-overflow mode
        /// every button stays visible and only the icon size adapts; otherwise buttons are moved
        /// into the overflow menu one at a time.
        /// </summary>
        private void UpdateToolbarLayout(double availableWidth)
        {
            // Controls are referenced directly below, so nothing is done until btnSettings has
            // been assigned.
            if (btnSettings == null)
                return;

            try
            {
                if (availableWidth <= 0)
                    availableWidth = GetToolbarAvailableWidth(this.AppWindow.Size.Width);

                if (prefs.AppearanceToolbarNoOverflow)
                {
                    HideToolbarOverflowMenuItems();
                    tbOverflowMenu.Visibility = Visibility.Collapsed;

                    // Example: large icons, StartupMode 0, required width 784; in a 700-wide
                    // container 784 > 700, so automatic small icons turn on.
                    double noOverflowWidth = CalculateToolbarRequiredWidth(prefs.AppearanceUseSmallTbIcons, prefs.AppearanceShowToolbarCaptions);
                    bool shouldUseSmallIcons = noOverflowWidth > availableWidth;

                    // InitToolbar rebuilds the toolbar, so it runs only when the automatic
                    // small-icon state actually flips, not on every resize.
                    if (toolbarAutoSmallIcons != shouldUseSmallIcons)
                    {
                        toolbarAutoSmallIcons = shouldUseSmallIcons;
                        InitToolbar();
                    }

                    ShowAllToolbarButtons();
                    return;
                }

                // Outside no-overflow mode automatic small icons are switched back off so the
                // overflow logic measures the configured icon size.
                if (toolbarAutoSmallIcons)
                {
                    toolbarAutoSmallIcons = false;
                    InitToolbar();
                }

                // Starting from every button visible and every overflow item hidden makes the
                // result depend only on the current width, not on the previous layout.
                ShowAllToolbarButtons();
                HideToolbarOverflowMenuItems();

                // Priority order for overflowing: Settings moves first and Home last.
                var overflowButtons = new (Control Button, MenuFlyoutItemBase MenuItem)[]
                {
                    (btnSettings, mnuTbSettings),
                    (btnExtract, mnuTbExtract),
                    (btnAddFiles, mnuTbAddFiles),
                    (btnClose, mnuTbClose),
                    (btnOpen, mnuTbOpen),
                    (btnNewArchive, mnuTbNewArchive),
                    (btnHome, mnuTbHome)
                };

                foreach (var (button, menuItem) in overflowButtons)
                {
                    // The width is rechecked before each move, so moving stops as soon as the
                    // toolbar fits. The overflow button's width only counts once at least one item
                    // is in the menu.
                    if (CalculateVisibleToolbarWidth(includeOverflowButton: true) <= availableWidth)
                        break;

                    // With StartupMode not 0 the Home button is already collapsed by
                    // ShowAllToolbarButtons, so it is not given an overflow entry.
                    if (button == btnHome && prefs.StartupMode != 0)
                        continue;

                    SetToolbarOverflowItem(button, menuItem, true);
                }

                tbOverflowMenu.Visibility = IsAnyToolbarOverflowItemVisible() ? Visibility.Visible : Visibility.Collapsed;
            }
            catch
            {
                // On any exception the overflow button is hidden; buttons keep whatever visibility
                // they had reached.
                tbOverflowMenu.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A button and its overflow menu item are kept in opposite states, so each command is
        /// reachable in exactly one place.
        /// </summary>
        private void SetToolbarOverflowItem(Control button, MenuFlyoutItemBase menuItem, bool overflow)
        {
            button.Visibility = overflow ? Visibility.Collapsed : Visibility.Visible;
            menuItem.Visibility = overflow ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Prefers the measured container width; before layout ActualWidth is 0 and the given
        /// fallback is returned instead.
        /// </summary>
        private double GetToolbarAvailableWidth(double fallbackWidth)
        {
            double containerWidth = tbContainer?.ActualWidth ?? 0;
            return containerWidth > 0 ? containerWidth : fallbackWidth;
        }

        private double CalculateToolbarRequiredWidth(bool smallIcons)
        {
            return CalculateToolbarRequiredWidth(smallIcons, prefs.AppearanceShowToolbarCaptions);
        }

        /// <summary>
        /// Estimates the full toolbar width with fixed sizes: 6 of padding plus 4 of spacing per
        /// item; three slots use the overflow-button width. Example, small icons with captions and
        /// StartupMode 0: 6 + 64 + 44 + 64 + 64 + 44 + 64 + 44 = 394. With large icons it is 784,
        /// or 660 when the Home slot is left out.
        /// </summary>
        private double CalculateToolbarRequiredWidth(bool smallIcons, bool showCaptions)
        {
            double buttonWidth = smallIcons
                ? (showCaptions ? 60 : 54)
                : 120;
            double overflowButtonWidth = smallIcons ? 40 : 90;

            double width = 6;
            if (prefs.StartupMode == 0) width += buttonWidth + 4;
            width += overflowButtonWidth + 4;
            width += buttonWidth + 4;
            width += buttonWidth + 4;
            width += overflowButtonWidth + 4;
            width += buttonWidth + 4;
            width += overflowButtonWidth + 4;

            return width;
        }

        private double CalculateVisibleToolbarWidth(bool includeOverflowButton)
        {
            // Measures what is actually visible: 12 of padding plus each visible button's MinWidth
            // and 4 of spacing, so it follows whatever InitToolbar set as MinWidth.
            double width = 12;

            var visibleButtons = new Control[]
            {
                btnHome,
                btnNewArchive,
                btnOpen,
                btnClose,
                btnAddFiles,
                btnExtract,
                btnSettings
            };

            foreach (var button in visibleButtons)
            {
                if (button.Visibility == Visibility.Visible)
                    width += button.MinWidth + 4;
            }

            // The overflow button counts as at least 72 wide even before it has been measured.
            if (includeOverflowButton && IsAnyToolbarOverflowItemVisible())
                width += Math.Max(72, tbOverflowMenu.ActualWidth);

            return width;
        }

        private void HideToolbarOverflowMenuItems()
        {
            mnuTbSettings.Visibility = Visibility.Collapsed;
            mnuTbExtract.Visibility = Visibility.Collapsed;
            mnuTbAddFiles.Visibility = Visibility.Collapsed;
            mnuTbClose.Visibility = Visibility.Collapsed;
            mnuTbOpen.Visibility = Visibility.Collapsed;
            mnuTbNewArchive.Visibility = Visibility.Collapsed;
            mnuTbHome.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Overflow menu items are the record of which buttons were moved, so the overflow button
        /// is shown only when this is true.
        /// </summary>
        private bool IsAnyToolbarOverflowItemVisible()
        {
            return mnuTbSettings.Visibility == Visibility.Visible
                || mnuTbExtract.Visibility == Visibility.Visible
                || mnuTbAddFiles.Visibility == Visibility.Visible
                || mnuTbClose.Visibility == Visibility.Visible
                || mnuTbOpen.Visibility == Visibility.Visible
                || mnuTbNewArchive.Visibility == Visibility.Visible
                || mnuTbHome.Visibility == Visibility.Visible;
        }

        private void ShowAllToolbarButtons()
        {
            btnSettings.Visibility = Visibility.Visible;
            btnExtract.Visibility = Visibility.Visible;
            btnAddFiles.Visibility = Visibility.Visible;
            btnClose.Visibility = Visibility.Visible;
            btnOpen.Visibility = Visibility.Visible;
            btnNewArchive.Visibility = Visibility.Visible;
            // Home is shown only when StartupMode is 0; the overflow loop depends on this to skip
            // it otherwise.
            btnHome.Visibility = prefs.StartupMode == 0 ? Visibility.Visible : Visibility.Collapsed;
            HideToolbarOverflowMenuItems();
            tbOverflowMenu.Visibility = Visibility.Collapsed;
        }

        private void tbMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only stores the toolbar's width, rounded to an int; the layout itself is driven by
            // the container's size.
            tbWidth = Convert.ToInt32(e.NewSize.Width);
        }

        private void tbContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateToolbarLayout(e.NewSize.Width);
        }

        private void HomeCustomMessageTip_Closed(TeachingTip sender, TeachingTipClosedEventArgs args)
        {
        }

        //MRU List
        private async void txtHomeMru1_Click(object sender, RoutedEventArgs e)
        {
            // The five home entries map to zero-based recent-archive indexes, so entry 1 opens
            // index 0.
            OpenRecentArchive0();
        }

        private async void txtHomeMru2_Click(object sender, RoutedEventArgs e)
        {
            OpenRecentArchive1();
        }

        private async void txtHomeMru3_Click(object sender, RoutedEventArgs e)
        {
            OpenRecentArchive2();
        }

        private async void txtHomeMru4_Click(object sender, RoutedEventArgs e)
        {
            OpenRecentArchive3();
        }

        private async void txtHomeMru5_Click(object sender, RoutedEventArgs e)
        {
            OpenRecentArchive4();
        }

        /// <summary>
        /// Rebuilds the recent-archive list from the MruManager and pushes it into every control
        /// that shows it.
        /// </summary>
        private async Task LoadMRU()
        {
            MruManager MruManager = new MruManager("ElmeNex");

            mruList.Clear();
            mruHomeList.Clear();

            // Detaching the ItemsSource before the rebuild keeps the list view and combo box from
            // showing the cleared collection in between; both are reattached once it is filled.
            lvHomeMru.ItemsSource = null;
            cbHomeMru.ItemsSource = null;

            mruList = MruManager.GetMruItems().ToList();

            // The home recent panel is shown only when there is at least one entry.
            if (mruList.Count > 0)
                HomeMruPanel.Visibility = Visibility.Visible;
            else
                HomeMruPanel.Visibility = Visibility.Collapsed;

            int MruCount = 5;
            if (mruList.Count < MruCount) MruCount = mruList.Count;

            // Every manager entry gets a home item with the small shell icon of its path, a
            // display name and the full path.
            foreach (MruItem lMruItem in mruList)
            {
                MruHomeItem lMruHomeItem = new MruHomeItem
                {
                    mIcon = FileUtils.GetFileIcon(lMruItem.Path, FileUtils.mIconSize.mSmall),
                    mFileName = lMruItem.Name,
                    mFullFileName = lMruItem.Path
                };
                mruHomeList.Add(lMruHomeItem);
            }

            lvHomeMru.ItemsSource = mruHomeList;
            cbHomeMru.ItemsSource = mruHomeList;

            // Both the main Open Recent menu and the Open button's flyout are rebuilt from the
            // same mruHomeList, so they match the home list.
            PopulateOpenRecentMenu(mnuOpenRecent.Items);
            PopulateOpenRecentMenu(mnuOpenBtnMru.Items);
        }

        /// <summary>
        /// Clears the menu first so repeated loads don't duplicate entries. Each item carries its
        /// full path in Tag for mruMenuItem_Click.
        /// </summary>
        private void PopulateOpenRecentMenu(IList<MenuFlyoutItemBase> menuItems)
        {
            menuItems.Clear();

            foreach (var mruItem in mruHomeList)
            {
                var menuItem = new MenuFlyoutItem
                {
                    Icon = new ImageIcon { Source = mruItem.mIcon },
                    Text = mruItem.mFileName,
                    Tag = mruItem.mFullFileName
                };
                menuItem.Click += mruMenuItem_Click;
                menuItems.Add(menuItem);
            }
        }

        private async void mruMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuItem = sender as MenuFlyoutItem;
                var filePath = menuItem?.Tag as string;

                // A missing or empty Tag means there is nothing to open.
                if (!string.IsNullOrEmpty(filePath))
                {
                    // GetFileFromPathAsync throws when the path no longer exists or can't be
                    // reached; the catch below logs it and nothing is opened.
                    var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filePath);
                    if (file != null)
                    {
                        await OpenActivationPathAsync(file.Path);
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write("", ex);
            }
        }

        /// <summary>
        /// Underlines the link-style text while the pointer is over it; PointerExited removes the
        /// underline.
        /// </summary>
        private void TextBlock_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            ((sender as TextBlock)!).TextDecorations = Windows.UI.Text.TextDecorations.Underline;
        }

        private void TextBlock_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            // The text is saved, cleared and restored around the decoration change, so it ends
            // unchanged.
            var txt = (sender as TextBlock)!.Text;
            (sender as TextBlock)!.Text = string.Empty;
            (sender as TextBlock)!.TextDecorations = Windows.UI.Text.TextDecorations.None;
            (sender as TextBlock)!.Text = txt;
        }

        private async void TextBlock_Tapped(object sender, TappedRoutedEventArgs e)
        {
            DoPickArchive();
        }

        /// <summary>
        /// Drags that CorePage recognises as tree view extraction drags are refused and marked
        /// handled; all others are offered as copies.
        /// </summary>
        private void HomePanel_DragOver(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            if (CorePage.IsTreeViewExtractionDrag(e.DataView))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
                return;
            }

            e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;
        }

        private async void HomePanel_DragEnter(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            if (CorePage.IsTreeViewExtractionDrag(e.DataView))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
                return;
            }

            try
            {
                // The drop hint is shown only while the home panel is visible and the work panel
                // is not; exceptions here are ignored.
                if (HomePanel.Visibility != Visibility.Visible || WorkPanel.Visibility == Visibility.Visible)
                    return;

                if (HomeDropMessage.Visibility != Visibility.Visible)
                    ToggleDropMessagePanel(true);
            }
            catch
            {
            }
        }

        private void HomePanel_DragLeave(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            if (HomeDropMessage.Visibility == Visibility.Visible)
                ToggleDropMessagePanel(false);
        }

        /// <summary>
        /// Opens every dropped file that FileUtils recognises as an archive, each in its own
        /// session folder and tab. Returns false only when no item qualifies, so the caller can try
        /// other handling; it returns true even if every tab fails to open.
        /// </summary>
        public async Task<bool> HandleMixedArchiveItemsAsync(IReadOnlyList<Windows.Storage.IStorageItem> items)
        {
            ToggleDropMessagePanel(false);

            var archives = items
                .Where(item => !item.IsOfType(Windows.Storage.StorageItemTypes.Folder))
                .Where(item => FileUtils.IsArchive(item.Path))
                .ToList();

            if (archives.Count == 0)
                return false;

            foreach (var archive in archives)
            {
                // Items that passed the filters but are not StorageFile instances are skipped.
                if (archive is not Windows.Storage.StorageFile archiveFile)
                    continue;

                string sessionFolder = FileUtils.CreateSessionFolder(out string sessionName);
                if (await DoCreateTab(archiveFile, sessionFolder, sessionName) == null)
                    continue;

                // The work panel is shown only after at least one tab has been created.
                ToggleShowWorkPanel(true);
            }

            UpdateCloseMenuState();
            return true;
        }

        private async void HomePanel_Drop(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            ToggleDropMessagePanel(false);

            // A drop carrying this custom format holds a command string; it is read as text and
            // passed to OpenAssociatedArchiveArguments instead of being treated as files.
            if (e.DataView.Contains("<ZG6>"))
            {
                // Converto la dataView in stringa
                var format = "<ZG6>";
                var strText = "";
                object dataView = await e.DataView.GetDataAsync(format);
                strText = dataView as string;
                // Leggo i comandi per lavorare sull'archivio
                OpenAssociatedArchiveArguments(strText!);
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy;

            }
            else if (CorePage.IsTreeViewExtractionDrag(e.DataView))
            {
                e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.None;
                e.Handled = true;
                return;
            }
            else
            {
                // Drops without storage items are ignored.
                if (!e.DataView.Contains(Windows.ApplicationModel.DataTransfer.StandardDataFormats.StorageItems))
                    return;

                var items = await e.DataView.GetStorageItemsAsync();
                if (items.Count > 0)
                {
                    // When any dropped file is an archive it has already been opened in tabs, so
                    // the fallbacks below are skipped.
                    if (await HandleMixedArchiveItemsAsync(items))
                        return;

                    //Prendo il primo e controllo se è un file
                    if (items[0].IsOfType(Windows.Storage.StorageItemTypes.File))
                    {
                        //Se è un file provo ad aprire l'archivio
                        await OpenActivationPathAsync(items[0].Path);
                    }

                    // If the first item is a folder, all dropped items are used to create a new
                    // archive. Any other first item returns here, so only the folder branch and an
                    // empty item list reach LoadMRU.
                    if (items[0].IsOfType(Windows.Storage.StorageItemTypes.Folder))
                    {
                        // A dropped folder becomes a new archive.
                        CreateArchiveFromDroppedItems(items);
                    }
                    else
                    {
                        return;
                    }
                }

                await LoadMRU();
            }

        }

        /// <summary>
        /// Lets the user pick one or more archives and opens each in its own tab with a new session
        /// folder.
        /// </summary>
        private async void DoPickArchive()
        {
            var files = await PridaRo.Utils.FileUtils.OpenArchiveFiles(Windows.Storage.Pickers.PickerLocationId.ComputerFolder, Windows.Storage.Pickers.PickerViewMode.List);

            if (files == null || files.Count == 0)
                return;

            // When no tab is open yet, the start progress bar is switched to indeterminate through
            // the dispatcher while the first tab loads.
            if (tab1.TabItems.Count == 0)
                DispatcherQueue.TryEnqueue(() => { pnlProgressStart.IsIndeterminate = true; Task.Delay(100); });

            foreach (var file in files)
            {
                string newTempPath = FileUtils.CreateSessionFolder(out string sessionName);
                DoCreateTab(file!, newTempPath!, sessionName, false, null);
            }

            // The recent list is reloaded through the dispatcher queue, so it runs after the tab
            // calls above have started.
            DispatcherQueue.TryEnqueue(() => LoadMRU());

            ToggleShowWorkPanel(true);
        }

        private void mnuShowHistory_Click(object sender, RoutedEventArgs e)
        {
            ShowHistory();
        }

        /// <summary>
        /// Returns the pages of open tabs, in tab order, that have loaded an archive and have an
        /// active file; tabs still loading or without a page are left out.
        /// </summary>
        private List<CorePage> GetOpenArchivePages()
        {
            return tab1.TabItems
                .OfType<TabViewItem>()
                .Select(GetCurrentCorePage)
                .Where(p => p != null && p.ArchiveLoaded && p.ActiveFile != null)
                .ToList();
        }

        private async void mnuCompareArchives_Click(object sender, RoutedEventArgs e)
        {
            // The flag blocks a second comparison from starting while one is running; finally
            // clears it even when an exception occurs.
            if (comparisonCommandRunning)
                return;

            comparisonCommandRunning = true;
            try
            {
                // Any exception thrown here or during the comparison is reported through
                // ShowApplicationError.
                ReleaseChannel.RequireFinalFeature();
                await ShowArchiveComparisonAsync();
            }
            catch (Exception ex)
            {
                ShowApplicationError(ex);
            }
            finally
            {
                comparisonCommandRunning = false;
            }
        }

        /// <summary>
        /// Returns false when the picker is cancelled or returns nothing; otherwise opens each file
        /// in a tab and returns true, even if some tabs fail.
        /// </summary>
        private async Task<bool> PickComparisonArchivesAsync()
        {
            var files = await FileUtils.OpenArchiveFiles(Windows.Storage.Pickers.PickerLocationId.ComputerFolder, Windows.Storage.Pickers.PickerViewMode.List);
            if (files == null || files.Count == 0)
                return false;

            ToggleShowWorkPanel(true);

            foreach (var file in files)
            {
                string newTempPath = FileUtils.CreateSessionFolder(out string sessionName);
                CorePage page = await DoCreateTab(file, newTempPath, sessionName);
                if (page == null)
                    continue;

                // Each new tab is selected and initialised if needed, and its initial load is
                // awaited, so the archive counts as loaded by GetOpenArchivePages afterwards.
                tab1.SelectedItem = page.myTabItem;
                if (!page.ArchiveLoaded)
                    page.InitPage();
                await page.InitialArchiveLoad;
            }

            return true;
        }

        private async Task ShowArchiveComparisonAsync()
        {
            // Archives already open count toward the comparison. Example: one tab open plus one
            // picked file gives two pages, enough to open the window.
            bool loadedNewArchives = await PickComparisonArchivesAsync();

            var archivePages = GetOpenArchivePages();
            // Fewer than two loaded archives can't be compared, so only an information message is
            // shown.
            if (archivePages.Count < 2)
            {
                new WindowMessageBox().ShowMessage(
                    R("ui0081"),
                    R("archiveComparisonWindowTitle"),
                    WindowMessageBox.msgboxBtns.OK,
                    WindowMessageBox.msgboxIcons.Info);
                return;
            }

            // When new archives were picked, the last open page is preselected; otherwise the page
            // of the current tab is.
            var comparisonWindow = new ArchiveComparisonWindow(archivePages, loadedNewArchives ? archivePages.LastOrDefault() : GetCurrentCorePage());
            comparisonWindow.Activate();
        }

        private async void mnuShareArchive_Click(object sender, RoutedEventArgs e)
        {
            // Shares the active file of every loaded archive tab, or shows a message if none is
            // loaded.
            var items = GetOpenArchivePages();
            if (items.Count == 0)
            {
                new WindowMessageBox().ShowMessage(R("ui0082"), R("ui0083"), WindowMessageBox.msgboxBtns.OK, WindowMessageBox.msgboxIcons.Info);
                return;
            }

            ShareStorageItems(items.Select(page => page.ActiveFile), null);
        }

        /// <summary>
        /// Null items are dropped; an empty or null sequence returns without showing any share UI.
        /// </summary>
        public void ShareStorageItems(IEnumerable<Windows.Storage.IStorageItem> items, string title)
        {
            var itemList = items?.Where(item => item != null).ToList();
            if (itemList == null || itemList.Count == 0)
                return;

            // The items and title are kept because the system asks for the data later, in
            // ShareDataTransferManager_DataRequested. A blank title falls back to a resource
            // string.
            pendingShareItems = itemList;
            pendingShareTitle = string.IsNullOrWhiteSpace(title)
                ? R("mainShareItemsTitle")
                : title;

            // The manager must exist and be subscribed before the share UI is requested, or the
            // request event would have no handler.
            EnsureShareDataTransferManager();
            var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
            Windows.ApplicationModel.DataTransfer.DataTransferManager.As<IDataTransferManagerInterop>().ShowShareUIForWindow(hwnd);
        }

        /// <summary>
        /// Creates this window's DataTransferManager through the interop interface once and
        /// subscribes once; later calls return immediately, so the handler is never attached twice.
        /// </summary>
        private void EnsureShareDataTransferManager()
        {
            if (shareDataTransferManager != null)
                return;

            var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
            // Without a native window handle no manager can be obtained, so an exception is
            // thrown.
            if (hwnd == IntPtr.Zero)
                throw new InvalidOperationException(R("mainShareWindowUnavailable"));

            var interop = Windows.ApplicationModel.DataTransfer.DataTransferManager.As<IDataTransferManagerInterop>();
            var iid = DataTransferManagerIid;
            shareDataTransferManager = WinRT.MarshalInterface<Windows.ApplicationModel.DataTransfer.DataTransferManager>.FromAbi(interop.GetForWindow(hwnd, ref iid));
            shareDataTransferManager.DataRequested += ShareDataTransferManager_DataRequested;
        }

        private void ShareDataTransferManager_DataRequested(Windows.ApplicationModel.DataTransfer.DataTransferManager sender, Windows.ApplicationModel.DataTransfer.DataRequestedEventArgs args)
        {
            // If no items are pending, the request fails with a message shown to the user instead
            // of sharing nothing.
            if (pendingShareItems == null || pendingShareItems.Count == 0)
            {
                args.Request.FailWithDisplayText(R("mainShareNoItems"));
                return;
            }

            args.Request.Data.Properties.Title = pendingShareTitle;
            args.Request.Data.SetStorageItems(pendingShareItems);
        }

        private async void txtShowHistory_Tapped(object sender, TappedRoutedEventArgs e)
        {
        }
    }
}
