/*
 * A dialog that lists other archives a selection can be copied into, lets the user tick them, and
 * hands back the choices through its public mo properties. The caller fills mArchiveInput and
 * moLaunchingArchive before showing it, because the Opened handler rebuilds the list from them
 * each time. The primary button stays disabled until at least one entry is ticked. Clicking it
 * copies the ticked paths and the option controls into the result properties. The secondary button
 * clears the path results and resets both flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using PridaRo.Utils;

namespace PridaRo.Dialogs {
    public sealed partial class dlgMultiOpen : ContentDialog {
        /// <summary>
        /// Matched against each input path by exact, case-sensitive string equality, so that
        /// archive is left out of the list. Null is tolerated because the helper methods swap it
        /// for an empty string.
        /// </summary>
        public string moLaunchingArchive;
        public ObservableCollection<moArchiveEntry> mArchive {
            get;
            set;
        }
        public List<string> mArchiveInput {
            get;
            set;
        }
        public string moResult {
            get; set;
        } = string.Empty;
        public List<string> moResults {
            get; set;
        } = [];
        public bool moKeepPath {
            get; set;
        } = true;
        public bool moDelOriginal {
            get; set;
        }
        public SevenZip.CompressionLevel moSelectedCompressionLevel {
            get; set;
        } = SevenZip.CompressionLevel.Normal;
        public MultiOpenOverwriteMode moSelectedOverwriteMode {
            get; set;
        }

        public dlgMultiOpen() {
            InitializeComponent();
            mArchive = [];
            mArchiveInput = [];
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args) {
            CollectSelection();
        }

        /// <summary>
        /// Only the paths and the two flags are reset here. The compression level and overwrite
        /// mode keep whatever values they already had.
        /// </summary>
        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args) {
            moResult = string.Empty;
            moResults.Clear();
            moKeepPath = true;
            moDelOriginal = false;
        }

        private void CollectSelection() {
            // Paths keep the order of mArchive, which follows the order of mArchiveInput.
            moResults = [.. mArchive
                .Where(entry => entry.moIsSelected)
                .Select(entry => entry.moFullPath)];

            // Holds the first ticked path, or an empty string when nothing is ticked.
            moResult = moResults.FirstOrDefault() ?? string.Empty;
            // An indeterminate (null) checkbox counts as false, even though moKeepPath starts out
            // true.
            moKeepPath = cbMoDlgKeepPath.IsChecked ?? false;
            moDelOriginal = cbMoDlg.IsChecked ?? false;
            moSelectedCompressionLevel = GetCompressionLevel();
            moSelectedOverwriteMode = GetOverwriteMode();
        }

        private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args) {
            // Clearing first keeps a reused dialog instance from listing the same archives twice.
            mArchive.Clear();

            bool canCopySourceSelection = SupportsAddingToSourceArchive() || SupportsDeletingFromSourceArchive();
            cbMoDlg.Visibility = canCopySourceSelection ? Visibility.Visible : Visibility.Collapsed;

            // A hidden checkbox is forced off so a stale tick cannot turn moDelOriginal on.
            if (!canCopySourceSelection) {
                cbMoDlg.IsChecked = false;
            }

            foreach (string path in mArchiveInput) {
                if (path.Equals(moLaunchingArchive)) {
                    continue;
                }

                // Inputs whose extension fails CanDoAdd are skipped. A path with no extension is
                // checked as an empty string.
                if (!FileUtils.CanDoAdd(System.IO.Path.GetExtension(path))) {
                    continue;
                }

                moArchiveEntry entry = new();
                entry.moArchiveName = System.IO.Path.GetFileName(path);
                entry.moArchivePath = System.IO.Path.GetDirectoryName(path);
                entry.moArchiveIcon = FileUtils.GetFileIcon(path, FileUtils.mIconSize.mLarge);
                entry.moFullPath = path;
                mArchive.Add(entry);
            }

            // A lone candidate is ticked in advance, so the primary button can be used straight
            // away.
            if (mArchive.Count == 1) {
                mArchive[0].moIsSelected = true;
            }

            // This call is needed because moIsSelected is set directly above, which raises no
            // checkbox event.
            UpdateCopyButtonState();
        }

        private bool SupportsAddingToSourceArchive() {
            return FileUtils.CanDoAdd(System.IO.Path.GetExtension(moLaunchingArchive ?? string.Empty));
        }

        private bool SupportsDeletingFromSourceArchive() {
            string archivePath = moLaunchingArchive ?? string.Empty;
            string ext = System.IO.Path.GetExtension(archivePath);

            // The tar check takes the whole file name, because GetExtension on "a.tar.gz" returns
            // only ".gz".
            return FileUtils.IsZipType(ext)
                || FileUtils.Is7zType(ext)
                || IsTarArchivePath(archivePath);
        }

        private static bool IsTarArchivePath(string archivePath) {
            string fileName = System.IO.Path.GetFileName(archivePath ?? string.Empty);

            // The file name is tested against both compound suffixes such as ".tar.gz" and single
            // ones such as ".tgz". Case is ignored, so "A.TAR.XZ" matches.
            return fileName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.gz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tgz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.bz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tbz2", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.xz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.zx", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".txz", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".tar.z", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(".taz", StringComparison.OrdinalIgnoreCase);
        }

        private void ArchiveCheckBox_Changed(object sender, RoutedEventArgs e) {
            UpdateCopyButtonState();
        }

        private void UpdateCopyButtonState() {
            // An empty list also leaves the button disabled.
            IsPrimaryButtonEnabled = mArchive.Any(entry => entry.moIsSelected);
        }

        private SevenZip.CompressionLevel GetCompressionLevel() {
            // Tag names are not matched one-to-one: "Fastest" maps to Fast, "Fast" maps to Low,
            // and "Maximum" maps to High. No selection, a missing tag or an unknown tag falls back
            // to Normal.
            return (moCompressionLevel.SelectedItem as ComboBoxItem)?.Tag?.ToString() switch {
                "None" => SevenZip.CompressionLevel.None,
                "Fastest" => SevenZip.CompressionLevel.Fast,
                "Fast" => SevenZip.CompressionLevel.Low,
                "Maximum" => SevenZip.CompressionLevel.High,
                "Ultra" => SevenZip.CompressionLevel.Ultra,
                _ => SevenZip.CompressionLevel.Normal
            };
        }

        private MultiOpenOverwriteMode GetOverwriteMode() {
            // No selection or an unrecognized tag gives OverwriteAlways.
            return (moOverwriteMode.SelectedItem as ComboBoxItem)?.Tag?.ToString() switch {
                "OverwriteIfNewer" => MultiOpenOverwriteMode.OverwriteIfNewer,
                "KeepBoth" => MultiOpenOverwriteMode.KeepBoth,
                _ => MultiOpenOverwriteMode.OverwriteAlways
            };
        }
    }

    /// <summary>
    /// One row per candidate archive. moIsSelected is the flag that CollectSelection and
    /// UpdateCopyButtonState read.
    /// </summary>
    public class moArchiveEntry {
        public string moArchiveName { get; set; }
        public string moArchivePath { get; set; }
        public string moFullPath { get; set; }
        public bool moIsSelected { get; set; }
        public Microsoft.UI.Xaml.Media.Imaging.BitmapImage moArchiveIcon {
            get; set;
        }
    }
}
