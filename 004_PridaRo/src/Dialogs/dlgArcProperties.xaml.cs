/*
 * Fills an archive properties dialog from the ActiveFile, aDisplayName, inArcStats and
 * dlgStartPage values set before it is shown. ContentDialog_Opened reads these without null
 * checks. It fills the size, path, attribute, contents, date and compression ratio fields, and
 * builds one ExtEntry per extension with its icon. It shows or hides tabs depending on whether the
 * file is an ISO or a zip, then selects the start tab. The Close button only raises
 * StopEverything, which the next open clears again.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using Windows.ApplicationModel.DataTransfer;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Navigation;
using PridaRo.Models;
using System.Linq;
using PridaRo.Utils;
using WinRT.Interop;
using static PridaRo.Utils.FileUtils;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Windows.Storage;
using Windows.Storage.Pickers;
using DiscUtils.Iso9660;
using DiscUtils;
using DiscUtils.Udf;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace PridaRo.Dialogs
{
    public partial class dlgArcProperties : ContentDialog
    {
        /// <summary>
        /// Bound to the ISO details list only for ISO files, after LoadIsoDetails has run on the
        /// active path.
        /// </summary>
        public ObservableCollection<IsoDetail> IsoDetails { get; } = new();


        public dlgArcProperties()
        {

            // Creates the named controls that every handler below writes to, so it must run before
            // the dialog opens.
            this.InitializeComponent();
        }

        public CorePage OwnerPage { get; set; }

        public string aDisplayName;
        public string aDisplayFilePath;
        public string aDisplayNameNoExt;

        public int dlgStartPage { get; set; }


        /// <summary>
        /// Replaced with new collections on each open, so references taken before opening no longer
        /// match what the lists display.
        /// </summary>
        public ObservableCollection<DrvEntry> drvEntries = new ObservableCollection<DrvEntry>();
        public ObservableCollection<ExtEntry> lExt = new ObservableCollection<ExtEntry>();

        public Windows.Storage.StorageFile ActiveFile { get; set; }
        /// <summary>
        /// Holds the comment as it was loaded: the archive's comment for zip files, and empty for
        /// other files or when the archive has none.
        /// </summary>
        public string OrigComment;
        public ArcStats inArcStats { get; set; }

        public ulong DestFreeSpace;

        private bool HashGenerated = false;
        public List<HashEntries> hEntries = new List<HashEntries>();
        public bool StopEverything = false;

        /// <summary>
        /// Unit labels indexed from bytes (0) up to yottabytes (8), plural in sSuffixes and
        /// singular in pSuffixes; built on open and passed to FormatSize.
        /// </summary>
        public string[] sSuffixes;
        public string[] pSuffixes;


        public Dictionary<string, string> dIsoDetails = new();

        /// <summary>
        /// Declared async void as an event handler, so its caller cannot catch exceptions it
        /// throws, for example when inArcStats or ActiveFile is null.
        /// </summary>
        public async void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            sSuffixes = new string[]
            {
                StringUtils.GetResString("commonBytesPlural"), StringUtils.GetResString("commonKBPlural"),
                StringUtils.GetResString("commonMBPlural"), StringUtils.GetResString("commonGBPlural"),
                StringUtils.GetResString("commonTBPlural"), StringUtils.GetResString("commonPBPlural"),
                StringUtils.GetResString("commonEBPlural"), StringUtils.GetResString("commonZBPlural"),
                StringUtils.GetResString("commonYBPlural")
            };

            pSuffixes = new string[]
            {
                StringUtils.GetResString("commonBytesSingular"), StringUtils.GetResString("commonKBSingular"),
                StringUtils.GetResString("commonMBSingular"), StringUtils.GetResString("commonGBSingular"),
                StringUtils.GetResString("commonTBSingular"), StringUtils.GetResString("commonPBSingular"),
                StringUtils.GetResString("commonEBSingular"), StringUtils.GetResString("commonZBSingular"),
                StringUtils.GetResString("commonYBSingular")
            };

            PrimaryButtonText = StringUtils.GetResString("commonClose");
            BitmapImage bmpSource = FileUtils.GetFileIcon(ActiveFile.Path, FileUtils.mIconSize.mXLarge);
            imgArcIcon.Source = bmpSource;
            // The same instance may be reopened after Close has set the flag to true, so it is
            // cleared before any new work starts.
            StopEverything = false; // reset this
            dlgArcPropHashStatus.Text = StringUtils.GetResString("dlgArcPropHashStatusReady");
            aDisplayNameNoExt = Path.GetFileNameWithoutExtension(aDisplayName);
            dlgArcPropFileName.Text = aDisplayNameNoExt;

            long srcSize = FileUtils.GetStorageFileSizeAsync(ActiveFile);
            this.dlgSizeTxtValue.Text = FileUtils.FormatSize(srcSize, sSuffixes, pSuffixes);
            this.dlgPathTxtValue.Text = Path.GetDirectoryName(ActiveFile.Path);

            string strAttrs = FileUtils.FileAttrsToString(FileUtils.GetStorageFileAttributes(ActiveFile.Path));
            dlgAttrsTxtValue.Text = strAttrs;

            // ISO images show the details tab in place of the general overview tabs.
            if (FileUtils.IsISOType(ActiveFile.Path) == true)
            {
                this.dlgArcPropDetailsTab.Visibility = Visibility.Visible;
                this.dlgArcPropGeneralOverviewTabs.Visibility = Visibility.Collapsed;
                LoadIsoDetails(ActiveFile.Path);
                dlgArcPropIsoDetailsList.ItemsSource = IsoDetails;
            }
            else
            {
                this.dlgArcPropDetailsTab.Visibility = Visibility.Collapsed;
                this.dlgArcPropGeneralOverviewTabs.Visibility = Visibility.Visible;
            }

            // -- Compression ratio page
            rgMinRatio.Value = inArcStats.MinRatio;
            rgMaxRatio.Value = inArcStats.MaxRatio;
            rgAvgRatio.Value = inArcStats.AvgRatio;

            // -- Contents Text
            var sb = new System.Text.StringBuilder();
            string fileCountUnit = string.Empty;
            string strDirs = string.Empty;
            string strConts = string.Empty;

            // Only counts above 1 take the plural, so both 0 and 1 use the singular label.
            if (inArcStats.ArcEntriesCount > 1)
                fileCountUnit = StringUtils.GetResString("commonFilePlural");
            else
                fileCountUnit = StringUtils.GetResString("commonFileSingular");

            if (inArcStats.DirEntriesCount > 1)
                strDirs = StringUtils.GetResString("commonFolderPlural");
            else
                strDirs = StringUtils.GetResString("commonFolderSingular");

            strConts = StringUtils.GetResString("dlgContentsTxtValue");
            // The resource format gets, in order, the file count, the file unit, the folder count
            // and the folder unit; 12 files in 3 folders passes "12", plural file, "3", plural
            // folder.
            sb.AppendFormat(strConts,
                inArcStats.ArcEntriesCount.ToString(), fileCountUnit,
                inArcStats.DirEntriesCount.ToString(), strDirs
                );

            dlgContentsTxtValue.Text = sb.ToString();

            // -- Attributes text
            sb = new System.Text.StringBuilder();
            // Replaces the text set earlier from the file's own attributes, so the attributes from
            // inArcStats are what stays shown.
            sb.Append(FileUtils.FileAttrsToString(inArcStats.ArcAttrs));
            dlgAttrsTxtValue.Text = sb.ToString();

            // -- Modified value
            dlgWriteTxtValue.Text = inArcStats.LastModified.ToString();

            drvEntries = new ObservableCollection<DrvEntry>();
            drvList1.ItemsSource = drvEntries;
            PopulateDriveList();
            lExt = new ObservableCollection<ExtEntry>();

            foreach (var cExt in inArcStats.ExtList)
            {
                ExtEntry exE = new ExtEntry();

                exE.fExt = cExt;
                exE.fFileType = FileUtils.GetFiletype(cExt);
                // Uses the precomputed ExtCounts value when there is one. Otherwise it counts
                // non-directory entries whose extension matches case-insensitively, taken from
                // FileFullFileName or from Filename when that is blank. A null EntryList gives 0,
                // and ".TXT" counts "docs/a.txt".
                exE.fCount = inArcStats.ExtCounts?.TryGetValue(cExt, out var n) == true
                        ? n
                        : inArcStats.EntryList?.Count(entry =>
                            !entry.IsDirectory &&
                            string.Equals(Path.GetExtension(string.IsNullOrWhiteSpace(entry.FileFullFileName) ? entry.Filename : entry.FileFullFileName),
                                          cExt, StringComparison.OrdinalIgnoreCase)) ?? 0;
                BitmapImage bmpSourceIcon = FileUtils.GetFileIcon(cExt, FileUtils.mIconSize.mSmall);
                exE.fIcon = bmpSourceIcon;

                // Each icon is read twice: once as a BitmapImage for display and once copied into
                // a byte array for fIconBytes. Each extension awaits in turn, so icons load one at
                // a time in ExtList order.
                using (var iconStream = await FileUtils.GetFileIconStream(cExt, FileUtils.mIconSize.mSmall))
                using (var iconBytes = new MemoryStream())
                {
                    await iconStream.CopyToAsync(iconBytes);
                    exE.fIconBytes = iconBytes.ToArray();
                }

                lExt.Add(exE);
            }

            dscExtList.ItemsSource = lExt;
            dlgArcPropFileTypesGrid.ItemsSource = lExt;

            // The file types grid and tab appear only when the archive has extensions and is not
            // an ISO.
            bool showExt = lExt.Count > 0 && !FileUtils.IsISOType(ActiveFile.Path);
            this.dlgArcPropFileTypesGrid.Visibility = showExt ? Visibility.Visible : Visibility.Collapsed;
            this.dlgArcPropFileTypesTab.Visibility = showExt ? Visibility.Visible : Visibility.Collapsed;

            bool isZip = FileUtils.IsZipType(ActiveFile.Path);
            this.dlgArcPropTabComment.Visibility = isZip ? Visibility.Visible : Visibility.Collapsed;
            if(isZip)
            {
                // A missing comment becomes empty so the text box never gets null.
                OrigComment = inArcStats.ArcComment ?? string.Empty;
                this.dlgArcPropCommentTextBox.Text = OrigComment;
            }
            else
            {
                OrigComment = string.Empty;
                this.dlgArcPropCommentTextBox.Text = string.Empty;
            }

            // move the comment page to the second position
            var Idx = dlgArcPropertiesTab.TabItems.IndexOf(dlgArcPropTabComment);
            // IndexOf gives -1 when the tab is absent, and indexes 0 and 1 are already in place,
            // so only an index of 2 or more is moved. From index 3, the tab is removed and
            // inserted at 1, and the tabs that were at 1 and 2 shift to 2 and 3.
            if (Idx > 1)
            {
                dlgArcPropertiesTab.TabItems.RemoveAt(Idx);
                dlgArcPropertiesTab.TabItems.Insert(1, dlgArcPropTabComment);
            }

            // Paste is enabled only if the clipboard holds text when the dialog opens; this check
            // is not repeated later.
            DataPackageView dataPackageView = Clipboard.GetContent();
            if (dataPackageView.Contains(StandardDataFormats.Text))
            {
                dlgArcPropCommentPasteBtn.IsEnabled = true;
            }
            else
            {
                dlgArcPropCommentPasteBtn.IsEnabled = false;
            }

            // Applied after the comment tab moves, so dlgStartPage indexes the reordered tabs; the
            // tab view is made visible only once setup is complete.
            dlgArcPropertiesTab.SelectedIndex = dlgStartPage;
            dlgArcPropertiesTab.Visibility = Visibility.Visible;

        }


        void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Only raises the flag; the dialog still closes through the default button behaviour.
            StopEverything = true;

        }
    }
}
