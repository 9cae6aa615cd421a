/*
 * Hosts the category editor and closes itself when its view model finishes a successful save.
 */
using System.Windows;
using PersonalToolBox.ViewModels;

namespace PersonalToolBox.Views;

public partial class CategoryEditWindow : Window
{
    public CategoryEditWindow(CategoryEditViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.RequestClose += Close;
    }
}
