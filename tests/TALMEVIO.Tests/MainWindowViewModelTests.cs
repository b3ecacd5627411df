using TALMEVIO.ViewModels;

namespace TALMEVIO.Tests;

public class MainWindowViewModelTests
{
    private static MainWindowViewModel NewViewModel() => new(new CountingIconProvider(), null!, new Configs());

    [Fact]
    public async Task Navigate_back_forward_and_up_move_through_the_folders()
    {
        using var dir = new TestFolder();
        var sub = Path.Combine(dir.Path, "sub");
        var vm = NewViewModel();

        await vm.NavigateCommand.ExecuteAsync(dir.Path);
        await vm.NavigateCommand.ExecuteAsync(sub);
        Assert.Equal(sub, vm.SelectedFolder.FullPath);
        Assert.True(vm.CanGoBack);

        await vm.GoBackCommand.ExecuteAsync(null);
        Assert.Equal(dir.Path, vm.SelectedFolder.FullPath);
        Assert.Equal(["sub", "a.txt"], vm.SelectedFolder.Childrens.Select(c => c.Name));
        Assert.False(vm.CanGoBack);
        Assert.True(vm.CanGoForward);

        await vm.GoForwardCommand.ExecuteAsync(null);
        await vm.GoUpCommand.ExecuteAsync(null);
        Assert.Equal(dir.Path, vm.SelectedFolder.FullPath);
        Assert.False(vm.CanGoForward);
    }

    [Fact]
    public async Task Navigate_ignores_a_path_that_is_no_folder()
    {
        using var dir = new TestFolder();
        var vm = NewViewModel();
        await vm.NavigateCommand.ExecuteAsync(dir.Path);

        await vm.NavigateCommand.ExecuteAsync(Path.Combine(dir.Path, "a.txt"));
        Assert.Equal(dir.Path, vm.SelectedFolder.FullPath);
        Assert.False(vm.CanGoBack);
    }

    [Fact]
    public async Task RefreshPage_rereads_the_shown_folder()
    {
        using var dir = new TestFolder();
        var vm = NewViewModel();
        await vm.NavigateCommand.ExecuteAsync(dir.Path);

        File.WriteAllText(Path.Combine(dir.Path, "b.txt"), "b");
        await vm.RefreshPageCommand.ExecuteAsync(null);
        Assert.Contains(vm.SelectedFolder.Childrens, c => c.Name == "b.txt");
    }

    [Fact]
    public async Task OpenSettings_takes_the_history_state_and_CloseSettings_closes()
    {
        using var dir = new TestFolder();
        var vm = NewViewModel();
        await vm.NavigateCommand.ExecuteAsync(dir.Path);
        await vm.NavigateCommand.ExecuteAsync(Path.Combine(dir.Path, "sub"));
        await vm.GoBackCommand.ExecuteAsync(null);
        vm.CanGoBack = vm.CanGoForward = false;

        vm.OpenSettingsCommand.Execute(null);
        Assert.True(vm.IsSettingsOpen);
        Assert.False(vm.CanGoBack);
        Assert.True(vm.CanGoForward);
        Assert.NotNull(vm.AppConfigs);

        vm.CloseSettingsCommand.Execute(null);
        Assert.False(vm.IsSettingsOpen);
    }

    [Fact]
    public void The_folder_tree_starts_at_the_home_folder_when_Configs_names_one()
    {
        using var dir = new TestFolder();
        var vm = new MainWindowViewModel(new CountingIconProvider(), null!, new Configs { HomePageFullPath = dir.Path });
        Assert.Equal([dir.Path], vm.RootFolders.Select(f => f.FullPath));
    }
}
