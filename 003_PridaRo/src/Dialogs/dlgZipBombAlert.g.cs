using System.CodeDom.Compiler;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs;

/// <summary>
/// dlgZipBombAlert's side the XAML compiler would generate from dlgZipBombAlert.xaml.
/// </summary>
public sealed partial class dlgZipBombAlert : IComponentConnector
{
    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private TextBlock txtScore;
    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private TextBlock txtWarning;
    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private TextBlock txtDecision;
    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private TextBlock txtReport;

    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    private bool _contentLoaded;

    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent()
    {
        if (_contentLoaded)
            return;

        _contentLoaded = true;

        global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgZipBombAlert.xaml");
        global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
    }

    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public void Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                ContentDialog dialog = target.As<ContentDialog>();
                dialog.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                dialog.Opened += DlgZipBombAlert_Opened;
                break;
            case 2:
                this.txtScore = target.As<TextBlock>();
                break;
            case 3:
                this.txtWarning = target.As<TextBlock>();
                break;
            case 4:
                this.txtDecision = target.As<TextBlock>();
                break;
            case 5:
                this.txtReport = target.As<TextBlock>();
                break;
        }
        _contentLoaded = true;
    }

    [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
}
