// Plain stand-in for the unserved DiscUtils disk formats VHDX and VDI (DiscUtils.Vhdx, DiscUtils.Vdi): the
// disk classes (VirtualDisks, as callers treat them) and the VHDX header information the programs print.
// Opening either kind throws NotSupportedException.
using DiscUtils.Streams;

namespace DiscUtils.Vhdx
{
    public class Disk : UnsupportedDisk
    {
        public Disk(Stream stream, Ownership ownership) : base("VHDX") { }
    }

    public class DiskImageFile : IDisposable
    {
        public DiskImageFile(string path, FileAccess access, bool useAsync) => throw Unsupported.Kind("VHDX");

        public DiskImageFileInfo Information => throw Unsupported.Kind("VHDX");

        public void Dispose() { }
    }

    public class DiskImageFileInfo
    {
        public HeaderInfo ActiveHeader { get; } = new();
        public long BlockSize { get; }
        public string Creator { get; } = string.Empty;
        public long DiskSize { get; }
        public long LogicalSectorSize { get; }
        public long PhysicalSectorSize { get; }
        public IEnumerable<RegionInfo> RegionTable { get; } = Array.Empty<RegionInfo>();
        public IEnumerable<MetadataInfo> MetadataTable { get; } = Array.Empty<MetadataInfo>();
    }

    public class HeaderInfo
    {
        public string Signature { get; } = string.Empty;
        public int Version { get; }
        public Guid FileWriteGuid { get; }
        public Guid DataWriteGuid { get; }
        public Guid LogGuid { get; }
        public long LogLength { get; }
        public long LogOffset { get; }
        public int LogVersion { get; }
        public uint Checksum { get; }
    }

    public class RegionInfo
    {
        public string WellKnownName { get; } = string.Empty;
        public Guid Guid { get; }
        public bool IsRequired { get; }
        public long FileOffset { get; }
        public long Length { get; }
    }

    public class MetadataInfo
    {
        public string WellKnownName { get; } = string.Empty;
        public Guid ItemId { get; }
        public bool IsUser { get; }
        public bool IsVirtualDisk { get; }
        public bool IsRequired { get; }
        public long Offset { get; }
        public long Length { get; }
    }
}

namespace DiscUtils.Vdi
{
    public class Disk : UnsupportedDisk
    {
        public Disk(Stream stream, Ownership ownership) : base("VDI") { }

        public Disk(string path, FileAccess access) : base("VDI") { }
    }
}

namespace DiscUtils
{
    /// <summary>Base of the disk classes of kinds not supported here: construction throws.</summary>
    public abstract class UnsupportedDisk : VirtualDisk
    {
        protected UnsupportedDisk(string kind) => throw Unsupported.Kind(kind);

        private static NotSupportedException Never => new("This disk kind is not supported in this build.");

        public override bool CanWrite => false;
        public override long Capacity => throw Never;
        public override SparseStream Content => throw Never;
        public override VirtualDiskClass DiskClass => throw Never;
        public override VirtualDiskTypeInfo DiskTypeInfo => throw Never;
        public override Geometry? Geometry => throw Never;
        public override IEnumerable<VirtualDiskLayer> Layers => throw Never;
        public override VirtualDisk CreateDifferencingDisk(DiscFileSystem fileSystem, string path) => throw Never;
        public override VirtualDisk CreateDifferencingDisk(string path, bool useAsync) => throw Never;
    }
}
