// The part of TALMEVIOBreadcrumb the XAML compiler would generate (see BUILD.md): fields, InitializeComponent, Connect.
using System.CodeDom.Compiler;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace TALMEVIO.UserControls
{
    public sealed partial class TALMEVIOBreadcrumb : IComponentConnector
    {
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private global::Microsoft.UI.Xaml.Controls.ItemsControl segmentList;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private global::Microsoft.UI.Xaml.Controls.TextBox pathBox;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///UserControls/TALMEVIOBreadcrumb.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.segmentList = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                    break;
                case 2:
                    this.pathBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    this.pathBox.KeyDown += PathBox_KeyDown;
                    this.pathBox.LostFocus += PathBox_LostFocus;
                    break;
                case 3:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += EditButton_Click;
                    break;
            }
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
