namespace NORVATEC.WPFUserControlLibrary.Charts {
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    /// <summary>
    /// Einfaches Liniendiagramm: zeichnet jede PointSerie als Linie mit Markierungen, jede Grenze
    /// (LimitSeries) als senkrechte Linie. Die Achsen werden auf den Bereich aller Punkte skaliert
    /// (die X-Achse auf AxisXMinimum bis AxisXMaximum, wenn gegeben) und mit Minimum und Maximum
    /// beschriftet, die X-Achse in AxisXSteps Abschnitten.
    /// </summary>
    public class DynamicLineChart : Canvas {
        /// <summary>Platz für die Beschriftung links und unten, sowie Rand oben und rechts</summary>
        private const double MarginLeft = 50;
        private const double MarginBottom = 20;
        private const double MarginTopRight = 10;

        public static readonly DependencyProperty PointSeriesProperty = DependencyProperty.Register("PointSeries", typeof(IEnumerable<PointSerie>), typeof(DynamicLineChart), new PropertyMetadata(null, OnPointSeriesChanged));
        public static readonly DependencyProperty LimitSeriesProperty = DependencyProperty.Register("LimitSeries", typeof(IEnumerable<PointSerie>), typeof(DynamicLineChart), new PropertyMetadata(null, OnPointSeriesChanged));
        public static readonly DependencyProperty AxisXMinimumProperty = DependencyProperty.Register("AxisXMinimum", typeof(double), typeof(DynamicLineChart), new PropertyMetadata(0.0, OnPointSeriesChanged));
        public static readonly DependencyProperty AxisXMaximumProperty = DependencyProperty.Register("AxisXMaximum", typeof(double), typeof(DynamicLineChart), new PropertyMetadata(0.0, OnPointSeriesChanged));
        public static readonly DependencyProperty AxisXStepsProperty = DependencyProperty.Register("AxisXSteps", typeof(int), typeof(DynamicLineChart), new PropertyMetadata(1, OnPointSeriesChanged));

        /// <summary>Sammlungen, deren Änderungen ein Neuzeichnen auslösen</summary>
        private readonly List<INotifyCollectionChanged> observed = new List<INotifyCollectionChanged>();

        private bool redrawPending;

        /// <summary>
        /// Ctor
        /// </summary>
        public DynamicLineChart() {
            // Inside a vertical StackPanel a Canvas would get no height at all.
            this.MinHeight = 200;
            this.ClipToBounds = true;
            this.SizeChanged += (sender, e) => this.Redraw();
        }

        /// <summary>
        /// Liefert und setzt die gezeichneten Punktreihen.
        /// </summary>
        public IEnumerable<PointSerie> PointSeries {
            get { return (IEnumerable<PointSerie>) this.GetValue(PointSeriesProperty); }
            set { this.SetValue(PointSeriesProperty, value); }
        }

        /// <summary>
        /// Grenzen (z.B. Qmin und Qmax): jeder Punkt wird als senkrechte Linie bei seinem X-Wert gezeichnet.
        /// </summary>
        public IEnumerable<PointSerie> LimitSeries {
            get { return (IEnumerable<PointSerie>) this.GetValue(LimitSeriesProperty); }
            set { this.SetValue(LimitSeriesProperty, value); }
        }

        /// <summary>
        /// Bereich der X-Achse; ist das Maximum nicht grösser als das Minimum, gilt der Bereich der Punkte.
        /// </summary>
        public double AxisXMinimum {
            get { return (double) this.GetValue(AxisXMinimumProperty); }
            set { this.SetValue(AxisXMinimumProperty, value); }
        }

        public double AxisXMaximum {
            get { return (double) this.GetValue(AxisXMaximumProperty); }
            set { this.SetValue(AxisXMaximumProperty, value); }
        }

        /// <summary>
        /// Anzahl der beschrifteten Abschnitte der X-Achse.
        /// </summary>
        public int AxisXSteps {
            get { return (int) this.GetValue(AxisXStepsProperty); }
            set { this.SetValue(AxisXStepsProperty, value); }
        }

        private static void OnPointSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((DynamicLineChart) d).Redraw();
        }

        /// <summary>
        /// Die Reihen werden meist an Ort und Stelle geändert (Clear und Add), auch ausserhalb des
        /// UI-Threads; das Neuzeichnen wird daher gesammelt auf dem Dispatcher ausgeführt.
        /// </summary>
        private void DataChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (this.redrawPending) {
                return;
            }

