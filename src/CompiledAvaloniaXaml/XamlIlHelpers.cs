/*
 * Supplies the IPropertyInfo objects that compiled bindings in MainWindow use to read view-model
 * properties through plain lambdas rather than reflection. Each public method pairs a property
 * name with a getter that casts the binding source to the owning type. Most go through
 * MainProperty or GalleryProperty, while the UploadServerViewModel and NotificationService ones
 * build ClrPropertyInfo directly. Paths with several steps chain these: a binding first reads
 * UploadServer or Gallery from the main view model, then a property of the object that step
 * returned. Only SortIndex has a setter, so it alone can carry a two-way binding.
 */
using System;
using Avalonia.Data.Core;
using StartTooler.ViewModels;

namespace CompiledAvaloniaXaml
{
    /// <summary>
    /// Property infos for the compiled binding paths that MainWindow builds in code. Each method
    /// names one property of the view model or service that it casts to.
    /// </summary>
    public static class XamlIlHelpers
    {
        /// <summary>
        /// The getter casts the binding source to MainWindowViewModel, so a source of any other
        /// type throws InvalidCastException. The null setter makes the info read-only, and T,
        /// inferred from the lambda, becomes the declared property type.
        /// </summary>
        private static IPropertyInfo MainProperty<T>(string name, Func<MainWindowViewModel, T> get)
            => new ClrPropertyInfo(name, o => get((MainWindowViewModel)o), null, typeof(T));

        /// <summary>
        /// Works like MainProperty for GalleryViewModel, with an optional setter; when one is
        /// given, the incoming value is cast to T before assignment, so a value of the wrong type
        /// throws instead of being converted.
        /// </summary>
        private static IPropertyInfo GalleryProperty<T>(string name, Func<GalleryViewModel, T> get, Action<GalleryViewModel, T>? set = null)
            => new ClrPropertyInfo(name, o => get((GalleryViewModel)o),
                set == null ? null : (o, v) => set((GalleryViewModel)o, (T)v!), typeof(T));

