using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgRestoreDb : ContentDialog
{
    /// <summary>
    /// Selects which title and body pair ContentDialog_Loaded shows: 0 to 3 each pick a pair, and
    /// any other value leaves both text blocks empty.
    /// </summary>
    public int mRestoreMode;
    public dlgRestoreDb()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The text is set on Loaded rather than in the constructor, so mRestoreMode must be assigned
    /// after construction and before the dialog is shown.
    /// </summary>
    private void ContentDialog_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        switch (mRestoreMode)
        {
            case 0: dlgRestoreDbTitle.Text = StringUtils.GetResString("localizedMessageC664A578F0DE"); dlgRestoreDbBody.Text = StringUtils.GetResString("localizedMessage13457C65027D");  break;
            case 1: dlgRestoreDbTitle.Text = StringUtils.GetResString("dlgRestoreMruExtrPathTitle"); dlgRestoreDbBody.Text = StringUtils.GetResString("dlgRestoreMruExtrPathMessage"); break;
            case 2: dlgRestoreDbTitle.Text = StringUtils.GetResString("dlgRestoreHistoryDbCannotEditTitle"); dlgRestoreDbBody.Text = StringUtils.GetResString("dlgRestoreHistoryDbCannotEditMessage"); break;
            case 3: dlgRestoreDbTitle.Text = StringUtils.GetResString("dlgRestoreHistoryDbTitle"); dlgRestoreDbBody.Text = StringUtils.GetResString("dlgRestoreHistoryDbMessage"); break;
            default: break;
        }
    }
}
