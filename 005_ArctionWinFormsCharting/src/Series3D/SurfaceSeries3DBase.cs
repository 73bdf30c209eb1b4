/*
 * Holds a surface as a two-dimensional array of SurfacePoint values indexed [column, row] and
 * turns it into rendering-engine draw data for the fill, the wireframe and the contour lines.
 * Public size, data, bitmap and CSV methods replace or reshape m_data and then call xvryd.
 * ConvertDataPoints later reads m_data, builds vertices through the view and hands them to the
 * engine, clearing qqfqg when it finishes. Hit testing first uses the surface draw data built
 * there and falls back to projecting grid points; the trace and cursor fields it fills are read
 * back by HandleOver and uxrwv. Engine-side buffers live in nonserialized fields and are released
 * through FreeDrawData, DisposeStaticBuffers and Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.IO;
using SharpDX;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.DataCursor;

namespace Arction.WinForms.Charting.Series3D
{
	/// <summary>
	/// Base for surface-type series. Derived classes choose what gets drawn by overriding the Must*
	/// hooks, which all return false here. The class also implements IDataCursor for PointDouble3D
	/// through the explicit GetNearestDataPoint.
	/// </summary>
	[Serializable]
	[Description( "Surface series base." )]
	public class SurfaceSeries3DBase : SeriesBase3D, IDataCursor<PointDouble3D>
	{
		#region NonSerialized

		/// <summary>
		/// The render objects below are rebuilt from m_data and are not serialized, so after
		/// deserialization they start out null.
		/// </summary>
		[NonSerialized]
		internal DrawData m_drawDataSurface;
		[NonSerialized]
		internal DrawData m_drawDataFrame;
		[NonSerialized]
		internal DrawData[] m_drawDataContourLines;
		[NonSerialized]
		internal object m_contourLineSphere;
		[NonSerialized]
		internal Matrix[][] m_contourLineMatrices;
		[NonSerialized]
		internal object m_vertexBuffer;
		[NonSerialized]
		internal object m_indexBuffer;
		[NonSerialized]
		internal DrawData m_drawDataSurfaceCache;
		[NonSerialized]
		internal int m_iStaticVertexCount;
		[NonSerialized]
		internal int m_iStaticIndexCount;
		[NonSerialized]
		internal object m_secondVertexBuffer;
		[NonSerialized]
		internal DrawDataType3D m_surfaceDrawDataType = DrawDataType3D.SolidFilledTrianglesDepthBuffer;
		/// <summary>
		/// Starts true and is set back to true by OnDeserialized. ConvertDataPoints passes its
		/// value to MakeSurfaceSeriesDrawData3D.
		/// </summary>
		[NonSerialized]
		internal bool m_bStaticBuffersInvalid = true;
		[NonSerialized]
		internal DrawDataType3D m_wireframeDrawDataType = DrawDataType3D.LinesDepthBuffer;
		/// <summary>
		/// Guards the replacement of m_data in SetHeightDataFromBitmap. OnDeserialized recreates it
		/// because the initializer of a nonserialized field does not run when the object is
		/// deserialized.
		/// </summary>
		[NonSerialized]
		protected object m_lockData = new object();

		[NonSerialized]
		internal bool m_bIgnoreWireframeOffset;
		/// <summary>
		/// Column and row of the cell under the pointer, as written by IsPositionOver; -1 means no
		/// cell.
		/// </summary>
		[NonSerialized]
		internal int m_iTraceColumn = -1;
		[NonSerialized]
		internal int m_iTraceRow = -1;
		/// <summary>
		/// Value under the data cursor. GetNearestDataPoint sets it, NaN when nothing was hit, and
		/// uxrwv reads it when it picks a paletted color.
		/// </summary>
		[NonSerialized]
		private double m_dCursorValue;
		/// <summary>
		/// Cell last hit by GetNearestDataPoint; uxrwv uses it to index m_data or the bitmap fill
		/// image.
		/// </summary>
		[NonSerialized]
		private int m_iCursorColumn;
		[NonSerialized]
		private int m_iCursorRow;
		/// <summary>
		/// Distance of the last hit. The internal IsPositionOver sets it to NaN at the start of
		/// every call, and HitTestSurface reads it back when it has no draw data.
		/// </summary>
		[NonSerialized]
		private float m_fHitDistance;
		/// <summary>
		/// Trace cell from before the current event, saved by pchkb so that HandleOver can tell
		/// whether the pointer moved to a different cell.
		/// </summary>
		[NonSerialized]
		private int m_iPreviousTraceColumn;
		[NonSerialized]
		private int m_iPreviousTraceRow;
		#endregion NonSerialized

		/// <summary>
		/// Grid of points indexed [column, row]; GetLength(0) is the X count and GetLength(1) is
		/// the Z count.
		/// </summary>
		internal SurfacePoint[,] m_data;
		internal bool m_bSuppressLighting;
		internal LineStyle3D m_lineStyleWireframe;
		internal bool m_bDisableZTest;
		internal PointDoubleXYZ m_wireframeOffset;
		/// <summary>
		/// Kept at zero or above by FastContourZoneHeight.
		/// </summary>
		internal double m_dFastContourZoneRange = 1.0;
		internal ValueRangePalette m_palette;
		/// <summary>
		/// Kept within 0 to 100 by ColorSaturation.
		/// </summary>
		internal double m_dColorSaturation = 50.0;
		internal SurfaceRenderingOrder m_renderingOrder = SurfaceRenderingOrder.AfterPointLineSeries;
		internal bool m_bTraceMouseCell = true;
		internal double m_dContourLineWidth = 1.0;
		internal double m_dInitialValue;
		internal SurfaceFillStyle m_fillStyle = SurfaceFillStyle.PalettedByY;
		internal SurfaceWireframeType3D m_wireframeType = SurfaceWireframeType3D.Wireframe;
		internal SeriesTitle3D m_title;
		internal double m_dFadeAway;
		internal int m_iSizeX;//Xs count in Data
		internal int m_iSizeZ;//Zs count in Data

		/// <summary>
		/// The render colors are nonserialized. The matching System.Drawing.Color fields below are
		/// serialized, and OnDeserialized rebuilds these render colors from them.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_toneColor = ColorRD.White;
		[NonSerialized]
		internal ColorRD m_baseColor = ColorRD.FromArgb(240, 240, 240);
		[NonSerialized]
		internal ColorRD m_contourLineColor = ColorRD.Black;
		/// <summary>
		/// UI-side copies returned by the public color properties. Each color setter writes both
		/// the UI color and the converted render color.
		/// </summary>
		private System.Drawing.Color m_toneColorUI;
		private System.Drawing.Color m_baseColorUI;
		private System.Drawing.Color m_colorContourLineUI;
		internal BitmapFill3D m_bitmapFill;

		/// <summary>
		/// The axis bindings go to the base class. CreateObjects then builds the palette, wireframe
		/// style, wireframe offset, title and bitmap fill, so none of these five is null after
		/// construction.
		/// </summary>
		public SurfaceSeries3DBase(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner, xAxis, yAxis, zAxis)
		{
			CreateObjects();
		}

		private void CreateObjects()
		{
			//Palette
			CreatePalette();

			//Wireframe
			CreateLineStyle();
			CreateWireframeOffset();

			//Title
			CreateTitle();

			m_bitmapFill = new BitmapFill3D(this);

			//Mouse highlight
			m_mouseHighlight = Highlight.None;

			// The UI colors start as conversions of the render defaults, so the properties return
			// White, a light gray and Black before anything is set.
			m_colorContourLineUI = ExtensionsClass.xcxbi(m_contourLineColor);
			m_baseColorUI = ExtensionsClass.xcxbi(m_baseColor);
			m_toneColorUI = ExtensionsClass.xcxbi(m_toneColor);
		}

		internal override ColorRD uxrws()
		{
			// Returns the title's qqfef value.
			return m_title.qqfef;
		}

        protected override void CreateMaterial()
        {
            base.CreateMaterial();
			// After the base material is made, a dark gray of 10, 10, 10 is passed to it through
			// tryrt.
			m_material.tryrt(System.Drawing.Color.FromArgb(10, 10, 10)); 
        }

        protected virtual void CreatePalette()
		{
			// An existing palette is disposed before it is replaced, so calling this twice does
			// not leave two live palettes.
			if (m_palette != null)
			{
				m_palette.Dispose();
			}

			m_palette = new ValueRangePalette(this);
		}

		private void CreateLineStyle()
		{
			// A new wireframe style starts black with hairline optimization. ConvertDataPoints
			// reads its pattern, scale and optimization only on the thin wireframe path.
			m_lineStyleWireframe = new LineStyle3D(this);
			ChartTools.wxpne(ref m_lineStyleWireframe.qqfef, ColorRD.Black, ref m_lineStyleWireframe.m_colorUI);
			m_lineStyleWireframe.m_enumLineOptimization = LineOptimization.Hairline;
		}

		protected virtual void CreateWireframeOffset()
		{
			// The default offset shifts the wireframe 0.1 along Y from the fill. ConvertDataPoints
			// uses zero instead when m_bIgnoreWireframeOffset is set.
			m_wireframeOffset = new PointDoubleXYZ(this, 0.0, 0.1, 0.0);
		}

		protected virtual void CreateTitle()
		{
			// The title starts hidden, with no shadow, a black color and empty text.
			m_title = new SeriesTitle3D(this, eexea.rdakn);
			m_title.m_bVisible = false;
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			ChartTools.wxpne(ref m_title.qqfef, ColorRD.Black, ref m_title.m_colorUI);
			m_title.m_strTitleText = "";
		}

		/// <summary>
		/// Keeps the UI color and the render color in step. OnDeserialized also replays all three
		/// color setters.
		/// </summary>
		private void m_toneColorSetter(System.Drawing.Color value)
		{
			m_toneColorUI = value;
			m_toneColor = ExtensionsClass.xcxbf(m_toneColorUI);
		}

		private void m_baseColorSetter(System.Drawing.Color value)
		{
			m_baseColorUI = value;
			m_baseColor = ExtensionsClass.xcxbf(m_baseColorUI);
		}

		private void m_contourLineColorSetter(System.Drawing.Color value)
		{
			m_colorContourLineUI = value;
			m_contourLineColor = ExtensionsClass.xcxbf(m_colorContourLineUI);
		}

		protected override void Dispose(bool disposing)
		{
			// Owned children and engine buffers are disposed only when disposing is true, but the
			// references are cleared in both cases before the base runs.
			if (disposing)
			{
				// Runs before base.Dispose, because DisposeStaticBuffers frees nothing when qqfed
				// or its engine is missing.
				DisposeStaticBuffers(true, true, true);

				if (m_bitmapFill != null)
				{
					m_bitmapFill.Dispose();
				}

				if (m_lineStyleWireframe != null)
				{
					m_lineStyleWireframe.Dispose();
				}

				if (m_palette != null)
				{
					m_palette.Dispose();
				}

				if (m_title != null)
				{
					m_title.Dispose();
				}

				if (m_wireframeOffset != null)
				{
					m_wireframeOffset.Dispose();
				}

				FreeDrawData();
			}

			m_bitmapFill = null;
			m_data = null;
			m_lineStyleWireframe = null;
			m_palette = null;
			m_title = null;
			m_wireframeOffset = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Frees the engine buffers chosen by the three flags. FreeDrawData passes false for the
		/// cache because it has already disposed it.
		/// </summary>
		protected void DisposeStaticBuffers(bool disposeVertexBuffers, bool disposeIndexBuffers, bool disposeSurfaceCache)
		{
			// Without an owner or a rendering engine nothing is released, and the fields keep
			// their references.
			if (qqfed == null)
			{
				return;
			}
			if (qqfed.m_rd == null)
			{
				return;
			}

			IRenderingEngine rd = qqfed.m_rd;

			if (disposeVertexBuffers)
			{
				if (m_vertexBuffer != null)
				{
					// The field is set to null again after the ref call, whatever the engine did
					// to the reference, so a repeated call skips it.
					rd.DisposeVertexBuffer(ref m_vertexBuffer);
					m_vertexBuffer = null;
				}

				if (m_secondVertexBuffer != null)
				{
					rd.DisposeVertexBuffer(ref m_secondVertexBuffer);
					m_secondVertexBuffer = null;
				}
			}

			if (disposeIndexBuffers)
			{
				if (m_indexBuffer != null)
				{
					rd.DisposeIndexBuffer(ref m_indexBuffer);
					m_indexBuffer = null;
				}
			}

			if (disposeSurfaceCache)
			{
				DrawData.DisposeAndNull(ref m_drawDataSurfaceCache);
			}
		}

		/// <summary>
		/// Called after the object is deserialized.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Nonserialized fields come back with default values, so the buffer flag, draw types,
			// trace indices and lock object are restored here to the values they have after
			// construction.
			m_bStaticBuffersInvalid = true;

			m_iTraceColumn = -1;
			m_iTraceRow = -1;

			m_surfaceDrawDataType = DrawDataType3D.SolidFilledTrianglesDepthBuffer;
			m_wireframeDrawDataType = DrawDataType3D.LinesDepthBuffer;
			m_lockData = new object();

			// The render colors are rebuilt from the serialized UI colors.
			m_baseColorSetter(m_baseColorUI);
			m_contourLineColorSetter(m_colorContourLineUI);
			m_toneColorSetter(m_toneColorUI);
		}

		#region LineStyle3DSetter
		/// <summary>
		/// Assigning null replaces the style with a fresh default instead of leaving the field
		/// null. A non-null value is passed to ylogk with this series.
		/// </summary>
		private void LineStyle3DSetter(LineStyle3D value)
		{
			m_lineStyleWireframe = value;
			if (m_lineStyleWireframe != null)
			{
				m_lineStyleWireframe.ylogk(this);
			}
			else
			{
				CreateLineStyle();
			}
		}
		#endregion

		#region PointDouble3DSetter
		/// <summary>
		/// Follows the same null-to-default rule as LineStyle3DSetter. The WireframeOffset property
		/// does not call xvryd after it.
		/// </summary>
		private void PointDouble3DSetter(PointDoubleXYZ value)
		{
			m_wireframeOffset = value;
			if (m_wireframeOffset != null)
			{
				m_wireframeOffset.ylogk(this);
			}
			else
			{
				CreateWireframeOffset();
			}
		}
		#endregion

		#region ValueRange3DSetter
		private void ValueRange3DSetter(ValueRangePalette value)
		{
			// Reassigning the same palette returns early; without this check the palette would be
			// disposed while it is still in use.
			if (m_palette == value)
			{
				return;
			}

			// The outgoing palette is disposed here, so callers must not reuse it after assigning
			// another one.
			if (m_palette != null)
			{
				m_palette.Dispose();
			}

			m_palette = value;
			if (m_palette != null)
			{
				m_palette.ylogk(this);
			}
			else
			{
				CreatePalette();
			}
			// Runs on either the assigned palette or the new default one.
			m_palette.xbpdv();
		}
		#endregion

		#region SeriesTitleSetter
		private void SeriesTitleSetter(SeriesTitle3D value)
		{
			m_title = value;
			if (m_title != null)
			{
				m_title.ylogk(this);
			}
			else
			{
				CreateTitle();
			}
		}
		#endregion

		/// <summary>
		/// Writes all five fields of one point. It returns false and changes nothing when either
		/// index falls outside m_iSizeX by m_iSizeZ. Unlike SetSize and the Data setter, it neither
		/// calls xvryd nor sets qqfqg.
		/// </summary>
		public bool SetDataValue(int columnIndex, int rowIndex, double x, double y, double z, double value, System.Drawing.Color color)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return false;
			}

			m_data[columnIndex, rowIndex].X = x;
			m_data[columnIndex, rowIndex].Y = y;
			m_data[columnIndex, rowIndex].Z = z;
			m_data[columnIndex, rowIndex].Value = value;
			m_data[columnIndex, rowIndex].Color = color;
			return true;
		}

		/// <summary>
		/// Each getter comes in two forms. This one returns 0 for an out-of-range cell, which
		/// cannot be told apart from a stored 0; the out overload returns false in that case.
		/// </summary>
		public double GetDataXValue(int columnIndex, int rowIndex)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return (double)0;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return (double)0;
			}

			return m_data[columnIndex, rowIndex].X;
		}

		/// <summary>
		/// Example: with m_iSizeX 4, columnIndex 4 fails the first check and yields a value of 0
		/// and false.
		/// </summary>
		public bool GetDataXValue(int columnIndex, int rowIndex, out double value)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				value = (double)0;
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				value = (double)0;
				return false;
			}

			value = m_data[columnIndex, rowIndex].X;
			return true;
		}

		public double GetDataYValue(int columnIndex, int rowIndex)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return (double)0;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return (double)0;
			}

			return m_data[columnIndex, rowIndex].Y;
		}

		public bool GetDataYValue(int columnIndex, int rowIndex, out double value)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				value = (double)0;
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				value = (double)0;
				return false;
			}

			value = m_data[columnIndex, rowIndex].Y;
			return true;
		}

		public double GetDataZValue(int columnIndex, int rowIndex)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return (double)0;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return (double)0;
			}

			return m_data[columnIndex, rowIndex].Z;
		}

		public bool GetDataZValue(int columnIndex, int rowIndex, out double value)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				value = (double)0;
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				value = (double)0;
				return false;
			}

			value = m_data[columnIndex, rowIndex].Z;
			return true;
		}

		public double GetDataValue(int columnIndex, int rowIndex)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return (double)0;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return (double)0;
			}

			return m_data[columnIndex, rowIndex].Value;
		}

		public bool GetDataValue(int columnIndex, int rowIndex, out double value)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				value = (double)0;
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				value = (double)0;
				return false;
			}

			value = m_data[columnIndex, rowIndex].Value;
			return true;
		}

		/// <summary>
		/// An out-of-range cell returns opaque black, the same as a stored black point; use the
		/// overload below to tell them apart.
		/// </summary>
		public System.Drawing.Color GetDataColor(int columnIndex, int rowIndex)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				return System.Drawing.Color.FromArgb(255, 0, 0, 0);
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				return System.Drawing.Color.FromArgb(255, 0, 0, 0);
			}

			return m_data[columnIndex, rowIndex].Color;
		}

		public bool GetDataColor(int columnIndex, int rowIndex, out System.Drawing.Color color)
		{
			if ((columnIndex < 0) || (columnIndex >= m_iSizeX))
			{
				color = System.Drawing.Color.FromArgb(255, 0, 0, 0);
				return false;
			}
			if ((rowIndex < 0) || (rowIndex >= m_iSizeZ))
			{
				color = System.Drawing.Color.FromArgb(255, 0, 0, 0);
				return false;
			}

			color = m_data[columnIndex, rowIndex].Color;
			return true;
		}

		/// <summary>
		/// Clears all series data.
		/// </summary>
		public override void Clear()
		{
			// Only Y and Color are reset, to m_dInitialValue and the base color; X, Z and Value
			// are kept. The loop bounds come from the array itself, not from m_iSizeX and
			// m_iSizeZ.
			if (m_data != null)
			{
				int iZs = 0;
				int iXs = m_data.GetLength(0);
				// GetLength(1) is read only when there is at least one column; with zero columns
				// iZs stays 0 and the loops do nothing.
				if (iXs > 0)
				{
					iZs = m_data.GetLength(1);
				}

				System.Drawing.Color initialColor = ExtensionsClass.xcxbi(m_baseColor);
				for (int iRow = 0; iRow < iZs; iRow++)
				{
					for (int iCol = 0; iCol < iXs; iCol++)
					{
						m_data[iCol, iRow].Y = m_dInitialValue;
						m_data[iCol, iRow].Color = initialColor;
					}
				}
			}

			// ConvertDataPoints sets qqfqg back to false once it has rebuilt the draw data.
			qqfqg = true;
			xvryd(this, this, 0u, "");
		}

		/// <summary>
		/// Releases every render object derived from m_data, including the contour lines and the
		/// frame. The bitmap fill handle is released when it is 0 or more. The method also clears
		/// m_bMinMaxCalculated and sets qqfqg.
		/// </summary>
		internal override void FreeDrawData()
		{
			DrawData.DisposeAndNull(ref m_drawDataSurface);
			DrawData.DisposeAndNull(ref m_drawDataSurfaceCache);
			FreeContourLineData();
			DrawData.DisposeAndNull(ref m_drawDataFrame);

			if ((m_bitmapFill != null) && (0 <= m_bitmapFill.qqfdx))
			{
				ExtensionsClass.xcxem(qqfed, ref m_bitmapFill.qqfdx);
			}

			qqfqg = true;
			m_bMinMaxCalculated = false;

			// The cache was disposed above, so only the vertex and index buffers are passed on.
			DisposeStaticBuffers(true, true, false);
		}

		internal virtual void FreeContourLineData()
		{
			if (m_drawDataContourLines != null)
			{
				DrawData.Dispose((object)m_drawDataContourLines);
			}
			m_drawDataContourLines = null;

			qqfqg = true;
			DrawData.DisposeAndNull(ref m_contourLineSphere);
		}

		internal override void uxrwt()
		{
			base.uxrwt();
		}

		/// <summary>
		/// Does nothing while no palette exists.
		/// </summary>
		internal void RecalculatePalette()
		{
			if (m_palette != null)
			{
				m_palette.xbpdv();
			}
		}

		/// <summary>
		/// Initializes new grid size and fills with initial value and base color.
		/// </summary>
		public virtual void CreateNewDataArray(int sizeX, int sizeZ)
		{
			// Replaces m_data with a new array and drops all earlier points. Only Y (set to
			// m_dInitialValue) and Color (set to the base color) are written; the other fields
			// keep the element type's defaults. Example: sizeX 3 and sizeZ 2 give 6 points. This
			// method does not call xvryd; SetSize and the size properties do.
			m_data = new SurfacePoint[sizeX, sizeZ];

			System.Drawing.Color initialColor = ExtensionsClass.xcxbi(m_baseColor);
			for (int iRow = 0; iRow < sizeZ; iRow++)
			{
				for (int iCol = 0; iCol < sizeX; iCol++)
				{
					m_data[iCol, iRow].Y = m_dInitialValue;
					m_data[iCol, iRow].Color = initialColor;
				}
			}

			m_iSizeX = sizeX;
			m_iSizeZ = sizeZ;
			m_bMinMaxCalculated = false;
			qqfqg = true;
		}

		private void ResizeDataArray(int sizeX, int sizeZ)
		{
			#region argument validation
			// Keeps the overlapping block of old points. Example: resizing from 4 by 3 to 2 by 5,
			// columns 0 and 1 of rows 0 to 2 keep their Y, while the new rows 3 and 4 get
			// m_dInitialValue. Value and Color are not carried over, so kept points get the
			// defaults set by CreateNewDataArray.
			int iXs = 0;
			int iZs = 0;
			if (m_data != null)
			{
				iXs = m_data.GetLength(0);
				iZs = m_data.GetLength(1);
			}

			// The same size returns early, so every field of every point is kept.
			if ((sizeX == iXs) && (sizeZ == iZs))
			{
				return;
			}
			#endregion

			//Carry back values that already exists!
			SurfacePoint[,] m_data_previous = new SurfacePoint[iXs, iZs];
			// The copy loops stop at the smaller size in each dimension, so shrinking drops the
			// outer points and growing leaves the new ones at their initial values.
			int limitRow = sizeZ;
			if (iZs < limitRow)
			{
				limitRow = iZs;
			}
			int limitCol = sizeX;
			if (iXs < limitCol)
			{
				limitCol = iXs;
			}
			for (int iRow = 0; iRow < limitRow; iRow++)
			{
				for (int iCol = 0; iCol < limitCol; iCol++)
				{
					m_data_previous[iCol, iRow].X = m_data[iCol, iRow].X;
					m_data_previous[iCol, iRow].Y = m_data[iCol, iRow].Y;
					m_data_previous[iCol, iRow].Z = m_data[iCol, iRow].Z;
				}
			}

			//New data array.
			CreateNewDataArray(sizeX, sizeZ);

			//Load carried back values!
			for (int iRow = 0; iRow < limitRow; iRow++)
			{
				for (int iCol = 0; iCol < limitCol; iCol++)
				{
					m_data[iCol, iRow].Y = m_data_previous[iCol, iRow].Y;
				}
			}

			//For mesh series Xs and Zs must be also carried back!
			if ((this as SurfaceMeshSeries3D) != null || (this as WaterfallSeries3D) != null)
			{
				// Only mesh and waterfall series get X and Z back; other series keep whatever X
				// and Z CreateNewDataArray left.
				for (int iRow = 0; iRow < limitRow; iRow++)
				{
					for (int iCol = 0; iCol < limitCol; iCol++)
					{
						m_data[iCol, iRow].X = m_data_previous[iCol, iRow].X;
						m_data[iCol, iRow].Z = m_data_previous[iCol, iRow].Z;
					}
				}
			}
		}

		/// <summary>
		/// Sets sampling sizes.
		/// </summary>
		/// <param name="sizeX">Grid size in X dimension.</param>
		/// <param name="sizeZ">Grid size in Z dimension.</param>
		public void SetSize(int sizeX, int sizeZ)
		{
			#region argument validation
			// Negative sizes become 0. The flag 32 notification fires only when the resulting size
			// differs from the previous m_iSizeX or m_iSizeZ. Example: SetSize(-5, 10) on a 4 by
			// 10 grid makes a 0 by 10 array and notifies.
			if (sizeX < 0)
			{
				sizeX = 0;
			}
			if (sizeZ < 0)
			{
				sizeZ = 0;
			}
			#endregion

			int iXs = m_iSizeX;
			int iZs = m_iSizeZ;

			if (m_data == null)
			{
				CreateNewDataArray(sizeX, sizeZ);
			}
			else
			{
				ResizeDataArray(sizeX, sizeZ);
			}

			if (m_data != null)
			{
				// The sizes are read back from the array, so m_iSizeX and m_iSizeZ match m_data
				// after this call.
				m_iSizeX = m_data.GetLength(0);
				m_iSizeZ = m_data.GetLength(1);
			}

			if ((m_iSizeX != iXs) || (m_iSizeZ != iZs))
			{
				qqfqg = true;
				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// These hooks decide which parts ConvertDataPoints builds. In this class each one returns
		/// false, so a derived series must override them to get caps, a wireframe, a fill, contour
		/// lines or static buffers.
		/// </summary>
		internal virtual bool MustDrawWireframe()
		{
			return false;
		}

		internal virtual bool MustDrawCaps()
		{
			return false;
		}

		internal virtual bool MustDrawThickWireframe()
		{
			return false;
		}

		internal virtual bool MustDrawFill()
		{
			return false;
		}

		internal virtual bool MustDrawContourLines()
		{
			return false;
		}

		/// <summary>
		/// Chooses the Y-height contour path over the value path in CalculateContourLines.
		/// </summary>
		internal virtual bool ContourLinesByY()
		{
			return false;
		}

		internal virtual bool ContourLinesPaletted()
		{
			return false;
		}

		/// <summary>
		/// Static buffers are used only when this returns true and CheckSurfaceSizeForGPU also
		/// accepts the grid size.
		/// </summary>
		internal virtual bool UseStaticBuffers()
		{
			return false;
		}

		/// <summary>
		/// This function recalculates the 3D volume points to screen coordinates that are further processed in this class to create the graphical representation of the 3D series.
		/// </summary>
		public void RefreshRenderingData()
		{
			ConvertDataPoints();
		}

        /// <summary>
        /// This function recalculates the 3D volume points to screen coordinates that are further processed in this class to create the graphical representation of the 3D series.
        /// </summary>
        internal virtual void ConvertDataPoints()
		{
			//View
			View3D view = qqfec as View3D;
			// Returns quietly when the view, owner or engine is missing, leaving qqfqg as it was.
			if (view == null)
			{
				return;
			}

			if (qqfed == null)
			{
				return;
			}
			if (qqfed.m_rd == null)
			{
				return;
			}

			// The frame draw data is dropped on every call, so afterwards it is non-null only if
			// the wireframe branch below rebuilds it.
			DrawData.DisposeAndNull(ref m_drawDataFrame);

			if (qqfpx == null || qqfpy == null || qqfpz == null)
			{
				// bucdt runs when any of qqfpx, qqfpy or qqfpz is null. qqfpz.m_bReversed is read
				// further down, so qqfpz must be non-null by then.
				bucdt();
			}

			if (m_data == null)
			{
				return;
			}

			int gridSizeX;
			int gridSizeZ;
			gridSizeX = m_data.GetLength(0);
			gridSizeZ = m_data.GetLength(1);

			int polygonCount_X = gridSizeX - 1;
			int polygonCount_Z = gridSizeZ - 1;
			int vertexCount = gridSizeX * gridSizeZ;
			int iTriangleCount = polygonCount_X * polygonCount_Z * 2;
			// A grid with fewer than two points in either direction has no cells. Example: 3 by 4
			// gives 2 * 3 * 2 = 12 triangles over 12 vertices, while 1 by 50 gives 0, so qqfqg is
			// cleared and nothing is built.
			if (iTriangleCount <= 0)
			{
				qqfqg = false;
				return;
			}

			// Static buffers need both the subclass to opt in and an index count the engine can
			// hold.
			bool staticSurface = UseStaticBuffers() && CheckSurfaceSizeForGPU(gridSizeX, gridSizeZ);

			bool createStaticBuffers = staticSurface;
			bool cappingMustBeDrawn = MustDrawCaps();
			bool fillMustBeDrawn = MustDrawFill();
			ContourLinesPaletted();

			#region Source Point Color Get
			SharpDX.Vector3[][] vertices = view.jluku(m_data, this);//Vertices!
			SharpDX.Vector2[][] texCoord = null;
			// Only the first point's Tag is tested. When it is a PointFloatXY, every point's Tag
			// is cast without a check, so all points must then carry one or the cast throws.
			if (m_data[0, 0].Tag is PointFloatXY)
			{
				texCoord = new SharpDX.Vector2[gridSizeX][];
				for (int x = 0; x < gridSizeX; x++)
				{
					texCoord[x] = new SharpDX.Vector2[gridSizeZ];
					for (int z = 0; z < gridSizeZ; z++)
					{
						PointFloatXY tag = (PointFloatXY)m_data[x, z].Tag;
						texCoord[x][z] = new SharpDX.Vector2(tag.X, tag.Y);
					}
				}
			}

			//Color
			int[] surfaceColor = null;
			// Per-vertex colors are built only for a point-colored fill or for caps, laid out row
			// by row as index = row * gridSizeX + column. Example: in a 4-column grid, column 1 of
			// row 2 goes to index 9. Otherwise surfaceColor stays null for both engine calls
			// below.
			if (m_fillStyle == SurfaceFillStyle.FromSurfacePoints || cappingMustBeDrawn)
			{
				surfaceColor = new int[vertexCount];
				int t = 0;
				for (int iRow = 0; iRow < gridSizeZ; iRow++)
				{
					for (int iCol = 0; iCol < gridSizeX; iCol++)
					{
						SurfacePoint sDP = m_data[iCol, iRow];
						surfaceColor[t] = ExtensionsClass.xcxbf(sDP.Color).ToArgb();
						t++;
					}
				}
			}

			float[,] xyzValue = view.jlukt(m_data, this);
			#endregion

			// Surface triangles are also built while m_bUserInteraction is set, even with fill
			// style None, because HitTestSurface works on m_drawDataSurface or its cache.
			if (m_fillStyle != SurfaceFillStyle.None || fillMustBeDrawn || m_bUserInteraction)
			{
				//Prepare surface triangles!
				qqfed.m_rd.MakeSurfaceSeriesDrawData3D(ref m_drawDataSurface, ref m_drawDataSurfaceCache, m_fillStyle, vertexCount, m_baseColor, m_bitmapFill.qqfdy, m_bitmapFill.m_iImageAlpha, m_bitmapFill.m_bMirrorHorizontal, m_bitmapFill.m_bMirrorVertical, gridSizeX, gridSizeZ, ref vertices, ref surfaceColor, texCoord, iTriangleCount, createStaticBuffers, ref m_iStaticVertexCount, ref m_iStaticIndexCount, ref m_iSizeX, ref m_iSizeZ, m_bStaticBuffersInvalid, qqfpz.m_bReversed, m_bSuppressLighting, staticSurface, UseStaticBuffers(), ref m_vertexBuffer, ref m_indexBuffer, ref m_surfaceDrawDataType, xyzValue);
				// qqggu records whether the transparency mode is OrderingTriangles; it is updated
				// only when the surface is built.
				qqggu = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
			}

			//Wireframe Color
			int wireframeColor = m_lineStyleWireframe.qqfef.ToArgb();
			//Offset
			SharpDX.Vector3 wireframeOffset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
			// m_bIgnoreWireframeOffset zeroes the offset for the wireframe only.
			if (m_bIgnoreWireframeOffset)
			{
				wireframeOffset = new SharpDX.Vector3(0, 0, 0);
			}

			//Wireframe
			bool drawWireframe = MustDrawThickWireframe();
			int iPatternScale = 5;
			LinePattern enumPattern = LinePattern.Dot;
			LineOptimization enumLineOptimization = LineOptimization.Normal;
			if (drawWireframe == false && MustDrawWireframe())
			{
				drawWireframe = true;

				//Use the line properties of the wireframe line style
				enumPattern = m_lineStyleWireframe.m_enumPattern;
				iPatternScale = m_lineStyleWireframe.m_iPatternScale;
				enumLineOptimization = m_lineStyleWireframe.m_enumLineOptimization;
			}
			if (drawWireframe)
			{
				// The last argument turns on paletting by value only for WireframePalettedByValue
				// and DotsPalettedByValue.
				qqfed.m_rd.MakeSurfaceSeriesWireFrameDrawData3D(gridSizeX, gridSizeZ, ref m_drawDataFrame, ref vertices, ref surfaceColor, enumLineOptimization, wireframeColor, (float)m_lineStyleWireframe.m_dWidth, enumPattern, iPatternScale, wireframeOffset, cappingMustBeDrawn, m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue, xyzValue);
			}

			if (MustDrawContourLines())
			{
				//Contour lines
				CalculateContourLines(vertices, gridSizeZ, gridSizeX);
			}

			// qqfqg is cleared only here and at the exit for grids without triangles.
			qqfqg = false;
		}

		/// <summary>
		/// Builds one draw data entry per palette step, tracing lines either at Y heights or at
		/// point values. With a line width above 1 it first works out a sphere radius in world
		/// units that spans that many pixels. It then traces each palette step on its own parallel
		/// task, and each task writes only its own index in m_drawDataContourLines and
		/// m_contourLineMatrices.
		/// </summary>
		private void CalculateContourLines(SharpDX.Vector3[][] surfaceData3D, int gridSizeZ, int gridSizeX)
		{
            ContourVerticesArgs args = new ContourVerticesArgs();
			args.RowCount = gridSizeZ;
			args.Vertices = surfaceData3D;
			args.ContourLinesEnabled = MustDrawContourLines();
			args.PaletteColored = ContourLinesPaletted();
			bool contoursByY = ContourLinesByY();
			args.SphereRadius = 0;

			// A width of 1 or less keeps SphereRadius at 0, which also turns spheres off further
			// down.
			if (m_dContourLineWidth > 1)
			{
				int columnCount = args.Vertices.Length;
				int rowCount = args.Vertices[0].Length;

				#region Calculate genuine contourlinewidth measured in pixels.
				//Store the camera values and set a top-down orthographic view
				double rotationX = qqfed.View3D.m_camera.m_dRotationX;
				double rotationY = qqfed.View3D.m_camera.m_dRotationY;
				double rotationZ = qqfed.View3D.m_camera.m_dRotationZ;
				double viewDistance = qqfed.View3D.m_camera.m_dViewDistance;
				ProjectionType tempProjection = qqfed.View3D.Camera.m_eProjection;

				qqfed.View3D.m_camera.m_dRotationX = 89;
				qqfed.View3D.m_camera.m_dRotationY = 0;
				qqfed.View3D.m_camera.m_dRotationZ = 90;
				qqfed.View3D.m_camera.m_eProjection = ProjectionType.Orthographic;
				// The view distance becomes the largest of the camera minimum, the view width and
				// the view depth.
				double newViewDistance = qqfed.View3D.m_camera.m_dMinViewDist;
				if (newViewDistance < qqfed.View3D.Dimensions.m_dWidth)
				{
					newViewDistance = qqfed.View3D.Dimensions.m_dWidth;
				}
				if (newViewDistance < qqfed.View3D.Dimensions.m_dDepth)
				{
					newViewDistance = qqfed.View3D.Dimensions.m_dDepth;
				}
				qqfed.View3D.m_camera.m_dViewDistance = newViewDistance;
				qqfed.View3D.m_camera.njngt();

				//Calculate pixel distances between contour line vertices...
				int xStart, xEnd, zStart, zEnd;
				xStart = xEnd = zStart = zEnd = 0;
				// For a grid series, the sampled cells are limited to the part inside the axis
				// ranges. Example: XMin 0, XMax 100 and SizeX 11 give rangeX of about 9.09; an
				// axis from 20 to 80 gives xStart (int)2.2 = 2 and xEnd (int)(11 - 2.2) = 8.
				if (this is SurfaceGridSeries3D)
				{
					SurfaceGridSeries3D gridSeries = this as SurfaceGridSeries3D;
					double rangeX = (gridSeries.m_dXMax - gridSeries.m_dXMin) / gridSeries.m_iSizeX;
					double rangeZ = (gridSeries.m_dZMax - gridSeries.m_dZMin) / gridSeries.m_iSizeZ;

					AxisX3D xAxis3D = qqfed.View3D.m_XAxisPrimary3D;
					if (gridSeries.XAxisBinding == Axis3DBinding.Secondary)
					{
						xAxis3D = qqfed.View3D.m_XAxisSecondary3D;
					}
					AxisZ3D zAxis3D = qqfed.View3D.m_ZAxisPrimary3D;
					if (gridSeries.ZAxisBinding == Axis3DBinding.Secondary)
					{
						zAxis3D = qqfed.View3D.m_ZAxisSecondary3D;
					}

					xStart = (int)((xAxis3D.Minimum - gridSeries.m_dXMin) / rangeX);
					if (xStart < 0)
					{
						xStart = 0;
					}
					// xStart is held between 0 and SizeX - 2. xEnd is lowered to SizeX - 1 when it
					// is above SizeX and raised to 2 when it is below 2.
					if (xStart >= gridSeries.m_iSizeX - 1)
					{
						xStart = gridSeries.m_iSizeX - 2;
					}

					xEnd = (int)(gridSeries.m_iSizeX - (gridSeries.m_dXMax - xAxis3D.Maximum) / rangeX);
					if (xEnd > gridSeries.m_iSizeX)
					{
						xEnd = gridSeries.m_iSizeX - 1;
					}
					if (xEnd - 2 < 0)
					{
						xEnd = 2;
					}

					zStart = (int)((zAxis3D.Minimum - gridSeries.m_dZMin) / rangeZ);
					if (zStart < 0)
					{
						zStart = 0;
					}
					if (zStart >= gridSeries.m_iSizeZ - 1)
					{
						zStart = gridSeries.m_iSizeZ - 2;
					}

					zEnd = (int)(gridSeries.m_iSizeZ - (gridSeries.m_dZMax - zAxis3D.Maximum) / rangeZ);
					if (zEnd > gridSeries.m_iSizeZ)
					{
						zEnd = gridSeries.m_iSizeZ - 1;
					}
					if (zEnd - 2 < 0)
					{
						zEnd = 2;
					}
				}
				else if (this is SurfaceMeshSeries3D)
				{
					// A mesh series samples across the whole vertex array.
					xStart = 0;
					zStart = 0;

					xEnd = columnCount;
					zEnd = rowCount;
				}
				else
				{
					// Other series types only log an information message and keep all four bounds
					// at 0.
					qqfed.khrnr(MessageSeverity.Information, MessageType.MissingImplementation, this, "Calculate the line width in pixels in another surface type", new StackTrace().ToString(), false, null);
				}
				// There are nine sample cells: the four corners of the range, four points at the
				// thirds and the centre. For each one, the diagonal from its vertex to the vertex
				// at column + 1, row + 1 is projected to the screen.
				int[,] corners = new int[,] { { xStart, zStart }, { xEnd - 2, zStart }, { xEnd - 2, zEnd - 2 }, { xStart, zEnd - 2 }, { (int)Math.Round(xEnd / 3d), (int)Math.Round(zEnd / 3d) }, { (int)Math.Round(xEnd * 2 / 3d), (int)Math.Round(zEnd / 3d) }, { (int)Math.Round(xEnd * 2 / 3d), (int)Math.Round(zEnd * 2 / 3d) }, { (int)Math.Round(xEnd / 3d), (int)Math.Round(zEnd * 2 / 3d) }, { (int)Math.Round(xEnd * .5), (int)Math.Round(zEnd * .5) } };
				double maxScreenDist = float.MinValue;
				float maxDist3D = 0f;
				for (int i = 0; i < corners.GetLength(0); i++)
				{
					Vector3 vertex1 = args.Vertices[corners[i, 0]][corners[i, 1]];
					Vector3 vertex2 = args.Vertices[corners[i, 0] + 1][corners[i, 1] + 1];

					CoordXYZ[] arry = new CoordXYZ[2];
					arry[0].X = vertex1.X;
					arry[0].Y = vertex1.Y;
					arry[0].Z = vertex1.Z;

					arry[1].X = vertex2.X;
					arry[1].Y = vertex2.Y;
					arry[1].Z = vertex2.Z;
					PointInt[] pis = qqfed.View3D.Convert3DWorldCoordsToScreenCoords(arry);
					double screenDist = Math.Sqrt((pis[1].X - pis[0].X) * (pis[1].X - pis[0].X) + (pis[1].Y - pis[0].Y) * (pis[1].Y - pis[0].Y));

					// The diagonal with the longest screen length sets both distances. Example: a
					// 3D length of 0.5 that covers 10 pixels, with a width of 3, gives
					// SphereRadius 0.5 / 10 * 3 = 0.15.
					if (maxScreenDist < screenDist)
					{
						maxScreenDist = screenDist;
						Vector3 line = Vector3.Subtract(vertex1, vertex2);
						maxDist3D = line.Length();
					}
				}
				args.SphereRadius = maxDist3D / maxScreenDist * m_dContourLineWidth;

				//...reset camera
				qqfed.View3D.m_camera.m_dRotationX = rotationX;
				qqfed.View3D.m_camera.m_dRotationY = rotationY;
				qqfed.View3D.m_camera.m_dRotationZ = rotationZ;
				qqfed.View3D.m_camera.m_dViewDistance = viewDistance;
				qqfed.View3D.m_camera.m_eProjection = tempProjection;
				qqfed.View3D.m_camera.njngt();
				#endregion
			}

			if (contoursByY)
			{
				#region Contours by Y coordinate
				// The arrays are sized before the empty-palette check, so with no steps they stay
				// empty and the method returns before tracing.
				int stepCount = m_palette.qqfgx.Count;
				DrawData.Dispose((object)m_drawDataContourLines);
				DrawData.Dispose(m_contourLineSphere);
				// Spheres are drawn for widths above 1. Segments are 20 per unit of radius with a
				// floor of 3: a radius of 0.15 gives (int)3.0 = 3, and a radius of 0.5 gives 10.
				// No sphere is created when the radius stayed 0.
				bool drawSpheres = !(m_dContourLineWidth <= 1.0);
				int sphereSegments = (int)(20.0 * args.SphereRadius);
				if (sphereSegments < 3)
				{
					sphereSegments = 3;
				}
				if (drawSpheres && args.SphereRadius != 0.0)
				{
					m_contourLineSphere = qqfed.m_rd.CreateSphere((float)args.SphereRadius, sphereSegments, sphereSegments);
				}
				m_contourLineMatrices = new Matrix[stepCount][];
				m_drawDataContourLines = new DrawData[stepCount];

				eexdv[][] gridPoints = new eexdv[gridSizeX][];
				// Each column is converted on its own task into its own slot of gridPoints, with
				// the vertex Y passed as the third constructor argument.
				Parallel.For(0, gridSizeX, eexgo.kdxmq, ConvertColumn);

				int paletteStepCount = m_palette.qqfgx.Count;
				if (paletteStepCount == 0)
				{
					return;
				}
				// The tolerance is the span between the first and last step maxima divided by
				// 2^24. Example: steps from 0 to 100 give about 5.96e-6.
				double tolerance = (m_palette.qqfgx[paletteStepCount - 1].m_dMaxValue - m_palette.qqfgx[0].m_dMaxValue) / Math.Pow(2, 24);
				eexdz contourTracer = new eexdz(gridPoints, tolerance);
				Parallel.For(0, paletteStepCount, eexgo.kdxmq, CreateStepContours);
				return;

				void ConvertColumn(int column)
				{
					gridPoints[column] = new eexdv[args.RowCount];
					for (int row = 0; row < args.RowCount; row++)
					{
						gridPoints[column][row] = new eexdv(args.Vertices[column][row].X, args.Vertices[column][row].Z, args.Vertices[column][row].Y);
					}
				}

				void CreateStepContours(int stepIndex)
				{
					PaletteStep step = m_palette.qqfgx[stepIndex];
					int lineColor;
					// Palette colors are used only when both paletting and contour lines are on;
					// otherwise every line gets m_contourLineColor.
					if (args.PaletteColored & args.ContourLinesEnabled)
					{
						lineColor = step.qqfef.ToArgb();
					}
					else
					{
						lineColor = m_contourLineColor.ToArgb();
					}
					// Every vertex of a Y contour takes the step's maximum value as its height;
					// only X and Z come from the tracer.
					float height = (float)step.m_dMaxValue;
					List<eexdx[]> lines = contourTracer.kufpd(step.m_dMaxValue);
					if (lines == null)
					{
						return;
					}

					List<Vector3[]> contourVertices = new List<Vector3[]>(lines.Count);
					List<Matrix> sphereMatrices = new List<Matrix>();
					// Null lines are skipped. With spheres on, every vertex also gets a
					// translation matrix.
					foreach (eexdx[] line in lines)
					{
						if (line != null)
						{
							int pointCount = line.Length;
							Vector3[] lineVertices = new Vector3[pointCount];
							for (int k = 0; k < pointCount; k++)
							{
								lineVertices[k].X = (float)line[k].nhdch;
								lineVertices[k].Y = height;
								lineVertices[k].Z = (float)line[k].nhdci;
								if (drawSpheres)
								{
									sphereMatrices.Add(Matrix.Translation(lineVertices[k]));
								}
							}
							contourVertices.Add(lineVertices);
						}
					}
					if (drawSpheres)
					{
						m_contourLineMatrices[stepIndex] = sphereMatrices.ToArray();
					}

					// Segments are counted as points minus one per line, and a one-point line adds
					// none. Example: lines of 5 and 1 points give 4 segments.
					int segmentCount = 0;
					foreach (Vector3[] lineVertices in contourVertices)
					{
						if (lineVertices.Length > 1)
						{
							segmentCount += lineVertices.Length - 1;
						}
					}
					// Unlike the wireframe, contour lines use the offset even when
					// m_bIgnoreWireframeOffset is set.
					SharpDX.Vector3 wireframeOffset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
					qqfed.m_rd.MakeSurfaceSeriesContourLineDrawData3D(ref m_drawDataContourLines[stepIndex], segmentCount, contourVertices, lineColor, m_dContourLineWidth, wireframeOffset, args.SphereRadius);
				}
				#endregion
			}
			else
			{
				#region Contours by value
				int stepCount = m_palette.m_listSteps.Count;
				DrawData.Dispose((object)m_drawDataContourLines);
				// The value path disposes an old sphere as a Direct3D9 mesh when it is one, and
				// otherwise through DrawData.Dispose.
				if (m_contourLineSphere != null)
				{
					if (m_contourLineSphere is SharpDX.Direct3D9.Mesh)
					{
						(m_contourLineSphere as SharpDX.Direct3D9.Mesh).Dispose();
					}
					else
					{
						DrawData.Dispose(m_contourLineSphere);
					}
				}
				bool drawSpheres = !(m_dContourLineWidth <= 1.0);
				int sphereSegments = (int)(20.0 * args.SphereRadius);
				if (sphereSegments < 3)
				{
					sphereSegments = 3;
				}
				if (drawSpheres && args.SphereRadius != 0.0)
				{
					m_contourLineSphere = qqfed.m_rd.CreateSphere((float)args.SphereRadius, sphereSegments, sphereSegments);
				}
				m_contourLineMatrices = new Matrix[stepCount][];
				m_drawDataContourLines = new DrawData[stepCount];

				double[][] values = new double[gridSizeX][];
				// Values are read column by column in parallel, and each task writes only its own
				// column array.
				Parallel.For(0, gridSizeX, eexgo.kdxmq, ReadColumnValues);

				int paletteStepCount = m_palette.m_listSteps.Count;
				if (paletteStepCount == 0)
				{
					return;
				}
				double tolerance = (m_palette.m_listSteps[paletteStepCount - 1].m_dMaxValue - m_palette.m_listSteps[0].m_dMaxValue) / Math.Pow(2, 24);
				// This tracer gets the world vertices together with the raw values, and its lines
				// carry full X, Y and Z, so these contours follow the surface height instead of
				// sitting at one level.
				eexdz contourTracer = new eexdz(args.Vertices, values, tolerance);
				Parallel.For(0, paletteStepCount, eexgo.kdxmq, CreateStepContours);

				void ReadColumnValues(int column)
				{
					values[column] = new double[args.RowCount];
					for (int row = 0; row < args.RowCount; row++)
					{
						values[column][row] = m_data[column, row].Value;
					}
				}

				void CreateStepContours(int stepIndex)
				{
					PaletteStep step = m_palette.m_listSteps[stepIndex];
					int lineColor;
					if (args.PaletteColored & args.ContourLinesEnabled)
					{
						lineColor = step.qqfef.ToArgb();
					}
					else
					{
						lineColor = m_contourLineColor.ToArgb();
					}
					List<SeriesPoint3D[]> lines = contourTracer.kufpe(step.m_dMaxValue);
					if (lines == null)
					{
						return;
					}

					List<Vector3[]> contourVertices = new List<Vector3[]>(lines.Count);
					List<Matrix> sphereMatrices = new List<Matrix>();
					foreach (SeriesPoint3D[] line in lines)
					{
						if (line != null)
						{
							int pointCount = line.Length;
							Vector3[] lineVertices = new Vector3[pointCount];
							for (int k = 0; k < pointCount; k++)
							{
								lineVertices[k].X = (float)line[k].X;
								lineVertices[k].Y = (float)line[k].Y;
								lineVertices[k].Z = (float)line[k].Z;
								if (drawSpheres)
								{
									sphereMatrices.Add(Matrix.Translation(lineVertices[k]));
								}
							}
							contourVertices.Add(lineVertices);
						}
					}
					if (drawSpheres)
					{
						m_contourLineMatrices[stepIndex] = sphereMatrices.ToArray();
					}

					int segmentCount = 0;
					foreach (Vector3[] lineVertices in contourVertices)
					{
						if (lineVertices.Length > 1)
						{
							segmentCount += lineVertices.Length - 1;
						}
					}
					SharpDX.Vector3 wireframeOffset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
					qqfed.m_rd.MakeSurfaceSeriesContourLineDrawData3D(ref m_drawDataContourLines[stepIndex], segmentCount, contourVertices, lineColor, m_dContourLineWidth, wireframeOffset, args.SphereRadius);
				}
				#endregion
			}
		}

		/// <inheritdoc />
		internal override void xvryd(object sender, object source, uint flags, string propertyName)
		{
			// Flag 4096 makes the palette run xbpdv first. Flags 32 and 64 are then always added,
			// so even a call with 0 reaches the base with 96.
			if ((flags & 4096u) == 4096u)
			{
				m_palette.xbpdv();
			}
			flags |= 32u;
			flags |= 64u;

			base.xvryd(this, source, flags, propertyName);
		}

		/// <summary>
		/// Copies properties.
		/// </summary>
		internal override bool ylogk(IChartNodeInt owner)
		{
			// Each child is handed this series through ylogk. The result is true if the base or
			// any child returned true; null children are skipped.
			bool result = base.ylogk(owner);

			if (m_palette != null) result |= m_palette.ylogk(this);
			if (m_lineStyleWireframe != null) result |= m_lineStyleWireframe.ylogk(this);
			if (m_wireframeOffset != null) result |= m_wireframeOffset.ylogk(this);
			if (m_title != null) result |= m_title.ylogk(this);
			if (m_bitmapFill != null) result |= m_bitmapFill.ylogk(this);

			return result;
		}

		/// <summary>
		/// Returns true if surface grid size is small enough for the surface to be held in GPU index buffers.
		/// </summary>
		public bool CheckSurfaceSizeForGPU(int gridSizeX, int gridSizeZ)
		{
			// The index count is six per cell. Example: a 100 by 100 grid has 99 * 99 * 2 = 19602
			// triangles and 58806 indices, accepted only if IndexBufferMaxSize is at least that.
			// Without an owner or an engine the answer is false.
			int polygonCount_X = gridSizeX - 1;
			int polygonCount_Z = gridSizeZ - 1;
			int iTriangleCount = polygonCount_X * polygonCount_Z * 2;
			int iIndexCount = iTriangleCount * 3;

			if (qqfed == null)
			{
				return false;
			}
			if (qqfed.m_rd == null)
			{
				return false;
			}

			return qqfed.m_rd.IndexBufferMaxSize() >= iIndexCount;
		}

		/// <summary>
		/// Checks if the the give screen point is over the series surface.
		/// </summary>
		/// <param name="x">The screen X-position.</param>
		/// <param name="y">The screen Y-position.</param>
		/// <param name="hitColumnIndex">If the cursor is over the series, this returns the column index. Otherwise returns -1.</param>
		/// <param name="hitRowIndex">If the cursor is over the series, this returns the row index. Otherwise returns -1.</param>
		/// <returns>True, if cursor is over the series.</returns>
		public bool IsPositionOver(int x, int y, out int hitColumnIndex, out int hitRowIndex, bool useDIP = false)
		{
			// Both indices start at -1, so an early false leaves them meaning no hit.
			hitColumnIndex = -1;
			hitRowIndex = -1;

			if (qqfed == null || qqfed.dsuxv == null)
			{
				return false;
			}

			if (useDIP) { UserInteractiveObject.ggtcf(ref x, ref y); }

			// The screen point becomes a pick ray through dsuxv.lqesu, and the hit distance is
			// stored in m_fHitDistance.
			Ray ray = qqfed.dsuxv.lqesu(new Vector2(x, y));

			// With useDIP false, HitTestSurface fails at once while m_bUserInteraction is off.
			return HitTestSurface(x, y, ray, out m_fHitDistance, out hitColumnIndex, out hitRowIndex, useDIP, false);
		}

		/// <summary>
		/// Checks is the user interactive device over the series.
		/// </summary>
		/// <param name="x">User interactive X.</param>
		/// <param name="y">User interactive Y.</param>
		/// <param name="ray">Ray through 3D scene to indicate the point in 3D where the user has done the user interactive gesture.</param>
		/// <returns>True, if position is over the series.</returns>
		internal override bool IsPositionOver(int x, int y, Ray ray, out float distance, bool inputOverride = false)
		{
			m_fHitDistance = float.NaN;

			// While qqggw is set, the hit cell goes to locals so the trace cell does not move, and
			// a miss clears the trace to -1. Otherwise HitTestSurface writes straight into
			// m_iTraceColumn and m_iTraceRow.
			if (qqggw)//Mouse drawing gesture
			{
				int col = -1;
				int row = -1;
				if (HitTestSurface(x, y, ray, out distance, out col, out row, false, inputOverride))
				{
					m_fHitDistance = distance;

					return true;
				}

				m_iTraceColumn = -1;
				m_iTraceRow = -1;
				return false;
			}
			else
			{
				if (HitTestSurface(x, y, ray, out distance, out m_iTraceColumn, out m_iTraceRow, false, inputOverride))
				{
					m_fHitDistance = distance;

					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Checks if the the give screen point is over the series surface.
		/// </summary>
		/// <param name="x">The screen X-position.</param>
		/// <param name="y">The screen Y-position.</param>
		/// <param name="hitColumnIndex">If the cursor is over the series, this returns the column index. Otherwise returns -1.</param>
		/// <param name="hitRowIndex">If the cursor is over the series, this returns the row index. Otherwise returns -1.</param>
		/// <returns>True, if cursor is over the series.</returns>
		internal bool HitTestSurface(int x, int y, Ray ray, out float distance, out int hitColumnIndex, out int hitRowIndex, bool useDIP, bool inputOverride = false)
		{
			// Prefers the live surface draw data, then the cache, for a ray-triangle test in the
			// engine. Without either, it falls back to SolveNearestDataPointByCoord and reuses
			// m_fHitDistance as the distance. A hit needs a distance below float.MaxValue and both
			// indices at 0 or more.
			distance = -1;
			hitColumnIndex = -1;
			hitRowIndex = -1;

			if (!useDIP && !m_bUserInteraction)
			{
				return false;//Surfaces do not accept mouse events if they are not rendered!
			}

            float dist = 0;

			int cols = 0;
			int iTriangleCount = 0;
			int iIndexCount = 0;

			if (m_data != null)
			{
				// cols is one less than the column count. For a 10-column grid it is 9, giving 18
				// triangles and the 54 indices passed to the engine.
				cols = m_data.GetLength(0) - 1;

				iTriangleCount = 2 * cols;
				iIndexCount = 3 * iTriangleCount;
			}

			DrawData drawData = null;
			if (m_drawDataSurface != null)
			{
				drawData = m_drawDataSurface;
			}
			else if (m_drawDataSurfaceCache != null)
			{
				drawData = m_drawDataSurfaceCache;
			}
			
			if (drawData != null)
			{
				//Ray-Triangle Intersection!
				qqfed.m_rd.IsMouseOverSurfaceSeries3D(drawData, x, y, ray, iIndexCount, out dist, out hitColumnIndex, out hitRowIndex);
			}
			else
			{
				SurfacePoint nearestPoint;
				SolveNearestDataPointByCoord(x, y, out nearestPoint, out hitColumnIndex, out hitRowIndex);
				dist = m_fHitDistance;
			}

			distance = dist;
			return dist < float.MaxValue && hitColumnIndex >= 0 && hitRowIndex >= 0;//dist is set to float.maxvalue if no intersection was seen.
		}

		/// <summary>
		/// Return nearest surface data point by given screen coordinates.
		/// </summary>
		/// <remarks>This function supports the mouse interactive functions of the library and the mouse events.</remarks>
		/// <param name="xCoordinate">The screen X coordinate.</param>
		/// <param name="yCoordinate">The screen Y coordinate.</param>
		/// <param name="nearestPoint">The nearest point.</param>
		/// <param name="columnIndex">The column index.</param>
		/// <param name="rowIndex">The row index.</param>
		/// <returns>True, if a nearest point was found.</returns>
		public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out SurfacePoint nearestPoint, out int columnIndex, out int rowIndex)
		{
			#region Argument validation
			nearestPoint = new SurfacePoint();
			columnIndex = -1;
			rowIndex = -1;

			if (m_data == null)
			{
				return false;
			}
			if (qqfed == null)
			{
				return false;
			}
			#endregion

			// Screen coordinates are scaled by qqfed.dsvbr and dsvbs. m_bUserInteraction is then
			// forced on so that HitTestSurface does not refuse the test, and the finally block
			// restores it on every exit path.
			xCoordinate = (int)(xCoordinate * qqfed.dsvbr);
			yCoordinate = (int)(yCoordinate * qqfed.dsvbs);

			int hitColumnIndex;
			int hitRowIndex;

            bool tempEventRegister = m_bUserInteraction;
			m_bUserInteraction = true;
			try
			{
				// The draw data is rebuilt first when either the surface or its cache is missing.
				if (m_drawDataSurface == null || m_drawDataSurfaceCache == null)
				{
					ConvertDataPoints();
				}

				if (IsPositionOver(xCoordinate, yCoordinate, out hitColumnIndex, out hitRowIndex, false))
				{
					// The hit cell's corners are gathered: two for a waterfall, (c, r) and (c + 1,
					// r), and otherwise four going round the cell.
					bool isWaterfall = this is WaterfallSeries3D;
					SurfacePoint[] surfaceTriangle = new SurfacePoint[isWaterfall ? 2 : 4];
					surfaceTriangle[0] = m_data[hitColumnIndex, hitRowIndex];
					surfaceTriangle[1] = m_data[hitColumnIndex + 1, hitRowIndex];
					if (!isWaterfall)
					{
						surfaceTriangle[2] = m_data[hitColumnIndex + 1, hitRowIndex + 1];
						surfaceTriangle[3] = m_data[hitColumnIndex, hitRowIndex + 1];
					}

					// A grid series takes positions from its ranges instead of the stored X and Z.
					// Example: XMin 0, XMax 10 and SizeX 6 give a step of 2, so column 2 maps to X
					// 4 and column 3 to X 6.
					if (this is SurfaceGridSeries3D)
					{
						SurfaceGridSeries3D sgs = this as SurfaceGridSeries3D;
						double sizeX = (sgs.m_dXMax - sgs.m_dXMin) / (sgs.m_iSizeX - 1);
						double sizeZ = (sgs.m_dZMax - sgs.m_dZMin) / (sgs.m_iSizeZ - 1);

						surfaceTriangle[0].X = sgs.m_dXMin + (hitColumnIndex * sizeX);
						surfaceTriangle[0].Z = sgs.m_dZMin + (hitRowIndex * sizeZ);
						surfaceTriangle[1].X = sgs.m_dXMin + ((hitColumnIndex + 1.0) * sizeX);
						surfaceTriangle[1].Z = sgs.m_dZMin + (hitRowIndex * sizeZ);
						surfaceTriangle[2].X = sgs.m_dXMin + ((hitColumnIndex + 1.0) * sizeX);
						surfaceTriangle[2].Z = sgs.m_dZMin + ((hitRowIndex + 1.0) * sizeZ);
						surfaceTriangle[3].X = sgs.m_dXMin + (hitColumnIndex * sizeX);
						surfaceTriangle[3].Z = sgs.m_dZMin + ((hitRowIndex + 1.0) * sizeZ);
					}

					// The corner nearest on screen becomes the returned point, while the returned
					// indices stay those of the cell.
					int nearestTriangleIndex = FindNearestPointIndex(this, surfaceTriangle, xCoordinate, yCoordinate);
					if (nearestTriangleIndex < 0)
					{
						return false;
					}
					nearestPoint = surfaceTriangle[nearestTriangleIndex];

					columnIndex = hitColumnIndex;
					rowIndex = hitRowIndex;

					return true;
				}
			}
			finally
			{
				m_bUserInteraction = tempEventRegister;
			}
			return false;
		}

		internal int FindNearestPointIndex(SeriesBase3D series3d, SurfacePoint[] surfaceTriangle, double xCoordinate, double yCoordinate)
		{
			// Compares squared screen distances, which keep the same order as true distances
			// without a square root; a tie keeps the earlier point. Returns -1 for an empty array
			// or when the owner or its view is missing.
			if (qqfed == null)
			{
				return -1;
			}

			if (qqfed.m_view3D == null)
			{
				return -1;
			}

			int iPoints = surfaceTriangle.Length;

			double minDist = double.MaxValue;
			int iIndex = -1;

			for (int i = 0; i < iPoints; i++)
			{
				PointInt iPt = qqfed.m_view3D.ConvertSeriesValueToScreenCoord(series3d, surfaceTriangle[i].X, surfaceTriangle[i].Y, surfaceTriangle[i].Z);
				double xValue = iPt.X;
				double yValue = iPt.Y;
				double dist = ((yValue - yCoordinate) * (yValue - yCoordinate)) + ((xValue - xCoordinate) * (xValue - xCoordinate));
				if (dist < minDist)
				{
					minDist = dist;
					iIndex = i;
				}
			}

			return iIndex;
		}

		/// <summary>
		/// Set surface height data based on bitmap pixel hue.
		/// </summary>
		/// <param name="xMin">The minimum X for output series.</param>
		/// <param name="xMax">The maximum X.</param>
		/// <param name="yMin">The minimum Y.</param>
		/// <param name="yMax">The maximum Y.</param>
		/// <param name="zMin">The minimum Z.</param>
		/// <param name="zMax">The maximum Z.</param>
		/// <param name="bitmap">The bitmap to sample.</param>
		/// <param name="options">Bitmap antialiasing options.</param>
		/// <returns>If success.</returns>
		public bool SetHeightDataFromBitmap(double xMin, double xMax, double yMin, double yMax, double zMin, double zMax, System.Drawing.Bitmap bitmap, BitmapAntialiasOptions options, bool setNegativeInfinityForAlpha0)
		{
			// Every pixel becomes one point, so the grid is width by height, and bitmaps narrower
			// or shorter than 2 pixels are refused. Brightness maps to Y as yMin + (yMax - yMin) *
			// (R + G + B) / 765: white gives yMax, black gives yMin, and mid gray 128 gives yMin
			// plus about 0.502 of the span.
			if (bitmap == null)
			{
				return false;
			}
			int iWidth = bitmap.Width;
			int iHeight = bitmap.Height;

			if (iWidth < 2)
			{
				return false;
			}
			if (iHeight < 2)
			{
				return false;
			}

			// A grid series also gets its X and Z ranges set before the data.
			if (this as SurfaceGridSeries3D != null)
			{
				(this as SurfaceGridSeries3D).SetRangesXZ(xMin, xMax, zMin, zMax);
			}

			IBitmapData bitmapData = ChartTools.wxpld(bitmap, options);

			lock (m_lockData)
			{
				SurfacePoint[,] surfaceData = new SurfacePoint[iWidth, iHeight];
				// m_data is swapped for the new array inside the lock, before the array is filled.
				this.m_data = surfaceData;

				byte[] bits = bitmapData.GetData(false);
				int stride = bitmapData.GetStride();

				int iX, iY;
				byte iBlue;
				byte iGreen;
				byte iRed;
				byte iAlpha;

				// Rows are flipped: bitmap row 0 fills data row height - 1 at Z = zMax. Example:
				// with height 3, zMin 0 and zMax 10, bitmap row 0 goes to row 2 at Z 10 and bitmap
				// row 2 goes to row 0 at Z 0.
				int iValueY = iHeight - 1;

				double data3DX = 0;
				double data3DY = 0;
				double data3DZ = 0;

				for (iY = 0; iY < iHeight; iY++)
				{
					data3DZ = zMin + ((zMax - zMin) * iValueY) / (iHeight - 1);

					for (iX = 0; iX < iWidth; iX++)
					{
						data3DX = xMin + ((xMax - xMin) * iX) / (iWidth - 1);

						// Each pixel is read as four bytes in blue, green, red, alpha order, with
						// the row offset taken from the stride.
						iBlue = bits[(iY * stride) + (iX * 4) + 0];
						iGreen = bits[(iY * stride) + (iX * 4) + 1];
						iRed = bits[(iY * stride) + (iX * 4) + 2];
						iAlpha = bits[(iY * stride) + (iX * 4) + 3];

						// With the flag set, fully transparent pixels get negative infinity as Y
						// instead of a brightness height.
						if (iAlpha == 0 & setNegativeInfinityForAlpha0)
						{
							data3DY = double.NegativeInfinity;
						}
						else
						{
							data3DY = yMin + ((yMax - yMin) * (iRed + iBlue + iGreen)) / 765d; //= 3 x 255
						}

						// The pixel's own color, alpha included, is stored on the point.
						surfaceData[iX, iValueY] = new SurfacePoint(data3DX, data3DY, data3DZ, System.Drawing.Color.FromArgb(iAlpha, iRed, iGreen, iBlue));
					}

					iValueY--;
				}

				m_iSizeX = iWidth;
				m_iSizeZ = iHeight;
			}

			xvryd(this, this, 32u, "");
			return true;
		}

		internal override bool pchkb(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray ray, eexej traceLogic)
		{
			// The trace cell is saved before the base handles the event so that HandleOver can
			// compare against it. With AllowCellTrace on, traceLogic is replaced by eexej.kgptj,
			// and qqggw is cleared before the base call.
			m_iPreviousTraceColumn = m_iTraceColumn;
			m_iPreviousTraceRow = m_iTraceRow;

			if (m_bTraceMouseCell)
			{
				traceLogic = eexej.kgptj;
			}

			qqggw = false;

			bool handle = base.pchkb(args, eventType, ray, traceLogic);

			return handle;
		}

		/// <summary>
		/// User interactive device is over us!
		/// </summary>
		protected override void HandleOver()
		{
			base.HandleOver();

			// TraceCellChanged fires only when the cell differs from the one saved in pchkb, a
			// handler is attached and xcxeb on qqfed returns true. The handler is invoked through
			// qqfed.khrld.
			if (m_iTraceColumn != m_iPreviousTraceColumn || m_iTraceRow != m_iPreviousTraceRow)
			{
				if (TraceCellChanged != null && ExtensionsClass.xcxeb(qqfed, false))
				{
					qqfet = true;
					TraceCellChangedEventArgs args = new TraceCellChangedEventArgs();
					args.Series = this;
					args.NewColumn = m_iTraceColumn;
					args.NewRow = m_iTraceRow;
					qqfed.khrld(TraceCellChanged, new object[] { this, args });
				}
			}
		}

		/// <summary>
		/// Get points count in series.
		/// </summary>
		internal override int qqhgk()
		{
			// Counts all points, columns times rows, or 0 without data.
			if (m_data != null)
			{
				return m_data.Length;
			}
			return 0;
		}

		/// <summary>
		/// Get point by linear index, running through the columns of each row.
		/// </summary>
		internal override PointDouble3D pchkh(int index)
		{
			// Uses a row-major index: column = index % column count and row = index / column
			// count. Example: with 3 columns, index 7 is column 1, row 2. Without data the result
			// is three double.MinValue values.
			int xCount = m_data != null ? m_data.GetLength(0) : 0;
			if ((m_data != null) && (xCount > 0))
			{
				int xsCount = xCount;
				int xCol = index % xsCount;
				int yCol = index / xsCount;
				return new PointDouble3D(m_data[xCol, yCol].X, m_data[xCol, yCol].Y, m_data[xCol, yCol].Z);
			}

			return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
		}

		internal static IntensityFillStyle ToIntensityFillStyle(SurfaceFillStyle fillStyle)
		{
			// Bitmap and None both map to None, and both paletted styles map to Paletted, so
			// ToSurfaceFillStyle cannot always restore the original value.
			switch (fillStyle)
			{
				case SurfaceFillStyle.Bitmap:
					{
						return IntensityFillStyle.None;
					}
				case SurfaceFillStyle.FromSurfacePoints:
					{
						return IntensityFillStyle.FromSurfacePoints;
					}
				case SurfaceFillStyle.None:
					{
						return IntensityFillStyle.None;
					}
				case SurfaceFillStyle.PalettedByY:
					{
						return IntensityFillStyle.Paletted;
					}
				case SurfaceFillStyle.PalettedByValue:
					{
						return IntensityFillStyle.Paletted;
					}
				case SurfaceFillStyle.Toned:
					{
						return IntensityFillStyle.Toned;
					}
				default:
					{
						return IntensityFillStyle.None;
					}
			}
		}

		internal static SurfaceFillStyle ToSurfaceFillStyle(IntensityFillStyle fillStyle)
		{
			// Paletted comes back as PalettedByY, and anything unknown comes back as None.
			switch (fillStyle)
			{
				case IntensityFillStyle.FromSurfacePoints:
					{
						return SurfaceFillStyle.FromSurfacePoints;
					}
				case IntensityFillStyle.None:
					{
						return SurfaceFillStyle.None;
					}
				case IntensityFillStyle.Paletted:
					{
						return SurfaceFillStyle.PalettedByY;
					}
				case IntensityFillStyle.Toned:
					{
						return SurfaceFillStyle.Toned;
					}
				default:
					{
						return SurfaceFillStyle.None;
					}
			}
		}

		internal virtual void GetCellCorners(int column, int row, out double x1, out double y1, out double z1, out double x2, out double y2, out double z2, out double x3, out double y3, out double z3, out double x4, out double y4, out double z4, out double value1, out double value2, out double value3, out double value4)
		{
			// This version gives NaN for every output; GetNearestDataPoint gets real corners only
			// from a derived override.
			x1 = y1 = z1 = x2 = y2 = z2 = x3 = y3 = z3 = x4 = y4 = z4 = value1 = value2 = value3 = value4 = double.NaN;
		}

		internal override ColorRD uxrwv()
		{
			// Picks a color for the cursor cell from the fill style. Paletted styles look up
			// m_dCursorValue, Toned returns the tone color, Bitmap samples the fill image and
			// FromSurfacePoints returns the point color; None falls through to the wireframe type.
			// It reads m_iCursorColumn and m_iCursorRow as GetNearestDataPoint left them.
			SurfaceFillStyle enumStyle = m_fillStyle;
			if (enumStyle == SurfaceFillStyle.PalettedByY || enumStyle == SurfaceFillStyle.PalettedByValue)
			{
				System.Drawing.Color colorSurface;
				m_palette.GetColorByValue(m_dCursorValue, out colorSurface);
				return ExtensionsClass.xcxbf(colorSurface);
			}
			else if (enumStyle == SurfaceFillStyle.Toned)
			{
				return m_toneColor;
			}
			else if (enumStyle == SurfaceFillStyle.Bitmap)
			{
				SizeFloat imgSize = m_bitmapFill.qqfdy.GetSize();
				// The cell is scaled to an image pixel. Example: a 200-pixel-wide image with SizeX
				// 50 and cursor column 10 gives pixel X 40, read at stride * y + 40 * 4 in B, G,
				// R, A order.
				int imgDataOffsetX = (int)(imgSize.Width * m_iCursorColumn / m_iSizeX);
				int imgDataOffsetY = (int)(imgSize.Height * m_iCursorRow / m_iSizeZ);
				int imgPixelIndex = m_bitmapFill.qqfdy.GetStride() * imgDataOffsetY + imgDataOffsetX * 4;
				byte[] imgData = m_bitmapFill.qqfdy.GetData(false);
				byte colorB = imgData[imgPixelIndex];
				byte colorG = imgData[imgPixelIndex + 1];
				byte colorR = imgData[imgPixelIndex + 2];
				return ColorRD.FromArgb(imgData[imgPixelIndex + 3], colorR, colorG, colorB);
			}
			else if (enumStyle == SurfaceFillStyle.FromSurfacePoints)
			{
				return (ColorRD)m_data[m_iCursorColumn, m_iCursorRow].Color;
			}
			else
			{
				//None
				SurfaceWireframeType3D enumWireframeType = m_wireframeType;
				if (enumWireframeType == SurfaceWireframeType3D.WireframePalettedByY || enumWireframeType == SurfaceWireframeType3D.WireframePalettedByValue || enumWireframeType == SurfaceWireframeType3D.DotsPalettedByY || enumWireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
				{
					System.Drawing.Color colorSurface;
					m_palette.GetColorByValue(m_dCursorValue, out colorSurface);
					return ExtensionsClass.xcxbf(colorSurface);
				}
				else if (enumWireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || enumWireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
				{
					return (ColorRD)m_data[m_iCursorColumn, m_iCursorRow].Color;
				}
				else if (enumWireframeType == SurfaceWireframeType3D.Wireframe || enumWireframeType == SurfaceWireframeType3D.Dots)
				{
					return m_lineStyleWireframe.qqfef;
				}
				else
				{
					// Any other wireframe type returns Transparent.
					return ColorRD.Transparent;
				}
			}
		}

		/// <summary>
		/// Gets the values of the series surface point under the given screen point.
		/// </summary>
		/// <param name="point">The screen point.</param>
		/// <param name="dataCursor">The data cursor.</param>
		/// <param name="nearestPoint">The screen point, if the surface was hit.</param>
		/// <param name="distance">The distance in pixels.</param>
		/// <returns>The nearest point.</returns>
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat point, Arction.WinForms.Charting.DataCursor.DataCursor dataCursor, out PointFloat nearestPoint, out float distance)
		{
			// Hit-tests with useDIP true, so it works without m_bUserInteraction, then intersects
			// the pick ray with the cell's two triangles to find the exact point. A hit on either
			// triangle sets the cursor cell and m_dCursorValue.
			distance = float.MaxValue;
			nearestPoint = PointFloat.NaN;

			// Reset here so that a miss leaves NaN for uxrwv.
			m_dCursorValue = double.NaN;
			if (!m_bVisible || !m_bEnableCursorTracking)
			{
				// A hidden or untracked series returns PointDouble3D.wbyvs with distance
				// float.MaxValue.
				return PointDouble3D.wbyvs;
			}

			PointDouble3D retValue = PointDouble3D.wbyvs;

			Ray ray = qqfed.dsuxv.lqesu(ExtensionsClass.xcxhb(point));

			float dist;
			int col, row;
			HitTestSurface((int)point.X, (int)point.Y, ray, out dist, out col, out row, true, false);

			// Indices at 0 or more mean a cell was found, whatever HitTestSurface returned.
			// Distance then becomes 0 and nearestPoint becomes the input point, even when neither
			// triangle is crossed.
			if (0 <= col && 0 <= row)
			{
				View3D view = qqfec as View3D;

				double xs, ys, zs, xus, yus, zus, xsu, ysu, zsu, xss, yss, zss, v1, v2, v3, v4;
				// The first triangle uses the first, second and third corners returned here; the
				// second triangle swaps the first corner for the fourth.
				GetCellCorners(col, row, out xs, out ys, out zs, out xus, out yus, out zus, out xsu, out ysu, out zsu, out xss, out yss, out zss, out v1, out v2, out v3, out v4);

				PointDouble3D pointSU = view.ConvertSeriesValueTo3DWorldCoord(this, xs, ys, zs);
				PointDouble3D pointUS = view.ConvertSeriesValueTo3DWorldCoord(this, xus, yus, zus);
				PointDouble3D pointSS = view.ConvertSeriesValueTo3DWorldCoord(this, xss, yss, zss);
				PointDouble3D pointUU = view.ConvertSeriesValueTo3DWorldCoord(this, xsu, ysu, zsu);

				Vector3 su = new Vector3((float)pointSU.X, (float)pointSU.Y, (float)pointSU.Z);
				Vector3 us = new Vector3((float)pointUS.X, (float)pointUS.Y, (float)pointUS.Z);
				Vector3 uu = new Vector3((float)pointUU.X, (float)pointUU.Y, (float)pointUU.Z);

				Vector3 intersectionPoint;
				if (
					//Intersect triangle left:
					ray.Intersects(ref su, ref us, ref uu, out intersectionPoint)
					)
				{
					retValue = view.Convert3DWorldCoordToSeriesValue(this, intersectionPoint.X, intersectionPoint.Y, intersectionPoint.Z);
					this.m_iCursorColumn = col;
					this.m_iCursorRow = row;

					// PalettedByValue uses the mean of the four corner values, so 1, 2, 3 and 6
					// give 3. Other styles turn the hit's world Y back into a Y-axis value.
					if (m_fillStyle == SurfaceFillStyle.PalettedByValue)
					{
						m_dCursorValue = (v1 + v2 + v3 + v4) / 4;//Calculate the avarage value of all 4 points...
					}
					else
					{
						m_dCursorValue = qqfpy.World3DCoordToValue(intersectionPoint.Y);
					}
				}
				else
				{
					//Because surface consist of two triangles we need to check if we hit the other one...
					uu = new Vector3((float)pointUU.X, (float)pointUU.Y, (float)pointUU.Z);
					us = new Vector3((float)pointUS.X, (float)pointUS.Y, (float)pointUS.Z);
					Vector3 ss = new Vector3((float)pointSS.X, (float)pointSS.Y, (float)pointSS.Z);
					if (
						//Intersect triangle right:
						ray.Intersects(ref ss, ref us, ref uu, out intersectionPoint)
						)
					{
						this.m_iCursorColumn = col;
						this.m_iCursorRow = row;

						retValue = view.Convert3DWorldCoordToSeriesValue(this, intersectionPoint.X, intersectionPoint.Y, intersectionPoint.Z);

						if (m_fillStyle == SurfaceFillStyle.PalettedByValue)
						{
							m_dCursorValue = (v1 + v2 + v3 + v4) / 4;//Calculate the avarage value of all 4 points...
						}
						else
						{
							m_dCursorValue = qqfpy.World3DCoordToValue(intersectionPoint.Y);
						}
					}
				}

				distance = 0;
				nearestPoint = point;
			}

			return retValue;
		}

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
			// wxpmk must return true for the file before anything is read.
			bool result = ChartTools.wxpmk(file);
            if (!result)
			{
				return false;
			}

			try
			{
                List<SurfacePoint> pointList = new List<SurfacePoint>();

				char cSeparator;
				// Reads the format that SaveToCSV writes: a five-field header, then one X, Y, Z,
				// ARGB line per point, row by row. The delegate returns false for any data line
				// without exactly four fields, and parse exceptions end in the catch with false.
				ChartTools.wxplp(separator, out cSeparator, out _);

				ChartTools.ffgbo Compare = new ChartTools.ffgbo(delegate (string line)
				{
					String[] strValues = line.Split(cSeparator);
					if (strValues.Length != 4)
					{
						return false;
					}

					// The fourth field is parsed as a signed 32-bit integer, the form ToArgb
					// writes.
					int iColorARGB = Int32.Parse(strValues[3]);

					SurfacePoint point = new SurfacePoint();
					point.X = this.bucea(strValues[0]);
					point.Y = this.bucea(strValues[1]);
					point.Z = this.bucea(strValues[2]);
					point.Color = System.Drawing.Color.FromArgb((Byte)((iColorARGB >> 0) & 0xff), (Byte)((iColorARGB >> 24) & 0xff), (Byte)((iColorARGB >> 16) & 0xff), (Byte)((iColorARGB >> 8) & 0xff));
					pointList.Add(point);
					return true;
				});

				Tuple<bool, string> output = ChartTools.wxpmn(file, separator, Compare);

				if (output.Item1)
				{
					String[] headerStrings = output.Item2.Split(cSeparator);
					// A header with a field count other than five rejects the file, after all its
					// lines have already been read.
					if (headerStrings.Length != 5)
					{
						return false;
					}

					// Substring(3) drops the three-character labels Xs: and Zs: that SaveToCSV
					// writes. Example: Xs:4 gives 4.
					string xSubString = headerStrings[0].Substring(3);
					int iSizeX = Int32.Parse(xSubString);

					string zSubString = headerStrings[2].Substring(3);
					int iSizeZ = Int32.Parse(zSubString);

					// The header sizes are kept apart from m_iSizeX and m_iSizeZ, so a count
					// mismatch returns false and leaves the series as it was.
					if (iSizeX * iSizeZ != pointList.Count)
					{
						return false;
					}

					// Points are placed row by row: the first iSizeX lines fill row 0.
					SurfacePoint[,] surfaceDataPoints = new SurfacePoint[iSizeX, iSizeZ];
					int index = 0;
					for (int iZ = 0; iZ < iSizeZ; iZ++)
					{
						for (int iX = 0; iX < iSizeX; iX++)
						{
							surfaceDataPoints[iX, iZ] = pointList[index];
							index++;
						}
					}
					// Assigning through Data updates m_iSizeX and m_iSizeZ and calls xvryd.
					Data = surfaceDataPoints;
					return true;
				}
				// A read that fails on a line leaves the data as it was and reports the failure.
				result = false;
			}
			catch
			{
				result = false;
			}

			return result;
		}

		public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
			bool retValue = false;

			// wxpml runs on the path before the file is created; File.CreateText then overwrites
			// any existing file.
			ChartTools.wxpml(file);
			using (StreamWriter writer = File.CreateText(file))
			{
				// Without data only an empty file is written, and the method still returns true.
				if (m_data != null)
				{
					char delimiter;
					char decSeparator;
					ChartTools.wxplp(separator, out delimiter, out decSeparator);
					// Header example with a semicolon delimiter and a 4 by 3 grid:
					// Xs:4;BaseColor:;Zs:3;Argb:;Pattern:, which gives the five fields LoadFromCSV
					// expects.
					writer.WriteLine("Xs:" + m_iSizeX.ToString() + delimiter.ToString() + "BaseColor:" + delimiter.ToString() + "Zs:" + m_iSizeZ.ToString() + delimiter.ToString() + "Argb:" + delimiter.ToString() + "Pattern:");

					SurfacePoint surfaceData;
					// The loops use m_iSizeX and m_iSizeZ, so these must match the array
					// dimensions. Values go through wxplq with the decimal separator of the chosen
					// format.
					for (int iRow = 0; iRow < m_iSizeZ; iRow++)
					{
						for (int iCol = 0; iCol < m_iSizeX; iCol++)
						{
							surfaceData = m_data[iCol, iRow];
							string strLine = String.Format("{0}" + delimiter + "{1}" + delimiter + "{2}" + delimiter + "{3}", ChartTools.wxplq(surfaceData.X, decSeparator), ChartTools.wxplq(surfaceData.Y, decSeparator), ChartTools.wxplq(surfaceData.Z, decSeparator), ExtensionsClass.xcxbf(surfaceData.Color).ToArgb());
							writer.WriteLine(strLine);
						}
					}
				}
				retValue = true;
			}
			return retValue;
		}

		/// <summary>
		/// Returns string representation.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region Events
		/// <summary>
		/// User interactive device has been moved over to different surface series cell.
		/// </summary>
		[Description("Occurs when the user interactive device has been moved over to a different surface series cell.")]
		public virtual event TraceCellChangedEventHandler TraceCellChanged;
		/// <summary>
		/// User interactive device was moved over to different surface series cell.
		/// </summary>
		[Description("The delegate to use for handlers that receive the TraceCellChangedEvent event.")]
		public delegate void TraceCellChangedEventHandler(object sender, TraceCellChangedEventArgs e);
		#endregion

		#region Properties	
		/// <summary>
		/// Series 3D point data.
		/// </summary>
		[Description("Series 3D point data.")]
		public SurfacePoint[,] Data
		{
			get
			{
				return m_data;
			}
			set
			{
				// The setter takes the array as given. m_iSizeX and m_iSizeZ are updated only for
				// a non-null array, and a grid series gets qqggx set in either case.
				m_data = value;

				if (this is SurfaceGridSeries3D)
					(this as SurfaceGridSeries3D).qqggx = true;

				m_bMinMaxCalculated = false;
				if (m_data != null)
				{
					m_iSizeX = m_data.GetLength(0);
					m_iSizeZ = m_data.GetLength(1);
				}

				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Height (Y-axis value range) for fast contour zones. The fast contour zone is a contour line equivalent.
		/// </summary>
		[Description("Height (Y-axis value range) for fast contour zones. The fast contour zone is a contour line equivalent.")]
		[DefaultValue(typeof(double), "1")]
		public double FastContourZoneHeight
		{
			get
			{
				return m_dFastContourZoneRange;
			}
			set
			{
				if (value < 0.0)
				{
					value = 0.0;
				}

				m_dFastContourZoneRange = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Surface fill color saturation.
		/// </summary>
		[Description("Surface fill color saturation.")]
		[DefaultValue(typeof(double), "50")]
		public double ColorSaturation
		{
			get
			{
				return m_dColorSaturation;
			}
			set
			{
				// Example: 150 is stored as 100, and -3 is stored as 0.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 100.0)
				{
					value = 100.0;
				}

				m_dColorSaturation = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Suppress all light calculations on this surface series.
		/// </summary>
		[Description("Suppress all light calculations on this surface series.")]
		[DefaultValue(false)]
		public bool SuppressLighting
		{
			get
			{
				return m_bSuppressLighting;
			}
			set
			{
				m_bSuppressLighting = value;
				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Wireframe line style.
		/// </summary>
		[Description("Wireframe line style.")]
		public LineStyle3D WireframeLineStyle
		{
			get
			{
				return m_lineStyleWireframe;
			}
			set
			{
				LineStyle3DSetter(value);
				// 96 is flags 32 and 64 together, the same pair that xvryd adds anyway.
				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Disable depth buffer test. Disabling this improves performance, but may cause erroneous painting order of objects.
		/// </summary>
		[Description("Disable depth buffer test. Disabling this improves performance, but may cause erroneous painting order of objects.")]
		[DefaultValue(false)]
		public bool DisableDepthTest
		{
			get
			{
				return m_bDisableZTest;
			}
			set
			{
				m_bDisableZTest = value;
				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Drawing order related to PointLineSeries.
		/// </summary>
		[Description("Drawing order related to PointLineSeries.")]
		[DefaultValue(SurfaceRenderingOrder.AfterPointLineSeries)]
		public SurfaceRenderingOrder RenderingOrder
		{
			get
			{
				return m_renderingOrder;
			}
			set
			{
				m_renderingOrder = value;

				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Allow tracing of the surface cell when user interactive device is over.
		/// </summary>
		[Description("Allow tracing of the surface cell when user interactive device is over.")]
		[DefaultValue(true)]
		public bool AllowCellTrace
		{
			get
			{
				return m_bTraceMouseCell;
			}
			set
			{
				m_bTraceMouseCell = value;
				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Wireframe shift amount from fill.
		/// </summary>
		[Description("Wireframe shift amount from fill.")]
		public PointDoubleXYZ WireframeOffset
		{
			get
			{
				return m_wireframeOffset;
			}
			set
			{
				// Calls no xvryd, unlike the other property setters here.
				PointDouble3DSetter(value);
			}
		}

		/// <summary>
		/// Solid fill tone color.
		/// </summary>
		[Description("Solid fill tone color.")]
		[DefaultValue(typeof(System.Drawing.Color), "White")]
		public System.Drawing.Color ToneColor
		{
			get
			{
				return m_toneColorUI;
			}
			set
			{
				m_toneColorSetter(value);

				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Color palette for Y value information.
		/// </summary>
		[Description("Color palette for Y value information.")]
		public ValueRangePalette ContourPalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				// A null value installs a new default palette, and the palette previously held is
				// disposed.
				ValueRange3DSetter(value);

				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Base color for filling.
		/// </summary>
		[Description("Base color for filling.")]
		public System.Drawing.Color BaseColor
		{
			get
			{
				return m_baseColorUI;
			}
			set
			{
				m_baseColorSetter(value);

				xvryd(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Contour line color.
		/// </summary>
		[Description("Contour line color.")]
		[DefaultValue(typeof(System.Drawing.Color), "Black")]
		public System.Drawing.Color ContourLineColor
		{
			get
			{
				return m_colorContourLineUI;
			}
			set
			{
				m_contourLineColorSetter(value);

				xvryd(this, this, 64u, "");
			}
		}

		/// <summary>
		/// Initial value for data Y. Clears the series. It is applied when creating or resizing Data array.
		/// </summary>
		[Description("Initial value for data Y. Clears the series. It is applied when creating or resizing Data array.")]
		[DefaultValue(typeof(double), "0")]
		public double InitialValue
		{
			get
			{
				return m_dInitialValue;
			}
			set
			{
				m_dInitialValue = value;
				// Clear writes the new value into Y of every existing point and resets the colors,
				// then xvryd is called a second time.
				Clear();
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle3D Title
		{
			get
			{
				return m_title;
			}
			set
			{
				SeriesTitleSetter(value);

				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Fade away surface/waterfall towards back (higher data row numbers), with given percent.
		/// </summary>
		[Description("Fade away surface/waterfall towards back (higher data row numbers), with given percent.")]
		[DefaultValue(typeof(double), "0")]
		public double FadeAway
		{
			get
			{
				return m_dFadeAway;
			}
			set
			{
				// Example: -10 is stored as 0, and 120 is stored as 100.
				if (value < 0)
				{
					value = 0;
				}
				if (value > 100)
				{
					value = 100;
				}

				m_dFadeAway = value;

				xvryd(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Grid size in X dimension (Data array columns).
		/// </summary>
		[Description("Grid size in X dimension (Data array columns).")]
		[DefaultValue(0)]
		public int SizeX
		{
			get
			{
				if (m_data == null)
				{
					return 0;
				}
				return m_data.GetLength(0);
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}

				// Resizes using the current m_iSizeZ, keeping the overlap as ResizeDataArray does.
				// The notification and the min/max reset happen only when the column count
				// changed; a grid series gets qqggx set either way.
				int oldSizeX = m_iSizeX;
				if (m_data == null)
				{
					CreateNewDataArray(value, m_iSizeZ);
				}
				else
				{
					ResizeDataArray(value, m_iSizeZ);
				}

				m_iSizeX = m_data.GetLength(0);
				if (this is SurfaceGridSeries3D)
				{
					(this as SurfaceGridSeries3D).qqggx = true;
				}

				if (m_iSizeX != oldSizeX)
				{
					qqfqg = true;
					m_bMinMaxCalculated = false;
					xvryd(this, this, 32u, "");
				}
			}
		}

		/// <summary>
		/// Grid size in Z dimension (Data array rows).
		/// </summary>
		[Description("Grid size in Z dimension (Data array rows).")]
		[DefaultValue(0)]
		public int SizeZ
		{
			get
			{
				if (m_data == null)
				{
					return 0;
				}
				return m_data.GetLength(1);
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}

				// Mirrors SizeX, resizing with the current m_iSizeX and comparing against the
				// previous row count.
				int oldSizeZ = m_iSizeZ;
				if (m_data == null)
				{
					CreateNewDataArray(m_iSizeX, value);
				}
				else
				{
					ResizeDataArray(m_iSizeX, value);
				}
				m_iSizeZ = 0;
				if (m_data != null)
				{
					m_iSizeZ = m_data.GetLength(1);
				}
				if (this is SurfaceGridSeries3D)
				{
					(this as SurfaceGridSeries3D).qqggx = true;
				}

				if (m_iSizeZ != oldSizeZ)
				{
					qqfqg = true;
					m_bMinMaxCalculated = false;
					xvryd(this, this, 32u, "");
				}
			}
		}

		/// <summary>
		/// Transparency render mode.
		/// </summary>
		[Description("Transparency render mode.")]
		[DefaultValue(TransparencyRenderMode.Unordered)]
		public TransparencyRenderMode TransparencyRenderMode
		{
			get
			{
				return m_transparencyRenderMode;
			}
			set
			{
				// xvryd is called only when bucdu returns true.
				if (bucdu(value))
				{
					xvryd(this, this, 0u, "");
				}
			}
		}
		#endregion

		/// <summary>
		/// Carries the inputs that the parallel local functions in CalculateContourLines read; the
		/// tasks only read these values.
		/// </summary>
		private sealed class ContourVerticesArgs
		{
			public int RowCount;
			public SharpDX.Vector3[][] Vertices;
			public bool PaletteColored;
			public bool ContourLinesEnabled;
			public double SphereRadius;
		}
	}
}
