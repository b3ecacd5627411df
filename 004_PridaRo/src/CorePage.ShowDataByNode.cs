/*
 * Shows the contents of one archive folder in the list view lv1 when a tree node is chosen, and
 * updates the breadcrumb and, in most paths, its history. ShowDataByNode turns the node into a
 * folder path and adds a row for each direct child node: disc images at the WIM root, folders
 * elsewhere. It then appends that folder's files through a branch chosen by archive kind: WIM,
 * virtual disk, disc image, SQX, Zip, Cab, Tar, and 7-Zip for anything that matches none of these.
 * Zip, Cab, Tar and 7-Zip first try a per-folder view cache, then a prebuilt folder index, and
 * only then read the archive itself, while GetZipEntries and GetWimFiles turn raw entries into
 * ArcEntry rows. The tree view is disabled while this runs and is enabled again before each
 * return.
 */
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Microsoft.Windows.Storage.Pickers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security;
using Vanara.PInvoke;
using PridaRo.Models;
using PridaRo.Dialogs;
using PridaRo.Utils;
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.System;
using Windows.UI.Text;
using Windows.UI.ViewManagement;
using Windows.ApplicationModel.DataTransfer;
using DiscUtils;
using DiscUtils.HfsPlus;
using DiscUtils.Iso9660;
using DiscUtils.Setup;
using DiscUtils.Udf;
using DiscUtils.Wim;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.Sqlite;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Newtonsoft.Json;
using SevenZip;
using SharpCompress.Archives;
using SharpCompress.Archives.Rar;
using SharpCompress.Common;
using SharpCompress.Writers;
using System;
using System.Data.Common;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Uri = System.Uri;
using WinIcon = System.Drawing.Icon;

#pragma warning disable CS8618

namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Builds the list for cNode's folder. The folder path is built in two forms: PathFilter,
        /// the node path with the platform separator, and cPath, the key used for lookups, which
        /// differs from PathFilter only in WIM mode.
        /// </summary>
        private async Task ShowDataByNode(TreeViewNode? cNode, bool IsObfuscated = false)
        {
            // Fallback to rootNode
            if (cNode == null)
            {
                // If rootNode is also null, cNode stays null, and the branch below that picks
                // tv1's first root node handles that case.
                cNode = rootNode;
            }

            // Disable tree view...
            tv1.IsEnabled = false;

            // Clear listview...
            lv1.ItemsSource = null;

            // Iinitialize dialog...
            DoShowLoadingDialog = false;
            // The empty string stands for the archive root in every lookup below, so cPath stays
            // empty when no node resolves.
            string? cPath = string.Empty;


            if (cNode != null)
            {
                // Is root...
                if (cNode == rootNode)
                {
                    // Set on;y if has children...
                    rootNode.IsExpanded = rootNode.HasChildren;

                    // The root node has no path, so the filter, lookup key and breadcrumb are all
                    // reset to the empty root path.
                    string s = PathFilter = cPath = string.Empty;
                    SetBreadCrumb(cPath);
                }
                else
                {
                    // Set expanded state...
                    cNode.IsExpanded = cNode.HasChildren;

                    // GetNodePath yields a '/'-separated path, and it is switched to the platform
                    // separator so it can be compared with Path.GetDirectoryName results below.
                    string? j = GetNodePath(cNode).Replace('/', Path.DirectorySeparatorChar);

                    PathFilter = j;
                    // Cannot convert drive letter in "PathFilter" :(
                    if (IsWimMode)
                    {
                        // In WIM mode the first segment of the node path is the image's display
                        // name, while the WIM reader needs the image number, so that segment is
                        // looked up in dicWimImages.
                        string? tpath = PathFilter.Split(Path.DirectorySeparatorChar)[0];
                        int imgIndex = FindKeyByValue(dicWimImages, tpath);

                        // Swaps the display name for the number and keeps the rest of the path.
                        // With dicWimImages {1: "ImageA"}, PathFilter "ImageA\Windows" gives tpath
                        // "ImageA", imgIndex 1 and cPath "1\Windows". An unknown name gives -1.
                        cPath = imgIndex + PathFilter.Substring(tpath.Length);
                    }
                    else
                        cPath = PathFilter;

                    // Add to breadcrumbs...
                    SetBreadCrumb(cPath);
                }
            }

            // Rows collected here are shared by all branches below: child folder or disc rows come
            // first, then file rows from the chosen archive reader.
            var entries = new List<ArcEntry>();


            // Disc chooser...
            if (cNode != null && cNode == rootNode && IsWimMode)
            {
                string description = StringUtils.GetResString("txtDiscTemplateDescription/Text");
                // Only direct children, Depth + 1, become rows, so deeper descendants of the root
                // are not listed.
                foreach (var zNode in cNode.Children.Where(zNode => zNode.Depth == cNode.Depth + 1))
                {
                    BitmapImage discIcon = new();
                    ShellUtils.GetFolderIconStream(FileUtils.GetZGTempFolder());

                    discIcon.UriSource = new Uri("ms-appx:///Assets/png/disc-32.png");

                    // Disc rows carry attribute "N", are marked as directories, and use the
                    // current time because an image has no timestamp of its own here.
                    var l = new ArcEntry(discIcon, zNode.Content.ToString()!, string.Empty, 0, string.Empty, 0, string.Empty, 0, String.Empty, DateTime.Now, string.Empty, "N", description, true, false, "Empty", false, "", "", "", "", 1.0f);
                    entries.Add(l);
                }
            }
            else if (cNode == null && tv1.RootNodes.Count > 0)
            {
                // Reached only when both cNode and rootNode are null. The first tree root is
                // picked, but no child rows are added in this call.
                cNode = tv1.RootNodes[0];
            }
            else if (cNode != null && cNode.HasChildren)
            {
                // Each direct child node becomes a folder row with attribute "D" and the shared
                // folder icon.
                string description = StringUtils.GetResString("txtFolderTemplateDescription/Text");
                foreach (var zNode in cNode.Children.Where(zNode => zNode.Depth == cNode.Depth + 1))
                {
                    string? vPath = CombineArchivePath(cPath, zNode.Content?.ToString());
                    // The combined vPath is stored as the row's full path, so a folder row can
                    // later be mapped back to its location in the archive.
                    var l = new ArcEntry(folderIcon, zNode.Content.ToString()!, string.Empty, 0, string.Empty, 0, string.Empty, 0, String.Empty, DateTime.Now, string.Empty, "D", description, true, false, "Empty", false, "", "", vPath, "", 1.0f);
                    entries.Add(l);
                }
            }

            #region "WIM Archives" Parse...
            // WIM Archives...
            if (FileUtils.IsWimType(Path.GetExtension(ActiveFile.Path)))
            {
                // The WIM check uses the file extension, not IsWimMode. GetWimFiles appends files
                // and also sets lv1.ItemsSource itself.
                await GetWimFiles(cPath, entries);
            }
            #endregion

            #region "Virtual Disk Archives" Parse...
            else if (FileUtils.IsVirtualDiskType(ActiveFile.Path))
            {
                // Virtual disks receive the same rows list and the lookup path.
                GetVdFiles(null, entries, cPath);
            }
            #endregion

            #region "Disc image" Parse...
            else if (UsingIso)
            {
                // Disc images fill the rows asynchronously and then bind them through
                // SetArchiveFolderItemsSource.
                await LoadDiscImageFolderEntriesAsync(cPath, entries);
                SetArchiveFolderItemsSource(entries);
            }
            #endregion


            #region "SQX" Parse...
            else if (FileUtils.IsSqxType(Path.GetExtension(ActiveFile?.Path ?? string.Empty)))
            {
                // SQX entries are already in memory in ArcEntries, so the folder is chosen by
                // comparing each entry's normalized Filepath to the normalized cPath, ignoring
                // case.
                var folderKey = NormalizeArchiveFolderKey(cPath);
                entries.AddRange(
                    ArcEntries.Where(entry =>
                        NormalizeArchiveFolderKey(entry.Filepath)
                            .Equals(folderKey, StringComparison.OrdinalIgnoreCase)));
                SetArchiveFolderItemsSource(entries);
            }
            #endregion

            #region "Zip Archives" Parse...
            else if (UsingZip)
            {
                if (!IsObfuscationActive && TryShowCachedArchiveFolder(cPath))
                {
                    tv1.IsEnabled = true;
                    if (!breadcrumbHistoryNavigationInProgress)
                        RegisterBreadcrumbHistory(PathFilter);
                    return;
                }

                // An index maps a normalized folder key to that folder's zip entries. A folder
                // absent from the index still gets an empty cache slot, so the next visit takes
                // the cache path.
                if (!IsObfuscationActive && zipFolderIndex.Count > 0)
                {
                    if (zipFolderIndex.TryGetValue(NormalizeArchiveFolderKey(cPath), out var indexedEntries))
                        await GetZipEntries(indexedEntries, entries);

                    CacheArchiveFolder(cPath, entries);
                    // Binds the cached collection rather than the local list, so the view and the
                    // cache hold the same object.
                    lv1.ItemsSource = archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)];
                    PrefetchLargeDragEntries(archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)]);
                }
                else
                {
                    // No index exists here, so the whole zip is opened and filtered. The ZipFile
                    // is disposed after GetZipEntries has read from it.
                    using (ZipFile zFile = new ZipFile(ActiveFile.Path))
                    {
                        // Get machine-readable file...
                        var zItems = new List<ZipEntry>();

                        // Obfuscation...
                        if ((IsObfuscationActive) && (mDeobfuscationList != null) && (cPath != string.Empty))
                        {
                            var dKeys = FileUtils.IniRetrieveKeyByValue(DeObFile, cPath, true);
                            foreach (var entry in dKeys)
                                zItems.Add(zFile.GetEntry(entry.Replace('\\', '/')));
                        }
                        else
                        {
                            // Keeps only file entries whose parent directory, normalized, equals
                            // the current folder key. For key "docs", "docs/a.txt" passes, while
                            // "docs/sub/b.txt" and the root file "c.txt" do not.
                            var folderKey = NormalizeArchiveFolderKey(cPath);
                            zItems = zFile.Cast<ZipEntry>()
                                .Where(entry => !entry.IsDirectory)
                                .Where(entry => NormalizeArchiveFolderKey(Path.GetDirectoryName(entry.Name.Replace('/', Path.DirectorySeparatorChar)))
                                    .Equals(folderKey, StringComparison.OrdinalIgnoreCase))
                                .Where(entry => Path.GetFileName(entry.Name) != string.Empty)
                                .ToList();
                        }

                        await GetZipEntries(zItems, entries);
                        SetArchiveFolderItemsSource(entries);
                    }
                }
            }
            #endregion
            else

            #region "Cab Archives" Parse...
            // Cab Archives...
            if (UsingCab)
            {
                if (TryShowCachedArchiveFolder(cPath))
                {
                    tv1.IsEnabled = true;
                    if (!breadcrumbHistoryNavigationInProgress)
                        RegisterBreadcrumbHistory(PathFilter);
                    return;
                }

                // As with Zip, a folder missing from the index is still cached, empty of files, so
                // later visits hit the cache.
                if (cabFolderIndex.Count > 0)
                {
                    if (cabFolderIndex.TryGetValue(NormalizeArchiveFolderKey(cPath), out var indexedEntries))
                        await GetCabEntries(indexedEntries, entries);

                    CacheArchiveFolder(cPath, entries);
                    lv1.ItemsSource = archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)];
                    PrefetchLargeDragEntries(archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)]);
                }
                else
                {
                    // Without an index, every file in the cabinet is listed, and the ones whose
                    // parent folder matches the key are kept. GetCabEntryArchivePath supplies the
                    // in-archive path that is compared.
                    var cabInfo = new CabInfo(ActiveFile.Path);
                    var folderKey = NormalizeArchiveFolderKey(cPath);
                    var folders = cabInfo.GetFiles()
                        .Where(entry => NormalizeArchiveFolderKey(Path.GetDirectoryName(GetCabEntryArchivePath(entry)))
                            .Equals(folderKey, StringComparison.OrdinalIgnoreCase))
                        .Where(entry => Path.GetFileName(GetCabEntryArchivePath(entry)) != string.Empty)
                        .ToList();

                    await GetCabEntries(folders, entries);
                    SetArchiveFolderItemsSource(entries);
                }
            }
            #endregion

            #region "Tar Archives" Parse...
            else if (UsingTar)
            {
                // A cache hit returns early and does the tail work of enabling the tree and
                // recording history itself.
                if (TryShowCachedArchiveFolder(cPath))
                {
                    tv1.IsEnabled = true;
                    if (!breadcrumbHistoryNavigationInProgress)
                        RegisterBreadcrumbHistory(PathFilter);
                    return;
                }

                // Tar relies only on its index. Indexed entries are already ArcEntry rows and are
                // added without conversion, and if the key is absent only the child folder rows
                // are shown and cached.
                if (tarFolderIndex.TryGetValue(NormalizeArchiveFolderKey(cPath), out var indexedEntries))
                    entries.AddRange(indexedEntries);

                CacheArchiveFolder(cPath, entries);
                lv1.ItemsSource = archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)];
                PrefetchLargeDragEntries(archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)]);
            }
            #endregion
            else

            #region "7-Zip Archives" Parse...
            {
                // 7-Zip is the fallback for every archive kind not matched above, and it starts
                // with the same cache check.
                if (TryShowCachedArchiveFolder(cPath))
                {
                    tv1.IsEnabled = true;
                    if (!breadcrumbHistoryNavigationInProgress)
                        RegisterBreadcrumbHistory(PathFilter);
                    return;
                }

                // The index path converts indexed 7-Zip entries, caches them and binds the cached
                // collection, as the Zip and Cab branches do.
                if (sevenZipFolderIndex.Count > 0)
                {
                    if (sevenZipFolderIndex.TryGetValue(NormalizeArchiveFolderKey(cPath), out var indexedEntries))
                        await GetSevenZipEntries(indexedEntries, entries);

                    CacheArchiveFolder(cPath, entries);
                    lv1.ItemsSource = archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)];
                    PrefetchLargeDragEntries(archiveFolderViewCache[NormalizeArchiveFolderKey(cPath)]);
                }
                else if (cPath == string.Empty)
                {
                    // At the root with no index, the native 7-Zip library path is set before the
                    // extractor is created, and the archive is read directly.
                    SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));
                    using (SevenZipExtractor zFile = new SevenZipExtractor(ActiveFile.Path, szpsw))
                    {
                        // Root files are the non-directory entries whose directory part is empty.
                        // For example, "a.txt" gives "" and passes, while "dir/a.txt" does not.
                        var lFolders = from entry in zFile.ArchiveFileData
                            where !entry.IsDirectory
                            where Path.GetDirectoryName(entry.FileName) == ""
                            select entry;

                        foreach (var file in lFolders)
                        {
                            var filePath = GetSevenZipEntryDisplayPath(file);
                            double fileratio = FileUtils.GetRatio(file.PackedSize, file.Size);
                            var icon = GetCachedFileIcon(filePath);

                            float iconOpacity = 1.0f;
                            string fileAttr = FileUtils.ZipFileAttrsToString((int)file.Attributes, 0);

                            // Any attribute string containing "H", compared ignoring case, marks
                            // the entry as hidden, and its icon is drawn at half opacity.
                            if (fileAttr.Contains("H", StringComparison.CurrentCultureIgnoreCase))
                                iconOpacity = 0.5f;

                            // This is a root folder...
                            var l = new ArcEntry(
                                                    icon,
                                                    Path.GetFileName(filePath),
                                                    Path.GetDirectoryName(filePath),
                                                    FileUtils.UlongToLong(file.PackedSize),
                                                    FileUtils.FormatSize(FileUtils.UlongToLong(file.PackedSize), sSuffixes, pSuffixes),
                                                    FileUtils.UlongToLong(file.Size),
                                                    FileUtils.FormatSize(FileUtils.UlongToLong(file.Size), sSuffixes, pSuffixes),
                                                    fileratio,
                                                    fileratio.ToString() + "%",
                                                    file.LastWriteTime,
                                                    file.LastWriteTime.ToString(),
                                                    fileAttr,
                                                    GetCachedFileType(filePath),
                                                    file.IsDirectory,
                                                    file.Encrypted,
                                                    file.Method,
                                                    !string.IsNullOrEmpty(file.Comment),
                                                    file.Comment,
                                                    file.Crc.ToString("X8"),
                                                    filePath,
                                                    string.Empty,
                                                    iconOpacity
                                               );
                            entries.Add(l);
                        } // foreach...
                        // This branch binds the local list without caching it, and its return
                        // skips the breadcrumb history step at the end of the method.
                        lv1.ItemsSource = entries;
                        PrefetchLargeDragEntries(entries);
                        tv1.IsEnabled = true;
                    }
                    return;
                }
                else
                {
                    SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("ShowDataByNode 2"));
                    using (SevenZipExtractor zFile = new SevenZipExtractor(ActiveFile.Path, szpsw))
                    {
                        // Keeps entries directly inside cPath. With cPath "docs", "docs\a.txt"
                        // passes, while "docs\sub\b.txt" has a further separator and "docs\" has
                        // an empty remainder, so both fail. This query has no IsDirectory test, so
                        // a directory entry directly under cPath also passes.
                        var lFiles = 
                     from entry in zFile.ArchiveFileData
                     where entry.FileName.Replace('/', Path.DirectorySeparatorChar).StartsWith(cPath + Path.DirectorySeparatorChar) // path starts with base
                        && entry.FileName.Replace('/', Path.DirectorySeparatorChar).Substring(cPath.Length + 1) is string x && x.Length > 0 && !x.Contains(Path.DirectorySeparatorChar) // no deeper separators
                     where Path.GetFileName(entry.FileName) != string.Empty
                     select entry;

                        int fc = lFiles.Count();
                        foreach (var file in lFiles)
                        {
                            string? j = file.FileName;

                            double fileratio = FileUtils.GetRatio(file.PackedSize, file.Size);
                            // Assign opacity to file...
                            var icon = GetCachedFileIcon(j);

                            float iconOpacity = 1.0f;
                            string fileAttr = FileUtils.ZipFileAttrsToString((int)file.Attributes, 0);

                            if (fileAttr.Contains("H", StringComparison.CurrentCultureIgnoreCase))
                                iconOpacity = 0.5f;

                            // Fields match the root branch, except that the full path is the raw
                            // entry name as stored in the archive.
                            var l = new ArcEntry(
                                                    icon,
                                                    Path.GetFileName(j),
                                                    Path.GetDirectoryName(j),
                                                    FileUtils.UlongToLong(file.PackedSize),
                                                    FileUtils.FormatSize(FileUtils.UlongToLong(file.PackedSize), sSuffixes, pSuffixes),
                                                    FileUtils.UlongToLong(file.Size),
                                                    FileUtils.FormatSize(FileUtils.UlongToLong(file.Size), sSuffixes, pSuffixes),
                                                    fileratio,
                                                    string.Format("{0}%", fileratio),
                                                    file.LastWriteTime,
                                                    file.LastWriteTime.ToString(),
                                                    fileAttr,
                                                    GetCachedFileType(j),
                                                    file.IsDirectory,
                                                    file.Encrypted,
                                                    file.Method,
                                                    !string.IsNullOrEmpty(file.Comment),
                                                    file.Comment,
                                                    file.Crc.ToString("X8"),
                                                    j,
                                                    string.Empty,
                                                    iconOpacity
                                               );

                            entries.Add(l);
                        } // foreach...


                        // This branch is also bound uncached and then falls through to the shared
                        // history and re-enable step.
                        lv1.ItemsSource = entries;
                        PrefetchLargeDragEntries(entries);
                    }
                }
            }
            #endregion

            // History is skipped while a back or forward breadcrumb move is in progress, so
            // navigating the history does not add new entries to it.
            if (!breadcrumbHistoryNavigationInProgress)
                RegisterBreadcrumbHistory(PathFilter);

            tv1.IsEnabled = true;
        }

        /// <summary>
        /// Reverse lookup by linear scan. It returns the key of the first matching value in
        /// enumeration order, or -1 when no value matches.
        /// </summary>
        static int FindKeyByValue(Dictionary<int, string> dictionary, string value)
        {
            foreach (var kvp in dictionary)
            {
                if (kvp.Value == value)
                {
                    return kvp.Key; // Return the first key found
                }
            }
            return -1; // Return -1 if the value is not found
        }

        /// <summary>
        /// Sets PathFilter and the expanded state for a node without loading any rows. Unlike
        /// ShowDataByNode, it recognises the root by Depth 0 rather than by comparing with
        /// rootNode.
        /// </summary>
        private async void ApplyNodePathFilter(TreeViewNode? cNode)
        {
            lv1.ItemsSource = null;
            string cPath = string.Empty;
            if (cNode != null)
            {
                // Is root...
                if (cNode.Depth == 0)
                {
                    // Set on;y if has children...
                    rootNode.IsExpanded = rootNode.HasChildren;

                    // For the root, the filter becomes the empty string.
                    PathFilter = cPath = string.Empty;
                }
                else
                {
                    // Set expanded state...
                    cNode.IsExpanded = cNode.HasChildren;

                    string? j = GetNodePath(cNode).Replace('/', Path.DirectorySeparatorChar);
                    // Ensures exactly one trailing separator, so "a\b" becomes "a\b\" and "a\b\"
                    // is left as it is. This differs from ShowDataByNode, which adds no separator.
                    if (!j.EndsWith(Path.DirectorySeparatorChar))
                        j = j + Path.DirectorySeparatorChar;

                    PathFilter = j;
                    cPath = PathFilter;
                }
            }
        }

        /// <summary>
        /// Appends the top-level files of one folder inside one WIM image to mEntries and binds
        /// mEntries to lv1. cPath must begin with the image number, for example
        /// "1\Windows\System32".
        /// </summary>
        private async Task GetWimFiles(string? cPath, List<ArcEntry> mEntries)
        {
            int ProceedLines = 0;

            // ShowDataByNode sets DoShowLoadingDialog to false before it calls this method, so the
            // progress calls here run only when another caller turns the dialog on.
            if (DoShowLoadingDialog)
                dWait.SetProgress(100, false);

            using (var WimStream = File.OpenRead(ActiveFile.Path))
            {
                WimFile wimfile = new WimFile(WimStream);

                // What we have selected...
                string rPath = cPath.Split(Path.DirectorySeparatorChar)[0];  // Very likely number...
                // An empty first segment means no image is selected, as at the WIM root, so no
                // files are read. The disc rows already in mEntries are still bound below.
                if (rPath != "")
                {
                    // The segment must parse as an integer, which the WIM-mode rewrite in
                    // ShowDataByNode ensures by placing the image index there.
                    var wimImage = wimfile.GetImage(int.Parse(rPath));

                    // "1\Windows\System32" gives rPath "1" and subPath "Windows\System32", and "1"
                    // alone gives an empty subPath, which is the image root.
                    var subPath = cPath.Substring(rPath.Length).TrimStart(Path.DirectorySeparatorChar);
                    // TopDirectoryOnly limits the listing to this folder's own files. Subfolders
                    // appear as rows only through child tree nodes.
                    var fSource = wimImage.GetFiles(subPath, "*", System.IO.SearchOption.TopDirectoryOnly).ToArray();
                    var totalLines = fSource.Length;
                    
                    var l = fSource.ToList();

                    foreach (var file in l)
                    {
                        // The leading backslash is trimmed before the icon lookup, so the icon is
                        // looked up by a relative name.
                        var icon = GetCachedFileIcon(file.TrimStart('\\'));

                        float iconOpacity = 1.0f;

                        wimImage.GetFileStandardInformation(file);
                        var fInfo = wimImage.GetFileInfo(file);
                        

                        var fileSize = fInfo.Length;
                        var fileAttr = FileUtils.FileAttrsToString(fInfo.Attributes);

                        // WIM rows have no packed size, ratio or CRC. The host OS column shows the
                        // file system's friendly name, and owner and group come from the file's
                        // security descriptor when there is one.
                        var l2 = new ArcEntry
                        {
                            Fileicon = icon,
                            Filename = Path.GetFileName(file),
                            Filepath = Path.GetDirectoryName(file),

                            FileOrigSize = fileSize,
                            FileOrigSizeFmt = FileUtils.FormatSize(fileSize, sSuffixes, pSuffixes),
                            FileDateTime = fInfo.LastWriteTime,
                            FileDateTimeFmt = fInfo.LastWriteTime.ToString(),
                            FileExtAttributes = fileAttr,
                            FileType = GetCachedFileType(file),
                            FileFullFileName = file,
                            FileHostOs = fInfo.FileSystem.FriendlyName,
                            IconOpacity = iconOpacity,
                            FileNtOwner = wimImage.GetSecurity(file)?.Owner?.Value,
                            FileNtGroup = wimImage.GetSecurity(file)?.Group?.Value
                        };

                        mEntries.Add(l2);

                        // Update Loading dialog...
                        ProceedLines++;

                        if (DoShowLoadingDialog)
                        {
                            // Progress is a rounded percentage of files done. 3 of 8 gives 37.5,
                            // which Math.Round turns into 38. Task.Delay(1) yields so that the
                            // dialog can repaint.
                            if (dWait != null)
                                dWait.UpdateValue(Math.Round((ProceedLines / (double)totalLines) * 100));
                            await Task.Delay(1);
                        }
                    }
                }
            }

            // Binds the list even when no image was selected, so the disc chooser rows are
            // displayed.
            lv1.ItemsSource = mEntries;

        }

        /// <summary>
        /// Converts zip entries into ArcEntry rows and appends them to mEntries. It does not bind
        /// the list view, so the caller does that.
        /// </summary>
        private async Task GetZipEntries(List<ZipEntry> zItems, List<ArcEntry> mEntries)
        {
            int ProceedLines = 0;
            var totalLines = zItems.Count;

            if (DoShowLoadingDialog)
                dWait.SetProgress(100, false);

            foreach (ZipEntry entry in zItems)
            {
                // Null entries, which GetEntry returns for names not present in the zip, are
                // skipped.
                if (entry != null)
                {
                    string j = entry.Name.Replace('/', Path.DirectorySeparatorChar);

                    if ((IsObfuscationActive) && (mDeobfuscationList != null))
                    {
                        // Set Obfuscated string...
                        mDeobfuscationList.TryGetValue(j, out j);
                    }


                    var exFILENAME = Path.GetFileName(j);
                    // Entries with an empty file name, such as directory markers ending in a
                    // separator, produce no row and do not count toward progress.
                    if (!String.IsNullOrEmpty(exFILENAME))
                    {
                        var exCFILESIZE = entry.CompressedSize;
                        var exUFILESIZE = entry.Size;
                        double exFILERATIO = FileUtils.GetRatio(entry.CompressedSize, entry.Size);

                        var icon = GetCachedFileIcon(j);

                        float iconOpacity = 1.0f;
                        string exFILEHOSTOS = FileUtils.FileGetHostSystem(entry.HostSystem);
                        string exFILEATTR = FileUtils.ZipFileAttrsToString(entry.ExternalFileAttributes, entry.HostSystem);

                        // The attribute string depends on the entry's host system, and an "H" in
                        // it dims the icon to 0.5.
                        if (exFILEATTR.Contains("H", StringComparison.CurrentCultureIgnoreCase))
                            iconOpacity = 0.5f;

                        var l = new ArcEntry(
                                                icon,
                                                exFILENAME,
                                                Path.GetDirectoryName(j),
                                                exCFILESIZE,
                                                FileUtils.FormatSize(exCFILESIZE, sSuffixes, pSuffixes),
                                                exUFILESIZE,
                                                FileUtils.FormatSize(exUFILESIZE, sSuffixes, pSuffixes),
                                                exFILERATIO,
                                                exFILERATIO.ToString() + "%",
                                                entry.DateTime,
                                                entry.DateTime.ToString(),
                                                exFILEATTR,
                                                GetCachedFileType(j),
                                                false,
                                                entry.IsCrypted,
                                                entry.CompressionMethod.ToString(),
                                                !string.IsNullOrEmpty(entry.Comment),
                                                entry.Comment,
                                                entry.Crc.ToString("X8"),
                                                j,
                                                exFILEHOSTOS,
                                                iconOpacity
                                           );

                        mEntries.Add(l);

                        // Update Loading dialog...
                        ProceedLines++;

                        // Progress is measured against the full input count, including entries
                        // that were skipped, and the short delay gives the UI time to redraw
                        // between rows.
                        if (DoShowLoadingDialog)
                        {
                            if (dWait != null)
                                dWait.UpdateValue(Math.Round((ProceedLines / (double)totalLines) * 100));
                            await Task.Delay(1);
                        }
                    } // if (!String.IsNullOrEmpty(exFILENAME))
                }
            }
        }

    }
}
