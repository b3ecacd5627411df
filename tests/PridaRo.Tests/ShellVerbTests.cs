using PridaRo.Utils;

namespace PridaRo.Tests;

/// <summary>
/// The Explorer verbs as ShellExtractionOperation runs them, without its dialogs: the command line,
/// the plan, and each archive staged and then committed to its destination.
/// </summary>
public class ShellVerbTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("pr-verbs-").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Theory]
    [InlineData("extract-here", 1)]
    [InlineData("extract-folder", 1)]
    [InlineData("extract-to", 1)]
    [InlineData("extract-all-here", 2)]
    [InlineData("extract-all-folders", 2)]
    [InlineData("extract-all-to", 2)]
    [InlineData("extract-all-to-folders", 2)]
    public void Parse_takes_each_extraction_verb_with_its_selection_from_the_catalogue(string verb, int count)
    {
        string[] paths = Enumerable.Range(0, count).Select(i => Path.Combine(root, "x", "..", i + ".zip")).ToArray();
        var request = ShellCommandRequest.Parse(["--shell-command", verb, "--", .. paths]);
        Assert.True(ShellCommandRequest.IsExtractionCommand(request.CommandId));
        Assert.Equal(paths.Select(Path.GetFullPath), request.Paths);
    }

    [Fact]
    public void Parse_refuses_two_paths_for_a_single_selection_verb() =>
        Assert.Throws<InvalidDataException>(() => ShellCommandRequest.Parse(
            ["--shell-command", "extract-here", "--", Path.Combine(root, "a.zip"), Path.Combine(root, "b.zip")]));

    [Theory]
    [InlineData("extract-here", false, false)]
    [InlineData("extract-all-here", false, false)]
    [InlineData("extract-folder", false, true)]
    [InlineData("extract-all-folders", false, true)]
    [InlineData("extract-to", true, false)]
    [InlineData("extract-all-to", true, false)]
    [InlineData("extract-all-to-folders", true, true)]
    public void FromCommand_sends_each_verb_beside_the_archive_or_to_the_chosen_folder(string verb, bool choose, bool separate)
    {
        string chosen = Path.Combine(root, "chosen");
        string target = choose ? chosen : root;
        var destinations = ShellExtractionPlan.FromCommand(verb)
            .GetDestinations([Path.Combine(root, "a.zip"), Path.Combine(root, "b.7z")], chosen);
        Assert.Equal(separate ? [Path.Combine(target, "a"), Path.Combine(target, "b")] : [target, target], destinations);
    }

    [Fact]
    public void GetDestinations_numbers_a_folder_that_two_archives_would_share()
    {
        var destinations = ShellExtractionPlan.FromCommand("extract-all-folders").GetDestinations(
            [Path.Combine(root, "a.zip"), Path.Combine(root, "a.7z"), Path.Combine(root, "a (2).zip")], null);
        Assert.Equal([Path.Combine(root, "a"), Path.Combine(root, "a (3)"), Path.Combine(root, "a (2)")], destinations);
    }

    [Fact]
    public void FromCommand_refuses_a_verb_that_does_not_extract() =>
        Assert.Throws<ArgumentOutOfRangeException>(() => ShellExtractionPlan.FromCommand("open"));

    [Theory]
    [InlineData("extract-here", "a.tar.xz")]
    [InlineData("extract-all-folders", "a.tar.xz", "b.tar.xz")]
    public async Task Staged_extraction_is_committed_to_each_destination(string verb, params string[] names)
    {
        string[] archives = names.Select(name => Path.Combine(root, name)).ToArray();
        foreach (string archive in archives)
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", "sample.tar.xz"), archive);
        var request = ShellCommandRequest.Parse(["--shell-command", verb, "--", .. archives]);
        var destinations = ShellExtractionPlan.FromCommand(request.CommandId).GetDestinations(request.Paths, null);

        for (int index = 0; index < archives.Length; ++index)
        {
            string stage = Directory.CreateDirectory(Path.Combine(root, "staging", index.ToString())).FullName;
            await new ArchiveExtractionService(request.Paths[index], null, true, true).PrepareAsync(stage, new Interaction());
            await ShellExtractionCommit.CommitAsync(stage, destinations[index],
                new HashSet<string>(request.Paths, StringComparer.OrdinalIgnoreCase), _ => Task.FromResult<bool?>(true));
        }

        string[] expected = verb == "extract-here" ? [root] : [Path.Combine(root, "a.tar"), Path.Combine(root, "b.tar")];
        foreach (string destination in expected)
            Assert.Equal("line one\nline two\n", File.ReadAllText(Path.Combine(destination, "docs", "notes.txt")));
    }

    /// <summary>The progress dialog's side, answered as a user who never pauses or cancels.</summary>
    private sealed class Interaction : IExtractionInteraction
    {
        public bool HasCanceled { get; set; }
        public Task CheckpointAsync() => Task.CompletedTask;
        public Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry) =>
            Task.FromResult(new ExtractionPasswordResult(true, false, null, false));
        public void ReportStagePercent(int percent) { }
        public void SetTotalEntries(long count) { }
        public void SetCurrentEntry(string name) { }
        public void UpdateProgress(long done, long total, bool updateLog = true) { }
        public void UpdateFileProgress(long done, long total) { }
        public void UpdateCrcCheckedCount(long count) { }
        public void RecordExtractedEntry(string name, bool directory, bool committed = false) { }
    }
}
