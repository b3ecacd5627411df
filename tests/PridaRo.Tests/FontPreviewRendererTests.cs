using PridaRo.Utils;

namespace PridaRo.Tests;

public class FontPreviewRendererTests
{
    // Debian's fonts-dejavu-core (.ci/run installs it).
    private const string Font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

    [Fact]
    public void The_preview_is_the_name_drawn_in_the_colour_at_the_scale()
    {
        var single = FontPreviewRenderer.Render(Font, "DejaVuSans.ttf", 255, 0, 0, 255, 1);
        var doubled = FontPreviewRenderer.Render(Font, "DejaVuSans.ttf", 255, 0, 0, 255, 2);

        Assert.Equal(single.Width * single.Height * 4, single.Pixels.Length);
        Assert.InRange(doubled.Height, 2 * single.Height - 2, 2 * single.Height + 2);
        // BGRA: a fully covered pixel of the text is pure red.
        Assert.Contains(Enumerable.Range(0, single.Pixels.Length / 4),
            i => single.Pixels[4 * i] == 0 && single.Pixels[4 * i + 1] == 0 && single.Pixels[4 * i + 2] == 255 && single.Pixels[4 * i + 3] == 255);
    }
}
