/*
 * Holds a content object and a tag object, and raises PropertyChanged with the property's name
 * whenever either setter stores a different value, so bound views can refresh.
 */
using System.ComponentModel;

namespace DPSecureApp.Controls
{

public class SegmentItem: INotifyPropertyChanged
  {
    private object _content;
    private object _tag;

    public object Content
    {
        get => _content;
        set
        {
            // Objects compare by reference here, so two boxed copies of one value still count as a
            // change.
            if (_content!=value)
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }
    }

    public object Tag
    {
        get => _tag;
        set
        {
            if (_tag!=value)
            {
                _tag = value;
                OnPropertyChanged("Tag");
            }
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
 }
