using TALMEVIO.ViewModels;

namespace TALMEVIO.Tests;

public class FolderStructTests
{
    [Fact]
    public async Task UpdateChildrens_lists_sub_folders_then_files_and_sees_a_change()
    {
        using var dir = new TestFolder();
        var icons = new CountingIconProvider();
        var folder = new FolderStruct(dir.Path, icons);

        await folder.UpdateChildrens();
        Assert.Equal(["sub"], folder.SubFolders.Select(f => f.Name));
        Assert.Equal(["sub", "a.txt"], folder.Childrens.Select(c => c.Name));
        Assert.Equal(2, icons.Calls);

        File.WriteAllText(Path.Combine(dir.Path, "b.txt"), "b");
        Directory.Delete(Path.Combine(dir.Path, "sub"));
        await folder.UpdateChildrens();
        Assert.Empty(folder.SubFolders);
        Assert.Equal(["a.txt", "b.txt"], folder.Childrens.Select(c => c.Name));
    }
}
