using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using PersonalToolBox.Helpers;
using PersonalToolBox.ViewModels;

namespace PersonalToolBox.Views;

public partial class MainWindow : Window
{
    [DllImport("user32.dll")]
    private static extern uint RegisterWindowMessage(string lpString);

    /// <summary>
    /// The id that a second launch broadcasts (see App.OnStartup) for this copy to show itself.
    /// </summary>
    private static readonly int ShowMainMessage = (int)RegisterWindowMessage("PersonalToolBox_ShowMain");

    private readonly MainViewModel _viewModel;
    private readonly HotKeyManager _hotKeyManager;
    private readonly System.Windows.Forms.NotifyIcon _trayIcon;

    public MainWindow(MainViewModel viewModel, HotKeyManager hotKeyManager)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _hotKeyManager = hotKeyManager;
        DataContext = viewModel;

        _trayIcon = new System.Windows.Forms.NotifyIcon
        {
            Icon = System.Drawing.SystemIcons.Application,
            Text = "PersonalToolBox",
            Visible = true
        };
        _trayIcon.DoubleClick += (_, _) => ShowMainWindow();

        // The handle exists from here on, so hotkeys and the second launch also work while the
        // window stays hidden (-autostart). This raises SourceInitialized at once.
        new WindowInteropHelper(this).EnsureHandle();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        var hwnd = new WindowInteropHelper(this).Handle;
        _hotKeyManager.Initialize(hwnd);
        HwndSource.FromHwnd(hwnd).AddHook(WndProc);
        // The view model registered before there was a handle, which HotKeyManager skipped.
        _viewModel.RegisterAllHotKeys();
    }

    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        if (msg == ShowMainMessage)
        {
            ShowMainWindow();
            _viewModel.LogServiceMessage("检测到重复启动，已显示主窗口");
            handled = true;
        }
        else
        {
            handled = _hotKeyManager.TryHandleMessage(msg, wParam, lParam);
        }
        return nint.Zero;
    }

    private void ShowMainWindow()
    {
        Show();
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }
        Activate();
    }

    protected override void OnClosed(EventArgs e)
    {
        _hotKeyManager.Dispose();
        _trayIcon.Dispose();
        base.OnClosed(e);
    }
}
