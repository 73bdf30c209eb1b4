using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Drawing;

using Arction.WinForms.Charting.TypeConverters;

using BYTE = System.Byte;
using ColorRD = Arction.RenderingDefinitions.ColorRD;

namespace Arction.WinForms.Charting.Annotations
{
	/// <summary>
	/// Defines style of annotation nib.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Annotation nib style.")]
	public class AnnotationNibStyle : ChartNode, IChartNode
	{
		/// <summary>
		/// The GDI+ color is the serialized value; the render color below is rebuilt from it after
		/// deserialization.
		/// </summary>
		private Color m_colorUI;
		internal int m_iAlpha = 200;
		internal double m_dSizeFactor = 1.0;

		[NonSerialized]
		internal ColorRD		m_colorNib = ColorRD.FromArgb(200, ColorRD.White);
		
		
		#region Public 

		/// <summary>
		/// Constructor.
		/// </summary>
		public AnnotationNibStyle()
		{
			Init();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public AnnotationNibStyle(IChartNode owner) : base(owner)
		{
			Init();
		}

        #endregion

        void Init()
        {
            // Copies the default render color into the GDI+ color and keeps the alpha field equal
            // to the render color's alpha.
            this.ChangeColor(ref this.m_colorUI, m_colorNib.RDToGDIPColor(), ref m_colorNib);
            this.m_iAlpha = m_colorNib.A;
        }

		[OnDeserialized()]
		private void OnDeserializedMethod(StreamingContext context)
		{
			// Rebuilds the non-serialized render color from the stored GDI+ color and alpha, since it
			// is not restored by deserialization.
			m_colorNib = new ColorRD((BYTE)m_iAlpha, m_colorUI.R, m_colorUI.G, m_colorUI.B);
		}

		/// <summary>
		/// The Dispose member overrides Dispose member in ChartBase.
		/// </summary>
		/// <param name="disposing">Disposes the Nodes.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Internal 

		private void ChangeColor(ref Color color, Color newcolor, ref ColorRD initcolor)
		{
			ChartTools.SetColorObject(ref color, newcolor, ref initcolor);
			this.m_iAlpha = initcolor.A;
		}

		/// <summary>
		/// Convers the instance to string.
		/// </summary>
		/// <returns>String.</returns>
		public override string ToString()
		{
			return "";
		}

        #endregion

        #region Public - Appearance 

        /// <summary>
        /// Nib color.
        /// </summary>
        [Description("Nib color.")]
		public Color Color
		{
			get { return this.m_colorUI; }
			set 
			{
				// Updates both color fields and resets the alpha field from the new color,
				// overwriting any alpha set before.
				ChangeColor(ref this.m_colorUI, value, ref m_colorNib);
				OnPropertyChanged(this, this);
			}
		}

		/// <summary>
		/// Nib color alpha value.
		/// </summary>
		[Description("Nib color alpha.")]
		[DefaultValue(200)]
		public int Alpha
		{
			get { return this.m_iAlpha; }
			set 
			{
				m_iAlpha = value;
				// The render color combines this alpha with the current RGB of the UI color; the
				// cast keeps only the low byte, so 300 becomes 44.
				m_colorNib = new ColorRD((BYTE)m_iAlpha, m_colorUI.R, m_colorUI.G, m_colorUI.B);
				OnPropertyChanged(this, this);
			}
		}

		/// <summary>
		/// Size factor for nib.
		/// </summary>
		[Description("Size factor.")]
		[DefaultValue(typeof(double), "1")]
		public double SizeFactor
		{
			get { return this.m_dSizeFactor; }
			set
			{
				this.m_dSizeFactor = value;
				OnPropertyChanged(this, this);
			}
		}
		#endregion
	}
}
