/*
 * Shows the storage items about to be pasted and reports which paste choice the user picked. The
 * caller fills mPasteFilesList before the dialog loads; Loaded then sorts the items, folders first
 * and then by name, and binds them to the list view as rows with a name, path and icon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgPasteFiles : ContentDialog
    {
        /// <summary>
        /// Only index 1 means every archive; any other index, including -1 when nothing is
        /// selected, gives false.
        /// </summary>
        public bool PasteToEveryArchive => pasteChoices.SelectedIndex == 1;


        /// <summary>
        /// Read only in the Loaded handler, so items added after the dialog has loaded do not
        /// appear.
        /// </summary>
        public List<IStorageItem> mPasteFilesList { get; set; }= new List<IStorageItem>();

        public dlgPasteFiles()
        {
            this.InitializeComponent();
        }
        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }




        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting descending on a bool puts true first, so folders come before files; each
            // group is then ordered by name.
            var items = mPasteFilesList
                .OrderByDescending(i => i is StorageFolder)
                .ThenBy(i => i.Name)
                .Select(i => new PasteFileItem
                {
                    Name = i.Name,
                    Path = i.Path,
                    Icon = FileUtils.GetFileIcon(i.Path, FileUtils.mIconSize.mLarge)
                })
                .ToList();

            lvPasteList.ItemsSource = items;
        }

    }


    public class PasteFileItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public Microsoft.UI.Xaml.Media.Imaging.BitmapImage Icon { get; set; }
    }
}
