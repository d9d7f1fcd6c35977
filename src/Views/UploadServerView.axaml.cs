/*
 * Sets up an upload-server user control by giving its three lists their item templates, and the
 * preset list its panel, all built by UploadServerViewBuilders.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using StartTooler.ViewModels;

namespace StartTooler.Views
{
    public partial class UploadServerView : UserControl
    {
        public UploadServerView()
        {
            // This must run first, because it loads the markup and assigns the named lists used
            // below.
            InitializeComponent();
            PresetList.ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)UploadServerViewBuilders.BuildRootWrapPanel(null!));
            // Each template ignores both lambda arguments and builds a fresh control for each
            // item.
            PresetList.ItemTemplate = new FuncDataTemplate<int>((_, _) => (Control)UploadServerViewBuilders.BuildPresetButton(null!));
            AddressList.ItemTemplate = new FuncDataTemplate<string>((_, _) => (Control)UploadServerViewBuilders.BuildIpCopyRow(null!));
            ReceivedList.ItemTemplate = new FuncDataTemplate<ReceivedFile>((_, _) => (Control)UploadServerViewBuilders.BuildReceivedFileRow(null!));
        }
    }
}
