/*
 * Alert dialog that shows a percentage score colored by band, a decision text and a report.
 * Through the second constructor it shows a titled message with the score hidden instead.
 * PopulateAlert fills the controls from the properties, either when the dialog opens or when
 * TakeStandaloneContent detaches the content for hosting outside the dialog.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgZipBombAlert : ContentDialog
{
    public int score { get; set; }
    public string msgReport { get; set; }
    public string msgDecision { get; set; }

    public dlgZipBombAlert()
    {
        InitializeComponent();
    }

    /// <summary>
    /// An alert with a title and texts instead of a scan score: the score line is hidden and
    /// showWarning alone decides whether the warning line shows.
    /// </summary>
    public dlgZipBombAlert(string title, string message, string detail, bool showWarning) : this()
    {
        Title = title;
        msgDecision = message;
        msgReport = detail;
        forcedWarning = showWarning;
    }

    /// <summary>
    /// Null when the dialog is built without texts. A value overrides the score-based warning
    /// visibility and hides the score.
    /// </summary>
    private bool? forcedWarning;

    private void DlgZipBombAlert_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
    {
        PopulateAlert();
    }

    internal FrameworkElement TakeStandaloneContent()
    {
        PopulateAlert();
        var content = (FrameworkElement)Content;
        // Detaching is needed because a XAML element can have only one parent.
        Content = null;
        return content;
    }

    private void PopulateAlert()
    {
        txtScore.Text = score.ToString() + "%";

        // The warning shows from 40 up, matching the orange and red bands: 45 is orange with the
        // warning, and 39 is green without it. A negative score leaves the default color.
        if (score > 39)
            txtWarning.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        else
            txtWarning.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;

        if (score >= 0 && score < 40)
        {
            txtScore.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Green);
        }
        else if (score >= 40 && score < 60)
        {
            txtScore.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Orange);
        }
        else if (score >= 60)
        {
            txtScore.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Red);
        }

        txtDecision.Text = msgDecision;
        txtReport.Text = msgReport;

        if (forcedWarning is bool showWarning)
        {
            txtScore.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
            txtWarning.Visibility = showWarning ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
        }
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {

    }

    private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {

    }
}
