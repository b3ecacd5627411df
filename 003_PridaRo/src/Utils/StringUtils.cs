/*
 * Static string helpers for reversal, localized resource lookup with a fallback marker, clipboard
 * copy, and wildcard-to-regex conversion.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Windows.ApplicationModel.Resources;
using Windows.ApplicationModel.DataTransfer;

namespace PridaRo.Utils
{
    class StringUtils
    {

        public static string ReverseString(string myStr)
        {
            Char[] myCharArray = myStr.ToCharArray();
            // Reverses UTF-16 code units, so surrogate pairs and combining marks get split or
            // reordered.
            Array.Reverse(myCharArray);
            string reversed = new string(myCharArray);
            return reversed;
        }

        public static string GetResString(string id)
        {
            try
            {
                ResourceLoader resourceLoader = new ResourceLoader();
                return resourceLoader.GetString(id);
            }
            catch
            {
                // Any lookup failure returns a marker containing the id instead of throwing.
                return "### "+id+" string not found! ###";
            }
        }

        public static void CopyTextToClipboard(string inText)
        {
            var dataPackage = new DataPackage();
            dataPackage.RequestedOperation = DataPackageOperation.Copy;
            dataPackage.SetText(inText);
            Clipboard.SetContent(dataPackage);
        }

        public static string WildCardToRegular(string value)
        {
            // Escape turns ? and * into \? and \*, which become . and .*; for example "a*.txt"
            // becomes "^a.*\.txt$".
            return "^" + Regex.Escape(value).Replace("\\?", ".").Replace("\\*", ".*") + "$";
        }

    }
}
