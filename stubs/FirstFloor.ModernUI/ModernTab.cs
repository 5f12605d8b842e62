// Stand-in for FirstFloor.ModernUI (not served): ModernTab, a strip of links (Links) above
// (Layout Tab) or left of (Layout List) a ModernFrame that shows the page of SelectedSource.
// The strip is dark, as the program's link colours (#ededed, #ceced2, #919191) are light.
// Clicking a link selects its Source; every change of SelectedSource raises SelectedSourceChanged.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public enum TabLayout
    {
        Tab,
        List
    }

    public class ModernTab : ContentControl
    {
        public static readonly DependencyProperty SelectedSourceProperty =
            DependencyProperty.Register(nameof(SelectedSource), typeof(Uri), typeof(ModernTab),
                new PropertyMetadata(null, (d, e) => ((ModernTab)d).OnSelectedSourceChanged((Uri)e.NewValue)));

        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register(nameof(Layout), typeof(TabLayout), typeof(ModernTab),
                new PropertyMetadata(TabLayout.Tab, (d, e) => ((ModernTab)d).ApplyLayout()));

        /// <summary>
        /// The strip's dark background is fixed here, while the library's ModernTab takes its
        /// colours from the theme's resources. In this stub the selected link also gets no
        /// highlight, unlike the library, where the selected link is marked in its list.
        /// </summary>
        private readonly StackPanel strip = new StackPanel { Background = new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33)) };
        private readonly ModernFrame frame = new ModernFrame();

        public ModernTab()
        {
            Links.CollectionChanged += (s, e) => FillStrip();
            var root = new DockPanel();
            root.Children.Add(strip);
            root.Children.Add(frame);
            Content = root;
            ApplyLayout();
        }

        public event EventHandler<SourceEventArgs> SelectedSourceChanged;

        public LinkCollection Links { get; } = new LinkCollection();

        public TabLayout Layout
        {
            get { return (TabLayout)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        public Uri SelectedSource
        {
            get { return (Uri)GetValue(SelectedSourceProperty); }
            set { SetValue(SelectedSourceProperty, value); }
        }

        private void OnSelectedSourceChanged(Uri source)
        {
            frame.Source = source;
            SelectedSourceChanged?.Invoke(this, new SourceEventArgs(source));
        }

        private void ApplyLayout()
        {
            bool list = Layout == TabLayout.List;
            strip.Orientation = list ? Orientation.Vertical : Orientation.Horizontal;
            DockPanel.SetDock(strip, list ? Dock.Left : Dock.Top);
        }

        private void FillStrip()
        {
            strip.Children.Clear();
            foreach (Link link in Links)
            {
                var button = new LinkButton(link);
                button.Click += (s, e) => SelectedSource = link.Source;
                strip.Children.Add(button);
            }
        }
    }
}
