// The part of BreadcrumbSegment the XAML compiler would generate (see BUILD.md): fields, InitializeComponent, Connect.
using System.CodeDom.Compiler;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace TALMEVIO.UserControls
{
    public sealed partial class BreadcrumbSegment : IComponentConnector
    {
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private global::Microsoft.UI.Xaml.Controls.Button chevron;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout subFolders;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///UserControls/BreadcrumbSegment.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.chevron = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    break;
                case 2:
                    this.subFolders = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>();
                    this.subFolders.Opening += SubFolders_Opening;
                    break;
            }
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
