/*
 * Backs the archive browser page: it lists mailbox messages per folder, finds the tree node under
 * a right-click or drag point, and caches icons, file types and sorted folder listings. It also
 * detects ZIP and SQX files stored inside an open archive and builds a tree of them for a dialog.
 * Nested scanning copies each candidate entry to its own temp file and recurses into it. It stops
 * at six levels deep and marks a node as failed rather than throwing. Archive paths are normalized
 * to platform separators with no leading or trailing separator, so every cache and index lookup
 * shares one key form.
 */
using MimeKit;
using Microsoft.Data.Sqlite;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Vanara.PInvoke;
using SharpCompress.Compressors.PPMd;
using SharpCompress.Archives;
using SharpCompress.Archives.Tar;
using SharpCompress.Common;
using SharpCompress.Compressors.BZip2;
using SharpCompress.Compressors.Deflate;
using SharpCompress.Compressors.LZMA;
using SharpCompress.Compressors.Rar;
using SharpCompress.Compressors.Xz;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Windows.AppLifecycle;
using Microsoft.Windows.Storage.Pickers;
using Newtonsoft.Json;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SevenZip;
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.IO.Enumeration;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.XPath;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI.Popups;
using PridaRo.Models;
using PridaRo.Utils;
using Microsoft.Win32;
using Windows.System;
using Windows.UI;
using WinRT.Interop;
using PInvoke = Vanara.PInvoke;

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Shows the messages of one mailbox folder in lv1 and syncs the path filter, breadcrumb
        /// and, unless pushHistory is false, the navigation history.
        /// </summary>
        private void ShowMailboxFolder(TreeViewNode node, bool pushHistory = true)
        {
            // A null node, non-mailbox content or a null ArchivePath all collapse to the empty
            // path, which means "all folders".
            var archivePath = (node?.Content as MailboxFolderNode)?.ArchivePath ?? string.Empty;
            // The empty path merges every folder's messages. A path missing from
            // mailboxMessagesByFolder yields an empty list rather than an error.
            IEnumerable<ArcEntry> messages = string.IsNullOrEmpty(archivePath)
                ? mailboxMessagesByFolder.Values.SelectMany(items => items)
                : mailboxMessagesByFolder.TryGetValue(archivePath, out var folderMessages)
                    ? folderMessages
                    : Enumerable.Empty<ArcEntry>();

            // Newest first; messages with the same date are ordered by subject, case-insensitively
            // in the current culture. ToList gives the list view a fixed snapshot.
            lv1.ItemsSource = messages
                .OrderByDescending(message => message.FileDateTime)
                .ThenBy(message => message.EmailSubject, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            PathFilter = archivePath;
            SetBreadCrumb(archivePath);
            if (pushHistory)
                RegisterBreadcrumbHistory(archivePath);
        }

        /// <summary>
        /// Resolves the tree node under the pointer, selects it and opens the item flyout at the
        /// tap position. Taps that hit no node are ignored.
        /// </summary>
        private void tv1_RightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            // Kept in the treeContextNode field so the node stays known after the flyout opens.
            treeContextNode = FindTreeViewNodeFromOriginalSource(e.OriginalSource as DependencyObject);
            if (treeContextNode == null)
                return;

            tv1.SelectedNode = treeContextNode;
            tvItemsFlyout.ShowAt(tv1, e.GetPosition(tv1));
            // Marking the event handled stops it from bubbling further once the flyout is shown.
            e.Handled = true;
        }

        /// <summary>
        /// Walks up the visual tree from the hit element and returns the first TreeViewNode found.
        /// It returns null when the root is reached without a match.
        /// </summary>
        private static TreeViewNode? FindTreeViewNodeFromOriginalSource(DependencyObject? source)
        {
            // Each element's DataContext is checked before the TreeViewItem-specific fallbacks, so
            // the innermost templated element usually decides.
            for (var current = source; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is not FrameworkElement element)
                    continue;

                if (element.DataContext is TreeViewNode treeViewNode)
                    return treeViewNode;

                if (element is not TreeViewItem treeViewItem)
                    continue;

                if (treeViewItem.DataContext is TreeViewNode itemNode)
                    return itemNode;

                if (treeViewItem.Content is TreeViewNode contentNode)
                    return contentNode;
            }

            return null;
        }

        /// <summary>
        /// Resolves the drop target in three steps: realized item container bounds, then a hit test
        /// at the point, then the event's own original source.
        /// </summary>
        private TreeViewNode? FindTreeViewNodeFromDragEvent(DragEventArgs e)
        {
            var point = e.GetPosition(tv1);
            var boundsNode = FindTreeViewNodeFromContainerBounds(point);
            if (boundsNode != null)
                return boundsNode;

            // Hit testing can return several nested elements. The deepest node (largest Depth)
            // among them wins, so a child row beats its ancestors.
            var elements = VisualTreeHelper.FindElementsInHostCoordinates(point, tv1);
            TreeViewNode? bestNode = null;

            foreach (var element in elements)
            {
                var node = FindTreeViewNodeFromOriginalSource(element);
                if (node == null)
                    continue;

                if (bestNode == null || node.Depth > bestNode.Depth)
                    bestNode = node;
            }

            return bestNode ?? FindTreeViewNodeFromOriginalSource(e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Searches every root subtree for the deepest node whose realized container contains the
        /// point, given in tv1 coordinates.
        /// </summary>
        private TreeViewNode? FindTreeViewNodeFromContainerBounds(Point point)
        {
            TreeViewNode? bestNode = null;

            foreach (var rootNode in tv1.RootNodes)
                FindTreeViewNodeFromContainerBounds(rootNode, point, ref bestNode);

            return bestNode;
        }

        /// <summary>
        /// Recursive step: tests this node's container bounds, then descends only into expanded
        /// nodes.
        /// </summary>
        private void FindTreeViewNodeFromContainerBounds(TreeViewNode? node, Point point, ref TreeViewNode? bestNode)
        {
            if (node == null)
                return;

            // ContainerFromItem gives no TreeViewItem for nodes without a realized container. Such
            // nodes are not matched, but their children are still visited.
            if (tv1.ContainerFromItem(node) is TreeViewItem treeViewItem)
            {
                var transform = treeViewItem.TransformToVisual(tv1);
                // Maps the item's local rectangle into tv1 coordinates so it can be compared with
                // the drag point from GetPosition(tv1).
                var bounds = transform.TransformBounds(new Rect(0, 0, treeViewItem.ActualWidth, treeViewItem.ActualHeight));

                if (bounds.Contains(point) && (bestNode == null || node.Depth > bestNode.Depth))
                {
                    bestNode = node;
                }
            }

            // Children of collapsed nodes are not on screen, so they are not searched.
            if (!node.IsExpanded)
                return;

            foreach (var child in node.Children)
                FindTreeViewNodeFromContainerBounds(child, point, ref bestNode);
        }

        /// <summary>
        /// The argument is written as the text of a temp file, so it must hold SVG markup. The file
        /// is then loaded into a new SvgImageSource.
        /// </summary>
        public async Task<SvgImageSource?> LoadSvgIntoImageAsync(string svgFilePath)
        {
            // Crea lo stream dalla stringa SVG
            StorageFolder localFolder = ApplicationData.Current.LocalFolder;
            // The fixed name with ReplaceExisting means each call overwrites the previous temp
            // SVG.
            StorageFile tempFile = await localFolder.CreateFileAsync("tmpSVG.svg", CreationCollisionOption.ReplaceExisting);
            await FileIO.WriteTextAsync(tempFile, svgFilePath);

            var source = new SvgImageSource();
            using (var stream = await tempFile.OpenAsync(FileAccessMode.ReadWrite))
            {
                await source.SetSourceAsync(stream);
            }
            return source;
        }

        /// <summary>
        /// Icons are cached by extension, or by the whole name when there is no extension. For
        /// example, "a.pdf" and "b.pdf" share the ".pdf" entry and load the icon once.
        /// </summary>
        private BitmapImage GetCachedFileIcon(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            var cacheKey = string.IsNullOrEmpty(extension) ? fileName : extension;

            if (!fileIconCache.TryGetValue(cacheKey, out var icon))
            {
                icon = FileUtils.GetFileIcon(string.IsNullOrEmpty(extension) ? fileName : extension, FileUtils.mIconSize.mLarge);
                fileIconCache[cacheKey] = icon;
            }

            return icon;
        }

        /// <summary>
        /// Same keying as the icon cache: the extension, or the full name when the name has none.
        /// </summary>
        private string GetCachedFileType(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            var cacheKey = string.IsNullOrEmpty(extension) ? fileName : extension;

            if (!fileTypeCache.TryGetValue(cacheKey, out var fileType))
            {
                fileType = FileUtils.GetFiletype(string.IsNullOrEmpty(extension) ? fileName : extension);
                fileTypeCache[cacheKey] = fileType;
            }

            return fileType;
        }

        /// <summary>
        /// Converts '/' to the platform separator and trims separators at both ends. For example,
        /// "/docs/sub/" becomes "docs\sub" on Windows, and null or "" give "".
        /// </summary>
        private static string NormalizeArchiveFolderKey(string? path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            return path.Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
        }

        private static string NormalizeArchivePath(string? path)
        {
            return NormalizeArchiveFolderKey(path);
        }

        /// <summary>
        /// Prefers FileFullFileName and otherwise joins Filepath and Filename. Trailing separators
        /// are stripped so folder entries compare equal to their keys.
        /// </summary>
        private static string GetArchiveEntryPath(ArcEntry entry)
        {
            if (entry == null)
                return string.Empty;

            return NormalizeArchivePath(string.IsNullOrWhiteSpace(entry.FileFullFileName)
                ? Path.Combine(entry.Filepath ?? string.Empty, entry.Filename ?? string.Empty)
                : entry.FileFullFileName).TrimEnd('\\', '/');
        }

        /// <summary>
        /// Joins a parent and a child path unless the child is already rooted at that parent,
        /// compared case-insensitively.
        /// </summary>
        private static string CombineArchivePath(string? parentPath, string? childName)
        {
            var parent = NormalizeArchivePath(parentPath);
            var child = NormalizeArchivePath(childName);
            if (string.IsNullOrEmpty(parent))
                return child;
            if (string.IsNullOrEmpty(child))
                return parent;

            // For example, parent "a\b" with child "a\b\c.zip" returns the child unchanged, while
            // child "c.zip" becomes "a\b\c.zip".
            if (child.StartsWith(parent + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
                child.Equals(parent, StringComparison.OrdinalIgnoreCase))
            {
                return child;
            }

            return Path.Combine(parent, child);
        }

        /// <summary>
        /// Groups entries by normalized folder key and creates each list on first use. Duplicate
        /// entries are appended, not merged.
        /// </summary>
        private static void AddIndexedEntry<T>(Dictionary<string, List<T>> index, string? folderPath, T entry)
        {
            folderPath = NormalizeArchiveFolderKey(folderPath);
            if (!index.TryGetValue(folderPath, out var entries))
            {
                entries = new List<T>();
                index.Add(folderPath, entries);
            }

            entries.Add(entry);
        }

        /// <summary>
        /// Clearing the candidate set also refreshes the buttons that depend on it.
        /// </summary>
        private void ClearNestedArchiveState()
        {
            nestedArchiveEntryPaths.Clear();
            UpdateNestedArchiveIndicators();
        }

        /// <summary>
        /// Registers by file extension only (".zip", any case), without reading the entry's
        /// content.
        /// </summary>
        private void RegisterNestedArchiveCandidate(string entryPath)
        {
            var normalizedPath = NormalizeArchivePath(entryPath);
            if (IsNestedZipCandidate(normalizedPath))
                nestedArchiveEntryPaths.Add(normalizedPath);
        }

        private void RegisterNestedSqxCandidate(string entryPath)
        {
            var normalizedPath = NormalizeArchivePath(entryPath);
            if (FileUtils.IsSqxType(Path.GetExtension(normalizedPath)))
                nestedArchiveEntryPaths.Add(normalizedPath);
        }

        /// <summary>
        /// Registers only when the extension is ".zip" and the entry's first bytes carry a ZIP
        /// signature.
        /// </summary>
        private void RegisterNestedArchiveCandidate(string entryPath, Stream? entryStream)
        {
            var normalizedPath = NormalizeArchivePath(entryPath);
            if (string.IsNullOrWhiteSpace(normalizedPath))
                return;

            if (IsNestedZipCandidateStream(normalizedPath, entryStream))
                nestedArchiveEntryPaths.Add(normalizedPath);
        }

        private static bool IsNestedZipCandidate(string entryPath)
        {
            return !string.IsNullOrWhiteSpace(entryPath)
                   && string.Equals(Path.GetExtension(entryPath), ".zip", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Restores the stream position only for seekable streams. A non-seekable stream stays
        /// advanced by up to 512 bytes after the probe.
        /// </summary>
        private static bool IsNestedZipCandidateStream(string entryPath, Stream? stream)
        {
            if (!IsNestedZipCandidate(entryPath))
                return false;

            var originalPosition = 0L;
            var canSeek = stream?.CanSeek == true;
            if (canSeek)
                originalPosition = stream!.Position;

            var hasProbe = TryReadArchiveProbe(stream, out var probe, out var bytesRead);
            if (canSeek)
                stream!.Position = originalPosition;

            return hasProbe && IsZipSignature(probe, bytesRead);
        }

        /// <summary>
        /// Fills a 512-byte buffer, looping because a single Read may return fewer bytes. It
        /// returns false for a null, unreadable or empty stream, or when any read throws.
        /// </summary>
        private static bool TryReadArchiveProbe(Stream? stream, out byte[] probe, out int bytesRead)
        {
            probe = new byte[512];
            bytesRead = 0;
            if (stream == null || !stream.CanRead)
                return false;

            try
            {
                while (bytesRead < probe.Length)
                {
                    var read = stream.Read(probe, bytesRead, probe.Length - bytesRead);
                    if (read == 0)
                        break;

                    bytesRead += read;
                }

                return bytesRead > 0;
            }
            catch
            {
                bytesRead = 0;
                return false;
            }
        }

        /// <summary>
        /// The probe is read before the name check, so the stream is advanced even when the
        /// extension rules the entry out. Callers reuse the probe bytes when they copy the entry.
        /// </summary>
        private static bool IsArchiveCandidateStream(string entryPath, Stream? stream, out byte[] probe, out int bytesRead)
        {
            var hasProbe = TryReadArchiveProbe(stream, out probe, out bytesRead);
            return IsNestedZipCandidate(entryPath) && hasProbe && IsZipSignature(probe, bytesRead);
        }

        private static bool IsZipSignature(byte[] probe, int bytesRead)
        {
            // ZIP local file header, end of central directory (empty archive) and spanned archive marker.
            return HasSignature(probe, bytesRead, 0, 0x50, 0x4B, 0x03, 0x04)
                   || HasSignature(probe, bytesRead, 0, 0x50, 0x4B, 0x05, 0x06)
                   || HasSignature(probe, bytesRead, 0, 0x50, 0x4B, 0x07, 0x08);
        }

        /// <summary>
        /// Fails when fewer than offset + signature.Length bytes were read. For example, a 3-byte
        /// probe can never match a 4-byte signature.
        /// </summary>
        private static bool HasSignature(byte[] buffer, int bytesRead, int offset, params byte[] signature)
        {
            if (buffer == null || signature == null || bytesRead < offset + signature.Length)
                return false;

            for (var i = 0; i < signature.Length; i++)
            {
                if (buffer[offset + i] != signature[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setup button is updated only while a ZIP, 7-Zip or SQX archive is active. Otherwise
        /// it keeps its current visibility.
        /// </summary>
        private void UpdateNestedArchiveIndicators()
        {
            if (UsingZip || sevenZipFolderIndex.Count > 0 || IsActiveSqxArchive())
            {
                var hasSetupInZip = GetFindInArchiveEntries().Any(entry => !entry.IsDirectory && IsSetupPath(entry.Filename));
                btnInstallSetup.Visibility = hasSetupInZip ? Visibility.Visible : Visibility.Collapsed;
            }

            var visibility = HasNestedArchives ? Visibility.Visible : Visibility.Collapsed;
            btnShowNestedArchives.Visibility = visibility;
            // The main window's nested archive tools are refreshed only when its menu item exists.
            if (MainWindow.mMnuShowNestedArchives != null)
                mWindow?.RefreshNestedArchiveTools(this);
        }

        private async void btnShowNestedArchives_Click(object sender, RoutedEventArgs e)
        {
            await ShowNestedArchivesDialogAsync();
        }

        /// <summary>
        /// Shows any exception from the nested archive view as an error dialog, so the async void
        /// click handler does not let it escape.
        /// </summary>
        public async Task ShowNestedArchivesDialogAsync()
        {
            try
            {
                await ShowNestedArchives();
            }
            catch (Exception ex)
            {
                var errorDialog = new ContentDialog
                {
                    Title = StringUtils.GetResString("dlgMessageTitleError"),
                    Content = ex.Message,
                    CloseButtonText = StringUtils.GetResString("commonClose"),
                    XamlRoot = this.XamlRoot
                };
                await errorDialog.ShowAsync();
            }
        }

        /// <summary>
        /// Builds the display tree recursively, with every level expanded so the whole nesting is
        /// visible at once.
        /// </summary>
        private TreeViewNode CreateNestedArchiveTreeNode(NestedArchiveInfo archiveInfo)
        {
            var node = new TreeViewNode
            {
                Content = CreateNestedArchiveNodeContent(archiveInfo.EntryPath, archiveInfo.DisplayText),
                IsExpanded = true
            };

            foreach (var child in archiveInfo.Children)
                node.Children.Add(CreateNestedArchiveTreeNode(child));

            return node;
        }

        /// <summary>
        /// Parses the item template at runtime. Its bindings read Content.ToolTip,
        /// Content.IconSource and Content.DisplayText, the members set by
        /// CreateNestedArchiveNodeContent.
        /// </summary>
        private static DataTemplate CreateNestedArchiveTreeViewTemplate()
        {
            var xaml = "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                       "  <Grid ColumnSpacing=\"6\" ToolTipService.ToolTip=\"{Binding Content.ToolTip}\">" +
                       "    <Grid.ColumnDefinitions>" +
                       "      <ColumnDefinition Width=\"Auto\" />" +
                       "      <ColumnDefinition Width=\"*\" />" +
                       "    </Grid.ColumnDefinitions>" +
                       "    <Image Grid.Column=\"0\" Source=\"{Binding Content.IconSource}\" Width=\"24\" Height=\"24\" VerticalAlignment=\"Center\" />" +
                       "    <TextBlock Grid.Column=\"1\" Text=\"{Binding Content.DisplayText}\" VerticalAlignment=\"Center\" TextWrapping=\"NoWrap\" />" +
                       "  </Grid>" +
                       "</DataTemplate>";

            return (DataTemplate)Microsoft.UI.Xaml.Markup.XamlReader.Load(xaml);
        }

        /// <summary>
        /// Falls back to the file name when no display text is given. The icon comes from the
        /// shared extension cache.
        /// </summary>
        private NestedArchiveNodeContent CreateNestedArchiveNodeContent(string archivePath, string? displayText = null)
        {
            return new NestedArchiveNodeContent
            {
                DisplayText = displayText ?? Path.GetFileName(archivePath),
                ToolTip = ToArchiveSlashPath(archivePath),
                IconSource = GetCachedFileIcon(archivePath)
            };
        }

        /// <summary>
        /// Recursion entry point: picks a scanner by extension and stops at depth 6. Starting at 0,
        /// that allows at most six levels of archives to be opened.
        /// </summary>
        private void PopulateNestedArchiveChildren(NestedArchiveInfo? parent, string archivePath, int depth)
        {
            // A missing file also ends the branch, since each level works on a real file on disk.
            if (parent == null || string.IsNullOrWhiteSpace(archivePath) || depth >= 6 || !File.Exists(archivePath))
                return;

            try
            {
                if (IsNestedZipCandidate(archivePath))
                    PopulateNestedZipChildren(parent, archivePath, depth);
                else if (FileUtils.IsSqxType(Path.GetExtension(archivePath)))
                    PopulateNestedSqxChildren(parent, archivePath, depth);
            }
            catch
            {
                parent.ScanFailed = true;
            }
        }

        /// <summary>
        /// Copies each ZIP-signed entry to its own temp file and scans that file one level deeper.
        /// </summary>
        private void PopulateNestedZipChildren(NestedArchiveInfo parent, string archivePath, int depth)
        {
            using var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(archivePath);
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry? zipEntry in zipFile)
            {
                if (zipEntry is null || zipEntry.IsDirectory || string.IsNullOrWhiteSpace(zipEntry.Name))
                    continue;

                using var entryStream = zipFile.GetInputStream(zipEntry);
                if (!IsArchiveCandidateStream(zipEntry.Name, entryStream, out var probeBuffer, out var probeBytesRead))
                    continue;

                var child = new NestedArchiveInfo(zipEntry.Name);
                parent.Children.Add(child);
                var tempPath = CreateNestedScanTempPath(zipEntry.Name);
                using var fileStream = File.Create(tempPath);
                // The probe already consumed the first bytes of the entry stream, so they are
                // written first and the rest is copied after them.
                if (probeBytesRead > 0)
                    fileStream.Write(probeBuffer, 0, probeBytesRead);
                entryStream.CopyTo(fileStream);
                // Closed before recursing because File.Create opens the file without sharing, so
                // the nested open would otherwise fail.
                fileStream.Close();
                PopulateNestedArchiveChildren(child, tempPath, depth + 1);
            }
        }

        /// <summary>
        /// Extracts the whole SQX archive into a fresh unique folder, passing szpsw, then lists its
        /// entries to find nested SQX files on disk.
        /// </summary>
        private void PopulateNestedSqxChildren(NestedArchiveInfo parent, string archivePath, int depth)
        {
            var sqxExtractionRoot = Path.Combine(FileUtils.GetZGTempFolder(), "nested-archives", Guid.NewGuid().ToString("N"));
            SqxExtractor.ExtractArchive(archivePath, sqxExtractionRoot, szpsw);

            using var entries = SqxArchive.OpenForListing(archivePath);
            if (entries == null)
                return;

            foreach (var entry in entries.ReadEntries())
            {
                var entryPath = NormalizeArchivePath(entry.Name);
                if (string.IsNullOrWhiteSpace(entryPath) || !FileUtils.IsSqxType(Path.GetExtension(entryPath)))
                    continue;

                var tempPath = Path.Combine(sqxExtractionRoot, entryPath.Replace('/', Path.DirectorySeparatorChar));
                // Entries that produced no extracted file are skipped instead of failing the scan.
                if (!File.Exists(tempPath))
                    continue;

                var child = new NestedArchiveInfo(entryPath);
                parent.Children.Add(child);
                PopulateNestedArchiveChildren(child, tempPath, depth + 1);
            }
        }

        /// <summary>
        /// The 7-Zip entry is extracted to disk first and then checked for a ZIP signature there,
        /// rather than probing a stream.
        /// </summary>
        private void PopulateNestedSevenZipChildren(NestedArchiveInfo parent, string archivePath, int depth)
        {
            // The native library path is set before the extractor is created.
            SevenZip.SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("PopulateNestedSevenZipChildren"));
            using var archive = new SevenZip.SevenZipExtractor(archivePath);
            foreach (var entry in archive.ArchiveFileData)
            {
                var entryPath = GetSevenZipEntryDisplayPath(entry);
                if (entry.IsDirectory || !IsNestedZipCandidate(entryPath))
                    continue;

                var tempPath = CreateNestedScanTempPath(entryPath);
                using var fileStream = File.Create(tempPath);
                archive.ExtractFile(entry.FileName, fileStream);
                fileStream.Close();

                using var extractedStream = File.OpenRead(tempPath);
                if (!IsNestedZipCandidateStream(entryPath, extractedStream))
                    continue;

                var child = new NestedArchiveInfo(entryPath);
                parent.Children.Add(child);
                PopulateNestedArchiveChildren(child, tempPath, depth + 1);
            }
        }

        /// <summary>
        /// Follows the same probe, copy and recurse steps as the ZIP scanner, using CAB entry
        /// streams.
        /// </summary>
        private void PopulateNestedCabChildren(NestedArchiveInfo parent, string archivePath, int depth)
        {
            var cabInfo = new Microsoft.Deployment.Compression.Cab.CabInfo(archivePath);
            var files = cabInfo.GetFiles();
            foreach (var entry in files)
            {
                var entryPath = GetCabEntryArchivePath(entry);
                if (string.IsNullOrWhiteSpace(entryPath))
                    continue;

                using var entryStream = entry.OpenRead();
                if (!IsArchiveCandidateStream(entryPath, entryStream, out var probeBuffer, out var probeBytesRead))
                    continue;

                var child = new NestedArchiveInfo(entryPath);
                parent.Children.Add(child);
                var tempPath = CreateNestedScanTempPath(entryPath);
                using var fileStream = File.Create(tempPath);
                if (probeBytesRead > 0)
                    fileStream.Write(probeBuffer, 0, probeBytesRead);
                entryStream.CopyTo(fileStream);
                fileStream.Close();
                PopulateNestedArchiveChildren(child, tempPath, depth + 1);
            }
        }

        /// <summary>
        /// Follows the same probe, copy and recurse steps for TAR entries. It returns quietly when
        /// OpenTarArchive yields null.
        /// </summary>
        private void PopulateNestedTarChildren(NestedArchiveInfo parent, string archivePath, int depth)
        {
            using var archive = OpenTarArchive(archivePath);
            if (archive == null)
                return;

            foreach (var entry in archive.Entries)
            {
                if (entry == null || entry.IsDirectory || string.IsNullOrWhiteSpace(entry.Key))
                    continue;

                using var entryStream = entry.OpenEntryStream();
                if (!IsArchiveCandidateStream(entry.Key, entryStream, out var probeBuffer, out var probeBytesRead))
                    continue;

                var child = new NestedArchiveInfo(entry.Key);
                parent.Children.Add(child);
                var tempPath = CreateNestedScanTempPath(entry.Key);
                using var fileStream = File.Create(tempPath);
                if (probeBytesRead > 0)
                    fileStream.Write(probeBuffer, 0, probeBytesRead);
                entryStream.CopyTo(fileStream);
                fileStream.Close();
                PopulateNestedArchiveChildren(child, tempPath, depth + 1);
            }
        }

        /// <summary>
        /// Each call makes its own GUID-named folder and file, so entries with the same name never
        /// collide. The original extension is kept because PopulateNestedArchiveChildren chooses a
        /// scanner by extension.
        /// </summary>
        private static string CreateNestedScanTempPath(string entryName)
        {
            var extension = Path.GetExtension(entryName);
            var scanDir = Path.Combine(FileUtils.GetZGTempFolder(), "nested-archives", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(scanDir);
            return Path.Combine(scanDir, Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// Sorts folders before files (true sorts first when descending), then by Filename. Lists
        /// of 0 or 1 entries are used as they are, without a copy.
        /// </summary>
        private void SetArchiveFolderItemsSource(List<ArcEntry> entries)
        {
            var orderedEntries = entries.Count > 1
                ? entries.OrderByDescending(entry => entry.IsDirectory).ThenBy(entry => entry.Filename).ToList()
                : entries;
            ApplySuspiciousFileMarkers(orderedEntries);
            lv1.ItemsSource = orderedEntries;
            // Markers are applied before the list reaches lv1, and prefetching runs on the same
            // ordered list.
            PrefetchLargeDragEntries(orderedEntries);
        }

        /// <summary>
        /// Uses the normalized key, so "a/b/" and "a\b" hit the same cached listing. Markers are
        /// applied again on every show.
        /// </summary>
        private bool TryShowCachedArchiveFolder(string path)
        {
            if (!archiveFolderViewCache.TryGetValue(NormalizeArchiveFolderKey(path), out var entries))
                return false;

            ApplySuspiciousFileMarkers(entries);
            lv1.ItemsSource = entries;
            PrefetchLargeDragEntries(entries);
            return true;
        }

        /// <summary>
        /// Stores a pre-sorted copy so TryShowCachedArchiveFolder can show it without sorting
        /// again.
        /// </summary>
        private void CacheArchiveFolder(string path, List<ArcEntry> entries)
        {
            archiveFolderViewCache[NormalizeArchiveFolderKey(path)] = entries.Count > 1
                ? entries.OrderByDescending(entry => entry.IsDirectory).ThenBy(entry => entry.Filename).ToList()
                : entries;
            ApplySuspiciousFileMarkers(archiveFolderViewCache[NormalizeArchiveFolderKey(path)]);
        }

        /// <summary>
        /// The service is created on first use. Reload runs on every call, so markers follow the
        /// current prefs.
        /// </summary>
        private void ApplySuspiciousFileMarkers(IEnumerable<ArcEntry> entries)
        {
            suspiciousMarkerService ??= new SuspiciousFileMarkerService(prefs);
            suspiciousMarkerService.Reload();
            suspiciousMarkerService.Apply(entries);
        }

        /// <summary>
        /// Rebuilds the folder index from scratch, with files only, grouped by their directory.
        /// </summary>
        private void BuildZipFolderIndex(ICSharpCode.SharpZipLib.Zip.ZipFile zipFile)
        {
            zipFolderIndex.Clear();
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry? entry in zipFile)
            {
                if (entry == null || entry.IsDirectory)
                    continue;

                var normalized = entry.Name.Replace('/', Path.DirectorySeparatorChar);
                // Names ending in a separator have an empty file name and are skipped.
                if (Path.GetFileName(normalized) == string.Empty)
                    continue;

                // For example, "docs/a/readme.txt" is filed under "docs\a", while a root file gets
                // the key "".
                AddIndexedEntry(zipFolderIndex, Path.GetDirectoryName(normalized), entry);
            }
        }
    }
}
