/*
 * Turns WIM image XML metadata into an aligned text report, keeps several extension lists, some
 * filtered once at type initialization by a release-channel flag, and tracks count, byte and time
 * budgets for nested-archive scans. XmlToTxt drives the recursive ParseElement, which flattens
 * each IMAGE element into dotted keys that XmlToTxt then writes as one padded line per key. Most
 * other helpers read a file or image through Windows Storage APIs and return bytes, a base64
 * string, a data URI or a stream. The rest shorten names to file names, hash paths, probe archives
 * with SevenZip and show a warning dialog over the restored main window.
 */
#region "Imports"
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System.Diagnostics;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using WinRT.Interop;

using PridaRo.Dialogs;
using static System.Environment;
using WinUIEx;
#endregion

namespace PridaRo.Utils;

static partial class FileUtils
{

    #region "Public functions"
    /// <summary>
    /// Returns false only if creating or writing the output file throws; a parse error in xmlString
    /// propagates to the caller.
    /// </summary>
    public static bool XmlToTxt(string xmlString, string outputFile, string wimFile)
    {
        XDocument xmlDoc = XDocument.Parse(xmlString);
        Dictionary<string, string> keyValuePairs = [];

        // Image numbers start at 1, so keys read IMAGE[1].NAME, IMAGE[2].NAME and so on, and a
        // separator key with an empty value follows each image's entries.
        int imgIndex = 0;
        foreach (XElement imgElement in xmlDoc.Descendants("IMAGE"))
        {
            imgIndex++;
            ParseElement(imgElement, keyValuePairs, $"IMAGE[{imgIndex}]");
            keyValuePairs[$"--- --- [{imgIndex}] --- ---"] = "";
        }

        // Every key is right-aligned to this width. If the longest key has 20 characters,
        // IMAGE[1].NAME (13) gets 7 leading spaces. With no IMAGE elements the dictionary is
        // empty, and Max throws here, outside the try.
        int longestStringLength = keyValuePairs.Keys.Max(k => k.Length);

        try
        {
            using StreamWriter sw = new(outputFile);
            sw.WriteLine(StringUtils.GetResString("dlgWimTxtHeader") + " " + Path.GetFileName(wimFile));
            sw.WriteLine("------------------------------------------");
            sw.WriteLine();

            // The format width equals the padded length, so it adds no spaces. Each line is the
            // padded key, a colon, a tab, then the value.
            foreach (KeyValuePair<string, string> kvp in keyValuePairs)
                sw.WriteLine("{0, -" + longestStringLength.ToString() + "}:\t{1}", kvp.Key.PadLeft(longestStringLength), kvp.Value);

        }
        catch { return false; }

        return true;
    }

