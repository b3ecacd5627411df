using TALMEVIO.Services;
using TALMEVIO.ViewModels;

namespace TALMEVIO.Tests;

public class WindowsIconProviderTests
{
    private static async Task<int> MostAtOnce(Configs configs, int loads)
    {
        var provider = new WindowsIconProvider(configs);
        int running = 0, most = 0;
        await Task.WhenAll(Enumerable.Range(0, loads).Select(_ => provider.RunLimitedAsync(async () =>
        {
            var now = Interlocked.Increment(ref running);
            lock (provider) most = Math.Max(most, now);
            await Task.Delay(30);
            Interlocked.Decrement(ref running);
            return 0;
        })));
        return most;
    }

    [Fact]
    public async Task Loads_run_at_most_IconParallelLoadingCount_at_once()
    {
        Assert.Equal(2, await MostAtOnce(new Configs { IconParallelLoadingCount = 2 }, 8));
    }

    [Fact]
    public async Task Without_the_limit_loads_run_together()
    {
        Assert.Equal(8, await MostAtOnce(new Configs { IfLimitIconLoadingConcurrency = false }, 8));
    }
}
