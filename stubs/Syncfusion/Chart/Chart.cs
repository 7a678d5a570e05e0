// Stand-in for the chart control of Syncfusion.Windows.Chart (Syncfusion.Chart.WPF, a paid
// library): line series over a linear x axis and one or two y axes, with grid lines, axis labels
// and a legend.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Syncfusion.Windows.Chart
{
    /// <summary>
    /// A chart of line Series. PrimaryAxis is the x axis (below), SecondaryAxis the y axis (left); a
    /// series with a YAxis of its own is drawn against that one, whose labels go on the right.
    /// The series are drawn in the panel named PART_SeriesContainer, which clips them to the
    /// axes' ranges.
    /// </summary>
    [ContentProperty("Series")]
    public class Chart : Control
    {
        public static readonly DependencyProperty PrimaryAxisProperty =
            DependencyProperty.Register("PrimaryAxis", typeof(ChartAxis), typeof(Chart),
                new FrameworkPropertyMetadata(null, OnAxisChanged));

        public static readonly DependencyProperty SecondaryAxisProperty =
            DependencyProperty.Register("SecondaryAxis", typeof(ChartAxis), typeof(Chart),
                new FrameworkPropertyMetadata(null, OnAxisChanged));

        private readonly Grid _root = new Grid();
        private readonly Grid _seriesContainer = new Grid { Name = "PART_SeriesContainer", ClipToBounds = true };
        private readonly ChartAxisPanel[] _axisPanels;
        private readonly ChartPlotArea _gridLines;
        private readonly ChartPlotArea _legend;

        public Chart()
        {
            Series = new ObservableCollection<ChartSeries>();
            Series.CollectionChanged += SeriesChanged;

            _gridLines = new ChartPlotArea(this, false);
            _legend = new ChartPlotArea(this, true);
            _seriesContainer.Children.Add(_gridLines);
            _seriesContainer.Children.Add(_legend);
            _seriesContainer.SetBinding(Panel.BackgroundProperty, new Binding("Background") { Source = this });

            _axisPanels = new[] { new ChartAxisPanel(this, Dock.Left), new ChartAxisPanel(this, Dock.Right), new ChartAxisPanel(this, Dock.Bottom) };
            _root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _root.ColumnDefinitions.Add(new ColumnDefinition());
            _root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _root.RowDefinitions.Add(new RowDefinition());
            _root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(_seriesContainer, 1);
            Grid.SetColumn(_axisPanels[1], 2);
            Grid.SetColumn(_axisPanels[2], 1);
            Grid.SetRow(_axisPanels[2], 1);
            _root.Children.Add(_seriesContainer);
            foreach (ChartAxisPanel panel in _axisPanels)
            {
                _root.Children.Add(panel);
            }
            AddLogicalChild(_root);
            AddVisualChild(_root);
        }

        public ChartAxis PrimaryAxis
        {
            get { return (ChartAxis)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        public ChartAxis SecondaryAxis
        {
            get { return (ChartAxis)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        public ObservableCollection<ChartSeries> Series { get; private set; }

        /// <summary>
        /// The y axis labelled on the right: the first YAxis of a series that is not the
        /// SecondaryAxis.
        /// </summary>
        internal ChartAxis RightAxis
        {
            get { return Series.Select(s => s.YAxis).FirstOrDefault(a => a != null && a != SecondaryAxis); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _root;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { _root }.GetEnumerator(); }
        }

        /// <summary>
        /// Draws the series, grid lines, labels and legend again (after an axis or series change).
        /// </summary>
        internal void Redraw()
        {
            foreach (UIElement child in _seriesContainer.Children)
            {
                child.InvalidateVisual();
            }
            foreach (ChartAxisPanel panel in _axisPanels)
            {
                panel.InvalidateMeasure();
                panel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Also called when the range of the axis set changes (a change within a Freezable).
        /// </summary>
        private static void OnAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Chart)d).Redraw();
        }

        private void SeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (ChartSeries series in _seriesContainer.Children.OfType<ChartSeries>().ToList())
                {
                    series.Owner = null;
                    _seriesContainer.Children.Remove(series);
                }
            }
            foreach (ChartSeries series in e.OldItems ?? new ChartSeries[0])
            {
                series.Owner = null;
                _seriesContainer.Children.Remove(series);
            }
            foreach (ChartSeries series in e.NewItems ?? new ChartSeries[0])
            {
                series.Owner = this;
                // Between the grid lines (first) and the legend (last).
                _seriesContainer.Children.Insert(_seriesContainer.Children.Count - 1, series);
            }
            Redraw();
        }

        internal FormattedText CreateText(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }

    /// <summary>
    /// The tick labels and header of one axis of a chart, beside the series container.
    /// </summary>
    internal class ChartAxisPanel : FrameworkElement
    {
        private const double TickLength = 4;
        private readonly Chart _chart;
        private readonly Dock _side;

        public ChartAxisPanel(Chart chart, Dock side)
        {
            _chart = chart;
            _side = side;
        }

        private ChartAxis Axis
        {
            get { return _side == Dock.Bottom ? _chart.PrimaryAxis : _side == Dock.Left ? _chart.SecondaryAxis : _chart.RightAxis; }
        }

        /// <summary>
        /// How many steps an axis of that length is given: about one label per 70 pixels across
        /// and per 40 pixels up.
        /// </summary>
        public static int TickCount(double length, bool vertical)
        {
            return System.Math.Max(1, (int)(length / (vertical ? 40 : 70)));
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Axis == null)
            {
                return new Size(0, 0);
            }
            double line = _chart.FontSize * 1.4;
            return _side == Dock.Bottom ? new Size(0, TickLength + 2 * line) : new Size(TickLength + 4 * _chart.FontSize + line, 0);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            ChartAxis axis = Axis;
            if (axis == null)
            {
                return;
            }
            bool vertical = _side != Dock.Bottom;
            double length = vertical ? ActualHeight : ActualWidth;
            var pen = new Pen(_chart.Foreground, 1);
            foreach (double tick in axis.GetTicks(TickCount(length, vertical)))
            {
                double position = axis.ValueToPosition(tick, length);
                FormattedText text = _chart.CreateText(tick.ToString("G4", CultureInfo.CurrentCulture));
                if (!vertical)
                {
                    drawingContext.DrawLine(pen, new Point(position, 0), new Point(position, TickLength));
                    drawingContext.DrawText(text, new Point(position - text.Width / 2, TickLength));
                }
                else if (_side == Dock.Left)
                {
                    drawingContext.DrawLine(pen, new Point(ActualWidth - TickLength, length - position), new Point(ActualWidth, length - position));
                    drawingContext.DrawText(text, new Point(ActualWidth - TickLength - 2 - text.Width, length - position - text.Height / 2));
                }
                else
                {
                    drawingContext.DrawLine(pen, new Point(0, length - position), new Point(TickLength, length - position));
                    drawingContext.DrawText(text, new Point(TickLength + 2, length - position - text.Height / 2));
                }
            }

            if (string.IsNullOrEmpty(axis.Header))
            {
                return;
            }
            FormattedText header = _chart.CreateText(axis.Header);
            if (!vertical)
            {
                drawingContext.DrawText(header, new Point((ActualWidth - header.Width) / 2, ActualHeight - header.Height));
                return;
            }
            // A y axis' header reads upwards on the left and downwards on the right, at the outer edge.
            bool left = _side == Dock.Left;
            drawingContext.PushTransform(new RotateTransform(left ? -90 : 90, left ? 0 : ActualWidth, ActualHeight / 2));
            drawingContext.DrawText(header, new Point((left ? 0 : ActualWidth) - header.Width / 2, ActualHeight / 2));
            drawingContext.Pop();
        }
    }

    /// <summary>
    /// Drawn behind the series: the frame and the grid lines at the ticks of the x axis and the
    /// left y axis. Or drawn above them: the legend, naming each series that has a Label.
    /// </summary>
    internal class ChartPlotArea : FrameworkElement
    {
        private readonly Chart _chart;
        private readonly bool _isLegend;

        public ChartPlotArea(Chart chart, bool isLegend)
        {
            _chart = chart;
            _isLegend = isLegend;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_isLegend)
            {
                DrawLegend(drawingContext);
                return;
            }
            var gridPen = new Pen(Brushes.LightGray, 1);
            if (_chart.PrimaryAxis != null)
            {
                foreach (double tick in _chart.PrimaryAxis.GetTicks(ChartAxisPanel.TickCount(ActualWidth, false)))
                {
                    double x = _chart.PrimaryAxis.ValueToPosition(tick, ActualWidth);
                    drawingContext.DrawLine(gridPen, new Point(x, 0), new Point(x, ActualHeight));
                }
            }
            if (_chart.SecondaryAxis != null)
            {
                foreach (double tick in _chart.SecondaryAxis.GetTicks(ChartAxisPanel.TickCount(ActualHeight, true)))
                {
                    double y = ActualHeight - _chart.SecondaryAxis.ValueToPosition(tick, ActualHeight);
                    drawingContext.DrawLine(gridPen, new Point(0, y), new Point(ActualWidth, y));
                }
            }
            drawingContext.DrawRectangle(null, new Pen(Brushes.Gray, 1), new Rect(0, 0, ActualWidth, ActualHeight));
        }

        private void DrawLegend(DrawingContext drawingContext)
        {
            var entries = _chart.Series.Where(s => !string.IsNullOrEmpty(s.Label))
                .Select(s => new { Series = s, Text = _chart.CreateText(s.Label) }).ToList();
            if (entries.Count == 0)
            {
                return;
            }
            const double swatch = 20, margin = 6;
            double line = entries.Max(e => e.Text.Height);
            double width = swatch + 3 * margin + entries.Max(e => e.Text.Width);
            var box = new Rect(ActualWidth - width - margin, margin, width, entries.Count * line + margin);
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), box);
            double y = box.Top + margin / 2;
            foreach (var entry in entries)
            {
                var middle = new Point(box.Left + margin + swatch / 2, y + line / 2);
                drawingContext.DrawLine(new Pen(entry.Series.Stroke, entry.Series.StrokeThickness),
                    new Point(middle.X - swatch / 2, middle.Y), new Point(middle.X + swatch / 2, middle.Y));
                drawingContext.DrawText(entry.Text, new Point(box.Left + swatch + 2 * margin, y));
                y += line;
            }
        }
    }
}
