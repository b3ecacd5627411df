using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;
using Windows.Storage;
using WinUIEx;

namespace PridaRo;

/// <summary>
/// Explorer's "Show contents" verb (<c>--shell-command contents -- "C:\full\a.zip"</c>): the archive's
/// listing, read-only, in a window of its own, on a CorePage set up as MainWindow.DoCreateTab sets up
/// a tab. Runs outside the single-instance keys, so several can be open at once.
/// </summary>
internal sealed class ArchiveContentsWindow : WindowEx
{
    private readonly Grid root = new();
    private string? session;

    internal ArchiveContentsWindow()
    {
        Title = "ElmeNex X";
        Content = root;
        Width = 1000;
        Height = 700;
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "zgxlogo.ico"));
        // The page's session folder holds only this window's cache files.
        Closed += (_, _) =>
        {
            try { if (session is not null) Directory.Delete(session, true); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
        };
    }

    internal async Task OpenAsync(string[] arguments)
    {
        try
        {
            string path = ShellCommandRequest.Parse(arguments).Paths[0];
            ReleaseChannel.RequireArchiveSupport(path);
            StorageFile file = await StorageFile.GetFileFromPathAsync(path);
            Title = file.Name + " - ElmeNex X";
            session = FileUtils.CreateSessionFolder(out string pageGuid);
            TabViewItem tab = new()
            {
                Header = file.Name,
                IsClosable = false,
                Tag = file,
                DataContext = new TabEntry { tabArcName = file.Name, tabArcPath = file.Path, tabArcHint = file.Path }
            };
            CorePage page = new()
            {
                myTabItem = tab,
                PageGuid = pageGuid,
                CurrentSession = session,
                ActiveFile = file,
                ForceReadOnlyArchive = true
            };
            tab.Content = page;
            TabView tabs = new() { IsAddTabButtonVisible = false };
            tabs.TabItems.Add(tab);
            root.Children.Add(tabs);
            page.InitPage();
        }
        catch (Exception ex)
        {
            ApplicationLog.Write("Archive contents window failed", ex);
            for (int attempt = 0; root.XamlRoot is null && attempt < 300; attempt++)
                await Task.Delay(16);
            await new ContentDialog
            {
                XamlRoot = root.XamlRoot,
                Title = StringUtils.GetResString("commonError"),
                Content = ex.Message,
                CloseButtonText = StringUtils.GetResString("commonOkButton")
            }.ShowAsync();
            Close();
        }
    }
}
