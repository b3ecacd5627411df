using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public sealed partial class dlgUpxOptions : ContentDialog
{
    public bool DoContinue { get; private set; }

    public UpxOptions Options { get; private set; } = UpxOptions.CreateOptimalPreset();

    private bool isApplyingPreset;

    public dlgUpxOptions()
    {
        this.InitializeComponent();

        // The controls are filled while the slider is still at its default; setting Value to 1
        // afterwards re-applies the optimal preset through ValueChanged.
        ApplyOptionsToAdvanced(Options);
        slPreset.Value = 1;
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        Options = ReadAdvancedOptions();
        DoContinue = true;
    }

    private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        DoContinue = false;
    }

    private void slPreset_ValueChanged(object sender, Microsoft.UI.Xaml.Controls.Primitives.RangeBaseValueChangedEventArgs e)
    {
        // Guards against re-entry while controls are being filled from a preset.
        if (isApplyingPreset)
            return;

        // Any slider value other than 0 or 2 falls back to the optimal preset.
        UpxOptions preset = (int)e.NewValue switch
        {
            0 => UpxOptions.CreateMinimalPreset(),
            2 => UpxOptions.CreateMaximumPreset(),
            _ => UpxOptions.CreateOptimalPreset()
        };

        ApplyOptionsToAdvanced(preset);
    }

    private void ApplyOptionsToAdvanced(UpxOptions options)
    {
        isApplyingPreset = true;

        // Index is level minus one, so a level of 0 shows as 1 and 12 shows as 9.
        cbCompressionLevel.SelectedIndex = Math.Clamp(options.CompressionLevel, 1, 9) - 1;
        cbBest.IsChecked = options.UseBest;
        cbUltraBrute.IsChecked = options.UseUltraBrute;
        cbLzma.IsChecked = options.UseLzma;
        cbBrute.IsChecked = options.UseBrute;
        cbAllMethods.IsChecked = options.UseAllMethods;
        cbAllFilters.IsChecked = options.UseAllFilters;
        // The icons value is used directly as an index, so only 0 to 3 select an item.
        cbCompressIcons.SelectedIndex = options.CompressIcons;
        cbCompressExports.IsChecked = options.CompressExports;
        cbCompressResources.IsChecked = options.CompressResources;
        cbStripRelocs.IsChecked = options.StripRelocations;
        // Any unknown overlay mode shows as "copy".
        cbOverlay.SelectedIndex = options.OverlayMode switch
        {
            "strip" => 1,
            "skip" => 2,
            _ => 0
        };
        cbForce.IsChecked = options.Force;
        cbBackup.IsChecked = options.Backup;

        isApplyingPreset = false;
    }

    private UpxOptions ReadAdvancedOptions()
    {
        // Preset records the slider position only; every other field comes from the controls, so
        // hand edits made after picking a preset are kept.
        var preset = (int)slPreset.Value switch
        {
            0 => UpxPreset.Minimal,
            2 => UpxPreset.Maximum,
            _ => UpxPreset.Optimal
        };

        // An empty level combo gives -1 + 1 = 0, and an unchecked or indeterminate box reads as
        // false.
        return new UpxOptions
        {
            Preset = preset,
            CompressionLevel = cbCompressionLevel.SelectedIndex + 1,
            UseBest = cbBest.IsChecked ?? false,
            UseUltraBrute = cbUltraBrute.IsChecked ?? false,
            UseLzma = cbLzma.IsChecked ?? false,
            UseBrute = cbBrute.IsChecked ?? false,
            UseAllMethods = cbAllMethods.IsChecked ?? false,
            UseAllFilters = cbAllFilters.IsChecked ?? false,
            CompressIcons = cbCompressIcons.SelectedIndex,
            CompressExports = cbCompressExports.IsChecked ?? false,
            CompressResources = cbCompressResources.IsChecked ?? false,
            StripRelocations = cbStripRelocs.IsChecked ?? false,
            OverlayMode = cbOverlay.SelectedIndex switch
            {
                1 => "strip",
                2 => "skip",
                _ => "copy"
            },
            Force = cbForce.IsChecked ?? false,
            Backup = cbBackup.IsChecked ?? false
        };
    }
}
