// Generated side of Dialogs/dlgHistory.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgHistory : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.InfoBar ibNoDate;
        private global::Microsoft.UI.Xaml.Controls.Button btnClose;
        private global::Microsoft.UI.Xaml.Controls.CalendarView cvHistory;
        private global::Microsoft.UI.Xaml.Controls.ListView lvHistory;
        private global::Microsoft.UI.Xaml.Controls.ListViewItem dlgHistoryBlankEntry;
        private global::Microsoft.UI.Xaml.Controls.ListViewItem dlgHistoryBlankDay;
        private global::Microsoft.UI.Xaml.Controls.DatePicker dpGoToDate;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgHistory.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.Opened += ContentDialog_Opened;
                    break;
                case 3:
                    this.ibNoDate = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 4:
                    this.btnClose = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.btnClose.Click += btnClose_Click;
                    break;
                case 5:
                    this.cvHistory = target.As<global::Microsoft.UI.Xaml.Controls.CalendarView>();
                    this.cvHistory.SelectedDatesChanged += cvHistory_SelectedDatesChanged;
                    break;
                case 6:
                    this.lvHistory = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    this.lvHistory.ItemClick += lvHistory_ItemClick;
                    break;
                case 7:
                    this.dlgHistoryBlankEntry = target.As<global::Microsoft.UI.Xaml.Controls.ListViewItem>();
                    break;
                case 8:
                    this.dlgHistoryBlankDay = target.As<global::Microsoft.UI.Xaml.Controls.ListViewItem>();
                    break;
                case 9:
                    this.dpGoToDate = target.As<global::Microsoft.UI.Xaml.Controls.DatePicker>();
                    this.dpGoToDate.DateChanged += DatePicker_DateChanged;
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
