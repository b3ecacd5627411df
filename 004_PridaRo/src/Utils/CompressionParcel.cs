using System;
using System.Collections.Generic;
using SevenZip;
using Windows.Storage;

namespace PridaRo.Utils;

/// <summary>
/// The settings bag of one create-archive job: dlgCompression fills it, the callers adjust it,
/// dlgComprProgress hands it to ArchiveCompressionService, and the post-compression steps read
/// the c*Original/Quit/Shutdown/Log/Export flags back.
/// </summary>
public class CompressionParcel
{
    public StorageFile cArchive { get; set; }
    public string cArchivePath { get; set; }
    public string cSessionFolder { get; set; }
    public string cPageGuid { get; set; }
    /// <summary>Folder inside the archive the entries go to (empty = root).</summary>
    public string cArchiveTargetPath { get; set; } = string.Empty;
    /// <summary>When set, relative entry names are taken from this folder.</summary>
    public string cRelativeBaseFolder { get; set; }
    /// <summary>Folder backup: the whole folder is stored relative to itself.</summary>
    public string cBackupSourceFolder { get; set; }

    public List<StorageFile> cFiles { get; set; } = new();
    public List<StorageFolder> cFolders { get; set; } = new();
    public List<string> cFilePaths { get; set; } = new();
    public List<string> cFolderPaths { get; set; } = new();
    public int cTotalFiles { get; set; }
    public int cTotalFolders { get; set; }
    public ulong cTotalArcSize { get; set; }

    public ComprEnums.zipComprLevel cZipCompressionLevel { get; set; } = ComprEnums.zipComprLevel.Medium;
    public ComprEnums.zipComprMode cZipCompressionMode { get; set; } = ComprEnums.zipComprMode.Add;
    public ComprEnums.zipPathStorage cZipPathStorage { get; set; } = ComprEnums.zipPathStorage.Relative;
    public ComprEnums.zipEncryptionAlgo cZipEncryptionAlgo { get; set; } = ComprEnums.zipEncryptionAlgo.AES256;
    public bool cZipAddSubfolders { get; set; } = true;
    public bool cZipAddOnlyWithArchive { get; set; }
    public bool cZipResetArchive { get; set; }
    public bool cZipAddHiddenSystem { get; set; } = true;
    public string cZipReadmePath { get; set; }
    /// <summary>The signature file (zgsign.json or vCard.vcf) stored beside the readme.</summary>
    public string cZipSignPath { get; set; }

    public bool cUsePassword { get; set; }
    public string cPassword { get; set; } = string.Empty;
    public bool cUseDragDropPathPolicy { get; set; }
    public bool cDoObfuscation { get; set; }
    public bool cExportObfuscatedNames { get; set; }

    public CompressionMethod c7zCompressionMethod { get; set; } = CompressionMethod.Lzma2;
    public CompressionLevel c7zCompressionLevel { get; set; } = CompressionLevel.Normal;
    public long c7zCpuThreads { get; set; }
    public string c7zDictionarySize { get; set; }
    public long c7zWordSize { get; set; }
    public bool c7zSolidBlock { get; set; } = true;
    public bool c7zPreserveFileAttributes { get; set; } = true;
    public bool c7zPreserveArchiveAttribute { get; set; } = true;
    public bool c7zResetArchiveAttribute { get; set; }
    /// <summary>Source path -> whether its archive attribute was set (archive conversion).</summary>
    public Dictionary<string, bool> c7zSourceArchiveAttributes { get; set; }

    public Dictionary<string, bool> cCabSourceArchiveAttributes { get; set; }
    /// <summary>Source path -> the entry date the cabinet stores for it.</summary>
    public Dictionary<string, DateTime> cCabSourceLastWriteTimes { get; set; }

    public ulong cSqxVolumeSize { get; set; }
    public bool cSqxSolidCompression { get; set; }

    public LinuxPackageMetadata cLinuxPackageMetadata { get; set; }
    public UpxOptions cUpxOptions { get; set; }

    public bool cDeleteOriginalFiles { get; set; }
    public bool cQuitElmeNex { get; set; }
    public bool cShutdownSystem { get; set; }
    public bool cLogCompression { get; set; }
    public bool cExportListFiles { get; set; }
}
