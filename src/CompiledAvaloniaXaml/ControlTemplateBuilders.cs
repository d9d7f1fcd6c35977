/*
 * Builds the Button's control template in code: a Border root whose background, border brush,
 * thickness and corner radius follow the templated button, holding a ContentPresenter whose
 * content, template, padding, foreground and alignments follow it too. Every value reaches the
 * parts through TemplateBinding, so setting a property on the button changes the template's parts
 * without further code.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;

namespace CompiledAvaloniaXaml
{
    public static class ControlTemplateBuilders
    {
        /// <summary>
        /// The Button template: a Border that carries the button's brushes and corner radius, with
        /// the content presenter inside it. The styles reach both through /template/.
        /// </summary>
        public static object BuildButtonTemplate(IServiceProvider serviceProvider)
        {
            var border = new Border();
            Template(border, Border.BackgroundProperty, TemplatedControl.BackgroundProperty);
            Template(border, Border.BorderBrushProperty, TemplatedControl.BorderBrushProperty);
            Template(border, Border.BorderThicknessProperty, TemplatedControl.BorderThicknessProperty);
            Template(border, Border.CornerRadiusProperty, TemplatedControl.CornerRadiusProperty);
            // This name is what /template/ selectors and lookups by name match; renaming it leaves
            // those styles without a target.
            var presenter = new ContentPresenter { Name = "PART_ContentPresenter" };
            Template(presenter, ContentPresenter.ContentProperty, ContentControl.ContentProperty);
            Template(presenter, ContentPresenter.ContentTemplateProperty, ContentControl.ContentTemplateProperty);
            Template(presenter, ContentPresenter.PaddingProperty, TemplatedControl.PaddingProperty);
            Template(presenter, ContentPresenter.ForegroundProperty, TemplatedControl.ForegroundProperty);
            Template(presenter, ContentPresenter.HorizontalContentAlignmentProperty, ContentControl.HorizontalContentAlignmentProperty);
            Template(presenter, ContentPresenter.VerticalContentAlignmentProperty, ContentControl.VerticalContentAlignmentProperty);
            border.Child = presenter;
            return border;
        }

        /// <summary>
        /// Binds one property of a template part to a property of the templated parent, so the
        /// part's value follows the parent for as long as the template is applied.
        /// </summary>
        private static void Template(Control control, AvaloniaProperty property, AvaloniaProperty source)
            => control.Bind(property, new TemplateBinding(source));
    }
}
