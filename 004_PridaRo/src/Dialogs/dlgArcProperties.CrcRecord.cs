using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.Storage.Provider;
using Windows.System;
using WinUIEx;
using PridaRo.Models;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    public partial class dlgArcProperties : ContentDialog
    {
        public StorageFile ActiveFile { get; set; }
        public ulong ActiveSize { get; set; }
        public int SelectedIndex { get; set; }
        public List<string> ArchiveExtensions { get; set; }
        public List<ArchiveItemDetails> SelectedItems { get; set; }

        private async void HidLocateTargetSelected(object sender, RoutedEventArgs hqs)
        {
            // The folder opens with the archive already selected in Explorer.
            FolderLauncherOptions zci = new FolderLauncherOptions();
            zci.ItemsToSelect.Add(ActiveFile);
            await Launcher.LaunchFolderPathAsync(Path.GetDirectoryName(ActiveFile.Path), zci);
        }

        private async void Check_Clicked(object sender, RoutedEventArgs e)
        {
            // The dialog closes instead of checking when there is no file or it is no longer on
            // disk.
            if (ActiveFile == null || !File.Exists(ActiveFile.Path))
            {
                this.Hide();
                return;
            }

            (int Crc, DateTime LastModified) = await Task.Run(() =>
            {
                string filePath = ActiveFile.Path;
                int crc = CalculateSevenZipCrc32(filePath);
                DateTime lastModified = File.GetLastWriteTime(filePath);
                return (crc, lastModified);
            });

            // The stored record is a file in the app's install folder with the same name as the
            // archive. GetFileAsync throws if it is absent.
            string appPath = Windows.ApplicationModel.Package.Current.InstalledLocation.Path;
            var folder = await StorageFolder.GetFolderFromPathAsync(appPath);
            string fileName = Path.GetFileName(ActiveFile.Path);
            var file = await folder.GetFileAsync(fileName);

            using (var stream = await file.OpenStreamForReadAsync())
            using (var ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                byte[] bytes = ms.ToArray();

                // The record is read as a fixed 62-byte layout: 24 + 8 bytes kept as is, a 4-byte
                // CRC, two 8-byte FILETIMEs, and 10 trailing bytes (0x18 + 0x08 + 4 + 8 + 8 + 0x0A
                // = 62). A shorter record throws InvalidDataException, and any bytes past 62 are
                // ignored.
                int offset = 0;

                // This reads sequentially from a shared cursor, so the call order below must
                // follow the record layout exactly.
                byte[] Read(int length)
                {
                    if (offset + length > bytes.Length)
                        throw new InvalidDataException("Dati CRC insufficienti nel file .x00");

                    var data = bytes[offset..(offset + length)];
                    offset += length;
                    return data;
                }

                byte[] file24B = Read(0x18);
                byte[] mid8B = Read(0x08);

                byte[] fileCrcBytes = Read(4);
                // BitConverter uses machine byte order, which is little-endian on Windows, so the
                // CRC and FILETIMEs are stored little-endian.
                int fileCrc = BitConverter.ToInt32(fileCrcBytes, 0);

                // The two timestamps are Windows FILETIME values (100-ns ticks since 1601, UTC),
                // converted to local time so they compare directly with File.GetLastWriteTime,
                // which returns local time.
                long file1FiletimeRaw = BitConverter.ToInt64(Read(8), 0);
                DateTime file1Date = DateTime.FromFileTimeUtc(file1FiletimeRaw).ToLocalTime();
                long file2FiletimeRaw = BitConverter.ToInt64(Read(8), 0);
                DateTime file2Date = DateTime.FromFileTimeUtc(file2FiletimeRaw).ToLocalTime();

                byte[] final10B = Read(0x0A);

                var HodItems = new List<Inline>();

                // A match on either stored timestamp counts as the same archive. If neither
                // matches, this line is left out and only the checksum result appears.
                if (LastModified == file1Date)
                {
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon
                    {
                        Glyph = "\uE930",
                        FontSize = 14,
                        Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57))
                    });
                    stackName.Children.Add(new TextBlock
                    {
                        Text = "ZIP 2.0 compatible",
                        VerticalAlignment = VerticalAlignment.Center,
                        FontSize = 12,
                        Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57))
                    });
                    HodItems.Add(new InlineUIContainer { Child = stackName });
                    HodItems.Add(new LineBreak());
                }
                else if (LastModified == file2Date)
                {
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon { Glyph = "\uE930", FontSize = 14, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57)) });
                    stackName.Children.Add(new TextBlock { Text = "ZIP 2.0 compatible", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57)) });
                    HodItems.Add(new InlineUIContainer { Child = stackName });
                    HodItems.Add(new LineBreak());
                }

                if (fileCrc == Crc)
                {
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon { Glyph = "\uE930", FontSize = 14, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57)) });
                    stackName.Children.Add(new TextBlock { Text = "The two checksums match", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 137, 170, 57)) });
                    HodItems.Add(new InlineUIContainer { Child = stackName });
                    HodItems.Add(new LineBreak());
                }
                else
                {
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon { Glyph = "\uE783", FontSize = 14, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    stackName.Children.Add(new TextBlock { Text = "ERROR: CRC32 mismatch", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    HodItems.Add(new InlineUIContainer { Child = stackName });
                    HodItems.Add(new LineBreak());
                }

                // A stored CRC of zero is treated as unreadable, so no copy button is offered for
                // it.
                if (fileCrc != 0)
                {
                    var style = (Style)Application.Current.Resources["SubtleActionButtonStyle"];
                    var attr = new System.Drawing.FontFamily("Segoe Fluent Icons");
                    var button = new HoverButton
                    {
                        Padding = new Thickness(6),
                        Width = 30,
                        Height = 30,
                        Background = new SolidColorBrush(ColorHelper.FromArgb(0, 255, 255, 255)),
                        BorderThickness = new Thickness(0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Style = style,
                        CurrentFontFamily = new FontFamily(attr.Name),
                        Content = "\uE8C4",
                        Tag = fileCrc
                    };
                    // The lambda captures this fileCrc value, so each button copies the checksum
                    // it was built with.
                    button.Click += (s, e) => CopyCrc32(fileCrc);
                    var cont = new InlineUIContainer { Child = button };
                    HodItems.Add(cont);
                }
                else
                {
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon { Glyph = "\uE783", FontSize = 14, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    stackName.Children.Add(new TextBlock { Text = "ERROR: Unable to read checksum", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    HodItems.Add(new InlineUIContainer { Child = stackName });
                    HodItems.Add(new LineBreak());
                }

                // Inlines are rebuilt from scratch so that pressing Check again replaces the
                // previous result instead of appending to it.
                TxbFooterText.Inlines.Clear();
                foreach (var itm in HodItems)
                {
                    TxbFooterText.Inlines.Add(itm);
                }
            }
        }

        private async void crcmod_Clicked(object sender, RoutedEventArgs e)
        {
            if (ActiveFile == null || !File.Exists(ActiveFile.Path))
            {
                this.Hide();
                return;
            }

            (int Crc, DateTime LastModified) = await Task.Run(() =>
            {
                string filePath = ActiveFile.Path;
                int crc = CalculateSevenZipCrc32(filePath);
                DateTime lastModified = File.GetLastWriteTime(filePath);
                return Tuple.Create(crc, lastModified);
            });

            // This is read again after hashing, so the written timestamp reflects the file's state
            // at this moment.
            DateTime lastModified = File.GetLastWriteTime(ActiveFile.Path);

            string appPath = Windows.ApplicationModel.Package.Current.InstalledLocation.Path;
            var folder = await StorageFolder.GetFolderFromPathAsync(appPath);
            string fileName = Path.GetFileName(ActiveFile.Path);
            var file = await folder.GetFileAsync(fileName);

            using (var stream = await file.OpenStreamForReadAsync())
            using (var ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                byte[] bytes = ms.ToArray();

                int offset = 0;

                byte[] Read(int length)
                {
                    if (offset + length > bytes.Length)
                        throw new InvalidDataException("Dati CRC insufficienti nel file .x00");

                    var data = bytes[offset..(offset + length)];
                    offset += length;
                    return data;
                }

                byte[] file24B = Read(0x18);
                byte[] mid8B = Read(0x08);

                byte[] fileCrcBytes = Read(4);
                int fileCrc = BitConverter.ToInt32(fileCrcBytes, 0);

                long file1FiletimeRaw = BitConverter.ToInt64(Read(8), 0);
                DateTime file1Date = DateTime.FromFileTimeUtc(file1FiletimeRaw).ToLocalTime();
                long file2FiletimeRaw = BitConverter.ToInt64(Read(8), 0);
                DateTime file2Date = DateTime.FromFileTimeUtc(file2FiletimeRaw).ToLocalTime();

                byte[] final10B = Read(0x0A);

                // The record is rebuilt in the same 62-byte order it was read: the first 32 bytes
                // unchanged, the new CRC, two FILETIMEs, then the original 10 trailing bytes.
                var newBytes = file24B.Concat(mid8B).ToArray();
                newBytes = newBytes.Concat(BitConverter.GetBytes(Crc)).ToArray();

                // The current timestamp goes first. The slot that did not match keeps a previous
                // timestamp second.
                if (LastModified == file1Date)
                {
                    newBytes = newBytes.Concat(BitConverter.GetBytes(lastModified.ToFileTimeUtc())).ToArray();
                    newBytes = newBytes.Concat(BitConverter.GetBytes(file2FiletimeRaw)).ToArray();
                }
                else
                {
                    newBytes = newBytes.Concat(BitConverter.GetBytes(lastModified.ToFileTimeUtc())).ToArray();
                    newBytes = newBytes.Concat(BitConverter.GetBytes(file1Date.ToFileTimeUtc())).ToArray();
                }

                newBytes = newBytes.Concat(final10B).ToArray();

                using (var newSt = new MemoryStream(newBytes))
                using (var writeStr = await file.OpenStreamForWriteAsync())
                {
                    // The stream is truncated before writing, so no bytes from a longer old record
                    // remain after the new 62 bytes.
                    writeStr.SetLength(0);
                    await newSt.CopyToAsync(writeStr);
                }

                // The dialog closes only when the update completes. Any other status shows an
                // error in place of the footer content.
                var status = await CachedFileManager.UpdateContentAsync(file);
                if (status == FileUpdateStatus.Complete)
                {
                    this.Hide();
                }
                else
                {
                    TxbFooterText.Inlines.Clear();
                    var stackName = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
                    stackName.Children.Add(new FontIcon { Glyph = "\uE783", FontSize = 14, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    stackName.Children.Add(new TextBlock { Text = "ERROR: CRC32 modification failed", VerticalAlignment = VerticalAlignment.Center, FontSize = 12, Foreground = new SolidColorBrush(ColorHelper.FromArgb(255, 231, 44, 34)) });
                    TxbFooterText.Inlines.Add(new InlineUIContainer { Child = stackName });
                    TxbFooterText.Inlines.Add(new LineBreak());
                }
            }
        }

        /// <summary>
        /// The result is standard CRC-32, the same as the ZIP and 7z checksum, computed over the
        /// whole file in 80 KB chunks. The uint value is reinterpreted as int without a range
        /// check. For example, 0xFFFFFFFF becomes -1.
        /// </summary>
        private int CalculateSevenZipCrc32(string filePath)
        {
            var crc32 = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            using var fileStream = File.OpenRead(filePath);
            byte[] buffer = new byte[81920];
            int read;
            while ((read = fileStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                crc32.Update(new ArraySegment<byte>(buffer, 0, read));
            }
            uint crcUnsigned = unchecked((uint)crc32.Value);
            return unchecked((int)crcUnsigned);
        }

        void CopyCrc32(int fileCrc)
        {
            DataPackage dataPackage = new DataPackage();
            dataPackage.RequestedOperation = DataPackageOperation.Copy;
            StringBuilder sb = new StringBuilder();
            sb.Append("CRC32: ");
            sb.Append("\t");
            // "X8" formats the int's raw bits as 8 uppercase hex digits with zero padding, so a
            // negative value such as -1 is copied as FFFFFFFF.
            sb.Append(fileCrc.ToString("X8"));
            dataPackage.SetText(sb.ToString());
            Clipboard.SetContent(dataPackage);
        }

        /// <summary>
        /// The radio buttons are checked in order, and the first one selected wins. When none of
        /// the three is selected, ZipStandard is returned.
        /// </summary>
        public FileBase GetSelectedPasswordType()
        {
            if (rdbNt.IsChecked == true)
            {
                return FileBase.Windows;
            }
            else if (rdbUnix.IsChecked == true)
            {
                return FileBase.Unix;
            }
            else if (rdbMD5.IsChecked == true)
            {
                return FileBase.Unix_MD5;
            }
            else
            {
                return FileBase.ZipStandard;
            }
        }
    }
}
