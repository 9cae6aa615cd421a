/*
 * Binds each tool's hotkey text, such as "Ctrl+Shift+T", to a Win32 global hotkey on one window,
 * and starts that tool when the window receives the hotkey message. Initialize must supply the
 * window handle first; until then Register does nothing. RegisterAll releases all current
 * registrations and then registers every tool whose hotkey is not blank. Only successful
 * registrations enter the id-to-tool map, which TryHandleMessage reads when the window procedure
 * forwards WM_HOTKEY.
 */
using System.Runtime.InteropServices;
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.Helpers;

/// <summary>
/// 全局快捷键管理器 - 使用 Win32 RegisterHotKey
/// </summary>
public class HotKeyManager
{
    /// <summary>
    /// Stays zero until Initialize runs, and Register returns early while it is zero.
    /// </summary>
    private nint _hwnd;
    private readonly ILogService _logService;
    private readonly IProcessExecutionService _processService;

    // Win32 常量
    private const int WM_HOTKEY = 0x0312;
    /// <summary>
    /// TryParseHotKey ORs these flags together, so Ctrl+Shift gives 0x0002 | 0x0004 = 0x0006.
    /// </summary>
    private const uint MOD_ALT = 0x0001;
    private const uint MOD_CONTROL = 0x0002;
    private const uint MOD_SHIFT = 0x0004;
    private const uint MOD_WIN = 0x0008;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(nint hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(nint hWnd, int id);

    // 已注册的快捷键ID
    private int _nextId = 1;
    /// <summary>
    /// Holds only ids whose RegisterHotKey call succeeded, so UnregisterAll and TryHandleMessage
    /// see only live registrations.
    /// </summary>
    private readonly Dictionary<int, ToolItem> _hotkeyMap = new();

    /// <summary>
    /// 全局总开关 - 关闭后所有全局快捷键均无效
    /// </summary>
    public bool IsEnabled { get; set; } = true;

    public HotKeyManager(ILogService logService, IProcessExecutionService processService)
    {
        _logService = logService;
        _processService = processService;
    }

    /// <summary>
    /// 初始化 - 需要传入主窗口句柄
    /// </summary>
    public void Initialize(nint hwnd)
    {
        _hwnd = hwnd;
    }

    /// <summary>
    /// 注册所有快捷键
    /// </summary>
    public void RegisterAll(IEnumerable<ToolItem> tools)
    {
        // Clearing first means calling this again with the same list does not stack duplicate
        // registrations.
        UnregisterAll();

        foreach (var tool in tools.Where(t => !string.IsNullOrWhiteSpace(t.HotKey)))
        {
            Register(tool);
        }
    }

    /// <summary>
    /// 注册单个快捷键
    /// </summary>
    public void Register(ToolItem tool)
    {
        if (_hwnd == nint.Zero) return;
        if (string.IsNullOrWhiteSpace(tool.HotKey)) return;

        if (!TryParseHotKey(tool.HotKey, out uint modifiers, out uint vk))
        {
            _logService.Warning($"快捷键格式无效: {tool.HotKey}");
            return;
        }

        // The id is used up even when registration fails, so ids keep rising and are never reused
        // across RegisterAll calls.
        int id = _nextId++;
        if (RegisterHotKey(_hwnd, id, modifiers, vk))
        {
            _hotkeyMap[id] = tool;
            _logService.Info($"已注册快捷键: {tool.HotKey} → {tool.Name}");
        }
        else
        {
            // Read straight after the call, because SetLastError = true makes the marshaller keep
            // the native error code only until the next such call.
            int error = Marshal.GetLastWin32Error();
            _logService.Error($"快捷键注册失败: {tool.HotKey} (错误码: {error}，可能与其他程序冲突)");
        }
    }

    /// <summary>
    /// 注销所有快捷键
    /// </summary>
    private void UnregisterAll()
    {
        foreach (var id in _hotkeyMap.Keys)
        {
            UnregisterHotKey(_hwnd, id);
        }
        _hotkeyMap.Clear();
    }

    /// <summary>
    /// 处理 Windows 消息（在 WndProc 中调用）
    /// </summary>
    public bool TryHandleMessage(int msg, nint wParam, nint lParam)
    {
        if (msg != WM_HOTKEY) return false;
        // Returns true so the message still counts as handled, but no tool is started.
        if (!IsEnabled) return true; // 总开关关闭，拦截但不执行

        // For WM_HOTKEY, wParam carries the id given to RegisterHotKey, which is the key into the
        // map.
        int id = wParam.ToInt32();
        if (_hotkeyMap.TryGetValue(id, out var tool))
        {
            _logService.Info($"通过快捷键启动: {tool.Name}");
            // The task is discarded, so the message handler returns without waiting for the launch
            // to finish.
            _ = _processService.ExecuteAsync(tool);
        }

        return true;
    }

    /// <summary>
    /// 解析 HotKey 字符串为 Win32 修饰键和虚拟键码
    /// 支持格式如 "Ctrl+Shift+T"
    /// </summary>
    public static bool TryParseHotKey(string hotkey, out uint modifiers, out uint vk)
    {
        modifiers = 0;
        vk = 0;

        if (string.IsNullOrWhiteSpace(hotkey)) return false;

        // Parts are trimmed, so "Ctrl + Shift + T" parses the same as "Ctrl+Shift+T".
        var parts = hotkey.Split('+', StringSplitOptions.TrimEntries);
        if (parts.Length < 2) return false; // 至少需要一个修饰键 + 一个键

        // Every part except the last must be a known modifier, so one unknown name such as
        // "Ctrl+Foo+T" rejects the whole string.
        foreach (var part in parts.Take(parts.Length - 1))
        {
            var modifier = part.ToUpperInvariant() switch
            {
                "CTRL" or "CONTROL" => MOD_CONTROL,
                "ALT" => MOD_ALT,
                "SHIFT" => MOD_SHIFT,
                "WIN" or "WINDOWS" => MOD_WIN,
                _ => 0u
            };

            if (modifier == 0) return false;
            modifiers |= modifier;
        }

        if (modifiers == 0) return false;

        // 最后一个部分是主键
        var keyStr = parts.Last();
        // A single character serves as its own code after upper-casing: "t" becomes 'T' = 0x54,
        // which is the Win32 virtual-key code for letters and digits.
        if (keyStr.Length == 1)
        {
            vk = char.ToUpperInvariant(keyStr[0]);
        }
        else if (Enum.TryParse<System.Windows.Input.Key>(keyStr, true, out var key))
        {
            vk = (uint)System.Windows.Input.KeyInterop.VirtualKeyFromKey(key);
        }
        else
        {
            return false;
        }

        return true;
    }

    public void Dispose()
    {
        UnregisterAll();
    }
}
