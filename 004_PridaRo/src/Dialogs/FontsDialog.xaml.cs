/*
 * Holds one font result for data binding: its name, path, source label, the inputs for rendering a
 * preview, a preview bitmap and an icon. Assigning the preview bitmap raises change notices for
 * the image and for two visibility properties computed from it, so bound UI can switch between the
 * rendered preview and a fallback.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage.Pickers;
using Microsoft.UI.Dispatching;
using System.Runtime.InteropServices.ComTypes;
using WinRT;
using static System.Net.Mime.MediaTypeNames;
using DiscUtils.Iso9660;


using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Readers;
using CompressWriter = SharpCompress.Writers.WriterOptions;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PridaRo.Dialogs {
    // Classe per i risultati
    public class FontsEntry : INotifyPropertyChanged {
        /// <summary>
        /// These auto-properties raise no PropertyChanged, so values changed after binding do not
        /// refresh the UI.
        /// </summary>
        public string? fFontName { get; set; }
        public string? fFontPath { get; set; }
        public string? SourceLabel { get; set; }
        /// <summary>
        /// The internal preview inputs also raise no notifications.
        /// </summary>
        internal string? PreviewPath { get; set; }
        internal string? PreviewPassword { get; set; }
        internal Windows.UI.Color PreviewColor { get; set; }
        internal float PreviewScale { get; set; }
        WriteableBitmap? previewImage;
        SvgImageSource? icon;

        public WriteableBitmap? PreviewImage {  // text bitmap preview
            get { return previewImage; }
            // The two visibility properties have no storage of their own, so they must be
            // announced here too; otherwise bound Visibility would keep its old value.
            set {
                previewImage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviewImage)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviewVisibility)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PreviewFallbackVisibility)));
            }
        }

        public Microsoft.UI.Xaml.Visibility PreviewVisibility {
            // Exactly one of the two visibility properties is Visible at a time; a null image
            // shows the fallback.
            get { return previewImage != null ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed; }
        }

        public Microsoft.UI.Xaml.Visibility PreviewFallbackVisibility {
            get { return previewImage != null ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible; }
        }

        public SvgImageSource fIcon {
            // Created on first read; setting null makes the next read recreate this default SVG.
            get { return icon ?? (icon = new SvgImageSource(new Uri($"ms-appx:///Assets/svg/ttf.svg"))); }
            set { icon = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(fIcon))); }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }

}
