// Stand-in for FirstFloor.ModernUI (not served): the button that shows one Link in a tab strip
// or in the title bar; its text, colours and enabled state follow the link's properties.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using FirstFloor.ModernUI.Presentation;

namespace FirstFloor.ModernUI.Windows
{
    internal class LinkButton : Button
    {
        private static readonly ColorStringConverter colorString = new ColorStringConverter();

        public LinkButton(Link link)
        {
            Link = link;
            BorderThickness = new Thickness(0);
            Padding = new Thickness(10, 4, 10, 4);
            SetBinding(ContentProperty, new Binding(nameof(Link.DisplayName)) { Source = link });
            SetBinding(IsEnabledProperty, new Binding(nameof(Link.IsEnabled)) { Source = link });
            SetBinding(ForegroundProperty, new Binding(nameof(Link.DisplayNameColor)) { Source = link, Converter = colorString });
            SetBinding(BackgroundProperty, new Binding(nameof(Link.TabSelectColor)) { Source = link, Converter = colorString, FallbackValue = Brushes.Transparent });
        }

        public Link Link { get; }

        // Turns a colour string into a brush; an empty or unreadable string gives no value, so the
        // property falls back to its default.
        private class ColorStringConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string text = value as string;
                if (string.IsNullOrEmpty(text))
                    return DependencyProperty.UnsetValue;
                try
                {
                    return new BrushConverter().ConvertFromInvariantString(text);
                }
                catch (FormatException)
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
