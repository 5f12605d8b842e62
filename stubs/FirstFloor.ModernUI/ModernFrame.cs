// Stand-in for FirstFloor.ModernUI (not served): ModernFrame, a content host. Content can be set
// directly, or Source names a page (relative pack URI) that is loaded and shown. Each page is
// loaded once per frame and shown again when its URI is selected again, so a page keeps its state.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernFrame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(ModernFrame),
                new PropertyMetadata(null, (d, e) => ((ModernFrame)d).ShowPage((Uri)e.NewValue)));

        private readonly Dictionary<string, object> pages = new Dictionary<string, object>();

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private void ShowPage(Uri source)
        {
            if (source == null)
            {
                Content = null;
                return;
            }
            object page;
            if (!pages.TryGetValue(source.OriginalString, out page))
            {
                page = PageLoader.Load(source);
                pages[source.OriginalString] = page;
            }
            Content = page;
        }
    }
}
