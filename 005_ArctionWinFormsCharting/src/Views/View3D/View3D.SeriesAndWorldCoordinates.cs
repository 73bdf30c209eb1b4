using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Hatching;
using Arction.WinForms.Charting.Fills;
using Arction.WinForms.Charting.LineStyles;
using System.ComponentModel.Composition;
using Arction.WinForms.Charting.Licensing;
using Arction.WinForms.Charting.LicensingHelpers;
#if WINFORM_CHARTING
using System.Drawing.Design;
#endif
using Arction.WinForms.Charting.Views;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Arction.WinForms.Charting.SeriesXY.ErrorBar;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Annotations.HeatMaps;
using System.Threading;
using Arction.WinForms.Charting.Axes.Constraints;
using Arction.WinForms.Charting.Series3D.Polygon3DHelpers;
using Arction.WinForms.Charting.SeriesXY.ZoomBand;
using Arction.WinForms.Charting.Series3D;
using Arction.WinForms.Charting.UnitTypes;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using System.Windows;
using Arction.WinForms.Charting.Annotations.Primitives;
using Arction.WinForms.Charting.SeriesXY.Dragging;
using Arction.WinForms.Charting.SeriesXY.EditableSeries;
using Arction.WinForms.Charting.LineStyles.Primitives;
using SharpDX;
using System.Diagnostics.Contracts;
using System.Windows.Interop;
using System.Collections.Concurrent;
using System.Linq.Expressions;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
	public partial class View3D : View3DBase
	{		
		#region Events

		#region Camera view changed

        /// <summary>
        /// Camera viewpoint has changed.
        /// </summary>
        [Description("Camera viewpoint has changed.")]
		public event CameraViewChangedHandler CameraViewChanged
		{
			add
			{
				CameraViewChangedHandler prev;
				CameraViewChangedHandler latest = this.qqfny;
				do
				{						
					prev = latest;
					CameraViewChangedHandler newValue = (CameraViewChangedHandler)Delegate.Combine(prev, value);							
					latest = System.Threading.Interlocked.CompareExchange(ref this.qqfny, newValue, prev);
				} while(latest != prev);
			}
			remove
			{
				CameraViewChangedHandler prev;
				CameraViewChangedHandler latest = this.qqfny;
				do
				{						
					prev = latest;
					CameraViewChangedHandler newValue = (CameraViewChangedHandler)Delegate.Remove(prev, value);							
					latest = System.Threading.Interlocked.CompareExchange(ref this.qqfny, newValue, prev);
				} while(latest != prev);
			}
		}

		#endregion

		#region Dimension changed

        /// <summary>
        /// Dimensions have changed.
        /// </summary>
		[Description("Dimensions have changed.")]
		public event DimensionsChangedHandler DimensionsChanged
		{
			add
			{
				DimensionsChangedHandler prev;
				DimensionsChangedHandler latest = this.qqfnz;
				do
				{						
					prev = latest;
					DimensionsChangedHandler newValue = (DimensionsChangedHandler)Delegate.Combine(prev, value);							
					latest = System.Threading.Interlocked.CompareExchange(ref this.qqfnz, newValue, prev);
				} while(latest != prev);
			}
			remove
			{
				DimensionsChangedHandler prev;
				DimensionsChangedHandler latest = this.qqfnz;
				do
				{						
					prev = latest;
					DimensionsChangedHandler newValue = (DimensionsChangedHandler)Delegate.Remove(prev, value);							
					latest = System.Threading.Interlocked.CompareExchange(ref this.qqfnz, newValue, prev);
				} while(latest != prev);
			}
		}

		#endregion

		#endregion

		#region Get 3D series
        /// <summary>
        /// Collect all 3D series into one collection.
        /// </summary>
        /// <returns>Collection of 3D series.</returns>
        internal eexfa<SeriesBase3D> GetAllSeriesCollection()
        {
            eexfa<SeriesBase3D> collection = new eexfa<SeriesBase3D>();
            collection.coslq(m_listSurfaceGridSeries3D != null ? m_listSurfaceGridSeries3D.FindAll(IsFirstPassSurfaceGridSeries) : null);
            collection.coslq(m_listSurfaceMeshSeries3D != null ? m_listSurfaceMeshSeries3D.FindAll(IsFirstPassSurfaceMeshSeries) : null);
            collection.coslq(m_listWaterfallSeries3D);
            collection.coslq(m_listPointLineSeries3D);
            collection.coslq(m_listSurfaceGridSeries3D != null ? m_listSurfaceGridSeries3D.FindAll(IsSecondPassSurfaceGridSeries) : null);
            collection.coslq(m_listSurfaceMeshSeries3D != null ? m_listSurfaceMeshSeries3D.FindAll(IsSecondPassSurfaceMeshSeries) : null);
            collection.coslq(m_listBarSeries3D);
            return collection;
        }//eof GetAllSeriesCollection

        /// <summary>
        /// Get back list of 3D series
        /// </summary>
        /// <returns>A list for 3D series.</returns>
		public List<SeriesBase3D> GetAll3DSeries()
		{
            using (eexfa<SeriesBase3D> series = this.GetAllSeriesCollection())
            {
                List<SeriesBase3D> lstResult = new List<SeriesBase3D>();
                lstResult.AddRange(series);
                return lstResult;
            }//eof using series
        }//eof GetAll3DSeries

        /// <summary>
        /// Get back list of 3D series. Exclude surface series from list.
        /// </summary>
        /// <returns>A list for 3D series except surface series.</returns>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            List<SeriesBase3D> lstResult = new List<SeriesBase3D>();

            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D el in m_listPointLineSeries3D)
                    lstResult.Add(el);
            }
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D el in m_listBarSeries3D)
                    lstResult.Add(el);
            }

            return lstResult;
        }//eof GetAllBut3DSurfaceSeries
        #endregion //eof Get 3D series

		#region Get zoom pan options
		/// <summary>
		/// Get back zoom pan options for 3D view.
		/// </summary>
		/// <returns>ZoomPanOptions3D</returns>
        internal override ZoomPanOptions3DBase nwlif()
		{
			return m_zoomPanOptions;
		}
		#endregion

        #region GetAll3DSurfaceSeries
        /// <summary>
        /// Get back list of 3d surface series.
        /// </summary>
        /// <returns>A list of 3D surface series.</returns>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            List<SurfaceSeries3DBase> lstResult = new List<SurfaceSeries3DBase>();

            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D el in m_listWaterfallSeries3D)
                    lstResult.Add(el);
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D el in m_listSurfaceGridSeries3D)
                    lstResult.Add(el);
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D el in m_listSurfaceMeshSeries3D)
                    lstResult.Add(el);
            }

            return lstResult;
        }//eof GetAll3DSurfaceSeries
        #endregion //eof GetAll3DSurfaceSeries

        #region All3DBarseries internal

        /// <summary>
        /// Get back all 3d bar series.
        /// </summary>
        /// <returns>A list for 3D bar series.</returns>
        internal List<BarSeries3D> GetAllBarSeries3D()
        {
            List<BarSeries3D> lstResult = new List<BarSeries3D>();
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D el in m_listBarSeries3D)
                    lstResult.Add(el);
            }
            return lstResult;
        }//eof All3dBarseries

        #endregion

        #region All3DMeshmodels internal

        internal List<MeshModel> GetAllMeshModels()
        {
            List<MeshModel> lstResult = new List<MeshModel>();
            if (m_listMeshModels != null)
            {
                foreach (MeshModel el in m_listMeshModels)
                    lstResult.Add(el);
            }
            return lstResult;
        }//eof All3dMeshmodels

        #endregion

        #region All3DVolumeModels internal

        internal List<VolumeModel> GetAllVolumeModels()
        {
            List<VolumeModel> lstResult = new List<VolumeModel>();
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel el in m_listVolumeModels)
                    lstResult.Add(el);
            }
            return lstResult;
        }//eof All3dVolumeModels

        #endregion

        #region HandleMarginsChanged
        /// <summary>
        /// Margins changed
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
            if (qqfed != null)
            {
                this.lqesi();
            }
        }//eof HandleMarginsChanged
		#endregion
		
		#region FreeGeometryOfAllSeries
        /// <summary>
        /// Free drawing data of all series.
        /// </summary>
        /// <param name="bRebuildProjectionMatrix"></param>
		internal override void okttu(bool bRebuildProjectionMatrix = false)
		{
            //List all 3D series draw geometry and free them
            foreach (SeriesBase3D el in this.GetAll3DSeries())
            {
                el.FreeDrawData();
            }

            //now free the backing buffers and they will be regenerated
            //clear the buffers and mark the update frame id
            this.lqetj(bRebuildProjectionMatrix ? eexep.mpmeg : eexep.mpmej);
		}//eof FreeGeometryOfAllSeries

        /// <summary>
        /// Free bar series drawing data
        /// </summary>
        internal void FreeBarSeriesDrawData()
        {
            foreach (BarSeries3D el in this.GetAllBarSeries3D())
            {
                el.FreeDrawData();
            }
        }//eof FreeBarSeriesDrawData

        #endregion

        #region FreeMeshModulesDrawingData
        /// <summary>
        /// Free mesh modules drawing data
        /// </summary>
        internal void FreeMeshModelsDrawingData()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel el in m_listMeshModels)
                {
                    el.bnppj();
                }
            }
        }//eof FreeMeshModulesDrawingData
        #endregion

        #region FreeVolumeModelsDrawingData

        /// <summary>
        /// Free volume modules drawing data
        /// </summary>
        internal void FreeVolumeModelsDrawingData()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel el in m_listVolumeModels)
                {
                    el.xvrxw();
                }
            }
        }//eof FreeVolumeModelsDrawingData

        #endregion

        #region FreeMeshModelsDrawData
        /// <summary>
        /// Free mesh models drawing data.
        /// </summary>
        internal void FreeMeshModelsDrawData()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel el in m_listMeshModels)
                {
                    el.bnppi();
                }
            }
        }//eof FreemeshModelsDrawdata
        #endregion

        #region FreeVolumeModelsDrawData

        /// <summary>
        /// Free volume models drawing data.
        /// </summary>
        internal void FreeVolumeModelsDrawData()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel el in m_listVolumeModels)
                {
                    el.xvrxv();
                }
            }
        }//eof freevolumeModelsDrawdata

        #endregion
		
		#region UpdateThresholdSeries3DeatureRenderProperties

        internal void UpdateSeriesTriangleSorting()
        {
            //handle ordering of the series based on current transparent setting
            {
                //surface mesh model
                if (m_listSurfaceMeshSeries3D != null)
                {
                    foreach (var model in m_listSurfaceMeshSeries3D)
                        model.qqggu = model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
                //surface grid series
                if (m_listSurfaceGridSeries3D != null)
                {
                    foreach (var model in m_listSurfaceGridSeries3D)
                        model.qqggu = model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
                //surface waterfall series
                if (m_listWaterfallSeries3D != null)
                {
                    foreach (var model in m_listWaterfallSeries3D)
                        model.qqggu = model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
                //point line series
                if (m_listPointLineSeries3D != null)
                {
                    foreach (var model in m_listPointLineSeries3D)
                        model.qqggu = model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }
        }//eof UpdateSeriesTriangleSorting
		#endregion

		#region FreeDisplayListThresholds
		/// <summary>
		/// Free display lists of 3d series
		/// </summary>
		internal override void okttx()
		{			
			foreach (SeriesBase3D el in this.GetAll3DSeries())
			{
				el.uxrwt();
			}
		}//eof FreeDisplayListThresholds
		#endregion

		#region FreePolygonsDisplayListThresholds
		/// <summary>
		/// Free display lists of polygons and polylines.
		/// </summary>
		internal void FreePolygonsDisplayListThresholds()
		{			
            // polygons
            if (m_listPolygons != null)
            {
                foreach (Polygon3D el in m_listPolygons)
                {
                    el.jlidl();
                }
            }
		}//eof FreePolygonsDisplayListThresholds
        #endregion

        #region FreeRectangles3DDisplayListThresholds

        /// <summary>
        /// Free display lists of rectangles.
        /// </summary>
        internal void FreeRectangles3DDisplayListThresholds()
        {
            // rectangles
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D el in m_listRectangles)
                {
                    el.FreeDrawData();
                }
            }
        }//eof FreeRectangles3DDisplayListThresholds

        #endregion

        #region GetListOfSeriesInclFeatures

        internal override List<SeriesBase3D> lqetl()
        {
            List<SeriesBase3D> lstResult = new List<SeriesBase3D>(10);

            // PointLineSeries3D
            if (m_listPointLineSeries3D != null)
            {
                foreach (Arction.WinForms.Charting.Series3D.PointLineSeries3D series in this.m_listPointLineSeries3D)
                {
                    if (series.m_bIncludeInAutoFit)
                        lstResult.Add(series);
                }
            }


            // Bar3D
            if (m_listBarSeries3D != null)
            {
                foreach (Arction.WinForms.Charting.Series3D.BarSeries3D series in this.m_listBarSeries3D)
                {
                    if (series.m_bIncludeInAutoFit)
                        lstResult.Add(series);
                }
            }

            // SurfaceGridSeries3D
            foreach (Arction.WinForms.Charting.Series3D.SurfaceGridSeries3D series in this.m_listSurfaceGridSeries3D)
            {
                if (series.m_bIncludeInAutoFit)
                    lstResult.Add(series);
            }

            // SurfaceMeshSeries3D
            foreach (Arction.WinForms.Charting.Series3D.SurfaceMeshSeries3D series in this.m_listSurfaceMeshSeries3D)
            {
                if (series.m_bIncludeInAutoFit)
                    lstResult.Add(series);
            }

            // WaterfallSeries3D
            foreach (Arction.WinForms.Charting.Series3D.WaterfallSeries3D series in this.m_listWaterfallSeries3D)
            {
                if (series.m_bIncludeInAutoFit)
                    lstResult.Add(series);
            }

            return lstResult;
        }//eof GetListOfSeriesInclFeatures

        #endregion

        #region FreeDisplayList
        internal override void lqetj(eexep updateFrameId = eexep.mpmej)
        {
            base.lqetj(updateFrameId);

            // annotations are potentially color changed
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D el in m_listAnnotations)
                {
                    el.FreeDrawData(updateFrameId);
                }
            }
        }//eof Freedisplaylist
        #endregion

        #region FreeDisplayListsPointLine3DSeries
        /// <summary>
        /// Free pointline series drawing data and display lists.
        /// </summary>
        void FreeDisplayListsPointLine3DSeries()
        {
            if (m_listPointLineSeries3D != null)
            {
                foreach (Arction.WinForms.Charting.Series3D.PointLineSeries3D el in m_listPointLineSeries3D)
                    el.FreeDrawData();
            }
        }//eof FreeDisplayListsPointLine3DSeries
        #endregion

        #region Get3DSeriesOfAxis

        /// <summary>
        /// Get back 3D series that are assigned to given axis.
        /// </summary>
        /// <param name="axis">Axis to test.</param>
        /// <returns>A list of 3D series.</returns>
        public List<SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            List<SeriesBase3D> lstResult = new List<SeriesBase3D>();

			// SurfaceGridSeries3D
			if(m_listSurfaceGridSeries3D != null)
			{
				// ready data
				foreach(SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
				{
					if(series != null)
						series.ylogk(this);

					// loader hasn't ran yet
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.bucdt();

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						lstResult.Add(series);
				}
			}
			
			// SurfaceMeshSeries3D
			if(m_listSurfaceMeshSeries3D != null)
			{
				// ready data
				foreach(SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D)
				{
					if(series != null)
						series.ylogk(this);

					// loader hasn't ran yet
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.bucdt();

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						lstResult.Add(series);
				}
			}
			
			// WaterfallSeries3D
			if(m_listWaterfallSeries3D != null)
			{
				// ready data
				foreach(WaterfallSeries3D series in m_listWaterfallSeries3D)
				{
					if(series != null)
						series.ylogk(this);

					// loader hasn't ran yet
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.bucdt();

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						lstResult.Add(series);
				}
			}
			
			// PointLineSeries3D
			if(m_listPointLineSeries3D != null)
			{
				// ready data
				foreach(PointLineSeries3D series in m_listPointLineSeries3D)
				{
					if(series != null)
						series.ylogk(this);

					// loader hasn't ran yet
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.bucdt();

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						lstResult.Add(series);
				}
			}
			
			// Bar3D
			if(m_listBarSeries3D != null)
			{
				// ready data
				foreach(BarSeries3D series in m_listBarSeries3D)
				{
					if(series != null)
						series.ylogk(this);

					// loader hasn't ran yet
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.bucdt();

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						lstResult.Add(series);
				}
			}

            return lstResult;
        }//eof Get3DSeriesOfAxis
		
		/// <summary>
		/// Free series using given axis
		/// </summary>
		void FreeSeriesUsingAxis(Axis3DBase axis)
		{            
            foreach(SeriesBase3D series in this.Get3DSeriesOfAxis(axis))
			{
				if(series != null)
				{
					//ready data
					if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
						series.ylogk(this);

					if(series.qqfpx == axis || series.qqfpy == axis || series.qqfpz == axis)
						series.FreeDrawData();

                    //surface series?
                    if(series is SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                    {
                        ((SurfaceSeries3DBase)series).pchjs();
                    }
				}
			}
			
			// reset unit helper for annotations
			foreach(Annotation3D a in this.m_listAnnotations)
			{
				if(a != null)
				{
					//ready data
					if(a.qqfpx == null || a.qqfpy == null || a.qqfpz == null)
						a.ylogk(this);

					if(a.qqfpx == axis || a.qqfpy == axis || a.qqfpz == axis)
                        a.FreeDrawData(eexep.mpmef);
				}
			}

		}//eof FreeSeriesUsingAxis
		#endregion //eof Get3DSeriesOfAxis

		#region FreeGridWallsTextDisplayListOfAxis
        /// <summary>
        /// Free grid wall text display list items of given axis.
        /// </summary>
        /// <param name="axis">Axis.</param>
        void FreeGridWallsTextDisplayListOfAxis(Axis3DBase axis)
        {
            //free grid wall text display list items if any changes happen on axis for grid text rendering
            foreach (WallBase wall in axis.GetGridWalls())
            {
                wall.aiqij();
            }
        }//eof FreeGridWallsTextDisplayListOfAxis
        #endregion

        #region ConvertValueTo3DWorldCoord
        /// <summary>
        /// Values "x" , "y" and "z" are value coordinates matching the position
        /// of point inside the rendering area.
        /// 
        /// Returned vector contains 3d series "world" coordinates of the point. 
        /// Note that these coordinates are scaled and should not be confused with axis values.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="z">Z value.</param>
        /// <param name="series">Series.</param>
        /// <returns>Returned vector contains 3d series "world" coordinates of the point.</returns>
		internal SharpDX.Vector3 ConvertValueTo3DWorldCoord(double x, double y, double z, SeriesBase3D series)
		{
			//ready data
			if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
				series.bucdt();

            if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
                return new SharpDX.Vector3(0, 0, 0);

            return this.Point3DToCoordW(x, y, z, series.qqfpx, series.qqfpy, series.qqfpz);
        }//e ConvertValueTo3DWorldCoord
        #endregion

        #region ConvertSeriesValueTo3DWorldCoord

        /// <summary>
        /// Convert series 3D coordinates to world 3D coordinates.
        /// </summary>
        /// <param name="series">Series.</param>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="z">Z coordinate.</param>
        /// <returns>3D point.</returns>
        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z)
        {
            if (series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
                series.bucdt();
            return new PointDouble3D(
				series.qqfpx.cqjet(x, m_dimensions.m_dWidth),
				series.qqfpy.cqjet(y, m_dimensions.m_dHeight),
				series.qqfpz.cqjet(z, m_dimensions.m_dDepth)
				);
        }//eof ConvertSeriesValueTo3DWorldCoord

		#endregion

		#region ConvertValueTo3DWorldCoord

        /// <summary>
        /// Convert value to 3d world coordinate.
        /// </summary>
        /// <param name="polygon">Polygon.</param>
        /// <param name="value">Value.</param>
        /// <returns>Corresponding 3D position.</returns>
        internal PointDouble3D ConvertValueTo3DWorldCoord(Polygon3D polygon, PointDouble3D value)
        {
            if (polygon.qqfpx == null || polygon.qqfpy == null || polygon.qqfpz == null)
                return PointDouble3D.wbyvs;
            return new PointDouble3D(
                polygon.qqfpx.cqjet(value.X, m_dimensions.m_dWidth),
                    polygon.qqfpy.cqjet(value.Y, m_dimensions.m_dHeight),
                        polygon.qqfpz.cqjet(value.Z, m_dimensions.m_dDepth)
                );
        }//eof ConvertValueTo3DWorldCoord

		#endregion

		#region ConvertPointTo3DWorldCoord
		/// <summary>
		/// Convert 3D axis values to 3D world coordinate values.
		/// </summary>
		/// <param name="axisX"></param>
		/// <param name="axisY"></param>
		/// <param name="axisZ"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		/// <param name="Z"></param>
		/// <returns></returns>
		internal SharpDX.Vector3 ConvertPointTo3DWorldCoord(Arction.WinForms.Charting.Axes.AxisX3D axisX,
			Arction.WinForms.Charting.Axes.AxisY3D axisY,
			Arction.WinForms.Charting.Axes.AxisZ3D axisZ, double X, double Y, double Z)
		{
			return new SharpDX.Vector3(axisX.cqjet(X, m_dimensions.m_dWidth),
				axisY.cqjet(Y, m_dimensions.m_dHeight),
				axisZ.cqjet(Z, m_dimensions.m_dDepth));
		}//eof ConvertPointTo3DWorldCoord
        #endregion

        #region ConvertPointTo3DWorldCoord

        internal SharpDX.Vector3 ConvertPointTo3DWorldCoord(Arction.WinForms.Charting.Axes.AxisX3D axisX, Arction.WinForms.Charting.Axes.AxisY3D axisY,
            Arction.WinForms.Charting.Axes.AxisZ3D axisZ, PointDouble3D value)
        {
            return new SharpDX.Vector3(axisX.cqjet(value.X, m_dimensions.m_dWidth),
                axisY.cqjet(value.Y, m_dimensions.m_dHeight),
                axisZ.cqjet(value.Z, m_dimensions.m_dDepth));
        }//eof ConvertPointTo3DWorldCoord
        #endregion

		#region ConvertSeriesPointsTo3DWorldCoords
		/// <summary>
		/// Converts an array of SeriesPoint3D values into an array of CoordXYZ, in world 3D coordinates.
		/// CPU loading is optimized for batches of points. Therefore this method should be always used
		/// when conversions from a batch of values is needed.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="points"></param>
		/// <returns>Converted coordinates.</returns>
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
		{
            return ConvertPointsTo3DWorldCoords<SeriesPointCompact3D>(series, points);
        }//eof ConvertSeriesPointsTo3DWorldCoords


        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return ConvertPointsTo3DWorldCoords<SeriesPointCompactColored3D>(series, points);
        }//eof ConvertSeriesPointsTo3DWorldCoords

        /// <summary>
        /// Converts an array of SeriesPoint3D values into an array of CoordXYZ, in world 3D coordinates.
        /// CPU loading is optimized for batches of points. Therefore this method should be always used
        /// when conversions from a batch of values is needed.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="points"></param>
        /// <returns>Converted coordinates.</returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPoint3D[] points)
		{
            return ConvertPointsTo3DWorldCoords<SeriesPoint3D>(series, points);
        }//eof ConvertSeriesPointsTo3DWorldCoords


		/// <summary>
		/// Converts an array of SeriesPoint3D values into an array of CoordXYZ, in world 3D coordinates.
		/// CPU loading is optimized for batches of points. Therefore this method should be always used
		/// when conversions from a batch of values is needed.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="points"></param>
		/// <returns>Converted coordinates.</returns>
        CoordXYZ[] ConvertPointsTo3DWorldCoords<T>(SeriesBase3D series, T[] points)
        {
            ktfwu<T> state = new ktfwu<T>();

			int nPoints = points == null ? 0 : points.Length;
			if(nPoints <= 0 || points == null)
				return null;

			//ready data
			if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
                series.bucdt();

			//alloc
            state.yaxat = new CoordXYZ[nPoints];
            state.yaxaz = (AxisX3D)series.qqfpx;
            state.yaxbf = (AxisY3D)series.qqfpy;
            state.yaxbl = (AxisZ3D)series.qqfpz;
            state.yaxaw = m_dimensions.m_dWidth;
            state.yaxbc = m_dimensions.m_dHeight;
            state.yaxbi = m_dimensions.m_dDepth;

            state.yaxax = state.yaxaz.m_dMinimum;
            double xMax = state.yaxaz.m_dMaximum;

            state.yaxbd = state.yaxbf.m_dMinimum;
            double yMax = state.yaxbf.m_dMaximum;

            state.yaxbj = state.yaxbl.m_dMinimum;
            double zMax = state.yaxbl.m_dMaximum;

            // 3D coordinates for view
            state.yaxay = 0d;
            if(xMax - state.yaxax != 0)
                state.yaxay = state.yaxaw / (xMax - state.yaxax);

            state.yaxbe = 0d;
            if(yMax - state.yaxbd != 0)
                state.yaxbe = state.yaxbc / (yMax - state.yaxbd);

            state.yaxbk = 0d;
            if(zMax - state.yaxbj != 0)
                state.yaxbk = state.yaxbi / (zMax - state.yaxbj);

            state.yaxav = state.yaxaz.m_bReversed;
            state.yaxbb = state.yaxbf.m_bReversed;
            state.yaxbh = state.yaxbl.m_bReversed;

            state.yaxau = state.yaxaz.m_scaleType == ScaleType.Linear;
            state.yaxba = state.yaxbf.m_scaleType == ScaleType.Linear;
            state.yaxbg = state.yaxbl.m_scaleType == ScaleType.Linear;

			//cast only once per thread and not for every processed points
            state.yaxan = null;
            state.yaxao = null;
            state.yaxap = null;


            if (points is SeriesPoint3D[])
                state.yaxan = points as SeriesPoint3D[];
            else if (points is SeriesPointCompact3D[])
                state.yaxao = points as SeriesPointCompact3D[];
            else if (points is SeriesPointCompactColored3D[])
                state.yaxap = points as SeriesPointCompactColored3D[];


            state.yaxaq = false;
            state.yaxar = false;
            state.yaxas = 0;

            if (series is PointLineSeries3D)
            {
                PointLineSeries3D lineSeries = series as PointLineSeries3D;
                state.yaxaq = lineSeries.gdmlo();
                if (state.yaxaq)
                {
                    state.yaxar = lineSeries.m_dataBreaking.qqfeh;
                    state.yaxas = lineSeries.m_dataBreaking.m_dValue;
                }
            }

			Parallel.For(0, nPoints, eexgo.kdxmq, new Action<int>(state.pqhms));

            return state.yaxat;
        }//eof ConvertPointsTo3DWorldCoords

		#endregion

		#region Convert3DWorldCoordToSeriesValue
		/// <summary>
		/// Convert 3d world coordinates to series values.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <returns></returns>
        public PointDouble3D Convert3DWorldCoordToSeriesValue(SeriesBase3D series, double x, double y, double z)
		{
			//ready data
			if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
				series.bucdt();

				return new PointDouble3D(
				series.qqfpx.cqjer(x, m_dimensions.m_dWidth),
				series.qqfpy.cqjer(y, m_dimensions.m_dHeight),
				series.qqfpz.cqjer(z, m_dimensions.m_dDepth)
				);
		}//eof Convert3DWorldCoordToSeriesValue
		#endregion

        #region Convert3DWorldCoordToValue

		/// <summary>
		/// Convert 3d world coordinates to axis values.
		/// </summary>
		/// <param name="axisX"></param>
		/// <param name="axisY"></param>
		/// <param name="axisZ"></param>
		/// <param name="coords"></param>
		/// <returns></returns>
        internal PointDouble3D Convert3DWorldCoordToValue(Arction.WinForms.Charting.Axes.AxisX3D axisX,
            Arction.WinForms.Charting.Axes.AxisY3D axisY, Arction.WinForms.Charting.Axes.AxisZ3D axisZ, SharpDX.Vector3 coords)
        {
            return new PointDouble3D(
            axisX.cqjer(coords.X, m_dimensions.m_dWidth),
            axisY.cqjer(coords.Y, m_dimensions.m_dHeight),
            axisZ.cqjer(coords.Z, m_dimensions.m_dDepth)
            );
        }//eof Convert3DWorldCoordToValue
        #endregion
		
		#region ConvertSeriesValueRangesTo3DWorldRanges

        /// <summary>
        /// Convert series value ranges to 3d world ranges.
        /// </summary>
        /// <param name="series">Series.</param>
        /// <param name="xValueRange">X value range.</param>
        /// <param name="yValueRange">Y value range.</param>
        /// <param name="zValueRange">Z value range.</param>
        /// <returns>Converted world ranges.</returns>
        public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(SeriesBase3D series, double xValueRange, double yValueRange, double zValueRange)
        {
			//ready data
			if(series.qqfpx == null || series.qqfpy == null || series.qqfpz == null)
				series.bucdt();

			//Must not use log axes
			if(series.qqfpx.m_scaleType == ScaleType.Logarithmic ||
			   series.qqfpy.m_scaleType == ScaleType.Logarithmic ||
			   series.qqfpz.m_scaleType == ScaleType.Logarithmic)
			   throw new System.Exception("This method operates correctly for all axis types except Logarithmic");

            PointDouble3D p1 = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2, -yValueRange / 2, -zValueRange / 2);
            PointDouble3D p2 = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2, yValueRange / 2, zValueRange / 2);
            return new PointDouble3D(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y), Math.Abs(p1.Z - p2.Z));
        }//eof ConvertSeriesValueRangesTo3DWorldRanges
		#endregion
	}//eof View3D
}//eof Arction.WinForms.Charting.Views.View3D
