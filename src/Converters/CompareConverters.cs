using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using StartTooler.ViewModels;

namespace StartTooler.Converters;

/// <summary>
/// Value converters for the photo compare view: photo status to an overlay brush, icon and flag, a
/// current-image marker, opacity toggles, and a signed score difference shown as text and colour.
/// </summary>
public static class CompareConverters
{
    /// <summary>
    /// Only Selected and Rejected get an overlay; any other status yields null, which leaves the
    /// brush unset so no overlay is drawn.
    /// </summary>
    public static readonly IValueConverter StatusToOverlay = new FuncValueConverter<PhotoStatus, IBrush?>(status => status switch
    {
        PhotoStatus.Selected => new ImmutableSolidColorBrush(0x664CAF50),
        PhotoStatus.Rejected => new ImmutableSolidColorBrush(0x66F44336),
        _ => null,
    });

    public static readonly IValueConverter IsSelectedOrRejected =
        new FuncValueConverter<PhotoStatus, bool>(status => status != PhotoStatus.Unjudged);

    public static readonly IValueConverter StatusToIcon = new FuncValueConverter<PhotoStatus, string>(status => status switch
    {
        PhotoStatus.Selected => "✓",
        PhotoStatus.Rejected => "✕",
        _ => "",
    });

    public static readonly IValueConverter IsCurrentToBrush = new FuncValueConverter<bool, IBrush>(current =>
        current ? new ImmutableSolidColorBrush(0xFF4FC3F7) : new ImmutableSolidColorBrush(0x00000000));

    /// <summary>
    /// Opacity, unlike visibility, keeps the element's layout space, so toggling it does not shift
    /// neighbouring controls.
    /// </summary>
    public static readonly IValueConverter BoolToOpacity = new FuncValueConverter<bool, double>(b => b ? 1 : 0);

    public static readonly IValueConverter InvertBoolToOpacity = new FuncValueConverter<bool, double>(b => b ? 0 : 1);

    /// <summary>+5 / -3 / ±0; nothing when a score is missing.</summary>
    public static readonly IValueConverter ScoreDiffToDisplay = new FuncValueConverter<int?, string>(diff => diff switch
    {
        null => "",
        > 0 => $"+{diff}",
        0 => "±0",
        _ => diff.ToString()!,
    });

    /// <summary>
    /// A null difference compares false both ways, so null and zero share the last brush.
    /// </summary>
    public static readonly IValueConverter ScoreDiffToBrush = new FuncValueConverter<int?, IBrush>(diff =>
        diff > 0 ? new ImmutableSolidColorBrush(0xFF4CAF50)
        : diff < 0 ? new ImmutableSolidColorBrush(0xFFF44336)
        : new ImmutableSolidColorBrush(0xFFA3ACC2));
}
