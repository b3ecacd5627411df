using Page = Microsoft.UI.Xaml.Controls.Page;

namespace PridaRo {
    public sealed partial class CorePage : Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Style HeaderButtonStyle;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Grid MainGrid;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Grid xGrid;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Image xIcon;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Grid grdData;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.StackPanel sb1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.InfoBar cpInfoBar;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button cpInfoBarLink;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbPathBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbStatsBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.StackPanel sbSortSection;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbSetupBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbReadMeBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AppBarSeparator sbFontSizeSeparator;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.StackPanel sbFontSizePanel;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbOverflowBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AppBarSeparator sbSpecialButtonsSeparator;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnInstallSetup;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnInstallFonts;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AppBarSeparator sepWimTools;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnShowNestedArchives;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AppBarSeparator sepNestedArchives;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnWimTools;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnZipObfuscated;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip ttObfuscatedTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AppBarSeparator sbStatusTextSeparator;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock sbStatusText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout mnuObfuscationToolsMenu;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuZipDeobfuscateFileNames;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuZipRemoveObfuscation;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnWimToolsCaptionText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip btnWimToolsTeachingTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuWimViewManifest;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuWimExtractBootCode;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnShowNestedArchivesCaptionText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip btnShowNestedArchivesTeachingTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnInstallFontsCaptionText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip btnInstallFontsTeachingTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock btnInstallSetupCaptionText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem sbOverflowInstallSetupItem;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem sbOverflowInstallFontsItem;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem sbOverflowNestedArchivesItem;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem sbOverflowWimToolsItem;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem sbOverflowObfuscationItem;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock tipFontInfo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnLowerFontSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btUpperFontSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button sbSortBtn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.FontIcon sbSortIcon;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Documents.Run sbSortTextDetail;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortByName;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortByDate;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortBySize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortByPackedSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortByRatio;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem mnuSbSortByPath;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ToolTip sbEntriesTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock sbStasBtnFoldersText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock sbStasBtnFilesText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock sbStasBtnItemsShownText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ToolTip sbArchiveSizeTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock sbArchiveSizeText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ToolTip sbPathTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ColumnDefinition treeViewColumn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TreeView tv1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Grid mailboxListHeader;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ScrollViewer archiveListHeader;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ListView lv1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::CommunityToolkit.WinUI.Controls.GridSplitter splitter1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Border pnlLoadingData;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ProgressRing LoadingRing;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock LoadingDataText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ToolTip LoadingRingTip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout lvItemsFlyout;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout lvMailboxItemsFlyout;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtract;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuExtractTo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuShareSelected;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuCopyToArchiveFolder;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuMoveToArchiveFolder;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuDelete;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuEncryptZipEntry;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuRemoveZipEntryEncryption;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuPreview;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuRename;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPasteFiles;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuCopyToArchive;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuFileProperties;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuFolderProperties;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPreviewDefault;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPreviewText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPreviewNotepad;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuPreviewHex;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuEncryptZipEntryPkZip;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuEncryptZipEntryAes128;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuEncryptZipEntryAes256;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToDesktop;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToDocuments;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToDownloads;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToPictures;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToVideo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuExtractToMusic;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuExtractToMru;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Grid archiveDetailsHeaderGrid;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrDateTime;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrOrigSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrPackedSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrRatio;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrCrc;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrAttributes;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrPath;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrMethod;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrHostOs;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrFileType;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock hdrComment;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.FontIcon archiveDetailsSortGlyph;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Border archiveDetailsColumnDropMarker;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ColumnDefinition mailboxSubjectHeaderColumn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ColumnDefinition mailboxDateHeaderColumn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout tvItemsFlyout;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTvExtract;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuTvExtractTo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTvRename;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem mnuTvDelete;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem mnuTvExtractToMru;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock xText;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Border xBorderVert;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::BetterBreadcrumbBar.Control.BetterBreadcrumbBar bc1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Image cpImage;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock cpHeaderFilename;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnShowProperties;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock cpHeaderFileInfoType;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock cpHeaderFileInfoSize;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock cpHeaderFileInfoCount;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnArchiveFolderReach;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock cpHeaderFilePath;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent()
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///CorePage.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target)
        {
            switch(connectionId)
            {
            case 2:
                this.HeaderButtonStyle = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Style>(target);
                break;
            case 5:
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TreeViewList>(target)).SelectionChanged += this.ListControl_SelectionChanged;
                break;
            case 6:
                global::Microsoft.UI.Xaml.Controls.Grid element6 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                ((global::Microsoft.UI.Xaml.UIElement)element6).Tapped += this.lvDetailsItem_Tapped;
                ((global::Microsoft.UI.Xaml.UIElement)element6).DoubleTapped += this.ucFileData_DoubleTapped;
                break;
            case 22:
                global::Microsoft.UI.Xaml.Controls.Grid element22 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                ((global::Microsoft.UI.Xaml.UIElement)element22).Tapped += this.ucFolderItem_Tapped;
                ((global::Microsoft.UI.Xaml.UIElement)element22).DoubleTapped += this.ucFolderItem_DoubleTapped;
                ((global::Microsoft.UI.Xaml.UIElement)element22).PointerEntered += this.ucFolderItem_PointerEntered;
                ((global::Microsoft.UI.Xaml.UIElement)element22).PointerExited += this.ucFolderItem_PointerExited;
                break;
            case 25:
                ((global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target)).DoubleTapped += this.ucFileData_DoubleTapped;
                break;
            case 36:
                ((global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.UserControl>(target)).DoubleTapped += this.ucFileData_DoubleTapped;
                break;
            case 59:
                this.MainGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 60:
                this.xGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 61:
                this.xIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 62:
                this.grdData = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                break;
            case 63:
                this.sb1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 64:
                this.cpInfoBar = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.InfoBar>(target);
                break;
            case 65:
                this.cpInfoBarLink = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.cpInfoBarLink).Click += this.cpInfoBarLink_Click;
                break;
            case 66:
                this.sbPathBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.sbPathBtn).Click += this.sbPathBtn_Click;
                break;
            case 67:
                this.sbStatsBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.sbStatsBtn).Click += this.btnShowProperties_Click;
                break;
            case 68:
                this.sbSortSection = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 69:
                this.sbSetupBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.sbSetupBtn).Click += this.sbSetupBtn_Click;
                break;
            case 70:
                this.sbReadMeBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.sbReadMeBtn).Click += this.sbReadMeBtn_Click;
                break;
            case 71:
                this.sbFontSizeSeparator = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarSeparator>(target);
                break;
            case 72:
                this.sbFontSizePanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                break;
            case 73:
                this.sbOverflowBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 74:
                this.sbSpecialButtonsSeparator = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarSeparator>(target);
                break;
            case 75:
                this.btnInstallSetup = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnInstallSetup).Click += this.btnInstallSetup_Click;
                break;
            case 76:
                this.btnInstallFonts = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnInstallFonts).Click += this.btnInstallFonts_Click;
                break;
            case 77:
                this.sepWimTools = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarSeparator>(target);
                break;
            case 78:
                this.btnShowNestedArchives = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnShowNestedArchives).Click += this.btnShowNestedArchives_Click;
                break;
            case 79:
                this.sepNestedArchives = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarSeparator>(target);
                break;
            case 80:
                this.btnWimTools = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 81:
                this.btnZipObfuscated = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 82:
                this.ttObfuscatedTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                this.ttObfuscatedTip.Closed += this.SpecialStatusButtonTeachingTip_Closed;
                break;
            case 83:
                this.sbStatusTextSeparator = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarSeparator>(target);
                break;
            case 84:
                this.sbStatusText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 85:
                this.mnuObfuscationToolsMenu = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)this.mnuObfuscationToolsMenu).Opening += this.mnuObfuscationToolsMenu_Opening;
                break;
            case 86:
                this.mnuZipDeobfuscateFileNames = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuZipDeobfuscateFileNames.Click += this.mnuZipDeobfuscateFileNames_Click;
                break;
            case 87:
                this.mnuZipRemoveObfuscation = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuZipRemoveObfuscation.Click += this.mnuZipRemoveObfuscation_Click;
                break;
            case 88:
                this.btnWimToolsCaptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 89:
                this.btnWimToolsTeachingTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                this.btnWimToolsTeachingTip.Closed += this.SpecialStatusButtonTeachingTip_Closed;
                break;
            case 90:
                this.mnuWimViewManifest = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuWimViewManifest.Click += this.mnuWimViewManifest_Click;
                break;
            case 91:
                this.mnuWimExtractBootCode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuWimExtractBootCode.Click += this.mnuWimExtractBootCode_Click;
                break;
            case 92:
                this.btnShowNestedArchivesCaptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 93:
                this.btnShowNestedArchivesTeachingTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                this.btnShowNestedArchivesTeachingTip.Closed += this.SpecialStatusButtonTeachingTip_Closed;
                break;
            case 94:
                this.btnInstallFontsCaptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 95:
                this.btnInstallFontsTeachingTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                this.btnInstallFontsTeachingTip.Closed += this.SpecialStatusButtonTeachingTip_Closed;
                break;
            case 96:
                this.btnInstallSetupCaptionText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 97:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.btnLowerFontSize_Click;
                break;
            case 98:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.btUpperFontSize_Click;
                break;
            case 99:
                this.sbOverflowInstallSetupItem = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.sbOverflowInstallSetupItem.Click += this.btnInstallSetup_Click;
                break;
            case 100:
                this.sbOverflowInstallFontsItem = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.sbOverflowInstallFontsItem.Click += this.btnInstallFonts_Click;
                break;
            case 101:
                this.sbOverflowNestedArchivesItem = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.sbOverflowNestedArchivesItem.Click += this.btnShowNestedArchives_Click;
                break;
            case 102:
                this.sbOverflowWimToolsItem = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.sbOverflowWimToolsItem.Click += this.sbOverflowWimToolsItem_Click;
                break;
            case 103:
                this.sbOverflowObfuscationItem = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.sbOverflowObfuscationItem.Click += this.sbOverflowObfuscationItem_Click;
                break;
            case 104:
                this.tipFontInfo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 105:
                this.btnLowerFontSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnLowerFontSize).Click += this.btnLowerFontSize_Click;
                break;
            case 106:
                this.btUpperFontSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btUpperFontSize).Click += this.btUpperFontSize_Click;
                break;
            case 107:
                this.sbSortBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                break;
            case 108:
                this.sbSortIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                break;
            case 109:
                this.sbSortTextDetail = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                break;
            case 110:
                this.mnuSbSortByName = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortByName).Click += this.mnuSbSortByName_Click;
                break;
            case 111:
                this.mnuSbSortByDate = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortByDate).Click += this.mnuSbSortByDate_Click;
                break;
            case 112:
                this.mnuSbSortBySize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortBySize).Click += this.mnuSbSortBySize_Click;
                break;
            case 113:
                this.mnuSbSortByPackedSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortByPackedSize).Click += this.mnuSbSortByPackedSize_Click;
                break;
            case 114:
                this.mnuSbSortByRatio = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortByRatio).Click += this.mnuSbSortByRatio_Click;
                break;
            case 115:
                this.mnuSbSortByPath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioMenuFlyoutItem>(target);
                ((global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)this.mnuSbSortByPath).Click += this.mnuSbSortByPath_Click;
                break;
            case 116:
                this.sbEntriesTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToolTip>(target);
                break;
            case 117:
                this.sbStasBtnFoldersText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 118:
                this.sbStasBtnFilesText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 119:
                this.sbStasBtnItemsShownText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 120:
                this.sbArchiveSizeTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToolTip>(target);
                break;
            case 121:
                this.sbArchiveSizeText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 122:
                this.sbPathTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToolTip>(target);
                break;
            case 123:
                this.treeViewColumn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ColumnDefinition>(target);
                break;
            case 124:
                this.tv1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TreeView>(target);
                this.tv1.ItemInvoked += this.tv1_ItemInvoked;
                ((global::Microsoft.UI.Xaml.UIElement)this.tv1).RightTapped += this.tv1_RightTapped;
                this.tv1.DragItemsStarting += this.tv1_DragItemsStarting;
                ((global::Microsoft.UI.Xaml.UIElement)this.tv1).DragEnter += this.tv1_DragEnter;
                ((global::Microsoft.UI.Xaml.UIElement)this.tv1).DragOver += this.tv1_DragOver;
                ((global::Microsoft.UI.Xaml.UIElement)this.tv1).Drop += this.tv1_Drop;
                break;
            case 125:
                this.mailboxListHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                ((global::Microsoft.UI.Xaml.FrameworkElement)this.mailboxListHeader).SizeChanged += this.MailboxListHeader_SizeChanged;
                break;
            case 126:
                this.archiveListHeader = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>(target);
                break;
            case 127:
                this.lv1 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.Selector)this.lv1).SelectionChanged += this.ListControl_SelectionChanged;
                ((global::Microsoft.UI.Xaml.UIElement)this.lv1).RightTapped += this.lv1_RightTapped;
                ((global::Microsoft.UI.Xaml.UIElement)this.lv1).DragOver += this.lv1_DragOver;
                ((global::Microsoft.UI.Xaml.UIElement)this.lv1).Drop += this.lv1_Drop;
                ((global::Microsoft.UI.Xaml.FrameworkElement)this.lv1).Loaded += this.lv1_Loaded;
                ((global::Microsoft.UI.Xaml.Controls.ListViewBase)this.lv1).ContainerContentChanging += this.lv1_ContainerContentChanging;
                break;
            case 128:
                this.splitter1 = global::WinRT.CastExtensions.As<global::CommunityToolkit.WinUI.Controls.GridSplitter>(target);
                break;
            case 129:
                this.pnlLoadingData = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 130:
                this.LoadingRing = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                break;
            case 131:
                this.LoadingDataText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 132:
                this.LoadingRingTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ToolTip>(target);
                break;
            case 133:
                this.lvItemsFlyout = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)this.lvItemsFlyout).Opening += this.lvItemsFlyout_Opening;
                break;
            case 134:
                this.lvMailboxItemsFlyout = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                break;
            case 135:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuMailboxSavePdf_Click;
                break;
            case 136:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuMailboxPrint_Click;
                break;
            case 137:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuMailboxViewSource_Click;
                break;
            case 138:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuMailboxRebuildThread_Click;
                break;
            case 139:
                this.mnuExtract = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtract.Click += this.mnuExtract_Click;
                break;
            case 140:
                this.mnuExtractTo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 141:
                this.mnuShareSelected = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuShareSelected.Click += this.mnuShareSelected_Click;
                break;
            case 142:
                this.mnuCopyToArchiveFolder = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuCopyToArchiveFolder.Click += this.mnuCopyToArchiveFolder_Click;
                break;
            case 143:
                this.mnuMoveToArchiveFolder = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuMoveToArchiveFolder.Click += this.mnuMoveToArchiveFolder_Click;
                break;
            case 144:
                this.mnuDelete = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuDelete.Click += this.mnuDelete_Click;
                break;
            case 145:
                this.mnuEncryptZipEntry = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 146:
                this.mnuRemoveZipEntryEncryption = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuRemoveZipEntryEncryption.Click += this.mnuRemoveZipEntryEncryption_Click;
                break;
            case 147:
                this.mnuPreview = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 148:
                this.mnuRename = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuRename.Click += this.mnuRename_Click;
                break;
            case 149:
                this.mnuPasteFiles = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuPasteFiles.Click += this.mnuPasteFiles_Click;
                break;
            case 150:
                this.mnuCopyToArchive = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuCopyToArchive.Click += this.mnuCopyToArchive_Click;
                break;
            case 151:
                this.mnuFileProperties = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuFileProperties.Click += this.mnuFileProperties_Click;
                break;
            case 152:
                this.mnuFolderProperties = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuFolderProperties.Click += this.mnuFileProperties_Click;
                break;
            case 153:
                this.mnuPreviewDefault = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuPreviewDefault.Click += this.mnuPreviewDefault_Click;
                break;
            case 154:
                this.mnuPreviewText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuPreviewText.Click += this.mnuPreviewText_Click;
                break;
            case 155:
                this.mnuPreviewNotepad = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuPreviewNotepad.Click += this.mnuPreviewNotepad_Click;
                break;
            case 156:
                this.mnuPreviewHex = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                break;
            case 157:
                this.mnuEncryptZipEntryPkZip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuEncryptZipEntryPkZip.Click += this.mnuEncryptZipEntry_Click;
                break;
            case 158:
                this.mnuEncryptZipEntryAes128 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuEncryptZipEntryAes128.Click += this.mnuEncryptZipEntry_Click;
                break;
            case 159:
                this.mnuEncryptZipEntryAes256 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuEncryptZipEntryAes256.Click += this.mnuEncryptZipEntry_Click;
                break;
            case 160:
                this.mnuExtractToDesktop = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToDesktop.Click += this.mnuExtractTo_Click;
                break;
            case 161:
                this.mnuExtractToDocuments = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToDocuments.Click += this.mnuExtractTo_Click;
                break;
            case 162:
                this.mnuExtractToDownloads = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToDownloads.Click += this.mnuExtractTo_Click;
                break;
            case 163:
                this.mnuExtractToPictures = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToPictures.Click += this.mnuExtractTo_Click;
                break;
            case 164:
                this.mnuExtractToVideo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToVideo.Click += this.mnuExtractTo_Click;
                break;
            case 165:
                this.mnuExtractToMusic = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuExtractToMusic.Click += this.mnuExtractTo_Click;
                break;
            case 166:
                this.mnuExtractToMru = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 167:
                this.archiveDetailsHeaderGrid = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.archiveDetailsHeaderGrid).PointerMoved += this.archiveDetailsHeaderGrid_PointerMoved;
                ((global::Microsoft.UI.Xaml.UIElement)this.archiveDetailsHeaderGrid).PointerReleased += this.archiveDetailsHeaderGrid_PointerReleased;
                ((global::Microsoft.UI.Xaml.UIElement)this.archiveDetailsHeaderGrid).PointerCaptureLost += this.archiveDetailsHeaderGrid_PointerCaptureLost;
                break;
            case 168:
                global::Microsoft.UI.Xaml.UIElement element168 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element168.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element168.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element168.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element168.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 169:
                global::Microsoft.UI.Xaml.UIElement element169 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element169.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element169.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element169.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element169.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 170:
                global::Microsoft.UI.Xaml.UIElement element170 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element170.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element170.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element170.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element170.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 171:
                global::Microsoft.UI.Xaml.UIElement element171 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element171.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element171.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element171.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element171.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 172:
                global::Microsoft.UI.Xaml.UIElement element172 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element172.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element172.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element172.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element172.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 173:
                global::Microsoft.UI.Xaml.UIElement element173 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element173.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element173.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element173.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element173.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 174:
                global::Microsoft.UI.Xaml.UIElement element174 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element174.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element174.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element174.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element174.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 175:
                global::Microsoft.UI.Xaml.UIElement element175 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element175.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element175.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element175.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element175.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 176:
                global::Microsoft.UI.Xaml.UIElement element176 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element176.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element176.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element176.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element176.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 177:
                global::Microsoft.UI.Xaml.UIElement element177 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element177.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element177.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element177.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element177.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 178:
                global::Microsoft.UI.Xaml.UIElement element178 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                element178.PointerEntered += this.archiveDetailsResizeHandle_PointerEntered;
                element178.PointerExited += this.archiveDetailsResizeHandle_PointerExited;
                element178.PointerMoved += this.archiveDetailsResizeHandle_PointerMoved;
                element178.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                break;
            case 179:
                global::Microsoft.UI.Xaml.UIElement element179 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                element179.PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                element179.Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 180:
                this.hdrDateTime = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrDateTime).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrDateTime).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 181:
                this.hdrOrigSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrOrigSize).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrOrigSize).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 182:
                this.hdrPackedSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrPackedSize).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrPackedSize).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 183:
                this.hdrRatio = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrRatio).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrRatio).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 184:
                this.hdrCrc = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrCrc).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrCrc).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 185:
                this.hdrAttributes = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrAttributes).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrAttributes).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 186:
                this.hdrPath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrPath).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrPath).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 187:
                this.hdrMethod = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrMethod).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrMethod).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 188:
                this.hdrHostOs = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrHostOs).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrHostOs).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 189:
                this.hdrFileType = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrFileType).PointerPressed += this.archiveDetailsHeaderCell_PointerPressed;
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrFileType).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 190:
                this.hdrComment = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                ((global::Microsoft.UI.Xaml.UIElement)this.hdrComment).Tapped += this.archiveDetailsHeader_Tapped;
                break;
            case 191:
                this.archiveDetailsSortGlyph = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                break;
            case 192:
                this.archiveDetailsColumnDropMarker = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 193:
                this.mailboxSubjectHeaderColumn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ColumnDefinition>(target);
                break;
            case 194:
                this.mailboxDateHeaderColumn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ColumnDefinition>(target);
                break;
            case 195:
                global::Microsoft.UI.Xaml.UIElement element195 = (global::Microsoft.UI.Xaml.UIElement)global::WinRT.CastExtensions.As<global::CommunityToolkit.WinUI.Controls.GridSplitter>(target);
                element195.PointerPressed += this.MailboxHeaderSplitter_PointerPressed;
                element195.PointerCaptureLost += this.MailboxHeaderSplitter_PointerCaptureLost;
                element195.PointerReleased += this.MailboxHeaderSplitter_PointerReleased;
                break;
            case 196:
                this.tvItemsFlyout = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)this.tvItemsFlyout).Opening += this.tvItemsFlyout_Opening;
                break;
            case 197:
                this.mnuTvExtract = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuTvExtract.Click += this.mnuTvExtract_Click;
                break;
            case 198:
                this.mnuTvExtractTo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 199:
                this.mnuTvRename = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuTvRename.Click += this.mnuTvRename_Click;
                break;
            case 200:
                this.mnuTvDelete = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target);
                this.mnuTvDelete.Click += this.mnuTvDelete_Click;
                break;
            case 201:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 202:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 203:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 204:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 205:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 206:
                global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target).Click += this.mnuTvExtractTo_Click;
                break;
            case 207:
                this.mnuTvExtractToMru = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutSubItem>(target);
                break;
            case 208:
                this.xText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 209:
                this.xBorderVert = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                break;
            case 210:
                this.bc1 = global::WinRT.CastExtensions.As<global::BetterBreadcrumbBar.Control.BetterBreadcrumbBar>(target);
                this.bc1.SegmentClicked += this.bc1_SegmentClicked;
                this.bc1.NodeSelected += this.bc1_NodeSelected;
                this.bc1.PathSubmitted += this.bc1_PathSubmitted;
                this.bc1.UpRequested += this.bc1_UpRequested;
                ((global::Microsoft.UI.Xaml.UIElement)this.bc1).RightTapped += this.bc1_RightTapped;
                this.bc1.HomeRequested += this.bc1_HomeRequested;
                ((global::Microsoft.UI.Xaml.FrameworkElement)this.bc1).Loaded += this.bc1_Loaded;
                this.bc1.BackRequested += this.bc1_BackRequested;
                this.bc1.RefreshRequested += this.bc1_RefreshRequested;
                this.bc1.SearchRequested += this.bc1_SearchRequested;
                break;
            case 211:
                this.cpImage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                break;
            case 212:
                this.cpHeaderFilename = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 213:
                this.btnShowProperties = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnShowProperties).Click += this.btnShowProperties_Click;
                break;
            case 214:
                this.cpHeaderFileInfoType = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 215:
                this.cpHeaderFileInfoSize = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 216:
                this.cpHeaderFileInfoCount = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 217:
                this.btnArchiveFolderReach = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                ((global::Microsoft.UI.Xaml.Controls.Primitives.ButtonBase)this.btnArchiveFolderReach).Click += this.btnArchiveFolderReach_Click;
                break;
            case 218:
                this.cpHeaderFilePath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            }
            this._contentLoaded = true;
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
            return returnValue;
        }
    }
}
