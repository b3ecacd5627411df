using CommunityToolkit.Mvvm.ComponentModel;

namespace TALMEVIO.ViewModels
{
    /// <summary>
    /// The height of the middle (file list) pane, kept in <see cref="Configs"/>. NaN: the pane takes
    /// the room left.
    /// </summary>
    public partial class Height : ObservableObject
    {
        [ObservableProperty]
        private double _Value = double.NaN;
    }
}
