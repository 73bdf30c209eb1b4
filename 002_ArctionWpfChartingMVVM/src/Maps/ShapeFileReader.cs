/*
 * Reads shapefiles into per-layer arrays of point, polyline and polygon records, each joined with
 * its dBase attribute row and optionally limited to the polygons of a filter layer, and keeps the
 * overall longitude and latitude extent. ReadData (interactive, using WinForms dialogs and an
 * optional XML log of the choices) and ReadPredefinedData (driven by a ShapeFile description) walk
 * the layers from last to first. For each layer, ReadHeader parses the .shp header and records
 * into the shared shape lists. ReadDbf then reads the attribute table and drops the shapes of
 * deleted rows, and a ReadDataFilter method pairs rows with shapes by position. All steps share
 * one BinaryReader and a readPosition word counter, so they must run in that order for each file.
 * GetExtent then widens the four bound fields over all stored records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Shape file reader.
	/// </summary>
	[Description("Shape file reader."), TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	internal class ShapeFileReader : LightningChartCommonProperties
	{
		#region public properties

		/// <summary>
		/// Area longitude maximum.
		/// </summary>
		[Description("Area longitude maximum.")]
		public float LongitudeMax
		{
			get
			{
				// Stays float.MinValue until GetExtent has seen at least one record.
				return this.longitudeMax;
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
				// Stays float.MinValue until GetExtent has seen at least one record.
				return this.latitudeMax;
			}
		}
		/// <summary>
		/// Area longitude minimum.
		/// </summary>
		[Description("Area longitude minimum.")]
		public float LongitudeMin
		{
			get
			{
				// Stays float.MaxValue until GetExtent has seen at least one record.
				return this.longitudeMin;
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
				// Stays float.MaxValue until GetExtent has seen at least one record.
				return this.latitudeMin;
			}
		}
		/// <summary>
		/// Encoding of the attribute texts.
		/// </summary>
		public Encoding TextEncoding
		{
			get
			{
				return this.encoding;
			}
			// ReadData replaces this value from the filter dialog, and ReadPredefinedData replaces
			// it per layer, so a value set here lasts only until the next read.
			set
			{
				this.encoding = value;
			}
		}
		#endregion

		#region private fields

		/// <summary>
		/// Fallback used when the filter dialog is cancelled; it is also the initial value of
		/// encoding.
		/// </summary>
		[NonSerialized]
		internal static readonly Encoding defaultEncoding = Encoding.UTF8;

		/// <summary>
		/// Shared by every read helper, so only one file is open at a time; ReadDbf disposes any
		/// reader still open before it opens the table, and it closes its own reader at the end.
		/// </summary>
		internal BinaryReader binaryReader;
		/// <summary>
		/// File length from the .shp header, counted in 16-bit words like readPosition; the record
		/// loops stop when readPosition reaches it.
		/// </summary>
		private int fileLength;
		private int fileVersion;
		/// <summary>
		/// Point shapes of the last point file read, in file order; ReadDbf removes the entries of
		/// deleted rows, and ReadDataFilterPoint pairs the rest with rows by index.
		/// </summary>
		private ShapeRecordPoint[] shapePoints;
		/// <summary>
		/// Position in 16-bit words from the start of the file: ReadInt32 and ReadInt32BigEndian
		/// add 2, ReadDouble adds 4. Example: the 100-byte header ends at 50, since 7 big-endian
		/// ints, 2 ints and 8 doubles give 14 + 4 + 32 words.
		/// </summary>
		private int readPosition;
		/// <summary>
		/// One array per layer, indexed like the layer name and type arrays; a slot stays null when
		/// its layer yields nothing or was skipped.
		/// </summary>
		internal ShapeRecordPolygon[][] polygonRecords;
		internal ShapeRecordPoint[][] pointRecords;
		internal ShapeRecordPolyLine[][] polyLineRecords;
		/// <summary>
		/// Per layer, the name column chosen in the dialog; the point and polyline readers rewrite
		/// it to the column's position within the exported values.
		/// </summary>
		internal int[] nameColumns;
		/// <summary>
		/// Per layer, the code column from the dialog, rewritten in the same way as nameColumns by
		/// the point and polyline readers.
		/// </summary>
		internal int[] codeColumns;
		internal string[] layerNames;
		internal MapLayer.LayerType[] layerTypes;

		/// <summary>
		/// PrimaryLayerCenterMapping.
		/// </summary>
		internal PointDouble2D[] primaryLayerCenterMapping;

		/// <summary>
		/// Optional log of the user's choices; ReadPredefinedData sets it to null, and every write
		/// is guarded by a null check.
		/// </summary>
		private XmlWriter xmlWriter;

		/// <summary>
		/// Polygon shapes of the last polygon file read, one per record including null shapes, so
		/// that index i matches attribute row i.
		/// </summary>
		private List<ShapeMasterPolygon> shapeMasterPolygonList = new List<ShapeMasterPolygon>();
		/// <summary>
		/// Polyline shapes of the last polyline file read, kept aligned with the attribute rows in
		/// the same way as the polygon list.
		/// </summary>
		private List<ShapeMasterPolyLine> shapeMasterPolyLineList = new List<ShapeMasterPolyLine>();
		/// <summary>
		/// Filter number.
		/// </summary>
		internal int filterNumber = -1;
		/// <summary>
		/// These start at the opposite extremes so that the first record GetExtent sees sets each
		/// bound; neither read method resets them, so a later read only widens them.
		/// </summary>
		internal float longitudeMax = float.MinValue;
		internal float latitudeMax = float.MinValue;
		internal float longitudeMin = float.MaxValue;
		internal float latitudeMin = float.MaxValue;
		/// <summary>
		/// Decodes attribute values such as record names and removed-field matches; it is set per
		/// file before the rows are read.
		/// </summary>
		[NonSerialized]
		internal Encoding encoding = defaultEncoding;

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ShapeFileReader()
		{
		}

		#region public functions

		/// <summary>
		/// Read file data.
		/// </summary>
		/// <param name="fileNames"></param>
		/// <param name="layerNames"></param>
		/// <param name="_layerTypes"></param>
		/// <param name="_primaryLayerCenterMapping"></param>
		/// <param name="_filterNumber"></param>
		/// <param name="xmlWriter"></param>
		/// <returns></returns>
		[Description("Read file data.")]
		public bool ReadData(string[] fileNames, string[] layerNames, MapLayer.LayerType[] _layerTypes, PointDouble2D[] _primaryLayerCenterMapping, int _filterNumber, XmlWriter xmlWriter)
		{
			// Clears the results of an earlier call; with an empty file list the method returns
			// right after, leaving these null.
			this.polygonRecords = null;
			this.shapePoints = null;
			this.polyLineRecords = null;
			this.layerNames = layerNames;
			this.layerTypes = _layerTypes;
			this.primaryLayerCenterMapping = _primaryLayerCenterMapping;
			this.filterNumber = _filterNumber;
			this.xmlWriter = xmlWriter;

			// An empty file list returns false before any per-layer array is allocated.
			int length = fileNames.Length;
			if (length == 0)
			{
				return false;
			}
			this.polygonRecords = new ShapeRecordPolygon[length][];
			this.pointRecords = new ShapeRecordPoint[length][];
			this.polyLineRecords = new ShapeRecordPolyLine[length][];
			this.nameColumns = new int[length];
			this.codeColumns = new int[length];

			// Layers are read from last to first. The filter check looks at
			// polygonRecords[filterNumber], so filtering only takes effect when the filter layer
			// has a higher index than the layer being read; otherwise that slot is still null and
			// every record is kept.
			for (int iterateOverAllFiles = length - 1; 0 <= iterateOverAllFiles; iterateOverAllFiles--)
			{
				bool success = false;
				string fileName = fileNames[iterateOverAllFiles];

				// With readRecords true, ReadHeader parses every shape record into the shared list
				// for its type and returns the shape type: 1, 3 or 5 for the types handled below,
				// 0 for a null-shape file. It throws if the file code is wrong.
				binaryReader = new BinaryReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
				int fileTypeShx = ReadHeader(true, iterateOverAllFiles);

				// The .shp reader is closed before any dialog is shown; the shapes are already
				// held in memory.
				ChartTools.Dispose<BinaryReader>(ref binaryReader);
				int getFieldName = -1;

				// If the form finds no field names, the whole layer is skipped: its result slots
				// stay null and the loop moves on.
				ShapeFileFilterForm shapeFileFilterForm = new ShapeFileFilterForm(fileName, this.layerNames[iterateOverAllFiles]);
				if (shapeFileFilterForm.GetFieldNames())
				{
					// Cancelling the filter dialog does not abort the read: the default encoding
					// is used, no field is chosen, and the layer is still read.
					if (shapeFileFilterForm.ShowDialog() == DialogResult.OK)
					{
						// This encoding is used for every later decoding of this layer's values,
						// including the removed-field comparison below.
						encoding = shapeFileFilterForm.GetEncoding();
						getFieldName = shapeFileFilterForm.GetOriginalFieldNumber();
					}
					else
					{
						encoding = defaultEncoding;
					}
					// The attribute file name is built from the text before the last separator
					// plus a suffix; if the separator is absent, LastIndexOf gives -1 and
					// Substring throws. ReadDbf also drops the shapes of deleted rows, which keeps
					// shapes and rows aligned by index.
					List<ShapeFileFilterDbf> shapeRecordDatas = ReadDbf(fileName.Substring(0, fileName.LastIndexOf("SHAPE_SUFFIX_SEPARATOR")) + "SHAPE_SUFFIX");
					// In every row, a value in the chosen field that equals a removed entry is set
					// to null. Example: with field 2 chosen and removed entry "X", a row whose
					// field 2 decodes to "X" gets values[2] = null, and its other fields stay.
					if (0 <= getFieldName)
					{
						List<string> removeFields = shapeFileFilterForm.GetRemovedFields();
						if (0 < removeFields.Count)
						{
							foreach (string removeField in removeFields)
							{
								foreach (ShapeFileFilterDbf iterateOverDbfFilterFields in shapeRecordDatas)
								{
									byte[] fieldValue = iterateOverDbfFilterFields.values[getFieldName];
									// The null check skips values that an earlier removed entry
									// already cleared.
									if (fieldValue != null && encoding.GetString(fieldValue) == removeField)
									{
										iterateOverDbfFilterFields.values[getFieldName] = null;
									}
								}
							}
						}
					}
					// ReadDbf has already disposed its reader, so this call and the later Dispose
					// only matter if a reader is still open.
					ChartTools.Dispose<BinaryReader>(ref binaryReader);
					// A null result means the table had no live rows; the layer is then skipped
					// without failing the call.
					if (shapeRecordDatas != null)
					{
						// Each layer gets a FileInfo element numbered by its index; the type
						// readers nest a Filtering element inside it before it is closed below.
						if (this.xmlWriter != null)
						{
							this.xmlWriter.WriteStartElement("FileInfo" + iterateOverAllFiles.ToString());
							this.xmlWriter.WriteElementString("FileDir", fileNames[iterateOverAllFiles]);
							this.xmlWriter.WriteElementString("LayerName", this.layerNames[iterateOverAllFiles]);
							this.xmlWriter.WriteElementString("LayerType", layerTypes[iterateOverAllFiles].ToString());
							this.xmlWriter.WriteElementString("Encoding", encoding.ToString());
						}
						// Any type other than 1, 3 or 5, including a null-shape file, leaves
						// success false, so ReadData returns false.
						switch (fileTypeShx)
						{
							case 1:
								success = this.ReadDataFilterPoint(shapeRecordDatas, fileName, iterateOverAllFiles, getFieldName);
								break;
							case 3:
								success = this.ReadDataFilterPolyLine(shapeRecordDatas, fileName, iterateOverAllFiles, getFieldName);
								break;
							case 5:
								success = this.ReadDataFilterPolygon(shapeRecordDatas, fileName, iterateOverAllFiles, getFieldName);
								break;
							case 0:
								break;
						}
						if (this.xmlWriter != null)
						{
							this.xmlWriter.WriteEndElement();
						}
						ChartTools.Dispose<BinaryReader>(ref binaryReader);
						// The first failing layer stops the whole read: layers with lower indices
						// are not read and GetExtent is not run.
						if (!success)
						{
							return false;
						}
					}
				}
			}

			// The extent is computed once, over the records of all layers, after every layer has
			// been read.
			GetExtent();

			return true;
		}

		/// <summary>
		/// Read the attribute table of a shape file.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>Records, or null if there are none.</returns>
		public List<ShapeFileFilterDbf> ReadDbf(string fileName)
		{
			// Releases a reader left open elsewhere, since the field is shared.
			if (binaryReader != null)
			{
				binaryReader.Dispose();
				binaryReader = null;
			}
			// The table is read with the same counting helpers, so the word counter restarts here.
			readPosition = 0;
			// Like the .shp name, the name must contain the separator text, or Substring throws.
			string dbfFileName = fileName.Substring(0, fileName.LastIndexOf("DBF_SUFFIX_SEPARATOR")) + "DBF_SUFFIX";
			binaryReader = new BinaryReader(File.Open(dbfFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
			// Skips the first four bytes of the 32-byte table header; the record count that
			// follows is read little-endian.
			binaryReader.ReadByte();
			binaryReader.ReadByte();
			binaryReader.ReadByte();
			binaryReader.ReadByte();
			int recordCount = ReadInt32();
			// The two 16-bit values after the count are skipped; the record layout is rebuilt from
			// the field descriptors instead.
			binaryReader.ReadInt16();
			binaryReader.ReadInt16();
			// Skips header bytes 12 to 31, leaving the reader at the first 32-byte field
			// descriptor.
			for (int reserved = 12; reserved <= 27; reserved++)
			{
				binaryReader.ReadByte();
			}
			binaryReader.ReadByte();
			binaryReader.ReadByte();
			binaryReader.ReadInt16();
			byte nextByte = 0;
			// Field names and types are decoded with the system default encoding, independent of
			// the encoding chosen for values.
			Encoding fieldNameEncoding = Encoding.Default;
			List<DbfField> fields = new List<DbfField>();
			// Each pass reads one 32-byte descriptor: 11 name bytes, 1 type byte, bytes 12 to 15,
			// the length byte at 16, and the rest up to byte 31. The do-while reads at least one
			// descriptor and stops when the next byte is 13, which ends the descriptor list.
			do
			{
				byte[] bytes = binaryReader.ReadBytes(11);
				int nameLength = bytes.Length;
				// Trailing zero bytes are cut from the name. Example: the bytes of "NAME" followed
				// by seven zeros give nameLength 4.
				for (; 0 < nameLength && bytes[nameLength - 1] == 0; nameLength--)
				{
				}
				string fieldName = fieldNameEncoding.GetString(bytes, 0, nameLength);
				bytes = binaryReader.ReadBytes(1);
				string fieldType = fieldNameEncoding.GetString(bytes);
				for (int address = 12; address <= 15; address++)
				{
					binaryReader.ReadByte();
				}
				int fieldLength = binaryReader.ReadByte();
				binaryReader.ReadByte();
				binaryReader.ReadInt16();
				binaryReader.ReadByte();
				binaryReader.ReadInt16();
				binaryReader.ReadByte();
				for (int reserved = 24; reserved <= 30; reserved++)
				{
					binaryReader.ReadByte();
				}
				binaryReader.ReadByte();
				// PeekChar does not advance the stream, so a 13 is consumed by the ReadByte after
				// the loop, and any other byte starts the next descriptor.
				nextByte = (byte)binaryReader.PeekChar();
				DbfField field = new DbfField();
				field.name = fieldName;
				field.length = fieldLength;
				field.type = fieldType;
				fields.Add(field);
			} while (nextByte != 13);
			binaryReader.ReadByte();
			// Each record is one flag byte followed by the field values at their descriptor
			// lengths; values stay raw bytes and are decoded later with the chosen encoding.
			List<ShapeFileFilterDbf> records = new List<ShapeFileFilterDbf>(recordCount);
			for (int recordC = 0; recordC < recordCount; recordC++)
			{
				// A flag byte of 42 marks a deleted row; its values are still read so that the
				// stream stays aligned with the next record.
				bool deleted = binaryReader.ReadByte() == 42;
				ShapeFileFilterDbf record = new ShapeFileFilterDbf();
				for (int fieldC = 0; fieldC < fields.Count; fieldC++)
				{
					DbfField field = fields[fieldC];
					byte[] value = binaryReader.ReadBytes(field.length);
					if (!deleted)
					{
						// Each live row lists field names, types and values in descriptor order,
						// so values[i] belongs to fieldNames[i].
						record.name = string.Empty;
						record.fieldNames.Add(field.name);
						record.fieldTypes.Add(field.type);
						record.values.Add(value);
					}
				}
				if (!deleted)
				{
					records.Add(record);
				}
				else
				{
					// The shapes were read before the table. The shape of a deleted row is
					// dropped too, so the shapes stay paired with the live rows by position.
					// Lists of the other shape types are refilled before they are used again.
					if (records.Count < shapeMasterPolygonList.Count)
					{
						// records.Count is the position the deleted row's shape holds once the
						// shapes of earlier deleted rows are gone. Example: for rows live,
						// deleted, live, shape 1 is removed and the third shape moves to index 1.
						shapeMasterPolygonList.RemoveAt(records.Count);
					}
					if (records.Count < shapeMasterPolyLineList.Count)
					{
						shapeMasterPolyLineList.RemoveAt(records.Count);
					}
					if (shapePoints != null && records.Count < shapePoints.Length)
					{
						// The point array is copied to a list, one element is removed, and the
						// list is turned back into an array.
						List<ShapeRecordPoint> points = new List<ShapeRecordPoint>(shapePoints);
						points.RemoveAt(records.Count);
						shapePoints = points.ToArray();
					}
				}
			}
			binaryReader.Dispose();
			binaryReader = null;
			// A table with no live rows yields null rather than an empty list, and the callers
			// skip such a layer.
			if (records.Count < 1)
			{
				return null;
			}
			return records;
		}

		/// <summary>
		/// Test whether a point is inside a polygon or near one of its vertices.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="polygon"></param>
		/// <returns></returns>
		public static bool IsPointInPolygon(PointDouble2D point, PointDouble2D[] polygon)
		{
			// Combines even-odd ray casting with a vertex proximity test. The polygon needs at
			// least one vertex, because the nearest vertex is read at index 0 after the loop.
			int count = polygon.Length;
			double pointY = point.Y;
			double pointX = point.X;
			bool inside = false;
			// previous starts at the last vertex, so the first edge tested is the closing edge
			// from the last vertex to the first.
			int previous = count - 1;
			double minDistance = double.MaxValue;
			PointFloat pointFloat = new PointFloat((float)point.X, (float)point.Y);
			int nearestIndex = 0;
			PointFloat nearestPoint;
			int current = 0;
			while (current < count)
			{
				// An edge counts when it straddles the point's Y and its crossing with that
				// horizontal line lies right of the point. Example: square
				// (0,0),(10,0),(10,10),(0,10) and point (5,5): only edge (10,0)-(10,10) crosses
				// right of x = 5, at x = 10, so inside ends true. The straddle test also keeps
				// horizontal edges out of the division.
				if ((polygon[current].Y > pointY) != (polygon[previous].Y > pointY) && pointX < (polygon[previous].X - polygon[current].X) * (pointY - polygon[current].Y) / (polygon[previous].Y - polygon[current].Y) + polygon[current].X)
				{
					inside = !inside;
				}
				// Squared distances are enough to find the nearest vertex; the point is rounded to
				// float first, so it matches the PointFloat used for the final distance.
				double deltaX = pointFloat.X - polygon[current].X;
				double deltaY = pointFloat.Y - polygon[current].Y;
				double distance = deltaX * deltaX + deltaY * deltaY;
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestIndex = current;
				}
				previous = current++;
			}
			// Only the nearest vertex is measured with ChartTools.CalculateMapDistance; a result
			// below 2 counts as inside even when ray casting said outside.
			nearestPoint = new PointFloat((float)polygon[nearestIndex].X, (float)polygon[nearestIndex].Y);
			minDistance = ChartTools.CalculateMapDistance(pointFloat, nearestPoint);
			if (minDistance < 2d)
			{
				inside = true;
			}
			return inside;
		}

		#endregion

		#region internal functions

		/// <summary>
		/// Read predefined file data.
		/// </summary>
		/// <param name="shapeFile"></param>
		/// <returns></returns>
		internal bool ReadPredefinedData(ShapeFile shapeFile)
		{
			// Follows the same flow as ReadData, but the settings come from the ShapeFile
			// description: no encoding dialog, no XML log and no center-mapping shift.
			this.polygonRecords = null;
			this.shapePoints = null;
			this.polyLineRecords = null;

			primaryLayerCenterMapping = null;
			filterNumber = shapeFile.filterNumber;
			xmlWriter = null;

			int length = shapeFile.layers.Count;
			if (length == 0)
			{
				return false;
			}
			// layerCount equals length here, so the name and type arrays are always built once the
			// empty check has passed.
			int layerCount = shapeFile.layers.Count;
			if (0 < layerCount)
			{
				layerNames = new string[layerCount];
				layerTypes = new MapLayer.LayerType[layerCount];
				for (int layerC = 0; layerC < layerCount; layerC++)
				{
					layerNames[layerC] = shapeFile.layers[layerC].name;
					layerTypes[layerC] = shapeFile.layers[layerC].layerTypeMap;
				}
			}

			// nameColumns and codeColumns start at zero, so the polyline and polygon readers below
			// treat column 0 as the name column, and the polyline reader also treats it as the
			// code column.
			polygonRecords = new ShapeRecordPolygon[length][];
			pointRecords = new ShapeRecordPoint[length][];
			polyLineRecords = new ShapeRecordPolyLine[length][];
			nameColumns = new int[length];
			codeColumns = new int[length];

			// Every layer reopens the same shapeFile.shp with its own encoding and filter
			// settings; the reverse order matters for filtering as in ReadData.
			for (int iterateOverAllFiles = length - 1; 0 <= iterateOverAllFiles; iterateOverAllFiles--)
			{
				bool success = false;
				binaryReader = new BinaryReader(File.Open(shapeFile.shp, FileMode.Open, FileAccess.Read, FileShare.Read));
				// The header must be read before ReadDbf, which needs the shape lists filled so it
				// can drop the shapes of deleted rows.
				int fileTypeShx = ReadHeader(true, iterateOverAllFiles);
				encoding = shapeFile.layers[iterateOverAllFiles].encoding;
				// Stays -1, since no field is chosen interactively here.
				int getFieldName = -1;
				List<ShapeFileFilterDbf> shapeRecordDatas = ReadDbf(shapeFile.shp);
				if (shapeRecordDatas == null)
				{
					// A table with no live rows skips this layer without failing the read.
					if (binaryReader != null)
					{
						binaryReader.Dispose();
						binaryReader = null;
					}
				}
				else
				{
					int recordCount = shapeRecordDatas.Count;
					// Every row is selected, so only shapes without parts and the filter layer can
					// drop records.
					List<int> allRows = new List<int>(recordCount);
					for (int rowC = 0; rowC < recordCount; rowC++)
					{
						allRows.Add(rowC);
					}
					switch (fileTypeShx)
					{
						// The point case goes through the dialog overload, so it still asks the
						// user for the fields.
						case 1:
							success = this.ReadDataFilterPoint(shapeRecordDatas, shapeFile.shp, iterateOverAllFiles, getFieldName);
							break;
						case 3:
							ShapeFilePolyLineFilter polyLineFilter = shapeFile.layers[iterateOverAllFiles].filter as ShapeFilePolyLineFilter;
							// valueField is passed by ref into the stored filter, so the call
							// rewrites it there to the value's position within the exported
							// fields.
							success = this.ReadDataFilterPolyLine(shapeRecordDatas, iterateOverAllFiles, polyLineFilter.nameFieldIndex, polyLineFilter.fieldIndices, allRows, ref polyLineFilter.valueField, polyLineFilter.fileEncoding);
							break;
						case 5:
							ShapeFilePolygonFilter polygonFilter = shapeFile.layers[iterateOverAllFiles].filter as ShapeFilePolygonFilter;
							success = this.ReadDataFilterPolygon(shapeRecordDatas, iterateOverAllFiles, polygonFilter.nameFieldIndex, polygonFilter.fieldIndices, allRows, polygonFilter.fileEncoding);
							break;
						case 0:
							break;
					}
					if (binaryReader != null)
					{
						binaryReader.Dispose();
						binaryReader = null;
					}
					if (!success)
					{
						return false;
					}
				}
			}

			GetExtent();

			return true;
		}

		/// <summary>
		/// Test whether a point lies in one of the filter polygons.
		/// </summary>
		internal static bool IsPointInFilter(ShapeRecordPolygon[] filterRecords, PointDouble2D point)
		{
			// A point passes when it lies in any part of any filter polygon; the inclusive extent
			// check skips the ray test for polygons whose box does not contain the point.
			for (int count = filterRecords.Length, recordC = 0; recordC < count; recordC++)
			{
				ShapeMasterPolygon filterPolygon = filterRecords[recordC].shape;
				if (IsInExtent(filterPolygon.extent, point))
				{
					for (int partC = 0; partC < filterPolygon.numParts; partC++)
					{
						if (IsPointInPolygon(point, filterPolygon.parts[partC]))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

		#region private functions

		/// <summary>
		/// Widens the four bound fields over every record of every layer, using each shape's box
		/// [xmin, ymin, xmax, ymax] for polygons and polylines and the point itself for points.
		/// Null layer slots are skipped; with no records, the fields keep their start values.
		/// </summary>
		private void GetExtent()
		{
			if (polygonRecords != null && polygonRecords.Length != 0)
			{
				for (int layerC = 0; layerC < polygonRecords.Length; layerC++)
				{
					if (polygonRecords[layerC] != null)
					{
						for (int recordC = 0; recordC < polygonRecords[layerC].Length; recordC++)
						{
							ShapeRecordPolygon record = polygonRecords[layerC][recordC];
							if (record.shape.extent[0] < longitudeMin)
							{
								longitudeMin = (float)record.shape.extent[0];
							}
							if (record.shape.extent[1] < latitudeMin)
							{
								latitudeMin = (float)record.shape.extent[1];
							}
							if (longitudeMax < record.shape.extent[2])
							{
								longitudeMax = (float)record.shape.extent[2];
							}
							if (latitudeMax < record.shape.extent[3])
							{
								latitudeMax = (float)record.shape.extent[3];
							}
						}
					}
				}
			}
			if (polyLineRecords != null && polyLineRecords.Length != 0)
			{
				for (int layerC = 0; layerC < polyLineRecords.Length; layerC++)
				{
					if (polyLineRecords[layerC] != null)
					{
						for (int recordC = 0; recordC < polyLineRecords[layerC].Length; recordC++)
						{
							ShapeRecordPolyLine record = polyLineRecords[layerC][recordC];
							if (record.shape.extent[0] < longitudeMin)
							{
								longitudeMin = (float)record.shape.extent[0];
							}
							if (record.shape.extent[1] < latitudeMin)
							{
								latitudeMin = (float)record.shape.extent[1];
							}
							if (longitudeMax < record.shape.extent[2])
							{
								longitudeMax = (float)record.shape.extent[2];
							}
							if (latitudeMax < record.shape.extent[3])
							{
								latitudeMax = (float)record.shape.extent[3];
							}
						}
					}
				}
			}
			if (pointRecords != null && pointRecords.Length != 0)
			{
				for (int layerC = 0; layerC < pointRecords.Length; layerC++)
				{
					if (pointRecords[layerC] != null)
					{
						for (int recordC = 0; recordC < pointRecords[layerC].Length; recordC++)
						{
							ShapeRecordPoint record = pointRecords[layerC][recordC];
							if (record.point.X < longitudeMin)
							{
								longitudeMin = (float)record.point.X;
							}
							if (record.point.Y < latitudeMin)
							{
								latitudeMin = (float)record.point.Y;
							}
							if (longitudeMax < record.point.X)
							{
								longitudeMax = (float)record.point.X;
							}
							if (latitudeMax < record.point.Y)
							{
								latitudeMax = (float)record.point.Y;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dialog-driven polygon read. The user picks the rows, the exported fields and the name
		/// field; cancelling or choosing no name field fails the layer. Otherwise the choices are
		/// logged and the overload below builds the records, and this method returns true whatever
		/// that overload returns.
		/// </summary>
		private bool ReadDataFilterPolygon(List<ShapeFileFilterDbf> sourceFields, string fileName, int fileNumber, int fieldNumber)
		{
			VisibleMapLayer visibleMapLayer = new VisibleMapLayer(layerTypes[fileNumber], fileName, layerNames[fileNumber], fieldNumber);
			visibleMapLayer.Text = "Layer: " + layerNames[fileNumber];
			visibleMapLayer.SetData(sourceFields);
			if (visibleMapLayer.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			int nameFieldIndex = visibleMapLayer.GetNameFieldIndex();
			if (nameFieldIndex == -1)
			{
				return false;
			}

			List<int> exportFieldIndices = visibleMapLayer.GetNameIndices();
			List<int> selectedRows = visibleMapLayer.GetSelectedRows();
			nameColumns[fileNumber] = visibleMapLayer.GetNameColumn();
			int fileEncoding = visibleMapLayer.GetFileEncoding();
			int filterField = visibleMapLayer.GetFilterNumber();
			int heightField = visibleMapLayer.GetHeightField();

			// The Filtering element holds the dialog settings plus one EntryN element per exported
			// field index, with N counting from 0.
			if (xmlWriter != null)
			{
				xmlWriter.WriteStartElement("Filtering");
				xmlWriter.WriteElementString("FileEncoding", nameFieldIndex.ToString());
				xmlWriter.WriteElementString("NameColumn", nameColumns[fileNumber].ToString());
				xmlWriter.WriteElementString("CodeColumn", fileEncoding.ToString());
				xmlWriter.WriteElementString("FilterNumber", filterField.ToString());
				xmlWriter.WriteElementString("BuildingHeight", heightField.ToString());
				xmlWriter.WriteStartElement("ChkBoxItems");
				int writeChkBoxItems = exportFieldIndices.Count;
				for (int iterateOverExportFieldIndices = 0; iterateOverExportFieldIndices < writeChkBoxItems; iterateOverExportFieldIndices++)
				{
					string name = "Entry" + iterateOverExportFieldIndices.ToString();
					string value = exportFieldIndices[iterateOverExportFieldIndices].ToString();
					xmlWriter.WriteElementString(name, value);
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			// exportFieldIndices is passed on and may be extended in place by the overload.
			this.ReadDataFilterPolygon(sourceFields, fileNumber, nameFieldIndex, exportFieldIndices, selectedRows, fileEncoding);

			return true;
		}

		/// <summary>
		/// Builds the polygon records of one layer from the selected attribute rows, pairing row i
		/// with shapeMasterPolygonList[i]. Unlike the point and polyline readers, this one leaves
		/// nameColumns holding the source column index.
		/// </summary>
		private bool ReadDataFilterPolygon(List<ShapeFileFilterDbf> sourceFields, int fileNumber, int nameFieldIndex, List<int> exportFieldIndices, List<int> selectedRows, int fileEncoding)
		{
			List<string> newFieldNames = new List<string>(exportFieldIndices.Count);
			// The name column is appended to the exported fields when it is missing, which changes
			// the caller's list in place.
			if (0 <= nameColumns[fileNumber] && !exportFieldIndices.Contains(nameColumns[fileNumber]))
			{
				exportFieldIndices.Add(nameColumns[fileNumber]);
			}
			for (int fieldC = 0; fieldC < exportFieldIndices.Count; fieldC++)
			{
				// Export names are taken from the first row, and indices past its field count are
				// skipped; every live row carries the same field list, so row 0 stands for all.
				if (exportFieldIndices[fieldC] < sourceFields[0].fieldNames.Count)
				{
					newFieldNames.Add(sourceFields[0].fieldNames[exportFieldIndices[fieldC]]);
				}
			}
			List<ShapeRecordPolygon> recordDatasPolygon = new List<ShapeRecordPolygon>();
			for (int rowC = 0; rowC < selectedRows.Count; rowC++)
			{
				int readRow = selectedRows[rowC];
				// Rows past the end of the shape list, and rows whose shape has no parts (such as
				// null shapes kept for alignment), yield no record.
				if (shapeMasterPolygonList.Count <= readRow || shapeMasterPolygonList[readRow].numParts < 1)
				{
					continue;
				}
				List<byte[]> selectedRowFields = new List<byte[]>();
				for (int getFieldIndexC = 0; getFieldIndexC < exportFieldIndices.Count; getFieldIndexC++)
				{
					if (exportFieldIndices[getFieldIndexC] < sourceFields[readRow].values.Count)
					{
						selectedRowFields.Add(sourceFields[readRow].values[exportFieldIndices[getFieldIndexC]]);
					}
				}
				// The record name is the raw value of nameFieldIndex in the source row, decoded
				// with the current encoding and trimmed of surrounding whitespace.
				string nameFieldValue = encoding.GetString(sourceFields[readRow].values[nameFieldIndex]).Trim();
				ShapeRecordPolygon recordDataPolygonEntry = new ShapeRecordPolygon();
				recordDataPolygonEntry.name = nameFieldValue;
				recordDataPolygonEntry.fieldNames = newFieldNames;
				recordDataPolygonEntry.fileEncoding = fileEncoding;
				recordDataPolygonEntry.shape = shapeMasterPolygonList[readRow];
				recordDataPolygonEntry.values = selectedRowFields;
				// When a filter layer is set and already read, a polygon is kept if any of its
				// vertices lies in a filter polygon; filterNumber -1 keeps them all.
				if (0 <= filterNumber && polygonRecords[filterNumber] != null)
				{
					if (IsPolygonInFilter(polygonRecords[filterNumber], recordDataPolygonEntry.shape))
					{
						recordDatasPolygon.Add(recordDataPolygonEntry);
					}
				}
				else
				{
					recordDatasPolygon.Add(recordDataPolygonEntry);
				}
			}
			// An empty result is stored as null, and the layer then counts as failed.
			this.polygonRecords[fileNumber] = (0 < recordDatasPolygon.Count) ? recordDatasPolygon.ToArray() : null;
			return this.polygonRecords[fileNumber] != null;
		}

		/// <summary>
		/// Point variant of the dialog read; after the dialog is accepted with a name field, it
		/// returns true even when no points remain.
		/// </summary>
		private bool ReadDataFilterPoint(List<ShapeFileFilterDbf> sourceFields, string fileName, int fileNumber, int fieldNumber)
		{
			VisibleMapLayer visibleMapLayer = new VisibleMapLayer(layerTypes[fileNumber], fileName, layerNames[fileNumber], fieldNumber);
			visibleMapLayer.Text = "Layer: " + layerNames[fileNumber];
			visibleMapLayer.SetData(sourceFields);
			if (visibleMapLayer.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			int nameFieldIndex = visibleMapLayer.GetNameFieldIndex();
			if (nameFieldIndex == -1)
			{
				return false;
			}

			List<int> exportFieldIndices = visibleMapLayer.GetNameIndices();
			List<int> selectedRows = visibleMapLayer.GetSelectedRows();
			nameColumns[fileNumber] = visibleMapLayer.GetNameColumn();
			codeColumns[fileNumber] = visibleMapLayer.GetCodeColumn();
			int fileEncoding = visibleMapLayer.GetFileEncoding();
			int fieldsToWrite = 0;

			if (xmlWriter != null)
			{
				xmlWriter.WriteStartElement("Filtering");
				xmlWriter.WriteElementString("CodeFieldIndex", fileEncoding.ToString());
				xmlWriter.WriteElementString("CodeColumn", nameFieldIndex.ToString());
				xmlWriter.WriteStartElement("ChkBoxItems");
				fieldsToWrite = exportFieldIndices.Count;
				for (int iterateOverExportFieldIndices = 0; iterateOverExportFieldIndices < fieldsToWrite; iterateOverExportFieldIndices++)
				{
					xmlWriter.WriteElementString("Entry" + iterateOverExportFieldIndices.ToString(), exportFieldIndices[iterateOverExportFieldIndices].ToString());
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			// The name and code columns become indexes into the exported values, and missing ones
			// are appended. Example: exports [2, 5] with name column 7 become [2, 5, 7] and
			// nameColumns becomes 2; with name column 5 it becomes 1.
			if (0 <= nameColumns[fileNumber] && !exportFieldIndices.Contains(nameColumns[fileNumber]))
			{
				exportFieldIndices.Add(nameColumns[fileNumber]);
				nameColumns[fileNumber] = exportFieldIndices.Count - 1;
			}
			else if (0 <= nameColumns[fileNumber])
			{
				nameColumns[fileNumber] = exportFieldIndices.IndexOf(nameColumns[fileNumber]);
			}
			if (0 <= codeColumns[fileNumber] && !exportFieldIndices.Contains(codeColumns[fileNumber]))
			{
				exportFieldIndices.Add(codeColumns[fileNumber]);
				codeColumns[fileNumber] = exportFieldIndices.Count - 1;
			}
			else if (0 <= codeColumns[fileNumber])
			{
				codeColumns[fileNumber] = exportFieldIndices.IndexOf(codeColumns[fileNumber]);
			}
			fieldsToWrite = exportFieldIndices.Count;
			List<string> newFieldNames = new List<string>(fieldsToWrite);
			for (int fieldC = 0; fieldC < fieldsToWrite; fieldC++)
			{
				newFieldNames.Add(sourceFields[0].fieldNames[exportFieldIndices[fieldC]]);
			}
			// Rows and point shapes are paired by position, up to the shorter of the two counts;
			// shapePoints is set only when the file held at least one point record.
			fieldsToWrite = sourceFields.Count;
			if (shapePoints.Length < fieldsToWrite)
			{
				fieldsToWrite = shapePoints.Length;
			}
			List<ShapeRecordPoint> properPointList = new List<ShapeRecordPoint>(fieldsToWrite);
			for (int fieldC = 0; fieldC < fieldsToWrite; fieldC++)
			{
				// The shape objects themselves receive the row's names and values, so the
				// shapePoints entries are changed in place.
				ShapeFileFilterDbf sourceField = sourceFields[fieldC];
				ShapeRecordPoint destinationField = shapePoints[fieldC];
				destinationField.fieldNames = sourceField.fieldNames;
				destinationField.values = sourceField.values;
				properPointList.Add(destinationField);
			}
			List<ShapeRecordPoint> recordDatasPoint = new List<ShapeRecordPoint>();
			foreach (int readRow in selectedRows)
			{
				// Selected rows beyond the paired range are skipped.
				if (properPointList.Count > readRow)
				{
					List<byte[]> selectedRowFields = new List<byte[]>(exportFieldIndices.Count);
					for (int getFieldIndexC = 0; getFieldIndexC < exportFieldIndices.Count; getFieldIndexC++)
					{
						// Values are copied in export order, so the remapped nameColumns and
						// codeColumns index straight into values.
						selectedRowFields.Add(properPointList[readRow].values[exportFieldIndices[getFieldIndexC]]);
					}
					ShapeRecordPoint recordDataPointEntry = new ShapeRecordPoint();
					recordDataPointEntry.fieldNames = newFieldNames;
					recordDataPointEntry.name = encoding.GetString(properPointList[readRow].values[nameFieldIndex]).Trim();
					recordDataPointEntry.fileEncoding = fileEncoding;
					recordDataPointEntry.values = selectedRowFields;
					recordDataPointEntry.point = properPointList[readRow].point;
					// When the filter layer is set and already read, only points inside its
					// polygons are kept.
					if (0 <= filterNumber && polygonRecords[filterNumber] != null)
					{
						if (IsPointInFilter(polygonRecords[filterNumber], recordDataPointEntry.point))
						{
							recordDatasPoint.Add(recordDataPointEntry);
						}
					}
					else
					{
						recordDatasPoint.Add(recordDataPointEntry);
					}
				}
			}
			this.pointRecords[fileNumber] = recordDatasPoint.ToArray();
			return true;
		}

		/// <summary>
		/// Polyline variant of the dialog read; it also asks for a value field, whose index the
		/// overload turns into a position within the exported values.
		/// </summary>
		private bool ReadDataFilterPolyLine(List<ShapeFileFilterDbf> sourceFields, string fileName, int fileNumber, int fieldNumber)
		{
			VisibleMapLayer visibleMapLayer = new VisibleMapLayer(layerTypes[fileNumber], fileName, layerNames[fileNumber], fieldNumber);
			visibleMapLayer.Text = "Layer: " + layerNames[fileNumber];
			visibleMapLayer.SetData(sourceFields);
			if (visibleMapLayer.ShowDialog() != DialogResult.OK)
			{
				return false;
			}

			int nameFieldIndex = visibleMapLayer.GetNameFieldIndex();
			if (nameFieldIndex == -1)
			{
				return false;
			}

			List<int> exportFieldIndices = visibleMapLayer.GetNameIndices();
			List<int> selectedRows = visibleMapLayer.GetSelectedRows();
			nameColumns[fileNumber] = visibleMapLayer.GetNameColumn();
			codeColumns[fileNumber] = visibleMapLayer.GetCodeColumn();
			int valueField = visibleMapLayer.GetValueField();
			int fileEncoding = visibleMapLayer.GetFileEncoding();
			int writeChkBoxItems = 0;

			if (xmlWriter != null)
			{
				xmlWriter.WriteStartElement("Filtering");
				xmlWriter.WriteElementString("FileEncoding", fileEncoding.ToString());
				xmlWriter.WriteElementString("CodeColumn", nameFieldIndex.ToString());
				xmlWriter.WriteElementString("NameColumn", codeColumns[fileNumber].ToString());
				xmlWriter.WriteElementString("FilterNumber", valueField.ToString());
				xmlWriter.WriteStartElement("ChkBoxItems");
				writeChkBoxItems = exportFieldIndices.Count;
				for (int iterateOverExportFieldIndices = 0; iterateOverExportFieldIndices < writeChkBoxItems; iterateOverExportFieldIndices++)
				{
					xmlWriter.WriteElementString("Entry" + iterateOverExportFieldIndices.ToString(), exportFieldIndices[iterateOverExportFieldIndices].ToString());
				}
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndElement();
			}
			// Returns true once the dialog is accepted with a name field, whatever the overload
			// returns.
			this.ReadDataFilterPolyLine(sourceFields, fileNumber, nameFieldIndex, exportFieldIndices, selectedRows, ref valueField, fileEncoding);

			return true;
		}

		/// <summary>
		/// Builds the polyline records by pairing row i with shapeMasterPolyLineList[i]; returns
		/// true only when at least one record is kept.
		/// </summary>
		private bool ReadDataFilterPolyLine(List<ShapeFileFilterDbf> sourceFields, int fileNumber, int nameFieldIndex, List<int> exportFieldIndices, List<int> selectedRows, ref int valueField, int fileEncoding)
		{
			if (0 <= nameColumns[fileNumber] && !exportFieldIndices.Contains(nameColumns[fileNumber]))
			{
				exportFieldIndices.Add(nameColumns[fileNumber]);
				nameColumns[fileNumber] = exportFieldIndices.Count - 1;
			}
			else if (0 <= nameColumns[fileNumber])
			{
				nameColumns[fileNumber] = exportFieldIndices.IndexOf(nameColumns[fileNumber]);
			}
			if (0 <= codeColumns[fileNumber] && !exportFieldIndices.Contains(codeColumns[fileNumber]))
			{
				exportFieldIndices.Add(codeColumns[fileNumber]);
				codeColumns[fileNumber] = exportFieldIndices.Count - 1;
			}
			else if (0 <= codeColumns[fileNumber])
			{
				codeColumns[fileNumber] = exportFieldIndices.IndexOf(codeColumns[fileNumber]);
			}
			// The value field is remapped like the name and code columns, and the caller sees the
			// new index through ref. Example: with exports [1, 3], value field 3 gives valueField
			// 1, and value field 6 is appended and gives 2.
			if (0 <= valueField && !exportFieldIndices.Contains(valueField))
			{
				exportFieldIndices.Add(valueField);
				valueField = exportFieldIndices.Count - 1;
			}
			else if (0 <= valueField)
			{
				valueField = exportFieldIndices.IndexOf(valueField);
			}
			int fieldsToWrite = exportFieldIndices.Count;
			List<string> newFieldNames = new List<string>(fieldsToWrite);
			for (int fieldC = 0; fieldC < fieldsToWrite; fieldC++)
			{
				newFieldNames.Add(sourceFields[0].fieldNames[exportFieldIndices[fieldC]]);
			}
			// Rows and polyline shapes are paired by position, up to the shorter of the two
			// counts.
			fieldsToWrite = sourceFields.Count;
			if (shapeMasterPolyLineList.Count < fieldsToWrite)
			{
				fieldsToWrite = shapeMasterPolyLineList.Count;
			}
			List<ShapeRecordPolyLine> properShapeMasterPolyLineList = new List<ShapeRecordPolyLine>(fieldsToWrite);
			for (int fieldC = 0; fieldC < fieldsToWrite; fieldC++)
			{
				ShapeFileFilterDbf sourceField = sourceFields[fieldC];
				ShapeRecordPolyLine destinationField = new ShapeRecordPolyLine();
				destinationField.fieldNames = sourceField.fieldNames;
				destinationField.values = sourceField.values;
				destinationField.shape = this.shapeMasterPolyLineList[fieldC];
				properShapeMasterPolyLineList.Add(destinationField);
			}
			List<ShapeRecordPolyLine> recordDatasPolyLine = new List<ShapeRecordPolyLine>();
			foreach (int readRow in selectedRows)
			{
				// Rows outside the paired range, or whose shape has no parts, are skipped; null
				// shapes count as having no parts.
				if (properShapeMasterPolyLineList.Count > readRow && 0 < properShapeMasterPolyLineList[readRow].shape.numParts)
				{
					List<byte[]> selectedRowFields = new List<byte[]>(exportFieldIndices.Count);
					for (int getFieldIndexC = 0; getFieldIndexC < exportFieldIndices.Count; getFieldIndexC++)
					{
						selectedRowFields.Add(properShapeMasterPolyLineList[readRow].values[exportFieldIndices[getFieldIndexC]]);
					}
					ShapeRecordPolyLine recordDataPolyLineEntry = new ShapeRecordPolyLine();
					recordDataPolyLineEntry.fieldNames = newFieldNames;
					recordDataPolyLineEntry.name = encoding.GetString(properShapeMasterPolyLineList[readRow].values[nameFieldIndex]).Trim();
					recordDataPolyLineEntry.fileEncoding = fileEncoding;
					recordDataPolyLineEntry.values = selectedRowFields;
					recordDataPolyLineEntry.shape = properShapeMasterPolyLineList[readRow].shape;
					// Without a value field, each polyline gets 1. The text is parsed with the
					// invariant culture and NumberStyles.Float, which allows surrounding spaces,
					// so a padded "  12.5" gives 12.5; text that does not parse gives 0.
					float value = 1f;
					if (0 <= valueField)
					{
						double parsedValue = 0d;
						double.TryParse(encoding.GetString(selectedRowFields[valueField]), NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue);
						value = (float)parsedValue;
					}
					recordDataPolyLineEntry.value = value;
					// A polyline passes the filter when any vertex of a non-null part lies in a
					// filter polygon.
					if (0 <= filterNumber && polygonRecords[filterNumber] != null)
					{
						if (IsPolyLineInFilter(polygonRecords[filterNumber], recordDataPolyLineEntry.shape))
						{
							recordDatasPolyLine.Add(recordDataPolyLineEntry);
						}
					}
					else
					{
						recordDatasPolyLine.Add(recordDataPolyLineEntry);
					}
				}
			}
			this.polyLineRecords[fileNumber] = recordDatasPolyLine.ToArray();
			return 0 < recordDatasPolyLine.Count;
		}

		/// <summary>
		/// Parses the 100-byte .shp header and, when readRecords is true, all records into the list
		/// for the file's shape type. Returns that type, or -1 when no reader is open, and throws
		/// when the file code is not 9994.
		/// </summary>
		private int ReadHeader(bool readRecords, int fileNumber)
		{
			if (binaryReader == null)
			{
				return -1;
			}
			readPosition = 0;

			// The file code and file length are big-endian, while the version and type are
			// little-endian, as the shapefile format lays them out.
			if (ReadInt32BigEndian() != 9994)
			{
				throw new Exception("File code exeption.");
			}

			// Skips five unused header integers.
			for (int unusedC = 0; unusedC < 5; unusedC++)
			{
				ReadInt32BigEndian();
			}

			fileLength = ReadInt32BigEndian();

			fileVersion = ReadInt32();

			int fileType = ReadInt32();

			// A null-shape file returns before the bounding box and reads no records; readRecords
			// false also stops after the type.
			if (fileType == 0)
			{
				return fileType;
			}

			if (!readRecords)
			{
				return fileType;
			}
			// The header's eight-double bounding box is skipped; the extent comes from the records
			// in GetExtent.
			for (int boundingBoxC = 0; boundingBoxC < 8; boundingBoxC++)
			{
				ReadDouble();
			}

			switch (fileType)
			{
				case 1:
					ReadRecordsPoint(fileNumber);
					break;
				case 3:
					ReadRecordsPolyLine(fileNumber);
					break;
				case 5:
					ReadRecordsPolygon(fileNumber);
					break;
				case 0:
					break;
			}
			return fileType;
		}

		/// <summary>
		/// Reads polyline records until readPosition reaches the file length. A null result or any
		/// exception, such as reading past the end of the stream, ends the loop quietly and keeps
		/// the shapes read so far.
		/// </summary>
		private void ReadRecordsPolyLine(int fileNumber)
		{
			this.shapeMasterPolyLineList = new List<ShapeMasterPolyLine>();
			while (readPosition < fileLength)
			{
				try
				{
					ShapeMasterPolyLine shapeMasterPolyLine = ReadRecordPolyLine(fileNumber);
					if (shapeMasterPolyLine != null)
					{
						// After a successful read numParts is never negative, and null shapes have
						// 0, so every returned shape is kept and positions stay aligned with the
						// attribute rows.
						if (0 <= shapeMasterPolyLine.numParts)
						{
							this.shapeMasterPolyLineList.Add(shapeMasterPolyLine);
						}
					}
					else
					{
						break;
					}
				}
				catch (Exception)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Reads one polyline record. Returns a shape without parts for a null shape, and null for
		/// another type or for counts that do not fit the record. Part start indices become
		/// per-part point counts, consecutive duplicate points are dropped, and any words left in
		/// the record are skipped.
		/// </summary>
		private ShapeMasterPolyLine ReadRecordPolyLine(int fileNumber)
		{
			ShapeMasterPolyLine shapeMasterPolyLine = new ShapeMasterPolyLine();
			shapeMasterPolyLine.recordHeader = ReadRecordHeader();
			// Marks the content start in words; the end of the method uses it to skip the rest of
			// the record.
			int recordStart = readPosition;
			int fileType = ReadInt32();
			if (fileType == 0)
			{
				return shapeMasterPolyLine;
			}
			if (fileType != 3)
			{
				return null;
			}
			shapeMasterPolyLine.extent = new double[4];
			for (int header = 0; header < 4; header++)
			{
				shapeMasterPolyLine.extent[header] = ReadDouble();
			}
			// Counts that are negative or too large for the record's content length are rejected
			// before any array is allocated.
			int numPathesInCurrentPolyLine = ReadInt32();
			int allNumPointsInCurrentPolyLine = ReadInt32();
			if (!AreCountsInRecord(shapeMasterPolyLine.recordHeader.contentLength, numPathesInCurrentPolyLine, allNumPointsInCurrentPolyLine))
			{
				return null;
			}
			shapeMasterPolyLine.numParts = numPathesInCurrentPolyLine;
			shapeMasterPolyLine.parts = new PointDouble2D[numPathesInCurrentPolyLine][];
			int[] smNumPointsInPath = new int[numPathesInCurrentPolyLine];
			// These values are the start index of each part within the record's point list.
			for (int path = 0; path < numPathesInCurrentPolyLine; path++)
			{
				smNumPointsInPath[path] = ReadInt32();
			}
			int allNumPointsForAllPathsRead = 0;
			for (int iterateOverAllPathes = 0; iterateOverAllPathes < numPathesInCurrentPolyLine; iterateOverAllPathes++)
			{
				int numPointsInCurrentPath = 0;
				// Example: starts [0, 4] with 10 points give 4 points to the first part and 10 - 4
				// = 6 to the last.
				if (iterateOverAllPathes == numPathesInCurrentPolyLine - 1)
				{
					numPointsInCurrentPath = allNumPointsInCurrentPolyLine - allNumPointsForAllPathsRead;
				}
				else
				{
					numPointsInCurrentPath = smNumPointsInPath[iterateOverAllPathes + 1] - smNumPointsInPath[iterateOverAllPathes];
				}
				// A part claiming more points than remain makes the whole record invalid.
				if (numPointsInCurrentPath > allNumPointsInCurrentPolyLine - allNumPointsForAllPathsRead)
				{
					return null;
				}
				if (numPointsInCurrentPath > 0)
				{
					double longitude = ReadDouble();
					double latitude = ReadDouble();
					PointDouble2D[] recordPolyLineLonLatPoints;
					int iteratePointsForPath;
					// When the layer's center mapping is non-zero, each point is shifted by
					// ChartTools.LongitudeToMeters of the mapping X at that point's latitude and
					// by LatitudeToMeters of the mapping Y.
					if (primaryLayerCenterMapping != null)
					{
						if (primaryLayerCenterMapping[fileNumber].X != 0d || primaryLayerCenterMapping[fileNumber].Y != 0d)
						{
							double deltaLonToMeters = ChartTools.LongitudeToMeters(primaryLayerCenterMapping[fileNumber].X, latitude);
							double deltaLatToMeters = ChartTools.LatitudeToMeters(primaryLayerCenterMapping[fileNumber].Y);
							longitude += deltaLonToMeters;
							latitude += deltaLatToMeters;
						}
					}
					recordPolyLineLonLatPoints = new PointDouble2D[numPointsInCurrentPath];
					iteratePointsForPath = 0;
					recordPolyLineLonLatPoints[iteratePointsForPath] = new PointDouble2D(longitude, latitude);
					for (int point = 1; point < numPointsInCurrentPath; point++)
					{
						longitude = ReadDouble();
						latitude = ReadDouble();
						if (primaryLayerCenterMapping != null)
						{
							if (primaryLayerCenterMapping[fileNumber].X != 0d || primaryLayerCenterMapping[fileNumber].Y != 0d)
							{
								double deltaLonToMeters = ChartTools.LongitudeToMeters(primaryLayerCenterMapping[fileNumber].X, latitude);
								double deltaLatToMeters = ChartTools.LatitudeToMeters(primaryLayerCenterMapping[fileNumber].Y);
								longitude += deltaLonToMeters;
								latitude += deltaLatToMeters;
							}
						}
						// A point equal to the last kept point is dropped; iteratePointsForPath is
						// the index of the last kept point.
						if (longitude != recordPolyLineLonLatPoints[iteratePointsForPath].X || latitude != recordPolyLineLonLatPoints[iteratePointsForPath].Y)
						{
							recordPolyLineLonLatPoints[iteratePointsForPath = iteratePointsForPath + 1] = new PointDouble2D(longitude, latitude);
						}
					}
					allNumPointsForAllPathsRead += numPointsInCurrentPath;
					// A path with fewer than two distinct points is stored as a null part; other
					// paths are trimmed to their kept points.
					if (iteratePointsForPath < 1)
					{
						shapeMasterPolyLine.parts[iterateOverAllPathes] = null;
					}
					else
					{
						if (recordPolyLineLonLatPoints.Length != iteratePointsForPath + 1)
						{
							Array.Resize<PointDouble2D>(ref recordPolyLineLonLatPoints, iteratePointsForPath + 1);
						}
						shapeMasterPolyLine.parts[iterateOverAllPathes] = recordPolyLineLonLatPoints;
					}
				}
			}
			// Skips whatever remains of the record content in 4-byte steps, so that the next
			// record header is read from the right place.
			while (readPosition < recordStart + shapeMasterPolyLine.recordHeader.contentLength)
			{
				ReadInt32();
			}
			return shapeMasterPolyLine;
		}

		/// <summary>
		/// Reads point records into shapePoints in file order. Null-shape records add no point, a
		/// record of any other type ends the read, and coordinates are narrowed to float.
		/// </summary>
		private void ReadRecordsPoint(int fileNumber)
		{
			shapePoints = null;
			List<ShapeRecordPoint> recordsPoint = new List<ShapeRecordPoint>(1000);
			while (readPosition < fileLength)
			{
				ReadRecordHeader();
				int fileType = ReadInt32();
				if (fileType != 1 && fileType != 0)
				{
					return;
				}
				if (fileType == 0)
				{
					continue;
				}
				float longitude = (float)ReadDouble();
				float latitude = (float)ReadDouble();
				if (primaryLayerCenterMapping != null)
				{
					if (primaryLayerCenterMapping[fileNumber].X != 0d || primaryLayerCenterMapping[fileNumber].Y != 0d)
					{
						longitude += (float)ChartTools.LongitudeToMeters(primaryLayerCenterMapping[fileNumber].X, latitude);
						latitude += (float)ChartTools.LatitudeToMeters(primaryLayerCenterMapping[fileNumber].Y);
					}
				}
				recordsPoint.Add(new ShapeRecordPoint(longitude, latitude));
			}
			// shapePoints stays null when the file held no point records.
			if (0 < recordsPoint.Count)
			{
				shapePoints = recordsPoint.ToArray();
			}
		}

		/// <summary>
		/// Reads polygon records until the file length is reached or a record returns null. Shapes
		/// with and without parts both go into the list, so index i stays paired with attribute row
		/// i. There is no catch here, unlike the polyline loop, so read errors reach the caller.
		/// </summary>
		private void ReadRecordsPolygon(int fileNumber)
		{
			shapeMasterPolygonList.Clear();
			while (readPosition < fileLength)
			{
				ShapeMasterPolygon shapeMasterPolygon = ReadRecordPolygon(fileNumber);
				if (shapeMasterPolygon == null)
				{
					break;
				}
				if (0 < shapeMasterPolygon.numParts)
				{
					this.shapeMasterPolygonList.Add(shapeMasterPolygon);
				}
				else
				{
					this.shapeMasterPolygonList.Add(shapeMasterPolygon);
				}
			}
		}

		/// <summary>
		/// Parses type 5 like ReadRecordPolyLine, with these differences: extent is allocated even
		/// for a null shape, a part keeps one point when all its points are equal, and the reader
		/// is not moved to the record's declared end.
		/// </summary>
		private ShapeMasterPolygon ReadRecordPolygon(int fileNumber)
		{
			ShapeMasterPolygon shapeMasterPolygon = new ShapeMasterPolygon();
			shapeMasterPolygon.recordHeader = ReadRecordHeader();
			shapeMasterPolygon.extent = new double[4];
			int fileType = ReadInt32();
			if (fileType == 0)
			{
				return shapeMasterPolygon;
			}
			if (fileType != 5)
			{
				return null;
			}
			for (int header = 0; header < 4; header++)
			{
				shapeMasterPolygon.extent[header] = ReadDouble();
			}
			shapeMasterPolygon.numParts = ReadInt32();
			int nPoints = ReadInt32();
			if (!AreCountsInRecord(shapeMasterPolygon.recordHeader.contentLength, shapeMasterPolygon.numParts, nPoints))
			{
				return null;
			}
			shapeMasterPolygon.parts = new PointDouble2D[shapeMasterPolygon.numParts][];
			int[] numPointsInPart = new int[shapeMasterPolygon.numParts];
			for (int header = 0; header < shapeMasterPolygon.numParts; header++)
			{
				numPointsInPart[header] = ReadInt32();
			}
			int allPointsRead = 0;
			for (int partC = 0; partC < shapeMasterPolygon.numParts; partC++)
			{
				int pointsInPart = 0;
				if (partC == shapeMasterPolygon.numParts - 1)
				{
					pointsInPart = nPoints - allPointsRead;
				}
				else
				{
					pointsInPart = numPointsInPart[partC + 1] - numPointsInPart[partC];
				}
				if (pointsInPart > nPoints - allPointsRead)
				{
					return null;
				}
				if (pointsInPart > 0)
				{
					PointDouble2D lonLatPoint = new PointDouble2D();
					lonLatPoint.X = ReadDouble();
					lonLatPoint.Y = ReadDouble();
					PointDouble2D[] recordPolygonLonLatPoints;
					int iteratePointsForPart;
					if (primaryLayerCenterMapping != null)
					{
						if (primaryLayerCenterMapping[fileNumber].X != 0d || primaryLayerCenterMapping[fileNumber].Y != 0d)
						{
							double deltaLonToMeters = ChartTools.LongitudeToMeters(primaryLayerCenterMapping[fileNumber].X, lonLatPoint.Y);
							double deltaLatToMeters = ChartTools.LatitudeToMeters(primaryLayerCenterMapping[fileNumber].Y);
							lonLatPoint = new PointDouble2D(lonLatPoint.X + deltaLonToMeters, lonLatPoint.Y + deltaLatToMeters);
						}
					}
					recordPolygonLonLatPoints = new PointDouble2D[pointsInPart];
					iteratePointsForPart = 0;
					recordPolygonLonLatPoints[iteratePointsForPart] = lonLatPoint;
					// allPointsRead counts every point read, dropped duplicates included, so the
					// last part's count matches nPoints.
					allPointsRead++;
					for (int point = 1; point < pointsInPart; point++)
					{
						lonLatPoint = new PointDouble2D();
						lonLatPoint.X = ReadDouble();
						lonLatPoint.Y = ReadDouble();
						if (primaryLayerCenterMapping != null)
						{
							if (primaryLayerCenterMapping[fileNumber].X != 0d || primaryLayerCenterMapping[fileNumber].Y != 0d)
							{
								double deltaLonToMeters = ChartTools.LongitudeToMeters(primaryLayerCenterMapping[fileNumber].X, lonLatPoint.Y);
								double deltaLatToMeters = ChartTools.LatitudeToMeters(primaryLayerCenterMapping[fileNumber].Y);
								lonLatPoint = new PointDouble2D(lonLatPoint.X + deltaLonToMeters, lonLatPoint.Y + deltaLatToMeters);
							}
						}
						if (lonLatPoint.X != recordPolygonLonLatPoints[iteratePointsForPart].X || lonLatPoint.Y != recordPolygonLonLatPoints[iteratePointsForPart].Y)
						{
							recordPolygonLonLatPoints[iteratePointsForPart = iteratePointsForPart + 1] = lonLatPoint;
						}
						allPointsRead++;
					}
					Array.Resize<PointDouble2D>(ref recordPolygonLonLatPoints, iteratePointsForPart + 1);
					shapeMasterPolygon.parts[partC] = recordPolygonLonLatPoints;
				}
			}
			return shapeMasterPolygon;
		}

		/// <summary>
		/// Example: 1 part and 5 points need 22 + 2 + 40 = 64 words, so a record with content
		/// length 60 is rejected. Negative counts are rejected first, and the sum is computed in
		/// long so that large counts cannot overflow.
		/// </summary>
		private static bool AreCountsInRecord(int contentLength, int numParts, int numPoints)
		{
			if (numParts < 0 || numPoints < 0)
			{
				return false;
			}
			// Content length is in 16-bit words: type, box, counts, part indices and points.
			return 22L + 2L * numParts + 8L * numPoints <= contentLength;
		}

		/// <summary>
		/// The record number and content length are big-endian; the content length counts 16-bit
		/// words and excludes this 8-byte header.
		/// </summary>
		private RecordHeader ReadRecordHeader()
		{
			return new RecordHeader
			{
				recordNumber = ReadInt32BigEndian(),
				contentLength = ReadInt32BigEndian()
			};
		}

		/// <summary>
		/// Assembles four bytes, most significant first. Example: bytes 00 00 01 02 give 258.
		/// </summary>
		private int ReadInt32BigEndian()
		{
			readPosition += 2;
			byte[] bytes = binaryReader.ReadBytes(4);
			return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
		}

		/// <summary>
		/// BinaryReader reads the value little-endian.
		/// </summary>
		private int ReadInt32()
		{
			readPosition += 2;
			return binaryReader.ReadInt32();
		}

		private double ReadDouble()
		{
			readPosition += 4;
			return binaryReader.ReadDouble();
		}

		/// <summary>
		/// Returns true as soon as one vertex of a non-null part lies inside any part of any filter
		/// polygon; the inclusive extent check avoids ray tests against distant polygons.
		/// </summary>
		private static bool IsPolyLineInFilter(ShapeRecordPolygon[] filterRecords, ShapeMasterPolyLine polyLine)
		{
			for (int count = filterRecords.Length, recordC = 0; recordC < count; recordC++)
			{
				ShapeMasterPolygon filterPolygon = filterRecords[recordC].shape;
				for (int partC = 0; partC < polyLine.parts.Length; partC++)
				{
					if (polyLine.parts[partC] == null)
					{
						continue;
					}
					foreach (PointDouble2D pathPoint in polyLine.parts[partC])
					{
						if (IsInExtent(filterPolygon.extent, pathPoint))
						{
							for (int filterPartC = 0; filterPartC < filterPolygon.parts.Length; filterPartC++)
							{
								if (IsPointInPolygon(pathPoint, filterPolygon.parts[filterPartC]))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Applies the same test to polygon vertices, walking every part, so each part must be
		/// non-null.
		/// </summary>
		private static bool IsPolygonInFilter(ShapeRecordPolygon[] filterRecords, ShapeMasterPolygon polygon)
		{
			for (int count = filterRecords.Length, recordC = 0; recordC < count; recordC++)
			{
				ShapeMasterPolygon filterPolygon = filterRecords[recordC].shape;
				for (int partC = 0; partC < polygon.parts.Length; partC++)
				{
					foreach (PointDouble2D pathPoint in polygon.parts[partC])
					{
						if (IsInExtent(filterPolygon.extent, pathPoint))
						{
							for (int filterPartC = 0; filterPartC < filterPolygon.parts.Length; filterPartC++)
							{
								if (IsPointInPolygon(pathPoint, filterPolygon.parts[filterPartC]))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Inclusive box test with the extent ordered [xmin, ymin, xmax, ymax]; a point on the edge
		/// counts as inside.
		/// </summary>
		private static bool IsInExtent(double[] extent, PointDouble2D point)
		{
			return extent[0] <= point.X && point.X <= extent[2] && extent[1] <= point.Y && point.Y <= extent[3];
		}

		#endregion

		/// <summary>
		/// Data in string format.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns an empty string whatever the reader's state.
			return "";
		}

		#region nested types

		/// <summary>
		/// Parsed geometry of one polygon record. A null-shape record has numParts 0, an all-zero
		/// extent and null parts, and a part with no points stays null.
		/// </summary>
		internal class ShapeMasterPolygon
		{
			internal RecordHeader recordHeader;
			internal double[] extent;
			internal int numParts;
			internal PointDouble2D[][] parts;

			public ShapeMasterPolygon()
			{
			}
		}

		/// <summary>
		/// Parsed polyline record; a null shape has no extent or parts, and a part with fewer than
		/// two distinct points is null.
		/// </summary>
		internal class ShapeMasterPolyLine
		{
			internal RecordHeader recordHeader;
			internal double[] extent;
			internal int numParts;
			internal PointDouble2D[][] parts;

			public ShapeMasterPolyLine()
			{
			}
		}

		/// <summary>
		/// An attribute row joined with one point shape.
		/// </summary>
		internal class ShapeRecordPoint : ShapeFileFilterDbf
		{
			internal PointDouble2D point;

			public ShapeRecordPoint()
			{
			}

			public ShapeRecordPoint(float longitude, float latitude)
			{
				point.X = longitude;
				point.Y = latitude;
			}
		}

		/// <summary>
		/// An attribute row joined with a shared polygon shape.
		/// </summary>
		internal class ShapeRecordPolygon : ShapeFileFilterDbf
		{
			internal ShapeMasterPolygon shape;

			public ShapeRecordPolygon()
			{
			}
		}

		/// <summary>
		/// value holds the parsed value field, or 1 when no value field is chosen.
		/// </summary>
		internal class ShapeRecordPolyLine : ShapeFileFilterDbf
		{
			internal ShapeMasterPolyLine shape;
			internal float value;

			public ShapeRecordPolyLine()
			{
			}
		}

		/// <summary>
		/// Header that precedes each .shp record.
		/// </summary>
		internal struct RecordHeader
		{
			internal int recordNumber;
			internal int contentLength;
		}

		/// <summary>
		/// One field descriptor from the table header; length is the field's byte width in every
		/// record.
		/// </summary>
		internal struct DbfField
		{
			internal string name;
			internal string type;
			internal int length;
		}

		#endregion
	}
}
