/*
 * Builds the trash view's visual tree in code: InitializeComponent hands over to BuildContent,
 * which takes these factory methods for converters, panels and file cards. Each card binds to a
 * MediaFile's FilePath, IsSelected, FileName, Size and DeletedAt. It routes its check box and
 * buttons to the TrashViewModel commands found by walking up to the TrashView. Cloud and local
 * cards differ only in the brush key used to tint the placeholder icon.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using StartTooler.Converters;

namespace StartTooler.Views;

public partial class TrashView
{
    private void InitializeComponent() => BuildContent(null!, this);

    private static IValueConverter CreateFilePathToBitmapConverter(IServiceProvider serviceProvider) => new SessionBitmapConverter();

    /// <summary>True when a trashed local copy exists, so the thumbnail shows only then.</summary>
    private static IValueConverter CreateFilePathToVisConverter(IServiceProvider serviceProvider)
        => new FuncValueConverter<string?, bool>(path => path != null && System.IO.File.Exists(path));

    private static IValueConverter CreateUnixMsToDateConverter(IServiceProvider serviceProvider)
        => new FuncValueConverter<long, string>(ms => DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.ToString("yyyy-MM-dd HH:mm"));

    private static IValueConverter CreateBytesToHumanConverter(IServiceProvider serviceProvider)
        => new FuncValueConverter<long, string>(bytes => bytes switch
        {
            < 1024 => $"{bytes} B",
            < 1024 * 1024 => $"{bytes / 1024d:0.0} KB",
            < 1024L * 1024 * 1024 => $"{bytes / 1024d / 1024:0.0} MB",
            _ => $"{bytes / 1024d / 1024 / 1024:0.00} GB",
        });

    private static Panel CreateCloudItemsPanel(IServiceProvider serviceProvider) => new WrapPanel();

    private static Panel CreateLocalItemsPanel(IServiceProvider serviceProvider) => new WrapPanel();

    private static Control CreateCloudFileItem(IServiceProvider serviceProvider) => CreateFileItem(serviceProvider, "StatusIcon.Synced");

    private static Control CreateLocalFileItem(IServiceProvider serviceProvider) => CreateFileItem(serviceProvider, "StatusIcon.LocalOnly");

    /// <summary>The trash view's DataContext, for the item's commands.</summary>
    private static Binding ViewModelBinding(string path) => new("DataContext." + path)
    {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TrashView) },
    };

    /// <summary>One trashed file: thumbnail, check box, name, size, date, 恢复 and 清理.</summary>
    private static Control CreateFileItem(IServiceProvider serviceProvider, string badgeKey)
    {
        var card = new Border { Width = 170, Margin = new Thickness(0, 0, 12, 12), CornerRadius = new CornerRadius(6), ClipToBounds = true };
        card.Bind(Border.BackgroundProperty, new DynamicResourceExtension("Bg.SurfaceElevated"));
        var stack = new StackPanel();
        card.Child = stack;

        var picture = new Grid { Height = 110 };
        var placeholder = new Path { Width = 40, Height = 40, Stretch = Stretch.Uniform, Opacity = 0.5 };
        placeholder.Bind(Path.DataProperty, new DynamicResourceExtension("Icon.Constellation"));
        // The badge key tints the placeholder, which is all that tells a cloud card from a local
        // one.
        placeholder.Bind(Shape.FillProperty, new DynamicResourceExtension(badgeKey));
        picture.Children.Add(placeholder);
        // Drawn over the placeholder, and visible only when the trashed file exists.
        var image = new Image { Stretch = Stretch.UniformToFill };
        image.Bind(Image.SourceProperty, new Binding("FilePath") { Converter = CreateFilePathToBitmapConverter(serviceProvider) });
        image.Bind(Visual.IsVisibleProperty, new Binding("FilePath") { Converter = CreateFilePathToVisConverter(serviceProvider) });
        picture.Children.Add(image);
        var check = new CheckBox { Margin = new Thickness(6, 2), VerticalAlignment = VerticalAlignment.Top };
        // One-way, so clicking does not write IsSelected. ToggleSelectCommand does the flip, and a
        // two-way binding would flip it a second time.
        check.Bind(CheckBox.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.OneWay });
        check.Bind(Button.CommandProperty, ViewModelBinding("ToggleSelectCommand"));
        // An empty binding passes the card's MediaFile as the command parameter.
        check.Bind(Button.CommandParameterProperty, new Binding());
        picture.Children.Add(check);
        stack.Children.Add(picture);

        var info = new StackPanel { Margin = new Thickness(8, 6), Spacing = 2 };
        var name = new TextBlock { FontSize = 12, TextTrimming = TextTrimming.CharacterEllipsis };
        name.Bind(TextBlock.TextProperty, new Binding("FileName"));
        name.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Primary"));
        info.Children.Add(name);
        var details = new TextBlock { FontSize = 10 };
        // Shows the size and the deletion time, joined by a middle dot.
        details.Bind(TextBlock.TextProperty, new MultiBinding
        {
            StringFormat = "{0} · {1}",
            Bindings = { new Binding("Size") { Converter = CreateBytesToHumanConverter(serviceProvider) }, new Binding("DeletedAt") { Converter = CreateUnixMsToDateConverter(serviceProvider) } },
        });
        details.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Secondary"));
        info.Children.Add(details);

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Margin = new Thickness(0, 4, 0, 0) };
        var restore = new Button { Content = "恢复" };
        restore.Classes.Add("trash-action-restore");
        // Restore and purge act on this card's file alone, through the same ancestor binding.
        restore.Bind(Button.CommandProperty, ViewModelBinding("RestoreCommand"));
        restore.Bind(Button.CommandParameterProperty, new Binding());
        actions.Children.Add(restore);
        var purge = new Button { Content = "清理" };
        purge.Classes.Add("trash-action-danger");
        purge.Bind(Button.CommandProperty, ViewModelBinding("PurgeCommand"));
        purge.Bind(Button.CommandParameterProperty, new Binding());
        actions.Children.Add(purge);
        info.Children.Add(actions);
        stack.Children.Add(info);
        return card;
    }
}
