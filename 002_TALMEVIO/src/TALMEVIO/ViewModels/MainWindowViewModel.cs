using Microsoft.UI.Dispatching;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using TALMEVIO.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace TALMEVIO.ViewModels
{
    [ObservableObject]
    public partial class MainWindowViewModel
    {
        #region ViewModelProperty
        /// <summary>
        /// The generated AppConfigs property raises PropertyChanged, so bound controls follow a
        /// replaced Configs object.
        /// </summary>
        [ObservableProperty]
        private Configs _AppConfigs;
        /// <summary>
        /// 是否“上一级别的文件夹页面”堆栈中有页面数据
        /// true表示有，可以执行“导航到上一层目录的操作”；false表示无，不可执行
        /// </summary>
        /// <value></value>
        [ObservableProperty]
        private bool _CanGoBack = false;
        /// <summary>
        /// 是否“下一级别的文件夹页面”堆栈中有页面数据
        /// true表示有，可以执行“导航到下一层目录的操作”；false表示无，不可执行
        /// </summary>
        /// <value></value>
        [ObservableProperty]
        private bool _CanGoForward = false;

        [ObservableProperty]
        private bool _IsSettingsOpen = false;

        [ObservableProperty]
        private FolderStruct _SelectedFolder;
        #endregion


        #region 命令 Commands
        [RelayCommand]
        private void OpenSettings()
        {
            // 当打开设置视图时，将“IsSettingsOpen”设置为true，通知控件在BreadcrumbBar下方显示设置页面
            IsSettingsOpen = true;

            // 为“可返回按钮”和“可前进按钮”是否启用赋值
            // Assigns values to “Can Go Back Button” and “Can Go Forward Button” to determine if they are enabled.
            CanGoBack = navHistoryOfContents.CanGoBack;
            // These are snapshots of the history state, so the bound buttons show the history only
            // as of the last assignment.
            CanGoForward = navHistoryOfContents.CanGoForward;

        }

        /// <summary>
        /// An async method produces an AsyncRelayCommand, which by default reports it cannot
        /// execute while a refresh is still running.
        /// </summary>
        [RelayCommand]
        /// <summary>
        /// 刷新页面
        /// </summary>
        /// <returns></returns>
        private async Task RefreshPage()
        {
            // With no folder selected, a refresh does nothing.
            if (SelectedFolder != null)
            {
                await SelectedFolder.UpdateChildrens();
            }
        }


        [RelayCommand]
        /// <summary>
        /// 关闭设置页面
        /// </summary>
        private void CloseSettings()
        {
            IsSettingsOpen = false;
        }
        #endregion
        // 构造函数，初始化ViewModel所依赖的服务实例dispatcher和configs
        // Constructor to initialize the service instances, including dispatcher and configs, required by the ViewModel.
        public MainWindowViewModel(Services.IIconProvider iconProvider, DispatcherQueue dispatcher, Configs configs)
        {
            _iconProvider = iconProvider;
            _dispatcher = dispatcher;
            AppConfigs = configs;
        }
    }
}
