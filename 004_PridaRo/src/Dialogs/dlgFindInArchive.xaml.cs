/*
 * Filters a list of archive entries, supplied by the host through SetSearchContext, by scope,
 * entry type, name pattern, size and modified date, all read from the window's controls, and lists
 * the matches. RunSearch runs from the button or the Enter key and passes the entries through the
 * filter stages in a fixed order. Each stage adds a lazy LINQ step, and the whole chain is
 * evaluated once in RunSearch. Double-tapping a result raises ResultActivated with that entry.
 * UpdateSearchButtonState keeps the Start button enabled only while at least one criterion differs
 * from its default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.System;
using WinUIEx;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// A non-modal search window for archive contents.
    /// </summary>
    public sealed partial class dlgFindInArchive : WindowEx
    {
        /// <summary>
        /// Stays false until the constructor has wired everything up. UpdateSearchButtonState
        /// returns early while it is false, so change handlers raised while the XAML loads do
        /// nothing.
        /// </summary>
        private bool isInitialized;
        private List<ArcEntry> archiveEntries = [];
        /// <summary>
        /// Restarted on every pointer movement over the criteria scroller. After two idle seconds
        /// its tick returns the scroll bar to Auto visibility.
        /// </summary>
        private readonly DispatcherTimer criteriaScrollBarTimer = new() { Interval = TimeSpan.FromSeconds(2) };
        private string currentArchivePath = string.Empty;
        private string selectedArchiveFolderPath = string.Empty;

        /// <summary>
        /// Raised with the entry the user double-tapped in the results. The window leaves it to
        /// subscribers to act on that entry.
        /// </summary>
        public event EventHandler<ArcEntry>? ResultActivated;

        /// <summary>
        /// Initializes a new find window instance.
        /// </summary>
        public dlgFindInArchive()
        {
            InitializeComponent();

            this.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));

            criteriaScrollBarTimer.Tick += CriteriaScrollBarTimer_Tick;

            isInitialized = true;
            UpdateSearchButtonState();
        }

        /// <summary>
        /// Sets the archive entries and UI paths used by the find operation.
        /// </summary>
        public void SetSearchContext(IEnumerable<ArcEntry> entries, string? currentPath, string? selectedFolderPath)
        {
            // A null sequence becomes an empty list and null items are dropped. ToList builds a
            // new list, so a later search reads this snapshot.
            archiveEntries = entries?.Where(entry => entry != null).ToList() ?? [];
            // Normalized so scope comparisons see forward slashes with no leading or trailing
            // separator. For example, "\docs\img\" becomes "docs/img".
            currentArchivePath = NormalizeArchivePath(currentPath);
            selectedArchiveFolderPath = NormalizeArchivePath(selectedFolderPath);
            UpdateSearchButtonState();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void StartSearchButton_Click(object sender, RoutedEventArgs e)
        {
            RunSearch();
        }

        private void RootGrid_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Enter starts a search only when the button is enabled, so with no criteria set it is
            // ignored. Marking it Handled stops further routing.
            if (e.Key != VirtualKey.Enter || !StartSearchButton.IsEnabled)
                return;

            e.Handled = true;
            RunSearch();
        }

        private void RunSearch()
        {
            // Materialized once, so the filter chain is not re-evaluated for ItemsSource and again
            // for Count.
            var results = SearchEntries().ToList();

            ResultsList.ItemsSource = results;
            ResultsPlaceholderText.Text = results.Count == 0
                ? StringUtils.GetResString("dlgFindInArchiveNoMatchingItems")
                : string.Empty;

            ResultsHeaderText.Text = string.Format(
                StringUtils.GetResString("dlgFindInArchiveResultsCount"),
                results.Count);
        }

        private void ResultsList_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Prefers the entry bound to the element actually tapped and falls back to the list's
            // selected item.
            var entry = GetEntryFromDoubleTappedElement(e) ?? ResultsList.SelectedItem as ArcEntry;
            if (entry == null)
                return;

            e.Handled = true;
            ResultActivated?.Invoke(this, entry);
        }

        private void ClearModifiedAfterButton_Click(object sender, RoutedEventArgs e)
        {
            ModifiedAfterPicker.Date = null;
            UpdateSearchButtonState();
        }

        private void ClearModifiedBeforeButton_Click(object sender, RoutedEventArgs e)
        {
            ModifiedBeforePicker.Date = null;
            UpdateSearchButtonState();
        }

        private void SearchCriteria_Changed(object sender, object? e)
        {
            UpdateSearchButtonState();
        }

        private void CriteriaScrollViewer_PointerActivity(object sender, PointerRoutedEventArgs e)
        {
            CriteriaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            // Stopping before starting restarts the two-second countdown on each pointer event.
            criteriaScrollBarTimer.Stop();
            criteriaScrollBarTimer.Start();
        }

        private void CriteriaScrollBarTimer_Tick(object? sender, object e)
        {
            criteriaScrollBarTimer.Stop();
            CriteriaScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        private void UpdateSearchButtonState()
        {
            if (!isInitialized || StartSearchButton == null)
                return;

            StartSearchButton.IsEnabled = HasSearchCriteria();
            ClearModifiedAfterButton.IsEnabled = ModifiedAfterPicker.Date.HasValue;
            ClearModifiedBeforeButton.IsEnabled = ModifiedBeforePicker.Date.HasValue;
        }

        private bool HasSearchCriteria()
        {
            // Defaults are index 0 for both combo boxes, IncludePath checked, and the other boxes
            // unchecked or empty. Unchecking IncludePath therefore counts as a criterion. Size
            // boxes count only when they hold a value above zero.
            return !string.IsNullOrWhiteSpace(PatternBox.Text)
                   || SearchScopeBox.SelectedIndex > 0
                   || EntryTypeBox.SelectedIndex > 0
                   || CaseSensitiveBox.IsChecked == true
                   || IncludePathBox.IsChecked != true
                   || UseRegexBox.IsChecked == true
                   || HasNumberBoxValue(MinSizeBox)
                   || HasNumberBoxValue(MaxSizeBox)
                   || ModifiedAfterPicker.Date.HasValue
                   || ModifiedBeforePicker.Date.HasValue;
        }

        private IEnumerable<ArcEntry> SearchEntries()
        {
            IEnumerable<ArcEntry> entries = archiveEntries;

            entries = ApplyScopeFilter(entries);
            entries = ApplyEntryTypeFilter(entries);
            entries = ApplyPatternFilter(entries);
            entries = ApplySizeFilter(entries);
            entries = ApplyDateFilter(entries);

            // Sorting descending on IsDirectory puts directories (true) before files. Each group
            // is then ordered by full name, ignoring case.
            return entries
                .OrderByDescending(entry => entry.IsDirectory)
                .ThenBy(entry => entry.FileFullFileName, StringComparer.OrdinalIgnoreCase);
        }

        private IEnumerable<ArcEntry> ApplyScopeFilter(IEnumerable<ArcEntry> entries)
        {
            // Index 1 scopes to the current path. Index 2 uses the selected folder, or the current
            // path when no folder is selected. Any other index searches the whole archive.
            var selectedPath = SearchScopeBox.SelectedIndex switch
            {
                1 => currentArchivePath,
                2 => string.IsNullOrWhiteSpace(selectedArchiveFolderPath) ? currentArchivePath : selectedArchiveFolderPath,
                _ => string.Empty,
            };

            // An empty scope, such as the archive root, leaves every entry in.
            if (string.IsNullOrWhiteSpace(selectedPath))
                return entries;

            var normalizedScope = selectedPath.TrimEnd('/', '\\');
            return entries.Where(entry =>
            {
                var entryPath = NormalizeArchivePath(GetEntryPath(entry)).TrimEnd('/', '\\');
                // Matches the scope entry itself or anything beneath it. Appending "/" keeps scope
                // "docs" from matching "docs2/a.txt" while still matching "docs/a.txt".
                return entryPath.Equals(normalizedScope, StringComparison.OrdinalIgnoreCase)
                       || entryPath.StartsWith(normalizedScope + "/", StringComparison.OrdinalIgnoreCase);
            });
        }

        private IEnumerable<ArcEntry> ApplyEntryTypeFilter(IEnumerable<ArcEntry> entries)
        {
            return EntryTypeBox.SelectedIndex switch
            {
                1 => entries.Where(entry => !entry.IsDirectory),
                2 => entries.Where(entry => entry.IsDirectory),
                _ => entries,
            };
        }

        private IEnumerable<ArcEntry> ApplyPatternFilter(IEnumerable<ArcEntry> entries)
        {
            var patternText = PatternBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(patternText))
                return entries;

            // Splitting on ';' or ',' lets one box hold several patterns. For example, "*.txt;
            // *.log" yields two, and an entry passes if any one of them matches.
            var patterns = patternText
                .Split(new[] { ';', ',' }, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                .Where(pattern => !string.IsNullOrWhiteSpace(pattern))
                .ToArray();

            if (patterns.Length == 0)
                return entries;

            // When checked, patterns are tested against the full entry path; otherwise only
            // against the file name.
            bool includePath = IncludePathBox.IsChecked == true;

            var options = RegexOptions.CultureInvariant;
            if (CaseSensitiveBox.IsChecked != true)
                options |= RegexOptions.IgnoreCase;

            List<Regex> regexes;
            try
            {
                regexes = patterns
                    .Select(pattern => new Regex(UseRegexBox.IsChecked == true ? pattern : WildcardToRegex(pattern), options))
                    .ToList();
            }
            catch (ArgumentException)
            {
                // An invalid regular expression makes the search return no results instead of
                // throwing.
                return Enumerable.Empty<ArcEntry>();
            }

            return entries.Where(entry =>
            {
                string value = includePath ? GetEntryPath(entry) : entry.Filename;
                value ??= string.Empty;
                return regexes.Any(regex => regex.IsMatch(value));
            });
        }

        private IEnumerable<ArcEntry> ApplySizeFilter(IEnumerable<ArcEntry> entries)
        {
            long multiplier = GetSelectedSizeMultiplier();
            bool hasMinSize = HasNumberBoxValue(MinSizeBox);
            bool hasMaxSize = HasNumberBoxValue(MaxSizeBox);
            // Box values are scaled by the chosen unit. For example, 1.5 with unit index 1 gives
            // 1.5 × 1024 = 1536 bytes. An empty or zero box sets no bound, and both bounds are
            // inclusive.
            long minSize = hasMinSize ? Convert.ToInt64(MinSizeBox.Value * multiplier) : 0;
            long maxSize = hasMaxSize ? Convert.ToInt64(MaxSizeBox.Value * multiplier) : 0;

            if (hasMinSize)
                entries = entries.Where(entry => entry.FileOrigSize >= minSize);

            if (hasMaxSize)
                entries = entries.Where(entry => entry.FileOrigSize <= maxSize);

            return entries;
        }

        private IEnumerable<ArcEntry> ApplyDateFilter(IEnumerable<ArcEntry> entries)
        {
            if (ModifiedAfterPicker.Date.HasValue)
            {
                var after = ModifiedAfterPicker.Date.Value.Date;
                // Both sides are compared by calendar day only, and both bounds are inclusive. An
                // after date later than the before date leaves nothing.
                entries = entries.Where(entry => entry.FileDateTime.Date >= after);
            }

            if (ModifiedBeforePicker.Date.HasValue)
            {
                var before = ModifiedBeforePicker.Date.Value.Date;
                entries = entries.Where(entry => entry.FileDateTime.Date <= before);
            }

            return entries;
        }

        private static bool HasNumberBoxValue(NumberBox? numberBox)
        {
            // An empty NumberBox reports NaN, which is treated like zero: no value.
            return numberBox != null && !double.IsNaN(numberBox.Value) && numberBox.Value > 0;
        }

        private long GetSelectedSizeMultiplier()
        {
            // Index 0 and any unknown index mean bytes; indices 1 to 3 are binary KB, MB and GB.
            return SizeUnitBox.SelectedIndex switch
            {
                1 => 1024L,
                2 => 1024L * 1024L,
                3 => 1024L * 1024L * 1024L,
                _ => 1L,
            };
        }

        private static string WildcardToRegex(string pattern)
        {
            // With '*' or '?' the pattern must match the whole string; for example, "*.txt"
            // becomes "^.*\.txt$". Without them the escaped text matches anywhere, so "report"
            // matches "my_report.doc".
            var hasWildcards = pattern.Contains('*') || pattern.Contains('?');
            var escaped = Regex.Escape(pattern)
                .Replace("\\*", ".*")
                .Replace("\\?", ".");

            return hasWildcards ? $"^{escaped}$" : Regex.Escape(pattern);
        }

        private static string GetEntryPath(ArcEntry entry)
        {
            // The path comes from FileFullFileName if set. Otherwise it is Filepath and Filename
            // joined with '/', and otherwise just Filename.
            if (!string.IsNullOrWhiteSpace(entry?.FileFullFileName))
                return entry.FileFullFileName;

            if (!string.IsNullOrWhiteSpace(entry?.Filepath) && !string.IsNullOrWhiteSpace(entry.Filename))
                return $"{entry.Filepath}/{entry.Filename}";

            return entry?.Filename ?? string.Empty;
        }

        private static string NormalizeArchivePath(string? path)
        {
            // Backslashes become slashes and outer slashes are removed. For example, "\a\b\"
            // becomes "a/b", and blank input becomes empty.
            return string.IsNullOrWhiteSpace(path)
                ? string.Empty
                : path.Replace('\\', '/').Trim('/');
        }

        private static ArcEntry? GetEntryFromDoubleTappedElement(DoubleTappedRoutedEventArgs e)
        {
            // Walks up the visual tree from the tapped element to the first element whose
            // DataContext is an ArcEntry, which is the result row's template.
            var current = e?.OriginalSource as DependencyObject;
            while (current is not null)
            {
                if (current is FrameworkElement element && element.DataContext is ArcEntry entry)
                    return entry;

                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }
    }
}
