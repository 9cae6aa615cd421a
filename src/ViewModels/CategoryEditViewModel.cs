/*
 * Backs the add-or-edit category window: the constructor copies in the existing name, and Save
 * rejects a blank name, trims it, writes it onto the existing category or a new one that it
 * appends, then lets the base class save and close.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PersonalToolBox.Models;
using PersonalToolBox.Services;

namespace PersonalToolBox.ViewModels;

public partial class CategoryEditViewModel : EditViewModelBase
{
    private readonly Category? _existing;

    [ObservableProperty]
    private string _name;

    public CategoryEditViewModel(IDataService dataService, ILogService logService, Category? existing = null)
        : base(dataService, logService)
    {
        _existing = existing;
        _name = existing?.Name ?? string.Empty;
    }

    [RelayCommand]
    private void Save()
    {
        if (string.IsNullOrWhiteSpace(Name))
        {
            MessageBox.Show("分类名称不能为空", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Editing changes the passed-in object in place, so the config already holds the change
        // without re-adding it.
        var category = _existing ?? new Category();
        category.Name = Name.Trim();
        if (_existing == null)
        {
            _dataService.Config.Categories.Add(category);
        }

        Complete(_existing == null ? $"已添加分类: {category.Name}" : $"已修改分类: {category.Name}");
    }
}
