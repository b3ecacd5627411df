/*
 * Declares the dialog's controls as fields and builds each one in code, with no markup.
 * BuildLayout creates a root Grid and every control, subscribes each interactive control to its
 * handler, and fills the compression-level list with seven fixed items. It also makes sure each
 * realized list entry carries its pointer handlers exactly once. It then passes the root grid to
 * PlaceControls and sets it as the window content. All fields are assigned before that call, and
 * Content is assigned only after it returns.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Windows.Storage;
using Windows.Storage.Streams;
using WinUIEx;
using static System.Net.Mime.MediaTypeNames;
using Application = Microsoft.UI.Xaml.Application;
using Image = Microsoft.UI.Xaml.Controls.Image;

namespace PridaRo.Dialogs
{
    public sealed partial class dlgCompression : WindowEx
    {
        /// <summary>
        /// No field has an initializer, so BuildLayout is the one place each gets its instance; a
        /// control added here also needs a matching line in that method.
        /// </summary>
        private Grid grdComprArchiveHeader;
        private StackPanel InputPreparationStatus;
        private InfoBar InfoBar1;
        private Button btnProceed;
        private Button btnCancel;
        /// <summary>
        /// A ColumnDefinition is not a UIElement, so it affects layout only once it is part of a
        /// Grid's ColumnDefinitions collection.
        /// </summary>
        private ColumnDefinition ItemsPanelColumn;
        private Grid ItemsPanel;
        private TabView CompressionTabs;
        private TabViewItem ZipSettings;
        private TabViewItem SevenZipSettings;
        private TabViewItem LinuxPackageSettings;
        private TabViewItem SecuritySettings;
        private TabViewItem AdvancedSettings;
        private TabViewItem ReadmeSettings;
        private TabViewItem SignatureSettings;
        private RadioButton rgbNoSign;
        private RadioButton rgbVcfSign;
        private RadioButton rgbZgSign;
        private Button btnSignPictureLoad;
        private Button btnSignPictureRestore;
        /// <summary>
        /// Image resolves to the XAML control through the alias at the top; without that alias it
        /// would clash with the Image class the static MediaTypeNames import brings in.
        /// </summary>
        private Image imgSignaturePic;
        private TextBox signMessage;
        /// <summary>
        /// Run is an inline text element rather than a control, so it shows only when placed in a
        /// TextBlock's Inlines, letting one part of a sentence be updated while the surrounding
        /// text stays fixed.
        /// </summary>
        private Run signDateTime;
        private TextBox signWeb;
        private TextBox signEmail;
        private TextBox signLastName;
        private TextBox signName;
        private TextBox tbReadMe;
        private AppBarButton abLoadReadMe;
        private AppBarButton abCopyReadMe;
        private AppBarButton abPasteReadMe;
        private AppBarButton abReadMeUndo;
        private AppBarButton abReadMeRedo;
        private AppBarButton abClearReadme;
        private CheckBox dlgComprCbDeleteOriginalFiles;
        private CheckBox dlgComprCbExportListFiles;
        private CheckBox dlgComprCbQuitZg;
        private CheckBox dlgComprCbShutdownSystem;
        private CheckBox dlgComprCbLogCompression;
        private ScrollViewer svEncryption;
        private StackPanel spAlgoWarning;
        private Border brdMOP;
        private CheckBox cbObfuscation;
        private CheckBox cbStrictObfuscation;
        private CheckBox cbExportObfuscatedNemsList;
        private StackPanel grdResult;
        private Button btnMopGenPass;
        private TextBlock txtPassphrase;
        private TextBlock txtEntropy;
        private CheckBox cbDoCaps;
        private CheckBox cbAddNumber;
        private CheckBox cbFinalNumber;
        private CheckBox cbFillSpaces;
        private NumberBox cbMopMaxLength;
        private NumberBox cbMopMinLength;
        private NumberBox cbMopWords;
        private ComboBox cbMopLanguage;
        private CheckBox cbPasswordReveal;
        private StackPanel spPswStrength;
        private ProgressRing prStrength;
        private PasswordBox pbConfirmPassword;
        private PasswordBox pbPassword;
        private ComboBox cbComprEncryptionAlgo;
        private TextBox tbLinuxPackageHomepage;
        private ComboBox cbLinuxPackagePriority;
        private TextBox tbLinuxPackageSection;
        private TextBox tbLinuxPackageLicense;
        private TextBox tbLinuxPackageDescription;
        private TextBox tbLinuxPackageSummary;
        private TextBox tbLinuxPackageMaintainer;
        private ComboBox cbLinuxPackageArchitecture;
        private TextBox tbLinuxPackageRelease;
        private TextBox tbLinuxPackageVersion;
        private TextBox tbLinuxPackageName;
        private Grid dlgCompr7zSettingsGrid;
        private TextBlock dlgCompr7zLevelHeader;
        private ComboBox dlgCompr7zComprLevel;
        private TextBlock dlgCompr7zAlgorithmHeader;
        private ComboBox dlgCompr7zAlgorithm;
        private TextBlock dlgCompr7zDictionaryHeader;
        private ComboBox dlgCompr7zDictSize;
        private TextBlock dgCompr7zWordSizeHeader;
        private ComboBox dlgCompr7zWordSize;
        private TextBlock dlgCompr7zCpuThreadsHeader;
        private StackPanel dlgCompr7zCpuThreadsPanel;
        private TextBlock dlgCompr7zMemoryLimitHeader;
        private StackPanel dlgCompr7zMemoryLimitPanel;
        private TextBlock dlgCompr7zDirStructureHeader;
        private ComboBox dlgCompr7zDirStructure;
        private Grid dlgCompr7zFullPathsWarningBox;
        private Grid dlgCompr7zInfoBox;
        private StackPanel dlgCompr7zOptionsPanel;
        private Grid dlgCompr7zMemoryPanel;
        private ProgressRing dlgCompr7zRgRamConsumption;
        private TextBlock dlgCompr7zRamPct;
        private Image dlgCompr7zRamWarningImage;
        private TeachingTip dlgCompr7zWarningImageTip;
        private TextBlock dlgCompr7zNeededRamLine;
        private TextBlock dlgCompr7zTotalRamLine;
        /// <summary>
        /// These two Runs hold just the changing numbers inside the RAM lines declared above them.
        /// </summary>
        private Run dlgCompr7zTotalRam;
        private Run dlgCompr7zNeededRam;
        private CheckBox dlgCompr7zSolidCompression;
        private CheckBox dlgCompr7zPreserveFileAttributes;
        private CheckBox dlgCompr7zResetArchiveAttribute;
        private ComboBox dlgCompr7zMemLimt;
        private ComboBox dlgCompr7zCpuThreads;
        private TextBlock dlgCompr7zMaxCpuThreads;
        private HeaderedContentControl TarExternalCompressionOptions;
        private InfoBar TarCompressionWarningInfoBar;
        private InfoBar SingleFileStreamNameInfoBar;
        private HeaderedContentControl ZipCompressionModeOptions;
        private HeaderedContentControl ZipPathStorageOptions;
        private HeaderedContentControl SqxVolumeOptions;
        private CheckBox cbSqxSolidCompression;
        private CheckBox cbComprAddSubFolders;
        private CheckBox cbAddOnlyWithArchive;
        private CheckBox cbResetArchiveAttribute;
        private CheckBox cbAddHiddenSystem;
        private ComboBox cbSqxVolumeSize;
        private ComboBox cbComprPathMode;
        private ComboBox cbComprMode;
        private ComboBox cbComprLevel;
        /// <summary>
        /// The seven level items are kept as fields so code can select or change a specific item
        /// directly instead of looking it up by index.
        /// </summary>
        private ComboBoxItem cbComprLevelNone;
        private ComboBoxItem cbComprLevelFastest;
        private ComboBoxItem cbComprLevelMedium;
        private ComboBoxItem cbComprLevelSlower;
        private ComboBoxItem cbComprLevelGood;
        private ComboBoxItem cbComprLevelBest;
        private ComboBoxItem cbComprLevelBrutal;
        private ComboBox cbTarExternalCompression;
        private ListView lvEntries;
        /// <summary>
        /// These Runs hold only the totals, so the labels around them in their TextBlocks need not
        /// be rebuilt when counts change.
        /// </summary>
        private Run txtTotalSize;
        private Run txtTotalFiles;
        private Run txtTotalFolders;
        private AppBarButton btnComprAddFiles;
        private AppBarButton btnComprAddFolder;
        private AppBarButton btnComprRemoveAll;
        private Image dlgComprArcIcon;
        private TextBlock dlgComprArcName;

        /// <summary>
        /// Creates every control and hooks its handlers in code rather than from markup. It must
        /// run before any handler or other code reads these fields, since each field stays null
        /// until its line here has run. PlaceControls then arranges them inside rootGrid, which
        /// becomes the window content.
        /// </summary>
        private void BuildLayout()
        {
            // The root grid is created first because its Loaded handler has to be attached before
            // the grid can enter the visual tree.
            var rootGrid = new Grid();
            // Loaded fires only after the grid joins the live tree, which cannot happen before
            // Content is set at the end of this method, so CompressionWindow_Loaded always sees
            // every field assigned.
            rootGrid.Loaded += CompressionWindow_Loaded;

            grdComprArchiveHeader = new Grid();
            InputPreparationStatus = new StackPanel();
            InfoBar1 = new InfoBar();

            btnProceed = new Button();
            // Proceed and Cancel are the only plain Buttons here whose handlers end the dialog's
            // flow; their handlers are attached before the buttons are placed, so no early click
            // is lost.
            btnProceed.Click += btnProceed_Click;
            btnCancel = new Button();
            btnCancel.Click += btnCancel_Click;

            ItemsPanelColumn = new ColumnDefinition();
            ItemsPanel = new Grid();

            CompressionTabs = new TabView();
            ZipSettings = new TabViewItem();
            SevenZipSettings = new TabViewItem();
            LinuxPackageSettings = new TabViewItem();
            SecuritySettings = new TabViewItem();
            AdvancedSettings = new TabViewItem();
            ReadmeSettings = new TabViewItem();
            SignatureSettings = new TabViewItem();

            // The sign-mode radio buttons use Click rather than Checked, so their handlers run on
            // user clicks but not when IsChecked is set from code.
            rgbNoSign = new RadioButton();
            rgbNoSign.Click += rgbNoSign_Click;
            rgbVcfSign = new RadioButton();
            rgbVcfSign.Click += rgbVcfSign_Click;
            rgbZgSign = new RadioButton();
            rgbZgSign.Click += rgbZgSign_Click;
            btnSignPictureLoad = new Button();
            btnSignPictureLoad.Click += btnSignPictureLoad_Click;
            btnSignPictureRestore = new Button();
            btnSignPictureRestore.Click += btnSignPictureRestore_Click;
            imgSignaturePic = new Image();
            signMessage = new TextBox();
            signDateTime = new Run();
            signWeb = new TextBox();
            signEmail = new TextBox();
            signLastName = new TextBox();
            signName = new TextBox();

            tbReadMe = new TextBox();
            // The readme box listens to three events. PreviewKeyDown runs before the TextBox
            // handles the key, so the handler can act on keys before the box consumes them.
            // SelectionChanged lets the toolbar react to the current selection.
            tbReadMe.TextChanged += tbReadMe_TextChanged;
            tbReadMe.PreviewKeyDown += tbReadMe_PreviewKeyDown;
            tbReadMe.SelectionChanged += tbReadMe_SelectionChanged;
            // Each readme toolbar command has its own handler. Undo and redo go through buttons
            // here as well as through whatever keys the box receives.
            abLoadReadMe = new AppBarButton();
            abLoadReadMe.Click += abLoadReadMe_Click;
            abCopyReadMe = new AppBarButton();
            abCopyReadMe.Click += abCopyReadMe_Click;
            abPasteReadMe = new AppBarButton();
            abPasteReadMe.Click += abPasteReadMe_Click;
            abReadMeUndo = new AppBarButton();
            abReadMeUndo.Click += abReadMeUndo_Click;
            abReadMeRedo = new AppBarButton();
            abReadMeRedo.Click += abReadMeRedo_Click;
            abClearReadme = new AppBarButton();
            abClearReadme.Click += abClearReadme_Click;

            // The after-compression checkboxes have no handlers, so their IsChecked values matter
            // only when other code reads them.
            dlgComprCbDeleteOriginalFiles = new CheckBox();
            dlgComprCbExportListFiles = new CheckBox();
            dlgComprCbQuitZg = new CheckBox();
            dlgComprCbShutdownSystem = new CheckBox();
            dlgComprCbLogCompression = new CheckBox();

            svEncryption = new ScrollViewer();
            spAlgoWarning = new StackPanel();
            brdMOP = new Border();
            cbObfuscation = new CheckBox();
            cbObfuscation.Checked += cbObfuscation_Checked;
            cbObfuscation.Unchecked += cbObfuscation_Unchecked;
            cbStrictObfuscation = new CheckBox();
            cbStrictObfuscation.Checked += cbStrictObfuscation_Checked;
            cbStrictObfuscation.Unchecked += cbStrictObfuscation_Unchecked;
            cbExportObfuscatedNemsList = new CheckBox();
            grdResult = new StackPanel();
            btnMopGenPass = new Button();
            btnMopGenPass.Click += btnMopGenPass_Click;
            txtPassphrase = new TextBlock();
            // A TextBlock has no Click event, so tapping the generated passphrase is caught
            // through Tapped. The pointer enter and exit handlers let the text react while the
            // pointer is over it.
            txtPassphrase.Tapped += txtPassphrase_Tapped;
            txtPassphrase.PointerEntered += txtPassphrase_PointerEntered;
            txtPassphrase.PointerExited += txtPassphrase_PointerExited;
            txtEntropy = new TextBlock();
            // These passphrase-generator options and number boxes have no handlers of their own,
            // so their values take effect only when other code reads them, such as the generate
            // button's handler.
            cbDoCaps = new CheckBox();
            cbAddNumber = new CheckBox();
            cbFinalNumber = new CheckBox();
            cbFillSpaces = new CheckBox();
            cbMopMaxLength = new NumberBox();
            cbMopMinLength = new NumberBox();
            cbMopWords = new NumberBox();
            cbMopLanguage = new ComboBox();
            cbPasswordReveal = new CheckBox();
            // The reveal checkbox uses Click, like the radio buttons, so setting IsChecked from
            // code does not raise its handler.
            cbPasswordReveal.Click += cbPasswordReveal_Click;
            spPswStrength = new StackPanel();
            prStrength = new ProgressRing();
            pbConfirmPassword = new PasswordBox();
            // Each password box raises PasswordChanged to its own handler, so an edit in either
            // box, not only the first, can trigger whatever those handlers do.
            pbConfirmPassword.PasswordChanged += pbConfirmPassword_PasswordChanged;
            pbPassword = new PasswordBox();
            pbPassword.PasswordChanged += pbPassword_PasswordChanged;
            cbComprEncryptionAlgo = new ComboBox();
            // SelectionChanged also fires when the selection is set from code, so any code that
            // sets the algorithm runs this handler too.
            cbComprEncryptionAlgo.SelectionChanged += cbComprEncryptionAlgo_SelectionChanged;

            // The Linux package fields have no handlers; the package metadata is read from their
            // current text or selection.
            tbLinuxPackageHomepage = new TextBox();
            cbLinuxPackagePriority = new ComboBox();
            tbLinuxPackageSection = new TextBox();
            tbLinuxPackageLicense = new TextBox();
            tbLinuxPackageDescription = new TextBox();
            tbLinuxPackageSummary = new TextBox();
            tbLinuxPackageMaintainer = new TextBox();
            cbLinuxPackageArchitecture = new ComboBox();
            tbLinuxPackageRelease = new TextBox();
            tbLinuxPackageVersion = new TextBox();
            tbLinuxPackageName = new TextBox();

            dlgCompr7zSettingsGrid = new Grid();
            dlgCompr7zLevelHeader = new TextBlock();
            dlgCompr7zComprLevel = new ComboBox();
            // Among the 7z selectors, only level, dictionary size and directory structure raise
            // handlers. Algorithm, word size, memory limit and CPU threads raise nothing from
            // here.
            dlgCompr7zComprLevel.SelectionChanged += dlgCompr7zComprLevel_SelectionChanged;
            dlgCompr7zAlgorithmHeader = new TextBlock();
            dlgCompr7zAlgorithm = new ComboBox();
            dlgCompr7zDictionaryHeader = new TextBlock();
            dlgCompr7zDictSize = new ComboBox();
            dlgCompr7zDictSize.SelectionChanged += dlgCompr7zDictSize_SelectionChanged;
            dgCompr7zWordSizeHeader = new TextBlock();
            dlgCompr7zWordSize = new ComboBox();
            dlgCompr7zCpuThreadsHeader = new TextBlock();
            dlgCompr7zCpuThreadsPanel = new StackPanel();
            dlgCompr7zMemoryLimitHeader = new TextBlock();
            dlgCompr7zMemoryLimitPanel = new StackPanel();
            dlgCompr7zDirStructureHeader = new TextBlock();
            dlgCompr7zDirStructure = new ComboBox();
            dlgCompr7zDirStructure.SelectionChanged += dlgCompr7zDirStructure_SelectionChanged;
            dlgCompr7zFullPathsWarningBox = new Grid();
            dlgCompr7zInfoBox = new Grid();
            dlgCompr7zOptionsPanel = new StackPanel();
            dlgCompr7zMemoryPanel = new Grid();
            // The RAM ring, percent text, warning image and teaching tip are created together so
            // the memory estimate can be shown as a ring, a number and an optional warning.
            dlgCompr7zRgRamConsumption = new ProgressRing();
            dlgCompr7zRamPct = new TextBlock();
            dlgCompr7zRamWarningImage = new Image();
            dlgCompr7zWarningImageTip = new TeachingTip();
            dlgCompr7zNeededRamLine = new TextBlock();
            dlgCompr7zTotalRamLine = new TextBlock();
            dlgCompr7zTotalRam = new Run();
            dlgCompr7zNeededRam = new Run();
            dlgCompr7zSolidCompression = new CheckBox();
            dlgCompr7zPreserveFileAttributes = new CheckBox();
            dlgCompr7zResetArchiveAttribute = new CheckBox();
            dlgCompr7zMemLimt = new ComboBox();
            dlgCompr7zCpuThreads = new ComboBox();
            dlgCompr7zMaxCpuThreads = new TextBlock();

            // The Tar, Zip and Sqx option groups are HeaderedContentControls, so each pairs a
            // header with one content element.
            TarExternalCompressionOptions = new HeaderedContentControl();
            TarCompressionWarningInfoBar = new InfoBar();
            SingleFileStreamNameInfoBar = new InfoBar();
            ZipCompressionModeOptions = new HeaderedContentControl();
            ZipPathStorageOptions = new HeaderedContentControl();
            SqxVolumeOptions = new HeaderedContentControl();
            // These archive-content checkboxes and the volume, path and mode selectors have no
            // handlers; they are only read when settings are collected.
            cbSqxSolidCompression = new CheckBox();
            cbComprAddSubFolders = new CheckBox();
            cbAddOnlyWithArchive = new CheckBox();
            cbResetArchiveAttribute = new CheckBox();
            cbAddHiddenSystem = new CheckBox();
            cbSqxVolumeSize = new ComboBox();
            cbComprPathMode = new ComboBox();
            cbComprMode = new ComboBox();

            // The level ComboBox is filled here, while the other combos are created empty. Its
            // SelectionChanged is not subscribed, so changing the level raises no handler from
            // this method.
            cbComprLevel = new ComboBox();
            cbComprLevelNone = new ComboBoxItem();
            cbComprLevelFastest = new ComboBoxItem();
            cbComprLevelMedium = new ComboBoxItem();
            cbComprLevelSlower = new ComboBoxItem();
            cbComprLevelGood = new ComboBoxItem();
            cbComprLevelBest = new ComboBoxItem();
            cbComprLevelBrutal = new ComboBoxItem();
            // The order of these Add calls sets each item's index: None is 0, Fastest 1, Medium 2,
            // Slower 3, Good 4, Best 5 and Brutal 6. Selecting cbComprLevelBest therefore makes
            // SelectedIndex 5, and reordering these lines changes every index.
            cbComprLevel.Items.Add(cbComprLevelNone);
            cbComprLevel.Items.Add(cbComprLevelFastest);
            cbComprLevel.Items.Add(cbComprLevelMedium);
            cbComprLevel.Items.Add(cbComprLevelSlower);
            cbComprLevel.Items.Add(cbComprLevelGood);
            cbComprLevel.Items.Add(cbComprLevelBest);
            cbComprLevel.Items.Add(cbComprLevelBrutal);

            cbTarExternalCompression = new ComboBox();
            // Choosing an external compressor for Tar raises this handler, which sits alongside
            // the Tar warning bar created above.
            cbTarExternalCompression.SelectionChanged += cbTarExternalCompression_SelectionChanged;

            lvEntries = new ListView();
            // The entry list takes dropped items through DragEnter, which runs while a drag is
            // over it, and Drop, which runs on release.
            lvEntries.DragEnter += lvEntries_DragEnter;
            lvEntries.Drop += lvEntries_Drop;
            // The ListView reuses item containers, so pointer handlers are attached as each
            // container is prepared rather than once per item.
            lvEntries.ContainerContentChanging += (sender, args) =>
            {
                // A container in the recycle queue is being put away, so it is skipped. Content
                // whose template root is not a UserControl gets no pointer handlers.
                if (args.InRecycleQueue || args.ItemContainer?.ContentTemplateRoot is not UserControl entryHost)
                    return;
                // Removing before adding keeps each handler attached once. If a container is
                // reused for three items in turn, this runs three times but leaves one
                // subscription per event, because removing a handler that is not attached does
                // nothing.
                entryHost.PointerEntered -= lvEntries_PointerEntered;
                entryHost.PointerExited -= lvEntries_PointerExited;
                entryHost.PointerEntered += lvEntries_PointerEntered;
                entryHost.PointerExited += lvEntries_PointerExited;
            };
            // The total Runs start empty; code that changes the entry list is expected to set
            // their Text.
            txtTotalSize = new Run();
            txtTotalFiles = new Run();
            txtTotalFolders = new Run();

            // Adding files, adding a folder and removing all entries are the toolbar routes into
            // the entry list, next to drag and drop.
            btnComprAddFiles = new AppBarButton();
            btnComprAddFiles.Click += btnComprAddFiles_Click;
            btnComprAddFolder = new AppBarButton();
            btnComprAddFolder.Click += btnComprAddFolder_Click;
            btnComprRemoveAll = new AppBarButton();
            btnComprRemoveAll.Click += btnComprRemoveAll_Click;

            dlgComprArcIcon = new Image();
            dlgComprArcName = new TextBlock();

            // PlaceControls runs only after every field above is assigned, so it can use any of
            // them without meeting a null.
            PlaceControls(rootGrid);

            // Content is set last, so the window shows the grid only after placement has finished,
            // and this assignment is also what later raises the grid's Loaded event.
            Content = rootGrid;
        }
    }
}
