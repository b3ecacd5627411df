using Windows.ApplicationModel.DataTransfer;

namespace TALMEVIO.Services
{
    /// <summary>
    /// Small helpers of the views (MainWindowView.cs names this class as U).
    /// </summary>
    public static class Utils
    {
        /// <summary>Puts the text on the clipboard.</summary>
        public static void CopyToClipboard(string text)
        {
            var package = new DataPackage();
            package.SetText(text);
            Clipboard.SetContent(package);
        }
    }
}
