using System;
using System.ComponentModel;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    #region IntensitySeriesStencil

    /// <summary>
    /// <b>IntensitySeries stencil.</b> Use to mask drawable regions in/out.
    /// </summary>  
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("IntensitySeries stencil. Use to mask drawable regions in/out.")]
    public class IntensitySeriesStencil : ChartNode
    {
        #region Fields

        /// <summary>
        /// The owner link is left out of serialization, so a deserialized stencil has no owner
        /// until Connect sets one again.
        /// </summary>
        [NonSerialized]
        internal IntensitySeriesBase m_owner;

        internal StencilAreaCollection
            m_listAdditiveStencilData = new StencilAreaCollection(),
            m_listSubtractiveStencilData = new StencilAreaCollection();

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IntensitySeriesStencil()
        {
            // Both area collections are created here, so a new stencil starts with two empty
            // collections rather than null.
            this.Construct();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntensitySeriesStencil"/> class
        /// with specified owner.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public IntensitySeriesStencil(IntensitySeriesBase owner)
            : base(owner)
        {
            this.m_owner = owner;
            // The owner is stored before Construct runs, so the property-changed callbacks
            // triggered there already see this owner.
            this.Construct();
        }

        #endregion

        #region Properties

        #region AdditiveAreas

        /// <summary>
        /// The identifier for the <see cref="AdditiveAreas" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty AdditiveAreasProperty =
            DependencyProperty.Register(nameof(AdditiveAreas), typeof(StencilAreaCollection), typeof(IntensitySeriesStencil),
                new PropertyMetadata(default(StencilAreaCollection), AdditiveAreasChanged));

        /// <summary>
        /// Gets or sets the Additive stencil areas. Used like positive mask.
        /// </summary>
        /// <value>
        /// The additive areas.
        /// </value>
        [Description("Additive stencil areas. Used like positive mask.")]
        public StencilAreaCollection AdditiveAreas
        {
            get
            {
                return (StencilAreaCollection)base.GetValue(AdditiveAreasProperty);
            }

            set
            {
                base.SetValue(AdditiveAreasProperty, value);
            }
        }

        internal static void AdditiveAreasChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var stencil = dpo as IntensitySeriesStencil;
            var _old = e.OldValue as StencilAreaCollection;
            var _new = e.NewValue as StencilAreaCollection;

            // Nothing is detached, attached or notified when the same collection instance is
            // assigned again.
            if (_old != _new)
            {
                // The cached field is set before the old collection is detached and the new one
                // attached, so anything reached from those steps already sees the new collection.
                stencil.m_listAdditiveStencilData = _new;

                if (_old != null)
                {
                    // The old collection is detached from this stencil before it is unregistered,
                    // so it no longer points back to a stencil that has replaced it.
                    _old.m_owner.Target = null;
                    _old.Unregister();
                }

                if (_new != null)
                {
                    _new.m_owner.Target = stencil;
                    _new.Register();
                    // Each area in the new collection is connected to this stencil, so areas that
                    // were already in the collection before it was assigned also get their parent
                    // link.
                    for (int i = 0; i < _new.Count; ++i)
                        _new[i].Connect(stencil);
                }

                // A change notice is raised whenever the collection is replaced, including when it
                // is set to null.
                stencil.NotifyChange(0u, null);
            }
        }

        #endregion

        #region SubtractiveAreas

        /// <summary>
        /// The identifier for the <see cref="SubtractiveAreas" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SubtractiveAreasProperty =
            DependencyProperty.Register(nameof(SubtractiveAreas), typeof(StencilAreaCollection), typeof(IntensitySeriesStencil),
                new PropertyMetadata(default(StencilAreaCollection), SubtractiveAreasChanged));

        /// <summary>
        /// Gets or sets the Subtractive stencil areas. Used like negative mask.
        /// </summary>
        /// <value>
        /// The subtractive areas.
        /// </value>
        [Description("Subtractive stencil areas. Used like negative mask.")]
        public StencilAreaCollection SubtractiveAreas
        {
            get
            {
                return (StencilAreaCollection)base.GetValue(SubtractiveAreasProperty);
            }

            set
            {
                base.SetValue(SubtractiveAreasProperty, value);
            }
        }

        internal static void SubtractiveAreasChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var stencil = dpo as IntensitySeriesStencil;
            var _old = e.OldValue as StencilAreaCollection;
            var _new = e.NewValue as StencilAreaCollection;

            if (_old != _new)
            {
                // Same order as for the additive areas: the cached field is set first, then the
                // old collection is detached and the new one attached.
                stencil.m_listSubtractiveStencilData = _new;

                if (_old != null)
                {
                    _old.m_owner.Target = null;
                    _old.Unregister();
                }

                if (_new != null)
                {
                    _new.m_owner.Target = stencil;
                    _new.Register();
                    for (int i = 0; i < _new.Count; ++i)
                        _new[i].Connect(stencil);
                }

                // Subtractive changes raise the same notice as additive ones, so a change in
                // either mask is reported the same way.
                stencil.NotifyChange(0u, null);
            }
        }
        #endregion

        #endregion

        #region Functions

        #region Protected methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The area collections are disposed only on the managed path; the owner link is
            // cleared on both paths.
            if (disposing)
            {
                if (m_listAdditiveStencilData != null)
                    m_listAdditiveStencilData.DisposeAndClear();
                if (m_listSubtractiveStencilData != null)
                    m_listSubtractiveStencilData.DisposeAndClear();
            }

            m_owner = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Notifies that update is required to be performed.
        /// </summary>
        internal void NotifyChange_internal()
        {
            if (m_listAdditiveStencilData != null)
            {
                // The count is read once before the loop, so an area added to or removed from the
                // collection during a notice is not accounted for in this pass.
                for (int i_stencilSetup = this.m_listAdditiveStencilData.Count, i = 0; i < i_stencilSetup; i++)
                    this.m_listAdditiveStencilData[i].NotifyChange_internal();
            }
            if (m_listSubtractiveStencilData != null)
            {
                for (int i_stencilSetup = this.m_listSubtractiveStencilData.Count, i = 0; i < i_stencilSetup; i++)
                    this.m_listSubtractiveStencilData[i].NotifyChange_internal();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Connects to parent with specified parent.
        /// </summary>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <returns>
        /// <c>true</c> if this is a new parent; otherwise, <c>false</c>.
        /// </returns>
        internal override bool Connect(IChartNodeInt parent)
        {
            var update = base.Connect(parent);
            // The owner is set to null when the parent is not an IntensitySeriesBase, even though
            // the base connection still uses that parent.
            m_owner = parent as IntensitySeriesBase;

            if (m_listAdditiveStencilData != null)
            {
                for (int i_stencilSetup = this.m_listAdditiveStencilData.Count, i = 0; i < i_stencilSetup; i++)
                {
                    // The result is true if this stencil or any of its areas got a new parent.
                    // Every area is still connected even after an earlier one returns true.
                    update |= m_listAdditiveStencilData[i].Connect(this);
                }
            }
            if (m_listSubtractiveStencilData != null)
            {
                for (int i_stencilSetup = this.m_listSubtractiveStencilData.Count, i = 0; i < i_stencilSetup; i++)
                {
                    update |= m_listSubtractiveStencilData[i].Connect(this);
                }
            }

            return update;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return ("");
        }
        #endregion

        #region 'Freezable / ChartNode' related methods

        protected void Construct()
        {
            // Assigning the collections through the properties runs the changed callbacks, which
            // attach each collection to this stencil and raise a change notice.
            AdditiveAreas = new StencilAreaCollection();
            SubtractiveAreas = new StencilAreaCollection();
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // The new instance starts with its own empty collections and no owner; ClonePrivates
            // then copies the owner across.
            return new IntensitySeriesStencil();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified <see cref="T:System.Windows.Freezable" /> using base (non-animated) property values.
        /// </summary>
        /// <param name="sourceFreezable">The object to clone.</param>
        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The clone shares the source's owner reference rather than getting a copy of that
            // series.
            this.m_owner = ((IntensitySeriesStencil)sourceFreezable).m_owner;
        }
        #endregion
        #endregion
    }
    #endregion
}
