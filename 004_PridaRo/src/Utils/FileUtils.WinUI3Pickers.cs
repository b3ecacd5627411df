/*
 * Wraps file and folder pickers and two storage property lookups for the app's WinUI 3 window.
 * There are two picker styles. Pickers from Microsoft.Windows.Storage.Pickers are built from the
 * main window's AppWindow.Id and return paths or reopened StorageFile objects. The older
 * Windows.Storage.Pickers pickers must first be bound to a window handle, taken from either the
 * main window or the active window, and they return StorageFile or StorageFolder objects. Where
 * the user picks nothing, the methods return null.
 */
using Microsoft.Win32;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT;
using WinRT.Interop;

namespace PridaRo.Utils;
internal static partial class FileUtils
{
    /// <summary>
    /// Returns the free space of the drive or folder at disk as text in readable units.
    /// </summary>
    public static async Task<string> GetFreeSpaceWinUI3(string disk)
    {
        // Unit names from the resources, ordered from bytes up to yottabytes. The singular array
        // below uses the same order, and FormatSize receives both arrays.
        string[] pluralMemorySizeExtension = new[]
        {
            StringUtils.GetResString("commonBytesPlural"),
            StringUtils.GetResString("commonKBPlural"),
            StringUtils.GetResString("commonMBPlural"),
            StringUtils.GetResString("commonGBPlural"),
            StringUtils.GetResString("commonTBPlural"),
            StringUtils.GetResString("commonPBPlural"),
            StringUtils.GetResString("commonEBPlural"),
            StringUtils.GetResString("commonZBPlural"),
            StringUtils.GetResString("commonYBPlural")
        };

        string[] singularMemorySizeExtension = new[]
        {
            StringUtils.GetResString("commonBytesSingular"),
            StringUtils.GetResString("commonKBSingular"),
            StringUtils.GetResString("commonMBSingular"),
            StringUtils.GetResString("commonGBSingular"),
            StringUtils.GetResString("commonTBSingular"),
            StringUtils.GetResString("commonPBSingular"),
            StringUtils.GetResString("commonEBSingular"),
            StringUtils.GetResString("commonZBSingular"),
            StringUtils.GetResString("commonYBSingular")
        };

        // Throws if the path cannot be opened as a folder, so a bad disk string surfaces as an
        // exception rather than as text.
        var folder = await StorageFolder.GetFolderFromPathAsync(disk);

        // Asks the Windows property system for one named property; the result is a map from
        // property name to a boxed value.
        var properties = await folder.Properties.RetrievePropertiesAsync(new[] { "System.FreeSpace" });
        // The boxed value is a ulong, and a boxed ulong can only be unboxed as ulong, so it is
        // unboxed first and then converted to the long that FormatSize takes.
        return FormatSize((long)(ulong)properties["System.FreeSpace"], pluralMemorySizeExtension, singularMemorySizeExtension);
    }

    public static async Task<DateTime> GetLastWriteTimeWinUI3(StorageFile aFile)
    {
        // DateTime drops the offset of DateModified and keeps its clock time as it stands.
        var properties = await aFile.GetBasicPropertiesAsync();
        return properties.DateModified.DateTime;
    }

    public static async Task<List<StorageFile>?> OpenFileDialogMultipleWinUI3(PickerLocationId idLocation,
                                                                              PickerViewMode vMode)
    {
        // Bound to the window through AppWindow.Id, so no handle initialization is needed. The
        // WinRT enum arguments are converted into this picker's own enums.
        Microsoft.Windows.Storage.Pickers.FileOpenPicker openPicker = new(OperationEnvironment.Window().AppWindow.Id)
        {
            SuggestedStartLocation = FileUtils.ConvertPickerLocationId(idLocation),
            ViewMode = FileUtils.ConvertPickerViewMode(vMode)
        };

        // Each tuple becomes one entry in the type dropdown, with a label and its extensions.
        foreach (Tuple<string, List<string>> tp in GetOpenArchiveFileTypeChoices())
        {
            openPicker.FileTypeChoices.Add(tp.Item1, tp.Item2);
        }

        var selectedFilePaths = await openPicker.PickMultipleFilesAsync();

        // Both a null result and an empty selection give null, not an empty list.
        if ((selectedFilePaths == null) || (selectedFilePaths.Count == 0))
        {
            return null;
        }

        var fs = new List<StorageFile>();

        // Results with blank paths are skipped. Each remaining path is reopened as a StorageFile,
        // one awaited call per file in picker order.
        foreach (var item in selectedFilePaths.Where(result => !string.IsNullOrWhiteSpace(result.Path)))
        {
            var aFile = await StorageFile.GetFileFromPathAsync(item.Path);
            fs.Add(aFile);
        }

        return fs;
    }

