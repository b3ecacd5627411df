/*
 * Handles three options-window actions. It picks a text or background colour for the selected
 * suspicious-file marker in a ColorPicker dialog, writes it back to the marker as hex, refreshes
 * both previews and queues a save. It copies a chosen picture into the app data folder as
 * userpic.png, stores that path in prefs and shows it. It confirms, then clears the most recently
 * used list and reports success in the info bar.
 */
using System.IO;
using WinUIEx;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Text;
using PridaRo.Models;
using PridaRo.Utils;
using IOPath = System.IO.Path;

namespace PridaRo.Dialogs;

/// <summary>
/// Opzioni e impostazioni applicazione
/// </summary>
public sealed partial class dlgOptions : WindowEx
{
    /// <summary>
    /// Selezione del colore (sfondo o testo) dell'indicatore di file sospetto selezionato
    /// </summary>
    /// <param name="isBackground"></param>
    private async Task PickSuspiciousMarkerColorAsync(bool isBackground)
    {
      // With no selection, or a selection that is not a SuspiciousFileMarker, nothing is opened or
      // changed.
      if (dlgOptSecSuspiciousMarkerList.SelectedItem is not SuspiciousFileMarker marker)
        return;

      // The second argument is the default handed to ParseColor: yellow for the background, red
      // for the text.
      var colore = isBackground
        ? SuspiciousFileMarker.ParseColor(marker.BackgroundColor, Colors.Yellow)
        : SuspiciousFileMarker.ParseColor(marker.ForegroundColor, Colors.Red);

      var picker = new ColorPicker
      {
        Color = colore,
        IsAlphaEnabled = false,
        IsAlphaSliderVisible = false,
        IsAlphaTextInputVisible = false,
        IsMoreButtonVisible = false,
        HorizontalAlignment = HorizontalAlignment.Stretch
      };

      // The dialog takes its XamlRoot from the tabs control so that it shows in this window.
      var dialog = new ContentDialog
      {
        XamlRoot = dlgOptTabs.XamlRoot,
        Title = StringUtils.GetResString(isBackground ? "dlgOptSecBackgroundColorTitle" : "dlgOptSecTextColorTitle"),
        Content = picker,
        PrimaryButtonText = StringUtils.GetResString("commonOkButton"),
        CloseButtonText = StringUtils.GetResString("commonCancel"),
        DefaultButton = ContentDialogButton.Primary
      };

      // Cancel or any other close leaves the marker, the previews and the saved data untouched.
      if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        return;

      if (isBackground)
      {
        marker.BackgroundColor = SuspiciousFileMarker.ToHex(picker.Color);
        SetSuspiciousMarkerColorPreview(true, picker.Color);
      }
      else
      {
        marker.ForegroundColor = SuspiciousFileMarker.ToHex(picker.Color);
        SetSuspiciousMarkerColorPreview(false, picker.Color);
      }

      // The swatch for one colour is set above; this call then refreshes the preview that combines
      // both colours, before the save is queued.
      UpdateSuspiciousMarkerPreview();
      QueueSuspiciousFileMarkerSave();
    }

    /// <summary>
    /// Selezione dell'immagine del profilo utente, copiata nella cartella dati dell'applicazione
    /// </summary>
    private async void SelectUserProfilePicture()
    {
      var percorso = await FileUtils.OpenFilePath(new[] { ".png", ".jpg", ".jpeg", ".bmp" },
        PickerLocationId.PicturesLibrary, PickerViewMode.List);
      // A cancelled picker yields an empty or blank path, and nothing is copied.
      if (string.IsNullOrWhiteSpace(percorso))
        return;

      // FileMode.Create truncates any earlier userpic.png, so a new choice replaces the old one.
      using (var destinazione = new FileStream(IOPath.Combine(FileUtils.GetZGAppData(), "userpic.png"), FileMode.Create, FileAccess.ReadWrite))
      {
        using (var origine = new FileStream(percorso, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
          await origine.CopyToAsync(destinazione);
        }
      }

      // The preference is set only after the copy has finished.
      prefs.UserProfilePicture = IOPath.Combine(FileUtils.GetZGAppData(), "userpic.png");

      // The shown image is read back from the copy in app data, not from the picked file.
      using (var stream = new FileStream(prefs.UserProfilePicture, FileMode.Open, FileAccess.Read, FileShare.Read))
      {
        var immagine = new BitmapImage();
        await immagine.SetSourceAsync(stream.AsRandomAccessStream());
        HomeUserPic.ProfilePicture = immagine;
      }
    }

    /// <summary>
    /// Chiede conferma e svuota l'elenco dei file usati di recente
    /// </summary>
    private async void ConfirmClearMruList()
    {
      var dialog = mWindow.CreateMessageDialog(StringUtils.GetResString("dlgOptClearMruConfirmation"),
        StringUtils.GetResString("dlgOptWarningTitle"));

      // Clearing and the success message run only inside the Yes callback.
      dialog.Commands.Add(new UICommand(StringUtils.GetResString("commonYes"), s =>
      {
        StorageApplicationPermissions.MostRecentlyUsedList.Clear();
        dlgOptInfoBar.Title = "";
        dlgOptInfoBar.Message = StringUtils.GetResString("dlgOptClearMruSuccess");
        dlgOptInfoBar.Severity = InfoBarSeverity.Success;
        dlgOptInfoBar.IsClosable = true;
        dlgOptInfoBar.IsOpen = true;
      }, "Yes"));
      dialog.Commands.Add(new UICommand(StringUtils.GetResString("commonNo"), s => { }, "No"));

      // Enter selects Yes and Escape selects No.
      dialog.DefaultCommandIndex = 0;
      dialog.CancelCommandIndex = 1;

      await dialog.ShowAsync();
    }
}

/// <summary>
/// Pairs a font name with its FontFamily.
/// </summary>
public class FontModel
{
    public string fName { get; set; }

    public Microsoft.UI.Xaml.Media.FontFamily fFamily { get; set; }
}
