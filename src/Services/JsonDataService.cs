using System.IO;
using System.Text.Json;
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

/// <summary>
/// Keeps the config in config.json beside the crash log.
/// </summary>
public class JsonDataService : IDataService
{
    private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

    private readonly string _configPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "PersonalToolBox", "config.json");

    public AppConfig Config { get; private set; } = new();

    /// <summary>
    /// A missing file gives a new config; a broken one throws.
    /// </summary>
    public void Load()
    {
        Config = File.Exists(_configPath)
            ? JsonSerializer.Deserialize<AppConfig>(File.ReadAllText(_configPath), Options) ?? new AppConfig()
            : new AppConfig();
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_configPath)!);
        File.WriteAllText(_configPath, JsonSerializer.Serialize(Config, Options));
    }
}
