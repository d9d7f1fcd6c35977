using Avalonia.Headless.XUnit;
using StartTooler.Data;
using StartTooler.ViewModels;

namespace StartTooler.Tests;

public class CompareTests
{
    private static MediaFile File(string name, int? score) => new() { RelativePath = name, Score = score };

    [AvaloniaFact]
    public void Swap_exchanges_the_files_and_the_sign_of_the_score_difference()
    {
        using var vm = new CompareViewModel(File("a.png", 60), File("b.png", 75));
        Assert.Equal(15, vm.ScoreDiff);
        Assert.Equal("右侧更优", vm.ScoreVerdict);

        vm.SwapCommand.Execute(null);

        Assert.Equal("b.png", vm.FileA.FileName);
        Assert.Equal(-15, vm.ScoreDiff);
        Assert.Equal("左侧更优", vm.ScoreVerdict);
    }

    [AvaloniaFact]
    public void The_verdict_is_hidden_while_a_score_is_missing()
    {
        using var vm = new CompareViewModel(File("a.png", 60), File("b.png", null));
        Assert.False(vm.HasScoreDiff);
        Assert.Null(vm.ScoreDiff);
        vm.FileB.Score = 60;
        vm.SwapCommand.Execute(null);
        Assert.True(vm.HasScoreDiff);
        Assert.Equal("两者相当", vm.ScoreVerdict);
    }

    [AvaloniaFact]
    public async Task Blink_alternates_the_images_and_dispose_stops_it()
    {
        var vm = new CompareViewModel(File("a.png", 1), File("b.png", 2)) { BlinkInterval = 100 };
        var flips = 0;
        vm.PropertyChanged += (_, e) => flips += e.PropertyName == nameof(CompareViewModel.IsShowingA) ? 1 : 0;

        vm.ToggleBlinkCommand.Execute(null);
        Assert.True(vm.IsBlink);
        await Task.Delay(450);
        Assert.True(flips >= 2);

        vm.Dispose();
        var stopped = flips;
        await Task.Delay(300);
        Assert.Equal(stopped, flips);
        Assert.False(vm.IsBlinking);
    }

    [AvaloniaFact]
    public void The_picker_leaves_out_the_tiles_own_file_and_cancel_picks_nothing()
    {
        var own = File("a.png", 1);
        var other = File("b.png", 2);
        var picker = new CompareFilePickerViewModel(new[] { own, other }, own);
        Assert.Equal(new[] { other }, picker.AvailableFiles);
        Assert.Same(other, picker.SelectedFile);

        picker.CancelCommand.Execute(null);
        Assert.Null(picker.SelectedFile);
    }
}
