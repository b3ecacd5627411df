/*
 * Static helpers for files, folders, drives and archives: shell icons and type names, attribute
 * text for Windows and zip entries, path and unique-name helpers, extension-based type tests,
 * image-to-bytes or Base64 conversions, and WinUI 3 file and folder pickers. The icon helpers
 * share the folder returned by GetZGTempFolder as a cache. They write files there under derived
 * names and later read them back by those same names, so a name written by one step must match the
 * name looked up by the next. IsArchive, CanDoAdd and CanDoExtract are built from the smaller
 * Is…Type predicates. Every picker method repeats the same setup before showing the dialog: get
 * the main window, set its title, and bind the picker to the window's HWND.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Vanara.PInvoke;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using WinRT;
using static System.Diagnostics.CodeAnalysis.RequiresUnreferencedCodeAttribute;
using static System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessageAttribute;
using static System.Net.Mime.MediaTypeNames;
using static PridaRo.Utils.ShellUtils;
using BitmapDecoder = Windows.Graphics.Imaging.BitmapDecoder;
using BitmapEncoder = Windows.Graphics.Imaging.BitmapEncoder;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;
using File = System.IO.File;
using FileAttributes = System.IO.FileAttributes;
using ICSharpCode.SharpZipLib.Zip;

namespace PridaRo.Utils
{
    internal static partial class FileUtils
    {
        /// <summary>
        /// Returns a file URI for a bitmap icon cached per extension in the temp folder, so each
        /// extension is fetched from the shell once and then reused. The cache name is the
        /// extension without its dot plus ".bmp": "report.PDF" gives "PDF.bmp". A name with no
        /// extension gives null. The work runs inside Task.Run and sets dUri from the closure; the
        /// value is read only after that task has been awaited.
        /// </summary>
        public static async Task<Uri> GetExtIconUri(string file, uint size = 64)
        {
            Uri dUri = null;
            await Task.Run(async () =>
            {
                var fExt = Path.GetExtension(file);
                if (string.IsNullOrEmpty(fExt))
                {
                    dUri = null;
                }
                else
                {
                    // fExt is non-empty here and starts with the dot, so Remove(0, 1) drops
                    // exactly that dot.
                    var nExt = Path.Combine(GetZGTempFolder(), fExt.Remove(0, 1) + ".bmp");
                    // The existence of the file is the only cache test; a file already present
                    // under that name is reused whatever it contains.
                    if (!File.Exists(nExt))
                    {
                        // The icon is always requested at the small size, so the cached bitmap has
                        // that size for every caller and every later call.
                        var cBmp = await GetFileIconStream(file, mIconSize.mSmall);
                        var mBmp = new FileStream(nExt, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                        await cBmp.CopyToAsync(mBmp);
                        dUri = new Uri(nExt);
                        mBmp.Flush();
                        cBmp.Flush();
                    }
                    else
                    {
                        dUri = new Uri(nExt);
                    }
                }

                return;
            });
            return dUri;
        }
        /// <summary>
        /// Copies the whole stream, from its current position, into memory and wraps the copy as a
        /// WinRT IRandomAccessStream, so the result no longer depends on the source stream staying
        /// open.
        /// </summary>
        public static async Task<IRandomAccessStream> ConvertStreamToRandomAccessStream(Stream stream)
        {
            var randomAccessStream = new MemoryStream();
            await stream.CopyToAsync(randomAccessStream);

            // After CopyToAsync the position sits at the end; without rewinding, a consumer would
            // read no data.
            randomAccessStream.Position = 0;

            return randomAccessStream.AsRandomAccessStream();
        }
        /// <summary>
        /// Builds a folder icon from the temp folder's own shell icon and copies it into memory.
        /// small and jumbo make the identical call with true as the second argument. large passes
        /// false, and xlarge uses the separate xlarge helper. Any other enum value falls through to
        /// null.
        /// </summary>
        public static async Task<IRandomAccessStream> GetFolderIcon(mFolderSize mSize = mFolderSize.large)
        {
            var nExt = GetZGTempFolder();
            switch (mSize)
            {
                case mFolderSize.small:
                    return await ConvertStreamToRandomAccessStream(GetFolderIconStream(nExt, true, false, false));
                case mFolderSize.large:
                    return await ConvertStreamToRandomAccessStream(GetFolderIconStream(nExt, false, false, false));
                case mFolderSize.xlarge:
                    return await ConvertStreamToRandomAccessStream(GetFolderIconXlargeStream(nExt, false, false));
                case mFolderSize.jumbo:
                    return await ConvertStreamToRandomAccessStream(GetFolderIconStream(nExt, true, false, false));
            }
            return null;
        }
        //---------------------------------- Shell Utils -------------------------------------------
        public static string GetFiletype(string inFile)
        {
            // SHGFI_USEFILEATTRIBUTES makes SHGetFileInfo work from the name and the given
            // attribute alone, so the file need not exist. The Archive attribute presents it as a
            // plain file rather than a folder. The type description is returned in the szTypeName
            // field of the struct.
            var shfi = new ShellUtils.SHFILEINFO();
            var flags = (uint)(ShellUtils.SHGFI_TYPENAME | ShellUtils.SHGFI_USEFILEATTRIBUTES);
            ShellUtils.SHGetFileInfo(inFile, (int)FileAttributes.Archive, ref shfi, Marshal.SizeOf(shfi), flags);
            return shfi.szTypeName;
        }
        //--------------------------------- I/O --------------------------------- 
        public static long UlongToLong(ulong ulongValue)
        {

            // This is a plain cast. In the default unchecked context, a value above long.MaxValue
            // wraps to a negative number instead of throwing; ulong.MaxValue gives -1.
            return (long)ulongValue;
        }
        public static long GetStorageFileSizeAsync(StorageFile aFile)
        {
            // The method is synchronous despite its name. It reads the size through FileInfo on
            // the StorageFile's Path, so it needs a real file system path, and FileInfo.Length
            // throws when no file exists there.
            var afs = new FileInfo(aFile.Path);
            return afs.Length;
        }
        public static bool SetStorageFileAttributes(string aFile, FileAttributes aAttributes)
        {
            // Any exception from File.SetAttributes, such as a missing file or denied access, is
            // swallowed and shows up only as false.
            var setAttr = true;
            try
            {
                File.SetAttributes(aFile, aAttributes);
            }
            catch
            {
                setAttr = false;
            }

            return setAttr;
        }
        public static FileAttributes GetStorageFileAttributes(string aFile)
        {
            // Unlike the setter, this overload lets exceptions from File.GetAttributes reach the
            // caller.
            return File.GetAttributes(aFile);
        }
        public static Windows.Storage.FileAttributes GetStorageFileAttributes(StorageFile aFile)
        {
            // This overload returns the WinRT FileAttributes enum, which is a different type from
            // the System.IO enum used by the string overload.
            return aFile.Attributes;
        }
        // Converti les attributs de fichier en un format lisible
        public static string FileAttrsToString(FileAttributes attributes)
        {
            // Builds one fixed-order slot per flag (R H S D A V N T), with '-' for each absent
            // flag, then strips the dashes so only set letters remain. ReadOnly|Archive gives
            // "R---A---" and then "RA". Device shows as 'V'. No flags gives an empty string.
            return new string([
                (attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly ? 'R' : '-',
                (attributes & FileAttributes.Hidden) == FileAttributes.Hidden ? 'H' : '-',
                (attributes & FileAttributes.System) == FileAttributes.System ? 'S' : '-',
                (attributes & FileAttributes.Directory) == FileAttributes.Directory ? 'D' : '-',
                (attributes & FileAttributes.Archive) == FileAttributes.Archive ? 'A' : '-',
                (attributes & FileAttributes.Device) == FileAttributes.Device ? 'V' : '-',
                (attributes & FileAttributes.Normal) == FileAttributes.Normal ? 'N' : '-',
                (attributes & FileAttributes.Temporary) == FileAttributes.Temporary ? 'T' : '-'
            ]).Replace("-", "");
        }
        /// <summary>
        /// Formats a zip entry's external attributes according to its host system. Host 0 reads the
        /// low bits as DOS/FAT flags, and host 3 reads the upper 16 bits as a Unix mode. Every
        /// other host, including 10, gives an empty string.
        /// </summary>
        public static string ZipFileAttrsToString(int attributes, int zHost)
        {
            if (zHost == 0)
            {
                // FAT
                var mAttributes = string.Empty;
                // Letters are appended in the fixed order A H R S T O E, so 0x21 (Archive plus
                // Read-only) gives "AR".
                if ((attributes & 0x20) != 0)
                    mAttributes += "A"; // Archive
                if ((attributes & 0x02) != 0)
                    mAttributes += "H"; // Hidden
                if ((attributes & 0x01) != 0)
                    mAttributes += "R"; // Read-only
                if ((attributes & 0x04) != 0)
                    mAttributes += "S"; // System
                if ((attributes & 0x100) != 0)
                    mAttributes += "T"; // Temporary
                if ((attributes & 0x1000) != 0)
                    mAttributes += "O"; // Offline (parfois utilisé par WinZip)
                if ((attributes & 0x4000) != 0)
                    mAttributes += "E"; // Encrypted (si EFS est utilisé)
                return mAttributes;
            }
            if (zHost == 3)
            {
                // Unix
                var mPermission = "";

                // Convertir l'attribut en binaire pour vérifier les flags
                var dAttr = System.Convert.ToString(attributes, 2).PadLeft(32, '0');

                // Extraire les 16 bits des droits UNIX dans `external_attributes`
                var unixMode = attributes >> 16;

                // Convertir les 3 derniers chiffres octaux en `rwx`
                var unixPermissions = unixMode & 0xFFFF;
                // A regular file with mode 0100644 gives the octal text "100644": six digits
                // starting with "10". A directory with mode 040755 gives "40755": five digits
                // starting with "4". These two shapes choose the type letter below.
                var permissions = System.Convert.ToString(unixPermissions, 8); // Convertir en octal

                // Vérifier le type de fichier
                if (permissions.Length == 6 && permissions.StartsWith("10"))
                {
                    mPermission += "-"; // Fichier ordinaire
                }
                else if (permissions.Length == 5 && permissions.StartsWith("4"))
                {
                    mPermission += "d"; // Dossier
                }
                else
                {
                    // Any other shape, such as a symbolic link's 0120777, yields '?'; the
                    // permission triples are still appended after it.
                    mPermission += "?"; // Type inconnu
                }

                // Extraire les 3 derniers chiffres (`rwx-rwx-rwx`)
                for (int i = permissions.Length - 3; i < permissions.Length; i++)
                {
                    // Each of the last three octal digits is one rwx triple, for owner, group and
                    // other. For "100644" the digits 6, 4 and 4 give "rw-r--r--", so the whole
                    // result is "-rw-r--r--".
                    int val = int.Parse(permissions[i].ToString());

                    mPermission += (val & 4) != 0 ? "r" : "-"; // Read
                    mPermission += (val & 2) != 0 ? "w" : "-"; // Write
                    mPermission += (val & 1) != 0 ? "x" : "-"; // Execute
                }

                return mPermission;
            }

            return string.Empty; // Pour les autres systèmes
        }
        /// <summary>
        /// Uses the same letters and order as the FAT branch of ZipFileAttrsToString, applied to
        /// the low 16 bits of fAttrs only. Higher bits are ignored, so 0x10021 gives "AR".
        /// </summary>
        public static string DosFileAttrsToString(int fAttrs)
        {
            var mAttributes = string.Empty;
            var l_attr = fAttrs & 0xFFFF;
            if ((fAttrs & 0xFFFF & 0x20) != 0)
                mAttributes += "A"; // Archive
            if ((l_attr & 0x02) != 0)
                mAttributes += "H"; // Hidden
            if ((l_attr & 0x01) != 0)
                mAttributes += "R"; // Read-only
            if ((l_attr & 0x04) != 0)
                mAttributes += "S"; // System
            if ((l_attr & 0x100) != 0)
                mAttributes += "T"; // Temporary
            if ((l_attr & 0x1000) != 0)
                mAttributes += "O"; // Offline (parfois utilisé par WinZip)
            if ((l_attr & 0x4000) != 0)
                mAttributes += "E"; // Encrypted (si EFS est utilisé)
            return mAttributes;
        }
        /// <summary>
        /// Maps a zip entry's host-system number to a display name. Numbers 0 to 19 and 99 have
        /// names; any other value gives "Unknown".
        /// </summary>
        public static string FileGetHostSystem(int fHostSystem)
        {
            switch (fHostSystem)
            {
                case 0:
                    return "MS-DOS";
                case 1:
                    return "Amiga";
                case 2:
                    return "OpenVms";
                case 3:
                    return "UNIX/Linux";
                case 4:
                    return "VMCms";
                case 5:
                    return "Atari ST";
                case 6:
                    return "OS/2";
                case 7:
                    return "Macintosh";
                case 8:
                    return "ZSystem";
                case 9:
                    return "CP/M";
                case 10:
                    return "Windows NT";
                case 11:
                    return "MVS";
                case 12:
                    return "VSE";
                case 13:
                    return "Acorn RISC";
                case 14:
                    return "VFAT";
                case 15:
                    return "Alt. MVS";
                case 16:
                    return "BeOS";
                case 17:
                    return "TRandem";
                case 18:
                    return "AS/400";
                case 19:
                    return "OSX";
                case 99:
                    return "WinZipAES";
            }

            return "Unknown";
        }
        //--------------------------------------------------
        //
        // Summary:
        //     Gets the date and time the file was last written to.
        //
        // Returns:
        //     A structure that is the last write time, in local time, for the current file
        //     or directory.
        public static async Task<DateTime> GetStorageFileLastWriteTime(StorageFile aFile)
        {
            // The modification date is formatted as text and parsed back, both with the current
            // culture. The default DateTimeOffset text has no fractions, so sub-second precision
            // is lost.
            var sDate = await aFile.GetBasicPropertiesAsync();
            return Convert.ToDateTime(sDate.DateModified.ToString());
        }
        // add a final bakslash to the given path iPath
        public static string AppendTrailingSlash(string iPath)
        {
            // An empty string is returned unchanged rather than becoming a lone separator. A path
            // that already ends with the separator gets no second one, so "C:\Temp" and "C:\Temp\"
            // both give "C:\Temp\".
            if (!iPath.Equals(string.Empty))
                if (!iPath.EndsWith(Path.DirectorySeparatorChar))
                    iPath += Path.DirectorySeparatorChar;
            return iPath;
        }
        // remove final bakslash to the given path iPath
        public static string RemoveTrailingSlash(string? iPath)
        {
            // null maps to an empty string. Only one trailing separator is removed, so a path
            // ending in two separators keeps one of them.
            if (iPath == null) return string.Empty;
            if (!iPath.Equals(string.Empty))
                if (iPath.EndsWith(Path.DirectorySeparatorChar))
                {
                    iPath = iPath.Remove(iPath.Length - 1);
                    return iPath;
                }

            return iPath;
        }
        public static string GetIndexedFilename(string stub, string extension)
        {
            // Counting starts at 1, and the number goes between stub and extension with no
            // separator: "log" and ".txt" give "log1.txt", then "log2.txt" while earlier names
            // exist. File.Exists resolves relative names against the current directory. The name
            // is only checked, not created.
            var i = 0;
            string? fname = null;
            do
            {
                i++;
                fname = string.Format("{0}{1}{2}", stub, i, extension); // No extra space here
            } while (File.Exists(fname));

            return fname;
        }
        public static string GenerateUniqueFileName(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            var fileName = Path.GetFileName(filePath);
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);

            // Each candidate is rebuilt from the original stem, so numbers replace each other
            // rather than stack. With "a.txt" and "a (1).txt" present, the result is "a (2).txt",
            // never "a (1) (1).txt". A free name comes back as the original path, recombined from
            // its parts.
            var counter = 1;
            var newFileName = fileName;

            while (File.Exists(Path.Combine(directory, newFileName)))
            {
                newFileName = $"{fileNameWithoutExtension} ({counter}){extension}";
                counter++;
            }

            return Path.Combine(directory, newFileName);
        }
        //------------------------------ Disque --------------------------------------------
        public static async Task<string> GetDiskFreeSpace(string disk)
        {

            StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(disk);
            var result = await folder.GetBasicPropertiesAsync();
            ulong ulongvalue = result.Size;
            var freespace = await folder.Properties.RetrievePropertiesAsync(new string[] { "System.FreeSpace" });
            // The value comes from the System.FreeSpace property of the folder at the given path
            // and is cast straight to ulong; it is then formatted by whole division by 1024.
            ulong lFreeSize = (ulong)freespace["System.FreeSpace"];

            var cUsedBytes = lFreeSize;

            string[] ltKb = { "Bytes", "KB", "MB", "GB" };
            int j;
            // Diviser pare 1024
            var cutvalue = cUsedBytes;
            // At most three divisions happen, so GB is the largest unit, and the index where the
            // loop stops picks the label. 5368709120 bytes divides three times to 5 and exits with
            // j = 3, giving "5 GB". 3000 bytes divides once to 2 and stops at j = 1, giving "2
            // KB", since the remainder is truncated.
            for (j = 0; j <= 2; j++)
            {
                ulong ltUsedBytes = cutvalue;
                if (ltUsedBytes >= 1024)
                {
                    cutvalue /= 1024;
                }
                else
                {
                    break;
                }
            }

            return $"{cutvalue} {ltKb[j]}";
        }
        /// <summary>
        /// Renvoi l'URI du smallIcon fichiers/répertoires. Utilisé dans le composant liste à deux colonnes.
        /// </summary>
        /// <param name="ext">Extension de fichier</param>
        /// <returns></returns>
        public static string GetSvgIcon(string ext)
        {
            // ext is expected with its leading dot, because ext[1..] strips the first character:
            // ".pdf" looks for "/Assets/ft/pdf.svg". Pictures get one shared icon before any
            // per-extension file is tried, and a miss falls back to the generic file icon.
            if (ext == string.Empty)
                return @"/Assets/ft/generic-file.svg";
            else
            {
                if (IsPicture(ext))
                    return @"/Assets/ft/picture.svg";

                if (File.Exists("/Assets/ft/" + ext[1..] + ".svg"))
                    return "/Assets/ft/" + ext[1..] + ".svg";
                return @"/Assets/ft/generic-file.svg";
            }
        }
        public static string GetSvgClosedFolderIcon()
        {
            return "/Assets/svg/folder.svg";
        }
        /// <summary>
        /// Gets a shell thumbnail for a drive through a file in the temp folder. Each call
        /// recreates "ompicon64.bmp", copies it to the drive-named file, then asks that copy for
        /// its SingleItem thumbnail. For "C:\" the copy is "C$diskIcon". The result is set inside
        /// Task.Run and read only after that task has been awaited.
        /// </summary>
        public static async Task<StorageItemThumbnail> GetSvgHardDiskIcon(string DriveLetter)
        {
            var iconTmb = (StorageItemThumbnail)null;
            await Task.Run(async () =>
            {
                // The drive's name ("C:\\") made a plain file name ("C"), in the program's temporary folder.
                var diskTmb = string.Concat(DriveLetter.Split(Path.GetInvalidFileNameChars())) + "$diskIcon";
                DirectoryInfo dirInfo = null;
                FileInfo cachedIconFile = null;
                FileInfo diskIconFile = null;
                // Take our $diskIcon
                var storageFolder =
                    await StorageFolder.GetFolderFromPathAsync(GetZGTempFolder());
                // ReplaceExisting creates the bitmap afresh on every call, so the copy made below
                // starts from the file this call created.
                var iconFile =
                    await storageFolder.CreateFileAsync("ompicon64.bmp", CreationCollisionOption.ReplaceExisting);
                // Calculer le chemin du fichier téléchargé
                var tempFolder = GetZGTempFolder();
                // Check if folder exists
                if (Directory.Exists(tempFolder))
                {
                    // Get a DirectoryInfo class for the directory name
                    dirInfo = new DirectoryInfo(tempFolder);
                    if (dirInfo.Exists)
                    {
                        // Get the FileInfo object
                        cachedIconFile = dirInfo.GetFiles("ompicon64.bmp")
                            .FirstOrDefault(a => a.FullName.EndsWith(Path.Combine(tempFolder, "ompicon64.bmp")));
                        // The copy overwrites any earlier copy for the same drive, so the
                        // thumbnail below always comes from this call's file.
                        if (cachedIconFile != null)
                            cachedIconFile.CopyTo(Path.Combine(dirInfo.FullName, diskTmb), true);
                    }
                }

                tempFolder = GetZGTempFolder();
                if (Directory.Exists(tempFolder))
                {
                    // Get a DirectoryInfo class for the directory name
                    dirInfo = new DirectoryInfo(tempFolder);
                    if (dirInfo.Exists)
                    {
                        // Get the FileInfo object
                        diskIconFile = dirInfo.GetFiles(diskTmb)
                            .FirstOrDefault(a => a.FullName.EndsWith(Path.Combine(tempFolder, diskTmb)));
                        // The thumbnail of the drive-named copy is what the caller receives.
                        iconTmb = await (await StorageFile.GetFileFromPathAsync(diskIconFile.FullName)).GetThumbnailAsync(ThumbnailMode.SingleItem);
                    }
                }
            });
            return iconTmb;
        }
        public static string GetSvgRemovableDriveIcon()
        {
            return "/Assets/svg/flash-drive.svg";
        }
        public static string GetSvgFloppyIcon()
        {
            return "/Assets/svg/diskette.svg";
        }
        public static string GetSvgDVDIcon()
        {
            return "/Assets/svg/dvd.svg";
        }
        public static string GetSvgNetDriveIcon()
        {
            return "/Assets/svg/server.svg";
        }
        /// <summary>
        /// Tells whether a zip archive's comment contains the marker string. Blank names, missing
        /// files and zero-length files return false without opening anything. Otherwise SharpZipLib
        /// opens the archive to read its comment; an unreadable archive makes the constructor
        /// throw, and that is not caught here. The match is ordinal, so case-sensitive, and may
        /// occur anywhere in the comment.
        /// </summary>
        public static bool IsZipObfuscated(string fName)
        {
            if (string.IsNullOrWhiteSpace(fName) || !File.Exists(fName))
                return false;

            var archiveInfo = new FileInfo(fName);
            if (archiveInfo.Length <= 0)
                return false;

            using var zFile = new ZipFile(fName);
            return zFile.ZipFileComment?.Contains(ZipObfuscationMarker, StringComparison.Ordinal) == true;
        }
        /// <summary>
        /// Removes the marker lines from a zip archive's comment, in place. The ReleaseChannel
        /// check runs before the archive is opened. If the comment lacks the marker, the method
        /// returns without starting an update, and the file is left untouched.
        /// </summary>
        public static void DoUnobfuscateZip(string fName)
        {
            ReleaseChannel.RequireFinalFeature();

            using var zFile = new ZipFile(fName);
            var zComment = zFile.ZipFileComment ?? string.Empty;
            if (!zComment.Contains(ZipObfuscationMarker, StringComparison.Ordinal))
                return;

            // The comment is split on CRLF or LF. Only lines equal to the marker in full are
            // dropped, and the rest are rejoined with Environment.NewLine, so a comment of
            // "notes", LF, then the marker becomes "notes". A line holding the marker among other
            // text passes the check above but stays.
            var lines = zComment.Split(["\r\n", "\n"], StringSplitOptions.None);
            var unobfuscatedComment = string.Join(
                Environment.NewLine,
                lines.Where(line => !line.Equals(ZipObfuscationMarker, StringComparison.Ordinal)));

            // SharpZipLib writes the new comment to the archive only at CommitUpdate, so the
            // change must sit between BeginUpdate and CommitUpdate.
            zFile.BeginUpdate();
            zFile.SetComment(unobfuscatedComment);
            zFile.CommitUpdate();
        }
        /// <summary>
        /// The MIME lookup is tried first. The lower-cased extension list then also counts
        /// compressed single-file extensions, such as .gz, .bz2 and .z, as tar types.
        /// </summary>
        public static bool IsTarType(string ext)
        {
            // Tar
            if (MimeTypes.MimeTypeMap.GetMimeType(ext).Equals("application/x-tar"))
                return true;
            if (ext.ToLower().Equals(".tar") ||
                ext.ToLower().Equals(".bz2") ||
                ext.ToLower().Equals(".gz") ||
                ext.ToLower().Equals(".z") ||
                ext.ToLower().Equals(".yz1") ||
                ext.ToLower().Equals(".taz") ||
                ext.ToLower().Equals(".tz") ||
                ext.ToLower().Equals(".tgz"))
                return true;
            return false;
        }
        public static bool IsLzhType(string ext)
        {
            // Lharc
            // ".lzh;lha"
            if (ext.ToLower().Equals(".lzh") ||
               ext.ToLower().Equals(".lha"))
                return true;
            return false;
        }
        /// <summary>
        /// A value without a leading dot is treated as a path and reduced to its extension, so both
        /// ".VDI" and "disk.vdi" match. A name without an extension reduces to an empty string and
        /// gives false.
        /// </summary>
        public static bool IsVdiType(string? ext)
        {
            // Virtualbox Virtual Disk Image

            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);
            if (ext.ToLower().Equals(".vdi") ||
               ext.ToLower().Equals(".vdix"))
                return true;
            return false;
        }
        public static bool IsVhdType(string? ext)
        {
            // Virtual Disk Image
            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);
            if (ext.ToLower().Equals(".vhd") ||
                ext.ToLower().Equals(".vhdx"))
                return true;
            return false;
        }
        /// <summary>
        /// Uses the same path-or-extension rule as IsVdiType and covers VHD, VHDX, VMDK, VDI and
        /// DMG in any letter case.
        /// </summary>
        public static bool IsVirtualDiskType(string? ext)
        {
            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);

            if (ext.ToLower().Equals(".vhd") ||
                ext.ToLower().Equals(".vhdx") ||
                ext.ToLower().Equals(".vmdk") ||
                ext.ToLower().Equals(".vdi") ||
                ext.ToLower().Equals(".dmg"))
                return true;

            return false;
        }
        /// <summary>
        /// Uses the same path-or-extension rule; the comparison ignores case directly instead of
        /// lower-casing.
        /// </summary>
        public static bool IsLinuxPackageType(string? ext)
        {
            if (!ext.StartsWith('.'))
                ext = Path.GetExtension(ext);

            return ext.Equals(".deb", StringComparison.OrdinalIgnoreCase) ||
                   ext.Equals(".rpm", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsAceType(string ext)
        {
            // Ace
            if (ext.ToLower().Equals(".ace"))
                return true;
            return false;
        }
        /// <summary>
        /// The MIME lookup is tried first, then .rar, the split-volume suffixes .r00 and .r01, and
        /// .cbr, all compared lower-cased.
        /// </summary>
        public static bool IsRarType(string ext)
        {
            // Rar
            if (MimeTypes.MimeTypeMap.GetMimeType(ext).Equals("application/x-rar-compressed"))
                return true;
            if (ext.ToLower().Equals(".rar") ||
                ext.ToLower().Equals(".r00") ||
                ext.ToLower().Equals(".r01") ||
                ext.ToLower().Equals(".cbr"))
                return true;
            return false;
        }
        public static bool IsXarType(string ext)
        {
            // Xar
            if (ext.ToLower().Equals(".xar") || ext.ToLower().Equals(".xz") || ext.ToLower().Equals(".r01") || ext.ToLower().Equals(".safariextz"))
                return true;
            return false;
        }
        public static bool IsMsiType(string ext)
        {

            if (ext.ToLower().Equals(".appx") || ext.ToLower().Equals(".msi") || ext.ToLower().Equals(".msix"))
                return true;
            return false;
        }
        public static bool IsPicture(string ext)
        {
            // Any extension whose MimeTypeMap type starts with "image/" counts as a picture;
            // GetSvgIcon relies on this to choose its picture icon.
            if (MimeTypes.MimeTypeMap.GetMimeType(ext).StartsWith("image/"))
                return true;
            return false;
        }
        public static bool IsSetup(string iPath)
        {
            // "setup" and "install" are searched in the whole lower-cased path, folders included.
            // So "C:\install\tool.exe" passes even though the file name has neither word. An
            // installer-type extension is still required.
            if (iPath.ToLower().Contains("setup") || iPath.ToLower().Contains("install"))
            {
                if (Path.GetExtension(iPath).ToLower() == ".exe" || Path.GetExtension(iPath).ToLower() == ".com" ||
                    Path.GetExtension(iPath).ToLower() == ".apk" || Path.GetExtension(iPath).ToLower() == ".msi" ||
                    Path.GetExtension(iPath).ToLower() == ".msix" || Path.GetExtension(iPath).ToLower() == ".appx" ||
                    Path.GetExtension(iPath).ToLower() == ".vsix")
                    return true;
            }

            return false;
        }
        public static bool IsReadableInBrowser(string iPath)
        {
            // The extension is matched, case-insensitively, against a fixed list of audio, video,
            // image and PDF types. A path with no extension gives false.
            if (Path.GetExtension(iPath).ToLower() == ".mp3" || Path.GetExtension(iPath).ToLower() == ".mp4" ||
                Path.GetExtension(iPath).ToLower() == ".ogg" || Path.GetExtension(iPath).ToLower() == ".wav" ||
                Path.GetExtension(iPath).ToLower() == ".webp" || Path.GetExtension(iPath).ToLower() == ".m4a" ||
                Path.GetExtension(iPath).ToLower() == ".bmp" || Path.GetExtension(iPath).ToLower() == ".gif" ||
                Path.GetExtension(iPath).ToLower() == ".png" || Path.GetExtension(iPath).ToLower() == ".jpg" ||
                Path.GetExtension(iPath).ToLower() == ".jpeg" || Path.GetExtension(iPath).ToLower() == ".jp2000" ||
                Path.GetExtension(iPath).ToLower() == ".tif" || Path.GetExtension(iPath).ToLower() == ".tiff" ||
                Path.GetExtension(iPath).ToLower() == ".svg" || Path.GetExtension(iPath).ToLower() == ".3ds" ||
                Path.GetExtension(iPath).ToLower() == ".psd" || Path.GetExtension(iPath).ToLower() == ".ico" ||
                Path.GetExtension(iPath).ToLower() == ".flac" || Path.GetExtension(iPath).ToLower() == ".webm" ||
                Path.GetExtension(iPath).ToLower() == ".pdf")
                return true;
            return false;
        }
        public static bool IsArchive(string fName)
        {
            var ext = Path.GetExtension(fName);

            // The checks run in this order and the first match returns true, with IsMsiType
            // deciding the last case. IsVirtualDiskType and IsLinuxPackageType are not part of
            // this chain.
            if (Is7zType(ext))
                return true;
            if (IsISOType(ext))
                return true;
            if (IsAceType(ext))
                return true;
            if (IsRarType(ext))
                return true;
            if (IsXarType(ext))
                return true;
            if (IsZipType(ext))
                return true;
            if (IsSqxType(ext))
                return true;
            if (IsCabType(ext))
                return true;
            if (IsTarType(ext))
                return true;
            if (IsLzhType(ext))
                return true;
            return IsMsiType(ext);
        }

        public static bool IsNestedArchive(string fileName)
        {
            var ext = Path.GetExtension(fileName);
            // Extensions in OfficeDocumentExtensions are excluded first. A document stored in an
            // archive-like container is then not treated as a nested archive, even when IsArchive
            // would accept it.
            return !OfficeDocumentExtensions.Contains(ext) && IsArchive(fileName);
        }
        // For archive types .iso .rar .xar .lzh .appx .msi
        // add an existing file to the archive is not authorized...
        public static bool CanDoAdd(string ext)
        {
            // Noncompatible file types
            if (IsISOType(ext) || IsRarType(ext) || IsXarType(ext) || IsLzhType(ext) || IsMsiType(ext) || IsVirtualDiskType(ext) ||
                ext.ToLower().Equals(".deb") || ext.ToLower().Equals(".rpm") || ext.ToLower().Equals(".cpio")
                || ext.ToLower().Equals(".crx") || ext.ToLower().Equals(".pak") || ext.ToLower().Equals(".cab")
                || ext.ToLower().Equals(".wim"))
                return false;
            // Every extension not rejected above, unknown ones included, allows adding files.
            return true;
        }
        // For archive types .wim .rar .xar .lzh .appx .msi
        // Extraction is not authorized...
        public static bool CanDoExtract(string ext)
        {
            // Noncompatible file types
            if (IsWimType(Path.GetExtension(ext)) || IsRarType(ext) || IsXarType(ext) || IsLzhType(ext) || IsMsiType(ext))
                return false;
            // Anything not rejected above, unknown types included, is extractable.
            return true;
        }
        /// <summary>
        /// The bytes come only from the file at bPath, read fully into memory.
        /// </summary>
        public static async Task<byte[]> BitmapImageToBytes(BitmapImage bitmapImage, string bPath)
        {
            // Lit le fichier image dans un MemoryStream
            var bmpFile = await StorageFile.GetFileFromPathAsync(bPath);
            using var bmpStream = await bmpFile.OpenStreamForReadAsync();
            MemoryStream memoryStream = new();
            await bmpStream.CopyToAsync(memoryStream);

            memoryStream.Seek(0, SeekOrigin.Begin);

            return memoryStream.ToArray();
        }
        /// <summary>
        /// Opens the BitmapImage's UriSource, but returns a stream on a cache file in the temp
        /// folder named after the last segment of that URI's path: ".../Assets/ft/pdf.svg" looks up
        /// "pdf.svg" there. That cached file must already exist for GetFileFromPathAsync to
        /// succeed.
        /// </summary>
        public static async Task<Stream> BitmapImageToStream(BitmapImage bitmapImage)
        {
            // Get the file from the URI provided by BitmapImage
            var uri = bitmapImage.UriSource;
            var streamRef = RandomAccessStreamReference.CreateFromUri(uri);
            using var bmpStream = await streamRef.OpenReadAsync();
            var stream = bmpStream.AsStreamForRead();
            var cName = uri.AbsolutePath.Split('/');
            // Le nom de cache doit permettre la comparaison lors
            // de la lecture du cache avec ces propres métadonnées
            var cacheName = Path.Combine(GetZGTempFolder(),
                (cName.Length - 1) switch
                {
                    0 => cName[0],
                    { } n => cName[n],
                });
            var cachedFile = await StorageFile.GetFileFromPathAsync(cacheName);
            return await cachedFile.OpenStreamForReadAsync();
        }
        /// <summary>
        /// The icon is always taken at the xlarge size, fully copied into memory, then encoded as
        /// Base64.
        /// </summary>
        public static async Task<string> FileIcon2Base64(string inFile, mIconSize inSize)
        {
            using var inStream = GetFileIconXlargeStream(inFile, false, false);
            var mStream = new MemoryStream();
            await inStream.CopyToAsync(mStream);
            mStream.Seek(0, SeekOrigin.Begin);

            return Convert.ToBase64String(mStream.ToArray());
        }

        /// <summary>
        /// Any failure, from opening the URI to reading its bytes, returns null instead of
        /// throwing.
        /// </summary>
        public static async Task<string> Bmp2Base64(BitmapImage inBmp)
        {
            //  Converts an image to Base64
            try
            {
                // Get the file from the URI provided by BitmapImage
                var uri = inBmp.UriSource;
                var streamRef = RandomAccessStreamReference.CreateFromUri(uri);
                var bmpStream = await streamRef.OpenReadAsync();
                if (bmpStream.Size == null)
                    throw new InvalidOperationException("Cannot determine the size of the stream from BitmapImage.");
                return Convert.ToBase64String(await ConvertRandomStream(bmpStream));
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reads s from its current position to the end, so a caller wanting the whole content must
        /// pass a stream positioned at 0.
        /// </summary>
        public static async Task<byte[]> ConvertRandomStream(IRandomAccessStream s)
        {
            var ms = new MemoryStream();
            await s.AsStreamForRead().CopyToAsync(ms);
            return ms.ToArray();
        }
        /// <summary>
        /// Scans at most the first 8000 characters decoded by the StreamReader for a run of
        /// requiredConsecutiveNul NUL characters. With the default of 1, any NUL marks the file as
        /// binary. With 2, "a\0b\0" is text but "a\0\0" is binary. Reaching the end or the limit
        /// without such a run gives false, and an empty file counts as text.
        /// </summary>
        public static bool IsBinary(string filePath, int requiredConsecutiveNul = 1)
        {
            var nulCount = 0;

            using var sr = new StreamReader(filePath);
            // I'll leave this in as a byte-counter.
            for (var i = 0; i < 8000; i++)
            {
                // .NET will return -1 at the end of the file.
                if (sr.EndOfStream)
                    return false;

                int ch = sr.Read();

                if (ch == '\0')
                {
                    nulCount++;

                    if (nulCount >= requiredConsecutiveNul)
                        return true;
                }
                else
                    nulCount = 0;
            }

            return false;
        }
        /// <summary>
        /// WinUI 3 desktop pickers must be bound to the window's HWND through InitializeWithWindow
        /// before they are shown. This also sets the main window's title to the product name. A
        /// cancelled pick returns null. FileTypeFilter needs at least one entry, such as ".zip" or
        /// "*", for the picker to open.
        /// </summary>
        public static async Task<StorageFile> OpenFile(string[] tFilters, PickerLocationId idLocation = PickerLocationId.Downloads, PickerViewMode vMode = PickerViewMode.List)
        {
            var filePicker = new FileOpenPicker();
            filePicker.ViewMode = vMode;
            filePicker.SuggestedStartLocation = idLocation;
            var win = OperationEnvironment.Window();
            win.Title = ReleaseChannel.ProductName;
            // Retrieve the window handle (HWND) of the current WinUI 3 window.
            IntPtr hWND = WinRT.Interop.WindowNative.GetWindowHandle(win);
            // Initialize the folder picker with the window handle (HWND).
            WinRT.Interop.InitializeWithWindow.Initialize(filePicker, hWND);
            filePicker.CommitButtonText = StringUtils.GetResString("FolderPicker_RtBtn");
            // Set filters
            foreach (var fExt in tFilters)
                filePicker.FileTypeFilter.Add(fExt);
            return await filePicker.PickSingleFileAsync();
        }
        public static async Task<string> OpenFilePath(
            string[] tFilters,
            PickerLocationId idLocation = PickerLocationId.Downloads,
            PickerViewMode vMode = PickerViewMode.List)
        {
            var sFile = await OpenFile(tFilters, idLocation, vMode);
            // A cancelled pick gives a null StorageFile, which is passed on as a null path.
            return sFile?.Path;
        }

        /// <summary>
        /// Uses the same window setup as OpenFile. PickMultipleFilesAsync returns an empty
        /// collection on cancel, so the list is empty rather than null.
        /// </summary>
        public static async Task<List<StorageFile>> OpenFiles(string[] tFilters, PickerLocationId idLocation = PickerLocationId.Downloads, PickerViewMode vMode = PickerViewMode.List)
        {
            var filePicker = new FileOpenPicker();
            filePicker.ViewMode = vMode;
            filePicker.SuggestedStartLocation = idLocation;
            var win = OperationEnvironment.Window();
            win.Title = ReleaseChannel.ProductName;
            // Retrieve the window handle (HWND) of the current WinUI 3 window.
            IntPtr hWND = WinRT.Interop.WindowNative.GetWindowHandle(win);
            // Initialize the folder picker with the window handle (HWND).
            WinRT.Interop.InitializeWithWindow.Initialize(filePicker, hWND);
            filePicker.CommitButtonText = StringUtils.GetResString("FolderPicker_RtBtn");
            // Set filters
            foreach (var fExt in tFilters)
                filePicker.FileTypeFilter.Add(fExt);
            // Open a file picker
            return (await filePicker.PickMultipleFilesAsync()).ToList();
        }
        public static async Task<List<StorageFile>> OpenArchiveFiles(
            PickerLocationId idLocation = PickerLocationId.Downloads,
            PickerViewMode vMode = PickerViewMode.List)
        {
            var tFilters = OpenFileFilters;
            // OpenFileFilters supplies the extension filters; the ?? [] fallback makes a null
            // result an empty list.
            return await OpenFiles(tFilters, idLocation, vMode) ?? [];
        }
        public static async Task<List<string>> OpenFilePaths(string[] tFilters, PickerLocationId idLocation = PickerLocationId.Downloads, PickerViewMode vMode = PickerViewMode.List)
        {
            var lstItems = new List<string>();
            // Paths keep the order the picker returned, and a cancel gives an empty list.
            foreach (var sFile in await OpenFiles(tFilters, idLocation, vMode))
            {
                lstItems.Add(sFile.Path);
            }

            return lstItems;
        }

        /// <summary>
        /// Each tuple maps a display name (Item1) to its extension list (Item2) in FileTypeChoices.
        /// A cancelled dialog returns null.
        /// </summary>
        public static async Task<StorageFile> SaveFile(List<Tuple<string, List<string>>> tFilters, PickerLocationId idLocation = PickerLocationId.Downloads)
        {
            var filePicker = new FileSavePicker();
            filePicker.SuggestedStartLocation = idLocation;
            var win = OperationEnvironment.Window();
            win.Title = ReleaseChannel.ProductName;
            // Retrieve the window handle (HWND) of the current WinUI 3 window.
            IntPtr hWND = WinRT.Interop.WindowNative.GetWindowHandle(win);
            // Initialize the folder picker with the window handle (HWND).
            WinRT.Interop.InitializeWithWindow.Initialize(filePicker, hWND);
            filePicker.CommitButtonText = StringUtils.GetResString("FolderPicker_RtBtn");
            // Set filters
            foreach (var tFilter in tFilters)
                filePicker.FileTypeChoices.Add(tFilter.Item1, tFilter.Item2);
            return await filePicker.PickSaveFileAsync();
        }
        public static async Task<StorageFolder> PickFolder(string[] tFilters, PickerLocationId idLocation = PickerLocationId.Downloads, PickerViewMode vMode = PickerViewMode.List)
        {
            var folderPicker = new FolderPicker();
            folderPicker.SuggestedStartLocation = idLocation;
            var win = OperationEnvironment.Window();
            win.Title = ReleaseChannel.ProductName;
            // Retrieve the window handle (HWND) of the current WinUI 3 window.
            IntPtr hWND = WinRT.Interop.WindowNative.GetWindowHandle(win);
            // Initialize the folder picker with the window handle (HWND).
            WinRT.Interop.InitializeWithWindow.Initialize(folderPicker, hWND);
            folderPicker.CommitButtonText = StringUtils.GetResString("FolderPicker_RtBtn");
            // Returns the chosen folder, or null when the user cancels.
            return await folderPicker.PickSingleFolderAsync();
        }
        public static async Task<string> PickFolderPath(PickerLocationId idLocation = PickerLocationId.Downloads, PickerViewMode vMode = PickerViewMode.List)
        {
            var mFolder = await PickFolder([""], idLocation, vMode);
            // Gives the path of the chosen folder, or null on cancel.
            return mFolder?.Path;
        }
        public static async Task<List<StorageFolder>> PickFolders(
            PickerLocationId idLocation = PickerLocationId.Downloads,
            PickerViewMode vMode = PickerViewMode.List,
            Window owner = null)
        {
            // owner only decides whether a picker is shown: a null owner returns an empty list at
            // once. The picker itself is bound to OperationEnvironment.Window(), not to owner. The
            // one chosen folder is wrapped in a one-item list, and a cancel gives an empty list.
            if (owner != null)
            {
                // Instantiate a new FolderPicker.
                var filePicker = new FolderPicker();
                filePicker.ViewMode = vMode;
                filePicker.SuggestedStartLocation = idLocation;
                var window = OperationEnvironment.Window();
                window.Title = ReleaseChannel.ProductName;
                IntPtr hWND = WinRT.Interop.WindowNative.GetWindowHandle(window);
                // Initialize the folder picker with the window handle (HWND).
                WinRT.Interop.InitializeWithWindow.Initialize(filePicker, hWND);
                filePicker.CommitButtonText = StringUtils.GetResString("FolderPicker_MulBtn");
                var pickedFolder = await filePicker.PickSingleFolderAsync();
                return pickedFolder == null ? [] : [pickedFolder];
            }

            return [];
        }
    }
}
