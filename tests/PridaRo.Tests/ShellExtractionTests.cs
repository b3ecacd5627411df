using PridaRo.Utils;

namespace PridaRo.Tests;

public class ShellExtractionTests
{
    private static (string Staging, string Destination) Folders()
    {
        string root = Directory.CreateTempSubdirectory("pr-shell-").FullName;
        string staging = Path.Combine(root, "staging"), destination = Path.Combine(root, "out");
        Directory.CreateDirectory(Path.Combine(staging, "docs"));
        File.WriteAllText(Path.Combine(staging, "readme.txt"), "hello archive\n");
        File.WriteAllText(Path.Combine(staging, "docs", "notes.txt"), "line one\nline two\n");
        Directory.CreateDirectory(destination);
        File.WriteAllText(Path.Combine(destination, "readme.txt"), "kept\n");
        return (staging, destination);
    }

    [Fact]
    public async Task Commit_asks_about_a_same_named_file_and_skips_it_when_told()
    {
        var (staging, destination) = Folders();
        var asked = new List<string>();
        await ShellExtractionCommit.CommitAsync(staging, destination, new HashSet<string>(), target => { asked.Add(target); return Task.FromResult<bool?>(false); });

        Assert.Equal([Path.Combine(destination, "readme.txt")], asked);
        Assert.Equal("kept\n", File.ReadAllText(Path.Combine(destination, "readme.txt")));
        Assert.Equal("line one\nline two\n", File.ReadAllText(Path.Combine(destination, "docs", "notes.txt")));
        Assert.Empty(Directory.GetFiles(destination, ".zgx-*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task Commit_replaces_the_file_when_told_and_stops_when_the_prompt_is_canceled()
    {
        var (staging, destination) = Folders();
        await ShellExtractionCommit.CommitAsync(staging, destination, new HashSet<string>(), _ => Task.FromResult<bool?>(true));
        Assert.Equal("hello archive\n", File.ReadAllText(Path.Combine(destination, "readme.txt")));

        await Assert.ThrowsAsync<OperationCanceledException>(() =>
            ShellExtractionCommit.CommitAsync(staging, destination, new HashSet<string>(), _ => Task.FromResult<bool?>(null)));
    }
}
