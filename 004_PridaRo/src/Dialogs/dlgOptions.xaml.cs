/*
 * Runs the settings window as a modal dialog over an owner window, loads saved preferences into
 * its controls, and writes changes back through a PrefUtilsIni instance. ShowModalAsync disables
 * the owner and waits on a completion source that only the Closed handler completes, so the owner
 * is re-enabled only after the window has closed and its bounds and pending options are saved.
 * OptionsWindow_Loaded fills the controls once and attaches some change handlers only after the
 * initial values are set, so loading does not count as a user edit. File associations, language
 * restarts and errors are shown through InfoBars whose visibility follows their open state.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Foundation;
using System.Threading.Tasks;
using Windows.Graphics;
using Windows.ApplicationModel.Core;
using WinRT;
using Microsoft.UI.Xaml.Input;
using Microsoft.Windows.Storage.Pickers;
using static PridaRo.Utils.PrefUtilsIni;
using Windows.Storage.FileProperties;
using Windows.Storage;
using PridaRo.Models;
using Windows.Storage.Streams;
using System.Runtime.InteropServices;
using WinUIEx;
using Microsoft.Graphics.Canvas.Text;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.Windows.AppLifecycle;
using PridaRo.Utils;

namespace PridaRo.Dialogs
{
    /// <summary>
    /// Settings dialog.
    /// </summary>
    public sealed partial class dlgOptions : WindowEx
    {
        /// <summary>
        /// Gets or sets whether the toolbar settings section should be shown on open.
        /// </summary>
        public bool OpenToolbarSettings { get; set; }

        /// <summary>
        /// Reads the accent brightness each time rather than returning the stored field; setting it
        /// stores the value and then re-themes the vCard memo.
        /// </summary>
        public bool IsDarkAccent
        {
            get => VisualUtils.IsAccentColorDark();
            set
            {
                _isDarkAccent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picks the memo's theme from the current system accent, not from the value just assigned:
        /// a dark accent gives a dark memo and a light accent gives a light one.
        /// </summary>
        private void OnPropertyChanged()
        {

            if (VisualUtils.IsAccentColorDark())
            {
                dlgOptUserVCardMemo.RequestedTheme = ElementTheme.Dark;
            }
            else
            {
                dlgOptUserVCardMemo.RequestedTheme = ElementTheme.Light;
            }
        }

        /// <summary>
        /// Holds one check box per supported extension, built on first load. A non-empty list means
        /// the grid is already filled, and an empty list makes Apply do nothing.
        /// </summary>
        private readonly List<CheckBox> fileAssociationBoxes = [];
        /// <summary>
        /// Stays true until OptionsWindow_Loaded has copied the saved pattern and opacity into
        /// their controls.
        /// </summary>
        private bool isLoadingWindowPattern = true;

        /// <summary>
        /// Initializes the dialog window.
        /// </summary>
        public dlgOptions()
        {
            InitializeComponent();
            // Preferences are created after InitializeComponent, so any change event raised while
            // the XAML loads sees a null prefs field.
            prefs = new PridaRo.Utils.PrefUtilsIni();
            // Records whether saved bounds existed. ShowModalAsync uses this to choose between
            // centering on the owner and reapplying the saved bounds.
            hasRestoredWindowBounds = RestoreWindowBounds();

            AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "zgxlogo.ico"));
            // Collapses the InfoBar whenever it closes so that it takes no layout space. Opening
            // it makes it visible again.
            dlgOptInfoBar.RegisterPropertyChangedCallback(InfoBar.IsOpenProperty, (s, p) =>
            {
                dlgOptInfoBar.Visibility = dlgOptInfoBar.IsOpen ? Visibility.Visible : Visibility.Collapsed;
            });
            FileAssociationError.RegisterPropertyChangedCallback(InfoBar.IsOpenProperty,
                (_, _) => FileAssociationError.Visibility = FileAssociationError.IsOpen ? Visibility.Visible : Visibility.Collapsed);
            // Fires its Tick every 400 ms while started. The Closed handler stops it so no tick
            // runs after the window is gone.
            suspiciousMarkerSaveTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(400)
            };
            suspiciousMarkerSaveTimer.Tick += SuspiciousMarkerSaveTimer_Tick;
            // Runs on a shorter 250 ms interval. Each tick calls FlushWindowPatternOpacity to
            // write the slider value.
            windowPatternOpacitySaveTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(250)
            };
            windowPatternOpacitySaveTimer.Tick += (_, _) => FlushWindowPatternOpacity();
            Closed += DlgOptions_Closed;

        }

        /// <summary>
        /// Shows the window and completes only when DlgOptions_Closed sets the result. Callers can
        /// await it as a blocking dialog.
        /// </summary>
        public async Task ShowModalAsync(Window owner)
        {
            // A fresh source is made on each call, so a second ShowModalAsync waits for the next
            // close.
            modalCompletionSource = new TaskCompletionSource<bool>();

            // A null owner gives a zero handle. In that case no ownership is set, the owner is not
            // disabled and the window is not centered on anything.
            nint ownerHandle = owner != null ? WinUIEx.WindowExtensions.GetWindowHandle(owner) : IntPtr.Zero;
            nint dialogHandle = WinUIEx.WindowExtensions.GetWindowHandle(this);

            // Owning the dialog and disabling the owner keeps input away from the main window
            // until the finally block enables it again.
            if (ownerHandle != IntPtr.Zero && dialogHandle != IntPtr.Zero)
            {
                SetWindowOwner(dialogHandle, ownerHandle);
                EnableWindow(ownerHandle, false);
            }

            // Saved bounds take priority. Centering happens only when none were restored.
            if (!hasRestoredWindowBounds)
            {
                CenterOnOwner(ownerHandle);
            }
            Activate();
            // Yields once after activation and then applies the saved bounds again, so the
            // placement set by the first activation does not replace them.
            await Task.Yield();
            if (hasRestoredWindowBounds)
            {
                RestoreWindowBounds();
            }

            try
            {
                await modalCompletionSource.Task;
            }
            finally
            {
                // Runs even if the wait faults, so the owner is never left disabled. It is then
                // brought back to the foreground.
                if (ownerHandle != IntPtr.Zero)
                {
                    EnableWindow(ownerHandle, true);
                    WinUIEx.WindowExtensions.SetForegroundWindow(owner);
                }
            }
        }

        /// <summary>
        /// Loaded can fire more than once, and the early return keeps the check boxes from being
        /// added twice.
        /// </summary>
        private void FileAssociationsPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (fileAssociationBoxes.Count > 0)
            {
                return;
            }

            try
            {
                var selection = FileAssociationService.GetInitialSelection();
                int index = 0;
                foreach (string extension in FileAssociationService.SupportedExtensions)
                {
                    // Lays the boxes out three per row and adds a new auto-height row at each
                    // multiple of three. For example, the fifth extension (index 4) goes to row 1,
                    // column 1.
                    if (index % 3 == 0)
                    {
                        FileAssociationExtensionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    }

                    var checkBox = new CheckBox
                    {
                        Content = extension,
                        IsChecked = selection.Contains(extension)
                    };
                    Grid.SetRow(checkBox, index / 3);
                    Grid.SetColumn(checkBox, index % 3);
                    fileAssociationBoxes.Add(checkBox);
                    FileAssociationExtensionGrid.Children.Add(checkBox);
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the current associations appear in the panel's InfoBar
                // instead of being thrown out of the event.
                ShowFileAssociationError(ex.Message);
            }
        }

        private void FileAssociationsSelectAll_Click(object sender, RoutedEventArgs e)
        {
            SelectFileAssociations(_ => true);
        }

        private void FileAssociationsClear_Click(object sender, RoutedEventArgs e)
        {
            SelectFileAssociations(_ => false);
        }

        private void FileAssociationsSuggested_Click(object sender, RoutedEventArgs e)
        {
            SelectFileAssociations(extension => FileAssociationService.SuggestedExtensions.Contains(extension));
        }

        /// <summary>
        /// Sets every box from the predicate applied to its extension text. Nothing is written to
        /// the system until Apply is clicked.
        /// </summary>
        private void SelectFileAssociations(Func<string, bool> select)
        {
            foreach (CheckBox checkBox in fileAssociationBoxes)
            {
                checkBox.IsChecked = select((string)checkBox.Content);
            }
        }

        private void FileAssociationsApply_Click(object sender, RoutedEventArgs e)
        {
            if (fileAssociationBoxes.Count == 0)
            {
                return;
            }

            // Blocks clicks on the panel while the selection is applied, and clears any earlier
            // error first. The finally block restores hit testing even when the call throws.
            FileAssociationsPanel.IsHitTestVisible = false;
            FileAssociationError.IsOpen = false;
            FileAssociationError.Visibility = Visibility.Collapsed;
            try
            {
                // Sends only the ticked extensions. Unticked ones are left for ApplySelection to
                // handle as it sees fit.
                string[] selectedExtensions = fileAssociationBoxes
                    .Where(box => box.IsChecked == true)
                    .Select(box => (string)box.Content)
                    .ToArray();

                var errors = FileAssociationService.ApplySelection(selectedExtensions);
                if (errors.Count > 0)
                {
                    // Per-extension errors returned by the service are shown together, one per
                    // line. An exception is logged as well as shown.
                    ShowFileAssociationError(string.Join(Environment.NewLine, errors));
                }
            }
            catch (Exception ex)
            {
                ApplicationLog.Write("File association operation failed", ex);
                ShowFileAssociationError(ex.Message);
            }
            finally
            {
                FileAssociationsPanel.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Sets Visibility directly as well as IsOpen so the bar shows even before the IsOpen
        /// callback runs.
        /// </summary>
        private void ShowFileAssociationError(string message)
        {
            FileAssociationError.Title = StringUtils.GetResString("fileAssocErrorTitle");
            FileAssociationError.Message = message;
            FileAssociationError.Visibility = Visibility.Visible;
            FileAssociationError.IsOpen = true;
        }

        /// <summary>
        /// Stops both timers before saving so no tick runs against a closed window.
        /// </summary>
        private void DlgOptions_Closed(object sender, WindowEventArgs args)
        {
            suspiciousMarkerSaveTimer.Stop();
            windowPatternOpacitySaveTimer.Stop();
            // Skips saving the bounds when resetApplied is set.
            if (!resetApplied)
            {
                SaveWindowBounds();
            }
            SavePendingOptions();
            // The null-conditional call allows a close without ShowModalAsync. TrySetResult
            // tolerates a source that is already complete.
            modalCompletionSource?.TrySetResult(true);
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        /// <summary>
        /// An empty display name is stored as the "---SYSTEM---" marker, which Loaded treats as
        /// "use the system account name".
        /// </summary>
        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            if (string.IsNullOrEmpty(HomeUserDisplayNameTxt.Text))
            {
                prefs.UserDisplayName = "---SYSTEM---";
            }
        }

        /// <summary>
        /// The isInitialized guard makes this run only once, even if Loaded fires again.
        /// </summary>
        private async void OptionsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;

            prefs ??= new PrefUtilsIni();
            // Maps the saved culture to a list position: "it-IT" gives 1, "en-US" gives 2, and any
            // other value, including an empty one, gives 0.
            dlgOptApplicationLanguage.SelectedIndex = prefs.ApplicationLanguage switch
            {
                "it-IT" => 1,
                "en-US" => 2,
                _ => 0
            };
            // A language set by admin policy locks the selector.
            dlgOptApplicationLanguage.IsEnabled = !AdminPolicyService.IsManaged("ApplicationLanguage");
            // The handler is attached only after the saved index is set, so the initial selection
            // does not trigger a restart.
            dlgOptApplicationLanguage.SelectionChanged += dlgOptApplicationLanguage_SelectionChanged;
            // Converts the stored pattern to a selector index. A stored 1 gives index 1, 0 or 2
            // gives index 0, and 3 or more is shifted down by one, so 3 gives 2 and 4 gives 3.
            WindowPatternSelector.SelectedIndex = prefs.AppearanceWindowPattern >= 3
                ? prefs.AppearanceWindowPattern - 1
                : prefs.AppearanceWindowPattern == 1 ? 1 : 0;
            WindowPatternOpacity.Value = prefs.AppearanceWindowPatternOpacity;
            // Cleared before ApplyWindowPatternSettings, so the settings are applied with the
            // loaded values in place.
            isLoadingWindowPattern = false;
            ApplyWindowPatternSettings();
            if (hasRestoredWindowBounds)
            {
                RestoreWindowBounds();
            }
            // Any value other than false selects the classic view at index 1.
            dlgOptAppearanceViewMode.SelectedIndex = prefs.AppearanceUseClassicListView != false ? 1 : 0;
            UpdateViewModePreview();
            if (AdminPolicyService.HasManagedSettings)
            {
                dlgOptInfoBar.Title = StringUtils.GetResString("adminPolicyManagedConfigurationTitle");
                dlgOptInfoBar.Message = StringUtils.GetResString("adminPolicyManagedConfigurationMessage");
                dlgOptInfoBar.Severity = InfoBarSeverity.Informational;
                dlgOptInfoBar.IsOpen = true;
            }

            // Loads the remaining option groups before the user profile section, which awaits
            // several calls.
            LoadSuspiciousFileMarkerOptions();
            LoadContextMenuOptions();

            dlgOptUserVCardMemo.RequestedTheme = VisualUtils.IsAccentColorDark() ? ElementTheme.Dark : ElementTheme.Light;
            ValidateSavedUpxPath();

            //Carico i dati relativi all'utente
            if (prefs.UserProfilePicture == "---SYSTEM---")
            {
                var globalPicture = await UserUtils.GetUserSystemPicture(false);
                HomeUserPic.ProfilePicture = globalPicture;
            }
            else
            {
                var UserPicture = new BitmapImage(new Uri(prefs.UserProfilePicture));
                HomeUserPic.ProfilePicture = UserPicture;
            }
            string userName;
            userName = prefs.UserDisplayName;
            // The display name box is filled only when no custom name is saved. A custom name is
            // left to the XAML binding or other code.
            if (userName.Equals("---SYSTEM---") || string.IsNullOrEmpty(userName))
            {
                HomeUserDisplayNameTxt.Text = await UserUtils.GetCurrentUserDisplayNameAlt();
            }
            string uFirst = await UserUtils.GetUserSystemFirstName();
            string uLast = await UserUtils.GetUserSystemLastName();

            // Fills first and last name only if the boxes are still empty. The first name falls
            // back to the account display name, while the last name stays empty when the system
            // has none.
            if (string.IsNullOrEmpty(dlgOptUserFirstName.Text))
            {
                if (!string.IsNullOrEmpty(uFirst))
                    dlgOptUserFirstName.Text = uFirst;
                else
                    dlgOptUserFirstName.Text = await UserUtils.GetCurrentUserDisplayNameAlt();
            }

            if (string.IsNullOrEmpty(dlgOptUserLastName.Text))
            {
                if (!string.IsNullOrEmpty(uLast)) { dlgOptUserLastName.Text = uLast; }
            }


            // Logo modes: 0 shows the default logo, 1 shows it dimmed to 0.2 opacity, and 2 shows
            // a custom file with its edit buttons. Other values leave the sample unchanged.
            dlgOptRbHomeLogo.SelectedIndex = prefs.HomeLogo;
            switch (prefs.HomeLogo)
            {
                case 0:
                    dlgOptLogoSample.Visibility = Visibility.Visible;
                    dlgOptMainLogoButtons.Visibility = Visibility.Collapsed;
                    this.dlgOptLogoSample.Opacity = 1;
                    ImageSource logoDefault = (ImageSource)Application.Current.Resources["Logo"];
                    this.dlgOptLogoSample.Source = logoDefault;
                    break;

                case 1:
                    dlgOptLogoSample.Visibility = Visibility.Visible;
                    dlgOptMainLogoButtons.Visibility = Visibility.Collapsed;
                    this.dlgOptLogoSample.Opacity = 0.2;
                    this.dlgOptMainLogoButtons.Visibility = Visibility.Collapsed;
                    ImageSource logo = (ImageSource)Application.Current.Resources["Logo"];
                    this.dlgOptLogoSample.Source = logo;
                    break;

                case 2:
                    this.dlgOptLogoSample.Visibility = Visibility.Visible;
                    this.dlgOptMainLogoButtons.Visibility = Visibility.Visible;
                    this.dlgOptLogoSample.Opacity = 1;
                    string customLogoPath = prefs.CustomLogoPath;
                    // With no custom path saved, mode 2 still shows the buttons but previews the
                    // default logo.
                    if (string.IsNullOrEmpty(customLogoPath))
                    {
                        ImageSource logoImage = (ImageSource)Application.Current.Resources["Logo"];
                        this.dlgOptLogoSample.Source = logoImage;
                        break;
                    }
                    // The stream is read fully into the bitmap before it is disposed. A missing or
                    // unreadable file falls back to the default logo.
                    try
                    {
                        using (var fileStream = new FileStream(customLogoPath, FileMode.Open, FileAccess.Read))
                        {
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.SetSource(fileStream.AsRandomAccessStream());
                            this.dlgOptLogoSample.Source = bitmapImage;
                        }
                    }
                    catch (Exception)
                    {
                        this.dlgOptLogoSample.Source = (ImageSource)Application.Current.Resources["Logo"];
                    }
                    break;
            }

            // and populate the ComboBox
            lFonts = [];

            // Builds the sorted system font list and records each name with a FontFamily used to
            // preview it.
            foreach (var fname in CanvasTextFormat.GetSystemFontFamilies().OrderBy(f => f).ToList())
            {
                var name = fname;
                var preview = new FontFamily(fname);
                lFonts.Add(new FontModel { fName = name, fFamily = preview});

                var item = new ComboBoxItem
                {
                    Content = fname,
                    FontFamily = preview
                };
                dlgOptAppearanceFontList.Items.Add(item);
            }
            // A linear search gives the saved font's position. If the name is absent, searchIdx
            // ends up equal to the font count, which is one past the last item.
            string selectedFontName = prefs.AppearanceFontName;
            int searchIdx = 0;
            foreach (FontModel f in lFonts)
            {
                if (f.fName.Equals(selectedFontName)) break;
                searchIdx++;
            }
            dlgOptAppearanceFontList.ItemsSource = lFonts;
            dlgOptAppearanceClassicFontList.ItemsSource = lFonts;
            // An index past the end makes the selection fail. The catch then shows the
            // reset-to-default button and selects the default font instead, setting only the main
            // list.
            try
            {
                dlgOptAppearanceFontList.SelectedIndex = searchIdx;
                dlgOptAppearanceClassicFontList.SelectedIndex = searchIdx;
            }
            catch
            {
                dlgOptAppearanceResetFontDefault.Visibility = Visibility.Visible;
                selectedFontName = PridaRo.Utils.FileUtils.GetDefaultFontName();
                searchIdx = 0;
                foreach (FontModel f in lFonts)
                {
                    if (f.fName.Equals(selectedFontName)) break;
                    searchIdx++;
                }
                dlgOptAppearanceFontList.SelectedIndex = searchIdx;
            }

            // Attached after the saved font is selected so the initial selection is not treated as
            // a change.
            dlgOptAppearanceFontList.SelectionChanged += dlgOptAppearanceFontList_SelectionChanged;

            // The size buttons stop at the 6 to 72 range. At size 6 minus is disabled, and at 72
            // plus is disabled.
            dlgOptAppearanceClassicFontSizeMinus.IsEnabled = prefs.AppearanceFontSize > 6;
            dlgOptAppearanceClassicFontSizePlus.IsEnabled = prefs.AppearanceFontSize < 72;
            dlgOptAppearanceFilenameSampleText.FontFamily = new FontFamily(prefs.AppearanceFontName);

            //Preview della window backgrond

            switch (prefs.AppearanceWindowBackdrop)
            {
                case 0:
                    rbMica.IsChecked = true;
                    string mica_path = "ms-appx:///Assets/png/mica-backdrop.png";
                    imgBackdropPreview.Source = new BitmapImage(new Uri(mica_path));
                    break;
                case 1:
                    rbMicaAlt.IsChecked = true;
                    string micaAlt_path = "ms-appx:///Assets/png/mica-alt-backdrop.png";
                    imgBackdropPreview.Source = new BitmapImage(new Uri(micaAlt_path));
                    break;
                case 2:
                    rbAcrylic.IsChecked = true;
                    string acrylic_path = "ms-appx:///Assets/png/acrylic-backdrop.png";
                    imgBackdropPreview.Source = new BitmapImage(new Uri(acrylic_path));
                    break;
                case 3:
                    rbFlat.IsChecked = true;
                    string flat_path = "ms-appx:///Assets/png/flat-backdrop.png";
                    imgBackdropPreview.Source = new BitmapImage(new Uri(flat_path));
                    break;
            }

            // The sample row gets a one-pixel bottom border only when item separators are enabled.
            if (prefs.AppearanceShowFileItemHorizontalSeparator)
            {
                dlgOptAppearanceFilenamePanel.BorderThickness = new Thickness(0, 0, 0, 1);
            }
            else
            {
                dlgOptAppearanceFilenamePanel.BorderThickness = new Thickness(0);
            }
            dlgOptAppearanceFilenameBold.IsChecked = prefs.AppearanceFontFileNameBold;
            dlgOptAppearanceFileNameItalic.IsChecked = prefs.AppearanceFontFileNameItalic;
            dlgOptAppearanceFilenameUnderline.IsChecked = prefs.AppearanceFontFileNameUnderline;
            dlgOptAppearanceDetailsHeaderBold.IsChecked = prefs.AppearanceFontDetailsHeaderBold;
            dlgOptAppearanceDetailsValueBold.IsChecked = prefs.AppearanceFontDetailsValueBold;
            dlgOptAppearanceDetailsHeaderItalic.IsChecked = prefs.AppearanceFontDetailsHeaderItalic;
            dlgOptAppearanceDetailsValueItalic.IsChecked = prefs.AppearanceFontDetailsValueItalic;
            dlgOptAppearanceDetailsHeaderUnderline.IsChecked = prefs.AppearanceFontDetailsHeaderUnderline;
            dlgOptAppearanceToolbarIcons.IsChecked = prefs.AppearanceUseSmallTbIcons;
            dlgOptAppearanceToolbarAcrylic.IsChecked = prefs.AppearanceToolbarAcrylic;
            // This check box is the inverse of the captions preference, so ticking it hides
            // captions.
            dlgOptAppearanceToolbarLabel.IsChecked = !prefs.AppearanceShowToolbarCaptions;
            dlgOptAppearanceToolbarNoOverflow.IsChecked = prefs.AppearanceToolbarNoOverflow;
            ApplyDetailsSampleStyles();
            UpdateFileItemBorderControls(dlgOptAppearanceFileItemBorders.IsChecked == true);
            UpdateToolbarPreview();

            if (OpenToolbarSettings)
            {
                dlgOptTabs.SelectedItem = dlgOptTabAppearance;
                // Queued at low priority so the header is scrolled into view after the newly
                // selected tab has been laid out.
                DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
                {
                    dlgOptAppearanceToolbarHeader.StartBringIntoView(new BringIntoViewOptions
                    {
                        AnimationDesired = false,
                        VerticalAlignmentRatio = 0
                    });
                });
            }
        }

        /// <summary>
        /// Changing the language saves the choice and restarts the app. The selector is disabled
        /// while this runs so it cannot fire again.
        /// </summary>
        private async void dlgOptApplicationLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dlgOptApplicationLanguage.SelectedItem is not ComboBoxItem selectedItem) { return; }
            string language = selectedItem.Tag as string ?? string.Empty;
            // Returns early when the chosen tag equals the saved language. An item without a
            // string tag counts as an empty language.
            if (language == prefs.ApplicationLanguage) { return; }

            dlgOptApplicationLanguage.IsEnabled = false;
            try
            {
                prefs.ApplicationLanguage = language;
                // When mWindow is set, it must agree to the restart. A false result shows the
                // warning and skips the restart.
                if (mWindow != null && !await mWindow.PrepareForLanguageRestartAsync())
                {
                    ShowLanguageRestartError();
                    return;
                }

                // Options and bounds are saved before the restart because the process is replaced
                // and Closed will not run.
                SavePendingOptions();
                SaveWindowBounds();
                // AppInstance.Restart returns only when the restart fails, so reaching the next
                // line means failure. The result code is logged and the warning shown.
                var result = AppInstance.Restart(string.Empty);
                ApplicationLog.Write($"Language restart failed: {result}");
                ShowLanguageRestartError();
            }
            catch (Exception ex)
            {
                ApplicationLog.Write("Language restart failed", ex);
                ShowLanguageRestartError();
            }
            finally
            {
                // The finally block re-enables the selector unless admin policy manages the
                // language.
                saveApplied = false;
                dlgOptApplicationLanguage.IsEnabled = !AdminPolicyService.IsManaged("ApplicationLanguage");
            }
        }

        private void ShowLanguageRestartError()
        {
            dlgOptInfoBar.Title = StringUtils.GetResString("dlgOptLanguageSection/Text");
            dlgOptInfoBar.Message = StringUtils.GetResString("languageRestartFailed");
            dlgOptInfoBar.Severity = InfoBarSeverity.Warning;
            dlgOptInfoBar.IsOpen = true;
        }

        /// <summary>
        /// The null checks cover the event firing while the XAML loads, before prefs or the control
        /// field are set.
        /// </summary>
        private void dlgOptAppearanceViewMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (prefs == null || dlgOptAppearanceViewMode == null)
            {
                return;
            }

            // Index 1 means the classic list view. The preview is redrawn to match right away.
            prefs.AppearanceUseClassicListView = dlgOptAppearanceViewMode.SelectedIndex == 1;
            UpdateViewModePreview();
        }
    }
}
