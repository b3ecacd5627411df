using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo.Tests;

/// <summary>
/// The overwrite question is asked where an extraction is committed to its destination
/// (ShellExtractionCommit); dlgExtrProgress answers it from the chosen overwrite mode.
/// </summary>
public class ExtractionOverwriteTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "pr-overwrite-" + Guid.NewGuid().ToString("N"));

    public void Dispose() => Directory.Delete(root, true);

    [Theory]
    [InlineData(0, "old", false)] // skip
    [InlineData(1, "new", false)] // overwrite
    [InlineData(2, "old", true)]  // keep both
    public async Task Commit_applies_the_overwrite_mode_to_an_existing_file(int mode, string kept, bool copyBeside)
    {
        string stage = Directory.CreateDirectory(Path.Combine(root, "stage")).FullName;
        string dest = Directory.CreateDirectory(Path.Combine(root, "dest")).FullName;
        File.WriteAllText(Path.Combine(stage, "readme.txt"), "new");
        File.WriteAllText(Path.Combine(dest, "readme.txt"), "old");

        await ShellExtractionCommit.CommitAsync(stage, dest, new HashSet<string>(),
            target => Task.FromResult<bool?>(dlgExtrProgress.ResolveOverwrite(mode,
                Path.Combine(stage, Path.GetRelativePath(dest, target)), target)));

        Assert.Equal(kept, File.ReadAllText(Path.Combine(dest, "readme.txt")));
        Assert.Equal(copyBeside, File.Exists(Path.Combine(dest, "readme (2).txt")));
    }
}
