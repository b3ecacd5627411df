using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using PridaRo.Utils;
using WinUIEx;

namespace PridaRo;

/// <summary>
/// Shows a text file taken out of an archive, read-only, in a window owned by the archive's window.
/// </summary>
public sealed class TextPreview : WindowEx
{
    private readonly Window owner;
    private bool shown;
    private readonly TextBox text = new()
    {
        IsReadOnly = true,
        AcceptsReturn = true,
        TextWrapping = TextWrapping.NoWrap,
        FontFamily = new FontFamily("Consolas"),
        FontSize = 13
    };

    public TextPreview(Window owner)
    {
        this.owner = owner;
        Width = 1000;
        Height = 720;
        ScrollViewer.SetHorizontalScrollBarVisibility(text, ScrollBarVisibility.Auto);
        ScrollViewer.SetVerticalScrollBarVisibility(text, ScrollBarVisibility.Auto);
        Content = new Grid { Padding = new Thickness(12), Children = { text } };
    }

    /// <summary>
    /// Shows the file's text (its encoding taken from a byte order mark, else UTF-8) under <paramref name="displayName"/>.
    /// </summary>
    public async Task LoadFileAsync(string path, string displayName)
    {
        Title = displayName;
        text.Text = await File.ReadAllTextAsync(path);
    }

    /// <summary>
    /// Shows the window above its owner; a second call only brings it to the front.
    /// </summary>
    public void ActivateOwned()
    {
        if (!shown)
        {
            ModalWindowUtils.AttachToOwner(this, owner);
            this.CenterOnScreen(Width, Height);
            shown = true;
        }
        Activate();
    }
}
