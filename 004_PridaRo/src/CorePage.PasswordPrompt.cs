/*
 * Gets the password needed to read a zip entry. A password is asked for only when the active
 * archive needs one and none is cached. An entered password is kept in szpsw, so later calls for
 * the same page reuse it without prompting. A false result means only that the user cancelled the
 * prompt.
 */
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Web.WebView2.Core;
using System;
using System.Security;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using Microsoft.UI.Xaml.Markup;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.Globalization.NumberFormatting;
using Windows.ApplicationModel;
using Vanara.PInvoke;
using WinRT.Interop;
using static System.Net.Mime.MediaTypeNames;
using static PridaRo.MainWindow;
using static PridaRo.CorePage;
using static PridaRo.Dialogs.dlgWait;
using static PridaRo.Utils.FileUtils;
using static PridaRo.Utils.StringUtils;
using Color = Windows.UI.Color;
using Thickness = Microsoft.UI.Xaml.Thickness;
using Page = Microsoft.UI.Xaml.Controls.Page;
using TextBox = Microsoft.UI.Xaml.Controls.TextBox;
using WindowsClipboard = Windows.ApplicationModel.DataTransfer.Clipboard;
using Microsoft.UI.Text;

namespace PridaRo
{
    partial class CorePage : Page
    {        
        /// <summary>
        /// Checks if the archive requires a password and, if so, prompts the user for one.
        /// </summary>
        private async Task<bool> EnsurePasswordAcquired(ZipFile zip, string entryPath)
        {
            // The need for a password is tested on ActiveFile.Path, not on zip, so the answer
            // always concerns the active archive.
            if (!DoesZipNeedPassword(ActiveFile.Path))
                return true;

            // A cached password is applied without being checked here. If it is wrong, the failure
            // shows up only when the entry is read.
            if (!string.IsNullOrEmpty(szpsw))
            {
                zip.Password = szpsw;
                return true;
            }

            var dlg = new dlgAskPassword();
            dlg.XamlRoot = this.Content.XamlRoot;
            // FirstTry is always true here, because this method never prompts again.
            dlg.FirstTry = true;
            dlg.aFile = entryPath;
            var pwResult = await dlg.ShowAsync();

            // Cancellation is read from dCancel rather than from the dialog result.
            if (dlg.dCancel)
                return false;

            // If the user confirms an empty password, it is stored, but the IsNullOrEmpty check
            // above ignores it, so the next call prompts again.
            szpsw = dlg.dPassword;
            zip.Password = szpsw;
            return true;
        }
    }
}
