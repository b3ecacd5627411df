// Generated side of Dialogs/dlgTestProgress.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgTestProgress : IComponentConnector
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgTestProgress.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            }
            _contentLoaded = true;
        }

        public IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            return null;
        }
    }
}
