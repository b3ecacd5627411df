using PridaRo.Utils;

namespace PridaRo.Tests;

public class ExtractionPathSafetyTests
{
    [Theory]
    [InlineData("../evil.txt")]
    [InlineData("docs/../../evil.txt")]
    [InlineData("/etc/passwd")]
    [InlineData("C:evil.txt")]
    [InlineData("nul.txt")]
    [InlineData("trailing. ")]
    public void Destination_refuses_entries_that_leave_the_root_or_name_a_device(string entry)
    {
        string root = Path.Combine(Path.GetTempPath(), "pr-safety-" + Guid.NewGuid().ToString("N"));
        Assert.Throws<InvalidDataException>(() => ExtractionPathSafety.Destination(root, entry));
    }

    [Fact]
    public void Destination_keeps_a_nested_entry_inside_the_root()
    {
        string root = Path.Combine(Path.GetTempPath(), "pr-safety-" + Guid.NewGuid().ToString("N"));
        string path = ExtractionPathSafety.Destination(root, "docs\\inner/./numbers.txt");
        Assert.Equal(Path.Combine(Path.GetFullPath(root), "docs", "inner", "numbers.txt"), path);
        // A drive root already ends in its separator, as when extracting straight to D:\.
        string driveRoot = Path.GetPathRoot(Path.GetFullPath(root))!;
        Assert.Equal(Path.Combine(driveRoot, "docs", "numbers.txt"), ExtractionPathSafety.Destination(driveRoot, "docs/numbers.txt"));
    }
}
