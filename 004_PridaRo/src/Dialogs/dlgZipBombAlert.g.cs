// What the XAML compiler would generate for dlgZipBombAlert.xaml (it cannot run on Linux):
// the named elements, InitializeComponent and Connect, in the first commit's own convention.
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs;

public sealed partial class dlgZipBombAlert : IComponentConnector
{
    private Microsoft.UI.Xaml.Controls.TextBlock txtScore;
    private Microsoft.UI.Xaml.Controls.TextBlock txtWarning;
    private Microsoft.UI.Xaml.Controls.TextBlock txtDecision;
    private Microsoft.UI.Xaml.Controls.TextBlock txtReport;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded)
            return;
        _contentLoaded = true;
        global::Microsoft.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Dialogs/dlgZipBombAlert.xaml"),
            global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
    }

    public void Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                var dialog = target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>();
                dialog.Opened += DlgZipBombAlert_Opened;
                dialog.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                break;
            case 2:
                txtScore = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                break;
            case 3:
                txtWarning = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                break;
            case 4:
                txtDecision = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                break;
            case 5:
                txtReport = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                break;
        }
        _contentLoaded = true;
    }

    public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
}
