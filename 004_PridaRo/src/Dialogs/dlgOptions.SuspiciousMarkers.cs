/*
 * Code-behind for the options dialog. Most checkbox handlers copy one state straight into `prefs`.
 * Shell context-menu commands are built as checkboxes and written back through
 * `ShellContextMenuSettings`. A suspicious-file-marker editor works on cloned markers: changes
 * from the list, text boxes, combo and colour dialogs update the selected marker and restart a
 * save timer. The timer's tick or a direct flush then writes the markers and their enable switch
 * into `prefs`. Win32 helpers place the window: they centre it over an owner window in physical
 * pixels, save and restore its position, and set its owner handle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using WinUIEx;
using PridaRo.Utils;
using static PridaRo.Utils.StringUtils;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgOptions : WindowEx
    {
        /// <summary>
        /// Matches the Win32 RECT layout field for field, so `GetWindowRect` can fill it directly;
        /// the fields are edges in screen coordinates, not a width and height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Each Checked/Unchecked pair below copies one checkbox state into the matching `prefs`
        /// flag. The null guard skips the write while `prefs` is not set.
        /// </summary>
        private void dlgOptAppearanceDetailsCbMethod_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsMethod = true;
        }

        private void dlgOptAppearanceDetailsCbHostOs_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsHostOs = true;
        }

        private void dlgOptAppearanceDetailsCbFileType_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsFileType = true;
        }

        private void dlgOptAppearanceDetailsCbComment_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsComment = true;
        }

        private void dlgOptAppearanceDetailsCbDateTime_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsDate = false;
        }

        private void dlgOptAppearanceDetailsCbOrigSize_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsOrigSize = false;
        }

        private void dlgOptAppearanceDetailsCbPackedSize_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsPackSize = false;
        }

        private void dlgOptAppearanceDetailsCbRatio_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsRatio = false;
        }

        private void dlgOptAppearanceDetailsCbCrc32_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsCrc32 = false;
        }

        private void dlgOptAppearanceDetailsCbAttributes_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsAttrib = false;
        }

        private void dlgOptAppearanceDetailsCbPath_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsPath = false;
        }

        private void dlgOptAppearanceDetailsCbMethod_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsMethod = false;
        }

        private void dlgOptAppearanceDetailsCbHostOs_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsHostOs = false;
        }

        private void dlgOptAppearanceDetailsCbFileType_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsFileType = false;
        }

        private void dlgOptAppearanceDetailsCbComment_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.AppearanceLvDetailsComment = false;
        }

        /// <summary>
        /// Text that does not parse as an integer, such as an empty box or "12a", is ignored, so
        /// the slider keeps its last value.
        /// </summary>
        private void dlgOptAdvancedLodingDialogCutoffTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (int.TryParse((sender as TextBox)?.Text, out int cutoff))
                dlgOptAdvancedLoadingDialogCutoffSlider.Value = cutoff;
        }

        /// <summary>
        /// These four Checked/Unchecked pairs follow the same pattern for the security flags: one
        /// `prefs` property per checkbox, set to true or false.
        /// </summary>
        private void dlgOptSecAlwaysObfuscate_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityObfuscateNames = true;
        }

        private void dlgOptSecAlwaysObfuscate_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityObfuscateNames = false;
        }

        private void dlgOptSecStrictObfuscation_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityStrictObfuscation = true;
        }

        private void dlgOptSecStrictObfuscation_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityStrictObfuscation = false;
        }

        private void dlgOptSecExportObfuscatedList_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityExportObfuscatedNamesList = true;
        }

        private void dlgOptSecExportObfuscatedList_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityExportObfuscatedNamesList = false;
        }

        private void dlgOptSecAskForDeObfuscationFile_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityAskForDeobfuscationFileAtReading = true;
        }

        private void dlgOptSecAskForDeObfuscationFile_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityAskForDeobfuscationFileAtReading = false;
        }

        /// <summary>
        /// Clearing a NumberBox gives NaN, which would turn into a meaningless int. Such values are
        /// dropped, and others are clamped to the box's own range, then truncated: 7.8 with range
        /// 1–20 stores 7.
        /// </summary>
        private void dlgOptAppearanceMruPathsRows_ValueChanged(
            NumberBox sender,
            NumberBoxValueChangedEventArgs args)
        {
            if (prefs == null || double.IsNaN(args.NewValue))
                return;

            prefs.AdvancedMruPathsLimit =
                (int)Math.Clamp(
                    args.NewValue,
                    sender.Minimum,
                    sender.Maximum);
        }

        /// <summary>
        /// Clearing first lets a second call rebuild the list instead of adding duplicates. If
        /// `GetCommands` or `IsEnabled` throws, the error shows in the info bar and any checkboxes
        /// already added stay.
        /// </summary>
        private void LoadContextMenuOptions()
        {
            ContextMenuCommandsPanel.Children.Clear();
            try
            {
                foreach (var command in ShellContextMenuSettings.GetCommands())
                {
                    // The command id goes into `Tag` because `ContextMenuOption_Click` reads it
                    // back from there to know which command to toggle.
                    var checkBox = new CheckBox
                    {
                        Content = command.Title,
                        Tag = command.Id,
                        IsChecked = ShellContextMenuSettings.IsEnabled(command.Id)
                    };
                    checkBox.Click += ContextMenuOption_Click;
                    ContextMenuCommandsPanel.Children.Add(checkBox);
                }
            }
            catch (Exception ex)
            {
                dlgOptInfoBar.Message = ex.Message;
                dlgOptInfoBar.Severity = InfoBarSeverity.Error;
                dlgOptInfoBar.IsOpen = true;
            }
        }

        /// <summary>
        /// Click fires after the checkbox has toggled, so `IsChecked` already holds the requested
        /// state. A null (indeterminate) state counts as false.
        /// </summary>
        private void ContextMenuOption_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            try
            {
                ShellContextMenuSettings.SetEnabled((string)checkBox.Tag, checkBox.IsChecked.GetValueOrDefault());
            }
            catch (Exception ex)
            {
                // If the setting could not be stored, the box flips back to match the stored
                // state. Setting `IsChecked` in code does not raise Click, so this does not loop.
                checkBox.IsChecked = !checkBox.IsChecked.GetValueOrDefault();
                dlgOptInfoBar.Message = ex.Message;
                dlgOptInfoBar.Severity = InfoBarSeverity.Error;
                dlgOptInfoBar.IsOpen = true;
            }
        }

        /// <summary>
        /// The editor works on clones, so edits change only this collection until a save writes it
        /// back through `SaveMarkers`.
        /// </summary>
        private void LoadSuspiciousFileMarkerOptions()
        {
            var markers = Utils.SuspiciousFileMarkerService.LoadMarkers(prefs)
                .Select(marker => marker.Clone())
                .ToList();
            suspiciousFileMarkers = new ObservableCollection<Models.SuspiciousFileMarker>(markers);
            dlgOptSecSuspiciousMarkerList.ItemsSource = suspiciousFileMarkers;
            dlgOptSecSuspiciousMarkerEnable.IsChecked = prefs.SecurityEnableSuspiciousFileMarker;
            // Setting `SelectedIndex` fills the editor through `SelectionChanged`. An empty list
            // raises no selection change, so the editor is cleared and disabled directly.
            if (suspiciousFileMarkers.Count > 0)
                dlgOptSecSuspiciousMarkerList.SelectedIndex = 0;
            else
                UpdateSuspiciousMarkerEditor(null);
        }

        /// <summary>
        /// Debounces saving: each change sets the pending flag and restarts the timer. A burst of
        /// keystrokes therefore leads to one save, after the timer's interval with no further
        /// change.
        /// </summary>
        private void QueueSuspiciousFileMarkerSave()
        {
            if (prefs == null || suspiciousFileMarkers == null)
                return;

            isSuspiciousMarkerSavePending = true;
            suspiciousMarkerSaveTimer.Stop();
            suspiciousMarkerSaveTimer.Start();
        }

        /// <summary>
        /// Stopping the timer first makes each tick a single save rather than a repeating one.
        /// </summary>
        private void SuspiciousMarkerSaveTimer_Tick(object sender, object e)
        {
            suspiciousMarkerSaveTimer.Stop();
            FlushSuspiciousFileMarkerOptions();
        }

        /// <summary>
        /// Does nothing unless a change is pending, so extra calls are cheap. The flag is cleared
        /// before saving. The enable switch is copied from the checkbox as well, so the saved flag
        /// matches what the dialog shows.
        /// </summary>
        private void FlushSuspiciousFileMarkerOptions()
        {
            if (!isSuspiciousMarkerSavePending || prefs == null || suspiciousFileMarkers == null)
                return;

            isSuspiciousMarkerSavePending = false;
            prefs.SecurityEnableSuspiciousFileMarker =
                dlgOptSecSuspiciousMarkerEnable.IsChecked.GetValueOrDefault();
            Utils.SuspiciousFileMarkerService.SaveMarkers(prefs, suspiciousFileMarkers);
        }

        private void dlgOptSecSuspiciousMarkerEnable_Checked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityEnableSuspiciousFileMarker = true;
        }

        private void dlgOptSecSuspiciousMarkerEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            if (prefs != null)
                prefs.SecurityEnableSuspiciousFileMarker = false;
        }

        private void dlgOptSecSuspiciousMarkerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSuspiciousMarkerEditor(dlgOptSecSuspiciousMarkerList.SelectedItem as Models.SuspiciousFileMarker);
        }

        /// <summary>
        /// While the flag is set, the change events raised by filling these controls reach
        /// `UpdateSelectedSuspiciousMarker` and return early. Without it, loading a marker would
        /// write the controls back into it and queue a save.
        /// </summary>
        private void UpdateSuspiciousMarkerEditor(Models.SuspiciousFileMarker marker)
        {
            isUpdatingSuspiciousMarkerEditor = true;
            bool hasMarker = marker != null;
            dlgOptSecSuspiciousMarkerName.IsEnabled = hasMarker;
            // Built-in markers keep a fixed pattern and match type and cannot be deleted. Only
            // their name, enable state and colours are editable.
            dlgOptSecSuspiciousMarkerPattern.IsEnabled = hasMarker && !marker.IsBuiltIn;
            dlgOptSecSuspiciousMarkerMatchType.IsEnabled = hasMarker && !marker.IsBuiltIn;
            dlgOptSecSuspiciousMarkerItemEnable.IsEnabled = hasMarker;
            dlgOptSecSuspiciousMarkerBackgroundButton.IsEnabled = hasMarker;
            dlgOptSecSuspiciousMarkerForegroundButton.IsEnabled = hasMarker;
            dlgOptSecSuspiciousMarkerDelete.IsEnabled = hasMarker && !marker.IsBuiltIn;

            // With no marker selected, the controls are disabled and show the same
            // yellow-background, red-foreground defaults used elsewhere. The flag is reset before
            // the early return.
            if (!hasMarker)
            {
                dlgOptSecSuspiciousMarkerName.Text = string.Empty;
                dlgOptSecSuspiciousMarkerPattern.Text = string.Empty;
                dlgOptSecSuspiciousMarkerMatchType.SelectedIndex = 0;
                dlgOptSecSuspiciousMarkerItemEnable.IsChecked = false;
                SetSuspiciousMarkerColorPreview(true, Colors.Yellow);
                SetSuspiciousMarkerColorPreview(false, Colors.Red);
                UpdateSuspiciousMarkerPreview();
                isUpdatingSuspiciousMarkerEditor = false;
                return;
            }

            dlgOptSecSuspiciousMarkerName.Text = marker.DisplayName ?? string.Empty;
            dlgOptSecSuspiciousMarkerPattern.Text = marker.Pattern ?? string.Empty;
            dlgOptSecSuspiciousMarkerMatchType.SelectedIndex = MatchTypeToSelectedIndex(marker.MatchType);
            dlgOptSecSuspiciousMarkerItemEnable.IsChecked = marker.IsEnabled;
            SetSuspiciousMarkerColorPreview(
                true,
                Models.SuspiciousFileMarker.ParseColor(marker.BackgroundColor, Colors.Yellow));
            SetSuspiciousMarkerColorPreview(
                false,
                Models.SuspiciousFileMarker.ParseColor(marker.ForegroundColor, Colors.Red));
            UpdateSuspiciousMarkerPreview();
            isUpdatingSuspiciousMarkerEditor = false;
        }

        /// <summary>
        /// Three overloads share one name, so the checkbox, the text boxes and the combo box can
        /// all be wired to the same update despite their different event argument types.
        /// </summary>
        private void dlgOptSecSuspiciousMarkerEditor_Changed(object sender, RoutedEventArgs e)
        {
            UpdateSelectedSuspiciousMarker();
        }

        private void dlgOptSecSuspiciousMarkerEditor_Changed(object sender, TextChangedEventArgs e)
        {
            UpdateSelectedSuspiciousMarker();
        }

        private void dlgOptSecSuspiciousMarkerEditor_Changed(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectedSuspiciousMarker();
        }

        private async void dlgOptSecSuspiciousMarkerBackgroundButton_Click(object sender, RoutedEventArgs e)
        {
            await EditSuspiciousMarkerColorAsync(true);
        }

        private async void dlgOptSecSuspiciousMarkerForegroundButton_Click(object sender, RoutedEventArgs e)
        {
            await EditSuspiciousMarkerColorAsync(false);
        }

        /// <summary>
        /// Works on whichever marker is selected when the button is pressed. The stored colour
        /// string is parsed, with yellow or red passed as the default, to seed the picker.
        /// </summary>
        private async Task EditSuspiciousMarkerColorAsync(bool isBackground)
        {
            var marker = dlgOptSecSuspiciousMarkerList.SelectedItem as Models.SuspiciousFileMarker;
            if (marker == null)
                return;

            string value = isBackground ? marker.BackgroundColor : marker.ForegroundColor;
            Windows.UI.Color color =
                Models.SuspiciousFileMarker.ParseColor(
                    value,
                    isBackground ? Colors.Yellow : Colors.Red);
            var picker = new ColorPicker
            {
                Color = color,
                IsMoreButtonVisible = true,
                IsColorSliderVisible = true,
                IsColorChannelTextInputVisible = true,
                IsHexInputVisible = true,
                IsAlphaEnabled = false
            };
            var dialog = new ContentDialog
            {
                XamlRoot = Content.XamlRoot,
                Title = isBackground
                    ? GetResString("dlgOptSecMarkerBackgroundColor")
                    : GetResString("dlgOptSecMarkerForegroundColor"),
                Content = picker,
                PrimaryButtonText = GetResString("dlgOptSecMarkerColorSet"),
                CloseButtonText = GetResString("dlgOptSecMarkerColorCancel"),
                DefaultButton = ContentDialogButton.Primary
            };
            // Cancel, or closing the dialog any other way, leaves the marker and the previews
            // unchanged.
            if (await dialog.ShowAsync() != ContentDialogResult.Primary)
                return;

            // Stored as #AARRGGBB. Alpha editing is off in the picker, so A normally stays opaque:
            // pure yellow becomes "#FFFFFF00".
            string colorText =
                $"#{picker.Color.A:X2}{picker.Color.R:X2}{picker.Color.G:X2}{picker.Color.B:X2}";
            if (isBackground)
                marker.BackgroundColor = colorText;
            else
                marker.ForegroundColor = colorText;

            SetSuspiciousMarkerColorPreview(isBackground, picker.Color);
            UpdateSuspiciousMarkerPreview();
            // Colour changes bypass `UpdateSelectedSuspiciousMarker`, so the save has to be queued
            // here.
            QueueSuspiciousFileMarkerSave();
        }

        /// <summary>
        /// The text label drops the alpha byte, so a stored "#FFFF0000" shows as "#FF0000". The
        /// swatch brush keeps the full colour.
        /// </summary>
        private void SetSuspiciousMarkerColorPreview(bool isBackground, Windows.UI.Color color)
        {
            if (isBackground)
            {
                dlgOptSecSuspiciousMarkerBackgroundPreview.Background = new SolidColorBrush(color);
                dlgOptSecSuspiciousMarkerBackgroundColorValue.Text =
                    $"#{color.R:X2}{color.G:X2}{color.B:X2}";
            }
            else
            {
                dlgOptSecSuspiciousMarkerForegroundPreview.Background = new SolidColorBrush(color);
                dlgOptSecSuspiciousMarkerForegroundColorValue.Text =
                    $"#{color.R:X2}{color.G:X2}{color.B:X2}";
            }
        }

        /// <summary>
        /// Returns while the editor is being filled from a marker, or when nothing is selected, so
        /// programmatic updates never overwrite marker data.
        /// </summary>
        private void UpdateSelectedSuspiciousMarker()
        {
            if (isUpdatingSuspiciousMarkerEditor)
                return;

            var marker = dlgOptSecSuspiciousMarkerList.SelectedItem as Models.SuspiciousFileMarker;
            if (marker == null)
                return;

            // `Name` is written only when the box differs from `DisplayName`. Simply selecting a
            // marker therefore never copies its displayed text into `Name`.
            if (dlgOptSecSuspiciousMarkerName.Text != marker.DisplayName)
                marker.Name = dlgOptSecSuspiciousMarkerName.Text;
            // For built-in markers the pattern and match-type controls are ignored, so their rule
            // cannot change even if those controls hold other values.
            if (!marker.IsBuiltIn)
            {
                marker.Pattern = dlgOptSecSuspiciousMarkerPattern.Text;
                marker.MatchType =
                    SelectedIndexToMatchType(dlgOptSecSuspiciousMarkerMatchType.SelectedIndex);
            }
            marker.IsEnabled = dlgOptSecSuspiciousMarkerItemEnable.IsChecked.GetValueOrDefault();
            QueueSuspiciousFileMarkerSave();
        }

        private void dlgOptSecSuspiciousMarkerAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new marker starts as a wildcard rule with an example pattern and the same
            // yellow-on-red defaults as the editor, and is enabled at once.
            var marker = new Models.SuspiciousFileMarker
            {
                Name = GetResString("dlgOptSecCustomMarker"),
                Pattern = "*.ps1",
                MatchType = Models.SuspiciousFileMarkerMatchType.Wildcard,
                BackgroundColor = "#FFFFFF00",
                ForegroundColor = "#FFFF0000",
                IsEnabled = true,
                IsBuiltIn = false
            };
            suspiciousFileMarkers.Add(marker);
            // Selecting the new marker raises `SelectionChanged`, which loads it into the editor
            // for immediate editing.
            dlgOptSecSuspiciousMarkerList.SelectedItem = marker;
            QueueSuspiciousFileMarkerSave();
        }

        private void dlgOptSecSuspiciousMarkerDelete_Click(object sender, RoutedEventArgs e)
        {
            var marker = dlgOptSecSuspiciousMarkerList.SelectedItem as Models.SuspiciousFileMarker;
            if (marker == null || marker.IsBuiltIn)
                return;

            // The index is taken before removal so the item that moves into that slot gets
            // selected. With 3 markers, deleting index 2 leaves 2, and Clamp(2, 0, 1) selects the
            // new last one. Deleting index 0 selects the former second item. When the list becomes
            // empty, nothing is selected here.
            int selectedIndex = suspiciousFileMarkers.IndexOf(marker);
            suspiciousFileMarkers.Remove(marker);
            if (suspiciousFileMarkers.Count > 0)
                dlgOptSecSuspiciousMarkerList.SelectedIndex =
                    Math.Clamp(selectedIndex, 0, suspiciousFileMarkers.Count - 1);
            QueueSuspiciousFileMarkerSave();
        }

        /// <summary>
        /// The null check covers calls made before that control exists. The sample text takes the
        /// foreground colour, and its parent takes the background only if that parent is a Border.
        /// </summary>
        private void UpdateSuspiciousMarkerPreview()
        {
            if (dlgOptSecSuspiciousMarkerPreview == null)
                return;

            var foreground = Colors.Red;
            var background = Colors.Yellow;
            var marker = dlgOptSecSuspiciousMarkerList.SelectedItem as Models.SuspiciousFileMarker;
            if (marker != null)
            {
                foreground = Models.SuspiciousFileMarker.ParseColor(
                    marker.ForegroundColor,
                    Colors.Red);
                background = Models.SuspiciousFileMarker.ParseColor(
                    marker.BackgroundColor,
                    Colors.Yellow);
            }

            dlgOptSecSuspiciousMarkerPreview.Foreground = new SolidColorBrush(foreground);
            if (dlgOptSecSuspiciousMarkerPreview.Parent is Border previewBorder)
                previewBorder.Background = new SolidColorBrush(background);
        }

        /// <summary>
        /// Combo box order is 0 exact name, 1 extension, 2 wildcard, 3 built-in rule. Any other
        /// enum value shows as 0, which `SelectedIndexToMatchType` reads back as `ExactName`.
        /// </summary>
        private static int MatchTypeToSelectedIndex(Models.SuspiciousFileMarkerMatchType matchType)
        {
            switch (matchType)
            {
                case Models.SuspiciousFileMarkerMatchType.Extension:
                    return 1;
                case Models.SuspiciousFileMarkerMatchType.Wildcard:
                    return 2;
                case Models.SuspiciousFileMarkerMatchType.BuiltInRule:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of `MatchTypeToSelectedIndex`. Index -1 (no selection) or any out-of-range index
        /// becomes `ExactName`.
        /// </summary>
        private static Models.SuspiciousFileMarkerMatchType SelectedIndexToMatchType(int index)
        {
            switch (index)
            {
                case 1:
                    return Models.SuspiciousFileMarkerMatchType.Extension;
                case 2:
                    return Models.SuspiciousFileMarkerMatchType.Wildcard;
                case 3:
                    return Models.SuspiciousFileMarkerMatchType.BuiltInRule;
                default:
                    return Models.SuspiciousFileMarkerMatchType.ExactName;
            }
        }

        /// <summary>
        /// A negative coordinate means no position has been saved. The method then returns false
        /// and moves nothing, so the caller can fall back to centring. Only the position is
        /// restored, not the size.
        /// </summary>
        private bool RestoreWindowBounds()
        {
            int x = prefs.OptionsWindowX;
            int y = prefs.OptionsWindowY;
            if (x < 0 || y < 0)
                return false;

            AppWindow.Move(new PointInt32(x, y));
            return true;
        }

        /// <summary>
        /// Negative coordinates are saved as 0. A window left partly off the top-left edge
        /// therefore comes back at the screen edge, and a saved value is never mistaken for the
        /// negative "nothing saved" marker that `RestoreWindowBounds` checks.
        /// </summary>
        private void SaveWindowBounds()
        {
            if (prefs == null)
                return;

            PointInt32 position = AppWindow.Position;
            prefs.OptionsWindowX = Math.Max(0, position.X);
            prefs.OptionsWindowY = Math.Max(0, position.Y);
        }

        private void CenterOnOwner(IntPtr ownerHandle)
        {
            // The size is never below the minimum. The values are in device-independent units
            // until they are scaled below.
            int width = Math.Max((int)Math.Round(Width), (int)Math.Round(MinWidth));
            int height = Math.Max((int)Math.Round(Height), (int)Math.Round(MinHeight));

            if (ownerHandle != IntPtr.Zero && GetWindowRect(ownerHandle, out RECT ownerRect))
            {
                int ownerWidth = ownerRect.Right - ownerRect.Left;
                int ownerHeight = ownerRect.Bottom - ownerRect.Top;
                // The owner's bounds are in physical pixels, so the dialog size is scaled to match.
                double scale = HwndExtensions.GetDpiForWindow(this.GetWindowHandle()) / 96.0;
                int pixelWidth = (int)Math.Round(width * scale);
                int pixelHeight = (int)Math.Round(height * scale);
                // Max(0) keeps a dialog larger than its owner aligned to the owner's left and top
                // edges instead of sticking out past them. At 144 DPI (scale 1.5), 800×600 becomes
                // 1200×900; over an owner from x=0 to 1920 it gets x=(1920−1200)/2=360.
                int x = ownerRect.Left + Math.Max(0, (ownerWidth - pixelWidth) / 2);
                int y = ownerRect.Top + Math.Max(0, (ownerHeight - pixelHeight) / 2);
                AppWindow.MoveAndResize(new RectInt32(x, y, pixelWidth, pixelHeight));
                return;
            }

            // With no owner handle, or if the owner's rectangle cannot be read, the dialog is
            // centred on the screen at the same size.
            this.CenterOnScreen(width, height);
        }

        /// <summary>
        /// Setting `GWLP_HWNDPARENT` on a top-level window sets its owner, not its parent. The
        /// owned window then stays above the owner and is minimised with it.
        /// </summary>
        private static void SetWindowOwner(IntPtr childHwnd, IntPtr ownerHwnd)
        {
            const int GWLP_HWNDPARENT = -8;

            // A 64-bit process needs the pointer-sized `SetWindowLongPtr`. A 32-bit process uses
            // `SetWindowLong` with a 32-bit handle value.
            if (IntPtr.Size == 8)
                SetWindowLongPtr64(childHwnd, GWLP_HWNDPARENT, ownerHwnd);
            else
                SetWindowLong32(childHwnd, GWLP_HWNDPARENT, ownerHwnd.ToInt32());
        }
    }
}
