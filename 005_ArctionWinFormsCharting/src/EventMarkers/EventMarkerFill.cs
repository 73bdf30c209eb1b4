/*
 * Holds the fill settings for a rectangle: style, colour, gradient colour, direction and type, and
 * a child bitmap fill. Each colour is kept as a pair: a Color that is serialized and a
 * non-serialized ColorRD used for rendering. The setters and OnDeserialized rebuild the render
 * value from the Color. Every public setter calls OnPropertyModified so that owners notice the
 * change. DeepCopy builds an independent copy under the same owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Arction.WinForms.Charting;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.EventMarkers
{
	/// <summary>
	/// Fill class that can be applied to a rectangle.
	/// </summary>
	[Serializable, TypeConverter (typeof (GeneralTypeConverter)), Description ("Fill class that can be applied to a rectangle.")]
	public class EventMarkerFill : ChartNode
	{
		#region Constructor

		/// <summary>
		/// Creates a fill with no owner.
		/// </summary>
		public EventMarkerFill () : this (null)
		{
		}

		public EventMarkerFill (IChartNode owner) : base (owner)
		{
			Construct ();
		}

		#endregion

		#region Poroperties

		/// <summary>
		/// Defaults are a plain colour fill with a linear gradient type. The direction is the
		/// enum's default value.
		/// </summary>
		internal RectFillStyle m_enumStyle = RectFillStyle.ColorOnly;
		internal GradientFill m_enumGradientFillType = Arction.WinForms.Charting.GradientFill.Linear;
		internal Direction m_enumGradientDirection;


		/// <summary>
		/// Not serialized; OnDeserialized rebuilds this from m_colorUI after loading.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color = ColorRD.White;
		[NonSerialized]
		internal ColorRD m_colorGradient = ColorRD.FromArgb (255, 140, 140, 140);

		internal BitmapFill m_bitmapFill;

		#endregion

		#region Private

		/// <summary>
		/// The serialized counterparts of m_color and m_colorGradient.
		/// </summary>
		Color m_colorUI;
		Color m_colorGradientUI;

		#endregion

		/// <summary>
		/// Fill style.
		/// </summary>
		[DefaultValue (RectFillStyle.ColorOnly), Description ("Fill style.")]
		public RectFillStyle Style
		{
			get
			{
				return m_enumStyle;
			}
			set
			{
				m_enumStyle = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Fill color.
		/// </summary>
		[DefaultValue (typeof (Color), "White"), Description ("Fill color.")]
		public Color Color
		{
			get
			{
				// Returns the render colour converted to Color. GradientColor, by contrast,
				// returns its stored UI value.
				return (Color)m_color;
			}
			set
			{
				Inner_SetColor (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Gradient color.
		/// </summary>
		[Description ("Gradient color.")]
		public Color GradientColor
		{
			get
			{
				return m_colorGradientUI;
			}
			set
			{
				Inner_SetGradientColor (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Gradient direction.
		/// </summary>
		[DefaultValue (Direction.None), Description ("Gradient direction.")]
		public Direction GradientDirection
		{
			get
			{
				return m_enumGradientDirection;
			}
			set
			{
				m_enumGradientDirection = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Gradient fill type.
		/// </summary>
		[DefaultValue (Arction.WinForms.Charting.GradientFill.Linear), Description ("Gradient fill type.")]
		public GradientFill GradientFill
		{
			get
			{
				return m_enumGradientFillType;
			}
			set
			{
				m_enumGradientFillType = value;
				OnPropertyModified (this, this, 0, "");
			}
		}

		/// <summary>
		/// Bitmap fill options.
		/// </summary>
		[Description ("Bitmap fill options.")]
		public BitmapFill Bitmap
		{
			get
			{
				return m_bitmapFill;
			}
			set
			{
				CreateBitmap (value);
				OnPropertyModified (this, this, 0, "");
			}
		}

		#region Construct

		/// <summary>
		/// Initialize object.
		/// </summary>
		protected virtual void Construct ()
		{
			// The bitmap fill is created first. Each UI colour is then initialised from the render
			// colour that the field initialisers set.
			CreateBitmapFill ();

			//Fix initial color.
			ChartTools.SetInitialColorProperty (ref m_color, m_color, ref m_colorUI);
			ChartTools.SetInitialColorProperty (ref m_colorGradient, m_colorGradient, ref m_colorGradientUI);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose (bool disposing)
		{
			// The bitmap fill is disposed only on an explicit dispose, but the reference is
			// cleared in both cases.
			if (disposing && m_bitmapFill != null)
				m_bitmapFill.Dispose ();
			m_bitmapFill = null;
			// Dispose child class objects
			base.Dispose (disposing);
		}

		#endregion

		#region Create...

		/// <summary>
		/// create new m_bitmapFill
		/// </summary>
		protected virtual void CreateBitmapFill ()
		{
			if (m_bitmapFill != null)
				m_bitmapFill.Dispose ();
			// Create...
			m_bitmapFill = new BitmapFill (this);
		}

		#endregion

		#region DeepCopy

		/// <summary>
		/// Returns null for null input; the copy shares the source's owner. GradientDirection is
		/// copied along with the gradient type and style.
		/// </summary>
		internal static EventMarkerFill DeepCopy (EventMarkerFill from, bool copyBitMap)
		{
			if (from == null) return null;
			EventMarkerFill dest = new EventMarkerFill ((object)from.m_owner as IChartNode);

			//BitmapFill
			if (from.m_bitmapFill != null)
			{
				// Replaces the bitmap fill that the new fill's constructor created; copyBitMap is
				// passed through to BitmapFill.DeepCopy.
				dest.m_bitmapFill = BitmapFill.DeepCopy (from.m_bitmapFill, copyBitMap);
			}
			//Color
			ChartTools.SetInitialColorProperty (ref dest.m_color, from.m_color, ref dest.m_colorUI);
			//GradientColor
			ChartTools.SetInitialColorProperty (ref dest.m_colorGradient, ExtensionsClass.ToColorRD (from.m_colorGradientUI), ref dest.m_colorGradientUI);

			// The main colour is copied from the source's render colour, while the gradient colour
			// is converted from the source's UI colour.
			dest.m_enumGradientDirection = from.m_enumGradientDirection;

			dest.m_enumGradientFillType = from.m_enumGradientFillType;

			dest.m_enumStyle = from.m_enumStyle;

			//
			return dest;
		}

		#endregion

		#region CU_RefCheck

		/// <summary>
		/// CU_RefCheck.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns>Returns true if there were any changes to user-visible state</returns>
		internal override bool CU_RefCheck (IChartNodeInt owner)
		{
			// Also re-attaches the bitmap fill to this node, and reports a change if either check
			// reported one.
			bool change = base.CU_RefCheck (owner);
			/////BitmapFill
			if (m_bitmapFill != null)
				change |= m_bitmapFill.CU_RefCheck (this);
			////
			return change;
		}

		#endregion


		#region CreateBitmap

		/// <summary>
		/// Disposes the old bitmap fill unless the same instance is passed again. Null produces a
		/// fresh default; a non-null value is attached to this node through CU_RefCheck.
		/// </summary>
		void CreateBitmap (BitmapFill value)
		{
			if (m_bitmapFill != null && !ReferenceEquals (m_bitmapFill, value))
				m_bitmapFill.Dispose ();
			m_bitmapFill = value;
			// Assign chart
			if (m_bitmapFill != null)
				m_bitmapFill.CU_RefCheck (this);
			else
				CreateBitmapFill ();
		}

		#endregion

		#region Set public color properties

		/// <summary>
		/// Updates both halves of the colour pair together so that the getters and rendering agree.
		/// </summary>
		void Inner_SetColor (Color value)
		{
			m_colorUI = value;
			m_color = ExtensionsClass.ToColorRD (m_colorUI);
		}

		void Inner_SetGradientColor (Color value)
		{
			m_colorGradientUI = value;
			m_colorGradient = ExtensionsClass.ToColorRD (m_colorGradientUI);
		}

		#endregion

		#region On Deserialized

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized (System.Runtime.Serialization.StreamingContext context)
		{
			// Restores the non-serialized render colours from the deserialized UI colours.
			m_color = ExtensionsClass.ToColorRD (m_colorUI);
			m_colorGradient = ExtensionsClass.ToColorRD (m_colorGradientUI);
		}

		#endregion
	}

}
