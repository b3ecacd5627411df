using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Markup;
using PridaRo.Utils;
using Windows.Storage;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// dlgCompression has no .xaml: InitializeComponent builds the controls (BuildLayout) and
    /// PlaceControls lays them out in the plainest working form: header, messages, the source list
    /// on the left, the option tabs on the right, Proceed/Cancel at the bottom.
    /// </summary>
    public sealed partial class dlgCompression
    {
        private const string EntryTemplateXaml =
            "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
            "<UserControl><Grid Padding=\"4\" ColumnSpacing=\"12\" Background=\"Transparent\">" +
            "<VisualStateManager.VisualStateGroups><VisualStateGroup x:Name=\"HoverButtonStates\"><VisualState x:Name=\"HoverButtonsHidden\"/>" +
            "<VisualState x:Name=\"HoverButtonsShown\"><VisualState.Setters><Setter Target=\"HoverButtons.Visibility\" Value=\"Visible\"/></VisualState.Setters></VisualState>" +
            "</VisualStateGroup></VisualStateManager.VisualStateGroups>" +
            "<Grid.ColumnDefinitions><ColumnDefinition Width=\"Auto\"/><ColumnDefinition Width=\"*\"/><ColumnDefinition Width=\"Auto\"/><ColumnDefinition Width=\"Auto\"/></Grid.ColumnDefinitions>" +
            "<Image Source=\"{Binding aIcon}\" Width=\"32\" Height=\"32\"/>" +
            "<StackPanel Grid.Column=\"1\" VerticalAlignment=\"Center\"><TextBlock Text=\"{Binding aItemName}\" TextTrimming=\"CharacterEllipsis\"/>" +
            "<TextBlock Text=\"{Binding aPath}\" TextTrimming=\"CharacterEllipsis\" FontSize=\"12\" Opacity=\"0.7\"/></StackPanel>" +
            "<StackPanel Grid.Column=\"2\" VerticalAlignment=\"Center\"><TextBlock Text=\"{Binding aSize}\" HorizontalAlignment=\"Right\"/>" +
            "<TextBlock Text=\"{Binding aCount}\" HorizontalAlignment=\"Right\" FontSize=\"12\"/><TextBlock Text=\"{Binding aSubFolder}\" HorizontalAlignment=\"Right\" FontSize=\"12\"/></StackPanel>" +
            "<StackPanel x:Name=\"HoverButtons\" Grid.Column=\"3\" Orientation=\"Horizontal\" Visibility=\"Collapsed\">" +
            "<AppBarButton Command=\"{Binding aOpenCommand}\" CommandParameter=\"{Binding aHashCode}\" LabelPosition=\"Collapsed\"/>" +
            "<AppBarButton Command=\"{Binding aDeleteCommand}\" CommandParameter=\"{Binding aHashCode}\" LabelPosition=\"Collapsed\"/>" +
            "</StackPanel></Grid></UserControl></DataTemplate>";

        private void InitializeComponent()
        {
            Title = CompressionWindowBaseTitle;
            Width = 1100;
            Height = 760;
            MinWidth = 900;
            MinHeight = 600;
            BuildLayout();
        }

        private void PlaceControls(Grid rootGrid)
        {
            rootGrid.Padding = new Thickness(16);
            rootGrid.RowSpacing = 8;
            foreach (GridLength height in new[] { GridLength.Auto, GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto })
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = height });

            // Header: the archive's icon and name.
            grdComprArchiveHeader.ColumnSpacing = 12;
            grdComprArchiveHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grdComprArchiveHeader.ColumnDefinitions.Add(new ColumnDefinition());
            dlgComprArcIcon.Width = dlgComprArcIcon.Height = 48;
            dlgComprArcName.VerticalAlignment = VerticalAlignment.Center;
            dlgComprArcName.FontSize = 20;
            Grid.SetColumn(dlgComprArcName, 1);
            grdComprArchiveHeader.Children.Add(dlgComprArcIcon);
            grdComprArchiveHeader.Children.Add(dlgComprArcName);
            Add(rootGrid, grdComprArchiveHeader, 0);

            // Messages: the preparation ring and the info bar.
            InputPreparationStatus.Orientation = Orientation.Horizontal;
            InputPreparationStatus.Spacing = 8;
            InputPreparationStatus.Visibility = Visibility.Collapsed;
            InputPreparationStatus.Children.Add(new ProgressRing { IsActive = true, Width = 20, Height = 20 });
            InputPreparationStatus.Children.Add(new TextBlock { Text = StringUtils.GetResString("dlgComprProgressPreparingCompression"), VerticalAlignment = VerticalAlignment.Center });
            Add(rootGrid, new StackPanel { Spacing = 4, Children = { InputPreparationStatus, InfoBar1 } }, 1);

            // Body: source list | option tabs.
            var body = new Grid { ColumnSpacing = 12 };
            ItemsPanelColumn.Width = new GridLength(2, GridUnitType.Star);
            body.ColumnDefinitions.Add(ItemsPanelColumn);
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            PlaceItemsPanel();
            body.Children.Add(ItemsPanel);
            PlaceTabs();
            Grid.SetColumn(CompressionTabs, 1);
            body.Children.Add(CompressionTabs);
            Add(rootGrid, body, 2);

            // Buttons.
            btnProceed.Content = StringUtils.GetResString("commonProceed") ?? "Proceed";
            btnProceed.IsEnabled = false;
            btnProceed.MinWidth = btnCancel.MinWidth = 100;
            btnCancel.Content = StringUtils.GetResString("commonCancel") ?? "Cancel";
            Add(rootGrid, new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right, Children = { btnProceed, btnCancel } }, 3);

            // The teaching tip lives in the tree so it can open next to the RAM warning.
            dlgCompr7zWarningImageTip.Target = dlgCompr7zRamWarningImage;
            rootGrid.Children.Add(dlgCompr7zWarningImageTip);
        }

        private void PlaceItemsPanel()
        {
            ItemsPanel.RowSpacing = 4;
            foreach (GridLength height in new[] { GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto })
                ItemsPanel.RowDefinitions.Add(new RowDefinition { Height = height });
            btnComprAddFiles.Icon = new SymbolIcon(Symbol.Add);
            btnComprAddFiles.Label = "Add files";
            btnComprAddFolder.Icon = new SymbolIcon(Symbol.Folder);
            btnComprAddFolder.Label = "Add folder";
            btnComprRemoveAll.Icon = new SymbolIcon(Symbol.Delete);
            btnComprRemoveAll.Label = "Remove all";
            btnComprRemoveAll.IsEnabled = false;
            var commands = new CommandBar { DefaultLabelPosition = CommandBarDefaultLabelPosition.Right, HorizontalAlignment = HorizontalAlignment.Left };
            commands.PrimaryCommands.Add(btnComprAddFiles);
            commands.PrimaryCommands.Add(btnComprAddFolder);
            commands.PrimaryCommands.Add(btnComprRemoveAll);
            Add(ItemsPanel, commands, 0);

            lvEntries.SelectionMode = ListViewSelectionMode.Extended;
            lvEntries.AllowDrop = true;
            lvEntries.ItemTemplate = (DataTemplate)XamlReader.Load(EntryTemplateXaml);
            Add(ItemsPanel, lvEntries, 1);

            var totals = new TextBlock();
            totals.Inlines.Add(new Run { Text = "Total size: " });
            totals.Inlines.Add(txtTotalSize);
            totals.Inlines.Add(new Run { Text = "   Files: " });
            totals.Inlines.Add(txtTotalFiles);
            totals.Inlines.Add(new Run { Text = "   Folders: " });
            totals.Inlines.Add(txtTotalFolders);
            Add(ItemsPanel, totals, 2);
        }

        private void PlaceTabs()
        {
            CompressionTabs.IsAddTabButtonVisible = false;
            CompressionTabs.TabWidthMode = TabViewWidthMode.SizeToContent;

            // Archive options (zip, tar, cab, sqx ...).
            Items(cbComprMode, "Add", "Add and delete the source files", "Update and add");
            ZipCompressionModeOptions.Header = "Mode";
            ZipCompressionModeOptions.Content = cbComprMode;
            cbComprLevelNone.Content = "None";
            cbComprLevelFastest.Content = "Fastest";
            cbComprLevelMedium.Content = "Normal";
            cbComprLevelSlower.Content = "Slower";
            cbComprLevelGood.Content = "Good";
            cbComprLevelBest.Content = "Best";
            cbComprLevelBrutal.Content = "Brutal (UPX)";
            cbComprLevel.Header = "Level";
            cbComprLevel.SelectedIndex = 2;
            Items(cbComprPathMode, "Relative paths", "Full paths", "No paths");
            ZipPathStorageOptions.Header = "Paths";
            ZipPathStorageOptions.Content = cbComprPathMode;
            // Ordered like TarExternalCompressionKind.
            Items(cbTarExternalCompression, "None (.tar)", "GZip (.tar.gz)", "BZip2 (.tar.bz2)", "Compress (.tar.Z)", "XZ (.tar.xz)");
            TarExternalCompressionOptions.Header = "Tar compression";
            TarExternalCompressionOptions.Content = cbTarExternalCompression;
            // Index -> size as GetSelectedSqxVolumeSize reads it.
            Items(cbSqxVolumeSize, "No volumes", "1.44 MB", "10 MB", "100 MB", "650 MB", "700 MB", "4 GB");
            SqxVolumeOptions.Header = "Volumes";
            SqxVolumeOptions.Content = cbSqxVolumeSize;
            cbSqxSolidCompression.Content = "Solid archive";
            cbComprAddSubFolders.Content = "Include subfolders";
            cbComprAddSubFolders.IsChecked = true;
            cbAddOnlyWithArchive.Content = "Only files with the archive attribute";
            cbAddOnlyWithArchive.IsChecked = false;
            cbResetArchiveAttribute.Content = "Reset the archive attribute";
            cbAddHiddenSystem.Content = "Include hidden and system files";
            cbAddHiddenSystem.IsChecked = true;
            ZipSettings.Header = "Archive";
            ZipSettings.Content = Scroll(ZipCompressionModeOptions, cbComprLevel, ZipPathStorageOptions, TarExternalCompressionOptions,
                TarCompressionWarningInfoBar, SingleFileStreamNameInfoBar, SqxVolumeOptions, cbSqxSolidCompression,
                cbComprAddSubFolders, cbAddOnlyWithArchive, cbResetArchiveAttribute, cbAddHiddenSystem);

            // 7z options: header/combo pairs in rows, then the memory estimate.
            Items(dlgCompr7zComprLevel, "None", "Fast", "Normal", "Maximum", "Ultra - Normal", "Ultra - Maximum");
            Items(dlgCompr7zAlgorithm, "LZMA", "LZMA2", "PPMd", "BZip2");
            Items(dlgCompr7zDirStructure, "Relative paths", "No paths", "Full paths");
            Items(dlgCompr7zMemLimt, Enumerable.Range(1, 10).Select(i => i * 10 + " %").ToArray());
            dlgCompr7zLevelHeader.Text = "Level";
            dlgCompr7zAlgorithmHeader.Text = "Method";
            dlgCompr7zDictionaryHeader.Text = "Dictionary size";
            dgCompr7zWordSizeHeader.Text = "Word size";
            dlgCompr7zCpuThreadsHeader.Text = "CPU threads";
            dlgCompr7zMemoryLimitHeader.Text = "Memory limit";
            dlgCompr7zDirStructureHeader.Text = "Paths";
            dlgCompr7zCpuThreadsPanel.Orientation = Orientation.Horizontal;
            dlgCompr7zCpuThreadsPanel.Spacing = 8;
            dlgCompr7zCpuThreadsPanel.Children.Add(dlgCompr7zCpuThreads);
            dlgCompr7zCpuThreadsPanel.Children.Add(dlgCompr7zMaxCpuThreads);
            dlgCompr7zMemoryLimitPanel.Children.Add(dlgCompr7zMemLimt);
            dlgCompr7zSettingsGrid.RowSpacing = 6;
            dlgCompr7zSettingsGrid.ColumnSpacing = 12;
            dlgCompr7zSettingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dlgCompr7zSettingsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            FrameworkElement[] rows =
            {
                dlgCompr7zLevelHeader, dlgCompr7zComprLevel, dlgCompr7zAlgorithmHeader, dlgCompr7zAlgorithm,
                dlgCompr7zDictionaryHeader, dlgCompr7zDictSize, dgCompr7zWordSizeHeader, dlgCompr7zWordSize,
                dlgCompr7zCpuThreadsHeader, dlgCompr7zCpuThreadsPanel, dlgCompr7zMemoryLimitHeader, dlgCompr7zMemoryLimitPanel,
                dlgCompr7zDirStructureHeader, dlgCompr7zDirStructure
            };
            for (int i = 0; i < rows.Length; i += 2)
            {
                dlgCompr7zSettingsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(rows[i], i / 2);
                Grid.SetRow(rows[i + 1], i / 2);
                Grid.SetColumn(rows[i + 1], 1);
                rows[i].VerticalAlignment = VerticalAlignment.Center;
                dlgCompr7zSettingsGrid.Children.Add(rows[i]);
                dlgCompr7zSettingsGrid.Children.Add(rows[i + 1]);
            }
            dlgCompr7zFullPathsWarningBox.Visibility = Visibility.Collapsed;
            dlgCompr7zFullPathsWarningBox.Children.Add(new TextBlock { Text = "Full paths store the whole folder path of every file.", TextWrapping = TextWrapping.Wrap });
            dlgCompr7zSolidCompression.Content = "Solid archive";
            dlgCompr7zPreserveFileAttributes.Content = "Keep file attributes";
            dlgCompr7zResetArchiveAttribute.Content = "Reset the archive attribute";
            dlgCompr7zOptionsPanel.Children.Add(dlgCompr7zSolidCompression);
            dlgCompr7zOptionsPanel.Children.Add(dlgCompr7zPreserveFileAttributes);
            dlgCompr7zOptionsPanel.Children.Add(dlgCompr7zResetArchiveAttribute);
            dlgCompr7zRgRamConsumption.IsIndeterminate = false;
            dlgCompr7zRgRamConsumption.Width = dlgCompr7zRgRamConsumption.Height = 56;
            dlgCompr7zRamPct.HorizontalAlignment = HorizontalAlignment.Center;
            dlgCompr7zRamPct.VerticalAlignment = VerticalAlignment.Center;
            dlgCompr7zRamWarningImage.Width = dlgCompr7zRamWarningImage.Height = 24;
            dlgCompr7zNeededRamLine.Inlines.Add(new Run { Text = "Memory needed: " });
            dlgCompr7zNeededRamLine.Inlines.Add(dlgCompr7zNeededRam);
            dlgCompr7zTotalRamLine.Inlines.Add(new Run { Text = "Memory installed: " });
            dlgCompr7zTotalRamLine.Inlines.Add(dlgCompr7zTotalRam);
            dlgCompr7zMemoryPanel.ColumnSpacing = 12;
            dlgCompr7zMemoryPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            dlgCompr7zMemoryPanel.ColumnDefinitions.Add(new ColumnDefinition());
            var ring = new Grid { Children = { dlgCompr7zRgRamConsumption, dlgCompr7zRamPct } };
            var ramLines = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Children = { dlgCompr7zRamWarningImage, dlgCompr7zNeededRamLine, dlgCompr7zTotalRamLine } };
            Grid.SetColumn(ramLines, 1);
            dlgCompr7zMemoryPanel.Children.Add(ring);
            dlgCompr7zMemoryPanel.Children.Add(ramLines);
            SevenZipSettings.Header = "7z";
            SevenZipSettings.Content = Scroll(dlgCompr7zSettingsGrid, dlgCompr7zFullPathsWarningBox, dlgCompr7zOptionsPanel, dlgCompr7zMemoryPanel, dlgCompr7zInfoBox);

            // Linux package fields.
            Items(cbLinuxPackageArchitecture, "all", "amd64", "i386", "arm64", "armhf", "x86_64", "noarch");
            cbLinuxPackageArchitecture.IsEditable = true;
            Items(cbLinuxPackagePriority, "optional", "required", "important", "standard", "extra");
            cbLinuxPackagePriority.SelectedIndex = 0;
            (TextBox box, string header)[] packageFields =
            {
                (tbLinuxPackageName, "Package"), (tbLinuxPackageVersion, "Version"), (tbLinuxPackageRelease, "Release"),
                (tbLinuxPackageMaintainer, "Maintainer"), (tbLinuxPackageSummary, "Summary"), (tbLinuxPackageDescription, "Description"),
                (tbLinuxPackageLicense, "License"), (tbLinuxPackageSection, "Section"), (tbLinuxPackageHomepage, "Homepage")
            };
            foreach (var field in packageFields)
                field.box.Header = field.header;
            tbLinuxPackageDescription.AcceptsReturn = true;
            tbLinuxPackageDescription.TextWrapping = TextWrapping.Wrap;
            tbLinuxPackageDescription.MinHeight = 80;
            cbLinuxPackageArchitecture.Header = "Architecture";
            cbLinuxPackagePriority.Header = "Priority";
            LinuxPackageSettings.Header = "Package";
            LinuxPackageSettings.Content = Scroll(tbLinuxPackageName, tbLinuxPackageVersion, tbLinuxPackageRelease, cbLinuxPackageArchitecture,
                tbLinuxPackageMaintainer, tbLinuxPackageSummary, tbLinuxPackageDescription, tbLinuxPackageLicense, tbLinuxPackageSection,
                cbLinuxPackagePriority, tbLinuxPackageHomepage);

            // Security: encryption, password, passphrase generator, obfuscation.
            Items(cbComprEncryptionAlgo, "No encryption", "ZipCrypto", "AES-128", "AES-256");
            cbComprEncryptionAlgo.Header = "Encryption";
            cbComprEncryptionAlgo.SelectedIndex = 0;
            spAlgoWarning.Children.Add(new TextBlock { Text = "ZipCrypto is weak; prefer AES.", TextWrapping = TextWrapping.Wrap });
            spAlgoWarning.Visibility = Visibility.Collapsed;
            pbPassword.Header = "Password";
            pbConfirmPassword.Header = "Confirm password";
            pbConfirmPassword.IsEnabled = false;
            cbPasswordReveal.Content = "Show password";
            spPswStrength.Orientation = Orientation.Horizontal;
            spPswStrength.Children.Add(prStrength);
            prStrength.IsIndeterminate = false;
            cbMopLanguage.Header = "Language";
            cbMopLanguage.DisplayMemberPath = "Dicname_en";
            cbMopWords.Header = "Words";
            cbMopMinLength.Header = "Minimum length";
            cbMopMaxLength.Header = "Maximum length";
            foreach (NumberBox box in new[] { cbMopWords, cbMopMinLength, cbMopMaxLength })
                box.SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact;
            cbDoCaps.Content = "Capitals";
            cbAddNumber.Content = "Add a number";
            cbFinalNumber.Content = "Number at the end";
            cbFillSpaces.Content = "Fill spaces";
            btnMopGenPass.Content = "Generate passphrase";
            grdResult.Children.Add(txtPassphrase);
            grdResult.Children.Add(txtEntropy);
            txtPassphrase.IsTextSelectionEnabled = true;
            txtPassphrase.TextWrapping = TextWrapping.Wrap;
            brdMOP.Padding = new Thickness(8);
            brdMOP.Child = new StackPanel { Spacing = 6, Children = { cbMopLanguage, cbMopWords, cbMopMinLength, cbMopMaxLength, cbDoCaps, cbAddNumber, cbFinalNumber, cbFillSpaces, btnMopGenPass, grdResult } };
            cbObfuscation.Content = "Obfuscate file and folder names";
            cbStrictObfuscation.Content = "Strict obfuscation";
            cbExportObfuscatedNemsList.Content = "Export the list of obfuscated names";
            svEncryption.Content = Stack(cbComprEncryptionAlgo, spAlgoWarning, pbPassword, pbConfirmPassword, cbPasswordReveal, spPswStrength, brdMOP,
                cbObfuscation, cbStrictObfuscation, cbExportObfuscatedNemsList);
            SecuritySettings.Header = "Security";
            SecuritySettings.Content = svEncryption;

            // After compression.
            dlgComprCbDeleteOriginalFiles.Content = "Delete the source files";
            dlgComprCbExportListFiles.Content = "Export the list of files";
            dlgComprCbQuitZg.Content = "Quit when done";
            dlgComprCbShutdownSystem.Content = "Shut down the computer when done";
            dlgComprCbLogCompression.Content = "Log the compression";
            foreach (CheckBox box in new[] { dlgComprCbDeleteOriginalFiles, dlgComprCbExportListFiles, dlgComprCbQuitZg, dlgComprCbShutdownSystem, dlgComprCbLogCompression })
                box.IsChecked = false;
            AdvancedSettings.Header = "Advanced";
            AdvancedSettings.Content = Scroll(dlgComprCbDeleteOriginalFiles, dlgComprCbExportListFiles, dlgComprCbQuitZg, dlgComprCbShutdownSystem, dlgComprCbLogCompression);

            // Readme editor.
            (AppBarButton button, Symbol icon, string label)[] readmeButtons =
            {
                (abLoadReadMe, Symbol.OpenFile, "Load"), (abCopyReadMe, Symbol.Copy, "Copy"), (abPasteReadMe, Symbol.Paste, "Paste"),
                (abReadMeUndo, Symbol.Undo, "Undo"), (abReadMeRedo, Symbol.Redo, "Redo"), (abClearReadme, Symbol.Clear, "Clear")
            };
            var readmeBar = new CommandBar { DefaultLabelPosition = CommandBarDefaultLabelPosition.Right, HorizontalAlignment = HorizontalAlignment.Left };
            foreach (var item in readmeButtons)
            {
                item.button.Icon = new SymbolIcon(item.icon);
                item.button.Label = item.label;
                readmeBar.PrimaryCommands.Add(item.button);
            }
            tbReadMe.AcceptsReturn = true;
            tbReadMe.TextWrapping = TextWrapping.Wrap;
            var readme = new Grid { RowSpacing = 4, Padding = new Thickness(8) };
            readme.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            readme.RowDefinitions.Add(new RowDefinition());
            Add(readme, readmeBar, 0);
            Add(readme, tbReadMe, 1);
            ReadmeSettings.Header = "Readme";
            ReadmeSettings.Content = readme;

            // Signature.
            rgbNoSign.Content = "No signature";
            rgbNoSign.IsChecked = true;
            rgbVcfSign.Content = "vCard (from your profile)";
            rgbZgSign.Content = "Signature";
            foreach (RadioButton radio in new[] { rgbNoSign, rgbVcfSign, rgbZgSign })
                radio.GroupName = "Signature";
            signName.Header = "Name";
            signLastName.Header = "Last name";
            signEmail.Header = "E-mail";
            signWeb.Header = "Web";
            signMessage.Header = "Message";
            signMessage.AcceptsReturn = true;
            signMessage.TextWrapping = TextWrapping.Wrap;
            var signDate = new TextBlock();
            signDate.Inlines.Add(signDateTime);
            imgSignaturePic.Width = imgSignaturePic.Height = 120;
            imgSignaturePic.HorizontalAlignment = HorizontalAlignment.Left;
            btnSignPictureLoad.Content = "Load picture";
            btnSignPictureRestore.Content = "Restore picture";
            btnSignPictureRestore.IsEnabled = false;
            SignatureSettings.Header = "Signature";
            SignatureSettings.Content = Scroll(rgbNoSign, rgbVcfSign, rgbZgSign, signName, signLastName, signEmail, signWeb, signMessage, signDate,
                imgSignaturePic, new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Children = { btnSignPictureLoad, btnSignPictureRestore } });

            foreach (TabViewItem tab in new[] { ZipSettings, SevenZipSettings, LinuxPackageSettings, SecuritySettings, AdvancedSettings, ReadmeSettings, SignatureSettings })
            {
                tab.IsClosable = false;
                CompressionTabs.TabItems.Add(tab);
            }
        }

        private static void Add(Grid grid, FrameworkElement element, int row)
        {
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

        private static void Items(ComboBox combo, params string[] items)
        {
            foreach (string item in items)
                combo.Items.Add(new ComboBoxItem { Content = item });
            combo.SelectedIndex = 0;
            combo.MinWidth = 240;
        }

        private static StackPanel Stack(params UIElement[] children)
        {
            var panel = new StackPanel { Spacing = 8, Padding = new Thickness(12) };
            foreach (UIElement child in children)
                panel.Children.Add(child);
            return panel;
        }

        private static ScrollViewer Scroll(params UIElement[] children) => new() { Content = Stack(children) };

        // ------------------------------------------------------------------ members the code calls

        /// <summary>The archive family whose drop limits apply (CAB and SQX have limits).</summary>
        private ComprEnums.CompressionMethods CompressionMethodSelected =>
            IsCabArchiveSelected() ? ComprEnums.CompressionMethods.Cab
            : IsSqxArchiveSelected() ? ComprEnums.CompressionMethods.Sqx
            : ComprEnums.CompressionMethods.Other;

        /// <summary>A dropped item the archive limits refuse: it is reported, not added.</summary>
        private void HandleIgnoredDroppedFile(string path, string message)
        {
            ShowInfoBar(Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar)), message, InfoBarSeverity.Warning);
        }

        /// <summary>
        /// Fills the counts, sizes and commands of rows added from a drop and shows the list again.
        /// </summary>
        private void UpdateLocalFileCount()
        {
            foreach (CompressionEntry entry in EntryList)
            {
                if (entry.aIsFolder && entry.aCountOrig == 0 && Directory.Exists(entry.aFullPath))
                {
                    string[] folderFiles = Directory.GetFiles(entry.aFullPath, "*", SearchOption.AllDirectories);
                    entry.aCountOrig = folderFiles.Length;
                    entry.aSubFolderOrig = Directory.GetDirectories(entry.aFullPath, "*", SearchOption.AllDirectories).Length;
                    entry.aSizeOrig = (ulong)folderFiles.Sum(path => new FileInfo(path).Length);
                    entry.aCount = StringUtils.GetResString("isoCreationFilesCount") + entry.aCountOrig;
                    entry.aSubFolder = StringUtils.GetResString("isoCreationSubfoldersCount") + entry.aSubFolderOrig;
                }
                entry.aSize ??= FileUtils.FormatSize((long)entry.aSizeOrig, sSuffixes, pSuffixes);
                if (entry.aDeleteCommand == null)
                {
                    var deleteCommand = new Microsoft.UI.Xaml.Input.StandardUICommand(Microsoft.UI.Xaml.Input.StandardUICommandKind.Delete);
                    deleteCommand.ExecuteRequested += DeleteCommand_ExecuteRequested;
                    var openCommand = new Microsoft.UI.Xaml.Input.StandardUICommand(Microsoft.UI.Xaml.Input.StandardUICommandKind.Open);
                    openCommand.ExecuteRequested += OpenCommand_ExecuteRequested;
                    entry.aDeleteCommand = deleteCommand;
                    entry.aOpenCommand = openCommand;
                }
            }
            lvEntries.ItemsSource = null;
            lvEntries.ItemsSource = EntryList;
        }

        /// <summary>
        /// A single-stream archive (.gz, .bz2, .Z) is named after the one file it holds:
        /// "report.txt" gives "report.txt.gz" beside the chosen target.
        /// </summary>
        private async Task RenameSingleFileStreamArchiveToSourceAsync(StorageFile source)
        {
            string newName = source.Name + Path.GetExtension(ArcFile.Name);
            if (!string.Equals(ArcFile.Name, newName, StringComparison.OrdinalIgnoreCase))
                await ArcFile.RenameAsync(newName, NameCollisionOption.GenerateUniqueName);
        }

        /// <summary>
        /// Gives the tar target the suffix of the outer compression chosen in the combo box.
        /// </summary>
        private async Task RenameTarArchiveForSelectedCompressionAsync()
        {
            string suffix = GetSelectedTarExternalCompression() switch
            {
                TarExternalCompressionKind.GZip => ".tar.gz",
                TarExternalCompressionKind.BZip2 => ".tar.bz2",
                TarExternalCompressionKind.Z => ".tar.Z",
                TarExternalCompressionKind.Xz => ".tar.xz",
                _ => ".tar"
            };
            string newName = GetTarArchiveBaseName(ArcFile.Name) + suffix;
            if (!string.Equals(ArcFile.Name, newName, StringComparison.Ordinal))
                await ArcFile.RenameAsync(newName, NameCollisionOption.GenerateUniqueName);
        }
    }
}
