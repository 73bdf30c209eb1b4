using System;
using System.Collections.Generic;
using System.ComponentModel;

using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// 3D view class
	/// </summary>
	public partial class View3D : View3DBase
	{
        #region Properties

        /// <summary>
        /// List of 3D polygons.
        /// </summary>
        [Description("List of 3D polygons.")]
		public List<Polygon3D> Polygons
		{
			get 
			{
				return m_listPolygons;
			}
			set 
			{
				// The list is stored before the items are re-linked, so the view already returns
				// the new list while each polygon is handed this view. A null assignment is
				// replaced with an empty list, so the getter never returns null after a set.
				m_listPolygons = value;
				//Set parent views.
				if (m_listPolygons!=null)
				{
					foreach (Polygon3D polygon in m_listPolygons)
					{
						// Null entries are skipped and left in the list; only non-null polygons
						// get this view as parent.
						if (polygon!=null)
							polygon.ParentViewChanged(this);
					}
				}
				else 
					m_listPolygons = new List<Polygon3D>();

				// Raised only after every polygon has been re-linked, so listeners see the
				// finished list.
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Bar view options 3D
		/// </summary>
		[Category("ChartSeries3D")]
        [Description("Bar view options 3D.")]
		public BarViewOptions3D BarViewOptions
		{
			get 
			{
				return m_barViewOptions; 
			}
			set 
			{
				// The value goes to OnBarViewOptionsChanged first, so the view change and the
				// property change both follow it.
				OnBarViewOptionsChanged(value);
				OnViewChanged(false);
				OnPropertyChanged(this, this, 0u, "");
			}		
		}
		
        /// <summary>
        /// Orientation arrows options.
        /// </summary>
        [Description("Orientation arrows options.")]
		public OrientationArrowsOptions3D OrientationArrows
		{
			get 
			{
				return m_orientationArrowsOptions; 
			}
			set 
			{
				// The value is handed over before the view change and property change are raised.
				OnOrientationArrowsChanged(value);
				OnViewChanged(false);
				OnPropertyChanged(this, this, 0u, "");
			}		
		}
		
        /// <summary>
        /// Legend box for 3D view
        /// </summary>
		[Category("LegendBox3D")]
        [Description("Legend box for 3D view.")]
		public LegendBox3D LegendBox
		{
			get 
			{
				return m_legendBox3D; 
			}
			set 
			{
				OnLegendBoxChanged(value);
				OnPropertyChanged(this, this, 0u, "");
			}		
		}

		/// <summary>
		/// Zoom, pan and rotation options
		/// </summary>
		[Description("Zoom, pan and rotation options.")]
		public ZoomPanOptions3D ZoomPanOptions
		{
			get 
			{
				return m_zoomPanOptions; 
			}
			set 
			{
				OnZoomPanOptionsChanged(value);
				OnPropertyChanged(this, this, 0u, "");
			}		
		}

		/// <summary>
		/// Framebox that shows the graph area, in extension to walls
		/// </summary>
		[Description("Framebox that shows the graph area, in extension to walls.")]
		public FrameBox FrameBox
		{
			get { return frameBox3D; }
			set { frameBox3D = value; }
		}

        /// <summary>
        /// VolumeModel list
        /// </summary>
        [Category("ChartSeries3D")]
        [Description("VolumeModel list")]
        public List<VolumeModel> VolumeModels
        {
            get
            {
                return m_listVolumeModels;
            }
            set
            {
                // As with Polygons, the list is stored first and a null assignment becomes an
                // empty list.
                m_listVolumeModels = value;
                //Set parent views.
                if (m_listVolumeModels != null)
                {
                    foreach (VolumeModel volumeModel in m_listVolumeModels)
                    {
                        // Null entries stay in the list but are not re-linked.
                        if (volumeModel != null)
                            volumeModel.ParentViewChanged(this);
                    }
                }
                else
                    m_listVolumeModels = new List<VolumeModel>();

                // Raised after all volume models have been re-linked.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public Arction.WinForms.Charting.DataCursor.DataCursor3D DataCursor
        {
            get
            {
                return m_dataCursor;
            }
            set
            {
                OnDataCursorChanged(value);

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate for CameraViewChanged event
        /// </summary>
        [Description("Delegate for CameraViewChanged event.")]
        public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);

        /// <summary>
        /// Delegate for DimensionsChanged event
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);

        #endregion
	}
}
