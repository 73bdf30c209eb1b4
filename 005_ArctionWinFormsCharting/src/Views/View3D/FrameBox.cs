using System;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Framebox that shows the 3D area we're focusing, as addition to walls. 
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[System.ComponentModel.Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
    public class FrameBox : UiSettings
    {
        /// <summary>
        /// Framebox drawing styles.
        /// </summary>
        public enum FrameBoxStyle
        {
            /// <summary>Framebox (the lines) are hidden. </summary>
            [System.ComponentModel.Description("Framebox (the lines) are hidden. ")]
            Off,

            /// <summary>Framebox will be drawn on all edges. </summary>
            [System.ComponentModel.Description("Framebox will be drawn on all edges. ")]
            AllEdges,
	    }

        /// <summary>
        /// Packed 0xAARRGGBB value, as produced by Color.ToArgb; LineColor converts to and from it.
        /// </summary>
        internal int m_iLineColorInt;
        FrameBoxStyle m_eStyleInt;

        const FrameBoxStyle m_eStyleDefault = FrameBoxStyle.Off;

        /// <summary>
        /// 0xAARRGGBB color of the line.
        /// </summary>
        internal int LineColorInt
        {
            get
            {
                return m_iLineColorInt;
            }
            private set
            {
                // Assigning the current colour again returns here, so no redraw is requested.
                if (this.LineColorInt == value) return;

                m_iLineColorInt = value;
                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        internal FrameBoxStyle StyleInt
        {
            get
            {
                return m_eStyleInt;
            }
            private set
            {
                // Same-value assignments return early and request no redraw.
                if (m_eStyleInt == value) return;
                m_eStyleInt = value;

                //Set changes to be applied
                ApplyChangesToChart();
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameBox()
        {
            //Default values
            var color = Arction.RenderingDefinitions.ColorRD.White;
            // Set directly on the field rather than through LineColorInt, so construction does not
            // call ApplyChangesToChart.
            m_iLineColorInt = color.ToArgb();

            //Default values
            Constructor_ResetAllMembers();
        }

        /// <summary>
        /// Resets to default and initializes all members of FrameBox. 
        /// </summary>
        void Constructor_ResetAllMembers()
        {
        }

        /// <summary>
        /// Releases all resources used by the FrameBox.
        /// </summary>
        override protected void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a string that represents the current FrameBox.
        /// </summary>
        /// <returns>A string that represents the current FrameBox.</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Color of the FrameBox line color. 
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "White")]
        [System.ComponentModel.Description("Color of the FrameBox line color. ")]
        public System.Drawing.Color LineColor
        {
            get
            {
                // Unpacks the stored ARGB integer into channels so alpha survives the round trip
                // to System.Drawing.Color.
                var color = new Arction.RenderingDefinitions.ColorRD(LineColorInt);
                return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            set
            {
                // ToArgb keeps alpha, so a translucent colour is stored with its transparency.
                LineColorInt = value.ToArgb();
            }
        }

        /// <summary>
        /// Style that defines how the FrameBox is presented. 
        /// </summary>
        [System.ComponentModel.DefaultValue(FrameBoxStyle.Off)]
        [System.ComponentModel.Description("Style that defines how the FrameBox is presented. ")]
        public FrameBoxStyle Style
        {
            get
            {
                return StyleInt;
            }
            set
            {
                StyleInt = value;
            }
        }
    }
}
