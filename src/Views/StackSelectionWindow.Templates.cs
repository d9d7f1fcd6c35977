/*
 * Builds the Avalonia controls for the stack selection window in code: two horizontal panel roots
 * and a fixed-size thumbnail card. Each builder ignores its IServiceProvider and returns a new
 * control typed as object. The card binds to paths on its data context (IsVisibleInGrid,
 * File.FilePath, File.FileName, Status, Metrics.AiScore), so the item type it is shown with must
 * expose those members.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using StartTooler.Converters;

namespace StartTooler.Views;

public partial class StackSelectionWindow : Window
{
    private partial class StackSelectionWindowBuilders
    {
        public static object BuildWrapPanelRoot(IServiceProvider serviceProvider)
        {
            var panel = new WrapPanel();
            // Template priority ranks below a local value, so a value set directly on the panel
            // still overrides this orientation.
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            return panel;
        }

        public static object BuildGridCard(IServiceProvider serviceProvider)
        {
            var card = new Border
            {
                Width = 180,
                Height = 200,
                Margin = new Thickness(0, 0, 12, 12),
                Background = new ImmutableSolidColorBrush(0xFF1A1A1A),
                CornerRadius = new CornerRadius(6)
            };
            // The whole card, margin included, is hidden when the item's IsVisibleInGrid is false,
            // so the wrap panel closes the gap.
            card.Bind(Visual.IsVisibleProperty, new Binding("IsVisibleInGrid"));

            // The footer's Auto row takes its measured height, and the star row gets the rest of
            // the card's 200 pixels for the image and overlay.
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitions("*,Auto")
            };
            card.Child = grid;

            var image = new Image
            {
                Stretch = Stretch.UniformToFill,
                Margin = new Thickness(0)
            };
            Grid.SetRow(image, 0);
            // UniformToFill scales the bitmap to cover the whole row and crops what overflows.
            image.Bind(Image.SourceProperty, new Binding("File.FilePath")
            {
                Converter = LightboxConverters.FilePathToBitmap
            });
            grid.Children.Add(image);

            var overlay = new Border();
            Grid.SetRow(overlay, 0);
            // The overlay's brush and its visibility come from two separate converters over the
            // same Status value. It shares row 0 with the image, and because it is added later it
            // is drawn on top.
            overlay.Bind(Border.BackgroundProperty, new Binding("Status")
            {
                Converter = CompareConverters.StatusToOverlay
            });
            overlay.Bind(Visual.IsVisibleProperty, new Binding("Status")
            {
                Converter = CompareConverters.IsSelectedOrRejected
            });

            var statusIcon = new TextBlock
            {
                FontSize = 42,
                FontWeight = FontWeight.Bold,
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            statusIcon.Bind(TextBlock.TextProperty, new Binding("Status")
            {
                Converter = CompareConverters.StatusToIcon
            });
            overlay.Child = statusIcon;
            grid.Children.Add(overlay);

            // Alpha 0x80 makes the footer a half-transparent black band.
            var footer = new Border
            {
                Background = new ImmutableSolidColorBrush(0x80000000),
                Padding = new Thickness(6, 4, 6, 4)
            };
            Grid.SetRow(footer, 1);

            var footerPanel = new StackPanel
            {
                Spacing = 2
            };
            footer.Child = footerPanel;

            var fileName = new TextBlock
            {
                FontSize = 10,
                Foreground = Brushes.White,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            fileName.Bind(TextBlock.TextProperty, new Binding("File.FileName"));
            footerPanel.Children.Add(fileName);

            var metricsPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8
            };
            footerPanel.Children.Add(metricsPanel);

            var score = new TextBlock
            {
                FontSize = 10,
                Foreground = new ImmutableSolidColorBrush(0xFF4CAF50)
            };
            // The star and the space are fixed inlines, and only the third run changes with the
            // bound score.
            score.Inlines!.Add(new Run { Text = "⭐" });
            score.Inlines.Add(" ");
            var scoreRun = new Run();
            scoreRun.Bind(Run.TextProperty, new Binding("Metrics.AiScore")
            {
                Mode = BindingMode.OneWay
            });
            score.Inlines.Add(scoreRun);
            metricsPanel.Children.Add(score);

            // The footer goes in row 1, so it sits below the image and never covers it.
            grid.Children.Add(footer);

            return card;
        }

        public static object BuildStackPanelRoot(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel();
            // Like the wrap panel, these values use Template priority, so local values still win:
            // 6 pixels between children and 8 pixels of margin on every side.
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            panel.SetValue(StackPanel.SpacingProperty, 6d, BindingPriority.Template);
            panel.SetValue(Layoutable.MarginProperty, new Thickness(8), BindingPriority.Template);
            return panel;
        }
    }
}
