/*
 * Dialog window that closes itself when its CompareFilePickerViewModel raises CloseRequested,
 * wiring that up whenever its data context changes.
 */
using System;
using Avalonia.Controls;
using StartTooler.ViewModels;

namespace StartTooler.Views;

public partial class CompareFilePickerDialog : Window
{
    public CompareFilePickerDialog()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        // A data context of any other type gets no close handler.
        if (DataContext is CompareFilePickerViewModel vm)
        {
            vm.CloseRequested += (_, _) => Close();
        }
    }
}
