using TALMEVIO.ViewModels;

namespace TALMEVIO.Tests;

public class NavHistoryTests
{
    [Fact]
    public void Back_and_forward_walk_the_history_and_a_new_page_drops_the_forward_part()
    {
        var history = new NavHistory<string>();
        history.Navigate("a");
        history.Navigate("b");
        history.Navigate("c");

        Assert.Equal("b", history.GoBack());
        Assert.Equal("a", history.GoBack());
        Assert.False(history.CanGoBack);
        Assert.Equal("b", history.GoForward());
        Assert.True(history.CanGoForward);

        history.Navigate("d");
        Assert.False(history.CanGoForward);
        Assert.Equal("b", history.GoBack());
    }
}
