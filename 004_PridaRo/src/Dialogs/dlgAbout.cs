using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

/// <summary>
/// The About dialog: the product, its version, and what the app keeps in its temporary folder.
/// </summary>
public sealed partial class dlgAbout : ContentDialog
{
    private readonly TextBlock cacheText = new() { TextWrapping = TextWrapping.Wrap, Opacity = 0.8 };

    public dlgAbout()
    {
        Title = ApplicationInfo.ProductName;
        CloseButtonText = "OK";
        DefaultButton = ContentDialogButton.Close;
        Content = new StackPanel
        {
            Spacing = 8,
            Children =
            {
                new TextBlock { Text = $"{ApplicationInfo.ProductName} {ApplicationInfo.VersionString}", TextWrapping = TextWrapping.Wrap },
                cacheText
            }
        };
    }

    /// <summary>
    /// Counts the files and bytes in the app's temporary folder and shows them.
    /// </summary>
    public async Task LoadCacheInformationAsync()
    {
        string folder = FileUtils.GetZGTempFolder();
        var (files, bytes) = await Task.Run(() =>
        {
            if (!Directory.Exists(folder))
                return (0, 0L);
            var all = new DirectoryInfo(folder).EnumerateFiles("*", SearchOption.AllDirectories).ToList();
            return (all.Count, all.Sum(file => file.Length));
        });
        cacheText.Text = $"{folder}{Environment.NewLine}{files} files, {FileUtils.FormatSize(bytes)}";
    }
}
