using PridaRo.Utils;

namespace PridaRo.Tests;

public partial class ShellVerbTests
{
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
