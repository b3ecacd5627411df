// Generated side of the .xaml (what the XAML compiler would write): fields, InitializeComponent, Connect.
namespace PridaRo.Dialogs
{
    partial class dlgExtraction : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Image dlgExtrArcIcon;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrArcName;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TabView dlgExtractFilesTabView;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.AutoSuggestBox dlgExtractPathBox;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.SplitButton dlgExtrBtnBrowsePath;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout dlgExtrSplitMenu;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip dlgExtrTTipMalformedPath;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip dlgExtrTTipNewFolder;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgExtractToSubfolder;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Documents.Run dlgExtrCreateSubFolderName;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgExtrCreateFolderTree;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgIgnoreMacOsMetadata;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox dlgExtraxtionComboMode;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBoxItem dlgExtrComboSelFiles;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox dlgExtractionFolderCombo;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgExtrTypesPanel;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::CommunityToolkit.WinUI.Controls.TokenizingTextBox dlgExtrTokensBox;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TeachingTip dlgExtrTokenTip;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.GridView dlgExtrTokensList;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox dlgExtractOverWriteMode;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.PasswordBox dlgExtrPasswordBox;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Border brdExtrDeobMessage;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Image dlgExtrDeobMessageIcon;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrDeobMessageText;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgExtrVerifyFile;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox dlgExtrOpenDest;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbExtractionLogginEnabled;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox dlgExtrLogTimeSource;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button dlgExtrStartBtn;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button dlgExtrCancelBtn;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgExtraction.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target))).Loaded += dlgExtraction_Loaded;
                    // Stands in for x:Bind, whose bindings are set up when the content starts loading.
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target))).Loading += (sender, args) => sender.DataContext = this;
                    break;
                case 2:
                    this.dlgExtrArcIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                    break;
                case 3:
                    this.dlgExtrArcName = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    break;
                case 4:
                    this.dlgExtractFilesTabView = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TabView>(target);
                    break;
                case 5:
                    this.dlgExtractPathBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AutoSuggestBox>(target);
                    ((this.dlgExtractPathBox)).TextChanged += AutoSuggestBox_TextChanged;
                    ((this.dlgExtractPathBox)).SuggestionChosen += AutoSuggestBox_SuggestionChosen;
                    break;
                case 6:
                    this.dlgExtrBtnBrowsePath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.SplitButton>(target);
                    ((this.dlgExtrBtnBrowsePath)).Click += dlgExtrBtnBrowsePath_Click;
                    break;
                case 7:
                    this.dlgExtrSplitMenu = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>(target);
                    break;
                case 8:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 9:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 10:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 11:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 12:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 13:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>(target))).Click += MnuItem_Click;
                    break;
                case 14:
                    this.dlgExtrTTipMalformedPath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                    break;
                case 15:
                    this.dlgExtrTTipNewFolder = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                    break;
                case 16:
                    this.dlgExtractToSubfolder = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((this.dlgExtractToSubfolder)).Checked += dlgExtractToSubfolder_Checked;
                    ((this.dlgExtractToSubfolder)).Unchecked += dlgExtractToSubfolder_Unchecked;
                    break;
                case 17:
                    this.dlgExtrCreateSubFolderName = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                    break;
                case 18:
                    this.dlgExtrCreateFolderTree = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    ((this.dlgExtrCreateFolderTree)).Checked += dlgExtrCreateFolderTree_Checked;
                    ((this.dlgExtrCreateFolderTree)).Unchecked += dlgExtrCreateFolderTree_Unchecked;
                    break;
                case 19:
                    this.dlgIgnoreMacOsMetadata = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 20:
                    this.dlgExtraxtionComboMode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    ((this.dlgExtraxtionComboMode)).SelectionChanged += dlgExtraxtionComboMode_SelectionChanged;
                    break;
                case 21:
                    this.dlgExtrComboSelFiles = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBoxItem>(target);
                    break;
                case 22:
                    this.dlgExtractionFolderCombo = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    break;
                case 23:
                    this.dlgExtrTypesPanel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    break;
                case 24:
                    this.dlgExtrTokensBox = global::WinRT.CastExtensions.As<global::CommunityToolkit.WinUI.Controls.TokenizingTextBox>(target);
                    ((this.dlgExtrTokensBox)).TokenItemAdding += TokensExt_TokenItemAdding;
                    ((this.dlgExtrTokensBox)).TokenItemRemoved += TokensExt_TokenItemRemoved;
                    break;
                case 25:
                    this.dlgExtrTokenTip = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>(target);
                    break;
                case 26:
                    this.dlgExtrTokensList = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.GridView>(target);
                    ((this.dlgExtrTokensList)).ItemClick += ExtList_ItemClick;
                    break;
                case 27:
                    this.dlgExtractOverWriteMode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    break;
                case 28:
                    this.dlgExtrPasswordBox = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.PasswordBox>(target);
                    break;
                case 29:
                    this.brdExtrDeobMessage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    break;
                case 30:
                    this.dlgExtrDeobMessageIcon = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                    break;
                case 31:
                    this.dlgExtrDeobMessageText = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    break;
                case 32:
                    this.dlgExtrVerifyFile = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 33:
                    this.dlgExtrOpenDest = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 34:
                    this.cbExtractionLogginEnabled = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 35:
                    this.dlgExtrLogTimeSource = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    break;
                case 36:
                    this.dlgExtrStartBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((this.dlgExtrStartBtn)).Click += dlgExtrStartBtn_Click;
                    break;
                case 37:
                    this.dlgExtrCancelBtn = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((this.dlgExtrCancelBtn)).Click += dlgExtrCancelBtn_Click;
                    break;
            }
            _contentLoaded = true;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
