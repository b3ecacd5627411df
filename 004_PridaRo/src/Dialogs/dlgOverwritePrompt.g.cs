// Generated side of the .xaml (what the XAML compiler would write): fields, InitializeComponent, Connect.
namespace PridaRo.Dialogs
{
    partial class dlgOverWritePrompt : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnDlgCancel;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.Button btnDlgAccept;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgOverWritePromptMessage;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Documents.Run dlgOverWriteHeadFile;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbApplyToAll;
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgOverwritePrompt.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>(target))).Opened += ContentDialog_Opened;
                    break;
                case 2:
                    this.btnDlgCancel = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((this.btnDlgCancel)).Click += btnDlgCancel_Click;
                    break;
                case 3:
                    this.btnDlgAccept = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    ((this.btnDlgAccept)).Click += btnDlgAccept_Click;
                    break;
                case 4:
                    this.dlgOverWritePromptMessage = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    break;
                case 5:
                    this.dlgOverWriteHeadFile = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                    break;
                case 6:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioButton>(target))).Checked += RadioButton_Checked;
                    break;
                case 7:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioButton>(target))).Checked += RadioButton_Checked;
                    break;
                case 8:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioButton>(target))).Checked += RadioButton_Checked;
                    break;
                case 9:
                    ((global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.RadioButton>(target))).Checked += RadioButton_Checked;
                    break;
                case 10:
                    this.cbApplyToAll = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                    break;
            }
            _contentLoaded = true;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
