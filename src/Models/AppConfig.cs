namespace PersonalToolBox.Models;

/// <summary>
/// Everything that config.json holds.
/// </summary>
public class AppConfig
{
    public List<Category> Categories { get; set; } = new();
    public List<ToolItem> Tools { get; set; } = new();
    public string Theme { get; set; } = "Dark";
    public bool AutoStart { get; set; }
}
