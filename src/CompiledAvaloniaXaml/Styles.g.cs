using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using ShapePath = Avalonia.Controls.Shapes.Path;

namespace CompiledAvaloniaXaml
{
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class AppStylesLoader
    {
        public static void PopulateStyles(IServiceProvider serviceProvider, Styles styles)
        {
            const uint Transparent = 0x00FFFFFFu;

            static Setter Value(AvaloniaProperty property, object value) => new Setter(property, value);
            static Setter Resource(AvaloniaProperty property, string key) => new Setter(property, new DynamicResourceExtension(key));
            static Setter HandCursor() => new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand));
            static ImmutableSolidColorBrush Brush(uint color) => new ImmutableSolidColorBrush(color);

            styles.Add(new Style(x => x.OfType<Window>())
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Outer"),
                    Resource(TemplatedControl.FontFamilyProperty, "Font.Primary"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>())
            {
                Setters =
                {
                    Value(TemplatedControl.TemplateProperty, new ControlTemplate
                    {
                        TargetType = typeof(Button),
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(ControlTemplateBuilders.BuildButtonTemplate, serviceProvider),
                    }),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("header-button"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 6d, 12d, 6d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("header-button").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("timeline-node"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    Value(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                    Value(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("timeline-node").Template().OfType<ContentPresenter>())
            {
                Setters =
                {
                    Value(ContentPresenter.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tag-node"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    Value(TemplatedControl.PaddingProperty, new Thickness(8d, 6d, 8d, 6d)),
                    Value(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tag-node").Template().OfType<ContentPresenter>())
            {
                Setters =
                {
                    Value(ContentPresenter.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tag-node").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<TabControl>().Class("group-tabs"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 8d, 12d, 4d)),
                }
            });

            styles.Add(new Style(x => x.OfType<TabControl>().Class("group-tabs").Child().OfType<TabItem>())
            {
                Setters =
                {
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 6d, 12d, 6d)),
                    Value(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("photo-tile"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    Value(TemplatedControl.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("photo-tile").Template().OfType<ContentPresenter>())
            {
                Setters =
                {
                    Value(ContentPresenter.PaddingProperty, new Thickness(0d, 0d, 0d, 0d)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("photo-tile").Class(":pointerover").Template().OfType<Border>())
            {
                Setters =
                {
                    Value(Border.BoxShadowProperty, BoxShadows.Parse("0 4 12 0 rgba(0,0,0,0.4)")),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("primary-button"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Gradient.PrimaryButton"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Inverse"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
                    Value(TemplatedControl.PaddingProperty, new Thickness(28d, 9d, 28d, 9d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    HandCursor(),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    Value(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("primary-button").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.55d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("secondary-button"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(14d, 8d, 14d, 8d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    HandCursor(),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    Value(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("secondary-button").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("secondary-button").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.55d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("select-button"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Surface"),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 8d, 12d, 8d)),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("select-button").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tab-item"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(2d, 2d, 2d, 2d)),
                    Value(TemplatedControl.BorderBrushProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(16d, 4d, 16d, 4d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tab-item").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tab-item").Class("active"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.SurfaceElevated"),
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                    Resource(TemplatedControl.ForegroundProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("tab-item").Class(":disabled"))
            {
                Setters =
                {
                    Resource(TemplatedControl.ForegroundProperty, "Accent.Stellar"),
                    Value(Visual.OpacityProperty, 1d),
                }
            });

            styles.Add(new Style(x => x.OfType<ComboBox>())
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Surface"),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                }
            });

            styles.Add(new Style(x => x.OfType<ComboBox>().Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<ComboBox>().Class("sort-combo"))
            {
                Setters =
                {
                    Value(TemplatedControl.FontSizeProperty, 12d),
                    Value(Layoutable.HeightProperty, 28d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                    Value(ComboBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>())
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Surface"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                    Resource(TextBox.CaretBrushProperty, "Accent.Stellar"),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 8d, 12d, 8d)),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Class(":focus"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.5d),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Template().OfType<Border>().Name("PART_BorderElement"))
            {
                Setters =
                {
                    Resource(Border.BackgroundProperty, "Bg.Surface"),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Class("error").Template().OfType<Border>().Name("PART_BorderElement"))
            {
                Setters =
                {
                    Resource(Border.BorderBrushProperty, "State.Danger"),
                    Value(Border.BorderThicknessProperty, new Thickness(1.5d, 1.5d, 1.5d, 1.5d)),
                }
            });

            styles.Add(new Style(x => x.OfType<NumericUpDown>())
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Surface"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                }
            });

            styles.Add(new Style(x => x.OfType<NumericUpDown>().Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<Expander>())
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Surface"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                    Resource(TemplatedControl.BorderBrushProperty, "Bg.Divider"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                    Resource(TemplatedControl.CornerRadiusProperty, "Radius.Medium"),
                }
            });

            styles.Add(new Style(x => x.OfType<Expander>().Descendant().OfType<ToggleButton>().Name("PART_toggle").Template().OfType<Border>())
            {
                Setters =
                {
                    Resource(Border.BackgroundProperty, "Bg.Surface"),
                }
            });

            styles.Add(new Style(x => x.OfType<Expander>().Descendant().OfType<ToggleButton>().Name("PART_toggle").Class(":pointerover").Template().OfType<Border>())
            {
                Setters =
                {
                    Resource(Border.BackgroundProperty, "Bg.Hover"),
                }
            });

            styles.Add(new Style(x => x.OfType<ScrollViewer>())
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                }
            });

            styles.Add(new Style(x => x.OfType<TextBlock>())
            {
                Setters =
                {
                    Resource(TextBlock.FontFamilyProperty, "Font.Primary"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("refresh-button"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.FontSizeProperty, 12d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(8d, 4d, 8d, 4d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)),
                    HandCursor(),
                    Value(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("refresh-button").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("refresh-button").Class(":pointerover").Descendant().OfType<ShapePath>().Class("refresh-icon"))
            {
                Setters =
                {
                    Resource(Shape.FillProperty, "Accent.Stellar"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("refresh-button").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("refresh-button").Class("Scanning").Descendant().OfType<ShapePath>().Class("refresh-icon"))
            {
                Setters =
                {
                    Value(Visual.RenderTransformProperty, new RotateTransform { Angle = 0d }),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.FontSizeProperty, 12d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 5d, 12d, 5d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)),
                    HandCursor(),
                    Value(Layoutable.HeightProperty, 28d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button-danger"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "State.Danger"),
                    Value(TemplatedControl.FontSizeProperty, 12d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(12d, 5d, 12d, 5d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)),
                    HandCursor(),
                    Value(Layoutable.HeightProperty, 28d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button-danger").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("toolbar-button-danger").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x33FFFFFFu)),
                    Value(TemplatedControl.ForegroundProperty, Brush(0xE6FFFFFFu)),
                    Value(TemplatedControl.FontSizeProperty, 10d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(6d, 2d, 6d, 2d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(4d, 4d, 4d, 4d)),
                    HandCursor(),
                    Value(Layoutable.HeightProperty, 22d),
                    Value(Layoutable.MinWidthProperty, 36d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action").Class(":pointerover"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x66FFFFFFu)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-danger"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x33FFFFFFu)),
                    Value(TemplatedControl.ForegroundProperty, Brush(0xFFCC6666u)),
                    Value(TemplatedControl.FontSizeProperty, 10d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(6d, 2d, 6d, 2d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(4d, 4d, 4d, 4d)),
                    HandCursor(),
                    Value(Layoutable.HeightProperty, 22d),
                    Value(Layoutable.MinWidthProperty, 36d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-danger").Class(":pointerover"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x66FF6666u)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-danger").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-restore"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x33A5D6A7u)),
                    Value(TemplatedControl.ForegroundProperty, Brush(0xFFA5D6A7u)),
                    Value(TemplatedControl.FontSizeProperty, 10d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(6d, 2d, 6d, 2d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(4d, 4d, 4d, 4d)),
                    HandCursor(),
                    Value(Layoutable.HeightProperty, 22d),
                    Value(Layoutable.MinWidthProperty, 36d),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                    Value(TemplatedControl.BorderBrushProperty, Brush(0x66BB6A40u)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-restore").Class(":pointerover"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(0x4CA5D6A7u)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("trash-action-restore").Class(":disabled"))
            {
                Setters =
                {
                    Value(Visual.OpacityProperty, 0.4d),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("link-button"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Value(TemplatedControl.ForegroundProperty, Brush(0xFF4DD0E1u)),
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Value(TemplatedControl.PaddingProperty, new Thickness(8d, 2d, 8d, 2d)),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)),
                    HandCursor(),
                    Value(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("link-button").Class(":pointerover"))
            {
                Setters =
                {
                    Value(TemplatedControl.ForegroundProperty, Brush(0xFF80DEEAu)),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("nav-item"))
            {
                Setters =
                {
                    Value(TemplatedControl.BackgroundProperty, Brush(Transparent)),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.PaddingProperty, new Thickness(8d, 12d, 8d, 12d)),
                    Value(TemplatedControl.CornerRadiusProperty, new CornerRadius(0d, 0d, 0d, 0d)),
                    Value(Layoutable.HeightProperty, 48d),
                    Value(Layoutable.WidthProperty, 80d),
                    Value(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                    Value(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    HandCursor(),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("nav-item").Class(":pointerover"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.HoverSubtle"),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Primary"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("nav-item").Class(":pressed"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.Divider"),
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("nav-item").Class("active"))
            {
                Setters =
                {
                    Resource(TemplatedControl.BackgroundProperty, "Bg.SurfaceElevated"),
                    Resource(TemplatedControl.ForegroundProperty, "Accent.Stellar"),
                    Resource(TemplatedControl.BorderBrushProperty, "Accent.Stellar"),
                    Value(TemplatedControl.BorderThicknessProperty, new Thickness(2d, 0d, 0d, 0d)),
                    Value(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
                }
            });

            styles.Add(new Style(x => x.OfType<Border>().Class("skeleton"))
            {
                Setters =
                {
                    Resource(Border.BackgroundProperty, "Bg.SurfaceElevated"),
                }
            });

            styles.Add(new Style(x => x.OfType<Border>().Class("skeleton").Class("pulse"))
            {
                Animations =
                {
                    new Animation
                    {
                        Duration = TimeSpan.FromMilliseconds(1500),
                        IterationCount = IterationCount.Infinite,
                        Easing = new SineEaseInOut(),
                        Children =
                        {
                            new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(Visual.OpacityProperty, 0.3d) } },
                            new KeyFrame { Cue = new Cue(0.5d), Setters = { new Setter(Visual.OpacityProperty, 0.6d) } },
                            new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(Visual.OpacityProperty, 0.3d) } },
                        }
                    }
                }
            });

            styles.Add(new Style(x => x.OfType<TabControl>().Class("settings-tabs"))
            {
                Setters =
                {
                    Value(TabControl.TabStripPlacementProperty, Dock.Top),
                }
            });

            styles.Add(new Style(x => x.OfType<TabControl>().Class("settings-tabs").Descendant().OfType<WrapPanel>()));

            styles.Add(new Style(x => x.OfType<TabControl>().Class("settings-tabs").Descendant().OfType<TabItem>())
            {
                Setters =
                {
                    Value(TemplatedControl.FontSizeProperty, 13d),
                    Resource(TemplatedControl.ForegroundProperty, "Text.Secondary"),
                    Value(TemplatedControl.PaddingProperty, new Thickness(16d, 10d, 16d, 10d)),
                }
            });

            styles.Add(new Style(x => x.OfType<TabControl>().Class("settings-tabs").Descendant().OfType<TabItem>().Class(":selected"))
            {
                Setters =
                {
                    Resource(TemplatedControl.ForegroundProperty, "Accent.Stellar"),
                    Value(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
                }
            });
        }
    }
}
