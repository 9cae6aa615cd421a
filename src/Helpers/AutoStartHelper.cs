using Microsoft.Win32;

namespace PersonalToolBox.Helpers;

/// <summary>
/// 开机自启动 - 写入当前用户的 Run 注册表项
/// </summary>
public static class AutoStartHelper
{
    private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
    private const string ValueName = "PersonalToolBox";

    public static void SetAutoStart(bool enable)
    {
        using var key = Registry.CurrentUser.CreateSubKey(RunKeyPath);
        if (enable)
        {
            // -autostart makes App.OnStartup start hidden in the tray.
            key.SetValue(ValueName, $"\"{Environment.ProcessPath}\" -autostart");
        }
        else
        {
            key.DeleteValue(ValueName, false);
        }
    }
}
