using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewRound
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Smith -and Polar views")]
    public class ZoomPanOptionsRound : ZoomPanOptionsBase
    {
        /// <summary>Constructor.</summary>
        public ZoomPanOptionsRound()
            : base()
        {
        }

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        public ZoomPanOptionsRound(ViewRoundBase owner) : base((ViewBase)owner)
        {
        }

        #region Class properties

        /// <summary>
        /// The default padding is one shared static instance, and every new object's field starts
        /// out equal to it. Padding is a value type, so instances never share state through it.
        /// </summary>
        [NonSerialized]
        private static Padding m_pDefaultZoomPadding = new Padding(30);
        /// <summary>
        /// This starts at 30 pixels on every side. It matches the DefaultValue attribute on
        /// ZoomPadding, so the designer does not serialize an unchanged value.
        /// </summary>
        internal Padding m_ppZoomPadding = m_pDefaultZoomPadding;
        /// <summary>
        /// Padding affecting zooming operations. The space left between the zoom area and the margins.
        /// </summary>
        [Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
        [DefaultValue(typeof(Padding), "30")]
        public Padding ZoomPadding
        {
            get
            {
                return m_ppZoomPadding;
            }
            set
            {
                // Store the value before recalculating margins, because UpdateMarginEffects reads
                // the new padding through the owner view.
                m_ppZoomPadding = value;

                // The owner can be null, for example after the parameterless constructor. In that
                // case the change is only stored and no margin update is made.
                if (m_pOwner is ViewBase)
                    (m_pOwner as ViewBase).UpdateMarginEffects();

                // Unlike the other setters in this class, a padding change raises the change
                // event, because it alters the plotted area.
                FireOnChangeEvent(this, this, 0, null);
            }
        }

        internal bool m_mouseWheelZooming = true;
        /// <summary>
        /// Device wheel zooming is allowed or not.
        /// </summary>
        [Description("Device wheel zooming is allowed or not.")]
        [DefaultValue(true)]
        public bool WheelZooming
        {
            get
            {
                return m_mouseWheelZooming;
            }
            set
            {
                // No change event is raised here. The flag is read when a wheel event arrives.
                m_mouseWheelZooming = value;
            }
        }

        internal RightToLeftZoomActionRound m_rightToLeftZoomAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
        /// <summary>
        /// Right-to-left zoom action.
        /// </summary>
        [Description("Right-to-left zoom action.")]
        [DefaultValue(RightToLeftZoomActionRound.ZoomToLabelsArea)]
        public RightToLeftZoomActionRound RightToLeftZoomAction
        {
            get
            {
                return m_rightToLeftZoomAction;
            }
            set
            {
                m_rightToLeftZoomAction = value;
            }
        }

        /// <summary>
        /// Zooms around zooming rectangle center point.
        /// </summary>
        [Description("Zooms around zooming rectangle center point.")]
        [DefaultValue(false)]
        public bool RectangleZoomAboutOrigin
        {
            get { return m_bRectangleZoomAboutOrigin; }
            set { m_bRectangleZoomAboutOrigin = value; }
        }

        #endregion

        /// <summary>
        /// This only forwards to the base class. This class has no child nodes of its own to
        /// re-own.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetChildOwnersInternalChain( IChartNodeInt owner )
        {
            return base.SetChildOwnersInternalChain(owner);
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing);
        }

        #region Serialization

        //Implement the OnDeserialized() method to run post-deserialization code.
        [OnDeserialized]
        void OnDeserialized(StreamingContext sc)
        {
            //Re-init default values make sure that they are reference equal 
            ZoomPanOptionsRound.m_pDefaultZoomPadding = new Padding(30);
            // Only a restored padding equal to the default takes the default; any other padding
            // that was stored in the stream is kept.
            if (m_ppZoomPadding == ZoomPanOptionsRound.m_pDefaultZoomPadding)
                m_ppZoomPadding = ZoomPanOptionsRound.m_pDefaultZoomPadding;
        }

        #endregion

    }
}
