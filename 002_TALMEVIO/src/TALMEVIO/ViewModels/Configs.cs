/*
 * Holds settings as observable properties that raise change notifications; App registers one
 * shared instance, and MainWindowViewModel exposes it as AppConfigs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TALMEVIO.Services;
using System.Text.Json;
using RCS = TALMEVIO.Services.RowCountSignal;

namespace TALMEVIO.ViewModels
{
    [ObservableObject]
    public partial class Configs
    { 
        [ObservableProperty]
        private Height _MiddleFilesHeight = new(); 
        [ObservableProperty]
        private bool _IfUsesWin32APIToGetIcon = false; 
        [ObservableProperty]
        private bool _IfLimitIconLoadingConcurrency = true; 
        [ObservableProperty]
        private int _IconParallelLoadingCount = 3;  
  
        /// <summary>
        /// Starts as null, so no home path is set by default.
        /// </summary>
        [ObservableProperty]
        private string? _HomePageFullPath = null; 
    }
}
