/*
 * Asks how to handle items dropped onto the home view. The caller assigns fItems and
 * HasArchiveOpen before showing it. On opening, the dropped items are counted off the UI thread as
 * archives versus other files and folders. That mix and whether an archive is already open decide
 * which combo options become visible. The primary button accepts only an option whose Tag parses
 * as an integer, and stores that integer in Response for the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PridaRo.Utils;

using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;

using System.Resources;
using Windows.UI.WebUI;




namespace PridaRo.Dialogs
{
    public sealed partial class dlgHomeDrop : ContentDialog
    {
        public bool HasArchiveOpen = false;
        /// <summary>
        /// Stays -1 unless the primary button accepted a valid choice.
        /// </summary>
        public int Response { get; set; } = -1;

        public IReadOnlyList<IStorageItem> fItems = new List<IStorageItem>();
        public dlgHomeDrop()
        {
            this.InitializeComponent();
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            if (cbHomeDropSelect.SelectedItem is ComboBoxItem mItem)
            {
                if (int.TryParse(mItem.Tag?.ToString(), out int result))
                {
                    Response = result;
                    return;
                }
            }
            // Cancelling keeps the dialog open when nothing is chosen or the Tag is not an
            // integer.
            args.Cancel = true;
        }

        private void cbHomeDropSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.IsPrimaryButtonEnabled = cbHomeDropSelect.SelectedItem is ComboBoxItem;
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        private async void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            int nArchives = 0;
            int nFiles = 0;

            // The counters are captured by the lambda and read only after the await, once the
            // counting task has finished. Items that are neither files nor folders are not
            // counted.
            await Task.Run(() =>
            {
                foreach (var item in fItems)
                {
                    if (item.IsOfType(StorageItemTypes.File))
                    {
                        if (FileUtils.IsArchive((item as StorageFile).Path))
                            nArchives++;
                        else
                            nFiles++;
                    }
                    else if (item.IsOfType(StorageItemTypes.Folder))
                    {
                        nFiles++;
                    }
                }
            });

            // Mixed drop, for example two archives and a folder with an archive open: nArchives is
            // 2 and nFiles is 1, so options 1 to 4 show. Without an open archive only 1 and 4
            // show.
            if (nArchives > 0 && nFiles > 0)
            {
                if (HasArchiveOpen)
                {
                    cbHomeDrop2.Visibility = Visibility.Visible;
                    cbHomeDrop1.Visibility = Visibility.Visible;
                    cbHomeDrop3.Visibility = Visibility.Visible;
                    cbHomeDrop4.Visibility = Visibility.Visible;
                }
                else
                {
                    cbHomeDrop4.Visibility = Visibility.Visible;
                    cbHomeDrop1.Visibility = Visibility.Visible;
                }
            }
            // Only Archives
            else if (nArchives > 1 && nFiles == 0)
            {
                // This branch needs at least two archives, so a single archive with nothing else
                // reveals no option here.
                if (HasArchiveOpen)
                {
                    cbHomeDrop2.Visibility = Visibility.Visible;
                    cbHomeDrop6.Visibility = Visibility.Visible;
                }
                else
                {
                    cbHomeDrop5.Visibility = Visibility.Visible;
                    cbHomeDrop4.Visibility = Visibility.Visible;
                }
            }
            // Only Files
            else if (nArchives == 0 && nFiles > 0 && HasArchiveOpen)
            {
                // Plain files or folders get options only when an archive is already open.
                // Otherwise nothing is revealed.
                cbHomeDrop2.Visibility = Visibility.Visible;
                cbHomeDrop4.Visibility = Visibility.Visible;
            }
        }
    }
}
