/*
 * A pattern-entry control on a 3×3 grid of dots. Pressing the left button clears the previous
 * pattern and captures the mouse. Each move while captured passes the pointer position to Track,
 * which appends the tags of newly reached dots and extends the blue line. Releasing copies the
 * collected digits into Password, resets the drawing and raises InputCompleted if at least one dot
 * was hit. The Canvas holding the line ignores hit testing, so mouse events reach the grid itself.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DrateNo.Utility.UC
{
    /// <summary>
    /// 图案密码：按住并划过 3×3 的点，松开时 Password 为划过的点号（1-9）并触发 InputCompleted
    /// </summary>
    public class AndroidPassword : UserControl
    {
        private readonly Grid grid = new Grid();
        private readonly UniformGrid dots = new UniformGrid { Rows = 3, Columns = 3 };
        private readonly Polyline line = new Polyline { Stroke = Brushes.DodgerBlue, StrokeThickness = 4, IsHitTestVisible = false };
        private readonly StringBuilder input = new StringBuilder();
        private string password = string.Empty;

        public event EventHandler InputCompleted;

        public AndroidPassword()
        {
            for (int i = 1; i <= 9; i++)
                dots.Children.Add(new Ellipse { Width = 24, Height = 24, Fill = Brushes.Gray, Tag = i.ToString() });
            grid.Children.Add(dots);
            grid.Children.Add(new Canvas { Children = { line }, IsHitTestVisible = false });
            // A non-null transparent background makes the gaps between dots hit-testable, so a
            // press between dots still starts a pattern; setting GridBackgroundBrush to null would
            // stop that.
            grid.Background = Brushes.Transparent;
            Content = grid;
            MinWidth = MinHeight = 150;
            grid.MouseLeftButtonDown += (ss, ee) => { Clear(); grid.CaptureMouse(); Track(ee.GetPosition(grid)); };
            grid.MouseMove += (ss, ee) => { if (grid.IsMouseCaptured) Track(ee.GetPosition(grid)); };
            grid.MouseLeftButtonUp += (ss, ee) => Completed();
        }

        public string Password
        {
            get { return password; }
        }

        public Brush GridBackgroundBrush
        {
            get { return grid.Background; }
            set { grid.Background = value; }
        }

        private void Track(Point p)
        {
            foreach (Ellipse dot in dots.Children.OfType<Ellipse>())
            {
                Point center = dot.TranslatePoint(new Point(dot.ActualWidth / 2, dot.ActualHeight / 2), grid);
                // A dot counts as reached when the pointer is within one dot width (24) of its
                // centre. A dot already in the input is skipped, so each digit appears at most
                // once, e.g. 1-5-9-6.
                if ((center - p).Length > dot.ActualWidth || input.ToString().Contains((string)dot.Tag)) continue;
                input.Append((string)dot.Tag);
                dot.Fill = Brushes.DodgerBlue;
                line.Points.Add(center);
            }
        }

        private void Completed()
        {
            // A release with no capture means there was no press on this grid, so it is ignored
            // and Password keeps its last value.
            if (!grid.IsMouseCaptured) return;
            grid.ReleaseMouseCapture();
            password = input.ToString();
            Clear();
            if (password.Length > 0 && InputCompleted != null)
                InputCompleted(this, EventArgs.Empty);
        }

        private void Clear()
        {
            input.Clear();
            line.Points.Clear();
            foreach (Ellipse dot in dots.Children.OfType<Ellipse>())
                dot.Fill = Brushes.Gray;
        }
    }
}
