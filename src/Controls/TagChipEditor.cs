/*
 * Shows a TagEditorViewModel's tags as wrapping chips above a text box. The box two-way binds
 * NewTag and runs AddTagCommand on Enter. Each chip's remove button runs RemoveTagCommand with its
 * own tag as the parameter. All bindings resolve against the DataContext, which must be a
 * TagEditorViewModel for Enter to do anything.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using StartTooler.ViewModels;

namespace StartTooler.Controls;

/// <summary>
/// The tags of a TagEditorViewModel as chips, each with a remove button, and a text box that adds
/// a tag on Enter.
/// </summary>
public class TagChipEditor : UserControl
{
    public TagChipEditor()
    {
        var chips = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(() => new WrapPanel()),
            ItemTemplate = new FuncDataTemplate<string>((_, _) => Chip()),
        };
        chips.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(TagEditorViewModel.Tags)));

        var input = new TextBox { Watermark = "输入标签后按 Enter 添加", MinWidth = 280 };
        input.Bind(TextBox.TextProperty, new Binding(nameof(TagEditorViewModel.NewTag)) { Mode = BindingMode.TwoWay });
        input.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter && DataContext is TagEditorViewModel vm)
            {
                vm.AddTagCommand.Execute(null);
                // Marking the key handled stops later handlers from acting on the same Enter.
                e.Handled = true;
            }
        };

        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(chips);
        panel.Children.Add(input);
        Content = panel;
    }

    private Control Chip()
    {
        var text = new TextBlock { FontSize = 12, VerticalAlignment = VerticalAlignment.Center };
        // An empty binding path binds to the DataContext itself, which inside the item template is
        // the tag string.
        text.Bind(TextBlock.TextProperty, new Binding());
        text.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Primary"));
        var remove = new Button { Content = "×", Padding = new Thickness(4, 0), FontSize = 12 };
        remove.Classes.Add("toolbar-button");
        remove.Height = 20;
        remove.Bind(Button.CommandParameterProperty, new Binding());
        // The chip's DataContext is the string, so the command is looked up on the DataContext of
        // the enclosing TagChipEditor; the parameter tells the command which tag to remove.
        remove.Bind(Button.CommandProperty, new Binding("DataContext." + nameof(TagEditorViewModel.RemoveTagCommand))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TagChipEditor) },
        });
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };
        row.Children.Add(text);
        row.Children.Add(remove);
        var chip = new Border { Child = row, CornerRadius = new CornerRadius(10), Padding = new Thickness(10, 2, 2, 2), Margin = new Thickness(0, 0, 6, 6) };
        // Dynamic resources let the chip follow resource changes, such as a theme switch, after it
        // is created.
        chip.Bind(Border.BackgroundProperty, new DynamicResourceExtension("Bg.SurfaceElevated"));
        return chip;
    }
}
