/*
 * Keeps the 7-Zip part of the compression dialog consistent and shows an estimated RAM cost.
 * Changing the level or algorithm rebuilds the dictionary and word size lists and picks default
 * entries for each level and algorithm. The dictionary and word size handlers then store the
 * chosen values in the dialog's current-value fields. Every path ends in Check7zMemoryConsumption,
 * which compares the estimate with total physical memory. The ordering matters: list contents must
 * match the current algorithm before any index is set or read, because selected indexes map
 * straight to entries in those lists.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WinUIEx.WindowEx
    {
        #region 7-Zip Methods

        /// <summary>
        /// Picks a default dictionary entry from the compression level (row) and the algorithm
        /// index (column). The numbers are positions in whatever list
        /// dlgCompr7zAlgorithm_SelectionChanged last loaded, so the list must match the current
        /// algorithm. For example, normal (3) with algorithm 0 or 1 selects item 10 of the LZMA
        /// list, while algorithm 2 selects item 7 of the PPMd list. Level 0 clears and disables
        /// both combo boxes. An algorithm index of -1 leaves the dictionary selection as it was.
        /// </summary>
        private void Set7zDictSizeDefaultByComprLevel()
        {
            // Handlers can run before every named control is assigned, for example while the
            // dialog's controls are still being created; this return avoids a null dereference.
            if (dlgCompr7zAlgorithm == null)
            {
                return;
            }

            switch (dlgCompr7zComprLevel.SelectedIndex)
            {
                case 0: //stored
                    // SelectedIndex -1 leaves nothing selected. That is why the dictionary and
                    // word size handlers exit early on a negative index or a null item.
                    dlgCompr7zAlgorithm.SelectedIndex = -1;
                    dlgCompr7zDictSize.SelectedIndex = -1;
                    dlgCompr7zAlgorithm.IsEnabled = false;
                    dlgCompr7zDictSize.IsEnabled = false;
                    break;
                case 1: //fastest
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    // Algorithms 0 and 1 share one table because the algorithm handler fills both
                    // from the same LZMA size list.
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 1;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 0;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 3)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 0;
                    }
                    break;
                case 2: //fast
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 4;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 3;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 3)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 4;
                    }
                    break;
                case 3: //normal
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 10;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 7;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 3)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 8;
                    }
                    break;
                case 4: //maximum
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 14;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 11;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 3)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 8;
                    }
                    break;
                case 5: //ultra
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 15;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 14;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 3)
                    {
                        dlgCompr7zDictSize.SelectedIndex = 8;
                    }
                    break;
            }
        }

        /// <summary>
        /// Like the dictionary defaults, but for the word size list. It also enables or disables
        /// the memory-limit and CPU-thread controls and the RAM rows. Only algorithms 0–2 get a
        /// word size, because the algorithm handler hides the word size box for algorithm 3. Worked
        /// values: maximum (4) with LZMA picks index 6 of the LZMA strings, which is "64". Ultra
        /// (5) with PPMd picks index 14 of the PPMd strings, which is "32". Normal with either
        /// family picks index 4, which is "32" for LZMA and "6" for PPMd.
        /// </summary>
        private void Set7zWordSizeDefaultByComprLevel()
        {
            if (dlgCompr7zAlgorithm == null)
            {
                return;
            }

            switch (dlgCompr7zComprLevel.SelectedIndex)
            {
                // The stored level resets the RAM gauge to 0 and replaces the percentage with a
                // localized text. It hides the needed/total RAM rows, so no estimate is shown when
                // nothing is compressed.
                case 0: //stored
                    dlgCompr7zAlgorithm.SelectedIndex = -1;
                    dlgCompr7zAlgorithm.IsEnabled = false;
                    dlgCompr7zDictSize.SelectedIndex = -1;
                    dlgCompr7zDictSize.IsEnabled = false;
                    dlgCompr7zWordSize.SelectedIndex = -1;
                    dlgCompr7zWordSize.IsEnabled = false;
                    dlgCompr7zWordSize.SelectedIndex = -1;
                    dlgCompr7zWordSize.IsEnabled = false;
                    dlgCompr7zCpuThreads.IsEnabled = false;
                    dlgCompr7zMemLimt.IsEnabled = false;
                    // Resetting the gauge here matters because Check7zMemoryConsumption is not
                    // reached for level 0. The other handlers return before calling it.
                    dlgCompr7zRgRamConsumption.Value = 0;
                    dlgCompr7zRamPct.Text = StringUtils.GetResString("localizedMessageFE5F61C8EC62");
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Collapsed;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Collapsed;
                    break;
                case 1: //fastest
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    dlgCompr7zWordSize.IsEnabled = true;
                    dlgCompr7zMemLimt.IsEnabled = true;
                    dlgCompr7zCpuThreads.IsEnabled = true;
                    // Each non-stored level turns the RAM rows back on. Switching away from stored
                    // therefore restores what case 0 collapsed.
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Visible;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Visible;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 4;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 2;
                    }
                    break;
                case 2: //fast
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    dlgCompr7zWordSize.IsEnabled = true;
                    dlgCompr7zMemLimt.IsEnabled = true;
                    dlgCompr7zCpuThreads.IsEnabled = true;
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Visible;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Visible;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 4;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 2;
                    }
                    break;
                case 3: //normal
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    dlgCompr7zWordSize.IsEnabled = true;
                    dlgCompr7zMemLimt.IsEnabled = true;
                    dlgCompr7zCpuThreads.IsEnabled = true;
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Visible;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Visible;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 4;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 4;
                    }
                    break;
                case 4: //maximum
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    dlgCompr7zWordSize.IsEnabled = true;
                    dlgCompr7zMemLimt.IsEnabled = true;
                    dlgCompr7zCpuThreads.IsEnabled = true;
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Visible;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Visible;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 6;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 10;
                    }
                    break;
                case 5: //ultra
                    dlgCompr7zAlgorithm.IsEnabled = true;
                    dlgCompr7zDictSize.IsEnabled = true;
                    dlgCompr7zWordSize.IsEnabled = true;
                    dlgCompr7zMemLimt.IsEnabled = true;
                    dlgCompr7zCpuThreads.IsEnabled = true;
                    dlgCompr7zNeededRamLine.Visibility = Visibility.Visible;
                    dlgCompr7zTotalRamLine.Visibility = Visibility.Visible;
                    if (dlgCompr7zAlgorithm.SelectedIndex == 0 || dlgCompr7zAlgorithm.SelectedIndex == 1)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 6;
                    }
                    else if (dlgCompr7zAlgorithm.SelectedIndex == 2)
                    {
                        dlgCompr7zWordSize.SelectedIndex = 14;
                    }
                    break;

            }
        }

        /// <summary>
        /// Runs when the user picks a level. The two default methods run in dictionary-then-word
        /// order, and each reads the algorithm index before this handler might change it.
        /// </summary>
        private void dlgCompr7zComprLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dlgCompr7zAlgorithm == null)
            {
                return;
            }
            Set7zDictSizeDefaultByComprLevel();
            Set7zWordSizeDefaultByComprLevel();
            // Leaving stored sets the algorithm to -1 through case 0, so a fallback of index 1 is
            // applied here. Setting it raises dlgCompr7zAlgorithm_SelectionChanged, which rebuilds
            // the lists for that algorithm and reapplies the defaults. For level 0 that handler
            // returns at once, so the lists stay as they were.
            if (dlgCompr7zAlgorithm.SelectedIndex < 0)
            {
                dlgCompr7zAlgorithm.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Rebuilds the dictionary and word size lists for the chosen algorithm, then reapplies the
        /// level defaults and refreshes the RAM estimate. Items are added in the order the
        /// ComprEnums dictionaries enumerate. dlgCompr7zDictSize_SelectionChanged relies on that
        /// order when it looks an entry up by position with ElementAt.
        /// </summary>
        private void dlgCompr7zAlgorithm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // At the stored level the combo boxes are disabled and unselected, so the lists are
            // not rebuilt.
            if (dlgCompr7zComprLevel.SelectedIndex == 0)
            {
                return;
            }

            // These two arrays are the word size choices for each family.
            // dlgCompr7zWordSize_SelectionChanged parses the chosen text as a number, so every
            // entry must be numeric.
            string[] WordSizeLZMAString = { "8", "12", "16", "24", "32", "48", "64", "96", "128", "192", "256", "273" };
            string[] WordSizePPMdString = { "2", "3", "4", "5", "6", "7", "8", "10", "12", "14", "16", "20", "24", "28", "32" };

            try
            {
                // Old items must be removed first. Otherwise entries from the previous algorithm
                // would remain and shift every index the default tables rely on.
                if (dlgCompr7zDictSize.Items.Count > 0)
                {
                    dlgCompr7zDictSize.Items.Clear();
                }

                // An index outside 0–3, including -1, matches no case. The lists then stay empty,
                // and the default methods below set no dictionary or word size.
                int sel = dlgCompr7zAlgorithm.SelectedIndex;
                switch (sel)
                {

                    case 0:
                    case 1:
                        dlgCompr7zDictSize.IsEnabled = true;
                        foreach (KeyValuePair<string, (long dictValue, string dictStr)> entry in ComprEnums.Get7zLzmaDictionarySizes())
                        {
                            ComboBoxItem item = new() { Content = entry.Key };
                            dlgCompr7zDictSize.Items.Add(item);
                        }

                        dlgCompr7zWordSize.IsEnabled = true;
                        dgCompr7zWordSizeHeader.Visibility = Visibility.Visible;
                        dlgCompr7zWordSize.Visibility = Visibility.Visible;

                        if (dlgCompr7zWordSize.Items.Count > 0)
                        {
                            dlgCompr7zWordSize.Items.Clear();
                        }
                        foreach (string sSize in WordSizeLZMAString)
                        {
                            ComboBoxItem item = new() { Content = sSize };
                            dlgCompr7zWordSize.Items.Add(item);
                        }

                        break;
                    case 2:
                        dlgCompr7zDictSize.IsEnabled = true;
                        foreach (KeyValuePair<string, (long dictValue, string dictStr)> entry in ComprEnums.Get7zPpmdDictionarySizes())
                        {
                            ComboBoxItem item = new() { Content = entry.Key };
                            dlgCompr7zDictSize.Items.Add(item);
                        }

                        dlgCompr7zWordSize.IsEnabled = true;
                        dgCompr7zWordSizeHeader.Visibility = Visibility.Visible;
                        dlgCompr7zWordSize.Visibility = Visibility.Visible;

                        if (dlgCompr7zWordSize.Items.Count > 0)
                        {
                            dlgCompr7zWordSize.Items.Clear();
                        }
                        foreach (string sSize in WordSizePPMdString)
                        {
                            ComboBoxItem item = new() { Content = sSize };
                            dlgCompr7zWordSize.Items.Add(item);
                        }
                        break;
                    // Algorithm 3 gets a dictionary list but no word size. Its word size box is
                    // emptied and collapsed along with its header.
                    case 3:
                        dlgCompr7zDictSize.IsEnabled = true;
                        foreach (KeyValuePair<string, (long dictValue, string dictStr)> entry in ComprEnums.Get7zBzip2DictionarySizes())
                        {
                            ComboBoxItem item = new() { Content = entry.Key };
                            dlgCompr7zDictSize.Items.Add(item);
                        }

                        if (dlgCompr7zWordSize.Items.Count > 0)
                        {
                            dlgCompr7zWordSize.Items.Clear();
                        }

                        dgCompr7zWordSizeHeader.Visibility = Visibility.Collapsed;
                        dlgCompr7zWordSize.Visibility = Visibility.Collapsed;

                        break;
                }

                // Defaults are applied only after both lists hold the new items, so the indexes
                // point into the right lists. The estimate is refreshed last so it uses the
                // updated fields.
                Set7zDictSizeDefaultByComprLevel();
                Set7zWordSizeDefaultByComprLevel();
                Check7zMemoryConsumption();
            }
            catch
            {
                Task.Delay(1);
            }
        }

        /// <summary>
        /// Works out the share of physical memory the current settings need and updates the text,
        /// gauge and warning. Inputs come from the fields set by the selection handlers, so it
        /// reflects the last values stored there. Worked example: an estimate of 2 GiB on a 16 GiB
        /// machine gives 2/16*100 = 12.5, shown as "12.50%". It stays in the normal branch unless
        /// mCurrentMemCap is 12.5 or less.
        /// </summary>
        public void Check7zMemoryConsumption()
        {
            // Item1 of the returned tuple is used as the required byte count. The word size and
            // thread count fields are cast to int for this call.
            long lRequiredRam = CompressionHelper.Estimate7zRamConsumption(mCurrentDictSize, (int)mCurrentWordSize, (int)mCurrentCpuThreads, 80.0).Item1;
            Microsoft.VisualBasic.Devices.ComputerInfo lComputer = new();
            // TotalPhysicalMemory is an unsigned value, so it is converted to long before the
            // division below.
            long lTotalMemory = FileUtils.UlongToLong(lComputer.TotalPhysicalMemory);

            // The cast to double comes before the division, so the ratio is not truncated to zero
            // by integer division.
            double dRamPercentage = (double)lRequiredRam / lTotalMemory * 100;

            dlgCompr7zNeededRam.Text = FileUtils.FormatSize(lRequiredRam, sSuffixes, pSuffixes);
            dlgCompr7zTotalRam.Text = FileUtils.FormatSize(lTotalMemory, sSuffixes, pSuffixes);

            //memory usage is critical
            if (dRamPercentage >= mCurrentMemCap)
            {
                dlgCompr7zRamWarningImage.Visibility = Visibility.Visible;
                dlgCompr7zWarningImageTip.IsOpen = true;
                dlgCompr7zRamPct.Visibility = Visibility.Collapsed;
                dlgCompr7zRgRamConsumption.Value = 100;
                dlgCompr7zNeededRam.Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Red);
            }
            else
            {
                string sTmp = FileUtils.FormatSize(lRequiredRam, sSuffixes, pSuffixes);
                // "F2" formats with two decimal places.
                dlgCompr7zRamPct.Text = dRamPercentage.ToString("F2") + "%";
                dlgCompr7zRamWarningImage.Visibility = Visibility.Collapsed;
                dlgCompr7zWarningImageTip.IsOpen = false;
                dlgCompr7zRamPct.Visibility = Visibility.Visible;
                dlgCompr7zRgRamConsumption.Value = dRamPercentage;
                // Restores the theme's primary text brush. This undoes the red set in the warning
                // branch once usage drops below the cap.
                Microsoft.UI.Xaml.Media.SolidColorBrush mySolidColorBrush = (Microsoft.UI.Xaml.Media.SolidColorBrush)App.Current.Resources["TextFillColorPrimaryBrush"];
                dlgCompr7zNeededRam.Foreground = mySolidColorBrush;
            }
        }

        /// <summary>
        /// Stores the numeric and text dictionary size for the selected row. The lookup list must
        /// match the algorithm that filled the combo box.
        /// </summary>
        private void dlgCompr7zDictSize_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            // A negative index happens after the list is cleared or reset to -1. Without this
            // check, ElementAt would throw.
            if (dlgCompr7zDictSize.SelectedIndex < 0)
            {
                return;
            }

            if (dlgCompr7zComprLevel.SelectedIndex == 0)
            {
                return;
            }

            switch (dlgCompr7zAlgorithm.SelectedIndex)
            {
                case 0:
                case 1:
                    // ElementAt walks the dictionary's enumeration order. This matches only
                    // because the algorithm handler added items in that same order.
                    KeyValuePair<string, (long dictValue, string dictStr)> LzmaEntry = ComprEnums.Get7zLzmaDictionarySizes().ElementAt(dlgCompr7zDictSize.SelectedIndex);
                    mCurrentDictSize = LzmaEntry.Value.dictValue;
                    mCurrentDictSizeStr = LzmaEntry.Value.dictStr;
                    break;
                case 2:
                    KeyValuePair<string, (long dictValue, string dictStr)> PpmdEntry = ComprEnums.Get7zPpmdDictionarySizes().ElementAt(dlgCompr7zDictSize.SelectedIndex);
                    mCurrentDictSize = PpmdEntry.Value.dictValue;
                    mCurrentDictSizeStr = PpmdEntry.Value.dictStr;
                    break;
                case 3:
                    KeyValuePair<string, (long dictValue, string dictStr)> Bzip2Entry = ComprEnums.Get7zBzip2DictionarySizes().ElementAt(dlgCompr7zDictSize.SelectedIndex);
                    mCurrentDictSize = Bzip2Entry.Value.dictValue;
                    mCurrentDictSizeStr = Bzip2Entry.Value.dictStr;
                    break;
            }
            Check7zMemoryConsumption();
        }

        /// <summary>
        /// Reads the chosen word size and refreshes the RAM estimate. No item is selected after a
        /// clear or a -1 reset, hence the null check.
        /// </summary>
        private void dlgCompr7zWordSize_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            if (dlgCompr7zWordSize.SelectedItem == null)
            {
                return;
            }
            if (dlgCompr7zComprLevel.SelectedIndex == 0)
            {
                return;
            }

            // Content is one of the numeric strings from the word size arrays, for example "273",
            // which becomes 273.
            mCurrentWordSize = System.Convert.ToInt64((dlgCompr7zWordSize.SelectedItem as ComboBoxItem).Content);
            Check7zMemoryConsumption();
        }

        #endregion
    }
}
