/*
 * Contract for loading and saving the application configuration exposed through Config.
 */
using PersonalToolBox.Models;

namespace PersonalToolBox.Services;

public interface IDataService
{
    AppConfig Config { get; }
    void Load();
    void Save();
}
