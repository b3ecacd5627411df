using PridaRo.Utils;

namespace PridaRo.Tests;

public class ShellCommandRequestTests
{
    private static readonly string Archive = Path.Combine(Path.GetTempPath(), "a.zip");

    [Fact]
    public void Parse_refuses_a_verb_missing_from_the_catalogue()
        => Assert.Throws<InvalidDataException>(() => ShellCommandRequest.Parse(["--shell-command", "format-disk", "--", Archive]));

    [Fact]
    public void Parse_refuses_one_path_for_a_multiple_selection_verb()
        => Assert.Throws<InvalidDataException>(() => ShellCommandRequest.Parse(["--shell-command", "extract-all-here", "--", Archive]));

    [Fact]
    public void Parse_refuses_a_relative_path()
        => Assert.Throws<InvalidDataException>(() => ShellCommandRequest.Parse(["--shell-command", "open", "--", "a.zip"]));
}
