// Stand-in for the series of Syncfusion.Windows.Chart (Syncfusion.Chart.WPF, a paid library): the
// points of a collection drawn as a line, against the axes of its chart.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Syncfusion.Windows.Chart
{
    /// <summary>
    /// One line of a Chart: each item of ItemsSource is a point whose x and y are the item's
    /// properties named by XBindingPath and YBindingPath. X is drawn against the chart's
    /// PrimaryAxis, y against YAxis or, when that is not set, the chart's SecondaryAxis. Items
    /// whose values are missing or not numbers are left out.
    /// </summary>
    public class ChartSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ChartSeries),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnItemsSourceChanged));

        public static readonly DependencyProperty XBindingPathProperty =
            DependencyProperty.Register("XBindingPath", typeof(string), typeof(ChartSeries),
                new FrameworkPropertyMetadata("X", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty YBindingPathProperty =
            DependencyProperty.Register("YBindingPath", typeof(string), typeof(ChartSeries),
                new FrameworkPropertyMetadata("Y", FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ChartSeries),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender, OnAppearanceChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ChartSeries),
                new FrameworkPropertyMetadata(1.5, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(ChartSeries),
                new FrameworkPropertyMetadata(null, OnAppearanceChanged));

        public static readonly DependencyProperty YAxisProperty =
            DependencyProperty.Register("YAxis", typeof(ChartAxis), typeof(ChartSeries),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnAppearanceChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string XBindingPath
        {
            get { return (string)GetValue(XBindingPathProperty); }
            set { SetValue(XBindingPathProperty, value); }
        }

        public string YBindingPath
        {
            get { return (string)GetValue(YBindingPathProperty); }
            set { SetValue(YBindingPathProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// The series' name in the chart's legend; a series without one is not listed.
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public ChartAxis YAxis
        {
            get { return (ChartAxis)GetValue(YAxisProperty); }
            set { SetValue(YAxisProperty, value); }
        }

        /// <summary>
        /// The chart that holds the series; set when it is added to Chart.Series.
        /// </summary>
        internal Chart Owner { get; set; }

        internal ChartAxis ActualYAxis
        {
            get { return YAxis ?? (Owner == null ? null : Owner.SecondaryAxis); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            ChartAxis xAxis = Owner == null ? null : Owner.PrimaryAxis;
            ChartAxis yAxis = ActualYAxis;
            if (xAxis == null || yAxis == null || ItemsSource == null)
            {
                return;
            }

            var pen = new Pen(Stroke, StrokeThickness);
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                bool first = true;
                foreach (object item in ItemsSource)
                {
                    var point = new Point(xAxis.ValueToPosition(ReadValue(item, XBindingPath), ActualWidth),
                                          ActualHeight - yAxis.ValueToPosition(ReadValue(item, YBindingPath), ActualHeight));
                    if (double.IsNaN(point.X) || double.IsNaN(point.Y))
                    {
                        continue;
                    }
                    if (first)
                    {
                        context.BeginFigure(point, false, false);
                        first = false;
                    }
                    else
                    {
                        context.LineTo(point, true, false);
                    }
                }
            }
            drawingContext.DrawGeometry(null, pen, geometry);
        }

        /// <summary>
        /// The number held by the item's property of that name; NaN when there is no such
        /// property or it holds no number.
        /// </summary>
        private static double ReadValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return double.NaN;
            }
            var property = item.GetType().GetProperty(path);
            var value = property == null ? null : property.GetValue(item, null) as IConvertible;
            return value == null || value is string ? double.NaN : value.ToDouble(CultureInfo.InvariantCulture);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeries)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= series.ItemsChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += series.ItemsChanged;
            }
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Also called when the range of YAxis changes: the chart redraws its legend and the
        /// labels of that axis.
        /// </summary>
        private static void OnAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ChartSeries)d;
            if (series.Owner != null)
            {
                series.Owner.Redraw();
            }
        }

    }
}