    /// <summary>
    /// Leaf elements and attributes become entries under their dotted path. Repeated sibling names
    /// produce the same key, so the last value wins.
    /// </summary>
    private static void ParseElement(XElement element, Dictionary<string, string> keyValuePairs, string parentPath = "")
    {
        foreach (XElement childElement in element.Elements())
        {
            // An element that has children adds no entry of its own. Only its descendants, and any
            // attributes it has, are stored.
            string childPath = string.IsNullOrEmpty(parentPath) ? childElement.Name.LocalName : parentPath + "." + childElement.Name.LocalName;
            if (childElement.HasElements)
                ParseElement(childElement, keyValuePairs, childPath);
            else
                keyValuePairs[childPath] = childElement.Value;
        }

        foreach (XAttribute attribute in element.Attributes())
        {
            // Attribute keys carry an @ before the name, so an attribute and a child element with
            // the same name get different keys.
            string attributePath = string.IsNullOrEmpty(parentPath) ? "@" + attribute.Name.LocalName : parentPath + ".@" + attribute.Name.LocalName;
            keyValuePairs[attributePath] = attribute.Value;
        }

        // Runs after the children of a CREATIONTIME or LASTMODIFICATIONTIME element are stored, so
        // the raw HIGHPART and LOWPART entries stay and a readable UTC timestamp is added beside
        // them.
        if (parentPath.EndsWith("CREATIONTIME") || parentPath.EndsWith("LASTMODIFICATIONTIME"))
        {
            long highPart = Convert.ToInt64(element.Element("HIGHPART").Value, 16);
            long lowPart = Convert.ToInt64(element.Element("LOWPART").Value, 16);
            // HIGHPART and LOWPART are parsed as hex and combined into a 64-bit FILETIME count of
            // 100-nanosecond ticks since 1601 UTC. For example, high 1 and low 0 give 4294967296
            // ticks, about 429 seconds after that start.
            DateTime fileTime = DateTime.FromFileTimeUtc((highPart << 32) + lowPart);
            keyValuePairs[parentPath + ".DateTime"] = fileTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The .sqx entry is dropped when ReleaseChannel.SupportsSqx is false. The flag is read once,
    /// when the static fields are initialized.
    /// </summary>
    public static string[] OpenFileFilters = [.. new[] {  ".zip",   ".7z",   ".rar",  ".exe",

           ".xpi",  ".crx",  ".apk",

           ".odt",  ".ods",  ".odp",   ".odg",  ".otg",  ".otp",
           ".odm",  ".odf",  ".odb",   ".ots",  ".ott",  ".oxt",

           ".docx", ".xlsx", ".pptx",

           ".cbz",

          ".msi",  ".cab",  ".deb",  ".rpm",  ".lzh",  ".lha",   ".sqx",  ".bz2",  ".z",   ".gz",
          ".xz",  ".cpio",

          ".dmg",  ".iso",  ".tar",  ".tz",  ".tgz",  ".taz",  ".tbz",  ".tbz2",  ".txz",

          ".vhd",  ".vhdx", ".vdi",  ".xva",  ".vmdk",

          ".vfd",  ".wim"
    }.Where(extension => ReleaseChannel.SupportsSqx ||
                         !extension.Equals(".sqx", StringComparison.OrdinalIgnoreCase))];

    /// <summary>
    /// Unlike the other lists, this one also has .mskin, .wal, .wsz and similar extensions that
    /// OpenFileFilters lacks.
    /// </summary>
    public static string[] ZipLike =  [ ".zip",  ".xpi",  ".crx",  ".apk",

           ".odt",  ".ods",  ".odp",  ".odg",  ".otg",  ".otp",
           ".odm",  ".odf",  ".odb",  ".ots",  ".ott",  ".oxt",

           ".docx", ".xlsx", ".pptx",

           ".cbz",
           ".mskin", ".wal", ".dsfz", ".wmz", ".pcv", ".sit", ".bsz", ".wsz", ".pak"

    ];

    public static string[] AllFileFilters = ["*"];

    public static string[] PicturesFilters = [ ".jpg", ".jpeg", ".bmp", ".jp2000", ".png", ".svg"];

    /// <summary>
    /// A subset of OpenFileFilters. It has no .rar, .cab, .lzh, .lha, disk-image or virtual-disk
    /// extensions, and it applies the same .sqx rule.
    /// </summary>
    public static string[] CanAddFilters =
    [.. new[] { ".zip", ".7z",  ".exe",
           ".xpi",  ".crx",  ".apk",

           ".odt",  ".ods",  ".odp",   ".odg",  ".otg",  ".otp",
           ".odm",  ".odf",  ".odb",   ".ots",  ".ott",  ".oxt",

           ".docx", ".xlsx", ".pptx",

           ".cbz",
           ".msi",  ".deb",  ".rpm",   ".sqx",  ".bz2",  ".z",   ".gz",
           ".xz",  ".cpio"
    }.Where(extension => ReleaseChannel.SupportsSqx ||
                         !extension.Equals(".sqx", StringComparison.OrdinalIgnoreCase))];

    /// <summary>
    /// The only set here that compares case-insensitively. The string arrays above are plain arrays
    /// with no comparer.
    /// </summary>
    private static readonly HashSet<string> OfficeDocumentExtensions = new(StringComparer.OrdinalIgnoreCase)
    { ".docx", ".xlsx", ".pptx", ".odt",  ".ods",  ".odp",   ".odg",  ".otg",  ".otp",
      ".odm",  ".odf",  ".odb",   ".ots",  ".ott",  ".oxt"
    };

    private static Guid FolderDownloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");

    /// <summary>
    /// Shared limits for one nested-archive scan: at most 512 archives, 256 MiB inspected and 5
    /// seconds. Cache is keyed by ordinal string and stores a computed payload size and the depth
    /// relative to the cached archive.
    /// </summary>
    private sealed class NestedZipScanContext
    {
        private const int MaximumArchiveNodes = 512;
        private const long MaximumTotalBytesToInspect = 256L * 1024 * 1024;
        private static readonly TimeSpan MaximumScanDuration = TimeSpan.FromSeconds(5);
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public Dictionary<string, (BigInteger payloadSize, int depthCount)> Cache { get; } = new(StringComparer.Ordinal);
        private int archiveNodes;
        private long inspectedBytes;

        /// <summary>
        /// The node counter is increased before the check, so the 513th call fails, as does every
        /// later one. A size that would overflow the running total also returns false instead of
        /// throwing.
        /// </summary>
        public bool TryRegisterArchive(long archiveSize)
        {
            archiveNodes++;
            if (archiveNodes > MaximumArchiveNodes || stopwatch.Elapsed > MaximumScanDuration)
                return false;

            try { inspectedBytes = checked(inspectedBytes + archiveSize); }
            catch (OverflowException) { return false; }

            return inspectedBytes <= MaximumTotalBytesToInspect;
        }

        /// <summary>
        /// The bytes still allowed for the current archive are the byte budget minus what is
        /// already registered. After 200 MiB of registered sizes, reads up to 56 MiB pass, provided
        /// the 5-second limit has not passed.
        /// </summary>
        public bool CanContinueReading(long bytesReadForCurrentArchive) =>
            stopwatch.Elapsed <= MaximumScanDuration &&
            bytesReadForCurrentArchive <= MaximumTotalBytesToInspect - inspectedBytes;
    }

    public static class IntegrityViaSevenZip
    {
        /// <summary>
        /// Returns true when SevenZip cannot open the file or lists no entries, and also on any
        /// other exception during the probe.
        /// </summary>
        public static bool IsArchiveCorrupted(string archiveFilePath)
        {
            try
            {
                var extractor = new SevenZip.SevenZipExtractor(archiveFilePath);
                if (extractor.ArchiveFileData.Count == 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return true;
            }
        }
    }

    public static async Task<string> GetThumbnail(string DriveLetter)
    {
        string DefaultDiskIcon = "/Assets/Tools/Explorer/DiskDrive.png";
        string IconPath;

        StorageItemThumbnail iconTmb = null;
        try
        {
            StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(DriveLetter);
            iconTmb = await folder.GetThumbnailAsync(ThumbnailMode.SingleItem, 64);
        }
        catch { }

        // A failed lookup, or a thumbnail that Windows returns only as a generic icon, falls back
        // to the bundled disk image. A real image is returned inline as a PNG data URI.
        IconPath = (iconTmb == null || iconTmb.Type == ThumbnailType.Icon) ?
                   DefaultDiskIcon: "data:image/png;base64," + Convert.ToBase64String(await ConvertRandomStream(iconTmb));

        return IconPath;
    }

    public static async Task<byte[]> ReadFileWithStreamAsync(string bPath)
    {

        StorageFile Logo = await StorageFile.GetFileFromPathAsync(bPath);

        using (IInputStream stream = await Logo.OpenSequentialReadAsync())
        {
            Stream NetStream = stream.AsStreamForRead();

            // The buffer size comes from the stream length. The loop stops when the buffer is full
            // or a read returns 0, so a stream that ends early leaves zeros in the tail.
            byte[] buffer = new byte[NetStream.Length];
            int total = 0, read;
            while (total < buffer.Length && (read = await NetStream.ReadAsync(buffer, total, buffer.Length - total)) > 0)
                total += read;
            return buffer;
        }
    }

    public static async Task<Stream> GetStreamFromImage(BitmapImage bitmapImage)
    {
        // Accepts only application URIs such as ms-appx, because the file is resolved through
        // GetFileFromApplicationUriAsync.
        StorageFile storageFile = await StorageFile.GetFileFromApplicationUriAsync(bitmapImage.UriSource);
        // The returned stream wraps inputStream; disposing it releases inputStream.
        IInputStream inputStream = await storageFile.OpenSequentialReadAsync();
        return inputStream.AsStreamForRead();
    }
    public static async Task<string> ConvertImageTo64(BitmapImage inBmp)
    {
        // The scheme check ignores case. Packaged ms-appx images are read through a stream
        // reference, and any other URI is opened as a local file through its LocalPath.
        if(inBmp.UriSource.Scheme.ToString().ToLower().Equals("ms-appx"))
            using (IRandomAccessStreamWithContentType streamReference =
                        await RandomAccessStreamReference.CreateFromUri(inBmp.UriSource).OpenReadAsync())
            {
                return Convert.ToBase64String(await ConvertRandomStream(streamReference));
            }
        else

            using (FileStream fileInputStream = new FileStream(inBmp.UriSource.LocalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    await fileInputStream.CopyToAsync(memoryStream);
                    memoryStream.Position = 0;

                    string base64String = Convert.ToBase64String(memoryStream.ToArray());
                    return (base64String);
                }
    }

    public static async Task<Stream> GetStreamFromRandomStream(IRandomAccessStream RStream)
    {
       return RStream.AsStreamForRead();
    }

    public static async Task<string> ConvertIconByte(byte[] icon)
    {
        return Convert.ToBase64String(icon);
    }



    /// <summary>
    /// Keeps names short. For example, "My:Disk.v2.wim" becomes "My_Disk.v2.wim", then "My_Disk"
    /// after the cut at the first dot. Null, empty or whitespace input returns defaultValue.
    /// </summary>
    public static string SafeFileName(string fileNameCandidate, string defaultValue = "Wim_Image")
    {
        const int limit = 32;

        if (string.IsNullOrWhiteSpace(fileNameCandidate))
            return defaultValue;

        fileNameCandidate = Path.GetInvalidFileNameChars()
            .Aggregate(fileNameCandidate, (current, c) => current.Replace(c, '_'));

        // The cut applies only when a dot lies at index 1 to 31. A leading dot is kept, and a dot
        // at 32 or later is handled by the 32-character truncation below.
        var firstDot = fileNameCandidate.IndexOf('.');
        if (firstDot > 0 && firstDot < limit)
            fileNameCandidate = fileNameCandidate.Substring(0, firstDot);

        return fileNameCandidate.Length > limit
            ? fileNameCandidate.Substring(0, limit)
            : fileNameCandidate;
    }

    public static string PathHash(string FolderPath)
    {
        // The input is the UTF-8 bytes of the path exactly as given, so paths that differ only in
        // case or separators give different results.
        return CryptoUtils.Sha256ByteHash(System.Text.Encoding.UTF8.GetBytes(FolderPath));
    }

    public static async Task<long> GetFileSize(string FilePath)
    {
        StorageFile file = await StorageFile.GetFileFromPathAsync(FilePath);

        BasicProperties basicProperties = await file.GetBasicPropertiesAsync();
        // BasicProperties.Size is unsigned, and the cast maps it to a signed long.
        return (long)basicProperties.Size;
    }

    public static async Task<IRandomAccessStream> FileToImage(string FilePath)
    {
        StorageFile iconFile = await StorageFile.GetFileFromPathAsync(FilePath);
        // The file is first resolved through StorageFile, then opened by its full path with a
        // read-only FileStream.
        FileStream inputStream = new FileStream(System.IO.Path.GetFullPath(iconFile.Path), System.IO.FileMode.Open, System.IO.FileAccess.Read);
        InMemoryRandomAccessStream randomaccessstream = new InMemoryRandomAccessStream();
        DataWriter datawriter = new DataWriter(randomaccessstream.GetOutputStreamAt(0));
        byte[] data = new byte[inputStream.Length];
        await inputStream.ReadAsync(data, 0, data.Length);
        datawriter.WriteBytes(data);
        await datawriter.StoreAsync();
        // Detaching lets the in-memory stream outlive the writer, so the caller receives a stream
        // that still holds the copied bytes.
        datawriter.DetachStream();
        await inputStream.FlushAsync();
        inputStream.Close();
        return randomaccessstream;
    }

    public static async Task<byte[]> FileToByte(string FilePath)
    {
        StorageFile iconFile = await StorageFile.GetFileFromPathAsync(FilePath);
        FileStream inputStream = new FileStream(System.IO.Path.GetFullPath(iconFile.Path), System.IO.FileMode.Open, System.IO.FileAccess.Read);
        byte[] data = new byte[inputStream.Length];
        await inputStream.ReadAsync(data, 0, data.Length);
        await inputStream.FlushAsync();
        inputStream.Close();
        return data;
    }

    public static async Task<string> FileToByte64(string FilePath)
    {
        StorageFile iconFile = await StorageFile.GetFileFromPathAsync(FilePath);
        FileStream inputStream = new FileStream(System.IO.Path.GetFullPath(iconFile.Path), System.IO.FileMode.Open, System.IO.FileAccess.Read);
        byte[] data = new byte[inputStream.Length];
        await inputStream.ReadAsync(data, 0, data.Length);
        await inputStream.FlushAsync();
        inputStream.Close();
        return Convert.ToBase64String(data);
    }

    public static async Task ShowWarning(WarningType warningType, string FileName)
    {
        // ZIP_BOMB selects the bomb title and message, and any other value selects the overwrite
        // texts. The report text uses the bomb detail and help strings for both types, with the
        // file name in between.
        PridaRo.Dialogs.dlgZipBombAlert alert = new PridaRo.Dialogs.dlgZipBombAlert
        {
            Title = warningType == WarningType.ZIP_BOMB ? StringUtils.GetResString("dlgFsBombDetectTitle") : StringUtils.GetResString("dlgFsOverwriteDetectTitle"),
            msgDecision = warningType == WarningType.ZIP_BOMB ? StringUtils.GetResString("dlgFsBombDetectMess") : StringUtils.GetResString("dlgFsOverwriteDetectMess"),
            msgReport = StringUtils.GetResString("dlgFsBombDetectDetail") + " " +
                  FileName + Environment.NewLine + Environment.NewLine +
                   StringUtils.GetResString("dlgFsBombDetectHelp")
        };
        // The main window is restored, raised and activated before the dialog shows, so the dialog
        // appears over a visible window. If the delegate does not return a WindowEx, this step is
        // skipped.
        if (OperationEnvironment.Window.Invoke() is WinUIEx.WindowEx window)
        {
            window.Restore();
            window.BringToFront();
            window.Activate();
        }
        await alert.ShowAsync();
    }

    public enum WarningType { ZIP_BOMB, OVERWRITE }

    public static bool IsItRarOrRarP(String fileName)
    {
        bool ret = false;
        String rarName, rarpName;

        // Everything after the last space is replaced by the extension. A name with no space
        // returns false.
        if (fileName.LastIndexOf(" ") < 0)
            return false;
        // For example, "C:\a\Backup part1.txt" yields "C:\a\Backup.rar" and "C:\a\Backup.rarp".
        rarName = fileName.Substring(0, fileName.LastIndexOf(" ")) + ".rar";
        rarpName = fileName.Substring(0, fileName.LastIndexOf(" ")) + ".rarp";
        // Returns true only when both the .rar and .rarp files exist next to the given file.
        ret = File.Exists(rarName) && File.Exists(rarpName);
        return ret;
    }
    #endregion
}
