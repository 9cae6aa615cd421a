using CommunityToolkit.Mvvm.ComponentModel;
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.ViewModels;

/// <summary>
/// What the tool, category and group editors share: Saved, which MainViewModel reads, and the
/// request that closes their window.
/// </summary>
public abstract class EditViewModelBase : ObservableObject
{
    protected readonly IDataService _dataService;
    protected readonly ILogService _logService;

    /// <summary>
    /// The window closes itself on this event.
    /// </summary>
    public event Action? RequestClose;

    public bool Saved { get; private set; }

    protected EditViewModelBase(IDataService dataService, ILogService logService)
    {
        _dataService = dataService;
        _logService = logService;
    }

    /// <summary>
    /// The config's categories after an empty-Id entry that takes an item out of every category.
    /// </summary>
    protected List<Category> CategoryChoices()
    {
        var choices = new List<Category> { new() { Id = "", Name = "无分类" } };
        choices.AddRange(_dataService.Config.Categories);
        return choices;
    }

    /// <summary>
    /// Writes the config, logs what was saved and closes the window.
    /// </summary>
    protected void Complete(string message)
    {
        _dataService.Save();
        _logService.Info(message);
        Saved = true;
        RequestClose?.Invoke();
    }
}
