// Stand-in for FirstFloor.ModernUI (not served): Link and LinkCollection, the entries of a tab
// strip (ModernTab.Links) or of the title bar (ModernWindow.TitleLinks).
// A FrameworkContentElement, so the program's XAML can name each link with x:Name and FindName it.
// DisplayNameColor, TabSelectColor and IsEnabled are members of the program's customised build.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace FirstFloor.ModernUI.Presentation
{
    public class Link : FrameworkContentElement
    {
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register(nameof(DisplayName), typeof(string), typeof(Link));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(Link));

        public static readonly DependencyProperty DisplayNameColorProperty =
            DependencyProperty.Register(nameof(DisplayNameColor), typeof(string), typeof(Link));

        public static readonly DependencyProperty TabSelectColorProperty =
            DependencyProperty.Register(nameof(TabSelectColor), typeof(string), typeof(Link));

        // The text shown in the strip.
        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        // The page the link opens, e.g. "/Pages/Status.xaml".
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        // Text colour of the link as a colour string ("#ededed", "Black"); empty or unreadable
        // strings leave the default colour.
        public string DisplayNameColor
        {
            get { return (string)GetValue(DisplayNameColorProperty); }
            set { SetValue(DisplayNameColorProperty, value); }
        }

        // Background colour of the link's tab as a colour string; empty means no background.
        public string TabSelectColor
        {
            get { return (string)GetValue(TabSelectColorProperty); }
            set { SetValue(TabSelectColorProperty, value); }
        }

        // IsEnabled comes from ContentElement: a disabled link cannot be clicked.
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }
}
