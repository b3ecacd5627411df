/*
 * A dialog that shows and edits the file system attributes of the path in aFile, using one
 * checkbox per attribute flag. When it opens, it reads the current attributes into faOriginal and
 * ticks the matching boxes. The primary button writes the combined ticked flags to the path. The
 * secondary button writes faOriginal back and resets the boxes. aFile must be set before the
 * dialog opens, because Opened reads it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.IO;
using PridaRo.Utils;
using Windows.Foundation;
using Windows.Foundation.Collections;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PridaRo.Dialogs
{
    public sealed partial class dlgAttributesEditor : ContentDialog
    {
        // Properties
        public string aFile { get; set; }
        /// <summary>
        /// Attributes read when the dialog opens; the secondary button restores them and
        /// SetupOptions falls back to them.
        /// </summary>
        public FileAttributes faOriginal;

        public dlgAttributesEditor()
        {
            this.InitializeComponent();
        }

        private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Starts empty so that only ticked boxes contribute flags; any flag left unticked is
            // absent from the value written below.
            FileAttributes fAttrs = FileAttributes.None;

            // Set archive flag first
            FileUtils.SetStorageFileAttributes(aFile, FileUtils.GetStorageFileAttributes(aFile) | FileAttributes.Archive);

            // Set current file/folder attributes
            if (dlgAttribArchiveCb.IsChecked.Value) { fAttrs |= FileAttributes.Archive; }
            if (dlgAttribCompressedCb.IsChecked.Value) { fAttrs |= FileAttributes.Compressed; }
            if (dlgAttribDirectoryCb.IsChecked.Value) { fAttrs |= FileAttributes.Directory; }
            if (dlgAttribSystemCb.IsChecked.Value) { fAttrs |= FileAttributes.System; }
            if (dlgAttribHiddenCb.IsChecked.Value) { fAttrs |= FileAttributes.Hidden; }
            if (dlgAttribReadOnlyCb.IsChecked.Value) { fAttrs |= FileAttributes.ReadOnly; }
            if (dlgAttribEncryptedCb.IsChecked.Value) { fAttrs |= FileAttributes.Encrypted; }
            if (dlgAttribIntegrityCb.IsChecked.Value) { fAttrs |= FileAttributes.IntegrityStream; }
            if (dlgAttribNoScrubDataCb.IsChecked.Value) { fAttrs |= FileAttributes.NoScrubData; }
            if (dlgAttribNotIndexedCb.IsChecked.Value) { fAttrs |= FileAttributes.NotContentIndexed; }
            if (dlgAttribOfflineCb.IsChecked.Value) { fAttrs |= FileAttributes.Offline; }
            if (dlgAttribTemporaryCb.IsChecked.Value) { fAttrs |= FileAttributes.Temporary; }
            // The value passed holds exactly the ticked flags, so ticking only Hidden and ReadOnly
            // writes Hidden | ReadOnly.
            FileUtils.SetStorageFileAttributes(aFile, fAttrs);
        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Restores the attributes captured in Opened; SetupOptions is then called without an
            // argument, so it re-ticks the boxes from faOriginal.
            FileUtils.SetStorageFileAttributes(aFile, faOriginal);
            SetupOptions();
        }

        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            // Captured before SetupOptions runs, because SetupOptions with no argument reads
            // faOriginal.
            faOriginal = FileUtils.GetStorageFileAttributes(aFile);
            SetupOptions();
        }

        private void SetupOptions(FileAttributes fAttrs = FileAttributes.None)
        {
            // None doubles as "use the original", so passing None explicitly shows faOriginal
            // rather than clearing every box.
            if (fAttrs == FileAttributes.None) { fAttrs = faOriginal; }
            // Each box is ticked when its bit is set in fAttrs; for example, Archive | Hidden
            // ticks only the Archive and Hidden boxes.
            dlgAttribArchiveCb.IsChecked = (fAttrs & (FileAttributes.Archive)) == FileAttributes.Archive;
            dlgAttribCompressedCb.IsChecked = (fAttrs & (FileAttributes.Compressed)) == FileAttributes.Compressed;
            dlgAttribDirectoryCb.IsChecked = (fAttrs & (FileAttributes.Directory)) == FileAttributes.Directory;
            dlgAttribSystemCb.IsChecked = (fAttrs & (FileAttributes.System)) == FileAttributes.System;
            dlgAttribHiddenCb.IsChecked = (fAttrs & (FileAttributes.Hidden)) == FileAttributes.Hidden;
            dlgAttribReadOnlyCb.IsChecked = (fAttrs & (FileAttributes.ReadOnly)) == FileAttributes.ReadOnly;
            dlgAttribEncryptedCb.IsChecked = (fAttrs & (FileAttributes.Encrypted)) == FileAttributes.Encrypted;
            dlgAttribIntegrityCb.IsChecked = (fAttrs & (FileAttributes.IntegrityStream)) == FileAttributes.IntegrityStream;
            dlgAttribNoScrubDataCb.IsChecked = (fAttrs & (FileAttributes.NoScrubData)) == FileAttributes.NoScrubData;
            dlgAttribNotIndexedCb.IsChecked = (fAttrs & (FileAttributes.NotContentIndexed)) == FileAttributes.NotContentIndexed;
            dlgAttribOfflineCb.IsChecked = (fAttrs & (FileAttributes.Offline)) == FileAttributes.Offline;
            dlgAttribTemporaryCb.IsChecked = (fAttrs & (FileAttributes.Temporary)) == FileAttributes.Temporary;
        }
    }
}
