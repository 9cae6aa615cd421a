/*
 * Hosts the group editor, binding to its view model and closing when Save completes.
 */
using System.Windows;
using PersonalToolBox.ViewModels;

namespace PersonalToolBox.Views;

public partial class GroupEditWindow : Window
{
    public GroupEditWindow(GroupEditViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += Close;
    }
}
