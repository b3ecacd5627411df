using PridaRo.Utils;

namespace PridaRo.Tests;

public class ReleaseChannelTests
{
    [Fact]
    public void RequireFinalFeature_refuses_in_the_alpha_preview()
        => Assert.Throws<NotSupportedException>(() => ReleaseChannel.RequireFinalFeature());
}
