using Microsoft.UI.Xaml.Media;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// An icon or image loaded for a file or folder, ready to show in an Image element.
    /// </summary>
    public class ImageFile
    {
        public ImageFile(ImageSource source) => Source = source;

        public ImageSource Source { get; }
    }
}
