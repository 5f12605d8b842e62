// Stand-in for FirstFloor.ModernUI (not served): the argument of ModernTab.SelectedSourceChanged.
using System;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class SourceEventArgs : EventArgs
    {
        public SourceEventArgs(Uri source)
        {
            Source = source;
        }

        // The newly selected page.
        public Uri Source { get; }
    }
}
