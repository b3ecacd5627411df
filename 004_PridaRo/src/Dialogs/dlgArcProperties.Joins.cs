using System.Globalization;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace PridaRo.Dialogs
{
    // Members the other pieces of the properties dialog call and that stood nowhere.
    public partial class dlgArcProperties
    {
        private readonly DispatcherTimer dlgCountTimer = new();
        private Timer updateTimer;

        /// <summary>
        /// Shows the dialog's pages again for the archive at its new path (after a rename).
        /// </summary>
        public async Task UpdateDialogContentAsync(string newPath)
        {
            ActiveFile = await StorageFile.GetFileFromPathAsync(newPath);
            aDisplayFilePath = newPath;
            aDisplayName = Path.GetFileName(newPath);
            ContentDialog_Opened(this, null);
        }

        private static string DecimalSeparator() => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        private static Task CreateTextFile(string path, string text) => File.WriteAllTextAsync(path, text);

        /// <summary>
        /// True when the app runs packaged (then the pickers find their window themselves).
        /// </summary>
        private static bool HasPackageIdentity
        {
            get
            {
                try
                {
                    return Windows.ApplicationModel.Package.Current != null;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// An unpackaged picker needs the window it belongs to: the one that shows this dialog.
        /// </summary>
        private void SetSaveFilePickerOwner(FileSavePicker picker)
        {
            nint hwnd = Microsoft.UI.Win32Interop.GetWindowFromWindowId(XamlRoot.ContentIslandEnvironment.AppWindowId);
            WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);
        }

        // Free space and capacity of a drive, as the shell reports them (as FileUtils.GetDiskFreeSpace reads them).
        private static async Task<long> GetFreeSpace(string drive) => await GetDriveProperty(drive, "System.FreeSpace");

        private static async Task<long> GetCapacity(string drive) => await GetDriveProperty(drive, "System.Capacity");

        private static async Task<long> GetDriveProperty(string drive, string property)
        {
            StorageFolder folder = await StorageFolder.GetFolderFromPathAsync(drive);
            var values = await folder.Properties.RetrievePropertiesAsync(new[] { property });
            return (long)(ulong)values[property];
        }
    }
}
