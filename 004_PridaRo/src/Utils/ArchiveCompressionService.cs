using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DiscUtils.Iso9660;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;
using SevenZip;

namespace PridaRo.Utils;

/// <summary>
/// The create-archive engine behind dlgComprProgress: collects the parcel's files and folders into
/// entry names (path mode, target folder, filters, readme, signature), packs executables with UPX
/// at the top level, and writes the archive kind its name asks for with the writers the program
/// already has. Progress, pause and cancel go through ICompressionInteraction; a cancelled run
/// throws OperationCanceledException and leaves no half-written archive behind.
/// </summary>
internal sealed class ArchiveCompressionService
{
    private const int CopyBufferSize = 81920;

    private readonly CompressionParcel parcel;
    private readonly IsoCreationParcel isoParcel;
    private readonly string archivePath;
    private readonly bool doObfuscation;
    private readonly bool doStrictObfuscation;
    private readonly string upxExePath;
    private readonly ICompressionInteraction ui;
    private readonly List<string> temporaryFolders = new();

    private sealed class SourceEntry
    {
        public string SourcePath;
        public string EntryName;
        public bool IsDirectory;
        public long Size;
    }

    public ArchiveCompressionService(
        CompressionParcel parcel,
        IsoCreationParcel isoParcel,
        string archivePath,
        bool doObfuscation,
        bool doStrictObfuscation,
        string upxExePath,
        ICompressionInteraction interaction)
    {
        this.parcel = parcel;
        this.isoParcel = isoParcel;
        this.archivePath = string.IsNullOrWhiteSpace(archivePath) ? isoParcel?.IsoPath ?? isoParcel?.IsoFile?.Path : archivePath;
        this.doObfuscation = doObfuscation;
        this.doStrictObfuscation = doStrictObfuscation;
        this.upxExePath = upxExePath;
        ui = interaction;
    }

    public Task RunAsync() => Task.Run(Run);

    private void Run()
    {
        // An archive that already holds data is edited (zip update, tar rewrite) and kept on
        // failure; a new or emptied one is removed when the run does not complete.
        bool hadContent = File.Exists(archivePath) && new FileInfo(archivePath).Length > 0;
        bool completed = false;
        try
        {
            ui.ReportPreparing(Path.GetFileName(archivePath));
            if (isoParcel != null)
            {
                WriteIso();
            }
            else
            {
                List<SourceEntry> entries = CollectEntries();
                ThrowIfCanceled();
                if (parcel.cZipCompressionLevel == ComprEnums.zipComprLevel.Brutal)
                    PackExecutables(entries);
                ui.ReportDeterminate();
                WriteArchive(entries);
                ThrowIfCanceled();
                if (doObfuscation && ArchiveObfuscation.IsSupported(archivePath))
                    ShellObfuscationService.Execute(archivePath, doStrictObfuscation, parcel.cExportObfuscatedNames,
                        parcel.cUsePassword ? parcel.cPassword : null);
                if (parcel.cZipCompressionMode == ComprEnums.zipComprMode.Move)
                    DeleteSources(entries);
            }
            completed = true;
        }
        finally
        {
            if (!completed && !hadContent)
                TryDeleteFile(archivePath);
            foreach (string folder in temporaryFolders)
                TryDeleteFolder(folder);
        }
    }

    // ------------------------------------------------------------------ entries

