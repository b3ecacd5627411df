// Generated side of Dialogs/dlgFileAssociations.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgFileAssociations : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Grid DialogLayout;
        private global::Microsoft.UI.Xaml.Controls.InfoBar AssociationError;
        private global::Microsoft.UI.Xaml.Controls.Button AssociateButton;
        private global::Microsoft.UI.Xaml.Controls.Grid ExtensionGrid;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgFileAssociations.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.DialogLayout = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.DialogLayout.Loaded += Dialog_Loaded;
                    this.DialogLayout.KeyDown += Dialog_KeyDown;
                    break;
                case 3:
                    this.AssociationError = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 4:
                    this.AssociateButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.AssociateButton.Click += Associate_Click;
                    break;
                case 5:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += Cancel_Click;
                    break;
                case 6:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += SelectAll_Click;
                    break;
                case 7:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += Clear_Click;
                    break;
                case 8:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += Suggested_Click;
                    break;
                case 9:
                    this.ExtensionGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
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
