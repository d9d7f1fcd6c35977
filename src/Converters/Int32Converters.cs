/*
 * Converts an integer to true only when it is above zero.
 */
using Avalonia.Data.Converters;

namespace StartTooler.Converters;

public static class Int32Converters
{
    public static readonly IValueConverter IsGreaterThanZero = new FuncValueConverter<int, bool>(n => n > 0);
}
