using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using PridaRo.Utils;
using Path = System.IO.Path;

namespace PridaRo
{
    public sealed partial class MainWindow
    {
        // Open the file whose path is stored in the tag of the clicked menu item
        private async void miReopenItem_Click(object sender, RoutedEventArgs e)
        {
            // The tag is expected to hold a full file path; a menu item without a tag makes this
            // line throw before the try block.
            string filePath = (e.OriginalSource as MenuFlyoutItem).Tag.ToString();
            try
            {
                // Failure to find or open the file here skips tab creation, so no session folder
                // is made for a file that cannot be read.
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(filePath);

                // Each tab gets its own session folder, and the hash code returned with it is
                // passed to the tab as its identifier.
                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);

                // The work panel is only switched to when the home panel is showing, so a reopen
                // from the work panel leaves the layout unchanged.
                if (HomePanel.Visibility == Visibility.Visible)
                {
                    ToggleShowWorkPanel(true);
                }
            }
            catch (Exception ex)
            {
                // The error goes to the info bar of whichever panel is visible, so the user sees
                // it where they are.
                var errorInfoBar = (WorkPanel.Visibility == Visibility.Visible) ? ibWorkPanelInfoBar : ibHomePanelInfoBar;
                // The message names only the file, not its folder, followed by the exception text.
                errorInfoBar.Message = string.Format(R("errOpenArchive"), Path.GetFileName(filePath), ex.Message);
                errorInfoBar.Severity = InfoBarSeverity.Error;
                OpenInfoBarWithTimeout(errorInfoBar);
            }
        }

        // Open the first file of the home "Most Recently Used" button section
        async void OpenRecentArchive0()
        {
            // ElementAt throws outside the try block when the list has fewer entries than this
            // button's position, so this button must only be reachable when that entry exists.
            MruItem nEntry = mruList.ElementAt(0);
            try
            {
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(nEntry.Path);

                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);
                // Only a successful open moves the entry up in the saved list.
                new MruManager("ElmeNex").AddOrUpdateItem(nEntry.Path);

                ToggleShowWorkPanel(true);
            }
            catch
            {
                // Any failure, not just a missing file, shows this not-found dialog.
                ContentDialog dlgFileNotFound = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = R("mainFileNotFoundTitle"),
                    Content = R("mainFileNotFoundMessage"),
                    CloseButtonText = R("commonClose")
                };

                // Subscribe to the close button click event
                dlgFileNotFound.CloseButtonClick += async (s, e) =>
                {
                    // Remove from the list, refresh UI and update MRU
                    new MruManager("ElmeNex").RemoveItem(nEntry.Path);
                };

                // Display the ContentDialog and wait for the user's response
                await dlgFileNotFound.ShowAsync();
            }
        }

        // Open the second file of the home "Most Recently Used" button section
        async void OpenRecentArchive1()
        {
            // Same as the first button, for the entry at position 1.
            MruItem nEntry = mruList.ElementAt(1);
            try
            {
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(nEntry.Path);

                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);
                new MruManager("ElmeNex").AddOrUpdateItem(nEntry.Path);

                ToggleShowWorkPanel(true);
            }
            catch
            {
                ContentDialog dlgFileNotFound = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = R("mainFileNotFoundTitle"),
                    Content = R("mainFileNotFoundMessage"),
                    CloseButtonText = R("commonClose")
                };

                // Subscribe to the close button click event
                dlgFileNotFound.CloseButtonClick += async (s, e) =>
                {
                    // Remove from the list, refresh UI and update MRU
                    new MruManager("ElmeNex").RemoveItem(nEntry.Path);
                };

                // Display the ContentDialog and wait for the user's response
                await dlgFileNotFound.ShowAsync();
            }
        }

        // Open the third file of the home "Most Recently Used" button section
        async void OpenRecentArchive2()
        {
            // Same as the first button, for the entry at position 2.
            MruItem nEntry = mruList.ElementAt(2);
            try
            {
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(nEntry.Path);

                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);
                new MruManager("ElmeNex").AddOrUpdateItem(nEntry.Path);

                ToggleShowWorkPanel(true);
            }
            catch
            {
                ContentDialog dlgFileNotFound = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = R("mainFileNotFoundTitle"),
                    Content = R("mainFileNotFoundMessage"),
                    CloseButtonText = R("commonClose")
                };

                // Subscribe to the close button click event
                dlgFileNotFound.CloseButtonClick += async (s, e) =>
                {
                    // Remove from the list, refresh UI and update MRU
                    new MruManager("ElmeNex").RemoveItem(nEntry.Path);
                };

                // Display the ContentDialog and wait for the user's response
                await dlgFileNotFound.ShowAsync();
            }
        }

        // Open the fourth file of the home "Most Recently Used" button section
        async void OpenRecentArchive3()
        {
            // Same as the first button, for the entry at position 3.
            MruItem nEntry = mruList.ElementAt(3);
            try
            {
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(nEntry.Path);

                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);
                new MruManager("ElmeNex").AddOrUpdateItem(nEntry.Path);

                ToggleShowWorkPanel(true);
            }
            catch
            {
                ContentDialog dlgFileNotFound = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = R("mainFileNotFoundTitle"),
                    Content = R("mainFileNotFoundMessage"),
                    CloseButtonText = R("commonClose")
                };

                // Subscribe to the close button click event
                dlgFileNotFound.CloseButtonClick += async (s, e) =>
                {
                    // Remove from the list, refresh UI and update MRU
                    new MruManager("ElmeNex").RemoveItem(nEntry.Path);
                };

                // Display the ContentDialog and wait for the user's response
                await dlgFileNotFound.ShowAsync();
            }
        }

        // Open the fifth file of the home "Most Recently Used" button section
        async void OpenRecentArchive4()
        {
            // Same as the first button, for the entry at position 4.
            MruItem nEntry = mruList.ElementAt(4);
            try
            {
                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(nEntry.Path);

                string session_path = FileUtils.CreateSessionFolder(out string hashCode);
                DoCreateTab(storageFile, session_path, hashCode, false, null);
                new MruManager("ElmeNex").AddOrUpdateItem(nEntry.Path);

                ToggleShowWorkPanel(true);
            }
            catch
            {
                ContentDialog dlgFileNotFound = new ContentDialog
                {
                    XamlRoot = this.Content.XamlRoot,
                    Title = R("mainFileNotFoundTitle"),
                    Content = R("mainFileNotFoundMessage"),
                    CloseButtonText = R("commonClose")
                };

                // Subscribe to the close button click event
                dlgFileNotFound.CloseButtonClick += async (s, e) =>
                {
                    // Remove from the list, refresh UI and update MRU
                    new MruManager("ElmeNex").RemoveItem(nEntry.Path);
                };

                // Display the ContentDialog and wait for the user's response
                await dlgFileNotFound.ShowAsync();
            }
        }
    }
}
