/*
 * Computes the highlight state for chart items and defines the event arguments that report its
 * changes. The state is worked out on demand from visibility, a mouse-over flag, a legend flag and
 * a flag set in code. The Highlight property gates only the mouse and legend inputs. SetHighlight,
 * RemoveHighlight and SetLegendHighlight record the old state, change their flag, and raise
 * HighlightedStateChanged and call OnChanged with property id 32 only when IsHighlighted then
 * differs. SetMOStatus only stores its flag.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Represents a highlight state transition event with additional information.
    /// </summary>
    public class HighlightedStateEventArgs : ChartEventArgs
    {
        private IHighlightingItem m_item;
        /// <summary>
        /// Highlight state.
        /// </summary>
        public bool IsHighlighted;
        
        /// <summary>
        /// Identifies which input changed the state, such as UserSet or LegendBox as passed by the
        /// base class below.
        /// </summary>
        public HighlightStateSource SourceType;

        internal HighlightedStateEventArgs(IHighlightingItem item, HighlightStateSource stype, bool isHighlighted)
        {
            m_item = item;
            SourceType = stype;
            IsHighlighted = isHighlighted;
        }
    } 

    /// <summary>
    /// Base class for all LC objects that can be highlighted.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {
        #region Types and constants

        #region Public events
        [Description("Item highlighted state is changed.")]
        public event HighlightedStateEventHandler HighlightedStateChanged;
        #endregion

        #region Properties
        #region Default and Constants
        //Used private fields
        internal Highlight m_mouseHighlight = Highlight.Simple;
        #endregion
        #endregion

        #region Cache
        #region Cachebles
        [NonSerialized]
        internal bool m_bgHighlightCached = false;
        [NonSerialized]
        internal bool m_bgHighlightSetProgrammatically = false;
        /// <summary>
        /// Set through IHighlightingItemInt.SetLegendHighlight; not serialized, so a deserialized
        /// item starts without legend highlight.
        /// </summary>
        [NonSerialized]
        private bool m_bgHighlightAppliedByLegend = false;
        #endregion
        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public HighlightingItemBase()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HighlightingItemBase(IChartNode owner)
            : base(owner)
        {
        }
        #endregion

        #region Properties using user scale coordinates

        /// <summary>
        /// Highlight style. Item can be highlighted by user interactive device or by code.
        /// </summary>
        [Description("Highlight style. Item can be highlighted by user interactive device or by code.")]
        [DefaultValue(Highlight.Simple)]
        public Highlight Highlight
        {
            get
            {
                return m_mouseHighlight;
            }
            set 
            {
                m_mouseHighlight = value;
                OnChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Overridden methods
        /// <summary>
        /// Set highlight in code
        /// </summary>
        public void SetHighlight()
        {
            // Already set, so there is nothing to do, and repeated calls raise no extra events.
            if (m_bgHighlightSetProgrammatically)
            {
                return;
            }

            // IsHighlighted is true when the item is visible and either the code flag is set, or
            // Highlight is not None and the mouse or legend flag is set. For example, Highlight
            // None with the mouse over gives false, and SetHighlight then makes it true.
            bool HLOld = IsHighlighted();

            m_bgHighlightSetProgrammatically = true;
            // The event fires only when the effective state changes. If the item is already
            // highlighted by the mouse, or is not visible, only the flag is recorded.
            if (IsHighlighted() != HLOld)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                OnChanged(this, this, 32, "");
            }
        }

        /// <summary>
        /// Remove highlight in code
        /// </summary>
        public void RemoveHighlight()
        {
            // Nothing to clear when the flag is not set, so no event is raised.
            if (!m_bgHighlightSetProgrammatically)
            {
                return;
            }

            bool HLOld = IsHighlighted();

            m_bgHighlightSetProgrammatically = false;

            if (IsHighlighted() != HLOld)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                OnChanged(this, this, 32, "");
            }
        }

        /// <summary>
        /// Returns true if item is highlighted.
        /// </summary>
        /// <returns>True if item is highlighted</returns>
        public virtual bool IsHighlighted()
        { return (m_bVisible && (m_mouseHighlight != Highlight.None && (m_bgIsUnderMouse || m_bgHighlightAppliedByLegend) || m_bgHighlightSetProgrammatically)); }

        //Provide default event invoker
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent(HighlightStateSource type)
        { return InvokeHighlightedStateChangedEvent(type); }

        /// <summary>
        /// Set / clear mouse over status
        /// </summary>
        /// <param name="value"></param>
        void IHighlightingItemInt.SetMOStatus(bool value)
        {
            // Only stores the flag; no event and no OnChanged are raised here.
            m_bgIsUnderMouse = value;
        }

        void IHighlightingItemInt.SetLegendHighlight(bool value)
        {
            if (m_bgHighlightAppliedByLegend == value)
            {
                return;
            }

            // Same old/new comparison as SetHighlight, but reporting LegendBox as the source.
            bool HLOld = IsHighlighted();
            m_bgHighlightAppliedByLegend = value;

            // Update highlight if changed..
            if (IsHighlighted() != HLOld)
            {
                InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                OnChanged(this, this, 32, "");
            }
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Invoke highlight event
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        protected virtual bool InvokeHighlightedStateChangedEvent(HighlightStateSource source)
        {
            // The event is raised only when ExtensionsClass.toBoolean on m_chartObject returns
            // true; otherwise nothing is raised and false is returned. The arguments carry
            // IsHighlighted() evaluated now, after the caller changed its flag, so they hold the
            // new state.
            if (ExtensionsClass.toBoolean(m_chartObject, false))
            {
                HighlightedStateEventArgs e = new HighlightedStateEventArgs(this, source, IsHighlighted());
                return m_chartObject.InvokeExternal(HighlightedStateChanged, this, e);
            }
            return false;
        }

        #endregion
    }
}
