// Generated side of Dialogs/dlgFindInArchive.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgFindInArchive : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.ScrollViewer CriteriaScrollViewer;
        private global::Microsoft.UI.Xaml.Controls.Grid CriteriaGrid;
        private global::Microsoft.UI.Xaml.Controls.ComboBox SearchScopeBox;
        private global::Microsoft.UI.Xaml.Controls.ComboBox EntryTypeBox;
        private global::Microsoft.UI.Xaml.Controls.CheckBox CaseSensitiveBox;
        private global::Microsoft.UI.Xaml.Controls.CheckBox IncludePathBox;
        private global::Microsoft.UI.Xaml.Controls.CheckBox UseRegexBox;
        private global::Microsoft.UI.Xaml.Controls.ComboBox SizeUnitBox;
        private global::Microsoft.UI.Xaml.Controls.CalendarDatePicker ModifiedBeforePicker;
        private global::Microsoft.UI.Xaml.Controls.Button ClearModifiedBeforeButton;
        private global::Microsoft.UI.Xaml.Controls.CalendarDatePicker ModifiedAfterPicker;
        private global::Microsoft.UI.Xaml.Controls.Button ClearModifiedAfterButton;
        private global::Microsoft.UI.Xaml.Controls.NumberBox MinSizeBox;
        private global::Microsoft.UI.Xaml.Controls.NumberBox MaxSizeBox;
        private global::Microsoft.UI.Xaml.Controls.TextBox PatternBox;
        private global::Microsoft.UI.Xaml.Controls.Button StartSearchButton;
        private global::Microsoft.UI.Xaml.Controls.TextBlock ResultsHeaderText;
        private global::Microsoft.UI.Xaml.Controls.ListView ResultsList;
        private global::Microsoft.UI.Xaml.Controls.TextBlock ResultsPlaceholderText;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgFindInArchive.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    target.As<global::Microsoft.UI.Xaml.Controls.Grid>().KeyDown += RootGrid_KeyDown;
                    break;
                case 3:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += CloseButton_Click;
                    break;
                case 4:
                    this.CriteriaScrollViewer = target.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>();
                    this.CriteriaScrollViewer.PointerEntered += CriteriaScrollViewer_PointerActivity;
                    this.CriteriaScrollViewer.PointerMoved += CriteriaScrollViewer_PointerActivity;
                    this.CriteriaScrollViewer.PointerWheelChanged += CriteriaScrollViewer_PointerActivity;
                    break;
                case 5:
                    this.CriteriaGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 6:
                    this.SearchScopeBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.SearchScopeBox.SelectionChanged += SearchCriteria_Changed;
                    break;
                case 7:
                    this.EntryTypeBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.EntryTypeBox.SelectionChanged += SearchCriteria_Changed;
                    break;
                case 8:
                    this.CaseSensitiveBox = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    this.CaseSensitiveBox.Checked += SearchCriteria_Changed;
                    this.CaseSensitiveBox.Unchecked += SearchCriteria_Changed;
                    break;
                case 9:
                    this.IncludePathBox = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    this.IncludePathBox.Checked += SearchCriteria_Changed;
                    this.IncludePathBox.Unchecked += SearchCriteria_Changed;
                    break;
                case 10:
                    this.UseRegexBox = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    this.UseRegexBox.Checked += SearchCriteria_Changed;
                    this.UseRegexBox.Unchecked += SearchCriteria_Changed;
                    break;
                case 11:
                    this.SizeUnitBox = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.SizeUnitBox.SelectionChanged += SearchCriteria_Changed;
                    break;
                case 12:
                    this.ModifiedBeforePicker = target.As<global::Microsoft.UI.Xaml.Controls.CalendarDatePicker>();
                    this.ModifiedBeforePicker.DateChanged += SearchCriteria_Changed;
                    break;
                case 13:
                    this.ClearModifiedBeforeButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.ClearModifiedBeforeButton.Click += ClearModifiedBeforeButton_Click;
                    break;
                case 14:
                    this.ModifiedAfterPicker = target.As<global::Microsoft.UI.Xaml.Controls.CalendarDatePicker>();
                    this.ModifiedAfterPicker.DateChanged += SearchCriteria_Changed;
                    break;
                case 15:
                    this.ClearModifiedAfterButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.ClearModifiedAfterButton.Click += ClearModifiedAfterButton_Click;
                    break;
                case 16:
                    this.MinSizeBox = target.As<global::Microsoft.UI.Xaml.Controls.NumberBox>();
                    this.MinSizeBox.ValueChanged += SearchCriteria_Changed;
                    break;
                case 17:
                    this.MaxSizeBox = target.As<global::Microsoft.UI.Xaml.Controls.NumberBox>();
                    this.MaxSizeBox.ValueChanged += SearchCriteria_Changed;
                    break;
                case 18:
                    this.PatternBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    this.PatternBox.TextChanged += SearchCriteria_Changed;
                    break;
                case 19:
                    this.StartSearchButton = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.StartSearchButton.Click += StartSearchButton_Click;
                    break;
                case 20:
                    this.ResultsHeaderText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 21:
                    this.ResultsList = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    this.ResultsList.DoubleTapped += ResultsList_DoubleTapped;
                    break;
                case 22:
                    this.ResultsPlaceholderText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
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
