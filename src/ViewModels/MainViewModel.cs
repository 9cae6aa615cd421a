/*
 * This view model drives the main window. It copies the persisted configuration from the data
 * service into bindable category and tool collections, then narrows the tools into FilteredTools
 * by the selected category and the search text. Its commands open modal edit dialogs, delete
 * items, run tools, and toggle the theme, auto-start and hot keys. Dialogs and deletions change
 * the shared config objects. After a save, RefreshData rebuilds both collections, restores the
 * selection, reapplies the filter and re-registers hot keys. The constructor loads everything at
 * once, so the config must already be populated when this is resolved.
 */
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using PersonalToolBox.Helpers;
using PersonalToolBox.Models;
using PersonalToolBox.Services;
using PersonalToolBox.Views;

namespace PersonalToolBox.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly ILogService _logService;
    private readonly IDataService _dataService;
    private readonly IProcessExecutionService _processService;
    private readonly IServiceProvider _serviceProvider;
    private readonly HotKeyManager _hotKeyManager;

    public ObservableCollection<Category> Categories { get; } = new();
    public ObservableCollection<ToolItem> Tools { get; } = new();
    /// <summary>
    /// Logs is the log service's own collection, so entries added by any caller show up in the
    /// bound view.
    /// </summary>
    public ObservableCollection<LogEntry> Logs => _logService.Logs;

    [ObservableProperty]
    private Category? _selectedCategory;

    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private ObservableCollection<ToolItem> _filteredTools = new();

    [ObservableProperty]
    private string _currentTheme = "Dark";

    [ObservableProperty]
    private bool _isAutoStart;

    /// <summary>
    /// Starts true; unlike theme and auto-start, LoadData does not read it from the config and
    /// ToggleHotKey does not save it.
    /// </summary>
    [ObservableProperty]
    private bool _isHotKeyEnabled = true;

    public MainViewModel(
        ILogService logService,
        IDataService dataService,
        IProcessExecutionService processService,
        IServiceProvider serviceProvider,
        HotKeyManager hotKeyManager)
    {
        _logService = logService;
        _dataService = dataService;
        _processService = processService;
        _serviceProvider = serviceProvider;
        _hotKeyManager = hotKeyManager;

        LoadData();
    }

    /// <summary>
    /// Both generated change hooks recompute FilteredTools, so typing or picking a category updates
    /// the list at once.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        ApplyFilter();
    }

    partial void OnSelectedCategoryChanged(Category? value)
    {
        ApplyFilter();
    }

    #region Commands

    [RelayCommand]
    private void ClearLogs()
    {
        _logService.Clear();
    }

    [RelayCommand]
    private void ToggleTheme()
    {
        // There are only two outcomes: "Dark" becomes "Light", and any other string, such as an
        // unexpected value loaded from the config, becomes "Dark".
        CurrentTheme = CurrentTheme == "Dark" ? "Light" : "Dark";
        ThemeHelper.ApplyTheme(CurrentTheme);
        // Saved immediately, so LoadData reads this theme back on the next start.
        _dataService.Config.Theme = CurrentTheme;
        _dataService.Save();
        _logService.Info($"已切换到{(CurrentTheme == "Dark" ? "暗黑" : "明亮")}主题");
    }

    [RelayCommand]
    private void ToggleAutoStart()
    {
        IsAutoStart = !IsAutoStart;
        // The flag is flipped first, so the helper and the config both receive the new state.
        AutoStartHelper.SetAutoStart(IsAutoStart);
        _dataService.Config.AutoStart = IsAutoStart;
        _dataService.Save();
        _logService.Info(IsAutoStart ? "已启用开机自启动" : "已关闭开机自启动");
    }

    [RelayCommand]
    private void ToggleHotKey()
    {
        IsHotKeyEnabled = !IsHotKeyEnabled;
        // The pause state is passed to the hot key manager only and is not persisted.
        _hotKeyManager.IsEnabled = IsHotKeyEnabled;
        var status = IsHotKeyEnabled ? "已恢复" : "已暂停";
        _logService.Info($"{status}快捷键功能");
    }

    public void LogServiceMessage(string message)
    {
        _logService.Info(message);
    }

    [RelayCommand]
    private void AddTool()
    {
        var viewModel = _serviceProvider.GetRequiredService<ToolEditViewModel>();
        var window = new ToolEditWindow(viewModel);
        // ShowDialog blocks until the window closes, so Saved is read only after the user has
        // finished.
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private void EditTool(ToolItem? tool)
    {
        if (tool == null) return;

        var dataService = _serviceProvider.GetRequiredService<IDataService>();
        var logService = _serviceProvider.GetRequiredService<ILogService>();
        // Built by hand because the existing tool must be passed in; the services still come from
        // the container.
        var viewModel = new ToolEditViewModel(dataService, logService, tool);
        var window = new ToolEditWindow(viewModel);
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private async Task ExecuteTool(ToolItem? tool)
    {
        if (tool == null) return;
        // The execution is awaited, but its result is not inspected here.
        await _processService.ExecuteAsync(tool);
    }

    [RelayCommand]
    private void AddCategory()
    {
        var viewModel = _serviceProvider.GetRequiredService<CategoryEditViewModel>();
        var window = new CategoryEditWindow(viewModel);
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private void EditCategory(Category? category)
    {
        // An empty Id marks the synthetic "all" entry, which is skipped for edit and delete.
        if (category == null || string.IsNullOrEmpty(category.Id)) return;

        var dataService = _serviceProvider.GetRequiredService<IDataService>();
        var logService = _serviceProvider.GetRequiredService<ILogService>();
        var viewModel = new CategoryEditViewModel(dataService, logService, category);
        var window = new CategoryEditWindow(viewModel);
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private void DeleteCategory(Category? category)
    {
        if (category == null || string.IsNullOrEmpty(category.Id)) return;

        var result = MessageBox.Show(
            $"确定删除分类 \"{category.Name}\" 吗？\n该分类下的所有工具将移入「全部」。",
            "确认删除",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes) return;

        // Move tools in this category to "all" (empty CategoryId)
        var toolsInCategory = _dataService.Config.Tools.Where(t => t.CategoryId == category.Id).ToList();
        foreach (var tool in toolsInCategory)
        {
            // An empty CategoryId matches no real category, so the tool remains visible only under
            // "all", which shows every tool.
            tool.CategoryId = string.Empty;
        }

        // RefreshData binds the config's own category instances, so the object passed in here is
        // one of them.
        _dataService.Config.Categories.Remove(category);
        _dataService.Save();
        _logService.Info($"已删除分类: {category.Name}");
        RefreshData();
    }

    [RelayCommand]
    private void AddGroup()
    {
        var viewModel = _serviceProvider.GetRequiredService<GroupEditViewModel>();
        var window = new GroupEditWindow(viewModel);
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private void EditGroup(ToolItem? tool)
    {
        // Only group items open the group editor; plain tools are ignored.
        if (tool == null || !tool.IsGroup) return;

        var dataService = _serviceProvider.GetRequiredService<IDataService>();
        var logService = _serviceProvider.GetRequiredService<ILogService>();
        var viewModel = new GroupEditViewModel(dataService, logService, tool);
        var window = new GroupEditWindow(viewModel);
        window.ShowDialog();

        if (viewModel.Saved)
        {
            RefreshData();
        }
    }

    [RelayCommand]
    private void DeleteTool(ToolItem? tool)
    {
        if (tool == null) return;

        var type = tool.IsGroup ? "组合" : "工具";
        var result = MessageBox.Show(
            $"确定删除{type} \"{tool.Name}\" 吗？",
            "确认删除",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes) return;

        _dataService.Config.Tools.Remove(tool);
        _dataService.Save();
        _logService.Info($"已删除{type}: {tool.Name}");
        RefreshData();
    }

    #endregion

    public async Task ExecuteAutoRunToolsAsync()
    {
        // This snapshot of tools flagged to auto-run is executed one tool at a time.
        var autoRunTools = _dataService.Config.Tools.Where(t => t.AutoRunOnStart).ToList();
        if (autoRunTools.Count == 0) return;

        _logService.Info($"正在启动 {autoRunTools.Count} 个自启动工具...");
        foreach (var tool in autoRunTools)
        {
            // Each run is followed by a 500 ms pause, including after the last one. With three
            // tools, that adds 1.5 s of waiting.
            await _processService.ExecuteAsync(tool);
            // Add small delay between tool executions
            await Task.Delay(500);
        }
    }

    /// <summary>
    /// Clears and rebuilds both collections from the config, then restores the category by Id. With
    /// no earlier selection, or a deleted category, it falls back to "all".
    /// </summary>
    public void RefreshData()
    {
        // Remember current selection
        var previousCategoryId = SelectedCategory?.Id;

        // Load categories and tools
        Categories.Clear();
        // The synthetic "all" entry always comes first and is never stored in the config.
        Categories.Add(AllCategory);
        foreach (var category in _dataService.Config.Categories)
        {
            Categories.Add(category);
        }

        Tools.Clear();
        foreach (var tool in _dataService.Config.Tools)
        {
            Tools.Add(tool);
        }

        // Try to restore previous selection
        SelectedCategory = Categories.FirstOrDefault(c => c.Id == previousCategoryId) ?? AllCategory;
        // Setting the same category instance again raises no change hook, so the filter is
        // reapplied here explicitly against the reloaded tools.
        ApplyFilter();

        // Re-register hot keys with updated tools
        RegisterAllHotKeys();
    }

    public void RegisterAllHotKeys()
    {
        // Registration uses every tool, not only the filtered ones.
        _hotKeyManager.RegisterAll(Tools);
    }

    /// <summary>
    /// This single shared instance has an empty Id, which ApplyFilter and the edit and delete
    /// guards treat as "all".
    /// </summary>
    private static readonly Category AllCategory = new() { Id = "", Name = "全部" };

    private void LoadData()
    {
        RefreshData();
        SelectedCategory = AllCategory;
        // Setting CurrentTheme only updates the binding, so ThemeHelper is called below to apply
        // the loaded theme.
        CurrentTheme = _dataService.Config.Theme;
        IsAutoStart = _dataService.Config.AutoStart;
        ThemeHelper.ApplyTheme(CurrentTheme);
    }

    private void ApplyFilter()
    {
        var filtered = Tools.AsEnumerable();

        // The category filter applies only to a real category; "all" or no selection keeps every
        // tool.
        if (SelectedCategory != null && !string.IsNullOrEmpty(SelectedCategory.Id))
        {
            filtered = filtered.Where(t => t.CategoryId == SelectedCategory.Id);
        }

        if (!string.IsNullOrWhiteSpace(SearchText))
        {
            // Matches a case-insensitive substring of Name, so "NOTE" matches "Notepad".
            // Whitespace-only search text is ignored.
            filtered = filtered.Where(t => t.Name.Contains(SearchText, StringComparison.OrdinalIgnoreCase));
        }

        FilteredTools = new ObservableCollection<ToolItem>(filtered);
    }
}
