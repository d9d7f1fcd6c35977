/*
 * Converters for binding controls to enum or number values: one EditTagScope converter per scope
 * for a radio-button group, and a test for a zero count.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using StartTooler.ViewModels;

namespace StartTooler.Converters;

/// <summary>One radio button per scope: checked when the scope is its own; checking it sets that scope.</summary>
public class EditTagScopeConverter : IValueConverter
{
    public static readonly EditTagScopeConverter ToReplace = new(EditTagScope.Replace);
    public static readonly EditTagScopeConverter ToAppend = new(EditTagScope.Append);
    public static readonly EditTagScopeConverter ToRemove = new(EditTagScope.Remove);

    private readonly EditTagScope _scope;

    private EditTagScopeConverter(EditTagScope scope) => _scope = scope;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is EditTagScope scope && scope == _scope;

    /// <summary>
    /// Unchecking returns DoNothing, so the button being cleared does not overwrite the scope set
    /// by the newly checked one.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? _scope : BindingOperations.DoNothing;
}

public class ZeroToVisibleConverter : IValueConverter
{
    public static readonly ZeroToVisibleConverter Instance = new();

    /// <summary>
    /// Matches only a boxed int zero; a zero of another numeric type, or null, gives false.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is 0;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
