/*
 * Loads one map area from a binary stream and keeps the fill and border line style used to draw
 * it. ReadCore must read in stream order: a header with name, bounds, counts and a center point,
 * then border point arrays, per-border groups of three points, hole indexes, and name/value string
 * pairs. Each count is checked against the remaining stream before anything is allocated. The Fill
 * and BorderLineStyle dependency properties are mirrored into fields by change callbacks, which
 * recreate a default object when null is set and notify the parent with 16384u. Draw data is
 * released by FreeDrawData, and also on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Arction.Wpf.ChartingMVVM.MathInt;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Geogr;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Represents area with possible holes inside.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Region.")]
    public class Region : MapItem
    {
        /// <summary>
        /// Filled by ReadRegions with one array per border; each array holds three points for every
        /// count read from the stream.
        /// </summary>
        [NonSerialized]
        internal PointFloat[][] m_aaBorderPointsRings;
        /// <summary>
        /// Null when the header's hole count is zero or negative; otherwise one Int32 per hole, in
        /// stream order.
        /// </summary>
        [NonSerialized]
        protected internal Int32[] m_aHoleIndexes;
        /// <summary>
        /// One point array per border, exposed through Points; an entry stays null when its stored
        /// point count is zero.
        /// </summary>
        [NonSerialized]
        internal PointFloat[][] m_aaBorderPointsArea;
        /// <summary>
        /// Valid after drawing.
        /// Min X draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Min X draw coordinate..")]
        public int DrawMinX;
        /// <summary>
        /// Valid after drawing.
        /// Max X draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Max X draw coordinate..")]
        public int DrawMaxX;
        /// <summary>
        /// Valid after drawing.
        /// Min Y draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Min Y draw coordinate..")]
        public int DrawMinY;
        /// <summary>
        /// Valid after drawing.
        /// Max Y draw coordinate..
        /// </summary>
        [NonSerialized]
        [Description("Max Y draw coordinate..")]
        public int DrawMaxY; // Valid after drawing.
        /// <summary>
        /// These draw data arrays and the buffer are disposed and set to null by FreeDrawData, and
        /// set to null by Dispose, so they are null after either call.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData[] m_aDDArea;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData[] m_aDDBorder;
        [NonSerialized]
        internal bool[] m_abDDAreaValid;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_dataPrimitiveBuffer;
        [NonSerialized]
        internal Arction.RenderingDefinitions.RectangleRD[] m_aUnutilisedInkingNodesRD;
        [NonSerialized]
        internal RectangleRD m_UnutilisedInkingNodeRD;

        /// <summary>
        /// Unlike the draw data, the fill and border style are not marked NonSerialized, so they
        /// are serialized with the region; both are linked to this region as their parent.
        /// </summary>
        internal LineStyle m_lineStyleBorder;
        internal Fill m_fillArea;

        /// <summary>
        /// Points of border lines of all areas.
        /// </summary>
        [Description("Points of border lines of all areas.")]
        public PointFloat[][] Points
        {
            // Returns the internal jagged array itself, so callers see later reads; it is null
            // until ReadCore has run.
            get { return m_aaBorderPointsArea; }
        }
        [NonSerialized]
        internal PointDouble m_p0MaxArea;
        /// <summary>
        /// Center point of largest area.
        /// </summary>
        [Description("Center point of largest area.")]
        public PointDouble Center
        {
            // Taken from the last two floats of the header, not computed from the points.
            get { return m_p0MaxArea; }
        }


        #region Shapes
        // Gets or sets area border line style.

        private void RecreateBorderLineStyle(LineStyle pArea)
        {
            // A null style is replaced by a new default one, so the field is never left null after
            // this call.
            m_lineStyleBorder = pArea;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.SetParentChartAndCreatePropertyLinks(this);
            else
                CreateBorderLineStyle();
        }

        // Gets or sets fill.

        private void RecreateFill(Fill pArea)
        {
            // Setting the same instance again returns early, so the current fill is neither
            // disposed nor relinked.
            if (m_fillArea == pArea) return;
            if (m_fillArea != null)
                m_fillArea.Dispose();


            m_fillArea = pArea;
            if (m_fillArea != null)
                m_fillArea.SetParentChartAndCreatePropertyLinks(this);
            else
                CreateFill();
        }
        #endregion Shapes





        // Area connected to lines, points, and texts.
        [NonSerialized]
        internal List<PointFloat[]> m_aPointsUsedInkingDisplayList = new List<PointFloat[]>();
        /// <summary>
        /// Field initializers do not run on deserialization, so OnDeserialized resets this flag and
        /// the list above.
        /// </summary>
        [NonSerialized]
        internal bool m_bNeedInkingDisplayList = true;

        #region --- Construct --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Default constructor with default setup.
        /// </summary>
        public Region()
          : base(null, MapLayer.LayerType.Other)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public Region(MapLayer owner, MapLayer.LayerType lType)
          : base(owner, lType)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Region(MapLayer owner, MapLayer.LayerType lType, int id)
          : base(owner, lType, id)
        {
        }

        /// <summary>
        /// Called after formatter deserialization to restore the NonSerialized list and flag to
        /// their constructed values.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_aPointsUsedInkingDisplayList = new List<PointFloat[]>();
            m_bNeedInkingDisplayList = true;
        }
        #endregion --- Construct -----------------------------------------------------------------------------------------------------




        #region Dispose

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // If disposing equals true, dispose all managed 
            // and unmanaged resources.
            if (disposing)
            {


                // Draw data is freed while the fill still exists, because FreeDrawData also frees
                // the fill's draw data.
                FreeDrawData();

                if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();
                if (m_fillArea != null) m_fillArea.Dispose();
            }

            // References are cleared even when disposing is false, so the finalizer path drops
            // them without disposing them.
            m_lineStyleBorder = null;
            m_aDDArea = null;
            m_aDDBorder = null;
            m_dataPrimitiveBuffer = null;
            m_fillArea = null;


            // Call base class implementation.
            base.Dispose(disposing);
        }
        #endregion


        #region --- FreeDrawData -----------------------------------------------------------------------------------------------------
        /// <summary>
        /// Free draw data memory.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Array covariance lets each typed array be passed as object[] to DisposeAllInArray.
            object[] a = m_aDDArea;
            ExtensionsClass.DisposeAllInArray(a);
            m_aDDArea = null;


            a = m_aDDBorder;
            ExtensionsClass.DisposeAllInArray(a);
            m_aDDBorder = null;

            // Disposes the buffer and clears the field through the ref argument.
            DrawData.DisposeAndNull(ref m_dataPrimitiveBuffer);

            // Only the fill's draw data is freed; the fill itself is kept for the next draw.
            if (m_fillArea != null) m_fillArea.FreeDrawData();
        }
        #endregion --- FreeDrawData --------------------------------------------------------------------------------------------------

        #region --- Create -----------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Create fill and border line style.
        /// </summary>
        protected override void Construct()
        {
            // The base setup runs first, then the fill and the border style are created and stored
            // in their properties.
            base.Construct();




            CreateFill();


            CreateBorderLineStyle();

        }
        #endregion --- Create --------------------------------------------------------------------------------------------------------

        #region --- Set --------------------------------------------------------------------------------------------------------------
        // Set new fill style.
        private void CreateFill()
        {
            // Any existing fill is disposed before it is replaced.
            if (m_fillArea != null) m_fillArea.Dispose();
            m_fillArea = new Fill(this);
            m_fillArea.m_enumGradientFillType = GradientFill.Radial;
            // The radial type is stored in the field and also in the dependency property, so the
            // two agree.
            m_fillArea.SetCurrentValue(Arction.Wpf.ChartingMVVM.Fill.GradientFillProperty, m_fillArea.m_enumGradientFillType);


            // The field is assigned before SetCurrentValue, so OnFillChanged finds an equal value
            // and returns without recreating the fill.
            this.SetCurrentValue(FillProperty, m_fillArea);

        }

        // Set new border line style.
        private void CreateBorderLineStyle()
        {
            m_lineStyleBorder = new LineStyle(this);
            // As in CreateFill, the field is set first, so OnBorderLineStyleChanged returns early.
            this.SetCurrentValue(BorderLineStyleProperty, m_lineStyleBorder);
        }
        #endregion --- Set -----------------------------------------------------------------------------------------------------------

        #region --- Read -------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Reads one region record; the header counts drive the later sections, so the order of
        /// these calls must follow the stream layout.
        /// </summary>
        internal void ReadCore(System.IO.BinaryReader reader)
        {
            int iBorderCount, iHoleCount, iItemCount;
            ReadHeader(reader, out iBorderCount, out iHoleCount, out iItemCount);
            // Each name/value pair is two strings, and each string has at least a one-byte length
            // prefix, so 2 bytes per item is the smallest possible size; 500 items need at least
            // 1000 bytes left.
            if (iItemCount > 0)
                CheckCount(reader, iItemCount, 2);
            // Coordinates are stored as 4-byte single-precision floats.
            int iBytesInFloat = 4;
            ReadBorderPoints(reader, iBorderCount, iBytesInFloat);
            ReadRegions(reader, iBorderCount, iBytesInFloat);
            ReadHoleIndexes(reader, iHoleCount);
            // Old values are cleared, so reading again replaces them rather than adding to them.
            m_dictValues.Clear();
            for (int i = 0; i < iItemCount; i++)
            {
                string strName = reader.ReadString();
                string strValue = reader.ReadString();
                m_dictValues.Add(strName, strValue);
            }
        }

        /// <summary>
        /// Layout: name string, min X, max X, min Y, max Y as floats, then border, hole and item
        /// counts as Int32, then the center X and Y as floats.
        /// </summary>
        protected void ReadHeader(System.IO.BinaryReader reader, out Int32 iBorderCount, out Int32 iHoleCount, out Int32 iItemCount)
        {
            m_strName = reader.ReadString();
            m_dMinX = reader.ReadSingle();
            m_dMaxX = reader.ReadSingle();
            m_dMinY = reader.ReadSingle();
            m_dMaxY = reader.ReadSingle();
            iBorderCount = reader.ReadInt32();
            iHoleCount = reader.ReadInt32();
            iItemCount = reader.ReadInt32();
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            m_p0MaxArea = new PointDouble(x, y);

            // Keeps the Name dependency property in step with the field just read.
            this.SetCurrentValue(MapItem.NameProperty, m_strName);
        }

        /// <summary>
        /// Rejects negative counts and sizes above int.MaxValue, and, on seekable streams only,
        /// sizes larger than the bytes left. For example, a count of 100 at 8 bytes each needs 800
        /// bytes; if 500 remain, EndOfStreamException is thrown. The long parameters keep the
        /// product of two int values from overflowing.
        /// </summary>
        private static void CheckCount(System.IO.BinaryReader reader, long count, long bytesPerItem)
        {
            if (count < 0 || bytesPerItem < 0)
                throw new System.IO.InvalidDataException();
            long lBytes = count * bytesPerItem;
            if (lBytes > int.MaxValue)
                throw new System.IO.InvalidDataException();
            System.IO.Stream stream = reader.BaseStream;
            if (stream.CanSeek && lBytes > stream.Length - stream.Position)
                throw new System.IO.EndOfStreamException();
        }

        protected unsafe int ReadBorderPoints(System.IO.BinaryReader reader, Int32 iBorderCount, int iBytesInFloat)
        {
            // Every border has at least its 4-byte point count, so that is the minimum per border.
            CheckCount(reader, iBorderCount, 4);
            m_aaBorderPointsArea = new PointFloat[iBorderCount][];
            float x = 0, y = 0;
            byte[] aReadBytes;
            Int32 index = 0;
            float readX = 0.0f;
            float readY = 0.0f;
            for (Int32 i = 0; i < iBorderCount; i++)
            {
                Int32 iPointCount = reader.ReadInt32();
                // A zero count reads no bytes and leaves this border entry null.
                if (iPointCount != 0)
                {
                    // Each point is two floats, so 8 bytes per point.
                    CheckCount(reader, iPointCount, (long)iBytesInFloat * 2);
                    m_aaBorderPointsArea[i] = new PointFloat[iPointCount];
                    // ReadBytes can return fewer bytes at the end of the stream, so the length is
                    // checked as well; this also covers streams that cannot seek.
                    aReadBytes = reader.ReadBytes(iPointCount * iBytesInFloat * 2);
                    if (aReadBytes.Length < iPointCount * iBytesInFloat * 2)
                        throw new System.IO.EndOfStreamException();
                    index = 0;
                    for (int j = 0; j < iPointCount; j++)
                    {
                        // Copies the four bytes into the float's memory, so they are read in the
                        // host's byte order.
                        for (int b = 0; b < iBytesInFloat; b++)
                            ((byte*)&readX)[b] = aReadBytes[index + b];

                        x = readX;
                        index += iBytesInFloat;
                        for (int b = 0; b < iBytesInFloat; b++)
                            ((byte*)&readY)[b] = aReadBytes[index + b];
                        y = readY;
                        index += iBytesInFloat;
                        m_aaBorderPointsArea[i][j].X = x;
                        m_aaBorderPointsArea[i][j].Y = y;
                    }
                }
            }
            // Returns the byte offset reached in the last non-empty border's buffer, for example
            // 40 for a last border with 5 points, or 0 when all borders are empty; ReadCore
            // ignores the value.
            return index;
        }
        /// <summary>
        /// ReadCore passes the border count here, so there is one array per border. Each stored
        /// count means groups of three points at 24 bytes a group. A count of 2 reads 48 bytes into
        /// 6 points. A zero count gives an empty array, not null.
        /// </summary>
        protected unsafe void ReadRegions(System.IO.BinaryReader reader, Int32 iRegionCount, int iBytesInFloat)
        {
            CheckCount(reader, iRegionCount, 4);
            m_aaBorderPointsRings = new PointFloat[iRegionCount][];
            for (int j = 0; j < iRegionCount; j++)
            {
                int iPointCount = reader.ReadInt32();
                CheckCount(reader, iPointCount, (long)iBytesInFloat * 2 * 3);
                m_aaBorderPointsRings[j] = new PointFloat[iPointCount * 3];

                byte[] aReadBytes = reader.ReadBytes(iPointCount * iBytesInFloat * 2 * 3);
                if (aReadBytes.Length < iPointCount * iBytesInFloat * 2 * 3)
                    throw new System.IO.EndOfStreamException();
                Int32 index = 0;
                float x = 0.0f, y = 0.0f;
                for (int i = 0; i < iPointCount; i++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        for (int i2 = 0; i2 < iBytesInFloat; i2++)
                            ((byte*)&x)[i2] = aReadBytes[index + i2];
                        index += iBytesInFloat;

                        for (int i2 = 0; i2 < iBytesInFloat; i2++)
                            ((byte*)&y)[i2] = aReadBytes[index + i2];
                        index += iBytesInFloat;

                        // Point k of group i is stored at i * 3 + k.
                        m_aaBorderPointsRings[j][i * 3 + k].X = x;
                        m_aaBorderPointsRings[j][i * 3 + k].Y = y;
                    }
                }
            }
        }
        protected void ReadHoleIndexes(System.IO.BinaryReader reader, Int32 iHoleCount)
        {
            if (iHoleCount > 0)
            {
                // Each hole index is a 4-byte Int32.
                CheckCount(reader, iHoleCount, 4);
                m_aHoleIndexes = new Int32[iHoleCount];

                for (Int32 i = 0; i < iHoleCount; i++)
                {
                    m_aHoleIndexes[i] = reader.ReadInt32();
                }
            }
            else
                m_aHoleIndexes = null;
        }
        #endregion --- Read ----------------------------------------------------------------------------------------------------------

        internal override void OnChartPropertyChanged(object sender, object propValue, uint propIDValue, string propIDString)
        {
            // A change coming from the border style is tagged with bit 1024 before it is
            // forwarded, and this region is passed as the sender.
            if (propValue == m_lineStyleBorder)
                propIDValue |= 1024u;

            base.OnChartPropertyChanged(this, propValue, propIDValue, propIDString);
        }

        internal override bool SetParentChartAndCreatePropertyLinks(IChartNodeInt parent)
        {
            // The bitwise |= still links the fill and the style when an earlier call has returned
            // true; the result is true if any link call returned true.
            bool bRes = base.SetParentChartAndCreatePropertyLinks(parent);
            if (m_fillArea != null) bRes |= m_fillArea.SetParentChartAndCreatePropertyLinks(this);
            if (m_lineStyleBorder != null) bRes |= m_lineStyleBorder.SetParentChartAndCreatePropertyLinks(this);

            return bRes;
        }

        internal static void OnBorderLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Region)d;
            LineStyle value = (LineStyle)e.NewValue;
            // Skips the case where the field already holds the value, which happens when
            // CreateBorderLineStyle sets the property itself.
            if (obj.m_lineStyleBorder == value) return;
            obj.RecreateBorderLineStyle(value);
            obj.NotifyPropertyChanged(16384u, null);
        }

        internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (Region)d;
            Fill value = (Fill)e.NewValue;
            // Same early return as for the border style, so CreateFill's SetCurrentValue does not
            // recreate the fill.
            if (obj.m_fillArea == value) return;
            obj.RecreateFill(value);
            obj.NotifyPropertyChanged(16384u, null);
        }

        #region --- DP (Dependency Properties) ---

        /// <summary>
        /// Gets or sets area border line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets area border line style. This is a dependency property.")]
        public LineStyle BorderLineStyle
        {
            // Reads the dependency property; after the change callback has run it holds the same
            // object as m_lineStyleBorder.
            get { return (LineStyle)GetValue(BorderLineStyleProperty); }
            set { SetValue(BorderLineStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Freezable cloning starts from a region built with the default constructor.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new Region();
        }

        /// <summary>
        /// The null default is replaced when CreateBorderLineStyle sets a current value.
        /// </summary>
        public static readonly DependencyProperty BorderLineStyleProperty =
            DependencyProperty.Register("BorderLineStyle", typeof(LineStyle), typeof(Region),
            new PropertyMetadata(null, OnBorderLineStyleChanged)
            );

        /// <summary>
        /// The null default is replaced when CreateFill sets a current value.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill), typeof(Region),
            new PropertyMetadata(null, OnFillChanged)
            );
        #endregion

    }
}
