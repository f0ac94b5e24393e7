// Stand-in of the phone's controls and toolkit: toggle switch, list picker, pivot and progress bar keep their values and raise their events.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public enum ListPickerMode
    {
        Normal,
        Expanded,
        Full
    }

    /// <summary>
    /// A toggle button with a header: checking raises Checked, unchecking Unchecked.
    /// </summary>
    public partial class ToggleSwitch : System.Windows.Controls.Primitives.ToggleButton
    {
        public object Header { get; set; }
    }

    /// <summary>
    /// Items are the ItemsSource's when one is set, else those added to Items.
    /// </summary>
    public partial class ListPicker : Control
    {
        private readonly ObservableCollection<object> _items = new ObservableCollection<object>();
        private IEnumerable _itemsSource;
        private int _selectedIndex = -1;

        public object Header { get; set; }

        public ListPickerMode ListPickerMode { get; set; }

        public string DisplayMemberPath { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public DataTemplate FullModeItemTemplate { get; set; }

        public object FullModeHeader { get; set; }

        public ObservableCollection<object> Items
        {
            get { return _items; }
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                _items.Clear();

                foreach (object item in value ?? new object[0])
                {
                    _items.Add(item);
                }

                SelectedIndex = _items.Count > 0 ? 0 : -1;
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Here a bad index throws ArgumentOutOfRangeException, and -1 is accepted even
                // while there are items. The toolkit's ListPicker throws InvalidOperationException
                // for both cases.
                if (value < -1 || value >= _items.Count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                if (value == _selectedIndex)
                {
                    return;
                }

                object removed = SelectedItem;
                _selectedIndex = value;

                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(
                        removed != null ? new List<object> { removed } : new List<object>(),
                        SelectedItem != null ? new List<object> { SelectedItem } : new List<object>()));
                }
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 ? _items[_selectedIndex] : null; }
            set
            {
                int index = _items.IndexOf(value);

                if (index < 0)
                {
                    throw new InvalidOperationException("SelectedItem must always be set to a valid value.");
                }

                SelectedIndex = index;
            }
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The text an item shows: its DisplayMemberPath property, else the item itself.
        /// </summary>
        public string DisplayText(object item)
        {
            if (item == null || string.IsNullOrEmpty(DisplayMemberPath))
            {
                return Convert.ToString(item);
            }

            System.Reflection.PropertyInfo property = item.GetType().GetProperty(DisplayMemberPath);
            return Convert.ToString(property != null ? property.GetValue(item, null) : item);
        }
    }

    public partial class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public partial class Pivot : Control, IHasLogicalChildren
    {
        private readonly UIElementCollection _items;
        private int _selectedIndex;

        public Pivot()
        {
            _items = new UIElementCollection(this);
        }

        public object Title { get; set; }

        public UIElementCollection Items
        {
            get { return _items; }
        }

        public IEnumerable<DependencyObject> LogicalChildren
        {
            get { return _items.Cast<DependencyObject>(); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value == _selectedIndex)
                {
                    return;
                }

                object removed = SelectedItem;
                _selectedIndex = value;

                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new SelectionChangedEventArgs(new List<object> { removed }, new List<object> { SelectedItem }));
                }
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < _items.Count ? _items[_selectedIndex] : null; }
        }

        public event SelectionChangedEventHandler SelectionChanged;
    }

    public partial class PerformanceProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }
}
