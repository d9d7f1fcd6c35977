/*
 * An Avalonia window that closes itself whenever its view model raises CloseRequested, subscribing
 * each time the DataContext becomes that view model.
 */
using Avalonia.Controls;
using StartTooler.ViewModels;
using System;

namespace StartTooler.Views;

public partial class OrganizeDialog : Window
{
    public OrganizeDialog()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // A null DataContext or any other type adds no close handler.
        if (DataContext is OrganizeDialogViewModel vm)
        {
            vm.CloseRequested += (_, _) => Close();
        }
    }
}
