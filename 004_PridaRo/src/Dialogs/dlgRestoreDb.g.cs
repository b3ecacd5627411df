// Generated side of Dialogs/dlgRestoreDb.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgRestoreDb : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Image dlgRestoreDbIcon;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgRestoreDbTitle;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgRestoreDbBody;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgRestoreDb.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.Loaded += ContentDialog_Loaded;
                    break;
                case 3:
                    this.dlgRestoreDbIcon = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 4:
                    this.dlgRestoreDbTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 5:
                    this.dlgRestoreDbBody = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
            }
            _contentLoaded = true;
        }

        public IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            return null;
        }
    }
}
