/*
 * Places an event marker on a Smith chart at a point given by a real and an imaginary value. Those
 * values live in m_dReal and m_dImg and in the RealValue and ImgValue dependency properties, and
 * the axis turns them into a screen position. Setting either property runs its callback into
 * SetValue, which stores both values and, outside a drag, recomputes the position and refreshes
 * visuals. While dragging, intermediate moves convert the pointer position back into values and
 * raise PositionChanged, and the final move commits the values. After deserialization or a chart
 * change, the marker rebinds to the chart's Smith axis and recomputes its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.SeriesRound;

namespace Arction.Wpf.ChartingMVVM.EventMarkers
{
    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        /// <summary>
        /// Serialized placement values; position is recomputed from them through the axis.
        /// </summary>
        internal double m_dReal, m_dImg;
        [NonSerialized]
        internal RenderingDefinitions.PointFloat position;
        [NonSerialized]
        private PositionChangedEventHandler onPositionChanged;
        [NonSerialized]
        private bool lastItemPositionDuringDragWasOutside = true;

        /// <summary>
        /// The axis is assigned first because the closing SetValue call converts values to a
        /// position through it. The offset fields are written directly and then pushed into the
        /// PointIntXY properties. chart is passed as true so the position is computed even when
        /// nothing changed, as with RealValue 0 and ImgValue 0 on a fresh marker.
        /// </summary>
        public SmithEventMarker(Arction.Wpf.ChartingMVVM.Views.ViewSmith.ViewSmith owner, Arction.Wpf.ChartingMVVM.Axes.AxisSmith axis,
            PointShapeStyle symbol, double RealValue, double ImgValue,
            Arction.Wpf.ChartingMVVM.Titles.EventMarkerTitle label, PointInt offset)
            :base(owner)
        {
            this.axis = axis;
            
            Constructor();

            this.ItemLabel = label;
            this.Symbol = symbol;

            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
            SetCurrentValue(SymbolProperty, m_symbol);
            this.m_offset.SetCurrentValue(PointIntXY.XProperty, this.m_offset.m_iX);
            this.m_offset.SetCurrentValue(PointIntXY.YProperty, this.m_offset.m_iY);

            SetValue(RealValue, ImgValue, true, true);
        }

        /// @copydoc EventMarkerCommonBase::EventMarkerCommonBase()
        public SmithEventMarker()
            : base(null)
        {
            this.Constructor();

        }

        /// <summary>
        /// Marks the marker visible in both the field and the Visible property.
        /// </summary>
        private void Constructor()
        {
            m_bVisible = true;
            this.SetCurrentValue(EventMarkerCommonBase<Arction.Wpf.ChartingMVVM.PointShapeStyle>.VisibleProperty, m_bVisible);
        }

        /// @copydoc EventMarkerCommonBase::Dispose(Boolean disposing)
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }

        /// <summary>
        /// A disposed marker returns false at once. Otherwise, once the base class has attached the
        /// chart, a marker whose axis differs from the chart's Smith view axis takes that axis and
        /// recomputes its position.
        /// </summary>
        internal override bool OnChartChanged(IChartNodeInt chart)
        {
            if (m_bIsDisposed) return false;
            
            bool success = base.OnChartChanged(chart);

            //Check that parent axis exists when serialized back.
            if (ExtensionsClass.IsValid(m_chart, false) && m_chart.m_viewSmith != null && m_chart.m_viewSmith.Axis != axis)
            {
                axis = m_chart.m_viewSmith.Axis;
                FinalizeChartInit(true);
            }

            return success;

        }

        /// <summary>
        /// Reapplies the stored values. With chart true, SetValue recomputes position and visuals
        /// whenever an axis is set, even if the values are unchanged.
        /// </summary>
        internal void FinalizeChartInit(bool chart = true)
        {
            SetValue(m_dReal, m_dImg, chart);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // position is not serialized, so it is reset before FinalizeChartInit. If axis is null
            // at this point, SetValue only refreshes the value properties.
            position = new RenderingDefinitions.PointFloat();
            FinalizeChartInit();

        }

       

        

        /// @copydoc CrossHair::SetItemDragPosition()
        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            // Without an axis no coordinate can be converted, so the drag is ignored.
            if (axis == null)
            {
                return;
            }
            try
            {
                // The default target is the pointer coordinate plus the drag offset, while the
                // snapping lookups use the raw x and y. Example: pointer (100, 50) with offset
                // (-3, 4) gives (97, 54) when no snapping applies.
                RenderingDefinitions.PointFloat coord = new RenderingDefinitions.PointFloat(x + m_iDragCoordinateOffsetX, y + m_iDragCoordinateOffsetY);
                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        // Snapping to All lets CoordToCoord choose a point for the raw pointer
                        // position and write it into coord.
                        axis.m_ViewBase.CoordToCoord(new RenderingDefinitions.PointFloat(x, y), ref coord);
                    }
                    else
                    {
                        // Other snap modes use SnapSeries. If it is null, disallows snapping, or
                        // yields a NaN sample, the offset coordinate is kept.
                        SeriesBaseRound series_finger = this.SnapSeries;
                        if (series_finger != null && series_finger.AllowMarkerSnapping)
                        {
                            double Angle;
                            RenderingDefinitions.PointFloat sample = axis.m_ViewBase.CoordToClosestSampleCoord(new RenderingDefinitions.PointFloat(x, y), series_finger, out Angle);
                            if (!sample.IsNaN)
                            {
                                coord = sample;
                            }
                        }
                    }
                }

                // Moves to an unchanged coordinate are skipped, but the final call always goes
                // through.
                if (position != coord || finalPosition)
                {
                    lastItemPositionDuringDragWasOutside = true;
                    position = coord;

                    if (finalPosition)
                    {
                        double value1Angle, value1Mag;
                        // On the final position, the coordinate is converted to values and stored
                        // with updateCoords false, so the coordinate just computed is kept rather
                        // than recomputed from the values.
                        axis.CoordToValue(coord.X, coord.Y, out value1Angle, out value1Mag, false);
                        SetValue(value1Angle, value1Mag, false, false);
                    }
                    else
                    {
                        // On an intermediate position, the values are derived from position and
                        // PositionChanged handlers are notified.
                        UpdateValues();
                        EmitDragInProgress();
                    }
                }

            }

            catch
            {
                // Any exception raised by conversion or snapping surfaces as a plain Exception
                // with this message, without the original as inner exception.
                throw new Exception("Conversion error");
            }
        }


        /// <summary>
        /// Stores both values and mirrors them into the properties. Position and visuals refresh
        /// only when an axis exists, no drag is in progress, and either chart is true or a value
        /// changed; updateCoords false keeps the current position. Because SetValues writes both
        /// fields before setting the properties, the property callbacks it triggers re-enter here
        /// with changed false and stop without refreshing. Example: fields 0.5 and 0, SetValue(0.5,
        /// 0.2) gives changed true and one refresh.
        /// </summary>
        private void SetValue(double value1Angle, double value1Mag, bool chart = false, bool updateCoords = true)
        {
            bool changed = (m_dReal != value1Angle || m_dImg != value1Mag);
            SetValues(value1Angle, value1Mag);
            lastItemPositionDuringDragWasOutside = false;

            if (axis != null && m_bInteractionState != InteractionState.Drag && (chart || changed))
            {
                if (updateCoords)
                {
                    axis.ValueToCoord(value1Angle, value1Mag, out float xx, out float yy, false);
                    position = new RenderingDefinitions.PointFloat(xx, yy);
                }
                UpdateVisuals(changed);
            }
        }

        /// <summary>
        /// Converts the current position into real and imaginary values through the axis and stores
        /// them without touching position; used while dragging.
        /// </summary>
        private void UpdateValues()
        {
            axis.CoordToValue(position.X, position.Y, out double RealValue, out double ImgValue, false);
            SetValues(RealValue, ImgValue);
            lastItemPositionDuringDragWasOutside = false;
        }

        private void SetValues(double RealValue, double ImgValue)
        {
            m_dReal = RealValue;
            m_dImg = ImgValue;
            SetCurrentValue(RealValueProperty, m_dReal);
            SetCurrentValue(ImgValueProperty, m_dImg);
        }
        /// @copydoc EventMarkerCommonBase::ToString()
        public override string ToString()
        {
            return "";
        }

      

        /// <summary>
        /// Raises PositionChanged during a drag with a default PointSmith as NewPosition and
        /// returns the handlers' CancelRendering flag.
        /// </summary>
        private bool EmitDragInProgress()
        {
            if (onPositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs();
                e.CancelRendering = false;
                e.Marker = this;
                e.NewPosition = new PointSmith();
                onPositionChanged(this, e);
               
                return e.CancelRendering;
            }
            return false;
        }


        /// @copydoc EventMarkerCommonBase::EmitPositionChanged()
        protected override bool EmitPositionChanged()
        {
            // The properties are refreshed before handlers run, so a handler reading RealValue or
            // ImgValue sees the same values as NewPosition.
            SetCurrentValue(RealValueProperty, m_dReal);
            SetCurrentValue(ImgValueProperty, m_dImg);

            if (onPositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs();
                e.CancelRendering = false;
                e.Marker = this;
                e.NewPosition = new PointSmith(m_dReal, m_dImg);
                onPositionChanged(this, e);
               
                return e.CancelRendering;
            }
            return false;
        }


        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // Lock-free add: combines the handler with the current delegate and retries whenever
            // another thread replaced onPositionChanged between the read and the CompareExchange.
            add
            {
                PositionChangedEventHandler p;
                PositionChangedEventHandler p2 = onPositionChanged;
                do
                {
                    p = p2;
                    PositionChangedEventHandler p3 = (PositionChangedEventHandler)System.Delegate.Combine(p, value);
                    p2 = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref onPositionChanged, p3, p);
                } while (p2 != p);
            }

            // Removal uses the same retry loop with Delegate.Remove.
            remove
            {
                PositionChangedEventHandler p;
                PositionChangedEventHandler p2 = onPositionChanged;
                do
                {
                    p = p2;
                    PositionChangedEventHandler p3 = (PositionChangedEventHandler)System.Delegate.Remove(p, value);
                    p2 = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref onPositionChanged, p3, p);
                } while (p2 != p);
            }
        }

       
        #region Dependency properties

        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);




        /// <summary>
        /// Gets or sets Imaginary value of event. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Imaginary value of event. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double ImgValue
        {
            get => ((double)(this.GetValue(SmithEventMarker.ImgValueProperty)));
            set { this.SetValue(SmithEventMarker.ImgValueProperty, value); }
        }
       
        /// <summary>
        /// Gets or sets RealValue value of event. This is a dependency property.
        /// </summary>
        [Description("Gets or sets RealValue value of event. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double RealValue
        {
            get => ((double)(this.GetValue(SmithEventMarker.RealValueProperty)));
            set { this.SetValue(SmithEventMarker.RealValueProperty, value); }
        }

        /// <summary>
        /// ImgValue dependency property.
        /// </summary>
        public static readonly DependencyProperty ImgValueProperty = DependencyProperty.Register(nameof(ImgValue), typeof(double), typeof(SmithEventMarker), new PropertyMetadata(0d, OnImgValueChanged));
        /// <summary>
        /// RealValue dependency property.
        /// </summary>
        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register(nameof(RealValue), typeof(double), typeof(SmithEventMarker), new PropertyMetadata(0d, OnRealValueChanged));

        /// <summary>
        /// Each property callback passes the other stored component to SetValue, so setting
        /// ImgValue alone keeps m_dReal and moves the marker accordingly.
        /// </summary>
        internal static void OnImgValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double value = (double)e.NewValue;
            marker.SetValue(marker.m_dReal, value);
        }

        internal static void OnRealValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmithEventMarker marker = (SmithEventMarker)d;
            double value = (double)e.NewValue;
            marker.SetValue(value, marker.m_dImg);
        }
        #endregion

    }
}
