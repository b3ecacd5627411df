using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo;

/// <summary>
/// The comparison of the open archives (dlgArchiveComparison), filled from their pages as the
/// Compare command does; <paramref name="initialPage"/>'s archive comes first.
/// </summary>
internal sealed class ArchiveComparisonWindow
{
    private readonly dlgArchiveComparison window = new();

    public ArchiveComparisonWindow(IReadOnlyList<CorePage> pages, CorePage? initialPage)
    {
        var sources = pages
            .OrderBy(page => page == initialPage ? 0 : 1)
            .Select(page => new ArchiveComparisonSource(
                page.ActiveFile.Name,
                page.GetArchiveEntriesForComparison(),
                !FileUtils.IsISOType(page.ActiveFile.Path) && !FileUtils.IsCabType(page.ActiveFile.Path),
                FileUtils.IsZipType(page.ActiveFile.Path),
                FileUtils.IsCabType(page.ActiveFile.Path),
                page.ExtractEntryForHashComparisonAsync))
            .ToList();
        _ = window.SetArchivesAsync(sources);
    }

    public void Activate() => window.Activate();
}
