/*
 * Sets up the main window's home panel and sends home, toolbar and menu commands to the right
 * handlers. InitHomePanel applies the prefs settings to the logo, user info, drop handlers,
 * greeting and start mode, and resets the panel to its expanded layout. HomePanel_LayoutUpdated
 * then switches between the expanded lists and compact combo boxes whenever the logo would overlap
 * them; InitHomeActionSelector and RemoveHomePrimaryActionItems keep homePrimaryActionItems in
 * step with the items added to cbHomeActionSelector. Toolbar handlers act on the selected tab's
 * CorePage through GetCurrentCorePage. DoCreateArchive asks for a target file and either opens an
 * empty archive tab or packs the given items through dlgComprProgress, sending .iso targets to
 * DoCreateIsoArchive; ShowCompressionNotification reports the result in the info bar.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;
using PridaRo.Dialogs;
using PridaRo.Utils;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System;
using System.Linq;
using Microsoft.UI.Xaml.Media;
using System.ComponentModel;
using Microsoft.Windows.AppLifecycle;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage;
using System.Xml.Linq;
using System.Net;
using System.Net.Sockets;
using Windows.ApplicationModel.Activation;
using Microsoft.UI.Windowing;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.WindowManagement;
using Microsoft.UI.Input;
using Microsoft.UI;
using Windows.Foundation;
using System.Text.Json;
using System.Diagnostics.Eventing.Reader;
using Microsoft.UI.Dispatching;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.WinUI.Controls;
using SharpCompress;
using Microsoft.Win32;
using SharpCompress.Compressors.LZMA;
using System.Threading.Tasks.Sources;
using Windows.Data.Json;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using WinRT.Interop;
using Windows.UI.Core;
using System.Runtime.CompilerServices;
using Windows.UI.StartScreen;
using Microsoft.Web.WebView2.Core;
using PridaRo.Utils;
using Windows.Graphics;
using System.Threading.Tasks.Dataflow;
using CommunityToolkit.WinUI.Helpers;
using Windows.ApplicationModel.DataTransfer;
using Windows.Media.Capture;
using Microsoft.Windows.Storage.Pickers;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Composition;
using Windows.UI.Composition;
using Microsoft.UI.Xaml.Hosting;
using System.Windows.Forms;
using System.Runtime.InteropServices.ComTypes;
using BetterBreadcrumbBar.Control;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using PdfSharp.Drawing;
using Windows.Foundation;
using Windows.System;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using Path = System.IO.Path;
using ProgressBar = Microsoft.UI.Xaml.Controls.ProgressBar;
using Microsoft.UI.Xaml.Media.Imaging;
using BitmapImage = Microsoft.UI.Xaml.Media.Imaging.BitmapImage;
using Newtonsoft.Json;
using static System.Runtime.InteropServices.JavaScript.JSType;
using Windows.UI.Text;
using static System.Net.WebRequestMethods;
using Microsoft.Win32.SafeHandles;
using File = System.IO.File;
using Vanara.PInvoke;
using System.Security.Principal;
using System.ServiceModel;


namespace PridaRo;

public sealed partial class MainWindow : WindowEx
{
    /// <summary>
    /// Reapplies every home-related preference and resets the compact/expanded state. AtStartup
    /// decides whether the last-logon line is rebuilt and prefs.LastLogin is overwritten with the
    /// current time. Passing false leaves the stored time untouched.
    /// </summary>
    private void InitHomePanel(bool AtStartup = true)
    {
        // GetUserDetails is async void and is not awaited, so the name and picture can arrive
        // after this method has returned.
        GetUserDetails();
        // HomeLogo 0 shows the packaged logo, 1 hides it, and 2 shows an image from
        // CustomLogoPath. Any other value leaves the logo's visibility as it was.
        switch (prefs.HomeLogo)
        {
            case 0:
                HomeMainLogo.Visibility = Visibility.Visible;
                break;
            case 1:
                HomeMainLogo.Visibility = Visibility.Collapsed;
                break;
            case 2:
                HomeMainLogo.Visibility = Visibility.Visible;
                string customLogoPath = prefs.CustomLogoPath;
                // Mode 2 with no path set shows the built-in "Logo" resource, the same image used
                // when loading the file fails.
                if (string.IsNullOrEmpty(customLogoPath))
                {
                    ImageSource homeLogo = (ImageSource)Microsoft.UI.Xaml.Application.Current.Resources["Logo"];
                    HomeMainLogo.Source = homeLogo;
                    break;
                }
                // The image is read from a stream inside a using block, so the file handle is
                // released once the bitmap has its source. A missing or unreadable path falls back
                // to the "Logo" resource.
                try
                {
                    using (FileStream fileStream = new FileStream(customLogoPath, FileMode.Open, FileAccess.Read))
                    {
                        BitmapImage logoBitmap = new BitmapImage();
                        logoBitmap.SetSource(fileStream.AsRandomAccessStream());
                        HomeMainLogo.Source = logoBitmap;
                    }
                }
                catch
                {
                    HomeMainLogo.Source = (ImageSource)Microsoft.UI.Xaml.Application.Current.Resources["Logo"];
                }
                break;
        }
        // Each flag maps a bool preference to Visible or Collapsed. NoDropFiles is inverted, so
        // true hides the drop hint.
        HomeMruPanel.Visibility = (prefs.ShowHomeLastAchives ? Visibility.Visible : Visibility.Collapsed);
        HomeUserPic.Visibility = (prefs.ShowHomeProfilePicture ? Visibility.Visible : Visibility.Collapsed);
        HomeUserGreetingsTxt.Visibility = (prefs.ShowHomeUserName ? Visibility.Visible : Visibility.Collapsed);
        HomeUserDisplayNameTxt.Visibility = (prefs.ShowHomeUserName ? Visibility.Visible : Visibility.Collapsed);
        HomeUserLastLogonTxt.Visibility = (prefs.ShowLastLogin ? Visibility.Visible : Visibility.Collapsed);
        txtHomeNeedHelp.Visibility = (prefs.ShowNeedHelp ? Visibility.Visible : Visibility.Collapsed);
        txtDropFilesHere.Visibility = (prefs.NoDropFiles ? Visibility.Collapsed : Visibility.Visible);
        if (!prefs.NoDropFiles)
        {
            // Each handler is removed before it is added, so every event holds exactly one
            // subscription however often InitHomePanel runs. Without the removal, a second call
            // would make a single drop run HomePanel_Drop twice. Removing a handler that was never
            // attached does nothing.
            HomePanel.DragEnter -= HomePanel_DragEnter;
            HomePanel.DragOver -= HomePanel_DragOver;
            HomePanel.Drop -= HomePanel_Drop;
            HomePanel.DragLeave -= HomePanel_DragLeave;
            HomePanel.DragEnter += HomePanel_DragEnter;
            HomePanel.DragOver += HomePanel_DragOver;
            HomePanel.Drop += HomePanel_Drop;
            HomePanel.DragLeave += HomePanel_DragLeave;
        }
        else
        {
            // With drops turned off, all four handlers are detached. Detaching them again on a
            // later call is harmless.
            HomePanel.DragEnter -= HomePanel_DragEnter;
            HomePanel.DragOver -= HomePanel_DragOver;
            HomePanel.Drop -= HomePanel_Drop;
            HomePanel.DragLeave -= HomePanel_DragLeave;
        }
        txtHomeOr.Visibility = Visibility.Visible;
        // Any compact-mode combo items are removed and homeListsCompact is set to false. This way
        // the next HomePanel_LayoutUpdated measures the expanded lists again and decides the
        // layout afresh.
        RemoveHomePrimaryActionItems();
        // The compact MRU combo box uses the list heading as its placeholder, so it reads the same
        // as the expanded list.
        cbHomeMru.PlaceholderText = HomeMruHeading.Text;
        homeListsCompact = false;
        HomePrimaryActions.Visibility = Visibility.Visible;
        lvHomeMru.Visibility = Visibility.Visible;
        cbHomeMru.Visibility = Visibility.Collapsed;
        cbHomeActionSelector.Visibility = (prefs.ShowQuickActions ? Visibility.Visible : Visibility.Collapsed);
        // StartupMode 0 opens on the home panel and shows the home button. Any other value starts
        // on the work panel with the button collapsed.
        btnHome.Visibility = (prefs.StartupMode == 0 ? Visibility.Visible : Visibility.Collapsed);
        // Any panel transition in progress is stopped and discarded, and both panels are set fully
        // opaque. This keeps a half-finished fade from leaving a panel partly transparent once
        // visibility is set below.
        panelTransitionVersion++;
        panelTransitionStoryboard?.Stop();
        panelTransitionStoryboard = null;
        HomePanel.Opacity = 1.0;
        WorkPanel.Opacity = 1.0;
        HomePanel.Visibility= (prefs.StartupMode == 0 ? Visibility.Visible : Visibility.Collapsed);
        WorkPanel.Visibility = (prefs.StartupMode == 0 ? Visibility.Collapsed : Visibility.Visible);
        // The message body is rebuilt from scratch. Blocks are cleared first so repeated calls
        // don't stack paragraphs, and the whole text goes into one Run, so it is shown as plain
        // text.
        if (prefs.ShowCustomMessage)
        {
            HomeCustomMessagePanel.Visibility = Visibility.Visible;
            HomeCustomMessageTitle.Text = prefs.CustomHomeMessageTitle;
            HomeCustomMessageBody.Blocks.Clear();
            Microsoft.UI.Xaml.Documents.Paragraph messageParagraph = new Microsoft.UI.Xaml.Documents.Paragraph();
            Microsoft.UI.Xaml.Documents.Run inline = new Microsoft.UI.Xaml.Documents.Run
            {
                Text = prefs.CustomHomeMessage
            };
            messageParagraph.Inlines.Add(inline);
            HomeCustomMessageBody.Blocks.Add(messageParagraph);
        }
        else
        {
            HomeCustomMessagePanel.Visibility = Visibility.Collapsed;
        }
        // The greeting uses the local hour: 0–11 is morning, 12–18 afternoon and 19–23 evening.
        // The ranges cover all 24 hours without overlap, so exactly one branch sets the text. For
        // example, 18:59 gives hour 18, which is afternoon, while 19:00 is evening.
        int hour = DateTime.Now.Hour;
        if (hour >= 0 && hour < 12)
        {
            HomeUserGreetingsTxt.Text = StringUtils.GetResString("homeGreetMorning");
        }
        if (hour >= 12 && hour < 19)
        {
            HomeUserGreetingsTxt.Text = StringUtils.GetResString("homeGreetAfternoon");
        }
        if (hour >= 19 && hour <= 23)
        {
            HomeUserGreetingsTxt.Text = StringUtils.GetResString("homeGreetEvening");
        }
        // The previous login is shown first and then replaced with now, so the next startup
        // reports this session's time.
        if (AtStartup)
        {
            DateTime now = DateTime.Now;
            string lastLogin = prefs.LastLogin;
            // The stored text is compared with the 1970-01-01 date formatted by the default
            // DateTime.ToString, the same format used when a login is saved. A match means no real
            // login has been recorded yet, so the first-logon text is shown instead of a date.
            if (lastLogin == DateTime.Parse("1970-01-01").ToString())
            {
                HomeUserLastLogonTxt.Text = StringUtils.GetResString("homeFirstLogon");
                prefs.LastLogin = now.ToString();
            }
            else
            {
                // homeLastLogonMsg is a format string whose {0} receives the stored login text
                // exactly as it was saved.
                string text = string.Format(StringUtils.GetResString("homeLastLogonMsg"), lastLogin);
                HomeUserLastLogonTxt.Text = text;
                prefs.LastLogin = now.ToString();
            }
        }
    }

    /// <summary>
    /// The plain account name is set first, so the text is filled even if every lookup below fails.
    /// It is then refined, and the picture is loaded. All exceptions are caught here, which matters
    /// because an async void method cannot pass them to a caller.
    /// </summary>
    private async void GetUserDetails()
    {
        HomeUserDisplayNameTxt.Text = Environment.UserName;
        try
        {
            // The identity comes from the current Windows token's SID. The name falls back from
            // DisplayName to Name to Environment.UserName, and any exception also leaves the plain
            // user name.
            UserIdentity userIdentity = new UserIdentity(WindowsIdentity.GetCurrent().User);
            string text = userIdentity.DisplayName;
            if (string.IsNullOrEmpty(text))
            {
                text = userIdentity.Name;
            }
            if (string.IsNullOrEmpty(text))
            {
                text = Environment.UserName;
            }
            HomeUserDisplayNameTxt.Text = text;
        }
        catch
        {
            HomeUserDisplayNameTxt.Text = Environment.UserName;
        }
        try
        {
            // If no account picture can be had, the bundled default image is used. Every failure
            // is swallowed so the home page still loads. While the profile uses the system picture it is
            // cached as userpic.png, where the Options and signature vCards read it.
            Microsoft.UI.Xaml.Media.Imaging.BitmapImage accountPicture = await UserUtils.GetUserSystemPicture(prefs.UserProfilePicture == "---SYSTEM---");
            // A non-null picture ends the method, so the packaged default below is loaded only
            // when the lookup returned null or threw. Both paths make the background brush fully
            // opaque.
            if (accountPicture != null)
            {
                HomeUserPic.ProfilePicture = accountPicture;
                ((XamlCompositionBrushBase)HomeUserPic.Background).Opacity = 1.0;
                return;
            }
        }
        catch
        {
        }
        try
        {
            // The default picture comes from the app package via an ms-appx URI. A failure here is
            // ignored and leaves the control as it was.
            BitmapImage defaultPicture = new BitmapImage(new System.Uri("ms-appx:///UserDefault.png"));
            HomeUserPic.ProfilePicture = defaultPicture;
            ((XamlCompositionBrushBase)HomeUserPic.Background).Opacity = 1.0;
        }
        catch
        {
        }
    }

    private void txtOpenArchive_Click(object sender, RoutedEventArgs e)
    {
        DoPickArchive();
    }

    private void txtShowHistory_Click(object sender, RoutedEventArgs e)
    {
        ShowHistory();
    }

    private void txtShowOptions_Click(object sender, RoutedEventArgs e)
    {
        // false opens the options without jumping to the toolbar section;
        // tbMnuToolbarSettings_Click passes true.
        ShowOptions(false);
    }

    private void DoNewArchive()
    {
        // The home panel, toolbar menu and action selector all start a new archive through
        // CreateArchiveFromDroppedItems, passing null for the item list.
        CreateArchiveFromDroppedItems(null);
    }

    public async void DoShowHistory()
    {
        // The history is the dialog the newer ShowHistory shows; the home panel stays as it is.
        ShowHistory();
    }

    private async void DoShowSettings(bool openToolbarSettings = false)
    {
        // The settings are the dialog the newer ShowOptions shows (it reloads prefs afterwards).
        ShowOptions(openToolbarSettings);
    }

    private void txtHomeActionsNewArc_Click(object sender, RoutedEventArgs e)
    {
        DoNewArchive();
    }

    /// <summary>
    /// Builds the compact action menu. Each HyperlinkButton in HomePrimaryActions except index 2
    /// gets a ComboBoxItem whose Tag is that button's index, followed by a disabled divider. Every
    /// item is also recorded in homePrimaryActionItems so RemoveHomePrimaryActionItems can take
    /// them out again. The early return makes repeated calls a no-op. Example with five links: tags
    /// 0, 1, 3 and 4 land at combo positions 0–3, and the divider lands at position 4.
    /// </summary>
    private void InitHomeActionSelector()
    {
        if (homePrimaryActionItems.Count > 0)
        {
            return;
        }

        // Only HyperlinkButton children count, so the indices (and the Tags taken from them) are
        // positions among those buttons, not among all children of the panel.
        List<HyperlinkButton> list = ((System.Collections.IEnumerable)HomePrimaryActions.Children).OfType<HyperlinkButton>().ToList();
        for (int i = 0; i < list.Count; i++)
        {
            if (i != 2)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem
                {
                    Content = ((ContentControl)list[i]).Content,
                    Tag = i
                };
                // Inserting at the count added so far keeps the new items in button order and
                // places them ahead of whatever the combo box already held.
                cbHomeActionSelector.Items.Insert(homePrimaryActionItems.Count, comboBoxItem);
                homePrimaryActionItems.Add(comboBoxItem);
            }
        }

        // The divider is disabled and not a tab stop, so it can be neither selected nor focused.
        // It is drawn as a stretched 1-pixel Border using the theme's divider brush.
        ComboBoxItem dividerItem = new ComboBoxItem
        {
            IsEnabled = false,
            IsTabStop = false,
            HorizontalContentAlignment = Microsoft.UI.Xaml.HorizontalAlignment.Stretch,
            Content = new Border
            {
                Height = 1.0,
                Background = (Brush)Microsoft.UI.Xaml.Application.Current.Resources["DividerStrokeColorDefaultBrush"]
            }
        };
        cbHomeActionSelector.Items.Insert(homePrimaryActionItems.Count, dividerItem);
        homePrimaryActionItems.Add(dividerItem);
    }

    /// <summary>
    /// Undoes InitHomeActionSelector. It closes the drop-down and clears the selection if the
    /// selection is one of the items about to be removed. It then removes each tracked item and
    /// empties the list so Init can build it again. When nothing is tracked, it does nothing.
    /// </summary>
    private void RemoveHomePrimaryActionItems()
    {
        if (homePrimaryActionItems.Count == 0)
        {
            return;
        }

        cbHomeActionSelector.IsDropDownOpen = false;
        if (cbHomeActionSelector.SelectedItem is ComboBoxItem comboBoxItem && homePrimaryActionItems.Contains(comboBoxItem))
        {
            cbHomeActionSelector.SelectedIndex = -1;
        }

        foreach (ComboBoxItem homePrimaryActionItem in homePrimaryActionItems)
        {
            cbHomeActionSelector.Items.Remove(homePrimaryActionItem);
        }

        homePrimaryActionItems.Clear();
    }

    /// <summary>
    /// Runs on every layout pass, so it returns early when the panel is hidden or not yet measured.
    /// It also returns when the compact/expanded decision is unchanged, and changes the visuals
    /// only when the decision flips.
    /// </summary>
    private void HomePanel_LayoutUpdated(object sender, object e)
    {
        if (prefs == null || HomePanel.Visibility != Visibility.Visible || HomePanel.ActualWidth <= 0.0 || HomeIdentityPanel.ActualHeight <= 0.0)
        {
            return;
        }

        // Sizes are recorded only while the lists are expanded. In compact mode the lists are
        // collapsed, so their current sizes no longer show the room they would need. The last
        // expanded sizes are used instead to decide when to switch back, which keeps the layout
        // from flipping back and forth.
        if (!homeListsCompact)
        {
            homeActionsExpandedSize = new Windows.Foundation.Size(HomeActionsList.ActualWidth, HomeActionsList.ActualHeight);
            homeMruExpandedSize = new Windows.Foundation.Size(HomeMruPanel.ActualWidth, HomeMruPanel.ActualHeight);
        }

        // The top-left corners of the logo, the actions list and the MRU panel are taken in
        // HomePanel's coordinates so the three can be compared directly.
        Windows.Foundation.Point logoPosition = HomeMainLogo.TransformToVisual(HomePanel).TransformPoint(default(Windows.Foundation.Point));
        Windows.Foundation.Point actionsPosition = HomeActionsList.TransformToVisual(HomePanel).TransformPoint(default(Windows.Foundation.Point));
        Windows.Foundation.Point mruPosition = HomeMruPanel.TransformToVisual(HomePanel).TransformPoint(default(Windows.Foundation.Point));
        // The actions list is treated as ending at the panel's right edge, so its left edge is the
        // panel width minus its expanded width. For example, a panel 1000 wide with actions 300
        // wide puts that edge at 700. A logo at X 450 that is 260 wide reaches 450 + 260 + 8 =
        // 718, which is past 700, so it overlaps if its top is also above the list's bottom plus
        // 8.
        bool logoOverlapsActions = logoPosition.X + HomeMainLogo.ActualWidth + 8.0 > HomePanel.ActualWidth - homeActionsExpandedSize.Width && logoPosition.Y < actionsPosition.Y + homeActionsExpandedSize.Height + 8.0;
        // MRU overlap only counts while the MRU panel is visible. The logo must start left of the
        // MRU panel's right edge plus 8 and above its bottom plus 8.
        bool logoOverlapsMru = HomeMruPanel.Visibility == Visibility.Visible && logoPosition.X < mruPosition.X + homeMruExpandedSize.Width + 8.0 && logoPosition.Y < mruPosition.Y + homeMruExpandedSize.Height + 8.0;
        // A hidden logo always gives expanded lists, whatever the overlap tests say.
        bool useCompactLists = HomeMainLogo.Visibility == Visibility.Visible && (logoOverlapsActions || logoOverlapsMru);
        if (useCompactLists == homeListsCompact)
        {
            return;
        }

        homeListsCompact = useCompactLists;
        if (useCompactLists)
        {
            InitHomeActionSelector();
        }
        else
        {
            RemoveHomePrimaryActionItems();
        }

        HomePrimaryActions.Visibility = (useCompactLists ? Visibility.Collapsed : Visibility.Visible);
        txtHomeOr.Visibility = (useCompactLists ? Visibility.Collapsed : Visibility.Visible);
        lvHomeMru.Visibility = (useCompactLists ? Visibility.Collapsed : Visibility.Visible);
        cbHomeMru.Visibility = (useCompactLists ? Visibility.Visible : Visibility.Collapsed);
        // In compact mode the action selector stays visible even when ShowQuickActions is off,
        // because HomePrimaryActions is collapsed then.
        cbHomeActionSelector.Visibility = (useCompactLists || prefs.ShowQuickActions ? Visibility.Visible : Visibility.Collapsed);
    }

    /// <summary>
    /// The combo box works as a command menu. Items without an int Tag, such as the divider, are
    /// ignored. The selection is reset to -1 before dispatching, so the same action can be picked
    /// again. The SelectionChanged that the reset raises finds no selected item and returns at the
    /// first check.
    /// </summary>
    private void cbHomeActionSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!(cbHomeActionSelector.SelectedItem is ComboBoxItem comboBoxItem) || !(comboBoxItem.Tag is int actionIndex))
        {
            return;
        }

        cbHomeActionSelector.SelectedIndex = -1;
        switch (actionIndex)
        {
            case 0:
                DoNewArchive();
                break;
            case 1:
                DoPickArchive();
                break;
            case 2:
                mnuCompareArchives_Click(sender, new RoutedEventArgs());
                break;
            case 3:
                ShowHistory();
                break;
            case 4:
                ShowOptions(false);
                break;
        }
    }

    /// <summary>
    /// A pick in the compact MRU box is passed on to lvHomeMru by selecting the same item there.
    /// Resetting to -1 re-enters this handler with no selection, so it returns at once.
    /// </summary>
    private void cbHomeMru_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (cbHomeMru.SelectedItem is MruHomeItem mruHomeItem)
        {
            cbHomeMru.SelectedIndex = -1;
            lvHomeMru.SelectedItem = mruHomeItem;
        }
    }

    private async void CopyBtn_Click(object sender, RoutedEventArgs e)
    {
        GetCurrentCorePage();
    }

    /// <summary>
    /// The toggle holds the setting. Choosing small icons by hand turns off the automatic small-icon
    /// switch before the toolbar is rebuilt. The layout is then redone using the container width,
    /// or the window width if there is no container.
    /// </summary>
    private void tbMnuSmallIcons_Click(object sender, RoutedEventArgs e)
    {
        prefs.AppearanceUseSmallTbIcons = tbMnuSmallIcons.IsChecked;
        toolbarAutoSmallIcons = false;
        InitToolbar();
        UpdateToolbarLayout(tbContainer?.ActualWidth ?? base.AppWindow.Size.Width);
    }

    private void tbMnuShowCaptions_Click(object sender, RoutedEventArgs e)
    {
        // Showing or hiding captions needs the toolbar rebuilt and laid out again, like the
        // icon-size toggle, but it does not touch toolbarAutoSmallIcons.
        prefs.AppearanceShowToolbarCaptions = tbMnuShowCaptions.IsChecked;
        InitToolbar();
        UpdateToolbarLayout(tbContainer?.ActualWidth ?? base.AppWindow.Size.Width);
    }

    private void tbMnuToolbarSettings_Click(object sender, RoutedEventArgs e)
    {
        ShowOptions(true);
    }

    private void mnuTbNewArchive_Click(object sender, RoutedEventArgs e)
    {
        DoNewArchive();
    }

    private void mnuExit_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void mnuTbOpen_Click(object sender, RoutedEventArgs e)
    {
        DoPickArchive();
    }

    private void mnuTbClose_Click(object sender, RoutedEventArgs e)
    {
        CloseCurrentTab();
    }

    private void mnuTbAddFiles_Click(object sender, RoutedEventArgs e)
    {
        btnAddFiles_Click(sender, e);
    }

    private void mnuTbExtract_Click(object sender, RoutedEventArgs e)
    {
        // The null-conditional call makes this a no-op when no page belongs to the selected tab.
        // The arguments match those used by the other extract-all commands.
        GetCurrentCorePage(tab1.SelectedItem as TabViewItem)?.BeginExtraction(CorePage.cpExtractionMode.cExModeAll, true, "", true, "");
    }

    private void mnuTbSettings_Click(object sender, RoutedEventArgs e)
    {
        ShowOptions(false);
    }

    private void btnAddFiles_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The toolbar image dims with the button, and the Actions menu entry follows the button's
        // enabled state when the menu entry exists.
        UpdateToolbarButtonVisual(sender as Microsoft.UI.Xaml.Controls.Control, btnAddImage);
        if (mnuActionsAdd != null)
        {
            mnuActionsAdd.IsEnabled = btnAddFiles.IsEnabled;
        }
    }

    private void btnExtract_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateToolbarButtonVisual(sender as Microsoft.UI.Xaml.Controls.Control, btnExtractImage);
        if (mnuActionsExtract != null)
        {
            mnuActionsExtract.IsEnabled = btnExtract.IsEnabled;
        }
        if (mnuActionsExtractTo != null)
        {
            mnuActionsExtractTo.IsEnabled = btnExtract.IsEnabled;
        }
        // SFX availability is worked out again whenever the extract button's enabled state
        // changes.
        UpdateSfxAvailability();
    }

    private void btnClose_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateToolbarButtonVisual(sender as Microsoft.UI.Xaml.Controls.Control, btnCloseImage);
    }

    /// <summary>
    /// The image opacity is set at once to 1.0 (enabled) or 0.4 (disabled). It is set again at low
    /// dispatcher priority together with the toolbar appearance, so these values are applied after
    /// the pending higher-priority work. Both steps are skipped while the window is closing. The
    /// check is repeated inside the queued delegate because closing can begin between the enqueue
    /// and the run.
    /// </summary>
    private void UpdateToolbarButtonVisual(Microsoft.UI.Xaml.Controls.Control? button, Microsoft.UI.Xaml.Controls.Image? image)
    {
        if (button == null || image == null || isWindowCloseCleanupRunning || allowWindowClose)
        {
            return;
        }

        image.Opacity = ((button.IsEnabled) ? 1.0 : 0.4);
        button.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, delegate
        {
            if (!isWindowCloseCleanupRunning && !allowWindowClose)
            {
                image.Opacity = ((button.IsEnabled) ? 1.0 : 0.4);
                if (prefs != null)
                {
                    ToolbarAppearance.Apply(prefs.AppearanceToolbarAcrylic, button);
                }
            }
        });
    }

    private async void btnClose_Click(Microsoft.UI.Xaml.Controls.SplitButton sender, SplitButtonClickEventArgs args)
    {
        CloseCurrentTab();
    }

    private void UpdateProgressRing(Microsoft.UI.Xaml.Controls.ProgressRing pRingTot, int value)
    {
        pRingTot.Value = value;
    }

    private void UpdateProgressFile(ProgressBar pRingFile, int value)
    {
        pRingFile.Value = value;
    }

    public async Task DoWork(IProgress<int> progress, IProgress<int> progFile, dlgExtrProgress prgDialog, string fArchiveName)
    {
        prgDialog.ArcEntries = 100L;
        prgDialog.ArcEntriesDone = 400L;
        base.DispatcherQueue.TryEnqueue(delegate
        {
            prgDialog.Hide();
        });
    }

    private void mnuShowArcProp_Click(object sender, RoutedEventArgs e)
    {
        GetCurrentCorePage(tab1.SelectedItem as TabViewItem).btnShowProperties_Click(sender, e);
    }

    private void btnExtract_Click(Microsoft.UI.Xaml.Controls.SplitButton sender, SplitButtonClickEventArgs args)
    {
        // The split button's main part extracts everything from the page of the selected tab.
        GetCurrentCorePage(tab1.SelectedItem as TabViewItem).BeginExtraction(CorePage.cpExtractionMode.cExModeAll, true, "", true, "");
    }

    private void mnuActionsExtract_Click(object sender, RoutedEventArgs e)
    {
        // The menu entry acts only while btnExtract is enabled, so it follows the toolbar state
        // even if the menu item was left enabled.
        if (btnExtract.IsEnabled)
        {
            GetCurrentCorePage(tab1.SelectedItem as TabViewItem)?.BeginExtraction(CorePage.cpExtractionMode.cExModeAll, true, "", true, "");
        }
    }

    public async void MinimizeTrayIcon()
    {
        // The window is hidden through its AppWindow rather than closed, and the tray icon becomes
        // the way back to it.
        base.AppWindow.Hide();
        ShowTrayIcon();
    }

    private void CommandInvokedHandler(IUICommand command)
    {
    }

    /// <summary>
    /// Asks for a target file and opens a new archive page in a new tab. With storageItems
    /// set, those items are packed right away; the format follows the chosen extension, compared in
    /// lower case, so ".7Z" also counts as 7z.
    /// </summary>
    public async void DoCreateArchive(IReadOnlyList<IStorageItem>? storageItems = null)
    {
        // .zip is the first file type offered, followed by .7z, .cab and .tar. An .iso extension
        // is still checked later and routed to DoCreateIsoArchive.
        Windows.Storage.Pickers.FileSavePicker savePicker = new Windows.Storage.Pickers.FileSavePicker();
        savePicker.SuggestedFileName = "NewArchive";
        savePicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.PicturesLibrary;
        savePicker.FileTypeChoices.Add(StringUtils.GetResString("TabZipPagePageName"), new List<string> { ".zip" });
        savePicker.FileTypeChoices.Add(StringUtils.GetResString("TabZipPagePageName") + " (.7z)", new List<string> { ".7z" });
        savePicker.FileTypeChoices.Add(StringUtils.GetResString("TabZipPagePageName") + " (.cab)", new List<string> { ".cab" });
        savePicker.FileTypeChoices.Add(StringUtils.GetResString("TabZipPagePageName") + " (.tar)", new List<string> { ".tar" });
        // In a desktop WinUI app, the picker must be tied to the window handle before it is shown,
        // or PickSaveFileAsync cannot display.
        IntPtr handle = WindowNative.GetWindowHandle(this);
        WinRT.Interop.InitializeWithWindow.Initialize(savePicker, handle);
        await System.Threading.Tasks.Task.Delay(1000);
        StorageFile archiveFile = null;
        try
        {
            archiveFile = await savePicker.PickSaveFileAsync();
            // The picker returns null when the user cancels, and then nothing else happens.
            if (archiveFile != null)
            {
                string archivePath = archiveFile.Path;
                if (storageItems != null)
                {
                    string extension = Path.GetExtension(archivePath).ToLowerInvariant();
                    if (extension == ".iso")
                    {
                        await DoCreateIsoArchive(archiveFile, storageItems);
                        return;
                    }
                    ToggleShowWorkPanel(true);
                    // The items are packed by dlgComprProgress's engine (ArchiveCompressionService),
                    // which writes 7z, cab, tar or zip after the file's extension; the tab opens after.
                    CompressionParcel parcel = new CompressionParcel
                    {
                        cArchive = archiveFile,
                        cFiles = storageItems.OfType<StorageFile>().ToList(),
                        cFolders = storageItems.OfType<StorageFolder>().ToList()
                    };
                    // A session folder is created together with a new page GUID. Both are stored
                    // in the parcel and later passed to DoCreateTab, so the new tab uses the
                    // folder the packing step was given.
                    parcel.cSessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
                    parcel.cPageGuid = pageGuid;
                    dlgComprProgress progressDialog = new dlgComprProgress { XamlRoot = Content.XamlRoot, cParcel = parcel };
                    // The tab is opened only after the progress dialog closes and its result has
                    // been reported.
                    await progressDialog.ShowAsync();
                    await ShowCompressionNotification(progressDialog);
                    CorePage zipPage = await DoCreateTab(archiveFile, parcel.cSessionFolder, parcel.cPageGuid);
                    // The new page takes the window content's theme so it matches the rest of the
                    // window. It is then made visible and selected.
                    zipPage.RequestedTheme = ((FrameworkElement)Content).RequestedTheme;
                    zipPage.Visibility = Visibility.Visible;
                    GetCurrentCorePage();
                    tab1.SelectedItem = zipPage.myTabItem;
                }
                else
                {
                    // With no items given, an empty archive tab opens with its own session folder,
                    // and the page gets a reference back to this window.
                    ToggleShowWorkPanel(true);
                    string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
                    CorePage zipPage = await DoCreateTab(archiveFile, sessionFolder, pageGuid);
                    zipPage.RequestedTheme = ((FrameworkElement)Content).RequestedTheme;
                    zipPage.Visibility = Visibility.Visible;
                    GetCurrentCorePage();
                    tab1.SelectedItem = zipPage.myTabItem;
                    zipPage.mWindow = this;
                }
            }
        }
        catch (Exception ex)
        {
            // On any failure, the target is deleted only if it is still zero-length, the error is
            // shown, and a tab is still opened for the chosen file. Layout is then refreshed so
            // the new tab is drawn.
            DeleteEmptyFileIfExists(archiveFile?.Path);
            await ShowMessageBoxError(ex);
            ToggleShowWorkPanel(true);
            string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
            CorePage zipPage = await DoCreateTab(archiveFile, sessionFolder, pageGuid);
            zipPage.RequestedTheme = ((FrameworkElement)Content).RequestedTheme;
            zipPage.Visibility = Visibility.Visible;
            GetCurrentCorePage();
            tab1.SelectedItem = zipPage.myTabItem;
            this.Content.InvalidateMeasure();
            this.Content.UpdateLayout();
            zipPage.mWindow = this;
            this.Content.UpdateLayout();
        }
    }

    /// <summary>
    /// Does nothing when there are no items or no target file. On cancellation, only an empty
    /// target file is removed. Any other failure also deletes the "&lt;path&gt;.arc" directory
    /// recursively. The dialog is hidden in the finally block, and every cleanup step swallows its
    /// own errors so none escape this method.
    /// </summary>
    private async System.Threading.Tasks.Task DoCreateIsoArchive(StorageFile newArchive, IReadOnlyList<IStorageItem>? storageItems = null)
    {
        if (storageItems == null || storageItems.Count == 0 || newArchive == null)
        {
            return;
        }

        dlgComprProgress dlgComprP = new dlgComprProgress();
        try
        {
            dlgComprP.XamlRoot = Content.XamlRoot;
            dlgComprP.Title = StringUtils.GetResString("progOperationComp");
            // The dialog builds the image itself once shown (ArchiveCompressionService on the
            // IsoCreationHelper plan), after a short delay so it is drawn before the build starts.
            dlgComprP.IsoParcel = new IsoCreationParcel
            {
                IsoFile = newArchive,
                VolumeIdentifier = IsoCreationHelper.NormalizeVolumeIdentifier(Path.GetFileNameWithoutExtension(newArchive.Name)),
                Files = storageItems.OfType<StorageFile>().ToList(),
                Folders = storageItems.OfType<StorageFolder>().ToList()
            };
            await dlgComprP.ShowAsync();
            await ShowCompressionNotification(dlgComprP);
        }
        catch (System.OperationCanceledException)
        {
            try
            {
                DeleteEmptyFileIfExists(newArchive.Path);
            }
            catch
            {
            }
        }
        catch
        {
            try
            {
                DeleteDirectoryIfExists($"{newArchive.Path}.arc");
                DeleteEmptyFileIfExists(newArchive.Path);
            }
            catch
            {
            }
        }
        finally
        {
            try
            {
                dlgComprP.Hide();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Only zero-length files are removed, so a target that already holds data is never deleted
    /// here. A null, blank or missing path does nothing.
    /// </summary>
    private static void DeleteEmptyFileIfExists(string? path)
    {
        if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
        {
            FileInfo fileInfo = new FileInfo(path);
            if (fileInfo.Length == 0)
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Deletes the directory and everything in it. A null, blank or missing path does nothing.
    /// </summary>
    private static void DeleteDirectoryIfExists(string? path)
    {
        if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
        {
            Directory.Delete(path, recursive: true);
        }
    }

    /// <summary>
    /// Offers .zip only and starts in the Documents library. The new archive opens as an empty tab.
    /// Cancelling returns null, and any exception is ignored without a message.
    /// </summary>
    public async void btnNewArchive_Click(object sender, RoutedEventArgs e)
    {
        Windows.Storage.Pickers.FileSavePicker savePicker = new Windows.Storage.Pickers.FileSavePicker();
        savePicker.SuggestedFileName = "NewArchive";
        savePicker.SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary;
        savePicker.FileTypeChoices.Add(StringUtils.GetResString("TabZipPagePageName"), new List<string> { ".zip" });
        IntPtr handle = WindowNative.GetWindowHandle(this);
        WinRT.Interop.InitializeWithWindow.Initialize(savePicker, handle);
        await System.Threading.Tasks.Task.Delay(1000);
        try
        {
            StorageFile archiveFile = await savePicker.PickSaveFileAsync();
            if (archiveFile != null)
            {
                ToggleShowWorkPanel(true);
                string sessionFolder = FileUtils.CreateSessionFolder(out string pageGuid);
                CorePage zipPage = await DoCreateTab(archiveFile, sessionFolder, pageGuid);
                zipPage.RequestedTheme = ((FrameworkElement)Content).RequestedTheme;
                zipPage.Visibility = Visibility.Visible;
                GetCurrentCorePage();
                tab1.SelectedItem = zipPage.myTabItem;
                zipPage.mWindow = this;
            }
        }
        catch
        {
        }
    }

    private void WindowEx_VisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
    {
    }

    /// <summary>
    /// Adding needs a page for the selected tab that is not flagged by the zip-bomb check and
    /// reports CanAdd. Otherwise the click is ignored.
    /// </summary>
    private async void btnAddFiles_Click(object sender, RoutedEventArgs e)
    {
        CorePage corePage = GetCurrentCorePage((TabViewItem)tab1.SelectedItem);
        if (corePage == null || corePage.IsExtractionBlockedByZipBomb || !corePage.CanAdd)
        {
            return;
        }

        await corePage.AddFilesToCurrentArchiveAsync();
    }

    /// <summary>
    /// Shows the progress dialog's result (its notification) in the window's info bar. Nothing is
    /// shown while the window is closing.
    /// The dialog is rooted in the app's main window, and if that window is missing nothing is
    /// shown.
    /// </summary>
    public async System.Threading.Tasks.Task ShowCompressionNotification(dlgComprProgress dialog)
    {
        if (isWindowCloseCleanupRunning)
        {
            dialog.Hide();
            return;
        }

        try
        {
            Window appWindow = ((App)Microsoft.UI.Xaml.Application.Current)?.m_window;
            if (appWindow != null)
            {
                dialog.XamlRoot = appWindow.Content.XamlRoot;
                // The info bar appears only when the dialog reports a notification, using its
                // title, message and severity unchanged. Any exception along the way is swallowed.
                if (dialog.HasNotification)
                    ShowOperationInfoBar(dialog.NotificationTitle, dialog.NotificationMessage, dialog.NotificationSeverity);
            }
        }
        catch
        {
        }
    }

}
