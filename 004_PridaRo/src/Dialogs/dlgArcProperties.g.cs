// Generated side of Dialogs/dlgArcProperties.xaml (what the XAML compiler would emit; see BUILD.md).
using Microsoft.UI.Xaml.Markup;
using WinRT;

namespace PridaRo.Dialogs
{
    partial class dlgArcProperties : IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Image imgArcIcon;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropHeaderFileName;
        private global::Microsoft.UI.Xaml.Controls.TabView dlgArcPropertiesTab;
        private global::Microsoft.UI.Xaml.Controls.TextBox dlgArcPropFileName;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropExt;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropRenBtn;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgSizeTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgSizeTxtValue;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgPathTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgPathTxtValue;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgContentsTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgContentsTxtValue;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgAttrsTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgAttrsTxtValue;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgWriteTimeTxt;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgWriteTxtValue;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropGenericPdfTitle;
        private global::Microsoft.UI.Xaml.Controls.InfoBar dlgArcPropExportInfoBar;
        private global::Microsoft.UI.Xaml.Controls.TabViewItem dlgArcPropGeneralOverviewTabs;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropCompressionRatioHeader;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing rgMinRatio;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtMinRatio;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing rgAvgRatio;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtAvgRatio;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing rgMaxRatio;
        private global::Microsoft.UI.Xaml.Controls.TextBlock txtMaxRatio;
        private global::Microsoft.UI.Xaml.Controls.TabViewItem dlgArcPropTabComment;
        private global::Microsoft.UI.Xaml.Controls.TextBox dlgArcPropCommentTextBox;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropCommentUpdateBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropCommentCopyBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropCommentPasteBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropCommentSaveBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropCommentDeleteBtn;
        private global::Microsoft.UI.Xaml.Controls.TabViewItem dlgArcPropFileTypesTab;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropFileTypesHeader;
        private global::Microsoft.UI.Xaml.Controls.ListView dlgArcPropFileTypesGrid;
        private global::Microsoft.UI.Xaml.Controls.TabViewItem dlgArcPropDetailsTab;
        private global::Microsoft.UI.Xaml.Controls.ListView dlgArcPropIsoDetailsList;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropHashGenBtn;
        private global::Microsoft.UI.Xaml.Controls.Button dlgArcPropHashExportBtn;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing busyHashCalc;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dlgArcPropHashStatus;
        private global::Microsoft.UI.Xaml.Controls.ListView lvHash;
        private global::Microsoft.UI.Xaml.Controls.InfoBar dlgArcPropHashInfoBar;
        private global::Microsoft.UI.Xaml.Controls.ComboBox drvList1;
        private global::Microsoft.UI.Xaml.Controls.ProgressRing busyDsc;
        private global::Microsoft.UI.Xaml.Controls.ToggleSwitch dlgArcPropDscSelType;
        private global::Microsoft.UI.Xaml.Controls.ListView dscExtList;
        private global::Microsoft.UI.Xaml.Controls.Border dscBorderStatus3;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dscOutFileCount;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dscOutSelSize;
        private global::Microsoft.UI.Xaml.Controls.TextBlock dscFreeDiskSpace;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip dlgArcPropHashGenBtnTip;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip RenameArcNotification;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip CommentUpdatedNotification;
        private global::Microsoft.UI.Xaml.Controls.TeachingTip CopiedToClipboardNotification;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgArcProperties.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    this.Opened += ContentDialog_Opened;
                    this.PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    this.Closed += ContentDialog_Closed;
                    break;
                case 3:
                    this.imgArcIcon = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 4:
                    this.dlgArcPropHeaderFileName = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 5:
                    this.dlgArcPropertiesTab = target.As<global::Microsoft.UI.Xaml.Controls.TabView>();
                    break;
                case 6:
                    this.dlgArcPropFileName = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    this.dlgArcPropFileName.TextChanged += dlgArcPropFileName_TextChanged;
                    break;
                case 7:
                    this.dlgArcPropExt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 8:
                    this.dlgArcPropRenBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropRenBtn.Click += dlgArcPropRenBtn_Click;
                    break;
                case 9:
                    this.dlgSizeTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 10:
                    this.dlgSizeTxtValue = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 11:
                    this.dlgPathTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 12:
                    this.dlgPathTxtValue = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    this.dlgPathTxtValue.PointerEntered += dlgPathTxtValue_PointerEntered;
                    this.dlgPathTxtValue.PointerExited += dlgPathTxtValue_PointerExited;
                    this.dlgPathTxtValue.Tapped += dlgPathTxtValue_Tapped;
                    break;
                case 13:
                    this.dlgContentsTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 14:
                    this.dlgContentsTxtValue = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 15:
                    this.dlgAttrsTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 16:
                    this.dlgAttrsTxtValue = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 17:
                    this.dlgWriteTimeTxt = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 18:
                    this.dlgWriteTxtValue = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 19:
                    this.dlgArcPropGenericPdfTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 20:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropGenericExportTxt_Click;
                    break;
                case 21:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropGenericExportPdf_Click;
                    break;
                case 22:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropMainShareInfoAsQrCode_Click;
                    break;
                case 23:
                    this.dlgArcPropExportInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    this.dlgArcPropExportInfoBar.Closed += dlgArcPropExportInfoBar_Closed;
                    break;
                case 24:
                    this.dlgArcPropGeneralOverviewTabs = target.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>();
                    break;
                case 25:
                    this.dlgArcPropCompressionRatioHeader = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 26:
                    this.rgMinRatio = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 27:
                    this.txtMinRatio = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 28:
                    this.rgAvgRatio = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 29:
                    this.txtAvgRatio = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 30:
                    this.rgMaxRatio = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 31:
                    this.txtMaxRatio = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 32:
                    this.dlgArcPropTabComment = target.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>();
                    break;
                case 33:
                    this.dlgArcPropCommentTextBox = target.As<global::Microsoft.UI.Xaml.Controls.TextBox>();
                    this.dlgArcPropCommentTextBox.TextChanged += dlgArcPropCommentTextBox_TextChanged;
                    break;
                case 34:
                    this.dlgArcPropCommentUpdateBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropCommentUpdateBtn.Click += dlgArcPropCommentUpdateBtn_Click;
                    break;
                case 35:
                    this.dlgArcPropCommentCopyBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropCommentCopyBtn.Click += dlgArcPropCommentCopyBtn_Click;
                    break;
                case 36:
                    this.dlgArcPropCommentPasteBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropCommentPasteBtn.Click += dlgArcPropPasteCommentBtn_Click;
                    break;
                case 37:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropCommentLoadBtn_Click;
                    break;
                case 38:
                    this.dlgArcPropCommentSaveBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropCommentSaveBtn.Click += dlgArcPropCommentSaveBtn_Click;
                    break;
                case 39:
                    this.dlgArcPropCommentDeleteBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropCommentDeleteBtn.Click += ClearComment_Click;
                    break;
                case 40:
                    this.dlgArcPropFileTypesTab = target.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>();
                    break;
                case 41:
                    this.dlgArcPropFileTypesHeader = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 42:
                    this.dlgArcPropFileTypesGrid = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    break;
                case 43:
                    this.dlgArcPropDetailsTab = target.As<global::Microsoft.UI.Xaml.Controls.TabViewItem>();
                    break;
                case 44:
                    this.dlgArcPropIsoDetailsList = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    break;
                case 45:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropIsoExportTxt_Click;
                    break;
                case 46:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropIsoExportPdf_Click;
                    break;
                case 47:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropIsoExportQr_Click;
                    break;
                case 48:
                    this.dlgArcPropHashGenBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropHashGenBtn.Click += dlgArcPropHashGenBtn_Click;
                    break;
                case 49:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += HashAlgoItemMenu_Click;
                    break;
                case 50:
                    this.dlgArcPropHashExportBtn = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    this.dlgArcPropHashExportBtn.Click += dlgArcPropHashExportBtn_Click;
                    break;
                case 51:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuHash2Txt_Click;
                    break;
                case 52:
                    target.As<global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem>().Click += mnuHash2Pdf_Click;
                    break;
                case 53:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgHashCalcHelpBtn_Click;
                    break;
                case 54:
                    this.busyHashCalc = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 55:
                    this.dlgArcPropHashStatus = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 56:
                    this.lvHash = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    break;
                case 57:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += btnCopyHash_Click;
                    break;
                case 58:
                    this.dlgArcPropHashInfoBar = target.As<global::Microsoft.UI.Xaml.Controls.InfoBar>();
                    break;
                case 59:
                    this.drvList1 = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    this.drvList1.SelectionChanged += drvList1_SelectionChanged;
                    break;
                case 60:
                    target.As<global::Microsoft.UI.Xaml.Controls.Button>().Click += dlgArcPropDscUpdDrives_Click;
                    break;
                case 61:
                    this.busyDsc = target.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>();
                    break;
                case 62:
                    this.dlgArcPropDscSelType = target.As<global::Microsoft.UI.Xaml.Controls.ToggleSwitch>();
                    this.dlgArcPropDscSelType.Toggled += ToggleSwitch_Toggled;
                    break;
                case 63:
                    this.dscExtList = target.As<global::Microsoft.UI.Xaml.Controls.ListView>();
                    this.dscExtList.SelectionChanged += dscExtList_SelectionChanged;
                    break;
                case 64:
                    this.dscBorderStatus3 = target.As<global::Microsoft.UI.Xaml.Controls.Border>();
                    break;
                case 65:
                    this.dscOutFileCount = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 66:
                    this.dscOutSelSize = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 67:
                    this.dscFreeDiskSpace = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 68:
                    this.dlgArcPropHashGenBtnTip = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    break;
                case 69:
                    this.RenameArcNotification = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    break;
                case 70:
                    this.CommentUpdatedNotification = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
                    break;
                case 71:
                    this.CopiedToClipboardNotification = target.As<global::Microsoft.UI.Xaml.Controls.TeachingTip>();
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
