/*
 * Shows a window that lines up the file entries of several archives side by side and classifies
 * each entry as identical, partially identical or different. SetArchivesAsync is the entry point:
 * it builds a comparison key for every non-directory entry, turns each distinct key into a row
 * through CreateRow, and then filters the rows and fills the legend and summary. Re-running it
 * whenever the CRC-only switch flips rebuilds every row from the archives it stored. On demand,
 * the window extracts one row's files to verify them by SHA-256. It can export the visible table
 * to PDF or HTML, and its header columns can be resized by dragging the handles added once the
 * header has loaded.
 */
using Windows.Storage.Pickers;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using PridaRo.Models;
using PridaRo.Utils;
using IOPath = System.IO.Path;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Hosting;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Text;
using Windows.UI;
using WinUIEx;
using System.IO;
using Microsoft.Data.Sqlite;
using System.Text.Json;
using System.Text.Json.Nodes;
using Vanara.PInvoke;
using static Vanara.PInvoke.Kernel32;
using WinRT;
using Vanara.Extensions;
using System.IO.Compression;
using SharpCompress.Writers;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using DiscUtils.Iso9660;

namespace PridaRo.Dialogs;

public sealed partial class dlgArchiveComparison : WindowEx
{
    /// <summary>
    /// Number of table columns. Both the header grid and the export cell array index columns 0 to 7
    /// in this order: name, status, path, date, size, attributes, password, CRC.
    /// </summary>
    private const int ComparisonColumnCount = 8;
    private readonly ComparisonColumnLayout comparisonColumns;
    /// <summary>
    /// Set by the Closed handler so that async work finishing after the window is gone does not
    /// reopen the export info bar or re-run the comparison.
    /// </summary>
    private bool comparisonClosed;
    private double comparisonResizeStartX;
    private double comparisonResizeStartWidth;
    private readonly DispatcherTimer exportInfoTimer = new() { Interval = TimeSpan.FromSeconds(15) };
    private InputPointerSource? comparisonPointerSource;
    /// <summary>
    /// Index of the column being dragged, or -1 when no resize is in progress. The header pointer
    /// handlers do nothing while it is negative.
    /// </summary>
    private int comparisonResizeColumn = -1;
    /// <summary>
    /// Every row from the last comparison, unfiltered. ApplyComparisonFilter derives the displayed
    /// list from it.
    /// </summary>
    private List<ArchiveComparisonRow> comparisonRows = [];
    /// <summary>
    /// Archives passed to the last SetArchivesAsync call. They are kept so the CRC-only switch can
    /// rebuild the rows, and the hash check uses their count to decide whether every archive took
    /// part.
    /// </summary>
    private List<ArchiveComparisonSource> comparisonArchives = [];
    /// <summary>
    /// Resource key of the status the list is filtered by. A null value means all rows are shown.
    /// </summary>
    private string? comparisonFilterStatusKey;
    /// <summary>
    /// Completed by the Closed handler, which ends the await in ShowModalAsync.
    /// </summary>
    private TaskCompletionSource<bool>? modalCompletionSource;
    /// <summary>
    /// Marker colours assigned to archives by position. They wrap around, so the seventh archive
    /// reuses the first colour.
    /// </summary>
    private static readonly Color[] MarkerColors =
    [
        Color.FromArgb(255, 0, 120, 212),
        Color.FromArgb(255, 16, 124, 16),
        Color.FromArgb(255, 202, 80, 16),
        Color.FromArgb(255, 136, 23, 152),
        Color.FromArgb(255, 0, 153, 188),
        Color.FromArgb(255, 202, 49, 111)
    ];

    public dlgArchiveComparison()
    {
        InitializeComponent();
        if (AppWindow.Presenter is OverlappedPresenter presenter)
            presenter.IsMinimizable = false;

        // The column layout is a shared XAML resource, so the header and the rows use the same
        // widths.
        comparisonColumns = (ComparisonColumnLayout)ComparisonRoot.Resources["ComparisonColumns"];
        ComparisonViewport.SizeChanged += (_, e) =>
        {
            // Refits only when the width changes by more than half a pixel, so sub-pixel jitter or
            // height-only changes do not trigger a relayout.
            if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > .5)
                comparisonColumns.FitToWidth(e.NewSize.Width);
        };

