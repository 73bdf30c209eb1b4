/*
 * Abstract base for event markers on round views whose symbol is a PointShapeStyle. It builds a
 * default 10 by 10 rectangle symbol coloured red, black and yellow, and answers shape, size, flag
 * and dimension-box queries from that symbol. It holds the snap mode and a weakly referenced snap
 * series, which derived markers read while dragging. Position changes go through
 * _CommandsSignalChanged, which asks the virtual EmitPositionChanged whether to add an interaction
 * flag before calling _Modified.
 */
namespace Arction.WinForms.Charting.EventMarkers
{
    using System;
    using System.Drawing;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using Arction.WinForms.Charting.SeriesRound;
    using Arction.WinForms.Charting.Views.ViewRound;
    using Arction.WinForms.Charting;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Views.View3D;
    using System.ComponentModel.Composition;
    using Arction.WinForms.Charting.Extensions;
    using Arction.WinForms.Charting.ConstantLines;
    using System.Windows.Forms;

    /// <summary>
    /// Polar event marker base class.
    /// </summary>
    [Serializable]
    [Description("Polar event marker base class.")]
    public abstract class RoundEventMarkerBase : EventMarkerCommonBase<PointShapeStyle>
    {
        internal const float cfFlagStickThickness = 1;

        /// <summary>
        /// Falls back to Rectangle when there is no symbol.
        /// </summary>
        internal override Shape ItemPointFormShape()
        {
            if (this.m_symbol != null)
            {
                return this.m_symbol.m_enumShape;
            }
            return Shape.Rectangle;
        }
        /// <summary>
        /// The box object is created once and refilled from the symbol on every read, so it
        /// reflects the symbol's current state.
        /// </summary>
        internal override DimensionBoxes m_dimensionBoxs
        {
            get
            {
                if (m_dimensionBoxsInt == null)
                {
                    m_dimensionBoxsInt = new DimensionBoxes();
                }
                this.m_symbol.CreateDimensionBoxs(ref m_dimensionBoxsInt);
                return m_dimensionBoxsInt;
            }
        }
        /// <summary>
        /// Reads -1 without a symbol; a set is then ignored.
        /// </summary>
        internal override int m_iDimensionSelected
        {
            get
            {
                if (m_symbol != null)
                {
                    return m_symbol.m_iDimensionSelected;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                if (m_symbol != null)
                {
                    m_symbol.m_iDimensionSelected = value;
                }
            }
        }

        #region --- Enums ---

        /// <summary>
        /// None disables snapping, Selected snaps to SnapSeries only, All lets the view search
        /// every series.
        /// </summary>
        public enum MarkerSnapToType
        {
            None = 0,
            Selected = 1,
            All = 2
        }

        #endregion

        #region --- Variables ---

        private MarkerSnapToType m_snapMode;
        /// <summary>
        /// Weak, so a marker does not keep a removed series alive; SnapSeries returns null once the
        /// series is collected.
        /// </summary>
        private System.WeakReference m_snapeSeries = new WeakReference(null); //must be weak otherwise garbage collector problems

        #endregion
        #region --- Constructors & initialization ---

        public RoundEventMarkerBase(ViewRoundBase owner)
            : base(owner)
        {
            Construct();
        }

        private void Construct()
        {
        }

        /// <summary>
        /// The previous symbol is disposed before being replaced, then the three colour slots and
        /// their modified bits get the default colours.
        /// </summary>
        protected override void CreateSymbol()
        {
            base.CreateSymbol();

            if (m_symbol != null)
            {
                m_symbol.Dispose();
            }

            this.m_symbol = new PointShapeStyle(this);

           
            ChartTools.Create(ref m_symbol.m_color1UI, Color.Red, ref m_symbol.m_iColor1ModifiedBits);
            ChartTools.Create(ref m_symbol.m_color2UI, Color.Black, ref m_symbol.m_iColor2ModifiedBits);
            ChartTools.Create(ref m_symbol.m_color3UI, Color.Yellow, ref m_symbol.m_iColor3ModifiedBits);


         
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumShape = Shape.Rectangle;
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = 10;
          

        }

        #endregion

        #region --- Methods ---


        /// <summary>
        /// Both flag shapes count as flags.
        /// </summary>
        internal override bool ItemPointFormIsFlag()
        {
            return m_symbol.m_enumShape == Shape.Flag || m_symbol.m_enumShape == Shape.FlagLightning;
        }

        internal override float ItemPointFormWidth()
        {
            return (float)this.m_symbol.m_dWidth;
        }
        internal override float ItemPointFormHeight()
        {
            return (float)this.m_symbol.m_dHeight;
        }

        internal override bool _EvalBindings(IChartNodeInt root)
        {
            return base._EvalBindings(root);
        }

        private void InternalSnapToClosestPoint(MarkerSnapToType value)
        {
            m_snapMode = value;
        }

        /// <summary>
        /// Assigns directly, without the same-owner check the SnapSeries setter applies.
        /// </summary>
        public void SetSnapSeries(SeriesBaseRound snapSeries)
        {
            m_snapeSeries.Target = snapSeries;
        }
        public SeriesBaseRound GetSnapSeries()
        {
            return this.SnapSeries;
        }
        protected SeriesBaseRound SnapSeries
        {
            get
            {
                if (m_snapeSeries.IsAlive)
                {
                    return m_snapeSeries.Target as SeriesBaseRound;
                }
                else
                {
                    return null;
                }
            }
            // A series from a different owner view is silently ignored.
            set
            {
                //Only add series if belongs to the same owner    
                if (value.OwnerView == this.m_ownerView)
                {
                    m_snapeSeries.Target = value;
                }
            }
        }

        protected virtual bool EmitPositionChanged()
        {
            return false;
        }

        /// <summary>
        /// Rendering signals are always raised; the interaction flag is added only with an owner,
        /// emission requested and EmitPositionChanged returning true. Short-circuiting means that
        /// without an owner, or with emitPositionChanged false, no event is raised.
        /// </summary>
        internal void _CommandsSignalChanged(bool emitPositionChanged = true)
        {
            uint flags = StateDirty.ALL_SIGNALS_RENDERING;
            if ((m_ownerViewInt != null) && emitPositionChanged && EmitPositionChanged() == true)
            {
                flags |= StateDirty.INTERACTION_SIGNAL;
            }

            _Modified(this, this, flags, "internal");
        }

        // mouse interaction
        internal override bool _EvalMouseEventAtIdle(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, MouseScreenPoint mouseScreenPos, bool dragAllowed, bool cancelEvent, bool directEvent)
        {
            return base._EvalMouseEventAtIdle(e, eventType, mouseScreenPos, dragAllowed, cancelEvent, directEvent);

        }


        public override string ToString()
        {
            return "";
        }

        #endregion

        #region --- Properties ---

        /// <summary>
        /// Only stored here; the drag code of derived markers reads it to choose how to snap.
        /// </summary>
        public MarkerSnapToType SnapToClosestPoint
        {
            get
            {
                return this.m_snapMode;
            }
            set
            {
                InternalSnapToClosestPoint(value);
            }
        }
        
        #endregion
    }
}
