/*
 * Builds item and panel templates in code for the upload server view: a horizontal wrap panel,
 * preset buttons, rows for received files, and rows showing an IP address with a copy button. Each
 * builder ignores its service provider and returns a new control. Per-item bindings read the item
 * itself, while commands are reached through ParentDataContext on the enclosing view.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace StartTooler.Views;

public partial class UploadServerView : UserControl
{
    private class UploadServerViewBuilders
    {
        /// <summary>
        /// Inside an item template the DataContext is the item, so view-model commands are found by
        /// walking up to the nearest UserControl; for example "SelectPresetCommand" becomes
        /// "DataContext.SelectPresetCommand" on that control.
        /// </summary>
        private static Binding ParentDataContext(string path)
        {
            return new Binding("DataContext." + path)
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(UserControl)
                }
            };
        }

        public static object BuildRootWrapPanel(IServiceProvider serviceProvider)
        {
            var panel = new WrapPanel();
            // Template priority lets a value set locally on the panel still override this
            // orientation.
            panel.SetValue(WrapPanel.OrientationProperty, Orientation.Horizontal, BindingPriority.Template);
            return panel;
        }

        public static object BuildPresetButton(IServiceProvider serviceProvider)
        {
            var button = new Button();
            // An empty binding uses the whole item as the button content. The same item is also
            // passed as the command parameter, so the command knows which preset was clicked.
            button.Bind(ContentControl.ContentProperty, new Binding());
            button.Bind(Button.CommandProperty, ParentDataContext("SelectPresetCommand"));
            button.Bind(Button.CommandParameterProperty, new Binding());
            button.Margin = new Thickness(0, 0, 6, 0);
            button.Padding = new Thickness(10, 4, 10, 4);
            button.Classes.Add("secondary-button");
            return button;
        }

        public static object BuildReceivedFileRow(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Margin = new Thickness(0, 2, 0, 2)
            };

            var nameText = new TextBlock();
            panel.Children.Add(nameText);
            nameText.Bind(TextBlock.TextProperty, new Binding("FileName"));
            nameText.FontSize = 11;
            nameText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Primary"));
            nameText.TextTrimming = TextTrimming.CharacterEllipsis;
            // Long names are cut with an ellipsis at 220 pixels, so the size and check mark stay
            // in view.
            nameText.MaxWidth = 220;

            var sizeText = new TextBlock();
            panel.Children.Add(sizeText);
            // N0 adds group separators and no decimals, so 1234567 shows as "1,234,567 B" under an
            // English culture.
            sizeText.Bind(TextBlock.TextProperty, new Binding("Size") { StringFormat = "{0:N0} B" });
            sizeText.FontSize = 11;
            sizeText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Secondary"));

            var doneText = new TextBlock();
            panel.Children.Add(doneText);
            doneText.Text = "✓";
            doneText.FontSize = 11;
            doneText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("State.Success"));
            // The check mark is shown only while the item's IsCompleted is true.
            doneText.Bind(Visual.IsVisibleProperty, new Binding("IsCompleted"));

            return panel;
        }

        public static object BuildIpCopyRow(IServiceProvider serviceProvider)
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            var ipText = new TextBlock();
            panel.Children.Add(ipText);
            // The item itself is shown as the text and is also passed to the copy command below.
            ipText.Bind(TextBlock.TextProperty, new Binding());
            ipText.FontSize = 11;
            ipText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Text.Primary"));

            var copyButton = new Button();
            panel.Children.Add(copyButton);
            copyButton.Padding = new Thickness(6, 2, 6, 2);
            copyButton.Bind(Button.CommandProperty, ParentDataContext("CopyIpCommand"));
            copyButton.Bind(Button.CommandParameterProperty, new Binding());
            ToolTip.SetTip(copyButton, "复制 IP");

            var icon = new PathIcon();
            copyButton.Content = icon;
            // Looked up once at build time rather than bound dynamically; if there is no
            // application or resource, or it is not a Geometry, the icon stays empty.
            icon.Data = Application.Current?.FindResource("Icon.Copy") as Geometry;
            icon.Width = 11;
            icon.Height = 11;
            icon.Bind(PathIcon.ForegroundProperty, new DynamicResourceExtension("Text.Secondary"));

            return panel;
        }
    }
}
