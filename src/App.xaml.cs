/*
 * Runs the desktop app as a single instance: a second launch broadcasts a registered window
 * message and exits, while the first builds the service container, loads data, shows or hides the
 * main window, then runs auto-run tools. Unhandled exceptions are appended to a crash log under
 * local application data, and UI-thread ones are also shown to the user.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using PersonalToolBox.Helpers;
using PersonalToolBox.Services;
using PersonalToolBox.ViewModels;
using PersonalToolBox.Views;

namespace PersonalToolBox;

/// <summary>
/// 应用程序入口
/// </summary>
public partial class App : Application
{
    private const string AppMutexName = "PersonalToolBox_SingleInstance_8E2F4A1C";
    /// <summary>
    /// Kept in a static field so the mutex stays referenced while the app runs; only the first
    /// instance owns it.
    /// </summary>
    private static Mutex? _mutex;

    [DllImport("user32.dll")]
    private static extern uint RegisterWindowMessage(string lpString);

    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

    private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

    private static readonly string CrashLogPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "PersonalToolBox", "crash.log");

    public static IServiceProvider? Services { get; private set; }

    public App()
    {
        DispatcherUnhandledException += (_, e) =>
        {
            WriteCrashLog($"UI线程异常: {e.Exception}");
            // Marking the exception handled keeps the app running after the dialog instead of
            // terminating.
            e.Handled = true;
            MessageBox.Show($"发生未处理异常:\n{e.Exception.Message}\n\n详情已写入:\n{CrashLogPath}",
                "错误", MessageBoxButton.OK, MessageBoxImage.Error);
        };

        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            WriteCrashLog($"未处理异常: {e.ExceptionObject}");
        };
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        _mutex = new Mutex(true, AppMutexName, out bool createdNew);
        if (!createdNew)
        {
            // Registering the same string returns the same message id in every process, so a
            // listening window can recognise the request.
            uint msg = RegisterWindowMessage("PersonalToolBox_ShowMain");
            PostMessage(HWND_BROADCAST, msg, IntPtr.Zero, IntPtr.Zero);
            Shutdown();
            return;
        }

        try
        {
            base.OnStartup(e);

            var services = new ServiceCollection();
            ConfigureServices(services);
            Services = services.BuildServiceProvider();

            // 初始化数据：先加载数据，再显示 UI
            var dataService = Services.GetRequiredService<IDataService>();
            dataService.Load();

            var mainWindow = Services.GetRequiredService<MainWindow>();
            var mainVm = Services.GetRequiredService<MainViewModel>();

            // 如果是开机自启动，静默启动到托盘
            if (e.Args.Contains("-autostart", StringComparer.OrdinalIgnoreCase))
            {
                mainWindow.Hide();
            }
            else
            {
                mainWindow.Show();
            }

            // Runs after the window is shown or hidden; because OnStartup is async void, failures
            // here are caught by the surrounding try.
            await mainVm.ExecuteAutoRunToolsAsync();
        }
        catch (Exception ex)
        {
            WriteCrashLog($"启动失败: {ex}");
            MessageBox.Show($"启动失败:\n{ex.Message}\n\n详情已写入:\n{CrashLogPath}",
                "启动错误", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }
    }

    private static void ConfigureServices(IServiceCollection services)
    {
        // The main view model and window are singletons, so the instances resolved at startup are
        // the shared ones; edit view models are transient and new on each resolve.
        services.AddSingleton<ILogService, LogService>();
        services.AddSingleton<IDataService, JsonDataService>();
        services.AddSingleton<IProcessExecutionService, ProcessExecutionService>();
        services.AddSingleton<HotKeyManager>();

        services.AddSingleton<MainViewModel>();
        services.AddTransient<ToolEditViewModel>();
        services.AddTransient<CategoryEditViewModel>();
        services.AddTransient<GroupEditViewModel>();

        services.AddSingleton<MainWindow>();
    }

    public static void WriteCrashLog(string message)
    {
        try
        {
            var dir = Path.GetDirectoryName(CrashLogPath);
            if (dir != null) Directory.CreateDirectory(dir);
            // Each entry is timestamped and followed by a blank line; write failures are swallowed
            // so logging never throws from a handler.
            File.AppendAllText(CrashLogPath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}{Environment.NewLine}");
        }
        catch { }
    }
}
