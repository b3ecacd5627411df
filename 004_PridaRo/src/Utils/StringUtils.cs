/*
 * Small string helpers: reverse a string, load a localized resource string with a visible marker
 * when loading fails, put text on the clipboard, and turn a wildcard pattern into an anchored
 * regular expression.
 */
using Microsoft.Windows.ApplicationModel.Resources;
using System;
using System.Text.RegularExpressions;
using Windows.ApplicationModel.DataTransfer;

namespace PridaRo.Utils
{
    internal class StringUtils
    {
        /// <summary>
        /// Reverses UTF-16 code units one by one.
        /// </summary>
        public static string ReverseString(string myStr)
        {
            char[] myChars = myStr.ToCharArray();
            Array.Reverse(myChars);
            return new string(myChars);
        }

        public static string GetResString(string id)
        {
            try
            {
                var loader = new ResourceLoader();
                return loader.GetString(id);

            }
            catch
            {
                return "### " + id + " string not found! ###";
            }
        }

        public static void CopyTextToClipboard(string inText)
        {
            DataPackage dataPackage = new DataPackage
            {
                RequestedOperation = DataPackageOperation.Copy
            };
            dataPackage.SetText(inText);
            Clipboard.SetContent(dataPackage);
        }

        public static string WildCardToRegular(string value)
        {
            // For example "*.txt": Regex.Escape gives "\*\.txt", which becomes "^.*\.txt$", and
            // each ? matches exactly one character.
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }
    }
}
