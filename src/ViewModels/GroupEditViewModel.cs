/*
 * Backs the group editor. The constructor offers the categories with a no-category entry first,
 * plus one checkbox per non-group tool, pre-checked from an existing group's ToolIds. Save
 * collects the checked Ids, rejects a blank name or an empty selection, and writes the name,
 * category and members onto the group. A new group is created with IsGroup set and appended to the
 * config's Tools, and the base class then saves and closes.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.ViewModels;

public partial class GroupEditViewModel : EditViewModelBase
{
    private readonly ToolItem? _existing;

    public List<Category> Categories { get; }

    /// <summary>
    /// Every non-group tool, checked when it belongs to the group.
    /// </summary>
    public List<ToolChoice> Choices { get; }

    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private Category? _selectedCategory;

    public GroupEditViewModel(IDataService dataService, ILogService logService, ToolItem? existing = null)
        : base(dataService, logService)
    {
        _existing = existing;
        _name = existing?.Name ?? string.Empty;

        Categories = CategoryChoices();
        // A new group (null CategoryId) or an Id with no matching category falls back to the
        // no-category entry at index 0.
        _selectedCategory = Categories.FirstOrDefault(c => c.Id == existing?.CategoryId) ?? Categories[0];

        Choices = dataService.Config.Tools
            .Where(t => !t.IsGroup)
            .Select(t => new ToolChoice(t) { IsChecked = existing?.ToolIds.Contains(t.Id) == true })
            .ToList();
    }

    [RelayCommand]
    private void Save()
    {
        var memberIds = Choices.Where(c => c.IsChecked).Select(c => c.Tool.Id).ToList();
        if (string.IsNullOrWhiteSpace(Name) || memberIds.Count == 0)
        {
            MessageBox.Show("请填写组合名称并至少勾选一个工具", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        var group = _existing ?? new ToolItem { IsGroup = true };
        group.Name = Name.Trim();
        group.CategoryId = SelectedCategory?.Id ?? string.Empty;
        // Members follow the tools' order in the config, not the order in which they were checked,
        // and this order is the run order.
        group.ToolIds = memberIds;
        if (_existing == null)
        {
            _dataService.Config.Tools.Add(group);
        }

        Complete(_existing == null ? $"已添加组合: {group.Name}" : $"已修改组合: {group.Name}");
    }

    public class ToolChoice(ToolItem tool)
    {
        public ToolItem Tool { get; } = tool;
        public bool IsChecked { get; set; }
    }
}