    private List<SourceEntry> CollectEntries()
    {
        var entries = new List<SourceEntry>();
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        ComprEnums.zipPathStorage pathMode = parcel.cZipPathStorage;
        ComprEnums.zipPathStorage filePathMode = ArchivePathStorageHelper.GetDragDropFilePathMode(pathMode, parcel.cUseDragDropPathPolicy);

        List<string> folders = (parcel.cFolderPaths != null && parcel.cFolderPaths.Count > 0
                ? parcel.cFolderPaths
                : parcel.cFolders?.Where(folder => folder != null).Select(folder => folder.Path).ToList() ?? new List<string>())
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Select(path => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        List<string> files = (parcel.cFilePaths != null && parcel.cFilePaths.Count > 0
                ? parcel.cFilePaths
                : parcel.cFiles?.Where(file => file != null).Select(file => file.Path).ToList() ?? new List<string>())
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Select(Path.GetFullPath)
            .ToList();

        // A folder backup stores the folder's content relative to the folder itself.
        if (!string.IsNullOrWhiteSpace(parcel.cBackupSourceFolder) && Directory.Exists(parcel.cBackupSourceFolder))
            AddFolderContent(entries, names, parcel.cBackupSourceFolder, parcel.cBackupSourceFolder, ComprEnums.zipPathStorage.Relative);

        foreach (string folder in folders)
        {
            ThrowIfCanceled();
            if (!Directory.Exists(folder))
                continue;
            string baseFolder = parcel.cRelativeBaseFolder ?? Path.GetDirectoryName(folder) ?? folder;
            if (pathMode != ComprEnums.zipPathStorage.NoPath && !IsSameFolder(folder, baseFolder))
                AddEntry(entries, names, folder, GetEntryName(folder, baseFolder, pathMode), true);
            AddFolderContent(entries, names, folder, baseFolder, pathMode);
        }

        foreach (string file in files)
        {
            ThrowIfCanceled();
            // A file that a selected folder already brings in is not stored twice.
            if (!File.Exists(file) || folders.Any(folder => IsUnderFolder(file, folder, parcel.cZipAddSubfolders)))
                continue;
            if (!PassesFilters(file))
                continue;
            string baseFolder = parcel.cRelativeBaseFolder ?? ArchivePathStorageHelper.GetSingleFileRelativeBaseFolder(file, filePathMode);
            AddEntry(entries, names, file, GetEntryName(file, baseFolder, filePathMode), false);
        }

        // Readme and signature go to the root of the target folder.
        foreach (string extra in new[] { parcel.cZipReadmePath, parcel.cZipSignPath })
        {
            if (!string.IsNullOrWhiteSpace(extra) && File.Exists(extra))
                AddEntry(entries, names, extra, GetEntryName(extra, Path.GetDirectoryName(extra), ComprEnums.zipPathStorage.Relative), false);
        }

        return entries;
    }

    private void AddFolderContent(List<SourceEntry> entries, HashSet<string> names, string folder, string baseFolder, ComprEnums.zipPathStorage pathMode)
    {
        SearchOption depth = parcel.cZipAddSubfolders || !string.IsNullOrWhiteSpace(parcel.cBackupSourceFolder)
            ? SearchOption.AllDirectories
            : SearchOption.TopDirectoryOnly;
        if (pathMode != ComprEnums.zipPathStorage.NoPath)
        {
            foreach (string directory in Directory.EnumerateDirectories(folder, "*", depth).OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
            {
                if (PassesFilters(directory, directory: true))
                    AddEntry(entries, names, directory, GetEntryName(directory, baseFolder, pathMode), true);
            }
        }

        foreach (string file in Directory.EnumerateFiles(folder, "*", depth).OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
        {
            ThrowIfCanceled();
            if (PassesFilters(file))
                AddEntry(entries, names, file, GetEntryName(file, baseFolder, pathMode), false);
        }
    }

    private bool PassesFilters(string path, bool directory = false)
    {
        FileAttributes attributes = File.GetAttributes(path);
        if (!parcel.cZipAddHiddenSystem && (attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
            return false;
        if (!directory && parcel.cZipAddOnlyWithArchive && (attributes & FileAttributes.Archive) == 0)
            return false;
        return true;
    }

    private string GetEntryName(string path, string baseFolder, ComprEnums.zipPathStorage pathMode)
    {
        string stored = ArchivePathStorageHelper.GetStoredPath(path, baseFolder, pathMode);
        string name = ArchivePathStorageHelper.BuildArchiveEntryName(stored, pathMode, parcel.cArchiveTargetPath);
        return name.Replace('\\', '/').Trim('/');
    }

    private static void AddEntry(List<SourceEntry> entries, HashSet<string> names, string path, string entryName, bool isDirectory)
    {
        if (string.IsNullOrWhiteSpace(entryName) || !names.Add((isDirectory ? "d:" : "f:") + entryName))
            return;
        entries.Add(new SourceEntry
        {
            SourcePath = path,
            EntryName = entryName,
            IsDirectory = isDirectory,
            Size = isDirectory ? 0 : new FileInfo(path).Length
        });
    }

    private static bool IsSameFolder(string a, string b) =>
        string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);

    private static bool IsUnderFolder(string file, string folder, bool includeSubfolders)
    {
        string parent = Path.GetDirectoryName(file) ?? string.Empty;
        if (IsSameFolder(parent, folder))
            return true;
        return includeSubfolders && parent.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    // ------------------------------------------------------------------ writers

    private void WriteArchive(List<SourceEntry> entries)
    {
        string name = Path.GetFileName(archivePath).ToLowerInvariant();
        string extension = Path.GetExtension(name);

        if (TarArchiveEditor.IsTarArchivePath(archivePath))
            WriteTar(entries);
        else if (extension == ".zip")
            WriteZip(entries);
        else if (extension == ".deb" || extension == ".rpm")
            WriteLinuxPackage(entries, extension == ".deb");
        else if (extension == ".cab")
            WriteCab(entries);
        else if (extension == ".sqx")
            WriteSqx(entries);
        else if (extension is ".gz" or ".bz2" or ".xz" or ".z")
            WriteSingleStream(entries, extension);
        else if (extension == ".7z")
            WriteSevenZip(entries);
        else
            throw new InvalidOperationException(StringUtils.GetResString("localizedMessageC0221EFF494B"));
    }

    private void WriteZip(List<SourceEntry> entries)
    {
        if (File.Exists(archivePath) && new FileInfo(archivePath).Length > 0)
        {
            UpdateZip(entries);
            return;
        }

        bool usePassword = parcel.cUsePassword && !string.IsNullOrEmpty(parcel.cPassword);
        int aesKeySize = !usePassword ? 0 : parcel.cZipEncryptionAlgo switch
        {
            ComprEnums.zipEncryptionAlgo.AES128 => 128,
            ComprEnums.zipEncryptionAlgo.AES256 => 256,
            _ => 0
        };

        long totalBytes = entries.Sum(entry => entry.Size);
        long doneBytes = 0;
        using (var output = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None))
        using (var zip = new CancelableZipOutputStream(output, () => ui.IsCancellationRequested))
        {
            zip.SetLevel(GetDeflateLevel());
            zip.UseZip64 = UseZip64.Dynamic;
            if (usePassword)
                zip.Password = parcel.cPassword;

            for (int i = 0; i < entries.Count; i++)
            {
                SourceEntry entry = entries[i];
                WaitIfPaused();
                ThrowIfCanceled();
                var zipEntry = new ZipEntry(entry.IsDirectory ? entry.EntryName + "/" : entry.EntryName)
                {
                    DateTime = entry.IsDirectory ? Directory.GetLastWriteTime(entry.SourcePath) : File.GetLastWriteTime(entry.SourcePath),
                    IsUnicodeText = true
                };
                if (!entry.IsDirectory)
                {
                    zipEntry.Size = entry.Size;
                    if (aesKeySize > 0)
                        zipEntry.AESKeySize = aesKeySize;
                }
                zip.PutNextEntry(zipEntry);
                if (!entry.IsDirectory)
                    doneBytes = CopyWithProgress(entry, zip, i, entries.Count, doneBytes, totalBytes);
                zip.CloseEntry();
                ui.ReportProgress(entry.EntryName, i + 1, entries.Count, doneBytes, totalBytes);
                ResetArchiveAttribute(entry, parcel.cZipResetArchive);
            }

            ThrowIfCanceled();
            zip.Finish();
        }
    }

    /// <summary>
    /// Adds to a zip that already holds entries: Add keeps an entry that is already there, Update
    /// and Move replace it.
    /// </summary>
    private void UpdateZip(List<SourceEntry> entries)
    {
        using var zip = new ZipFile(archivePath);
        if (parcel.cUsePassword && !string.IsNullOrEmpty(parcel.cPassword))
            zip.Password = parcel.cPassword;
        zip.BeginUpdate();
        for (int i = 0; i < entries.Count; i++)
        {
            SourceEntry entry = entries[i];
            WaitIfPaused();
            if (ui.IsCancellationRequested)
            {
                zip.AbortUpdate();
                ThrowIfCanceled();
            }
            string name = entry.IsDirectory ? entry.EntryName + "/" : entry.EntryName;
            if (parcel.cZipCompressionMode == ComprEnums.zipComprMode.Add && zip.FindEntry(name, true) >= 0)
                continue;
            if (entry.IsDirectory)
                zip.AddDirectory(name);
            else
                zip.Add(entry.SourcePath, name);
            ui.ReportProgress(entry.EntryName, i + 1, entries.Count, 0, 0);
        }
        zip.CommitUpdate();
        foreach (SourceEntry entry in entries)
            ResetArchiveAttribute(entry, parcel.cZipResetArchive);
    }

    private void WriteTar(List<SourceEntry> entries)
    {
        var files = entries.Where(entry => !entry.IsDirectory).ToDictionary(entry => entry.EntryName, entry => entry.SourcePath, StringComparer.OrdinalIgnoreCase);
        var directories = entries.Where(entry => entry.IsDirectory).ToDictionary(entry => entry.EntryName, entry => entry.SourcePath, StringComparer.OrdinalIgnoreCase);
        long totalBytes = entries.Sum(entry => entry.Size);
        long finishedBytes = 0;
        int done = 0;
        string current = null;
        // TarArchiveEditor writes through a temporary file and replaces the target only at the
        // end, so throwing from its progress callback cancels without touching the archive.
        TarArchiveEditor.AddOrUpdateEntries(archivePath, files, directories, (entry, bytes, size) =>
        {
            WaitIfPaused();
            ThrowIfCanceled();
            if (!files.ContainsKey(entry.TrimEnd('/')) && !directories.ContainsKey(entry.TrimEnd('/')))
                return;
            if (entry != current)
            {
                current = entry;
                done++;
            }
            ui.ReportFileProgress(entry, bytes, size);
            if (bytes >= size)
                finishedBytes += size;
            ui.ReportProgress(entry, done, entries.Count, finishedBytes, totalBytes);
        });
    }

    private void WriteLinuxPackage(List<SourceEntry> entries, bool deb)
    {
        LinuxPackageMetadata metadata = parcel.cLinuxPackageMetadata
            ?? throw new InvalidOperationException(StringUtils.GetResString("localizedMessage6EA04C4AB6ED"));
        List<LinuxPackageEntry> packageEntries = entries.Select(entry => new LinuxPackageEntry
        {
            PackagePath = entry.EntryName,
            SourcePath = entry.SourcePath,
            IsDirectory = entry.IsDirectory,
            Size = entry.Size,
            LastWriteTime = entry.IsDirectory ? Directory.GetLastWriteTime(entry.SourcePath) : File.GetLastWriteTime(entry.SourcePath),
            // rwxr-xr-x for folders, rw-r--r-- for files.
            Mode = entry.IsDirectory ? Convert.ToInt32("755", 8) : Convert.ToInt32("644", 8)
        }).ToList();
        long totalBytes = packageEntries.Sum(entry => entry.IsDirectory ? 0 : entry.Size);
        long doneBytes = 0;
        Action<LinuxPackageEntry, int, int> progress = (entry, done, total) =>
        {
            doneBytes += entry.IsDirectory ? 0 : entry.Size;
            ui.ReportProgress(entry.PackagePath, done, total, doneBytes, totalBytes);
            WaitIfPaused();
        };
        if (deb)
            DebPackageBuilder.Build(archivePath, metadata, packageEntries, progress, () => ui.IsCancellationRequested);
        else
            RpmPackageBuilder.Build(archivePath, metadata, packageEntries, progress, () => ui.IsCancellationRequested);
        ThrowIfCanceled();
    }

    /// <summary>
    /// One file into .gz/.bz2 (SharpZipLib), .xz (7-Zip) or .Z (TarArchiveEditor's compress
    /// writer); the dialog lets only one file through for these.
    /// </summary>
    private void WriteSingleStream(List<SourceEntry> entries, string extension)
    {
        SourceEntry entry = entries.FirstOrDefault(item => !item.IsDirectory)
            ?? throw new InvalidOperationException(StringUtils.GetResString("localizedMessage16583DB5D396"));
        if (extension == ".z")
        {
            TarArchiveEditor.WriteUnixCompressArchive(entry.SourcePath, archivePath);
        }
        else if (extension == ".xz")
        {
            WriteSevenZip(new List<SourceEntry> { entry }, OutArchiveFormat.XZ);
            return;
        }
        else
        {
            using var output = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None);
            Stream compressor = extension == ".gz"
                ? new GZipOutputStream(output) { FileName = Path.GetFileName(entry.SourcePath) }
                : new BZip2OutputStream(output, Math.Clamp(GetDeflateLevel(), 1, 9));
            if (compressor is GZipOutputStream gzip)
                gzip.SetLevel(GetDeflateLevel());
            using (compressor)
                CopyWithProgress(entry, compressor, 0, 1, 0, entry.Size);
        }
        ui.ReportProgress(entry.EntryName, 1, 1, entry.Size, entry.Size);
    }

    private void WriteSevenZip(List<SourceEntry> entries, OutArchiveFormat format = OutArchiveFormat.SevenZip)
    {
        SevenZipCompressor.SetLibraryPath(FileUtils.GetSevenZipLibs("ArchiveCompressionService"));
        var compressor = new SevenZipCompressor
        {
            ArchiveFormat = format,
            CompressionMode = File.Exists(archivePath) && new FileInfo(archivePath).Length > 0 ? CompressionMode.Append : CompressionMode.Create,
            // Single-file .xz takes the level list of the other single-file streams (0..9, the top
            // entry 10) on 7-Zip's scale, as the conversions map it.
            CompressionLevel = format == OutArchiveFormat.XZ
                ? PridaRo.MainWindow.GetSevenZipCompressionLevel((int)parcel.cZipCompressionLevel)
                : parcel.c7zCompressionLevel,
            // Level None ("stored") stores: the dialog clears the method, and 7-Zip given LZMA2 at level 0 compresses.
            CompressionMethod = format != OutArchiveFormat.SevenZip ? SevenZip.CompressionMethod.Default
                : parcel.c7zCompressionLevel == SevenZip.CompressionLevel.None ? SevenZip.CompressionMethod.Copy : parcel.c7zCompressionMethod,
            DirectoryStructure = true,
            PreserveDirectoryRoot = false
        };
        // The dialog's 7z options as 7-Zip method switches; PPMd takes its dictionary as "mem" and its
        // word size as the model order "o", BZip2 has no word size. Unset values keep 7-Zip's defaults.
        if (format == OutArchiveFormat.SevenZip && parcel.c7zCompressionLevel != SevenZip.CompressionLevel.None)
        {
            bool ppmd = parcel.c7zCompressionMethod == SevenZip.CompressionMethod.Ppmd;
            if (!string.IsNullOrEmpty(parcel.c7zDictionarySize))
                compressor.CustomParameters[ppmd ? "mem" : "d"] = parcel.c7zDictionarySize;
            if (parcel.c7zWordSize > 0 && parcel.c7zCompressionMethod != SevenZip.CompressionMethod.BZip2)
                compressor.CustomParameters[ppmd ? "o" : "fb"] = parcel.c7zWordSize.ToString();
            if (parcel.c7zCpuThreads > 0)
                compressor.CustomParameters["mt"] = parcel.c7zCpuThreads.ToString();
            compressor.CustomParameters["s"] = parcel.c7zSolidBlock ? "on" : "off";
        }
        if (format == OutArchiveFormat.SevenZip)
        {
            // "tr" stores the file attributes; the archive bits recorded by an archive conversion
            // are put back on the sources first, as for cabinets.
            compressor.CustomParameters["tr"] = parcel.c7zPreserveFileAttributes ? "on" : "off";
            foreach (SourceEntry entry in entries.Where(item => !item.IsDirectory))
            {
                if (!parcel.c7zPreserveArchiveAttribute && parcel.c7zSourceArchiveAttributes != null
                    && parcel.c7zSourceArchiveAttributes.TryGetValue(Path.GetFullPath(entry.SourcePath), out bool archiveBit))
                {
                    FileAttributes attributes = File.GetAttributes(entry.SourcePath);
                    File.SetAttributes(entry.SourcePath, archiveBit ? attributes | FileAttributes.Archive : attributes & ~FileAttributes.Archive);
                }
            }
        }
        int done = 0;
        compressor.FileCompressionStarted += (sender, e) =>
        {
            WaitIfPaused();
            e.Cancel = ui.IsCancellationRequested;
            ui.ReportProgress(e.FileName, done++, entries.Count, 0, 0);
        };
        Dictionary<string, string> files = entries.Where(entry => !entry.IsDirectory)
            .ToDictionary(entry => entry.EntryName, entry => entry.SourcePath, StringComparer.OrdinalIgnoreCase);
        string password = parcel.cUsePassword && !string.IsNullOrEmpty(parcel.cPassword) ? parcel.cPassword : null;
        if (format == OutArchiveFormat.XZ)
            compressor.CompressFiles(archivePath, files.Values.ToArray());
        else
            compressor.CompressFileDictionary(files, archivePath, password);
        ThrowIfCanceled();
        foreach (SourceEntry entry in entries)
            ResetArchiveAttribute(entry, parcel.c7zResetArchiveAttribute);
    }

    /// <summary>
    /// Cabinets are built by Windows' makecab from a directive file; the dates and archive bits
    /// recorded by an archive conversion are put back on the sources first, since the cabinet
    /// takes both from the files.
    /// </summary>
    private void WriteCab(List<SourceEntry> entries)
    {
        foreach (SourceEntry entry in entries.Where(item => !item.IsDirectory))
        {
            string key = Path.GetFullPath(entry.SourcePath);
            if (parcel.cCabSourceLastWriteTimes != null && parcel.cCabSourceLastWriteTimes.TryGetValue(key, out DateTime time))
                File.SetLastWriteTime(entry.SourcePath, time);
            if (parcel.cCabSourceArchiveAttributes != null && parcel.cCabSourceArchiveAttributes.TryGetValue(key, out bool archiveBit))
            {
                FileAttributes attributes = File.GetAttributes(entry.SourcePath);
                File.SetAttributes(entry.SourcePath, archiveBit ? attributes | FileAttributes.Archive : attributes & ~FileAttributes.Archive);
            }
        }

        string work = CreateTemporaryFolder();
        string directives = Path.Combine(work, "archive.ddf");
        var ddf = new StringBuilder();
        ddf.AppendLine(".OPTION EXPLICIT");
        ddf.AppendLine(".Set CabinetNameTemplate=\"" + Path.GetFileName(archivePath) + "\"");
        ddf.AppendLine(".Set DiskDirectoryTemplate=\"" + work + "\"");
        ddf.AppendLine(".Set Cabinet=on");
        ddf.AppendLine(".Set MaxDiskSize=0");
        ddf.AppendLine(".Set UniqueFiles=off");
        ddf.AppendLine(".Set RptFileName=\"" + Path.Combine(work, "setup.rpt") + "\"");
        ddf.AppendLine(".Set InfFileName=\"" + Path.Combine(work, "setup.inf") + "\"");
        ddf.AppendLine(parcel.cZipCompressionLevel switch
        {
            ComprEnums.zipComprLevel.None => ".Set Compress=off",
            ComprEnums.zipComprLevel.Fastest => ".Set Compress=on\r\n.Set CompressionType=MSZIP",
            ComprEnums.zipComprLevel.Medium => ".Set Compress=on\r\n.Set CompressionType=LZX\r\n.Set CompressionMemory=15",
            _ => ".Set Compress=on\r\n.Set CompressionType=LZX\r\n.Set CompressionMemory=21"
        });
        foreach (SourceEntry entry in entries.Where(item => !item.IsDirectory))
            ddf.AppendLine("\"" + entry.SourcePath + "\" \"" + entry.EntryName.Replace('/', '\\') + "\"");
        File.WriteAllText(directives, ddf.ToString(), Encoding.Default);

        ui.ReportPreparing(Path.GetFileName(archivePath));
        RunTool("makecab.exe", "/F \"" + directives + "\"", work);
        ThrowIfCanceled();
        File.Copy(Path.Combine(work, Path.GetFileName(archivePath)), archivePath, true);
        ui.ReportProgress(Path.GetFileName(archivePath), entries.Count, entries.Count, 1, 1);
    }

    /// <summary>
    /// SQX compresses one folder, so the entries are staged under their archive names first.
    /// </summary>
    private void WriteSqx(List<SourceEntry> entries)
    {
        string stage = CreateTemporaryFolder();
        long totalBytes = entries.Sum(entry => entry.Size);
        long doneBytes = 0;
        for (int i = 0; i < entries.Count; i++)
        {
            SourceEntry entry = entries[i];
            WaitIfPaused();
            ThrowIfCanceled();
            string target = Path.Combine(stage, entry.EntryName.Replace('/', Path.DirectorySeparatorChar));
            if (entry.IsDirectory)
            {
                Directory.CreateDirectory(target);
                continue;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(entry.SourcePath, target, true);
            doneBytes += entry.Size;
            ui.ReportProgress(entry.EntryName, i + 1, entries.Count, doneBytes, totalBytes);
        }
        ui.ReportPreparing(Path.GetFileName(archivePath));
        SqxCompressor.CreateArchive(
            archivePath,
            stage,
            (int)parcel.cZipCompressionLevel,
            parcel.cSqxVolumeSize,
            parcel.cSqxSolidCompression,
            parcel.cUsePassword ? parcel.cPassword ?? string.Empty : string.Empty);
    }

    /// <summary>
    /// ISO 9660 (with Joliet) is built with DiscUtils from IsoCreationHelper's plan, then the boot
    /// catalogue is completed by IsoBootHelper; UDF goes through Windows' IMAPI2 image builder.
    /// </summary>
    private void WriteIso()
    {
        IsoBuildPlan plan = IsoCreationHelper.CreateBuildPlan(isoParcel, out List<string> duplicates);
        if (duplicates.Count > 0)
            ui.Notify(StringUtils.GetResString("isoCreationErrorTitle"), string.Join("\n", duplicates), CompressionNoticeKind.Warning);
        if (isoParcel.BootOptions != null)
            IsoBootHelper.Validate(isoParcel.BootOptions);
        string label = IsoCreationHelper.NormalizeVolumeIdentifier(isoParcel.VolumeIdentifier);

        if (isoParcel.FileSystemKind == IsoFileSystemKind.Udf)
        {
            WriteUdf(plan, label);
            return;
        }

        var builder = new CDBuilder { UseJoliet = isoParcel.UseJoliet, VolumeIdentifier = label };
        var streams = new List<Stream>();
        try
        {
            foreach (string directory in plan.Directories)
                builder.AddDirectory(directory);
            if (isoParcel.BootOptions?.HasBios == true)
            {
                Stream boot = IsoBootHelper.OpenImage(isoParcel.BootOptions.BiosImagePath);
                streams.Add(boot);
                builder.SetBootImage(boot, isoParcel.BootOptions.Emulation, isoParcel.BootOptions.LoadSegment);
            }
            for (int i = 0; i < plan.Files.Count; i++)
            {
                WaitIfPaused();
                ThrowIfCanceled();
                IsoBuildEntry file = plan.Files[i];
                builder.AddFile(file.IsoPath, file.SourcePath);
                ui.ReportProgress(file.IsoPath, i + 1, plan.Files.Count, 0, 0);
            }
            ui.ReportPreparing(Path.GetFileName(archivePath));
            using (var output = new FileStream(archivePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            using (Stream image = builder.Build())
            {
                byte[] buffer = new byte[CopyBufferSize];
                long done = 0;
                int read;
                while ((read = image.Read(buffer, 0, buffer.Length)) > 0)
                {
                    WaitIfPaused();
                    ThrowIfCanceled();
                    output.Write(buffer, 0, read);
                    done += read;
                    ui.ReportFileProgress(Path.GetFileName(archivePath), done, image.Length);
                }
            }
        }
        finally
        {
            foreach (Stream stream in streams)
                stream.Dispose();
        }
        IsoBootHelper.CompleteImage(archivePath, isoParcel.BootOptions);
    }

    /// <summary>
    /// IMAPI2FS (late-bound COM, Windows only): the plan is staged in a folder that the image
    /// builder adds as the root tree, and the result stream is copied to the target.
    /// </summary>
    private void WriteUdf(IsoBuildPlan plan, string label)
    {
        string stage = CreateTemporaryFolder();
        foreach (string directory in plan.Directories)
            Directory.CreateDirectory(Path.Combine(stage, directory.TrimStart('\\', '/')));
        for (int i = 0; i < plan.Files.Count; i++)
        {
            WaitIfPaused();
            ThrowIfCanceled();
            IsoBuildEntry file = plan.Files[i];
            string target = Path.Combine(stage, file.IsoPath.TrimStart('\\', '/'));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file.SourcePath, target, true);
            ui.ReportProgress(file.IsoPath, i + 1, plan.Files.Count, 0, 0);
        }

        Type imageType = Type.GetTypeFromProgID("IMAPI2FS.MsftFileSystemImage")
            ?? throw new PlatformNotSupportedException(StringUtils.GetResString("isoCreationUdfUnavailable"));
        dynamic image = Activator.CreateInstance(imageType)!;
        image.FileSystemsToCreate = 4; // FsiFileSystemUDF
        image.VolumeName = label;
        image.Root.AddTree(stage, false);
        dynamic result = image.CreateResultImage();
        var source = (System.Runtime.InteropServices.ComTypes.IStream)result.ImageStream;
        using var output = new FileStream(archivePath, FileMode.Create, FileAccess.Write, FileShare.None);
        byte[] buffer = new byte[CopyBufferSize];
        IntPtr readCount = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(int));
        try
        {
            while (true)
            {
                ThrowIfCanceled();
                source.Read(buffer, buffer.Length, readCount);
                int read = System.Runtime.InteropServices.Marshal.ReadInt32(readCount);
                if (read <= 0)
                    break;
                output.Write(buffer, 0, read);
            }
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(readCount);
        }
    }

    // ------------------------------------------------------------------ UPX

    /// <summary>
    /// The top level packs each executable with UPX before it is stored: a copy is packed in a
    /// temporary folder and stored instead of the original; a file UPX refuses stays as it was.
    /// </summary>
    private void PackExecutables(List<SourceEntry> entries)
    {
        if (parcel.cUpxOptions == null || string.IsNullOrWhiteSpace(upxExePath) || !File.Exists(upxExePath))
            return;
        string work = CreateTemporaryFolder();
        string arguments = BuildUpxArguments(parcel.cUpxOptions);
        int index = 0;
        foreach (SourceEntry entry in entries.Where(item => !item.IsDirectory && IsUpxCandidate(item.SourcePath)).ToList())
        {
            ThrowIfCanceled();
            ui.ReportPreparing(entry.EntryName);
            string packed = Path.Combine(work, (index++).ToString(), Path.GetFileName(entry.SourcePath));
            Directory.CreateDirectory(Path.GetDirectoryName(packed)!);
            if (RunTool(upxExePath, arguments + " -o \"" + packed + "\" \"" + entry.SourcePath + "\"", work, throwOnError: false) == 0 && File.Exists(packed))
            {
                entry.SourcePath = packed;
                entry.Size = new FileInfo(packed).Length;
            }
        }
    }

    internal static string BuildUpxArguments(UpxOptions options)
    {
        var arguments = new List<string> { "-q", "-" + Math.Clamp(options.CompressionLevel, 1, 9) };
        if (options.UseBest) arguments.Add("--best");
        if (options.UseUltraBrute) arguments.Add("--ultra-brute");
        else if (options.UseBrute) arguments.Add("--brute");
        if (options.UseLzma) arguments.Add("--lzma");
        if (options.UseAllMethods) arguments.Add("--all-methods");
        if (options.UseAllFilters) arguments.Add("--all-filters");
        arguments.Add("--compress-icons=" + Math.Clamp(options.CompressIcons, 0, 3));
        arguments.Add("--compress-exports=" + (options.CompressExports ? 1 : 0));
        arguments.Add("--compress-resources=" + (options.CompressResources ? 1 : 0));
        arguments.Add("--strip-relocs=" + (options.StripRelocations ? 1 : 0));
        arguments.Add("--overlay=" + (string.IsNullOrWhiteSpace(options.OverlayMode) ? "copy" : options.OverlayMode));
        if (options.Force) arguments.Add("--force");
        if (options.Backup) arguments.Add("-k");
        return string.Join(" ", arguments);
    }

    private static bool IsUpxCandidate(string path) =>
        Path.GetExtension(path).ToLowerInvariant() is ".exe" or ".dll" or ".ocx" or ".vbx";

    // ------------------------------------------------------------------ helpers

    private int RunTool(string fileName, string arguments, string workingDirectory, bool throwOnError = true)
    {
        using var process = Process.Start(new ProcessStartInfo(fileName, arguments)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            WorkingDirectory = workingDirectory,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        }) ?? throw new InvalidOperationException(fileName);
        Task<string> errors = process.StandardError.ReadToEndAsync();
        Task<string> outputText = process.StandardOutput.ReadToEndAsync();
        while (!process.WaitForExit(100))
        {
            if (ui.IsCancellationRequested)
            {
                try { process.Kill(true); } catch (InvalidOperationException) { }
                ThrowIfCanceled();
            }
        }
        if (throwOnError && process.ExitCode != 0)
            throw new InvalidOperationException(fileName + ": " + (errors.Result + outputText.Result).Trim());
        return process.ExitCode;
    }

    private long CopyWithProgress(SourceEntry entry, Stream destination, int index, int count, long doneBytes, long totalBytes)
    {
        using var source = new FileStream(entry.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        byte[] buffer = new byte[CopyBufferSize];
        long fileBytes = 0;
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            WaitIfPaused();
            ThrowIfCanceled();
            destination.Write(buffer, 0, read);
            fileBytes += read;
            ui.ReportFileProgress(entry.EntryName, fileBytes, entry.Size);
        }
        ui.ReportProgress(entry.EntryName, index, count, doneBytes + fileBytes, totalBytes);
        return doneBytes + fileBytes;
    }

    private void ResetArchiveAttribute(SourceEntry entry, bool reset)
    {
        if (!reset || entry.IsDirectory)
            return;
        FileAttributes attributes = File.GetAttributes(entry.SourcePath);
        if ((attributes & FileAttributes.Archive) != 0)
            File.SetAttributes(entry.SourcePath, attributes & ~FileAttributes.Archive);
    }

    private void DeleteSources(List<SourceEntry> entries)
    {
        foreach (SourceEntry entry in entries.Where(item => !item.IsDirectory))
            TryDeleteFile(entry.SourcePath);
    }

    /// <summary>Deflate level 0..9; the levels above 9 (Brutal/Perfect/Insane) use 9.</summary>
    private int GetDeflateLevel() => Math.Clamp((int)parcel.cZipCompressionLevel, 0, 9);

    private string CreateTemporaryFolder()
    {
        string root = !string.IsNullOrWhiteSpace(parcel?.cSessionFolder) ? parcel.cSessionFolder
            : !string.IsNullOrWhiteSpace(isoParcel?.SessionFolder) ? isoParcel.SessionFolder
            : Path.GetTempPath();
        string folder = Path.Combine(root, "compress-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        temporaryFolders.Add(folder);
        return folder;
    }

    private void WaitIfPaused()
    {
        while (ui.IsPaused && !ui.IsCancellationRequested)
            Thread.Sleep(100);
    }

    private void ThrowIfCanceled()
    {
        if (ui.IsCancellationRequested)
            throw new OperationCanceledException();
    }

    private static void TryDeleteFile(string path)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                File.Delete(path);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }

    private static void TryDeleteFolder(string path)
    {
        try
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
