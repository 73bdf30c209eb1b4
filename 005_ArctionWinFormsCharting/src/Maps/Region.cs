/*
 * Holds one map region's geometry and styling. ReadBinary fills its border outlines, triangle
 * lists, hole indexes, header values and name/value items from a binary stream, while a border
 * line style and a fill carry its appearance. Of the fields declared here, only the two style
 * objects are serialized, and OnDeserialized restores the list and update flag that field
 * initializers would otherwise set. Style setters swap the child object, register it through ylogk
 * and then call xvryd with 16384U. Construct builds the default fill and border style, and Dispose
 * or FreeDrawData release the draw data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Styles;
using PointF = System.Drawing.PointF;

namespace Arction.WinForms.Charting.Maps
{
    /// <summary>
    ///   Region.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Region.")]
    public class Region : MapItem
    {
        #region fields

        #region Non-serializable & Internal

        /// <summary>
        /// One point array per border, in stream order. An entry stays null when its border has
        /// zero points, so code walking Points must skip null entries.
        /// </summary>
        [NonSerialized]
        internal PointFloat[][] m_aBorderPoints;

        /// <summary>
        /// Hole indexes as read from the stream. The field is null when the header reports no
        /// holes.
        /// </summary>
        [NonSerialized]
        protected internal int[] m_aHoleIndexes;

        /// <summary>
        /// Holds one flat vertex list per border, where every three consecutive points form one
        /// triangle. A zero triangle count gives an empty array rather than null.
        /// </summary>
        [NonSerialized]
        internal PointFloat[][] m_aRegionTriangles;

        /// <summary>
        ///   Min X draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Min X draw coordinate..")]
        public int DrawMinX;

        /// <summary>
        ///   Max X draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Max X draw coordinate..")]
        public int DrawMaxX;

        /// <summary>
        ///   Min Y draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Min Y draw coordinate..")]
        public int DrawMinY;

        /// <summary>
        ///   Max Y draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Max Y draw coordinate..")]
        public int DrawMaxY;

        /// <summary>
        /// Area draw data. FreeDrawData passes it to xcxey and then nulls it, and Dispose nulls it
        /// as well.
        /// </summary>
        [NonSerialized]
        internal DrawData[] m_aAreaDrawData;

        /// <summary>
        /// This list is set both here and in OnDeserialized, because deserialization does not run
        /// this initializer for a NonSerialized field.
        /// </summary>
        [NonSerialized]
        internal List<PointFloat[]> m_listAreaPoints = new List<PointFloat[]>();

        [NonSerialized]
        internal DrawData[] m_aBorderDrawData;

        [NonSerialized]
        internal bool[] m_abAreaFlags;

        [NonSerialized]
        internal DrawData m_titleDrawData;

        /// <summary>
        /// Starts true and is set true again after deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateNeeded = true;

        [NonSerialized]
        internal RectangleRD[] m_aAreaBounds;

        [NonSerialized]
        internal RectangleRD m_bounds;

        /// <summary>
        /// Taken from the last two floats of the header and widened to double.
        /// </summary>
        [NonSerialized]
        internal PointDouble m_center;

        #endregion

        #region Serializable

        /// <summary>
        /// Of the fields declared in this class, only this one and m_fillArea are serialized.
        /// </summary>
        internal LineStyle m_lineStyleBorder;

        internal Fill m_fillArea;

        #endregion

        #endregion

        #region public fuctions

        /// <summary>
        ///   Initializes new instance.
        /// </summary>
        public Region() : base(null, MapLayer.LayerType.Other)
        {
        }

        /// <summary>
        ///   Initializes new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="lType"></param>
        public Region(MapLayer owner, MapLayer.LayerType lType) : base(owner, lType)
        {
        }

        /// <summary>
        ///   Initializes new instance.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="lType"></param>
        /// <param name="id"></param>
        public Region(MapLayer owner, MapLayer.LayerType lType, int id) : base(owner, lType, id)
        {
        }

        #endregion

        #region public properties

        /// <summary>
        ///   Area border line style.
        /// </summary>
        [Description("Area border line style.")]
        public LineStyle BorderLineStyle
        {
            get => m_lineStyleBorder;
            set
            {
                // The new style is stored and registered before xvryd reports the change. The flag
                // 16384U has the same value as 0x4000.
                SetBorderLineStyle(value);
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Fill.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get => m_fillArea;
            set
            {
                SetFill(value);
                xvryd(this, this, 16384U, "");
            }
        }

        /// <summary>
        ///   Points of border lines of all areas.
        /// </summary>
        [Description("Points of border lines of all areas.")]
        public PointFloat[][] Points
        {
            // Returns the live array, not a copy, so changes made by callers alter this region's
            // geometry.
            get => m_aBorderPoints;
        }

        /// <summary>
        ///   Center point of largest area.
        /// </summary>
        [Description("Center point of largest area.")]
        public PointDouble Center
        {
            get => m_center;
        }

        #endregion

        #region Toxy

        #region Properties

        /// <summary>
        /// A null style is replaced by a new default LineStyle, so this path never leaves the
        /// border style null.
        /// </summary>
        private void SetBorderLineStyle(LineStyle lineStyle)
        {
            m_lineStyleBorder = lineStyle;
            if (m_lineStyleBorder != null) m_lineStyleBorder.ylogk(this);
            else ConstructBorderLineStyle();
        }

        /// <summary>
        /// Compares by reference through the object cast, so assigning the current instance does
        /// nothing. Otherwise the old fill is disposed before the new one is stored, and null is
        /// replaced by a default radial fill from ConstructFill.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if ((object) m_fillArea == fill) return;
            if (m_fillArea != null) m_fillArea.Dispose();
            m_fillArea = fill;
            if (m_fillArea != null) m_fillArea.ylogk(this);
            else ConstructFill();
        }

        #endregion

        /// <summary>
        ///   Called after deserialization.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Formatter deserialization creates the object without running constructors or field
            // initializers. Without these two assignments the list would be null and the flag
            // false.
            m_listAreaPoints = new List<PointFloat[]>();
            m_bUpdateNeeded = true;
        }

        /// <summary>
        ///   Releases resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child styles and draw data are disposed only when disposing is true. The references
            // are cleared in both cases before the base class runs.
            if (disposing)
            {
                FreeDrawData();
                if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();
                if (m_fillArea != null) m_fillArea.Dispose();
            }

            m_lineStyleBorder = null;
            m_aAreaDrawData = null;
            m_aBorderDrawData = null;
            m_titleDrawData = null;
            m_fillArea = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the area and border draw data arrays through xcxey and nulls them, disposes the
        /// title draw data, and calls laajj on the fill. Unlike in Dispose, the fill itself stays
        /// assigned.
        /// </summary>
        internal override void FreeDrawData()
        {
            ((object[]) m_aAreaDrawData).xcxey();
            m_aAreaDrawData = null;
            ((object[]) m_aBorderDrawData).xcxey();
            m_aBorderDrawData = null;
            DrawData.DisposeAndNull(ref m_titleDrawData);

            if (m_fillArea != null) m_fillArea.laajj();
        }


        #endregion

        #region protected

        /// <summary>
        ///   Constructor.
        /// </summary>
        protected override void Construct()
        {
            // Base construction runs first. The fill is then built with a radial gradient, and the
            // border style with defaults.
            base.Construct();
            ConstructFill();
            ConstructBorderLineStyle();
        }

        #region Construct 

        private void ConstructFill()
        {
            //Destroy if already exists
            if (m_fillArea != null) m_fillArea.Dispose();
            m_fillArea = new Fill(this);
            m_fillArea.m_enumGradientFillType = GradientFill.Radial;
        }

        private void ConstructBorderLineStyle()
        {
            m_lineStyleBorder = new LineStyle(this);
        }


        #endregion

        #endregion

        #region internal

        #region Reading / writing binary

        /// <summary>
        /// The stream is read in this order: header, border points, triangle lists, hole indexes,
        /// then iItemCount pairs of name and value strings. The border count is reused as the
        /// region count, so there is one triangle list per border. The parts follow one another
        /// with no offsets, so they must be read in this sequence.
        /// </summary>
        internal void ReadBinary(BinaryReader reader)
        {
            int iBorderCount;
            int iHoleCount;
            int iItemCount;
            ReadHeader(reader, out iBorderCount, out iHoleCount, out iItemCount);
            // Each coordinate is a four-byte float, so one point takes eight bytes.
            int iBytesInFloat = 4;
            ReadBorderPoints(reader, iBorderCount, iBytesInFloat);
            ReadRegions(reader, iBorderCount, iBytesInFloat);
            ReadHoleIndexes(reader, iHoleCount);
            // Clears earlier items, so a repeated read replaces them instead of adding to them.
            m_dictValues.Clear();
            for (int j = 0; j < iItemCount; j++)
            {
                string valueName = reader.ReadString();
                string valueData = reader.ReadString();
                m_dictValues.Add(valueName, valueData);
            }
        }

        /// <summary>
        ///   Reads region header.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="iBorderCount"></param>
        /// <param name="iHoleCount"></param>
        /// <param name="iItemCount"></param>
        protected void ReadHeader(BinaryReader reader, out int iBorderCount, out int iHoleCount, out int iItemCount)
        {
            // The header holds the name string, then four floats stored in qqgio, qqgiq, qqgip and
            // qqgir in that order. After them come the border, hole and item counts as Int32, then
            // the center X and Y as floats.
            m_strName = reader.ReadString();

            qqgio = reader.ReadSingle();
            qqgiq = reader.ReadSingle();
            qqgip = reader.ReadSingle();
            qqgir = reader.ReadSingle();

            iBorderCount = reader.ReadInt32();
            iHoleCount = reader.ReadInt32();
            iItemCount = reader.ReadInt32();

            var centerX = reader.ReadSingle();
            var centerY = reader.ReadSingle();
            m_center = new PointDouble(centerX, centerY);
        }

        /// <summary>
        /// For each border, reads an Int32 point count and then count*8 bytes in a single call.
        /// Each four-byte group is copied into a float through a pointer, which uses the machine's
        /// native byte order. Example: a count of 3 reads 24 bytes, and point i takes X from offset
        /// 8i and Y from offset 8i+4. Returns the byte offset reached in the last non-empty
        /// border's buffer, or 0 if every border is empty.
        /// </summary>
        unsafe protected int ReadBorderPoints(BinaryReader reader, int iBorderCount, int iBytesInFloat)
        {
            m_aBorderPoints = new PointFloat[iBorderCount][];
            var val1 = 0.0f;
            var val2 = 0.0f;
            byte[] bytes;
            var idx = 0;
            var x = 0.0f;
            var y = 0.0f;
            for (var j = 0; j < iBorderCount; j++)
            {
                var ptCount = reader.ReadInt32();
                // A zero count reads no bytes and leaves this border's entry null. A negative
                // count passes this check and makes the array allocation throw OverflowException.
                if (ptCount == 0) continue;
                m_aBorderPoints[j] = new PointFloat[ptCount];

                //Optimised read for speed
                // ReadBytes repeats short reads until the count is reached or the stream ends.
                bytes = reader.ReadBytes(ptCount * iBytesInFloat * 2);
                // A short buffer means the stream ended early. Throwing here keeps the copy loop
                // from indexing past the end of the buffer.
                if (bytes.Length < ptCount * iBytesInFloat * 2)
                    throw new EndOfStreamException();
                // Offsets restart at zero for each border because each border has its own buffer.
                idx = 0;
                for (var i = 0; i < ptCount; i++)
                {
                    for (var k = 0; k < iBytesInFloat; k++)
                        ((byte*) &x)[k] = bytes[idx + k];
                    val1 = x;
                    idx += iBytesInFloat;

                    for (var k = 0; k < iBytesInFloat; k++)
                        ((byte*) &y)[k] = bytes[idx + k];
                    val2 = y;
                    idx += iBytesInFloat;

                    m_aBorderPoints[j][i].X = val1;
                    m_aBorderPoints[j][i].Y = val2;
                }
            }

            return idx;
        }

        /// <summary>
        /// For each region, reads an Int32 triangle count, then three vertices per triangle, each
        /// stored as two four-byte floats. Example: two triangles read 48 bytes into a six-point
        /// array, and vertex k of triangle j lands at index j*3+k.
        /// </summary>
        unsafe protected void ReadRegions(BinaryReader reader, int iRegionCount, int iBytesInFloat)
        {
            m_aRegionTriangles = new PointFloat[iRegionCount][];
            for (var i = 0; i < iRegionCount; i++)
            {
                var triangleCount = reader.ReadInt32();
                // Unlike border points, a zero count still allocates an empty array, so these
                // entries are never null.
                m_aRegionTriangles[i] = new PointFloat[triangleCount * 3];

                //Optimised read for speed
                var bytes = reader.ReadBytes(triangleCount * iBytesInFloat * 2 * 3);
                // Checked the same way as border points, so a truncated stream raises
                // EndOfStreamException.
                if (bytes.Length < triangleCount * iBytesInFloat * 2 * 3)
                    throw new EndOfStreamException();
                var idx = 0;
                var val1 = 0.0f;
                var val2 = 0.0f;
                for (var j = 0; j < triangleCount; j++)
                {
                    for (var k = 0; k < 3; k++)
                    {
                        for (var h = 0; h < iBytesInFloat; h++)
                            ((byte*) &val1)[h] = bytes[idx + h];
                        idx += iBytesInFloat;
                        for (var h = 0; h < iBytesInFloat; h++)
                            ((byte*) &val2)[h] = bytes[idx + h];
                        idx += iBytesInFloat;
                        m_aRegionTriangles[i][j * 3 + k].X = val1;
                        m_aRegionTriangles[i][j * 3 + k].Y = val2;
                    }
                }
            }
        }

        /// <summary>
        /// Reads iHoleCount Int32 values. A zero or negative count reads nothing and sets the field
        /// to null.
        /// </summary>
        protected void ReadHoleIndexes(BinaryReader reader, int iHoleCount)
        {
            if (0 < iHoleCount)
            {
                m_aHoleIndexes = new int[iHoleCount];
                for (int j = 0; j < iHoleCount; j++)
                {
                    m_aHoleIndexes[j] = reader.ReadInt32();
                }
            }
            else m_aHoleIndexes = null;
        }

        #endregion

        /// <summary>
        /// When the second argument is the border line style, 0x400 is ORed into the flags. The
        /// base is always called with this region as the first argument.
        /// </summary>
        internal override void xvryd(object xqssj, object xqssk, uint xqssl, string xqssm)
        {
            if (xqssk == m_lineStyleBorder) xqssl |= 0x400;

            base.xvryd(this, xqssk, xqssl, xqssm);
        }

        /// <summary>
        /// Calls the base first, then ylogk on the fill and the border style with this region. The
        /// results are ORed with |=, so every call runs and the result is true if any call returned
        /// true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt xqssj)
        {
            //Construct children
            var b = base.ylogk(xqssj);
            if (m_fillArea != null) b |= m_fillArea.ylogk(this);
            if (m_lineStyleBorder != null) b |= m_lineStyleBorder.ylogk(this);
            return b;
        }

        #endregion
    }
}
