using FontAwesome.Sharp;

namespace PersonalToolBox.Models;

/// <summary>
/// A tool, or with IsGroup a group that runs the tools whose Ids it lists.
/// </summary>
public class ToolItem
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public string Arguments { get; set; } = string.Empty;
    public IconChar Icon { get; set; } = IconChar.Code;
    /// <summary>
    /// Empty: no category, so the tool shows only under "全部".
    /// </summary>
    public string CategoryId { get; set; } = string.Empty;
    /// <summary>
    /// E.g. "Ctrl+Alt+T"; empty: no hotkey.
    /// </summary>
    public string HotKey { get; set; } = string.Empty;
    public bool AutoRunOnStart { get; set; }
    public bool IsGroup { get; set; }
    public List<string> ToolIds { get; set; } = new();
}
