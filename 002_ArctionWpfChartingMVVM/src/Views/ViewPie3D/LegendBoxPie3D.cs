/*
 * Legend box for the 3D pie chart. Both constructors apply the same defaults: visible, a vertical
 * column-span layout, right-center position. It exposes two events for the pointer moving onto or
 * off a slice title. Each event stores its handlers in a private delegate field, and subscriptions
 * are swapped in with a lock-free compare-and-exchange loop. The internal
 * EventFireSeriesTitleMouseMoveOverOnOff raises one event or the other depending on a bool, with
 * the slice in the event data.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.DirectX;
using Arction.RenderingEngine.RenderingEngineBase;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    ///--------------------------------------------------------------------------------------------------
    /// <summary>
    /// 3D Pie chart LegendBox.
    /// </summary>
    ///--------------------------------------------------------------------------------------------------
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        public LegendBoxPie3D()
        {
            // Runs the shared defaults, so an unowned legend box starts the same way as one
            // created with an owner.
            Initialize_LegendBoxPie3D();
        }

        public LegendBoxPie3D(IChartNode owner)
            : base(owner)
        {
            // The base constructor receives the owner first, then the same defaults as the
            // parameterless constructor are applied.
            Initialize_LegendBoxPie3D();
        }

        private void Initialize_LegendBoxPie3D()
        {
            // The backing fields are set before the dependency properties so both hold the same
            // values when any change callbacks run.
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;

            // SetCurrentValue changes the effective value without setting a local value, so later
            // styles or bindings on these properties are not overridden.
            this.SetCurrentValue(VisibleProperty, m_bVisible);
            this.SetCurrentValue(LayoutProperty, m_layout);
            this.SetCurrentValue(PositionProperty, m_position);
        }

        #region Events

        /// <summary>
        /// Kept out of serialization so the subscriber list is not written along with the
        /// serializable legend box.
        /// </summary>
        [NonSerializedAttribute()]
        private SeriesTitleMouseMoveOverOnEventHandler mySeriesTitleMouseMoveOverOn;
        /// <summary>
        /// Delegate for the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        /// <summary>
        /// Enables handling of the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
        {
            add
            {
                // Lock-free add. Read the current list, combine the new handler into it, and store
                // the result only if the field still holds the list that was read. If another
                // thread changed it in between, CompareExchange returns the newer list and the
                // loop retries with that list.
                SeriesTitleMouseMoveOverOnEventHandler eh = mySeriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler eh2;
                do
                {
                    eh2 = eh;
                    SeriesTitleMouseMoveOverOnEventHandler eh3 = (SeriesTitleMouseMoveOverOnEventHandler)System.Delegate.Combine(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref mySeriesTitleMouseMoveOverOn, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                // Same retry loop as add, but with Delegate.Remove. Removing a handler that was
                // never subscribed leaves the list as it was.
                SeriesTitleMouseMoveOverOnEventHandler eh = mySeriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler eh2;
                do
                {
                    eh2 = eh;
                    SeriesTitleMouseMoveOverOnEventHandler eh3 = (SeriesTitleMouseMoveOverOnEventHandler)System.Delegate.Remove(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref mySeriesTitleMouseMoveOverOn, eh3, eh2);
                } while (eh != eh2);
            }
        }

        /// <summary>
        /// Handler list for the pointer-off event. Like the pointer-on list, it is not serialized.
        /// </summary>
        [NonSerializedAttribute()]
        private SeriesTitleMouseMoveOverOffEventHandler mySeriesTitleMouseMoveOverOff;
        /// <summary>
        /// Delegate for the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);
        /// <summary>
        /// Enables handling of the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        {
            add
            {
                // Lock-free add, identical in form to the SeriesTitleMouseMoveOverOn accessor,
                // against the pointer-off handler field.
                SeriesTitleMouseMoveOverOffEventHandler eh = mySeriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler eh2;
                do
                {
                    eh2 = eh;
                    SeriesTitleMouseMoveOverOffEventHandler eh3 = (SeriesTitleMouseMoveOverOffEventHandler)System.Delegate.Combine(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref mySeriesTitleMouseMoveOverOff, eh3, eh2);
                } while (eh != eh2);
            }
            remove
            {
                // Lock-free remove for the pointer-off event. It retries until no other thread has
                // changed the list between the read and the exchange.
                SeriesTitleMouseMoveOverOffEventHandler eh = mySeriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler eh2;
                do
                {
                    eh2 = eh;
                    SeriesTitleMouseMoveOverOffEventHandler eh3 = (SeriesTitleMouseMoveOverOffEventHandler)System.Delegate.Remove(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref mySeriesTitleMouseMoveOverOff, eh3, eh2);
                } while (eh != eh2);
            }
        }

        /// <summary>
        /// A value of true raises SeriesTitleMouseMoveOverOn and false raises
        /// SeriesTitleMouseMoveOverOff, in both cases with Series in the event data. If the chosen
        /// event has no subscribers, nothing is allocated and nothing is raised.
        /// </summary>
        internal void EventFireSeriesTitleMouseMoveOverOnOff(bool value, PieSlice Series)
        {
            if (value)
            {
                if (mySeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs eventArgs = new SeriesTitleDeviceMovedEventArgs();
                    eventArgs.Series = Series;
                    mySeriesTitleMouseMoveOverOn(this, eventArgs);
                }
            }
            else
            {
                if (mySeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs eventArgs = new SeriesTitleDeviceMovedEventArgs();
                    eventArgs.Series = Series;
                    mySeriesTitleMouseMoveOverOff(this, eventArgs);
                }
            }
        }

        #endregion Events

        /// <summary>
        /// Returns empty text instead of the type name that object.ToString would give.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
