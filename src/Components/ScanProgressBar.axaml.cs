using Avalonia.Controls;

namespace StartTooler.Components;

/// <summary>
/// 扫描进度条 - 双层结构
/// 顶层 2px 流动条 + 下方文字式进度
/// </summary>
public partial class ScanProgressBar : UserControl
{
    /// <summary>
    /// Bindings resolve against the inherited DataContext; none is set here.
    /// </summary>
    public ScanProgressBar()
    {
        // Loads the XAML layout; without it nothing renders.
        InitializeComponent();
    }
}
