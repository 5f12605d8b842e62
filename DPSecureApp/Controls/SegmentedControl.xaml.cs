/*
 * Runs a segmented selector: a row of buttons, one per item in an observable Segments collection,
 * with a selector element that slides under the chosen button. Any change to the collection, or a
 * new collection instance, tears down and recreates every button through RebuildSegments, which
 * then sizes the selector, recolours the buttons and starts the slide. SelectedIndex is kept
 * inside the collection's range by its own change callback and by the collection handler, and each
 * accepted value recolours the buttons and moves the selector. A click sets the index and raises
 * the bubbling SelectionChanged event, while the add, insert, remove and select helpers shift the
 * index around collection edits.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;

namespace DPSecureApp.Controls
{
    [ContentProperty("Segments")]
    public partial class SegmentedControl : UserControl
    {
        // Dependency Properties
        public static readonly DependencyProperty SegmentsProperty =
            DependencyProperty.Register(
                "Segments", typeof(ObservableCollection<SegmentItem>), typeof(SegmentedControl),
                new PropertyMetadata(null, OnSegmentsChanged));

        /// <summary>
        /// Defaults to 0; OnSelectedIndexChanged pulls out-of-range values back into the collection
        /// while it has items, but lets any value stand when it is empty.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(
                "SelectedIndex", typeof(int), typeof(SegmentedControl),
                new PropertyMetadata(0, OnSelectedIndexChanged));

        public static readonly DependencyProperty SelectorBackgroundProperty =
            DependencyProperty.Register(
                "SelectorBackground", typeof(Brush), typeof(SegmentedControl),
                new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty SelectedForegroundProperty =
            DependencyProperty.Register(
                "SelectedForeground", typeof(Brush), typeof(SegmentedControl),
                new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty UnselectedForegroundProperty =
            DependencyProperty.Register(
                "UnselectedForeground", typeof(Brush), typeof(SegmentedControl),
                new PropertyMetadata(Brushes.Gray));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius", typeof(CornerRadius), typeof(SegmentedControl),
                new PropertyMetadata(new CornerRadius(25)));

        public static readonly DependencyProperty ContainerBackgroundProperty =
            DependencyProperty.Register(
                "ContainerBackground", typeof(Brush), typeof(SegmentedControl),
                new PropertyMetadata(Brushes.LightGray));

        public static readonly DependencyProperty ContainerBorderBrushProperty =
            DependencyProperty.Register(
                "ContainerBorderBrush", typeof(Brush), typeof(SegmentedControl),
                new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty ContainerBorderThicknessProperty =
            DependencyProperty.Register(
                "ContainerBorderThickness", typeof(Thickness), typeof(SegmentedControl),
                new PropertyMetadata(new Thickness(0)));

        public static readonly DependencyProperty SelectorCornerRadiusProperty =
            DependencyProperty.Register(
                "SelectorCornerRadius", typeof(CornerRadius), typeof(SegmentedControl),
                new PropertyMetadata(new CornerRadius(20)));

        /// <summary>
        /// Length of the slide that AnimateSelector runs each time the selection or size changes;
        /// 250 ms by default.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty =
            DependencyProperty.Register(
                "AnimationDuration", typeof(TimeSpan), typeof(SegmentedControl),
                new PropertyMetadata(TimeSpan.FromMilliseconds(250)));

        // Routed Events
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent(
                "SelectionChanged", RoutingStrategy.Bubble,
                typeof(SelectionChangedEventHandler), typeof(SegmentedControl));

        // Buttons created for the segments
        private System.Collections.Generic.List<Button> segmentButtons = new System.Collections.Generic.List<Button>();

        public SegmentedControl()
        {
            // Must run before anything else, because the rebuild and animation code uses the
            // XAML-named ButtonContainer, Selector and SelectorTransform.
            InitializeComponent();

            // Setup events
            this.Loaded += SegmentedControl_Loaded;
            // Layout size changes are handled twice: this handler only rebuilds when the button
            // list is out of step with the collection, while OnRenderSizeChanged resizes and
            // repositions the selector.
            this.SizeChanged += SegmentedControl_SizeChanged;
        }

        // Properties
        public ObservableCollection<SegmentItem> Segments
        {
            get
            {
                // Created on first read, so callers and XAML content never see null; storing it
                // through SetValue fires OnSegmentsChanged, which subscribes to the new collection
                // and runs a first, empty rebuild.
                var segments = (ObservableCollection<SegmentItem>)GetValue(SegmentsProperty);
                if (segments == null)
                {
                    segments = new ObservableCollection<SegmentItem>();
                    SetValue(SegmentsProperty, segments);
                }
                return segments;
            }
            set { SetValue(SegmentsProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public Brush SelectorBackground
        {
            get { return (Brush)GetValue(SelectorBackgroundProperty); }
            set { SetValue(SelectorBackgroundProperty, value); }
        }

        public Brush SelectedForeground
        {
            get { return (Brush)GetValue(SelectedForegroundProperty); }
            set { SetValue(SelectedForegroundProperty, value); }
        }

        public Brush UnselectedForeground
        {
            get { return (Brush)GetValue(UnselectedForegroundProperty); }
            set { SetValue(UnselectedForegroundProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Brush ContainerBackground
        {
            get { return (Brush)GetValue(ContainerBackgroundProperty); }
            set { SetValue(ContainerBackgroundProperty, value); }
        }

        public Brush ContainerBorderBrush
        {
            get { return (Brush)GetValue(ContainerBorderBrushProperty); }
            set { SetValue(ContainerBorderBrushProperty, value); }
        }

        public Thickness ContainerBorderThickness
        {
            get { return (Thickness)GetValue(ContainerBorderThicknessProperty); }
            set { SetValue(ContainerBorderThicknessProperty, value); }
        }

        public CornerRadius SelectorCornerRadius
        {
            get { return (CornerRadius)GetValue(SelectorCornerRadiusProperty); }
            set { SetValue(SelectorCornerRadiusProperty, value); }
        }

        public TimeSpan AnimationDuration
        {
            get { return (TimeSpan)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        // Events
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        // Methods
        private void Segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Update UI when segments change
            if (Segments.Count == 0)
            {
                // -1 marks "no selection"; with zero segments the index callback accepts it,
                // recolours nothing and skips the animation.
                SelectedIndex = -1;
            }
            else if (SelectedIndex >= Segments.Count)
            {
                SelectedIndex = Segments.Count - 1;
            }
            else if (SelectedIndex < 0 && Segments.Count > 0)
            {
                SelectedIndex = 0;
            }

            // Clamping runs before the rebuild, so its colour update reaches the old buttons.
            // RebuildSegments recolours the new ones and moves the selector to the new width.
            RebuildSegments();
        }

        private void SegmentedControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Waits until the control is loaded, so ActualWidth is usually known and the selector
            // gets a real width and position.
            if (Segments?.Count > 0)
            {
                RebuildSegments();
            }
        }

        private void SegmentedControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Compares counts only, so a resize after a normal rebuild does not recreate the
            // buttons.
            if (Segments?.Count > 0 && segmentButtons.Count != Segments.Count)
            {
                RebuildSegments();
            }
        }

        private static void OnSegmentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SegmentedControl;
            if (control != null)
            {
                // Unsubscribe from previous collection change event
                var oldCollection = e.OldValue as ObservableCollection<SegmentItem>;
                if (oldCollection != null)
                {
                    // Detaching from the old collection stops its later edits from rebuilding this
                    // control.
                    oldCollection.CollectionChanged -= control.Segments_CollectionChanged;
                }

                // Subscribe to new collection change event
                var newCollection = e.NewValue as ObservableCollection<SegmentItem>;
                if (newCollection != null)
                {
                    newCollection.CollectionChanged += control.Segments_CollectionChanged;
                    // The index is brought into the new collection's range, as the collection
                    // handler does, so a shorter collection leaves no stale index behind.
                    if (newCollection.Count > 0)
                        control.SelectedIndex = Math.Max(0, Math.Min(control.SelectedIndex, newCollection.Count - 1));
                }

                // Runs even when the new value is null; the rebuild then just clears the buttons.
                control.RebuildSegments();
            }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SegmentedControl;
            if (control != null)
            {
                // When a value is clamped below, the corrected value re-enters this callback, and
                // the early return stops the out-of-range value from being used to colour buttons
                // or place the selector.
                int newIndex = (int)e.NewValue;
                if (control.Segments?.Count > 0)
                {
                    if (newIndex < 0)
                    {
                        control.SelectedIndex = 0;
                        return;
                    }
                    if (newIndex >= control.Segments.Count)
                    {
                        control.SelectedIndex = control.Segments.Count - 1;
                        return;
                    }
                }

                // Only a value that passed the range checks gets here, so the selected button's
                // colour and the selector's target always agree.
                control.UpdateSelection();
                control.AnimateSelector();
            }
        }

        private void SegmentButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // Buttons are built in the same order as Segments, so the button's position in
                // segmentButtons is also its segment's index.
                int newIndex = segmentButtons.IndexOf(button);
                // Clicking the segment that is already selected does nothing and raises no event.
                if (newIndex >= 0 && newIndex != SelectedIndex)
                {
                    int oldIndex = SelectedIndex;
                    // The index is set before the event is raised, so handlers read the new
                    // SelectedIndex; only clicks raise SelectionChanged, not code that sets the
                    // index directly.
                    SelectedIndex = newIndex;

                    // Raise SelectionChanged event
                    var args = new SelectionChangedEventArgs(
                        SelectionChangedEvent,
                        new[] { Segments[oldIndex] },
                        new[] { Segments[newIndex] });
                    RaiseEvent(args);
                }
            }
        }

        // Public methods for working with segments
        public SegmentItem AddSegment(object content, object tag = null)
        {
            // Appending through Segments fires CollectionChanged, which clamps the index and
            // rebuilds all buttons.
            var segment = new SegmentItem
            {
                Content = content,
                Tag = tag
            };

            Segments.Add(segment);
            return segment;
        }

        public SegmentItem InsertSegment(int index, object content, object tag = null)
        {
            var segment = new SegmentItem
            {
                Content = content,
                Tag = tag
            };

            // Inserting at Count is allowed and appends the segment.
            if (index < 0 || index > Segments.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            Segments.Insert(index, segment);

            // Adjust selected index if needed
            if (SelectedIndex >= index)
            {
                // Keeps the same item selected after it shifts right: selected 1, insert at 0,
                // index becomes 2. Into an empty list, the collection handler first moves the
                // index to 0, this makes it 1, and the index callback clamps it back to 0.
                SelectedIndex++;
            }

            return segment;
        }

        public void RemoveSegmentAt(int index)
        {
            if (index < 0 || index >= Segments.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // The collection handler runs inside this call, clamping the index and rebuilding
            // before the adjustments below.
            Segments.RemoveAt(index);

            // Adjust selected index if needed
            if (SelectedIndex > index)
            {
                // Follows the selected item as it shifts left: with three items, selected 1,
                // removing 0 leaves the index at 1 after the handler, and it then becomes 0, still
                // the same item.
                SelectedIndex--;
            }
            else if (SelectedIndex == index)
            {
                // If the removed segment was selected, select a valid segment
                SelectedIndex = Math.Max(0, Math.Min(SelectedIndex, Segments.Count - 1));
            }
        }

        public bool RemoveSegment(SegmentItem item)
        {
            // Uses the collection's equality lookup, so the first matching item is removed; an
            // absent item returns false and changes nothing.
            int index = Segments.IndexOf(item);
            if (index >= 0)
            {
                RemoveSegmentAt(index);
                return true;
            }
            return false;
        }

        public void ClearSegments()
        {
            Segments.Clear();
            // Clear first sets the index to -1 through the collection handler; this then sets 0,
            // which the callback accepts because the collection is empty.
            SelectedIndex = 0;
        }

        public SegmentItem FindSegmentByTag(object tag)
        {
            // Object.Equals handles null on either side, so a null tag finds the first segment
            // whose tag is null; null is returned when nothing matches.
            return Segments.FirstOrDefault(item => Object.Equals(item.Tag, tag));
        }

        public bool SelectByTag(object tag)
        {
            // The first segment with an equal tag wins, and selecting it goes through the index
            // callback but raises no SelectionChanged.
            for (int i = 0; i < Segments.Count; i++)
            {
                if (Object.Equals(Segments[i].Tag, tag))
                {
                    SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        // Private methods
        private void RebuildSegments()
        {
            // All buttons are recreated on every rebuild; the old ones are dropped together with
            // their Click handlers.
            ButtonContainer.Children.Clear();
            segmentButtons.Clear();

            if (Segments?.Count > 0)
            {
                // One column per segment, so each button gets an equal share of the width,
                // matching the selector width used below.
                ButtonContainer.Columns = Segments.Count;

                for (int i = 0; i < Segments.Count; i++)
                {
                    var segment = Segments[i];
                    var button = new Button();

                    // Standard binding
                    var binding = new System.Windows.Data.Binding("Content")
                    {
                        Source = segment,
                        Mode = System.Windows.Data.BindingMode.OneWay
                    };
                    // Content comes through a one-way binding to the item, while Tag and FontSize
                    // below are copied once and only refreshed by the next rebuild.
                    button.SetBinding(ContentControl.ContentProperty, binding);

                    button.Tag = segment.Tag;
                    button.FontSize = FontSize;

                    try
                    {
                        // FindResource throws when the key is not found; the catch block then
                        // styles the button by hand, and it also catches any other failure in this
                        // lookup.
                        button.Style = (Style)FindResource("SegmentButtonStyle");
                    }
                    catch
                    {
                        // Fallback if Style not found
                        button.Background = Brushes.Transparent;
                        button.BorderThickness = new Thickness(0);
                        button.FontWeight = FontWeights.SemiBold;
                        button.FontFamily = new FontFamily("Arial");
                        button.HorizontalContentAlignment = HorizontalAlignment.Center;
                        button.VerticalContentAlignment = VerticalAlignment.Center;
                    }

                    button.Click += SegmentButton_Click;

                    segmentButtons.Add(button);
                    ButtonContainer.Children.Add(button);
                }

                // Size, colour and position are applied only after every button exists, because
                // UpdateSelection walks segmentButtons and the selector's geometry depends on the
                // segment count.
                UpdateSelectorSize();
                UpdateSelection();
                AnimateSelector();
            }
        }

        private void UpdateSelectorSize()
        {
            if (Segments?.Count > 0)
            {
                // Each segment gets an equal share: 300 wide with 3 segments gives a 100-wide
                // selector. Before layout, ActualWidth is 0 and so is the width, until
                // OnRenderSizeChanged calls this again.
                Selector.Width = ActualWidth / Segments.Count;
            }
        }

        private void UpdateSelection()
        {
            if (segmentButtons.Count == 0) return;

            for (int i = 0; i < segmentButtons.Count; i++)
            {
                // Colours are read each time from the brush properties, so a new brush shows up
                // only on the next selection change or rebuild.
                segmentButtons[i].Foreground = (i == SelectedIndex) ? SelectedForeground : UnselectedForeground;
            }
        }

        private void AnimateSelector()
        {
            // Skipped before layout, when ActualWidth is 0, because every target position would
            // then be 0.
            if (Segments?.Count > 0 && ActualWidth > 0)
            {
                double segmentWidth = ActualWidth / Segments.Count;
                // Width 300, 3 segments, index 2: each segment is 100 wide, so the selector slides
                // to X = 200.
                double targetPosition = SelectedIndex * segmentWidth;

                // With no From value the animation starts from the current animated X, so a new
                // selection made mid-slide continues smoothly from where the selector is.
                var animation = new DoubleAnimation
                {
                    To = targetPosition,
                    Duration = new Duration(AnimationDuration),
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                };

                // Replaces any running animation on X, and the held end value keeps the selector
                // in place after the slide ends.
                SelectorTransform.BeginAnimation(TranslateTransform.XProperty, animation);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // A resize changes the segment width, so the selector is resized and slid to the
            // selected segment's new offset.
            UpdateSelectorSize();
            AnimateSelector();
        }
    }
}
