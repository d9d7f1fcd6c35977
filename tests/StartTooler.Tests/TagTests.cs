/*
 * Tests tag editing. The batch dialog is opened from the gallery for several files and previews
 * each file's additions and removals under each scope. The single-file dialog trims, deduplicates
 * and saves tags. The helper writes the starting tags straight into the project store before the
 * scan, so the gallery loads them.
 */
using Avalonia.Headless.XUnit;
using StartTooler.Data;
using StartTooler.Services;
using StartTooler.ViewModels;

namespace StartTooler.Tests;

public class TagTests
{
    private static readonly DateTime Day = new(2026, 12, 1, 22, 0, 0);

    /// <summary>
    /// Returns the environment undisposed; each caller disposes it with await using.
    /// </summary>
    private static async Task<(TestEnv, GalleryViewModel)> TwoTaggedAsync()
    {
        var env = await TestEnv.StartAsync(cloud: false);
        env.Photo("a.png", Day);
        env.Photo("b.png", Day);
        var store = ProjectStore.Load(env.Project);
        store.Meta("a.png").Tags = new() { "M42", "夜空" };
        store.Meta("b.png").Tags = new() { "月亮" };
        store.Save();
        return (env, (await env.MainAsync()).Gallery);
    }

    /// <summary>
    /// Renders the preview as "name:+added-removed" joined by " | ". Files with no change do not
    /// appear in the preview.
    /// </summary>
    private static string Diff(EditTagsBatchDialogViewModel vm) => string.Join(" | ", vm.Preview.Select(p =>
        $"{p.FileName}:+{string.Join(",", p.Added)}-{string.Join(",", p.Removed)}"));

    [AvaloniaFact]
    public async Task The_batch_preview_follows_the_scope_and_apply_writes_it()
    {
        var (env, gallery) = await TwoTaggedAsync();
        await using var _ = env;
        TestEnv.Select(gallery, "a.png", "b.png");
        EditTagsBatchDialogViewModel? vm = null;
        gallery.EditTagsRequested += opened => vm = opened;
        gallery.EditTagsCommand.Execute(null);

        Assert.Equal(2, vm!.FileCount);
        // The dialog starts with an empty tag list, and under the default scope every file is set
        // to that list, so all existing tags show as removed.
        Assert.Equal("a.png:+-M42,夜空 | b.png:+-月亮", Diff(vm));
        vm.NewTag = "夜空";
        vm.AddTagCommand.Execute(null);
        // With one tag in the list, a only loses M42, while b gains the tag and loses its own.
        Assert.Equal("a.png:+-M42 | b.png:+夜空-月亮", Diff(vm));
        vm.Scope = EditTagScope.Append;
        // Append only adds, so only b changes. Remove only takes the list's tags away, so only a,
        // which has the tag, changes.
        Assert.Equal("b.png:+夜空-", Diff(vm));
        vm.Scope = EditTagScope.Remove;
        Assert.Equal("a.png:+-夜空", Diff(vm));

        vm.Scope = EditTagScope.Append;
        vm.ApplyCommand.Execute(null);
        // Appending adds the new tag after b's existing one, and a is unchanged because it already
        // had the tag.
        Assert.Equal(new[] { "月亮", "夜空" }, gallery.AllFiles.Single(f => f.FileName == "b.png").Tags);
        Assert.Equal(new[] { "月亮", "夜空" }, ProjectStore.Load(env.Project).Files["b.png"].Tags);
        Assert.Equal(new[] { "M42", "夜空" }, ProjectStore.Load(env.Project).Files["a.png"].Tags);
    }

    [AvaloniaFact]
    public async Task One_file_saves_its_edited_tags_and_refuses_empty_or_duplicate_ones()
    {
        var (env, gallery) = await TwoTaggedAsync();
        await using var _ = env;
        var file = gallery.AllFiles.Single(f => f.FileName == "b.png");
        var vm = new EditTagsDialogViewModel(file, env.Project);
        var closed = false;
        vm.CloseRequested += (_, _) => closed = true;

        // Nothing has changed yet, so saving is off.
        Assert.False(vm.CanSave);
        // The blank entry and the duplicate are ignored, and the trailing space is trimmed.
        foreach (var tag in new[] { "  ", "月亮", "满月 " })
        {
            vm.NewTag = tag;
            vm.AddTagCommand.Execute(null);
        }
        Assert.Equal(new[] { "月亮", "满月" }, vm.Tags);
        Assert.True(vm.CanSave);
        // The tag to remove is passed as the command parameter.
        vm.RemoveTagCommand.Execute("月亮");
        vm.SaveCommand.Execute(null);

        // Saving raises CloseRequested and writes the tags to both the item and the store.
        Assert.True(closed);
        Assert.Equal(new[] { "满月" }, file.Tags);
        Assert.Equal(new[] { "满月" }, ProjectStore.Load(env.Project).Files["b.png"].Tags);
    }
}
