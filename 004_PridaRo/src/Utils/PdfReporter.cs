/*
 * Writes text reports: AddText draws each line at x 40, moves down by font size plus spacing, and
 * starts a new page at y 40 once a line would pass 802. indent pads the text with spaces rather
 * than moving x. SaveTo creates the target folder before saving.
 */
using System.IO;

namespace PridaRo.Utils
{
    internal sealed class PdfReporter
    {
        private readonly SimplePdfDocument _document = new(595.28f, 841.89f);
        private int _page;
        private float _yPos = 40f;

        public PdfReporter() => _page = _document.AddPage();

        public void AddText(string text, float fontSize = 10, bool bold = false, float spacing = 4, int indent = 0)
        {
            if (_yPos + fontSize > 802f)
            {
                _page = _document.AddPage();
                _yPos = 40f;
            }
            _document.DrawText(_page, new string(' ', indent) + text, 40f, _yPos, fontSize, bold, 0, 0, 0);
            _yPos += fontSize + spacing;
        }

        public void SaveTo(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath))!);
            _document.Save(filePath);
        }

        public void Dispose()
        {
        }
    }
}
