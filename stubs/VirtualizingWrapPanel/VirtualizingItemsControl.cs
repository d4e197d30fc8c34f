// Replacement for the outside library VirtualizingWrapPanel (WpfToolkit.Controls): an ItemsControl in a scroll viewer over a VirtualizingWrapPanel.
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    public enum SpacingMode
    {
        None,
        Uniform,
        BetweenItemsOnly,
        StartAndEndOnly,
    }

    public class VirtualizingItemsControl : ItemsControl
    {
        static VirtualizingItemsControl()
        {
            // No theme style of its own, so the template and panel below are the defaults.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(typeof(VirtualizingItemsControl)));

            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingWrapPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(panel));

            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewer.SetValue(ScrollViewer.CanContentScrollProperty, true);
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(scrollViewer);
            var template = new ControlTemplate(typeof(VirtualizingItemsControl)) { VisualTree = border };
            template.Seal();
            TemplateProperty.OverrideMetadata(typeof(VirtualizingItemsControl), new FrameworkPropertyMetadata(template));
        }
    }
}
