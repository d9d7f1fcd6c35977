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
        private static IPropertyInfo MainProperty<T>(string name, Func<MainWindowViewModel, T> get)
            => new ClrPropertyInfo(name, o => get((MainWindowViewModel)o), null, typeof(T));

        private static IPropertyInfo GalleryProperty<T>(string name, Func<GalleryViewModel, T> get, Action<GalleryViewModel, T>? set = null)
            => new ClrPropertyInfo(name, o => get((GalleryViewModel)o),
                set == null ? null : (o, v) => set((GalleryViewModel)o, (T)v!), typeof(T));

        public static IPropertyInfo dhl() => MainProperty(nameof(MainWindowViewModel.Title), vm => vm.Title);
        public static IPropertyInfo GetNavigateToMediaCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToMediaCommand), vm => vm.NavigateToMediaCommand);
        public static IPropertyInfo GetNavigateToUploadServerCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToUploadServerCommand), vm => vm.NavigateToUploadServerCommand);
        public static IPropertyInfo GetNavigateToTrashCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToTrashCommand), vm => vm.NavigateToTrashCommand);
        public static IPropertyInfo cxh() => MainProperty(nameof(MainWindowViewModel.NavigateToSettingsCommand), vm => vm.NavigateToSettingsCommand);
        public static IPropertyInfo dhn() => MainProperty(nameof(MainWindowViewModel.IsUploadServerActive), vm => vm.IsUploadServerActive);
        public static IPropertyInfo GetIsTrashActiveInfo() => MainProperty(nameof(MainWindowViewModel.IsTrashActive), vm => vm.IsTrashActive);
        public static IPropertyInfo dhq() => MainProperty(nameof(MainWindowViewModel.UploadServer), vm => vm.UploadServer);
        public static IPropertyInfo dht() => new ClrPropertyInfo(nameof(UploadServerViewModel.ServerActionText), o => ((UploadServerViewModel)o).ServerActionText, null, typeof(string));
        public static IPropertyInfo dhv() => new ClrPropertyInfo(nameof(UploadServerViewModel.ToggleServerCommand), o => ((UploadServerViewModel)o).ToggleServerCommand, null, typeof(object));
        public static IPropertyInfo dhy() => new ClrPropertyInfo(nameof(UploadServerViewModel.CanToggleServer), o => ((UploadServerViewModel)o).CanToggleServer, null, typeof(bool));
        public static IPropertyInfo dib() => MainProperty(nameof(MainWindowViewModel.Gallery), vm => vm.Gallery);
        public static IPropertyInfo did() => GalleryProperty(nameof(GalleryViewModel.RefreshCommand), vm => vm.RefreshCommand);
        public static IPropertyInfo dig() => GalleryProperty(nameof(GalleryViewModel.ProjectPath), vm => vm.ProjectPath);
        public static IPropertyInfo dii() => MainProperty(nameof(MainWindowViewModel.IsMediaActive), vm => vm.IsMediaActive);
        public static IPropertyInfo dil() => GalleryProperty(nameof(GalleryViewModel.SortIndex), vm => vm.SortIndex, (vm, v) => vm.SortIndex = v);
        public static IPropertyInfo din() => GalleryProperty(nameof(GalleryViewModel.EnterMultiSelectCommand), vm => vm.EnterMultiSelectCommand);
        public static IPropertyInfo dit() => GalleryProperty(nameof(GalleryViewModel.ExitMultiSelectCommand), vm => vm.ExitMultiSelectCommand);
        public static IPropertyInfo dfa() => GalleryProperty(nameof(GalleryViewModel.IsMultiSelectMode), vm => vm.IsMultiSelectMode);
        public static IPropertyInfo div() => GalleryProperty(nameof(GalleryViewModel.SelectAllCommand), vm => vm.SelectAllCommand);
        public static IPropertyInfo dix() => GalleryProperty(nameof(GalleryViewModel.InvertSelectionCommand), vm => vm.InvertSelectionCommand);
        public static IPropertyInfo diz() => GalleryProperty(nameof(GalleryViewModel.UploadSelectedCommand), vm => vm.UploadSelectedCommand);
        public static IPropertyInfo djn() => GalleryProperty(nameof(GalleryViewModel.CancelUploadCommand), vm => vm.CancelUploadCommand);
        public static IPropertyInfo diq() => GalleryProperty(nameof(GalleryViewModel.IsUploading), vm => vm.IsUploading);
        public static IPropertyInfo djd() => GalleryProperty(nameof(GalleryViewModel.DownloadSelectedCommand), vm => vm.DownloadSelectedCommand);
        public static IPropertyInfo djf() => GalleryProperty(nameof(GalleryViewModel.FreeLocalSpaceCommand), vm => vm.FreeLocalSpaceCommand);
        public static IPropertyInfo djh() => GalleryProperty(nameof(GalleryViewModel.DeleteSelectedCommand), vm => vm.DeleteSelectedCommand);
        public static IPropertyInfo djj() => GalleryProperty(nameof(GalleryViewModel.StartAiTaggingCommand), vm => vm.StartAiTaggingCommand);
        public static IPropertyInfo djp() => GalleryProperty(nameof(GalleryViewModel.CancelTaggingCommand), vm => vm.CancelTaggingCommand);
        public static IPropertyInfo djs() => GalleryProperty(nameof(GalleryViewModel.IsTagging), vm => vm.IsTagging);
        public static IPropertyInfo djl() => GalleryProperty(nameof(GalleryViewModel.EditTagsCommand), vm => vm.EditTagsCommand);
        public static IPropertyInfo djb() => GalleryProperty(nameof(GalleryViewModel.HasSelection), vm => vm.HasSelection);
        public static IPropertyInfo dju() => GalleryProperty(nameof(GalleryViewModel.SelectedCount), vm => vm.SelectedCount);
        public static IPropertyInfo djx() => MainProperty(nameof(MainWindowViewModel.CurrentPage), vm => vm.CurrentPage);
        public static IPropertyInfo djz() => new ClrPropertyInfo(nameof(StartTooler.Services.NotificationService.Items), o => ((StartTooler.Services.NotificationService)o).Items, null, typeof(object));
        public static IPropertyInfo dkg() => MainProperty(nameof(MainWindowViewModel.StatusMessage), vm => vm.StatusMessage);
        public static IPropertyInfo dki() => MainProperty(nameof(MainWindowViewModel.NotificationHistory), vm => vm.NotificationHistory);
        public static IPropertyInfo dkb() => GalleryProperty(nameof(GalleryViewModel.SummaryText), vm => vm.SummaryText);
        public static IPropertyInfo dkd() => GalleryProperty(nameof(GalleryViewModel.DetailText), vm => vm.DetailText);
        public static IPropertyInfo dkq() => MainProperty(nameof(MainWindowViewModel.ServiceStatusBrush), vm => vm.ServiceStatusBrush);
        public static IPropertyInfo dks() => MainProperty(nameof(MainWindowViewModel.ServiceStatusText), vm => vm.ServiceStatusText);
        public static IPropertyInfo dkv() => MainProperty(nameof(MainWindowViewModel.IsNetworkAvailable), vm => vm.IsNetworkAvailable);
        public static IPropertyInfo dky() => MainProperty(nameof(MainWindowViewModel.DiskSpaceText), vm => vm.DiskSpaceText);
    }
}
