// Plain stand-in for the DiscUtils parts that no package serves (DiscUtils.Vhdx, .Vmdk, .Vdi, .HfsPlus, .Ext, .Xfs,
// .Btrfs; WIM is read through 7-Zip, Wim.cs): the types and members the programs call. Opening such an image throws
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
    public class DiskImageFile : IDisposable
    {
        public DiskImageFile(string path, FileAccess access, bool useAsync) => throw Unsupported.Kind("VMDK");

        public bool CanWrite => false;

        public bool IsSparse => false;

        public void Dispose() { }
    }
}
