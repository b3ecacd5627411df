using Microsoft.UI.Xaml.Controls;
using PridaRo.Dialogs;
using PridaRo.Models;

namespace PridaRo;

// The breadcrumb's search opens the find window over this page's entries.
public sealed partial class CorePage
{
    /// <summary>
    /// Every entry loaded for the archive: the statistics' full list, else the listing shown.
    /// </summary>
    private IEnumerable<ArcEntry> GetFindInArchiveEntries() => cArcStats?.EntryList ?? ArcEntries ?? [];

    private void bc1_SearchRequested(object sender, object e)
    {
        if (findInArchiveWindow == null)
        {
            findInArchiveWindow = new dlgFindInArchive();
            findInArchiveWindow.ResultActivated += FindInArchiveWindow_ResultActivated;
            findInArchiveWindow.Closed += (_, _) => findInArchiveWindow = null;
        }

        findInArchiveWindow.SetSearchContext(GetFindInArchiveEntries(), PathFilter, PathFilter);
        findInArchiveWindow.Activate();
    }

    /// <summary>
    /// A result opened in the find window: show its folder and select it in the list.
    /// </summary>
    private async void FindInArchiveWindow_ResultActivated(object? sender, ArcEntry entry)
    {
        string fullName = entry.FileFullFileName ?? entry.Filename;
        string folder = Path.GetDirectoryName(fullName.Replace('\\', '/'))?.Replace('\\', '/') ?? string.Empty;
        await NavigateBreadcrumbPath(folder);

        var shown = lv1.Items.OfType<ArcEntry>().FirstOrDefault(item =>
            string.Equals(item.FileFullFileName ?? item.Filename, fullName, StringComparison.OrdinalIgnoreCase));
        if (shown == null)
            return;

        lv1.SelectedItem = shown;
        lv1.ScrollIntoView(shown);
        mWindow?.Activate();
    }
}
