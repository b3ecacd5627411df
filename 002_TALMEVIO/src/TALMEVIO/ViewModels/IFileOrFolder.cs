namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// A row of the file list: a file or a folder. The icon provider loads its icon.
    /// </summary>
    public interface IFileOrFolder
    {
        string Name { get; }
        string FullPath { get; }
        bool IsFolder { get; }
        ImageFile? Icon { get; set; }
    }
}
