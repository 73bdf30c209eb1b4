/*
 * Reads shapefile layers, each a .shp geometry file with its .dbf attribute table, into per-layer
 * arrays of point, polyline and polygon entries, and computes the map extents over all of them.
 * ReadFiles asks for each layer's settings through dialogs and can log the choices as XML.
 * ReadFromContainer takes polyline and polygon settings from a container object instead. For each
 * layer, ReadShapeFile parses the .shp records into the shared lists m_points, m_polylineShapes or
 * m_polygonShapes. ReadDbf then reads the table and drops the shape of every deleted row, so
 * shapes and live rows stay paired by position; it must therefore run after the .shp read. The
 * Create*Entries methods join rows to shapes, keep the chosen columns, and can filter against
 * another layer's polygons; FindMapExtents runs last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.TypeConverters;
using System.Xml;
using System.Globalization;
using System.Diagnostics;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// One instance can serve several reads. Each read replaces the per-layer arrays, but the four
    /// extent fields keep their earlier values.
    /// </summary>
    [Description("Shape file reader.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    internal class ShapeFileReader : eexkj
    {
        #region fields
        /// <summary>
        /// Used when a layer's encoding dialog is cancelled, and as the starting value of
        /// m_encoding.
        /// </summary>
        [NonSerialized]
        internal static readonly Encoding DefaultEncoding = Encoding.UTF8;

        /// <summary>
        /// Shared by ReadShapeFile and the record readers. ReadDbf then disposes it, opens the
        /// table on it and leaves it null when it returns.
        /// </summary>
        internal BinaryReader m_reader = null;

        /// <summary>
        /// Total .shp length from the file header, in 16-bit words like m_position; the record
        /// loops run while m_position is below it.
        /// </summary>
        private int m_fileLength = 0;
        private int m_version = 0;
        /// <summary>
        /// One shape per .shp record of the last polygon file read, null records included, in file
        /// order. After ReadDbf removes the shapes of deleted rows, index i matches live .dbf row
        /// i.
        /// </summary>
        private List<PolygonShape> m_polygonShapes = new List<PolygonShape>();
               
        /// <summary>
        /// Counts 16-bit words consumed in the .shp file, the 100-byte header included (50 words);
        /// every read helper advances it by the size it reads.
        /// </summary>
        private int m_position = 0;
        /// <summary>
        /// Points of the last point file read; ReadPointLayer pairs them with .dbf rows by position
        /// and stores its results in m_pointLayers.
        /// </summary>
        private PointEntry[] m_points = null; //points
        
        /// <summary>
        /// One shape per .shp record of the last polyline file read, null records included, paired
        /// with .dbf rows by position like m_polygonShapes.
        /// </summary>
        private List<PolylineShape> m_polylineShapes = new List<PolylineShape>();
               
        /// <summary>
        /// Indexed by layer. A slot is null when the layer was not read or, for polygons, yielded
        /// nothing; the slot at m_filterLayerIndex is the one other layers are filtered against.
        /// </summary>
        internal PolygonEntry[][] m_polygons = null; //polygons per sub layer
        internal PointEntry[][] m_pointLayers = null; //points per sub layer
        internal PolylineEntry[][] m_polylines = null; //polylines per sub layer

        /// <summary>
        /// Point and polyline builders rewrite this into a position within the layer's filtered
        /// column list; for polygon layers it stays a .dbf column number. A negative value means no
        /// area column.
        /// </summary>
        internal int[] m_areaColumns = null; //which .dbf column is used as area column

        /// <summary>
        /// -1 turns filtering off. Filtering also lets every entry through while that layer's
        /// m_polygons slot is still null.
        /// </summary>
        internal int m_filterLayerIndex = -1; //which sub layer's polygons are used for filtering the entries

        /// <summary>
        /// Rewritten by the point and polyline builders into a position within the filtered column
        /// list, like m_areaColumns; negative means no text column.
        /// </summary>
        internal int[] m_textColumns = null; //which .dbf column is used as point text
        /// <summary>
        /// Indexed by layer, like m_layerTypes; used for dialog titles and the XML log.
        /// </summary>
        internal string[] m_layerIds;

        /// <summary>
        /// Each layer type is passed to the settings dialog and written to the XML log.
        /// </summary>
        internal WinForms.Charting.Maps.MapLayer.LayerType[] m_layerTypes = null;
        /// <summary>
        /// Per-layer coordinate shift, read with the layer index in the record readers. A null
        /// array, or a (0,0) entry, leaves coordinates as read.
        /// </summary>
        internal PointDouble2D[] m_offsets = null;

        /// <summary>
        /// The extents start at opposite extremes so that the first value FindMapExtents compares
        /// replaces each of them.
        /// </summary>
        internal float m_longitudeMax = float.MinValue;
        internal float m_latitudeMax = float.MinValue;
        internal float m_longitudeMin = float.MaxValue;
        internal float m_latitudeMin = float.MaxValue;

        //Encoding
        [NonSerialized]
        internal Encoding m_encoding = DefaultEncoding;

        /// <summary>
        /// Optional sink for the chosen layer settings; null turns logging off, and
        /// ReadFromContainer always sets it to null.
        /// </summary>
        private XmlWriter m_xmlWriter = null;
        #endregion

        #region constructors
        [Description("Constructor.")]
        public ShapeFileReader()
        {
        }
        #endregion

        #region properties
        /// <summary> 
        /// Area longitude maximum.
        /// </summary>
        [Description("Area longitude maximum.")]
        public float LongitudeMax
        {
            // Stays float.MinValue until FindMapExtents sees an entry; the extents come from entry
            // boxes and points, not from the .shp header box.
            get
            {
                return (m_longitudeMax);
            }
        }

        /// <summary> 
        /// Area latitude maximum.
        /// </summary>
        [Description("Area latitude maximum.")]
        public float LatitudeMax
        {
            get
            {
                return (m_latitudeMax);
            }
        }

        /// <summary> 
        /// Area longitude minimum.
        /// </summary>
        [Description("Area longitude minimum.")]
        public float LongitudeMin
        {
            // Stays float.MaxValue until FindMapExtents sees an entry, like LatitudeMin.
            get
            {
                return (m_longitudeMin);
            }
        }

        /// <summary> 
        /// Area latitude minimum.
        /// </summary>
        [Description("Area latitude minimum.")]
        public float LatitudeMin
        {
            get
            {
                return (m_latitudeMin);
            }
        }

        /// <summary>
        /// ReadFiles and ReadFromContainer overwrite m_encoding for each layer, so a value set here
        /// lasts only until the next read.
        /// </summary>
        public Encoding DbfEncoding
        {
            get
            {
                return (m_encoding);
            }
            set
            {
                m_encoding = value;
            }
        }


        
        #endregion

        #region functions
        /// <summary>
        /// Read file data.
        /// </summary>
        [Description("Read file data.")]
        public bool ReadFiles(string[] files, string[] layerIds, Arction.WinForms.Charting.Maps.MapLayer.LayerType[] layerTypes, PointDouble2D[] offsets, int filterLayerIndex, XmlWriter xmlWriter)
        {
            // m_polygons, m_points and m_polylines are cleared before the empty check, so a call
            // with no files returns false with them null.
            this.m_polygons = null;
            this.m_points = null;
            this.m_polylines = null;

            // These arrays are indexed with each file's position, so they must be at least as long
            // as files; offsets may be null.
            this.m_layerIds = layerIds;
            this.m_layerTypes = layerTypes;
            this.m_offsets = offsets;
            this.m_filterLayerIndex = filterLayerIndex;

            this.m_xmlWriter = xmlWriter;

            int size = files.Length;
            if (0 == size)
            {
                return (false);
            }

            // One slot per file. Slots stay null for layers skipped by the encoding check or by an
            // empty table.
            this.m_polygons = new PolygonEntry[size][];
            this.m_pointLayers = new PointEntry[size][];
            this.m_polylines = new PolylineEntry[size][];
            this.m_areaColumns = new int[size];
            this.m_textColumns = new int[size];

            // Layers run from last to first. A filter layer with a higher index than the current
            // one is already loaded when the current one is filtered; one with a lower index is
            // still null then, so nothing is filtered out.
            for (int ii = size - 1; 0 <= ii; ii--)
            {
                bool btReadOK = false;
                string filearg = files[ii];

                // Opened read-only and shared for reading. The .shp is parsed before the table
                // because ReadDbf removes entries from the shape lists, and an open failure throws
                // out of this method.
                this.m_reader = new BinaryReader(File.Open(filearg, FileMode.Open, FileAccess.Read, FileShare.Read));
                
                
                //Create Shape file index
                int shapeType = this.ReadShapeFile(true, ii);
                ChartTools.wxpnc(ref this.m_reader);

                // Stays -1 unless the dialog is accepted, which also turns off removal of checked
                // values below.
                int nDbfIndexColumn = -1;

                //Encoding selection dialog
                eexke enc = new eexke(filearg, m_layerIds[ii]);
                
                // When this is false nothing more runs for the layer: no table is read and its
                // slots stay null, yet the read still goes on to the next layer.
                if (enc.ipdhx())
                {
                    // Accepting takes the encoding and the index column from the dialog.
                    // Cancelling falls back to DefaultEncoding and keeps the index column at -1.
                    if (enc.ShowDialog() == DialogResult.OK)
                    {
                        m_encoding = enc.ipdhy();
                        nDbfIndexColumn = enc.ipdia();
                    }
                    else
                    {
                        m_encoding = DefaultEncoding;
                    }

                    // The table path comes from the .shp path, cut at its last marker with a
                    // suffix appended, and ReadDbf derives its path again from this string. If the
                    // marker is missing, Substring throws.
                    List<eexkf> dbfData = this.ReadDbf(filearg.Substring(0, filearg.LastIndexOf(eexkz.snhnm(21230))) + eexkz.snhnm(21216));
                    
                    // Runs only when the dialog supplied an index column. Every listed value is
                    // compared against that column in every row, and the rows themselves stay in
                    // the list.
                    if (0 <= nDbfIndexColumn)
                    {
                        List<string> check_items = enc.ipdhz();

                        //Remove unchecked items from accepted data.
                        if (0 < check_items.Count)
                        {
                            foreach (string item in check_items)
                            {
                                foreach (eexkk data in dbfData)
                                {
                                    // The cell bytes are decoded with the layer's chosen encoding
                                    // before they are compared. A match clears the cell to null,
                                    // and a cell already cleared is skipped.
                                    if (null != data.wxivp[nDbfIndexColumn] && m_encoding.GetString(data.wxivp[nDbfIndexColumn]) == item)
                                    {
                                        data.wxivp[nDbfIndexColumn] = null;
                                    }
                                }
                            }
                        }
                    }

                    ChartTools.wxpnc(ref this.m_reader);

                    // ReadDbf returns null when the table has no live rows; the layer is then
                    // skipped without failing the read.
                    if (dbfData != null)
                    {
                        if (m_xmlWriter != null)
                        {
                            // One log element per layer, named with the layer index appended,
                            // holding the file path, layer id, layer type and encoding. The layer
                            // reader nests its own element inside it before it is closed below.
                            m_xmlWriter.WriteStartElement(eexkz.snhnm(21221) + ii.ToString());
                            m_xmlWriter.WriteElementString(eexkz.snhnm(21019), files[ii]);
                            m_xmlWriter.WriteElementString(eexkz.snhnm(21008), m_layerIds[ii]);
                            m_xmlWriter.WriteElementString(eexkz.snhnm(21013), m_layerTypes[ii].ToString());
                            m_xmlWriter.WriteElementString(eexkz.snhnm(21002), m_encoding.ToString());
                        }

                        // Only shape types 1, 3 and 5 can succeed. Type 0 and every other type
                        // leave btReadOK false, which ends the whole read below.
                        switch (shapeType)
                        {
                            case 1: //Point
                                btReadOK = this.ReadPointLayer(dbfData, filearg, ii, nDbfIndexColumn);
                                break;
                            case 3: //PolyLine
                                btReadOK = this.ReadPolylineLayer(dbfData, filearg, ii, nDbfIndexColumn);
                                break;
                            case 5: //Polygon
                                btReadOK = this.ReadPolygonLayer(dbfData, filearg, ii, nDbfIndexColumn);
                                break;
                            case 0:
                                break;
                        }

                        if (null != m_xmlWriter)
                        {
                            m_xmlWriter.WriteEndElement();
                        }

                        ChartTools.wxpnc(ref this.m_reader);

                        // A failed layer returns at once. Lower-index layers are not read and
                        // FindMapExtents does not run, so the extents keep their earlier values.
                        if (false == btReadOK)
                            return (false);
                    }
                }
            }

            //Find map extents
            this.FindMapExtents();

            // Reached only when every layer succeeded or was skipped by the encoding check or an
            // empty table.
            return (true);
        }
        

        /// <summary>
        /// Repeats a read from settings held in container, without dialogs for polyline and polygon
        /// layers; point layers still go through ReadPointLayer and its dialog. No XML is written
        /// and no offsets are applied.
        /// </summary>
        internal bool ReadFromContainer(eexko container)
        {
            this.m_polygons = null;
            this.m_points = null;
            this.m_polylines = null;

            this.m_offsets = null;
            // Offsets are cleared, so the record readers apply no shift; the filter layer comes
            // from the container.
            this.m_filterLayerIndex = container.mgyjh;

            this.m_xmlWriter = null;

            int size = container.mgyjk.Count;
            if (0 == size)
            {
                return (false);
            }

            int n = container.mgyjk.Count;
            if (0 < n)
            {
                // Layer ids and types are copied from the container entries by position, so entry
                // i describes layer i.
                this.m_layerIds = new string[n];
                this.m_layerTypes = new WinForms.Charting.Maps.MapLayer.LayerType[n];

                for (int index = 0; index < n; index++)
                {
                    this.m_layerIds[index] = container.mgyjk[index].lnvng;
                    this.m_layerTypes[index] = container.mgyjk[index].lnvnh;
                }
            }


            // m_areaColumns and m_textColumns stay all 0 here, so the entry builders treat column
            // 0 as the chosen area column, and for polylines also as the text column.
            this.m_polygons = new PolygonEntry[size][];
            this.m_pointLayers = new PointEntry[size][];
            this.m_polylines = new PolylineEntry[size][];
            this.m_areaColumns = new int[size];
            this.m_textColumns = new int[size];

            // Reverse order as in ReadFiles, so a filter layer with a higher index is loaded
            // before the layers filtered against it.
            for (int ii = size - 1; 0 <= ii; ii--)
            {
                bool btReadOK = false;
                // Every layer index opens container.mgyji, and ReadDbf derives the table path from
                // the same string.
                this.m_reader = new BinaryReader(File.Open(container.mgyji, FileMode.Open, FileAccess.Read, FileShare.Read));
               
                //Create Shape file index
                int shapeType = this.ReadShapeFile(true, ii);

                //Encoding of the layer
                this.m_encoding = container.mgyjk[ii].lnvni;

                // The container gives no index column, so no values are removed and the point
                // reader receives -1.
                int nDbfIndexColumn = -1;

                //Load .dbf file data
                List<eexkf> dbfData = this.ReadDbf(container.mgyji);
                
                //If .dbf file was not found or other error occurred, skip the layer
                if (null == dbfData)
                {
                    // A layer without live table rows is skipped here rather than failing the
                    // whole read.
                    ChartTools.wxpnc(ref this.m_reader);
                    this.m_reader = null;
                    continue;
                }

                // Every live row is selected, positions 0 to numOfItems-1 in order.
                int numOfItems = dbfData.Count;
                List<int> filteredDbfEntries = new List<int>(numOfItems);
                for (int i = 0; i < numOfItems; i++)
                {
                    filteredDbfEntries.Add(i);
                }



                switch (shapeType)
                {
                    case 1: //Point
                        btReadOK = this.ReadPointLayer(dbfData, container.mgyji, ii, nDbfIndexColumn);
                        break;
                    case 3: //PolyLine
                        {
                            // The polyline settings supply the label column, the filtered column
                            // list, the path appearance column by reference, and the parsing
                            // value. CreatePolylineEntries rewrites that column list and path
                            // appearance field in place.
                            var paramOb = (container.mgyjk[ii].lnvnj as eexkn);
                            btReadOK = this.CreatePolylineEntries(dbfData, ii, paramOb.fmhgb, paramOb.fmhgc, filteredDbfEntries, ref paramOb.fmhgg, paramOb.fmhgd);
                        }
                        break;
                    case 5: //Polygon
                        {
                            // The polygon settings supply the label column, the filtered column
                            // list and the parsing value; CreatePolygonEntries may append the area
                            // column to that list.
                            var paramOb = (container.mgyjk[ii].lnvnj as eexkq);
                            btReadOK = this.CreatePolygonEntries(dbfData, ii, paramOb.fmhgb, paramOb.fmhgc, filteredDbfEntries, paramOb.fmhgh);
                        }
                        break;
                    case 0:
                        break;
                }

                ChartTools.wxpnc(ref this.m_reader);
                // m_reader is cleared after each layer. ReadShapeFile returns -1 when it finds it
                // null, so each layer opens its own reader first.
                this.m_reader = null;

                // Any failed layer ends the read at once, with the same effects as in ReadFiles.
                if (false == btReadOK)
                {
                    return (false);
                }
            }

            //Find map extents
            this.FindMapExtents();

            return (true);
        }
      



        /// <summary>
        /// Widens the four extent fields to cover every polygon and polyline bounding box and every
        /// point of every layer, skipping null slots. The fields are not reset first, so the
        /// extents only grow across reads. Entries exist only for shapes with parts, so every Box
        /// used here was read from the file.
        /// </summary>
        private void FindMapExtents()
        {
            //Find map extents

            //polygons
            if (null != this.m_polygons && 0 != this.m_polygons.Length)
            {
                for (int ii = 0; ii < this.m_polygons.Length; ii++)
                {
                    if (null != this.m_polygons[ii])
                    {
                        for (int jj = 0; jj < this.m_polygons[ii].Length; jj++)
                        {
                            PolygonEntry pOb = this.m_polygons[ii][jj];

                            // Box is [minX, minY, maxX, maxY], taken as longitude and latitude.
                            // Example: boxes [0,10,5,20] and [-3,12,4,25] give longitude -3 to 5
                            // and latitude 10 to 25.
                            if (pOb.Shape.Box[0] < m_longitudeMin)
                                m_longitudeMin = (float)(pOb.Shape.Box[0]);
                            if (pOb.Shape.Box[1] < m_latitudeMin)
                                m_latitudeMin = (float)(pOb.Shape.Box[1]);
                            if (m_longitudeMax < pOb.Shape.Box[2])
                                m_longitudeMax = (float)(pOb.Shape.Box[2]);
                            if (m_latitudeMax < pOb.Shape.Box[3])
                                m_latitudeMax = (float)(pOb.Shape.Box[3]);
                        }
                    }
                }
            }

            //polylines
            if (null != this.m_polylines && 0 != this.m_polylines.Length)
            {
                for (int ii = 0; ii < this.m_polylines.Length; ii++)
                {
                    if (null != this.m_polylines[ii])
                    {
                        for (int jj = 0; jj < this.m_polylines[ii].Length; jj++)
                        {
                            PolylineEntry pOb = this.m_polylines[ii][jj];

                            if (pOb.Shape.Box[0] < m_longitudeMin)
                                m_longitudeMin = (float)(pOb.Shape.Box[0]);
                            if (pOb.Shape.Box[1] < m_latitudeMin)
                                m_latitudeMin = (float)(pOb.Shape.Box[1]);
                            if (m_longitudeMax < pOb.Shape.Box[2])
                                m_longitudeMax = (float)(pOb.Shape.Box[2]);
                            if (m_latitudeMax < pOb.Shape.Box[3])
                                m_latitudeMax = (float)(pOb.Shape.Box[3]);
                        }
                    }
                }
            }

            //points
            if (null != this.m_pointLayers && 0 != this.m_pointLayers.Length)
            {
                for (int ii = 0; ii < this.m_pointLayers.Length; ii++)
                {
                    if (null != this.m_pointLayers[ii])
                    {
                        for (int jj = 0; jj < this.m_pointLayers[ii].Length; jj++)
                        {
                            PointEntry pOb = this.m_pointLayers[ii][jj];

                            // A point enters both the minimum and maximum tests, so a single point
                            // sets all four extents.
                            if (pOb.Point.X < m_longitudeMin)
                                m_longitudeMin = (float)(pOb.Point.X);
                            if (pOb.Point.Y < m_latitudeMin)
                                m_latitudeMin = (float)(pOb.Point.Y);
                            if (m_longitudeMax < (pOb.Point.X))
                                m_longitudeMax = (float)(pOb.Point.X);
                            if (m_latitudeMax < (pOb.Point.Y))
                                m_latitudeMax = (float)(pOb.Point.Y);
                        }
                    }
                }
            }
        }
        

        /// <summary>
        /// Gets the label column, filtered columns, filtered rows, area column and parsing options
        /// through the layer dialog, logs them when an XML writer is set, then builds the entries.
        /// Cancelling, or a -1 label column, fails the layer. Returns true whatever
        /// CreatePolygonEntries returns, so a layer filtered down to nothing still counts as read,
        /// with a null slot.
        /// </summary>
        private bool ReadPolygonLayer(List<eexkf> dbfData, string arg, int nIndex, int nDbfIndexColumn)
        {
            //Map handeling
            eexjv enc = new eexjv(m_layerTypes[nIndex], arg, m_layerIds[nIndex], nDbfIndexColumn);
            enc.Text = eexkz.snhnm(20995) + m_layerIds[nIndex];
            enc.ixusb(dbfData);

            if (enc.ShowDialog() != DialogResult.OK)
                return (false);

            int dbfIndex = enc.ixusc();

            if (-1 == dbfIndex)
                return (false);

            List<int> filteredItems = enc.ixusf();
            List<int> filteredDbfEntries = enc.ixusg();

            // Stored as a .dbf column number. CreatePolygonEntries may append it to filteredItems
            // but does not turn it into a position.
            this.m_areaColumns[nIndex] = enc.ixusd();
            int parsing = enc.ixush();
            // These two values are only written to the log in this method.
            int area_col = enc.ixusi();
            int petrol_col = enc.ixusj();

            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement(eexkz.snhnm(21035));
                m_xmlWriter.WriteElementString(eexkz.snhnm(21027), dbfIndex.ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(21085), m_areaColumns[nIndex].ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(21069), parsing.ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(21060), area_col.ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(21115), petrol_col.ToString());


                m_xmlWriter.WriteStartElement(eexkz.snhnm(21111));
                // Each filtered column number gets its own element, named with its position
                // appended, inside the list element.
                for (int ii = filteredItems.Count, i = 0; i < ii; i++)
                {
                    string sElement = eexkz.snhnm(21102) + i.ToString();
                    string sValue = filteredItems[i].ToString();
                    m_xmlWriter.WriteElementString(sElement, sValue);
                }
                m_xmlWriter.WriteEndElement(); //filtered items
                m_xmlWriter.WriteEndElement(); //polygon
            }

            this.CreatePolygonEntries(dbfData, nIndex, dbfIndex, filteredItems, filteredDbfEntries, parsing);
            return (true);
        }

        /// <summary>
        /// Builds one PolygonEntry for each selected row whose shape has parts, pairing row i with
        /// m_polygonShapes[i]. Each entry keeps the chosen columns' names, shared by all entries,
        /// that row's bytes for them, a trimmed label from the dbfIndex column, and the parsing
        /// value. Returns true only when at least one entry is kept after filtering; otherwise the
        /// slot is set to null.
        /// </summary>
        private bool CreatePolygonEntries(List<eexkf> dbfData, int nIndex, int dbfIndex, List<int> filteredItems, List<int> filteredDbfEntries, int parsing)
        {
            //read dbf columns to string array.
            List<string> extra_label_data = new List<string>(filteredItems.Count);

            //add areaitem to filteredItems if missing
            if (0 <= m_areaColumns[nIndex])
            {
                // filteredItems belongs to the caller and is extended in place, with the area
                // column appended at the end.
                if (false == filteredItems.Contains(m_areaColumns[nIndex]))
                {
                    filteredItems.Add(m_areaColumns[nIndex]);
                }
            }


            //Create extra data to dbf
            for (int i = 0; i < filteredItems.Count; i++)
            {
                // Column names come from the first row, which exists because ReadDbf returns null
                // instead of an empty list. Column numbers past the column count are left out, so
                // names and per-row bytes stay aligned.
                if (filteredItems[i] < dbfData[0].wxivn.Count)
                {
                    extra_label_data.Add(dbfData[0].wxivn[filteredItems[i]]);
                }
            }

            List<PolygonEntry> polyData = new List<PolygonEntry>();

            #region load shapefiles data - polygons - index by shapefile data records (not by dbf)
            for (int i = 0; i < filteredDbfEntries.Count; i++)
            {
                // A .dbf row index is used directly as an index into m_polygonShapes, which holds
                // one entry per record. Rows without a shape with parts are skipped.
                int nDbfIndex = filteredDbfEntries[i];
                if (this.m_polygonShapes.Count <= nDbfIndex || this.m_polygonShapes[nDbfIndex].PartCount < 1)
                    continue;

                //Filter out data part from dbf_entry if there are specific filtered items.
                List<byte[]> dbf_entry = new List<byte[]>();
                for (int dii = 0; dii < filteredItems.Count; dii++)
                {
                    if (filteredItems[dii] < dbfData[nDbfIndex].wxivp.Count)
                    {
                        dbf_entry.Add(dbfData[nDbfIndex].wxivp[filteredItems[dii]]);
                    }
                }




                #region Create Polygon Entry
                //Get the first data for polygon info.
                string label = this.m_encoding.GetString(dbfData[nDbfIndex].wxivp[dbfIndex]).Trim();


                // All entries share the same extra_label_data list instance, so a change made
                // through one entry shows in all of them.
                PolygonEntry pENtry = new PolygonEntry();
                pENtry.wxivm = label;
                pENtry.wxivn = extra_label_data;
                pENtry.gnbgv = parsing;
                pENtry.Shape = this.m_polygonShapes[nDbfIndex];
                pENtry.wxivp = dbf_entry;
                
                

                // With filtering on and the filter layer loaded, a polygon is kept only if one of
                // its vertices lies inside a filter polygon; otherwise every polygon is kept.
                if (0 <= this.m_filterLayerIndex)
                {
                    if (null != this.m_polygons[this.m_filterLayerIndex])
                    {
                        if (true == PolygonIntersectsPolygons(this.m_polygons[this.m_filterLayerIndex], pENtry.Shape))
                        {
                            polyData.Add(pENtry);
                        }
                    }
                    else
                    {
                        polyData.Add(pENtry);
                    }
                }
                else
                {
                    polyData.Add(pENtry);
                }
            }





            // An empty result becomes null rather than an empty array, unlike in the point reader.
            this.m_polygons[nIndex] = (0 < polyData.Count) ? (polyData.ToArray()) : (null);
            return (null != this.m_polygons[nIndex]);
            #endregion
            #endregion
        }

        /// <summary>
        /// Gets the label, filtered columns and rows, area and text columns and the parsing option
        /// through the layer dialog, logs them, then pairs .dbf rows with m_points by position and
        /// keeps the selected rows, filtered by the filter layer's polygons. Cancelling, or a -1
        /// label column, fails the layer.
        /// </summary>
        private bool ReadPointLayer(List<eexkf> dbfData, string arg, int nIndex, int nDbfIndexColumn)
        {
            eexjv enc = new eexjv(m_layerTypes[nIndex], arg, m_layerIds[nIndex], nDbfIndexColumn);
            enc.Text = eexkz.snhnm(21088) + m_layerIds[nIndex];
            enc.ixusb(dbfData);

            if (enc.ShowDialog() != DialogResult.OK)
                return (false);

            int dbfIndex = enc.ixusc();

            if (-1 == dbfIndex)
                return (false);

            List<int> filteredItems = enc.ixusf();
            List<int> filteredDbfEntries = enc.ixusg();

            this.m_areaColumns[nIndex] = enc.ixusd();
            // The text column and the area column are both rewritten below into positions within
            // filteredItems.
            this.m_textColumns[nIndex] = enc.ixuse();
            int parsing = enc.ixush();



            int idx = 0;


            //Prepend string used for dbf columns
            if (m_xmlWriter != null)
            {
                // The point element holds the parsing value, the label column and a list of
                // filtered column numbers, each in an element named with its position.
                m_xmlWriter.WriteStartElement(eexkz.snhnm(20872));
                m_xmlWriter.WriteElementString(eexkz.snhnm(20878), parsing.ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(20868), dbfIndex.ToString());

                m_xmlWriter.WriteStartElement(eexkz.snhnm(20926));
                idx = filteredItems.Count;
                for (int i = 0; i < idx; i++)
                {
                    m_xmlWriter.WriteElementString(eexkz.snhnm(20917) + i.ToString(), filteredItems[i].ToString());
                }
                m_xmlWriter.WriteEndElement(); //filtered items
                m_xmlWriter.WriteEndElement(); //pointfile
            }

            //add area col to filteredItems if missing
            if (0 <= m_areaColumns[nIndex] && false == filteredItems.Contains(m_areaColumns[nIndex]))
            {
                filteredItems.Add(m_areaColumns[nIndex]);
                m_areaColumns[nIndex] = filteredItems.Count - 1;
            }
            else if (0 <= m_areaColumns[nIndex])
            {
                m_areaColumns[nIndex] = filteredItems.IndexOf(m_areaColumns[nIndex]);
            }


            //add point text colum index to filteredItems if missing
            if (0 <= m_textColumns[nIndex] && false == filteredItems.Contains(m_textColumns[nIndex]))
            {
                filteredItems.Add(m_textColumns[nIndex]);
                m_textColumns[nIndex] = filteredItems.Count - 1;
            }
            else if (0 <= m_textColumns[nIndex])
            {
                m_textColumns[nIndex] = filteredItems.IndexOf(m_textColumns[nIndex]);
            }


            //load dbf filtered columns to string array
            idx = filteredItems.Count;
            List<string> extraLabelData = new List<string>(idx);
            for (int i = 0; i < idx; i++)
            {
                // No range check here, so every filtered column number must exist in the first
                // row.
                extraLabelData.Add(dbfData[0].wxivn[filteredItems[i]]);
            }




            //Collect shp file data
            idx = dbfData.Count;
            // Rows past the end of m_points, and points past the last row, are left out.
            if (m_points.Length < idx)
            {
                idx = m_points.Length;
            }

            List<PointEntry> shape_data = new List<PointEntry>(idx);
            for (int i = 0; i < idx; i++)
            {
                eexkk dbf = dbfData[i];
                // PointEntry is a class, so shape refers to the element stored in m_points, and
                // the assignments below also change that stored point.
                PointEntry shape = this.m_points[i];

                shape.wxivn = dbf.wxivn;
                shape.wxivp = dbf.wxivp;

                shape_data.Add(shape);
            }





            //recreate dbf file 
            List<PointEntry> completed = new List<PointEntry>();
            // filteredDbfEntries holds row positions from the dialog. Positions past the paired
            // data are skipped, and the listed order becomes the entry order.
            foreach (int key in filteredDbfEntries)
            {
                if (shape_data.Count > key)
                {
                    List<byte[]> dbf_bytes = new List<byte[]>(filteredItems.Count);
                    for (int i = 0; i < filteredItems.Count; i++)
                    {
                        // Bytes are fetched by column number, and dbf_bytes follows the order of
                        // filteredItems; this is why the area and text columns were turned into
                        // positions above.
                        dbf_bytes.Add(shape_data[key].wxivp[filteredItems[i]]);
                    }

                    PointEntry cell = new PointEntry();
                    cell.wxivn = extraLabelData;
                    // The label is decoded from the full row with the layer's encoding and
                    // trimmed; dbfIndex is a column number, not a position.
                    cell.wxivm = m_encoding.GetString(shape_data[key].wxivp[dbfIndex]).Trim();
                    cell.gnbgv = parsing;
                    cell.wxivp = dbf_bytes;
                    cell.Point = shape_data[key].Point;

                    // With filtering on and the filter layer loaded, only points inside one of its
                    // polygons are kept; otherwise every point is kept.
                    if (0 <= m_filterLayerIndex)
                    {
                        if (null != m_polygons[m_filterLayerIndex])
                        {
                            if (true == PointInPolygons(m_polygons[m_filterLayerIndex], cell.Point))
                            {
                                completed.Add(cell);
                            }
                        }
                        else
                        {
                            completed.Add(cell);
                        }
                    }
                    else
                    {
                        completed.Add(cell);
                    }
                }
            }


            // Returns true even when no entry remains; the slot then holds an empty array.
            m_pointLayers[nIndex] = completed.ToArray();
            return (true);
        }

        /// <summary>
        /// Gets the label, filtered columns and rows, area and text columns, path appearance column
        /// and parsing option through the layer dialog, logs them, then builds entries. Cancelling,
        /// or a -1 label column, fails the layer.
        /// </summary>
        private bool ReadPolylineLayer(List<eexkf> dbfData, string arg, int nIndex, int nDbfIndexColumn)
        {
            eexjv enc = new eexjv(m_layerTypes[nIndex], arg, m_layerIds[nIndex], nDbfIndexColumn);
            enc.Text = eexkz.snhnm(20919) + m_layerIds[nIndex];
            enc.ixusb(dbfData);

            if (enc.ShowDialog() != DialogResult.OK)
                return (false);

            int dbfIndex = enc.ixusc();

            if (-1 == dbfIndex)
                return (false);

            List<int> filteredItems = enc.ixusf();
            List<int> filteredDbfEntries = enc.ixusg();

            this.m_areaColumns[nIndex] = enc.ixusd();
            this.m_textColumns[nIndex] = enc.ixuse();
            // A .dbf column number for the per-line weight; CreatePolylineEntries turns it into a
            // position within filteredItems.
            int pathAppearance = enc.ixusk();
            int parsing = enc.ixush();

            if (m_xmlWriter != null)
            {
                m_xmlWriter.WriteStartElement(eexkz.snhnm(20959));
                m_xmlWriter.WriteElementString(eexkz.snhnm(20948), parsing.ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(20938), dbfIndex.ToString());
                // The text column is logged as a .dbf column number, before CreatePolylineEntries
                // remaps it.
                m_xmlWriter.WriteElementString(eexkz.snhnm(20932), m_textColumns[nIndex].ToString());
                m_xmlWriter.WriteElementString(eexkz.snhnm(20977), pathAppearance.ToString());
                m_xmlWriter.WriteStartElement(eexkz.snhnm(20961));
                int numOfActive = filteredItems.Count;
                for (int i = 0; i < numOfActive; i++)
                {
                    m_xmlWriter.WriteElementString(eexkz.snhnm(20760) + i.ToString(), filteredItems[i].ToString());
                }
                m_xmlWriter.WriteEndElement(); //filtered items
                m_xmlWriter.WriteEndElement(); //polyLine
            }

            // The return value is ignored here, so a layer with no kept polylines still reports
            // success.
            this.CreatePolylineEntries(dbfData, nIndex, dbfIndex, filteredItems, filteredDbfEntries, ref pathAppearance, parsing);
            return (true);
        }

        /// <summary>
        /// Pairs .dbf rows with m_polylineShapes by position, keeps the selected rows whose shapes
        /// have parts, and gives each entry its chosen column bytes, a label and a weight. The
        /// area, text and path appearance columns are turned into positions within filteredItems,
        /// appended when missing; the caller's list and pathAppearance change too. Returns true
        /// only when at least one entry is kept.
        /// </summary>
        private bool CreatePolylineEntries(List<eexkf> dbfData, int nIndex, int dbfIndex, List<int> filteredItems, List<int> filteredDbfEntries, ref int pathAppearance, int parsing)
        {
            //add area col to filteredItems if missing
            if (0 <= m_areaColumns[nIndex])
            {
                if (false == filteredItems.Contains(m_areaColumns[nIndex]))
                {
                    filteredItems.Add(m_areaColumns[nIndex]);
                    m_areaColumns[nIndex] = filteredItems.Count - 1;
                }
                else
                    m_areaColumns[nIndex] = filteredItems.IndexOf(m_areaColumns[nIndex]);
            }

            //add point text colum index to filteredItems if missing
            if (0 <= m_textColumns[nIndex])
            {
                if (false == filteredItems.Contains(m_textColumns[nIndex]))
                {
                    filteredItems.Add(m_textColumns[nIndex]);
                    m_textColumns[nIndex] = filteredItems.Count - 1;
                }
                else
                    m_textColumns[nIndex] = filteredItems.IndexOf(m_textColumns[nIndex]);
            }

            //add id string appearance col if missing
            if (0 <= pathAppearance)
            {
                // Example: filteredItems [1,4] with path appearance column 4 gives position 1;
                // column 6 is appended instead and gives position 2.
                if (false == filteredItems.Contains(pathAppearance))
                {
                    filteredItems.Add(pathAppearance);
                    pathAppearance = filteredItems.Count - 1;
                }
                else
                    pathAppearance = filteredItems.IndexOf(pathAppearance);
            }



            //load dbf filtered columns to string array
            int idx = filteredItems.Count;
            List<string> extraLabelData = new List<string>(idx);
            for (int i = 0; i < idx; i++)
            {
                // No range check here, so every filtered column number must exist in the first
                // row.
                extraLabelData.Add(dbfData[0].wxivn[filteredItems[i]]);
            }




            //Collect shp file data
            idx = dbfData.Count;
            // Rows past the last shape, and shapes past the last row, are left out.
            if (m_polylineShapes.Count < idx)
            {
                idx = m_polylineShapes.Count;
            }

            List<PolylineEntry> shape_data = new List<PolylineEntry>(idx);
            for (int i = 0; i < idx; i++)
            {
                eexkk dbf = dbfData[i];
                // A fresh entry per row that refers to the row's name and byte lists and to its
                // shape; the shape list itself is not changed.
                PolylineEntry shape = new PolylineEntry();

                shape.wxivn = dbf.wxivn;
                shape.wxivp = dbf.wxivp;
                shape.Shape = m_polylineShapes[i];

                shape_data.Add(shape);
            }







            //recreate dbf file 
            List<PolylineEntry> completed = new List<PolylineEntry>();
            foreach (int key in filteredDbfEntries)
            {
                // Rows past the paired data, or whose shape has no parts, such as null records,
                // are skipped.
                if (shape_data.Count > key && 0 < shape_data[key].Shape.PartCount)
                {
                    List<byte[]> dbf_bytes = new List<byte[]>(filteredItems.Count);
                    for (int i = 0; i < filteredItems.Count; i++)
                    {
                        dbf_bytes.Add(shape_data[key].wxivp[filteredItems[i]]);
                    }

                    PolylineEntry cell = new PolylineEntry();
                    cell.wxivn = extraLabelData;
                    cell.wxivm = m_encoding.GetString(shape_data[key].wxivp[dbfIndex]).Trim();
                    cell.gnbgv = parsing;
                    cell.wxivp = dbf_bytes;
                    cell.Shape = shape_data[key].Shape;

                    // The weight stays 1 unless a path appearance column was chosen.
                    float weight = 1.0f;
                    if (0 <= pathAppearance)
                    {
                        double temp = 0.0;
                        // The weight column is parsed with the invariant culture. Padding, a sign
                        // and an exponent are accepted; an unparsable value leaves temp at 0, so
                        // the weight becomes 0.
                        double.TryParse(m_encoding.GetString(dbf_bytes[pathAppearance]), NumberStyles.Float, CultureInfo.InvariantCulture, out temp);
                        // Example: a cell holding " 2.5 " gives a weight of 2.5.
                        weight = (float)temp;
                    }
                    cell.Weight = weight;

                    // A polyline is kept when any of its vertices falls inside a filter polygon. A
                    // line that only crosses one, with no vertex inside, is dropped.
                    if (0 <= this.m_filterLayerIndex)
                    {
                        if (null != this.m_polygons[this.m_filterLayerIndex])
                        {
                            if (true == PolylineIntersectsPolygons(this.m_polygons[this.m_filterLayerIndex], cell.Shape))
                            {
                                completed.Add(cell);
                            }
                        }
                        else
                        {
                            completed.Add(cell);
                        }
                    }
                    else
                    {
                        completed.Add(cell);
                    }
                }
            }


            // The result is stored even when empty, as an empty array, but the method then reports
            // failure.
            this.m_polylines[nIndex] = completed.ToArray();
            return (0 < completed.Count);
        }

        /// <summary>
        /// Read .shp file
        /// </summary>
        /// <returns> Shape type </returns>
        private int ReadShapeFile(bool readContents, int layerIndex)
        {
            // Returns -1 without reading when no reader is open.
            if (null == this.m_reader)
                return (-1);

            // Counting restarts at the file start. After the header it reaches 50 words, the
            // 100-byte header size, so it compares directly with m_fileLength.
            this.m_position = 0; //reset pointer

            //Read the File Code 9994 in big - endian
            int nFileCode = this.ReadIntBigEndian();
            // 9994 is the shapefile file code. Any other value throws, which ends the calling read
            // with the exception.
            if (nFileCode != 9994)
            {
                //return with error
                throw new Exception(eexkz.snhnm(20762));
            }


            //Skip the unused bytes
            for (int ii = 0; ii < 5; ii++)
            {
                // Five unused big-endian integers, 20 bytes.
                ReadIntBigEndian();
            }


            //Read the final File Length in big endian
            this.m_fileLength = ReadIntBigEndian();

            //Read the Version code in little endian
            this.m_version = ReadIntLittleEndian();

            //Read the Shape Type in little endian , see the shapefile.doc to find out different Shape Types
            int nShapeType = ReadIntLittleEndian();
            // A null-type file returns before the bounding box or any record is read.
            if (0 == nShapeType)
                return (nShapeType);

            // With readContents false only the first 36 bytes, up to the shape type, are read.
            if (true == readContents)
            {
                //Skip the Boundary Box
                for (int ii = 0; ii < 8; ii++)
                {
                    // Eight doubles, 64 bytes, hold the X, Y, Z and M ranges; the extents are
                    // later taken from the records instead.
                    ReadDouble();
                }

                //Select the appropirate method to read the rest of the shape index file
                switch (nShapeType)
                {
                    // Types other than 1, 3 and 5 read no records, but their number is still
                    // returned to the caller.
                    case 1: //Point Shape Type
                        ReadPoints(layerIndex);
                        break;
                    case 3: //Polyline Shape Type.
                        ReadPolylines(layerIndex);
                        break;
                    case 5: //Polygon Shape Type.
                        ReadPolygons(layerIndex);
                        break;
                    case 0:
                        break;
                }
            }
            return (nShapeType);
        }

        /// <summary>
        /// Read the polyline shape header
        /// </summary>
        private void ReadPolylines(int layerIndex)
        {
            // A new list per read, so earlier polyline shapes are dropped.
            this.m_polylineShapes = new List<PolylineShape>();

            // Ends at the declared file length, at a record of another type, at a failed count
            // check, or on any exception such as reading past the end of the stream. The shapes
            // read so far are kept.
            while (this.m_position < this.m_fileLength)
            {
                try
                {
                    PolylineShape pOb = this.ReadPolyline(layerIndex);

                    if (null != pOb)
                    {
                        // Records with no parts are kept too, so polyline shapes stay paired
                        // with .dbf rows by position.
                        this.m_polylineShapes.Add(pOb);
                    }
                    else
                        break;
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Read the polyline shape contents
        /// </summary>
        private PolylineShape ReadPolyline(int shape_index_now)
        {
            PolylineShape pOb = new PolylineShape();
            // ContentLength counts the 16-bit words after this 8-byte header, so start_pos marks
            // where the content begins.
            pOb.Header = this.ReadRecordHeader();

            int start_pos = this.m_position;

            int nShapeType = this.ReadIntLittleEndian();
            // A null record (type 0) is returned with PartCount 0, and
            // ReadPolylines keeps it as a placeholder. Any other type ends the read.
            if (0 == nShapeType)
                return (pOb);
            else if (3 != nShapeType)
                return (null);


            // Box is [minX, minY, maxX, maxY].
            pOb.Box = new double[4];

            for (int ii = 0; ii < 4; ii++)
                pOb.Box[ii] = this.ReadDouble();

            int num_of_parts = this.ReadIntLittleEndian();  //parts
            int num_of_points = this.ReadIntLittleEndian(); //points
            // Rejects negative counts, and counts whose index and point data could not fit in the
            // rest of the stream, before any array is sized from them.
            if (false == this.CountsFitInFile(num_of_parts, num_of_points))
                return (null);
            pOb.PartCount = num_of_parts;
            pOb.Parts = new PointDouble2D[num_of_parts][];

            //Get the index of the first point for each part.  
            int[] part_start_index = new int[num_of_parts];
            // Each part's start index points into the record's single run of points.
            for (int ii = 0; ii < num_of_parts; ii++)
                part_start_index[ii] = this.ReadIntLittleEndian();

            //read points below
            int num_of_points_counter = 0;
            for (int jj = 0; jj < num_of_parts; jj++)
            {
                // Example: start indices [0,5] with 12 points give a first part of 5 points and a
                // last part of 12-5=7.
                int num_of_points_temp = 0;

                //Calculate the number of points in this part
                if (jj == (num_of_parts - 1))
                {
                    //For a single part or the last part of a many part shape.  The total number of points minus the counted points gives the number in this part
                    num_of_points_temp = num_of_points - num_of_points_counter;
                }
                else
                {
                    //number of points in this part is the difference between the index of points in this
                    //part and the index of points in next part
                    num_of_points_temp = part_start_index[jj + 1] - part_start_index[jj];
                }

                // A part that claims more points than remain ends the record with null, which also
                // ends ReadPolylines.
                if (num_of_points - num_of_points_counter < num_of_points_temp)
                    return (null);

                // A part with zero or a negative length reads no points, and its slot stays null.
                if (0 < num_of_points_temp)
                {
                    double dx = this.ReadDouble();
                    double dy = this.ReadDouble();

                    //add common x,y to each point
                    bool add = null != this.m_offsets && false == (0d == this.m_offsets[shape_index_now].X && 0d == this.m_offsets[shape_index_now].Y);
                    // The shift applies only when offsets exist and this layer's offset is not
                    // (0,0). The X shift comes from ChartTools.wxpmd with the offset X and the
                    // point's unshifted Y; the Y shift comes from the offset Y alone.
                    if (true == add)
                    {
                        PointDouble2D c = this.m_offsets[shape_index_now];

                        double ydx = ChartTools.wxpmd(c.X, dy);
                        double ydy = ChartTools.wxpme(c.Y);
                        dx += ydx;
                        dy += ydy;
                    }

                    //store 1st point to temp.
                    PointDouble2D[] tempParts = new PointDouble2D[num_of_points_temp];
                    int index_valid = 0;
                    tempParts[index_valid] = new PointDouble2D(dx, dy);



                    // Example: (1,1),(1,1),(2,3) keeps (1,1),(2,3), since only consecutive repeats
                    // are dropped.
                    for (int ii = 1; ii < num_of_points_temp; ii++)
                    {
                        dx = this.ReadDouble();
                        dy = this.ReadDouble();

                        //add common x,y to each point
                        if (true == add)
                        {
                            PointDouble2D c = this.m_offsets[shape_index_now];

                            double ydx = ChartTools.wxpmd(c.X, dy);
                            double ydy = ChartTools.wxpme(c.Y);
                            dx += ydx;
                            dy += ydy;
                        }

                        //Filter out duplicates.
                        if (dx != tempParts[index_valid].X || dy != tempParts[index_valid].Y)
                            tempParts[++index_valid] = new PointDouble2D(dx, dy);
                    }
                    // Counts the points read from the file, duplicates included, so the last
                    // part's size comes out right.
                    num_of_points_counter += num_of_points_temp;

                    // A part with fewer than two distinct points becomes null, while ReadPolygon
                    // keeps such parts.
                    if (index_valid < 1)
                        pOb.Parts[jj] = null;
                    else
                    {
                        //resize arrays which have duplicates to correct size.
                        if (index_valid + 1 != tempParts.Length)
                            Array.Resize<PointDouble2D>(ref tempParts, index_valid + 1);

                        pOb.Parts[jj] = tempParts;
                    }

                }
            }

            // Skips any content left in the record so that the next header is read at its start.
            while (this.m_position < start_pos + pOb.Header.ContentLength)
                this.ReadIntLittleEndian();

            return (pOb);
        }


        /// <summary>
        /// Read the point shape contents
        /// </summary>
        private void ReadPoints(int layerIndex)
        {
            this.m_points = null;

            List<PointEntry> paramList = new List<PointEntry>(1000);
            while (this.m_position < this.m_fileLength)
            {
                //Read the Record Number and the Content Length in big endian
                this.ReadRecordHeader();

                //Read the Shape Type in little endian
                int nShapeType = this.ReadIntLittleEndian();
                // Any type other than point or null ends the read.
                if (nShapeType != 1 && nShapeType != 0)
                    return;
                // A null record holds no coordinates.
                if (nShapeType == 0)
                    continue;

                // Coordinates are narrowed to float here.
                float x = (float)(this.ReadDouble());
                float y = (float)(this.ReadDouble());

                //add common x,y to each point
                bool add = null != this.m_offsets && false == (0d == this.m_offsets[layerIndex].X && 0d == this.m_offsets[layerIndex].Y);
                if (true == add)
                {
                    PointDouble2D c = this.m_offsets[layerIndex];

                    x += (float)ChartTools.wxpmd(c.X, y);
                    y += (float)ChartTools.wxpme(c.Y);
                }


                paramList.Add(new PointEntry(x, y));
            }

            // m_points stays null when no point record was stored.
            if (0 < paramList.Count)
                this.m_points = paramList.ToArray();
        }


        /// <summary>
        /// Read the polygon shape header
        /// </summary>
        private void ReadPolygons(int layerIndex)
        {
            // Cleared rather than replaced, unlike the polyline list.
            this.m_polygonShapes.Clear();

            // No exception is caught here, so a truncated file throws out to the caller.
            while (this.m_position < this.m_fileLength)
            {
                var pOb = this.ReadPolygon(layerIndex);
                if (null == pOb)
                    break;

                // Null-shape records are kept too, so shapes stay paired with .dbf rows, which
                // CreatePolygonEntries looks up by position.
                this.m_polygonShapes.Add(pOb);
            }
        }

        /// <summary>
        /// Read the polygon shape contents
        /// </summary>
        private PolygonShape ReadPolygon(int layerIndex)
        {
            PolygonShape pOb = new PolygonShape();
            pOb.Header = this.ReadRecordHeader();
            pOb.Box = new double[4];

            int nShapeType = this.ReadIntLittleEndian();
            // A null record returns with PartCount 0 and Parts null. Any type other than 5 returns
            // null and ends ReadPolygons.
            if (0 == nShapeType)
                return (pOb);
            if (5 != nShapeType)
                return (null);

            for (int ii = 0; ii < 4; ii++)
            {
                pOb.Box[ii] = this.ReadDouble();
            }

            pOb.PartCount = this.ReadIntLittleEndian();  //parts
            int num_of_points = this.ReadIntLittleEndian();  //points
            // Counts are checked against the bytes left before any array is sized from them.
            if (false == this.CountsFitInFile(pOb.PartCount, num_of_points))
                return (null);

            //Initialize polygon points array pOb_parts[][2]
            pOb.Parts = new PointDouble2D[pOb.PartCount][];

            //Get the index of the first point for each part.  
            int[] part_start_index = new int[pOb.PartCount];
            for (int ii = 0; ii < pOb.PartCount; ii++)
                part_start_index[ii] = this.ReadIntLittleEndian();
            int num_of_points_counter = 0;
            int valid_points_counter = 0;
            for (int jj = 0; jj < pOb.PartCount; jj++)
            {
                int num_of_points_temp = 0;

                //Calculate the number of points in this part
                if (jj == (pOb.PartCount - 1))
                //For a single part or the last part of a many part shape.  The total number of points minus the counted points gives the number in this part
                {
                    // Example: start indices [0,4] with 9 points give parts of 4 and 5 points.
                    num_of_points_temp = num_of_points - num_of_points_counter;
                }
                else
                //number of points in this part is the difference between the index of points in this
                //part and the index of points in next part
                {
                    num_of_points_temp = part_start_index[jj + 1] - part_start_index[jj];
                }

                // A part that claims more points than remain makes the record return null.
                if (num_of_points - num_of_points_counter < num_of_points_temp)
                    return (null);

                if (0 < num_of_points_temp)
                {
                    PointDouble2D shp_temp = new PointDouble2D();
                    shp_temp.X = this.ReadDouble();
                    shp_temp.Y = this.ReadDouble();

                    //add common x,y to each point
                    bool add = null != this.m_offsets && false == (0d == this.m_offsets[layerIndex].X && 0d == this.m_offsets[layerIndex].Y);
                    // Same shift rule as in ReadPolyline: the X shift depends on the offset X and
                    // the unshifted Y.
                    if (true == add)
                    {
                        PointDouble2D c = this.m_offsets[layerIndex];

                        double ydx = ChartTools.wxpmd(c.X, shp_temp.Y);
                        double ydy = ChartTools.wxpme(c.Y);
                        shp_temp = new PointDouble2D(shp_temp.X + ydx, shp_temp.Y + ydy);
                    }




                    //add first point to tempParts
                    PointDouble2D[] tempParts = new PointDouble2D[num_of_points_temp];

                    int counter_valid = 0;
                    tempParts[counter_valid] = shp_temp;
                    num_of_points_counter++;
                    valid_points_counter++;

                    for (int ii = 1; ii < num_of_points_temp; ii++)
                    {
                        shp_temp = new PointDouble2D();
                        shp_temp.X = this.ReadDouble();
                        shp_temp.Y = this.ReadDouble();

                        //add common x,y to each point
                        if (true == add)
                        {
                            PointDouble2D c = this.m_offsets[layerIndex];

                            double ydx = ChartTools.wxpmd(c.X, shp_temp.Y);
                            double ydy = ChartTools.wxpme(c.Y);
                            shp_temp = new PointDouble2D(shp_temp.X + ydx, shp_temp.Y + ydy);
                        }

                        //prevent adding duplicate points
                        if ((shp_temp.X != tempParts[counter_valid].X) ||
                            shp_temp.Y != tempParts[counter_valid].Y)
                        {
                            // Only consecutive repeats are dropped; a closing point equal to a far
                            // earlier one is kept.
                            tempParts[++counter_valid] = shp_temp;
                            valid_points_counter++;
                        }
                        num_of_points_counter++;
                    }
                    //resize array to correct size.
                    Array.Resize<PointDouble2D>(ref tempParts, counter_valid + 1);
                    // The array has been trimmed to the distinct points, and a part keeps even a
                    // single point.
                    pOb.Parts[jj] = tempParts;
                }
            }
            // No trailing content is skipped, so the next record is read from right after the last
            // point.
            return (pOb);
        }
        #endregion

        #region read routine functions
        /// <summary>
        /// Both fields are big-endian, and together they advance m_position by 4 words.
        /// </summary>
        private RecordHeader ReadRecordHeader()
        {
            RecordHeader pOb = new RecordHeader();
            pOb.RecordNumber = this.ReadIntBigEndian();
            pOb.ContentLength = this.ReadIntBigEndian();

            return (pOb);
        }

        /// <summary>
        /// Check that the part and point counts of a shape record fit in the rest of the file.
        /// </summary>
        private bool CountsFitInFile(int partCount, int pointCount)
        {
            // Negative counts, which a corrupt record can carry, fail at once.
            if (partCount < 0 || pointCount < 0)
                return (false);

            Stream stream = this.m_reader.BaseStream;
            long remaining = stream.Length - stream.Position;
            // Example: 2 parts and 10 points need 8+160=168 bytes. Long arithmetic keeps 16 times
            // a large count from overflowing.
            return (4L * partCount + 16L * pointCount <= remaining);
        }



        /// <summary>
        /// Read .dbf data.
        /// </summary>
        public List<eexkf> ReadDbf(string arg)
        {
            // Reads the table beside the given path: the 32-byte header, one 32-byte descriptor
            // per column up to the 0x0D terminator, then every record. Live rows keep each
            // column's name, type letter and raw bytes. Deleted rows are dropped together with
            // their paired shape. Returns null when no live row remains.
            List<eexkf> result = null;

            // Any open reader is disposed first; m_reader is reused for the table and is null
            // again on return.
            if (null != this.m_reader)
            {
                this.m_reader.Dispose();
                this.m_reader = null;
            }

            this.m_position = 0; //reset pointer

            //File location is always the same no matter where arg points to.
            string path = arg.Substring(0, arg.LastIndexOf(eexkz.snhnm(20740))) + eexkz.snhnm(20742);
            // A missing table makes File.Open throw out of this method.
            this.m_reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read));

            // Header bytes are version and date (4), record count (4), header and record lengths
            // (2 each), 16 reserved bytes, two flag bytes and two reserved bytes; only the record
            // count is kept.
            this.m_reader.ReadByte(); //Valid dBase IV file
            this.m_reader.ReadByte(); //Last update Y/M/D
            this.m_reader.ReadByte();
            this.m_reader.ReadByte();
            int num_records = this.ReadIntLittleEndian(); //Number of records in file
            this.m_reader.ReadInt16(); //Length of file header structure
            this.m_reader.ReadInt16(); //Length of record (bytes)
            for (int i = 12; i <= 27; i++)
                this.m_reader.ReadByte(); //Padbytes.


            this.m_reader.ReadByte(); //Language driver ID--skip for now
            this.m_reader.ReadByte(); //Padbyte
            this.m_reader.ReadInt16(); //Padbytes
            byte tmp = 0;


            // Column names and type letters use the system default encoding, not m_encoding, which
            // decodes cell values later.
            Encoding cur_char_encode = Encoding.Default;

            //This part defines how many columns there are in the .dbf file
            var objects = new List<DbfColumn>();
            do
            {
                // Names are 11 bytes padded with zeros, and trailing zeros are cut before
                // decoding; an all-zero name gives an empty string.
                var arr = this.m_reader.ReadBytes(11);
                int zero_pos = arr.Length;
                for (; 0 < zero_pos && 0 == arr[zero_pos - 1]; zero_pos--)
                    ;

                string name = cur_char_encode.GetString(arr, 0, zero_pos);

                arr = this.m_reader.ReadBytes(1);
                string type = cur_char_encode.GetString(arr);

                for (int i = 12; i <= 15; i++)
                    this.m_reader.ReadByte(); //Padbytes
                // The field length is a single byte, so a column is at most 255 bytes wide.
                int length = this.m_reader.ReadByte(); //Length
                int dcm = this.m_reader.ReadByte(); //Decimals
                short work_id = this.m_reader.ReadInt16(); //Work area ID

                byte padByte = this.m_reader.ReadByte(); //Padbyte
                short pad = this.m_reader.ReadInt16(); //Padbyte
                byte pb = this.m_reader.ReadByte(); //Padbyte
                for (int i = 24; i <= 30; i++)
                    this.m_reader.ReadByte(); //Padbytes
                byte ffg = this.m_reader.ReadByte(); //Index Field flag

                // The byte after each descriptor is peeked, and 13 ends the column list; the
                // do-while always reads at least one column.
                tmp = (byte)this.m_reader.PeekChar(); //Check for terminator (0x0d)

                DbfColumn an_object = new DbfColumn();
                an_object.Name = name;
                an_object.Length = length;
                an_object.Type = type;

                objects.Add(an_object);
            }
            while (tmp != 13);

            this.m_reader.ReadByte(); //read terminator

            long remainingBytes = this.m_reader.BaseStream.Length - this.m_reader.BaseStream.Position;
            // The capacity is capped by the bytes left, since each record takes at least one byte.
            // Example: a count of 1,000,000 with 500 bytes left reserves 500; a negative count
            // reserves 0.
            result = new List<eexkf>((int)Math.Max(0L, Math.Min((long)num_records, remainingBytes)));
            for (int i = 0; i < num_records; i++)
            {
                //read record
                bool deleted = (this.m_reader.ReadByte() == 42);
                // A leading byte of 42 marks the row as deleted.
                eexkf r = new eexkf();

                for (int h_idx = 0; h_idx < objects.Count; h_idx++)
                {
                    DbfColumn x = objects[h_idx];

                    // Cells are read for deleted rows too, so the stream ends up at the next
                    // record.
                    byte[] bytes = this.m_reader.ReadBytes(x.Length);

                    if (false == deleted)
                    {
                        // Names, type letters and bytes are added in column order, so position k
                        // in each list is column k.
                        r.wxivm = string.Empty;
                        r.wxivn.Add(x.Name);
                        r.wxivo.Add(x.Type);
                        r.wxivp.Add(bytes);
                    }



                }
                if (false == deleted)
                    result.Add(r);
                else
                {
                    // The shapes were read before the table. The shape of a deleted row is
                    // dropped too, so the shapes stay paired with the live rows by position.
                    // Lists of the other shape types are refilled before they are used again.
                    if (result.Count < this.m_polygonShapes.Count)
                        this.m_polygonShapes.RemoveAt(result.Count);
                    if (result.Count < this.m_polylineShapes.Count)
                        this.m_polylineShapes.RemoveAt(result.Count);
                    if (null != this.m_points && result.Count < this.m_points.Length)
                    {
                        List<PointEntry> points = new List<PointEntry>(this.m_points);
                        points.RemoveAt(result.Count);
                        this.m_points = points.ToArray();
                    }
                }
            }

            this.m_reader.Dispose();
            this.m_reader = null;



            // An empty result becomes null, which callers treat as a table without rows.
            if (result.Count < 1)
                return (null);

            return (result);
        }

        /// <summary>
        /// Read a single integer with big - endian
        /// </summary>
        /// <returns></returns>
        private int ReadIntBigEndian()
        {
            // Four bytes are two 16-bit words. Example: 00 00 27 0A gives 9994. Fewer than four
            // bytes left makes the indexing throw.
            this.m_position += 2;

            var arr = this.m_reader.ReadBytes(4);
            int x = (((arr[0] << 24)
                      | (arr[1] << 16) | (arr[2] << 8) | arr[3]));
            return (x);
        }

        /// <summary>
        /// Read a single integer with little-endian
        /// </summary>
        /// <returns></returns>
        private int ReadIntLittleEndian()
        {
            // BinaryReader.ReadInt32 reads little-endian on every platform.
            this.m_position += 2;

            int num = this.m_reader.ReadInt32();
            return (num);
        }

        /// <summary>
        /// Read a Little-endian Double
        /// </summary>
        /// <returns></returns>
        private double ReadDouble()
        {
            // A double is 8 bytes, so 4 words.
            this.m_position += 4;

            return (this.m_reader.ReadDouble());
        }

        /// <summary>
        /// Find if single line seeks for current polygon data.
        /// </summary>
        private static bool PolylineIntersectsPolygons(PolygonEntry[] data, PolylineShape shp)
        {
            // True when any vertex of any non-null part lies inside any part of any polygon in
            // data. The inclusive box test is a quick check before PointInPolygon, and only
            // vertices are tested.
            int num_data = data.Length;
            for (int ii = 0; ii < num_data; ii++)
            {
                PolygonShape nd = data[ii].Shape;
                for (int pp = 0; pp < shp.Parts.Length; pp++)
                {
                    if (null == shp.Parts[pp])
                        continue;
                    foreach (PointDouble2D pnt in shp.Parts[pp])
                    {
                        if (true == PointInBox(nd.Box, pnt))
                        {
                            for (int jj = 0; jj < nd.Parts.Length; jj++)
                            {
                                if (true == ShapeFileReader.PointInPolygon(pnt, nd.Parts[jj]))
                                    return (true);
                            }
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Find if polygon in coordinate 
        /// </summary>
        private static bool PolygonIntersectsPolygons(PolygonEntry[] data, PolygonShape shp)
        {
            // Same vertex test as for polylines, but the parts of shp are used without a null
            // check.
            int num_data = data.Length;
            for (int ii = 0; ii < num_data; ii++)
            {
                PolygonShape nd = data[ii].Shape;
                for (int pp = 0; pp < shp.Parts.Length; pp++)
                {
                    foreach (PointDouble2D pnt in shp.Parts[pp])
                    {
                        if (true == PointInBox(nd.Box, pnt))
                        {
                            for (int jj = 0; jj < nd.Parts.Length; jj++)
                            {
                                if (true == ShapeFileReader.PointInPolygon(pnt, nd.Parts[jj]))
                                    return (true);
                            }
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Find if point is inside any of the polygons
        /// </summary>
        internal static bool PointInPolygons(PolygonEntry[] data, PointDouble2D pnt)
        {
            // True when pnt lies in any part of any polygon; here PartCount bounds the part loop.
            int num_data = data.Length;
            for (int ii = 0; ii < num_data; ii++)
            {
                PolygonShape nd = data[ii].Shape;
                if (true == PointInBox(nd.Box, pnt))
                {
                    for (int jj = 0; jj < nd.PartCount; jj++)
                    {
                        if (true == ShapeFileReader.PointInPolygon(pnt, nd.Parts[jj]))
                            return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Find if point in polygon area
        /// </summary>
        public static bool PointInPolygon(PointDouble2D coord, PointDouble2D[] pOb)
        {
            // Even-odd ray test to the right of coord, plus a closeness rule. Example: square
            // (0,0),(4,0),(4,4),(0,4) and point (2,2): only the edge at X=4 is crossed, so the
            // point is inside. pOb must hold at least one point, since its nearest vertex is
            // indexed afterwards.
            int num_of_points = pOb.Length;

            double x = coord.Y;
            double y = coord.X;

            bool oddNodes = false;
            int i, j;

            PointFloat shp1, shp2;

            j = num_of_points - 1;
            double minimum_distance = double.MaxValue;
            shp2 = new PointFloat((float)coord.X, (float)coord.Y);

            int shapes_pos = 0;
            for (i = 0; i < num_of_points; i++)
            {
                // The edge from j to i counts when it spans coord.Y and meets that horizontal line
                // right of coord.X (x holds coord.Y, y holds coord.X). The division runs only when
                // the Y values differ, so it never divides by zero.
                if (pOb[i].Y > x != pOb[j].Y > x)
                {
                    if (y < (pOb[j].X - pOb[i].X) * (x - pOb[i].Y) / (pOb[j].Y - pOb[i].Y) + pOb[i].X)
                    {
                        oddNodes = !oddNodes;
                    }
                }

                //Calculate distance between mouse location and area bounds                       
                double dx = shp2.X - pOb[i].X;
                double dy = shp2.Y - pOb[i].Y;
                // Squared distances are enough to pick the nearest vertex.
                double distance = ((dx * dx) + (dy * dy));
                if (minimum_distance > distance)
                {
                    minimum_distance = distance;
                    shapes_pos = i;
                }
                j = i;
            }


            shp1 = new PointFloat((float)pOb[shapes_pos].X, (float)pOb[shapes_pos].Y);
            minimum_distance = ChartTools.CalculateMapDistance(shp2, shp1);
            // A point within 2 of its nearest vertex, as measured by
            // ChartTools.CalculateMapDistance, counts as inside even when the crossing test says
            // outside.
            if (minimum_distance < 2)
            {
                oddNodes = true;
            }

            return oddNodes;
        }

        /// <summary>
        /// Find if point in area
        /// </summary>
        private static bool PointInBox(double[] area, PointDouble2D coord)
        {
            // Box is [minX, minY, maxX, maxY], and points on the edge count as inside.
            return (area[0] <= coord.X && coord.X <= area[2] && area[1] <= coord.Y && coord.Y <= area[3]);
        }
        #endregion

        public override string ToString()
        {
            // Always returns an empty string.
            return ("");
        }

        #region nested types
        /// <summary>
        /// Parts holds each part's points with consecutive repeats removed; a part is null only
        /// when it declared no points. A null record has PartCount 0, Parts null and an all-zero
        /// Box.
        /// </summary>
        internal class PolygonShape
        {
            internal RecordHeader Header;
            internal double[] Box;
            internal int PartCount;
            internal PointDouble2D[][] Parts;

            public PolygonShape()
            {
            }
        }

        /// <summary>
        /// A part is null when it has fewer than two distinct points. A null record leaves Box and
        /// Parts null and PartCount 0.
        /// </summary>
        internal class PolylineShape
        {
            internal RecordHeader Header;
            internal double[] Box;
            internal int PartCount;
            internal PointDouble2D[][] Parts;

            public PolylineShape()
            {
            }
        }

        /// <summary>
        /// The position is narrowed to float when read by ReadPoints.
        /// </summary>
        internal class PointEntry : eexkf
        {
            internal PointDouble2D Point;

            public PointEntry()
            {
            }

            public PointEntry(float x, float y)
            {
                Point.X = x;
                Point.Y = y;
            }
        }

        internal class PolygonEntry : eexkf
        {
            internal PolygonShape Shape;

            public PolygonEntry()
            {
            }
        }

        /// <summary>
        /// Weight is 1 unless a path appearance column was chosen, and 0 when that cell does not
        /// parse.
        /// </summary>
        internal class PolylineEntry : eexkf
        {
            internal PolylineShape Shape;
            internal float Weight;

            public PolylineEntry()
            {
            }
        }

        /// <summary>
        /// ContentLength is in 16-bit words and leaves out this 8-byte header.
        /// </summary>
        internal struct RecordHeader
        {
            internal int RecordNumber;
            internal int ContentLength;
        }

        /// <summary>
        /// Length is the column's byte width in every record, and Type is its one-character type
        /// letter.
        /// </summary>
        internal struct DbfColumn
        {
            internal string Name;
            internal string Type;
            internal int Length;
        }
        #endregion
    }
}
