using PridaRo.Dialogs;

namespace PridaRo.Tests;

public class ComparisonColumnLayoutTests
{
    [Fact]
    public void Visible_columns_fill_a_wider_view_and_keep_their_widths_in_a_narrower_one()
    {
        var layout = new ComparisonColumnLayout();
        layout.SetColumnVisible(7, false); // no CRC column: the other seven ask for 1060

        layout.FitToWidth(2120);
        Assert.Equal(2120, layout.TotalWidth, 3);
        Assert.Equal(440, layout.Column0Width.Value, 3);
        Assert.Equal(0, layout.Column7Width.Value);

        layout.FitToWidth(500);
        Assert.Equal(1060, layout.TotalWidth, 3);
    }
}
