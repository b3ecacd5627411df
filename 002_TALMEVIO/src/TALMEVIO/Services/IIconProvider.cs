/*
 * Declares the icon-loading contract that App registers as a singleton and hands to
 * MainWindowViewModel.
 */
using TALMEVIO.ViewModels;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;

namespace TALMEVIO.Services
{
    public interface IIconProvider
    {
        Task<ImageFile?> LoadIconAsync(IFileOrFolder fileOrFolder);
    }
}
