using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Markup;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axis;
using Arction.Wpf.ChartingMVVM.Views.View2D;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Marker;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.DataManager;
using Arction.Wpf.ChartingMVVM.CursorTool;
using Arction.Wpf.ChartingMVVM.Annotations;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
	/// <summary>
	/// Surface mesh series.
	/// </summary>
	[Serializable]
	[Description("Surface mesh series.")]
	public class SurfaceMeshSeries3D : SurfaceSeries3DBase
	{
		//Dependency properties.
		/// <summary>
		/// Dependency property for LightedSurface.
		/// </summary>
		public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(
			"LightedSurface", typeof(LightedSurfaceSide), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(LightedSurfaceSide.Top,
			new PropertyChangedCallback((obj, arg) =>
			{
				// The bool field mirrors the enum value, so only Top versus any other side
				// matters. Changing between two non-Top values triggers no refresh.
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				bool bTop = ((LightedSurfaceSide)arg.NewValue) == LightedSurfaceSide.Top;
				if (bo.m_bContourLineLightSideTop == bTop)
					return; //Not changed.
				bo.m_bContourLineLightSideTop = bTop;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfacePrePalette);
			})));

		/// <summary>
		/// Dependency property for ContourLineWidth.
		/// </summary>
		public static readonly DependencyProperty ContourLineWidthProperty = DependencyProperty.Register(
			"ContourLineWidth", typeof(double), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(1.0,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				if (bo.m_dContourLineWidth == (double)arg.NewValue)
					return; //Not changed.
				bo.m_dContourLineWidth = (double)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfacePrePalette);
			})));

		/// <summary>
		/// Dependency property for ContourLineTypes.
		/// </summary>
		public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(
			"ContourLineType", typeof(ContourLineType3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(ContourLineType3D.FastColorZones,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				if (bo.m_contourLineType == (ContourLineType3D)arg.NewValue)
					return; //Not changed.
				bo.m_contourLineType = (ContourLineType3D)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfaceRecreateTriangles);
			})));

		/// <summary>
		/// Dependency property for WireframeType.
		/// </summary>
		public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register(
			"WireframeType", typeof(SurfaceWireframeType3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata( SurfaceWireframeType3D.Wireframe,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				if (bo.m_wireframeType == (SurfaceWireframeType3D)arg.NewValue)
					return; //Not changed.
				bo.m_wireframeType = (SurfaceWireframeType3D)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfaceRecreateTriangles);
			})));

		/// <summary>
		/// Dependency property for SmoothShading.
		/// </summary>
		public static readonly DependencyProperty SmoothShadingProperty = DependencyProperty.Register(
			"SmoothShading", typeof(bool), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(true,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				if (bo.m_bSmoothShading == (bool)arg.NewValue)
					return; //Not changed.
				bo.m_bSmoothShading = (bool)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)(SeriesRenderCacheLevel.SurfacePrePalette | SeriesRenderCacheLevel.SurfaceRecreateTriangles));
			})));

		/// <summary>
		/// Dependency property for DrawWireframeThrough.
		/// </summary>
		public static readonly DependencyProperty DrawWireframeThroughProperty = DependencyProperty.Register(
			"DrawWireframeThrough", typeof(bool), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(false,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
				if (bo.m_bDrawWireframeThrough == (bool)arg.NewValue)
					return; //Not changed.
				bo.m_bDrawWireframeThrough = (bool)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfacePrePalette);
			})));

		/// <summary>
		/// Dependency property for Fill.
		/// </summary>
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
			"Fill", typeof(SurfaceFillStyle), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(SurfaceFillStyle.PalettedByY,
			new PropertyChangedCallback((obj, arg) =>
			{
				SurfaceMeshSeries3D  bo = (SurfaceMeshSeries3D )obj;
				if (bo.m_fillStyle == (SurfaceFillStyle)arg.NewValue)
					return; //Not changed.
				bo.m_fillStyle = (SurfaceFillStyle)arg.NewValue;

				//Call property changed handler.
				bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfaceNone);
			})));

		/// <summary>
		/// Dependency property for Fill BitmapFill.
		/// </summary>
		public static readonly DependencyProperty BitmapFillProperty = DependencyProperty.Register(
			"BitmapFill", typeof(BitmapFill3D), typeof(SurfaceMeshSeries3D),
			new PropertyMetadata(null, new PropertyChangedCallback((obj, arg) =>
				{
					SurfaceMeshSeries3D bo = (SurfaceMeshSeries3D)obj;
					BitmapFill3D newf =  (BitmapFill3D)arg.NewValue;
					if (bo.m_bitmapFill == newf)
						return; //Not Changed.
					// Stores the new bitmap fill and links it back to this series so it can reach
					// its owner.
					bo.SetBitmapFill(newf);

					//Call property changed handler.
					bo.OnPropertyChanged((int)SeriesRenderCacheLevel.SurfaceNone);
				})));


		internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
		internal bool m_bSmoothShading = true;

		#region SurfaceMeshSeries3D() constructor 
		/// <summary>
		/// Creates empty Surface Mesh series.
		/// </summary>
		public SurfaceMeshSeries3D()
			: base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
			Init();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="xAxis"></param>
		/// <param name="yAxis"></param>
		/// <param name="zAxis"></param>
		public SurfaceMeshSeries3D(Views.View3D.View3D owner, 
			Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base( owner, xAxis, yAxis, zAxis)
		{
			Init();
		}

		/// <summary>
		/// Disposes this object.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void Init()
		{
			//Init non-dependency props.
			m_title.m_strTitleText = Utils.TR("Surface");
			// Keeps the BitmapFill dependency property in step with the field. Its callback
			// returns early when the value is unchanged.
			SetCurrentValue(BitmapFillProperty, m_bitmapFill);
			// The title text field was set directly above, so the Text dependency property is
			// updated to match.
			m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
		}

		private void SetBitmapFill(BitmapFill3D bf)
		{
			m_bitmapFill = bf;
			if (m_bitmapFill != null)
				m_bitmapFill.m_series = this;
		}

		#endregion
		#region COMPONENT PROPERTIES

		#region LightedSurface
		/// <summary>
		/// Gets or sets surface side which is being lit.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets surface side which is being lit. This is a dependency property.")]
		public LightedSurfaceSide LightedSurface
		{
			get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
			set { SetValue(LightedSurfaceProperty, value); }
		}
		#endregion

		#region ContourLineWidth
		/// <summary>
		/// Gets or sets contour line width.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets contour line width. This is a dependency property.")] //XML comment is declared in property definition.
		[DefaultValue(1.0)]
		public double ContourLineWidth
		{
			get { return (double)GetValue(ContourLineWidthProperty); }
			set { SetValue(ContourLineWidthProperty, value); }
		}
		#endregion

		#region ContourLineTypes
		/// <summary>
		/// Gets or sets contour line type.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets contour line type. This is a dependency property.")]
		[DefaultValue( ContourLineType3D.FastColorZones)]
		public ContourLineType3D ContourLineType
		{
			get { return (ContourLineType3D)GetValue(ContourLineTypeProperty); }
			set { SetValue(ContourLineTypeProperty, value); }
		}
		#endregion

		#region WireframeType
		/// <summary>
		/// Gets or sets wireframe type.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets wireframe type. This is a dependency property.")]
		[DefaultValue(SurfaceWireframeType3D.Wireframe)]
		public SurfaceWireframeType3D WireframeType
		{
			get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
			set { SetValue(WireframeTypeProperty, value); }
		}
		#endregion

		#region SmoothShading
		/// <summary>
		/// Gets or sets smooth shading.
		/// If not smooth, the surface is drawn with sharp triangles.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
		[DefaultValue(true)]
		public bool SmoothShading
		{
			get { return (bool)GetValue(SmoothShadingProperty); }
			set { SetValue(SmoothShadingProperty, value); }
		}
		#endregion

		#region DrawWireframeThrough
		/// <summary>
		/// Gets or sets if draws wireframe through the filled surface.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
		[DefaultValue(false)]
		public bool DrawWireframeThrough
		{
			get { return (bool)GetValue(DrawWireframeThroughProperty); }
			set { SetValue(DrawWireframeThroughProperty, value); }
		}
		#endregion

		#region Fill
		/// <summary>
		/// Gets or sets surface fill.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets surface fill. This is a dependency property.")]
		[DefaultValue(SurfaceFillStyle.PalettedByY)]
		public SurfaceFillStyle Fill
		{
			get { return (SurfaceFillStyle)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}
		#endregion

		#region BitmapFill
		/// <summary>
		/// Gets or sets surface Bitmap fill style fill.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
		public BitmapFill3D BitmapFill
		{
			get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
			set { SetValue(BitmapFillProperty, value); }
		}

		#endregion
		#endregion

		/// <summary>
		/// With smooth shading off, this series reports no fill.
		/// </summary>
		internal override bool HasFill() { return m_bSmoothShading; }
		/// <summary>
		/// Dots types are not counted as wireframe here; HasDots covers them.
		/// </summary>
		internal override bool HasWireframe() { return m_wireframeType == SurfaceWireframeType3D.Wireframe || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY || m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue; }
		internal override bool HasWireframeSourcePointColor() { return m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored; }
		internal override bool HasDots() { return m_wireframeType == SurfaceWireframeType3D.Dots || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue; }
		internal override bool HasFastContourLines() { return m_contourLineType == ContourLineType3D.FastColorZones || m_contourLineType == ContourLineType3D.FastPalettedZones; }
		internal override bool HasColorLines() { return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.ColorLineByValue || m_contourLineType == ContourLineType3D.PalettedLineByValue; }
		internal override bool HasLinesByY() { return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY; }

		/// <summary>
		/// Only the paletted contour types use the palette. The color types use fixed colors.
		/// </summary>
		internal override bool UsePalette() { return m_contourLineType == ContourLineType3D.FastPalettedZones || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.PalettedLineByValue; }

		#region InsertColumnBack
		/// <summary>
		/// Inserts new column back to surface.
		/// If old data available, it is moved back by 1 column and removes the oldest column.
		/// </summary>
		/// <param name="columnPoints">New inserted column values</param>
		public bool InsertColumnBack(SurfacePoint[] columnPoints)
		{
			// With no grid there is nothing to shift, so the call returns false and changes
			// nothing. A null columnPoints array is not checked and throws below.
			if (m_data == null)
				return false;

			int xCount = m_iSizeX;
			int zCount = m_iSizeZ;
			// Extra points past the grid size are ignored. If fewer points are given, the trailing
			// cells of the last slot keep the values they had before the shift. For example, with
			// 10 Z cells and 12 points only 10 are written, and with 7 points cells 7 to 9 keep
			// their old values.
			int count = columnPoints.Length;
			if (zCount < count)
				count = zCount;

			// Moves every slot one step toward index 0 along the first array index. Slot 0 is
			// overwritten, which drops the oldest data, and the last slot is then free for the new
			// points. The loop must run upward so each source is read before it is overwritten.
			for (int zi = 0; zi < xCount - 1; zi++)
				for (int xi = 0; xi < zCount; xi++)
					m_data[zi, xi] = m_data[zi + 1, xi];

			for (int xi = 0; xi < count; xi++)
				m_data[xCount - 1, xi] = columnPoints[xi];

			// The array is changed in place, so the same reference is set again to push the change
			// through the Data dependency property.
			SetCurrentValue(DataProperty, m_data);

			// New values can change the data range, so the cached min/max must be computed again
			// before the next render.
			m_bMinMaxCalculated = false;
			//Invalidate the view.
			m_bInvalidated = true;
			// A series with no owner view only updates its data. The view rebuilds its 3D
			// rendering the next time it is attached.
			if (m_owner != null)
				m_owner.RestartSeries3D(); //We changed data so must reset 3d rendering.
			return true;
		}
		#endregion
		#region InsertRowBack
		/// <summary>
		/// Inserts new row back to surface.
		/// If old data available, it is moved back by 1 row and removes the oldest row.
		/// </summary>
		/// <param name="rowPoints">New inserted row values</param>
		public bool InsertRowBack(SurfacePoint[] rowPoints)
		{
			// With no grid the call returns false. A null rowPoints array is not checked and
			// throws at the Length read.
			if (m_data == null)
				return false;

			int xCount = m_iSizeX;
			int zCount = m_iSizeZ;

			// The number of points is clamped to the X size. As with columns, any cells past the
			// given points keep the values they had before the shift.
			int count = rowPoints.Length;
			if (xCount < count)
				count = xCount;

			if (m_data != null)
			{
				// Moves the data one step toward index 0 along the second array index. Slot zi = 0
				// is dropped and slot zCount - 1 receives the new row. The loop runs upward so
				// each value is read before it is written over.
				for (int zi = 0; zi < zCount - 1; zi++)
					for (int xi = 0; xi < xCount; xi++)
						m_data[xi, zi] = m_data[xi, zi + 1];

				for (int xi = 0; xi < count; xi++)
					m_data[xi, zCount - 1] = rowPoints[xi];

				// The array is changed in place, so the same reference is passed back through the
				// dependency property to report the change.
				SetCurrentValue(DataProperty, m_data);
			}

			m_bMinMaxCalculated = false;
			//Invalidate the view.
			m_bInvalidated = true;
			if (m_owner != null)
				m_owner.RestartSeries3D(); //Reset 3D rendering.
			return true;
		}
		#endregion
		#region TitleString
		internal override string TitleString()
		{
			if (m_title == null)
				return "";
			return m_title.m_strTitleText;
		}
		#endregion
		#region TriangleIndices
		/// <summary>
		/// Gives the renderer the four corners of the grid cell whose lower corner is (xi, zi),
		/// together with their values. The caller must keep xi + 1 and zi + 1 inside the grid, or
		/// the array access throws. The outputs are in order (xi,zi), (xi,zi+1), (xi+1,zi),
		/// (xi+1,zi+1), so corner 3 is taken from pt4 and corner 4 from pt3.
		/// </summary>
		internal override void TriangleIndices(int xi, int zi, out double x1, out double y1, out double z1, out double x2, out double y2, out double z2, out double x3, out double y3, out double z3, out double x4, out double y4, out double z4, out double value1, out double value2, out double value3, out double value4)
		{
			//Returns one mesh triangle from given  x and z index.
			SurfacePoint pt1 = m_data[xi, zi];
			SurfacePoint pt2 = m_data[xi, zi + 1];
			SurfacePoint pt3 = m_data[xi + 1, zi + 1];
			SurfacePoint pt4 = m_data[xi + 1, zi];
			value1 = pt1.Value;
			value2 = pt2.Value;
			value3 = pt3.Value;
			value4 = pt4.Value;

			x1 = pt1.X;
			y1 = pt1.Y;
			z1 = pt1.Z;
			x2 = pt2.X;
			y2 = pt2.Y;
			z2 = pt2.Z;
			// Corners 3 and 4 are taken crosswise here. This keeps the output order described
			// above, and the renderer's triangles follow that order.
			x3 = pt4.X;
			y3 = pt4.Y;
			z3 = pt4.Z;
			x4 = pt3.X;
			y4 = pt3.Y;
			z4 = pt3.Z;
		}
		#endregion

		/// <summary>
		/// ToString() override.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#region CreateInstanceCore
		/// <summary>
		/// Create new object instance.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of this exact type.
			return new SurfaceMeshSeries3D();
		}
		#endregion
	}
}
