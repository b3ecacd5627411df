// Generated side of MainWindow.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo
{
    partial class MainWindow : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Grid MainGrid;
        private global::PridaRo.CustomControls.BackgroundPatternPanel WindowPatternBackground;
        private global::Microsoft.UI.Xaml.Controls.Grid CustomTitleBar;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuOpenRecent;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuCloseTabs;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuCloseOtherTabs;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuCloseAllTabs;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPaste;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuShareArchive;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuExportFileList;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuShowArcProp;
        private global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem tbMnuSmallIcons;
        private global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem tbMnuShowCaptions;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuViewDefault;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuViewClassic;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuViewClassicCompact;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuBdMica;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuBdMicaAlt;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuBdAcrylic;
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuBdDefault;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuActionsAdd;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuActionsExtract;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuActionsExtractTo;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuActionsCreateSfx;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuScanZipBomb;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTestRepairZip;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuRemoveMacOsMetadata;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuObfuscateZip;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuDeobfuscationTools;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuShowNestedArchives;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuConversionTools;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuConvertToZip;
        private global::Microsoft.UI.Xaml.Controls.Grid tbContainer;
        private global::Microsoft.UI.Xaml.Controls.StackPanel tbMain;
        private global::Microsoft.UI.Xaml.Controls.SplitButton btnHome;
        private global::Microsoft.UI.Xaml.Controls.Image btnHomeImage;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnHomeTxt;
        private global::Microsoft.UI.Xaml.Controls.Button btnNewArchive;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnNewArchiveTxt;
        private global::Microsoft.UI.Xaml.Controls.SplitButton btnOpen;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnOpenTxt;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout mnuOpenBtnMru;
        private global::Microsoft.UI.Xaml.Controls.SplitButton btnClose;
        private global::Microsoft.UI.Xaml.Controls.Image btnCloseImage;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnCloseTxt;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuBtnCloseOtherTabs;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuBtnCloseAllTabs;
        private global::Microsoft.UI.Xaml.Controls.Button btnAddFiles;
        private global::Microsoft.UI.Xaml.Controls.Image btnAddImage;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnAddTxt;
        private global::Microsoft.UI.Xaml.Controls.SplitButton btnExtract;
        private global::Microsoft.UI.Xaml.Controls.Image btnExtractImage;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnExtractTxt;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuExtrAllFilesTo;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuExtrSelFilesTo;
        private global::Microsoft.UI.Xaml.Controls.Button btnSettings;
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnSettingsTxt;
        private global::Microsoft.UI.Xaml.Controls.Button tbOverflowMenu;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbHome;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbNewArchive;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbOpen;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbClose;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbAddFiles;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbExtract;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTbSettings;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip ttAddButton;
        private global::Microsoft.UI.Xaml.Controls.CheckBox ttAddBtnTipCheckbox;
        private global::Microsoft.UI.Xaml.Controls.Grid HomePanel;
        private global::Microsoft.UI.Xaml.Controls.StackPanel HomeIdentityPanel;
        private global::Microsoft.UI.Xaml.Controls.PersonPicture HomeUserPic;
        private global::Microsoft.UI.Xaml.Controls.TextBlock HomeUserGreetingsTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock HomeUserDisplayNameTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock HomeUserLastLogonTxt;
        private global::Microsoft.UI.Xaml.Controls.Image HomeMainLogo;
        private global::Microsoft.UI.Xaml.Controls.StackPanel HomeActionsList;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbHomeActionSelector;
        private global::Microsoft.UI.Xaml.Controls.StackPanel HomePrimaryActions;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtOpenArchive;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeActionsNewArc;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtShowHistory;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtShowOptions;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtHomeOr;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtDropFilesHere;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtHomeNeedHelp;
        private global::Microsoft.UI.Xaml.Controls.StackPanel HomeMruPanel;
        private global::Microsoft.UI.Xaml.Controls.TextBlock HomeMruHeading;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbHomeMru;
        private global::Microsoft.UI.Xaml.Controls.ListView lvHomeMru;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeMru1;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeMru2;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeMru3;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeMru4;
        private global::Microsoft.UI.Xaml.Controls.HyperlinkButton txtHomeMru5;
        private global::Microsoft.UI.Xaml.Controls.StackPanel HomeCustomMessagePanel;
        private global::Microsoft.UI.Xaml.Controls.TextBlock HomeCustomMessageTitle;
        private global::Microsoft.UI.Xaml.Controls.RichTextBlock HomeCustomMessageBody;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip HomeCustomMessageTip;
        private global::Microsoft.UI.Xaml.Controls.Grid HomeDropMessage;
        private global::Microsoft.UI.Xaml.Controls.StackPanel pnlNoInternetHome;
        private global::Microsoft.UI.Xaml.Controls.InfoBar ibHomePanelInfoBar;
        private global::Microsoft.UI.Xaml.Controls.InfoBar ibStartupCleanupInfoBar;
        private global::Microsoft.UI.Xaml.Controls.TextBlock AlphaPreviewHome;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtVersionHome;
        private global::Microsoft.UI.Xaml.Controls.Grid WorkPanel;
        private global::Microsoft.UI.Xaml.Controls.StackPanel pnlWorkPanelLogo;
        private global::Microsoft.UI.Xaml.Controls.ProgressBar pnlProgressStart;
        internal global::Microsoft.UI.Xaml.Controls.TabView tab1;
        private global::Microsoft.UI.Xaml.Controls.InfoBar ibWorkPanelInfoBar;
        private global::Microsoft.UI.Xaml.Controls.TextBlock AlphaPreviewWork;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtVersionWork;
        private global::Microsoft.UI.Xaml.Controls.StackPanel spNetStatus;
        private global::Microsoft.UI.Xaml.Controls.FontIcon icNetStatus;
        private global::Microsoft.UI.Xaml.Controls.StackPanel spBatteryStatus;
        private global::Microsoft.UI.Xaml.Controls.FontIcon icBatteryStatus;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip BatteryLowTip;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///MainWindow.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    global::WinUIEx.WindowEx element1 = target.As<global::WinUIEx.WindowEx>();
                    element1.Activated += WindowEx_Activated;
                    element1.VisibilityChanged += WindowEx_VisibilityChanged;
                    element1.SizeChanged += Window_SizeChanged;
                    element1.ZOrderChanged += WindowEx_ZOrderChanged;
                    break;
                case 2:
                    this.MainGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 3:
                    this.WindowPatternBackground = target.As<global::PridaRo.CustomControls.BackgroundPatternPanel>();
                    break;
                case 4:
                    this.CustomTitleBar = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.CustomTitleBar.ActualThemeChanged += CustomTitleBar_ActualThemeChanged;
                    break;
                case 5:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuBarItem>().Loading += MenuBarItem_Loading;
                    break;
                case 6:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuTbOpen_Click;
                    break;
                case 7:
                    this.mnuOpenRecent = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 8:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuTbNewArchive_Click;
                    break;
                case 9:
                    this.mnuCloseTabs = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 10:
                case 79:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuBtnCloseCurrent_Click;
                    break;
                case 11:
                    this.mnuCloseOtherTabs = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuCloseOtherTabs.Click += mnuBtnCloseOtherTabs_Click;
                    break;
                case 12:
                    this.mnuCloseAllTabs = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuCloseAllTabs.Click += mnuBtnCloseAllTabs_Click;
                    break;
                case 13:
                    this.mnuPaste = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuPaste.Click += (s, e) => DoClipboardPaste();
                    break;
                case 14:
                    this.mnuShareArchive = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuShareArchive.Click += MenuFlyoutItem_ShareActiveArchive_Click;
                    break;
                case 15:
                    this.mnuExportFileList = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 16:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListPdf_Click;
                    break;
                case 17:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListTxt_Click;
                    break;
                case 18:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListExcel_Click;
                    break;
                case 19:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListXml_Click;
                    break;
                case 20:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListJson_Click;
                    break;
                case 21:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListSql_Click;
                    break;
                case 22:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExportFileListHtml_Click;
                    break;
                case 23:
                    this.mnuShowArcProp = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuShowArcProp.Click += mnuShowArcProp_Click;
                    break;
                case 24:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExit_Click;
                    break;
                case 25:
                    this.mnuViewDefault = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuViewDefault.Click += mnuViewDefault_Click;
                    break;
                case 26:
                    this.mnuViewClassic = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuViewClassic.Click += mnuViewClassic_Click;
                    break;
                case 27:
                    this.mnuViewClassicCompact = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuViewClassicCompact.Click += mnuViewClassicCompact_Click;
                    break;
                case 28:
                    this.mnuBdMica = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuBdMica.Click += mnuBdMica_Click;
                    break;
                case 29:
                    this.mnuBdMicaAlt = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuBdMicaAlt.Click += mnuBdMicaAlt_Click;
                    break;
                case 30:
                    this.mnuBdAcrylic = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuBdAcrylic.Click += mnuBdAcrylic_Click;
                    break;
                case 31:
                    this.mnuBdDefault = target.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>();
                    this.mnuBdDefault.Click += mnuBdDefault_Click;
                    break;
                case 32:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += (s, e) => MinimizeTrayIcon();
                    break;
                case 33:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuBarItem>().Loading += mnuActions_Loading;
                    break;
                case 34:
                    this.mnuActionsAdd = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuActionsAdd.Click += btnAddFiles_Click;
                    break;
                case 35:
                    this.mnuActionsExtract = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuActionsExtract.Click += mnuActionsExtract_Click;
                    break;
                case 36:
                    this.mnuActionsExtractTo = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuActionsExtractTo.Click += mnuTbExtract_Click;
                    break;
                case 37:
                    this.mnuActionsCreateSfx = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuActionsCreateSfx.Click += MenuCreateSfx_Click;
                    break;
                case 38:
                    this.mnuScanZipBomb = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuScanZipBomb.Click += MnuScanZipBomb_Click;
                    break;
                case 39:
                    this.mnuTestRepairZip = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTestRepairZip.Click += mnuTestRepairZip_Click;
                    break;
                case 40:
                    this.mnuRemoveMacOsMetadata = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuRemoveMacOsMetadata.Click += mnuRemoveMacOsMetadata_Click;
                    break;
                case 41:
                    this.mnuObfuscateZip = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuObfuscateZip.Click += MenuFlyoutItem_Obfuscate_Click;
                    break;
                case 42:
                    this.mnuDeobfuscationTools = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 43:
                    this.mnuShowNestedArchives = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuShowNestedArchives.Click += mnuShowNestedArchives_Click;
                    break;
                case 44:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += (s, e) => ShowAttributesEditorForActiveFile();
                    break;
                case 45:
                    this.mnuConversionTools = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 46:
                    this.mnuConvertToZip = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuConvertToZip.Click += MenuBarItem_ExportSubMenu_ConvertTo_XXX;
                    break;
                case 47:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += MenuBarItem_ExportSubMenu_ConvertTo_XXX;
                    break;
                case 48:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuConvertIso_Click;
                    break;
                case 49:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuCompareArchives_Click;
                    break;
                case 50:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += OnBackupChromeClicked;
                    break;
                case 51:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += OnBackupEdgeClicked;
                    break;
                case 52:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += OnFirefoxBackupClick;
                    break;
                case 53:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += RunProfileBackupDialog;
                    break;
                case 54:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += MenuFlyoutItem_VivaldiProfileBackup_Click;
                    break;
                case 55:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += RunThunderbirdProfileBackupDialog;
                    break;
                case 56:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += MenuFlyoutxMailPackProfiles_Click;
                    break;
                case 57:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += cmntbarButtonFolderBackup_Click;
                    break;
                case 58:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuShowHistory_Click;
                    break;
                case 59:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += OpenLogViewer_Click;
                    break;
                case 60:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += btnSettings_Click;
                    break;
                case 61:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuAbout_Click;
                    break;
                case 62:
                    this.tbContainer = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.tbContainer.SizeChanged += tbContainer_SizeChanged;
                    this.tbContainer.ActualThemeChanged += Toolbar_ActualThemeChanged;
                    break;
                case 63:
                    this.tbMnuSmallIcons = target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>();
                    this.tbMnuSmallIcons.Click += tbMnuSmallIcons_Click;
                    break;
                case 64:
                    this.tbMnuShowCaptions = target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>();
                    this.tbMnuShowCaptions.Click += tbMnuShowCaptions_Click;
                    break;
                case 65:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += tbMnuToolbarSettings_Click;
                    break;
                case 66:
                    this.tbMain = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    this.tbMain.SizeChanged += tbMain_SizeChanged;
                    break;
                case 67:
                    this.btnHome = target.As<global::Microsoft.UI.Xaml.Controls.SplitButton>();
                    this.btnHome.Click += btnHome_Click;
                    break;
                case 68:
                    this.btnHomeImage = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 69:
                    this.btnHomeTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 70:
                    this.btnNewArchive = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.btnNewArchive.Click += mnuTbNewArchive_Click;
                    break;
                case 71:
                    this.btnNewArchiveTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 72:
                    this.btnOpen = target.As<global::Microsoft.UI.Xaml.Controls.SplitButton>();
                    this.btnOpen.Click += btnOpen_Click;
                    break;
                case 73:
                    this.btnOpenTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 74:
                    this.mnuOpenBtnMru = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>();
                    break;
                case 75:
                    this.btnClose = target.As<global::Microsoft.UI.Xaml.Controls.SplitButton>();
                    this.btnClose.Click += btnClose_Click;
                    this.btnClose.IsEnabledChanged += btnClose_IsEnabledChanged;
                    break;
                case 76:
                    this.btnCloseImage = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 77:
                    this.btnCloseTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 78:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>().Opening += mnuBtnCloseOpotions_Opening;
                    break;
                case 80:
                    this.mnuBtnCloseOtherTabs = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuBtnCloseOtherTabs.Click += mnuBtnCloseOtherTabs_Click;
                    break;
                case 81:
                    this.mnuBtnCloseAllTabs = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuBtnCloseAllTabs.Click += mnuBtnCloseAllTabs_Click;
                    break;
                case 82:
                    this.btnAddFiles = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.btnAddFiles.Click += btnAddFiles_Click;
                    this.btnAddFiles.IsEnabledChanged += btnAddFiles_IsEnabledChanged;
                    break;
                case 83:
                    this.btnAddImage = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 84:
                    this.btnAddTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 85:
                    this.btnExtract = target.As<global::Microsoft.UI.Xaml.Controls.SplitButton>();
                    this.btnExtract.Click += btnExtract_Click;
                    this.btnExtract.IsEnabledChanged += btnExtract_IsEnabledChanged;
                    break;
                case 86:
                    this.btnExtractImage = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 87:
                    this.btnExtractTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 88:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>().Opening += mnuExtrSelFilesTo_Opening;
                    break;
                case 89:
                    this.mnuExtrAllFilesTo = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 90:
                case 91:
                case 92:
                case 93:
                case 94:
                case 95:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuExtrAllItems_Click;
                    break;
                case 96:
                    this.mnuExtrSelFilesTo = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>();
                    break;
                case 97:
                case 98:
                case 99:
                case 100:
                case 101:
                case 102:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += MnuExtractSelItem_Click;
                    break;
                case 103:
                    this.btnSettings = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.btnSettings.Click += btnSettings_Click;
                    break;
                case 104:
                    this.btnSettingsTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 105:
                    this.tbOverflowMenu = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    break;
                case 106:
                    this.mnuTbHome = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbHome.Click += mnuBtnCloseAllTabs_Click;
                    break;
                case 107:
                    this.mnuTbNewArchive = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbNewArchive.Click += mnuTbNewArchive_Click;
                    break;
                case 108:
                    this.mnuTbOpen = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbOpen.Click += mnuTbOpen_Click;
                    break;
                case 109:
                    this.mnuTbClose = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbClose.Click += mnuTbClose_Click;
                    break;
                case 110:
                    this.mnuTbAddFiles = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbAddFiles.Click += mnuTbAddFiles_Click;
                    break;
                case 111:
                    this.mnuTbExtract = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbExtract.Click += mnuTbExtract_Click;
                    break;
                case 112:
                    this.mnuTbSettings = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.mnuTbSettings.Click += mnuTbSettings_Click;
                    break;
                case 113:
                    this.ttAddButton = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    break;
                case 114:
                    this.ttAddBtnTipCheckbox = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 115:
                    this.HomePanel = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.HomePanel.LayoutUpdated += HomePanel_LayoutUpdated;
                    break;
                case 116:
                    this.HomeIdentityPanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 117:
                    this.HomeUserPic = target.As<global::Microsoft.UI.Xaml.Controls.PersonPicture>();
                    break;
                case 118:
                    this.HomeUserGreetingsTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 119:
                    this.HomeUserDisplayNameTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 120:
                    this.HomeUserLastLogonTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 121:
                    this.HomeMainLogo = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 122:
                    this.HomeActionsList = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 123:
                    this.cbHomeActionSelector = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.cbHomeActionSelector.SelectionChanged += cbHomeActionSelector_SelectionChanged;
                    break;
                case 124:
                    this.HomePrimaryActions = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 125:
                    this.txtOpenArchive = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtOpenArchive.Click += txtOpenArchive_Click;
                    break;
                case 126:
                    this.txtHomeActionsNewArc = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeActionsNewArc.Click += txtHomeActionsNewArc_Click;
                    break;
                case 127:
                    this.txtShowHistory = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtShowHistory.Click += txtShowHistory_Click;
                    this.txtShowHistory.Tapped += txtShowHistory_Tapped;
                    break;
                case 128:
                    this.txtShowOptions = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtShowOptions.Click += txtShowOptions_Click;
                    break;
                case 129:
                    this.txtHomeOr = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 130:
                    this.txtDropFilesHere = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    this.txtDropFilesHere.Tapped += TextBlock_Tapped;
                    this.txtDropFilesHere.PointerEntered += TextBlock_PointerEntered;
                    this.txtDropFilesHere.PointerExited += TextBlock_PointerExited;
                    break;
                case 131:
                    this.txtHomeNeedHelp = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 132:
                    this.HomeMruPanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 133:
                    this.HomeMruHeading = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 134:
                    this.cbHomeMru = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.cbHomeMru.SelectionChanged += cbHomeMru_SelectionChanged;
                    break;
                case 135:
                    this.lvHomeMru = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    this.lvHomeMru.ItemClick += lvHomeMru_ItemClick;
                    this.lvHomeMru.SelectionChanged += (s, e) => LvHomeMru_SelectionChanged();
                    break;
                case 136:
                    this.txtHomeMru1 = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeMru1.Click += txtHomeMru1_Click;
                    break;
                case 137:
                    this.txtHomeMru2 = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeMru2.Click += txtHomeMru2_Click;
                    break;
                case 138:
                    this.txtHomeMru3 = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeMru3.Click += txtHomeMru3_Click;
                    break;
                case 139:
                    this.txtHomeMru4 = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeMru4.Click += txtHomeMru4_Click;
                    break;
                case 140:
                    this.txtHomeMru5 = target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>();
                    this.txtHomeMru5.Click += txtHomeMru5_Click;
                    break;
                case 141:
                    this.HomeCustomMessagePanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 142:
                    this.HomeCustomMessageTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 143:
                    this.HomeCustomMessageBody = target.As<global::Microsoft.UI.Xaml.Controls.RichTextBlock>();
                    break;
                case 144:
                    this.HomeCustomMessageTip = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    this.HomeCustomMessageTip.Closed += HomeCustomMessageTip_Closed;
                    break;
                case 145:
                    this.HomeDropMessage = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 146:
                    this.pnlNoInternetHome = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 147:
                    this.ibHomePanelInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 148:
                    this.ibStartupCleanupInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 149:
                    this.AlphaPreviewHome = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 150:
                    this.txtVersionHome = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 151:
                    this.WorkPanel = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.WorkPanel.DragOver += HomePanel_DragOver;
                    this.WorkPanel.Drop += CoreDropTarget_Drop;
                    break;
                case 152:
                    this.pnlWorkPanelLogo = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 153:
                    this.pnlProgressStart = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                    break;
                case 154:
                    this.tab1 = target.As<global::Microsoft.UI.Xaml.Controls.TabView>();
                    this.tab1.SelectionChanged += tab1_SelectionChanged;
                    this.tab1.TabCloseRequested += tab1_TabCloseRequested;
                    break;
                case 155:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += TabGroupToggle_Click;
                    break;
                case 156:
                    this.ibWorkPanelInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 158:
                    this.AlphaPreviewWork = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 159:
                    this.txtVersionWork = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 160:
                    this.spNetStatus = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 161:
                    this.icNetStatus = target.As<global::Microsoft.UI.Xaml.Controls.FontIcon>();
                    break;
                case 162:
                    this.spBatteryStatus = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 163:
                    this.icBatteryStatus = target.As<global::Microsoft.UI.Xaml.Controls.FontIcon>();
                    break;
                case 164:
                    this.BatteryLowTip = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    break;
                case 165:
                    target.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>().Click += mnuCompareArchives_Click;
                    break;
            }
            _contentLoaded = true;
        }

        public IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            return null;
        }
    }
}
