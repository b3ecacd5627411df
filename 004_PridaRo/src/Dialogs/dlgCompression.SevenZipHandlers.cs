/*
 * Handles two 7z option selections in the compression window. A memory-limit choice becomes a cap
 * in steps of ten, and memory consumption is then re-evaluated. A directory-structure choice
 * decides whether the full-paths warning is shown.
 */
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using PridaRo.Code;
using PridaRo.Dialogs;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WinUIEx.WindowEx
    {
        private void dlgCompr7zMemLimt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// Selected MemLImit
            // While compression level index 0 is selected, the cap keeps its old value and no
            // consumption check runs.
            if (dlgCompr7zComprLevel.SelectedIndex == 0) return;
            // Index n maps to (n+1)*10, so index 4 gives 50. Any index outside 0–9 leaves
            // mCurrentMemCap unchanged but still triggers the check.
            switch (dlgCompr7zMemLimt.SelectedIndex)
            {
                case 0:
                    mCurrentMemCap = 10;break;
                case 1:
                    mCurrentMemCap = 20;break;
                case 2:
                    mCurrentMemCap = 30;break;
                case 3:
                    mCurrentMemCap = 40;break;
                case 4:
                    mCurrentMemCap = 50;break;
                case 5:
                    mCurrentMemCap = 60;break;
                case 6:
                    mCurrentMemCap = 70;break;
                case 7:
                    mCurrentMemCap = 80;break;
                case 8:
                    mCurrentMemCap = 90;break;
                case 9:
                    mCurrentMemCap = 100;break;
            }
            
            Check7zMemoryConsumption(); // Evaluate cpu/memory usage and display info
        }
         
        private void dlgCompr7zDirStructure_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// Selezione
            if (dlgCompr7zFullPathsWarningBox == null) return; // At form init this is null

            // Only the third option shows the warning; every other choice collapses it.
            if (dlgCompr7zDirStructure.SelectedIndex == 2)
                dlgCompr7zFullPathsWarningBox.Visibility = Visibility.Visible;
            else
                dlgCompr7zFullPathsWarningBox.Visibility = Visibility.Collapsed;

        }

        private void txtPassphrase_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

        }
    }
}
