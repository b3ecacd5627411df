/*
 * Event handlers and helpers for the options window: user profile details and vCard export,
 * startup mode, fonts and font size, window backdrop and pattern, settings export and import, and
 * advanced options. Most handlers write into the shared prefs object as soon as a control changes.
 * SavePendingOptions copies the remaining fields (proxy, selected font, non-empty profile fields)
 * and runs at most once while saveApplied is false. Closing, export, import and revert all go
 * through that flag. Pattern opacity changes reach the main window at once but reach prefs only
 * through a debounce timer, and FlushWindowPatternOpacity writes them before any save.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Windows.ApplicationModel.DataTransfer;
using Windows.Media.Core;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using WinUIEx;
using PridaRo.Models;
using PridaRo.Utils;
using FileUtils = PridaRo.Utils.FileUtils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgOptions : WindowEx
    {
        /// <summary>
        /// Index 1 of the view mode box means classic. If the box is null, the comparison is false
        /// and the default preview is shown.
        /// </summary>
        private void UpdateViewModePreview()
        {
            bool isClassicMode = dlgOptAppearanceViewMode?.SelectedIndex == 1;
            imgViewModePreview.Source = new BitmapImage(new Uri(isClassicMode
                ? "ms-appx:///Assets/png/classicview.png"
                : "ms-appx:///Assets/png/defaultview.png"));

            // The three panels switch together: the modern font header and settings appear only in
            // default mode, and the classic font settings only in classic mode.
            dlgOptAppearanceFontHeader.Visibility = isClassicMode ? Visibility.Collapsed : Visibility.Visible;
            dlgOptAppearanceModernFontSettings.Visibility = isClassicMode ? Visibility.Collapsed : Visibility.Visible;
            dlgOptAppearanceClassicFontSettings.Visibility = isClassicMode ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The handler is async void, so any exception from DisplayMyInfoFrame is not returned to
        /// the caller.
        /// </summary>
        private async void HomeUserPic_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            await mWindow.DisplayMyInfoFrame();
        }

        private void HomeUserPic_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

        }

        private void HomeUserPic_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {

        }



        /// <summary>
        /// The UserUtils calls load the system picture and display name for immediate display.
        /// Prefs, however, store the same marker string for both values rather than the resolved
        /// name or picture.
        /// </summary>
        private async void dlgOptUsrDetailsReset_Click(object sender, RoutedEventArgs e)
        {
            // Get BitmapImage from current user system picture
            BitmapImage bmp = await UserUtils.GetUserSystemPicture(true);

            // Reset user instance
            HomeUserPic.ProfilePicture = bmp;
            // Display Name
            HomeUserDisplayNameTxt.Text = await UserUtils.GetUserSystemDisplayName();
            // Both prefs are set only after both awaits finish. If either call throws, the stored
            // values are left as they were.
            prefs.UserDisplayName = "---SYSTEM---";
            prefs.UserProfilePicture = "---SYSTEM---";
        }

        /// <summary>
        /// Only TextBoxes that are direct children of the details panel are cleared; nested boxes
        /// and other controls are not touched. Prefs are not changed here, and SavePendingOptions
        /// skips empty fields, so clearing and then closing keeps the previously stored profile
        /// values.
        /// </summary>
        private void dlgOptUserClearDetails_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement uiElem in dlgOptUserScrollDetails.Children)
            {
                if (uiElem is TextBox)
                {
                    (uiElem as TextBox).Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Opens the teaching tip that explains the vCard export.
        /// </summary>
        private void dlgOptUserVCardMemo_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            dlgOptUserVCardInfoBtnTip.IsOpen = true;
        }

        /// <summary>
        /// Builds the card from the current text boxes, not from prefs, so unsaved edits are
        /// exported. The picture is embedded as the Base64 string returned by UserUtils.
        /// </summary>
        private async void dlgOptUserExportVcf_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // Create vCard object
            string mPicturePath = await UserUtils.UserPicToBase64String();
            // Every setter returns the card, which lets the calls chain in one statement.
            VCard Card1 = new VCard();
            Card1.SetImage(mPicturePath)
                .SetName(dlgOptUserFirstName.Text)
                .SetLastName(dlgOptUserLastName.Text)
                .SetCompany(dlgOptUserCompany.Text)
                .SetTitle(dlgOptUserTitle.Text)
                .SetAddress(dlgOptUserAddress.Text)
                .SetCity(dlgOptUserCity.Text)
                .SetZipCode(dlgOptUserZipCode.Text)
                .SetState(dlgOptUserStateRegion.Text)
                .SetCountry(dlgOptUserCountry.Text)
                .SetCellphone(dlgOptUserCellPhone.Text)
                .SetTelephone(dlgOptUserTelePhone.Text)
                .SetFax(dlgOptUserFax.Text);

            // One filter entry: the label "vCard" with the single extension ".vcf".
            var filters = new List<Tuple<string, List<string>>>
            {
                new Tuple<string, List<string>>("vCard",
                    new List<string> { ".vcf" })
            };
            // The picker opens in Downloads with no suggested file name. A cancelled picker gives
            // a null or blank path, and the method returns before anything is written.
            string vCardfile = await FileUtils.SaveFilePath(
               filters,
               PickerLocationId.Downloads,
               null, ".vcf");

            // No file picked
            if (string.IsNullOrWhiteSpace(vCardfile))
                return;

            // The content is produced only after a path is chosen, so a cancelled save does no
            // formatting work.
            string strVCard = Card1.GetVCardContent();
            await File.WriteAllTextAsync(vCardfile, strVCard);
        }

        /// <summary>
        /// The drop is accepted as a copy only when exactly one item is being dragged. Both zero
        /// and two or more items are refused.
        /// </summary>
        private void HomeUserPic_DragOver(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {
            if ((mDraggedItems == 1))
            {
                e.AcceptedOperation = DataPackageOperation.Copy;
            }
            else
            {
                e.AcceptedOperation = DataPackageOperation.None;
            }
        }

        private async void HomeUserPic_Drop(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {

        }

        private async void HomeUserPic_DragEnter(object sender, Microsoft.UI.Xaml.DragEventArgs e)
        {

        }
        /// <summary>
        /// The home panel can be edited only when startup mode 0 is selected. The raw index is
        /// stored in prefs.
        /// </summary>
        private void dlgOptMainStartupMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dlgOptMainHomePanelStack.IsEnabled = dlgOptMainStartupMode.SelectedIndex == 0;

            prefs.StartupMode = dlgOptMainStartupMode.SelectedIndex;
        }

        /// <summary>
        /// Items that are not FontModel, or an empty selection, are ignored. Otherwise the sample
        /// text previews the font and its name is stored.
        /// </summary>
        private void dlgOptAppearanceFontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontModel selectedItem = dlgOptAppearanceFontList.SelectedValue as FontModel;
            if (selectedItem is null)
                return;

            // Update preview
            dlgOptAppearanceFilenameSampleText.FontFamily = selectedItem.fFamily;
            prefs.AppearanceFontName = selectedItem.fName;

            // Sync classic preview font
            if (dlgOptAppearanceClassicFontList.SelectedIndex != dlgOptAppearanceFontList.SelectedIndex)
                dlgOptAppearanceClassicFontList.SelectedIndex = dlgOptAppearanceFontList.SelectedIndex;

            // Hide reset default button if it is visible
            if (dlgOptAppearanceResetFontDefault.Visibility is Visibility.Visible)
                dlgOptAppearanceResetFontDefault.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Mirrors the modern list handler. The prefs null check covers selection events raised
        /// before prefs is assigned.
        /// </summary>
        private void dlgOptAppearanceClassicFontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (prefs is null || dlgOptAppearanceClassicFontList.SelectedValue is not FontModel selectedItem)
                return;
            prefs.AppearanceFontName = selectedItem.fName;
            dlgOptAppearanceFilenameSampleText.FontFamily = selectedItem.fFamily;

            if (dlgOptAppearanceFontList.SelectedIndex != dlgOptAppearanceClassicFontList.SelectedIndex)
                dlgOptAppearanceFontList.SelectedIndex = dlgOptAppearanceClassicFontList.SelectedIndex;
        }

        /// <summary>
        /// The size is clamped to a minimum of 6. Example: size 7 goes to 6, which disables the
        /// minus button. Any decrease moves the size off 72, so plus is always enabled again.
        /// </summary>
        private void dlgOptAppearanceClassicFontSizeMinus_Click(object sender, RoutedEventArgs e)
        {
            int newSize = Math.Max(6, prefs.AppearanceFontSize - 1);
            prefs.AppearanceFontSize = newSize;
            dlgOptAppearanceClassicFontSizeValue.Text = newSize.ToString();
            dlgOptAppearanceClassicFontSizeMinus.IsEnabled = newSize > 6;
            dlgOptAppearanceClassicFontSizePlus.IsEnabled = true;
        }

        /// <summary>
        /// The size is clamped to a maximum of 72. Example: size 71 goes to 72, which disables
        /// plus, while minus is re-enabled because the size is now above 6.
        /// </summary>
        private void dlgOptAppearanceClassicFontSizePlus_Click(object sender, RoutedEventArgs e)
        {
            int newSize = Math.Min(72, prefs.AppearanceFontSize + 1);
            prefs.AppearanceFontSize = newSize;
            dlgOptAppearanceClassicFontSizeValue.Text = newSize.ToString();
            dlgOptAppearanceClassicFontSizeMinus.IsEnabled = true;
            dlgOptAppearanceClassicFontSizePlus.IsEnabled = newSize < 72;
        }

        /// <summary>
        /// A linear search finds the position of the first font named exactly "Segoe UI"; the match
        /// is ordinal and case-sensitive. Setting SelectedIndex fires the list's SelectionChanged
        /// handler. That handler stores the font name, syncs the classic list and hides the reset
        /// button.
        /// </summary>
        private void dlgOptAppearanceFontReset_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;

            foreach (FontModel item in lFonts)
            {
                if (item.fName.Equals("Segoe UI"))
                    break;

                i += 1;
            }

            dlgOptAppearanceFontList.SelectedIndex = i;
        }

        private void dlgOptSecEnableHistoryEncryption_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void dlgOptSecEnableHistoryEncryption_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Pending values are copied into prefs before the window closes.
        /// </summary>
        private void dlgOptButtonClose_Click(object sender, RoutedEventArgs e)
        {
            SavePendingOptions();
            this.Close();
        }

        /// <summary>
        /// SavePendingOptions sets saveApplied to true. The previous value is restored afterwards
        /// so that edits made after an export are still saved when the window closes.
        /// </summary>
        private async void dlgOptButtonExport_Click(object sender, RoutedEventArgs e)
        {
            bool wasApplied = saveApplied;
            SavePendingOptions();
            saveApplied = wasApplied;

            // One filter entry: a localized label and the ".zgxsettings" extension.
            var filters = new List<Tuple<string, List<string>>>
            {
                new Tuple<string, List<string>>(StringUtils.GetResString("dlgOptOptionsFileType"), [".zgxsettings"])
            };

            // A blank path means the picker was cancelled, and nothing is copied.
            string outputFile = await FileUtils.SaveFilePath(filters, PickerLocationId.DocumentsLibrary,
                "ElmeNex-X-options", ".zgxsettings");

            if (string.IsNullOrWhiteSpace(outputFile))
                return;

            try
            {
                // The current settings file is copied byte for byte. The source is opened with
                // FileShare.Read so other readers are not blocked, and the target is created or
                // truncated.
                await using FileStream input = new(PrefUtilsIni.SettingsFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                await using FileStream output = new(outputFile, FileMode.Create, FileAccess.Write, FileShare.None);
                await input.CopyToAsync(output);
                // Success and failure are both reported through the shared InfoBar. On failure the
                // exception message is shown as is.
                ShowOptionsFileResult(StringUtils.GetResString("dlgOptExportSuccessTitle"),
                    StringUtils.GetResString("dlgOptExportSuccessMessage"), InfoBarSeverity.Success);
            }
            catch (Exception ex)
            {
                ShowOptionsFileResult(StringUtils.GetResString("dlgOptExportErrorTitle"), ex.Message, InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// Files with either the .zgxsettings or the .ini extension are accepted.
        /// </summary>
        private async void dlgOptButtonImport_Click(object sender, RoutedEventArgs e)
        {
            string inputFile = await FileUtils.OpenFilePath([".zgxsettings", ".ini"],
                PickerLocationId.DocumentsLibrary, PickerViewMode.List);
            if (string.IsNullOrWhiteSpace(inputFile))
                return;

            try
            {
                // The file is parsed first and accepted only if it has a "Main" section. A file
                // that does not parse throws and is reported by the catch below.
                IniParser.Model.IniData parsedData = new IniParser.FileIniDataParser().ReadFile(inputFile);
                if (parsedData is null || !parsedData.Sections.ContainsSection("Main"))
                {
                    ShowOptionsFileResult(StringUtils.GetResString("dlgOptImportErrorTitle"),
                        StringUtils.GetResString("dlgOptImportInvalidFile"), InfoBarSeverity.Error);
                    return;
                }

                // The settings directory is created if missing, and the temporary file is placed
                // in it. The "N" GUID format is 32 hex digits without hyphens, so each import uses
                // a new name.
                string settingsDir = Path.GetDirectoryName(PrefUtilsIni.SettingsFile)!;
                Directory.CreateDirectory(settingsDir);
                string temporaryFile = Path.Combine(settingsDir, $"settings.{Guid.NewGuid():N}.tmp");
                try
                {
                    // The temporary copy is moved over the settings file with overwrite. The
                    // settings file therefore changes in a single rename from the same directory
                    // instead of being written in place.
                    File.Copy(inputFile, temporaryFile, true);
                    File.Move(temporaryFile, PrefUtilsIni.SettingsFile, true);
                }
                finally
                {
                    // The finally block removes the temporary file if the copy or move failed and
                    // left it behind. After a successful move it no longer exists.
                    if (File.Exists(temporaryFile))
                        File.Delete(temporaryFile);
                }
                // saveApplied is set before closing, so a SavePendingOptions call during close
                // returns without copying dialog values into prefs.
                saveApplied = true;
                Close();
            }
            catch (Exception ex)
            {
                ShowOptionsFileResult(StringUtils.GetResString("dlgOptImportErrorTitle"), ex.Message, InfoBarSeverity.Error);
            }
        }

        /// <summary>
        /// This is the single place where the InfoBar is filled for export and import results, and
        /// it always makes the bar closable.
        /// </summary>
        private void ShowOptionsFileResult(string title, string message, InfoBarSeverity severity)
        {
            dlgOptInfoBar.Title = title;
            dlgOptInfoBar.Message = message;
            dlgOptInfoBar.Severity = severity;
            dlgOptInfoBar.IsClosable = true;
            dlgOptInfoBar.IsOpen = true;
        }

        /// <summary>
        /// The opacity slider is enabled only when a pattern other than 0 is chosen and the setting
        /// is not managed by admin policy. The slider's current value is passed to the main window
        /// along with the pattern.
        /// </summary>
        private void ApplyWindowPatternSettings()
        {
            int opacity = (int)WindowPatternOpacity.Value;
            WindowPatternOpacity.IsEnabled = prefs.AppearanceWindowPattern != 0
                                             && !AdminPolicyService.IsManaged("AppearanceWindowPatternOpacity");
            mWindow?.ApplyWindowPattern(opacity);
        }

        private void WindowPatternSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler is skipped while the pattern controls are being loaded, before prefs
            // exists, and when the selection is cleared (index -1).
            if (isLoadingWindowPattern || prefs is null || WindowPatternSelector.SelectedIndex < 0)
                return;

            // Selector indexes map to stored values as 0→0 and 1→1; from index 2 onward the stored
            // value is the index plus one. Example: index 2 stores 3, so the value 2 is never
            // produced here.
            prefs.AppearanceWindowPattern = WindowPatternSelector.SelectedIndex switch
            {
                0 => 0,
                1 => 1,
                _ => WindowPatternSelector.SelectedIndex + 1
            };
            ApplyWindowPatternSettings();
        }

        /// <summary>
        /// Each change is applied to the main window immediately but not stored. The value is kept
        /// as pending, and restarting the timer pushes its tick back, so rapid slider moves end in
        /// one write of the last value.
        /// </summary>
        private void WindowPatternOpacity_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
        {
            if (isLoadingWindowPattern || prefs is null)
                return;

            int opacity = (int)e.NewValue;
            mWindow?.ApplyWindowPatternOpacity(opacity);
            pendingWindowPatternOpacity = opacity;
            windowPatternOpacitySaveTimer.Stop();
            windowPatternOpacitySaveTimer.Start();
        }

        /// <summary>
        /// The timer is stopped first so it cannot fire after this flush. Clearing the pending
        /// value makes a second flush do nothing.
        /// </summary>
        private void FlushWindowPatternOpacity()
        {
            windowPatternOpacitySaveTimer.Stop();
            if (pendingWindowPatternOpacity is int opacity)
            {
                pendingWindowPatternOpacity = null;
                prefs.AppearanceWindowPatternOpacity = opacity;
            }
        }

        private void SavePendingOptions()
        {
            // The method runs at most once while saveApplied is false. It also returns when prefs
            // has not been assigned.
            if (saveApplied || prefs is null)
                return;
            saveApplied = true;

            FlushWindowPatternOpacity();
            prefs.ProxyEnabled = dlgOptProxyEnabled.IsChecked ?? false;
            prefs.ProxyAddress = dlgOptProxyAddress.Text?.Trim() ?? string.Empty;
            // An empty port box reports NaN, which stores 8080. Otherwise the value is truncated
            // to an integer.
            prefs.ProxyPort = double.IsNaN(dlgOptProxyPort.Value) ? 8080 : (int)dlgOptProxyPort.Value;
            prefs.ProxyUserName = dlgOptProxyUserName.Text?.Trim() ?? string.Empty;
            prefs.ProxyPassword = dlgOptProxyPassword.Password ?? string.Empty;

            // The font is taken from the modern list only; the classic list is kept in sync with
            // it by the selection handlers.
            if (dlgOptAppearanceFontList.SelectedValue is FontModel selectedFont)
                prefs.AppearanceFontName = selectedFont.fName;

            // Empty text boxes are skipped, so a blank field keeps the value already in prefs
            // instead of erasing it.
            if (dlgOptUserFirstName.Text != string.Empty)
                prefs.UserProfileFirstName = dlgOptUserFirstName.Text;

            if (dlgOptUserLastName.Text != string.Empty)
                prefs.UserProfileLastName = dlgOptUserLastName.Text;

            if (dlgOptUserMail.Text != string.Empty)
                prefs.UserProfileEmail = dlgOptUserMail.Text;

            if (dlgOptUserWeb.Text != string.Empty)
                prefs.UserProfileWeb = dlgOptUserWeb.Text;

            if (dlgOptUserCompany.Text != string.Empty)
                prefs.UserProfileCompany = dlgOptUserCompany.Text;

            if (dlgOptUserTitle.Text != string.Empty)
                prefs.UserProfileTitle = dlgOptUserTitle.Text;

            if (dlgOptUserAddress.Text != string.Empty)
                prefs.UserProfileAddress = dlgOptUserAddress.Text;

            if (dlgOptUserCity.Text != string.Empty)
                prefs.UserProfileCity = dlgOptUserCity.Text;

            if (dlgOptUserZipCode.Text != string.Empty)
                prefs.UserProfileZipCode = dlgOptUserZipCode.Text;

            if (dlgOptUserStateRegion.Text != string.Empty)
                prefs.UserProfileState = dlgOptUserStateRegion.Text;

            if (dlgOptUserCountry.Text != string.Empty)
                prefs.UserProfileCountry = dlgOptUserCountry.Text;

            if (dlgOptUserCellPhone.Text != string.Empty)
                prefs.UserProfileMobilePhone = dlgOptUserCellPhone.Text;

            if (dlgOptUserTelePhone.Text != string.Empty)
                prefs.UserProfileTelePhone = dlgOptUserTelePhone.Text;

            if (dlgOptUserFax.Text != string.Empty)
                prefs.UserProfileFax = dlgOptUserFax.Text;

            if (dlgOptUserCompany.Text != string.Empty)
                prefs.UserProfileCompany = dlgOptUserCompany.Text;

            // The suspicious-file marker options are flushed last, after all direct field copies.
            FlushSuspiciousFileMarkerOptions();
        }

        private void ContentDialog_CloseButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
        }

        private void dlgOptAppearanceFontSize_ValueChanged(NumberBox sender, NumberBoxValueChangedEventArgs args)
        {
            // An empty NumberBox reports NaN; the stored size is then left as it was.
            if (double.IsNaN(args.NewValue))
                return;
            // Convert.ToInt32 rounds halves to even, so 12.5 stores 12 and 13.5 stores 14.
            prefs.AppearanceFontSize = Convert.ToInt32(args.NewValue);
        }

        private void DlgOptionsAdvBufferSizeTipBtn_Click(object sender, RoutedEventArgs e)
        {
            DlgOptionsAdvBufferSizeTip.IsOpen = true;
        }

        private void dlgOptAdvClearMruFilesList_Click(object sender, RoutedEventArgs e)
        {
            // Clears the app's list of recent archives (MruManager's mru.json).
            var mru = new MruManager("ElmeNex");
            // ToList copies the items first, so RemoveItem does not change the sequence being
            // enumerated.
            foreach (var item in mru.GetMruItems().ToList()) mru.RemoveItem(item.Path);
        }

        /// <summary>
        /// Turning each flag back to true makes the related one-time messages and tips show again.
        /// A success message is then shown in the InfoBar.
        /// </summary>
        private void dlgOptAdvResetAllWarnings_Click(object sender, RoutedEventArgs e)
        {
            if (prefs is null)
                return;

            prefs.ShowInstallerWarning = true;
            prefs.UiShouldInstallFontMessageShow = true;
            prefs.UiShouldShowNestedArchivesMessage = true;
            prefs.UiShouldShowWimToolsMessage = true;
            prefs.UiShouldShowZipObfuscationMessage = true;
            prefs.UiShowAddBtnTipForObfuscatedZip = true;
            dlgOptInfoBar.Title = StringUtils.GetResString("dlgOptResetWarningsTitle");
            dlgOptInfoBar.Message = StringUtils.GetResString("dlgOptResetWarningsMessage");
            dlgOptInfoBar.Severity = InfoBarSeverity.Success;
            dlgOptInfoBar.IsOpen = true;
        }

        /// <summary>
        /// A saved path that no longer points to an existing file is cleared in both prefs and the
        /// text box. Blank paths are left as they are.
        /// </summary>
        private void ValidateSavedUpxPath()
        {
            if (!string.IsNullOrWhiteSpace(prefs.AdvancedUpxExePath) && !File.Exists(prefs.AdvancedUpxExePath))
            {
                prefs.AdvancedUpxExePath = string.Empty;
                dlgOptAdvancedUpxPath.Text = string.Empty;
            }
        }

        /// <summary>
        /// The picker opens on the Desktop and filters to .exe files. A blank result means it was
        /// cancelled.
        /// </summary>
        private async void dlgOptAdvancedUpxPathBrowse_Click(object sender, RoutedEventArgs e)
        {
            string selectedFile = await FileUtils.OpenFilePath([".exe"], PickerLocationId.Desktop, PickerViewMode.List);
            if (string.IsNullOrWhiteSpace(selectedFile))
                return;

            // Only a file named upx.exe is accepted, compared without regard to case. Example:
            // "UPX.EXE" is accepted, while "upx64.exe" shows the warning and leaves the stored
            // path unchanged.
            if (!Path.GetFileName(selectedFile).Equals("upx.exe", StringComparison.OrdinalIgnoreCase))
            {
                dlgOptInfoBar.Title = StringUtils.GetResString("dlgOptInvalidUpxTitle");
                dlgOptInfoBar.Message = StringUtils.GetResString("dlgOptInvalidUpxMessage");
                dlgOptInfoBar.Severity = InfoBarSeverity.Warning;
                dlgOptInfoBar.IsClosable = true;
                dlgOptInfoBar.IsOpen = true;
                return;
            }

            prefs.AdvancedUpxExePath = selectedFile;
            dlgOptAdvancedUpxPath.Text = selectedFile;
        }

        private void dlgOptAdvancedUpxPathClear_Click(object sender, RoutedEventArgs e)
        {
            prefs.AdvancedUpxExePath = string.Empty;
            dlgOptAdvancedUpxPath.Text = string.Empty;
        }
        /// <summary>
        /// The Tag of the clicked radio button holds the backdrop index. That index is stored
        /// before the switch, so an index outside 0–3 is still saved even though the preview stays
        /// unchanged.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            int nIndex = Convert.ToInt32((sender as RadioButton).Tag);
            prefs.AppearanceWindowBackdrop = nIndex;

            switch (nIndex)
            {
                default:
                    return;

                case 0:
                    string mWinBackdropPreview = "ms-appx:///Assets/png/mica-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mWinBackdropPreview));
                    break;
                case 1:
                    string mWinAltBackdropPreview = "ms-appx:///Assets/png/mica-alt-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mWinAltBackdropPreview));
                    break;
                case 2:
                    string mAcrylicBackdropPreview = "ms-appx:///Assets/png/acrylic-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mAcrylicBackdropPreview));
                    break;
                case 3:
                    string mFlatBackdropPreview = "ms-appx:///Assets/png/flat-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mFlatBackdropPreview));
                    break;

            }
        }

        /// <summary>
        /// Opens the teaching tip for the related security option.
        /// </summary>
        private void dlgOptObfuscationHelp_Click(object sender, RoutedEventArgs e)
        {
            DlgOptionsSecObfuscationTip.IsOpen = true;
        }

        /// <summary>
        /// The suspicious-marker timer is stopped and its pending flag cleared before the erase, so
        /// no queued marker save runs afterwards.
        /// </summary>
        private void dlOptButtonRevertToDefault_Click(object sender, RoutedEventArgs e)
        {
            suspiciousMarkerSaveTimer.Stop();
            isSuspiciousMarkerSavePending = false;
            // Revert to default settings => Erase all preference sections
            prefs.EraseSections();
            // Setting saveApplied makes SavePendingOptions return early during close, so dialog
            // values are not copied back into the erased prefs.
            resetApplied = true;
            saveApplied = true;
            this.Close();
        }

        /// <summary>
        /// Same index-to-preview mapping as the radio buttons: the index is stored first, and an
        /// index outside 0–3, such as -1, leaves the preview unchanged.
        /// </summary>
        private void dlgOptAppearanceBWindowBg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nIndex = dlgOptAppearanceBWindowBg.SelectedIndex;
            prefs.AppearanceWindowBackdrop = nIndex;

            switch (nIndex)
            {
                default:
                    return;

                case 0:
                    string mWinBackdropPreview = "ms-appx:///Assets/png/mica-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mWinBackdropPreview));
                    break;
                case 1:
                    string mWinAltBackdropPreview = "ms-appx:///Assets/png/mica-alt-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mWinAltBackdropPreview));
                    break;
                case 2:
                    string mAcrylicBackdropPreview = "ms-appx:///Assets/png/acrylic-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mAcrylicBackdropPreview));
                    break;
                case 3:
                    string mFlatBackdropPreview = "ms-appx:///Assets/png/flat-backdrop.png";

                    imgBackdropPreview.Source = new BitmapImage(new Uri(mFlatBackdropPreview));
                    break;
            }
        }

        /// <summary>
        /// A blank path means the picker was cancelled, and nothing is copied.
        /// </summary>
        private async void dlgOptBtnLoadCustomLogo_Click(object sender, RoutedEventArgs e)
        {
            string mLogoPath = await FileUtils.OpenFilePath([
                                                            ".jpg",
                                                            ".jpeg",
                                                            ".jfif",
                                                            ".jp2000",
                                                            ".png",
                                                            ".bmp",
                                                            ".svg"], PickerLocationId.PicturesLibrary);
            if (string.IsNullOrWhiteSpace(mLogoPath))
                return;

            // Copy logofile in the right directory
            string fLogoCopy = System.IO.Path.Combine(FileUtils.GetZGAppData(), Path.GetFileName(mLogoPath));
            using (var inStream = new FileStream(mLogoPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var outStream = new FileStream(fLogoCopy, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    await inStream.CopyToAsync(outStream);
                }
            }

            // The stored path points to the copy, not the picked file. The preview is also loaded
            // from the copy, and the stream stays open until the method returns.
            prefs.CustomLogoPath = fLogoCopy;
            using var mStream = new FileStream(fLogoCopy, FileMode.Open, FileAccess.Read);

            BitmapImage bmp = new BitmapImage();

            bmp.SetSource(mStream.AsRandomAccessStream());
            dlgOptLogoSample.Source = bmp;
        }
    }
}