    public static async Task<StorageFile?> OpenFileDialogWinUI3(string[] tFilters, PickerViewMode vMode, PickerLocationId idLocation)
    {
        var openPicker = new FileOpenPicker();

        foreach (var filter in tFilters)
        {
            openPicker.FileTypeFilter.Add(filter);
        }

        openPicker.ViewMode = vMode;
        openPicker.SuggestedStartLocation = idLocation;

        // Window.Current is null in a desktop WinUI 3 app, so the picker is tied to the main
        // window's handle before it is shown.
        if (Microsoft.UI.Xaml.Window.Current == null)
        {
            WinRT.Interop.InitializeWithWindow.Initialize(openPicker, WinRT.Interop.WindowNative.GetWindowHandle(OperationEnvironment.Window()));
        }

        return await openPicker.PickSingleFileAsync();
    }

    public static async Task<string?> OpenFileDialogWinUI3(PickerLocationId idLocation, PickerViewMode vMode, string[]? tFilters)
    {
        Microsoft.Windows.Storage.Pickers.FileOpenPicker openPicker = new(OperationEnvironment.Window().AppWindow.Id)
        {
            SuggestedStartLocation = FileUtils.ConvertPickerLocationId(idLocation),
            ViewMode = FileUtils.ConvertPickerViewMode(vMode)
        };

        // A single choice labelled "Files"; with null filters it falls back to "*".
        openPicker.FileTypeChoices.Add("Files", (tFilters?.ToList()) ?? new List<string>() { "*" });

        var selectedFilePath = await openPicker.PickSingleFileAsync();

        // Null when the user cancels.
        return selectedFilePath?.Path;
    }

    public static async Task<List<string>?> OpenFileDialogMultipleWinUI3(
                                                    PickerLocationId idLocation,
                                                    PickerViewMode vMode,
                                                    string[]? tFilters)
    {
        Microsoft.Windows.Storage.Pickers.FileOpenPicker openPicker = new(OperationEnvironment.Window().AppWindow.Id)
        {
            SuggestedStartLocation = FileUtils.ConvertPickerLocationId(idLocation),
            ViewMode = FileUtils.ConvertPickerViewMode(vMode)
        };

        openPicker.FileTypeChoices.Add("Files", (tFilters?.ToList()) ?? new List<string>() { "*" });

        var selectedFilePaths = await openPicker.PickMultipleFilesAsync();

        if ((selectedFilePaths == null) || (selectedFilePaths.Count == 0))
        {
            return null;
        }

        // Blank paths are dropped, so the list can be empty even though the selection was not.
        return selectedFilePaths.Where(result => !string.IsNullOrWhiteSpace(result.Path))
                                .Select(result => result.Path).ToList();
    }

    public static async Task<string?> OpenFolderDialogWinUI3(PickerLocationId idLocation, PickerViewMode vMode)
    {
        Microsoft.Windows.Storage.Pickers.FolderPicker selFolderPicker = new(OperationEnvironment.Window().AppWindow.Id)
        {
            SuggestedStartLocation = FileUtils.ConvertPickerLocationId(idLocation),
            ViewMode = FileUtils.ConvertPickerViewMode(vMode)
        };

        var result = await selFolderPicker.PickSingleFolderAsync();
        return result?.Path;
    }

    /// <summary>
    /// Unlike the path-returning overload, this returns the StorageFolder itself and always uses
    /// list view.
    /// </summary>
    public static async Task<StorageFolder?> OpenFolderDialogWinUI3(PickerLocationId idLocation)
    {
        var selFolderPicker = new FolderPicker();

        // Adds the "*" wildcard to the folder picker's file type filter.
        selFolderPicker.FileTypeFilter.Add("*");
        selFolderPicker.ViewMode = PickerViewMode.List;
        selFolderPicker.SuggestedStartLocation = idLocation;

        // The calling thread's active window, not necessarily the main window, becomes the
        // picker's owner.
        var ActiveWindow = WinUIEx.HwndExtensions.GetActiveWindow();
        InitializeWithWindow.Initialize(selFolderPicker, ActiveWindow);

        var result = await selFolderPicker.PickSingleFolderAsync();
        return result;
    }

    public static async Task<List<StorageFile>?> OpenFileDialogMultipleWinUI3(string[] tFilters,
                                                    PickerLocationId idLocation,
                                                    PickerViewMode vMode)
    {
        var openPicker = new FileOpenPicker();

        foreach (var filter in tFilters)
        {
            openPicker.FileTypeFilter.Add(filter);
        }

        var ActiveWindow = WinUIEx.HwndExtensions.GetActiveWindow();
        InitializeWithWindow.Initialize(openPicker, ActiveWindow);

        openPicker.SuggestedStartLocation = idLocation;
        openPicker.ViewMode = vMode;

        var rtVal = new List<StorageFile>();

        var files = await openPicker.PickMultipleFilesAsync();
        // Only null maps to null. A non-null result is copied into a new list, which is empty if
        // the picker returned no files, unlike the other multi-file overloads, which return null
        // for zero files.
        if (files == null)
        {
            return null;
        }

        rtVal.AddRange(files.AsEnumerable());

        return rtVal;
    }
}
