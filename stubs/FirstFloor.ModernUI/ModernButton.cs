// Stand-in for FirstFloor.ModernUI (not served): ModernButton, a Button drawn as an icon
// (IconData, IconWidth x IconHeight, filled with Foreground) inside a circle (EllipseDiameter,
// EllipseStrokeThickness), followed by its Content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernButton : Button
    {
        public static readonly DependencyProperty IconDataProperty =
            DependencyProperty.Register(nameof(IconData), typeof(Geometry), typeof(ModernButton));

        public static readonly DependencyProperty IconWidthProperty =
            DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(ModernButton), new PropertyMetadata(12.0));

        public static readonly DependencyProperty IconHeightProperty =
            DependencyProperty.Register(nameof(IconHeight), typeof(double), typeof(ModernButton), new PropertyMetadata(12.0));

        public static readonly DependencyProperty EllipseDiameterProperty =
            DependencyProperty.Register(nameof(EllipseDiameter), typeof(double), typeof(ModernButton), new PropertyMetadata(22.0));

        public static readonly DependencyProperty EllipseStrokeThicknessProperty =
            DependencyProperty.Register(nameof(EllipseStrokeThickness), typeof(double), typeof(ModernButton), new PropertyMetadata(1.0));

        public ModernButton()
        {
            // The template is set here as a local value, so a Style that sets Template cannot
            // replace it. The library's ModernButton instead takes its template from its theme
            // style, which also gives it mouse-over, pressed and disabled looks; this template has
            // none of them.
            Template = BuildTemplate();
        }

        public Geometry IconData
        {
            get { return (Geometry)GetValue(IconDataProperty); }
            set { SetValue(IconDataProperty, value); }
        }

        public double IconWidth
        {
            get { return (double)GetValue(IconWidthProperty); }
            set { SetValue(IconWidthProperty, value); }
        }

        public double IconHeight
        {
            get { return (double)GetValue(IconHeightProperty); }
            set { SetValue(IconHeightProperty, value); }
        }

        public double EllipseDiameter
        {
            get { return (double)GetValue(EllipseDiameterProperty); }
            set { SetValue(EllipseDiameterProperty, value); }
        }

        public double EllipseStrokeThickness
        {
            get { return (double)GetValue(EllipseStrokeThicknessProperty); }
            set { SetValue(EllipseStrokeThicknessProperty, value); }
        }

        // Border (transparent, so the whole button takes clicks) > StackPanel { Grid { Ellipse, Path }, content }.
        private static ControlTemplate BuildTemplate()
        {
            var ellipse = new FrameworkElementFactory(typeof(Ellipse));
            ellipse.SetValue(WidthProperty, new TemplateBindingExtension(EllipseDiameterProperty));
            ellipse.SetValue(HeightProperty, new TemplateBindingExtension(EllipseDiameterProperty));
            ellipse.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(ForegroundProperty));
            ellipse.SetValue(Shape.StrokeThicknessProperty, new TemplateBindingExtension(EllipseStrokeThicknessProperty));

            var icon = new FrameworkElementFactory(typeof(Path));
            icon.SetValue(Path.DataProperty, new TemplateBindingExtension(IconDataProperty));
            icon.SetValue(WidthProperty, new TemplateBindingExtension(IconWidthProperty));
            icon.SetValue(HeightProperty, new TemplateBindingExtension(IconHeightProperty));
            icon.SetValue(Shape.FillProperty, new TemplateBindingExtension(ForegroundProperty));
            icon.SetValue(Shape.StretchProperty, Stretch.Uniform);

            var iconGrid = new FrameworkElementFactory(typeof(Grid));
            iconGrid.AppendChild(ellipse);
            iconGrid.AppendChild(icon);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            content.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(iconGrid);
            panel.AppendChild(content);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.AppendChild(panel);

            return new ControlTemplate(typeof(ModernButton)) { VisualTree = border };
        }
    }
}
