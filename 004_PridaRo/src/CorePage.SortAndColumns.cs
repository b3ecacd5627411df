/*
 * Lays out and sorts the archive details list, and collects font files from WIM images. Column
 * layout keeps logical column numbers 1–12 apart from their visual grid slots: a saved
 * comma-separated preference is rebuilt into an order list, and that list sets the column widths
 * and places the header cells, row cells and sort glyph. Sorting always lists directories first,
 * then the chosen column, with the file name as a tie-break. Menu clicks, header taps and re-sorts
 * share CurrentSortMode, CurrentSortAscending and SortAscending. The font scan runs each WIM image
 * as a parallel action that adds into one shared name-to-path dictionary and posts the running
 * count to the wait dialog through the dispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Services.Store;
using Windows.Storage;
using Windows.System;
using CommunityToolkit.WinUI.Controls;
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using DiscUtils.Vhd;
using DiscUtils.Vhdx;
using DiscUtils.Wim;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Microsoft.Windows.Storage.Pickers;
using MimeKit;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using PridaRo.Models;
using PridaRo.Utils;
using Point = Windows.Foundation.Point;
using Process = System.Diagnostics.Process;
using Size = Windows.Foundation.Size;
using ThreadState = System.Threading.ThreadState;
using TreeView = Microsoft.UI.Xaml.Controls.TreeView;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        private void EnsureArchiveDetailsColumnOrder()
        {
            // Sets which logical column appears in each visual slot when the preference is missing
            // or incomplete; column 11 comes second.
            var defaultOrder = new[] { 1, 11, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12 };
            // Text that is not a number becomes -1 and is dropped, as is any number outside 1–12,
            // and Distinct keeps the first copy of a repeat. For example "3,x,3,1" gives [3, 1].
            archiveDetailsColumnOrder = prefs.AppearanceLvDetailsColumnOrder?
                .Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(value => int.TryParse(value, out var column) ? column : -1)
                .Where(column => defaultOrder.Contains(column))
                .Distinct()
                .ToList();
            // A null preference leaves the list null, so it starts empty here and ends up in plain
            // default order.
            archiveDetailsColumnOrder ??= new List<int>();
            // Adds every column the preference left out, in default order, so the list always
            // holds all 12 columns once each. The example [3, 1] becomes [3, 1, 11, 2, 4, 5, 6, 7,
            // 8, 9, 10, 12].
            archiveDetailsColumnOrder.AddRange(defaultOrder.Where(column => !archiveDetailsColumnOrder.Contains(column)));
        }

        private int GetArchiveDetailsPhysicalColumn(int logicalColumn)
        {
            // Rebuilds the order from the preference on every call, so a changed preference shows
            // up at once.
            EnsureArchiveDetailsColumnOrder();
            // Adds 1 because grid column 0 is not a details column. In default order, logical 11
            // is at index 1 and goes to grid column 2, and logical 2 goes to grid column 3.
            var visualOrder = archiveDetailsColumnOrder.IndexOf(logicalColumn);
            if (visualOrder >= 0)
                return visualOrder + 1;
            // After the rebuild, only values outside 1–12 get here, and they come back unchanged.
            return logicalColumn;
        }

        private void ApplyArchiveDetailsColumnOrder(Grid grid)
        {
            // Needs grid column 0 plus twelve details columns. A smaller or missing grid is left
            // as it is.
            if (grid == null || grid.ColumnDefinitions.Count < 13)
                return;

            EnsureArchiveDetailsColumnOrder();
            for (var visualColumn = 1; visualColumn <= 12; visualColumn++)
            {
                // Each visual slot takes the width that belongs to the logical column now shown in
                // it, so widths follow columns when they are reordered.
                var logicalColumn = archiveDetailsColumnOrder[visualColumn - 1];
                grid.ColumnDefinitions[visualColumn].Width = GetDetailsColumnWidth(logicalColumn);
            }

            foreach (var child in grid.Children.OfType<FrameworkElement>())
            {
                // A numeric Tag takes precedence over the element name. A child with neither gets
                // 0.
                var logicalColumn = child.Tag is string tag && int.TryParse(tag, out var columnFromTag)
                    ? columnFromTag
                    : GetArchiveDetailsLogicalColumn(child.Name);
                // Children that map to no details column, such as those in grid column 0, are not
                // moved.
                if (logicalColumn <= 0)
                    continue;

                Grid.SetColumn(child, GetArchiveDetailsPhysicalColumn(logicalColumn));
            }
        }

        private static int GetArchiveDetailsLogicalColumn(string name)
        {
            // Name and file-name elements both map to column 1. Any other name gives 0, which
            // tells the caller to skip that element.
            return name switch
            {
                "lvDetailsItemName" => 1,
                "pnlFileName" => 1,
                "pnlDateTime" => 2,
                "pnlOrigSize" => 3,
                "pnlPackedSize" => 4,
                "pnlRatio" => 5,
                "pnlCrc" => 6,
                "pnlAttributes" => 7,
                "pnlPath" => 8,
                "pnlMethod" => 9,
                "pnlHostOs" => 10,
                "pnlFileType" => 11,
                "pnlComment" => 12,
                _ => 0
            };
        }

        private void Lv1ScrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            // The header is updated only while it is visible.
            if (sender is ScrollViewer scrollViewer &&
                archiveListHeader?.Visibility == Visibility.Visible)
            {
                // Copies the list's horizontal offset to the header and leaves both zoom and
                // vertical offset as they are; passing true turns off animation so the header
                // moves at the same moment as the list.
                archiveListHeader.ChangeView(scrollViewer.HorizontalOffset, null, null, true);
            }
        }

        private async void btnInstallFonts_Click(object sender, RoutedEventArgs e)
        {
            // Because the handler is async void, the click returns at this await while the fonts
            // go on installing.
            await InstallArchiveFonts();
        }

        public void ScanFilesInImage(WimFile wimFile, int imageIndex, Dictionary<string, string> fontFiles)
        {
            // Holds fileLock for the whole scan of one image.
            lock (fileLock)
            {
                try
                {
                    // Disposing the image when the scan ends, or when it fails, releases its file
                    // system.
                    using var image = wimFile.GetImage(imageIndex);
                    ScanDirectory(image, image.Root, imageIndex, fontFiles);
                }
                catch { }
            }
        }

        public void ScanDirectory(DiscFileSystem fileSystem, DiscDirectoryInfo directory, int imageId, Dictionary<string, string> fontFiles)
        {
            // Lists every file from the file-system root recursively; the directory argument plays
            // no part in what gets searched.
            var files = fileSystem.GetFiles("", "*.*", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                // The first file found with a given name wins, as judged by the dictionary's
                // comparer; later files with the same name, in this image or others, are skipped.
                if (fontFiles.ContainsKey(fileName)) { continue; }

                // The extension check ignores case, so ".TTF" matches too.
                if (Path.GetExtension(file).ToLower() == ".ttf" || Path.GetExtension(file).ToLower() == ".otf")
                {
                    // The value is the image number, a backslash, and the path inside the image.
                    // File "Windows\Fonts\a.ttf" in image 2 is stored as "2\Windows\Fonts\a.ttf".
                    fontFiles.Add(fileName, imageId + "\\" + file);
                    // The dialog update is queued to the UI thread, and the count is read when the
                    // queued call runs, so it may be higher than at the time of queuing.
                    DispatcherQueue.TryEnqueue(() =>
                    {
                        dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsFound"), fontFiles.Count()));
                    });
                }
                Task.Delay(1);
            }
        }

        public async Task<Dictionary<string, string>> GetWimFontFiles(WimFile wimFile)
        {
            Dictionary<string, string> fontFiles = new();
            var actions = new List<Action>();

            await Task.Run(() =>
            {
                // Builds one action per image, numbered 0 to ImageCount - 1, and runs them after
                // the loop.
                for (var imageId = 0; imageId < wimFile.ImageCount; imageId++)
                {
                    // A for loop shares one variable across all its passes, so without this copy
                    // every action would read the final value, ImageCount.
                    var imageIndex = imageId;
                    actions.Add(() =>
                    {
                        ScanFilesInImage(wimFile, imageIndex, fontFiles);
                    });
                    Task.Delay(1);
                }
                // Runs at most four image actions at once and returns only after every one has
                // finished, so the dictionary is complete when it is returned.
                Parallel.Invoke(new ParallelOptions { MaxDegreeOfParallelism = 4 }, actions.ToArray());
            });

            return fontFiles;
        }

        private async Task ScanWimPathsForFonts(WimFileSystem dImage, string imageID, string path,
          Dictionary<string, string> fontFiles, string searchPattern)
        {
            // Shows the count before the search starts.
            DispatcherQueue.TryEnqueue(() =>
            {
                dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsFound"), fontFiles.Count()));
            });

            //Search in files of root
            await Task.Run(async () =>
           {
               // Searches only the top level of the image root for files that match the given
               // pattern; subfolders are not searched.
               foreach (string file in dImage.GetFiles(".", searchPattern, SearchOption.TopDirectoryOnly))
               {
                   // Keyed by bare file name as in ScanDirectory, so a name already present keeps
                   // its first path.
                   if (!fontFiles.ContainsKey(Path.GetFileName(file)))
                   {
                       fontFiles.Add(Path.GetFileName(file), imageID + "\\" + file);
                       DispatcherQueue.TryEnqueue(() =>
                       {
                           dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsFound"), fontFiles.Count()));
                       });
                   }
               }

               // Posts the final count after the search.
               DispatcherQueue.TryEnqueue(() =>
               {
                   dWait.SetMessage(string.Format(StringUtils.GetResString("waitFontsFound"), fontFiles.Count()));
               });
           });
        }

        /// <summary>
        /// Each sort menu item passes toggleDirection true, so clicking items one after another
        /// alternates the direction through SortAscending, even when the mode changes.
        /// </summary>
        private void mnuSbSortByName_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.Name, true);
        }

        private void mnuSbSortByDate_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.Date, true);
        }

        private void mnuSbSortBySize_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.Size, true);
        }

        private void mnuSbSortByPackedSize_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.PackedSize, true);
        }

        private void mnuSbSortByRatio_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.Ratio, true);
        }

        private void mnuSbSortByPath_Click(object sender, RoutedEventArgs e)
        {
            ApplyArchiveSort(ArchiveSortMode.Path, true);
        }

        private void ApplyCurrentArchiveSort()
        {
            // Sorts again by the current mode and direction without flipping the menu toggle.
            ApplyArchiveSort(CurrentSortMode, false);
        }

        private void ApplyArchiveSort(ArchiveSortMode sortMode, bool toggleDirection)
        {
            var entries = GetCurrentListEntries();
            // An empty list, or one that is not bound to entries, returns before any sort state
            // changes.
            if (entries.Count == 0)
                return;

            // When ShouldHideSevenZipSolidSizeColumns is set, packed size and ratio are not used;
            // the sort falls back to name and the toggle does not flip.
            if (ShouldHideSevenZipSolidSizeColumns && sortMode is ArchiveSortMode.PackedSize or ArchiveSortMode.Ratio)
            {
                sortMode = ArchiveSortMode.Name;
                toggleDirection = false;
            }

            // Menu clicks take their direction from SortAscending. Header taps and re-sorts use
            // CurrentSortAscending, which the caller has already set.
            var ascending = toggleDirection ? SortAscending : CurrentSortAscending;
            CurrentSortMode = sortMode;
            CurrentSortAscending = ascending;
            UpdateSortStatus(sortMode, ascending);


            // Puts directories first, because true sorts after false and the order is descending.
            // Each case below is a secondary ordering, so folders never mix with files.
            var ordered = entries.OrderByDescending(entry => entry.IsDirectory);
            // Every mode except Name breaks ties by Filename ascending, even when the main key is
            // descending. Name sorts by Filename only, in the chosen direction.
            IEnumerable<ArcEntry> sorted = sortMode switch
            {
                ArchiveSortMode.Date => ascending
                    ? ordered.ThenBy(entry => entry.FileDateTime).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileDateTime).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Size => ascending
                    ? ordered.ThenBy(entry => entry.FileOrigSize).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileOrigSize).ThenBy(entry => entry.Filename),
                ArchiveSortMode.PackedSize => ascending
                    ? ordered.ThenBy(entry => entry.FilePackSize).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FilePackSize).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Ratio => ascending
                    ? ordered.ThenBy(entry => entry.FileRatio).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileRatio).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Path => ascending
                    ? ordered.ThenBy(entry => entry.Filepath).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.Filepath).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Crc => ascending
                    ? ordered.ThenBy(entry => entry.FileCRC32).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileCRC32).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Attributes => ascending
                    ? ordered.ThenBy(entry => entry.FileExtAttributes).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileExtAttributes).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Method => ascending
                    ? ordered.ThenBy(entry => entry.FileComprMethod).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileComprMethod).ThenBy(entry => entry.Filename),
                ArchiveSortMode.HostOs => ascending
                    ? ordered.ThenBy(entry => entry.FileHostOs).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileHostOs).ThenBy(entry => entry.Filename),
                ArchiveSortMode.FileType => ascending
                    ? ordered.ThenBy(entry => entry.FileType).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileType).ThenBy(entry => entry.Filename),
                ArchiveSortMode.Comment => ascending
                    ? ordered.ThenBy(entry => entry.FileComment).ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.FileComment).ThenBy(entry => entry.Filename),
                _ => ascending
                    ? ordered.ThenBy(entry => entry.Filename)
                    : ordered.ThenByDescending(entry => entry.Filename)
            };

            // Assigns a new list as the source, so the view shows the new order and later reads
            // see the sorted entries.
            lv1.ItemsSource = sorted.ToList();
            if (toggleDirection)
                SortAscending = !ascending;
            UpdateArchiveDetailsSortGlyph();
        }

        private void archiveDetailsHeader_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // In mailbox backup mode taps are ignored, as are headers whose Tag is not a number.
            if (IsMailboxBackupMode || sender is not FrameworkElement headerItem || !int.TryParse(headerItem.Tag?.ToString(), out var columnIndex))
                return;

            var sortMode = GetArchiveSortModeForColumn(columnIndex);
            // Tapping the active column reverses its direction; tapping a new column starts
            // ascending.
            var ascending = CurrentSortMode == sortMode ? !CurrentSortAscending : true;
            CurrentSortAscending = ascending;
            // Keeps the menu toggle opposite to the header state, so a later menu click reverses
            // the sort the header just set.
            SortAscending = !ascending;
            ApplyArchiveSort(sortMode, false);
        }

        private static ArchiveSortMode GetArchiveSortModeForColumn(int columnIndex)
        {
            // Uses the same logical numbering as GetArchiveDetailsLogicalColumn. Unknown numbers
            // fall back to Name.
            return columnIndex switch
            {
                1 => ArchiveSortMode.Name,
                2 => ArchiveSortMode.Date,
                3 => ArchiveSortMode.Size,
                4 => ArchiveSortMode.PackedSize,
                5 => ArchiveSortMode.Ratio,
                6 => ArchiveSortMode.Crc,
                7 => ArchiveSortMode.Attributes,
                8 => ArchiveSortMode.Path,
                9 => ArchiveSortMode.Method,
                10 => ArchiveSortMode.HostOs,
                11 => ArchiveSortMode.FileType,
                12 => ArchiveSortMode.Comment,
                _ => ArchiveSortMode.Name
            };
        }

        private void UpdateArchiveDetailsSortGlyph()
        {
            if (archiveDetailsSortGlyph == null)
                return;

            // Reverses the column-to-mode mapping; Name, like any unmatched mode, goes to column
            // 1.
            var column = CurrentSortMode switch
            {
                ArchiveSortMode.Date => 2,
                ArchiveSortMode.Size => 3,
                ArchiveSortMode.PackedSize => 4,
                ArchiveSortMode.Ratio => 5,
                ArchiveSortMode.Crc => 6,
                ArchiveSortMode.Attributes => 7,
                ArchiveSortMode.Path => 8,
                ArchiveSortMode.Method => 9,
                ArchiveSortMode.HostOs => 10,
                ArchiveSortMode.FileType => 11,
                ArchiveSortMode.Comment => 12,
                _ => 1
            };

            // Turns the logical column into its grid slot, so the glyph stays on the right header
            // after columns are reordered.
            Grid.SetColumn(archiveDetailsSortGlyph, GetArchiveDetailsPhysicalColumn(column));
            // One glyph means ascending and the other descending, chosen from
            // CurrentSortAscending.
            archiveDetailsSortGlyph.Glyph = CurrentSortAscending ? "\uE70E" : "\uE70D";
        }

        private List<ArcEntry> GetCurrentListEntries()
        {
            // A null or differently typed source gives an empty list, and null items are left out.
            return lv1.ItemsSource is IEnumerable<ArcEntry> entries
                ? entries.Where(entry => entry != null).ToList()
                : new List<ArcEntry>();
        }

        private void UpdateSortStatus(ArchiveSortMode sortMode, bool ascending)
        {
            // Below NarrowStatusBarWidth the sort text is cleared, but the direction icon below is
            // still updated.
            sbSortTextDetail.Text = GetStatusBarAvailableWidth() < NarrowStatusBarWidth
                ? string.Empty
                : GetSortStatusText(sortMode);
            sbSortIcon.Glyph = ascending ? "\uE650" : "\uE64F";
        }

        public DataTemplate RootTemplate { get; set; }
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate DiscTemplate { get; set; }

        public void SetTemplateSelector(string fileExtension, Page page)
        {
            // The match is exact and case-sensitive; only ".wim" gets the selector that also has
            // the disc template.
            if (fileExtension == ".wim")
            {
                var wimTemplateSelector = new tv1WimTemplateSelector
                {
                    RootTemplate = (DataTemplate)page.Resources["RootTemplate"],
                    DiscTemplate = (DataTemplate)page.Resources["DiscTemplate"],
                    FolderTemplate = (DataTemplate)page.Resources["FolderTemplate"]
                };
                tv1.ItemTemplateSelector = wimTemplateSelector;
            }
            else
            {
                // Every other extension gets only the root and folder templates, read from the
                // given page's resources.
                var defaultTemplateSelector = new tv1DefaultTemplateSelector
                {
                    RootTemplate = (DataTemplate)page.Resources["RootTemplate"],
                    FolderTemplate = (DataTemplate)page.Resources["FolderTemplate"]
                };
                tv1.ItemTemplateSelector = defaultTemplateSelector;
            }
        }
    }
}
