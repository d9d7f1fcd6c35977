/*
 * Runs the gallery's AI tagging batch end to end and checks where its results land. Photos that
 * differ in sharpness are selected and tagged, then their scores and tags are read back from the
 * gallery items, the project store and a freshly scanned main view model. A second test ties
 * cancellation to the first file's property change, so the batch is cancelled just as the first
 * result arrives.
 */
using Avalonia.Headless.XUnit;
using StartTooler.Services;
using StartTooler.ViewModels;

namespace StartTooler.Tests;

public class AiTests
{
    /// <summary>
    /// One capture time for every photo, so all of them fall on the same day.
    /// </summary>
    private static readonly DateTime Day = new(2026, 12, 1, 22, 0, 0);

    [AvaloniaFact]
    public async Task Tagging_scores_each_photo_from_its_pixels_and_a_new_scan_reads_it_back()
    {
        await using var env = await TestEnv.StartAsync();
        env.Photo("sharp.png", Day, sharp: true);
        env.Photo("flat.png", Day, sharp: false);
        env.Photo("other.png", Day, seed: 3);
        var main = await env.MainAsync();
        TestEnv.Select(main.Gallery, "sharp.png", "flat.png");

        // The task is started but not awaited, so the dialog save below happens while the batch is
        // still running.
        var tagging = main.Gallery.StartAiTaggingCommand.ExecuteAsync(null);
        // A tag saved in the dialog while the batch runs stays.
        var edit = new EditTagsDialogViewModel(main.Gallery.AllFiles.Single(f => f.FileName == "other.png"), env.Project);
        edit.Tags.Add("M42");
        edit.SaveCommand.Execute(null);
        await tagging;

        var sharp = main.Gallery.AllFiles.Single(f => f.FileName == "sharp.png");
        var flat = main.Gallery.AllFiles.Single(f => f.FileName == "flat.png");
        // Only the pixels differ between these two files, so a higher score for the sharp one
        // shows the score comes from the image content.
        Assert.True(sharp.Score > flat.Score);
        Assert.NotEmpty(sharp.Tags);
        Assert.Equal(sharp.Tags, ProjectStore.Load(env.Project).Files["sharp.png"].Tags);

        var again = await env.MainAsync();
        var reread = again.Gallery.AllFiles.Single(f => f.FileName == "sharp.png");
        Assert.Equal(sharp.Score, reread.Score);
        Assert.Equal(sharp.Tags, reread.Tags);
        Assert.Equal(new[] { "M42" }, again.Gallery.AllFiles.Single(f => f.FileName == "other.png").Tags);
    }

    [AvaloniaFact]
    public async Task Cancel_stops_tagging_after_the_file_in_flight()
    {
        await using var env = await TestEnv.StartAsync();
        for (var i = 0; i < 3; i++)
            env.Photo($"f{i}.png", Day.AddMinutes(i), seed: i);
        var gallery = (await env.MainAsync()).Gallery;
        gallery.EnterMultiSelectCommand.Execute(null);
        gallery.SelectAllCommand.Execute(null);
        // Any property change on the first file, such as its score being set, cancels the batch;
        // of three files, exactly one should end up scored.
        gallery.AllFiles[0].PropertyChanged += (_, _) => gallery.CancelTaggingCommand.Execute(null);

        await gallery.StartAiTaggingCommand.ExecuteAsync(null);

        Assert.Single(gallery.AllFiles, f => f.Score != null);
        Assert.False(gallery.IsTagging);
    }
}
