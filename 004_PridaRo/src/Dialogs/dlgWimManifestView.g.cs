// Generated side of Dialogs/dlgWimManifestView.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgWimManifestView : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.InfoBar dlgWimInfoBar;
        private global::Microsoft.UI.Xaml.Controls.TextBox txtBox1;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton dlgWimManifestSaveBtn;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem dlgWimManifestSaveMenuXml;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem dlgWimManifestSaveMenuTxt;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem dlgWimManifestSaveMenuJson;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton dlgWimManifestBtnCopy;
        private global::Microsoft.UI.Xaml.Controls.TreeView tv1;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgWimManifestViewTitle;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgWimManifestView.xaml");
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
                    this.dlgWimInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 4:
                    this.txtBox1 = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    break;
                case 5:
                    this.dlgWimManifestSaveBtn = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    break;
                case 6:
                    this.dlgWimManifestSaveMenuXml = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.dlgWimManifestSaveMenuXml.Click += dlgWimManifestSaveMenuXml_Click;
                    break;
                case 7:
                    this.dlgWimManifestSaveMenuTxt = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.dlgWimManifestSaveMenuTxt.Click += dlgWimManifestSaveMenuTxt_Click;
                    break;
                case 8:
                    this.dlgWimManifestSaveMenuJson = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>();
                    this.dlgWimManifestSaveMenuJson.Click += dlgWimManifestSaveMenuJson_Click;
                    break;
                case 9:
                    this.dlgWimManifestBtnCopy = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    this.dlgWimManifestBtnCopy.Click += dlgWimManifestBtnCopy_Click;
                    break;
                case 10:
                    this.tv1 = target.As<global::Microsoft.UI.Xaml.Controls.TreeView>();
                    break;
                case 11:
                    this.dlgWimManifestViewTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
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