            this.redrawPending = true;
            this.Dispatcher.BeginInvoke(new Action(this.Redraw), DispatcherPriority.Background);
        }

        private void Observe(object collection) {
            INotifyCollectionChanged notifying = collection as INotifyCollectionChanged;

            if (notifying != null) {
                notifying.CollectionChanged += this.DataChanged;
                this.observed.Add(notifying);
            }
        }

        private void Redraw() {
            this.redrawPending = false;
            this.Children.Clear();

            foreach (INotifyCollectionChanged notifying in this.observed) {
                notifying.CollectionChanged -= this.DataChanged;
            }

            this.observed.Clear();

            IEnumerable<PointSerie> pointSeries = this.PointSeries;

            if (pointSeries == null) {
                return;
            }

            this.Observe(pointSeries);

            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;

            foreach (PointSerie serie in pointSeries) {
                this.Observe(serie);

                foreach (Point point in serie) {
                    minX = Math.Min(minX, point.X);
                    maxX = Math.Max(maxX, point.X);
                    minY = Math.Min(minY, point.Y);
                    maxY = Math.Max(maxY, point.Y);
                }
            }

            IEnumerable<PointSerie> limitSeries = this.LimitSeries ?? new PointSerie[0];
            this.Observe(limitSeries);

            foreach (PointSerie serie in limitSeries) {
                this.Observe(serie);
            }

            // The axis range the view model computes, where it gives one, replaces the range of the points.
            if (this.AxisXMaximum > this.AxisXMinimum) {
                minX = this.AxisXMinimum;
                maxX = this.AxisXMaximum;
            }

            // Without points the Y range is the zero line, widened below.
            if (minY > maxY) {
                minY = maxY = 0;
            }

            double width = this.ActualWidth - MarginLeft - MarginTopRight;
            double height = this.ActualHeight - MarginBottom - MarginTopRight;

            if (minX > maxX || width <= 0 || height <= 0) {
                return;
            }

            // A single value would give a zero range, so it is widened by 1 on both sides.
            if (maxX - minX < double.Epsilon) {
                minX -= 1;
                maxX += 1;
            }

            if (maxY - minY < double.Epsilon) {
                minY -= 1;
                maxY += 1;
            }

            double scaleX = width / (maxX - minX);
            double scaleY = height / (maxY - minY);
            double bottom = MarginTopRight + height;

            this.Children.Add(new Line { X1 = MarginLeft, Y1 = MarginTopRight, X2 = MarginLeft, Y2 = bottom, Stroke = Brushes.Black });
            this.Children.Add(new Line { X1 = MarginLeft, Y1 = bottom, X2 = MarginLeft + width, Y2 = bottom, Stroke = Brushes.Black });
            this.AddLabel(maxY, 0, MarginTopRight - 8);
            this.AddLabel(minY, 0, bottom - 8);
            int steps = Math.Max(1, this.AxisXSteps);

            // The last label ends at the end of the axis.
            for (int i = 0; i <= steps; i++) {
                this.AddLabel(minX + (maxX - minX) * i / steps, MarginLeft + width * i / steps - (i == steps ? 30 : 0), bottom + 2);
            }

            foreach (PointSerie serie in limitSeries) {
                foreach (Point point in serie) {
                    double x = MarginLeft + (point.X - minX) * scaleX;
                    this.Children.Add(new Line { X1 = x, Y1 = MarginTopRight, X2 = x, Y2 = bottom, Stroke = new SolidColorBrush(serie.Color), StrokeThickness = serie.Thickness, ToolTip = serie.Name });
                }
            }

            foreach (PointSerie serie in pointSeries) {
                Polyline line = new Polyline { Stroke = new SolidColorBrush(serie.Color), StrokeThickness = serie.Thickness };

                // A thickness of 0 draws only the markers, which lie on top of the line.
                if (serie.Thickness > 0) {
                    this.Children.Add(line);
                }

                foreach (Point point in serie) {
                    Point position = new Point(MarginLeft + (point.X - minX) * scaleX, bottom - (point.Y - minY) * scaleY);
                    line.Points.Add(position);

                    if (serie.MarkerSize > 0) {
                        Ellipse marker = new Ellipse { Width = serie.MarkerSize, Height = serie.MarkerSize, Fill = new SolidColorBrush(serie.MarkerColor) };
                        SetLeft(marker, position.X - serie.MarkerSize / 2);
                        SetTop(marker, position.Y - serie.MarkerSize / 2);
                        this.Children.Add(marker);
                    }
                }
            }
        }

        private void AddLabel(double value, double left, double top) {
            TextBlock label = new TextBlock { Text = value.ToString("G4", CultureInfo.CurrentCulture), FontSize = 10 };
            SetLeft(label, left);
            SetTop(label, top);
            this.Children.Add(label);
        }
    }
}
