/*
 * Backs the disk-space, comment and hash parts of the archive properties dialog, and builds a
 * shareable QR code. Drive refreshes fill drvEntries, and each change of drive, toggle or
 * extension selection reruns CalcDiskSpace. CalcDiskSpace sums the chosen entries through
 * GetSelInfo and colours a status border by whether they fit on the drive. Comment edits are
 * compared against OrigComment to enable buttons and are written into the ZIP with SharpZipLib.
 * Hash export writes every hEntries item to a text file, stamped with a network time.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System.IO;
using Windows.Storage;
using Windows.ApplicationModel.DataTransfer;
using ZXing;
using ZXing.Common;
using ZXing.Windows.Compatibility;
using System.Drawing;
using System.Drawing.Imaging;
using PridaRo.Models;
using Microsoft.UI.Xaml.Controls.Primitives;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using static PridaRo.Utils.FileUtils;
using static System.Net.Mime.MediaTypeNames;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI;
using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Utils;
using static PridaRo.Utils.StringUtils;
using System;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage.Pickers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using WinRT;
using System.Data.Common;
using static PridaRo.Utils.FileUtils;

namespace PridaRo.Dialogs;

public sealed partial class dlgArcProperties : ContentDialog
{
    private Bitmap GenerateQrCodeBitmap(string inHash, int cWidth = 100, int cHeight = 100, int cMargin = 3)
    {
        var options = new ZXing.Common.EncodingOptions();
        options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.L);
        options.Width = cWidth;
        options.Height = cHeight;
        options.Margin = cMargin;

        var qrCodeWriter = new ZXing.Windows.Compatibility.BarcodeWriter
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new EncodingOptions
            {
                Height = cHeight,
                Width = cWidth,
                Margin = cMargin
            }

        };

        // Replaces the initializer's options, so the output keeps the same size and margin and
        // also gains the L error-correction hint.
        qrCodeWriter.Options = options;
        return qrCodeWriter.Write(inHash);
    }

    /// <summary>
    /// Rebuilds the drive list from scratch on each refresh. Clearing first keeps repeated
    /// refreshes from adding duplicate drives. Drives are read one at a time, awaiting the icon,
    /// free space and capacity for each before moving to the next.
    /// </summary>
    async void PopulateDriveList()
    {
        drvEntries.Clear();
        DriveInfo[] allDrives = DriveInfo.GetDrives();
        foreach (DriveInfo d in allDrives)
        {
            // Only fixed and removable drives are listed. Network, optical and other drive types
            // are skipped.
            if (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
            {
                string tag = d.Name;

                var thumb = await PridaRo.Utils.FileUtils.GetSvgHardDiskIcon(tag);
                BitmapImage dImg = new BitmapImage();
                dImg.SetSource(thumb);

                long availFreeSpace = 0;
                long capacity = 0;

                availFreeSpace = await GetFreeSpace(tag);
                capacity = await GetCapacity(tag);

                // dAvailFreeSpace stores capacity minus free bytes, while the formatted field
                // shows the free bytes. For example, 500 GB capacity with 120 GB free stores 380
                // GB. CalcDiskSpace subtracts this value from dTotSize to get the 120 GB back.
                DrvEntry cDrv = new DrvEntry()
                {
                    dName = d.Name,
                    dType = d.DriveType,
                    dAvailFreeSpace = capacity - availFreeSpace,
                    dTotSize = capacity,
                    dTotSizeFormatted = PridaRo.Utils.FileUtils.FormatSize(capacity, sSuffixes, pSuffixes),
                    dIcon = dImg,
                    dAvailFreeSpaceFormatted = PridaRo.Utils.FileUtils.FormatSize(availFreeSpace, sSuffixes, pSuffixes)
                };
                drvEntries.Add(cDrv);
            }
        }
    }

    private void dscExtList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        CalcDiskSpace();
    }

    /// <summary>
    /// Returns (file count, total original size) in that order. With the toggle off, or with no
    /// extension selected, the result is the whole-archive totals from inArcStats.
    /// </summary>
    async Task<Tuple<int, long>> GetSelInfo()
    {
        long oSize = 0;
        int inFiles = 0;
        if (dlgArcPropDscSelType.IsOn == false)
        {
            oSize = inArcStats.TotOrigSize;
            inFiles = inArcStats.ArcEntriesCount;
        }
        else
        {
            if (dscExtList.SelectedItems.Count > 0)
            {
                // Shows the busy indicator and locks the extension list while the entries are
                // summed.
                busyDsc.IsEnabled = true;
                busyDsc.Visibility = Visibility.Visible;
                dscExtList.IsEnabled = false;
                foreach (ExtEntry lItem in dscExtList.SelectedItems)
                {
                    // Path.GetExtension includes the dot, for example ".txt", and Equals compares
                    // case-sensitively, so ".TXT" entries do not match a ".txt" item. Directories
                    // are excluded even when their name ends in the extension.
                    List<ArcEntry> matchingEntries = new List<ArcEntry>(inArcStats.EntryList.Where(x => (Path.GetExtension(x.Filename).Equals(lItem.fExt) && !x.IsDirectory)));
                    inFiles += matchingEntries.Count();
                    foreach (var itm in matchingEntries)
                    {
                        oSize += itm.FileOrigSize;
                    }
                }
                busyDsc.IsEnabled = false;
                busyDsc.Visibility = Visibility.Collapsed;
                // Restores the list's enabled state to follow the toggle instead of simply turning
                // it on.
                dscExtList.IsEnabled = dlgArcPropDscSelType.IsOn;
            }
            else
            {
                return new Tuple<int, long>(inArcStats.ArcEntriesCount, inArcStats.TotOrigSize);
            }
        }

        return new Tuple<int, long>(inFiles, oSize);
    }

    /// <summary>
    /// The count and size labels are updated even when no drive is chosen. The fit check and colour
    /// run only when a DrvEntry is selected.
    /// </summary>
    async void CalcDiskSpace()
    {
        var (SelCnt, SelSize) = await GetSelInfo();
        dscOutFileCount.Text = SelCnt.ToString();
        dscOutSelSize.Text = PridaRo.Utils.FileUtils.FormatSize(SelSize, sSuffixes, pSuffixes);

        if (drvList1.SelectedItem is not DrvEntry)
            return;
        // Recovers the drive's free bytes: total minus the stored value (capacity minus free)
        // equals free.
        long fDrv = (drvList1.SelectedItem as DrvEntry).dTotSize - (drvList1.SelectedItem as DrvEntry).dAvailFreeSpace;
        dscFreeDiskSpace.Text = (drvList1.SelectedItem as DrvEntry).dAvailFreeSpaceFormatted;

        // Equality counts as not fitting. For example, a 120 GB selection on a drive with exactly
        // 120 GB free turns the border red.
        if (SelSize >= fDrv)
        {
            dscBorderStatus3.Background = new SolidColorBrush(Colors.Red);
        }
        else
        {
            dscBorderStatus3.Background = new SolidColorBrush(Colors.Green);
        }
    }

    /// <summary>
    /// The extension list can be used only while the toggle is on. Recalculating switches between
    /// whole-archive and per-extension totals.
    /// </summary>
    private void ToggleSwitch_Toggled(object sender, RoutedEventArgs e)
    {
        dscExtList.IsEnabled = (sender as ToggleSwitch).IsOn;
        CalcDiskSpace();
    }

    private void dlgArcPropDscUpdDrives_Click(object sender, RoutedEventArgs e)
    {
        PopulateDriveList();
    }

    private void drvList1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectedIndex is -1 when nothing is selected, for example after the drive list is
        // cleared. The toggle is then disabled and no calculation runs.
        if ((sender as ComboBox).SelectedIndex < 0)
        {
            dlgArcPropDscSelType.IsEnabled = false;
            return;
        }
        else
        {
            dlgArcPropDscSelType.IsEnabled = true;
        }

        CalcDiskSpace();
    }

    private void dlgArcPropCommentTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Save, Copy and Delete need non-empty text. Update is enabled whenever the text differs
        // from the last saved comment, so clearing a non-empty comment still allows an update.
        dlgArcPropCommentSaveBtn.IsEnabled = !(sender as TextBox).Text.Equals(string.Empty);
        dlgArcPropCommentUpdateBtn.IsEnabled = !(sender as TextBox).Text.Equals(OrigComment);
        dlgArcPropCommentCopyBtn.IsEnabled = !(sender as TextBox).Text.Equals(string.Empty);
        dlgArcPropCommentDeleteBtn.IsEnabled = !(sender as TextBox).Text.Equals(string.Empty);
    }

    private void dlgArcPropCommentUpdateBtn_Click(object sender, RoutedEventArgs e)
    {
        string Msg = GetResString("dlgArcPropCommentUpdateMsg");

        UpdateCommentInArchive(Msg, 2000);
    }

    /// <summary>
    /// Writes the text box contents as the archive comment. BeginUpdate, SetComment and
    /// CommitUpdate must run in that order, and SharpZipLib rewrites the file on commit. The using
    /// block closes the archive before the in-memory state is updated.
    /// </summary>
    async void UpdateCommentInArchive(string msg, int duration)
    {
        using (ZipFile ActZipFile = new ZipFile(ActiveFile.Path))
        {
            ActZipFile.BeginUpdate();
            ActZipFile.SetComment(dlgArcPropCommentTextBox.Text);
            ActZipFile.CommitUpdate();
        }

        // Moving the baseline to the new text makes later TextChanged comparisons treat it as
        // unchanged. The dialog's stats then carry the same comment.
        OrigComment = dlgArcPropCommentTextBox.Text;
        inArcStats.ArcComment = OrigComment;

        dlgArcPropCommentUpdateBtn.IsEnabled = false;
        // A blank message or a zero duration skips the notification after the archive is written.
        // The duration is not otherwise applied here.
        if (msg.Equals(string.Empty) || duration.Equals(0))
            return;

        CommentUpdatedNotification.Title = msg;
        CommentUpdatedNotification.IsOpen = true;
    }

    private void dlgArcPropCommentCopyBtn_Click(object sender, RoutedEventArgs e)
    {
        DataPackage dataPackage = new DataPackage();
        string cFeedBack = string.Empty;
        dataPackage.RequestedOperation = DataPackageOperation.Copy;

        // A non-empty selection is copied instead of the whole text. The feedback message tells
        // the user which of the two was copied.
        if (dlgArcPropCommentTextBox.SelectedText != string.Empty)
        {
            dataPackage.SetText(dlgArcPropCommentTextBox.SelectedText);
            cFeedBack = GetResString("dlgArcPropCommentSelectionCopied");
        }
        else
        {
            dataPackage.SetText(dlgArcPropCommentTextBox.Text);
            cFeedBack = GetResString("dlgArcPropCommentTextCopied");
        }

        Clipboard.SetContent(dataPackage);

        CommentUpdatedNotification.Title = cFeedBack;
        CommentUpdatedNotification.IsOpen = true;
    }

    private async void dlgArcPropCommentLoadBtn_Click(object sender, RoutedEventArgs e)
    {
        // An empty or whitespace result means no file was picked, and nothing changes. Setting
        // Text raises TextChanged, which updates the button states.
        string fComment = await OpenFilePath([".txt"], PickerLocationId.Desktop, PickerViewMode.List);

        if (!string.IsNullOrWhiteSpace(fComment))
        {
            string commentText = await File.ReadAllTextAsync(fComment);
            dlgArcPropCommentTextBox.Text = commentText;
            
            var msg = string.Format(GetResString("dlgArcPropCommentLoaded"), fComment);
            CommentUpdatedNotification.Title = msg;
            CommentUpdatedNotification.IsOpen = true;
        }
    }

    private async void dlgArcPropCommentSaveBtn_Click(object sender, RoutedEventArgs e)
    {
        List<Tuple<string, List<string>>> filterChoices = new List<Tuple<string, List<string>>>
        {
            new Tuple<string, List<string>>(GetResString("fltPlainText"), new List<string> { GetResString("fltPlainTextExt") })
        };

        // Offers a plain-text filter and the default name "zgx_comment". The comment is then
        // written as it stands in the text box, replacing any existing content of the chosen file.
        string fComment = await SaveFilePath(filterChoices, PickerLocationId.DocumentsLibrary, "zgx_comment");
        if (!string.IsNullOrWhiteSpace(fComment))
        {
            await File.WriteAllTextAsync(fComment, dlgArcPropCommentTextBox.Text);

            var msg = string.Format(GetResString("dlgArcPropCommentSaved"), fComment);
            CommentUpdatedNotification.Title = msg;
            CommentUpdatedNotification.IsOpen = true;
        }
    }

    #region "Hash routines"

    private void btnCopyHash_Click(object sender, RoutedEventArgs e)
    {
        // The hash string travels in the clicked button's Tag, so one handler serves every hash
        // row.
        var hashValue = ((sender as Button).Tag).ToString();
        CopyTextToClipboard(hashValue);
        CopiedToClipboardNotification.Title = GetResString("HashCopied");
        CopiedToClipboardNotification.IsOpen = true;
    }

    /// <summary>
    /// The file holds, for each hash entry, a "name:" line, the hash and a dashed separator. A
    /// second separator follows, then a single-space line, then a closing line with the network
    /// time in UTC and the time server's name.
    /// </summary>
    private async void mnuHash2Txt_Click(object sender, RoutedEventArgs e)
    {
        string cFileName = Path.GetFileName(ActiveFile.Name);
        string defSave = $"{cFileName}_hash.txt";

        List<Tuple<string, List<string>>> filterChoices = new List<Tuple<string, List<string>>>
        {
            new Tuple<string, List<string>>(GetResString("fltPlainText"), new List<string> { GetResString("fltPlainTextExt") })
        };

        // The default name adds "_hash.txt" to the archive's file name, for example
        // "data.zip_hash.txt". Cancelling the picker ends the method before any network call is
        // made.
        string file = await SaveFilePath(filterChoices, PickerLocationId.Desktop, defSave);
        if (string.IsNullOrWhiteSpace(file))
            return;

        List<string> fContents = new List<string>();

        foreach (var item in hEntries)
        {
            fContents.Add($"{item.AlgoName}:");
            fContents.Add(item.AlgoHash);
            fContents.Add("--------------------------------------------");

        }

        // Returns an index into NetUtils.timeServers together with the time, and the index is used
        // to find the server name for the closing line.
        var (server, time) = await NetUtils.GetNetworkTimeAsync();
        var tServer = NetUtils.timeServers[server];

        fContents.Add("--------------------------------------------");

        fContents.Add(" ");
        var finalMsg = string.Format(GetResString("HashExportFinalMsg"), time.ToUniversalTime().ToString(), tServer);
        fContents.Add(finalMsg);

        if (!string.IsNullOrWhiteSpace(file))
        {
            await File.WriteAllLinesAsync(file, fContents);

            CopiedToClipboardNotification.Title = GetResString("HashExported");
            CopiedToClipboardNotification.IsOpen = true;
        }
    }

    private async void mnuHash2Pdf_Click(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Opens the teaching tip that explains hash generation.
    /// </summary>
    private void dlgHashCalcHelpBtn_Click(object sender, RoutedEventArgs e)
    {
        dlgArcPropHashGenBtnTip.IsOpen = true;
    }

    #endregion

    private async void dlgArcPropMainShareInfoAsQrCode_Click(object sender, RoutedEventArgs e)
    {
        // Each line comes from a resource format string filled with a value shown in the dialog.
        // Ratio gauges are rounded to whole percents, for example 37.6 becomes "38%". The last
        // line has no trailing newline.
        var qrInfo = string.Format(GetResString("dlgArcPropInfoQrMain"), aDisplayName) + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrSize"), dlgSizeTxtValue.Text) + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrContents"), dlgContentsTxtValue.Text) + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrAttributes"), dlgAttrsTxtValue.Text) + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrLastModTime"), dlgWriteTxtValue.Text) + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrMinRatio"), Math.Round(rgMinRatio.Value) + "%") + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrAvgRatio"), Math.Round(rgAvgRatio.Value) + "%") + Environment.NewLine;
        qrInfo += string.Format(GetResString("dlgArcPropInfoQrMaxRatio"), Math.Round(rgMaxRatio.Value) + "%");

        // A 300 by 300 pixel code with a margin of 6, larger than the method's 100 by 100 default.
        var outQrBmp = GenerateQrCodeBitmap(qrInfo, 300, 300, 6);

        List<Tuple<string, List<string>>> filterChoices = new List<Tuple<string, List<string>>>()
        {
            new Tuple<string, List<string>>(GetResString("fltPNG"), [GetResString("fltPNGExt")])
        };

        var sFile = await SaveFile(filterChoices, Windows.Storage.Pickers.PickerLocationId.Downloads);

        // A null file means the picker was cancelled, and nothing is written. Otherwise the bitmap
        // is saved as PNG into the opened stream, which the using block closes.
        if (sFile != null)
        {
            using (var oFile = await sFile.OpenStreamForWriteAsync())
            {
                outQrBmp.Save(oFile, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }
}
