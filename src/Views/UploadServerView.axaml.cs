using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace StartTooler.Views
{
    public partial class UploadServerView : UserControl
    {
        /// <summary>
        /// Partial class: the generated half supplies InitializeComponent, which loads the compiled
        /// layout from UploadServerView.axaml.
        /// </summary>
        public UploadServerView()
        {
            // Must run before any named control is used, since those fields stay unset until the
            // layout loads.
            InitializeComponent();
        }
    }
}
