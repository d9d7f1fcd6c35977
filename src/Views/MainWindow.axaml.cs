/*
 * Builds the whole main window UI in code rather than from markup: window chrome and size, two
 * deferred converters, a MainWindowViewModel as DataContext, Ctrl+1 to Ctrl+4 navigation
 * shortcuts, and then a two-column, four-row grid holding the title bar, toolbar, navigation rail,
 * page host, toast layer, status bar and a hidden drag-and-drop overlay. Bindings are compiled
 * paths built by CreateBinding from chains of property infos. Toolbar and menu commands resolve
 * through the view model's Gallery object, while navigation commands resolve on the window view
 * model itself. Theme colours come from resource keys through BindResource, so they follow
 * resource changes. Named elements go into a NameScope that is attached to the window and
 * completed only at the very end.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using CompiledAvaloniaXaml;
using StartTooler.Controls;
using StartTooler.Services;
using StartTooler.ViewModels;
using Path = Avalonia.Controls.Shapes.Path;

namespace StartTooler.Views;

public partial class MainWindow : Window
{
    /// <summary>
    /// Fills the given window with its entire visual tree in one pass, top row to bottom row.
    /// serviceProvider is not used directly here. It is only forwarded to MainWindowBuilders for
    /// the page views, the toast panel, toasts and history entries.
    /// </summary>
    private static void PopulateLayout(IServiceProvider serviceProvider, MainWindow window)
    {
        // Elements are registered in this scope while the tree is built, but the scope is attached
        // to the window only after EndInit.
        var nameScope = new NameScope();
        // BeginInit is paired with the EndInit at the end of the method, so every property set and
        // child added in between happens while the window is marked as initializing.
        window.BeginInit();
        // No Source is set, so this compiled path resolves against the DataContext. The
        // DataContext is assigned a few lines below, and the title updates once it is.
        window.Bind(Window.TitleProperty, CompiledBinding(XamlIlHelpers.GetTitleInfo()));
        window.Width = 1200;
        window.Height = 800;
        window.MinWidth = 800;
        window.MinHeight = 500;
        // The client area extends under the system decorations. The caption height hint of 38
        // matches the first grid row (38), so the custom TitleBar panel fills exactly the strip
        // where the system title bar would sit.
        window.ExtendClientAreaToDecorationsHint = true;
        window.ExtendClientAreaTitleBarHeightHint = 38;
        window.SystemDecorations = SystemDecorations.Full;
        // BindResource subscribes to a resource lookup rather than copying a value, so the
        // background changes whenever the "Bg.Outer" resource resolves to something new.
        BindResource(window, TemplatedControl.BackgroundProperty, "Bg.Outer");
        // Lets the window receive drag-and-drop events. The visual feedback for a drag is the
        // DragDropOverlay created at the bottom of this method.
        DragDrop.SetAllowDrop(window, true);

        // 布尔转网络颜色
        var resources = (ResourceDictionary)window.Resources;
        // AddDeferred stores a factory instead of a converter instance. The factory runs the first
        // time the key is looked up, which happens through FindResource when the network status
        // dot and label are built.
        resources.AddDeferred("BoolToNetworkColor", MainWindowBuilders.BuildNetworkColorConverter);
        resources.AddDeferred("BoolToNetworkText", MainWindowBuilders.BuildNetworkTextConverter);

        // The view model is created directly here, not taken from serviceProvider. Every compiled
        // binding below that has no explicit Source resolves against this instance.
        var viewModel = new MainWindowViewModel();
        window.DataContext = viewModel;

        // 快捷键
        AddShortcut(window, "Ctrl+D1", viewModel, XamlIlHelpers.GetNavigateToMediaCommandInfo());
        AddShortcut(window, "Ctrl+D2", viewModel, XamlIlHelpers.GetNavigateToUploadServerCommandInfo());
        AddShortcut(window, "Ctrl+D3", viewModel, XamlIlHelpers.GetNavigateToTrashCommandInfo());
        AddShortcut(window, "Ctrl+D4", viewModel, XamlIlHelpers.GetNavigateToSettingsCommandInfo());

        // Column 0 is the fixed 80-pixel rail and column 1 takes the rest. Rows are title (38),
        // toolbar (40), content (*) and status (28). At the 500-pixel minimum height, the content
        // row gets 500 - 38 - 40 - 28 = 394 pixels.
        var rootGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("80,*"),
            RowDefinitions = new RowDefinitions("38,40,*,28"),
        };
        window.Content = rootGrid;

        // 标题栏
        var titleBar = new Panel { Name = "TitleBar", Background = Brushes.Transparent };
        rootGrid.Children.Add(titleBar);
        Grid.SetColumn(titleBar, 0);
        Grid.SetColumnSpan(titleBar, 2);
        Grid.SetRow(titleBar, 0);
        nameScope.Register("TitleBar", titleBar);
        // Direct plus Bubble means the handler fires both for presses on the panel itself and for
        // presses that bubble up from children such as the brand text.
        titleBar.AddHandler(InputElement.PointerPressedEvent,
            new EventHandler<PointerPressedEventArgs>(window.OnTitleBarPointerPressed),
            RoutingStrategies.Direct | RoutingStrategies.Bubble);

        var titleBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1) };
        titleBar.Children.Add(titleBorder);
        BindResource(titleBorder, Border.BackgroundProperty, "Bg.Outer");
        BindResource(titleBorder, Border.BorderBrushProperty, "Bg.Divider");

        // The left margin equals the 80-pixel rail column, so the centered brand text is centered
        // over the content column width and not over the whole window width.
        var brandGrid = new Grid { Margin = new Thickness(80, 0, 0, 0) };
        titleBorder.Child = brandGrid;
        var brandText = new TextBlock
        {
            Text = "星助",
            FontSize = 13,
            FontWeight = FontWeight.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        brandGrid.Children.Add(brandText);
        BindResource(brandText, TextBlock.ForegroundProperty, "Text.Primary");

        // Fills the rail column in the toolbar row. Its right and bottom borders continue the
        // rail's right edge and the toolbar's bottom divider, so the grid lines meet at the
        // corner.
        var railHeader = new Border { BorderThickness = new Thickness(0, 0, 1, 1) };
        rootGrid.Children.Add(railHeader);
        Grid.SetColumn(railHeader, 0);
        Grid.SetRow(railHeader, 1);
        BindResource(railHeader, Border.BackgroundProperty, "Bg.Outer");
        BindResource(railHeader, Border.BorderBrushProperty, "Bg.Divider");

        // 工具栏
        var toolbarBorder = new Border { BorderThickness = new Thickness(0, 0, 0, 1) };
        rootGrid.Children.Add(toolbarBorder);
        Grid.SetColumn(toolbarBorder, 1);
        Grid.SetRow(toolbarBorder, 1);
        BindResource(toolbarBorder, Border.BackgroundProperty, "Bg.Surface");
        BindResource(toolbarBorder, Border.BorderBrushProperty, "Bg.Divider");
        // Children docked Right are stacked inward from the right edge in the order they are
        // added. That puts back rightmost, then the page action, refresh and sort. The undocked
        // selectionActions panel comes last.
        var toolbar = new DockPanel();
        toolbarBorder.Child = toolbar;

        var backButton = new Button { Margin = new Thickness(0, 0, 16, 0) };
        toolbar.Children.Add(backButton);
        backButton.Classes.Add("secondary-button");
        DockPanel.SetDock(backButton, Dock.Right);
        // Uses the same NavigateToMedia command as Ctrl+1, so going back always lands on the media
        // page.
        backButton.Bind(Button.CommandProperty, CompiledBinding(XamlIlHelpers.GetNavigateToMediaCommandInfo()));
        // Back is shown when either flag is true, so it appears on the upload server page and on
        // the trash page alike.
        var backVisibility = new MultiBinding { Converter = BoolConverters.Or };
        backVisibility.Bindings.Add(CompiledBinding(XamlIlHelpers.GetIsUploadServerActiveInfo()));
        backVisibility.Bindings.Add(CompiledBinding(XamlIlHelpers.GetIsTrashActiveInfo()));
        backButton.Bind(Visual.IsVisibleProperty, backVisibility);
        var backContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        backButton.Content = backContent;
        var backArrow = new Path
        {
            Data = Geometry.Parse("M16,0 L6,8 L16,16"),
            Stretch = Stretch.Uniform,
            Width = 10,
            Height = 10,
        };
        backContent.Children.Add(backArrow);
        BindResource(backArrow, Shape.StrokeProperty, "Text.Secondary");
        backArrow.StrokeThickness = 2;
        // The chevron geometry is an open polyline. A transparent fill keeps it drawn by stroke
        // only, in the "Text.Secondary" colour at 2 pixels.
        backArrow.Fill = Brushes.Transparent;
        backArrow.VerticalAlignment = VerticalAlignment.Center;
        var backText = new TextBlock { Text = "返回", FontSize = 12 };
        backContent.Children.Add(backText);
        BindResource(backText, TextBlock.ForegroundProperty, "Text.Primary");
        backText.VerticalAlignment = VerticalAlignment.Center;

        var pageActionButton = new Button { Margin = new Thickness(0, 0, 8, 0) };
        toolbar.Children.Add(pageActionButton);
        pageActionButton.Classes.Add("secondary-button");
        DockPanel.SetDock(pageActionButton, Dock.Right);
        // Content, command and enabled state all come from the UploadServer view model. If it is
        // null, the button shows nothing and has no command.
        pageActionButton.Bind(ContentControl.ContentProperty, CompiledBinding(XamlIlHelpers.GetUploadServerInfo(), XamlIlHelpers.GetServerActionTextInfo()));
        pageActionButton.Bind(Button.CommandProperty, CompiledBinding(XamlIlHelpers.GetUploadServerInfo(), XamlIlHelpers.GetToggleServerCommandInfo()));
        pageActionButton.Bind(InputElement.IsEnabledProperty, CompiledBinding(XamlIlHelpers.GetUploadServerInfo(), XamlIlHelpers.GetCanToggleServerInfo()));
        // Shown only on the upload server page, where the back button is also visible.
        pageActionButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetIsUploadServerActiveInfo()));

        var refreshButton = new Button { Margin = new Thickness(0, 0, 16, 0) };
        toolbar.Children.Add(refreshButton);
        refreshButton.Classes.Add("refresh-button");
        DockPanel.SetDock(refreshButton, Dock.Right);
        // The command comes from Gallery, but the button itself appears only while the media page
        // is active.
        refreshButton.Bind(Button.CommandProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetRefreshCommandInfo()));
        var refreshEnabled = CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetProjectPathInfo());
        // Refresh is enabled only while the string at Gallery.ProjectPath is neither null nor empty.
        refreshEnabled.Converter = StringConverters.IsNotNullOrEmpty;
        refreshButton.Bind(InputElement.IsEnabledProperty, refreshEnabled);
        ToolTip.SetTip(refreshButton, "刷新扫描");
        refreshButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetIsMediaActiveInfo()));
        var refreshContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        refreshButton.Content = refreshContent;
        var refreshIcon = new Path();
        refreshContent.Children.Add(refreshIcon);
        // The icon geometry is bound to the "Icon.Refresh" resource, so it follows resource
        // changes, unlike the pencil and bell icons further down, which are read once with
        // FindResource.
        BindResource(refreshIcon, Path.DataProperty, "Icon.Refresh");
        refreshIcon.Stretch = Stretch.Uniform;
        refreshIcon.Width = 14;
        refreshIcon.Height = 14;
        BindResource(refreshIcon, Shape.FillProperty, "Text.Secondary");
        refreshIcon.Classes.Add("refresh-icon");
        var refreshText = new TextBlock { Text = "刷新", FontSize = 12 };
        refreshContent.Children.Add(refreshText);
        BindResource(refreshText, TextBlock.ForegroundProperty, "Text.Secondary");
        refreshText.VerticalAlignment = VerticalAlignment.Center;
        refreshText.Classes.Add("refresh-text");

        var sortCombo = new ComboBox();
        toolbar.Children.Add(sortCombo);
        DockPanel.SetDock(sortCombo, Dock.Right);
        sortCombo.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetIsMediaActiveInfo()));
        ToolTip.SetTip(sortCombo, "排序方式");
        sortCombo.Classes.Add("sort-combo");
        sortCombo.Width = 100;
        sortCombo.Margin = new Thickness(0, 0, 8, 0);
        // Each item is a stroked icon plus a label built by CreateSortItem. The icon geometry is
        // parsed from the string on every call.
        sortCombo.Items.Add(CreateSortItem("M7,4 L7,16 M4,7 L7,4 L10,7 M2,18 L13,18", "时间"));
        sortCombo.Items.Add(CreateSortItem("M12,2 L15,8 L22,9 L17,14 L18,21 L12,18 L6,21 L7,14 L2,9 L9,8 Z", "评分"));
        // The SelectedIndex binding relies on the order of the two items added above: 0 is time, 1
        // is rating.
        sortCombo.Bind(SelectingItemsControl.SelectedIndexProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetSortIndexInfo()));

        // This group is shown only when IsMediaActive is true. Each button inside also has its own
        // visibility binding, so both conditions must hold.
        var selectionActions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Margin = new Thickness(16, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
        };
        // As the last child of the toolbar DockPanel, and with no Dock set, this panel takes
        // whatever width remains left of the right-docked controls, because LastChildFill defaults
        // to true.
        toolbar.Children.Add(selectionActions);
        selectionActions.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetIsMediaActiveInfo()));

        // AddSelectionButton appends to the panel, so the left-to-right order of these buttons is
        // the order of the calls below.
        var multiSelectButton = AddSelectionButton(selectionActions, "toolbar-button", "多选", XamlIlHelpers.GetEnterMultiSelectCommandInfo());
        // Multi-select is hidden once the mode is active, and exitMultiSelectButton takes its
        // place. It is also disabled while IsUploading is true, the same flag that shows the cancel-upload
        // button.
        multiSelectButton.Bind(Visual.IsVisibleProperty, NegatedBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));
        multiSelectButton.Bind(InputElement.IsEnabledProperty, NegatedBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsUploadingInfo()));

        var exitMultiSelectButton = AddSelectionButton(selectionActions, "toolbar-button", "取消多选", XamlIlHelpers.GetExitMultiSelectCommandInfo());
        // Bound to the same flag that the negated binding above uses, so exactly one of the enter
        // and exit multi-select buttons is visible at a time.
        exitMultiSelectButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        var selectAllButton = AddSelectionButton(selectionActions, "toolbar-button", "全选", XamlIlHelpers.GetSelectAllCommandInfo());
        ToolTip.SetTip(selectAllButton, "全选当前日期");
        selectAllButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        // Invert selection appears both here and in the "more" menu, and both are bound to
        // InvertSelectionCommand on Gallery.
        var invertButton = AddSelectionButton(selectionActions, "toolbar-button", "反选", XamlIlHelpers.GetInvertSelectionCommandInfo());
        ToolTip.SetTip(invertButton, "反选当前日期");
        invertButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        var uploadButton = AddSelectionButton(selectionActions, "toolbar-button", "批量上传", XamlIlHelpers.GetUploadSelectedCommandInfo());
        // Upload, delete, AI and edit tags share HasSelection as their enabled flag.
        uploadButton.Bind(InputElement.IsEnabledProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetHasSelectionInfo()));
        uploadButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        // Built by hand rather than through AddSelectionButton because it has no Command. Clicking
        // it opens the MenuFlyout assigned below.
        var moreButton = new Button();
        selectionActions.Children.Add(moreButton);
        moreButton.Classes.Add("toolbar-button");
        moreButton.Content = "更多 ▾";
        moreButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));
        moreButton.Margin = new Thickness(6, 0, 0, 0);
        var moreMenu = new MenuFlyout();
        // Each menu item binds its command through Gallery with CreateMenuItem, matching the
        // toolbar buttons.
        moreMenu.Items.Add(CreateMenuItem("反选", XamlIlHelpers.GetInvertSelectionCommandInfo()));
        moreMenu.Items.Add(CreateMenuItem("批量下载", XamlIlHelpers.GetDownloadSelectedCommandInfo()));
        moreMenu.Items.Add(CreateMenuItem("释放本地空间", XamlIlHelpers.GetFreeLocalSpaceCommandInfo()));
        moreButton.Flyout = moreMenu;

        var deleteButton = AddSelectionButton(selectionActions, "toolbar-button-danger", "删除", XamlIlHelpers.GetDeleteSelectedCommandInfo());
        deleteButton.Bind(InputElement.IsEnabledProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetHasSelectionInfo()));
        deleteButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        // A null content leaves the button empty, so the icon-and-text StackPanel can be assigned
        // as its content right after.
        var aiButton = AddSelectionButton(selectionActions, "toolbar-button", null, XamlIlHelpers.GetStartAiTaggingCommandInfo());
        aiButton.Bind(InputElement.IsEnabledProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetHasSelectionInfo()));
        aiButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));
        var aiContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        aiButton.Content = aiContent;
        var aiIcon = new Path();
        aiContent.Children.Add(aiIcon);
        BindResource(aiIcon, Path.DataProperty, "Icon.Sparkles");
        aiIcon.Width = 14;
        aiIcon.Height = 14;
        BindResource(aiIcon, Shape.FillProperty, "Text.Secondary");
        aiIcon.Stretch = Stretch.Uniform;
        // No Foreground or FontSize is set here, so the label takes the values inherited from the
        // button and its style class.
        aiContent.Children.Add(new TextBlock { Text = "开始AI" });

        var editTagsButton = AddSelectionButton(selectionActions, "toolbar-button", null, XamlIlHelpers.GetEditTagsCommandInfo());
        editTagsButton.Bind(InputElement.IsEnabledProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetHasSelectionInfo()));
        editTagsButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));
        ToolTip.SetTip(editTagsButton, "编辑选中文件的标签（替换 / 追加 / 删除）");
        var editTagsContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        editTagsButton.Content = editTagsContent;
        // FindResource is a one-time lookup during construction. If "Icon.Pencil" is missing or is
        // not a Geometry, the `as` cast yields null and the icon draws nothing. Later resource
        // changes are not picked up.
        var editTagsIcon = new Path { Data = window.FindResource("Icon.Pencil") as Geometry };
        editTagsContent.Children.Add(editTagsIcon);
        editTagsIcon.Width = 14;
        editTagsIcon.Height = 14;
        BindResource(editTagsIcon, Shape.FillProperty, "Text.Secondary");
        editTagsIcon.Stretch = Stretch.Uniform;
        editTagsContent.Children.Add(new TextBlock { Text = "编辑标签" });

        // Visibility depends only on IsUploading, not on multi-select mode. It still sits inside
        // selectionActions, though, so it stays hidden off the media page.
        var cancelUploadButton = AddSelectionButton(selectionActions, "toolbar-button-danger", "取消上传", XamlIlHelpers.GetCancelUploadCommandInfo());
        cancelUploadButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsUploadingInfo()));

        // Same pattern as cancel upload, keyed on IsTagging. Both danger buttons can be visible
        // together if both operations run at once.
        var cancelTaggingButton = AddSelectionButton(selectionActions, "toolbar-button-danger", "取消打标", XamlIlHelpers.GetCancelTaggingCommandInfo());
        cancelTaggingButton.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsTaggingInfo()));

        var selectedCountText = new TextBlock();
        selectionActions.Children.Add(selectedCountText);
        var selectedCountBinding = CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetSelectedCountInfo());
        // StringFormat puts the bound count into {0}. For example, a SelectedCount of 3 renders
        // the format string with 3 in place of {0}.
        selectedCountBinding.StringFormat = "已选 {0} 项";
        selectedCountText.Bind(TextBlock.TextProperty, selectedCountBinding);
        selectedCountText.FontSize = 12;
        BindResource(selectedCountText, TextBlock.ForegroundProperty, "Text.Secondary");
        selectedCountText.VerticalAlignment = VerticalAlignment.Center;
        selectedCountText.Margin = new Thickness(8, 0, 0, 0);
        // The count is shown only in multi-select mode, and only on the media page, because it
        // sits inside selectionActions.
        selectedCountText.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetIsMultiSelectModeInfo()));

        // 左侧导航栏
        var railBorder = new Border { BorderThickness = new Thickness(0, 0, 1, 0) };
        rootGrid.Children.Add(railBorder);
        Grid.SetColumn(railBorder, 0);
        Grid.SetRow(railBorder, 2);
        BindResource(railBorder, Border.BackgroundProperty, "Bg.Outer");
        BindResource(railBorder, Border.BorderBrushProperty, "Bg.Divider");
        var navRail = new NavRail();
        railBorder.Child = navRail;

        // DataContext 绑定
        navRail.Bind(StyledElement.DataContextProperty, new CompiledBindingExtension());

        // 主内容区
        var contentHost = new TransitioningContentControl();
        rootGrid.Children.Add(contentHost);
        Grid.SetColumn(contentHost, 1);
        Grid.SetRow(contentHost, 2);
        // CurrentPage supplies a view model object. The host picks the FuncDataTemplate whose type
        // matches it at run time. For example, a TrashViewModel produces the view from
        // BuildTrashView.
        contentHost.Bind(ContentControl.ContentProperty, CompiledBinding(XamlIlHelpers.GetCurrentPageInfo()));
        // When Content changes, the old and new pages slide horizontally over 240 ms.
        contentHost.PageTransition = new PageSlide
        {
            Duration = TimeSpan.FromMilliseconds(240),
            Orientation = PageSlide.SlideAxis.Horizontal,
        };
        // Each factory discards both of its arguments and builds a fresh view from serviceProvider
        // every time it is invoked. The view receives the page view model as its DataContext
        // through the content presenter.
        contentHost.DataTemplates.Add(new FuncDataTemplate(typeof(GalleryViewModel),
            (_, _) => (Control)MainWindowBuilders.BuildGalleryView(serviceProvider)));
        contentHost.DataTemplates.Add(new FuncDataTemplate(typeof(SettingsViewModel),
            (_, _) => (Control)MainWindowBuilders.BuildSettingsView(serviceProvider)));
        contentHost.DataTemplates.Add(new FuncDataTemplate(typeof(UploadServerViewModel),
            (_, _) => (Control)MainWindowBuilders.BuildUploadServerView(serviceProvider)));
        contentHost.DataTemplates.Add(new FuncDataTemplate(typeof(TrashViewModel),
            (_, _) => (Control)MainWindowBuilders.BuildTrashView(serviceProvider)));

        // 悬浮通知条
        var toastLayer = new Panel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(0, 0, 0, 16),
        };
        // The toast layer spans both columns of the content row and is added after contentHost. At
        // equal ZIndex, later Grid children render on top, so toasts float over the page.
        rootGrid.Children.Add(toastLayer);
        Grid.SetColumn(toastLayer, 0);
        Grid.SetColumnSpan(toastLayer, 2);
        Grid.SetRow(toastLayer, 2);
        var toastList = new ItemsControl();
        toastLayer.Children.Add(toastList);
        var toastBinding = CompiledBinding(XamlIlHelpers.GetNotificationItemsInfo());
        // Setting an explicit Source makes the toast list read NotificationService.Current rather
        // than the window's view model.
        toastBinding.Source = NotificationService.Current;
        toastList.Bind(ItemsControl.ItemsSourceProperty, toastBinding);
        // The items panel and each toast's visuals both come from MainWindowBuilders. The item
        // template matches NotificationItem instances.
        toastList.ItemsPanel = new FuncTemplate<Panel>(() => (Panel)MainWindowBuilders.BuildToastItemsPanel(serviceProvider));
        toastList.ItemTemplate = new FuncDataTemplate(typeof(NotificationItem),
            (_, _) => (Control)MainWindowBuilders.BuildToast(serviceProvider));

        // 底部操作栏
        var bottomBar = new Border
        {
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(16, 0, 16, 0),
        };
        // The status bar spans both columns in the 28-pixel bottom row.
        rootGrid.Children.Add(bottomBar);
        Grid.SetColumn(bottomBar, 0);
        Grid.SetColumnSpan(bottomBar, 2);
        Grid.SetRow(bottomBar, 3);
        BindResource(bottomBar, Border.BackgroundProperty, "Bg.Outer");
        BindResource(bottomBar, Border.BorderBrushProperty, "Bg.Divider");
        var statusDock = new DockPanel();
        bottomBar.Child = statusDock;

        // Children docked Left fill from the left edge in add order: summary, then detail, then
        // message. The right-docked controls are added afterwards and stack inward from the right
        // edge.
        var summaryText = new TextBlock();
        statusDock.Children.Add(summaryText);
        DockPanel.SetDock(summaryText, Dock.Left);
        summaryText.Bind(TextBlock.TextProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetSummaryTextInfo()));
        summaryText.FontSize = 11;
        BindResource(summaryText, TextBlock.ForegroundProperty, "Text.Secondary");
        summaryText.VerticalAlignment = VerticalAlignment.Center;

        var detailText = new TextBlock();
        statusDock.Children.Add(detailText);
        DockPanel.SetDock(detailText, Dock.Left);
        detailText.Bind(TextBlock.TextProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), XamlIlHelpers.GetDetailTextInfo()));
        detailText.FontSize = 11;
        BindResource(detailText, TextBlock.ForegroundProperty, "Text.Disabled");
        detailText.VerticalAlignment = VerticalAlignment.Center;
        detailText.Margin = new Thickness(16, 0, 0, 0);
        // The detail text appears only on the media page, while the summary text is always shown.
        detailText.Bind(Visual.IsVisibleProperty, CompiledBinding(XamlIlHelpers.GetIsMediaActiveInfo()));

        var messageText = new TextBlock();
        statusDock.Children.Add(messageText);
        DockPanel.SetDock(messageText, Dock.Left);
        messageText.Bind(TextBlock.TextProperty, CompiledBinding(XamlIlHelpers.GetStatusMessageInfo()));
        messageText.FontSize = 11;
        BindResource(messageText, TextBlock.ForegroundProperty, "Text.Tertiary");
        messageText.VerticalAlignment = VerticalAlignment.Center;
        messageText.Margin = new Thickness(16, 0, 0, 0);
        var messageVisibility = CompiledBinding(XamlIlHelpers.GetStatusMessageInfo());
        // Hiding the message when StatusMessage is null or empty also removes its 16-pixel left
        // margin from the layout, because invisible elements take no space.
        messageVisibility.Converter = StringConverters.IsNotNullOrEmpty;
        messageText.Bind(Visual.IsVisibleProperty, messageVisibility);

        var historyButton = new Button();
        statusDock.Children.Add(historyButton);
        DockPanel.SetDock(historyButton, Dock.Right);
        historyButton.Classes.Add("toolbar-button");
        ToolTip.SetTip(historyButton, "通知历史");
        historyButton.Margin = new Thickness(0, 0, 12, 0);
        historyButton.Padding = new Thickness(6, 2, 6, 2);
        // Placement Left opens the history flyout to the left of the bell button, which sits near
        // the right edge of the status bar.
        var historyFlyout = new Flyout { Placement = PlacementMode.Left };
        var historyBorder = new Border
        {
            MinWidth = 280,
            MaxWidth = 360,
            MaxHeight = 400,
        };
        historyFlyout.Content = historyBorder;
        BindResource(historyBorder, Border.BackgroundProperty, "Bg.SurfaceElevated");
        BindResource(historyBorder, Border.CornerRadiusProperty, "Radius.Medium");
        historyBorder.Padding = new Thickness(8);
        var historyPanel = new StackPanel { Spacing = 4 };
        historyBorder.Child = historyPanel;
        var historyTitle = new TextBlock { Text = "通知历史", FontSize = 14, FontWeight = FontWeight.SemiBold };
        historyPanel.Children.Add(historyTitle);
        BindResource(historyTitle, TextBlock.ForegroundProperty, "Text.Primary");
        historyTitle.Margin = new Thickness(0, 0, 0, 8);
        // The scroller's 360-pixel cap, plus the padding and title row, keeps the list inside the
        // border's 400-pixel MaxHeight, so long histories scroll instead of growing.
        var historyScroller = new ScrollViewer { MaxHeight = 360 };
        historyPanel.Children.Add(historyScroller);
        var historyList = new ItemsControl();
        historyScroller.Content = historyList;
        // Unlike toastBinding, this binding has no explicit Source, so NotificationHistory is read
        // from whatever data context applies to the flyout content.
        historyList.Bind(ItemsControl.ItemsSourceProperty, CompiledBinding(XamlIlHelpers.GetNotificationHistoryInfo()));
        historyList.ItemTemplate = new FuncDataTemplate(typeof(NotificationItem),
            (_, _) => (Control)MainWindowBuilders.BuildHistoryEntry(serviceProvider));
        historyButton.Flyout = historyFlyout;
        // PathIcon paints its geometry with Foreground, which is why the colour resource is bound
        // to ForegroundProperty here and not to Fill. The geometry is again a one-time
        // FindResource lookup.
        var bellIcon = new PathIcon { Data = window.FindResource("Icon.Bell") as Geometry };
        historyButton.Content = bellIcon;
        bellIcon.Width = 14;
        bellIcon.Height = 14;
        BindResource(bellIcon, TemplatedControl.ForegroundProperty, "Text.Secondary");

        var serviceStatus = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
        };
        statusDock.Children.Add(serviceStatus);
        DockPanel.SetDock(serviceStatus, Dock.Right);
        var serviceDot = new Ellipse { Width = 8, Height = 8 };
        serviceStatus.Children.Add(serviceDot);
        // ServiceStatusBrush is bound directly as a brush. The network dot below instead converts
        // a bool through a converter.
        serviceDot.Bind(Shape.FillProperty, CompiledBinding(XamlIlHelpers.GetServiceStatusBrushInfo()));
        serviceDot.VerticalAlignment = VerticalAlignment.Center;
        var serviceText = new TextBlock();
        serviceStatus.Children.Add(serviceText);
        serviceText.Bind(TextBlock.TextProperty, CompiledBinding(XamlIlHelpers.GetServiceStatusTextInfo()));
        serviceText.FontSize = 11;
        BindResource(serviceText, TextBlock.ForegroundProperty, "Text.Secondary");
        serviceText.VerticalAlignment = VerticalAlignment.Center;

        var networkStatus = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
        };
        statusDock.Children.Add(networkStatus);
        DockPanel.SetDock(networkStatus, Dock.Right);
        var networkDot = new Ellipse { Width = 8, Height = 8 };
        networkStatus.Children.Add(networkDot);
        var networkColor = CompiledBinding(XamlIlHelpers.GetIsNetworkAvailableInfo());
        // This FindResource call triggers the deferred factory registered at the start of the
        // method. The `as` cast gives null if the resource is not an IValueConverter.
        networkColor.Converter = window.FindResource("BoolToNetworkColor") as IValueConverter;
        networkDot.Bind(Shape.FillProperty, networkColor);
        networkDot.VerticalAlignment = VerticalAlignment.Center;
        var networkText = new TextBlock();
        networkStatus.Children.Add(networkText);
        var networkLabel = CompiledBinding(XamlIlHelpers.GetIsNetworkAvailableInfo());
        // The same bool, IsNetworkAvailable, drives both the dot colour and the label text, each
        // through its own deferred converter.
        networkLabel.Converter = window.FindResource("BoolToNetworkText") as IValueConverter;
        networkText.Bind(TextBlock.TextProperty, networkLabel);
        networkText.FontSize = 11;
        BindResource(networkText, TextBlock.ForegroundProperty, "Text.Secondary");
        networkText.VerticalAlignment = VerticalAlignment.Center;

        var diskSpaceText = new TextBlock();
        statusDock.Children.Add(diskSpaceText);
        DockPanel.SetDock(diskSpaceText, Dock.Right);
        diskSpaceText.Bind(TextBlock.TextProperty, CompiledBinding(XamlIlHelpers.GetDiskSpaceTextInfo()));
        diskSpaceText.FontSize = 11;
        BindResource(diskSpaceText, TextBlock.ForegroundProperty, "Text.Secondary");
        diskSpaceText.VerticalAlignment = VerticalAlignment.Center;
        diskSpaceText.Margin = new Thickness(0, 0, 12, 0);
        ToolTip.SetTip(diskSpaceText, "项目目录所在磁盘的可用空间");

        // 拖拽遮罩
        var dragDropOverlay = new Border { Name = "DragDropOverlay" };
        rootGrid.Children.Add(dragDropOverlay);
        nameScope.Register("DragDropOverlay", dragDropOverlay);
        Grid.SetColumn(dragDropOverlay, 0);
        Grid.SetColumnSpan(dragDropOverlay, 2);
        Grid.SetRow(dragDropOverlay, 0);
        Grid.SetRowSpan(dragDropOverlay, 4);
        // The overlay starts hidden. It is registered by name, which lets it be located later
        // through the window's name scope.
        dragDropOverlay.IsVisible = false;
        dragDropOverlay.Background = new ImmutableSolidColorBrush(0x880A0E1A);
        // ZIndex 9999 draws it above every other grid child. IsHitTestVisible false lets pointer
        // and drag input pass through to the elements underneath even while it is shown.
        dragDropOverlay.ZIndex = 9999;
        dragDropOverlay.IsHitTestVisible = false;
        var dragDropCard = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Background = new ImmutableSolidColorBrush(0xCC1A1E2E),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(48, 32, 48, 32),
        };
        dragDropOverlay.Child = dragDropCard;
        var dragDropPanel = new StackPanel { Spacing = 12, HorizontalAlignment = HorizontalAlignment.Center };
        dragDropCard.Child = dragDropPanel;

        // 拖拽提示文字
        var dragDropHint = new TextBlock { Text = "松开以导入", FontSize = 20, FontWeight = FontWeight.SemiBold };
        dragDropPanel.Children.Add(dragDropHint);
        BindResource(dragDropHint, TextBlock.ForegroundProperty, "Text.Primary");
        dragDropHint.HorizontalAlignment = HorizontalAlignment.Center;

        // 文件计数文字
        var dragDropFileCount = new TextBlock { Name = "DragDropFileCount" };
        dragDropPanel.Children.Add(dragDropFileCount);
        nameScope.Register("DragDropFileCount", dragDropFileCount);
        // Starts empty and has no binding, so its text changes only when code sets it directly on
        // the named element.
        dragDropFileCount.Text = "";
        dragDropFileCount.FontSize = 14;
        BindResource(dragDropFileCount, TextBlock.ForegroundProperty, "Text.Secondary");
        dragDropFileCount.HorizontalAlignment = HorizontalAlignment.Center;

        // The name scope is attached after EndInit. Complete then closes it, so registrations are
        // expected to be finished by this point.
        window.EndInit();
        NameScope.SetNameScope(window, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Adds one window-level key binding whose command is read from source through the given
    /// property path. A gesture string that KeyGesture cannot parse makes Parse throw before
    /// anything is added.
    /// </summary>
    private static void AddShortcut(MainWindow window, string gesture, object source, IPropertyInfo command)
    {
        var keyBinding = new KeyBinding { Gesture = KeyGesture.Parse(gesture) };
        var binding = CompiledBinding(command);
        binding.Source = source;
        keyBinding.Bind(KeyBinding.CommandProperty, binding);
        window.KeyBindings.Add(keyBinding);
    }

    /// <summary>
    /// Adds a toolbar button to the panel and binds its Command through Gallery, so every command here
    /// is looked up on the GalleryViewModel and not on the window view model. A null content
    /// leaves the button empty, and the caller then fills it with an icon and text.
    /// </summary>
    private static Button AddSelectionButton(Panel panel, string className, object? content, IPropertyInfo command)
    {
        var button = new Button();
        panel.Children.Add(button);
        button.Classes.Add(className);
        if (content != null)
            button.Content = content;
        button.Bind(Button.CommandProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), command));
        return button;
    }

    /// <summary>
    /// Menu entry whose command also resolves through Gallery, the same object the toolbar buttons use.
    /// </summary>
    private static MenuItem CreateMenuItem(string header, IPropertyInfo command)
    {
        var item = new MenuItem { Header = header };
        item.Bind(MenuItem.CommandProperty, CompiledBinding(XamlIlHelpers.GetGalleryInfo(), command));
        return item;
    }

    /// <summary>
    /// Builds a combo item with a stroke-only icon and a label. The icon is drawn with a
    /// transparent fill and a 1.5-pixel stroke in the "Text.Secondary" colour. An invalid path
    /// string makes Geometry.Parse throw.
    /// </summary>
    private static ComboBoxItem CreateSortItem(string iconData, string label)
    {
        var item = new ComboBoxItem();
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        item.Content = content;
        var icon = new Path { Data = Geometry.Parse(iconData) };
        content.Children.Add(icon);
        BindResource(icon, Shape.StrokeProperty, "Text.Secondary");
        icon.StrokeThickness = 1.5;
        icon.Fill = Brushes.Transparent;
        icon.Width = 14;
        icon.Height = 14;
        icon.Stretch = Stretch.Uniform;
        icon.VerticalAlignment = VerticalAlignment.Center;
        content.Children.Add(new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center });
        return item;
    }

    /// <summary>
    /// Plain compiled binding over the property chain with no Source. It resolves against the
    /// DataContext unless the caller sets Source afterwards, as AddShortcut and the toast list do.
    /// </summary>
    private static CompiledBindingExtension CompiledBinding(params IPropertyInfo[] properties)
        => CreateBinding(false, properties);

    /// <summary>
    /// Compiled binding whose final value is inverted. For example, NegatedBinding(Gallery,
    /// IsUploading) yields false while an upload runs, which disables multi-select.
    /// </summary>
    private static CompiledBindingExtension NegatedBinding(params IPropertyInfo[] properties)
        => CreateBinding(true, properties);

    /// <summary>
    /// Builds a compiled binding path from a chain of property infos, read left to right: (Gallery,
    /// HasSelection) reads property HasSelection on the object that Gallery returns. Every step uses an
    /// INotifyPropertyChanged accessor, so each link must raise PropertyChanged for the bound
    /// control to update.
    /// </summary>
    private static CompiledBindingExtension CreateBinding(bool negate, IPropertyInfo[] properties)
    {
        // Opens a compiled path with one binding-level flag, then appends each property accessor
        // in order. With negate, the Not is applied once to the end value, so a path like (Gallery,
        // IsMultiSelectMode) yields the inverse of that flag.
        var builder = new CompiledBindingPathBuilder(1);
        if (negate)
            builder = builder.Not();
        foreach (var property in properties)
            builder = builder.Property(property, PropertyInfoAccessorFactory.CreateInpcPropertyAccessor);
        // The returned extension carries only the path. Source, Converter and StringFormat are
        // left for callers to set on it before binding.
        return new CompiledBindingExtension(builder.Build());
    }

    /// <summary>
    /// GetResourceObservable emits the current value for the key and again whenever the lookup
    /// result changes, such as on a theme or resource dictionary switch. That keeps every
    /// BindResource target in step with the active resources.
    /// </summary>
    private static void BindResource(StyledElement element, AvaloniaProperty property, string key)
        => element.Bind(property, element.GetResourceObservable(key));
}
