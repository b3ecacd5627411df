// Generated side of EmailThreadWindow.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo
{
    partial class EmailThreadWindow : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.TreeView ThreadTree;
        private global::Microsoft.UI.Xaml.Controls.AppBarButton btnRebuild;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///EmailThreadWindow.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.ThreadTree = target.As<global::Microsoft.UI.Xaml.Controls.TreeView>();
                    this.ThreadTree.DoubleTapped += ThreadTree_DoubleTapped;
                    break;
                case 3:
                    this.btnRebuild = target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>();
                    this.btnRebuild.Click += btnRebuild_Click;
                    break;
                case 4:
                    target.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>().Click += btnClose_Click;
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
