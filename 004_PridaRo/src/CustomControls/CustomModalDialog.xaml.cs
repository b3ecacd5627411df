/*
 * Overlay control that closes by removing itself from its parent, which must be a Grid.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PridaRo.CustomControls;

public sealed partial class CustomModalDialog : UserControl
{
    public CustomModalDialog()
    {
        InitializeComponent();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        ((Grid)this.Parent).Children.Remove(this);
    }
}
