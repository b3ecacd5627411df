/*
 * Shows a dialog that lists fonts from an archive, renders a preview image for each, and installs
 * the fonts the user selects either for the user or system-wide. Opening the dialog creates a
 * temporary preview folder and calls RequestPreviews, which starts a single background loop,
 * LoadPreviewsAsync. That loop extracts each visible font through the ExtractFontAsync callback,
 * renders it off the UI thread and shows it as a bitmap. A version counter and the closed and
 * installing flags make the loop drop results that are no longer wanted. Installing copies or
 * extracts the selected fonts into a staging folder, hands them to FontInstallationService and
 * marks each font with a success or error icon. Closing stops the loop and deletes the temporary
 * files, and closing is refused while an install runs.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgInstallFonts : ContentDialog
{
    /// <summary>
    /// Bound to lvFonts when the dialog opens, so list positions match the panel's visible indices
    /// used in LoadPreviewsAsync.
    /// </summary>
    public List<FontsEntry> FontEntries { get; set; } = new();
    /// <summary>
    /// Writes one font to the given target path using the given password; while it is null, the
    /// preview loop stops at once.
    /// </summary>
    public Func<FontsEntry, string, string, Task> ExtractFontAsync { get; set; }
    public bool PasswordRequired { get; set; }
    public string ArchivePassword { get; set; }

    private bool installing;
    private bool installationCompleted;
    /// <summary>
    /// Set while lvFonts_SelectionChanged updates the select-all box, so its Checked and Unchecked
    /// handlers don't change the selection back.
    /// </summary>
    private bool updatingSelection;
    /// <summary>
    /// The one preview loop; a new loop starts only after this task has completed.
    /// </summary>
    private Task previewTask = Task.CompletedTask;
    private string previewFolder;
    /// <summary>
    /// Set by each request; the loop checks it after finishing and runs again if it is set.
    /// </summary>
    private bool previewRequested;
    /// <summary>
    /// Starts true so that password, theme and container events arriving before the dialog opens
    /// start no preview work.
    /// </summary>
    private bool previewClosed = true;
    /// <summary>
    /// Increased on every request; a loop run that captured an older value stops and discards what
    /// it was doing.
    /// </summary>
    private int previewVersion;
    /// <summary>
    /// Items whose list containers are live; the loop falls back to these when no visible item
    /// needs a preview.
    /// </summary>
    private readonly HashSet<FontsEntry> realizedFonts = new();
    /// <summary>
    /// Fonts whose preview threw; they are skipped until the next request clears the set.
    /// </summary>
    private readonly HashSet<FontsEntry> failedPreviews = new();

    public dlgInstallFonts()
    {
        InitializeComponent();
        Opened += DialogOpened;
        Closed += DialogClosed;
        fontPassword.PasswordChanged += delegate { RequestPreviews(); };
        ActualThemeChanged += delegate { RequestPreviews(); };
        SecondaryButtonText = StringUtils.GetResString("fontInstallClose");
        UpdateInstallButton();
    }

    private void RequestPreviews()
    {
        if (previewClosed || installing)
            return;
        // Bumping the version makes a running loop leave its inner loop, and the outer loop then
        // restarts with fresh color, scale and password.
        previewVersion++;
        failedPreviews.Clear();
        // Uses the dialog's solid foreground color, or falls back to white on a dark theme and
        // black otherwise.
        var color = Foreground as SolidColorBrush is { } brush
                    ? brush.Color : ActualTheme == ElementTheme.Dark ? Microsoft.UI.Colors.White : Microsoft.UI.Colors.Black;
        // For example, 1.5 on a display scaled to 150%, and 1 when there is no XamlRoot yet.
        float scale = (float)(XamlRoot?.RasterizationScale ?? 1);
        // Only previews made with another color or scale are dropped; extracted files are kept for
        // re-rendering.
        foreach (FontsEntry font in FontEntries.Where(candidate =>
                     candidate.PreviewImage is not null
                     && (candidate.PreviewColor != color || candidate.PreviewScale != scale)))
            font.PreviewImage = null;
        previewRequested = true;
        if (previewTask.IsCompleted)
            previewTask = LoadPreviewsAsync();
    }

    private async Task LoadPreviewsAsync()
    {
        do
        {
            previewRequested = false;
            int version = previewVersion;
            string password = fontPassword.Password;
            // With no callback, or with a required password still empty, nothing is rendered until
            // the next request.
            if (ExtractFontAsync is null || PasswordRequired && string.IsNullOrEmpty(password))
                break;
            var color = Foreground as SolidColorBrush is { } brush
                        ? brush.Color : ActualTheme == ElementTheme.Dark ? Microsoft.UI.Colors.White : Microsoft.UI.Colors.Black;
            float scale = (float)(XamlRoot?.RasterizationScale ?? 1);
            while (!previewClosed && !installing && version == previewVersion)
            {
                FontsEntry font = null;
                if (lvFonts.ItemsPanelRoot is ItemsStackPanel panel)
                {
                    // FirstVisibleIndex can be -1 before layout; clamping to 0 and bounding by the
                    // entry count keeps indexing inside the list.
                    for (int index = Math.Max(0, panel.FirstVisibleIndex);
                         index <= panel.LastVisibleIndex && index < FontEntries.Count; index++)
                    {
                        if (NeedsPreview(FontEntries[index], color, scale))
                        {
                            font = FontEntries[index];
                            break;
                        }
                    }
                }
                // Visible items come first; other realized containers are handled only once every
                // visible item is done.
                font ??= realizedFonts.FirstOrDefault(candidate => NeedsPreview(candidate, color, scale));
                if (font is null)
                    break;
                try
                {
                    // Each font is extracted only once per opening; later color or scale changes
                    // only re-render the existing file.
                    if (font.PreviewPath is null)
                    {
                        Directory.CreateDirectory(previewFolder);
                        // A random name keeps fonts with the same file name apart, and the
                        // original extension is kept.
                        string target = Path.Combine(previewFolder,
                            Guid.NewGuid().ToString("N") + Path.GetExtension(font.fFontName));
                        await ExtractFontAsync(font, password, target);
                        // The dialog or the request may have changed during the await, so the
                        // result is discarded; the file stays in the preview folder until close.
                        if (previewClosed || installing || version != previewVersion)
                            break;
                        font.PreviewPath = target;
                        // Remembering the password lets the install step reuse this file only when
                        // the password is unchanged.
                        font.PreviewPassword = password;
                    }
                    var rendered = await Task.Run(() =>
                        FontPreviewRenderer.Render(font.PreviewPath, font.fFontName,
                            color.R, color.G, color.B, color.A, scale));
                    if (previewClosed || installing || version != previewVersion)
                        break;
                    var image = new WriteableBitmap(rendered.Width, rendered.Height);
                    // The rendered bytes are copied as they are, so they must fill the bitmap
                    // buffer of Width times Height times 4 bytes in its pixel layout.
                    using (var stream = image.PixelBuffer.AsStream())
                        stream.Write(rendered.Pixels, 0, rendered.Pixels.Length);
                    // Marks the bitmap as changed so the new pixels are drawn.
                    image.Invalidate();
                    font.PreviewColor = color;
                    font.PreviewScale = scale;
                    font.PreviewImage = image;
                }
                catch (Exception)
                {
                    // Without this, NeedsPreview would keep choosing the same failing font and the
                    // loop would never finish.
                    failedPreviews.Add(font);
                }
            }
        } while (previewRequested && !previewClosed && !installing);
    }

    /// <summary>
    /// True for a font that has not failed and has no image, or whose image was made with another
    /// color or scale.
    /// </summary>
    private bool NeedsPreview(FontsEntry font, Color color, float scale) =>
        !failedPreviews.Contains(font) && (font.PreviewImage is null ||
                                           font.PreviewColor != color || font.PreviewScale != scale);

    private void lvFonts_ContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        if (args.Item is not FontsEntry font)
            return;
        // Recycled containers leave the realized set, so the loop does not render fonts that are
        // no longer shown.
        if (args.InRecycleQueue)
        {
            realizedFonts.Remove(font);
            return;
        }
        realizedFonts.Add(font);
        if (previewClosed || installing)
            return;
        previewRequested = true;
        if (previewTask.IsCompleted)
            previewTask = LoadPreviewsAsync();
    }

    /// <summary>
    /// Waits for the preview loop to finish before clearing state and deleting files, so it cannot
    /// write into a removed folder.
    /// </summary>
    private async void DialogClosed(ContentDialog sender, ContentDialogClosedEventArgs args)
    {
        previewClosed = true;
        previewRequested = false;
        await previewTask;
        lvFonts.ItemsSource = null;
        realizedFonts.Clear();
        failedPreviews.Clear();
        // Clearing the paths makes a later opening extract again into its own new folder.
        foreach (FontsEntry font in FontEntries)
        {
            font.PreviewImage = null;
            font.PreviewPath = null;
            font.PreviewPassword = null;
        }
        try
        {
            if (previewFolder is not null && Directory.Exists(previewFolder))
                Directory.Delete(previewFolder, true);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
            // Since this folder stores only temporary extracted font data, it is safe to leave it behind.
        }
    }

    private void DialogOpened(ContentDialog sender, ContentDialogOpenedEventArgs args)
    {
        installationCompleted = false;
        lvFonts.ItemsSource = FontEntries;
        lvFonts.SelectAll();
        dlgInstallFontPswBox.Visibility = PasswordRequired ? Visibility.Visible : Visibility.Collapsed;
        fontPassword.Password = ArchivePassword ?? string.Empty;
        // The maximum is kept at least 1 even when the list is empty.
        ffProgress.Maximum = Math.Max(1, FontEntries.Count);
        ffProgress.Value = 0;
        UpdateInstallButton();
        // A new folder for each opening keeps its files apart from earlier openings.
        previewFolder = Path.Combine(FileUtils.GetZGTempFolder(), "font-preview", Guid.NewGuid().ToString("N"));
        previewClosed = false;
        // Seeds the first eight items, since the loop may start before any container has been
        // realized.
        foreach (FontsEntry font in FontEntries.Take(8))
            realizedFonts.Add(font);
        RequestPreviews();
    }

    private void UpdateInstallButton()
    {
        // Skips calls that arrive before both controls exist.
        if (lvFonts is null || cbRiskAck is null)
            return;
        IsPrimaryButtonEnabled = !installing && !installationCompleted
                                 && cbRiskAck.IsChecked == true && lvFonts.SelectedItems.Count > 0;
        // An empty list counts as all items selected and shows the install-all text.
        PrimaryButtonText = StringUtils.GetResString(lvFonts.SelectedItems.Count == lvFonts.Items.Count
            ? "fontInstallAll" : "fontInstallSelected");
    }

    private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The dialog stays open to show the results, and the deferral holds the click until the
        // finally block completes it.
        args.Cancel = true;
        if (installing || installationCompleted || cbRiskAck.IsChecked != true || lvFonts.SelectedItems.Count == 0)
            return;
        var deferral = args.GetDeferral();
        var selected = lvFonts.SelectedItems.Cast<FontsEntry>().ToList();
        bool systemWide = cbRunAsAdmin.IsChecked == true;
        string password = fontPassword.Password;
        string stagingFolder = Path.Combine(FileUtils.GetZGTempFolder(), "font-install", Guid.NewGuid().ToString("N"));
        installing = true;
        IsSecondaryButtonEnabled = false;
        lvFonts.IsEnabled = dlgInstallFontsSelectAll.IsEnabled = cbRunAsAdmin.IsEnabled =
            cbRiskAck.IsEnabled = fontPassword.IsEnabled = false;
        ffProgress.Value = 0;
        ffProgress.Maximum = selected.Count;
        ffProgress.IsIndeterminate = true;
        ffStatus.Text = StringUtils.GetResString("fontInstallPreparing");
        UpdateInstallButton();
        try
        {
            // installing is already true, so the preview loop stops at its next check, and staging
            // begins only after it has ended.
            await previewTask;
            if (PasswordRequired && string.IsNullOrEmpty(password))
                throw new IOException(StringUtils.GetResString("fontInstallExtractionFailed"));
            var staged = new List<string>();
            Directory.CreateDirectory(stagingFolder);
            foreach (FontsEntry font in selected)
            {
                // A separate subfolder for each font keeps its original file name even when two
                // fonts share that name.
                string target = Path.Combine(stagingFolder, Guid.NewGuid().ToString("N"),
                    Path.GetFileName(font.fFontName));
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                // A preview copy is reused only if it was extracted with the same password;
                // otherwise the font is extracted again.
                if (font.PreviewPassword == password && font.PreviewPath is not null
                                                     && File.Exists(font.PreviewPath))
                    await Task.Run(() => File.Copy(font.PreviewPath, target));
                else
                    await ExtractFontAsync(font, password, target);
                // A missing or empty file ends the whole install with the extraction-failure
                // message.
                if (!File.Exists(target) || new FileInfo(target).Length == 0)
                    throw new IOException(StringUtils.GetResString("fontInstallExtractionFailed"));
                staged.Add(target);
            }
            ffStatus.Text = StringUtils.GetResString(systemWide ? "fontInstallSystemProgress" : "fontInstallUserProgress");
            ffProgress.IsIndeterminate = false;
            // Results are read by the same index as the selected fonts, and the callback moves the
            // progress bar as files finish.
            var results = await FontInstallationService.InstallAsync(staged, systemWide, stagingFolder,
                completed => ffProgress.Value = completed);
            installationCompleted = true;
            for (int index = 0; index < selected.Count; index++)
                selected[index].fIcon = new SvgImageSource(new Uri(results[index].Success
                    ? "ms-appx:///Assets/svg/ttf-ok.svg" : "ms-appx:///Assets/svg/ttf-error.svg"));
            int count = results.Count(result => result.Success);
            ffProgress.Value = selected.Count;
            // For example, with 5 selected and 3 installed, the numbers filled in are 3 and 2.
            ffStatus.Text = string.Format(CultureInfo.CurrentCulture, StringUtils.GetResString("fontInstallResult"),
                count, selected.Count - count);
            if (count < selected.Count)
                ffStatus.Text += "\n" + StringUtils.GetResString("fontInstallFailedFiles") + "\n"
                                 + string.Join("\n", selected.Where((font, index) => !results[index].Success)
                                     .Select(font => font.fFontName));
        }
        catch (Win32Exception ex) when (ex.NativeErrorCode == 1223)
        {
            ffStatus.Text = StringUtils.GetResString("fontInstallUacCancelled");
        }
        catch (Exception)
        {
            ffStatus.Text = StringUtils.GetResString("fontInstallFailed");
        }
        finally
        {
            try
            {
                // Deleted whether the install succeeded or failed.
                if (Directory.Exists(stagingFolder))
                    Directory.Delete(stagingFolder, true);
            }
            catch (IOException)
            {
                // Windows may delay releasing the font files. The staging folder is disposable.
            }
            catch (UnauthorizedAccessException)
            {
            }
            installing = false;
            ffProgress.IsIndeterminate = false;
            IsSecondaryButtonEnabled = true;
            lvFonts.IsEnabled = dlgInstallFontsSelectAll.IsEnabled = cbRunAsAdmin.IsEnabled =
                cbRiskAck.IsEnabled = fontPassword.IsEnabled = true;
            UpdateInstallButton();
            // Previews that stopped during the install start again now that installing is false.
            RequestPreviews();
            deferral.Complete();
        }
    }
   
    private void dlgInstallFontsSelectAll_Checked(object sender, RoutedEventArgs e) {
        if (!updatingSelection)
            lvFonts.SelectAll();
    }

    private void dlgInstallFontsSelectAll_Unchecked(object sender, RoutedEventArgs e) {
        if (!updatingSelection)
            lvFonts.SelectedItems.Clear();
    }

    private void lvFonts_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        updatingSelection = true;
        // No selection unchecks the box, a full selection checks it, and a partial selection makes
        // it indeterminate.
        dlgInstallFontsSelectAll.IsChecked = lvFonts.SelectedItems.Count == 0 ? false :
                                            lvFonts.SelectedItems.Count == lvFonts.Items.Count ? true : null;
        updatingSelection = false;
        UpdateInstallButton();
    }

    private void RiskAckChanged(object sender, RoutedEventArgs e) => UpdateInstallButton();

    private void ContentDialog_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
    {
        // The dialog cannot close while an install is running, since its buttons, list and
        // progress are still being used.
        args.Cancel = installing;
    }

}
