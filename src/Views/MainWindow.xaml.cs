using System.Windows;
using PersonalToolBox.Helpers;
using PersonalToolBox.ViewModels;

namespace PersonalToolBox.Views;

public partial class MainWindow : Window
{
    private readonly MainViewModel _viewModel;
    private readonly HotKeyManager _hotKeyManager;

    public MainWindow(MainViewModel viewModel, HotKeyManager hotKeyManager)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _hotKeyManager = hotKeyManager;
        DataContext = viewModel;
    }
}
