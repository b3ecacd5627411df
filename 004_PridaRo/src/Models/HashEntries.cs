/*
 * Holds one hash algorithm's name, hash text, QR image and Base64 form.
 */
using Microsoft.UI.Xaml.Media;

namespace PridaRo.Models
{
    public class HashEntries
    {
        public string AlgoName { get; set; }
        public string AlgoHash { get; set; }
        public ImageSource AlgoQr { get; set; }
        public string AlgoBase64 { get; set; }
    }
}
