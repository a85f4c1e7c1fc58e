// Stands in for CheckComboBox and CheckListBox of the Xceed Extended WPF Toolkit: a list with a check box per item;
// the checked items are kept in SelectedItems and read/set as one comma-joined string of their ValueMemberPath values.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ItemSelectionChangedEventArgs : RoutedEventArgs
    {
        public ItemSelectionChangedEventArgs(object item, bool isSelected) { Item = item; IsSelected = isSelected; }
        public object Item { get; private set; }
        public bool IsSelected { get; private set; }
    }

    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

    /// <summary>
    /// Unlike the toolkit's selectors, which derive from ItemsControl, this stub is a UserControl
    /// holding its own StackPanel of check boxes, and it always joins and splits SelectedValue on a
    /// fixed comma, while the toolkit's version has a Delimiter property (comma by default).
    /// </summary>
    public abstract class CheckSelector : UserControl
    {
        static CheckSelector Me(DependencyObject d) { return (CheckSelector)d; }
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CheckSelector),
            new PropertyMetadata(null, (d, e) => Me(d).Rebuild()));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(CheckSelector),
            new PropertyMetadata(null, (d, e) => Me(d).Rebuild()));
        public static readonly DependencyProperty SelectedMemberPathProperty = DependencyProperty.Register("SelectedMemberPath", typeof(string), typeof(CheckSelector),
            new PropertyMetadata(null, (d, e) => Me(d).Rebuild()));
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(CheckSelector),
            new PropertyMetadata(null, (d, e) => Me(d).Rebuild()));
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(string), typeof(CheckSelector),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => { if (!Me(d).busy) Me(d).SelectFromValue(); }));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMemberPath { get { return (string)GetValue(DisplayMemberPathProperty); } set { SetValue(DisplayMemberPathProperty, value); } }
        /// <summary>A bool member of the items that mirrors each item's check; other member types are not written.</summary>
        public string SelectedMemberPath { get { return (string)GetValue(SelectedMemberPathProperty); } set { SetValue(SelectedMemberPathProperty, value); } }
        public string ValueMemberPath { get { return (string)GetValue(ValueMemberPathProperty); } set { SetValue(ValueMemberPathProperty, value); } }
        public string SelectedValue { get { return (string)GetValue(SelectedValueProperty); } set { SetValue(SelectedValueProperty, value); } }
        public IList SelectedItems { get; } = new ObservableCollection<object>();
        /// <summary>The display texts of the checked items, comma-joined.</summary>
        public string Text { get; private set; }
        /// <summary>
        /// A plain CLR event in this stub, raised only when a user's click toggles a box, not when
        /// SelectedValue or ItemsSource changes; the toolkit's ItemSelectionChanged is a routed
        /// event.
        /// </summary>
        public event ItemSelectionChangedEventHandler ItemSelectionChanged;

        protected readonly StackPanel List = new StackPanel();
        bool busy;

        static object Read(object item, string path)
        {
            if (string.IsNullOrEmpty(path) || item == null) return item;
            foreach (var name in path.Split('.'))
            {
                var p = item == null ? null : TypeDescriptor.GetProperties(item).Find(name, false);
                item = p == null ? null : p.GetValue(item);
            }
            return item;
        }

        PropertyDescriptor BoolMember(object item)
        {
            var p = string.IsNullOrEmpty(SelectedMemberPath) ? null : TypeDescriptor.GetProperties(item).Find(SelectedMemberPath, false);
            return p != null && p.PropertyType == typeof(bool) ? p : null;
        }

        string ValueOf(object item) { return Convert.ToString(Read(item, ValueMemberPath)); }
        CheckBox[] Boxes { get { return List.Children.OfType<CheckBox>().ToArray(); } }

        void Rebuild()
        {
            busy = true;
            List.Children.Clear();
            bool fromMembers = false;
            var wanted = (SelectedValue ?? "").Split(',');
            foreach (var item in ItemsSource ?? new object[0])
            {
                var member = BoolMember(item);
                fromMembers |= member != null;
                var box = new CheckBox { Content = Read(item, DisplayMemberPath), Tag = item, Margin = new Thickness(2),
                    IsChecked = member != null ? (bool)member.GetValue(item) : wanted.Contains(ValueOf(item)) };
                box.Checked += (s, e) => Toggle(box);
                box.Unchecked += (s, e) => Toggle(box);
                List.Children.Add(box);
            }
            busy = false;
            Gather(fromMembers);
        }

        void SelectFromValue()
        {
            if (ItemsSource == null) return;
            busy = true;
            var wanted = (SelectedValue ?? "").Split(',');
            foreach (var box in Boxes)
            {
                box.IsChecked = wanted.Contains(ValueOf(box.Tag));
                var member = BoolMember(box.Tag);
                if (member != null && !member.IsReadOnly) member.SetValue(box.Tag, box.IsChecked == true);
            }
            busy = false;
            Gather(false);
        }

        void Toggle(CheckBox box)
        {
            if (busy) return;
            bool on = box.IsChecked == true;
            var member = BoolMember(box.Tag);
            if (member != null && !member.IsReadOnly) member.SetValue(box.Tag, on);
            Gather(true);
            ItemSelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs(box.Tag, on));
        }

        /// <summary>Collects the checked items; writes SelectedValue when the checks (not SelectedValue) decided them.</summary>
        void Gather(bool writeValue)
        {
            var on = Boxes.Where(b => b.IsChecked == true).ToArray();
            SelectedItems.Clear();
            foreach (var b in on) SelectedItems.Add(b.Tag);
            Text = string.Join(",", on.Select(b => Convert.ToString(b.Content)));
            if (writeValue)
            {
                busy = true;
                SelectedValue = string.Join(",", on.Select(b => ValueOf(b.Tag)));
                busy = false;
            }
            OnTextChanged();
        }

        protected virtual void OnTextChanged() { }
    }

    public class CheckListBox : CheckSelector
    {
        public CheckListBox()
        {
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1),
                Child = new ScrollViewer { Content = List, VerticalScrollBarVisibility = ScrollBarVisibility.Auto } };
        }
    }

    /// <summary>A drop-down that shows the checked items' texts and opens the check list.</summary>
    public class CheckComboBox : CheckSelector
    {
        readonly TextBlock shown = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center };

        public CheckComboBox()
        {
            var arrow = new TextBlock { Text = "▼", FontSize = 9, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(arrow, Dock.Right);
            var toggle = new ToggleButton { HorizontalContentAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(3, 1, 3, 1),
                Content = new DockPanel { Children = { arrow, shown } } };
            var popup = new Popup { PlacementTarget = toggle, StaysOpen = false,
                Child = new Border { Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1),
                    Child = new ScrollViewer { Content = List, MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto } } };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = toggle, Mode = BindingMode.TwoWay });
            popup.SetBinding(MinWidthProperty, new Binding("ActualWidth") { Source = this });
            Content = new Grid { Children = { toggle, popup } };
        }

        protected override void OnTextChanged() { shown.Text = Text; }
    }
}
