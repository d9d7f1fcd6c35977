/*
 * Avalonia user control with no logic beyond loading its markup layout.
 */
using Avalonia.Controls;

namespace StartTooler.Controls;

public partial class StatusLegend : UserControl
{
    public StatusLegend()
    {
        InitializeComponent();
    }
}
