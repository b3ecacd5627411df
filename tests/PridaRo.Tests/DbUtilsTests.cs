using PridaRo.Utils;

namespace PridaRo.Tests;

public class DbUtilsTests
{
    [Fact]
    public async Task Mru_paths_come_back_newest_first_and_once_each()
    {
        DbUtils.MruExtrPathDb = Path.Combine(Directory.CreateTempSubdirectory("pr-db-").FullName, "extrpaths.db");
        Assert.Null(await DbUtils.GetMruPaths());
        await DbUtils.InitMruExtrPathDb();
        foreach (string path in new[] { "/a", "/b", "/a" })
        {
            Assert.True(await DbUtils.InsertMruPath(path));
            await Task.Delay(20);
        }
        Assert.Equal(["/a", "/b"], await DbUtils.GetMruPaths());
        Assert.Equal(["/a"], await DbUtils.GetMruPaths(1));
    }

    [Fact]
    public async Task History_counts_the_opens_of_each_file_per_day()
    {
        DbUtils.HistoryDb = Path.Combine(Directory.CreateTempSubdirectory("pr-db-").FullName, "history.db");
        await DbUtils.InitHistoryDb();
        Assert.True(await DbUtils.UpdateEntryInHistory("/data/it's.zip"));
        Assert.True(await DbUtils.UpdateEntryInHistory("/data/it's.zip"));

        DateTime day = Assert.Single(await DbUtils.GetHistoryDays());
        var entries = await DbUtils.GetHistoryEntries(day.ToString("yyyyMMdd"));
        Assert.Equal(2, entries["/data/it's.zip"]);
    }
}
