// Generated side of the .xaml (what the XAML compiler would write): fields, InitializeComponent, Connect.
namespace PridaRo.Dialogs
{
    partial class dlgMultiOpen : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbMoDlgKeepPath;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbMoDlg;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox moCompressionLevel;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ComboBox moOverwriteMode;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.ListView moArchive;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgMultiOpen.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>(target))).PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>(target))).SecondaryButtonClick += ContentDialog_SecondaryButtonClick;
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>(target))).Opened += ContentDialog_Opened;
                    // Stands in for x:Bind, whose bindings are set up when the page starts loading.
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>(target))).Loading += (sender, args) => this.DataContext = this;
                    break;
                case 2:
                    this.cbMoDlgKeepPath = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 3:
                    this.cbMoDlg = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
                case 4:
                    this.moCompressionLevel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    break;
                case 5:
                    this.moOverwriteMode = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ComboBox>(target);
                    break;
                case 6:
                    this.moArchive = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    break;
                case 7:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target))).Checked += ArchiveCheckBox_Changed;
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target))).Unchecked += ArchiveCheckBox_Changed;
                    break;
            }
            _contentLoaded = true;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
