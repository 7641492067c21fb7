namespace NORVATEC.WPFUserControlLibrary.ScrollBars {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Ein Schieberegler welcher zum stufenlosen Vergrössern und Verkleinern verwendet werden kann.
    /// </summary>
    public partial class ZoomControl : UserControl {
        /// <summary>Anzahl der Schritte bei denen die Spalte/Zeile kleiner oder gröser wird</summary>
        private const double RepeatSteps = 10;

        /// <summary>Mindestgrösse eines Trennslindes</summary>
        private const double SplitterMinSize = 10;

        /// <summary>
        /// Orientation selects the template through the style trigger. Switching builds a new grid
        /// with the template's initial sizes, so earlier splitter positions are lost.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ZoomControl), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(ZoomControl), new PropertyMetadata((double) 100));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(ZoomControl), new PropertyMetadata((double) 0));
        /// <summary>
        /// ZoomStart 0, ZoomEnd 100 and ZoomFactor 1 match the default range of 0..100, so by
        /// default nothing is zoomed.
        /// </summary>
        public static readonly DependencyProperty ZoomEndProperty = DependencyProperty.Register("ZoomEnd", typeof(double), typeof(ZoomControl), new PropertyMetadata((double) 100));
        public static readonly DependencyProperty ZoomStartProperty = DependencyProperty.Register("ZoomStart", typeof(double), typeof(ZoomControl), new PropertyMetadata((double) 0));

        /// <summary>
        /// All three events bubble and carry ZoomArgs. Handlers receive it typed as RoutedEventArgs
        /// and must cast it.
        /// </summary>
        public static readonly RoutedEvent DecreaseEvent = EventManager.RegisterRoutedEvent("Decrease", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoomControl));
        public static readonly RoutedEvent IncreaseEvent = EventManager.RegisterRoutedEvent("Increase", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoomControl));
        public static readonly RoutedEvent DragZoomEvent = EventManager.RegisterRoutedEvent("DragZoom", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ZoomControl));

        /// <summary>
        /// Vergrösserungsfaktor aufgrund der Minimum und Maximum Differenz und den Zoompositionen
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(double), typeof(ZoomControl), new PropertyMetadata((double) (1)));

        /// <summary>
        /// Ctor
        /// </summary>
        public ZoomControl() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Liefert und setzt den Zoomfaktor.
        /// </summary>
        public double ZoomFactor {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (double)this.GetValue(ZoomFactorProperty));
            @*/
            get { return (double) this.GetValue(ZoomFactorProperty); }
            set { this.SetValue(ZoomFactorProperty, value); }
        }

        /// <summary>
        /// Liefert und setzt das Ende des Zoombereichs.
        /// </summary>
        public double ZoomEnd {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (double)this.GetValue(ZoomEndProperty));
            @*/
            get { return (double) this.GetValue(ZoomEndProperty); }
            set { this.SetValue(ZoomEndProperty, value); }
        }

        /// <summary>
        /// Liefert und setzt den Anfang des Zoombereichs.
        /// </summary>
        public double ZoomStart {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (double)this.GetValue(ZoomStartProperty));
            @*/
            get { return (double) this.GetValue(ZoomStartProperty); }
            set { this.SetValue(ZoomStartProperty, value); }
        }

        /// <summary>
        /// Liefert und setzt die Ausrichtung des Zoomkontrolles.
        /// </summary>
        public Orientation Orientation {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (Orientation)this.GetValue(OrientationProperty));
            @*/
            get { return (Orientation) this.GetValue(OrientationProperty); }
            set { this.SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Liefert und setzt das Maximum des Zoomkontrolles.
        /// </summary>
        public double Maximum {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (double)this.GetValue(MaximumProperty));
            @*/
            get { return (double) this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Liefert und setzt die Minimum des Zoomkontrolles.
        /// </summary>
        public double Minimum {
            /*@
            behavior
                //! Getter und Setter arbeiten auf der gleichnamigen Property
                (\result == (double)this.GetValue(MinimumProperty));
            @*/
            get { return (double) this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Event wenn verkleinert wurde. Liefert die neuen Zoomwerte.
        /// </summary>
        public event RoutedEventHandler Decrease {
            add { this.AddHandler(DecreaseEvent, value); }
            remove { this.RemoveHandler(DecreaseEvent, value); }
        }

        /// <summary>
        /// Event wenn vergrössert wurde. Liefert die neuen Zoomwerte.
        /// </summary>
        public event RoutedEventHandler Increase {
            add { this.AddHandler(IncreaseEvent, value); }
            remove { this.RemoveHandler(IncreaseEvent, value); }
        }

        /// <summary>
        /// Event wenn durch gezoomt wurde. Liefert die neuen Zoomwerte.
        /// </summary>
        public event RoutedEventHandler DragZoom {
            add { this.AddHandler(DragZoomEvent, value); }
            remove { this.RemoveHandler(DragZoomEvent, value); }
        }

        /// <summary>
        /// Wenn der Split bewegt wird, aktualisieren und Event auslösen um neue Position mitzuteilen.
        /// </summary>
        private void DragDelta(object sender, DragDeltaEventArgs e) {
            // The splitter has just changed the sizes, which leaves the grid unmeasured; a layout
            // pass gives the parts their new sizes, from which the zoom values are recomputed
            // before the event is raised.
            this.UpdateLayout();
            this.CalculateZoomPosition();

            ZoomArgs newEventArgs = new ZoomArgs {
                RoutedEvent = DragZoomEvent,
                RangeMax = this.Maximum,
                RangeMin = this.Minimum,
                ZoomStart = this.ZoomStart,
                ZoomEnd = this.ZoomEnd,
                ZoomFactor = this.ZoomFactor
            };

            this.RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Zoomposition (z.B. ZoomEnd, ZoomStart) aufgrund der Arbeitsgrösse neu bestimmen.
        /// </summary>
        /// <returns>false wenn das Grid noch nicht initialisiert ist</returns>
        private bool CalculateZoomPosition() {
            double zoomStart, center, zoomEnd, total;

            if (this.Orientation == Orientation.Vertical) {
                // The name must match the Grid in VerticalTemplate. GetTemplateChild yields null
                // before the template is applied or while the other orientation's template is
                // active, and then the sizes are skipped.
                Grid innerGrid = this.GetTemplateChild("GridInnerVertical") as Grid;

                if (innerGrid != null) {
                    // Actual sizes are not computed before the first measure, so nothing is
                    // updated and false tells the caller to try again after layout.
                    if (!innerGrid.IsMeasureValid) {
                        return false;
                    }

                    // Row 1 is the top part next to the + button, and row 3 is the bottom part.
                    // Each part loses the SplitterMinSize it can never go below, so only its extra
                    // space counts. Vertically the range reads bottom-up, so ZoomStart comes from
                    // the bottom part. Example: extras of 20, 60 and 20 with a range of 0..100
                    // give ZoomStart 20 and ZoomEnd 80.
                    zoomStart = innerGrid.RowDefinitions[1].ActualHeight - SplitterMinSize;
                    center = innerGrid.RowDefinitions[2].ActualHeight - SplitterMinSize;
                    zoomEnd = innerGrid.RowDefinitions[3].ActualHeight - SplitterMinSize;

                    total = zoomStart + center + zoomEnd;

                    // The zero check and the sign check together skip the update when the parts
                    // have no space beyond their minimum sizes. The stored ZoomStart and ZoomEnd
                    // are then kept.
                    if (Math.Abs(total - 0) > double.Epsilon) {
                        if (total > 0) {
                            double range = (this.Maximum - this.Minimum) / total;

                            // Division durch 0 ist nicht erlaubt
                            this.ZoomEnd = range * (zoomEnd + center) + this.Minimum;
                            this.ZoomStart = range * zoomEnd + this.Minimum;
                        }
                    }
                }
            } else {
                Grid innerGrid = this.GetTemplateChild("GridInnerHorizontal") as Grid;

                if (innerGrid != null) {
                    if (!innerGrid.IsMeasureValid) {
                        return false;
                    }

                    // Horizontally the range reads left to right: column 1 lies before the visible
                    // part and column 3 after it. Example: widths 30, 70 and 30 give extras of 20,
                    // 60 and 20. With 0..200 the scale is 2, so ZoomStart is 40 and ZoomEnd is
                    // 160.
                    zoomStart = innerGrid.ColumnDefinitions[1].ActualWidth - SplitterMinSize;
                    center = innerGrid.ColumnDefinitions[2].ActualWidth - SplitterMinSize;
                    zoomEnd = innerGrid.ColumnDefinitions[3].ActualWidth - SplitterMinSize;

                    total = zoomStart + center + zoomEnd;
                    
                    if (Math.Abs(total - 0) > double.Epsilon) {
                        if (total > 0) {
                            double range = (this.Maximum - this.Minimum) / total;

                            // Division durch 0 ist nicht erlaubt
                            this.ZoomStart = range * zoomStart + this.Minimum;
                            this.ZoomEnd = range * (zoomStart + center) + this.Minimum;
                        }
                    }
                }
            }

            // ZoomFactor is the full span divided by the visible span, e.g. 100 / (80 - 20) ≈
            // 1.67. When start equals end, the previous factor stays. This step runs even when no
            // grid is found, and then uses the stored values.
            total = this.ZoomEnd - this.ZoomStart;

            if (Math.Abs(total - 0) > double.Epsilon) {
                this.ZoomFactor = (this.Maximum - this.Minimum) / total;
            }

            return true;
        }

        /// <summary>
        /// Klick auf Vergrösserung
        /// </summary>
        private void ClickIncrease(object sender, RoutedEventArgs e) {
            if (this.Orientation == Orientation.Vertical) {
                Grid innerGrid = this.GetTemplateChild("GridInnerVertical") as Grid;

                if (innerGrid != null) {
                    // The + button sits next to row 1, so that part shrinks into the visible row.
                    GridLength[] newLength = this.ResizeColumns(innerGrid.RowDefinitions[1].Height, innerGrid.RowDefinitions[2].Height);
                    innerGrid.RowDefinitions[1].Height = newLength[0];
                    innerGrid.RowDefinitions[2].Height = newLength[1];
                }
            } else {
                Grid innerGrid = this.GetTemplateChild("GridInnerHorizontal") as Grid;

                if (innerGrid != null) {
                    // Horizontally the + button is in column 4, so column 3 shrinks into the
                    // visible column.
                    GridLength[] newLength = this.ResizeColumns(innerGrid.ColumnDefinitions[3].Width, innerGrid.ColumnDefinitions[2].Width);
                    innerGrid.ColumnDefinitions[3].Width = newLength[0];
                    innerGrid.ColumnDefinitions[2].Width = newLength[1];
                }
            }

            // If the grid's measure is not valid yet, nothing is recomputed and the event carries
            // the previous values.
            this.CalculateZoomPosition();

            ZoomArgs newEventArgs = new ZoomArgs {
                RoutedEvent = IncreaseEvent,
                RangeMax = this.Maximum,
                RangeMin = this.Minimum,
                ZoomStart = this.ZoomStart,
                ZoomEnd = this.ZoomEnd,
                ZoomFactor = this.ZoomFactor
            };

            this.RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Klick auf Verkleinerung
        /// </summary>
        private void ClickDecrease(object sender, RoutedEventArgs e) {
            if (this.Orientation == Orientation.Vertical) {
                Grid innerGrid = this.GetTemplateChild("GridInnerVertical") as Grid;

                if (innerGrid != null) {
                    // The - button sits next to row 3, so that part shrinks into the visible row.
                    GridLength[] newLength = this.ResizeColumns(innerGrid.RowDefinitions[3].Height, innerGrid.RowDefinitions[2].Height);
                    innerGrid.RowDefinitions[3].Height = newLength[0];
                    innerGrid.RowDefinitions[2].Height = newLength[1];
                }
            } else {
                Grid innerGrid = this.GetTemplateChild("GridInnerHorizontal") as Grid;

                if (innerGrid != null) {
                    // Horizontally the - button is in column 0, so column 1 shrinks into the
                    // visible column.
                    GridLength[] newLength = this.ResizeColumns(innerGrid.ColumnDefinitions[1].Width, innerGrid.ColumnDefinitions[2].Width);
                    innerGrid.ColumnDefinitions[1].Width = newLength[0];
                    innerGrid.ColumnDefinitions[2].Width = newLength[1];
                }
            }

            this.CalculateZoomPosition();

            ZoomArgs newEventArgs = new ZoomArgs {
                RoutedEvent = DecreaseEvent,
                RangeMax = this.Maximum,
                RangeMin = this.Minimum,
                ZoomStart = this.ZoomStart,
                ZoomEnd = this.ZoomEnd,
                ZoomFactor = this.ZoomFactor
            };

            this.RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Wenn auf + oder - geklickt wird, verkleinert oder vergrössert es dementsprechend die Zoompositionen.
        /// </summary>
        private GridLength[] ResizeColumns(GridLength nearLength, GridLength farLength) {
            // Only the numeric Value is read. The result is always in star units, which share the
            // space in proportion rather than in pixels.
            double near = nearLength.Value;
            double far = farLength.Value;
            double splitterMinSizeDelta;

            // Moves up to SplitterMinSize from the outer part to the visible part, but never takes
            // the outer part below SplitterMinSize. Example: 40 and 60 become 30 and 70, while 15
            // and 60 become 10 and 65. At 10 or less nothing changes.
            if (near > SplitterMinSize) {
                if (near - SplitterMinSize < SplitterMinSize) {
                    splitterMinSizeDelta = near - SplitterMinSize;
                } else {
                    splitterMinSizeDelta = SplitterMinSize;
                }

                near -= splitterMinSizeDelta;
                far += splitterMinSizeDelta;

                return new [] { new GridLength(near, GridUnitType.Star), new GridLength(far, GridUnitType.Star) };
            }

            // else no resize, nothing to do
            return new [] { nearLength, farLength };
        }

        /// <summary>
        /// Korrigiert einen Min/Max Zoom
        /// </summary>
        private void NormalizeZoomPositionRange(ref double zoomStart, ref double zoomEnd) {
            // Swaps the values so start is not greater than end, then clamps both into
            // Minimum..Maximum. Example: 120 and -5 with 0..100 become 0 and 100. The upper clamp
            // runs last, so with Maximum below Minimum both values end at Maximum.
            double lower = Math.Min(zoomStart, zoomEnd);
            zoomEnd = Math.Max(zoomStart, zoomEnd);
            zoomStart = lower;

            if (zoomStart < this.Minimum) {
                zoomStart = this.Minimum;
            }

            if (zoomStart > this.Maximum) {
                zoomStart = this.Maximum;
            }

            if (zoomEnd < this.Minimum) {
                zoomEnd = this.Minimum;
            }

            if (zoomEnd > this.Maximum) {
                zoomEnd = this.Maximum;
            }
        }

        /// <summary>
        /// Setzt die Position wobei die Positiondaten einem Vergrösserunsfaktor v = ((max - min) / zoomrange) und einem start einen Versatz unterliegen.
        /// Zoom start wird auf (zoomstart - min) / v gesetzt, nachdem es auf [min, max] begrenzt ist.
        /// Dasselbe gilt für das ende mit zoomend.
        /// </summary>
        public bool SetZoomPosition(double zoomStart, double zoomEnd) {
            double start, end;

            this.NormalizeZoomPositionRange(ref zoomStart, ref zoomEnd);

            if (this.Orientation == Orientation.Vertical) {
                Grid innerGrid = this.GetTemplateChild("GridInnerVertical") as Grid;

                if (innerGrid != null) {
                    if (!innerGrid.IsMeasureValid) {
                        return false;
                    }

                    double total = innerGrid.ActualHeight - 40;

                    if (Math.Abs(total - 0) > double.Epsilon) {
                        if (total > 0) {
                            double factor;

                            // Equal bounds would make the factor zero and turn the divisions below
                            // into infinity or NaN.
                            if (Maximum == Minimum) {
                                return false;
                            }

                            factor = (Maximum - Minimum) / total;

                            start = (zoomStart - Minimum) / factor;
                            end = (zoomEnd - Minimum) / factor;

                            if ((end - start) < 0) {
                                return false;
                            }

                            // Rejects an end beyond the pixel span, which would leave the last
                            // part below SplitterMinSize.
                            if (total - end < 0) {
                                return false;
                            }

                            // Each part gets SplitterMinSize plus its share as a star value, so
                            // the three values add up to total plus 30.
                            innerGrid.RowDefinitions[1].Height = new GridLength(SplitterMinSize + (total - end), GridUnitType.Star);
                            innerGrid.RowDefinitions[2].Height = new GridLength(SplitterMinSize + (end - start), GridUnitType.Star);
                            innerGrid.RowDefinitions[3].Height = new GridLength(SplitterMinSize + start, GridUnitType.Star);
                        }
                    }
                }
            } else {
                Grid innerGrid = this.GetTemplateChild("GridInnerHorizontal") as Grid;

                if (innerGrid != null) {
                    if (!innerGrid.IsMeasureValid) {
                        return false;
                    }

                    // The 40 is the two 20-pixel button slots of the template. The rest is the
                    // pixel span the zoom range is mapped onto.
                    double total = innerGrid.ActualWidth - 40;

                    if (Math.Abs(total - 0) > double.Epsilon) {
                        if (total > 0) {
                            double factor;

                            if (Maximum == Minimum) {
                                return false;
                            }

                            // Example: a width of 140 gives a total of 100. With Minimum 0 and
                            // Maximum 200 the factor is 2, so a zoom of 50..150 maps to 25..75 and
                            // the columns get 35*, 60* and 35*.
                            factor = (Maximum - Minimum) / total;

                            start = (zoomStart - Minimum) / factor;
                            end = (zoomEnd - Minimum) / factor;

                            if ((end - start) < 0) {
                                return false;
                            }

                            if (total - end < 0) {
                                return false;
                            }

                            innerGrid.ColumnDefinitions[1].Width = new GridLength(SplitterMinSize + start, GridUnitType.Star);
                            innerGrid.ColumnDefinitions[2].Width = new GridLength(SplitterMinSize + (end - start), GridUnitType.Star);
                            innerGrid.ColumnDefinitions[3].Width = new GridLength(SplitterMinSize + (total - end), GridUnitType.Star);
                        }
                    }
                }
            }

            // Setting the definitions invalidates the grid's measure, so this can return false
            // until a layout pass has run. Refresh forces such a pass.
            return this.CalculateZoomPosition();
        }

        /// <summary>
        /// Ermöglicht eine manuelle Aktualisierung ausserhalb des WPF Loops
        /// UpdateLayout() wird auf dem inneren Grid aufgerufen.
        /// </summary>
        /// <returns>Wahr wenn das Item Measure-Valid ist</returns>
        /*@
            requires this.Orientation == Orientation.Vertical;
            behavior
                (\result == IsMeasureValid ? true : false);
        also
            requires this.Orientation == Orientation.Horizontal;
            behavior
                (\result == IsMeasureValid ? true : false);
        @*/
        internal bool Refresh() {
            bool valid = true;

            if (this.Orientation == Orientation.Vertical) {
                Grid innerGrid = this.GetTemplateChild("GridInnerVertical") as Grid;

                if (innerGrid != null) {
                    // UpdateLayout runs measure and arrange synchronously, so the actual sizes
                    // read afterwards are current. The method also returns true when no grid is
                    // found.
                    innerGrid.UpdateLayout();

                    if (!innerGrid.IsMeasureValid) {
                        valid = false;
                    }
                }
            } else {
                Grid innerGrid = this.GetTemplateChild("GridInnerHorizontal") as Grid;

                if (innerGrid != null) {
                    innerGrid.UpdateLayout();

                    if (!innerGrid.IsMeasureValid) {
                        valid = false;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Zoombereich einstellen
        /// </summary>
        internal void SetZoomRange(double minimum, double maximum) {
            // Only stores the bounds. ZoomStart, ZoomEnd and ZoomFactor keep their values until
            // the next calculation.
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        /// <summary>
        /// Liefert die aktuellen Zoominformationen
        /// </summary>
        internal ZoomInfo GetZoomInfo() {
            // The result is ignored, so with an invalid measure the info holds the stored values.
            CalculateZoomPosition();

            ZoomInfo info = new ZoomInfo {
                RangeMax = this.Maximum,
                RangeMin = this.Minimum,
                ZoomStart = this.ZoomStart,
                ZoomEnd = this.ZoomEnd,
                ZoomFactor = this.ZoomFactor,
            };

            return info;
        }
    }
}
