using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// A file of a folder (a row of the file list).
    /// </summary>
    public partial class FileStruct : ObservableObject, IFileOrFolder
    {
        public FileStruct(string fullPath)
        {
            FullPath = fullPath;
            Name = Path.GetFileName(fullPath);
        }

        public string Name { get; }
        public string FullPath { get; }
        public bool IsFolder => false;

        [ObservableProperty]
        private ImageFile? _Icon;
    }
}
