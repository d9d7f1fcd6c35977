using System;
using Avalonia.Data.Core;
using StartTooler.ViewModels;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// Property infos for the compiled binding paths that MainWindow builds in code. Each method
    /// names one property, on MainWindowViewModel unless the table says Gallery.
    /// </summary>
    public static class XamlIlHelpers
    {
        private static IPropertyInfo Main<T>(string name, Func<MainWindowViewModel, T> get)
            => new ClrPropertyInfo(name, o => get((MainWindowViewModel)o), null, typeof(T));

        private static IPropertyInfo Gallery<T>(string name, Func<GalleryViewModel, T> get, Action<GalleryViewModel, T>? set = null)
            => new ClrPropertyInfo(name, o => get((GalleryViewModel)o),
                set == null ? null : (o, v) => set((GalleryViewModel)o, (T)v!), typeof(T));

        public static IPropertyInfo dhl() => Main(nameof(MainWindowViewModel.Title), vm => vm.Title);
        public static IPropertyInfo GetNavigateToMediaCommandInfo() => Main(nameof(MainWindowViewModel.NavigateToMediaCommand), vm => vm.NavigateToMediaCommand);
        public static IPropertyInfo GetNavigateToUploadServerCommandInfo() => Main(nameof(MainWindowViewModel.NavigateToUploadServerCommand), vm => vm.NavigateToUploadServerCommand);
        public static IPropertyInfo GetNavigateToTrashCommandInfo() => Main(nameof(MainWindowViewModel.NavigateToTrashCommand), vm => vm.NavigateToTrashCommand);
        public static IPropertyInfo cxh() => Main(nameof(MainWindowViewModel.NavigateToSettingsCommand), vm => vm.NavigateToSettingsCommand);
        public static IPropertyInfo dhn() => Main(nameof(MainWindowViewModel.IsUploadServerActive), vm => vm.IsUploadServerActive);
        public static IPropertyInfo GetIsTrashActiveInfo() => Main(nameof(MainWindowViewModel.IsTrashActive), vm => vm.IsTrashActive);
        public static IPropertyInfo dhq() => Main(nameof(MainWindowViewModel.UploadServer), vm => vm.UploadServer);
        public static IPropertyInfo dht() => new ClrPropertyInfo(nameof(UploadServerViewModel.ServerActionText), o => ((UploadServerViewModel)o).ServerActionText, null, typeof(string));
        public static IPropertyInfo dhv() => new ClrPropertyInfo(nameof(UploadServerViewModel.ToggleServerCommand), o => ((UploadServerViewModel)o).ToggleServerCommand, null, typeof(object));
        public static IPropertyInfo dhy() => new ClrPropertyInfo(nameof(UploadServerViewModel.CanToggleServer), o => ((UploadServerViewModel)o).CanToggleServer, null, typeof(bool));
        public static IPropertyInfo dib() => Main(nameof(MainWindowViewModel.Gallery), vm => vm.Gallery);
        public static IPropertyInfo did() => Gallery(nameof(GalleryViewModel.RefreshCommand), vm => vm.RefreshCommand);
        public static IPropertyInfo dig() => Gallery(nameof(GalleryViewModel.ProjectPath), vm => vm.ProjectPath);
        public static IPropertyInfo dii() => Main(nameof(MainWindowViewModel.IsMediaActive), vm => vm.IsMediaActive);
        public static IPropertyInfo dil() => Gallery(nameof(GalleryViewModel.SortIndex), vm => vm.SortIndex, (vm, v) => vm.SortIndex = v);
        public static IPropertyInfo din() => Gallery(nameof(GalleryViewModel.EnterMultiSelectCommand), vm => vm.EnterMultiSelectCommand);
        public static IPropertyInfo dit() => Gallery(nameof(GalleryViewModel.ExitMultiSelectCommand), vm => vm.ExitMultiSelectCommand);
        public static IPropertyInfo dfa() => Gallery(nameof(GalleryViewModel.IsMultiSelectMode), vm => vm.IsMultiSelectMode);
        public static IPropertyInfo div() => Gallery(nameof(GalleryViewModel.SelectAllCommand), vm => vm.SelectAllCommand);
        public static IPropertyInfo dix() => Gallery(nameof(GalleryViewModel.InvertSelectionCommand), vm => vm.InvertSelectionCommand);
        public static IPropertyInfo diz() => Gallery(nameof(GalleryViewModel.UploadSelectedCommand), vm => vm.UploadSelectedCommand);
        public static IPropertyInfo djn() => Gallery(nameof(GalleryViewModel.CancelUploadCommand), vm => vm.CancelUploadCommand);
        public static IPropertyInfo diq() => Gallery(nameof(GalleryViewModel.IsUploading), vm => vm.IsUploading);
        public static IPropertyInfo djd() => Gallery(nameof(GalleryViewModel.DownloadSelectedCommand), vm => vm.DownloadSelectedCommand);
        public static IPropertyInfo djf() => Gallery(nameof(GalleryViewModel.FreeLocalSpaceCommand), vm => vm.FreeLocalSpaceCommand);
        public static IPropertyInfo djh() => Gallery(nameof(GalleryViewModel.DeleteSelectedCommand), vm => vm.DeleteSelectedCommand);
        public static IPropertyInfo djj() => Gallery(nameof(GalleryViewModel.StartAiTaggingCommand), vm => vm.StartAiTaggingCommand);
        public static IPropertyInfo djp() => Gallery(nameof(GalleryViewModel.CancelTaggingCommand), vm => vm.CancelTaggingCommand);
        public static IPropertyInfo djs() => Gallery(nameof(GalleryViewModel.IsTagging), vm => vm.IsTagging);
        public static IPropertyInfo djl() => Gallery(nameof(GalleryViewModel.EditTagsCommand), vm => vm.EditTagsCommand);
        public static IPropertyInfo djb() => Gallery(nameof(GalleryViewModel.HasSelection), vm => vm.HasSelection);
        public static IPropertyInfo dju() => Gallery(nameof(GalleryViewModel.SelectedCount), vm => vm.SelectedCount);
        public static IPropertyInfo djx() => Main(nameof(MainWindowViewModel.CurrentPage), vm => vm.CurrentPage);
        public static IPropertyInfo djz() => new ClrPropertyInfo(nameof(StartTooler.Services.NotificationService.Items), o => ((StartTooler.Services.NotificationService)o).Items, null, typeof(object));
        public static IPropertyInfo dkg() => Main(nameof(MainWindowViewModel.StatusMessage), vm => vm.StatusMessage);
        public static IPropertyInfo dki() => Main(nameof(MainWindowViewModel.NotificationHistory), vm => vm.NotificationHistory);
        public static IPropertyInfo dkb() => Gallery(nameof(GalleryViewModel.SummaryText), vm => vm.SummaryText);
        public static IPropertyInfo dkd() => Gallery(nameof(GalleryViewModel.DetailText), vm => vm.DetailText);
        public static IPropertyInfo dkq() => Main(nameof(MainWindowViewModel.ServiceStatusBrush), vm => vm.ServiceStatusBrush);
        public static IPropertyInfo dks() => Main(nameof(MainWindowViewModel.ServiceStatusText), vm => vm.ServiceStatusText);
        public static IPropertyInfo dkv() => Main(nameof(MainWindowViewModel.IsNetworkAvailable), vm => vm.IsNetworkAvailable);
        public static IPropertyInfo dky() => Main(nameof(MainWindowViewModel.DiskSpaceText), vm => vm.DiskSpaceText);
    }
}
