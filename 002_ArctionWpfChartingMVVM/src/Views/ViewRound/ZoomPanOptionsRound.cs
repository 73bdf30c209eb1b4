#region Using

using System;

using System.Windows;

using System.ComponentModel;
using System.Runtime.Serialization;

using Arction.Wpf.ChartingMVVM.TypeConverters;

#endregion Using

#pragma warning disable 0114, 0108

namespace Arction.Wpf.ChartingMVVM.Views.ViewRound
{
    /// <summary>
	/// Zoom and pan options class for Round views
    /// | <img src="Resources/INFO.png" width="23"></img> Property modifications do not affect immediately to appearance via mouse or touch pad actions. |
    /// | :--- |
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Smith -and Polar views")]
	public class ZoomPanOptionsRound : ZoomPanOptionsBase
    {
		#region Public properties

		#region WheelZoomingEnabled

		/// <summary>
		/// Gets or sets if user interactive device wheel zooming is allowed. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty WheelZoomingEnabledProperty = DependencyProperty.Register(
			"WheelZoomingEnabled", 
			typeof(bool), 
			typeof(ZoomPanOptionsRound),
			new PropertyMetadata(
                (bool)true, 
				WheelZoomingEnabledPropertyChangedCallback));

		/// <summary>
		/// Gets or sets if user interactive device wheel zooming is allowed.
		/// </summary>
		[DefaultValue(true)]
		[Description("Gets or sets if user interactive device wheel zooming is allowed. This is a dependency property.")]
		public bool WheelZoomingEnabled
		{
			get
			{
				// The getter reads the dependency property. Code inside the chart reads
				// m_mouseWheelZooming, which only the change callback updates.
				return (bool)GetValue(WheelZoomingEnabledProperty);
			}
			set
			{
				this.SetValue(WheelZoomingEnabledProperty, value);
			}
		}
   
