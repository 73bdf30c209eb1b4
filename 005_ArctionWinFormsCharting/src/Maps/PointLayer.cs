/*
 * Holds map layers that draw points in one main color, plus population categories that each own a
 * label style and a point style. PointLayer keeps its color twice: the serialized Color that
 * callers see, and a ColorRD used for rendering. The ColorRD copy is not serialized, so it is
 * rebuilt from the Color after deserialization. PopulationCategory creates default styles at
 * construction and disposes a style when another one replaces it. A null assignment falls back to
 * a fresh default, so neither style stays null after a setter runs. Its owning CityOptions is kept
 * in a non-serialized field and restored from a serialized copy after deserialization.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// PointLayer class.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("PointLayer.")]
	public class PointLayer : MapLayer
	{
		#region Private fields

		/// <summary>
		/// Serialized source of truth for the layer color. m_colorRD is always derived from it
		/// through SetColor.
		/// </summary>
		internal Color m_colorUI;
		[NonSerialized]
		internal ColorRD m_colorRD;

		#endregion

		#region Constructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public PointLayer()
			: this((Map)null)
		{
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner map.</param>
		public PointLayer(Map owner)
			: base(owner)
		{
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Single place that updates both color fields, so the UI and rendering copies cannot drift
		/// apart.
		/// </summary>
		private void SetColor(Color color)
		{
			m_colorUI = color;
			m_colorRD = ExtensionsClass.ToColorRD(m_colorUI);
		}

		#endregion

		#region Protected serialization implementation

		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// m_colorRD is NonSerialized and holds its default value at this point, so it is
			// recomputed from the restored m_colorUI.
			SetColor(m_colorUI);
		}

		#endregion

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString()
		{
			return "";
		}

        #region Public properties

        /// <summary>
        /// Color.
        /// </summary>
        [DescriptionAttribute("Main color.")]
		public Color Color
		{
			get
			{
				return this.m_colorUI;
			}
			set
			{
				SetColor(value);
				// Notification happens only after both color fields are updated, so listeners see
				// the new color in both forms.
				NotifyChange(this, this, 0u, "");
			}
		}
        #endregion
    }

	/// <summary>
	/// PopulationCategory.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("PopulationCategory.")]
	public class PopulationCategory : ChartNode
	{
		#region Private fields

		/// <summary>
		/// Owned by this category. It is disposed when replaced, when a default is recreated, and
		/// on Dispose.
		/// </summary>
		internal MapItemTitle m_cityTitle;
		internal PointShapeStyle m_pointStyle;
		internal uint m_uiMinPopulation;
		/// <summary>
		/// Runtime owner reference, excluded from serialization. It is reset from m_ownerCOTemp
		/// after deserialization and re-derived in SetOwner.
		/// </summary>
		[NonSerialized]
		internal CityOptions m_ownerCO;
		/// <summary>
		/// Serialized copy of the owner, used only to restore m_ownerCO in OnDeserialized.
		/// </summary>
		internal CityOptions m_ownerCOTemp;

		#endregion

		#region Constructor / destructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public PopulationCategory()
		{
			Construct();
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public PopulationCategory(CityOptions owner)
			: base(owner)
		{
			// Both owner fields are set before Construct runs, so the default styles are created
			// with the owner already known.
			m_ownerCOTemp = m_ownerCO = owner;
			Construct();
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		/// <param name="uiMinPopulation">Minimum population.</param>
		public PopulationCategory(CityOptions owner, uint uiMinPopulation)
			: base(owner)
		{
			m_ownerCOTemp = m_ownerCO = owner;
			m_uiMinPopulation = uiMinPopulation;
			Construct();
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		/// <param name="disposing">Disposing managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_cityTitle != null)
				{
					m_cityTitle.Dispose();
				}
				if (m_pointStyle != null)
				{
					m_pointStyle.Dispose();
				}
			}
			// These fields are cleared whether or not disposing is true. Only the Dispose calls on
			// the owned objects depend on disposing.
			m_cityTitle = null;
			m_pointStyle = null;
			m_ownerCO = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Private methods

		private void Construct()
		{
			CreateDefaultPointStyle();
			CreateDefaultLabelStyle();
		}

		/// <summary>
		/// A null title first sets m_cityTitle to null. CreateDefaultLabelStyle therefore disposes
		/// nothing and simply installs a new default, so the old title is disposed only once.
		/// </summary>
		private void SetLabelStyle(MapItemTitle title)
		{
			// Assigning the title that is already held keeps it without disposing it.
			if (m_cityTitle != null && !ReferenceEquals(m_cityTitle, title))
			{
				m_cityTitle.Dispose();
			}
			m_cityTitle = title;
			if (m_cityTitle != null)
			{
				m_cityTitle.SetOwner(this);
				return;
			}
			CreateDefaultLabelStyle();
		}

		/// <summary>
		/// Same replace rules as SetLabelStyle. The old style is disposed unless it is the same
		/// instance, the new style is re-owned, and null falls back to a new default.
		/// </summary>
		private void SetPointDrawStyle(PointShapeStyle style)
		{
			if (m_pointStyle != null && !ReferenceEquals(m_pointStyle, style))
			{
				m_pointStyle.Dispose();
			}
			m_pointStyle = style;
			if (m_pointStyle != null)
			{
				m_pointStyle.SetOwner(this);
				return;
			}
			CreateDefaultPointStyle();
		}

		/// <summary>
		/// Disposes any current style before replacing it, so calling this again does not leak the
		/// previous instance.
		/// </summary>
		private void CreateDefaultPointStyle()
		{
			if (m_pointStyle != null)
			{
				m_pointStyle.Dispose();
			}
			m_pointStyle = new PointShapeStyle(this);
		}

		private void CreateDefaultLabelStyle()
		{
			if (m_cityTitle != null)
			{
				m_cityTitle.Dispose();
			}
			m_cityTitle = new MapItemTitle(this, Internal.InternalPropCode.MapItemTitle);
			// Sets the default label color to black for every rendering API. This overrides the
			// color that MapItemTitle.Construct applied.
			ChartTools.CalcColorForAllRenderingAPIs(ref m_cityTitle.m_colorRD, ColorRD.Black, ref m_cityTitle.m_colorUI);
		}

		internal override bool SetOwner(IChartNodeInt owner)
		{
			// The cast yields null when the new owner is not a CityOptions. Both children are
			// re-owned to this category, and their change flags are OR-ed into the result.
			bool changed = base.SetOwner(owner);
			m_ownerCO = m_ownerNode as CityOptions;
			if (m_pointStyle != null)
			{
				changed |= m_pointStyle.SetOwner(this);
			}
			if (m_cityTitle != null)
			{
				changed |= m_cityTitle.SetOwner(this);
			}
			return changed;
		}

		#endregion

		/// <summary>
		/// Returns an empty string.
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString()
		{
			return "";
		}

		#region Public properties

		/// <summary>
		/// Label style.
		/// </summary>
		[DescriptionAttribute("Label style.")]
		public MapItemTitle LabelStyle
		{
			get
			{
				return this.m_cityTitle;
			}
			set
			{
				SetLabelStyle(value);
				// All three setters report the change with the same flag value.
				NotifyChange(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Point style.
		/// </summary>
		[DescriptionAttribute("Point draw style.")]
		public PointShapeStyle PointStyle
		{
			get
			{
				return this.m_pointStyle;
			}
			set
			{
				SetPointDrawStyle(value);
				NotifyChange(this, this, 16384u, "");
			}
		}

		/// <summary>
		/// Minimum population.
		/// </summary>
		[DescriptionAttribute("Minimum population.")]
		[DefaultValue(0L)]
		public uint MinPopulation
		{
			get
			{
				return this.m_uiMinPopulation;
			}
			set
			{
				this.m_uiMinPopulation = value;
				NotifyChange(this, this, 16384u, "");
			}
		}
		#endregion

		#region Public serialization implementation

		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// m_ownerCOTemp is serialized and m_ownerCO is not, so the runtime owner link is
			// restored from it here.
			m_ownerCO = m_ownerCOTemp;
		}

		#endregion
	}
}
