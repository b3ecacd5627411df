/*
 * Defines a log entry type that carries one settable text description.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Org.BouncyCastle.Asn1;
using Windows.Foundation;
using Windows.Foundation.Collections;
using MimeTypes;

namespace PridaRo.Dialogs
{
    public class LogEntry
    {
        /// <summary>
        /// It has no initializer, so it stays null until a caller assigns it.
        /// </summary>
        public string mDescription { get; set; }
    }



}
