/*
 * Offers every given file except one instance for selection and raises CloseRequested when the
 * user confirms or cancels; the listener then reads SelectedFile, where null means cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Data;

namespace StartTooler.ViewModels;

public partial class CompareFilePickerViewModel : ObservableObject
{
    [ObservableProperty]
    private MediaFile? _selectedFile;

    public CompareFilePickerViewModel(IReadOnlyList<MediaFile> files, MediaFile exclude)
    {
        // Reference comparison drops only that exact instance, so other objects with equal content
        // stay listed.
        AvailableFiles = files.Where(f => !ReferenceEquals(f, exclude)).ToList();
        // Null when no other file exists, which keeps Confirm from closing.
        _selectedFile = AvailableFiles.FirstOrDefault();
    }

    public IReadOnlyList<MediaFile> AvailableFiles { get; }

    public event EventHandler? CloseRequested;

    [RelayCommand]
    private void Confirm()
    {
        if (SelectedFile != null)
            CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    [RelayCommand]
    private void Cancel()
    {
        // Clearing first lets the close handler tell a cancel from a confirm.
        SelectedFile = null;
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }
}
