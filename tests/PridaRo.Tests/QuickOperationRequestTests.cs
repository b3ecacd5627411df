using PridaRo.Utils;

namespace PridaRo.Tests;

public class QuickOperationRequestTests
{
    private static readonly string Archive = Path.Combine(Path.GetTempPath(), "a.zip");
    private static readonly string Source = Path.Combine(Path.GetTempPath(), "docs");

    [Fact]
    public async Task The_quick_commands_route_and_a_quick_add_reads_archive_and_sources()
    {
        string[] add = ["--quick-add", "--", Archive, Source];
        Assert.True(QuickOperationRequest.IsQuickCommand(add));
        Assert.True(QuickOperationRequest.IsObfuscationCommand(["--shell-command", "remove-obfuscation", "--", Archive]));
        Assert.True(QuickOperationRequest.IsEmailCommand(["--shell-command", "email", "--", Archive]));
        Assert.False(QuickOperationRequest.IsQuickCommand(["--shell-command", "open", "--", Archive]));

        var request = await QuickOperationRequest.ReadAsync(add);
        Assert.Equal(Archive, request.ArchivePath);
        Assert.Equal([Source], request.SourcePaths);
    }

    [Fact]
    public async Task A_quick_add_without_sources_is_refused()
        => await Assert.ThrowsAsync<InvalidDataException>(() => QuickOperationRequest.ReadAsync(["--quick-add", "--", Archive]));
}
