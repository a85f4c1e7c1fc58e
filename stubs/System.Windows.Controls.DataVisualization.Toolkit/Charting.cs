// Stands in for the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Charting): a Chart that draws
// its LineSeries and ColumnSeries as plain WPF shapes (polylines and rectangles) scaled to the data range, with the
// independent values as categories along the bottom, a value axis at the left and a legend at the right.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// Series here is a plain class, not a control, so Title, ItemsSource and the value paths are
    /// CLR properties that a XAML Binding cannot target, whereas in the WPF Toolkit they are
    /// dependency properties.
    /// </summary>
    public abstract class Series
    {
        object title;
        internal event Action Changed;
        public object Title { get { return title; } set { title = value; OnChanged(); } }
        internal void OnChanged() { Changed?.Invoke(); }
    }

    /// <summary>A series whose points are read from ItemsSource: X from IndependentValuePath, Y from DependentValuePath.</summary>
    public abstract class DataPointSeries : Series
    {
        IEnumerable itemsSource;
        string dependentValuePath, independentValuePath;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= Refresh;
                itemsSource = value;
                var now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += Refresh;
                OnChanged();
            }
        }
        public string DependentValuePath { get { return dependentValuePath; } set { dependentValuePath = value; OnChanged(); } }
        public string IndependentValuePath { get { return independentValuePath; } set { independentValuePath = value; OnChanged(); } }

        void Refresh(object sender, NotifyCollectionChangedEventArgs e) { OnChanged(); }

        static object Read(object item, string path)
        {
            foreach (var name in path.Split('.'))
            {
                var p = item == null ? null : TypeDescriptor.GetProperties(item).Find(name, false);
                item = p == null ? null : p.GetValue(item);
            }
            return item;
        }

        /// <summary>The (category, value) pairs; items whose value is missing or not a number are left out.</summary>
        internal IEnumerable<KeyValuePair<string, double>> Points()
        {
            int i = 0;
            foreach (var item in itemsSource ?? new object[0])
            {
                i++;
                var y = string.IsNullOrEmpty(dependentValuePath) ? item : Read(item, dependentValuePath);
                double v;
                if (y == null || y is DBNull || !double.TryParse(Convert.ToString(y, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out v))
                    continue;
                var x = string.IsNullOrEmpty(independentValuePath) ? i : Read(item, independentValuePath);
                // Every independent value becomes a category string, with a DateTime cut to its
                // short date, unlike the WPF Toolkit, which gives a line series with date or
                // numeric independent values a DateTime or linear axis.
                yield return new KeyValuePair<string, double>(x is DateTime ? ((DateTime)x).ToShortDateString() : Convert.ToString(x), v);
            }
        }
    }

    public class LineSeries : DataPointSeries { }

    public class ColumnSeries : DataPointSeries { }

    public class Chart : UserControl
    {
        static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.Goldenrod, Brushes.MediumPurple, Brushes.Teal, Brushes.Sienna };
        readonly TextBlock title = new TextBlock { FontSize = 14, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
        readonly StackPanel legend = new StackPanel { Margin = new Thickness(6), VerticalAlignment = VerticalAlignment.Center };
        readonly Canvas plot = new Canvas { ClipToBounds = true };

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Chart),
            new PropertyMetadata(null, (d, e) => ((Chart)d).Draw()));
        public object Title { get { return GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        public Chart()
        {
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(legend, Dock.Right);
            Content = new DockPanel { Children = { title, legend, plot } };
            plot.SizeChanged += (s, e) => Draw();
            Series.CollectionChanged += (s, e) =>
            {
                foreach (Series x in e.OldItems ?? new Series[0]) x.Changed -= Draw;
                foreach (Series x in e.NewItems ?? new Series[0]) x.Changed += Draw;
                Draw();
            };
        }

        void Draw()
        {
            title.Text = Convert.ToString(Title);
            title.Visibility = Title == null ? Visibility.Collapsed : Visibility.Visible;
            legend.Children.Clear();
            plot.Children.Clear();
            var all = Series.OfType<DataPointSeries>().Select(s => new { s, points = s.Points().ToList() }).ToList();
            for (int i = 0; i < all.Count; i++)
                legend.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2), Children = {
                    new Rectangle { Width = 12, Height = 12, Fill = Palette[i % Palette.Length], Margin = new Thickness(0, 0, 4, 0) },
                    new TextBlock { Text = Convert.ToString(all[i].s.Title) } } });
            var categories = all.SelectMany(a => a.points.Select(p => p.Key)).Distinct().ToList();
            double w = plot.ActualWidth, h = plot.ActualHeight, left = 56, bottom = 22, top = 8;
            if (categories.Count == 0 || w <= left + 10 || h <= bottom + top + 10) return;
            var values = all.SelectMany(a => a.points.Select(p => p.Value)).ToList();
            double min = Math.Min(0, values.Min()), max = Math.Max(0, values.Max());
            if (max == min) max = min + 1;
            double slot = (w - left - 4) / categories.Count;
            Func<double, double> Y = v => top + (max - v) / (max - min) * (h - top - bottom);

            // value axis with five ticks, and the zero line
            for (int t = 0; t <= 4; t++)
            {
                double v = min + (max - min) * t / 4;
                plot.Children.Add(new Line { X1 = left, X2 = w - 4, Y1 = Y(v), Y2 = Y(v), Stroke = Brushes.Gainsboro });
                Place(new TextBlock { Text = v.ToString("G4"), Width = left - 4, TextAlignment = TextAlignment.Right, FontSize = 10 }, 0, Y(v) - 7);
            }
            plot.Children.Add(new Line { X1 = left, X2 = left, Y1 = top, Y2 = h - bottom, Stroke = Brushes.Gray });
            plot.Children.Add(new Line { X1 = left, X2 = w - 4, Y1 = Y(0), Y2 = Y(0), Stroke = Brushes.Gray });
            int every = Math.Max(1, (int)Math.Ceiling(categories.Count * 70 / (w - left)));
            for (int c = 0; c < categories.Count; c += every)
                Place(new TextBlock { Text = categories[c], Width = slot * every, TextAlignment = TextAlignment.Center, FontSize = 10, TextTrimming = TextTrimming.CharacterEllipsis },
                    left + c * slot + slot / 2 - slot * every / 2, h - bottom + 3);

            var columns = all.Where(a => a.s is ColumnSeries).ToList();
            for (int i = 0; i < all.Count; i++)
            {
                var brush = Palette[i % Palette.Length];
                var points = all[i].points;
                if (all[i].s is ColumnSeries)
                {
                    double bar = slot * 0.8 / columns.Count, offset = slot * 0.1 + columns.IndexOf(all[i]) * bar;
                    foreach (var p in points)
                    {
                        double y0 = Y(0), y1 = Y(p.Value);
                        Place(new Rectangle { Width = Math.Max(1, bar - 1), Height = Math.Abs(y1 - y0), Fill = brush, ToolTip = p.Key + ": " + p.Value },
                            left + categories.IndexOf(p.Key) * slot + offset, Math.Min(y0, y1));
                    }
                }
                else
                {
                    var line = new Polyline { Stroke = brush, StrokeThickness = 2 };
                    plot.Children.Add(line);
                    foreach (var p in points)
                    {
                        double x = left + categories.IndexOf(p.Key) * slot + slot / 2, y = Y(p.Value);
                        line.Points.Add(new Point(x, y));
                        Place(new Ellipse { Width = 7, Height = 7, Fill = brush, ToolTip = p.Key + ": " + p.Value }, x - 3.5, y - 3.5);
                    }
                }
            }
        }

        void Place(UIElement e, double x, double y)
        {
            Canvas.SetLeft(e, x);
            Canvas.SetTop(e, y);
            plot.Children.Add(e);
        }
    }
}
