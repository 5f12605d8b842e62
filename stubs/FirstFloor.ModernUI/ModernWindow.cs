// Stand-in for FirstFloor.ModernUI (not served): ModernWindow, a Window with a row of title links
// (TitleLinks) at the top above its content. ContentSource shows the page a URI names, loaded as
// ModernFrame loads it; clicking a title link shows the link's page. Content can also be set directly.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register(nameof(ContentSource), typeof(Uri), typeof(ModernWindow),
                new PropertyMetadata(null, (d, e) => ((ModernWindow)d).ShowPage((Uri)e.NewValue)));

        private readonly ModernFrame frame = new ModernFrame();
        private Panel titleStrip;

        public ModernWindow()
        {
            TitleLinks.CollectionChanged += (s, e) => FillTitleStrip();
            Template = BuildTemplate();
        }

        public LinkCollection TitleLinks { get; } = new LinkCollection();

        public Uri ContentSource
        {
            get { return (Uri)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            titleStrip = GetTemplateChild("PART_TitleLinks") as Panel;
            FillTitleStrip();
        }

        private void ShowPage(Uri source)
        {
            frame.Source = source;
            Content = frame;
        }

        private void FillTitleStrip()
        {
            if (titleStrip == null)
                return;
            titleStrip.Children.Clear();
            foreach (Link link in TitleLinks)
            {
                var button = new LinkButton(link);
                button.Click += (s, e) => ContentSource = link.Source;
                titleStrip.Children.Add(button);
            }
        }

        // Border > AdornerDecorator > DockPanel { title links (top, right-aligned), content }.
        private static ControlTemplate BuildTemplate()
        {
            var links = new FrameworkElementFactory(typeof(StackPanel), "PART_TitleLinks");
            links.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            links.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            links.SetValue(DockPanel.DockProperty, Dock.Top);

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(links);
            dock.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(dock);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(adorner);

            return new ControlTemplate(typeof(ModernWindow)) { VisualTree = border };
        }
    }
}
