/*
 * Shows properties for the open archive and for a single selected entry, and handles files dropped
 * onto the page. The archive properties button first runs stats collection, then passes the
 * resulting cArcStats to a dialog. Entry properties merge the collected stats list with the
 * currently listed entries, count what lies under a selected folder, and build a ContentDialog in
 * code with a labelled grid and a localized header. Dropped items go to the main window first and
 * reach the current archive only if it declines them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo;

public sealed partial class CorePage : Page
{
    /// <summary>
    /// cArcStats is handed to the dialog only after CollectZipStats has finished without throwing.
    /// </summary>
    internal async void btnShowProperties_Click(object sender, RoutedEventArgs e)
    {
        // The properties dialog opens only when stats collection succeeds. A failure is shown as
        // a read error so it cannot escape this async void handler.
        try
        {
            await CollectZipStats();
        }
        catch (Exception ex)
        {
            await ShowArchiveReadErrorAsync(ActiveFile.Path, ex);
            return;
        }
        await new PridaRo.Dialogs.dlgArcProperties
        {
            inArcStats = cArcStats,
            aDisplayFilePath = ActiveFile.Path,
            aDisplayName = Path.GetFileName(ActiveFile.Name),
            dlgStartPage = 0,
            ActiveFile = ActiveFile,
            XamlRoot = this.Content.XamlRoot
        }.ShowAsync();
    }

    /// <summary>
    /// Works on exactly one selected ArcEntry; with zero or several selected items, or a
    /// non-ArcEntry selection, it returns without showing anything.
    /// </summary>
    private async Task ShowSelectedEntryPropertiesAsync()
    {
        if (lv1.SelectedItems.Count != 1 || lv1.SelectedItems[0] is not ArcEntry entry)
            return;

        var entryPath = GetArchiveEntryPath(entry);
        var fileStats = cArcStats?.EntryList ?? Enumerable.Empty<ArcEntry>();
        var currentEntries = ArcEntries ?? Enumerable.Empty<ArcEntry>();
        // Stats entries come before listed entries in the concatenation, so First keeps the stats
        // version when both hold the same path, compared without regard to case. Nulls are dropped
        // before their paths are read.
        var completeEntries = fileStats.Concat(currentEntries)
            .Where(candidate => candidate is not null)
            .GroupBy(GetArchiveEntryPath, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.First())
            .ToArray();
        var fileCount = 0;
        var folderCount = 0;

        if (entry.IsDirectory && !string.IsNullOrWhiteSpace(entryPath))
        {
            // The trailing separator keeps sibling names with the same start out of the count. For
            // entryPath "a\b" the prefix is "a\b\", so "a\bc\x.txt" is excluded.
            var folderPrefix = entryPath + Path.DirectorySeparatorChar;
            // Both sets ignore case, so a path reached from several sources is counted once.
            var contentFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var contentFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in completeEntries)
            {
                var itemPath = GetArchiveEntryPath(item);
                if (!itemPath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (!item.IsDirectory)
                    contentFiles.Add(itemPath);

                // Climbs from the item, or from a file's parent folder, until it leaves the
                // selected folder. This adds folders that exist only as part of a path. For
                // "a\b\c\d.txt" under "a\b", it adds "a\b\c" and stops at "a\b".
                var parentPath = item.IsDirectory
                    ? itemPath
                    : NormalizeArchivePath(Path.GetDirectoryName(itemPath) ?? string.Empty);
                while (parentPath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    contentFolders.Add(parentPath);
                    parentPath = NormalizeArchivePath(Path.GetDirectoryName(parentPath) ?? string.Empty);
                }
            }

            // The cached per-folder file index can add files that are not in the merged entry
            // list. The set absorbs any overlap.
            if (dragFolderFileIndex.TryGetValue(NormalizeArchiveFolderKey(entryPath), out var cachedFiles))
            {
                foreach (var file in cachedFiles)
                {
                    var filePath = GetArchiveEntryPath(file);
                    if (!string.IsNullOrWhiteSpace(filePath))
                        contentFiles.Add(filePath);
                }
            }

            foreach (var directory in DirList ?? Enumerable.Empty<string>())
            {
                // Trailing separators are trimmed so these paths match the form produced by the
                // climbing loop above, and the set does not count them twice.
                var directoryPath = NormalizeArchivePath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                while (directoryPath.StartsWith(folderPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    contentFolders.Add(directoryPath);
                    directoryPath = NormalizeArchivePath(Path.GetDirectoryName(directoryPath) ?? string.Empty);
                }
            }

            // With "a\b\c\d.txt" and "a\b\e.txt" under "a\b", this yields 2 files and 1 folder.
            fileCount = contentFiles.Count;
            folderCount = contentFolders.Count;
        }

        // A default DateTime is shown as blank rather than as the minimum date.
        List<(string Label, string Value)> fields =
        [
            (StringUtils.GetResString("filePropertiesName"), entry.Filename ?? string.Empty),
            (StringUtils.GetResString("filePropertiesPath"), entryPath),
            (StringUtils.GetResString("filePropertiesType"), entry.IsDirectory ? StringUtils.GetResString("filePropertiesFolder") : entry.FileType ?? string.Empty),
            (StringUtils.GetResString("filePropertiesModified"), entry.FileDateTime == default ? string.Empty : entry.FileDateTime.ToString())
        ];

        // Folders show counts of their contents; files show size, method, attributes, CRC and host
        // OS instead.
        if (entry.IsDirectory)
        {
            // N0 formats with group separators and no decimals, for example 12,345.
            fields.Add((StringUtils.GetResString("filePropertiesContainedFiles"), fileCount.ToString("N0")));
            fields.Add((StringUtils.GetResString("filePropertiesContainedFolders"), folderCount.ToString("N0")));
        }
        else
        {
            fields.Add((StringUtils.GetResString("filePropertiesOriginalSize"), $"{entry.FileOrigSizeFmt} ({entry.FileOrigSize:N0} bytes)"));
            fields.Add((StringUtils.GetResString("filePropertiesCompressedSize"), $"{entry.FilePackSizeFmt} ({entry.FilePackSize:N0} bytes)"));
            fields.Add((StringUtils.GetResString("filePropertiesCompression"), entry.FileComprMethod ?? string.Empty));
            fields.Add((StringUtils.GetResString("filePropertiesAttributes"), entry.FileExtAttributes ?? string.Empty));
            fields.Add((StringUtils.GetResString("filePropertiesCrc"), entry.FileCRC32 ?? string.Empty));
            fields.Add((StringUtils.GetResString("filePropertiesHostOs"), entry.FileHostOs ?? string.Empty));
        }

        // An auto-width label column beside a star column lets long values wrap inside the
        // remaining width.
        var propertiesGrid = new Grid
        {
            ColumnSpacing = 18,
            RowSpacing = 8
        };
        propertiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        propertiesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // Each field gets its own row, with the label in column 0 and the value in column 1.
        for (var i = 0; i < fields.Count; i++)
        {
            propertiesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var label = new TextBlock
            {
                Text = fields[i].Label,
                FontWeight = FontWeights.SemiBold
            };
            var value = new TextBlock
            {
                Text = fields[i].Value,
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetRow(label, i);
            Grid.SetRow(value, i);
            Grid.SetColumn(value, 1);
            propertiesGrid.Children.Add(label);
            propertiesGrid.Children.Add(value);
        }

        var isFolder = entry.IsDirectory;
        // The header text comes from three resource keys built from one prefix, so translations
        // can put the emphasized term before, after or between other words.
        var headerKey = isFolder ? "folderPropertiesHeader" : "filePropertiesHeader";
        var beforeTermText = StringUtils.GetResString($"{headerKey}BeforeTerm");
        var termText = StringUtils.GetResString($"{headerKey}Term");
        var afterTermText = StringUtils.GetResString($"{headerKey}AfterTerm");
        var headerTextPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center
        };
        // The optional before and after parts are skipped when empty, so the panel spacing adds no
        // gap around a missing part. The semibold term is always added.
        if (!string.IsNullOrEmpty(beforeTermText))
        {
            headerTextPanel.Children.Add(new TextBlock
            {
                Text = beforeTermText,
                FontSize = 30,
                FontWeight = FontWeights.Normal
            });
        }

        headerTextPanel.Children.Add(new TextBlock
        {
            Text = termText,
            FontSize = 30,
            FontWeight = FontWeights.SemiBold
        });

        if (!string.IsNullOrEmpty(afterTermText))
        {
            headerTextPanel.Children.Add(new TextBlock
            {
                Text = afterTermText,
                FontSize = 30,
                FontWeight = FontWeights.Normal
            });
        }

        var propertiesHeader = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };
        // The icon is picked to match the folder or file header.
        propertiesHeader.Children.Add(new Image
        {
            Source = new SvgImageSource(new Uri($"ms-appx:///Assets/svg/{(isFolder ? "folderinfo.svg" : "fileinfo.svg")}")),
            Width = 48,
            Height = 48
        });
        propertiesHeader.Children.Add(headerTextPanel);

        // The ScrollViewer caps the height at 520 so long field lists scroll instead of growing
        // the dialog. MinWidth keeps the dialog from becoming too narrow.
        await new ContentDialog
        {
            XamlRoot = this.Content.XamlRoot,
            Title = propertiesHeader,
            Content = new ScrollViewer
            {
                Content = propertiesGrid,
                MaxHeight = 520,
                MinWidth = NarrowStatusBarWidth
            },
            CloseButtonText = StringUtils.GetResString("commonClose")
        }.ShowAsync();
    }

    private async void btnTest_Click(object sender, RoutedEventArgs e)
    {
        var entries = new List<ArcEntry>();
        // Copies the current selection into a list, which the extraction progress dialog receives
        // as its entries.
        foreach (ArcEntry entry in lv1.SelectedItems)
        {
            entries.Add(entry);
        }
        await new PridaRo.Dialogs.dlgExtrProgress
        {
            XamlRoot = this.Content.XamlRoot,
            ArcName = ActiveFile.Path,
            SelectedEntries = entries,
            DestFolder = @"C:\Users\testuser\Desktop\Extract Test"
        }.ShowAsync();
    }

    private async void OnDrop(object sender, DragEventArgs e)
    {
        // The event is marked handled before the first await so the framework does not process the
        // drop further.
        e.Handled = true;
        if (!CanAcceptDroppedItems(e.DataView))
            return;
        // A null or empty item list ends the drop without any effect.
        IReadOnlyList<IStorageItem>? items = await e.DataView.GetStorageItemsAsync();
        if (items is null || items.Count == 0)
            return;
        // The main window gets the first chance at the items. When it reports that it handled
        // them, they are not added to the current archive.
        if (((App)Microsoft.UI.Xaml.Application.Current).MainWindow is MainWindow mainWindow &&
            await mainWindow.HandleMixedArchiveItemsAsync(items))
        {
            return;
        }
        await AddDroppedItemsToCurrentArchive(items, null);
    }
}
