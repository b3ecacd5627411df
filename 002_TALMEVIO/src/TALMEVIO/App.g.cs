// The part of App the XAML compiler would generate (see BUILD.md): InitializeComponent.
using System.CodeDom.Compiler;

namespace TALMEVIO
{
    public partial class App
    {
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///App.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator);
        }
    }
}
