/*
 * Turns the archive open in the current tab into a self-extracting executable. The click handler
 * first checks that the tab holds a loaded top-level archive accepted by IsSfxSource. It then
 * builds the option controls in code and waits for the dialog. Only after the Create button is
 * chosen does it ask where to save the .exe. It then copies the control values into
 * SfxPackageOptions and runs SfxDistribution.Create off the UI thread, reporting the result
 * through ShowBackupMessageAsync.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.AppNotifications;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Vanara.PInvoke;
using WinUIEx;
using Windows.Graphics;
using Windows.UI;
using PridaRo.Models;
using PridaRo.Utils;
using static Vanara.PInvoke.Kernel32;
using Button = Microsoft.UI.Xaml.Controls.Button;
using CheckBox = Microsoft.UI.Xaml.Controls.CheckBox;
using ComboBox = Microsoft.UI.Xaml.Controls.ComboBox;
using HorizontalAlignment = Microsoft.UI.Xaml.HorizontalAlignment;
using Orientation = Microsoft.UI.Xaml.Controls.Orientation;
using TextBox = Microsoft.UI.Xaml.Controls.TextBox;

namespace PridaRo
{
    public sealed partial class MainWindow : WindowEx
    {
        private async void MenuCreateSfx_Click(object sender, RoutedEventArgs e)
        {
            var page = GetCurrentCorePage(tab1.SelectedItem as TabViewItem);
            // Returns without any message when no archive is loaded, there is no active file,
            // IsSfxSource rejects its path, or the page is showing a nested archive.
            if (page?.ArchiveLoaded != true || page.ActiveFile == null ||
                !IsSfxSource(page.ActiveFile.Path) || page.NestedArchiveContext != null) return;
            var archivePath = page.ActiveFile.Path;
            var message = R("mainSfxDefaultMessage");

            var autoStart = new CheckBox { Content = R("mainSfxAutoStart") };
            var fileList = new ComboBox { Header = R("mainSfxFileListHeader"), MinWidth = 320 };
            // Each item's Tag holds the enum value that is read back when the options are built,
            // and only the Content is localized; index 0 (Hidden) is the default.
            fileList.Items.Add(new ComboBoxItem { Content = R("mainSfxFileListHidden"), Tag = SfxFileListMode.Hidden });
            fileList.Items.Add(new ComboBoxItem { Content = R("mainSfxFileListExpanded"), Tag = SfxFileListMode.Expanded });
            fileList.Items.Add(new ComboBoxItem { Content = R("mainSfxFileListCollapsed"), Tag = SfxFileListMode.Collapsed });
            fileList.SelectedIndex = 0;
            var showReadme = new CheckBox { Content = R("mainSfxShowReadme"), IsChecked = true };
            var closeOnSuccess = new CheckBox { Content = R("mainSfxCloseOnSuccess"), IsChecked = true };
            var destinationFolder = new ComboBox { Header = R("mainSfxDestinationHeader"), MinWidth = 320 };
            // Editable must stay first: the subpath box's initial disabled state and the
            // SelectedIndex > 0 test when building options both treat index 0 as Editable.
            foreach (var kv in new[] { (SfxDestinationFolder.Editable, "mainSfxDestinationEditable"), (SfxDestinationFolder.Desktop, "mainSfxDestinationDesktop"), (SfxDestinationFolder.Documents, "mainSfxDestinationDocuments"), (SfxDestinationFolder.Downloads, "mainSfxDestinationDownloads"), (SfxDestinationFolder.Pictures, "mainSfxDestinationPictures"), (SfxDestinationFolder.Music, "mainSfxDestinationMusic"), (SfxDestinationFolder.Videos, "mainSfxDestinationVideos"), (SfxDestinationFolder.Favorites, "mainSfxDestinationFavorites") })
                destinationFolder.Items.Add(new ComboBoxItem { Content = R(kv.Item2), Tag = kv.Item1 });
            destinationFolder.SelectedIndex = 0;
            // Starts disabled because the default destination is Editable; the SelectionChanged
            // handler below enables it for every other folder.
            var destinationSubpath = new TextBox
            {
                Header = R("mainSfxSubfolderHeader"),
                PlaceholderText = R("mainSfxSubpathExample"),
                MaxLength = 127,
                IsEnabled = false
            };
            var destinationHint = new TextBlock
            {
                Text = R("mainSfxDestinationHint"),
                TextWrapping = TextWrapping.Wrap,
                Visibility = Visibility.Collapsed
            };
            destinationFolder.SelectionChanged += (_, _) =>
            {
                // Falls back to Editable when no item is selected or its Tag is not a destination
                // value, which keeps the subpath box disabled.
                var selected = (destinationFolder.SelectedItem as ComboBoxItem)?.Tag is SfxDestinationFolder v ? v : SfxDestinationFolder.Editable;
                destinationHint.Visibility = Visibility.Collapsed;
                destinationSubpath.IsEnabled = selected != SfxDestinationFolder.Editable;
            };
            // Despite its name, this box holds the message passed as Message, prefilled with the
            // localized default text.
            var title = new TextBox
            {
                Header = R("mainSfxMessageHeader"),
                Text = message,
                MaxLength = 319,
                TextWrapping = TextWrapping.Wrap,
                AcceptsReturn = true,
                Height = 76
            };
            var runAfter = new ComboBox { Header = R("mainSfxRunAfterHeader"), MinWidth = 320, HorizontalAlignment = HorizontalAlignment.Stretch };
            // This first item has no Tag, so choosing it makes RunAfterPath null.
            runAfter.Items.Add(new ComboBoxItem { Content = R("mainSfxRunAfterNone") });
            // Keeps only non-null, non-directory entries with a non-blank name. Forward slashes
            // become backslashes and leading backslashes are stripped, so "/bin/setup.exe" becomes
            // "bin\setup.exe". Only paths of 1 to 259 characters are kept. "A.exe" and "a.exe"
            // collapse to one item, and the list is sorted case-insensitively.
            foreach (var path in page.GetArchiveEntriesForComparison().Where(entry => entry != null && !entry.IsDirectory && !string.IsNullOrWhiteSpace(entry.FileFullFileName)).Select(entry => entry.FileFullFileName.Replace('/', '\\').TrimStart('\\')).Where(path => path.Length > 0 && path.Length < 260).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(path => path, StringComparer.OrdinalIgnoreCase))
                runAfter.Items.Add(new ComboBoxItem { Content = path, Tag = path });
            runAfter.SelectedIndex = 0;
            var iconPath = new TextBox { Header = R("mainSfxIconHeader"), IsReadOnly = true, MinWidth = 320 };
            var browse = new Button { Content = R("mainSfxBrowseIcon"), VerticalAlignment = VerticalAlignment.Bottom };
            browse.Click += async (_, _) =>
            {
                var ofd = new OpenFileDialog { Filter = R("mainSfxIconFilter"), CheckFileExists = true, Multiselect = false };
                // Only an OK result replaces the shown path, so cancelling keeps the previous
                // choice; the box is read-only, so this dialog and the reset button are the only
                // ways to change it.
                if (ofd.ShowDialog() == DialogResult.OK) iconPath.Text = ofd.FileName;
            };
            var resetIcon = new Button { Content = R("mainSfxDefaultIcon"), VerticalAlignment = VerticalAlignment.Bottom };
            // An empty box becomes a null IconPath in the options.
            resetIcon.Click += (_, _) => iconPath.Text = string.Empty;
            var iconRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            iconRow.Children.Add(iconPath); iconRow.Children.Add(browse); iconRow.Children.Add(resetIcon);
            var panel = new StackPanel { Spacing = 12, Width = 540 };
            panel.Children.Add(new TextBlock { Text = Path.GetFileName(archivePath), FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
            panel.Children.Add(title);
            panel.Children.Add(autoStart);
            panel.Children.Add(fileList);
            panel.Children.Add(showReadme);
            panel.Children.Add(closeOnSuccess);
            panel.Children.Add(destinationFolder);
            panel.Children.Add(destinationSubpath);
            panel.Children.Add(destinationHint);
            panel.Children.Add(runAfter);
            panel.Children.Add(iconRow);
            var settingsTitle = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
            // The title icon is shown only if default.ico exists under sfx_stub in the application
            // folder; if it is missing, the title is just text.
            var iconFile = Path.Combine(AppContext.BaseDirectory, "sfx_stub", "default.ico");
            if (File.Exists(iconFile)) settingsTitle.Children.Add(new Image { Source = new BitmapImage(new Uri(iconFile)), Width = 38, Height = 38 });
            var titleText = new TextBlock { FontSize = 30, VerticalAlignment = VerticalAlignment.Center };
            titleText.Inlines.Add(new Microsoft.UI.Xaml.Documents.Run { Text = R("mainSfxTitlePrefix") });
            titleText.Inlines.Add(new Microsoft.UI.Xaml.Documents.Run { Text = R("mainSfxTitleEmphasis"), FontWeight = Microsoft.UI.Text.FontWeights.SemiBold });
            settingsTitle.Children.Add(titleText);
            // In WinUI 3 a ContentDialog needs the XamlRoot of this window's content before
            // ShowAsync can display it.
            var result = await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = settingsTitle,
                Content = new ScrollViewer { Content = panel, MaxHeight = 500 },
                PrimaryButtonText = R("mainSfxCreateButton"),
                CloseButtonText = R("commonCancel"),
                DefaultButton = ContentDialogButton.Primary
            }.ShowAsync();
            // Cancel or closing the dialog ends here, before any file is picked or written.
            if (result != ContentDialogResult.Primary) return;

            // WinUIEx helper that returns a save picker associated with this window.
            var picker = this.CreateSaveFilePicker();
            picker.DefaultFileExtension = ".exe";
            picker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
            picker.SuggestedFileName = Path.GetFileNameWithoutExtension(archivePath);
            picker.FileTypeChoices.Add(R("mainSfxFileType"), new List<string> { ".exe" });
            var destination = await picker.PickSaveFileAsync();
            // A cancelled picker discards all dialog choices and writes nothing.
            if (destination == null) return;

            // The null-forgiving Tag casts rely on both combo boxes being set to index 0 and every
            // item in them having an enum Tag. DestinationSubpath is null for Editable but may be
            // an empty string for other folders.
            var options = new SfxPackageOptions
            {
                AutoStart = autoStart.IsChecked == true, FileListMode = (SfxFileListMode)((fileList.SelectedItem as ComboBoxItem)!.Tag!),
                ShowReadme = showReadme.IsChecked == true,
                CloseOnSuccess = closeOnSuccess.IsChecked == true,
                DestinationFolder = (SfxDestinationFolder)((destinationFolder.SelectedItem as ComboBoxItem)!.Tag!),
                DestinationSubpath = destinationFolder.SelectedIndex > 0 ? destinationSubpath.Text : null,
                RunAfterPath = (runAfter.SelectedItem as ComboBoxItem)?.Tag as string,
                IconPath = string.IsNullOrWhiteSpace(iconPath.Text) ? null : iconPath.Text,
                Message = title.Text
            };

            // Any exception from creation or from the success message is caught, and its Message
            // is shown under the failure title.
            try
            {
                // Packaging runs on the thread pool so the window stays responsive; an exception
                // thrown there surfaces at this await.
                await Task.Run(() => SfxDistribution.Create(archivePath, destination.Path, options));
                // On success the saved executable's path is shown as the message body.
                await ShowBackupMessageAsync(R("mainSfxCreatedTitle"), destination.Path);
            }
            catch (Exception ex) { await ShowBackupMessageAsync(R("mainSfxFailedTitle"), ex.Message); }
        }
    }
}
