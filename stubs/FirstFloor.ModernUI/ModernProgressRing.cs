// Stand-in for FirstFloor.ModernUI (not served): ModernProgressRing, a dashed circle in the
// Foreground colour that turns while IsActive is true and is hidden otherwise.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernProgressRing : Control
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(ModernProgressRing),
                new PropertyMetadata(false, (d, e) => ((ModernProgressRing)d).UpdateRing()));

        private readonly RotateTransform rotation = new RotateTransform();
        private Ellipse ring;

        public ModernProgressRing()
        {
            // Width and Height are local values, so a Style setter cannot change them; they can
            // only be changed by setting them on the element itself. The ring here is always this
            // one turning dashed circle, unlike the library's ring, whose look comes from a style.
            Width = 80;
            Height = 80;
            Template = BuildTemplate();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ring = GetTemplateChild("PART_Ring") as Ellipse;
            if (ring != null)
                ring.RenderTransform = rotation;
            UpdateRing();
        }

        private void UpdateRing()
        {
            if (ring == null)
                return;
            ring.Visibility = IsActive ? Visibility.Visible : Visibility.Hidden;
            rotation.BeginAnimation(RotateTransform.AngleProperty, IsActive
                ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever }
                : null);
        }

        private static ControlTemplate BuildTemplate()
        {
            var ellipse = new FrameworkElementFactory(typeof(Ellipse), "PART_Ring");
            ellipse.SetValue(Shape.StrokeProperty, new TemplateBindingExtension(ForegroundProperty));
            ellipse.SetValue(Shape.StrokeThicknessProperty, 4.0);
            ellipse.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection { 2, 1 });
            ellipse.SetValue(RenderTransformOriginProperty, new Point(0.5, 0.5));
            return new ControlTemplate(typeof(ModernProgressRing)) { VisualTree = ellipse };
        }
    }
}
