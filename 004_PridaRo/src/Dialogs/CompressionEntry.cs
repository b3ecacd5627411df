using System;
using System.IO;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;

namespace PridaRo.Dialogs;

/// <summary>
/// One row of the dlgCompression / dlgIsoCreation source list: the a* fields hold the shown
/// text, the *Orig fields the raw values the totals are summed from.
/// </summary>
public class CompressionEntry
{
    public CompressionEntry()
    {
    }

    /// <summary>A row for a dropped path, filled from the file system.</summary>
    public CompressionEntry(string path, bool isFolder)
    {
        aItemName = Path.GetFileName(path);
        aPath = isFolder ? path : Path.GetDirectoryName(path);
        aFullPath = path;
        aIsFolder = isFolder;
        aHashCode = path.GetHashCode().ToString();
        aDateOrig = isFolder ? Directory.GetLastWriteTime(path) : File.GetLastWriteTime(path);
        aDate = aDateOrig.ToString();
        aSizeOrig = isFolder ? 0 : (ulong)new FileInfo(path).Length;
        aCountOrig = isFolder ? 0 : 1;
    }

    public string aItemName { get; set; }
    public string aPath { get; set; }
    public string aFullPath { get; set; }
    public bool aIsFolder { get; set; }
    public string aSize { get; set; }
    public ulong aSizeOrig { get; set; }
    public string aDate { get; set; }
    public DateTime aDateOrig { get; set; }
    public string aHashCode { get; set; }
    public XamlUICommand aDeleteCommand { get; set; }
    public XamlUICommand aOpenCommand { get; set; }
    public string aCount { get; set; }
    public int aCountOrig { get; set; }
    public string aSubFolder { get; set; }
    public int aSubFolderOrig { get; set; }
    public BitmapImage aIcon { get; set; }
    public IStorageItem aStorageItem { get; set; }
}
