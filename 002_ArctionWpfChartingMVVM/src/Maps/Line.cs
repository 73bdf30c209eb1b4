/*
 * Holds a map line as polylines of float points read from a binary stream, with a middle point and
 * a length per polyline and extra key and value strings. Its style is a LineStyle dependency
 * property. The property callback, SetLineStyle and UpdateLineStyle keep m_lineStyle and the
 * property on the same object, and a style change invalidates the stencil area's source points.
 * Draw data and point caches are not serialized; FreeDrawData and Dispose release the engine
 * objects.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Represents line as map element.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Line.")]
    public class Line : MapItem
    {
        /// <summary>
        /// Field copy of the LineStyle property; the change callback compares against it.
        /// </summary>
        internal LineStyle m_lineStyle = null;
        [NonSerialized]
        internal PointFloat[][] m_pfPoints = null;
        [NonSerialized]
        internal PointFloat[] m_pfMiddlePoint = null;
        [NonSerialized]
        internal double[] m_dLengths = null;
        [NonSerialized]
        internal RectangleRD m_rectLimits = null;

        /// <summary> Default engine line drawing objects. </summary>
        [NonSerialized]
        internal DrawData[] m_drawdata = null;

        [NonSerialized]
        internal bool m_bDataPositionsValidated = true;

        #region dependency property and default value

#pragma warning disable IDE1006 // Naming Styles

        /// <summary> Identifies the <see cref="LineStyle"/> dependency property. </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register(nameof(LineStyle), typeof(LineStyle), typeof(Line),
                new PropertyMetadata(defaultValue: default(LineStyle), (DependencyObject d, DependencyPropertyChangedEventArgs e) => {

                    // UpdateLineStyle sets m_lineStyle before SetCurrentValue runs this callback
                    // again, and the equality check ends that second pass.
                    var CS = (Line)d;
                    var newValue = (LineStyle)e.NewValue;

                    if (CS.m_lineStyle == newValue)
                        return;

                    // A null value makes SetLineStyle build a default style, which sets the
                    // property back to a non-null object.
                    CS.SetLineStyle(newValue);
                    CS.InvalidateStencilArea((uint)eChartFields.STENCILAREA_SOURCE_POINTS, null); }));

#pragma warning restore IDE1006

        #endregion // dependency property and default value

        #region Constructor

        public Line() : base(null, MapLayer.LayerType.Other)
        {
        }

        /// <summary> Creates an instance of line. Also called by binary deserializer. </summary>
        /// <param name="owner">Owner layer of this line.</param>
        /// <param name="lType">Layer type.</param>
        public Line(MapLayer owner, MapLayer.LayerType lType) : base(owner, lType)
        {
        }

        public Line(MapLayer owner, MapLayer.LayerType lType, int id) : base(owner, lType, id)
        {
        }
        #endregion // Constructor

        #region Virtual routines

        protected override void Construct()
        {
            // A new default style is created after base construction, replacing any style set
            // earlier.
            base.Construct();
            UpdateLineStyle();
        }

        protected override void Dispose(bool disposing)
        {
            // Draw data and style are disposed only on explicit disposal, but both references are
            // dropped either way before the base cleanup.
            if (disposing)
            {
                ExtensionsClass.DisposeObjects((object[])m_drawdata);
                if (null != m_lineStyle) m_lineStyle.Dispose();
            }
            m_drawdata = null;
            m_lineStyle = null;
            base.Dispose();
            return;
        }

        internal override void FreeDrawData()
        {
            ExtensionsClass.DisposeObjects((object[])m_drawdata);
            m_drawdata = null;
        }

        #endregion

        /// <summary> Called by runtime when binary serialization ends. </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields come back with default values after binary deserialization, so
            // the flag is restored to its initial true.
            this.m_bDataPositionsValidated = true;
        }

        /// <summary> Sets the line style, or constructs the default one when none is given. </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            // A given style is updated for this line and kept, while a null one is replaced by a
            // default.
            m_lineStyle = lineStyle;
            if (null != m_lineStyle)
            {
                m_lineStyle.UpdateLineStyle(this);
                return;
            }
            UpdateLineStyle();
        }

        /// <summary> Constructs default line style object. </summary>
        private void UpdateLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            // SetCurrentValue changes the value without replacing a local value or binding on the
            // property.
            this.SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary> Reads line data from binary reader. See <see cref="MapLayer.Serialize(BinaryWriter)"/>. </summary>
        /// <param name="reader">Binary reader to read data from.</param>
        internal unsafe void BinaryReader(BinaryReader reader)
        {
            // The stream holds, in order: the name, four parent layer bounds, the line width, the
            // polygon count and the value count. Each polygon follows as a point count and that
            // many X and Y singles, then come the key and value string pairs. m_lineStyle must
            // already be set.
            m_strName = reader.ReadString();
            this.SetCurrentValue(NameProperty, m_strName);
            m_dParentLayerLeft = reader.ReadSingle();
            m_dParentLayerBottom = reader.ReadSingle();
            m_dParentLayerRight = reader.ReadSingle();
            m_dParentLayerTop = reader.ReadSingle();
            float dLineWidth = reader.ReadSingle();
            // A stored width of zero is read as one.
            if (0 == dLineWidth)
                dLineWidth = 1;
            m_lineStyle.m_dWidth = dLineWidth;
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, (double)dLineWidth);
            // Minimum sizes for the stream check: a polygon takes at least its four byte count,
            // and a value pair at least one length byte per string.
            int iPolygons = ReadCount(reader, 4);
            int iValues = ReadCount(reader, 2);
            m_pfPoints = new PointFloat[iPolygons][];
            m_pfMiddlePoint = new PointFloat[iPolygons];
            m_dLengths = new double[iPolygons];

            float x = 0;
            float y = 0;
            byte[] byData;
            int iIndex = 0;
            int iDouble = 4; //sizeof(float);

            float tempxf = 0.0f;
            float tempyf = 0.0f;
            for (int i = 0; i < iPolygons; i++)
            {
                // Each point takes eight bytes, four for X and four for Y.
                int iLength1 = ReadCount(reader, iDouble * 2);
                if (0 != iLength1)
                {
                    m_pfPoints[i] = new PointFloat[iLength1];

                    int iByteLength = iLength1 * iDouble * 2;
                    // ReadBytes repeats short reads until the count is reached or the stream ends.
                    byData = reader.ReadBytes(iByteLength);
                    if (byData.Length < iByteLength)
                        throw new EndOfStreamException();
                    iIndex = 0;
                    for (int n = 0; n < iLength1; n++)
                    {
                        // Copies the bytes into the float's memory one by one, so the value is
                        // read in the machine's byte order.
                        for (int m = 0; m < iDouble; m++)
                        {
                            ((byte*)&tempxf)[m] = byData[iIndex + m];
                        }
                        x = (float)tempxf;
                        iIndex += iDouble;
                        for (int m = 0; m < iDouble; m++)
                        {
                            ((byte*)&tempyf)[m] = byData[iIndex + m];
                        }
                        y = (float)tempyf;
                        iIndex += iDouble;
                        m_pfPoints[i][n].X = x;
                        m_pfPoints[i][n].Y = y;
                    }
                    // Odd counts take the centre point and even counts average the two central
                    // points. Five points give index 2; four points give the average of indexes 2
                    // and 1.
                    int iMiddle = iLength1 / 2;
                    if ((iLength1 % 2) == 0)
                    {
                        x = m_pfPoints[i][iMiddle].X;
                        y = m_pfPoints[i][iMiddle].Y;
                        if (0 < iMiddle)
                        {
                            iMiddle--;
                            x += m_pfPoints[i][iMiddle].X;
                            x /= 2;
                            y += m_pfPoints[i][iMiddle].Y;
                            y /= 2;
                        }
                    }
                    else
                    {
                        x = m_pfPoints[i][iMiddle].X;
                        y = m_pfPoints[i][iMiddle].Y;
                    }
                    m_pfMiddlePoint[i] = new PointFloat(x, y);
                    m_dLengths[i] = MathRoutines.CalculateLength(m_pfPoints[i], false);
                }
            }
            // Existing values are cleared first, so the stream's pairs replace them.
            m_dictValues.Clear();
            for (int i = 0; i < iValues; i++)
            {
                string strKey = reader.ReadString();
                string strValue = reader.ReadString();
                m_dictValues.Add(strKey, strValue);
            }
        }

        /// <summary> Reads an item count and checks it against the data left in the stream. </summary>
        /// <param name="reader">Binary reader to read the count from.</param>
        /// <param name="minBytesPerItem">Smallest number of bytes one item takes in the stream.</param>
        private static int ReadCount(BinaryReader reader, int minBytesPerItem)
        {
            // Rejects negative counts and, on seekable streams, counts whose minimum size exceeds
            // the bytes left. For example, 1000 points at eight bytes need 8000 bytes, so 5000
            // bytes left throws. Non-seekable streams get only the sign check.
            int count = reader.ReadInt32();
            Stream stream = reader.BaseStream;
            if (count < 0 || (stream.CanSeek && (long)count * minBytesPerItem > stream.Length - stream.Position))
                throw new InvalidDataException("Invalid item count in line data.");
            return count;
        }

        internal override void ComputeDrawingObjectDataChanges(object sender, object newValue, uint changeType, string propertyName)
        {
            // When the new value is this line's style object, the line style change flag is also
            // set before the base handles the change.
            if (newValue == m_lineStyle) changeType |= (uint)eChartFields.STENCILAREA_SOURCE_LINE_STYLE;
            base.ComputeDrawingObjectDataChanges(this, newValue, changeType, propertyName); 
           
        }


        internal override bool UpdateLineStyle(IChartNodeInt style)
        {
            bool isLineObjectInvalidated = base.UpdateLineStyle(style);

            // Creates a style when none exists, so the update below has an object to act on.
            if (null == this.m_lineStyle)
                this.m_lineStyle = new LineStyle(this);

            // The single bar evaluates both sides, so the style update runs even when the base
            // already reported an invalidation.
            return isLineObjectInvalidated | this.m_lineStyle.UpdateLineStyle(this);
        }

        #region public properties

        /// <summary> Gets or sets line style. This is a dependency property. </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {

                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        protected override Freezable CreateInstanceCore() => new Line();
        #endregion public properties
    }
}
