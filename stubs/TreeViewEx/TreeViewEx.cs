// Stands in for the TreeViewEx library's multi-select tree: a TreeView whose SelectedItems keeps the selected data
// items; a click selects one item, Ctrl+click adds or removes one; the extra selections are highlighted.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class TreeViewEx : TreeView
    {
        static readonly Brush Mark = new SolidColorBrush(Color.FromArgb(0x60, 0x33, 0x99, 0xFF));
        readonly Dictionary<object, TreeViewItem> marked = new Dictionary<object, TreeViewItem>();

        /// <summary>The selected data items, in the order they were selected.</summary>
        public IList SelectedItems { get; } = new ObservableCollection<object>();

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var source = e.OriginalSource as DependencyObject;
            TreeViewItem container = null;
            for (var d = source; d != null && d != this; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                if (d is ToggleButton) return; // the expander arrow only opens or closes a node
                if ((container = d as TreeViewItem) != null) break;
            }
            if (container == null) return;
            var owner = ItemsControlFromItemContainer(container);
            var item = owner == null ? container : owner.ItemContainerGenerator.ItemFromContainer(container);
            Select(item, container, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            // Keyboard moves select the one item; mouse clicks are handled on the button press above.
            if (Mouse.LeftButton != MouseButtonState.Pressed && e.NewValue != null)
                Select(e.NewValue, null, false);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Reset) Select(null, null, false);
        }

        void Select(object item, TreeViewItem container, bool add)
        {
            if (!add)
            {
                foreach (var c in marked.Values) c.ClearValue(BackgroundProperty);
                marked.Clear();
                SelectedItems.Clear();
            }
            else if (SelectedItems.Contains(item))
            {
                SelectedItems.Remove(item);
                TreeViewItem c;
                if (marked.TryGetValue(item, out c)) c.ClearValue(BackgroundProperty);
                marked.Remove(item);
                return;
            }
            if (item == null) return;
            SelectedItems.Add(item);
            if (container != null)
            {
                container.Background = Mark;
                marked[item] = container;
            }
        }
    }
}
