using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using CompiledAvaloniaXaml;
using StartTooler.Views;

namespace StartTooler;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        // The app's own styles come after the Fluent theme, so they win where both set a value.
        AppStylesLoader.PopulateStyles(new StylesServiceProvider(this), Styles);
    }

    /// <summary>What the style loader's deferred templates ask of the XAML context: the app as root and parent.</summary>
    private sealed class StylesServiceProvider(App app) : IServiceProvider, IRootObjectProvider, IAvaloniaXamlIlParentStackProvider
    {
        public object RootObject => app;

        public object IntermediateRootObject => app;

        public IEnumerable<object> Parents => new object[] { app };

        public object? GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new MainWindow();
        base.OnFrameworkInitializationCompleted();
    }
}
