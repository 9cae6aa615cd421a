/*
 * Backs the tool editor. The constructor copies an existing tool's fields into bindable
 * properties, or empty defaults for a new tool, and picks the matching category and icon entries.
 * Save requires a non-blank name and path, trims the text fields and writes every field onto the
 * tool. A new tool is appended to the config's Tools, and the base class then saves and closes the
 * window.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PersonalToolBox.Helpers;
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.ViewModels;

public partial class ToolEditViewModel : EditViewModelBase
{
    private readonly ToolItem? _existing;

    public List<Category> Categories { get; }
    public List<IconProvider.IconOption> Icons => IconProvider.AvailableIcons;

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private string _path;

    [ObservableProperty]
    private string _arguments;

    [ObservableProperty]
    private Category? _selectedCategory;

    [ObservableProperty]
    private IconProvider.IconOption _selectedIcon;

    [ObservableProperty]
    private string _hotKey;

    [ObservableProperty]
    private bool _autoRunOnStart;

    public ToolEditViewModel(IDataService dataService, ILogService logService, ToolItem? existing = null)
        : base(dataService, logService)
    {
        _existing = existing;
        _name = existing?.Name ?? string.Empty;
        _path = existing?.Path ?? string.Empty;
        _arguments = existing?.Arguments ?? string.Empty;
        _hotKey = existing?.HotKey ?? string.Empty;
        _autoRunOnStart = existing?.AutoRunOnStart ?? false;

        Categories = CategoryChoices();
        // A CategoryId that matches no category, such as one from a removed category, shows as the
        // no-category entry.
        _selectedCategory = Categories.FirstOrDefault(c => c.Id == existing?.CategoryId) ?? Categories[0];
        // A new tool, or an icon that is not among the available options, starts on the first
        // option.
        _selectedIcon = Icons.FirstOrDefault(o => o.Icon == existing?.Icon) ?? Icons[0];
    }

    [RelayCommand]
    private void Save()
    {
        if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Path))
        {
            MessageBox.Show("名称和路径不能为空", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var tool = _existing ?? new ToolItem();
        tool.Name = Name.Trim();
        tool.Path = Path.Trim();
        tool.Arguments = Arguments.Trim();
        tool.CategoryId = SelectedCategory?.Id ?? string.Empty;
        tool.Icon = SelectedIcon.Icon;
        // The hotkey text is only trimmed here, not checked.
        tool.HotKey = HotKey.Trim();
        tool.AutoRunOnStart = AutoRunOnStart;
        if (_existing == null)
        {
            _dataService.Config.Tools.Add(tool);
        }

        Complete(_existing == null ? $"已添加工具: {tool.Name}" : $"已修改工具: {tool.Name}");
    }
}
