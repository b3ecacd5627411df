using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Dispatching;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// The view model's history and folder navigation: the folder tree's roots, the back/forward
    /// history of the folders shown, and the commands the breadcrumb bar and title bar run.
    /// </summary>
    public partial class MainWindowViewModel
    {
        private readonly Services.IIconProvider _iconProvider;
        private readonly DispatcherQueue _dispatcher;

        /// <summary>The history of the folders shown in the file list.</summary>
        internal NavHistory<FolderStruct> navHistoryOfContents { get; } = new();

        private ObservableCollection<FolderStruct>? _rootFolders;

        /// <summary>
        /// The folder tree's roots: the home folder (Configs.HomePageFullPath) when set, else the
        /// ready drives.
        /// </summary>
        public ObservableCollection<FolderStruct> RootFolders => _rootFolders ??= new(
            (AppConfigs.HomePageFullPath is { Length: > 0 } home
                ? new[] { home }
                : DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.RootDirectory.FullName))
            .Select(path => new FolderStruct(path, _iconProvider)));

        /// <summary>
        /// Shows a folder in the file list: a folder chosen anew (tree, path, up) goes into the
        /// history, one taken from the history does not.
        /// </summary>
        private Task ShowFolder(FolderStruct folder)
        {
            if (!ReferenceEquals(navHistoryOfContents.Current, folder))
                navHistoryOfContents.Navigate(folder);
            SelectedFolder = folder;
            CanGoBack = navHistoryOfContents.CanGoBack;
            CanGoForward = navHistoryOfContents.CanGoForward;
            return folder.UpdateChildrens();
        }

        [RelayCommand]
        private Task GoBack() => navHistoryOfContents.CanGoBack ? ShowFolder(navHistoryOfContents.GoBack()) : Task.CompletedTask;

        [RelayCommand]
        private Task GoForward() => navHistoryOfContents.CanGoForward ? ShowFolder(navHistoryOfContents.GoForward()) : Task.CompletedTask;

        [RelayCommand]
        private Task GoUp() =>
            SelectedFolder != null && Directory.GetParent(Path.TrimEndingDirectorySeparator(SelectedFolder.FullPath)) is { } parent
                ? Navigate(parent.FullName)
                : Task.CompletedTask;

        /// <summary>Shows the folder at a path (a tree node, a breadcrumb segment, a typed path); a path that is no folder is ignored.</summary>
        [RelayCommand]
        private Task Navigate(string path) => Directory.Exists(path) ? ShowFolder(new FolderStruct(path, _iconProvider)) : Task.CompletedTask;
    }
}
