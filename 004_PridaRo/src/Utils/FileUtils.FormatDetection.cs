using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Windows.Storage.Pickers;
using System.Runtime.InteropServices;

#pragma warning disable CA1416
#pragma warning disable CA1416
#pragma warning disable CA1416
#pragma warning disable CA1416

namespace PridaRo.Utils;

internal static partial class FileUtils
{
    /// <summary>
    /// Helper method to convert a Windows.Storage.Pickers PickerViewMode to the WindowsAppSDK (Microsoft.Windows.Storage.Pickers) one
    /// </summary>
    /// <param name="vMode"></param>
    /// <returns>A value of type Microsoft.Windows.Storage.Pickers.PickerViewMode</returns>
    private static PickerViewMode ConvertPickerViewMode(Windows.Storage.Pickers.PickerViewMode vMode)
    {
        // Every view mode except Thumbnail maps to List.
        PickerViewMode r = PickerViewMode.List;

        if (vMode is Windows.Storage.Pickers.PickerViewMode.Thumbnail)
            r = PickerViewMode.Thumbnail;

        return r;
    }

    /// <summary>
    /// Returns a date time formatted according to ISO 8601
    /// </summary>
    /// <param name="dt">A valid DateTime value</param>
    /// <returns>say, "2024-03-01T09:29:35.120Z"</returns>
    public static string DateTimeToUtcFrmat (DateTime dt)
    {
        // The quoted literals keep the separators fixed whatever the current culture is. A
        // DateTime with Unspecified kind is treated as local by ToUniversalTime.
        return dt.ToUniversalTime().ToString ("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
    }

    /// <summary>
    /// Whether a ZIP archive contains encrypted entries or not.
    /// </summary>
    /// <param name="inFile">ZIP file path to check</param>
    /// <returns></returns>
    public static bool DoesZipNeedPassword (string inFile)
    {
        try
        {
            using FileStream fs = File.OpenRead (inFile);
            using var zipFile = new ZipFile (fs);
            zipFile.Cast<ZipEntry>()
                   .FirstOrDefault (entry => entry.IsCrypted);

            // One encrypted entry is enough for the whole archive to be treated as protected.
            return zipFile.Cast<ZipEntry>()
                          .Any (entry => entry.IsCrypted);
        }
        catch (Exception)
        {
            // Any failure, such as a missing file or a non-ZIP file, is reported as "no password
            // needed".
            return false;
        }
    }

    /// <summary>
    /// A simple but effective way to find out whether the 7z extractor needs a password or not.
    /// </summary>
    /// <param name="inFile">Archiv file path</param>
    /// <returns></returns>
    public static bool DoesSevenZipExtractorNeedsPassword (string inFile)
    {
        string ext = Path.GetExtension (inFile ?? string.Empty);

        // 7-zip and SevenZipSharp can open these types successfully
        // without raising WrongPassword.
        if (IsSqxType (ext)
            || ext.Equals (".z", StringComparison.OrdinalIgnoreCase)
            || ext.Equals (".gz", StringComparison.OrdinalIgnoreCase)
            || ext.Equals (".bz2", StringComparison.OrdinalIgnoreCase))
            return false;

        // The library path must be set before the SevenZipExtractor is built, because the native
        // library is loaded from it.
        SevenZip.SevenZipBase.SetLibraryPath (GetSevenZipLibs ("DoesSevenZIpExtractorNeedsPassword"));

        using var sevenz = new SevenZip.SevenZipExtractor (inFile);
        bool mustAskForPsw = false;
        try
        {
            // If the listing works, no password is needed.
            _ = sevenz.ArchiveFileData.First().FileName;
            mustAskForPsw = false;
        }
        catch (SevenZip.SevenZipException)
        {
            // Any SevenZipException while listing is treated as a password request, not only a
            // wrong-password error.
            mustAskForPsw = true;
        }

        return mustAskForPsw;
    }

    /// <summary>
    /// Parses a listing row (LINE) of the archive content
    /// </summary>
    /// <param name="sLine">Listing row</param>
    /// <returns>Tuple(LastWriteTime, FileAttributes, FileLenght, PackedLenght, FileName)</returns>
    public static Tuple<DateTime, FileAttributes, long, long, string> Parse7zLine (string sLine)
    {
        // output/listing uses fixed character positions,
        // at 53 begins the filename
        string sDate = sLine.Substring (0, 19);
        // Fields are fixed columns: date in 0-18, attributes in 20-24, size in 26-37, packed size
        // in 39-50, name from 53 on. A row shorter than 53 characters throws
        // ArgumentOutOfRangeException.
        string sAttrs = sLine.Substring (20, 5);
        string sSize = sLine.Substring (26, 12);
        string sPackedSize = sLine.Substring (39, 12);
        string sPath = sLine.Substring (53);

        // The date is parsed with the current culture. Size columns must hold digits (padding
        // spaces are accepted), or long.Parse throws FormatException.
        DateTime timestamp = DateTime.Parse (sDate);
        long size = long.Parse (sSize);
        long packedSize = long.Parse (sPackedSize);

        // Only the letters D, A, H, S and R are mapped, anywhere in the five-character field. For
        // example, "D...A" gives Directory | Archive.
        FileAttributes attrs = FileAttributes.None;
        if (sAttrs.Contains ("D"))
            attrs |= FileAttributes.Directory;

        if (sAttrs.Contains ("A"))
            attrs |= FileAttributes.Archive;

        if (sAttrs.Contains ("H"))
            attrs |= FileAttributes.Hidden;

        if (sAttrs.Contains ("S"))
            attrs |= FileAttributes.System;

        if (sAttrs.Contains ("R"))
            attrs |= FileAttributes.ReadOnly;

        return new Tuple<DateTime, FileAttributes, long, long, string>(timestamp,
                                                                       attrs,
                                                                       size,
                                                                       packedSize,
                                                                       sPath);
    }

    /// <summary>
    /// Returns a value indicating whether the file located at filePath is protected with the specified password.
    /// </summary>
    /// <param name="zFile">ZipFile object</param>
    /// <param name="zEntry">ZipEntry object</param>
    /// <param name="mPassword">Password</param>
    /// <returns></returns>
    public static bool IsPswGoodForZipEntry (ZipFile zFile, ZipEntry zEntry, string mPassword)
    {
        // The password stays set on the ZipFile after return, so it also affects later reads from
        // the same zFile.
        zFile.Password = mPassword;
        bool b = true;
        try
        {
            // A wrong password makes SharpZipLib throw ZipException when the entry stream is
            // opened. Only that exception type counts as a bad password; others propagate.
            zFile.GetInputStream (zEntry);
        }
        catch (ZipException)
        {
            b = false;
        }
        finally
        {
            mPassword = string.Empty;
        }

        return b;
    }

    public static string RemoveDriveLetter (string fullPath)
    {
        // For "C:\\data\\a.zip" the root "C:\\" is removed, giving "data\\a.zip". A UNC share root
        // is stripped the same way, and a relative path is returned unchanged.
        string root = Path.GetPathRoot (fullPath);
        return fullPath.Substring (root.Length);
    }

    /// <summary>
    /// Helper method that returns the Downloads folder path associated with the current user. On Windows, use SHGetKnownFolderPath to retrieve the special folder path.
    /// On the other platforms (Windows XP), simply return the Profile folder path associated with the current user; not efficient but helpful for test.
    /// </summary>
    /// <returns>A string containing the Downloads folder path.</returns>
    public static string GetDownloadsPath()
    {
        // Major version 6 is Vista; SHGetKnownFolderPath does not exist before it.
        if (Environment.OSVersion.Version.Major < 6) return Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);

        IntPtr pathPtr = IntPtr.Zero;
        try
        {
            // The returned HRESULT is not checked. A null pointer falls back to the profile
            // folder.
            SHGetKnownFolderPath (ref FolderDownloads, 0, IntPtr.Zero, out pathPtr);
            return Marshal.PtrToStringUni (pathPtr) ?? Environment.GetFolderPath (Environment.SpecialFolder.UserProfile);
        }
        finally
        {
            // The shell allocates the string with CoTaskMemAlloc, so it must be freed here even
            // when marshaling throws. Freeing IntPtr.Zero does nothing.
            Marshal.FreeCoTaskMem (pathPtr);
        }
    }

