// Stand-in for DiscUtils.Complete (not served): SetupComplete registers the DiscUtils parts that are served
// (ISO 9660, UDF, FAT, NTFS, VHD) so VirtualDisk.OpenDisk and file system detection know them.
using System.Reflection;

namespace DiscUtils.Complete;

public static class SetupHelper
{
    private static readonly object Gate = new();
    private static bool _done;

    public static void SetupComplete()
    {
        lock (Gate)
        {
            if (_done)
                return;
            foreach (Assembly assembly in new[]
            {
                typeof(DiscUtils.Iso9660.CDReader).Assembly,
                typeof(DiscUtils.Udf.UdfReader).Assembly,
                typeof(DiscUtils.Fat.FatFileSystem).Assembly,
                typeof(DiscUtils.Ntfs.NtfsFileSystem).Assembly,
                typeof(DiscUtils.Vhd.Disk).Assembly
            })
                DiscUtils.Setup.SetupHelper.RegisterAssembly(assembly);
            _done = true;
        }
    }
}
