using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Diagnostics.CodeAnalysis;
using Windows.Foundation;
using Windows.Foundation.Collections;
using PridaRo.Utils;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PridaRo.Dialogs
{
    public sealed partial class chkDirectoryinUse : Window
    {
        /// <summary>
        /// Dialog window whose only action is the accept button, which just closes it.
        /// </summary>
        public chkDirectoryinUse()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closing is the whole response; nothing is returned to the opener.
        /// </summary>
        private void Accepting_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            
        }
    }
}
