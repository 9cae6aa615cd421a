/*
 * Hosts the tool editor, binding to it and closing on its RequestClose after saving.
 */
using System.Windows;
using PersonalToolBox.ViewModels;

namespace PersonalToolBox.Views;

public partial class ToolEditWindow : Window
{
    public ToolEditWindow(ToolEditViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += Close;
    }
}
