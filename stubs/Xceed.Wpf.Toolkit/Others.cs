// Stands in for ColorPicker and BusyIndicator of the Xceed Extended WPF Toolkit: a colour chooser over the named
// WPF colours, and a wait overlay that shows BusyContent while IsBusy.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// This stub offers only a palette of the named WPF colours, without Transparent; the toolkit's
    /// ColorPicker also has an advanced colour canvas and lets the user enter colour values.
    /// </summary>
    public class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).swatch.Fill = e.NewValue == null ? null : new SolidColorBrush((Color)e.NewValue)));
        public Color? SelectedColor { get { return (Color?)GetValue(SelectedColorProperty); } set { SetValue(SelectedColorProperty, value); } }
        /// <summary>The colour as text (#AARRGGBB) that ColorConverter reads back.</summary>
        public string SelectedColorText { get { return SelectedColor.HasValue ? SelectedColor.Value.ToString() : ""; } }

        readonly Rectangle swatch = new Rectangle { Height = 14, Stroke = Brushes.Gray };

        public ColorPicker()
        {
            var toggle = new ToggleButton { Content = swatch, HorizontalContentAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(3) };
            var palette = new WrapPanel { Width = 240 };
            var popup = new Popup { PlacementTarget = toggle, StaysOpen = false,
                Child = new Border { Background = SystemColors.WindowBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = palette } };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = toggle, Mode = BindingMode.TwoWay });
            foreach (var p in typeof(Colors).GetProperties().Where(p => p.Name != "Transparent"))
            {
                var c = (Color)p.GetValue(null);
                var b = new Button { Width = 20, Height = 20, Margin = new Thickness(1), Background = new SolidColorBrush(c), ToolTip = p.Name };
                b.Click += (s, e) => { SelectedColor = c; popup.IsOpen = false; };
                palette.Children.Add(b);
            }
            Content = new Grid { Children = { toggle, popup } };
        }
    }

    /// <summary>
    /// The overlay appears as soon as IsBusy is true, while the toolkit's BusyIndicator first waits
    /// for its DisplayAfter delay.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("请稍候..."));
        public bool IsBusy { get { return (bool)GetValue(IsBusyProperty); } set { SetValue(IsBusyProperty, value); } }
        public object BusyContent { get { return GetValue(BusyContentProperty); } set { SetValue(BusyContentProperty, value); } }

        static readonly ControlTemplate template = MakeTemplate();

        static ControlTemplate MakeTemplate()
        {
            var parent = new RelativeSource(RelativeSourceMode.TemplatedParent);
            var message = new FrameworkElementFactory(typeof(ContentPresenter));
            message.SetBinding(ContentPresenter.ContentProperty, new Binding("BusyContent") { RelativeSource = parent });
            message.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            var bar = new FrameworkElementFactory(typeof(ProgressBar));
            bar.SetValue(ProgressBar.IsIndeterminateProperty, true);
            bar.SetValue(WidthProperty, 160.0);
            bar.SetValue(HeightProperty, 14.0);
            bar.SetValue(MarginProperty, new Thickness(0, 6, 0, 0));
            var stack = new FrameworkElementFactory(typeof(StackPanel));
            stack.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            stack.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            stack.AppendChild(message);
            stack.AppendChild(bar);
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0xA0, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsBusy") { RelativeSource = parent, Converter = new BooleanToVisibilityConverter() });
            overlay.AppendChild(stack);
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            grid.AppendChild(overlay);
            return new ControlTemplate(typeof(BusyIndicator)) { VisualTree = grid };
        }

        public BusyIndicator() { Template = template; }
    }
}
