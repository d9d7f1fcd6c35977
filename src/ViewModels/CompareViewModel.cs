/*
 * Holds the state of a two-image comparison: left and right files, display mode, per-side zoom,
 * split line, and a blink loop driven by a DispatcherTimer. Commands change the mode, swap, zoom
 * and close. ToggleBlink and OnModeChanged keep IsBlinking, Mode and the timer in step. Score
 * properties are recomputed whenever either file changes, and Dispose stops the timer.
 */
using System;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using StartTooler.Data;

namespace StartTooler.ViewModels;

public enum CompareMode
{
    SideBySide,
    Split,
    Blink,
}

public partial class CompareViewModel : ObservableObject, IDisposable
{
    private const double ZoomStep = 1.2;
    private readonly DispatcherTimer _blinkTimer = new();

    public CompareViewModel(MediaFile fileA, MediaFile fileB)
    {
        // The constructor writes the backing fields directly, so no change notifications fire. The
        // timer starts at the default 500 ms, and each tick flips which image is shown.
        _fileA = fileA;
        _fileB = fileB;
        _blinkTimer.Interval = TimeSpan.FromMilliseconds(BlinkInterval);
        _blinkTimer.Tick += (_, _) => IsShowingA = !IsShowingA;
    }

    public event EventHandler? CloseRequested;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScoreDiff), nameof(HasScoreDiff), nameof(ScoreVerdict))]
    private MediaFile _fileA;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScoreDiff), nameof(HasScoreDiff), nameof(ScoreVerdict))]
    private MediaFile _fileB;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsSideBySide), nameof(IsSplit), nameof(IsBlink))]
    private CompareMode _mode;

    public bool IsSideBySide => Mode == CompareMode.SideBySide;

    public bool IsSplit => Mode == CompareMode.Split;

    public bool IsBlink => Mode == CompareMode.Blink;

    /// <summary>Blink period in ms, from the speed slider.</summary>
    [ObservableProperty]
    private double _blinkInterval = 500;

    [ObservableProperty]
    private bool _isBlinking;

    [ObservableProperty]
    private bool _isShowingA = true;

    [ObservableProperty]
    private double _leftScale = 1;

    [ObservableProperty]
    private double _rightScale = 1;

    /// <summary>Where the split line stands, 0..1 of the width.</summary>
    [ObservableProperty]
    private double _splitPosition = 0.5;

    /// <summary>Right score less left score; null when either is missing.</summary>
    public int? ScoreDiff => FileA.Score is { } a && FileB.Score is { } b ? b - a : null;

    public bool HasScoreDiff => ScoreDiff != null;

    public string ScoreVerdict => ScoreDiff switch
    {
        null => "",
        > 0 => "右侧更优",
        < 0 => "左侧更优",
        _ => "两者相当",
    };

    /// <summary>
    /// Intervals below 50 ms are raised to 50, so a slider value of 20 still blinks at 50 ms.
    /// </summary>
    partial void OnBlinkIntervalChanged(double value) => _blinkTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(value, 50));

    partial void OnModeChanged(CompareMode value)
    {
        // Leaving blink mode while blinking stops the timer through ToggleBlink; entering blink
        // mode changes nothing here.
        if (value != CompareMode.Blink && IsBlinking)
            ToggleBlink();
    }

    [RelayCommand]
    private void SetModeSideBySide() => Mode = CompareMode.SideBySide;

    [RelayCommand]
    private void SetModeSplit() => Mode = CompareMode.Split;

    [RelayCommand]
    private void SetModeBlink() => Mode = CompareMode.Blink;

    /// <summary>Starts or stops the blink; starting it switches to blink mode.</summary>
    [RelayCommand]
    private void ToggleBlink()
    {
        // IsBlinking flips first, so when starting sets Mode to Blink, OnModeChanged sees blink
        // mode and leaves the timer running. Stopping resets the view to image A.
        IsBlinking = !IsBlinking;
        if (IsBlinking)
        {
            Mode = CompareMode.Blink;
            _blinkTimer.Start();
        }
        else
        {
            _blinkTimer.Stop();
            IsShowingA = true;
        }
    }

    /// <summary>
    /// Swapping raises change notifications for both files, which refreshes the score properties;
    /// the sign of ScoreDiff flips, for example +5 becomes -5.
    /// </summary>
    [RelayCommand]
    private void Swap() => (FileA, FileB) = (FileB, FileA);

    /// <summary>One zoom step in or out for both images.</summary>
    public void ZoomByWheel(int direction)
    {
        // Each step multiplies both scales by 1.2 or divides them by it, then clamps to 0.1..10:
        // from 1 a step in gives 1.2, and from 9 it gives 10.8, held at 10.
        var factor = direction > 0 ? ZoomStep : 1 / ZoomStep;
        LeftScale = Math.Clamp(LeftScale * factor, 0.1, 10);
        RightScale = Math.Clamp(RightScale * factor, 0.1, 10);
    }

    /// <summary>Back to the start: scale 1 and the split in the middle.</summary>
    [RelayCommand]
    private void ZoomReset()
    {
        ZoomFit();
        SplitPosition = 0.5;
    }

    /// <summary>Both images fit their panes again.</summary>
    [RelayCommand]
    private void ZoomFit() => LeftScale = RightScale = 1;

    [RelayCommand]
    private void Close() => CloseRequested?.Invoke(this, EventArgs.Empty);

    public void Dispose()
    {
        // Stops the timer and clears IsBlinking without resetting IsShowingA.
        _blinkTimer.Stop();
        IsBlinking = false;
    }
}
