/*
 * Builds one square filmstrip tile whose highlight, status tint and picture all come from bindings
 * on the tile's data context, so the tile itself holds no state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using StartTooler.Converters;
using System;

namespace StartTooler.Views;

public partial class StackSelectionWindow : Window
{
    private partial class StackSelectionWindowBuilders
    {
        public static object BuildFilmstripTile(IServiceProvider serviceProvider)
        {
            var border = new Border
            {
                Width = 80d,
                Height = 80d,
                CornerRadius = new CornerRadius(4d),
                BorderThickness = new Thickness(2d),
            };
            // The border colour tracks IsCurrent through a converter, so the current item is
            // marked without code updating it.
            border.Bind(Border.BorderBrushProperty, new Binding("IsCurrent")
            {
                Converter = CompareConverters.IsCurrentToBrush,
            });
            // The status overlay lies over the image in one panel, so its tint shows on the photo.
            var overlay = new Border();
            overlay.Bind(Border.BackgroundProperty, new Binding("Status")
            {
                Converter = CompareConverters.StatusToOverlay,
            });

            var image = new Image();
            // Panel draws later children on top, so the overlay must stay after the image or its
            // tint would be hidden.
            border.Child = new Panel { Children = { image, overlay } };
            // The nested path reads File.FilePath from the context, and the converter turns that
            // path into the displayed bitmap.
            image.Bind(Image.SourceProperty, new Binding("File.FilePath")
            {
                Converter = LightboxConverters.FilePathToBitmap,
            });
            // UniformToFill fills the whole 80 by 80 tile and crops any overflow instead of
            // leaving empty bands.
            image.Stretch = Stretch.UniformToFill;

            return border;
        }
    }
}
