// Generated side of Dialogs/dlgPasteFiles.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgPasteFiles : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.RadioButtons pasteChoices;
        private global::Microsoft.UI.Xaml.Controls.ListView lvPasteList;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgPasteFiles.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    this.SecondaryButtonClick += ContentDialog_SecondaryButtonClick;
                    this.Loaded += ContentDialog_Loaded;
                    break;
                case 3:
                    this.pasteChoices = target.As<global::Microsoft.UI.Xaml.Controls.RadioButtons>();
                    break;
                case 4:
                    this.lvPasteList = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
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
