/*
 * Reads SQX, 7-Zip, TAR (plain or gzip, bzip2, xz or LZW compressed) and CAB archives into the
 * page's shared listing state: the folder keys in DirList, the file rows in ArcEntries and the
 * summary in cArcStats. The 7-Zip, TAR and CAB readers reset the format flags and clear those
 * lists, fill them through a per-format navigation index builder, then turn the sorted DirList
 * into the TreeView with PopulateTreeView, show the root node's contents, reset the breadcrumb and
 * reapply the sort. Each public reader is async void, so it wraps a Task-returning core method and
 * reports any exception through ShowArchiveReadErrorAsync. The TAR path opens the decompression
 * stream itself and copies non-seekable data to a temporary file before handing it to
 * SharpCompress. Selection changes in the list refresh the status bar counts and the entries
 * tooltip.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using SevenZip;
using SharpCompress.Archives;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using WinRT.Interop;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using ListView = Microsoft.UI.Xaml.Controls.ListView;

namespace PridaRo;
  public sealed partial class CorePage : Page
  {
    // Builds the folder list, entries and statistics for an SQX archive
    private void BuildSqxNavigationIndex(string archivePath)
    {
        // unpackedSize sums the sizes of file entries only, because directory entries leave the
        // loop before it is added to; the folder set ignores case, so "Docs" and "docs" become one
        // folder.
        long unpackedSize = 0;
        List<string> extList = new();
        HashSet<string> dirPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // A null result from OpenForListing ends the method before anything is added, so DirList,
        // ArcEntries and cArcStats keep whatever they held before the call.
        using (SqxArchive sqxArchive = SqxArchive.OpenForListing(archivePath))
        {
            if (sqxArchive == null)
            {
                return;
            }

            foreach (SqxEntry sqxEntry in sqxArchive.ReadEntries())
            {
                string normalizedPath = NormalizeArchivePath(sqxEntry.Name);
                if (string.IsNullOrEmpty(normalizedPath))
                {
                    continue;
                }

                // An entry counts as a folder if it has the Directory attribute bit or its name
                // ends in a slash; the slash is trimmed so that "a/b/" is stored as "a/b".
                if ((sqxEntry.Attributes & (uint)System.IO.FileAttributes.Directory) != 0 ||
                    normalizedPath.EndsWith("/", StringComparison.Ordinal))
                {
                    dirPaths.Add(normalizedPath.TrimEnd('/'));
                    continue;
                }

                // Extensions are kept in first-seen order and compared without case, so
                // "Readme.TXT" adds ".TXT" and a later "notes.txt" adds nothing.
                string extension = Path.GetExtension(normalizedPath);
                if (!string.IsNullOrEmpty(extension) &&
                    !extList.Contains(extension, StringComparer.OrdinalIgnoreCase))
                {
                    extList.Add(extension);
                }

                RegisterNestedSqxCandidate(normalizedPath);

                unpackedSize += sqxEntry.UnpackedSize;
                // The ratio is the percentage of space saved, rounded to two places: packed 250
                // and unpacked 1000 give 100 * (1 - 0.25) = 75, shown as "75%". A zero unpacked
                // size gives 0 and avoids dividing by zero, and a packed size larger than the
                // unpacked size gives a negative value.
                double compressRatio = sqxEntry.UnpackedSize == 0
                    ? 0
                    : Math.Round(100 * (1 - ((double)sqxEntry.PackedSize / sqxEntry.UnpackedSize)), 2);
                DateTime lastModifiedTime = sqxEntry.LastWriteTime;

                // Each row carries both the raw sizes and their formatted text. A
                // DateTime.MinValue modification time is shown as an empty string, and the CRC is
                // written as eight uppercase hex digits.
                ArcEntries.Add(new ArcEntry(
                                            GetCachedFileIcon(normalizedPath),
                                            Path.GetFileName(normalizedPath),
                                            Path.GetDirectoryName(normalizedPath),
                                            sqxEntry.PackedSize,
                                            FileUtils.FormatSize(sqxEntry.PackedSize, sSuffixes, pSuffixes),
                                            sqxEntry.UnpackedSize,
                                            FileUtils.FormatSize(sqxEntry.UnpackedSize, sSuffixes, pSuffixes),
                                            compressRatio,
                                            $"{compressRatio}%",
                                            lastModifiedTime,
                                            $"{(lastModifiedTime == DateTime.MinValue ? string.Empty : lastModifiedTime.ToString())}",
                                            FileUtils.FileAttrsToString((System.IO.FileAttributes)sqxEntry.Attributes),
                                            GetCachedFileType(normalizedPath),
                                            false,
                                            sqxEntry.Encrypted,
                                            "SQX",
                                            false,
                                            string.Empty,
                                            sqxEntry.Crc.ToString("X8"),
                                            normalizedPath,
                                            "SQX"));

                // Walks up from the file's folder and adds every ancestor key until it is empty,
                // so folders that have no directory entry of their own still reach DirList and the
                // tree.
                string directoryPath = NormalizeArchiveFolderKey(Path.GetDirectoryName(normalizedPath));
                while (!string.IsNullOrEmpty(directoryPath))
                {
                    dirPaths.Add(directoryPath);
                    directoryPath = NormalizeArchiveFolderKey(Path.GetDirectoryName(directoryPath));
                }
            }
        }

        // Sort DirList to ensure parent folders are processed before child folders
        DirList.AddRange(dirPaths.OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        // The folder-children index and the nested-archive indicators are built only after DirList
        // and ArcEntries are complete, because both read the finished lists.
        BuildFolderChildrenIndex();
        UpdateNestedArchiveIndicators();

        // ArcEntriesCount here counts files only, since directory entries never go into
        // ArcEntries; DirEntriesCount is the number of distinct folder keys.
        cArcStats = new ArcStats
        {
            ArcSize = new FileInfo(archivePath).Length,
            ArcEntriesCount = ArcEntries.Count,
            DirEntriesCount = DirList.Count,
            ExtList = extList,
            EntryList = ArcEntries,
            TotOrigSize = unpackedSize,
            LastModified = File.GetLastWriteTime(archivePath)
        };

        // The "#,0" format adds group separators for the current culture, so 12345 becomes
        // "12,345". These texts must be set before UpdateEntriesToolTip, which reads them back.
        this.sbStasBtnFilesText.Text = string.Format("{0:#,0}", cArcStats.ArcEntriesCount);
        this.sbStasBtnFoldersText.Text = string.Format("{0:#,0}", cArcStats.DirEntriesCount);

        UpdateEntriesToolTip();
        // The header total is files plus folders.
        UpdateHeaderInfo(ArcEntries.Count + DirList.Count);
    }

    /// <summary>
    /// Reads and processes the contents of a 7-Zip archive, populating the file tree  
    /// and updating the user interface with entries, breadcrumb, and statistics.
    /// </summary>
    /// <param name="inZip">Path to the 7-Zip archive file to read.</param>
    /// <param name="IsExpanded">Indicates whether the UI should display the expanded view (default: false).</param>
    /// <param name="mCanAdd">Indicates whether new files can be added to the archive (default: true).</param>
    /// <param name="mCanExtract">Indicates whether files can be extracted from the archive (default: true).</param>
    /// <param name="OwnerArc">Reference to the parent archive, if any.</param>
    /// <returns>This method does not return a value; it updates the UI directly.</returns>
    public async void ReadSevenZip(
        string inZip,
        bool IsExpanded = false, bool mCanAdd = true,
        bool mCanExtract = true,
        string OwnerArc = "")
    {
        // Callers of an async void method cannot observe its exceptions, so every failure from the
        // core reader is caught here and shown to the user.
        try
        {
            await ReadSevenZipCoreAsync(inZip, IsExpanded, mCanAdd, mCanExtract, OwnerArc);
        }
        catch (Exception ex)
        {
            await ShowArchiveReadErrorAsync(inZip, ex);
        }
    }

    private async Task ReadSevenZipCoreAsync(
        string inZip,
        bool IsExpanded,
        bool mCanAdd,
        bool mCanExtract,
        string OwnerArc)
    {
        // Clears the ZIP, TAR and CAB mode flags and empties the lists before the archive is
        // opened, so a failure further on leaves an empty view rather than the previous archive's
        // rows.
        UsingZip = false;
        UsingTar = false;
        UsingCab = false;
        DirList.Clear();
        ArcEntries.Clear();

        long entriesCount = 0;
        // Set the path where 7z.dll is located
        SevenZipBase.SetLibraryPath(FileUtils.GetSevenZipLibs("--unknown--"));

        // The archive is opened with the stored password szpsw, and the extractor is disposed when
        // the using block ends, after the tree and list have been built.
        using (SevenZipExtractor szFile = new SevenZipExtractor(inZip, szpsw))
        {
            SetSevenZipSolidArchive(szFile.IsSolid);
            entriesCount = szFile.ArchiveFileData.Count;
            UpdateHeaderInfo(entriesCount);

            // cArcStats is replaced with an empty instance before the index and stats helpers run
            // on the same ArchiveFileData collection.
            cArcStats = new ArcStats();

            // The builder returns how many font files it found; any nonzero count shows the
            // install-fonts button.
            int fontFileCount = BuildSevenZipNavigationIndex(szFile.ArchiveFileData);
            UpdateSevenZipStatsFromEntries(szFile.ArchiveFileData, Convert.ToInt32(entriesCount));
            if (fontFileCount > 0)
            {
                btnInstallFonts.Visibility = Visibility.Visible;
            }

            this.dWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = StringUtils.GetResString("waitScanningArchive") };
            // The wait dialog is started without being awaited, so tree building goes on while it
            // is displayed; HideArchiveWaitDialogAsync below closes it.
            ShowArchiveWaitDialogAsync();

            // The root node is labelled with the file name of ActiveFile.Path, not of inZip.
            rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };
            await PopulateTreeView(rootNode, DirList);

            // With no folders there is nothing to browse, so the tree and its splitter are
            // collapsed and the root node is not attached to tv1.
            if (DirList.Count < 1)
            {
                this.tv1.Visibility = Visibility.Collapsed;
                this.splitter1.Visibility = Visibility.Collapsed;
            }
            else
            {
                tv1.RootNodes.Clear();
                tv1.RootNodes.Add(rootNode);
                this.tv1.Visibility = Visibility.Visible;
                this.splitter1.Visibility = Visibility.Visible;
                // The root is expanded only when it has child folders.
                rootNode.IsExpanded = rootNode.HasChildren;
            }

            await HideArchiveWaitDialogAsync();

            if (tv1.RootNodes.Count == 0)
            {
                // With no root node attached, null is passed to ShowDataByNode.
                ShowDataByNode(null);
            }
            else
            {
                ShowDataByNode(tv1.RootNodes.First());
            }
            SetBreadCrumb(string.Empty);
            ApplyCurrentArchiveSort();
        }

        //Update UI
        SetBreadCrumb(string.Empty);
        ApplyCurrentArchiveSort();

        // IsExpanded marks an archive opened from inside OwnerArc; the warning text is three
        // resource strings joined around the owner archive's file name.
        if (IsExpanded)
        {
            ShowInfoBar(
                StringUtils.GetResString("localizedMessage957E5847577E"),
                StringUtils.GetResString("localizedMessage27D97D11A73A") + Path.GetFileName(OwnerArc) + StringUtils.GetResString("localizedMessage6893959A0AD2"),
                InfoBarSeverity.Warning);
        }
    }

    public async void ReadTar(string inTar)
    {
        try
        {
            await ReadTarCoreAsync(inTar);
        }
        catch (Exception ex)
        {
            await ShowArchiveReadErrorAsync(inTar, ex);
        }
    }

    private async Task ReadTarCoreAsync(string inTar)
    {
        // Switches to TAR mode and clears the TAR folder index and both drag indexes, so entries
        // from a previously opened archive cannot mix with the new ones.
        UsingZip = false;
        UsingIso = false;
        UsingCab = false;
        UsingTar = true;
        SetSevenZipSolidArchive(false);

        DirList.Clear();
        ArcEntries.Clear();
        tarFolderIndex.Clear();
        dragFolderFileIndex.Clear();
        dragFolderDirectoryIndex.Clear();

        int fontFileCount = 0;

        dWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = StringUtils.GetResString("waitOpeningArchive") };
        ShowArchiveWaitDialogAsync();
        // The short delay yields to the UI thread so the wait dialog can appear before the file is
        // opened and decompressed.
        await Task.Delay(100);

        try
        {
            using IArchive tarArchive = OpenTarArchive(inTar);
            // OpenTarArchive returns null instead of throwing on failure; returning here still
            // runs the finally block, which hides the wait dialog, and leaves the cleared lists
            // empty.
            if (tarArchive == null)
            {
                return;
            }

            // The entries are listed once so that the header count and the index builder work on
            // the same list.
            List<IArchiveEntry> tarEntries = tarArchive.Entries.ToList();

            UpdateHeaderInfo(tarEntries.Count);

            fontFileCount = BuildTarNavigationIndex(tarEntries, inTar);

            // The dialog title changes from opening to scanning once the entries are indexed.
            dWait.TitleText = StringUtils.GetResString("waitScanningArchive");

            rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };
            await PopulateTreeView(rootNode, DirList);

            if (DirList.Count < 1)
            {
                this.tv1.Visibility = Visibility.Collapsed;
                this.splitter1.Visibility = Visibility.Collapsed;
            }
            else
            {
                tv1.RootNodes.Clear();
                tv1.RootNodes.Add(rootNode);
                this.tv1.Visibility = Visibility.Visible;
                this.splitter1.Visibility = Visibility.Visible;
                rootNode.IsExpanded = rootNode.HasChildren;
            }

            if (tv1.RootNodes.Count == 0)
            {
                ShowDataByNode(null);
            }
            else
            {
                ShowDataByNode(tv1.RootNodes.First());
            }

            SetBreadCrumb(string.Empty);
            ApplyCurrentArchiveSort();

            if (fontFileCount > 0)
            {
                btnInstallFonts.Visibility = Visibility.Visible;
            }
        }
        finally
        {
            // Hides the wait dialog on every exit path; an exception still propagates to ReadTar,
            // which shows the error.
            await HideArchiveWaitDialogAsync();
        }
    }

    private static bool IsTarArchivePath(string archivePath)
    {
        // A null, empty or whitespace path is not treated as a TAR archive.
        if (string.IsNullOrWhiteSpace(archivePath))
        {
            return false;
        }

        // Only the file name's suffix is checked, without case, so "Backup.TGZ" matches.
        string fileName = Path.GetFileName(archivePath);
        return fileName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
    }

    private int BuildTarNavigationIndex(IEnumerable<IArchiveEntry> tarEntries, string archivePath)
    {
        // Nested-archive state from the previous archive is cleared before new candidates are
        // registered.
        ClearNestedArchiveState();

        HashSet<string> dirPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        int fontFileCount = 0;
        long totalOriginalSize = 0L;
        List<string> extList = new List<string>();
        // A null entry sequence is treated as an empty list, giving empty stats instead of an
        // exception.
        List<IArchiveEntry> entryList = tarEntries?.ToList() ?? new List<IArchiveEntry>();

        foreach (IArchiveEntry tarEntry in entryList)
        {
            if (tarEntry == null || string.IsNullOrWhiteSpace(tarEntry.Key))
            {
                continue;
            }

            string normalizedPath = NormalizeArchivePath(tarEntry.Key);
            if (string.IsNullOrEmpty(normalizedPath))
            {
                continue;
            }

            // Directory keys are stored as normalized, with no slash trimming as in the SQX
            // reader.
            if (tarEntry.IsDirectory)
            {
                dirPaths.Add(normalizedPath);
                continue;
            }

            string fileName = Path.GetFileName(normalizedPath);
            if (string.IsNullOrEmpty(fileName))
            {
                continue;
            }

            // Font files are detected by a ".ttf" or ".otf" suffix, ignoring case.
            if (normalizedPath.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ||
                normalizedPath.EndsWith(".otf", StringComparison.OrdinalIgnoreCase))
            {
                fontFileCount++;
            }

            if (IsNestedZipCandidate(normalizedPath))
            {
                using Stream nestedStream = tarEntry.OpenEntryStream();
                RegisterNestedArchiveCandidate(normalizedPath, nestedStream);
            }

            // TAR stores entries uncompressed, so the same size is used for packed and unpacked
            // and the ratio is fixed at 0.
            long entrySize = tarEntry.Size;
            totalOriginalSize += entrySize;

            string extension = Path.GetExtension(normalizedPath);
            if (!string.IsNullOrWhiteSpace(extension) &&
                !extList.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                extList.Add(extension);
            }

            string directoryPath = NormalizeArchiveFolderKey(Path.GetDirectoryName(normalizedPath));
            // TAR rows have empty attribute and CRC text, and a missing modification time is shown
            // as the text of DateTime.MinValue.
            ArcEntry dragEntry = new ArcEntry(
                GetCachedFileIcon(normalizedPath),
                fileName,
                Path.GetDirectoryName(normalizedPath),
                entrySize,
                FileUtils.FormatSize(entrySize, sSuffixes, pSuffixes),
                entrySize,
                FileUtils.FormatSize(entrySize, sSuffixes, pSuffixes),
                0,
                "0%",
                tarEntry.LastModifiedTime ?? DateTime.MinValue,
                (tarEntry.LastModifiedTime ?? DateTime.MinValue).ToString(),
                string.Empty,
                GetCachedFileType(normalizedPath),
                false,
                false,
                "TAR",
                false,
                string.Empty,
                string.Empty,
                normalizedPath,
                string.Empty);

            ArcEntries.Add(dragEntry);
            // The row is indexed under its own folder key and also added to the drag index of
            // every ancestor folder.
            AddIndexedEntry(tarFolderIndex, directoryPath, dragEntry);
            AddDragFileEntryToAncestorFolders(directoryPath, dragEntry);

            while (!string.IsNullOrEmpty(directoryPath))
            {
                dirPaths.Add(directoryPath);
                directoryPath = NormalizeArchiveFolderKey(Path.GetDirectoryName(directoryPath));
            }
        }

        // The tree adds children in the order it meets paths, so this case-insensitive sort also
        // decides the alphabetical order of sibling folders.
        DirList.AddRange(dirPaths.OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
        BuildDragFolderDirectoryIndex();
        UpdateNestedArchiveIndicators();

        cArcStats = new ArcStats
        {
            ArcSize = new FileInfo(archivePath).Length,
            ArcEntriesCount = entryList.Count,
            DirEntriesCount = DirList.Count,
            ArcAttrs = File.GetAttributes(archivePath),
            ExtList = extList,
            EntryList = ArcEntries,
            LastModified = File.GetLastWriteTime(archivePath),
            TotOrigSize = totalOriginalSize,
        };

        return fontFileCount;
    }

    /// <summary>
    /// Picks the suffixes of Unix compress (.Z) files, which are read through an LZW decompressor.
    /// </summary>
    private static bool IsTarZArchivePath(string archivePath)
    {
        if (string.IsNullOrWhiteSpace(archivePath))
        {
            return false;
        }

        string fileName = Path.GetFileName(archivePath);
        return fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase)
            || fileName.EndsWith(".tz", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Opens the file and wraps it in a decompressor chosen by suffix; source and tarStream track
    /// which streams still need disposing if a later step throws, and are set to null once
    /// ownership has passed on.
    /// </summary>
    private static IArchive OpenTarArchive(string archivePath)
    {
        string fileName = Path.GetFileName(archivePath);
        Stream source = null;
        Stream tarStream = null;
        FileStream seekableTempStream = null;

        try
        {
            // For a plain ".tar" both variables point to the same seekable file stream, so no
            // wrapper or temp copy is made.
            tarStream = source = File.OpenRead(archivePath);
            if (fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase))
            {
                tarStream = new SharpCompress.Compressors.Deflate.GZipStream(source, SharpCompress.Compressors.CompressionMode.Decompress);
            }
            else if (fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase))
            {
                tarStream = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(source);
            }
            else if (fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase))
            {
                tarStream = new SharpCompress.Compressors.Xz.XZStream(source);
            }
            else if (IsTarZArchivePath(archivePath))
            {
                // The LZW stream is told to own the file stream, so source is cleared to keep the
                // catch block from disposing the file a second time.
                tarStream = new ICSharpCode.SharpZipLib.Lzw.LzwInputStream(source) { IsStreamOwner = true };
                source = null;
            }

            // Decompressor streams cannot seek, so their output is copied to a temp file.
            // CreateNew fails instead of overwriting an existing file, the GUID keeps the name
            // unique, and DeleteOnClose removes the file when the stream is closed.
            if (!tarStream.CanSeek)
            {
                string tempPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.tar");
                seekableTempStream = new FileStream(
                    tempPath,
                    FileMode.CreateNew,
                    FileAccess.ReadWrite,
                    FileShare.None,
                    81920,
                    FileOptions.DeleteOnClose);
                tarStream.CopyTo(seekableTempStream);
                seekableTempStream.Position = 0;
                tarStream.Dispose();
                tarStream = seekableTempStream;
                // The temp stream is now the only live stream; clearing the other references keeps
                // the catch block from disposing it.
                seekableTempStream = null;
                source = null;
            }

            // With LeaveStreamOpen false the returned archive owns tarStream, so disposing the
            // archive closes the stream and, for a temp copy, deletes the file.
            var result = SharpCompress.Archives.ArchiveFactory.Open(tarStream, new SharpCompress.Readers.ReaderOptions { LeaveStreamOpen = false });
            source = null;
            return result;
        }
        catch
        {
            // The ReferenceEquals check stops the raw file stream from being disposed twice when
            // no wrapper was created; the exception is discarded and null is returned.
            seekableTempStream?.Dispose();

            if (!ReferenceEquals(tarStream, source))
            {
                tarStream?.Dispose();
            }

            source?.Dispose();
            return null;
        }
    }

  public async void ReadCab(string inCab)
  {
    // Same async void pattern as the other readers: exceptions from the core reader are caught
    // here and shown.
    try
    {
      await ReadCabCoreAsync(inCab);
    }
    catch (Exception ex)
    {
      await ShowArchiveReadErrorAsync(inCab, ex);
    }
  }

  private async Task ReadCabCoreAsync(string inCab)
  {
    this.UsingZip = false;
    this.UsingIso = false;
    this.UsingCab = true;
    this.UsingTar = false;
    SetSevenZipSolidArchive(false);

    DirList.Clear();
    this.ArcEntries.Clear();

    // The cabinet's file list is read once and used for the header count, the stats and the
    // navigation index.
    var cabInfo = new Microsoft.Deployment.Compression.Cab.CabInfo(inCab);
    var cabEntries = cabInfo.GetFiles();
    long entriesCount = cabEntries.Count;

    UpdateHeaderInfo(entriesCount);

    // The stats are built before BuildCabNavigationIndex fills DirList.
    cArcStats = CreateCabStats(cabEntries);

    int fontFileCount = BuildCabNavigationIndex(cabEntries);

    if (fontFileCount > 0)
    {
      btnInstallFonts.Visibility = Visibility.Visible;
    }

    this.dWait = new dlgWait { XamlRoot = this.Content.XamlRoot, TitleText = StringUtils.GetResString("waitScanningArchive") };
    ShowArchiveWaitDialogAsync();

    rootNode = new TreeViewNode { Content = Path.GetFileName(ActiveFile.Path) };
    await PopulateTreeView(rootNode, DirList);

    if (DirList.Count < 1)
    {
      this.tv1.Visibility = Visibility.Collapsed;
      this.splitter1.Visibility = Visibility.Collapsed;
    }
    else
    {
      tv1.RootNodes.Clear();
      tv1.RootNodes.Add(rootNode);
      this.tv1.Visibility = Visibility.Visible;
      this.splitter1.Visibility = Visibility.Visible;
      rootNode.IsExpanded = rootNode.HasChildren;
    }

    await HideArchiveWaitDialogAsync();

    if (tv1.RootNodes.Count == 0)
    {
      ShowDataByNode(null);
    }
    else
    {
      ShowDataByNode(tv1.RootNodes.First());
    }

    SetBreadCrumb(string.Empty);
    ApplyCurrentArchiveSort();
  }

  /// <summary>
  /// Sizes are summed from each file's Length, and the ratio fields are zero. The stats describe
  /// ActiveFile.Path, and their EntryList is a separate list of rows built from the cabinet
  /// entries, not ArcEntries.
  /// </summary>
  private ArcStats CreateCabStats(IList<Microsoft.Deployment.Compression.Cab.CabFileInfo> cabEntries)
  {
    long cabOriginalSize = cabEntries.Sum(entry => entry.Length);

    return new ArcStats
    {
      MinRatio = 0,
      AvgRatio = 0,
      MaxRatio = 0,
      ArcSize = new FileInfo(ActiveFile.Path).Length,
      ArcEntriesCount = cabEntries.Count,
      DirEntriesCount = this.DirList.Count,
      ArcAttrs = File.GetAttributes(ActiveFile.Path),
      ExtList = cabEntries
          .Select(entry => Path.GetExtension(entry.Name))
          .Where(ext => !string.IsNullOrWhiteSpace(ext))
          .Distinct(StringComparer.OrdinalIgnoreCase)
          .OrderBy(ext => ext)
          .ToList(),
      EntryList = cabEntries.Select(CreateDragEntryFromCabEntry).ToList(),
      LastModified = File.GetLastWriteTime(ActiveFile.Path),
      ArcComment = string.Empty,
      TotOrigSize = cabOriginalSize
    };
  }

    /// <summary>
    /// Handles the selection change event of the archive list control.
    /// </summary>
    /// <param name="sender">The object that triggered the event (the list control).</param>
    /// <param name="e">The event data associated with the selection change.</param>
    private void ListControl_SelectionChanged(
        object sender,
        SelectionChangedEventArgs e) {

      // Only a ListView sender is handled; its selected ArcEntry items are split into files and
      // folders, and their sum becomes the shown-items count.
      if (sender is not ListView listControl) return;

      int selFilesCount = listControl.SelectedItems.OfType<ArcEntry>().Count(entry => !entry.IsDirectory);
      int selDirsCount = listControl.SelectedItems.OfType<ArcEntry>().Count(entry => entry.IsDirectory);

      sbStasBtnItemsShownText.Text = string.Format("{0:#,0}", selFilesCount + selDirsCount);
      UpdateEntriesToolTip();
  }
  private void UpdateEntriesToolTip()
  {
    // The resource format receives the folder, file and shown-item texts as arguments 0, 1 and 2,
    // so it depends on those status bar fields already being set.
    this.sbEntriesTip.Content = string.Format(StringUtils.GetResString("sbEntriesTipFormat"), sbStasBtnFoldersText.Text, sbStasBtnFilesText.Text, sbStasBtnItemsShownText.Text);
  }

  private async Task PopulateTreeView(TreeViewNode rootNode, List<string> lines, string CustomMsg = "", ProgressBar progressBar = null)
  {
    // Nodes are looked up by their cumulative path, and the empty key maps to the root, so
    // repeated prefixes reuse existing nodes instead of creating duplicates.
    Dictionary<string, TreeViewNode> nodeDict = new Dictionary<string, TreeViewNode> { [""] = rootNode };
    int totalLines = lines.Count;
    // Progress is reported about a hundred times: 250 paths give an interval of 2, and 50 paths
    // give 0, which is raised to 1 so every path reports.
    int progressUpdateInterval = totalLines / 100;
    if (progressUpdateInterval <= 0) progressUpdateInterval = 1;

    if (!string.IsNullOrEmpty(CustomMsg))
      this.dWait?.SetTitleMsg(CustomMsg);

    this.dWait?.SetProgress(100);

    for (int lineIndex = 0; lineIndex < totalLines; lineIndex++)
    {
      // Paths are split on the platform separator, so the folder keys in DirList must already use
      // it; for "a\b\c" the nodes for "a", "a\b" and "a\b\c" are found or created in turn.
      string[] nodes = lines[lineIndex].Split(Path.DirectorySeparatorChar);
      string currentPath = "";

      TreeViewNode parentNode = rootNode;
      for (int i = 0; i < nodes.Length; i++)
      {
        if (i > 0) currentPath += Path.DirectorySeparatorChar;
        currentPath += nodes[i];

        if (!nodeDict.ContainsKey(currentPath))
        {
          TreeViewNode newNode = new TreeViewNode();

          // In WIM mode the first segment must be an image number, and int.Parse throws on
          // anything else. A number missing from dicWimImages leaves imageName null, so the node
          // gets an empty label.
          if (i == 0 && this.IsWimMode)
          {
            int imageNum = int.Parse(nodes[i]);
            string imageName = "";
            this.dicWimImages.TryGetValue(imageNum, out imageName);
            newNode.Content = imageName ?? "";
          }
          else
          {
            newNode.Content = nodes[i];
          }

          nodeDict[currentPath] = newNode;
          parentNode.Children.Add(newNode);
        }

        // The current node becomes the parent of the next segment, which nests deeper paths under
        // their prefixes.
        parentNode = nodeDict[currentPath];
      }

      if (lineIndex % progressUpdateInterval == 0)
      {
        // The value is a rounded percentage, so path 124 of 250 reports 50; the one-millisecond
        // delay yields so the dialog can redraw.
        this.dWait?.UpdateValue(Math.Round((double)lineIndex / totalLines * 100));
        await Task.Delay(1);
      }
    }
  }
}
