/*
 * Opens archive files as tabs in the main window and creates new archives from dropped items.
 * DoCreateTab first lets a detected backup manifest choose mailbox mode, records the open in the
 * history database, and then either reselects a matching tab or builds a new TabViewItem hosting a
 * CorePage. CreateArchiveFromDroppedItems asks for a target file and runs the compression dialogs.
 * It then calls DoCreateTab to show the result. Both paths share the tab1 control, the
 * mruTabEntries list and the toolbar buttons, whose enabled state follows the tabs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;

namespace PridaRo
{
    public sealed partial class MainWindow
    {
        public async Task<CorePage> DoCreateTab(Windows.Storage.StorageFile aFile, string SessionFolder, string SessionGuid, bool forceReadOnly = false, NestedArchiveTabContext nestedContext = null)
        {
            CloseStartupCleanupInfoBar();
            bool isMailboxBackup = false;
            string mailboxAddress = string.Empty;

            // Manifest detection is skipped for archives opened from inside another archive. For a
            // top-level file a manifest triggers a dialog: Cancel makes the method return null,
            // Mailbox switches to mailbox mode with the manifest's profile name as the address,
            // and any other choice opens the file as a plain archive.
            if (nestedContext == null)
            {
                ElmeNexBackupManifest manifest = await FirefoxBackupService.TryReadManifestAsync(aFile.Path);
                if (manifest != null)
                {
                    BackupOpenAction action = await ShowBackupDetectedDialogAsync(manifest, aFile.Path);
                    if (action == BackupOpenAction.Cancel)
                    {
                        return null;
                    }
                    isMailboxBackup = action == BackupOpenAction.Mailbox;
                    if (isMailboxBackup)
                    {
                        mailboxAddress = manifest.ProfileName;
                    }
                }
            }

            // Captured before any tab is added so the toolbar setup below runs only when this is
            // the first tab.
            bool wasEmpty = tab1.TabItems.Count <= 0;

            // History is recorded only for top-level, writable opens. If the update fails, the
            // user is offered a rebuild of the history database (restore mode 2), and on
            // confirmation and success the update is tried once more with its result ignored.
            bool historyFailed = nestedContext == null && !forceReadOnly;
            if (historyFailed)
            {
                historyFailed = !await DbUtils.UpdateEntryInHistory(aFile.Path);
            }
            if (historyFailed)
            {
                CloseStartupCleanupInfoBar();
                dlgRestoreDb restoreDialog = new dlgRestoreDb
                {
                    XamlRoot = Content.XamlRoot,
                    mRestoreMode = 2
                };
                if (await restoreDialog.ShowAsync() == ContentDialogResult.Primary
                    && await DbUtils.RecreateHistoryDbAsync())
                {
                    await DbUtils.UpdateEntryInHistory(aFile.Path);
                }
            }

            // The hash string of the path becomes the tab name prefix and is stored on the entry.
            string hashCode = aFile.Path.GetHashCode().ToString();
            // An existing tab is reused only when both the path (compared case-insensitively) and
            // the mailbox mode match. So one backup file can be open twice, once as an archive and
            // once as a mailbox, and the two tabs get names that differ only in the "_archive" and
            // "_mailbox" suffixes.
            foreach (object item in tab1.TabItems)
            {
                TabViewItem tabItem = (TabViewItem)item;
                bool samePath = tabItem.Tag is Windows.Storage.StorageFile tabFile
                    && string.Equals(tabFile.Path, aFile.Path, StringComparison.OrdinalIgnoreCase);
                bool sameMode = tabItem.Content is CorePage existingPage
                    && existingPage.IsMailboxBackupMode == isMailboxBackup;
                if (samePath & sameMode)
                {
                    tab1.SelectedItem = tabItem;
                    return GetCurrentCorePage(tabItem);
                }
            }

            TabViewItem newTab = new TabViewItem();
            newTab.HeaderTemplate = (DataTemplate)tab1.Resources["myHeader"];
            newTab.Style = (Style)tab1.Resources["TabViewItemStyle1"];
            TabEntry entry = new TabEntry();
            newTab.Name = isMailboxBackup ? hashCode + "_mailbox" : hashCode + "_archive";
            BitmapImage icon = FileUtils.GetFileIcon(aFile.Name, FileUtils.mIconSize.mSmall);
            entry.tabArcName = Path.GetFileName(aFile.Name);
            entry.tabArcPath = aFile.Path;
            entry.tabArcIconHint = entry.tabArcName;
            // Until the archive is read, the hint shows the path plus a not-loaded notice.
            entry.tabArcHint = aFile.Path + Environment.NewLine + R("mainArchiveNotLoaded");
            entry.tabArcIcon = icon;
            entry.tabHashCode = hashCode;
            ApplyNestedTabAccent(entry, nestedContext);
            newTab.DataContext = entry;
            // Newest entries go to the front, so the most recently opened tab is at index 0 of the
            // MRU list.
            mruTabEntries.Insert(0, entry);

            CorePage cPage = new CorePage();
            cPage.mWindow = this;
            cPage.myTabItem = newTab;
            cPage.PageGuid = SessionGuid;
            cPage.CurrentSession = SessionFolder;
            // The tick count gives each page a distinct name.
            cPage.Name = DateTime.Now.Ticks.ToString();
            cPage.ActiveFile = aFile;
            cPage.IsMailboxBackupMode = isMailboxBackup;
            entry.Page = cPage;
            cPage.MailboxAddress = mailboxAddress;
            cPage.NestedArchiveContext = nestedContext;

            // A page is read-only when the caller forces it, when it is a mailbox backup, or when
            // the nested context requires it. Adding files additionally needs an extension that
            // FileUtils.CanDoAdd accepts; extracting is always allowed.
            bool readOnly = forceReadOnly || isMailboxBackup || (nestedContext?.ForceReadOnly ?? false);
            cPage.ForceReadOnlyArchive = readOnly;
            if (!readOnly && FileUtils.CanDoAdd(Path.GetExtension(aFile.Name)))
            {
                cPage.CanAdd = true;
            }
            cPage.CanExtract = true;
            // When the page loads, the window titled with the localized archive-options title, if
            // one is found, gets this page as its owner.
            cPage.Loaded += (sender, e) =>
            {
                PropertiesWindowOwner.SetPropWndOwner(PropertiesWindowOwner.FindWindow(null, R("arcOptDlgTitle")), cPage);
            };

            newTab.Content = cPage;
            newTab.SizeChanged += (s, e) => { };
            newTab.CloseRequested += TItem_CloseRequested;
            newTab.Tag = aFile;

            // Nested tabs with a non-blank group key are inserted at their group's position, and
            // that group is expanded so the new tab is visible. All other tabs are appended at the
            // end.
            if (nestedContext != null && !string.IsNullOrWhiteSpace(entry.tabGroupKey))
            {
                tab1.TabItems.Insert(GetTabGroupInsertIndex(entry.tabGroupKey), newTab);
                SetTabGroupCollapsed(entry.tabGroupKey, false);
            }
            else
            {
                tab1.TabItems.Add(newTab);
            }
            // Selecting the new tab reads its archive (tab1_SelectionChanged).
            tab1.SelectedItem = newTab;

            mnuShowArcProp.IsEnabled = tab1.TabItems.Count > 0;
            UpdateCloseMenuState();

            // With the first tab, the toolbar buttons are set from the file name: Add also
            // requires a writable page, and Close is enabled.
            if (wasEmpty)
            {
                tab1.SelectedIndex = 0;
                btnAddFiles.IsEnabled = !readOnly && FileUtils.CanDoAdd(aFile.Name);
                btnExtract.IsEnabled = FileUtils.CanDoExtract(aFile.Name);
                btnClose.IsEnabled = true;
            }

            if (tab1.Visibility == Visibility.Collapsed)
            {
                tab1.Visibility = Visibility.Visible;
            }

            // Only top-level opens go to the MRU list, and only if they are writable or a mailbox
            // backup. A plain archive forced read-only is therefore not recorded, while a
            // read-only mailbox backup is.
            if (nestedContext == null && (!readOnly || isMailboxBackup))
            {
                new MruManager("ElmeNex").AddOrUpdateItem(aFile.Path);
                await LoadMRU();
            }

            return cPage;
        }

        /// <summary>
        /// Creates an archive from dropped items, with a suggested name such as
        /// new_archive_250314_0930. Cancelling the picker, the compression dialog or the UPX dialog
        /// ends the method without creating a tab.
        /// </summary>
        private async void CreateArchiveFromDroppedItems(IReadOnlyList<IStorageItem> storageItems)
        {
            FileSavePicker fileSavePicker = WindowExtensions.CreateSaveFilePicker(this);
            fileSavePicker.DefaultFileExtension = ".zip";
            fileSavePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
            fileSavePicker.SuggestedFileName = "new_archive_" + DateTime.Now.ToString("yyMMdd_HHmm");
            fileSavePicker.FileTypeChoices.Add(R("mainZipFileType"), new List<string>
            {
                ".zip"
            });
            // The .sqx choice is offered only when the release channel supports it.
            if (ReleaseChannel.SupportsSqx)
            {
                fileSavePicker.FileTypeChoices.Add(R("mainSqxFileType"), new List<string>
                {
                    ".sqx"
                });
            }
            fileSavePicker.FileTypeChoices.Add(R("mainSevenZipFileType"), new List<string>
            {
                ".7z"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainCabFileType"), new List<string>
            {
                ".cab"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainWmiFileType"), new List<string>
            {
                ".wmi"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainDebFileType"), new List<string>
            {
                ".deb"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainRpmFileType"), new List<string>
            {
                ".rpm"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainIsoFileType"), new List<string>
            {
                ".iso"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainTarFileType"), new List<string>
            {
                ".tar"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainTazFileType"), new List<string>
            {
                ".taz"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainTgzFileType"), new List<string>
            {
                ".tgz"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainBz2FileType"), new List<string>
            {
                ".bz2"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainZFileType"), new List<string>
            {
                ".z"
            });
            fileSavePicker.FileTypeChoices.Add(R("mainGzFileType"), new List<string>
            {
                ".gz"
            });

            Windows.Storage.StorageFile newArchive = await fileSavePicker.PickSaveFileAsync();
            if (newArchive == null)
            {
                return;
            }

            // ISO targets take a separate creation path and skip the compression dialogs entirely.
            if (FileUtils.IsISOType(newArchive.Path))
            {
                await CreateIsoAsync(newArchive, storageItems);
                return;
            }

            // A file that already exists at the chosen path is truncated to zero bytes before the
            // compression dialog runs.
            if (File.Exists(newArchive.Path))
            {
                File.WriteAllBytes(newArchive.Path, Array.Empty<byte>());
            }
            dlgCompression compressionDialog = new dlgCompression
            {
                ArcFile = newArchive,
                StorageItems = storageItems,
                UseDragDropPathPolicy = true
            };
            CompressionParcel parcel = new CompressionParcel
            {
                cArchive = newArchive
            };
            await compressionDialog.ShowModalAsync(this);
            if (!compressionDialog.DoContinue)
            {
                return;
            }

            parcel = compressionDialog.compParcel;
            // The Brutal zip level needs UPX options as well, and cancelling that dialog aborts
            // the whole operation.
            if (parcel.cZipCompressionLevel == ComprEnums.zipComprLevel.Brutal)
            {
                dlgUpxOptions upxDialog = new dlgUpxOptions
                {
                    XamlRoot = Content.XamlRoot
                };
                await upxDialog.ShowAsync();
                if (!upxDialog.DoContinue)
                {
                    return;
                }
                parcel.cUpxOptions = upxDialog.Options;
            }

            // The new session folder and its GUID go into the parcel and are passed to DoCreateTab
            // when the result is opened.
            string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
            parcel.cPageGuid = pageGuid;
            parcel.cSessionFolder = sessionFolder;
            dlgComprProgress progressDialog = new dlgComprProgress
            {
                XamlRoot = Content.XamlRoot,
                DoObfuscation = compressionDialog.DoObfuscation,
                DoStrictObfuscation = compressionDialog.DoStrictObfuscation,
                cParcel = parcel
            };
            await progressDialog.ShowAsync();
            await ShowCompressionNotification(progressDialog);

            // After a successful run the post-compression options are applied. If they set the
            // quit flag, no tab is opened.
            if (progressDialog.IsCompletedSuccessfully)
            {
                await HandlePostCompressionOptionsAsync(parcel, null);
                if (parcel.cQuitElmeNex)
                {
                    return;
                }
            }

            // The result is opened whenever the archive file exists, even after a failed run, and
            // the view switches from the home panel to the work panel. If the file is missing and
            // the progress dialog has not already shown a notification, an error InfoBar appears
            // on whichever panel is visible.
            if (File.Exists(newArchive.Path))
            {
                DoCreateTab(newArchive, parcel.cSessionFolder, parcel.cPageGuid, false, null);
                if (HomePanel.Visibility == Visibility.Visible)
                {
                    ToggleShowWorkPanel(true);
                }
            }
            else if (!progressDialog.HasNotification)
            {
                InfoBar infoBar = (WorkPanel.Visibility == Visibility.Visible) ? ibWorkPanelInfoBar : ibHomePanelInfoBar;
                infoBar.Title = R("dlgComprProgressErrorTitle");
                infoBar.Message = string.Format(R("errOpenArchive"), Path.GetFileName(newArchive.Path), R("mainArchiveNotCreated"));
                infoBar.Severity = InfoBarSeverity.Error;
                OpenInfoBarWithTimeout(infoBar);
            }
        }
    }
}
