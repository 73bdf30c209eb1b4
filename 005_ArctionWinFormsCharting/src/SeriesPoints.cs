using System;
using System.ComponentModel;
using System.Drawing;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Series point with error tolerance.
    /// </summary>
    [Serializable]
    [Description("Series point with error tolerance.")]
    public struct SeriesErrorPoint : IColorPointInt, IColoredPoint
    {
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public double Y;
        /// <summary>
        /// Colour stored as a packed ARGB int. A value of 0 means every channel is 0, alpha
        /// included.
        /// </summary>
        private int m_iColor; //ColorRD value    
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// X amount to X-axis negative direction.
        /// </summary>
        [Description("X amount to X-axis negative direction.")]
        public double ErrorXMinus;
        /// <summary>
        /// X amount to X-axis positive direction.
        /// </summary>
        [Description("X amount to X-axis positive direction.")]
        public double ErrorXPlus;
        /// <summary>
        /// Y amount to Y-axis negative direction.
        /// </summary>
        [Description("Y amount to Y-axis negative direction.")]
        public double ErrorYMinus;
        /// <summary>
        /// Y amount to Y-axis positive direction.
        /// </summary>
        [Description("Y amount to Y-axis positive direction.")]
        public double ErrorYPlus;
        /// <summary>
        /// Turns the packed int back into a Color by way of ColorRD, reading it in the same byte
        /// layout that Color.ToArgb wrote.
        /// </summary>
        public Color PointColor
        {
            get
            {
                Arction.RenderingDefinitions.ColorRD color = new Arction.RenderingDefinitions.ColorRD(m_iColor);
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            set
            {
                m_iColor = value.ToArgb();
            }
        }

        //IColorPointInt
        int IColorPointInt.ColorInt
        {
            // Gives the raw packed value, so points can be drawn without first building a Color.
            get { return m_iColor; }
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = null;
            m_iColor = 0;
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = null;
            m_iColor = color.ToArgb();
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = tag;
            m_iColor = 0;
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = tag;
            m_iColor = color.ToArgb();
        }
        public SeriesErrorPoint(double x, double y)
        {
            X = x;
            Y = y;
            // Points built without error values get zero error in every direction.
            ErrorXMinus = ErrorXPlus = ErrorYMinus = ErrorYPlus = 0;
            Tag = null;
            m_iColor = 0;
        }
        public SeriesErrorPoint(double x, double y, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = ErrorXPlus = ErrorYMinus = ErrorYPlus = 0;
            Tag = null;
            m_iColor = color.ToArgb();
        }
        public SeriesErrorPoint(double x, double y, object tag)
        {
            X = x;
            Y = y;
            ErrorXMinus = ErrorXPlus = ErrorYMinus = ErrorYPlus = 0;
            Tag = tag;
            m_iColor = 0;
        }
        public SeriesErrorPoint(double x, double y, object tag, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = ErrorXPlus = ErrorYMinus = ErrorYPlus = 0;
            Tag = tag;
            m_iColor = color.ToArgb();
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Fast, compact series point.
    /// </summary>
    [Serializable]
    [Description("Fast, compact series point.")]
    public struct SeriesPoint : IColorPointInt, IColoredPoint
    {
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public double Y;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;

        /// <summary>
        /// Colour stored as a packed ARGB int from Color.ToArgb. Constructors without a colour
        /// leave it at 0.
        /// </summary>
        private int m_iColor;  //ColorRD value

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesPoint(double x, double y)
        {
            X = x;
            Y = y;
            m_iColor = 0;
            Tag = null;
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesPoint(double x, double y, Color color)
        {
            X = x;
            Y = y;
            m_iColor = color.ToArgb();
            Tag = null;
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesPoint(double x, double y, object tag)
        {
            X = x;
            Y = y;
            Tag = tag;
            m_iColor = 0;
        }
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SeriesPoint(double x, double y, object tag, Color color)
        {
            X = x;
            Y = y;
            m_iColor = color.ToArgb();
            Tag = tag;
        }

        /// <summary>
        /// Rebuilds the Color from the packed int through ColorRD. The setter keeps only the ARGB
        /// value, so a named colour comes back as a plain ARGB colour.
        /// </summary>
        public Color PointColor
        {
            get
            {
                Arction.RenderingDefinitions.ColorRD color = new Arction.RenderingDefinitions.ColorRD(m_iColor);
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            set
            {
                m_iColor = value.ToArgb();
            }
        }

        //IColorPointInt
        int IColorPointInt.ColorInt
        {
            get { return m_iColor; }
        }

        /// <summary>
        /// Converts the value of this instance to its equivalent string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
