// Stand-in for FirstFloor.ModernUI (not served): ModernDialog, a Window that shows its Content
// above a bottom row: Grids (a member of the program's customised build) on the left, Buttons on
// the right. OkButton, CancelButton and CloseButton are ready-made buttons: OK closes with
// DialogResult true, Cancel with false, Close without a result. Buttons starts as { CloseButton }.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register(nameof(Buttons), typeof(IEnumerable<Button>), typeof(ModernDialog));

        public static readonly DependencyProperty GridsProperty =
            DependencyProperty.Register(nameof(Grids), typeof(IEnumerable<Grid>), typeof(ModernDialog));

        public ModernDialog()
        {
            OkButton = NewButton("OK", (s, e) => CloseWith(true));
            CancelButton = NewButton("Cancel", (s, e) => CloseWith(false));
            CloseButton = NewButton("Close", (s, e) => Close());
            Buttons = new[] { CloseButton };
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Template = BuildTemplate();
        }

        public Button OkButton { get; }

        public Button CancelButton { get; }

        public Button CloseButton { get; }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public IEnumerable<Grid> Grids
        {
            get { return (IEnumerable<Grid>)GetValue(GridsProperty); }
            set { SetValue(GridsProperty, value); }
        }

        private static Button NewButton(string text, RoutedEventHandler click)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += click;
            return button;
        }

        // Setting DialogResult closes a dialog shown with ShowDialog; a dialog shown with Show has
        // no result (WPF refuses to set one), so it is just closed.
        private void CloseWith(bool result)
        {
            try
            {
                DialogResult = result;
            }
            catch (InvalidOperationException)
            {
                Close();
            }
        }

        // Border > AdornerDecorator > DockPanel { bottom row: Grids left, Buttons right; content }.
        private static ControlTemplate BuildTemplate()
        {
            var grids = NewRow(GridsProperty);
            grids.SetValue(DockPanel.DockProperty, Dock.Left);
            var buttons = NewRow(ButtonsProperty);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);

            var bottom = new FrameworkElementFactory(typeof(DockPanel));
            bottom.SetValue(DockPanel.DockProperty, Dock.Bottom);
            bottom.SetValue(MarginProperty, new Thickness(16, 0, 16, 16));
            bottom.AppendChild(grids);
            bottom.AppendChild(buttons);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(MarginProperty, new Thickness(16));
            content.SetValue(HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            content.SetValue(VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(bottom);
            dock.AppendChild(content);

            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(dock);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(adorner);

            return new ControlTemplate(typeof(ModernDialog)) { VisualTree = border };
        }

        // A horizontal ItemsControl showing the elements of the given collection property.
        private static FrameworkElementFactory NewRow(DependencyProperty items)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var row = new FrameworkElementFactory(typeof(ItemsControl));
            row.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            row.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(items));
            return row;
        }
    }
}
