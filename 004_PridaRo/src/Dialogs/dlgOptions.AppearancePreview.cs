/*
 * Drives the Appearance, Toolbar and Details pages of the options dialog, where each control event
 * updates the shared prefs object and a live preview built from sample controls. Most handlers
 * tolerate a null prefs: they skip the save but still restyle the preview. The font-size buttons
 * move a value between 6 and 72 and then call CheckFontSizes, which compares the two displayed
 * size texts. Several toolbar events funnel into UpdateToolbarPreview, which sizes the sample
 * buttons from the checkbox states and then has ApplyToolbarPreviewOverflow move buttons into an
 * overflow menu until they fit.
 */
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgOptions
{
    #region Appearance

    /// <summary>
    /// The index is saved before the switch, so any value is persisted, including -1 when nothing
    /// is selected, even though the default branch changes no visuals.
    /// </summary>
    private void dlgOptRbHomeLogo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Save current selection
        prefs.HomeLogo = dlgOptRbHomeLogo.SelectedIndex;

        // Handle logo display based on selected option
        switch (dlgOptRbHomeLogo.SelectedIndex)
        {
            // Opacity is set explicitly in every branch because it persists on the image between
            // selections; without this, leaving the dimmed option would keep the sample at 0.2.
            case 0: // Built-in logo - Show logo sample, hide buttons
                dlgOptLogoSample.Visibility = Visibility.Visible;
                dlgOptMainLogoButtons.Visibility = Visibility.Collapsed;
                dlgOptLogoSample.Opacity = 1.0;
                // Assigning Source again replaces a custom bitmap that an earlier selection may
                // have loaded.
                var ImgSrc = (ImageSource)Application.Current.Resources["Logo"];
                dlgOptLogoSample.Source = ImgSrc;
                break;

            case 1: // Dimmed logo - Show dimmed logo, hide buttons
                dlgOptLogoSample.Visibility = Visibility.Visible;
                // The dimmed option is the same built-in image drawn at 20 percent opacity.
                dlgOptLogoSample.Opacity = 0.2;
                dlgOptMainLogoButtons.Visibility = Visibility.Collapsed;
                var ImgSrc1 = (ImageSource)Application.Current.Resources["Logo"];
                dlgOptLogoSample.Source = ImgSrc1;
                break;

            case 2: // Custom logo - Show custom logo if available
                dlgOptLogoSample.Visibility = Visibility.Visible;
                // Only the custom option shows the logo buttons; the other two collapse them.
                dlgOptMainLogoButtons.Visibility = Visibility.Visible;
                dlgOptLogoSample.Opacity = 1;

                string customLogoPath = prefs.CustomLogoPath;

                // An empty path or a file that no longer exists falls back to the built-in logo,
                // so the sample never stays blank.
                if (string.IsNullOrEmpty(customLogoPath) || !File.Exists(customLogoPath))
                {
                    // If path empty or missing default to built-in logo
                    var ImgSrc2 = (ImageSource)Application.Current.Resources["Logo"];
                    dlgOptLogoSample.Source = ImgSrc2;
                }
                else
                {
                    // If path exists, try to load the image
                    using FileStream fileStream = new(customLogoPath, FileMode.Open, FileAccess.Read);
                    var bitmap = new BitmapImage();
                    bitmap.SetSource(fileStream.AsRandomAccessStream());
                    dlgOptLogoSample.Source = bitmap;
                }
                break;

            default:
                // Handle unexpected index values
                break;
        }
    }

    /// <summary>
    /// The sample text is restyled before the null check, so the preview follows the checkbox even
    /// when there is no prefs object to save into.
    /// </summary>
    private void dlgOptAppearanceFilenameBold_Checked(object sender, RoutedEventArgs e)
    {
        dlgOptAppearanceFilenameSampleText.FontWeight = FontWeights.Bold;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameBold = true;
        }
    }

    private void dlgOptAppearanceFilenameBold_Unchecked(object sender, RoutedEventArgs e)
    {
        dlgOptAppearanceFilenameSampleText.FontWeight = FontWeights.Normal;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameBold = false;
        }
    }

    private void dlgOptAppearanceFileNameItalic_Checked(object sender, RoutedEventArgs e)
    {
        // Set font style to Italic for filename sample text
        dlgOptAppearanceFilenameSampleText.FontStyle = Windows.UI.Text.FontStyle.Italic;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameItalic = true;  // Persist state
        }
    }

    private void dlgOptAppearanceFileNameItalic_Unchecked(object sender, RoutedEventArgs e)
    {
        // Reset font style to Normal for filename sample text
        dlgOptAppearanceFilenameSampleText.FontStyle = Windows.UI.Text.FontStyle.Normal;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameItalic = false;  // Persist state
        }
    }

    private void dlgOptAppearanceFilenameUnderline_Checked(object sender, RoutedEventArgs e)
    {
        // Set text decoration to Underline for filename sample text
        dlgOptAppearanceFilenameSampleText.TextDecorations = Windows.UI.Text.TextDecorations.Underline;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameUnderline = true;  // Persist state
        }
    }

    private void dlgOptAppearanceFilenameUnderline_Unchecked(object sender, RoutedEventArgs e)
    {
        // Remove underline decoration from filename sample text
        dlgOptAppearanceFilenameSampleText.TextDecorations = Windows.UI.Text.TextDecorations.None;
        if (prefs != null)
        {
            prefs.AppearanceFontFileNameUnderline = false;  // Persist state
        }
    }

    /// <summary>
    /// This expression-bodied property builds a new array on every access; it lists the five header
    /// samples that ApplyDetailsSampleStyles restyles together.
    /// </summary>
    private TextBlock[] DetailsHeaderSampleTextBlocks =>
    [
        dlgOptAppearanceDetailsSampleHeaderDateTime,
        dlgOptAppearanceDetailsSampleHeaderFileType,
        dlgOptAppearanceDetailsSampleHeaderOriginalSize,
        dlgOptAppearanceDetailsSampleHeaderCompressedSize,
        dlgOptAppearanceDetailsSampleHeaderPath
    ];

    /// <summary>
    /// Same shape as the header list, for the five value samples.
    /// </summary>
    private TextBlock[] DetailsValueSampleTextBlocks =>
    [
        dlgOptAppearanceDetailsSampleValueDateTime,
        dlgOptAppearanceDetailsSampleValueFileType,
        dlgOptAppearanceDetailsSampleValueOriginalSize,
        dlgOptAppearanceDetailsSampleValueCompressedSize,
        dlgOptAppearanceDetailsSampleValuePath
    ];

    /// <summary>
    /// All details samples are restyled from prefs, not from the checkbox that fired, so one call
    /// brings every sample in line with all six flags; with prefs null nothing changes.
    /// </summary>
    private void ApplyDetailsSampleStyles()
    {
        if (prefs == null)
        {
            return;
        }

        foreach (var tb in DetailsHeaderSampleTextBlocks)
        {
            tb.FontWeight = prefs.AppearanceFontDetailsHeaderBold ? FontWeights.Bold : FontWeights.Normal;
            tb.FontStyle = prefs.AppearanceFontDetailsHeaderItalic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal;
            tb.TextDecorations = prefs.AppearanceFontDetailsHeaderUnderline ? Windows.UI.Text.TextDecorations.Underline : Windows.UI.Text.TextDecorations.None;
        }

        // Value samples get weight and style only; their TextDecorations are not touched here.
        foreach (var tb in DetailsValueSampleTextBlocks)
        {
            tb.FontWeight = prefs.AppearanceFontDetailsValueBold ? FontWeights.Bold : FontWeights.Normal;
            tb.FontStyle = prefs.AppearanceFontDetailsValueItalic ? Windows.UI.Text.FontStyle.Italic : Windows.UI.Text.FontStyle.Normal;
        }
    }

    /// <summary>
    /// The prefs flag is written before ApplyDetailsSampleStyles because that method reads the flag
    /// back; if prefs is null the preview stays as it was.
    /// </summary>
    private void dlgOptAppearanceDetailsHeaderBold_Checked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderBold = true;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsHeaderBold_Unchecked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderBold = false;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsValueBold_Checked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsValueBold = true;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsValueBold_Unchecked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsValueBold = false;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsHeaderItalic_Checked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderItalic = true;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsHeaderItalic_Unchecked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderItalic = false;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsValueItalic_Checked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsValueItalic = true;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsValueItalic_Unchecked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsValueItalic = false;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsHeaderUnderline_Checked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderUnderline = true;
        }
        ApplyDetailsSampleStyles();
    }

    private void dlgOptAppearanceDetailsHeaderUnderline_Unchecked(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceFontDetailsHeaderUnderline = false;
        }
        ApplyDetailsSampleStyles();
    }

    // Filename Font Size Buttons
    private void dlgOptAppearanceFilenameFontSizeMinus_Click(object sender, RoutedEventArgs e)
    {
        // prefs is not null-checked in the size handlers. For example, at 7 the value becomes 6, 6
        // <= 6 disables the minus button, and 6 is stored.
        int currentSize = prefs.AppearanceFontSize;
        currentSize--;

        // The limit is tested on the new value, so the button is disabled at the moment it reaches
        // 6.
        if (currentSize <= 6)
        {
            dlgOptAppearanceFilenameFontSizeMinus.IsEnabled = false;
        }

        prefs.AppearanceFontSize = currentSize;
        // The text must be updated before CheckFontSizes, which parses this text rather than
        // reading prefs.
        dlgOptAppearanceFilenameFontSizeValue.Text = currentSize.ToString();

        // Always re-enable plus button when decreasing
        dlgOptAppearanceFilenameFontSizePlus.IsEnabled = true;
        // Either size can flip the comparison, so both size editors re-run the check after each
        // step.
        CheckFontSizes();
    }

    private void dlgOptAppearanceFilenameFontSizePlus_Click(object sender, RoutedEventArgs e)
    {
        int currentSize = prefs.AppearanceFontSize;
        currentSize++;

        // For example, 71 becomes 72, which disables the plus button, and 72 is stored.
        if (currentSize >= 72)
        {
            dlgOptAppearanceFilenameFontSizePlus.IsEnabled = false;
        }

        prefs.AppearanceFontSize = currentSize;
        dlgOptAppearanceFilenameFontSizeValue.Text = currentSize.ToString();

        // Always re-enable minus button when increasing
        dlgOptAppearanceFilenameFontSizeMinus.IsEnabled = true;
        CheckFontSizes();
    }

    /// <summary>
    /// Compares the two displayed size texts with int.Parse, which throws if either text is not an
    /// integer; the click handlers always write them with ToString. For example, filename 10 and
    /// details 12 shows the warning and opens the tip, while 12 and 12 hides both.
    /// </summary>
    private void CheckFontSizes()
    {
        // Get current details font size
        int detailsSize = int.Parse(dlgOptAppearanceDetailsFontSizeValue.Text);

        // Get current filename font size
        int filenameSize = int.Parse(dlgOptAppearanceFilenameFontSizeValue.Text);

        // Check if filename font size is smaller
        if (filenameSize < detailsSize)
        {
            // The warning icon and the tip are shown or hidden together, so they always agree.
            dlgOptAppearanceFileDetailsFontSizeWarning.Visibility = Visibility.Visible;
            ttDetailsSizeWarning.IsOpen = true;
        }
        else
        {
            dlgOptAppearanceFileDetailsFontSizeWarning.Visibility = Visibility.Collapsed;
            ttDetailsSizeWarning.IsOpen = false;
        }
    }

    // Bottom Horizontal Line visibile checkbox
    private void dlgOptAppearanceShowHorizLine_Checked(object sender, RoutedEventArgs e)
    {
        // Thickness takes left, top, right, bottom, so this draws only a 1-pixel bottom line under
        // the filename sample.
        dlgOptAppearanceFilenamePanel.BorderThickness = new Thickness(0, 0, 0, 1);
        if (prefs != null)
        {
            prefs.AppearanceShowFileItemHorizontalSeparator = true;
        }
    }

    private void dlgOptAppearanceShowHorizLine_Unchecked(object sender, RoutedEventArgs e)
    {
        dlgOptAppearanceFilenamePanel.BorderThickness = new Thickness(0);
        if (prefs != null)
        {
            prefs.AppearanceShowFileItemHorizontalSeparator = false;
        }
    }

    // Details Font Size Buttons
    // This are for the "physically existing" buttons, not the "sample" ones
    private void dlgOptAppearanceDetailsFontSizeMinus_Click(object sender, RoutedEventArgs e)
    {
        // This mirrors the filename size buttons, using the details size, the same 6 to 72 range
        // and the details text box.
        int currentSize = prefs.AppearanceFontSizeDetails;
        currentSize--;

        if (currentSize <= 6)
        {
            dlgOptAppearanceDetailsFontSizeMinus.IsEnabled = false;
        }

        prefs.AppearanceFontSizeDetails = currentSize;
        dlgOptAppearanceDetailsFontSizeValue.Text = currentSize.ToString();

        // Always re-enable plus button when decreasing
        dlgOptAppearanceDetailsFontSizePlus.IsEnabled = true;

        CheckFontSizes();
    }

    private void dlgOptAppearanceDetailsFontSizePlus_Click(object sender, RoutedEventArgs e)
    {
        int currentSize = prefs.AppearanceFontSizeDetails;
        currentSize++;

        if (currentSize >= 72)
        {
            dlgOptAppearanceDetailsFontSizePlus.IsEnabled = false;
        }

        prefs.AppearanceFontSizeDetails = currentSize;
        dlgOptAppearanceDetailsFontSizeValue.Text = currentSize.ToString();

        // Always re-enable minus button when increasing
        dlgOptAppearanceDetailsFontSizeMinus.IsEnabled = true;
        CheckFontSizes();
    }

    // File Item Grid Border Radius Slider
    private void dlgOptAppearanceFileItemBorderRadius_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        // Apply corner radius
        dlgOptAppearanceFileItemGrid.CornerRadius = new CornerRadius(dlgOptAppearanceFileItemBorderRadius.Value);
        // A single slider value gives a uniform radius on all four corners of both the file and
        // folder sample grids.
        dlgOptAppearanceFolderItemGrid.CornerRadius = new CornerRadius(dlgOptAppearanceFileItemBorderRadius.Value);
    }

    // File Item Grid Border Thickness Slider
    private void dlgOptAppearanceFileItemBorderThickness_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        // Initialize border thickness
        dlgOptAppearanceFileItemGrid.BorderThickness = new Thickness(dlgOptAppearanceFileItemBorderThickness.Value);
        // The thickness is applied on all sides of both samples.
        dlgOptAppearanceFolderItemGrid.BorderThickness = new Thickness(dlgOptAppearanceFileItemBorderThickness.Value);

        // Padding is 8 whenever any border is drawn, so content sits inside the border; at exactly
        // 0 the padding is removed too. A value of 0.5 still gets padding 8.
        if (dlgOptAppearanceFileItemBorderThickness.Value == 0.0)
        {
            dlgOptAppearanceFileItemGrid.Padding = new Thickness(0);
            dlgOptAppearanceFolderItemGrid.Padding = new Thickness(0);
        }
        else
        {
            dlgOptAppearanceFileItemGrid.Padding = new Thickness(8);
            dlgOptAppearanceFolderItemGrid.Padding = new Thickness(8);
        }
    }

    // Items Spacing In Listview Slider
    private void dlgOptAppearanceItemsSpacingInListView_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        // Initialize spacing
        dlgOptAppearanceFileItemGrid.Margin = new Thickness(0, 0, 0, dlgOptAppearanceItemsSpacingInListView.Value);
        // Only the bottom margin is set, so the slider controls the gap below each stacked sample
        // item.
        dlgOptAppearanceFolderItemGrid.Margin = new Thickness(0, 0, 0, dlgOptAppearanceItemsSpacingInListView.Value);
    }

    // File items Border
    private void dlgOptAppearanceFileItemBorders_Checked(object sender, RoutedEventArgs e)
    {
        // updateThickness is true here, so checking sets the thickness slider to 1 and unchecking
        // sets it to 0; if the value changes, the thickness handler updates the preview borders
        // and padding.
        UpdateFileItemBorderControls(isEnabled: true, updateThickness: true);
    }

    private void dlgOptAppearanceFileItemBorders_Unchecked(object sender, RoutedEventArgs e)
    {
        UpdateFileItemBorderControls(isEnabled: false, updateThickness: true);
    }

    /// <summary>
    /// Returns without effect until all three sliders are available. updateThickness defaults to
    /// false, so a caller can enable or disable the sliders without resetting the thickness value.
    /// </summary>
    private void UpdateFileItemBorderControls(bool isEnabled, bool updateThickness = false)
    {
        if (dlgOptAppearanceFileItemBorderThickness is null
            || dlgOptAppearanceFileItemBorderRadius is null
            || dlgOptAppearanceItemsSpacingInListView is null)
        {
            return;
        }

        dlgOptAppearanceFileItemBorderThickness.IsEnabled = isEnabled;
        dlgOptAppearanceFileItemBorderRadius.IsEnabled = isEnabled;
        dlgOptAppearanceItemsSpacingInListView.IsEnabled = isEnabled;

        if (updateThickness)
        {
            // Setting the value here also moves the preview, through the slider's ValueChanged
            // handler, when the value differs.
            dlgOptAppearanceFileItemBorderThickness.Value = isEnabled ? 1 : 0;
        }
    }
    #endregion

    #region Toolbar
    /// <summary>
    /// Nothing is applied without prefs. Otherwise the flag is saved first, the main window
    /// reapplies its toolbar if one is set, and then the preview is refreshed.
    /// </summary>
    private void ToolbarAcrylic_Changed(object sender, RoutedEventArgs e)
    {
        if (prefs == null)
        {
            return;
        }

        prefs.AppearanceToolbarAcrylic = dlgOptAppearanceToolbarAcrylic.IsChecked == true;
        mWindow?.ApplyToolbarAppearance();
        UpdateToolbarPreview();
    }

    private void ToolbarPreviewSettings_Changed(object sender, RoutedEventArgs e)
    {
        if (prefs != null)
        {
            prefs.AppearanceUseSmallTbIcons = dlgOptAppearanceToolbarIcons.IsChecked == true;
            // The label checkbox means hide captions, so the preference stores its negation; an
            // unchecked or indeterminate box keeps captions shown.
            prefs.AppearanceShowToolbarCaptions = dlgOptAppearanceToolbarLabel.IsChecked != true;
            prefs.AppearanceToolbarNoOverflow = dlgOptAppearanceToolbarNoOverflow.IsChecked == true;
        }

        // The preview is refreshed even without prefs, because UpdateToolbarPreview reads the
        // checkboxes directly.
        UpdateToolbarPreview();
    }

    private void ToolbarPreview_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateToolbarPreview();
    }

    private void ToolbarPreview_ActualThemeChanged(FrameworkElement sender, object args)
    {
        UpdateToolbarPreview();
    }

    /// <summary>
    /// The sample buttons are passed to ToolbarAppearance.Apply with the acrylic flag. The layout
    /// below comes from the checkbox states, not from prefs, so it matches what the user sees even
    /// when prefs is null.
    /// </summary>
    private void UpdateToolbarPreview()
    {
        if (prefs != null)
        {
            ToolbarAppearance.Apply(
                prefs.AppearanceToolbarAcrylic,
                new Control[]
                {
                    dlgOptTbPreviewNew,
                    dlgOptTbPreviewOpen,
                    dlgOptTbPreviewExtract,
                    dlgOptTbPreviewSettings,
                    dlgOptTbPreviewOverflow
                });
        }

        if (dlgOptAppearanceToolbarPreview == null)
        {
            return;
        }

        bool useSmallIcons = dlgOptAppearanceToolbarIcons?.IsChecked == true;
        bool hideCaptions = dlgOptAppearanceToolbarLabel?.IsChecked == true;
        bool noOverflow = dlgOptAppearanceToolbarNoOverflow?.IsChecked == true;

        // The usable width is the frame width minus 32. If the frame is null or not yet measured,
        // 360 is used; a null frame makes the lifted comparison false.
        double previewWidth = dlgOptTbPreviewFrame?.ActualWidth > 0
            ? dlgOptTbPreviewFrame.ActualWidth - 32
            : 360;

        // Only the large-icon width is tested: 90 + 120 + 120 + 90 + 28 = 448. A 400-wide frame
        // gives 368, which is less than 448, so with no overflow allowed the preview is forced to
        // small icons without captions.
        if (noOverflow && GetToolbarPreviewRequiredWidth(false) > previewWidth)
        {
            useSmallIcons = true;
            hideCaptions = true;
        }

        // Small icons use height 24 and widths 60 and 40; large icons use 36, 120 and 90. New and
        // Settings get the narrow width, Open and Extract the wide one.
        double iconHeight = useSmallIcons ? 24 : 36;
        double wideWidth = useSmallIcons ? 60 : 120;
        double narrowWidth = useSmallIcons ? 40 : 90;

        dlgOptTbPreviewNew.MinWidth = narrowWidth;
        dlgOptTbPreviewOpen.MinWidth = wideWidth;
        dlgOptTbPreviewExtract.MinWidth = wideWidth;
        dlgOptTbPreviewSettings.MinWidth = narrowWidth;

        foreach (var icon in new[] { dlgOptTbPreviewNewImage, dlgOptTbPreviewOpenImage, dlgOptTbPreviewExtractImage, dlgOptTbPreviewSettingsImage })
        {
            icon.Height = iconHeight;
        }

        var captionVisibility = hideCaptions ? Visibility.Collapsed : Visibility.Visible;
        foreach (var txt in new[] { dlgOptTbPreviewNewText, dlgOptTbPreviewOpenText, dlgOptTbPreviewExtractText, dlgOptTbPreviewSettingsText })
        {
            txt.Visibility = captionVisibility;
        }

        // This runs after the MinWidth values are set, because the overflow check adds up
        // MinWidth.
        ApplyToolbarPreviewOverflow(noOverflow, previewWidth);
    }

    /// <summary>
    /// Returns the four button widths plus 28; small icons give 40 + 60 + 60 + 40 + 28 = 228.
    /// </summary>
    private double GetToolbarPreviewRequiredWidth(bool smallIcons)
    {
        double wide = smallIcons ? 60 : 120;
        double narrow = smallIcons ? 40 : 90;
        return narrow + wide + wide + narrow + 28;
    }

    /// <summary>
    /// Each visible button counts as MinWidth + 4. A visible overflow button counts as at least 56,
    /// so one that has not been measured yet still takes space. With large icons and no overflow
    /// the total is 94 + 124 + 124 + 94 = 436.
    /// </summary>
    private double GetToolbarPreviewVisibleWidth(bool includeOverflow)
    {
        double width = 0;
        foreach (var elm in new Control[] { dlgOptTbPreviewNew, dlgOptTbPreviewOpen, dlgOptTbPreviewExtract, dlgOptTbPreviewSettings })
        {
            if (elm.Visibility == Visibility.Visible)
            {
                width += elm.MinWidth + 4;
            }
        }

        if (includeOverflow && dlgOptTbPreviewOverflow.Visibility == Visibility.Visible)
        {
            width += Math.Max(56, dlgOptTbPreviewOverflow.ActualWidth);
        }

        return width;
    }

    /// <summary>
    /// Everything is first reset to visible with no menu entries, so buttons collapsed by an
    /// earlier, narrower layout come back. When overflow is disallowed, the reset layout stays as
    /// it is.
    /// </summary>
    private void ApplyToolbarPreviewOverflow(bool noOverflow, double availableWidth)
    {
        dlgOptTbPreviewExtract.Visibility = Visibility.Visible;
        dlgOptTbPreviewSettings.Visibility = Visibility.Visible;

        dlgOptTbPreviewMnuExtract.Visibility = Visibility.Collapsed;
        dlgOptTbPreviewMnuSettings.Visibility = Visibility.Collapsed;
        dlgOptTbPreviewOverflow.Visibility = Visibility.Collapsed;

        if (noOverflow)
        {
            return;
        }

        // Settings moves into the overflow menu first. With large icons and 368 available: 436 >
        // 368, so Settings collapses and the overflow button appears.
        if (GetToolbarPreviewVisibleWidth(includeOverflow: true) > availableWidth)
        {
            dlgOptTbPreviewSettings.Visibility = Visibility.Collapsed;
            dlgOptTbPreviewMnuSettings.Visibility = Visibility.Visible;
            dlgOptTbPreviewOverflow.Visibility = Visibility.Visible;
        }

        // This is re-measured with Settings gone. In the same example, 94 + 124 + 124 + 56 = 398 >
        // 368, so Extract moves into the menu too, leaving 274. New and Open are never collapsed.
        if (GetToolbarPreviewVisibleWidth(includeOverflow: true) > availableWidth)
        {
            dlgOptTbPreviewExtract.Visibility = Visibility.Collapsed;
            dlgOptTbPreviewMnuExtract.Visibility = Visibility.Visible;
            dlgOptTbPreviewOverflow.Visibility = Visibility.Visible;
        }
    }
    #endregion

    #region Details
    // Reset To Default Button
    private void dlgOptAppearanceBtnResetDetauils_Click(object sender, RoutedEventArgs e)
    {
        // Reset the checkboxes to default
        dlgOptAppearanceDetailsCbDateTime.IsChecked = true;
        // The defaults turn eight columns on and leave Comment, HostOs and Method off.
        dlgOptAppearanceDetailsCbOrigSize.IsChecked = true;
        dlgOptAppearanceDetailsCbPackedSize.IsChecked = true;
        dlgOptAppearanceDetailsCbPath.IsChecked = true;
        dlgOptAppearanceDetailsCbRatio.IsChecked = true;
        dlgOptAppearanceDetailsCbCrc32.IsChecked = true;
        dlgOptAppearanceDetailsCbAttributes.IsChecked = true;
        dlgOptAppearanceDetailsCbComment.IsChecked = false;
        dlgOptAppearanceDetailsCbFileType.IsChecked = true;
        dlgOptAppearanceDetailsCbHostOs.IsChecked = false;
        dlgOptAppearanceDetailsCbMethod.IsChecked = false;
    }

    // Store checkbox states to prefs
    private void dlgOptAppearanceDetailsCbDateTime_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsDate = true; }
    /// <summary>
    /// Each handler in this section stores only true, and only when prefs exists.
    /// </summary>
    private void dlgOptAppearanceDetailsCbOrigSize_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsOrigSize = true; }
    private void dlgOptAppearanceDetailsCbPackedSize_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsPackSize = true; }
    private void dlgOptAppearanceDetailsCbRatio_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsRatio = true; }
    private void dlgOptAppearanceDetailsCbCrc32_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsCrc32 = true; }
    private void dlgOptAppearanceDetailsCbAttributes_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsAttrib = true; }
    private void dlgOptAppearanceDetailsCbPath_Checked(object sender, RoutedEventArgs e) { if (prefs != null) prefs.AppearanceLvDetailsPath = true; }
    #endregion
}