        /// <summary>
        /// The name comes from nameof, so renaming the view-model property renames it here too and
        /// the two cannot drift apart.
        /// </summary>
        public static IPropertyInfo GetTitleInfo() => MainProperty(nameof(MainWindowViewModel.Title), vm => vm.Title);
        public static IPropertyInfo GetNavigateToMediaCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToMediaCommand), vm => vm.NavigateToMediaCommand);
        public static IPropertyInfo GetNavigateToUploadServerCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToUploadServerCommand), vm => vm.NavigateToUploadServerCommand);
        public static IPropertyInfo GetNavigateToTrashCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToTrashCommand), vm => vm.NavigateToTrashCommand);
        public static IPropertyInfo GetNavigateToSettingsCommandInfo() => MainProperty(nameof(MainWindowViewModel.NavigateToSettingsCommand), vm => vm.NavigateToSettingsCommand);
        public static IPropertyInfo GetIsUploadServerActiveInfo() => MainProperty(nameof(MainWindowViewModel.IsUploadServerActive), vm => vm.IsUploadServerActive);
        public static IPropertyInfo GetIsTrashActiveInfo() => MainProperty(nameof(MainWindowViewModel.IsTrashActive), vm => vm.IsTrashActive);
        /// <summary>
        /// Returns the UploadServer object itself; the next three infos read from that object, so a
        /// binding chains this step before any of them.
        /// </summary>
        public static IPropertyInfo GetUploadServerInfo() => MainProperty(nameof(MainWindowViewModel.UploadServer), vm => vm.UploadServer);
        /// <summary>
        /// This info is built directly instead of through a helper because the source is
        /// UploadServerViewModel; the declared type is given by hand and must agree with what the
        /// getter returns.
        /// </summary>
        public static IPropertyInfo GetServerActionTextInfo() => new ClrPropertyInfo(nameof(UploadServerViewModel.ServerActionText), o => ((UploadServerViewModel)o).ServerActionText, null, typeof(string));
        /// <summary>
        /// The command is declared as object rather than as its concrete type.
        /// </summary>
        public static IPropertyInfo GetToggleServerCommandInfo() => new ClrPropertyInfo(nameof(UploadServerViewModel.ToggleServerCommand), o => ((UploadServerViewModel)o).ToggleServerCommand, null, typeof(object));
        public static IPropertyInfo GetCanToggleServerInfo() => new ClrPropertyInfo(nameof(UploadServerViewModel.CanToggleServer), o => ((UploadServerViewModel)o).CanToggleServer, null, typeof(bool));
        /// <summary>
        /// This is the first step of every Gallery path; the GalleryProperty infos below read from
        /// the object it returns.
        /// </summary>
        public static IPropertyInfo GetGalleryInfo() => MainProperty(nameof(MainWindowViewModel.Gallery), vm => vm.Gallery);
        public static IPropertyInfo GetRefreshCommandInfo() => GalleryProperty(nameof(GalleryViewModel.RefreshCommand), vm => vm.RefreshCommand);
        public static IPropertyInfo GetProjectPathInfo() => GalleryProperty(nameof(GalleryViewModel.ProjectPath), vm => vm.ProjectPath);
        public static IPropertyInfo GetIsMediaActiveInfo() => MainProperty(nameof(MainWindowViewModel.IsMediaActive), vm => vm.IsMediaActive);
        /// <summary>
        /// This is the only writable info: its setter lets a two-way binding push a new index back
        /// into GalleryViewModel.SortIndex.
        /// </summary>
        public static IPropertyInfo GetSortIndexInfo() => GalleryProperty(nameof(GalleryViewModel.SortIndex), vm => vm.SortIndex, (vm, v) => vm.SortIndex = v);
        /// <summary>
        /// From here through SelectedCount the gallery infos are read-only: commands are fetched
        /// for controls to invoke, and flags and counts are only displayed.
        /// </summary>
        public static IPropertyInfo GetEnterMultiSelectCommandInfo() => GalleryProperty(nameof(GalleryViewModel.EnterMultiSelectCommand), vm => vm.EnterMultiSelectCommand);
        public static IPropertyInfo GetExitMultiSelectCommandInfo() => GalleryProperty(nameof(GalleryViewModel.ExitMultiSelectCommand), vm => vm.ExitMultiSelectCommand);
        public static IPropertyInfo GetIsMultiSelectModeInfo() => GalleryProperty(nameof(GalleryViewModel.IsMultiSelectMode), vm => vm.IsMultiSelectMode);
        public static IPropertyInfo GetSelectAllCommandInfo() => GalleryProperty(nameof(GalleryViewModel.SelectAllCommand), vm => vm.SelectAllCommand);
        public static IPropertyInfo GetInvertSelectionCommandInfo() => GalleryProperty(nameof(GalleryViewModel.InvertSelectionCommand), vm => vm.InvertSelectionCommand);
        public static IPropertyInfo GetUploadSelectedCommandInfo() => GalleryProperty(nameof(GalleryViewModel.UploadSelectedCommand), vm => vm.UploadSelectedCommand);
        public static IPropertyInfo GetCancelUploadCommandInfo() => GalleryProperty(nameof(GalleryViewModel.CancelUploadCommand), vm => vm.CancelUploadCommand);
        public static IPropertyInfo GetIsUploadingInfo() => GalleryProperty(nameof(GalleryViewModel.IsUploading), vm => vm.IsUploading);
        public static IPropertyInfo GetDownloadSelectedCommandInfo() => GalleryProperty(nameof(GalleryViewModel.DownloadSelectedCommand), vm => vm.DownloadSelectedCommand);
        public static IPropertyInfo GetFreeLocalSpaceCommandInfo() => GalleryProperty(nameof(GalleryViewModel.FreeLocalSpaceCommand), vm => vm.FreeLocalSpaceCommand);
        public static IPropertyInfo GetDeleteSelectedCommandInfo() => GalleryProperty(nameof(GalleryViewModel.DeleteSelectedCommand), vm => vm.DeleteSelectedCommand);
        public static IPropertyInfo GetStartAiTaggingCommandInfo() => GalleryProperty(nameof(GalleryViewModel.StartAiTaggingCommand), vm => vm.StartAiTaggingCommand);
        public static IPropertyInfo GetCancelTaggingCommandInfo() => GalleryProperty(nameof(GalleryViewModel.CancelTaggingCommand), vm => vm.CancelTaggingCommand);
        public static IPropertyInfo GetIsTaggingInfo() => GalleryProperty(nameof(GalleryViewModel.IsTagging), vm => vm.IsTagging);
        public static IPropertyInfo GetEditTagsCommandInfo() => GalleryProperty(nameof(GalleryViewModel.EditTagsCommand), vm => vm.EditTagsCommand);
        public static IPropertyInfo GetHasSelectionInfo() => GalleryProperty(nameof(GalleryViewModel.HasSelection), vm => vm.HasSelection);
        public static IPropertyInfo GetSelectedCountInfo() => GalleryProperty(nameof(GalleryViewModel.SelectedCount), vm => vm.SelectedCount);
        public static IPropertyInfo GetCurrentPageInfo() => MainProperty(nameof(MainWindowViewModel.CurrentPage), vm => vm.CurrentPage);
        /// <summary>
        /// Reads Items from a NotificationService source rather than from a view model, so this
        /// binding step's source must be that service; the collection is declared as object.
        /// </summary>
        public static IPropertyInfo GetNotificationItemsInfo() => new ClrPropertyInfo(nameof(StartTooler.Services.NotificationService.Items), o => ((StartTooler.Services.NotificationService)o).Items, null, typeof(object));
        public static IPropertyInfo GetStatusMessageInfo() => MainProperty(nameof(MainWindowViewModel.StatusMessage), vm => vm.StatusMessage);
        public static IPropertyInfo GetNotificationHistoryInfo() => MainProperty(nameof(MainWindowViewModel.NotificationHistory), vm => vm.NotificationHistory);
        public static IPropertyInfo GetSummaryTextInfo() => GalleryProperty(nameof(GalleryViewModel.SummaryText), vm => vm.SummaryText);
        public static IPropertyInfo GetDetailTextInfo() => GalleryProperty(nameof(GalleryViewModel.DetailText), vm => vm.DetailText);
        /// <summary>
        /// These are the status-bar values; like every MainProperty info they are read-only, so the
        /// bar only displays them.
        /// </summary>
        public static IPropertyInfo GetServiceStatusBrushInfo() => MainProperty(nameof(MainWindowViewModel.ServiceStatusBrush), vm => vm.ServiceStatusBrush);
        public static IPropertyInfo GetServiceStatusTextInfo() => MainProperty(nameof(MainWindowViewModel.ServiceStatusText), vm => vm.ServiceStatusText);
        public static IPropertyInfo GetIsNetworkAvailableInfo() => MainProperty(nameof(MainWindowViewModel.IsNetworkAvailable), vm => vm.IsNetworkAvailable);
        public static IPropertyInfo GetDiskSpaceTextInfo() => MainProperty(nameof(MainWindowViewModel.DiskSpaceText), vm => vm.DiskSpaceText);
    }
}
