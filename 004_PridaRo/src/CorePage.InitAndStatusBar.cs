/*
 * Builds the archive tab page: its constructor wires XAML elements, preferences and visibility
 * callbacks, and InitPage starts the first archive or mailbox load once through a one-shot timer
 * and completes initialArchiveLoad with the result. A responsive status bar is driven from the
 * page width: SizeChanged and button Visibility callbacks both feed UpdateStatusBarPresentation,
 * UpdateResponsiveSpecialButtonVisibility and UpdateSpecialStatusButtonsPresentation. In compact
 * mode the special buttons are shrunk to zero width but stay Visible, and their overflow-menu
 * items show instead. Teaching tips open after a button becomes visible and switch off their
 * preference flag when closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Deployment.Compression.Cab;
using ICSharpCode.SharpZipLib.Zip;
using SevenZip;
using PridaRo.Dialogs;
using PridaRo.Utils;
using PridaRo.Models;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Completed once with the initial open result; RunContinuationsAsynchronously keeps
        /// awaiting code from running inline inside TrySetResult on the load's finally path.
        /// </summary>
        readonly TaskCompletionSource<bool> initialArchiveLoad = new(TaskCreationOptions.RunContinuationsAsynchronously);
        readonly DispatcherTimer cpInfoBarTimeoutTimer = new() { Interval = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Capacity one, so at most one caller holds it at a time.
        /// </summary>
        readonly SemaphoreSlim nestedArchiveUpdateLock = new(1, 1);
        /// <summary>
        /// MinValue means no explicit sync yet, so any real timestamp compares later.
        /// </summary>
        DateTime nestedArchiveLastExplicitSyncUtc = DateTime.MinValue;
        string SetupPath = string.Empty;
        string ReadmePath = string.Empty;
        public string DeObFile = string.Empty;
        readonly List<string> breadcrumbHistory = new();
        /// <summary>
        /// Stays -1 until the first breadcrumb entry is recorded.
        /// </summary>
        int breadcrumbHistoryIndex = -1;
        public bool UsingZip = true;
        public string szpsw = string.Empty;
        public PrefUtilsIni prefs = new PrefUtilsIni();
        /// <summary>
        /// 1px bottom-only border; vThickness below is 1px right-only.
        /// </summary>
        public Thickness iThickness = new Thickness(0, 0, 0, 1);
        public Thickness vThickness = new Thickness(0, 0, 1, 0);
        public bool SortAscending = true;
        bool CurrentSortAscending = true;
        public bool DoShowLoadingDialog = true;
        /// <summary>
        /// These indexes and caches compare keys with OrdinalIgnoreCase, so paths differing only in
        /// letter case share one entry.
        /// </summary>
        readonly Dictionary<string, BitmapImage> fileIconCache = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> fileTypeCache = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ZipEntry>> zipFolderIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<CabFileInfo>> cabFolderIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ArcEntry>> tarFolderIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ArchiveFileInfo>> sevenZipFolderIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<string>> isoFolderIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, IsoBootImage> isoBootImages = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<string>> folderChildrenIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ArcEntry>> archiveFolderViewCache = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<ArcEntry>> dragFolderFileIndex = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<string>> dragFolderDirectoryIndex = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Keeps nested archive paths ordered and unique, ignoring case.
        /// </summary>
        readonly SortedSet<string> nestedArchiveEntryPaths = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Loaded once from the app package and shared by every folder row.
        /// </summary>
        readonly BitmapImage folderIcon = new(new Uri("ms-appx:///Assets/png/folder-32.png"));
        /// <summary>
        /// Holds tasks rather than finished paths, so a key can point at an extraction that is
        /// still running.
        /// </summary>
        readonly ConcurrentDictionary<string, Task<string>> dragExtractionCache = new(StringComparer.OrdinalIgnoreCase);
        List<ArcEntry> activeDragEntries = new();
        bool lv1AllowDropBeforeDrag = true;
        /// <summary>
        /// Computed once per page when the field initializers run.
        /// </summary>
        readonly long dragPreparationThresholdBytes = GetDragPreparationThresholdBytes();
        /// <summary>
        /// Lets at most two holders run at once.
        /// </summary>
        readonly SemaphoreSlim dragPrefetchSemaphore = new(2);
        readonly List<EmailViewerWindow> emailViewerWindows = new();
        readonly Dictionary<string, List<ArcEntry>> mailboxMessagesByFolder = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, List<string>> mailboxAttachmentsByMessage = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Field initializers have already run, so prefs exists before the marker service and the
        /// appearance calls use it.
        /// </summary>
        public CorePage()
        {
            // Must come first: every named element used below is created here.
            this.InitializeComponent();
            BindFeatureTipsAndEntries(ttObfuscatedTip, btnWimToolsTeachingTip, btnShowNestedArchivesTeachingTip, btnInstallFontsTeachingTip, lv1);
            // Replaces the resource under this key with a selector that picks the folder or file
            // template per entry.
            Resources["lv1ItemTemplateSelector"] = new ArchiveEntryTemplateSelector
            {
                FolderTemplate = (DataTemplate)Resources["lvFolderTemplate"],
                FileTemplate = (DataTemplate)Resources["lvFileTemplate"]
            };
            // Applied now, again once loaded, and on every theme change, so the toolbar look
            // follows the current theme.
            ApplyTabAppearance(prefs.AppearanceToolbarAcrylic);
            Loaded += (_, _) => ApplyTabAppearance(prefs.AppearanceToolbarAcrylic);
            ActualThemeChanged += (_, _) => ApplyTabAppearance(prefs.AppearanceToolbarAcrylic);
            tv1.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, TreeView_VisibilityChanged);
            SizeChanged += CorePage_SizeChanged;
            suspiciousMarkerService = new SuspiciousFileMarkerService(prefs);
            // Last step, because it also refreshes the separator and captions, which need the
            // buttons already created.
            RegisterSpecialStatusButtonVisibilityUpdates();
        }

        public void ApplyTabAppearance(bool acrylic)
        {
            ToolbarAppearance.ApplyTabContent(acrylic, MainGrid);
        }

        /// <summary>
        /// Remembers the tree column width while the tree is hidden; 280 is used until a width is
        /// saved.
        /// </summary>
        private GridLength treeViewColumnWidth = new GridLength(280);

        /// <summary>
        /// Hiding saves the current width and sets the column to 0; showing restores it. Example: a
        /// column dragged to 350 hides as 0 and comes back as 350.
        /// </summary>
        private void TreeView_VisibilityChanged(DependencyObject sender, DependencyProperty dp)
        {
            if (tv1.Visibility == Microsoft.UI.Xaml.Visibility.Visible)
            {
                treeViewColumn.Width = treeViewColumnWidth;
            }
            else 
            {
                treeViewColumnWidth = treeViewColumn.Width;
                treeViewColumn.Width = new GridLength(0);
            }                                                                                                         
        }

        /// <summary>
        /// Any Visibility change on these five buttons runs the same handler, and the final call
        /// sets the presentation for their starting state.
        /// </summary>
        private void RegisterSpecialStatusButtonVisibilityUpdates()
        {
            btnInstallSetup.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, SpecialStatusButton_VisibilityChanged);
            btnInstallFonts.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, SpecialStatusButton_VisibilityChanged);
            btnShowNestedArchives.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, SpecialStatusButton_VisibilityChanged);
            btnWimTools.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, SpecialStatusButton_VisibilityChanged);
            btnZipObfuscated.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, SpecialStatusButton_VisibilityChanged);
            UpdateSpecialStatusButtonsPresentation();
        }

        private void SpecialStatusButton_VisibilityChanged(DependencyObject sender, DependencyProperty dp)
        {
            // Re-applies the compact layout first so a newly shown button is shrunk at once if the
            // bar is narrow.
            UpdateResponsiveSpecialButtonVisibility(GetStatusBarAvailableWidth() < CompactStatusBarWidth);
            UpdateSpecialStatusButtonsPresentation();
            // Only a button turning Visible asks for its tip; hiding one just updates the layout.
            if (sender is Button button && button.Visibility == Microsoft.UI.Xaml.Visibility.Visible)
            {
                ShowSpecialStatusButtonTeachingTip(button);
            }
        }

        /// <summary>
        /// Buttons with a tip already queued; stops several quick Visibility changes from queueing
        /// the same button twice.
        /// </summary>
        readonly HashSet<Button> pendingSpecialStatusButtonTeachingTips = new();

        private void ShowSpecialStatusButtonTeachingTip(Button button)
        {
            // Add returns false when the button is already queued, so the call does nothing.
            if (!pendingSpecialStatusButtonTeachingTips.Add(button))
            {
                return;
            }

            DispatcherQueue.TryEnqueue(() =>
            {
                // Removed before any check, so a later Visibility change can queue the button
                // again.
                pendingSpecialStatusButtonTeachingTips.Remove(button);
                // The button may have been hidden again between queueing and this callback.
                if (button.Visibility != Microsoft.UI.Xaml.Visibility.Visible)
                {
                    return;
                }

                // Each tip opens only while its preference flag is still true; btnInstallSetup
                // matches no branch, so no tip opens for it.
                if (button == btnInstallFonts && prefs.UiShouldInstallFontMessageShow)
                {
                    btnInstallFontsTeachingTip.IsOpen = true;
                }
                else if (button == btnShowNestedArchives && prefs.UiShouldShowNestedArchivesMessage)
                {
                    btnShowNestedArchivesTeachingTip.IsOpen = true;
                }
                else if (button == btnWimTools && prefs.UiShouldShowWimToolsMessage)
                {
                    btnWimToolsTeachingTip.IsOpen = true;
                }
                else if (button == btnZipObfuscated && prefs.UiShouldShowZipObfuscationMessage)
                {
                    ttObfuscatedTip.IsOpen = true;
                }
            });
        }

        /// <summary>
        /// Closing a tip clears its flag, so later ShowSpecialStatusButtonTeachingTip calls skip
        /// that tip.
        /// </summary>
        private void SpecialStatusButtonTeachingTip_Closed(TeachingTip sender, TeachingTipClosedEventArgs args)
        {
            if (sender == btnInstallFontsTeachingTip)
            {
                prefs.UiShouldInstallFontMessageShow = false;
            }
            else if (sender == btnShowNestedArchivesTeachingTip)
            {
                prefs.UiShouldShowNestedArchivesMessage = false;
            }
            else if (sender == btnWimToolsTeachingTip)
            {
                prefs.UiShouldShowWimToolsMessage = false;
            }
            else if (sender == ttObfuscatedTip)
            {
                prefs.UiShouldShowZipObfuscationMessage = false;
            }
        }

        /// <summary>
        /// Counts the five special buttons that are Visible; in compact mode they still count,
        /// since compact mode changes only their size and opacity.
        /// </summary>
        private void UpdateSpecialStatusButtonsPresentation()
        {
            int visibleCount = new[] { btnInstallSetup, btnInstallFonts, btnShowNestedArchives, btnWimTools, btnZipObfuscated }
                .Count(button => button.Visibility == Microsoft.UI.Xaml.Visibility.Visible);

            // Separator shows only with at least one visible button and a width not below
            // CompactStatusBarWidth.
            sbSpecialButtonsSeparator.Visibility = visibleCount > 0 && GetStatusBarAvailableWidth() >= CompactStatusBarWidth
                ? Microsoft.UI.Xaml.Visibility.Visible
                : Microsoft.UI.Xaml.Visibility.Collapsed;
            // Captions show only when at most one button is visible. Example: setup and fonts both
            // visible gives a count of 2, so the four captions collapse.
            Microsoft.UI.Xaml.Visibility captionsVisibility = visibleCount > 1
                ? Microsoft.UI.Xaml.Visibility.Collapsed
                : Microsoft.UI.Xaml.Visibility.Visible;
            // Below the compact width captions are always hidden, whatever the count.
            if (GetStatusBarAvailableWidth() < CompactStatusBarWidth)
            {
                captionsVisibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            }

            btnInstallSetupCaptionText.Visibility = captionsVisibility;
            btnInstallFontsCaptionText.Visibility = captionsVisibility;
            btnShowNestedArchivesCaptionText.Visibility = captionsVisibility;
            btnWimToolsCaptionText.Visibility = captionsVisibility;
        }

        private void CorePage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateStatusBarPresentation(GetStatusBarAvailableWidth());
        }

        /// <summary>
        /// Uses MainGrid's width once it has been laid out (above 0), otherwise the page's own
        /// ActualWidth.
        /// </summary>
        private double GetStatusBarAvailableWidth()
        {
            return MainGrid != null && MainGrid.ActualWidth > 0 ? MainGrid.ActualWidth : ActualWidth;
        }

        /// <summary>
        /// Two thresholds: below CompactStatusBarWidth the secondary items collapse and the
        /// overflow button appears; below NarrowStatusBarWidth the size and sort texts shorten.
        /// </summary>
        private void UpdateStatusBarPresentation(double availableWidth)
        {
            bool compact = availableWidth < CompactStatusBarWidth;
            bool narrow = availableWidth < NarrowStatusBarWidth;

            sbStatusText.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
            sbStatusTextSeparator.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
            sbFontSizeSeparator.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
            sbFontSizePanel.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;
            sbOverflowBtn.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            UpdateResponsiveSpecialButtonVisibility(compact);

            // Picks between the two precomputed size strings held in the fields below.
            sbArchiveSizeText.Text = narrow ? compactArchiveSizeStatusText : fullArchiveSizeStatusText;
            sbSortTextDetail.Text = narrow ? string.Empty : GetSortStatusText(CurrentSortMode);
            // Runs after the compact update because the separator and captions depend on it.
            UpdateSpecialStatusButtonsPresentation();
        }

        /// <summary>
        /// For each special button, compact and Visible means shrink it in place and show its
        /// overflow item; otherwise the button is restored and its item collapsed.
        /// </summary>
        private void UpdateResponsiveSpecialButtonVisibility(bool compact)
        {
            bool installSetupVisible = btnInstallSetup.Visibility == Microsoft.UI.Xaml.Visibility.Visible;
            SetStatusButtonCompactPresentation(btnInstallSetup, compact && installSetupVisible);
            sbOverflowInstallSetupItem.Visibility = compact && installSetupVisible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            bool wimToolsVisible = btnInstallFonts.Visibility == Microsoft.UI.Xaml.Visibility.Visible;
            bool showNestedArchivesVisible = btnShowNestedArchives.Visibility == Microsoft.UI.Xaml.Visibility.Visible;
            bool wimToolsVisibleDropdown = btnWimTools.Visibility == Microsoft.UI.Xaml.Visibility.Visible;
            bool obfuscationVisible = btnZipObfuscated.Visibility == Microsoft.UI.Xaml.Visibility.Visible;

            SetStatusButtonCompactPresentation(btnInstallFonts, compact && wimToolsVisible);
            SetStatusButtonCompactPresentation(btnShowNestedArchives, compact && showNestedArchivesVisible);
            SetStatusButtonCompactPresentation(btnWimTools, compact && wimToolsVisibleDropdown);
            SetStatusButtonCompactPresentation(btnZipObfuscated, compact && obfuscationVisible);

            // Outside compact mode these separators copy their button's Visibility; in compact
            // mode they are always collapsed.
            sepWimTools.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : btnWimTools.Visibility;
            sepNestedArchives.Visibility = compact ? Microsoft.UI.Xaml.Visibility.Collapsed : btnShowNestedArchives.Visibility;

            sbOverflowInstallFontsItem.Visibility = compact && wimToolsVisible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            sbOverflowNestedArchivesItem.Visibility = compact && showNestedArchivesVisible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            sbOverflowWimToolsItem.Visibility = compact && wimToolsVisibleDropdown ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            sbOverflowObfuscationItem.Visibility = compact && obfuscationVisible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        }

        /// <summary>
        /// Hides without touching Visibility, so no Visibility callback fires and the Visible
        /// checks above still report which buttons are present. MaxWidth 0 frees the space, Opacity
        /// 0 hides it, and hit testing and tab focus are turned off.
        /// </summary>
        private static void SetStatusButtonCompactPresentation(FrameworkElement button, bool compact)
        {
            // PositiveInfinity lifts the width cap when leaving compact mode.
            button.MaxWidth = compact ? 0 : double.PositiveInfinity;
            button.Opacity = compact ? 0 : 1;
            button.IsHitTestVisible = !compact;
            button.IsTabStop = !compact;
        }

        /// <summary>
        /// Date, size, packed size, ratio and path use resource strings; the other named modes
        /// reuse their column header text, with an English fallback when the header element is
        /// null; Name and any unlisted mode fall to the default resource string.
        /// </summary>
        private string GetSortStatusText(ArchiveSortMode sortMode)
        {
            return sortMode switch
            {
                ArchiveSortMode.Date => StringUtils.GetResString("sbSortTextDetailDate"),
                ArchiveSortMode.Size => StringUtils.GetResString("sbSortTextDetailSize"),
                ArchiveSortMode.PackedSize => StringUtils.GetResString("sbSortTextDetailPackedSize"),
                ArchiveSortMode.Ratio => StringUtils.GetResString("sbSortTextDetailRatio"),
                ArchiveSortMode.Path => StringUtils.GetResString("sbSortTextDetailPath"),
                ArchiveSortMode.Crc => hdrCrc?.Text ?? "CRC-32",
                ArchiveSortMode.Attributes => hdrAttributes?.Text ?? "Attributes",
                ArchiveSortMode.Method => hdrMethod?.Text ?? "Method",
                ArchiveSortMode.HostOs => hdrHostOs?.Text ?? "Host OS",
                ArchiveSortMode.FileType => hdrFileType?.Text ?? "File Type",
                ArchiveSortMode.Comment => hdrComment?.Text ?? "Comment",
                _ => StringUtils.GetResString("sbSortTextDetailName")
            };
        }

        /// <summary>
        /// In compact mode the button is zero width, so its flyout is anchored to the overflow
        /// button; nothing opens when the button has no flyout.
        /// </summary>
        private void sbOverflowWimToolsItem_Click(object sender, RoutedEventArgs e)
        {
            btnWimTools.Flyout?.ShowAt(sbOverflowBtn);
        }

        private void sbOverflowObfuscationItem_Click(object sender, RoutedEventArgs e)
        {
            btnZipObfuscated.Flyout?.ShowAt(sbOverflowBtn);
        }

        /// <summary>
        /// Only the first call, while ArchiveLoaded is false, creates the loader and starts
        /// loading; the suffix tables, visuals, breadcrumb entry and drag handlers run on every
        /// call.
        /// </summary>
        public void InitPage()
        {
            if (!ArchiveLoaded)
            {
                dLoader = new dlgLoader();
                bcDataSource = new ObservableCollection<string>();
                cpHeaderFilename.Text = Path.GetFileName(ActiveFile.Name);
                cpHeaderFilePath.Text = Path.GetDirectoryName(ActiveFile.Path);
                // Stays false unless the open call returns, so a throwing open still completes
                // initialArchiveLoad with false.
                bool mOpenStatus = false;
                // A 2 ms one-shot timer lets the constructor and this method finish before loading
                // starts on a later tick.
                var timer = new Microsoft.UI.Xaml.DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(2);
                timer.Tick += (s, e) =>
                {
                    // Stopped on the first tick so the load runs only once.
                    timer.Stop();
                    DispatcherQueue.TryEnqueue(async () =>
                    {
                        // Waits on the gate so this load never overlaps another holder of the same
                        // gate.
                        await initialArchiveLoadGate.WaitAsync();
                        try
                        {
                            // Mailbox backup mode takes its own open path; otherwise the active
                            // file is opened as an archive.
                            mOpenStatus = IsMailboxBackupMode
                                ? await OpenMailboxBackupAsync()
                                : await OpenArchive(ActiveFile);
                        }
                        finally
                        {
                            // The inner finally releases the gate and completes the result even
                            // when hiding the wait dialog throws.
                            try
                            {
                                await HideArchiveWaitDialogAsync();
                            }
                            finally
                            {
                                initialArchiveLoadGate.Release();
                                initialArchiveLoad.TrySetResult(mOpenStatus);
                            }
                        }
                    });
                };
                timer.Start();
                // Set at once, before the queued load runs, so a second InitPage call skips this
                // block.
                ArchiveLoaded = true;
                mWindow?.RefreshFileListExportAvailability(this);
                TabEntry foo = myTabItem.DataContext as TabEntry;
                // Full icon opacity and the archive path as hint; the entry is assigned back to
                // DataContext afterwards.
                foo.tabArcIconOpacity = 1f;
                foo.tabArcHint = foo.tabArcPath;
                myTabItem.DataContext = foo;
                // Adding is off for forced read-only archives; otherwise FileUtils decides from
                // the file name.
                CanAdd = !ForceReadOnlyArchive && FileUtils.CanDoAdd(ActiveFile.Name);
                // Each temp collection is created only when null, so entries from an earlier state
                // are kept; tmpExtractedFiles uses the default case-sensitive comparer, the
                // preview collections ignore case.
                if (tmpExtractedFiles == null)
                {
                    tmpExtractedFiles = new Dictionary<string, string>();
                }
                if (tmpExtractedArchiveEntries == null)
                {
                    tmpExtractedArchiveEntries = new Dictionary<string, string>();
                }
                if (tmpExtractedFilesModified == null)
                {
                    tmpExtractedFilesModified = new HashSet<string>();
                }
                if (temporaryPreviewWatchers == null)
                {
                    temporaryPreviewWatchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
                }
                if (temporaryPreviewUpdateDelays == null)
                {
                    temporaryPreviewUpdateDelays = new Dictionary<string, CancellationTokenSource>(StringComparer.OrdinalIgnoreCase);
                }
                if (temporaryPreviewUpdatePrompts == null)
                {
                    temporaryPreviewUpdatePrompts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }
                StartNestedArchiveWatcher();

            }

            // Plural unit names from bytes at index 0 up to YB at index 8; sSuffixes holds the
            // singular forms in the same order.
            pSuffixes = new string[] { 
                StringUtils.GetResString("commonBytesPlural"),
                StringUtils.GetResString("commonKBPlural"),
                StringUtils.GetResString("commonMBPlural"),
                StringUtils.GetResString("commonGBPlural"),
                StringUtils.GetResString("commonTBPlural"),
                StringUtils.GetResString("commonPBPlural"),
                StringUtils.GetResString("commonEBPlural"),
                StringUtils.GetResString("commonZBPlural"),
                StringUtils.GetResString("commonYBPlural")};
            sSuffixes = new string[] { 
                StringUtils.GetResString("commonBytesSingular"),
                StringUtils.GetResString("commonKBSingular"),
                StringUtils.GetResString("commonMBSingular"),
                StringUtils.GetResString("commonGBSingular"),
                StringUtils.GetResString("commonTBSingular"),
                StringUtils.GetResString("commonPBSingular"),
                StringUtils.GetResString("commonEBSingular"),
                StringUtils.GetResString("commonZBSingular"),
                StringUtils.GetResString("commonYBSingular") };
            UpdateVisuals();
            RegisterBreadcrumbHistory(string.Empty);
            lv1.DragItemsStarting += Lv1_DragItemsStarting;
            lv1.DragItemsCompleted += Lv1_DragItemsCompleted;
        }

        /// <summary>
        /// Keyed by column index; -1 in the two fields below means no column is being dragged or
        /// resized.
        /// </summary>
        readonly Dictionary<int, double> archiveDetailsColumnWidths = new();
        int archiveDetailsDragColumn = -1;
        int archiveDetailsResizeColumn = -1;
        /// <summary>
        /// Both strings start as "0 bytes"; UpdateStatusBarPresentation shows the compact one below
        /// NarrowStatusBarWidth.
        /// </summary>
        string fullArchiveSizeStatusText = "0 bytes";
        string compactArchiveSizeStatusText = "0 bytes";

        /// <summary>
        /// Depth-first search that checks each child before descending into it and returns the
        /// first T found, or null when the subtree has none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(parent, i) as DependencyObject;
                if (child is not null and T correctType)
                    return correctType;
                else
                {
                    var result = FindVisualChild<T>(child);
                    if (result is not null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Feedback is cleared before the list is emptied, since clearing the list first would
        /// leave nothing to reset; then the list view's drop setting is restored.
        /// </summary>
        public void Lv1_DragItemsCompleted(ListViewBase sender, DragItemsCompletedEventArgs args)
        {
            SetDragVisualFeedback(activeDragEntries, false);
            activeDragEntries.Clear();
            RestoreListViewDropTargetAfterDrag();
        }
    }
}
