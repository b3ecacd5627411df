using System.CodeDom.Compiler;
using WinRT;

// What the XAML compiler would generate for dlgUpxOptions.xaml (it cannot run here, see BUILD.md): the named
// elements' fields, InitializeComponent loading the .xaml, and Connect wiring each x:ConnectionId.
namespace PridaRo.Dialogs
{
    public sealed partial class dlgUpxOptions : global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private global::Microsoft.UI.Xaml.Controls.Slider slPreset;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbCompressionLevel;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbBest;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbUltraBrute;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbLzma;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbBrute;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbAllMethods;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbAllFilters;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbCompressIcons;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbCompressExports;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbCompressResources;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbStripRelocs;
        private global::Microsoft.UI.Xaml.Controls.ComboBox cbOverlay;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbForce;
        private global::Microsoft.UI.Xaml.Controls.CheckBox cbBackup;
        private bool _contentLoaded;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgUpxOptions.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>().PrimaryButtonClick += ContentDialog_PrimaryButtonClick;
                    target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>().SecondaryButtonClick += ContentDialog_SecondaryButtonClick;
                    break;
                case 2:
                    this.slPreset = target.As<global::Microsoft.UI.Xaml.Controls.Slider>();
                    target.As<global::Microsoft.UI.Xaml.Controls.Slider>().ValueChanged += slPreset_ValueChanged;
                    break;
                case 3:
                    this.cbCompressionLevel = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    break;
                case 4:
                    this.cbBest = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 5:
                    this.cbUltraBrute = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 6:
                    this.cbLzma = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 7:
                    this.cbBrute = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 8:
                    this.cbAllMethods = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 9:
                    this.cbAllFilters = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 10:
                    this.cbCompressIcons = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    break;
                case 11:
                    this.cbCompressExports = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 12:
                    this.cbCompressResources = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 13:
                    this.cbStripRelocs = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 14:
                    this.cbOverlay = target.As<global::Microsoft.UI.Xaml.Controls.ComboBox>();
                    break;
                case 15:
                    this.cbForce = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
                case 16:
                    this.cbBackup = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    break;
            }
            _contentLoaded = true;
        }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target) => null;
    }
}
