// Plain stand-in for the DiscUtils parts that no package serves (DiscUtils.Wim, .Vhdx, .Vmdk, .Vdi, .HfsPlus,
// .Ext, .Xfs, .Btrfs): the types and members the programs call. Opening such an image throws
// NotSupportedException, which the callers report or skip (file system detection tries the next kind).
using DiscUtils.Streams;

namespace DiscUtils
{
    internal static class Unsupported
    {
        public static NotSupportedException Kind(string kind)
            => new($"{kind} images are not supported in this build.");
    }
}

namespace DiscUtils.Wim
{
    public class WimFile
    {
        public WimFile(Stream stream) => throw Unsupported.Kind("WIM");

        public int ImageCount => 0;

        public WimFileSystem GetImage(int index) => throw Unsupported.Kind("WIM");
    }

    /// <summary>An image of a WIM file: a read-only file system; no instance is ever made here.</summary>
    public sealed class WimFileSystem : DiscFileSystem
    {
        private WimFileSystem() => throw Unsupported.Kind("WIM");

        private static NotSupportedException Never => Unsupported.Kind("WIM");

        public WindowsFileInformation GetFileStandardInformation(string path) => throw Never;

        public System.Security.AccessControl.RawSecurityDescriptor GetSecurity(string path) => throw Never;

        public override string FriendlyName => "Microsoft WIM";
        public override bool CanWrite => false;
        public override long Size => throw Never;
        public override long UsedSpace => throw Never;
        public override long AvailableSpace => throw Never;
        public override bool DirectoryExists(string path) => throw Never;
        public override bool FileExists(string path) => throw Never;
        public override IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption) => throw Never;
        public override IEnumerable<string> GetFiles(string path, string searchPattern, SearchOption searchOption) => throw Never;
        public override IEnumerable<string> GetFileSystemEntries(string path) => throw Never;
        public override IEnumerable<string> GetFileSystemEntries(string path, string searchPattern) => throw Never;
        public override SparseStream OpenFile(string path, FileMode mode, FileAccess access) => throw Never;
        public override FileAttributes GetAttributes(string path) => throw Never;
        public override DateTime GetCreationTimeUtc(string path) => throw Never;
        public override DateTime GetLastAccessTimeUtc(string path) => throw Never;
        public override DateTime GetLastWriteTimeUtc(string path) => throw Never;
        public override long GetFileLength(string path) => throw Never;
        public override void CopyFile(string sourceFile, string destinationFile, bool overwrite) => throw Never;
        public override void CreateDirectory(string path) => throw Never;
        public override void DeleteDirectory(string path) => throw Never;
        public override void DeleteFile(string path) => throw Never;
        public override void MoveDirectory(string sourceDirectoryName, string destinationDirectoryName) => throw Never;
        public override void MoveFile(string sourceName, string destinationName, bool overwrite) => throw Never;
        public override void SetAttributes(string path, FileAttributes newValue) => throw Never;
        public override void SetCreationTimeUtc(string path, DateTime newTime) => throw Never;
        public override void SetLastAccessTimeUtc(string path, DateTime newTime) => throw Never;
        public override void SetLastWriteTimeUtc(string path, DateTime newTime) => throw Never;
    }
}

namespace DiscUtils.HfsPlus
{
    public class HfsPlusFileSystem
    {
        public HfsPlusFileSystem(Stream stream) => throw Unsupported.Kind("HFS+");

        public bool FileExists(string path) => false;

        public SparseStream OpenFile(string path, FileMode mode) => throw Unsupported.Kind("HFS+");

        public SparseStream OpenFile(string path, FileMode mode, FileAccess access) => throw Unsupported.Kind("HFS+");
    }
}

namespace DiscUtils.Ext
{
    public class ExtFileSystem
    {
        public ExtFileSystem(Stream stream) => throw Unsupported.Kind("ext");
    }
}

namespace DiscUtils.Xfs
{
    public class XfsFileSystem
    {
        public XfsFileSystem(Stream stream) => throw Unsupported.Kind("XFS");
    }
}

namespace DiscUtils.Btrfs
{
    public class BtrfsFileSystem
    {
        public BtrfsFileSystem(Stream stream) => throw Unsupported.Kind("Btrfs");
    }
}

namespace DiscUtils.Vmdk
{
    public class DiskImageFile
    {
        public DiskImageFile(string path, FileAccess access, bool useAsync) => throw Unsupported.Kind("VMDK");

        public bool CanWrite => false;

        public bool IsSparse => false;
    }
}
