/*
 * Shows a percentage score with a colour band and a warning, plus decision and report texts, in a
 * content dialog. The caller sets score, msgDecision and msgReport before the dialog opens.
 * PopulateAlert copies them into the named text elements, either when the Opened event fires or
 * when TakeStandaloneContent detaches the filled-in tree.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace PridaRo.Dialogs;

public sealed partial class dlgZipBombAlert : ContentDialog
{
    public int score { get; set; }
    public string msgReport { get; set; }
    public string msgDecision { get; set; }

    public dlgZipBombAlert()
    {
        this.InitializeComponent();
    }

    private void DlgZipBombAlert_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
    {
        PopulateAlert();
    }

    /// <summary>
    /// Fills the texts and then clears Content, so the returned element has no parent and can be
    /// hosted elsewhere. The dialog is left empty afterwards.
    /// </summary>
    internal Microsoft.UI.Xaml.FrameworkElement TakeStandaloneContent()
    {
        PopulateAlert();
        var root = (Microsoft.UI.Xaml.FrameworkElement)Content;
        Content = null;
        return root;
    }

    private void PopulateAlert()
    {
        txtScore.Text = score.ToString() + "%";

        // The warning and the orange band both start at 40. For example, 55 shows "55%" in orange
        // with the warning visible, while 39 shows green with no warning.
        txtWarning.Visibility = score > 39 ? Visibility.Visible : Visibility.Collapsed;


        if (score >= 0 && score < 40)
        {
            txtScore.Foreground = new SolidColorBrush(Colors.Green);
        }
        else if (score >= 40 && score < 60)
        {
            txtScore.Foreground = new SolidColorBrush(Colors.Orange);
        }
        else if (score >= 60)
        {
            txtScore.Foreground = new SolidColorBrush(Colors.Red);
        }

        txtDecision.Text = msgDecision;
        txtReport.Text = msgReport;

    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        
    }

    private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {

    }
}
