/*
 * Links MainWindow elements that the markup does not wire up itself. Two teaching tips are
 * anchored to their target controls, and a close submenu item follows the enabled state of
 * btnClose.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using WinRT;
using WinRT.Interop;
using WinUIEx;

namespace PridaRo
{
    /// <summary>
    /// Fenêtre principale
    /// </summary>
    [WinRT.GeneratedBindableCustomProperty]
    public sealed partial class MainWindow : WindowEx
    {
        /// <summary>
        /// Reads the window's named fields, so it has to run after they are assigned.
        /// </summary>
        private void ConnectElementBindings(TeachingTip batteryStatusTip, TeachingTip addFilesTip, MenuFlyoutSubItem closeSubItem)
        {
            batteryStatusTip.Target = spBatteryStatus;
            addFilesTip.Target = btnAddFiles;
            // The binding is OneWay. The submenu item follows changes to btnClose.IsEnabled, but
            // changing the item does not change the button.
            closeSubItem.SetBinding(Control.IsEnabledProperty, new Binding
            {
                Source = btnClose,
                Path = new PropertyPath(nameof(Control.IsEnabled)),
                Mode = BindingMode.OneWay
            });
        }
    }
}
