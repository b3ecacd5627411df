using TALMEVIO.ViewModels;
using TALMEVIO.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using System;

namespace TALMEVIO
{
    public partial class App : Microsoft.UI.Xaml.Application
    {
        /// <summary>
        /// 定义主窗口实例
        /// <br />
        /// Defines the main window instance.
        /// </summary>
        private Microsoft.UI.Xaml.Window _window;

        /// <summary>
        /// 静态属性，存储主窗口的ViewModel，供其他地方访问
        /// <br />
        /// Static property to store the ViewModel of the main window for access elsewhere.
        /// </summary>
        public static MainWindowViewModel SharedViewModel
        {
            // This stays null until OnLaunched assigns it, and any window built earlier would read
            // null.
            get;
            // 第二个private set;为只读属性，不可以在此类外部更改值。
            // The second private set; makes it a read-only property, meaning its value cannot be altered outside of this class.
            private set;
        }

        /// <summary>
        /// Set in the constructor, so it is available before OnLaunched runs.
        /// </summary>
        public static IServiceProvider Services { get; private set; }
        private readonly IHost _host;
        public App()
        {
            InitializeComponent();
            _host = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                // One pre-built Configs instance is registered, so every resolve returns that same
                // object, including the one passed to the view model.
                services.AddSingleton(new Configs());
                // A single icon provider instance is shared by every consumer that resolves it.
                services.AddSingleton<TALMEVIO.Services.IIconProvider, TALMEVIO.Services.WindowsIconProvider>();
            })
            .Build();

            // Static access lets code without constructor injection resolve services. It is only
            // valid once the host is built.
            Services = _host.Services;
            // 注册全局异常处理，防止单个异常导致整个应用程序崩溃
            // Register global exception handling to prevent the entire application from crashing due to a single exception.
            // 因为整个应用并不复杂，没有异步编程带来的复杂逻辑，所以不需要在异常中使用锁废除所有任务，只需要标记异常已处理。
            // Since the application is not complex and does not involve asynchronous programming logic that requires task cancellation,
            // there is no need to use locks to cancel all tasks in the event of an exception. Simply mark the exception as handled.
            this.UnhandledException += (s, e) => e.Handled = true;
        }

        /// <summary>
        /// 当应用程序被启动时触发
        /// <br />
        /// Triggered when the application is launched.
        /// </summary>
        /// <param name="args">加载应用程序参数，可用于首次启动时设置配置<br />Application startup parameters, can be used to configure settings on the first launch.</param>
        protected override async void OnLaunched(LaunchActivatedEventArgs args)
        {
            // 先启动Host
            await _host.StartAsync();

            // 创建一个与主窗口主线程绑定的调度器，即当该调度器发挥功能时，对应执行在主线程上
            // Create a dispatcher bound to the main window's thread, which when it functions, executes on the main thread.
            DispatcherQueue dispatcherQueue = DispatcherQueue.GetForCurrentThread();
            // 从服务容器中获取所需的服务实例
            var configs = Services.GetRequiredService<Configs>();
            // 初始化ViewModel实例，可以把多个WindowView绑定到同一个ViewModel实例上，实现多窗口的同步更新。
            // Initialize the ViewModel instance, allowing multiple WindowView instances to bind to a single ViewModel instance, enabling synchronized updates across windows.
            SharedViewModel = new MainWindowViewModel(Services.GetRequiredService<TALMEVIO.Services.IIconProvider>(),dispatcherQueue,configs);

            // This must follow the SharedViewModel assignment, because MainWindowView reads
            // App.SharedViewModel in a field initializer during construction.
            _window = new MainWindowView();
            _window.Activate();
        }
    }
}
