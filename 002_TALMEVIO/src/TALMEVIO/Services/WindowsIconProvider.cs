using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Media.Imaging;
using TALMEVIO.ViewModels;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace TALMEVIO.Services
{
    /// <summary>
    /// Loads the icons of files and folders the way <see cref="Configs"/> says: Win32 shell icons
    /// (IfUsesWin32APIToGetIcon) or WinRT thumbnails, and at most IconParallelLoadingCount at once
    /// while IfLimitIconLoadingConcurrency is on. Called on the UI thread, it returns there, where the
    /// image is made.
    /// </summary>
    public sealed class WindowsIconProvider : IIconProvider
    {
        private readonly Configs _configs;
        private readonly object _gate = new();
        private SemaphoreSlim? _limiter;
        private int _limiterCount;

        public WindowsIconProvider(Configs configs) => _configs = configs;

        public Task<ImageFile?> LoadIconAsync(IFileOrFolder fileOrFolder) =>
            RunLimitedAsync(() => _configs.IfUsesWin32APIToGetIcon ? LoadShellIconAsync(fileOrFolder.FullPath) : LoadThumbnailAsync(fileOrFolder));

        /// <summary>Runs one load, waiting for a free slot while the limit is on.</summary>
        internal async Task<T> RunLimitedAsync<T>(Func<Task<T>> load)
        {
            if (!_configs.IfLimitIconLoadingConcurrency)
                return await load();
            var limiter = Limiter();
            await limiter.WaitAsync();
            try
            {
                return await load();
            }
            finally
            {
                limiter.Release();
            }
        }

        // A changed count in the settings takes effect for the loads that start after it.
        private SemaphoreSlim Limiter()
        {
            lock (_gate)
            {
                if (_limiter == null || _limiterCount != _configs.IconParallelLoadingCount)
                {
                    _limiterCount = _configs.IconParallelLoadingCount;
                    _limiter = new SemaphoreSlim(Math.Max(1, _limiterCount));
                }
                return _limiter;
            }
        }

        private static async Task<ImageFile?> LoadThumbnailAsync(IFileOrFolder fileOrFolder)
        {
            IStorageItemProperties item = fileOrFolder.IsFolder
                ? await StorageFolder.GetFolderFromPathAsync(fileOrFolder.FullPath)
                : await StorageFile.GetFileFromPathAsync(fileOrFolder.FullPath);
            using var thumbnail = await item.GetThumbnailAsync(ThumbnailMode.SingleItem, 32);
            if (thumbnail == null)
                return null;
            var image = new BitmapImage();
            await image.SetSourceAsync(thumbnail);
            return new ImageFile(image);
        }

        private static async Task<ImageFile?> LoadShellIconAsync(string path)
        {
            var png = await Task.Run(() => ShellIconPng(path));
            if (png == null)
                return null;
            var image = new BitmapImage();
            using var stream = new MemoryStream(png);
            await image.SetSourceAsync(stream.AsRandomAccessStream());
            return new ImageFile(image);
        }

        private static byte[]? ShellIconPng(string path)
        {
            var info = new SHFILEINFO();
            if (SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf<SHFILEINFO>(), SHGFI_ICON | SHGFI_LARGEICON) == IntPtr.Zero || info.hIcon == IntPtr.Zero)
                return null;
            try
            {
                using var icon = System.Drawing.Icon.FromHandle(info.hIcon);
                using var bitmap = icon.ToBitmap();
                using var png = new MemoryStream();
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                return png.ToArray();
            }
            finally
            {
                DestroyIcon(info.hIcon);
            }
        }

        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }
}
