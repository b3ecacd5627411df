using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo.Tests;

/// <summary>
/// ArchiveExtractionService driven as the progress dialog drives it; the test answers the
/// password prompts and presses cancel as a user would.
/// </summary>
public class ArchiveExtractionTests : IDisposable
{
    private readonly string dest = Path.Combine(Path.GetTempPath(), "pr-extract-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(dest)) Directory.Delete(dest, true);
    }

    private static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    private static ExtractionPasswordResult Password(string password) => new(false, false, password, true);

    private Task Extract(string archive, User user, IEnumerable<string>? selected = null) =>
        new ArchiveExtractionService(Data(archive), null, false)
            .ExtractAllFromZip(null, null, user, dest, selectedArchivePaths: selected);

    [Fact]
    public async Task Password_archive_answered_right_is_extracted_with_one_prompt()
    {
        var user = new User(Password("secret"));
        await Extract("sample-password.7z", user);
        Assert.Equal("hello archive\n", File.ReadAllText(Path.Combine(dest, "readme.txt")));
        Assert.Equal(1092, new FileInfo(Path.Combine(dest, "docs", "inner", "numbers.txt")).Length);
        Assert.Equal([true], user.FirstTries);
    }

    [Fact]
    public async Task Wrong_password_is_asked_again_as_a_retry()
    {
        var user = new User(Password("wrong"), Password("secret"));
        await Extract("sample-password.7z", user);
        Assert.Equal("line one\nline two\n", File.ReadAllText(Path.Combine(dest, "docs", "notes.txt")));
        Assert.Equal([true, false], user.FirstTries);
    }

    [Fact]
    public async Task Skipped_password_leaves_the_encrypted_files_out()
    {
        var skip = new ExtractionPasswordResult(false, true, null, false);
        await Extract("sample-password.7z", new User(skip, skip, skip));
        Assert.Empty(Directory.EnumerateFiles(dest, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task Selected_entries_extract_only_the_selected_folder()
    {
        await Extract("sample.tar.xz", new User(), ["docs/inner"]);
        Assert.Equal([Path.Combine(dest, "docs", "inner", "numbers.txt")],
            Directory.EnumerateFiles(dest, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task Cancel_mid_way_stops_before_the_next_entry()
    {
        var user = new User { CancelAfterEntries = 1 };
        await Assert.ThrowsAsync<OperationCanceledException>(() => Extract("sample.tar.xz", user));
        Assert.Single(user.Extracted);
    }

    [Theory]
    [InlineData(0, "old", false)]             // skip
    [InlineData(1, "hello archive\n", false)] // overwrite
    [InlineData(2, "old", true)]              // keep both
    public async Task Existing_file_is_written_as_the_overwrite_mode_says(int mode, string kept, bool copyBeside)
    {
        Directory.CreateDirectory(dest);
        File.WriteAllText(Path.Combine(dest, "readme.txt"), "old");
        await Extract("sample.tar.xz", new User { OverwriteMode = mode });
        Assert.Equal(kept, File.ReadAllText(Path.Combine(dest, "readme.txt")));
        Assert.Equal(copyBeside, File.Exists(Path.Combine(dest, "readme (2).txt")));
    }

    /// <summary>Answers password prompts in order; presses cancel after some entries; answers
    /// the overwrite question with a fixed dlgExtraction mode.</summary>
    private sealed class User(params ExtractionPasswordResult[] answers) : IExtractionInteraction
    {
        private readonly Queue<ExtractionPasswordResult> answers = new(answers);
        public List<bool> FirstTries { get; } = [];
        public List<string> Extracted { get; } = [];
        public int CancelAfterEntries { get; init; } = -1;
        public bool HasCanceled { get; set; }
        public int OverwriteMode { get; init; } = 1;

        public Task<string> ResolveOverwriteAsync(string target, DateTime entryTime) =>
            Task.FromResult(dlgExtrProgress.ResolveDirectOverwrite(OverwriteMode, target, entryTime));

        public Task CheckpointAsync() =>
            HasCanceled ? Task.FromException(new OperationCanceledException()) : Task.CompletedTask;

        public Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry)
        {
            FirstTries.Add(firstTry);
            return Task.FromResult(answers.Dequeue());
        }

        public void RecordExtractedEntry(string name, bool directory, bool committed = false)
        {
            if (directory) return;
            Extracted.Add(name);
            if (Extracted.Count == CancelAfterEntries) HasCanceled = true;
        }

        public void ReportStagePercent(int percent) { }
        public void SetTotalEntries(long count) { }
        public void SetCurrentEntry(string name) { }
        public void UpdateProgress(long done, long total, bool updateLog = true) { }
        public void UpdateFileProgress(long done, long total) { }
        public void UpdateCrcCheckedCount(long count) { }
    }
}
