/*
 * Extends the grid options with a line width and a label color for round views. The label color is
 * held as a serialized System.Drawing.Color and a NonSerialized ColorRD. The constructor derives
 * the Color from the ColorRD initializer, and OnDeserialized rebuilds the ColorRD from the Color.
 * LineWidth is kept above zero, and LabelsColor notifies only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Drawing.Drawing2D;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Grid options of round views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Grid options of round views.")]
    public class GridOptionsRound : GridOptions
    {
        #region Defaults and constants
        private const string m_colDefaultLabelColorName = "White"; //Cannot have static here with default value attribute
        #endregion

        #region Properties
        #region Used private fields
        internal Color m_colLabelColorUI;
        #endregion
        #endregion

        #region Cache
        #region Cachebles
        [NonSerialized]
        internal ColorRD m_colLabelColor = (ColorRD)(-1);
        #endregion

        /// <summary>
        /// Serialized like the other settings even though it sits in the Cache region; only
        /// m_colLabelColor is NonSerialized.
        /// </summary>
        internal double m_dLineWidth = 1d;
        #endregion


        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public GridOptionsRound()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public GridOptionsRound(IChartNode owner)
            : base(owner)
        {
            m_colLabelColorUI = ExtensionsClass.toColor(m_colLabelColor);
        }

        /// <summary>
        /// Returns true only when the value differs from the current label color, so the
        /// LabelsColor setter can skip OnChanged when the same color is assigned again.
        /// </summary>
        private bool setLabelsColor(Color value)
        {
            if (m_colLabelColorUI != value)
            {
                m_colLabelColorUI = value; 
                m_colLabelColor = ExtensionsClass.toColorRD(m_colLabelColorUI); 
                return true;
            }return false;
        }
        #endregion

        #region Serialization
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        { m_colLabelColor = ExtensionsClass.toColorRD(m_colLabelColorUI); }
        #endregion

        #region Properties using user scale coordinates
        /// <summary>
        /// Line width.
        /// </summary>
        [Description("Line width.")]
        [DefaultValue(1.0d)]
        public double LineWidth
        {
            get
            {
                return m_dLineWidth;
            }
            set
            {
                m_dLineWidth = value;
                // Zero or negative widths become double.Epsilon, the smallest positive double, so
                // the stored width stays above zero: LineWidth = -2 or 0 stores double.Epsilon,
                // while 0.5 stores 0.5.
                if (m_dLineWidth <= 0)
                {
                    m_dLineWidth = double.Epsilon;
                }
                OnChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Color of the labels.
        /// </summary>
        [Description("Color of the labels.")]
        [DefaultValue(typeof(Color), m_colDefaultLabelColorName)]
        public Color LabelsColor
        {
            get
            {
                return m_colLabelColorUI;
            }
            set
            {
                if (setLabelsColor(value))
                {
                    OnChanged(this, this, 0, null);
                }
            }
        }
        #endregion
    }
}
