using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgTestProgress : ContentDialog
{
    /// <summary>
    /// Only shows an indeterminate bar; it has no buttons, so the caller must hide it itself.
    /// </summary>
    public dlgTestProgress()
    {
        InitializeComponent();
    }
}
