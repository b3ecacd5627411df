// Generated side of Dialogs/dlgArchiveComparison.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgArchiveComparison : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Grid ComparisonRoot;
        private global::Microsoft.UI.Xaml.Controls.TextBlock SummaryText;
        private global::Microsoft.UI.Xaml.Controls.InfoBar AttributeWarningBar;
        private global::Microsoft.UI.Xaml.Controls.InfoBar ExportInfoBar;
        private global::Microsoft.UI.Xaml.Controls.Button SaveComparisonButton;
        private global::Microsoft.UI.Xaml.Controls.ScrollViewer ComparisonViewport;
        private global::Microsoft.UI.Xaml.Controls.Grid ComparisonHeaderGrid;
        private global::Microsoft.UI.Xaml.Controls.ListView ResultsList;
        private global::Microsoft.UI.Xaml.Controls.ToggleSwitch CrcOnlySwitch;
        private global::Microsoft.UI.Xaml.Controls.DropDownButton ComparisonFilterButton;
        private global::Microsoft.UI.Xaml.Controls.MenuFlyout ComparisonFilterMenu;
        private global::Microsoft.UI.Xaml.Controls.Border LegendBorder;
        private global::Microsoft.UI.Xaml.Controls.Grid LegendGrid;
        private global::Microsoft.UI.Xaml.Controls.ColumnDefinition LegendSecondColumn;
        private global::Microsoft.UI.Xaml.Controls.ItemsControl LegendList;
        private global::Microsoft.UI.Xaml.Controls.ItemsControl LegendListSecond;
        private global::Microsoft.UI.Xaml.Documents.Run HeaderPrefix;
        private global::Microsoft.UI.Xaml.Documents.Run HeaderSubject;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgArchiveComparison.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.ComparisonRoot = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 3:
                    this.SummaryText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 4:
                    this.AttributeWarningBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 5:
                    this.ExportInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 6:
                    this.SaveComparisonButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    break;
                case 7:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += CloseButton_Click;
                    break;
                case 8:
                    this.ComparisonViewport = target.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>();
                    break;
                case 9:
                    this.ComparisonHeaderGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    this.ComparisonHeaderGrid.PointerMoved += ComparisonHeaderGrid_PointerMoved;
                    this.ComparisonHeaderGrid.PointerReleased += ComparisonHeaderGrid_PointerReleased;
                    this.ComparisonHeaderGrid.PointerCaptureLost += ComparisonHeaderGrid_PointerCaptureLost;
                    break;
                case 10:
                    this.ResultsList = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    break;
                case 11:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += CompareHashButton_Click;
                    break;
                case 12:
                    this.CrcOnlySwitch = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                    this.CrcOnlySwitch.Toggled += CrcOnlySwitch_Toggled;
                    break;
                case 13:
                    this.ComparisonFilterButton = target.As<global::Microsoft.UI.Xaml.Controls.DropDownButton>();
                    break;
                case 14:
                    this.ComparisonFilterMenu = target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyout>();
                    break;
                case 15:
                    target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>().Click += ComparisonFilter_Click;
                    break;
                case 16:
                    target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>().Click += ComparisonFilter_Click;
                    break;
                case 17:
                    target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>().Click += ComparisonFilter_Click;
                    break;
                case 18:
                    target.As<global::Microsoft.UI.Xaml.Controls.ToggleMenuFlyoutItem>().Click += ComparisonFilter_Click;
                    break;
                case 19:
                    this.LegendBorder = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    break;
                case 20:
                    this.LegendGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 21:
                    this.LegendSecondColumn = target.As<global::Microsoft.UI.Xaml.Controls.ColumnDefinition>();
                    break;
                case 22:
                    this.LegendList = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                    break;
                case 23:
                    this.LegendListSecond = target.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>();
                    break;
                case 24:
                    this.HeaderPrefix = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 25:
                    this.HeaderSubject = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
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
