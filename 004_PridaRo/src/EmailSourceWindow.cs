using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using PridaRo.Utils;
using WinUIEx;

namespace PridaRo;

/// <summary>
/// Shows the raw source of an e-mail message as read-only text, owned by the window that opened it.
/// </summary>
public sealed class EmailSourceWindow : WindowEx
{
    private readonly Window owner;

    public EmailSourceWindow(string rawSource, Window owner)
    {
        this.owner = owner;
        Title = "Message source";
        Width = 900;
        Height = 700;
        var text = new TextBox
        {
            Text = rawSource ?? string.Empty,
            IsReadOnly = true,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.NoWrap,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 13
        };
        ScrollViewer.SetHorizontalScrollBarVisibility(text, ScrollBarVisibility.Auto);
        ScrollViewer.SetVerticalScrollBarVisibility(text, ScrollBarVisibility.Auto);
        Content = new Grid { Padding = new Thickness(12), Children = { text } };
    }

    /// <summary>
    /// Shows the window above its owner (it stays in front of it, the owner stays usable).
    /// </summary>
    public void ActivateOwned()
    {
        ModalWindowUtils.AttachToOwner(this, owner);
        this.CenterOnScreen(Width, Height);
        Activate();
    }
}
