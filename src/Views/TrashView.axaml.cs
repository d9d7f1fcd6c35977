/*
 * Builds the trash view's entire visual tree in C#: a three-row grid holding a header, a
 * multi-select toolbar, and a scrolling content area with a status toast floating above it.
 * Counts, visibility and button commands come from bindings on the DataContext, named by property
 * path: TotalCount, IsEmpty, IsLoading, IsMultiSelectMode, SelectedCount, CloudFiles, LocalFiles,
 * StatusMessage and the various commands. Brushes and the empty-state icon are looked up through
 * dynamic resource keys. Four converters are registered as deferred resources in the view's own
 * dictionary. Item panels and item visuals come from factory methods that all receive the same
 * service provider.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using StartTooler.Converters;
using StartTooler.Data;

namespace StartTooler.Views;

public partial class TrashView : UserControl
{
  private readonly SessionBitmapConverter _bitmapConverter = new();

  public TrashView()
  {
    InitializeComponent();
  }

  /// <summary>
  /// Wraps a key in a DynamicResourceExtension, so Bind resolves it through the element's resource
  /// scopes and re-applies the value if that resource is later replaced, rather than reading it
  /// once.
  /// </summary>
  private static DynamicResourceExtension Res(string key) => new(key);

  /// <summary>
  /// Assigns the finished tree to view.Content, replacing whatever InitializeComponent put there.
  /// serviceProvider is captured by every factory lambda below, so it must stay usable as long as
  /// converters, panels or item visuals can still be created.
  /// </summary>
  private static void BuildContent(IServiceProvider serviceProvider, TrashView view)
  {
    // The cast exposes AddDeferred. Each factory runs only when its key is first looked up, and it
    // ignores the argument it is given in favour of the captured serviceProvider.
    var resources = (ResourceDictionary)view.Resources;
    resources.AddDeferred("FilePathToBitmap", _ => CreateFilePathToBitmapConverter(serviceProvider));
    resources.AddDeferred("FilePathToVis", _ => CreateFilePathToVisConverter(serviceProvider));
    resources.AddDeferred("UnixMsToDate", _ => CreateUnixMsToDateConverter(serviceProvider));
    resources.AddDeferred("BytesToHuman", _ => CreateBytesToHumanConverter(serviceProvider));

    // Both Auto rows size to their content, so a hidden selection bar takes no height and the star
    // row gives all remaining space to the content area.
    var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*") };
    root.Bind(Panel.BackgroundProperty, Res("Bg.Surface"));
    view.Content = root;

    // 顶部标题栏
    var header = new Border
    {
      BorderThickness = new Thickness(0, 0, 0, 1),
      Padding = new Thickness(24, 16),
    };
    Grid.SetRow(header, 0);
    header.Bind(Border.BackgroundProperty, Res("Bg.Surface"));
    header.Bind(Border.BorderBrushProperty, Res("Bg.Divider"));
    root.Children.Add(header);

    var headerDock = new DockPanel();
    header.Child = headerDock;

    var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
    DockPanel.SetDock(title, Dock.Left);
    var titleRun = new Run
    {
      Text = "垃圾筒",
      FontSize = 20,
      FontWeight = FontWeight.SemiBold,
    };
    titleRun.Bind(TextElement.ForegroundProperty, Res("Text.Primary"));
    title.Inlines!.Add(titleRun);
    // Together with the leading space in the format below, this plain space separates the count
    // from the title; with TotalCount 5 the count run reads " · 5".
    title.Inlines.Add(" ");
    var countRun = new Run
    {
      FontSize = 14,
      FontWeight = FontWeight.Normal,
    };
    countRun.Bind(Run.TextProperty, new Binding("TotalCount") { StringFormat = " · {0}" });
    countRun.Bind(TextElement.ForegroundProperty, Res("Text.Secondary"));
    title.Inlines.Add(countRun);
    headerDock.Children.Add(title);

    var emptyTrashButton = new Button { Content = "清空垃圾筒" };
    // DockPanel arranges children in insertion order, so this button claims the right edge before
    // the loading text. The loading text, added last, fills the gap between title and button.
    DockPanel.SetDock(emptyTrashButton, Dock.Right);
    emptyTrashButton.Classes.Add("toolbar-button-danger");
    emptyTrashButton.Bind(Button.CommandProperty, new Binding("EmptyTrashCommand"));
    emptyTrashButton.Bind(InputElement.IsEnabledProperty, new Binding("IsEmpty") { Converter = BoolConverters.Not });
    // The button is visible only outside multi-select mode and only when either list has files.
    // Example: IsMultiSelectMode false, HasCloudFiles false, HasLocalFiles true gives Or = true,
    // then And(true, true) = true, so it shows. Entering multi-select mode hides it regardless of
    // the lists.
    emptyTrashButton.Bind(Visual.IsVisibleProperty, new MultiBinding
    {
      Converter = BoolConverters.And,
      Bindings =
      {
        new Binding("IsMultiSelectMode") { Converter = BoolConverters.Not },
        new MultiBinding
        {
          Converter = BoolConverters.Or,
          Bindings =
          {
            new Binding("HasCloudFiles"),
            new Binding("HasLocalFiles"),
          },
        },
      },
    });
    headerDock.Children.Add(emptyTrashButton);

    var headerLoading = new TextBlock
    {
      FontSize = 12,
      VerticalAlignment = VerticalAlignment.Center,
      Margin = new Thickness(16, 0, 0, 0),
    };
    // The format string has no {0} placeholder, so the text is that fixed literal whenever a value
    // comes through. Whether it is seen depends only on the IsLoading visibility binding below.
    headerLoading.Bind(TextBlock.TextProperty, new Binding("IsLoading")
    {
      Converter = ObjectConverters.IsNotNull,
      StringFormat = "加载中...",
    });
    headerLoading.Bind(TextBlock.ForegroundProperty, Res("Text.Secondary"));
    headerLoading.Bind(Visual.IsVisibleProperty, new Binding("IsLoading"));
    headerDock.Children.Add(headerLoading);

    // 多选操作栏
    var selectionBar = new Border
    {
      BorderThickness = new Thickness(0, 0, 0, 1),
      Padding = new Thickness(24, 8),
    };
    Grid.SetRow(selectionBar, 1);
    // Outside multi-select mode the bar is hidden, and because its row is Auto the content area
    // moves up into that space.
    selectionBar.Bind(Visual.IsVisibleProperty, new Binding("IsMultiSelectMode"));
    selectionBar.Bind(Border.BackgroundProperty, Res("Bg.Surface"));
    selectionBar.Bind(Border.BorderBrushProperty, Res("Bg.Divider"));
    root.Children.Add(selectionBar);

    var selectionDock = new DockPanel();
    selectionBar.Child = selectionDock;

    var selectedText = new TextBlock
    {
      VerticalAlignment = VerticalAlignment.Center,
      FontSize = 13,
      Margin = new Thickness(0, 0, 16, 0),
    };
    DockPanel.SetDock(selectedText, Dock.Left);
    selectedText.Bind(TextBlock.ForegroundProperty, Res("Text.Secondary"));
    // These inlines build a phrase around the count; SelectedCount 3 yields "已选  3  个", with the
    // separate space inlines padding the bold number.
    selectedText.Inlines!.Add(new Run { Text = "已选 " });
    selectedText.Inlines.Add(" ");
    var selectedCountRun = new Run { FontWeight = FontWeight.SemiBold };
    selectedCountRun.Bind(Run.TextProperty, new Binding("SelectedCount"));
    selectedCountRun.Bind(TextElement.ForegroundProperty, Res("Text.Primary"));
    selectedText.Inlines.Add(selectedCountRun);
    selectedText.Inlines.Add(" ");
    selectedText.Inlines.Add(new Run { Text = " 个" });
    selectionDock.Children.Add(selectedText);

    // Added before selectionActions so it takes the right edge. The actions panel, as the last
    // child, then gets the remaining width starting from the left.
    var exitMultiSelectButton = new Button { Content = "退出多选" };
    DockPanel.SetDock(exitMultiSelectButton, Dock.Right);
    exitMultiSelectButton.Classes.Add("secondary-button");
    exitMultiSelectButton.Bind(Button.CommandProperty, new Binding("ExitMultiSelectCommand"));
    selectionDock.Children.Add(exitMultiSelectButton);

    var selectionActions = new StackPanel
    {
      Orientation = Orientation.Horizontal,
      Spacing = 8,
    };
    DockPanel.SetDock(selectionActions, Dock.Left);
    selectionDock.Children.Add(selectionActions);

    var selectAllButton = new Button { Content = "全选" };
    selectAllButton.Classes.Add("toolbar-button");
    selectAllButton.Bind(Button.CommandProperty, new Binding("SelectAllCommand"));
    selectionActions.Children.Add(selectAllButton);

    var deselectAllButton = new Button { Content = "取消全选" };
    deselectAllButton.Classes.Add("toolbar-button");
    deselectAllButton.Bind(Button.CommandProperty, new Binding("DeselectAllCommand"));
    selectionActions.Children.Add(deselectAllButton);

    var restoreButton = new Button { Content = "批量恢复" };
    restoreButton.Classes.Add("toolbar-button");
    restoreButton.Bind(Button.CommandProperty, new Binding("RestoreSelectedCommand"));
    // Both batch actions stay disabled until something is selected: SelectedCount 0 makes
    // IsGreaterThanZero false, and 1 or more enables them.
    restoreButton.Bind(InputElement.IsEnabledProperty, new Binding("SelectedCount") { Converter = Int32Converters.IsGreaterThanZero });
    selectionActions.Children.Add(restoreButton);

    var purgeButton = new Button { Content = "批量清理" };
    purgeButton.Classes.Add("toolbar-button-danger");
    purgeButton.Bind(Button.CommandProperty, new Binding("PurgeSelectedCommand"));
    purgeButton.Bind(InputElement.IsEnabledProperty, new Binding("SelectedCount") { Converter = Int32Converters.IsGreaterThanZero });
    selectionActions.Children.Add(purgeButton);

    // 内容区
    var contentGrid = new Grid();
    Grid.SetRow(contentGrid, 2);
    root.Children.Add(contentGrid);

    // The toast is a sibling of this scroll viewer, not inside it, so it stays fixed at the top
    // while the lists scroll beneath it.
    var scrollViewer = new ScrollViewer();
    contentGrid.Children.Add(scrollViewer);

    // A plain Panel puts all its children in the same space, so the loading text, empty state and
    // lists overlap. Only their separate visibility bindings decide which of them appear.
    var contentPanel = new Panel { Margin = new Thickness(24, 16) };
    scrollViewer.Content = contentPanel;

    var loadingText = new TextBlock
    {
      Text = "加载中...",
      FontSize = 13,
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Center,
    };
    loadingText.Bind(TextBlock.ForegroundProperty, Res("Text.Secondary"));
    loadingText.Bind(Visual.IsVisibleProperty, new Binding("IsLoading"));
    contentPanel.Children.Add(loadingText);

    // 空状态
    var emptyState = new StackPanel
    {
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Center,
      Spacing = 16,
    };
    emptyState.Bind(Visual.IsVisibleProperty, new Binding("IsEmpty"));
    contentPanel.Children.Add(emptyState);

    // Stretch.Uniform scales the resource geometry into the 64 by 64 box without distorting it.
    // The transparent fill leaves only the stroke drawn.
    var emptyIcon = new Path
    {
      Stretch = Stretch.Uniform,
      Width = 64,
      Height = 64,
      StrokeThickness = 1,
      Fill = Brushes.Transparent,
      Opacity = 0.4,
      HorizontalAlignment = HorizontalAlignment.Center,
    };
    emptyIcon.Bind(Path.DataProperty, Res("Icon.Constellation"));
    emptyIcon.Bind(Shape.StrokeProperty, Res("Text.Disabled"));
    emptyState.Children.Add(emptyIcon);

    var emptyTitle = new TextBlock
    {
      Text = "垃圾筒是空的",
      FontSize = 15,
      FontWeight = FontWeight.SemiBold,
      HorizontalAlignment = HorizontalAlignment.Center,
    };
    emptyTitle.Bind(TextBlock.ForegroundProperty, Res("Text.Primary"));
    emptyState.Children.Add(emptyTitle);

    var emptyHint = new TextBlock
    {
      Text = "已删除的文件会出现在这里",
      FontSize = 12,
      HorizontalAlignment = HorizontalAlignment.Center,
    };
    emptyHint.Bind(TextBlock.ForegroundProperty, Res("Text.Secondary"));
    emptyState.Children.Add(emptyHint);

    // 文件列表
    var listsPanel = new StackPanel { Spacing = 32 };
    // This is the inverse of the empty-state binding, so a true or false IsEmpty shows one of the
    // two. Both sections stay inside even when only one list is empty; that section then shows a
    // count of 0.
    listsPanel.Bind(Visual.IsVisibleProperty, new Binding("IsEmpty") { Converter = BoolConverters.Not });
    contentPanel.Children.Add(listsPanel);

    var cloudSection = new StackPanel { Spacing = 8 };
    listsPanel.Children.Add(cloudSection);

    var cloudTitle = new TextBlock
    {
      FontSize = 13,
      FontWeight = FontWeight.SemiBold,
    };
    // With three cloud files the title reads "已在云端 (3)"; the binding path goes through the
    // collection's Count property.
    cloudTitle.Bind(TextBlock.TextProperty, new Binding("CloudFiles.Count") { StringFormat = "已在云端 ({0})" });
    cloudTitle.Bind(TextBlock.ForegroundProperty, Res("Text.Primary"));
    cloudSection.Children.Add(cloudTitle);

    // ItemsPanel's factory runs when the ItemsControl builds its presenter, and ItemTemplate's
    // factory runs for each item displayed. FuncDataTemplate<MediaFile> matches only MediaFile
    // items. It ignores the item argument, so each built control gets its data through its
    // DataContext.
    var cloudList = new ItemsControl
    {
      ItemsPanel = new FuncTemplate<Panel?>(() => CreateCloudItemsPanel(serviceProvider)),
      ItemTemplate = new FuncDataTemplate<MediaFile>((_, _) => CreateCloudFileItem(serviceProvider)),
    };
    cloudList.Bind(ItemsControl.ItemsSourceProperty, new Binding("CloudFiles"));
    cloudSection.Children.Add(cloudList);

    var localSection = new StackPanel { Spacing = 8 };
    listsPanel.Children.Add(localSection);

    var localTitle = new TextBlock
    {
      FontSize = 13,
      FontWeight = FontWeight.SemiBold,
    };
    localTitle.Bind(TextBlock.TextProperty, new Binding("LocalFiles.Count") { StringFormat = "仅本地 ({0})" });
    localTitle.Bind(TextBlock.ForegroundProperty, Res("Text.Primary"));
    localSection.Children.Add(localTitle);

    // Mirrors the cloud list with its own panel and item factories, bound to LocalFiles.
    var localList = new ItemsControl
    {
      ItemsPanel = new FuncTemplate<Panel?>(() => CreateLocalItemsPanel(serviceProvider)),
      ItemTemplate = new FuncDataTemplate<MediaFile>((_, _) => CreateLocalFileItem(serviceProvider)),
    };
    localList.Bind(ItemsControl.ItemsSourceProperty, new Binding("LocalFiles"));
    localSection.Children.Add(localList);

    // 状态提示
    var statusToast = new Border
    {
      HorizontalAlignment = HorizontalAlignment.Center,
      VerticalAlignment = VerticalAlignment.Top,
      Margin = new Thickness(0, 16, 0, 0),
      Padding = new Thickness(16, 10),
      Background = new ImmutableSolidColorBrush(0xE60A0E1A),
      BorderThickness = new Thickness(1),
      CornerRadius = new CornerRadius(8),
      ZIndex = 100,
    };
    // contentGrid has a single row, so row 0 places the toast in the scroll viewer's cell. ZIndex
    // 100 draws it above the content, and top alignment keeps it a compact box rather than a
    // stretched one.
    Grid.SetRow(statusToast, 0);
    // The toast is visible whenever StatusMessage is neither null nor empty; clearing the message
    // hides the whole toast, action button included.
    statusToast.Bind(Visual.IsVisibleProperty, new Binding("StatusMessage") { Converter = StringConverters.IsNotNullOrEmpty });
    statusToast.Bind(Border.BorderBrushProperty, Res("Bg.Divider"));
    contentGrid.Children.Add(statusToast);

    var statusContent = new StackPanel
    {
      Orientation = Orientation.Horizontal,
      Spacing = 12,
    };
    statusToast.Child = statusContent;

    var statusText = new TextBlock
    {
      FontSize = 13,
      Foreground = new ImmutableSolidColorBrush(0xE6FFFFFF),
      VerticalAlignment = VerticalAlignment.Center,
    };
    statusText.Bind(TextBlock.TextProperty, new Binding("StatusMessage"));
    statusContent.Children.Add(statusText);

    var statusActionButton = new Button();
    statusActionButton.Bind(ContentControl.ContentProperty, new Binding("StatusActionText"));
    statusActionButton.Classes.Add("link-button");
    statusActionButton.Bind(Button.CommandProperty, new Binding("StatusActionCommand"));
    // The action button appears only when StatusActionText has text. A message without action text
    // therefore shows just the text, and StatusActionCommand cannot be invoked.
    statusActionButton.Bind(Visual.IsVisibleProperty, new Binding("StatusActionText") { Converter = StringConverters.IsNotNullOrEmpty });
    statusContent.Children.Add(statusActionButton);
  }
}