    /// <summary>
    /// Verify whether a given file is older than the specified number of days
    /// </summary>
    /// <param name="filePath">given file to test</param>
    /// <param name="nDays">number of days</param>
    /// <returns></returns>
    public static bool IsFileOlderThanDays (string filePath, double nDays)
    {
        // Both values are local time. For a missing file, GetLastWriteTime returns the year-1601
        // sentinel, which counts as older. With nDays = 1.5, a file written 40 hours ago returns
        // true.
        DateTime fileDate = File.GetLastWriteTime (filePath);

        // Calculate nDays days ago
        DateTime dateOffset = DateTime.Now.AddDays (-nDays);

        // Check if the file is older than nDays days
        return fileDate < dateOffset;
    }

    /// <summary>
    /// Verify whether a given file is modified by checking its CRC32 hash against a user supplied one
    /// </summary>
    /// <param name="filePath">given file to test</param>
    /// <param name="fileCRC">CRC32 of the file</param>
    /// <returns></returns>
    public static async Task<bool> IsFileModified (string filePath, string fileCRC) => !(await CryptoUtils.CRC32Hash (filePath)).Equals (fileCRC, StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// Verifies if the list of dictionaries of Hunspell language DIC and AFF files is available
    /// </summary>
    /// <returns></returns>
    public static bool IsDictJsonAvailable () => File.Exists (Path.Combine (GetZGAppFolder(), "dictionaries.json"));

    /// <summary>
    /// Return whether the current file attributes has the same criteria attribute
    /// </summary>
    /// <param name="fAttrs">The file attribute of the currently selected file</param>
    /// <param name="nCriteria">, say Archive</param>
    /// <returns></returns>
    public static bool CompareAttributes (FileAttributes fAttrs, FileAttributes nCriteria)
    {
        bool res = false;
        bool mustBeArchive = (nCriteria & FileAttributes.Archive) == FileAttributes.Archive;
        bool mustBeDirectory = (nCriteria & FileAttributes.Directory) == FileAttributes.Directory;
        bool mustBeSystem = (nCriteria & FileAttributes.System) == FileAttributes.System;
        bool mustBeReadOnly = (nCriteria & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        bool mustBeHidden = (nCriteria & FileAttributes.Hidden) == FileAttributes.Hidden;

        bool isArchive = (fAttrs & FileAttributes.Archive) == FileAttributes.Archive;
        bool isDirectory = (fAttrs & FileAttributes.Directory) == FileAttributes.Directory;
        bool isSystem = (fAttrs & FileAttributes.System) == FileAttributes.System;
        bool isReadOnly = (fAttrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
        bool isHidden = (fAttrs & FileAttributes.Hidden) == FileAttributes.Hidden;

        // The Archive test is independent of the rest. Directory, System, Hidden and ReadOnly are
        // tried in that order, and the first one that fits ends the chain. The result is true if
        // any requested flag is present, so criteria Archive | Hidden with a file that is only
        // Hidden gives true. Empty criteria always give false.
        if (mustBeArchive && isArchive)
        {
            res = true;
        }

        if (mustBeDirectory && isDirectory)
        {
            res = true;
        }
        else
        {
            if (mustBeSystem && isSystem)
            {
                res = true;
            }
            else
            {
                if (mustBeHidden && isHidden)
                {
                    res = true;
                }
                else
                {
                    if (mustBeReadOnly && isReadOnly) res = true;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Get the File format based on its binary signature
    /// </summary>
    /// <param name="signature"></param>
    /// <returns></returns>
    public static string GuessFileFormat (byte[] signature)
    {
        var signatures = new Dictionary<string, string>();
        signatures.Add ("504B0304", "zip");
        signatures.Add ("504B0506", "zip-empty");
        signatures.Add ("504B0708", "zip-span");
        signatures.Add ("526172211A0700", "rar");
        signatures.Add ("526172211A070100", "rar5");
        signatures.Add ("377ABCAF271C", "7z");
        signatures.Add ("4D534346", "cab");
        signatures.Add ("49536328", "cab-installshield");
        signatures.Add ("5A4F4F", "zoo");
        signatures.Add ("4D5357494D000000D000000000", "wim");
        signatures.Add ("636F6E6E6563746978", "vhd");
        signatures.Add ("7668647866696C65", "vhdx");
        signatures.Add ("D0CF11E0A1B11AE1", "msi");
        signatures.Add ("4B444D", "wmdk");
        signatures.Add ("23204469736B2044657363726970746F", "vmdk-split");
        signatures.Add ("3C3C3C204F7261636C6520564D205669727475616C426F78204469736B20496D616765203E3E3E", "vdi");
        signatures.Add ("4344303031", "iso");
        signatures.Add ("25504446", "arc");
        signatures.Add ("60EA", "arj");
        signatures.Add ("78617221", "xar");
        signatures.Add ("EDABEEDB", "rpm");
        signatures.Add ("213C617263683E0A", "deb");
        signatures.Add ("6B6F6C79", "dmg");
        signatures.Add ("53514C69746520666F726D6174203300", "sqlite3");
        signatures.Add ("1F9D", "z-lzw");
        signatures.Add ("1FA0", "z-lzh");
        signatures.Add ("2D686C302D", "lzh0");
        signatures.Add ("2D686C352D", "lzh5");
        signatures.Add ("425A68", "bz2");
        signatures.Add ("4C5A4950", "lz");
        signatures.Add ("303730373037", "cpio");
        signatures.Add ("1F8B", "gz");
        signatures.Add ("FD377A585A00", "xz");
        signatures.Add ("7573746172003030", "tar");
        signatures.Add ("7573746172202000", "tar");
        signatures.Add ("49545346", "chm");
        signatures.Add ("7F454C46", "elf");

        // Convert the byte array signature to a hexadecimal string
        string strFileSignature = BitConverter.ToString (signature).Replace ("-", "").ToUpper();

        // Check if the signature matches any of the known file types
        foreach (var kvp in signatures)
        {
            if (strFileSignature.StartsWith (kvp.Key))
            {
                return kvp.Value;
            }
        }

        return "unknown"; // Return 'unknown' if no match found
    }

    /// <summary>
    /// Return a format code based on a stream signature
    /// </summary>
    /// <param name="inStream"></param>
    /// <returns></returns>
    public static int GetSevenZipFormat (Stream inStream)
    {
        // Determine the maximum signature length
        // ISO images carry their magic at offset 32769 and tar archives at offset 257.
        int maxSignatureLength = 32774;

        // Create a buffer to hold the file's signature
        byte[] fileSignature = new byte[maxSignatureLength];

        // Read the file's signature into the buffer
        inStream.ReadAtLeast (fileSignature, fileSignature.Length, throwOnEndOfStream: false);

        // Any format without a case here, including "unknown", returns 0, the same value as "7z".
        int res = 0;
        string format = GuessFileFormat (fileSignature);
        if (format == "unknown" && HasMagicAt (fileSignature, 257, "ustar"))
            format = "tar";
        else if (format == "unknown" && HasMagicAt (fileSignature, 32769, "CD001"))
            format = "iso";

        switch (format)
        {
            case "zip":
            case "zip-span":
            case "zip-empty":
                res = 21;
                break;
            case "rar":
                res = 15;
                break;
            case "rar5":
                res = 14;
                break;
            case "7z":
                res = 0;
                break;
            case "cab":
                res = 3;
                break;
            case "wim":
                res = 19;
                break;
            case "vhd":
                res = 34;
                break;
            case "msi":
                res = 33;
                break;
            case "iso":
                res = 9;
                break;
            case "chm":
                res = 4;
                break;
            case "arj":
                res = 1;
                break;
            case "xar":
                res = 23;
                break;
            case "rpm":
                res = 16;
                break;
            case "deb":
                res = 7;
                break;
            case "dmg":
                res = 26;
                break;
            case "tar":
                res = 18;
                break;
            case "cpio":
                res = 6;
                break;
            case "xz":
                res = 27;
                break;
            case "bz2":
                res = 2;
                break;
            case "elf":
                res = 32;
                break;
        }

        return res;
    }

    public static bool IsLinux() => RuntimeInformation.IsOSPlatform (OSPlatform.Linux);

    private static bool HasMagicAt (byte[] buffer, int offset, string magic)
    {
        if (buffer.Length < offset + magic.Length) return false;
        for (int i = 0; i < magic.Length; i++)
            if (buffer[offset + i] != (byte)magic[i]) return false;
        return true;
    }
}
