/*
 * Part of a content dialog, holding two nested data shapes: string key-value pairs, and a private
 * record of minimum, average and maximum values with their labels and a header.
 */
namespace PridaRo.Dialogs;

using Microsoft.UI.Xaml;

using Microsoft.UI.Xaml.Controls;
using static System.Net.Mime.MediaTypeNames;
using static PridaRo.MainWindow;


public partial class dlgArcProperties : ContentDialog
    {
    public sealed class IsoDetail
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    private sealed partial record CompressionRatioPdfData(
        double Minimum,
        double Average,
        double Maximum,
        string MinimumLabel,
        string AverageLabel,
        string MaximumLabel,
        string Header
    );
    }
