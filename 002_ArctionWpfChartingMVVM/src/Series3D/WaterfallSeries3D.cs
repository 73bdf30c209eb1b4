using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace Arction.Wpf.ChartingMVVM.Series3D
{
    /// <summary>
    /// Class for representing Waterfall Series 3D.
    /// </summary>
	[Serializable]
    [Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property for <see cref="LightedSurface"/>.
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(
           "LightedSurface",
           typeof(LightedSide),
           typeof(WaterfallSeries3D),
           new PropertyMetadata(
               LightedSide.Front,
               new PropertyChangedCallback(OnLightedSurfaceChanged)));
        /// <summary>
        /// The property is registered for WaterfallSeries3D, so this callback runs only on that
        /// type or a subclass.
        /// </summary>
        internal static void OnLightedSurfaceChanged(DependencyObject to, DependencyPropertyChangedEventArgs ircfg)
        {
            var series = to as WaterfallSeries3D;
            bool lightFront = (LightedSide)ircfg.NewValue == LightedSide.Front;
            // Runtime code may already have set the backing field. An equal value then causes no
            // rebuild.
            if (series.m_bLightFront == lightFront) return;
            series.m_bLightFront = lightFront;
            // The lit side affects the generated geometry, so render data is rebuilt, not only the
            // appearance.
            series.Changed(ChangedEventType.RenderData, null);
        }

        /// <summary>
        /// Gets or sets surface side which is being lit correctly.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(LightedSide.Front)]
        [Description("Gets or sets surface side which is being lit correctly. This is a dependency property.")]
        public LightedSide LightedSurface
        {
            get
            {
                return (LightedSide)GetValue(LightedSurfaceProperty);
            }
            set
            {
                SetValue(LightedSurfaceProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="BaseLevel"/>.
        /// </summary>
        public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register(
           "BaseLevel",
           typeof(double),
           typeof(WaterfallSeries3D),
           new PropertyMetadata(
               0.0,
               new PropertyChangedCallback(OnBaseLevelChanged)));
        internal static void OnBaseLevelChanged(DependencyObject to, DependencyPropertyChangedEventArgs ircfg)
        {
            //Handler for BaseLevel property changes.

            var series = to as WaterfallSeries3D;
            double val = (double)ircfg.NewValue;
            // The comparison is exact, so any change in the double triggers a rebuild.
            if (series.m_dBaseLevel == val) return; //Value is the same as already set by runtime property -> Do nothing.

            //Store the value and reload data set.
            series.m_dBaseLevel = val;
            series.Changed(ChangedEventType.RenderData, null);
        }

        /// <summary>
        /// Gets or sets base level (Y value).
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "0")]
        [Description("Gets or sets base level (Y value). This is a dependency property.")]
        public double BaseLevel
        {
            get
            {
                return (double)GetValue(BaseLevelProperty);
            }
            set
            {
                SetValue(BaseLevelProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="ContourLineType"/>.
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(
           nameof(ContourLineType),
           typeof(WaterfallContourLineType),
           typeof(WaterfallSeries3D),
           new PropertyMetadata(
               WaterfallContourLineType.FastColorZones,
               new PropertyChangedCallback(OnContourLineTypeChanged)));
        internal static void OnContourLineTypeChanged(DependencyObject to, DependencyPropertyChangedEventArgs ircfg)
        {
            var series = to as WaterfallSeries3D;
            //Handler for WaterFallContourLineType property changes.
            WaterfallContourLineType val = (WaterfallContourLineType)ircfg.NewValue;
            if (series.m_contourLineStyle == val) return; //Value is the same as already set by runtime property -> Do nothing.
            series.m_contourLineStyle = val;
            // The contour type triggers only an Appearance change. Render data is not rebuilt
            // here.
            series.Changed(ChangedEventType.Appearance, null);
        }

        /// <summary>
        /// Gets or sets contour line type.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(WaterfallContourLineType.FastColorZones)]
        [Description("Gets or sets contour line type. This is a dependency property.")]
        public WaterfallContourLineType ContourLineType
        {
            get
            {
                return (WaterfallContourLineType)GetValue(ContourLineTypeProperty);
            }
            set
            {
                SetValue(ContourLineTypeProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="WireframeType"/>.
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register(
           nameof(WireframeType),
           typeof(WaterfallWireframeType),
           typeof(WaterfallSeries3D),
           new PropertyMetadata(
               WaterfallWireframeType.WireframePalettedByY,
               new PropertyChangedCallback(OnWireframeTypeChanged)));
        internal static void OnWireframeTypeChanged(DependencyObject to, DependencyPropertyChangedEventArgs ircfg)
        {
            var series = to as WaterfallSeries3D;
            //Handler for WaterFallWireFrameType property changes.
            WaterfallWireframeType val = (WaterfallWireframeType)ircfg.NewValue;
            if (series.m_wireframeStyle == val) return; //Value is the same as already set by runtime property -> Do nothing.
            series.m_wireframeStyle = val;
            // The wireframe type also triggers only an Appearance change, even though
            // FillSerieTriangleData passes it to the draw-data builder.
            series.Changed(ChangedEventType.Appearance, null);
        }

        /// <summary>
        /// Gets or sets wireframe style.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(WaterfallWireframeType.WireframePalettedByY)]
        [Description("Gets or sets wireframe style. This is a dependency property.")]
        public WaterfallWireframeType WireframeType
        {
            get
            {
                return (WaterfallWireframeType)GetValue(WireframeTypeProperty);
            }
            set
            {
                SetValue(WireframeTypeProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="Fill"/>.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
           nameof(Fill),
           typeof(IntensityFillStyle),
           typeof(WaterfallSeries3D),
           new PropertyMetadata(
               IntensityFillStyle.Paletted,
               new PropertyChangedCallback(OnFillChanged)));
        internal static void OnFillChanged(DependencyObject to, DependencyPropertyChangedEventArgs ircfg)
        {
            var series = to as WaterfallSeries3D;
            // The public fill value is mapped to the surface fill style before the compare. Two
            // values that map to the same style cause no change.
            var val = ToSurfaceFillStyle((IntensityFillStyle)ircfg.NewValue);
            if (series.m_fillStyle == val) return;
            series.m_fillStyle = val;
            // Fill affects both the geometry data and its look, so both change kinds are raised.
            series.Changed(ChangedEventType.RenderData | ChangedEventType.Appearance, null);
        }

        /// <summary>
        /// Gets or sets surface fill.
        /// This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(IntensityFillStyle), "Paletted")]
        [Description("Gets or sets surface fill. This is a dependency property.")]
        public IntensityFillStyle Fill
        {
            get
            {
                return (IntensityFillStyle)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }
        #endregion



        /// <summary>
        /// These backing fields start at the same values as the dependency property defaults, so
        /// the callbacks' early-return checks agree from the start.
        /// </summary>
        internal double m_dBaseLevel = 0.0;
        internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones;
        internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY;

        /// <summary>
        /// Constructor.
        /// </summary>
		public WaterfallSeries3D()
			: base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public WaterfallSeries3D(Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
        }

        /// <summary>
        /// Dispose all resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void CreatePalette()
        {
            base.CreatePalette();
            // The field is set first and then SetCurrentValue is used, so the dependency property
            // matches without replacing any binding on it.
            m_palette.m_type = PaletteType.Gradient; //The default value is different from other series
            m_palette.SetCurrentValue(ValueRangePalette.TypeProperty, m_palette.m_type);
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();
            m_title.m_strTitleText = "Series3DWaterfall";
            // The field and the dependency property are kept in step, as in CreatePalette.
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }

        protected override void CreateWireframeOffset()
        {
            base.CreateWireframeOffset();
            // Shifts the wireframe by -0.1 in Z only.
            m_wireframeOffset.SetValues(0, 0, -0.1f);
        }

        /// <summary>
        /// Allow wireframe Y dependent or user assigned palette.
        /// Enable usage of contour line palette settings.
        /// </summary>
        internal override bool UseLineColorSettings()
        {
            // Only these four wireframe styles use the line color settings. Every other style
            // returns false.
            if (m_wireframeStyle == WaterfallWireframeType.Wireframe ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
                m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Allow only source point color for wireframe.
        /// </summary>
        internal override bool UsePointColors()
        {
            if (m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Allow line drawing by using palette, with max fill.
        /// </summary>
        internal override bool UseContourLineAndFill()
        {
            if (m_contourLineStyle == WaterfallContourLineType.FastColorZones || m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
                return true;

            return false;
        }
        /// <summary>
        /// Is line colored using palette and filled?
        /// </summary>
        internal override bool UseContourLineColoring()
        {
            return m_contourLineStyle == WaterfallContourLineType.FastPalettedZones;
        }

        /// <summary>
        /// Load data from source points and create rendering data.
        /// </summary>
        internal override void FillSerieTriangleData()
        {
            // Old buffers are disposed first, so every early return below leaves the series with
            // no render data.
            DisposeStaticBuffers(true, true, true);
            if (m_dataModel == null) return;

            // Buffers are created lazily on the first fill after they are missing.
            if (m_staticVertexBuffer3 == null || m_staticIndexBuffer2 == null || m_staticIndexBuffer3 == null)
            {
                SetBuffers(m_dataModel.m_view3D);
            }

            //Cannot create data if all source data is missing
            if (m_data == null || m_data.GetLength(0) == 0 || m_data.GetLength(1) == 0) return;

            int iValidPointsX = 0, iValidPointsZ = 0; 
            iValidPointsX = m_data.GetLength(0);
            iValidPointsZ = m_data.GetLength(1);

            // Clears the flag so min and max are computed again for the new data.
            m_bMinMaxCalculated = false;
            int vertexCountToUse = (iValidPointsX - 1) * 6; //Two triangles between each valid point pair

            // Each pair of adjacent X rows forms one segment. For example, 5 rows give 4 segments,
            // and a single row draws nothing.
            int waterFallCount = iValidPointsX - 1;
            if (waterFallCount < 1) return;

            Views.View3D.View3D v3Downer = m_owner as Views.View3D.View3D;

            //Calculate positions from data
            SharpDX.Vector3[][] positions = v3Downer.CalculatePositionsFromData(m_data, this);

            //Create data for bottom area.
            SurfacePoint[,] baseData = new SurfacePoint[iValidPointsX, iValidPointsZ];
            Arction.RenderingDefinitions.PointDouble3DColored[,] dataWireframe = new Arction.RenderingDefinitions.PointDouble3DColored[iValidPointsX, iValidPointsZ];
            // The base layer copies X and Z from the data but sets Y to BaseLevel; this forms the
            // bottom edge of each area. The wireframe keeps the data Y and the point color.
            for (int icol = 0; icol < iValidPointsZ; icol++)
            {
                for (int irow = 0; irow < iValidPointsX; irow++)
                {
                    SurfacePoint src = m_data[irow, icol];
                    baseData[irow, icol].X = src.X;
                    baseData[irow, icol].Y = m_dBaseLevel;
                    baseData[irow, icol].Z = src.Z;

                    dataWireframe[irow, icol].X = src.X;
                    dataWireframe[irow, icol].Y = src.Y;
                    dataWireframe[irow, icol].Z = src.Z;
                    dataWireframe[irow, icol].Color = src.Color.toIntColor();
                }
            }

            //Calculate positions.
            SharpDX.Vector3[][] baseLayerPositions = v3Downer.CalculatePositionsFromData(baseData, this);

            //Calculate wireframe offset
            var wfOffset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);

            //Waterfall forward triangles
            m_dataModel.m_rd.MakeWaterfallSeriesDrawData3D(
                ref m_vertexBuffer1v2, ref m_vertexBuffer2v3, ref m_indexBuffer,
                m_fillStyle, m_wireframeStyle, UseLineColorSettings(), UsePointColors(), m_lineStyleWireframe.m_color.ToArgb(), (float)m_lineStyleWireframe.m_dWidth, m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale, wfOffset, 
                m_lineStyleWireframe.m_enumLineOptimization,
                waterFallCount, iValidPointsZ,
                ref positions, ref baseLayerPositions, ref dataWireframe, m_dBaseLevel,
                m_internalContourLinePalette, m_bLightFront,
                m_bSuppressLighting, ref m_staticVertexBuffer1v2New, ref m_staticVertexBuffer2v3New, ref m_staticIndexBufferNew);

            // Cleared so the new buffers are loaded before the next render.
            m_bRenderingDataLoaded = false;
        }

        /// <summary>
        /// Get projected title for ToString.
        /// </summary>    
        internal override string GetProjectedTitle()
        {
            if (m_title == null) return "";
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Get coordinates and values of the data point at given X and Z index and of the next point in X direction.
        /// </summary>
        internal override void SeriesGetPointCoordinates(int firstIndex, int secondIndex,
            out double pointXFirst, out double pointYFirst, out double pointZFirst, out double pointXBaseFirst, out double pointYBaseFirst, out double pointZBaseFirst,
            out double pointXSecond, out double pointYSecond, out double pointZSecond, out double pointXBaseSecond, out double pointYBaseSecond, out double pointZBaseSecond,
            out double pointValueFirst, out double pointValueBaseFirst, out double pointValueSecond, out double pointValueBaseSecond)
        {
            // Reads row firstIndex + 1, so firstIndex must be at most GetLength(0) - 2.
            double baseLevel = m_dBaseLevel;
            var p1 = this.m_data[firstIndex, secondIndex];
            var p2 = this.m_data[firstIndex + 1, secondIndex];

            // The outputs without Base carry BaseLevel as Y, and the Base outputs carry the data
            // Y.
            pointXFirst = p1.X;
            pointYFirst = baseLevel;
            pointZFirst = p1.Z;
            pointXBaseFirst = p1.X;
            pointYBaseFirst = p1.Y;
            pointZBaseFirst = p1.Z;
            pointValueFirst = pointValueBaseFirst = p1.Value;

            pointXSecond = p2.X;
            pointYSecond = baseLevel;
            pointZSecond = p2.Z;
            pointXBaseSecond = p2.X;
            pointYBaseSecond = p2.Y;
            pointZBaseSecond = p2.Z;
            pointValueSecond = pointValueBaseSecond = p2.Value;
        }

        public override string ToString()
        {
            return "";
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a new instance of this concrete type.
            return new WaterfallSeries3D();
        }

    }

    /// <summary>
    /// Collection of WaterfallSeries3D.
	/// </summary>
	public class WaterfallSeries3DCollection : ChildObjectCollection<WaterfallSeries3D>
    {
        public WaterfallSeries3DCollection()
        { }
    }
}
