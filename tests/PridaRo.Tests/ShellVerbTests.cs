using PridaRo.Utils;

namespace PridaRo.Tests;

/// <summary>
/// The Explorer verbs as ShellExtractionOperation runs them, without its dialogs: the command line,
/// the plan, and each archive staged and then committed to its destination.
/// </summary>
public partial class ShellVerbTests : IDisposable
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
}
