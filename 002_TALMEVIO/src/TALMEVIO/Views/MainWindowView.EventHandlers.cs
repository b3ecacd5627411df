using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using TALMEVIO.ViewModels;

namespace TALMEVIO.Views
{
    /// <summary>
    /// The window's event handlers: the title bar's back and pane buttons, the folder tree, and the file list.
    /// </summary>
    public sealed partial class MainWindowView
    {
        private void TitleBar_BackRequested(TitleBar sender, object args) => Parent.GoBackCommand.Execute(null);

        // The pane button opens the settings pane.
        private void TitleBar_PaneToggleRequested(TitleBar sender, object args) => Parent.OpenSettingsCommand.Execute(null);

        // A tree node reads its sub folders when it opens.
        private async void FolderTree_Expanding(TreeView sender, TreeViewExpandingEventArgs args)
        {
            if (args.Item is FolderStruct folder)
                await folder.UpdateChildrens();
        }

        private void FolderTree_ItemInvoked(TreeView sender, TreeViewItemInvokedEventArgs args)
        {
            if (args.InvokedItem is FolderStruct folder)
                Parent.NavigateCommand.Execute(folder.FullPath);
        }

        // A double-clicked folder row opens that folder.
        private void FileTable_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.DataContext is FolderStruct folder)
                Parent.NavigateCommand.Execute(folder.FullPath);
        }
    }
}
