using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Base class for all LC objects that can be highlighted.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for all LC objects that can be highlighted.")]
    public abstract class HighlightingItemBase : UserInteractiveObject, IHighlightingItem, IHighlightingItemInt
    {
        /// <summary>
        /// Highlight sources are kept as separate flags so code, mouse and legend box can each set
        /// or clear their own without undoing the others.
        /// </summary>
        [NonSerialized]
        internal bool m_bHighlightedInternally;
        [NonSerialized]
        internal bool m_bHighlightedByUser;
        [NonSerialized]
        private bool m_bHighlightedByLegendBox;

        /// <summary>
        /// Item highlighted state is changed.
        /// </summary>
        [Description("Item highlighted state is changed.")]
        public event HighlightedStateEventHandler HighlightedStateChanged;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HighlightingItemBase ()
            : this((IChartNode)null)
        {
        }

        /// <summary>
        /// Mirror of the Highlight dependency property, kept in step by OnHighlightChanged so
        /// IsHighlighted can read it without a GetValue call.
        /// </summary>
        internal Highlight m_mouseHighlight = Highlight.Simple;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Object that owns this one.</param>
        public HighlightingItemBase (IChartNode owner)
            : base(owner)
        {
        }

        #region Methods.

        /// <summary>
        /// Turns on highlight effect for this item.
        /// Normal user interactions can be bypassed with this method.
        /// This method overrides the default, user interactive highlighting. 
        /// Note that user GUI interaction may override the setting.
        /// </summary>
        public void SetHighlight ()
        {
            // Already set by code; returning here avoids a second event for the same state.
            if (this.m_bHighlightedByUser)
                return;

            // The event fires only when the combined state flips, so the state is sampled before
            // and after the flag changes.
            bool stateBefore = this.IsHighlighted();
            this.m_bHighlightedByUser = true;

            // If the item is already highlighted by mouse or legend box, or is hidden, setting the
            // flag changes nothing visible and no event or change notice is raised.
            if (this.IsHighlighted() != stateBefore)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                InvokeChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Turn off the highlight effect. Use this method to override the highlight created by <see cref="SetHighlight()"/> method.
        /// This method overrides the default, user interactive highlighting.
        /// Note that user GUI interaction may override the setting.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <note>
        /// This method won't affect the automatic highlighting created by the user interaction
        /// (if <see cref="Highlight"/> is set to other than <see cref="Highlight.None"/>) but only 
        /// the programatically set highlight created with <see cref="SetHighlight()"/>.
        /// </note>
        /// </para>
        /// </remarks>
        public void RemoveHighlight ()
        {
            // Only clears the code-set flag; mouse and legend box highlighting stay as they are.
            if (this.m_bHighlightedByUser == false)
                return;

            bool stateBefore = this.IsHighlighted();
            this.m_bHighlightedByUser = false;

            // With mouse or legend box highlight still active, the item stays highlighted and no
            // event is raised.
            if (this.IsHighlighted() != stateBefore)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.UserSet);
                InvokeChanged(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Returns highlight effect status.
        /// </summary>
        /// <returns>true if the item is highlighted, false otherwise.</returns>
        public virtual bool IsHighlighted ()
        {
            // A hidden item is never highlighted. Mouse and legend box highlighting count only
            // while Highlight is not None, but the code-set flag counts whatever the Highlight
            // value is.
            return (this.m_bVisible == true &&
                    ((this.m_mouseHighlight != Highlight.None && (this.m_bHighlightedByMouse == true || this.m_bHighlightedByLegendBox == true)) || this.m_bHighlightedByUser == true)
                    );
        }

        /// <summary>
        /// Explicit interface entry so internal callers reach the overridable method without
        /// exposing it publicly.
        /// </summary>
        bool IHighlightingItemInt.InvokeHighlightedStateChangedEvent (HighlightStateSource _source)
        {
            return this.InvokeHighlightedStateChangedEvent(_source);
        }

        protected virtual bool InvokeHighlightedStateChangedEvent (HighlightStateSource source)
        {
            // Returns false without raising the event when the dispatcher currently disallows
            // invoking.
            if (this.m_eventDispatcher.IsEventInvokingAllowed(false) == true)
            {
                var ea = new HighlightedStateEventArgs(this, source, this.IsHighlighted());
                return this.m_eventDispatcher.InvokeEvent(this.HighlightedStateChanged , new object[] { this, ea }) == true;
            }
            return false;
        }

        /// <summary>
        /// Sets the flag with no before and after check, so no event or change notice is raised
        /// here; the caller handles any notification.
        /// </summary>
        void IHighlightingItemInt.Highlight_MouseOverComponentInteraction (bool bHighlight)
        {
            this.m_bHighlightedByMouse = bHighlight;
        }

        void IHighlightingItemInt.Highlight_LegendBoxComponentInteraction (bool bHighlight)
        {
            // Unchanged input is ignored, so repeated legend box hover calls raise no duplicate
            // events.
            if (this.m_bHighlightedByLegendBox == bHighlight)
                return;

            bool stateBefore = this.IsHighlighted();
            this.m_bHighlightedByLegendBox = bHighlight;

            if (this.IsHighlighted() != stateBefore)
            {
                this.InvokeHighlightedStateChangedEvent(HighlightStateSource.LegendBox);
                InvokeChanged(this, this, 32u, "");
            }
        }

        #endregion


        public override string ToString()
        {
          return "";
        }


        #region DependencyProperty management.

        /// <summary>
        /// Setting Highlight to None stops mouse and legend box flags from counting in
        /// IsHighlighted, so dimensions are recalculated and the chart redrawn.
        /// </summary>
        internal static void OnHighlightChanged (DependencyObject _o, DependencyPropertyChangedEventArgs _e)
        {
            HighlightingItemBase item = (HighlightingItemBase)_o;
            Highlight newValue = (Highlight)_e.NewValue;
            // Skips the redraw when the cached value already matches.
            if (item.m_mouseHighlight == newValue)
                return;
            item.m_mouseHighlight = newValue;
            item.AffectsDimensionsCalculation_RenderingSurelyNeeded(0u, null);
        }

        /// <summary>
        /// Gets or sets highlight style. Item can be highlighted by user interactive device or by code. This is a dependency property.
        /// </summary>
        [Description("Gets or sets highlight style. " +
        "Item can be highlighted by user interactive device or by code. " +
        "This is a dependency property.")]
        [DefaultValue(Highlight.Simple)]
        public Highlight Highlight
        {
            // Reads the cached field; it matches the dependency property value because the change
            // callback keeps the two in step.
            get
            {
                return this.m_mouseHighlight;
            }
            set
            {
                this.SetValue(HighlightProperty, value);
            }
        }

        public static readonly DependencyProperty HighlightProperty =
            DependencyProperty.Register(StringTable.Get(4622), typeof(Highlight), typeof(HighlightingItemBase),
            new PropertyMetadata(Highlight.Simple, OnHighlightChanged)
            );

        #endregion

    }
}