		/// <summary>
		/// Framework property changed callback for WheelZoomingEnabled property.
		/// </summary>
		internal static void WheelZoomingEnabledPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// Copies the new value into the plain field. Code that reads m_mouseWheelZooming sees
			// a change only after this callback has run.
			ZoomPanOptionsRound scaffold = (ZoomPanOptionsRound)d;
			scaffold.m_mouseWheelZooming = (bool)e.NewValue;
		}
        /// <summary>
		/// Framework default value for WheelZoomingEnabled property.
		/// </summary>
		internal bool m_mouseWheelZooming = true;
		#endregion MouseWheelZooming

		#region RightToLeftZoomAction

		/// <summary>
		/// Gets or sets right-to-left zoom action. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty RightToLeftZoomActionProperty = DependencyProperty.Register(
			"RightToLeftZoomAction",
			typeof(RightToLeftZoomActionRound),
			typeof(ZoomPanOptionsRound),
			new PropertyMetadata(
				(RightToLeftZoomActionRound)RightToLeftZoomActionRound.ZoomToLabelsArea, 
				RightToLeftZoomActionPropertyChangedCallback));

		/// <summary>
		/// Gets or sets right-to-left zoom action.
		/// </summary>
		[DefaultValue(RightToLeftZoomActionRound.ZoomToLabelsArea)]
		[Description("Gets or sets right-to-left zoom action. This is a dependency property.")]
		public RightToLeftZoomActionRound RightToLeftZoomAction
        {
			get
			{
				return (RightToLeftZoomActionRound)GetValue(RightToLeftZoomActionProperty);
			}
			set
			{
				this.SetValue(RightToLeftZoomActionProperty, value);
			}
        }

		/// <summary>
		/// Framework property changed callback for RightToLeftZoomAction property. Only for internal use.
		/// </summary>
		internal static void RightToLeftZoomActionPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// Keeps m_rightToLeftZoomAction in step with the property. The field's initializer
			// matches the registered default, so the two agree before any change arrives.
			ZoomPanOptionsRound scaffold = (ZoomPanOptionsRound)d;
			scaffold.m_rightToLeftZoomAction = (RightToLeftZoomActionRound)e.NewValue;
		}
		/// <summary>
		/// Framework default value for RightToLeftZoomAction property.
		/// </summary>
		internal RightToLeftZoomActionRound m_rightToLeftZoomAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
		#endregion RightToLeftZoomAction

		#region ZoomPadding

		/// <summary>
		/// Default zoom padding.
		/// </summary>
		[NonSerialized]
		private static Thickness s_defZoomPadding = new Thickness(30d);

		/// <summary>
		/// Gets or sets zoom padding. This is a dependency property.
		/// </summary>
		public static new readonly DependencyProperty ZoomPaddingProperty = DependencyProperty.Register(
			"ZoomPadding",
			typeof(Thickness),
			typeof(ZoomPanOptionsRound),
			new PropertyMetadata(
				(Thickness)new Thickness(30d), 
				ZoomPaddingPropertyChangedCallback));

		/// <summary>
		/// Gets or sets zoom padding.
		/// </summary>
		[DefaultValue(typeof(Thickness), "30")]
		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins.")]
		public new Thickness ZoomPadding
        {
			get
			{
                // Returns the cached field, not GetValue. The field changes only in the change
                // callback or after deserialization.
                return m_ppZoomPadding;
			}
			set
			{
				this.SetValue(ZoomPaddingProperty, value);
			}
        }

		/// <summary>
		/// Framework property changed callback for ZoomPadding property.
		/// </summary>
		private static void ZoomPaddingPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ZoomPanOptionsRound scaffold = (ZoomPanOptionsRound)d;
			// The field is stored before the owner is refreshed, so the layout pass triggered
			// below already reads the new padding.
			scaffold.m_ppZoomPadding = (Thickness)e.NewValue;
            // The owner can be unset when the parameterless constructor was used. Only a round
            // view owner is refreshed; otherwise the new value waits for the next update.
            if (scaffold.m_owner is ViewRoundBase)
            {
				((ViewRoundBase)scaffold.m_owner).UpdateAll();
            }
		}
        /// <summary>
		/// Framework default value for ZoomPadding property.
		/// </summary>
		internal Thickness m_ppZoomPadding = new Thickness(30d);
		#endregion ZoomPadding

		#region RectangleZoomAboutOrigin
		/// <summary>
		/// Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty RectangleZoomAboutOriginProperty = DependencyProperty.Register(
			"RectangleZoomAboutOrigin",
			typeof(bool),
			typeof(ZoomPanOptionsRound),
			new PropertyMetadata(
				(bool)false, 
				RectangleZoomAboutOriginPropertyChangedCallback));

		/// <summary>
		/// Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets or sets if enable zooming around axis values defined in axes ZoomOrigin property.")]
		public bool RectangleZoomAboutOrigin
		{
			get
			{
				return (bool)GetValue(RectangleZoomAboutOriginProperty);
			}
			set
			{
				this.SetValue(RectangleZoomAboutOriginProperty, value);
			}
		}

		/// <summary>
		/// Framework property changed callback for RectangleZoomAboutOrigin property. Only for internal use.
		/// </summary>
		internal static void RectangleZoomAboutOriginPropertyChangedCallback(
			DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			// The field written here belongs to the base class; this callback is the only path
			// shown that keeps it in step with the property.
			ZoomPanOptionsRound scaffold = (ZoomPanOptionsRound)d;
			scaffold.m_bRectangleZoomAboutOrigin = (bool)e.NewValue;
		}
		#endregion RectangleZoomAboutOrigin

		#endregion Public properties

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public ZoomPanOptionsRound() { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner"></param>
		[Description("Constructor.")]
		public ZoomPanOptionsRound(ViewRoundBase owner) : base(owner)
		{ }

		#endregion Constructors

		#region Method overrides

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
        internal override bool SetSubNodeOwnersInternal(IChartNodeInt owner)
        {
			// No sub-nodes of its own beyond those the base class handles.
			return base.SetSubNodeOwnersInternal(owner);
		}

		/// <summary>
		/// Dispose object resources. It is not recommended to call 
		/// Dispose() explicitly from your application. Instead, use the using {...} statement.
		/// </summary>
		/// <param name="disposing">True if resources are to be disposed; false if not.</param>		
		protected override void Dispose(bool disposing)
		{
			#region Base class dispose
			// Nothing of its own to release, so disposal is left to the base class.
			base.Dispose(disposing);
			#endregion Base class dispose
		}
        #endregion Method overrides

        #region Serialization

        /// <summary>
        /// Called after deserialized object is being deserialized. This method must be named exactly 
        /// as here shown because it will be found and called by .Net serialization framework.
        /// </summary>
        /// <param name="scaffold">Streaming context.</param>
        [OnDeserialized]
        private void AfterDeserializedMethod(StreamingContext scaffold)
        {
            // NonSerialized fields are not restored by the formatter, so the static default is set
            // again here.
            s_defZoomPadding = new Thickness(30d);
            // Only a restored padding equal to the default takes the default; any other padding
            // that was stored in the stream is kept.
            if (m_ppZoomPadding == s_defZoomPadding)
                m_ppZoomPadding = s_defZoomPadding;
        }
        #endregion Serialization
    }
}
#pragma warning restore 0114, 108
