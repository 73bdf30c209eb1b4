using System;
using System.Linq;
using Arction.WinForms.Charting.Views.View03d;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.View09d;
using Arction.WinForms.Charting.Views.View2dXY;
using System.ComponentModel;
using System.Windows.Forms;
using Arction.RenderingEngine11;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigureSmith : ChartNode
    {
        /// <summary>
        /// True to display Real label.
        /// Force Title.Visible independently.
        /// </summary>
        internal bool m_bRealLabelVisible;

        /// <summary>
        /// True to display imaginary label.
        /// Force Title.Visible independently.
        /// </summary>
        internal bool m_bImgLabelVisible;

        /// <summary>
        /// True to display Real-axis line.
        /// </summary>
        internal bool m_bRealLineVisible;

        /// <summary>
        /// True to Imaginary-axis line is enabled.
        /// </summary>
        internal bool m_bImgLineVisible;

        /// <summary>
        /// True to Real label will change color to color of closest series. (MODE_POINT).
        /// </summary>
        internal bool m_bRealLabelDynamicColor;

        /// <summary>
        /// True to imaginary label will change color to color of closest series.
        /// </summary>
        internal bool m_bImgLabelDynamicColor;

        /// <summary>
        /// Imaginary-axis line style.
        /// </summary>
        internal LineStyle m_ImgLineStyle;


        /// <summary>
        /// Real-axis line style.
        /// </summary>
        internal LineStyle m_RealLineStyle;

        /// <summary>
        /// Imaginary label background color.
        /// </summary>
        internal ColorRD m_ImgLabelBackground;

        /// <summary>
        /// Imaginary label foreground color.
        /// </summary>
        internal ColorRD m_ImgLabelForeground;

        /// <summary>
        /// Real-axis label background color.
        /// </summary>
        internal ColorRD m_RealLabelBackground;

        /// <summary>
        /// Real-axis label foreground color.
        /// </summary>
        internal ColorRD m_RealLabelForeground;

        /// <summary>
        /// Real-axis label border color.
        /// </summary>
        internal ColorRD m_RealBorderColor;

        /// <summary>
        /// Imaginary-axis label border color.
        /// </summary>
        internal ColorRD m_ImgBorderColor;

        public ConfigureSmith()
            : this(null)
        {
        }

        /// <summary>
        /// Owner may be null, as used by the parameterless constructor for designers and
        /// deserialization.
        /// </summary>
        public ConfigureSmith(IChartNode owner)
            : base(owner)
        {
            __init();
        }

        /// <summary>
        /// Defaults match the polar settings, except that neither label follows the closest series
        /// color.
        /// </summary>
        private void __init()
        {
            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;

            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;

            m_ImgBorderColor = ColorRD.White;
            m_RealBorderColor = ColorRD.White;

            // Line styles are owned by this node and disposed in Dispose.
            m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };

            m_bRealLabelDynamicColor = false;
            m_bImgLabelDynamicColor = false;

            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;

            m_bImgLineVisible = true;
            m_bRealLineVisible = true;

            // Also called after deserialization so both paths end in the same state.
            __syncObjects();
        }

        private void __syncObjects()
        {
        }

        /// <summary>
        /// Sync properties to objects.
        /// </summary>
        /// <param name="view"></param>
        internal void SyncProperties(ChartCanvas view)
        {
        }

        /// <summary>
        /// Line styles are disposed only when disposing is true, but the references are cleared in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ImgLineStyle != null)
                    m_ImgLineStyle.Dispose();
                if (m_RealLineStyle != null)
                    m_RealLineStyle.Dispose();
            }

            m_ImgLineStyle = null;
            m_RealLineStyle = null;
            base.Dispose(disposing);
        }

        #region Serialization

        /// <summary>
        /// Binary deserialization skips the constructor, so shared setup is repeated here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            __syncObjects();
        }

        #endregion

        #region ToString

        /// <summary>
        /// Special ToString - Converter needed on circular class structure.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Properties

        /// <summary>
        /// True to display Real label.
        /// </summary>
        public bool RealLabelVisible
        {
            get { return m_bRealLabelVisible; }
            // Setters only store the flag; nothing here triggers a redraw.
            set { m_bRealLabelVisible = value; }
        }

        /// <summary>
        /// True to display Real line. Manipulate line visibility from the style.
        /// </summary>
        public bool RealLineVisible
        {
            get { return m_bRealLineVisible; }
            set { m_bRealLineVisible = value; }
        }

        /// <summary>
        /// True to imaginary label is enabled.
        /// </summary>
        public bool ImaginaryLabelVisible
        {
            get { return m_bImgLabelVisible; }
            set { m_bImgLabelVisible = value; }
        }

        /// <summary>
        /// True to imaginary is enabled.
        /// </summary>
        public bool ImaginaryLineVisible
        {
            get { return m_bImgLineVisible; }
            set { m_bImgLineVisible = value; }
        }

        /// <summary>
        /// True to Real label will change colors closest series color.
        /// </summary>
        public bool RealLabelDynamicColor
        {
            get { return m_bRealLabelDynamicColor; }
            set { m_bRealLabelDynamicColor = value; }
        }

        /// <summary>
        /// True to imaginary label will change colors closest series color.
        /// </summary>
        public bool ImaginaryLabelDynamicColor
        {
            get { return m_bImgLabelDynamicColor; }
            set { m_bImgLabelDynamicColor = value; }
        }

        /// <summary>
        /// Imaginary Label background color.
        /// </summary>
        public System.Drawing.Color ImaginaryLabelBackground
        {
            get { return m_ImgLabelBackground.ToNet(); }
            // Colors are stored in the rendering color type and converted on every access.
            set { m_ImgLabelBackground = value.ToRD(); }
        }

        /// <summary>
        /// Real label border color.
        /// </summary>
        public System.Drawing.Color RealBorderColor
        {
            get { return m_RealBorderColor.ToNet(); }
            set { m_RealBorderColor = value.ToRD(); }
        }

        /// <summary>
        /// Imaginary label border color.
        /// </summary>
        public System.Drawing.Color ImaginaryBorderColor
        {
            get { return m_ImgBorderColor.ToNet(); }
            set { m_ImgBorderColor = value.ToRD(); }
        }

        /// <summary>
        /// Imaginary-axis line style.
        /// </summary>
        public LineStyle ImaginaryLineStyle
        {
            get { return m_ImgLineStyle; }
            // Replacing the style drops the old reference without disposing it, and the new style
            // is disposed with this node; null is accepted and handled by Dispose.
            set { m_ImgLineStyle = value; }
        }

        /// <summary>
        /// Real-axis line style.
        /// </summary>
        public LineStyle RealLineStyle
        {
            get { return m_RealLineStyle; }
            set { m_RealLineStyle = value; }
        }

        /// <summary>
        /// Imaginary label foreground color.
        /// </summary>
        public System.Drawing.Color ImaginaryLabelForeground
        {
            get { return m_ImgLabelForeground.ToNet(); }
            set { m_ImgLabelForeground = value.ToRD(); }
        }

        /// <summary>
        /// Real-axis label background color.
        /// </summary>
        public System.Drawing.Color RealLabelBackground
        {
            get { return m_RealLabelBackground.ToNet(); }
            set { m_RealLabelBackground = value.ToRD(); }
        }

        /// <summary>
        /// Real-axis label foreground color.
        /// </summary>
        public System.Drawing.Color RealLabelForeground
        {
            get { return m_RealLabelForeground.ToNet(); }
            set { m_RealLabelForeground = value.ToRD(); }
        }

        #endregion
    }
}
