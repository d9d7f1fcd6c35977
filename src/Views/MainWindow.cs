/*
 * Builds the window through PopulateLayout, hooks drag-and-drop on the whole window, and opens the
 * gallery's batch tag requests as a modal dialog. Dragging files over shows an overlay with their
 * count. Dropping hides it, imports the local paths into the gallery, and reports the count in the
 * status bar. MainWindowBuilders holds factory methods that ignore their IServiceProvider and
 * return converters, page views and item templates.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using StartTooler.ViewModels;

namespace StartTooler.Views;

public partial class MainWindow
{
    public MainWindow()
    {
        // Must run first: the DataContext read below is expected to be set by it.
        PopulateLayout(null!, this);
        AddHandler(DragDrop.DragEnterEvent, OnDragEnter);
        AddHandler(DragDrop.DragLeaveEvent, (_, _) => SetOverlay(null));
        AddHandler(DragDrop.DropEvent, OnDrop);
        var viewModel = (MainWindowViewModel)DataContext!;
        viewModel.Gallery.EditTagsRequested += vm =>
        {
            var dialog = new EditTagsBatchDialog(vm);
            vm.CloseRequested += (_, _) => dialog.Close();
            dialog.ShowDialog(this);
        };
    }

    private void OnTitleBarPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Only the left button starts a window drag.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            BeginMoveDrag(e);
    }

    /// <summary>Shows the overlay with the count of dragged files; null hides it.</summary>
    private void SetOverlay(int? count)
    {
        this.FindControl<Border>("DragDropOverlay")!.IsVisible = count != null;
        this.FindControl<TextBlock>("DragDropFileCount")!.Text = count == null ? "" : $"{count} 个文件";
    }

    private void OnDragEnter(object? sender, DragEventArgs e)
    {
        var files = e.Data.GetFiles()?.ToList();
        // Copy is allowed only when at least one file is dragged. Otherwise the overlay still
        // shows, with a count of 0.
        e.DragEffects = files is { Count: > 0 } ? DragDropEffects.Copy : DragDropEffects.None;
        SetOverlay(files?.Count ?? 0);
    }

    private async void OnDrop(object? sender, DragEventArgs e)
    {
        SetOverlay(null);
        var viewModel = (MainWindowViewModel)DataContext!;
        // Items with no local path give null, which OfType drops.
        var paths = e.Data.GetFiles()?.Select(f => f.TryGetLocalPath()).OfType<string>().ToList() ?? new();
        // Without a project, nothing is imported and only a hint is shown.
        if (!viewModel.Gallery.HasProject)
        {
            viewModel.StatusMessage = "请先在设置中选择项目文件夹，再拖入照片";
            return;
        }
        var count = await viewModel.Gallery.ImportAsync(paths);
        viewModel.StatusMessage = $"已导入 {count} 张照片";
    }

    private static class MainWindowBuilders
    {
        public static object BuildNetworkColorConverter(IServiceProvider serviceProvider)
            => new FuncValueConverter<bool, IBrush>(online => online ? Brushes.MediumSeaGreen : Brushes.IndianRed);

        public static object BuildNetworkTextConverter(IServiceProvider serviceProvider)
            => new FuncValueConverter<bool, string>(online => online ? "云端在线" : "云端离线");

        public static object BuildGalleryView(IServiceProvider serviceProvider) => new GalleryView();

        public static object BuildSettingsView(IServiceProvider serviceProvider) => new SettingsView();

        public static object BuildUploadServerView(IServiceProvider serviceProvider) => new UploadServerView();

        public static object BuildTrashView(IServiceProvider serviceProvider) => new TrashView();

        public static object BuildToastItemsPanel(IServiceProvider serviceProvider) => new StackPanel { Spacing = 4 };

        public static object BuildToast(IServiceProvider serviceProvider) => new NotificationCard();

        /// <summary>One entry of the notification history.</summary>
        public static object BuildHistoryEntry(IServiceProvider serviceProvider)
        {
            var title = new TextBlock { FontSize = 12, FontWeight = FontWeight.SemiBold };
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            title.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Primary"));
            var body = new TextBlock { FontSize = 11, TextWrapping = TextWrapping.Wrap };
            body.Bind(TextBlock.TextProperty, new Binding("Body"));
            body.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Secondary"));
            var panel = new StackPanel { Spacing = 2, Margin = new Thickness(0, 0, 0, 6) };
            panel.Children.Add(title);
            panel.Children.Add(body);
            return panel;
        }
    }
}
