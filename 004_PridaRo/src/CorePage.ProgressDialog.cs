/*
 * Adds to the page a helper that builds a new dlgExtrProgress and waits for its ShowAsync call; of
 * the many imports, this part uses only that dialog type and Task.
 */
using SevenZip;

using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Udf;

using SevenZip;

using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Windows.Foundation;
using Windows.Storage;
using System.IO.Compression;
using System.Text.Json;
using Microsoft.UI.Xaml.Media;
using System.IO;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Models;
using PridaRo.Utils;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Xaml.Controls;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Data.Xml;
using Windows.UI.Notifications;
using Windows.UI.Notifications;
using Windows.Security.DataProtection;
using Windows.Security.Cryptography;
using System.Runtime.InteropServices.WindowsRuntime;
using Vanara.PInvoke;

using Vanara.Extensions;
using IoPath = System.IO.Path;
using Vanara.PInvoke;

using Vanara.Windows.Shell;
using Windows.Storage.Pickers;
using Windows.Graphics.Imaging;
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI;

using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.Data.Sqlite;
using System.Net.Http;


using Microsoft.Win32;
using Microsoft.UI.Text;
using System.IO.Compression;


using System.Drawing.Imaging;
using Windows.Storage.Streams;
using SharpCompress.Common;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Markup;
using Visibility = Microsoft.UI.Xaml.Visibility;

using CommunityToolkit.WinUI.Controls;

using Microsoft.Deployment.Compression.Cab;








namespace PridaRo
{
    public sealed partial class CorePage : Page, IComponentConnector
    {
        /// <summary>
        /// The returned Task completes only after the dialog's ShowAsync finishes, so callers that
        /// await it resume once the dialog is done, while callers that don't await it continue at
        /// once.
        /// </summary>
        private async Task ShowAsyncDialog()
        {
            // A new instance is made on every call, so nothing carries over from an earlier
            // showing.
            dlgExtrProgress dialog = new();

           // Any exception from ShowAsync passes to whoever awaits this method.
           await dialog.ShowAsync();
        }

    }
}
