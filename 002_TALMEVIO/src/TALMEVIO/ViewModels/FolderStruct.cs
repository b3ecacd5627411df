using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using TALMEVIO.Services;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// A folder of the folder tree: its sub folders (the tree's children) and all its entries (the
    /// file list), read by <see cref="UpdateChildrens"/>.
    /// </summary>
    public partial class FolderStruct : ObservableObject, IFileOrFolder
    {
        private readonly IIconProvider _iconProvider;

        public FolderStruct(string fullPath, IIconProvider iconProvider)
        {
            FullPath = fullPath;
            // A drive root ("C:\") has no file name; it shows as its path.
            Name = Path.GetFileName(Path.TrimEndingDirectorySeparator(fullPath)) is { Length: > 0 } name ? name : fullPath;
            _iconProvider = iconProvider;
        }

        public string Name { get; }
        public string FullPath { get; }
        public bool IsFolder => true;

        [ObservableProperty]
        private ImageFile? _Icon;

        /// <summary>The sub folders (children in the folder tree).</summary>
        public ObservableCollection<FolderStruct> SubFolders { get; } = [];

        /// <summary>The sub folders, then the files (rows of the file list).</summary>
        public ObservableCollection<IFileOrFolder> Childrens { get; } = [];

        /// <summary>
        /// Reads the folder again and refills <see cref="SubFolders"/> and <see cref="Childrens"/>;
        /// then starts loading the icons of the entries (the provider limits how many load at once).
        /// </summary>
        public async Task UpdateChildrens()
        {
            var (folders, files) = await Task.Run(() => (Directory.GetDirectories(FullPath), Directory.GetFiles(FullPath)));
            SubFolders.Clear();
            Childrens.Clear();
            foreach (var folder in folders.Order())
            {
                var sub = new FolderStruct(folder, _iconProvider);
                SubFolders.Add(sub);
                Childrens.Add(sub);
            }
            foreach (var file in files.Order())
                Childrens.Add(new FileStruct(file));
            foreach (var entry in Childrens.ToList())
                _ = LoadIconAsync(entry);
        }

        private async Task LoadIconAsync(IFileOrFolder entry) => entry.Icon = await _iconProvider.LoadIconAsync(entry);
    }
}
