// The part of MainWindowView the XAML compiler would generate (see BUILD.md): InitializeComponent and Connect.
// The XAML's {x:Bind Parent...} became {Binding ...}, so Parent is the root element's DataContext.
using System.CodeDom.Compiler;
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace TALMEVIO.Views
{
    public sealed partial class MainWindowView : IComponentConnector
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

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Views/MainWindowView.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    target.As<global::Microsoft.UI.Xaml.Controls.Grid>().DataContext = Parent;
                    break;
                case 2:
                    {
                        var titleBar = target.As<global::Microsoft.UI.Xaml.Controls.TitleBar>();
                        titleBar.BackRequested += TitleBar_BackRequested;
                        titleBar.PaneToggleRequested += TitleBar_PaneToggleRequested;
                    }
                    break;
                case 3:
                    {
                        var folderTree = target.As<global::Microsoft.UI.Xaml.Controls.TreeView>();
                        folderTree.Expanding += FolderTree_Expanding;
                        folderTree.ItemInvoked += FolderTree_ItemInvoked;
                    }
                    break;
                case 4:
                    ((global::Microsoft.UI.Xaml.UIElement)target).DoubleTapped += FileTable_DoubleTapped;
                    break;
            }
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2606")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
