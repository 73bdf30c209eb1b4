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
    public class ConfigurePolar : ChartNode
    {
        /// <summary>
        /// True to display angle label.
        /// Force Title.Visible independently.
        /// </summary>
        internal bool m_bAngleLabelVisible;

        /// <summary>
        /// True to display magnitude label.
        /// Force Title.Visible independently.
        /// </summary>
        internal bool m_bAmplitudeLabelVisible;

        /// <summary>
        /// True to display angle line.
        /// </summary>
        internal bool m_bAngleLineVisible;

        /// <summary>
        /// True to amplitude line is enabled.
        /// </summary>
        internal bool m_bAmplitudeLineVisible;

        /// <summary>
        /// LTrue to angle label will change color to color of closest series. (MODE_POINT).
        /// </summary>
        internal bool m_bAngleLabelDynamicColor;

        /// <summary>
        /// True to magnitude label will change color to color of closest series.
        /// </summary>
        internal bool m_bAmplitudeLabelDynamicColor;

        /// <summary>
        /// Magnitude line style.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle;

        /// <summary>
        /// Angle line style.
        /// </summary>
        internal LineStyle m_AngleLineStyle;

        /// <summary>
        /// Magnitude label background color.
        /// </summary>
        internal ColorRD m_AmplitudeLabelBackground;

        /// <summary>
        /// Magintude label foreground color.
        /// </summary>
        internal ColorRD m_AmplitudeLabelForeground;

        /// <summary>
        /// Result table coordinate label background color.
        /// </summary>
        internal ColorRD m_AngleLabelBackground;

        /// <summary>
        /// Result table coordinate label foreground color.
        /// </summary>
        internal ColorRD m_AngleLabelForeground;

        /// <summary>
        /// Angle label border color.
        /// </summary>
        internal ColorRD m_AngleBorderColor;

        /// <summary>
        /// Amplitude label border color.
        /// </summary>
        internal ColorRD m_AmplitudeBorderColor;

        public ConfigurePolar()
            : this(null)
        {
        }

        /// <summary>
        /// Owner may be null, as used by the parameterless constructor for designers and
        /// deserialization.
        /// </summary>
        public ConfigurePolar(IChartNode owner)
            : base(owner)
        {
            __init();
        }

        /// <summary>
        /// Defaults: black labels with yellow text and white borders, dotted lines, all labels and
        /// lines visible, and only the angle label follows the closest series color.
        /// </summary>
        private void __init()
        {
            m_AmplitudeLabelBackground = ColorRD.Black;
            m_AngleLabelBackground = ColorRD.Black;

            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;

            m_AmplitudeBorderColor = ColorRD.White;
            m_AngleBorderColor = ColorRD.White;

            // Line styles are created with this node as owner, and this class disposes them in
            // Dispose.
            m_AmplitudeLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_AngleLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };

            m_bAngleLabelDynamicColor = true;
            m_bAmplitudeLabelDynamicColor = false;

            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;

            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;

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
        /// Line styles are only disposed when disposing is true, but the references are cleared in
        /// both cases so no later access reaches a disposed style.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_AmplitudeLineStyle != null)
                    m_AmplitudeLineStyle.Dispose();
                if (m_AngleLineStyle != null)
                    m_AngleLineStyle.Dispose();
            }

            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;
            base.Dispose(disposing);
        }

        #region Serialization

        /// <summary>
        /// Runs after binary deserialization, which does not call the constructor, so shared setup
        /// is repeated here.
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
        /// True to display angle label.
        /// </summary>
        public bool AngleLabelVisible
        {
            get { return m_bAngleLabelVisible; }
            // Setters only store the flag; nothing here invalidates the chart, so redraws depend
            // on the caller.
            set { m_bAngleLabelVisible = value; }
        }

        /// <summary>
        /// True to display angle line. Manipulate line visibility from the style.
        /// </summary>
        public bool AngleLineVisible
        {
            get { return m_bAngleLineVisible; }
            set { m_bAngleLineVisible = value; }
        }

        /// <summary>
        /// True to amplitude label is enabled.
        /// </summary>
        public bool AmplitudeLabelVisible
        {
            get { return m_bAmplitudeLabelVisible; }
            set { m_bAmplitudeLabelVisible = value; }
        }

        /// <summary>
        /// True to amplitude is enabled.
        /// </summary>
        public bool AmplitudeLineVisible
        {
            get { return m_bAmplitudeLineVisible; }
            set { m_bAmplitudeLineVisible = value; }
        }

        /// <summary>
        /// True to angle label will change colors closest series color.
        /// </summary>
        public bool AngleLabelDynamicColor
        {
            get { return m_bAngleLabelDynamicColor; }
            set { m_bAngleLabelDynamicColor = value; }
        }

        /// <summary>
        /// True to magnitude label will change colors closest series color.
        /// </summary>
        public bool AmplitudeLabelDynamicColor
        {
            get { return m_bAmplitudeLabelDynamicColor; }
            set { m_bAmplitudeLabelDynamicColor = value; }
        }

        /// <summary>
        /// Magnitude Label background color.
        /// </summary>
        public System.Drawing.Color AmplitudeLabelBackground
        {
            get { return m_AmplitudeLabelBackground.ToNet(); }
            // Colors are kept in the rendering color type and converted on each get and set.
            set { m_AmplitudeLabelBackground = value.ToRD(); }
        }

        /// <summary>
        /// Angle label border color.
        /// </summary>
        public System.Drawing.Color AngleBorderColor
        {
            get { return m_AngleBorderColor.ToNet(); }
            set { m_AngleBorderColor = value.ToRD(); }
        }

        /// <summary>
        /// Magnitude label border color.
        /// </summary>
        public System.Drawing.Color AmplitudeBorderColor
        {
            get { return m_AmplitudeBorderColor.ToNet(); }
            set { m_AmplitudeBorderColor = value.ToRD(); }
        }

        /// <summary>
        /// Magnitude line style.
        /// </summary>
        public LineStyle AmplitudeLineStyle
        {
            get { return m_AmplitudeLineStyle; }
            // Replacing the style drops the old reference without disposing it, and the new style
            // is disposed with this node; null is accepted and handled by Dispose.
            set { m_AmplitudeLineStyle = value; }
        }

        /// <summary>
        /// Angle line style.
        /// </summary>
        public LineStyle AngleLineStyle
        {
            get { return m_AngleLineStyle; }
            set { m_AngleLineStyle = value; }
        }

        /// <summary>
        /// Amplitude label foreground color.
        /// </summary>
        public System.Drawing.Color AmplitudeLabelForeground
        {
            get { return m_AmplitudeLabelForeground.ToNet(); }
            set { m_AmplitudeLabelForeground = value.ToRD(); }
        }

        /// <summary>
        /// Angle label background color.
        /// </summary>
        public System.Drawing.Color AngleLabelBackground
        {
            get { return m_AngleLabelBackground.ToNet(); }
            set { m_AngleLabelBackground = value.ToRD(); }
        }

        /// <summary>
        /// Angle label foreground color.
        /// </summary>
        public System.Drawing.Color AngleLabelForeground
        {
            get { return m_AngleLabelForeground.ToNet(); }
            set { m_AngleLabelForeground = value.ToRD(); }
        }

        #endregion
    }
}
