using TALMEVIO.Services;
using TALMEVIO.ViewModels;

namespace TALMEVIO.Tests;

/// <summary>A folder made for one test (sub folder "sub", file "a.txt"), removed afterwards.</summary>
public sealed class TestFolder : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "talmevio-" + Guid.NewGuid().ToString("N"));

    public TestFolder()
    {
        Directory.CreateDirectory(System.IO.Path.Combine(Path, "sub"));
        File.WriteAllText(System.IO.Path.Combine(Path, "a.txt"), "a");
    }

    public void Dispose() => Directory.Delete(Path, true);
}

/// <summary>An icon provider that loads nothing and counts the calls.</summary>
public sealed class CountingIconProvider : IIconProvider
{
    public int Calls;

    public Task<ImageFile?> LoadIconAsync(IFileOrFolder fileOrFolder)
    {
        Interlocked.Increment(ref Calls);
        return Task.FromResult<ImageFile?>(null);
    }
}
