using System.CodeDom.Compiler;
using WinRT;

// What the XAML compiler would generate for dlgComprProgress.xaml (it cannot run here, see BUILD.md): the named
// elements' fields, InitializeComponent loading the .xaml, and Connect wiring each x:ConnectionId.
namespace PridaRo.Dialogs
{
    public sealed partial class dlgComprProgress : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgExtrProgPanelProgress;
        private global::Microsoft.UI.Xaml.Documents.Run dlgExtrProgHeadPart1;
        private global::Microsoft.UI.Xaml.Documents.Run dlgExtrProgHeadPart2;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgProgrStatus;
        private global::Microsoft.UI.Xaml.Controls.ToolTip dlgProgrStatusTip;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgProgrEntry;
        private global::Microsoft.UI.Xaml.Controls.Grid DlgProgrSingleFileGrid;
        private global::Microsoft.UI.Xaml.Controls.ProgressBar DlgProgrSingleFile;
        private global::Microsoft.UI.Xaml.Controls.TextBlock DlgProgrSingleFileData;
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgExtrProgDoneCheckEntriesPanel;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrProgDoneCheckedEntries;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrProgDoneEntries;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrProgTotalEntries;
        private global::Microsoft.UI.Xaml.Controls.TextBlock ProgTimer;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing dlgProgressRing;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgProgrTotPercentage;
        private global::ElmeNex.BetterProgressBar.BetterProgressBar bbProgress;
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgExtrProgLogMessagePanel;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgExtrProLogMessage;
        private global::Microsoft.UI.Xaml.Controls.StackPanel dlgComprCancelConfirmPanel;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgComprCancelConfirmText;
        private global::Microsoft.UI.Xaml.Controls.Button dlgComprCancelNoBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgComprCancelYesBtn;
        private global::Microsoft.UI.Xaml.Controls.Grid dlgProgressButtons;
        private global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton progBtnPause;
        private global::Microsoft.UI.Xaml.Controls.Button progBtnCancel;
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgComprProgress.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>().Opened += ContentDialog_Opened;
                    target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>().Closed += ContentDialog_Closed;
                    break;
                case 2:
                    this.dlgExtrProgPanelProgress = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 3:
                    this.dlgExtrProgHeadPart1 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 4:
                    this.dlgExtrProgHeadPart2 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 5:
                    this.dlgProgrStatus = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 6:
                    this.dlgProgrStatusTip = target.As<global::Microsoft.UI.Xaml.Controls.ToolTip>();
                    break;
                case 7:
                    this.dlgProgrEntry = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 8:
                    this.DlgProgrSingleFileGrid = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 9:
                    this.DlgProgrSingleFile = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                    break;
                case 10:
                    this.DlgProgrSingleFileData = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 11:
                    this.dlgExtrProgDoneCheckEntriesPanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 12:
                    this.dlgExtrProgDoneCheckedEntries = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 13:
                    this.dlgExtrProgDoneEntries = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 14:
                    this.dlgExtrProgTotalEntries = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 15:
                    this.ProgTimer = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 16:
                    this.dlgProgressRing = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 17:
                    this.dlgProgrTotPercentage = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 18:
                    this.bbProgress = target.As<global::ElmeNex.BetterProgressBar.BetterProgressBar>();
                    break;
                case 19:
                    this.dlgExtrProgLogMessagePanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 20:
                    this.dlgExtrProLogMessage = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 21:
                    this.dlgComprCancelConfirmPanel = target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>();
                    break;
                case 22:
                    this.dlgComprCancelConfirmText = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 23:
                    this.dlgComprCancelNoBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgComprCancelNoBtn_Click;
                    break;
                case 24:
                    this.dlgComprCancelYesBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgComprCancelYesBtn_Click;
                    break;
                case 25:
                    this.dlgProgressButtons = target.As<global::Microsoft.UI.Xaml.Controls.Grid>();
                    break;
                case 26:
                    this.progBtnPause = target.As<global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton>().Checked += progBtnPause_Checked;
                    target.As<global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton>().Unchecked += progBtnPause_Unchecked;
                    break;
                case 27:
                    this.progBtnCancel = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += progBtnCancel_Click;
                    break;
            }
            _contentLoaded = true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
