using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Foundation.Metadata;
using WinRT;
using WinRT.Interop;

namespace PridaRo.Dialogs
{
    [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IUIElementOverrides")]
    public sealed partial class dlgAskObfuscation : ContentDialog, IComponentConnector
    {
        public bool DoStrictObfuscation { get; set; }
        public bool DoExportDeobFile { get; set; }

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.TextBlock dlgAskDeobMessage;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.CheckBox cbDoStrictObfuscation;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.CheckBox cbDoExportList;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.Image dlgAskDeobIcon;
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private Microsoft.UI.Xaml.Controls.TextBlock dlgAskDeobTitle;

        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        private bool _contentLoaded;
        public dlgAskObfuscation()
        {
            InitializeComponent();
        }

        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void cbDoStrictObfuscation_Checked(object sender, RoutedEventArgs e)
        {
            DoStrictObfuscation = true;
        }

        private void cbDoStrictObfuscation_Unchecked(object sender, RoutedEventArgs e)
        {
            DoStrictObfuscation = false;
        }

        private void cbDoExportList_Checked(object sender, RoutedEventArgs e)
        {
            DoExportDeobFile = true;
        }

        private void cbDoExportList_Unchecked(object sender, RoutedEventArgs e)
        {
            DoExportDeobFile = false;
        }
        /// <summary>
        /// InitializeComponent()
        /// </summary>
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            // Call LoadComponent on ms-appx:///Dialogs/dlgAskObfuscation.xaml
            global::System.Uri resourceLocator = new global::System.Uri("ms-appx:///Dialogs/dlgAskObfuscation.xaml");
            global::Microsoft.UI.Xaml.Application.LoadComponent(this, resourceLocator, global::Microsoft.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
        }

        /// <summary>
        /// Connect()
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="target"></param>
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((global::Microsoft.UI.Xaml.FrameworkElement)target.As<global::Microsoft.UI.Xaml.Controls.ContentDialog>()).Loaded += ContentDialog_Loaded;

                    break;
                case 2:
                    this.dlgAskDeobMessage = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 3:
                    this.cbDoStrictObfuscation = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.cbDoStrictObfuscation).Checked += cbDoStrictObfuscation_Checked;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.cbDoStrictObfuscation).Unchecked += cbDoStrictObfuscation_Unchecked;
                    break;
                case 4:
                    this.cbDoExportList = target.As<global::Microsoft.UI.Xaml.Controls.CheckBox>();
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.cbDoExportList).Checked += cbDoExportList_Checked;
                    ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.cbDoExportList).Unchecked += cbDoExportList_Unchecked;
                    break;
                case 5:
                    this.dlgAskDeobIcon = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                case 6:
                    this.dlgAskDeobTitle = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
            }
            _contentLoaded = true;
        }

        /// <summary>
        /// GetBindingConnector(int connectionId, object target)
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        [GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", " 3.0.0.2609")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
            return returnValue;
        }
    }
}
