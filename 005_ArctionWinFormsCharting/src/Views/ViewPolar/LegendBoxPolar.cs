/*
 * Sets up a polar chart legend box that can group entries by category and that owns a category
 * font and a palette-scale object. The constructors create the default category font and a new
 * LegendBoxSurfaces through InitializeMembers. The font and its SharedFont handle qqfjn are kept
 * together: qqfjn is not serialized, so it is rebuilt from m_fontCategoryRef after
 * deserialization. The CategoryFont and PaletteScales setters never leave their member null,
 * because a null result is replaced with a fresh default. Dispose releases the font and scales.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewRound;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;


namespace Arction.WinForms.Charting.Views.ViewPolar
{
	/// <summary>
	/// LegendBox shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxPolar : Arction.WinForms.Charting.Views.ViewRound.LegendBoxRound
	{
		#region Konstruktorit

		/// <summary>
		/// Implements a constructor that allows you to supply
		/// the chart object.
		/// </summary>
		/// <param name="owner">Object that implements the
		///  IChartNode interface.</param>
		public LegendBoxPolar(IChartNode owner) : base(owner)
		{
			// The owner constructor does not assign qqfmy, qqfmz or qqfna, so those keep their
			// field-initializer values. The parameterless constructor overwrites them.
			InitializeMembers();
		}

		//DO NOT REMOVE, will break deserialization
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// qqfjn is [NonSerialized], so after deserialization it is rebuilt from the
			// deserialized font. The three strings are reassigned for the same reason.
			qqfjn = m_fontCategoryRef.xcxgb();
			qqfmy = eexkz.snhnm(51367); qqfmz = eexkz.snhnm(51411);
			qqfna = eexkz.snhnm(51406);
		}

		/// <summary>
		/// Implements a constructor.
		/// </summary>
		public LegendBoxPolar()
		{
			qqfmy = eexkz.snhnm(51398); qqfmz = eexkz.snhnm(51442);
			qqfna = eexkz.snhnm(51437);
			InitializeMembers();
		}

		/// <summary>
		/// Shared by both constructors. It leaves both m_fontCategoryRef/qqfjn and m_scale set.
		/// </summary>
		private void InitializeMembers()
		{
			CreateDefaultCategoryFont();
			CreatePaletteScales();
		}

		private void CreatePaletteScales()
		{
			m_scale = new LegendBoxSurfaces(this);
		}

		#endregion

		#region Member variables

		/// <summary>
		/// Owned by this legend box: it is disposed when it is replaced or when the box is
		/// disposed.
		/// </summary>
		internal LegendBoxSurfaces m_scale;
		[NonSerialized]
		internal SharedFont qqfjn;
		internal Font m_fontCategoryRef;

		[NonSerialized]
		internal string qqfmy = eexkz.snhnm(51384);
		[NonSerialized]
		internal string qqfmz = eexkz.snhnm(51380);
		[NonSerialized]
		internal string qqfna = eexkz.snhnm(51375);

		#endregion

		#region Own methods

		/// <summary>
		/// Returns true only for a Categorization other than None.
		/// </summary>
		internal override bool vrkvp()
		{
			return m_enumCategorization != PolarLegendBoxCategorization.None;
		}

		/// <summary>
		/// Releases all the resources used by this instance.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fontCategoryRef != null)
				{
					m_fontCategoryRef.Dispose();
				}
				if (m_scale != null)
				{
					m_scale.Dispose();
				}
			}
			// The references are cleared even when disposing is false. In that case nothing is
			// disposed first.
			m_fontCategoryRef = null;
			qqfjn = null;
			m_scale = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Reassigning the same instance does not dispose it. Passing null disposes the old scales
		/// and creates new ones, so m_scale is never left null.
		/// </summary>
		private void SetPaletteScales(LegendBoxSurfaces scales)
		{
			if (m_scale != scales &&
				m_scale != null)
			{
				m_scale.Dispose();
			}
			m_scale = scales;
			if (m_scale != null)
			{
				m_scale.ylogk(this);
			}
			else
			{
				CreatePaletteScales();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns a string representation of the LegendBoxPolar.
		/// </summary>
		public override string ToString()
		{
			return String.Empty;
		}

		#endregion Public methods

		#region Public properties

		/// <summary>
		/// Categorization
		/// </summary>
		[Description("Categorization.")]
		[DefaultValue(PolarLegendBoxCategorization.None)]
		public PolarLegendBoxCategorization Categorization
		{
			get
			{
				return m_enumCategorization;
			}
			set
			{
				// The value is stored without any range check.
				m_enumCategorization = value;
				xvryd(this, this, 16, "");
			}
		}

		/// <summary>
		/// Category font
		/// </summary>
		[Description("Category font.")]
		public Font CategoryFont
		{
			get
			{
				return m_fontCategoryRef;
			}
			set
			{
				// If vrkuw leaves qqfjn null, for example for a null font, a default category font
				// is created. This keeps CategoryFont non-null.
				vrkuw(value, ref m_fontCategoryRef, ref qqfjn);

				if (qqfjn == null)
				{
					CreateDefaultCategoryFont();
				}
				xvryd(this, this, 16, "");
			}
		}

		/// <summary>
		/// Category title color
		/// </summary>
		[Description("Category title color.")]
		[DefaultValue(typeof(System.Drawing.Color), "White")]
		public Color CategoryColor
		{
			get
			{
				return m_colorCategoryUI;
			}
			set
			{
				ChartTools.wxpnd(ref m_colorCategoryUI, value, ref qqfjj);
				xvryd(this, this, 0, "");
			}
		}

		/// <summary>
		/// Palatte scales
		/// </summary>
		[Description("Palatte scales.")]
		public LegendBoxSurfaces PaletteScales
		{
			get
			{
				return m_scale;
			}
			set
			{
				SetPaletteScales(value);
				xvryd(this, this, 0, "");
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The Font is obtained from the SharedFont and tied to this box, so the two fields always
		/// change together.
		/// </summary>
		private void CreateDefaultCategoryFont()
		{
			qqfjn = eexeb.gknja(eexea.rdakx);
			m_fontCategoryRef = qqfjn.xcxgd(this);
		}

		#endregion
	}
}
