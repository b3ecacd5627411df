/*
 * Lists the contents of disc images, raw disk images and SQX archives in the page's folder tree
 * and file list, and collects size and compression statistics for the open archive. Each disc
 * reader sets the UsingIso, UsingZip and DoUseUdf mode flags and clears ArcEntries. It then
 * collects folders into DirList on a background task while a wait dialog shows progress, builds
 * the tree from DirList, indexes the file paths, updates the header, statistics and font button,
 * and shows the contents of the root node. ReadCD hands the image to the 7-Zip reader when no file
 * system is detected or when the detected one lists nothing. Boot catalog images are listed under
 * a made-up top-level folder. CollectZipStats reads entry data through SharpZipLib when UsingZip
 * is set and through SevenZipExtractor otherwise.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.Storage.Pickers;
using SevenZip;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using CommunityToolkit.WinUI.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using Windows.Storage;
using Winui = Microsoft.UI;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Serialization;

namespace PridaRo
{
    public sealed partial class CorePage
    {
        /// <summary>
        /// Reads the image as UDF directly through UdfReader, without file system detection, and
        /// sets DoUseUdf so that later steps treat it as UDF.
        /// </summary>
        private async Task ReadUdfCoreAsync(string inFile)
        {
            UsingZip = false;
            UsingIso = true;
            DoUseUdf = true;
            ArcEntries.Clear();

            // Holds the folder count plus the file count, which is passed to UpdateHeaderInfo as
            // the total.
            long totCount = 0;

            // The reader reads through this stream, so the stream stays open until the method
            // returns.
            using var inStream = File.OpenRead(inFile);
            var reader = new DiscUtils.Udf.UdfReader(inStream);

            // Wait dialog
            dWait = new dlgWait
            {
                XamlRoot = this.Content.XamlRoot,
                TitleText = StringUtils.GetResString("waitScanningArchive")
            };

            // Not awaited, so the folder scan runs while the dialog is open;
            // HideArchiveWaitDialogAsync closes it once the tree is built.
            ShowArchiveWaitDialogAsync();

            rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };

            // The scan runs off the UI thread. The 1 ms delay after each folder yields between
            // progress updates, so the scan takes at least one delay per folder.
            await Task.Run(async () =>
            {
                int duCount = 0;
                foreach (var directory in reader.GetDirectories("", "*.*", SearchOption.AllDirectories).ToList())
                {
                    // Strips the leading separator so the paths in DirList are relative, e.g.
                    // "\docs\img" becomes "docs\img".
                    DirList.Add(directory.TrimStart(Path.DirectorySeparatorChar));
                    duCount++;
                    dWait.SetMessage(string.Format(StringUtils.GetResString("waitFoldersFound"), duCount));
                    await Task.Delay(1);
                }

                // totCount is captured by the lambda and is added to once, after every folder has
                // been counted.
                totCount += duCount;
            });

            // Runs only after DirList holds every folder found by the scan.
            BuildFolderChildrenIndex();

            await PopulateTreeView(rootNode, DirList, StringUtils.GetResString("localizedMessageA0FD584E76E6"), null);
            await HideArchiveWaitDialogAsync();

            // Fill the list view
            var isoFiles = reader.GetFiles("", "*.*", SearchOption.AllDirectories).ToArray();
            // The file index is built from the full recursive file list, separately from the
            // folder scan.
            BuildIsoFolderIndex(isoFiles);
            totCount += isoFiles.Length;

            // Show header info
            UpdateHeaderInfo(totCount);

            UpdateIsoStatsFromEntries(isoFiles, reader);
            // Two more recursive scans; the font button is shown when at least one .ttf or .otf
            // file exists. This code only shows it and never hides it.
            if (reader.GetFiles("", "*.ttf", SearchOption.AllDirectories).Count() + reader.GetFiles("", "*.otf", SearchOption.AllDirectories).Count() > 0) btnInstallFonts.Visibility = Visibility.Visible;

            tv1.RootNodes.Clear();
            tv1.RootNodes.Add(rootNode);

            // With no folders, the tree and splitter are hidden and the root node's files go
            // straight into the list.
            if (DirList.Count < 1)
            {
                tv1.Visibility = Visibility.Collapsed;
                splitter1.Visibility = Visibility.Collapsed;
                await ShowDataByNode(rootNode, false);
            }
            else
            {
                tv1.Visibility = Visibility.Visible;
                splitter1.Visibility = Visibility.Visible;

                // Expands the root only when it has child folders.
                rootNode.IsExpanded = rootNode.HasChildren;
                if (tv1.RootNodes.Count > 0)
                    ShowDataByNode(tv1.RootNodes.First(), false);
                else
                    ShowDataByNode(null, false);
            }

            // Resets the breadcrumb to the archive root.
            SetBreadCrumb(string.Empty);
        }

        /// <summary>
        /// Returns true when the image was listed, either through DiscUtils or through the 7-Zip
        /// fallback. Returns false after showing an error when neither can read it.
        /// </summary>
        public async Task<bool> ReadCD(string inFile)
        {
            DiscUtils.DiscFileSystem? fs;
            UsingIso = true;
            UsingZip = false;
            DoUseUdf = false;
            ArcEntries.Clear();

            long totCount = 0;

            // Try to read .ISO with DiscUtils
            using var isoStream = File.OpenRead(inFile);

            // A null result means that no supported file system was detected on the stream.
            fs = TryDetectFileSystem(isoStream);
            if (fs is null)
            {
                // The 7-Zip reader is tried before any error is shown; the error appears only when
                // that reader also fails.
                if (await TryReadIsoWithSevenZipFallbackAsync(inFile))
                    return true;

                var unsupported = StringUtils.GetResString("errIsoUnsupportedFs");
                ShowMessage(string.Format(StringUtils.GetResString("errOpenArchive"), Path.GetFileName(ActiveFile.Name), unsupported), "", 3);
                return false;
            }

            // Marks the image as UDF when the detected reader is a UdfReader or its friendly name
            // contains "UDF", ignoring case.
            DoUseUdf = fs is DiscUtils.Udf.UdfReader || fs.FriendlyName.Contains("UDF", StringComparison.OrdinalIgnoreCase);

            // Wait dialog
            dWait = new dlgWait
            {
                XamlRoot = this.Content.XamlRoot,
                TitleText = StringUtils.GetResString("waitScanningArchive")
            };

            ShowArchiveWaitDialogAsync();

            rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };

            await Task.Run(async () =>
            {
                int duCount = 0;
                foreach (var directory in fs.GetDirectories("", "*.*", SearchOption.AllDirectories))
                {
                    DirList.Add(directory.TrimStart(Path.DirectorySeparatorChar));
                    duCount++;
                    dWait.SetMessage(string.Format(StringUtils.GetResString("waitFoldersFound"), duCount));
                    await Task.Delay(1);
                }
                totCount += duCount;
            });

            // Picks a folder name for the boot images that no real entry uses. If "[Boot]" and
            // "[Boot 2]" both exist as a file or folder, the loop ends with "[Boot 3]".
            isoBootImages.Clear();
            isoBootFolder = "[Boot]";
            for (int bootFolderIndex = 2; fs.DirectoryExists(isoBootFolder) || fs.FileExists(isoBootFolder); bootFolderIndex++)
                isoBootFolder = $"[Boot {bootFolderIndex}]";
            // The boot catalog is read from the same stream used for the file system.
            foreach (var bootImage in IsoBootCatalog.Read(isoStream, isoBootFolder))
                isoBootImages.Add(bootImage.Path, bootImage);
            // The made-up folder is added to DirList only when at least one boot image was found.
            // It is added after the scan, so it becomes a top-level tree folder.
            if (isoBootImages.Count > 0)
                DirList.Add(isoBootFolder);

            BuildFolderChildrenIndex();

            await PopulateTreeView(rootNode, DirList, StringUtils.GetResString("localizedMessageA0FD584E76E6"), null);
            await HideArchiveWaitDialogAsync();

            // Boot image paths are appended to the real files, so they are indexed and counted
            // like files.
            var isoFiles = fs.GetFiles("", "*.*", SearchOption.AllDirectories).Concat(isoBootImages.Keys).ToArray();
            // When no folder, file or boot image was found, the 7-Zip reader is tried. If it
            // fails, the empty DiscUtils listing is shown instead.
            var rootOnlyUdf = DirList.Count == 0 && isoFiles.Length == 0;
            if (rootOnlyUdf && await TryReadIsoWithSevenZipFallbackAsync(inFile))
                return true;

            BuildIsoFolderIndex(isoFiles);
            totCount += isoFiles.Length;

            UpdateHeaderInfo(totCount);

            UpdateIsoStatsFromEntries(isoFiles, fs);
            if (fs.GetFiles("", "*.ttf", SearchOption.AllDirectories).Count() + fs.GetFiles("", "*.otf", SearchOption.AllDirectories).Count() > 0) btnInstallFonts.Visibility = Visibility.Visible;

            tv1.RootNodes.Clear();
            tv1.RootNodes.Add(rootNode);

            if (DirList.Count < 1)
            {
                tv1.Visibility = Visibility.Collapsed;
                splitter1.Visibility = Visibility.Collapsed;
                await ShowDataByNode(rootNode, false);
            }
            else
            {
                tv1.Visibility = Visibility.Visible;
                splitter1.Visibility = Visibility.Visible;

                rootNode.IsExpanded = rootNode.HasChildren;

                // Handle tricky UDF images
                if (DirList.Count < 1)
                {
                    ShowDataByNode(null, false);
                }
                else
                {
                    if (tv1.RootNodes.Count == 0)
                        // Bootable UDF, no dir. tree and flat DirList
                        ShowDataByNode(null, false);
                    else
                        ShowDataByNode(tv1.RootNodes.First(), false);
                }
            }

            SetBreadCrumb(string.Empty);

            return true;
        }

        /// <summary>
        /// Clears the disc mode flags so that ReadSevenZipCoreAsync treats the file as a generic
        /// archive. Any exception from it is swallowed: UsingIso is set back to true and false is
        /// returned, so the caller can carry on with its own handling.
        /// </summary>
        private async Task<bool> TryReadIsoWithSevenZipFallbackAsync(string inFile)
        {
            try
            {
                UsingIso = false;
                UsingZip = false;
                DoUseUdf = false;
                await ReadSevenZipCoreAsync(inFile, false, true, true, "");
                return true;
            }
            catch
            {
                UsingIso = true;
                UsingZip = false;
                return false;
            }
        }

        /// <summary>
        /// Opens a raw disk image by taking the first partition whose file system can be detected.
        /// Returns silently when none is found, and any exception is shown as an open error.
        /// </summary>
        public async void ReadIMG(string imgFile)
        {
            // Unlike ReadCD, this method sets UsingIso to false.
            DiscUtils.DiscFileSystem? fs;
            UsingIso = false;
            UsingZip = false;
            DoUseUdf = false;
            ArcEntries.Clear();

            long totCount = 0;

            // The file is opened before the try, so the catch below covers only errors raised
            // after the file is open.
            using var imgStream = File.OpenRead(imgFile);
            try
            {
                fs = null;

                // With Ownership.None the disk leaves imgStream open; the using declaration above
                // disposes it.
                var vdisk = new DiscUtils.Raw.Disk(imgStream, DiscUtils.Streams.Ownership.None);
                var parts = vdisk.Partitions.Partitions;
                foreach (var p in parts)
                {
                    // A partition stream is disposed when no file system is detected on it; the
                    // one whose file system was detected stays open for the listing below.
                    var ps = p.Open();

                    // The first partition with a detectable file system is used, and the remaining
                    // partitions are not opened.
                    fs = TryDetectFileSystem(ps);
                    if (fs is not null)
                        break;
                    ps.Dispose();
                }

                if (fs is null)
                {
                    return;
                }

                // Wait dialog
                dWait = new dlgWait
                {
                    XamlRoot = this.Content.XamlRoot,
                    TitleText = StringUtils.GetResString("waitScanningImg")
                };

                // Not awaited; dWait.Hide closes the dialog once the tree is populated.
                dWait.ShowAsync();

                rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };

                await Task.Run(async () =>
                {
                    int duCount = 0;
                    foreach (var directory in fs.GetDirectories("", "*.*", SearchOption.AllDirectories))
                    {
                        DirList.Add(directory.TrimStart(Path.DirectorySeparatorChar));
                        duCount++;
                        dWait.SetMessage(string.Format(StringUtils.GetResString("waitFoldersFound"), duCount));
                        await Task.Delay(1);
                    }
                    totCount += duCount;
                });

                // Populate the tree view
                await PopulateTreeView(rootNode, DirList, StringUtils.GetResString("localizedMessageA0FD584E76E6"), null);
                // Closes the dialog directly, where the other readers use
                // HideArchiveWaitDialogAsync.
                dWait.Hide();

                // Fill the list view
                var isoFiles = fs.GetFiles("", "*.*", SearchOption.AllDirectories).ToArray();
                BuildIsoFolderIndex(isoFiles);
                totCount += isoFiles.Length;

                // Show header info
                UpdateHeaderInfo(totCount);

                UpdateIsoStatsFromEntries(isoFiles, fs);
                if (fs.GetFiles("", "*.ttf", SearchOption.AllDirectories).Count() + fs.GetFiles("", "*.otf", SearchOption.AllDirectories).Count() > 0) btnInstallFonts.Visibility = Visibility.Visible;

                // With no folders, the tree and splitter are hidden and this branch shows no node.
                if (DirList.Count < 1)
                {
                    tv1.Visibility = Visibility.Collapsed;
                    splitter1.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Add node TreeView
                    tv1.RootNodes.Clear();
                    tv1.RootNodes.Add(rootNode);

                    tv1.Visibility = Visibility.Visible;
                    splitter1.Visibility = Visibility.Visible;

                    rootNode.IsExpanded = rootNode.HasChildren;
                    if (tv1.RootNodes.Count == 0)
                        ShowDataByNode(null, false);
                    else
                        ShowDataByNode(tv1.RootNodes.First(), false);
                }

                SetBreadCrumb(string.Empty);
            }
            catch (Exception ex)
            {
                // Hides the wait dialog and then reports the exception message together with the
                // image file name.
                await ShowArchiveReadErrorAsync(imgFile, ex);
            }
        }

        /// <summary>
        /// Fills entries with the listing of one folder. The image is reopened and its file system
        /// detected again on each call, and both are disposed when the method returns. Throws
        /// InvalidDataException when no file system is found. The listing holds the indexed
        /// subfolders first, then the folder's files, then any boot images whose parent folder
        /// matches cPath.
        /// </summary>
        private async Task LoadDiscImageFolderEntriesAsync(string cPath, List<ArcEntry> entries)
        {
            using var isoStream = File.OpenRead(ActiveFile.Path);
            using var cd = TryDetectFileSystem(isoStream);
            if (cd is null)
                throw new InvalidDataException(StringUtils.GetResString("errIsoUnsupportedFs"));

            entries.Clear();
            AddIndexedFolderEntries(cPath, entries);

            // The made-up boot folder does not exist in the file system, so it is not queried
            // there.
            if (!NormalizeArchivePath(cPath).Equals(isoBootFolder, StringComparison.OrdinalIgnoreCase))
                await LoadDiscImageEntries(DiscImageDirectory.GetFiles(cd, cPath).ToList(), cd, entries);

            // Both sides are normalized with NormalizeArchiveFolderKey and compared ignoring case,
            // so a boot image is listed only in its own parent folder.
            foreach (var bootImage in isoBootImages.Values.Where(image =>
                NormalizeArchiveFolderKey(Path.GetDirectoryName(image.Path))
                    .Equals(NormalizeArchiveFolderKey(cPath), StringComparison.OrdinalIgnoreCase)))
                entries.Add(CreateIsoBootEntry(bootImage));
        }

        /// <summary>
        /// Reads every file at path to its end in 1 KB chunks, throwing the bytes away. When path
        /// is a folder it recurses into each file system entry inside it.
        /// </summary>
        private static void ReadEntry(DiscUtils.Iso9660.CDReader cd, string path)
        {
            if (cd.FileExists(path))
            {
                using Stream s = cd.OpenFile(path, FileMode.Open);

                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                do
                {
                    bytesRead = s.Read(buffer, 0, buffer.Length);
                } while (bytesRead > 0);
            }
            else if (cd.DirectoryExists(path))
            {
                foreach (string entry in cd.GetFileSystemEntries(path))
                {
                    ReadEntry(cd, entry);
                }
            }
        }

        /// <summary>
        /// Fills cArcStats and the status bar counts. The ratio values start at Min 100, Avg 50 and
        /// Max 0, so with no files these values are stored unchanged. The average is a running
        /// mean: ratios 40 then 60 give an AvgRatio of 40, then 50.
        /// </summary>
        public async Task CollectZipStats()
        {
            double MinRatio = 100, AvgRatio = 50, MaxRatio = 0, TotRatio = 0;
            int eFileCount = 0;

            cArcStats = new ArcStats();
            cArcStats.ArcSize = FileUtils.GetStorageFileSizeAsync(ActiveFile);

            if (UsingZip)
            {
                // The zip file is disposed when this branch ends, after the background loop has
                // finished.
                using var zFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(ActiveFile.Path);

                cArcStats.ArcComment = zFile.ZipFileComment;

                List<String> ArcExtensions = new List<string>();
                Dictionary<string, int> extensionCounts = new(StringComparer.OrdinalIgnoreCase);
                // Only file entries are counted; folder entries are skipped.
                var files = (from ZipEntry ze in zFile where ze.IsFile select ze).Distinct();
                cArcStats.ArcEntriesCount = files.Count();

                await Task.Run(() =>
                {
                    foreach (ZipEntry currItem in files)
                    {
                        var currRatio = FileUtils.GetRatio(currItem.CompressedSize, currItem.Size);

                        if (currRatio > MaxRatio) MaxRatio = currRatio;
                        if (currRatio < MinRatio) MinRatio = currRatio;
                        TotRatio += currRatio;
                        AvgRatio = TotRatio / (++eFileCount);

                        // TotOrigSize is a member, not a local; this loop adds to whatever value
                        // it already holds, and the total is copied to cArcStats below.
                        TotOrigSize += currItem.Size;

                        var ext = Path.GetExtension(currItem.Name);
                        if (!string.IsNullOrEmpty(ext))
                        {
                            // Counts use a case-insensitive dictionary, so ".TXT" and ".txt" share
                            // one count.
                            extensionCounts[ext] = extensionCounts.TryGetValue(ext, out int count) ? count + 1 : 1;
                        }

                        // List IndexOf compares case-sensitively, so ".TXT" and ".txt" are listed
                        // separately even though they share one count.
                        if ((ArcExtensions.IndexOf(ext) < 0) && !string.IsNullOrEmpty(ext))
                            ArcExtensions.Add(ext);
                    }
                });

                cArcStats.MinRatio = MinRatio;
                cArcStats.AvgRatio = Math.Round(AvgRatio, 2);
                cArcStats.MaxRatio = MaxRatio;
                cArcStats.DirEntriesCount = DirList.Count();

                cArcStats.LastModified = File.GetLastWriteTime(ActiveFile.Path);

                cArcStats.ArcAttrs = FileUtils.GetStorageFileAttributes(ActiveFile.Path);

                cArcStats.ExtList = ArcExtensions;
                cArcStats.ExtCounts = extensionCounts;

                cArcStats.EntryList = ArcEntries;

                cArcStats.TotOrigSize = TotOrigSize;
            }
            else
            {
                // Populate native library path
                SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));

                // szpsw is passed to the extractor as the password.
                using (var szFile = new SevenZipExtractor(ActiveFile.Path, szpsw))
                {
                    // ArcComment is set to a fixed marker, not to a comment read from the archive.
                    cArcStats.ArcEntriesCount = Convert.ToInt32(szFile.FilesCount);
                    cArcStats.ArcComment = "--7Z--";

                    List<String> ArcExtensions = new List<string>();
                    Dictionary<string, int> extensionCounts = new(StringComparer.OrdinalIgnoreCase);

                    await Task.Run(() =>
                    {
                        foreach (var currItem in szFile.ArchiveFileData)
                        {
                            // Folder entries are skipped, so only files add to the ratios, sizes
                            // and extensions.
                            if (!currItem.IsDirectory)
                            {
                                var currRatio = FileUtils.GetRatio(currItem.PackedSize, currItem.Size);

                                if (currRatio > MaxRatio) MaxRatio = currRatio;
                                if (currRatio < MinRatio) MinRatio = currRatio;
                                TotRatio += currRatio;
                                AvgRatio = TotRatio / (++eFileCount);
                                // Size is an unsigned value and is cast to long before it is
                                // added.
                                TotOrigSize += (long)Convert.ToUInt64(currItem.Size);

                                // The extension is taken from the display path, not from the raw
                                // entry name.
                                var ext = Path.GetExtension(GetSevenZipEntryDisplayPath(currItem));
                                if (!string.IsNullOrEmpty(ext))
                                {
                                    extensionCounts[ext] = extensionCounts.TryGetValue(ext, out int count) ? count + 1 : 1;
                                }

                                if ((ArcExtensions.IndexOf(ext) < 0) && !string.IsNullOrEmpty(ext))
                                    ArcExtensions.Add(ext);
                            }
                        }
                    });

                    cArcStats.MinRatio = MinRatio;
                    cArcStats.AvgRatio = Math.Round(AvgRatio, 2);
                    cArcStats.MaxRatio = MaxRatio;
                    cArcStats.DirEntriesCount = DirList.Count();
                    cArcStats.LastModified = File.GetLastWriteTime(ActiveFile.Path);
                    cArcStats.ArcAttrs = FileUtils.GetStorageFileAttributes(ActiveFile.Path);
                    cArcStats.ExtList = ArcExtensions;
                    cArcStats.ExtCounts = extensionCounts;
                    cArcStats.EntryList = ArcEntries;
                    cArcStats.TotOrigSize = TotOrigSize;
                }
            }

            // The "#,0" format adds group separators, e.g. 12345 shows as "12,345" under an
            // English culture.
            sbStasBtnFilesText.Text = string.Format("{0:#,0}", cArcStats.ArcEntriesCount);
            sbStasBtnFoldersText.Text = string.Format("{0:#,0}", cArcStats.DirEntriesCount);
            UpdateEntriesToolTip();
        }

        /// <summary>
        /// Chooses the reader by file extension: zip types go to ReadZip and everything else to
        /// ReadSevenZip, with the same flags the 7-Zip fallback uses. Neither call is awaited.
        /// </summary>
        public void ReloadArchive()
        {
            if (FileUtils.IsZipType(Path.GetExtension(ActiveFile.Name)))
                ReadZip();
            else
                ReadSevenZip(ActiveFile.Path, false, true, true, "");
        }

        /// <summary>
        /// Updates the file list and TreeView according to current PathFilter
        /// </summary>
        public void RefreshList()
        {
            // Refresh list according current PathFilter
            if (tv1.RootNodes.Count > 0)
            {
                // Shows the list for the tree node that matches PathFilter; without a tree, the
                // root listing is shown.
                var vNode = SelectTreeNode(PathFilter);
                ShowDataByNode(vNode, false);
            }
            else
            {
                ShowDataByNode(null, false);
            }
        }

        /// <summary>
        /// An async void entry point, so any exception from opening the archive is caught here and
        /// shown as an open error instead of escaping.
        /// </summary>
        public async void ReadZip(bool AskForDeobfuscation = false, string? restorePath = null)
        {
            try
            {
                await OpenArchiveAtPathAsync(restorePath, AskForDeobfuscation);
            }
            catch (Exception ex)
            {
                await ShowArchiveReadErrorAsync(ActiveFile?.Path, ex);
            }
        }

        /// <summary>
        /// Adding files is unavailable, so checking this control only shows an error info bar.
        /// </summary>
        private void MBtnAddFileCheck_Checked(object sender, RoutedEventArgs e)
        {
            ShowInfoBar(
                StringUtils.GetResString("addFilesUnavailableTitle"),
                StringUtils.GetResString("addFilesUnavailableMessage"),
                InfoBarSeverity.Error);
        }

        /// <summary>
        /// The wait dialog is hidden before the message opens, because WinUI allows only one
        /// ContentDialog open at a time. The file name falls back to the active file's path, then
        /// to an empty string.
        /// </summary>
        private async Task ShowArchiveReadErrorAsync(string? archivePath, Exception exception)
        {
            await HideArchiveWaitDialogAsync();
            await ShowMessage(string.Format(
                StringUtils.GetResString("errOpenArchive"),
                Path.GetFileName(archivePath ?? ActiveFile?.Path ?? string.Empty),
                exception?.Message ?? string.Empty), "", 3);
        }

        /// <summary>
        /// Resets every mode flag, the solid-archive state, the listings and the nested-archive
        /// state before building the SQX index. Returns false after showing an error when any step
        /// throws.
        /// </summary>
        private async Task<bool> ReadSqx(string archivePath)
        {
            UsingZip = false;
            UsingIso = false;
            UsingCab = false;
            UsingTar = false;
            SetSevenZipSolidArchive(false);
            DirList.Clear();
            ArcEntries.Clear();
            ClearNestedArchiveState();

            try
            {
                BuildSqxNavigationIndex(archivePath);
                // Unlike the disc readers, this also collapses the font button when the archive
                // contains no fonts.
                btnInstallFonts.Visibility = ArcEntries.Any(entry => !entry.IsDirectory && IsFontPath(entry.Filename))
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // If any entry is encrypted, the password is asked for once, before the tree is
                // built.
                if (ArcEntries.Any(entry => entry.HasPassword))
                    await PrepareInlineArchiveOpenerPasswordAsync(null, Path.GetFileName(archivePath));

                tv1.RootNodes.Clear();
                rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };
                await PopulateTreeView(rootNode, DirList);

                // A flat archive binds the list directly to ArcEntries and hides the tree.
                if (DirList.Count == 0)
                {
                    tv1.Visibility = Visibility.Collapsed;
                    splitter1.Visibility = Visibility.Collapsed;
                    SetArchiveFolderItemsSource(ArcEntries);
                }
                else
                {
                    tv1.RootNodes.Add(rootNode);
                    tv1.Visibility = Visibility.Visible;
                    splitter1.Visibility = Visibility.Visible;
                    rootNode.IsExpanded = rootNode.HasChildren;
                    ShowDataByNode(rootNode, false);
                }

                // The sort is applied last, after the list and breadcrumb are set.
                PrefetchLargeDragEntries(ArcEntries);
                SetBreadCrumb(string.Empty);
                ApplyCurrentArchiveSort();
                return true;
            }
            catch (Exception ex)
            {
                await ShowMessage(string.Format(StringUtils.GetResString("errOpenArchive"), Path.GetFileName(archivePath), ex.Message), "", 3);
                return false;
            }
        }
    }
}
