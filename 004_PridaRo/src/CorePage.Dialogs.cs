/*
 * These CorePage members open modal dialogs about the archive that is currently loaded.
 * InstallArchiveFonts sorts the font entries found in the archive and gives image and volume
 * entries a readable label. It then checks whichever archive backend is in use for encryption and
 * passes the list, the ExtractFontAsync callback and the stored password to the font install
 * dialog. ShowMessage turns a severity code into a default title and a system sound.
 * ShowNestedArchives opens its dialog at once with a loading indicator, scans each nested archive,
 * and then puts a tree of the results in the indicator's place.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using SevenZip;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using PridaRo.Dialogs;
using PridaRo.Models;
using Image = Microsoft.UI.Xaml.Controls.Image;
using IOPath = System.IO.Path;
using StringUtils = PridaRo.Utils.StringUtils;
using ZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;


namespace PridaRo
{
    public sealed partial class CorePage : Page
    {
        /// <summary>
        /// Does nothing while the zip bomb flag is set. Any exception raised while scanning,
        /// parsing paths, opening the zip or showing the dialog becomes an error InfoBar instead of
        /// propagating.
        /// </summary>
        private async Task InstallArchiveFonts()
        {
            if (IsExtractionBlockedByZipBomb)
            {
                return;
            }
            try
            {
                // Sorts by name first and then by path, both ignoring case, so entries with the
                // same font name sit together in a fixed order.
                List<FontsEntry> list = (await FindArchiveFontsAsync()).OrderBy((FontsEntry font) => font.fFontName, StringComparer.OrdinalIgnoreCase).ThenBy((FontsEntry font) => font.fFontPath, StringComparer.OrdinalIgnoreCase)
                    .ToList();
                string extension = IOPath.GetExtension(ActiveFile.Path);
                if (Utils.FileUtils.IsWimType(extension) || Utils.FileUtils.IsVMType(extension))
                {
                    string resString = StringUtils.GetResString((Utils.FileUtils.IsWimType(extension) ? "fontInstallImagePath" : "fontInstallVolumePath"));
                    foreach (FontsEntry current in list)
                    {
                        // For WIM and VM archives, fFontPath holds a zero-based volume index
                        // before the first '|'. For example, "0|Windows/Fonts/arial.ttf" is shown
                        // as volume 1 with path "Windows/Fonts/arial.ttf". A path with no '|'
                        // gives -1 here, Substring then throws, and the outer catch shows the
                        // InfoBar.
                        int separatorIndex = current.fFontPath.IndexOf('|');
                        int volumeIndex = int.Parse(current.fFontPath.Substring(0, separatorIndex), CultureInfo.InvariantCulture);
                        current.SourceLabel = string.Format(CultureInfo.CurrentCulture, resString, volumeIndex + 1, current.fFontPath.Substring(separatorIndex + 1));
                    }
                }
                // Only the first matching backend is checked, in this order: zip, then SQX, then
                // the 7-Zip folder index. If none applies, no password is asked for.
                bool passwordRequired = false;
                if (UsingZip)
                {
                    using ZipFile zipFile = new ZipFile(ActiveFile.Path, (StringCodec)null);
                    passwordRequired = zipFile.Cast<ZipEntry>().Any((ZipEntry entry) => entry.IsCrypted);
                }
                else if (Utils.FileUtils.IsSqxType(IOPath.GetExtension(ActiveFile.Path)))
                {
                    passwordRequired = ArcEntries.Any((ArcEntry entry) => entry.HasPassword);
                }
                else if (sevenZipFolderIndex.Count > 0)
                {
                    // Flattens every folder's entry list, so one encrypted file anywhere means a
                    // password is required.
                    passwordRequired = sevenZipFolderIndex.Values.SelectMany((List<ArchiveFileInfo> entries) => entries).Any((ArchiveFileInfo entry) => entry.Encrypted);
                }
                // The dialog extracts fonts itself through the ExtractFontAsync callback; szpsw
                // fills in any password already entered for this archive.
                dlgInstallFonts dialog = new dlgInstallFonts
                {
                    XamlRoot = Content.XamlRoot,
                    FontEntries = list,
                    ExtractFontAsync = ExtractFontAsync,
                    PasswordRequired = passwordRequired,
                    ArchivePassword = szpsw
                };
                await dialog.ShowAsync();
            }
            catch (Exception)
            {
                ShowInfoBar(StringUtils.GetResString("fontInstallTitle/Text"), StringUtils.GetResString("fontInstallScanFailed"), InfoBarSeverity.Error, mClosable: true, "", "");
            }
        }

        /// <summary>
        /// Just awaits the dialog, discarding its result, for callers that only need to wait until
        /// it closes.
        /// </summary>
        private async Task ShowDialogAsync(ContentDialog dialog)
        {
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Severities 1, 2 and 3 mean info, warning and error. Only these fill in an empty title
        /// and play a sound; 0 or any other value keeps the title as given and stays silent.
        /// </summary>
        private async Task<ContentDialogResult> ShowMessage(string mTitle, string mMessage = "", int mSeverity = 0)
        {
            switch (mSeverity)
            {
                case 1:
                    if (mTitle == "")
                    {
                        mTitle = StringUtils.GetResString("dlgMessageTitleInfo");
                    }
                    System.Media.SystemSounds.Asterisk.Play();
                    break;
                case 2:
                    if (mTitle == "")
                    {
                        mTitle = StringUtils.GetResString("dlgMessageTitleWarning");
                    }
                    System.Media.SystemSounds.Exclamation.Play();
                    break;
                case 3:
                    if (mTitle == "")
                    {
                        mTitle = StringUtils.GetResString("dlgMessageTitleError");
                    }
                    System.Media.SystemSounds.Hand.Play();
                    break;
            }
            dlgMessage dialog = new dlgMessage
            {
                XamlRoot = Content.XamlRoot,
                mTitle = mTitle,
                mMessage = mMessage,
                mSeverity = mSeverity,
                // dlgMessage has no button of its own; without one the message could not be closed.
                CloseButtonText = StringUtils.GetResString("commonOK")
            };
            // Returns the ContentDialogResult, which callers can check after the user closes the
            // message.
            return await dialog.ShowAsync();
        }

        /// <summary>
        /// With no nested archives, shows an info message and returns before any dialog UI is
        /// built.
        /// </summary>
        private async Task ShowNestedArchives()
        {
            if (!HasNestedArchives)
            {
                await ShowMessage(StringUtils.GetResString("localizedMessage9DA9F0E023D9"), StringUtils.GetResString("localizedMessage47131193E3BA"), 1);
                return;
            }
            // The order of the SortedSet decides the order of children under the tree root.
            SortedSet<string> sortedSet = nestedArchiveEntryPaths;
            List<NestedArchiveInfo> nestedArchives = sortedSet.Select((string path) => new NestedArchiveInfo(path)).ToList();
            Microsoft.UI.Xaml.Controls.Grid layoutGrid = new Microsoft.UI.Xaml.Controls.Grid
            {
                RowSpacing = 12.0,
                MinHeight = 420.0
            };
            layoutGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });
            layoutGrid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1.0, GridUnitType.Star)
            });
            Microsoft.UI.Xaml.Controls.TextBlock element = new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = StringUtils.GetResString("localizedMessageFB119D043BE3"),
                TextWrapping = TextWrapping.Wrap
            };
            Microsoft.UI.Xaml.Controls.Grid.SetRow(element, 0);
            layoutGrid.Children.Add(element);
            // This placeholder fills row 1 until scanning ends; it is later removed and the tree
            // takes the same row.
            StackPanel loadingPanel = new StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                Spacing = 12.0,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                MinHeight = 360.0
            };
            loadingPanel.Children.Add(new ProgressRing
            {
                IsActive = true,
                Width = 32.0,
                Height = 32.0,
                VerticalAlignment = VerticalAlignment.Center
            });
            loadingPanel.Children.Add(new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = StringUtils.GetResString("localizedMessage8A6A95B49E19"),
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            });
            Microsoft.UI.Xaml.Controls.Grid.SetRow(loadingPanel, 1);
            layoutGrid.Children.Add(loadingPanel);
            StackPanel titleTextPanel = new StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                Spacing = 6.0,
                VerticalAlignment = VerticalAlignment.Center
            };
            titleTextPanel.Children.Add(new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = StringUtils.GetResString("localizedMessage1AA13794618B"),
                FontSize = 30.0,
                FontWeight = FontWeights.Normal
            });
            titleTextPanel.Children.Add(new Microsoft.UI.Xaml.Controls.TextBlock
            {
                Text = StringUtils.GetResString("localizedMessage07BC93F4395B"),
                FontSize = 30.0,
                FontWeight = FontWeights.SemiBold
            });
            StackPanel titlePanel = new StackPanel
            {
                Orientation = Microsoft.UI.Xaml.Controls.Orientation.Horizontal,
                Spacing = 10.0
            };
            titlePanel.Children.Add(new Image
            {
                Source = new SvgImageSource(new Uri("ms-appx:///Assets/svg/nestedzips.svg")),
                Width = 48.0,
                Height = 48.0
            });
            titlePanel.Children.Add(titleTextPanel);
            // Unlike ShowMessage, this close button text is a literal and is not loaded from
            // resources.
            ContentDialog contentDialog = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = titlePanel,
                Content = layoutGrid,
                MinHeight = 560.0,
                CloseButtonText = "OK"
            };
            // The dialog is not awaited here, so it can appear while the scans run. Task.Yield
            // lets the UI draw the loading panel before the first extraction starts.
            IAsyncOperation<ContentDialogResult> dialogOperation = contentDialog.ShowAsync();
            await Task.Yield();
            // Archives are handled one at a time on the UI context. Only PopulateChildren runs on
            // the thread pool. An archive whose extraction yields no file is skipped and keeps no
            // children.
            foreach (NestedArchiveInfo nestedArchive in nestedArchives)
            {
                // Each nested archive gets its own state object holding the page, the archive info
                // and the temp path of the extracted copy.
                NestedArchiveLoadState scan = new NestedArchiveLoadState();
                scan.page = this;
                scan.nestedArchive = nestedArchive;
                scan.extractedArchivePath = await ExtractFileToTemp(scan.nestedArchive.EntryPath);
                if (File.Exists(scan.extractedArchivePath))
                {
                    await Task.Run(scan.PopulateChildren);
                }
            }
            // The tree is built only after every scan has finished. Selection, tab stops, dragging
            // and reordering are all turned off, so it only displays results.
            TreeView treeView = new TreeView
            {
                Style = Resources["TreeViewStyle1"] as Style,
                ItemContainerStyle = Resources["TreeViewItemHorizontalScrollStyle"] as Style,
                Padding = new Thickness(0.0),
                SelectionMode = TreeViewSelectionMode.None,
                IsTabStop = false,
                CanDragItems = false,
                CanReorderItems = false,
                AllowDrop = false,
                MinWidth = 520.0,
                Height = 360.0,
                MaxHeight = 520.0,
                ItemTemplate = CreateNestedArchiveTreeViewTemplate()
            };
            // The compact density dictionary is merged into this tree only, so other controls on
            // the page keep their spacing.
            treeView.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("ms-appx:///Microsoft.UI.Xaml/DensityStyles/Compact.xaml")
            });
            // The root is labelled with the active file's path, or with "Archivio" when no file is
            // open.
            TreeViewNode treeViewNode = new TreeViewNode
            {
                Content = CreateNestedArchiveNodeContent(ActiveFile?.Path ?? "Archivio", null),
                IsExpanded = true
            };
            // Child nodes are built from the same nestedArchives instances that the scans above
            // filled in.
            foreach (NestedArchiveInfo current in nestedArchives)
            {
                treeViewNode.Children.Add(CreateNestedArchiveTreeNode(current));
            }
            treeView.RootNodes.Add(treeViewNode);
            // Puts the tree in place of the loading panel in row 1 while the dialog stays open.
            layoutGrid.Children.Remove(loadingPanel);
            Microsoft.UI.Xaml.Controls.Grid.SetRow(treeView, 1);
            layoutGrid.Children.Add(treeView);
            // The method completes only when the user closes the dialog, including after scanning
            // ends.
            await dialogOperation;
        }
    }
}
