using System.CodeDom.Compiler;
using WinRT;

// What the XAML compiler would generate for dlgIsoCreation.xaml (it cannot run here, see BUILD.md): the named
// elements' fields, InitializeComponent loading the .xaml, and Connect wiring each x:ConnectionId.
namespace PridaRo.Dialogs
{
    public sealed partial class dlgIsoCreation : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Button btnProceed;
        private global::Microsoft.UI.Xaml.Controls.Button btnCancel;
        private global::Microsoft.UI.Xaml.Controls.TabView IsoTabs;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbObfuscation;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbStrictObfuscation;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbExportObfuscatedNames;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbMakeBootable;
        private global::Microsoft.UI.Xaml.Controls.StackPanel grdBootOptions;
        private global::Microsoft.UI.Xaml.Controls.Grid grdBiosBootOptions;
        private global::Microsoft.UI.Xaml.Controls.Grid grdEfiBootOptions;
        private global::Microsoft.UI.Xaml.Controls.TextBox tbEfiBootImagePath;
        private global::Microsoft.UI.Xaml.Controls.TextBox tbBootImagePath;
        private global::Microsoft.UI.Xaml.Controls.Button btnPickBootImage;
        private global::Microsoft.UI.Xaml.Controls.NumberBox nbBootLoadSegment;
        private global::Microsoft.UI.Xaml.Controls.NumberBox nbBootLoadSectors;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbUpdateIsolinuxBootTable;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbBootEmulation;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbBootMode;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbUseJoliet;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbIncludeSubfolders;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbIncludeEmptyFolders;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbIncludeHiddenSystem;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbFolderContentsAtRoot;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbIsoPathMode;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbIsoFileSystem;
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem cbIsoFileSystemUdf;
        private global::Microsoft.UI.Xaml.Controls.TextBox tbVolumeLabel;
        private global::Microsoft.UI.Xaml.Controls.ListView lvEntries;
        private global::Microsoft.UI.Xaml.Controls.InfoBar InfoBar1;
        private global::Microsoft.UI.Xaml.Documents.Run txtTotalSize;
        private global::Microsoft.UI.Xaml.Documents.Run txtTotalFiles;
        private global::Microsoft.UI.Xaml.Documents.Run txtTotalFolders;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton btnIsoAddFiles;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton btnIsoAddFolder;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton btnIsoRemoveAll;
        private global::Microsoft.UI.Xaml.Controls.Image isoFileIcon;
        private global::Microsoft.UI.Xaml.Controls.TextBlock isoFileName;
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgIsoCreation.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    target.As<global::Microsoft.UI.Xaml.Controls.Grid>().Loaded += IsoCreationWindow_Loaded;
                    break;
                case 2:
                    this.btnProceed = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += btnProceed_Click;
                    break;
                case 3:
                    this.btnCancel = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += btnCancel_Click;
                    break;
                case 4:
                    this.IsoTabs = target.As<global::Microsoft.UI.Xaml.Controls.TabView>();
                    break;
                case 5:
                    this.cbObfuscation = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 6:
                    this.cbStrictObfuscation = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 7:
                    this.cbExportObfuscatedNames = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 8:
                    this.cbMakeBootable = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>().Checked += cbMakeBootable_Checked;
                    target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>().Unchecked += cbMakeBootable_Unchecked;
                    break;
                case 9:
                    this.grdBootOptions = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 10:
                    this.grdBiosBootOptions = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 11:
                    this.grdEfiBootOptions = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 12:
                    this.tbEfiBootImagePath = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 13:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += btnPickEfiBootImage_Click;
                    break;
                case 14:
                    this.tbBootImagePath = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 15:
                    this.btnPickBootImage = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += btnPickBootImage_Click;
                    break;
                case 16:
                    this.nbBootLoadSegment = target.As<global::Microsoft.UI.Xaml.Controls.NumberBox>();
                    break;
                case 17:
                    this.nbBootLoadSectors = target.As<global::Microsoft.UI.Xaml.Controls.NumberBox>();
                    break;
                case 18:
                    this.cbUpdateIsolinuxBootTable = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 19:
                    this.cbBootEmulation = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>().SelectionChanged += cbBootEmulation_SelectionChanged;
                    break;
                case 20:
                    this.cbBootMode = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>().SelectionChanged += cbBootMode_SelectionChanged;
                    break;
                case 21:
                    this.cbUseJoliet = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 22:
                    this.cbIncludeSubfolders = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 23:
                    this.cbIncludeEmptyFolders = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 24:
                    this.cbIncludeHiddenSystem = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 25:
                    this.cbFolderContentsAtRoot = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 26:
                    this.cbIsoPathMode = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    break;
                case 27:
                    this.cbIsoFileSystem = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>().SelectionChanged += cbIsoFileSystem_SelectionChanged;
                    break;
                case 28:
                    this.cbIsoFileSystemUdf = target.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>();
                    break;
                case 29:
                    this.tbVolumeLabel = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 30:
                    this.lvEntries = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    target.As<global::Microsoft.UI.Xaml.Controls.ListView>().DragEnter += lvEntries_DragEnter;
                    target.As<global::Microsoft.UI.Xaml.Controls.ListView>().Drop += lvEntries_Drop;
                    break;
                case 31:
                    target.As<global::Microsoft.UI.Xaml.Controls.UserControl>().PointerEntered += lvEntries_PointerEntered;
                    target.As<global::Microsoft.UI.Xaml.Controls.UserControl>().PointerExited += lvEntries_PointerExited;
                    break;
                case 32:
                    this.InfoBar1 = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 33:
                    this.txtTotalSize = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 34:
                    this.txtTotalFiles = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 35:
                    this.txtTotalFolders = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 36:
                    this.btnIsoAddFiles = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>().Click += btnIsoAddFiles_Click;
                    break;
                case 37:
                    this.btnIsoAddFolder = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>().Click += btnIsoAddFolder_Click;
                    break;
                case 38:
                    this.btnIsoRemoveAll = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>().Click += btnIsoRemoveAll_Click;
                    break;
                case 39:
                    this.isoFileIcon = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 40:
                    this.isoFileName = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
            }
            _contentLoaded = true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
