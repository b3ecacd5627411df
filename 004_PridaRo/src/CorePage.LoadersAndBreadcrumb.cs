/*
 * Turns entries read from 7-Zip, CAB and disc-image readers into ArcEntry rows, and drives
 * breadcrumb navigation over the folder tree. Each loader reads an entry's sizes, attributes,
 * dates and cached icon and type, then appends a row to the list the caller passes in. While
 * DoShowLoadingDialog is set, it also moves the dWait progress bar and yields briefly so the bar
 * can repaint. Breadcrumb events normalize the typed or clicked path and hand it to mailbox or
 * archive navigation, which selects the matching tree node and shows its contents.
 * breadcrumbHistory and breadcrumbHistoryIndex form a back stack, and
 * breadcrumbHistoryNavigationInProgress keeps a Back step from pushing new entries onto it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using BetterBreadcrumbBar.Control;
using PridaRo.Dialogs;
using PridaRo.Models;
using Vanara.PInvoke;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using SevenZip;
using System.Windows.Forms;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinUIEx;
using System.Security.Cryptography;
using DiscUtils.Iso9660;
using DiscUtils.Udf;
using PridaRo.Utils;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Windows.System;
using System.ComponentModel.Design;
using SharpCompress.Common;
using MimeKit;

using DiscUtils.HfsPlus;
using Windows.ApplicationModel.Resources.Management;
using Windows.Storage.FileProperties;
using Windows.UI;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Appends one row per 7-Zip entry that has a file name. Entries whose display path yields
        /// no file name are skipped and not counted, so the progress value can finish below 100.
        /// </summary>
        private async Task GetSevenZipEntries(List<ArchiveFileInfo> zItems, List<ArcEntry> mEntries)
        {
            // Counts the rows added so far, which is the numerator of the progress percentage.
            int ILen = 0;

            // Held as a double so the percentage below divides in floating point: 2 rows out of 4
            // gives Math.Round(0.5 * 100) = 50 rather than 0.
            double totalLines = zItems.Count;
            if (DoShowLoadingDialog == true)
            {
                dWait.SetProgress(100, false);
            }
            foreach (var entry in zItems)
            {
                var zPath = GetSevenZipEntryDisplayPath(entry);
                var fName = Path.GetFileName(zPath);
                if (!string.IsNullOrEmpty(fName))
                {
                    // PackedSize and Size come from the reader as unsigned values and are
                    // converted to long for ArcEntry's size fields.
                    long fLength = FileUtils.UlongToLong(entry.PackedSize);
                    long fOriginalLength = FileUtils.UlongToLong(entry.Size);

                    // Ratio comes from packed versus unpacked size; it is stored once as a number
                    // for sorting and once with a "%" suffix for display.
                    double fRatio = FileUtils.GetRatio(entry.PackedSize, entry.Size);
                    BitmapImage bi = GetCachedFileIcon(zPath);
                    float fDim = 1.0F;

                    string includedDirectory = "";

                    // When the attribute string contains an H in either case, the row's dim value
                    // drops from 1.0 to 0.5.
                    var attrbts = FileUtils.ZipFileAttrsToString((int)entry.Attributes, 0);
                    if (attrbts.Contains("H", StringComparison.CurrentCultureIgnoreCase))
                        fDim = (float)0.5;

                    var newEntry = new ArcEntry(
                        bi,
                        fName,
                        Path.GetDirectoryName(zPath),
                        fLength,
                        FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                        fOriginalLength,
                        FileUtils.FormatSize(fOriginalLength, sSuffixes, pSuffixes),
                        fRatio,
                        fRatio + "%",
                        entry.LastWriteTime,
                        entry.LastWriteTime.ToString(),
                        attrbts,
                        GetCachedFileType(zPath),
                        entry.IsDirectory,
                        entry.Encrypted,
                        entry.Method,
                        !string.IsNullOrEmpty(entry.Comment),
                        entry.Comment,
                        entry.Crc.ToString("X8"),
                        zPath,
                        includedDirectory,
                        fDim, "", "");

                    mEntries.Add(newEntry);
                    ILen += 1;
                    if (DoShowLoadingDialog == true)
                    {
                        if (dWait is not null)
                            dWait.UpdateValue(Math.Round(ILen / totalLines * 100));

                        // The one-millisecond delay yields to the UI thread so the progress update
                        // can render before the next entry is read.
                        await Task.Delay(1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds rows for CAB entries. The data offers only one length, so packed and original
        /// size match, the ratio is fixed at 0, the method label is always "MSZIP" and the
        /// directory, encrypted and comment fields are left empty or false.
        /// </summary>
        private async Task GetCabEntries(List<CabFileInfo> zItems, List<ArcEntry> mEntries)
        {
            int ILen = 0;

            var totalLines = zItems.Count;
            if (DoShowLoadingDialog == true)
            {
                dWait.SetProgress(100, false);
            }
            foreach (var entry in zItems)
            {
                var zPath = GetCabEntryArchivePath(entry);
                var fName = Path.GetFileName(zPath);
                // Entries with no file name are skipped and not counted toward progress.
                if (!string.IsNullOrEmpty(fName))
                {
                    long fLength = entry.Length;

                    BitmapImage bi = GetCachedFileIcon(zPath);

                    float fDim = 1.0F;

                    var attrbts = FileUtils.ZipFileAttrsToString((int)entry.Attributes, 0);
                    if (attrbts.Contains("H", StringComparison.CurrentCultureIgnoreCase))
                        fDim = (float)0.5;

                    var newEntry = new ArcEntry(
                        bi,
                        fName,
                        Path.GetDirectoryName(zPath),
                        fLength,
                        FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                        fLength,
                        FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                        0,
                        "0%",
                        entry.LastWriteTime,
                        entry.LastWriteTime.ToString(),
                        attrbts,
                        GetCachedFileType(zPath),
                        false,
                        false,
                        "MSZIP",
                        false,
                        string.Empty,
                        string.Empty,
                        zPath,
                        "Windows",
                        fDim, "", "");

                    mEntries.Add(newEntry);
                    ILen += 1;

                    if (DoShowLoadingDialog == true)
                    {
                        if (dWait != null)
                            dWait.UpdateValue(Math.Round((double)ILen / totalLines * 100));
                        await Task.Delay(1);
                    }
                }
            }
        }

        /// <summary>
        /// Builds rows for every path in zItems from any DiscUtils file system. Unlike the archive
        /// loaders it skips nothing, so progress reaches 100 on a full list.
        /// </summary>
        private async Task LoadDiscImageEntries(List<string> zItems, DiscUtils.DiscFileSystem cd, List<ArcEntry> mEntries)
        {
            int ILen = 0;

            var totalLines = zItems.Count;
            if (DoShowLoadingDialog == true)
            {
                dWait.SetProgress(100, false);
            }
            foreach (var entry in zItems)
            {
                var fileInfo = cd.GetFileSystemInfo(entry);
                // Leading backslashes are trimmed for the icon lookup only, so "\DIR\A.TXT" is
                // looked up as "DIR\A.TXT". The untrimmed path is kept as the row's archive path
                // and is also used for the type lookup.
                BitmapImage bi = GetCachedFileIcon(entry.TrimStart('\\'));
                float fDim = 1.0F;

                // Disc images store files uncompressed, so the same length fills both size columns
                // and the ratio is 0.
                long fLength = cd.GetFileLength(entry);

                var attrbts = FileUtils.FileAttrsToString(fileInfo.Attributes);
                var newEntry = new ArcEntry(
                    bi,
                    Path.GetFileName(entry),
                    Path.GetDirectoryName(entry),
                    fLength,
                    FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                    fLength,
                    FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                    0,
                    "0%",
                    fileInfo.LastWriteTime,
                    fileInfo.LastWriteTime.ToString(),
                    attrbts,
                    GetCachedFileType(entry),
                    false,
                    false,
                    "",
                    false,
                    "",
                    "",
                    entry,
                    fileInfo.FileSystem.FriendlyName,
                    fDim, "", "");

                mEntries.Add(newEntry);
                ILen += 1;
                if (DoShowLoadingDialog == true)
                {
                    if (dWait != null)
                        dWait.UpdateValue(Math.Round((double)ILen / totalLines * 100));
                    await Task.Delay(1);
                }
            }
        }

        /// <summary>
        /// UdfReader is a DiscFileSystem, so UDF images use the shared disc-image loop unchanged.
        /// </summary>
        private async Task LoadUDFEntries(List<string> zItems, UdfReader cd, List<ArcEntry> mEntries)
        {
            await LoadDiscImageEntries(zItems, cd, mEntries);
        }

        /// <summary>
        /// Fills rows from an ISO 9660 reader with the same steps and field values as
        /// LoadDiscImageEntries.
        /// </summary>
        private async Task LoadISOEntries(List<string> zItems, CDReader cd, List<ArcEntry> mEntries)
        {
            int ILen = 0;

            var totalLines = zItems.Count;
            if (DoShowLoadingDialog == true)
            {
                dWait.SetProgress(100, false);
            }
            foreach (var entry in zItems)
            {
                var fileInfo = cd.GetFileSystemInfo(entry);
                BitmapImage bi = GetCachedFileIcon(entry.TrimStart('\\'));
                float fDim = 1.0F;

                long fLength = cd.GetFileLength(entry);

                var attrbts = FileUtils.FileAttrsToString(fileInfo.Attributes);
                var newEntry = new ArcEntry(
                    bi,
                    Path.GetFileName(entry),
                    Path.GetDirectoryName(entry),
                    fLength,
                    FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                    fLength,
                    FileUtils.FormatSize(fLength, sSuffixes, pSuffixes),
                    0,
                    "0%",
                    fileInfo.LastWriteTime,
                    fileInfo.LastWriteTime.ToString(),
                    attrbts,
                    GetCachedFileType(entry),
                    false,
                    false,
                    "",
                    false,
                    "",
                    "",
                    entry,
                    fileInfo.FileSystem.FriendlyName,
                    fDim, "", "");

                mEntries.Add(newEntry);
                ILen += 1;
                if (DoShowLoadingDialog == true)
                {
                    if (dWait != null)
                        dWait.UpdateValue(Math.Round((double)ILen / totalLines * 100));
                    await Task.Delay(1);
                }
            }
        }

        /// <summary>
        /// Builds a node's path by walking Parent links up to rootNode and joining each node's
        /// Content text. AddRoot is passed through to say whether the root's own text is included.
        /// </summary>
        public string GetNodePath(TreeViewNode node, bool AddRoot = false)
        {
            return ArchiveTreePath.GetPath(node, rootNode, n => n.Parent, n => n.Content?.ToString(), AddRoot);
        }

        /// <summary>
        /// Each breadcrumb event carries a node whose FullPath is sent on. A null node gives a null
        /// path, which NormalizeBreadcrumbPath turns into the root.
        /// </summary>
        private async void bc1_SegmentClicked(object sender, BetterBreadcrumbBar.Control.PathNodeEventArgs args)
        {
            await NavigateBreadcrumbPath(args.Node?.FullPath);
        }

        private async void bc1_NodeSelected(object sender, BetterBreadcrumbBar.Control.PathNodeEventArgs args)
        {
            await NavigateBreadcrumbPath(args.Node?.FullPath);
        }

        private async void bc1_UpRequested(object sender, BetterBreadcrumbBar.Control.PathNodeEventArgs args)
        {
            await NavigateBreadcrumbPath(args.Node?.FullPath);
        }

        private async void bc1_PathSubmitted(object sender, BetterBreadcrumbBar.Control.PathSubmittedEventArgs args)
        {
            await NavigateBreadcrumbPath(args.Path);
        }

        /// <summary>
        /// During a Back step pushHistory is false, so breadcrumb events raised by that navigation
        /// do not add entries to the history they are walking.
        /// </summary>
        private async Task NavigateBreadcrumbPath(string? submittedPath)
        {
            string normalizedPath = NormalizeBreadcrumbPath(submittedPath);
            if (IsMailboxBackupMode)
            {
                NavigateToMailboxPath(normalizedPath, !breadcrumbHistoryNavigationInProgress);
                return;
            }

            await NavigateToArchivePath(normalizedPath, !breadcrumbHistoryNavigationInProgress);
        }

        /// <summary>
        /// Does nothing when the target equals the current PathFilter, ignoring case, unless force
        /// is set. History handling is left to ShowMailboxFolder through pushHistory.
        /// </summary>
        private void NavigateToMailboxPath(string path, bool pushHistory, bool force = false)
        {
            var normalizedPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(path ?? string.Empty));
            var currentPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(PathFilter));

            if (!force && normalizedPath.Equals(currentPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var node = SelectTreeNode(normalizedPath);
            ShowMailboxFolder(node, pushHistory);
        }

        /// <summary>
        /// Skips work when the target equals the current PathFilter, ignoring case, unless force is
        /// set.
        /// </summary>
        private async Task NavigateToArchivePath(string path, bool pushHistory, bool force = false)
        {
            var normalizedPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(path ?? string.Empty));
            var currentPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(PathFilter));

            if (!force && normalizedPath.Equals(currentPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var node = SelectTreeNode(normalizedPath);
            await ShowDataByNode(node, IsObfuscationActive);

            // History is recorded only after the node's data has been shown, so a path is pushed
            // only once its view has loaded.
            if (pushHistory)
            {
                RegisterBreadcrumbHistory(normalizedPath);
            }
        }

        /// <summary>
        /// Works like a browser history. A path equal to the current entry, ignoring case, is not
        /// added again. After going back, the forward entries are dropped before the new one is
        /// appended. For example, with ["", "A", "A\B"] and index 1, going to "C" removes "A\B" and
        /// leaves ["", "A", "C"] with index 2.
        /// </summary>
        private void RegisterBreadcrumbHistory(string path)
        {
            var normalizedPath = NormalizeArchivePath(FileUtils.RemoveTrailingSlash(path ?? string.Empty));
            if (breadcrumbHistoryIndex >= 0 &&
                breadcrumbHistory[breadcrumbHistoryIndex].Equals(normalizedPath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (breadcrumbHistoryIndex < breadcrumbHistory.Count - 1)
            {
                breadcrumbHistory.RemoveRange(breadcrumbHistoryIndex + 1, breadcrumbHistory.Count - breadcrumbHistoryIndex - 1);
            }

            breadcrumbHistory.Add(normalizedPath);
            breadcrumbHistoryIndex = breadcrumbHistory.Count - 1;
        }

        private async void bc1_HomeRequested(object sender, EventArgs args)
        {
            // Home is ignored when the view is already at the root, which keeps duplicate root
            // entries out of the history.
            if (string.IsNullOrEmpty(NormalizeArchivePath(PathFilter)))
            {
                return;
            }

            if (IsMailboxBackupMode)
            {
                NavigateToMailboxPath(string.Empty, true);
                return;
            }

            await NavigateToArchivePath(string.Empty, true);
        }

        /// <summary>
        /// Index 0 is the oldest entry, so Back does nothing there.
        /// </summary>
        private async void bc1_BackRequested(object sender, EventArgs args)
        {
            if (breadcrumbHistoryIndex <= 0)
            {
                return;
            }

            // The flag is set before navigating and cleared in finally, even if navigation throws,
            // so only this Back step runs without recording history.
            breadcrumbHistoryNavigationInProgress = true;
            try
            {
                // The index moves back first so the navigation reads the earlier path. force is
                // set so the view reloads even if PathFilter already equals that path.
                breadcrumbHistoryIndex--;
                if (IsMailboxBackupMode)
                {
                    NavigateToMailboxPath(breadcrumbHistory[breadcrumbHistoryIndex], false, true);
                    return;
                }

                await NavigateToArchivePath(breadcrumbHistory[breadcrumbHistoryIndex], false, true);
            }
            finally
            {
                breadcrumbHistoryNavigationInProgress = false;
            }
        }

        /// <summary>
        /// Maps a breadcrumb path to an archive-relative path. Blank input or "Home" means the
        /// root. A leading "Home" segment is removed, and in mailbox mode so is a leading
        /// mailbox-address segment, so "Home\Docs\x" becomes "Docs\x".
        /// </summary>
        private string NormalizeBreadcrumbPath(string submittedPath)
        {
            if (string.IsNullOrWhiteSpace(submittedPath) || submittedPath.Equals("Home", StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            var normalized = NormalizeArchivePath(submittedPath);
            if (normalized.StartsWith("Home" + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(("Home" + Path.DirectorySeparatorChar).Length);
            }

            if (IsMailboxBackupMode && !string.IsNullOrWhiteSpace(MailboxAddress) &&
                normalized.StartsWith(MailboxAddress + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring((MailboxAddress + Path.DirectorySeparatorChar).Length);
            }

            // Normalized again because removing a prefix can leave a form that
            // NormalizeArchivePath would change.
            return NormalizeArchivePath(normalized);
        }

        /// <summary>
        /// Walks from rootNode one path component at a time and returns the deepest node reached.
        /// Returns null only when there is no tree yet.
        /// </summary>
        public TreeViewNode SelectTreeNode(string cpath)
        {
            var normalizedPath = NormalizeArchivePath(cpath);

            if (rootNode == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(normalizedPath))
            {
                tv1.SelectedNode = rootNode;
                return rootNode;
            }

            // Empty segments are removed, so doubled or trailing separators do not cause a failed
            // match.
            var pathComponents = new List<string>(normalizedPath.Split(System.IO.Path.DirectorySeparatorChar, StringSplitOptions.RemoveEmptyEntries));

            TreeViewNode currentNode = rootNode;
            // Each node on the way is expanded so its children exist in the TreeView before the
            // next level is searched and selected.
            currentNode.IsExpanded = true;

            foreach (var component in pathComponents)
            {
                TreeViewNode childNode = null;
                int childrenCount = currentNode.Children.Count;
                for (int i = 0; i < childrenCount; i++)
                {
                    // Child nodes match on their Content text, ignoring case.
                    if (currentNode.Children.ElementAt(i).Content?.ToString().Equals(component, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        childNode = currentNode.Children.ElementAt(i);
                        break;
                    }
                }


                // On a missing component the deepest matched node is returned without being
                // selected. For "Docs\Missing", the Docs node comes back and tv1.SelectedNode is
                // left unchanged, though the nodes on the path stay expanded.
                if (childNode == null)
                {
                    // The specified path doesn't exist
                    return currentNode;
                }

                currentNode = childNode;
                currentNode.IsExpanded = true;
            }

            // Only a fully matched path updates the tree's selection.
            tv1.SelectedNode = currentNode;

            // Get the container for the selected item
            TreeViewItem selectedTreeViewItem = tv1.ContainerFromItem(currentNode) as TreeViewItem;

            // Ensure the container is found
            if (selectedTreeViewItem != null)
            {
                // The container can be null when the item is not realized. When it exists, it is
                // scrolled to the vertical middle of the view (ratio 0.5) and marked selected.
                selectedTreeViewItem.StartBringIntoView(new BringIntoViewOptions
                {
                    VerticalAlignmentRatio = 0.5
                });

                selectedTreeViewItem.IsSelected = true;
            }

            // All components have been found
            return currentNode;
        }



        private void MenuFlyout_Opening(object sender, object e)
        {
        }
        public void ExtractAllZip()
        {
        }

        private void mnuExtractAll_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mnuPreviewSelected_Click(object sender, RoutedEventArgs e)
        {
        }

        private async void sbSetupBtn_Click(object sender, RoutedEventArgs e)
        {
            ReadZip(false);
        }

        private void bc1_RightTapped(object sender, Microsoft.UI.Xaml.Input.RightTappedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Lowers both the list font and the details font by one point, stores them in prefs and
        /// reapplies visuals through UpdateVisuals.
        /// </summary>
        private void btnLowerFontSize_Click(object sender, RoutedEventArgs e)
        {
            double fDim = lv1.FontSize;
            double fDimDetails = xText.FontSize;

            fDim--;
            fDimDetails--;

            prefs.AppearanceFontSize = Convert.ToInt32(fDim);
            prefs.AppearanceFontSizeDetails = Convert.ToInt32(fDimDetails);
            UpdateVisuals();

            // The lower limit is 6: going from 7 to 6 disables this button. Any size below 34
            // enables the increase button again.
            if (fDim == 6 || fDimDetails == 6)
            {
                btnLowerFontSize.IsEnabled = false;
            }

            if (fDim < 34 || fDimDetails < 34)
            {
                btUpperFontSize.IsEnabled = true;
            }
        }

        /// <summary>
        /// Raises both font sizes by one point and saves them the same way. Reaching 34 disables
        /// this button, and any size above 6 enables the decrease button again.
        /// </summary>
        private void btUpperFontSize_Click(object sender, RoutedEventArgs e)
        {
            double fDim = lv1.FontSize;
            double fDimDetails = xText.FontSize;

            fDim++;
            fDimDetails++;

            prefs.AppearanceFontSize = Convert.ToInt32(fDim);
            prefs.AppearanceFontSizeDetails = Convert.ToInt32(fDimDetails);
            UpdateVisuals();
            if (fDim > 6 || fDimDetails > 6)
            {
                btnLowerFontSize.IsEnabled = true;
            }

            if (fDim == 34 || fDimDetails == 34)
            {
                btUpperFontSize.IsEnabled = false;
            }
        }

        /// <summary>
        /// Opens the folder that holds the active archive file. The launch task is discarded, so
        /// nothing waits for it and no failure is reported here.
        /// </summary>
        private void btnArchiveFolderReach_Click(object sender, RoutedEventArgs e)
        {
            var folderPath = Path.GetDirectoryName(ActiveFile.Path);
            _ = Windows.System.Launcher.LaunchFolderPathAsync(folderPath);
        }

        private void sbReadMeBtn_Click(object sender, RoutedEventArgs e)
        {
            ExtractFileToTemp(ReadmePath);
        }

        /// <summary>
        /// Adds the files to the folder shown, named by their path under mBaseDir (or by their
        /// file name alone without mKeepDirStructure).
        /// </summary>
        private async void AddFilesToZip(string[] mFiles, string mBaseDir, bool mKeepDirStructure = true)
        {
            // Added files go under the folder currently shown, which is the normalized PathFilter
            // or the root when it is null.
            string target = NormalizeArchivePath(PathFilter ?? string.Empty);
            // Paths that are not existing files are dropped. Keys are archive paths and values are
            // source paths on disk. With a base of "in" and the file "in\sub\a.txt", the relative
            // part "sub\a.txt" is combined with the target. Keys ignore case, so two files that
            // map to the same archive path make ToDictionary throw.
            var files = mFiles.Where(File.Exists).ToDictionary(
                file => CombineArchivePath(target, mKeepDirStructure ? Path.GetRelativePath(mBaseDir, file) : Path.GetFileName(file)),
                file => file, StringComparer.OrdinalIgnoreCase);
            await AddEntriesToActiveArchiveAsync(files, new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase), target);
        }
    }
}
