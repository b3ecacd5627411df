using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System.Collections.ObjectModel;
using CommunityToolkit.WinUI.Controls;
using TALMEVIO.ViewModels;
using Microsoft.UI.Xaml.Data;
using System.Runtime.CompilerServices;
using U = TALMEVIO.Services.Utils;
using RCS = TALMEVIO.Services.RowCountSignal;
using TALMEVIO.Services;
using System.Text.Json;

namespace TALMEVIO.Views
{
    /// <summary>
    /// The main window of TALMEVIO (LargeRemoteScreen), the file manager for Windows, developed using the Windows App SDK.
    /// <br />
    /// 此类是LRS(LargeRemoteScreen)这款Windows使用的文件管理器的主窗口，它是采用Windows App SDK进行开发的。
    /// </summary>
    public sealed partial class MainWindowView : Window
    {
        #region 视图模型
        /// 在弹出窗口中使用，存储所有详细信息弹窗列表
        /// Used in the pop-up window; stores the list of all detailed information pop-ups.
        public ObservableCollection<ImageFile> PopUpImageList { get; } = [];

        /// <summary>
        /// 保存了在Mainwindow视图中文件夹页面导航历史记录，即通过文件夹层级导航的方式打开这个文件夹中文件列表的历史记录。
        /// <br />
        /// Stores the folder page navigation history in the MainWindow view, i.e., the history of opening the file list in this folder through folder hierarchy navigation.
        /// </summary>
        private NavHistory<FolderStruct> navHistoryOfContents => Parent.navHistoryOfContents;
        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so this reads the shared view model
        /// at construction. Every window gets the same instance.
        /// </summary>
        private MainWindowViewModel Parent = App.SharedViewModel;
        public MainWindowView()
        {
            // Parent is already set here, so XAML bindings that reach it see the shared view
            // model.
            InitializeComponent();


        }
    }
}
