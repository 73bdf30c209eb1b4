/*
 * A chart node holding one interactive item and a freely assignable Tag. Setting InteractiveItem
 * calls ncfyi(false) on the outgoing item and ncfyi(true) on the incoming one, for items that
 * implement IHighlightingItemInt. InvokeInteractionEvents forwards to the item when that item is
 * itself a UserInteractiveObjectInt. Cloning copies the item and Tag references.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.ComponentModel;
    using System.Windows.Automation;
    using System.Windows.Controls;

    using Arction.RenderingDefinitions;
    using Arction.RenderingEngine;

    using Titles;
    using Axes;
    using SeriesXY;
    using Views.ViewXY;

    using EventMarkers;

    /// <summary>
    /// It can contain all available chart objects.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class UserInteractiveObjectInt : ChartNode
    {
        object m_oItem = null;

        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag = null;


        internal bool m_bMouseEventHandled = true; // If chart object was mouse event handled previous time.           

        // -- PROPERTIES --
        internal object InteractiveItem
        {
            get { return m_oItem; }
            set
            {

                // Reassigning the same item does nothing, so ncfyi is not called twice.
                if (value == m_oItem) return;

                // The old item is switched off before the field changes, since InteractiveItem
                // still returns it at this point.
                if (m_oItem is IHighlightingItemInt)
                {
                    (InteractiveItem as IHighlightingItemInt).ncfyi(false);
                }

                m_oItem = value;

                if (m_oItem is IHighlightingItemInt)
                {
                    (InteractiveItem as IHighlightingItemInt).ncfyi(true);
                }

            }
        }

        // -- METHODS --
        internal UserInteractiveObjectInt() :
            base()
        {
        }

        internal UserInteractiveObjectInt(IChartNode owner) :
            base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the setter lets the old item receive ncfyi(false); the field is
                // cleared on both paths.
                InteractiveItem = null;
            }

            m_oItem = null;
            Tag = null;

            base.Dispose(disposing);
        }

        #region Item Selection/ Deselection.
        internal virtual bool InvokeInteractionEvents()
        {
            // Forwards down a chain of nested objects; any other item yields false.
            if (InteractiveItem is UserInteractiveObjectInt)
                return (InteractiveItem as UserInteractiveObjectInt).InvokeInteractionEvents();

            return false;
        }
        #endregion

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Arction.Wpf.ChartingMVVM.UserInteractiveObjectInt(null);
        }

        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            var copy = sourceFreezable as UserInteractiveObjectInt;
            // The setter runs here, so the shared item receives ncfyi(true); the clone and the
            // source refer to the same item and Tag.
            this.InteractiveItem = copy.InteractiveItem;
            this.Tag = copy.Tag;
        }
    }
}
