/*
 * Shows a message dialog whose title, body and severity are set through properties and read only
 * when the dialog loads, so they need to be assigned before it is shown; loading picks an SVG icon
 * from the severity and copies the title and body into the text controls.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgMessage : ContentDialog
    {
        public string mTitle { get; set; }
        public string mMessage { get; set; }
        public int mSeverity { get; set; }

        public dlgMessage()
        {
            InitializeComponent();
        }

        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Use direct WinUI controls for convenience
            switch (mSeverity)
            {
                case 0:
                    dlgMessageIcon.Source = null;
                    break;

                case 1:
                    dlgMessageIcon.Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/info.svg"));
                    break;

                case 2:
                    dlgMessageIcon.Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/warning.svg"));
                    break;

                case 3:
                    dlgMessageIcon.Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/error.svg"));
                    break;

                default:
                    dlgMessageIcon.Source = null;
                    break;
            }

            dlgMessageTitle.Text = mTitle;
            dlgMessageBody.Text = mMessage;
        }
    }
}
