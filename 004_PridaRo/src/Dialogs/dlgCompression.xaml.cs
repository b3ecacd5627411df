/*
 * Holds the state of a WinUIEx window for compression options: a task for awaiting a modal result,
 * size and count limits for CAB and SQX archives, lists of storage files, folders and path
 * strings, running archive totals, and several flags, plus an import of the Win32 EnableWindow
 * call.
 */
using System.Collections.ObjectModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using PridaRo.Dialogs;
using Windows.Storage;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using Windows.Storage.Pickers;
using Windows.Storage.Provider;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Core;
using WinUIEx;
using DiscUtils.Iso9660;
using System.Threading.Tasks;
using Windows.UI.Text;
using Microsoft.UI.Text;
using Path = System.IO.Path;
using SharpCompress.Compressors.Xz;
using System.Collections.Generic;
using Windows.Security.Credentials;
using Windows.System;
using Windows.UI.Popups;
using PdfSharp.Drawing.Layout;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Automation;
using WinUI = Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Windows.Graphics.Display;
using Windows.Globalization.NumberFormatting;
using Windows.ApplicationModel.Activation;
using Microsoft.UI.Xaml.Hosting;
using Windows.Media.Audio;
using System.Text.Json;
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml.Documents;
using Windows.Security.Cryptography.DataProtection;
using Windows.Security.Cryptography;
using Microsoft.Web.WebView2.Core;
using Windows.UI;
using SharpCompress.Common;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using System.Diagnostics.Eventing.Reader;
using ICSharpCode.SharpZipLib.GZip;
using CommunityToolkit.WinUI.Helpers;
using System.Buffers;  
using System.Runtime.InteropServices;  
using Windows.Storage.AccessCache;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WindowEx
    {
        /// <summary>
        /// Code elsewhere can await this source's Task for a bool result; the result can be set
        /// only once, and a second SetResult throws.
        /// </summary>
        private TaskCompletionSource<bool> modalCompletionSource;
        private bool isInitialized = false;

        private const string CompressionWindowBaseTitle = "Compression Options";
        /// <summary>
        /// Equals int.MaxValue, 2^31 - 1 bytes.
        /// </summary>
        private const long CabMaxSupportedFileSize = 2147483647L;
        private const int CabMaxSupportedFileCount = 64000;
        /// <summary>
        /// Casting the positive long.MaxValue to ulong keeps its value, 9223372036854775807.
        /// </summary>
        private const ulong SqxMaxSupportedFileSize = (ulong)long.MaxValue;
        /// <summary>
        /// uint.MaxValue, 4294967295, widened to ulong.
        /// </summary>
        private const ulong SqxMaxSupportedFileCount = uint.MaxValue;
        /// <summary>
        /// The UL suffixes keep the arithmetic in ulong: 131072 + 2048 = 133120 bytes.
        /// </summary>
        private const ulong SqxMinVolumeSize = 128UL * 1024UL + 2UL * 1024UL;
        private const ulong SqxMaxVolumeCount = 999UL;
        public ObservableCollection<CompressionEntry> EntryList;
        public ulong TotalArcSize;
        public int TotalArcFiles;
        public int TotalArcFolders;
        
        public List<StorageFile> files;
        public List<StorageFolder> folders;
        public List<string> filePaths;
        public List<string> folderPaths;
        public string zipReadmePath;
        public StorageFile ZgSignJsonFile;
        public bool UsePassword;
        bool isCtrlKeyPressed = false;
        /// <summary>
        /// Zero until a date is stored as ticks.
        /// </summary>
        public long DateTicks = 0;
        public bool UserPicModified;
        public ObservableCollection<MyDict> mDictionaries;
        public string[] sSuffixes;
        public string[] pSuffixes;
        public long mCurrentDictSize;
        public long mCurrentWordSize;
        public long mCurrentCpuThreads;
        private bool isCheckingUpxEntries;
        /// <summary>
        /// Counter that starts at zero.
        /// </summary>
        private int pendingFolderEnumerations = 0;        
        private bool isProceeding = false;
        private bool isClosed = false;
                
        /// <summary>
        /// The Win32 call turns mouse and keyboard input to the window with handle hWnd on or off;
        /// it returns true if the window was disabled before the call.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool EnableWindow(IntPtr hWnd, bool bEnable);


    }
}
