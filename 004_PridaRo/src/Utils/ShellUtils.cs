/*
 * Produces shell icons for files and folders and returns them as System.Drawing Icons, WinUI
 * BitmapImages or encoded image streams. Every public getter starts with SHGetFileInfo. The
 * SHGFI_ICON variants take the icon handle straight from the filled struct. The SHGFI_SYSICONINDEX
 * variants take only an index and then fetch the icon from a system image list of a chosen size
 * through the IImageList COM interface. Most getters render the Icon to a bitmap, encode it into a
 * MemoryStream and free the native handle with DestroyIcon, while the two Icon-returning getters
 * leave that handle with the caller; no state is kept between calls.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using Vanara.PInvoke;
using Windows.Storage.Streams;

namespace PridaRo.Utils;

internal class ShellUtils
{
    /// <summary>
    /// Value 0x80 is FILE_ATTRIBUTE_NORMAL, passed as dwFileAttributes by the index-based file
    /// getters so that, with SHGFI_USEFILEATTRIBUTES, the shell treats the name as an ordinary file
    /// instead of reading attributes from disk.
    /// </summary>
    private const int SHGFI_FILE_ATTRIBUTE_NORMAL = 128;

    internal const int SHGFI_USEFILEATTRIBUTES = 16;

    internal const int SHGFI_TYPENAME = 1024;

    private const int SHGFI_ICON = 256;

    private const int SHGFI_SMALLICON = 1;

    private const int SHGFI_LARGEICON = 0;

    /// <summary>
    /// Selectors for SHGetImageList: 4 picks the jumbo list (256x256) and 2 the extra-large list
    /// (48x48). An index from SHGetFileInfo is valid in every system list, so the same index can be
    /// read from whichever size is wanted.
    /// </summary>
    private const int SHIL_JUMBO = 4;

    private const int SHIL_EXTRALARGE = 2;

    /// <summary>
    /// Calls go through vtable slots, so every IImageList method must be declared in native order,
    /// used or not; removing or reordering a member would send calls to the wrong native method.
    /// PreserveSig returns each HRESULT as an int instead of throwing.
    /// </summary>
    [ComImport]
    [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IImageList
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Add(nint hbmImage, nint hbmMask, ref int pi);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReplaceIcon(int i, nint hicon, ref int pi);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetOverlayImage(int iImage, int iOverlay);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Replace(int i, nint hbmImage, nint hbmMask);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddMasked(nint hbmImage, int crMask, ref int pi);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Draw(ref ComCtl32.IMAGELISTDRAWPARAMS pimldp);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Remove(int i);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetIcon(int i, int flags, ref nint picon);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetImageInfo(int i, ref ComCtl32.IMAGEINFO pImageInfo);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Copy(int iDst, IImageList punkSrc, int iSrc, int uFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Merge(int i1, IImageList punk2, int i2, int dx, int dy, ref Guid riid, ref nint ppv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Clone(ref Guid riid, ref nint ppv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetImageRect(int i, ref RECT prc);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetIconSize(ref int cx, ref int cy);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetIconSize(int cx, int cy);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetImageCount(ref int pi);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetImageCount(int uNewCount);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetBkColor(int clrBk, ref int pclr);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetBkColor(ref int pclr);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BeginDrag(int iTrack, int dxHotspot, int dyHotspot);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EndDrag();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int DragEnter(nint hwndLock, int x, int y);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int DragLeave(nint hwndLock);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int DragMove(int x, int y);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetDragCursorImage(ref IImageList punk, int iDrag, int dxHotspot, int dyHotspot);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int DragShowNolock(int fShow);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDragImage(ref POINT ppt, ref POINT pptHotspot, ref Guid riid, ref nint ppv);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetItemFlags(int i, ref int dwFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetOverlayImage(int iOverlay, ref int piIndex);
    }

    /// <summary>
    /// Layout mirrors the native SHFILEINFO; the fixed 260- and 80-character buffers decide the
    /// size that callers pass via Marshal.SizeOf, so changing them changes how much the shell is
    /// told it may write.
    /// </summary>
    internal struct SHFILEINFO
    {
        public nint hIcon;

        public int iIcon;

        public uint dwAttributes;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// Couples an Icon with the native handle that must later go to DestroyIcon, since an Icon made
    /// by Icon.FromHandle does not free its handle.
    /// </summary>
    public struct pair
    {
        public Icon icon { get; set; }

        public nint iconHandleToDestroy { get; set; }
    }
    
    /// <summary>
    /// Imported from shell32 by ordinal 727; returns the system image list of the requested size,
    /// and callers pass the interface GUID so the object matches the IImageList declaration above.
    /// </summary>
    [DllImport("shell32.dll", EntryPoint = "#727")]
    private static extern int SHGetImageList(int iImageList, ref Guid riid, out IImageList ppv);

    /// <summary>
    /// Three overloads of one export: this one returns the pointer-sized result the icon getters
    /// test against zero, the int overloads fill the struct by ref, and the last takes the path as
    /// a raw pointer.
    /// </summary>
    [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
    internal static extern nint SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

    [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
    public static extern int SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

    [DllImport("Shell32.dll", EntryPoint = "SHGetFileInfo")]
    public static extern int SHGetFileInfo(nint pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

    [DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderLocation", SetLastError=true)]
    private static extern int SHGetSpecialFolderLocation(nint hwndOwner, int nFolder, ref nint ppidl);

    [DllImport("user32", EntryPoint = "DestroyIcon")]
    public static extern int DestroyIcon(nint hIcon);

    public static int DestroyIcon2(nint hIcon)
    {
        return ShellUtils.DestroyIcon(hIcon);
    }
    
    /// <summary>
    /// Parses the CurrentBuild string under HKLM and treats builds of 22000 and above as Windows
    /// 11, so "22631" gives true and "19045" false. A missing key throws NullReferenceException and
    /// a non-numeric value FormatException, since neither is caught.
    /// </summary>
    public static bool IsWindows11()
    {
        return int.Parse((string)Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion").GetValue("CurrentBuild")) >= 22000;
    }

    /// <summary>
    /// Encodes the icon as PNG and loads it into a WinUI BitmapImage.
    /// </summary>
    private static BitmapSource? Icon2BitmapSource(Icon myIcon)
    {
        System.IO.MemoryStream myMemStream = new System.IO.MemoryStream();

        myIcon.ToBitmap().Save(myMemStream, System.Drawing.Imaging.ImageFormat.Png);
        // Save leaves the position at the end of the data; rewinding lets SetSource read the image
        // from its first byte.
        myMemStream.Position = 0;

        Microsoft.UI.Xaml.Media.Imaging.BitmapImage image = new();

        image.SetSource(myMemStream.AsRandomAccessStream());

        return image;
    }

    /// <summary>
    /// Returns an Icon wrapping the handle SHGetFileInfo created, or the stock application icon
    /// when the call returns zero. The handle is not destroyed here, so the caller must pass it to
    /// DestroyIcon when done.
    /// </summary>
    public static Icon GetFileIconForMru(string FileName, bool small = true, bool checkDisk = false, bool addOverlay = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)
            Path.ChangeExtension(FileName, ".dummy");
        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_SMALLICON = 0x1;
        const uint SHGFI_OVERLAYINDEX = 0x8000;
        // The condition tests a nonzero constant, so SHGFI_ICONSIZE is always 1; with small true
        // and checkDisk false the flags become 0x100 | 0x1 | 0x10 = 0x111.
        uint SHGFI_ICONSIZE = SHGFI_SMALLICON != 0 ? SHGFI_SMALLICON : 0;

        uint uFlags;
        if (small)
            uFlags = SHGFI_ICON | SHGFI_ICONSIZE;
        else
            uFlags = SHGFI_ICON;
        // Without checkDisk the shell answers from the name and the given attributes only, so the
        // file need not exist and the disk is not read.
        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        if (addOverlay)
            uFlags |= SHGFI_OVERLAYINDEX;

        var fileAttr = 0;

        var ret = SHGetFileInfo(FileName, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret.ToInt32() == 0)
            return SystemIcons.Application;

        return Icon.FromHandle(shfi.hIcon);
    }

    /// <summary>
    /// Gets the file's index in the system image list, then pulls that entry from list 1, the
    /// small-icon list. The returned Icon wraps a new handle from GetIcon, which the caller must
    /// destroy.
    /// </summary>
    public static Icon GetFileIconForMenu(string FileName, bool checkDisk = false)
    {

        // A name without extension such as "README" becomes "README.dummy", so with
        // SHGFI_USEFILEATTRIBUTES the shell picks the icon for that extension rather than needing
        // the file.
        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        var fileAttr = SHGFI_FILE_ATTRIBUTE_NORMAL;

        // With SHGFI_SYSICONINDEX the result is the system image list handle rather than a success
        // flag, but zero still means failure; on success shfi.iIcon holds the index used below.
        var ret = SHGetFileInfo(FileName, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret == nint.Zero)
            return SystemIcons.Application;

        var iIconType = shfi.iIcon;
        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList? iml;
        SHGetImageList(1, ref iidImageList, out iml);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        // Flag 1 is ILD_TRANSPARENT, so the icon keeps a transparent background; hIcon receives a
        // newly created icon handle.
        iml.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        return Icon.FromHandle(hIcon);
    }

    /// <summary>
    /// Same index lookup as GetFileIconForMenu, but the icon is encoded as TIFF into a BitmapImage
    /// and both the Icon and its native handle are released before returning; null comes back when
    /// SHGetFileInfo fails.
    /// </summary>
    public static BitmapImage GetFileIconSmall(string FileName, bool checkDisk = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        var fileAttr = SHGFI_FILE_ATTRIBUTE_NORMAL;

        var ret = SHGetFileInfo(FileName, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret == nint.Zero)
            return null;
        var iIconType = shfi.iIcon;

        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList? iml;
        SHGetImageList(1, ref iidImageList, out iml);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        iml.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        Icon icon = Icon.FromHandle(hIcon);
        using (var iconStream = new MemoryStream())
        {
            // The MemoryStream is disposed when the using block ends, after SetSource has been
            // handed it.
            icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
            iconStream.Position = 0;

            var image = new BitmapImage();

            image.SetSource(iconStream.AsRandomAccessStream());

            // Disposing an Icon made by FromHandle leaves the native icon alive, which is why
            // DestroyIcon follows.
            icon.Dispose();

            DestroyIcon(hIcon);

            return image;
        }
    }

    /// <summary>
    /// Takes the icon handle straight from SHGetFileInfo with SHGFI_ICON, large by default or small
    /// when small is true, converts it to a TIFF-backed BitmapImage and destroys the handle;
    /// returns null when the shell call yields zero.
    /// </summary>
    public static BitmapImage GetFileIconNormal(string FileName, bool small = false, bool checkDisk = false, bool addOverlay = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_OVERLAYINDEX = 0x8000;
        const uint SHGFI_ICON = 0x100;
        int SHGFI_SMALLICON = 0x1;
        uint SHGFI_ICONSIZE = (uint)(SHGFI_SMALLICON != 0 ? SHGFI_SMALLICON : 0);

        uint uFlags;
        if (small)
            uFlags = SHGFI_ICON | SHGFI_ICONSIZE;
        else
            uFlags = SHGFI_ICON;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;
        if (addOverlay)
            uFlags |= SHGFI_OVERLAYINDEX;

        nint ret = ShellUtils.SHGetFileInfo(FileName, 0, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);

        if (ret.ToInt32() == 0)
            return null;

        Icon icon = null;
        try
        {
            icon = Icon.FromHandle(shfi.hIcon);
        }
        catch (Exception ex)
        {

        }
        using (var iconStream = new MemoryStream())
        {

            icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
            iconStream.Position = 0;

            var image = new BitmapImage();

            image.SetSource(iconStream.AsRandomAccessStream());

            // icon.Handle is the same handle the shell put in shfi.hIcon, since FromHandle only
            // wraps it, so this frees the shell's allocation.
            DestroyIcon(icon.Handle);

            return image;
        }
    }

    /// <summary>
    /// Same lookup as GetFileIconNormal but returns the TIFF-encoded MemoryStream itself, rewound
    /// to position 0; the caller owns the stream and must dispose it, and gets null when the shell
    /// call fails.
    /// </summary>
    public static System.IO.Stream GetFileIconNormalStream(string FileName, bool small = false, bool checkDisk = false, bool addOverlay = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_OVERLAYINDEX = 0x8000;
        const uint SHGFI_ICON = 0x100;
        int SHGFI_SMALLICON = 0x1;
        uint SHGFI_ICONSIZE = (uint)(SHGFI_SMALLICON != 0 ? SHGFI_SMALLICON : 0);

        uint uFlags;
        if (small)
            uFlags = SHGFI_ICON | SHGFI_ICONSIZE;
        else
            uFlags = SHGFI_ICON;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;
        if (addOverlay)
            uFlags |= SHGFI_OVERLAYINDEX;

        nint ret = ShellUtils.SHGetFileInfo(FileName, 0, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret.ToInt32() == 0)
            return null;

        Icon icon = Icon.FromHandle(shfi.hIcon); ;
        System.IO.MemoryStream iconStream = new System.IO.MemoryStream();
        icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
        iconStream.Position = 0;
        DestroyIcon(icon.Handle);
        return iconStream;

    }

    /// <summary>
    /// Folder form of GetFileIconNormal: path is passed unchanged, with no placeholder extension,
    /// and defaults to "C:\\".
    /// </summary>
    public static BitmapImage GetFolderIconNormal(string path = "C:\\", bool small = false, bool checkDisk = false, bool addOverlay = false)
    {
        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_OVERLAYINDEX = 0x8000;
        const uint SHGFI_ICON = 0x100;
        int SHGFI_SMALLICON = 0x1;
        uint SHGFI_ICONSIZE = (uint)(SHGFI_SMALLICON != 0 ? SHGFI_SMALLICON : 0);

        uint uFlags;
        if (small)
            uFlags = SHGFI_ICON | SHGFI_ICONSIZE;
        else
            uFlags = SHGFI_ICON;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;
        if (addOverlay)
            uFlags |= SHGFI_OVERLAYINDEX;

        nint ret = ShellUtils.SHGetFileInfo(path, 0, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);

        if (ret.ToInt32() == 0)
            return null;

        Icon icon = null;
        try
        {
            icon = Icon.FromHandle(shfi.hIcon);
        }
        catch (Exception ex)
        {

        }

        using (var iconStream = new MemoryStream())
        {
            icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
            iconStream.Position = 0;

            var image = new BitmapImage();

            image.SetSource(iconStream.AsRandomAccessStream());

            DestroyIcon(icon.Handle);

            return image;
        }
    }

    /// <summary>
    /// Flags hold only SHGFI_ICON and, when small, the small-size bit, so without
    /// SHGFI_USEFILEATTRIBUTES the shell looks up the real item at path. The returned stream starts
    /// at position 0 and is the caller's to dispose.
    /// </summary>
    public static System.IO.Stream GetFolderIconStream(string path = "C:\\", bool small = false, bool checkDisk = false, bool addOverlay = false)
    {
        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_ICON = 0x100;
        uint SHGFI_SMALLICON = 0x000000001;

        uint uFlags = small ? SHGFI_ICON | SHGFI_SMALLICON : SHGFI_ICON;
        nint ret = ShellUtils.SHGetFileInfo(path, 0, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);

        if (ret.ToInt32() == 0)
            return null;

        Icon icon = Icon.FromHandle(shfi.hIcon); ;
        System.IO.MemoryStream iconStream = new System.IO.MemoryStream();
        icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
        iconStream.Position = 0;
        DestroyIcon(icon.Handle);
        return iconStream;
    }

    /// <summary>
    /// Two-step lookup: SHGetFileInfo yields the system image list index, and that index is read
    /// from the 48-pixel extra-large list or, with jumbo, the 256-pixel list. The icon is
    /// TIFF-encoded into a BitmapImage, then both the Icon and its handle are released.
    /// </summary>
    public static BitmapImage GetFileIconXlarge(string FileName, bool jumbo = false, bool checkDisk = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        var fileAttr = SHGFI_FILE_ATTRIBUTE_NORMAL;

        var ret = SHGetFileInfo(FileName, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret == nint.Zero)
            return null;
        var iIconType = shfi.iIcon;

        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList imgList;
        // jumbo true selects SHIL_JUMBO (4), false selects SHIL_EXTRALARGE (2).
        SHGetImageList(jumbo ? SHIL_JUMBO : SHIL_EXTRALARGE, ref iidImageList, out imgList);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        imgList.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        Icon icon = Icon.FromHandle(hIcon);
        using (var iconStream = new MemoryStream())
        {
            icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
            iconStream.Position = 0;

            var image = new BitmapImage();

            image.SetSource(iconStream.AsRandomAccessStream());

            icon.Dispose();

            DestroyIcon(hIcon);

            return image;
        }
    }

    /// <summary>
    /// Stream form of GetFileIconXlarge; the returned MemoryStream starts at position 0 and is the
    /// caller's to dispose, while the icon handle is already destroyed.
    /// </summary>
    public static System.IO.Stream GetFileIconXlargeStream(string FileName, bool jumbo = false, bool checkDisk = false)
    {

        if (Path.GetExtension(FileName) == string.Empty)

            FileName = Path.ChangeExtension(FileName, ".dummy");

        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        var fileAttr = SHGFI_FILE_ATTRIBUTE_NORMAL;

        var ret = SHGetFileInfo(FileName, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);
        if (ret == nint.Zero)
            return null;
        var iIconType = shfi.iIcon;

        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList imgList;
        SHGetImageList(jumbo ? SHIL_JUMBO : SHIL_EXTRALARGE, ref iidImageList, out imgList);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        imgList.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        Icon icon = Icon.FromHandle(hIcon);

        System.IO.MemoryStream iconStream = new System.IO.MemoryStream();
        icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
        iconStream.Position = 0;

        icon.Dispose();
        DestroyIcon(hIcon);
        return iconStream;
    }

    /// <summary>
    /// Unless checkDisk is true, SHGFI_USEFILEATTRIBUTES with the directory attribute makes the
    /// shell return the generic folder index for any path; that index is then read from the
    /// extra-large or jumbo list and returned as a BitmapImage.
    /// </summary>
    public static BitmapImage GetFolderIconXlarge(string path = "C:\\", bool jumbo = false, bool checkDisk = false)
    {
        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        // Shares its value with SHGFI_USEFILEATTRIBUTES above but goes in the attributes argument,
        // not in the flags.
        var fileAttr = 0x10; // FILE_ATTRIBUTE_DIRECTORY

        var ret = SHGetFileInfo(path, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);

        if (ret == nint.Zero)
            return null;

        var iIconType = shfi.iIcon;

        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList? iml;
        // Literals 4 and 2 are the same selectors as SHIL_JUMBO and SHIL_EXTRALARGE.
        SHGetImageList(jumbo ? 4 : 2, ref iidImageList, out iml);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        iml.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        Icon icon = Icon.FromHandle(hIcon);
        using (var iconStream = new MemoryStream())
        {
            icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
            iconStream.Position = 0;

            var image = new BitmapImage();

            image.SetSource(iconStream.AsRandomAccessStream());

            icon.Dispose();

            DestroyIcon(hIcon);

            return image;
        }
    }

    /// <summary>
    /// Stream form of GetFolderIconXlarge; the returned stream is rewound to 0 and the caller
    /// disposes it, and null comes back if SHGetFileInfo yields zero.
    /// </summary>
    public static System.IO.Stream GetFolderIconXlargeStream(string path = "C:\\", bool jumbo = false, bool checkDisk = false)
    {
        var shfi = new ShellUtils.SHFILEINFO();
        const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        const uint SHGFI_SYSICONINDEX = 0x4000;

        uint uFlags = SHGFI_SYSICONINDEX;

        if (!checkDisk)
            uFlags |= SHGFI_USEFILEATTRIBUTES;

        var fileAttr = 0x10; // FILE_ATTRIBUTE_DIRECTORY

        var ret = SHGetFileInfo(path, (uint)fileAttr, out shfi, (uint)Marshal.SizeOf(shfi), uFlags);

        if (ret == nint.Zero)
            return null;

        var iIconType = shfi.iIcon;

        Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
        IImageList? iml;
        SHGetImageList(jumbo ? 4 : 2, ref iidImageList, out iml);
        var hIcon = nint.Zero;
        var ILD_TRANSPARENT = 1;
        iml.GetIcon(iIconType, ILD_TRANSPARENT, ref hIcon);
        Icon icon = Icon.FromHandle(hIcon);

        System.IO.MemoryStream iconStream = new System.IO.MemoryStream();
        icon.ToBitmap().Save(iconStream, System.Drawing.Imaging.ImageFormat.Tiff);
        iconStream.Position = 0;

        // Icon.Dispose does not free a handle wrapped by FromHandle, so DestroyIcon on the next
        // step is what releases the native icon.
        icon.Dispose();

        DestroyIcon(hIcon);

        return iconStream;
    }
}
