// Stands in for the up-down and date/time inputs of the Xceed Extended WPF Toolkit (IntegerUpDown, DoubleUpDown,
// DateTimeUpDown, DateTimePicker, TimePicker): a text box with spin buttons; the value is clamped to Minimum..Maximum.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public abstract class UpDownBase<T> : UserControl where T : struct
    {
        static readonly T Low = (T)typeof(T).GetField("MinValue").GetValue(null), High = (T)typeof(T).GetField("MaxValue").GetValue(null);
        static UpDownBase<T> Me(DependencyObject d) { return (UpDownBase<T>)d; }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => { Me(d).ShowText(); Me(d).ValueChanged?.Invoke(d, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue)); },
                (d, v) => Me(d).Clamp((T?)v)));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(T), typeof(UpDownBase<T>),
            new PropertyMetadata(Low, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(T), typeof(UpDownBase<T>),
            new PropertyMetadata(High, (d, e) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(UpDownBase<T>),
            new PropertyMetadata(null, (d, e) => Me(d).ShowText()));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(UpDownBase<T>),
            new PropertyMetadata(false, (d, e) => { Me(d).TextBox.IsReadOnly = (bool)e.NewValue; foreach (var b in Me(d).Buttons) b.IsEnabled = !(bool)e.NewValue; }));

        public T? Value { get { return (T?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public T Minimum { get { return (T)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public T Maximum { get { return (T)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public string FormatString { get { return (string)GetValue(FormatStringProperty); } set { SetValue(FormatStringProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        protected readonly TextBox TextBox = new TextBox { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
        protected readonly DockPanel Panel = new DockPanel();
        protected readonly List<UIElement> Buttons = new List<UIElement>();

        protected UpDownBase()
        {
            Focusable = true;
            var spin = new UniformGrid { Columns = 1, Width = 16 };
            foreach (var sign in new[] { 1, -1 })
            {
                var b = new RepeatButton { Content = sign > 0 ? "▴" : "▾", Padding = new Thickness(0), FontSize = 9, Focusable = false };
                b.Click += (s, e) => Step(sign);
                spin.Children.Add(b);
                Buttons.Add(b);
            }
            DockPanel.SetDock(spin, Dock.Right);
            Panel.Children.Add(spin);
            Panel.Children.Add(TextBox);
            TextBox.LostKeyboardFocus += (s, e) => Commit();
            TextBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Up || e.Key == Key.Down) { Step(e.Key == Key.Up ? 1 : -1); e.Handled = true; }
                else if (e.Key == Key.Enter) Commit();
            };
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = Panel };
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this) TextBox.Focus();
        }

        /// <summary>The value one step up (sign 1) or down (sign -1) from v.</summary>
        protected abstract T Add(T v, int sign);
        protected abstract bool TryParse(string text, out T v);
        protected abstract string ToText(T v);
        /// <summary>Where a step starts when there is no value yet.</summary>
        protected virtual T Start { get { return default(T); } }

        object Clamp(T? v)
        {
            if (!v.HasValue) return v;
            var c = Comparer<T>.Default;
            if (c.Compare(v.Value, Minimum) < 0) return Minimum;
            if (c.Compare(v.Value, Maximum) > 0) return Maximum;
            return v;
        }

        protected void Step(int sign)
        {
            if (IsReadOnly || !IsEnabled) return;
            Commit();
            Value = Value.HasValue ? Add(Value.Value, sign) : Start;
        }

        void Commit()
        {
            T v;
            if (string.IsNullOrWhiteSpace(TextBox.Text)) Value = null;
            else if (TryParse(TextBox.Text.Trim(), out v)) Value = v;
            ShowText();
        }

        protected void ShowText() { TextBox.Text = Value.HasValue ? ToText(Value.Value) : ""; }
    }

    public abstract class NumericUpDown<T> : UpDownBase<T> where T : struct, IFormattable
    {
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T), typeof(NumericUpDown<T>),
            new PropertyMetadata((T)Convert.ChangeType(1, typeof(T))));
        public T Increment { get { return (T)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }
        protected NumericUpDown() { TextBox.HorizontalContentAlignment = HorizontalAlignment.Right; }
        protected override string ToText(T v) { return v.ToString(FormatString, CultureInfo.CurrentCulture); }
    }

    public class IntegerUpDown : NumericUpDown<int>
    {
        protected override int Add(int v, int sign) { return (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, v + (long)sign * Increment)); }
        protected override bool TryParse(string text, out int v) { return int.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out v); }
    }

    public class DoubleUpDown : NumericUpDown<double>
    {
        protected override double Add(double v, int sign) { return Math.Round(v + sign * Increment, 10); }
        protected override bool TryParse(string text, out double v) { return double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out v); }
    }

    /// <summary>
    /// The stub has only these four formats; the toolkit's DateTimeFormat also has others, such as
    /// LongDate, LongTime and SortableDateTime.
    /// </summary>
    public enum DateTimeFormat { Custom, FullDateTime, ShortDate, ShortTime }

    public class DateTimeUpDown : UpDownBase<DateTime>
    {
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(DateTimeFormat), typeof(DateTimeUpDown),
            new PropertyMetadata(DateTimeFormat.FullDateTime, (d, e) => ((DateTimeUpDown)d).ShowText()));
        public DateTimeFormat Format { get { return (DateTimeFormat)GetValue(FormatProperty); } set { SetValue(FormatProperty, value); } }

        string Pattern { get { return Format == DateTimeFormat.Custom ? FormatString : new[] { null, "F", "d", "t" }[(int)Format]; } }
        protected override string ToText(DateTime v) { return v.ToString(Pattern, CultureInfo.CurrentCulture); }
        protected override bool TryParse(string text, out DateTime v)
        {
            return DateTime.TryParseExact(text, Pattern ?? "G", CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out v)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out v);
        }
        /// <summary>
        /// The stub always steps by a whole day, wherever the caret is. The toolkit's
        /// DateTimeUpDown steps the date or time part that is selected in the text.
        /// </summary>
        protected override DateTime Add(DateTime v, int sign) { return v.AddDays(sign); }
        protected override DateTime Start { get { return DateTime.Now; } }
    }

    /// <summary>A DateTimeUpDown with a calendar drop-down that sets the date and keeps the time of day.</summary>
    public class DateTimePicker : DateTimeUpDown
    {
        public DateTimePicker()
        {
            var toggle = new ToggleButton { Content = "▼", FontSize = 9, Width = 18, Focusable = false };
            var calendar = new System.Windows.Controls.Calendar();
            var popup = new Popup { Child = calendar, PlacementTarget = this, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = toggle, Mode = BindingMode.TwoWay });
            popup.Opened += (s, e) => { calendar.SelectedDate = Value; calendar.DisplayDate = Value ?? DateTime.Today; };
            calendar.SelectedDatesChanged += (s, e) =>
            {
                if (!popup.IsOpen || !calendar.SelectedDate.HasValue) return;
                Value = calendar.SelectedDate.Value.Date + (Value ?? DateTime.Now).TimeOfDay;
                popup.IsOpen = false;
                Mouse.Capture(null);
            };
            DockPanel.SetDock(toggle, Dock.Right);
            Panel.Children.Insert(0, toggle);
            Panel.Children.Insert(0, popup);
            Buttons.Add(toggle);
        }
    }

    /// <summary>A time input: steps by minutes, shows the short time by default.</summary>
    public class TimePicker : DateTimeUpDown
    {
        public TimePicker() { Format = DateTimeFormat.ShortTime; }
        /// <summary>
        /// The stub always steps by one minute. The toolkit's TimePicker also has a drop-down list
        /// of times.
        /// </summary>
        protected override DateTime Add(DateTime v, int sign) { return v.AddMinutes(sign); }
    }
}