        // Hides the export info bar 15 seconds after a successful save. The timer stops itself so
        // it fires only once per save.
        exportInfoTimer.Tick += (_, _) =>
        {
            exportInfoTimer.Stop();
            ExportInfoBar.IsOpen = false;
        };
        ExportInfoBar.Closed += (_, _) => exportInfoTimer.Stop();
        // Closing releases ShowModalAsync so the owner window gets re-enabled.
        Closed += (_, _) =>
        {
            comparisonClosed = true;
            exportInfoTimer.Stop();
            modalCompletionSource?.TrySetResult(true);
        };
        AppWindow.SetIcon(IOPath.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
        // Resize handles are added once the header grid exists. The handler unsubscribes itself so
        // they are not added twice.
        ComparisonHeaderGrid.Loaded += dlgArchiveComparison_Loaded;
        SaveComparisonButton.Flyout = CreateSaveFlyout();
        SaveComparisonButton.Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            Children =
            {
                new TextBlock { Text = StringUtils.GetResString("compareSaveButtonLabel") },
                new FontIcon { Glyph = "\uE70D" }
            }
        };
    }

    public async Task ShowModalAsync(Window owner)
    {
        // Continuations run asynchronously, so completing the task from the Closed handler does
        // not run the owner re-enable code inline inside that event.
        modalCompletionSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
        // A zero handle means no owner could be attached. In that case the owner is neither
        // disabled nor re-enabled.
        nint ownerHandle = ModalWindowUtils.AttachToOwner(this, owner);
        if (ownerHandle != nint.Zero)
            EnableWindow(ownerHandle, false);
        this.CenterOnScreen(Width, Height);
        Activate();
        try
        {
            await modalCompletionSource.Task;
        }
        finally
        {
            // Re-enables and refocuses the owner however the wait ends, so the owner window cannot
            // stay disabled.
            if (ownerHandle != nint.Zero)
            {
                EnableWindow(ownerHandle, true);
                owner.SetForegroundWindow();
            }
        }
    }

    [DllImport("user32.dll")]
    private static extern bool EnableWindow(nint hWnd, bool bEnable);

    /// <summary>
    /// Rebuilds the whole comparison. Progress is reported from 0 to 35 while keys are collected
    /// and from 35 to 100 while rows are built, yielding now and then so the UI stays responsive.
    /// </summary>
    public async Task SetArchivesAsync(IEnumerable<ArchiveComparisonSource> sources, Action<double>? progress = null)
    {
        List<ArchiveComparisonSource> archives = sources?.ToList() ?? [];
        comparisonArchives = archives;
        // CRC values are shown and compared only when every archive supports CRC32. The CRC-only
        // mode additionally needs the switch to be on.
        bool showCrc = archives.All(archive => archive.SupportsCrc32);
        bool crcOnly = showCrc && CrcOnlySwitch.IsOn;
        // If any archive stores DOS-style timestamps, all timestamps are rounded to two seconds so
        // that identical files are not reported as different.
        bool useDosTimestampPrecision = archives.Any(archive => archive.UsesDosTimestampPrecision);
        // Attributes are ignored only when CAB archives are mixed with non-CAB archives that use
        // Unix-style permissions, because the two attribute formats cannot be compared. The
        // attribute column is then hidden and a warning shown, except in CRC-only mode.
        bool ignoreAttributes = archives.Any(archive => archive.IsCab) &&
                                archives.Any(archive => !archive.IsCab && archive.UsesUnixStylePermissions);
        comparisonColumns.SetColumnVisible(7, showCrc);
        comparisonColumns.SetColumnVisible(5, !ignoreAttributes);
        AttributeWarningBar.Visibility = ignoreAttributes && !crcOnly ? Visibility.Visible : Visibility.Collapsed;
        AttributeWarningBar.Message = ignoreAttributes
            ? StringUtils.GetResString("compareAttributesIgnoredForCab")
            : string.Empty;
        for (int index = 0; index < archives.Count; index++)
            archives[index].MarkerBrush = new SolidColorBrush(MarkerColors[index % MarkerColors.Length]);

        // The total is at least 1, so an empty input does not divide by zero. For example, with
        // 1000 entries, progress after 500 entries is 500 × 35 / 1000 = 17.5.
        int totalEntries = Math.Max(1, archives.Sum(source => source.Entries.Count));
        int processedEntries = 0;
        // Keys are case-insensitive, so "Docs/A.txt" in one archive and "docs/a.txt" in another
        // collapse into one row.
        HashSet<string> comparisonKeySet = new(StringComparer.OrdinalIgnoreCase);
        foreach (ArchiveComparisonSource source in archives)
        {
            foreach (ArcEntry entry in source.Entries)
            {
                if (entry is not null && !entry.IsDirectory)
                {
                    string key = GetAnalysisKey(entry, crcOnly);
                    if (!string.IsNullOrWhiteSpace(key))
                        comparisonKeySet.Add(key);
                }
                // Reports progress and yields every 25 entries. Directories and null entries still
                // count toward progress.
                if (++processedEntries % 25 == 0)
                {
                    progress?.Invoke(processedEntries * 35d / totalEntries);
                    await Task.Delay(1);
                }
            }
        }
        // Sorted case-insensitively so rows appear in a stable alphabetical order.
        List<string> comparisonKeys = comparisonKeySet.OrderBy(key => key, StringComparer.OrdinalIgnoreCase).ToList();
        List<ArchiveComparisonRow> rows = new(comparisonKeys.Count);
        for (int index = 0; index < comparisonKeys.Count; index++)
        {
            rows.Add(CreateRow(comparisonKeys[index], archives, showCrc, useDosTimestampPrecision, ignoreAttributes, crcOnly));
            // Yields every 5 rows, because building a row scans every entry of every archive and
            // is far more costly than collecting keys.
            if ((index + 1) % 5 == 0)
            {
                progress?.Invoke(35 + ((index + 1) * 65d / Math.Max(1, comparisonKeys.Count)));
                await Task.Delay(1);
            }
        }
        progress?.Invoke(100);
        // The rows are stored before the filter is applied, because ApplyComparisonFilter reads
        // comparisonRows.
        comparisonRows = rows;
        ApplyComparisonFilter();
        // More than four archives split the legend into two columns, with the first taking the
        // larger half. For example, five archives give three in the first column and two in the
        // second.
        bool twoColumnLegend = archives.Count > 4;
        int firstLegendColumnCount = twoColumnLegend ? (archives.Count + 1) / 2 : archives.Count;
        LegendList.ItemsSource = archives.Take(firstLegendColumnCount).ToList();
        LegendListSecond.ItemsSource = twoColumnLegend ? archives.Skip(firstLegendColumnCount).ToList() : null;
        LegendSecondColumn.Width = twoColumnLegend ? new GridLength(1.0, GridUnitType.Star) : new GridLength(0);
        LegendGrid.ColumnSpacing = twoColumnLegend ? 28 : 0;
        LegendListSecond.Visibility = twoColumnLegend ? Visibility.Visible : Visibility.Collapsed;
        LegendBorder.MaxWidth = twoColumnLegend ? 720 : 430;
        Title = StringUtils.GetResString("compareArchivesTitle");
        // Statuses are counted by comparing localized strings, the same text CreateRow assigned.
        // "Different" is whatever remains after identical and partially identical rows.
        int identical = rows.Count(row => row.Status == StringUtils.GetResString("compareIdentical"));
        int partial = rows.Count(row => row.Status == StringUtils.GetResString("comparePartiallyIdentical"));
        SummaryText.Text = string.Format(StringUtils.GetResString("compareSummary"), rows.Count, identical, partial, rows.Count - identical - partial);
        // The switch is offered only when CRC comparison is possible and there is more than one
        // archive to compare.
        CrcOnlySwitch.IsEnabled = showCrc && archives.Count > 1;
    }

    private async void CrcOnlySwitch_Toggled(object sender, RoutedEventArgs e)
    {
        // With fewer than two archives there is nothing to compare. After the window closes, the
        // rebuild is skipped.
        if (comparisonArchives.Count < 2 || comparisonClosed)
            return;
        CrcOnlySwitch.IsEnabled = false;
        SaveComparisonButton.IsEnabled = false;
        try
        {
            // SetArchivesAsync reads the switch's new state itself, so rebuilding from the stored
            // archives is enough to apply it.
            await SetArchivesAsync(comparisonArchives);
        }
        finally
        {
            // Re-enables the switch based only on CRC support. It does not repeat the
            // archive-count check from SetArchivesAsync.
            CrcOnlySwitch.IsEnabled = comparisonArchives.All(archive => archive.SupportsCrc32);
            SaveComparisonButton.IsEnabled = true;
        }
    }

    private void ComparisonFilter_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not ToggleMenuFlyoutItem item)
            return;
        // Each menu item's Tag holds a status resource key. The "All" tag clears the filter.
        comparisonFilterStatusKey = item.Tag as string;
        if (comparisonFilterStatusKey == "All")
            comparisonFilterStatusKey = null;
        ApplyComparisonFilter();
    }

    /// <summary>
    /// Menu items for statuses that no row currently has are disabled. If the active filter points
    /// at a disabled item, it falls back to "All", so a rebuild never leaves an empty, unselectable
    /// view.
    /// </summary>
    private void ApplyComparisonFilter()
    {
        List<ToggleMenuFlyoutItem> items = ComparisonFilterMenu.Items.OfType<ToggleMenuFlyoutItem>().ToList();
        foreach (ToggleMenuFlyoutItem item in items)
        {
            string? statusKey = item.Tag as string;
            // Status keys are resolved to localized text because that is what each row's Status
            // holds.
            item.IsEnabled = statusKey == "All" ||
                             comparisonRows.Any(row => row.Status == StringUtils.GetResString(statusKey!));
        }
        if (comparisonFilterStatusKey is not null &&
            !items.Any(item => item.IsEnabled && item.Tag as string == comparisonFilterStatusKey))
        {
            comparisonFilterStatusKey = null;
        }
        foreach (ToggleMenuFlyoutItem item in items)
        {
            // Only the item for the active filter, or "All", ends up checked, and its text becomes
            // the filter button's caption.
            item.IsChecked = item.Tag as string == (comparisonFilterStatusKey ?? "All");
            if (item.IsChecked)
                ComparisonFilterButton.Content = item.Text;
        }
        ResultsList.ItemsSource = comparisonFilterStatusKey is null
            ? comparisonRows
            : comparisonRows.Where(row => row.Status == StringUtils.GetResString(comparisonFilterStatusKey)).ToList();
    }

    /// <summary>
    /// Builds one row by gathering every entry of every archive whose analysis key equals
    /// comparisonKey. Because comparisonKey was taken from at least one entry, found is never
    /// empty, and found[0] below is always available.
    /// </summary>
    private static ArchiveComparisonRow CreateRow(string comparisonKey, List<ArchiveComparisonSource> archives, bool compareCrc, bool useDosTimestampPrecision, bool ignoreAttributes, bool crcOnly)
    {
        var found = archives.SelectMany(source => source.Entries
            .Where(entry => entry is not null && !entry.IsDirectory && string.Equals(GetAnalysisKey(entry, crcOnly), comparisonKey, StringComparison.OrdinalIgnoreCase))
            .Select(entry => new ComparisonMatch(source, entry)))
            .ToList();
        // An entry counts as present only if each archive has exactly one match. An archive
        // holding two similarly named copies, such as "a.txt" and "a (1).txt", breaks presence.
        bool present = archives.All(source => found.Count(item => item.Source == source) == 1);
        // CRC values shared by entries from at least two different archives. These groups turn a
        // non-identical row into a partially identical one.
        var crcGroups = found.Where(item => item.Source.SupportsCrc32 && !string.IsNullOrWhiteSpace(item.Entry.FileCRC32))
            .GroupBy(item => item.Entry.FileCRC32!.Trim(), StringComparer.OrdinalIgnoreCase)
            .Where(group => group.Select(item => item.Source).Distinct().Count() > 1)
            .ToList();
        // CRCs match only when comparison is enabled and every found entry has a CRC, all equal
        // after trimming and ignoring case.
        bool allHaveCrc = compareCrc && found.Count > 0 && found.All(item => !string.IsNullOrWhiteSpace(item.Entry.FileCRC32));
        bool crcMatches = allHaveCrc && found.Select(item => item.Entry.FileCRC32!.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1;
        // In CRC-only mode, identical means every archive holds at least one file with the same
        // CRC, whatever its name. Otherwise, each archive must have exactly one entry, and either
        // the CRCs agree or the full signatures (path, time, size, CRC, attributes, password) are
        // equal.
        bool identical = crcOnly
            ? crcMatches && archives.All(source => found.Any(item => item.Source == source))
            : present && (crcMatches || found.Select(item => GetComparisonSignature(item.Entry, compareCrc, useDosTimestampPrecision, !ignoreAttributes)).Distinct().Count() == 1);
        bool crcDifferent = !identical && crcGroups.Count > 0;
        // Produces one entry per match, grouped by archive in archive order. An archive with no
        // match gets a placeholder with a null entry, so every row has a cell for each archive.
        var entries = archives.SelectMany(source => found.Where(item => item.Source == source).DefaultIfEmpty(new ComparisonMatch(source, null))).ToList();
        // In CRC-only mode the key is a CRC rather than a name, so the row lists the distinct
        // names of all matching files, for example "a.txt, b.txt".
        string rowName = crcOnly
            ? string.Join(", ", found.Select(item => GetComparisonName(GetComparisonKey(item.Entry))).Distinct(StringComparer.OrdinalIgnoreCase))
            : GetComparisonName(comparisonKey);
        var row = new ArchiveComparisonRow
        {
            SimilarName = rowName,
            FileIcon = FileUtils.GetFileIcon(IOPath.GetExtension(GetComparisonName(GetComparisonKey(found[0].Entry))), FileUtils.mIconSize.mSmall),
            Status = StringUtils.GetResString(identical ? "compareIdentical" : crcDifferent ? "comparePartiallyIdentical" : "compareDifferent"),
            Paths = Format(entries, item => GetComparisonDirectory(item.Entry!), true),
            Dates = Format(entries, item => item.Entry!.FileDateTime != default ? item.Entry.FileDateTime.ToString("g") : string.Empty),
            Sizes = Format(entries, item => FileUtils.FormatSize(item.Entry!.FileOrigSize)),
            Attributes = Format(entries, item => item.Entry!.FileExtAttributes ?? string.Empty),
            Passwords = Format(entries, item => item.Entry!.HasPassword ? StringUtils.GetResString("compareYes") : StringUtils.GetResString("compareNo")),
            Crcs = Format(entries, item => item.Entry!.FileCRC32 ?? string.Empty),
            CrcMatchGroups = crcDifferent
                ? crcGroups.Select(group => new ComparisonCrcMatchGroup
                {
                    Crc = group.Key,
                    ArchiveNames = string.Join(", ", group.Select(item => item.Source.Name).Distinct()),
                    Archives = group.Select(item => item.Source).Distinct().Select(source => new ComparisonValue
                    {
                        Text = source.Name,
                        MarkerBrush = source.MarkerBrush
                    }).ToList()
                }).ToList()
                : [],
            Matches = entries.Where(item => item.Entry is not null).ToList(),
            CanCompareHash = found.Count >= 2 && archives.All(source => found.Count(item => item.Source == source) <= 1)
        };
        return row;
    }

    /// <summary>
    /// Extracts each matching file to a temporary file, hashes them all with SHA-256 off the UI
    /// thread, and records full or partial agreement on the row. Any extraction failure aborts the
    /// check and shows the error.
    /// </summary>
    private async void CompareHashButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button || button.Tag is not ArchiveComparisonRow row || row.Matches.Count < 2)
            return;
        button.IsEnabled = false;
        row.HasHashVerificationStarted = true;
        row.HashVerificationMessage = null;
        row.IsHashVerifying = true;
        var temporaryFiles = new List<string>();
        try
        {
            foreach (ComparisonMatch match in row.Matches)
            {
                if (match.Source.ExtractToTemporaryFileAsync is null)
                    throw new InvalidOperationException(StringUtils.GetResString("compareHashExtractionUnavailable"));
                string? temporaryFile = await match.Source.ExtractToTemporaryFileAsync(match.Entry!);
                if (string.IsNullOrWhiteSpace(temporaryFile) || !File.Exists(temporaryFile))
                    throw new InvalidOperationException(StringUtils.GetResString("compareHashExtractionUnavailable"));
                temporaryFiles.Add(temporaryFile);
            }
            string[] hashes = await Task.Run(() => temporaryFiles.Select(GetSha256).ToArray());
            // Full verification also requires one hash per archive in the comparison. If some
            // archive lacks the file, the row cannot be fully verified even when all extracted
            // hashes agree.
            row.IsHashVerified = hashes.Length == comparisonArchives.Count &&
                                 hashes.Distinct(StringComparer.Ordinal).Count() == 1;
            // Archives whose hash equals that of at least one other archive. For example, hashes
            // X, X and Y across three archives give the first two.
            List<ArchiveComparisonSource> hashMatches = hashes
                .Select((hash, index) => new { Hash = hash, Source = row.Matches[index].Source })
                .GroupBy(item => item.Hash, StringComparer.Ordinal)
                .Where(group => group.Count() > 1)
                .SelectMany(group => group.Select(item => item.Source))
                .Distinct()
                .ToList();
            row.HashVerificationMatches = hashMatches
                .Select(source => new ComparisonValue { MarkerBrush = source.MarkerBrush })
                .ToList();
            row.IsHashPartiallyVerified = !row.IsHashVerified && hashMatches.Count > 0;
            // A partial result shows its matching markers instead of a message.
            row.HashVerificationMessage = row.IsHashPartiallyVerified
                ? null
                : StringUtils.GetResString(row.IsHashVerified ? "compareHashIdentical" : "compareHashDifferent");
        }
        catch (Exception ex)
        {
            await new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = Title,
                Content = ex.Message,
                CloseButtonText = "OK"
            }.ShowAsync();
        }
        finally
        {
            // Deletes each temporary file and then its directory. The directory delete is
            // non-recursive, so it succeeds only if the folder is empty. IO and access errors are
            // ignored so one failed delete does not stop the rest.
            foreach (string temporaryFile in temporaryFiles)
            {
                try
                {
                    string? directory = IOPath.GetDirectoryName(temporaryFile);
                    if (File.Exists(temporaryFile))
                        File.Delete(temporaryFile);
                    if (Directory.Exists(directory))
                        Directory.Delete(directory, false);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            row.IsHashVerifying = false;
            button.IsEnabled = true;
        }
    }

    private static string GetSha256(string filePath)
    {
        using var sha256 = SHA256.Create();
        using var stream = File.OpenRead(filePath);
        // Returns uppercase hex, which is compared ordinally against the other hashes.
        return Convert.ToHexString(sha256.ComputeHash(stream));
    }

    /// <summary>
    /// Turns each match into one display cell. A missing entry shows a bold red "absent" label in
    /// the path column and a dash in every other column. The value delegate is called only for real
    /// entries, which is why callers can dereference Entry.
    /// </summary>
    private static IReadOnlyList<ComparisonValue> Format(IEnumerable<ComparisonMatch> entries, Func<ComparisonMatch, string> value, bool pathColumn = false)
    {
        return entries.Select(item =>
        {
            bool absent = item.Entry is null && pathColumn;
            return new ComparisonValue
            {
                Text = item.Entry is null
                    ? pathColumn ? StringUtils.GetResString("compareAbsent") : "—"
                    : value(item) ?? string.Empty,
                IsAbsent = absent,
                FontWeight = absent ? FontWeights.Bold : FontWeights.Normal,
                Foreground = absent ? new SolidColorBrush(Color.FromArgb(255, 196, 43, 28)) : null,
                MarkerBrush = item.Source.MarkerBrush
            };
        }).ToList();
    }

    /// <summary>
    /// Builds a pipe-joined string, so two entries are equal only if path, comparable timestamp,
    /// size, optional CRC, optional attributes and password flag all agree.
    /// </summary>
    private static string GetComparisonSignature(ArcEntry entry, bool includeCrc, bool useDosTimestampPrecision, bool includeAttributes)
    {
        return string.Join("|",
            NormalizePath(entry.FileFullFileName ?? entry.Filepath ?? entry.Filename),
            GetComparableTimestamp(entry.FileDateTime, useDosTimestampPrecision),
            entry.FileOrigSize,
            includeCrc ? entry.FileCRC32 ?? string.Empty : string.Empty,
            includeAttributes ? entry.FileExtAttributes ?? string.Empty : string.Empty,
            entry.HasPassword);
    }

    /// <summary>
    /// Rounds to the nearest even second, with odd whole seconds rounding up, matching the 2-second
    /// resolution of DOS timestamps. For example, 10:00:03 gives (3 + 1) / 2 × 2 = 4, so 10:00:04,
    /// while 10:00:02.9 gives 3.9 / 2 = 1, so 10:00:02.
    /// </summary>
    private static long GetComparableTimestamp(DateTime timestamp, bool useDosTimestampPrecision)
    {
        if (!useDosTimestampPrecision)
            return timestamp.Ticks;
        long oneSecondTicks = TimeSpan.TicksPerSecond;
        // Adding one second before the integer division gives rounding to the nearest even second
        // instead of always rounding down.
        return ((timestamp.Ticks + oneSecondTicks) / (TimeSpan.TicksPerSecond * 2)) * (TimeSpan.TicksPerSecond * 2);
    }

    /// <summary>
    /// Strips the directory and a trailing copy counter from the file stem. For example,
    /// "dir\report (2).txt" becomes "report.txt", so numbered copies fall into the same row.
    /// </summary>
    private static string GetSimilarName(string name)
    {
        string normalized = IOPath.GetFileName((name ?? string.Empty).Replace('\\', '/'));
        string stem = IOPath.GetFileNameWithoutExtension(normalized);
        string extension = IOPath.GetExtension(normalized);
        return Regex.Replace(stem, @"\s*\(\d+\)$", string.Empty, RegexOptions.CultureInvariant) + extension;
    }

    /// <summary>
    /// Uses forward slashes and removes leading and trailing slashes, so "\docs\a.txt" and
    /// "docs/a.txt/" both become "docs/a.txt".
    /// </summary>
    private static string NormalizePath(string? path) => (path ?? string.Empty).Replace('\\', '/').TrimStart('/').TrimEnd('/');

    /// <summary>
    /// In CRC-only mode, files are grouped by trimmed CRC. Files without a CRC fall back to a
    /// name-based key, prefixed so it cannot collide with a CRC key.
    /// </summary>
    private static string GetAnalysisKey(ArcEntry entry, bool crcOnly)
    {
        if (crcOnly)
            return string.IsNullOrWhiteSpace(entry.FileCRC32)
                ? $"missing:{GetComparisonKey(entry)}"
                : $"crc:{entry.FileCRC32.Trim()}";
        return GetComparisonKey(entry);
    }

    /// <summary>
    /// Combines the entry's directory with its similar name. For example, a full name of "docs/a
    /// (1).txt" gives "docs/a.txt". When the full name has no directory part, Filepath supplies
    /// one.
    /// </summary>
    private static string GetComparisonKey(ArcEntry entry)
    {
        string path = NormalizePath(entry.FileFullFileName);
        string directory = string.Empty;
        int separator = path.LastIndexOf('/');
        if (separator >= 0)
            directory = path[..separator];
        else if (!string.IsNullOrWhiteSpace(entry.Filepath))
            directory = NormalizePath(entry.Filepath);
        // The name comes from Filename when set, so the directory and the name may come from
        // different fields.
        string name = GetSimilarName(entry.Filename ?? entry.FileFullFileName);
        return string.IsNullOrWhiteSpace(directory) ? name : $"{directory}/{name}";
    }

    private static string GetComparisonName(string comparisonKey)
    {
        string normalized = (comparisonKey ?? string.Empty).Replace('\\', '/');
        return IOPath.GetFileName(normalized);
    }

    /// <summary>
    /// Returns the directory in Windows form with a trailing backslash, or "\" for root-level
    /// files. For example, "docs/sub/a.txt" gives "docs\sub\".
    /// </summary>
    private static string GetComparisonDirectory(ArcEntry entry)
    {
        if (string.IsNullOrEmpty(entry.FileFullFileName) && !string.IsNullOrEmpty(entry.Filepath))
            return NormalizePath(entry.Filepath).Replace('/', '\\') + "\\";
        string path = NormalizePath(string.IsNullOrEmpty(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName);
        int separator = path.LastIndexOf('/');
        return separator < 0 ? "\\" : path[..(separator + 1)].Replace('/', '\\');
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// The save button opens a menu offering PDF or HTML. Both options share SaveComparisonAsync.
    /// </summary>
    private MenuFlyout CreateSaveFlyout()
    {
        var flyout = new MenuFlyout();
        var pdfItem = new MenuFlyoutItem { Text = StringUtils.GetResString("compareSavePdf") };
        pdfItem.Click += async (_, _) => await SaveComparisonPdfAsync();
        var htmlItem = new MenuFlyoutItem { Text = StringUtils.GetResString("compareSaveHtml") };
        htmlItem.Click += async (_, _) => await SaveComparisonHtmlAsync();
        flyout.Items.Add(pdfItem);
        flyout.Items.Add(htmlItem);
        return flyout;
    }

    /// <summary>
    /// Snapshots the table on the UI thread into plain data, so the export can run on a background
    /// thread. Only columns with a positive header width are exported, and the headers, widths and
    /// cells are taken in the same column order.
    /// </summary>
    private async Task<ComparisonExportData> CaptureExportAsync()
    {
        var data = new ComparisonExportData
        {
            Title = Title!,
            HeaderPrefix = HeaderPrefix.Text,
            HeaderSubject = HeaderSubject.Text,
            Summary = SummaryText.Text
        };
        int[] columns = Enumerable.Range(0, ComparisonColumnCount)
            .Where(i => ComparisonHeaderGrid.ColumnDefinitions[i].Width.Value > 0)
            .ToArray();
        // The header text is the first TextBlock placed in that column. This lookup throws if a
        // visible column has no TextBlock.
        data.Headers = columns.Select(i => ComparisonHeaderGrid.Children.OfType<TextBlock>()
            .First(t => Grid.GetColumn(t) == i).Text)
            .ToArray();
        data.Widths = columns.Select(i => (float)ComparisonHeaderGrid.ColumnDefinitions[i].ActualWidth).ToArray();
        data.Legend = comparisonArchives
            .Select(a => new ComparisonExportValue { Text = a.Name, Color = GetHex(a.MarkerBrush) })
            .ToArray();

        // Icons are cached by extension, case-insensitively, so each file type is fetched and
        // converted to PNG only once.
        var icons = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        foreach (ArchiveComparisonRow row in comparisonRows)
        {
            string extension = IOPath.GetExtension(row.SimilarName);
            if (!icons.TryGetValue(extension, out byte[]? iconBytes))
            {
                using Stream iconStream = await FileUtils.GetFileIconStream(extension, FileUtils.mIconSize.mSmall);
                using MemoryStream memoryStream = new();
                using System.Drawing.Image icon = System.Drawing.Image.FromStream(iconStream);
                icon.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                iconBytes = memoryStream.ToArray();
                icons[extension] = iconBytes;
            }

            // The cell order must match the column indices 0 to 7, because cells are picked by the
            // same indices as the visible header columns.
            IReadOnlyList<ComparisonValue>[] cells =
            [
                [new() { Text = row.SimilarName }], [new() { Text = row.Status }],
                row.Paths, row.Dates, row.Sizes, row.Attributes, row.Passwords, row.Crcs
            ];
            // Every row is exported regardless of the active status filter, because comparisonRows
            // is unfiltered.
            data.Rows.Add(new ComparisonExportRow
            {
                Icon = iconBytes,
                Cells = columns.Select(i => cells[i].Select(v => new ComparisonExportValue
                {
                    Text = v.Text,
                    Color = GetHex(v.MarkerBrush),
                    Absent = v.IsAbsent
                }).ToArray()).ToArray()
            });
        }
        return data;
    }

    private async Task SaveComparisonPdfAsync() => await SaveComparisonAsync(pdf: true);

    private async Task SaveComparisonHtmlAsync() => await SaveComparisonAsync(pdf: false);

    /// <summary>
    /// Disables saving while an export runs and hides any previous success notice. A cancelled file
    /// picker returns without doing anything.
    /// </summary>
    private async Task SaveComparisonAsync(bool pdf)
    {
        SaveComparisonButton.IsEnabled = false;
        exportInfoTimer.Stop();
        ExportInfoBar.IsOpen = false;
        try
        {
            string extension = pdf ? ".pdf" : ".html";
            string? outputPath = await FileUtils.SaveFilePath(
                [new Tuple<string, List<string>>(pdf ? "PDF" : "HTML", [extension])],
                PickerLocationId.DocumentsLibrary,
                "confronto-file-simili" + extension,
                extension);
            if (string.IsNullOrWhiteSpace(outputPath))
                return;
            // Captured before Task.Run, because it reads UI elements that can only be accessed on
            // the UI thread.
            ComparisonExportData data = await CaptureExportAsync();
            await Task.Run(() =>
            {
                if (pdf) ComparisonTableExporter.SavePdf(data, outputPath);
                else ComparisonTableExporter.SaveHtml(data, outputPath);
            });
            // The success notice is shown only if the window is still open when the export
            // finishes.
            if (!comparisonClosed)
            {
                ExportInfoBar.IsOpen = true;
                exportInfoTimer.Start();
            }
        }
        catch (Exception ex)
        {
            await new ContentDialog { XamlRoot = Content.XamlRoot, Title = Title, Content = ex.Message, CloseButtonText = "OK" }.ShowAsync();
        }
        finally
        {
            SaveComparisonButton.IsEnabled = true;
        }
    }

    private void dlgArchiveComparison_Loaded(object sender, RoutedEventArgs e)
    {
        ComparisonHeaderGrid.Loaded -= dlgArchiveComparison_Loaded;
        // Handles are added only to columns with a positive width. The handle's Tag holds the
        // column index, which PointerPressed parses back.
        for (int i = 0; i < ComparisonColumnCount; i++)
        {
            if (ComparisonHeaderGrid.ColumnDefinitions[i].Width.Value <= 0)
                continue;
            var handle = new Border
            {
                Tag = i,
                Width = 10,
                HorizontalAlignment = HorizontalAlignment.Right,
                Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)),
                Child = new Border
                {
                    Width = 1,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Background = new SolidColorBrush(Color.FromArgb(150, 128, 128, 128)),
                    Opacity = .8,
                    Margin = new Thickness(0, 5, 0, 5)
                }
            };
            Grid.SetColumn(handle, i);
            handle.PointerEntered += ComparisonResizeHandle_PointerEntered;
            handle.PointerExited += ComparisonResizeHandle_PointerExited;
            handle.PointerMoved += ComparisonResizeHandle_PointerMoved;
            handle.PointerPressed += ComparisonResizeHandle_PointerPressed;
            ComparisonHeaderGrid.Children.Add(handle);
        }
    }

    private void ComparisonResizeHandle_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (sender is not FrameworkElement handle ||
            !int.TryParse(handle.Tag?.ToString(), out int columnIndex))
            return;
        comparisonResizeColumn = columnIndex;
        // Records where the drag started and the column's width at that point. Later moves compute
        // width as the start width plus the pointer's offset.
        comparisonResizeStartX = e.GetCurrentPoint(ComparisonHeaderGrid).Position.X;
        comparisonResizeStartWidth = ComparisonHeaderGrid.ColumnDefinitions[columnIndex].ActualWidth;
        // Capturing on the header grid routes later moves to ComparisonHeaderGrid_PointerMoved
        // even when the pointer leaves the thin handle.
        ComparisonHeaderGrid.CapturePointer(e.Pointer);
        SetComparisonResizeCursor(InputSystemCursorShape.SizeWestEast);
        e.Handled = true;
    }

    private void ComparisonResizeHandle_PointerEntered(object sender, PointerRoutedEventArgs e) => SetComparisonResizeCursor(InputSystemCursorShape.SizeWestEast);

    private void ComparisonResizeHandle_PointerMoved(object sender, PointerRoutedEventArgs e) => SetComparisonResizeCursor(InputSystemCursorShape.SizeWestEast);

    private void ComparisonResizeHandle_PointerExited(object sender, PointerRoutedEventArgs e) => SetComparisonResizeCursor(InputSystemCursorShape.Arrow);

    private void ComparisonHeaderGrid_PointerMoved(object sender, PointerRoutedEventArgs e)
    {
        if (comparisonResizeColumn < 0)
            return;
        double currentX = e.GetCurrentPoint(ComparisonHeaderGrid).Position.X;
        // Width is clamped to 60 pixels. For example, starting at 120 and dragging 80 pixels left
        // gives 60, not 40.
        double width = Math.Max(60, comparisonResizeStartWidth + (currentX - comparisonResizeStartX));
        comparisonColumns.SetColumnWidth(comparisonResizeColumn, width);
        // After a column changes, the layout is refitted to the viewport width so the columns
        // still fill the visible area.
        comparisonColumns.FitToWidth(ComparisonViewport.ActualWidth);
        e.Handled = true;
    }

    private void ComparisonHeaderGrid_PointerReleased(object sender, PointerRoutedEventArgs e) => EndComparisonColumnResize(e);

    private void ComparisonHeaderGrid_PointerCaptureLost(object sender, PointerRoutedEventArgs e) => EndComparisonColumnResize(e);

    /// <summary>
    /// Runs on release and on capture loss, so a drag always ends. The negative-column check makes
    /// a second call harmless.
    /// </summary>
    private void EndComparisonColumnResize(PointerRoutedEventArgs e)
    {
        if (comparisonResizeColumn < 0)
            return;
        ComparisonHeaderGrid.ReleasePointerCapture(e.Pointer);
        comparisonResizeColumn = -1;
        SetComparisonResizeCursor(InputSystemCursorShape.Arrow);
    }

    /// <summary>
    /// Looks up the pointer source for the content island hosting the header on first use and
    /// caches it. The cursor is then set directly on that source.
    /// </summary>
    private void SetComparisonResizeCursor(InputSystemCursorShape cursorShape)
    {
        if (comparisonPointerSource == null)
        {
            var island = Microsoft.UI.Content.ContentIsland.GetByVisual(
                ElementCompositionPreview.GetElementVisual(ComparisonHeaderGrid));
            comparisonPointerSource = InputPointerSource.GetForIsland(island);
        }
        if (comparisonPointerSource != null)
            comparisonPointerSource.Cursor = InputSystemCursor.Create(cursorShape);
    }

    /// <summary>
    /// Returns #RRGGBB without alpha for solid brushes. Non-solid or fully transparent brushes give
    /// null, meaning no marker colour in the export.
    /// </summary>
    internal static string? GetHex(Microsoft.UI.Xaml.Media.Brush brush)
    {
        if (brush is not SolidColorBrush solid || solid.Color.A == 0)
            return null;
        return $"#{solid.Color.R:X2}{solid.Color.G:X2}{solid.Color.B:X2}";
    }
}
