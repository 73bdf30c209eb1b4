/*
 * Stores a Smith-chart event marker's position as a real/imaginary value pair together with a
 * cached drawing coordinate, and keeps the two in step in both directions. SetValue converts
 * values to a coordinate through the linked AxisSmith, while SetItemDragPosition stores the
 * dragged coordinate and sets m_bCoordDirty so that RealValue and ImgValue convert it back only
 * when they are read. The values field is serialized and the coordinate is not, so deserialization
 * and axis relinking both go through SyncToProperty to rebuild the coordinate. Position changes
 * are reported through a single PositionChanged delegate field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Arction.WinForms.Charting.Axes;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Views.ViewSmith;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.UITypeEditors;
using Arction.WinForms.Charting.Native;
using Microsoft.CSharp;
using Arction.RenderingEngine11;

namespace Arction.WinForms.Charting.EventMarkers
{
    /*
	 * SmithEventMarker - implementation.
	 */   

    /// <summary>
    /// Polar axis event marker class.
    /// </summary>    
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class SmithEventMarker : RoundEventMarkerBase
    {
        #region Delegates

        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, SmithPositionChangedEventArgs e);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed. 
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            add
            {
                // Lock-free subscribe: read the delegate, build the combined one, and publish it
                // only if the field still holds what was read; otherwise another thread changed
                // it, so retry with the value CompareExchange returned.
                PositionChangedEventHandler handler = _OnPositionChanged;
                PositionChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PositionChangedEventHandler handler3 = (PositionChangedEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref _OnPositionChanged, handler3, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                // Same compare-and-swap retry loop as add, using Delegate.Remove so a concurrent
                // add or remove is never lost.
                PositionChangedEventHandler handler = _OnPositionChanged;
                PositionChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PositionChangedEventHandler handler3 = (PositionChangedEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref _OnPositionChanged, handler3, comparand);
                }
                while (handler != comparand);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Real Value of event.
        /// </summary>
        [Description("Real Value of event.")]
        [DefaultValue(typeof(double), "0")]
        public double RealValue
        {
            get
            {
                // A drag leaves the stored values stale and sets this flag, so the value is
                // recomputed from m_cCoordDraw on first read.
                if (m_bCoordDirty)
                    CoordToValues();

                return m_dReal;
            }
            set
            {
                // Keeps the stored imaginary field and replaces only the real part; coordinate
                // recalculation happens inside SetValue only if the pair changed.
                SetValue(value, m_dImg);
            }
        }

        /// <summary>
        /// Imaginary value of event.
        /// </summary>
        [Description("Imaginary value of event.")]
        [DefaultValue(typeof(double), "0")]
        public double ImgValue
        {
            get
            {
                if (m_bCoordDirty)
                    CoordToValues();

                return m_dImg;
            }
            set
            {
                SetValue(m_dReal, value);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Real value of the event marker position.
        /// </summary>
        internal double m_dReal;

        /// <summary>
        /// Imaginary value of the event marker position.
        /// </summary>
        internal double m_dImg;

        /// <summary>
        /// Current position in view coordinate system.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_cCoordDraw;

        /// <summary>
        /// Delegate for OnPositionChanged event.
        /// </summary>
        [NonSerialized]
        private PositionChangedEventHandler _OnPositionChanged;

        /// <summary>
        /// If true we need to calculate coordinates from values.
        /// </summary>        
        [NonSerialized]
        private bool m_bCoordDirty = false;

        #endregion

        #region Constructors

        public SmithEventMarker(ViewSmith owner, AxisSmith axis, PointShapeStyle symbol, double RealValue, double ImgValue, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            // The axis must be linked before SetValue below, because SetValue skips coordinate
            // calculation when m_axis is null.
            m_axis = axis; //Link the Y axis.          

            __init();

            SetTitle(label);
            SetSymbol(symbol);
            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
            // recalculateConstraints is true so the coordinate is computed even when the values
            // equal the defaults, e.g. (0, 0) leaves valueChanged false and would otherwise skip
            // ValueToCoord.
            SetValue(RealValue, ImgValue, true);
        }

        /// <summary>
        /// SmithEventMarker constructor.
        /// </summary>        
        public SmithEventMarker()
            : base(null)
        {
            // With a null owner and no axis, SetValue only stores values until an axis is linked,
            // for example by SyncFromProperty.
            __init();
        }

        private void __init()
        {
            m_bVisible = true;
        }

        #endregion

        #region public functions

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Syncronize member variables from owner and child nodes recursively. 
        /// </summary>        
        internal override bool SyncFromProperty(IChartNodeInt obj)
        {
            // Guards against re-entry while a sync is already running; false tells the caller
            // nothing was synced.
            if (m_bSyncing)
                return false;

            bool ret = base.SyncFromProperty(obj);

            //If we are linked to owner, sync axis after owner changes. 
            if (m_chart.IfDefault(false) && m_chart.m_viewSmith != null
                && m_axis != m_chart.m_viewSmith.Axis)
            {
                // Relinks to the Smith view's current axis and recomputes the drawing coordinate
                // against it, since the old coordinate belongs to the previous axis.
                m_axis = m_chart.m_viewSmith.Axis;
                SyncToProperty(true);
            }
            return ret;
        }

        /// <summary>
        /// Set this marker's value from current position.
        /// </summary>
        internal void SyncToProperty(bool recalculateConstraints = true)
        {
            // Reapplies the unchanged values; because valueChanged is false here, the coordinate
            // is recalculated only when recalculateConstraints is true, which is the default.
            SetValue(m_dReal, m_dImg, recalculateConstraints);
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_cCoordDraw is NonSerialized, so it is rebuilt from the deserialized m_dReal and
            // m_dImg.
            m_cCoordDraw = new PointFloat();
            SyncToProperty();
        }

        /// <summary>
        /// Set position where event is being dragged.
        /// Coordinates are in Smith axis coordinate system.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        protected override void SetItemDragPosition(int x, int y, bool finalPosition)
        {
            if (m_axis == null)
                return;

            try
            {
                // Adds the offset recorded when the item was pressed, so the marker keeps its grab
                // offset relative to the pointer.
                PointFloat newPos = new PointFloat(x + m_iItemPressX, y + m_iItemPressY);

                //Snapping.
                if (SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        // Snapping searches the whole view from the raw pointer position, not the
                        // offset-adjusted one, and writes the snapped point into newPos by ref.
                        m_axis.m_ViewBase.SnapPoint(new PointFloat((float)x, (float)y), ref newPos);
                    }
                    else
                    {
                        var snapSeries = SnapSeries;
                        if (snapSeries != null)
                        {
                            if (snapSeries.AllowMarkerSnapping)
                            {
                                // Snaps only to the chosen series, and only if it allows marker
                                // snapping; a NaN result means no point was found and the
                                // unsnapped position stays.
                                var newPos2 = m_axis.m_ViewBase.SnapPoint(new PointFloat((float)x, (float)y), snapSeries, out double maxDist);

                                if (!newPos2.IsNaN)
                                    newPos = newPos2;
                            }
                        }
                    }
                }

                // Repeated moves to the same coordinate are ignored, but the final drop is always
                // processed even if the position did not change.
                if (m_cCoordDraw != newPos || finalPosition)
                {
                    // Values are not converted during the drag; the getters convert lazily from
                    // m_cCoordDraw when read.
                    m_bCoordDirty = true;
                    m_cCoordDraw = newPos;

                    if (finalPosition)
                    {
                        m_axis.CoordToValue((double)newPos.X, (double)newPos.Y, out double dReal, out double dImg, false);
                        // recalculateCoordinate is false so the dropped or snapped coordinate is
                        // kept as-is instead of being replaced by a round trip through
                        // ValueToCoord.
                        SetValue(dReal, dImg, false, false);
                    }
                    else
                    {
                        // The CancelRendering result returned here is not used by this method.
                        EmitPositionChanging();
                    }
                }
            }
            catch
            {
                // Any failure in snapping, conversion or SetValue is replaced by a new Exception
                // carrying EXC_MSG_FAIL_CALC_VALUE_FROM_COORD.
                throw new Exception(EXC_MSG_FAIL_CALC_VALUE_FROM_COORD);
            }
        }

        /// <summary>
        /// Set marker's position
        /// </summary>
        /// <param name="dReal">New real value.</param>
        /// <param name="dImg">New imaginary value.</param>
        /// <param name="recalculateConstraints">True, if recalculate constraints.</param>
        /// <param name="recalculateCoordinate">True to recalculate coordinate.</param>
        private void SetValue(double dReal, double dImg, bool recalculateConstraints = false, bool recalculateCoordinate = true)
        {
            // Compared before SetValues overwrites the fields; e.g. storing (0.5, 0.2) over (0.5,
            // 0.2) gives false, so nothing is recomputed or invalidated unless
            // recalculateConstraints is set.
            bool valueChanged = m_dReal != dReal || m_dImg != dImg;

            SetValues(dReal, dImg);

            // The stored values are now authoritative, so the getters must not convert the old
            // drawing coordinate back over them.
            m_bCoordDirty = false;

            //Calculate marker's current coordinate position.
            if (m_axis != null && m_eviewInteractionState != UserInteractiveObject.InteractionState.Drag && (recalculateConstraints || valueChanged))
            {
                if (recalculateCoordinate)
                {
                    m_axis.ValueToCoord((double)dReal, (double)dImg, out float x, out float y, false);
                    m_cCoordDraw = new PointFloat(x, y);
                }

                // Passes whether the value actually changed, so parents can tell a real move from
                // a forced recalculation.
                InvalidateParents(valueChanged);
            }
        }

        /// <summary>
        /// Calculate value from the current position.
        /// </summary>
        private void CoordToValues()
        {
            // Requires a linked axis; the dirty flag that leads here is set only after
            // SetItemDragPosition has checked m_axis for null.
            m_axis.CoordToValue(m_cCoordDraw.X, m_cCoordDraw.Y, out double dReal, out double dImg, false);
            SetValues(dReal, dImg);

            // Cleared so repeated reads reuse the converted values until the next drag step.
            m_bCoordDirty = false;
        }

        /// <summary>
        /// Writes the fields only, with no coordinate update, invalidation or event.
        /// </summary>
        private void SetValues(double dReal, double dImg)
        {
            m_dReal = dReal;
            m_dImg = dImg;
        }

        #endregion


        public override string ToString()
        {
            return "";
        }

        bool EmitPositionChanging()
        {
            // The event is raised only if at least one handler is subscribed; with none,
            // CancelRendering is reported as false.
            if (_OnPositionChanged != null)
            {
                // Raised on each drag step with a default-constructed PointSmith as NewPosition,
                // not the dragged coordinate.
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointSmith(),
                };

                _OnPositionChanged(this, e);

                return e.CancelRendering;
            }

            return false;
        }

        /// <summary>
        /// Reports the stored real and imaginary values and returns whatever CancelRendering the
        /// handlers set.
        /// </summary>
        protected override bool EmitPositionChanged()
        {
            if (_OnPositionChanged != null)
            {
                SmithPositionChangedEventArgs e = new SmithPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointSmith(m_dReal, m_dImg),
                };

                _OnPositionChanged(this, e);

                return e.CancelRendering;
            }

            return false;
        }

    }
}
