using System;
using System.Linq;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Predefined cameras for 3D view.
    /// </summary>
    [System.ComponentModel.Description("Predefined cameras for 3D view.")]
    public enum PredefinedCamera
    {
        /// <summary>
        /// Default perspective camera, located in front of the model, and having some sideways offset.
        /// </summary>
        [System.ComponentModel.Description("Default perspective camera, located in front of the model, and having some sideways offset.")]
        Default,
        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopOrthographicXZ,
        /// <summary>
        /// Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopOrthographicZX,
        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderOrthographicXZ,
        /// <summary>
        /// Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderOrthographicZX,
        /// <summary>
        /// Orthographic camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontOrthographic,
        /// <summary>
        /// Orthographic camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackOrthographic,

        /// <summary>
        /// Orthographic camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftOrthographic,
        /// <summary>
        /// Orthographic camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Orthographic camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightOrthographic,
        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        TopPerspectiveXZ,
        /// <summary>
        /// Perspective camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in positive Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        TopPerspectiveZX,
        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. X dimension vertically, Z dimension horizontally.")]
        UnderPerspectiveXZ,
        /// <summary>
        /// Perspective camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in negative Y space and targeting down in the center of the 3D model. Z dimension vertically, X dimension horizontally.")]
        UnderPerspectiveZX,
        /// <summary>
        /// Perspective camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in negative Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        FrontPerspective,
        /// <summary>
        /// Perspective camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in positive Z space and targeting towards the center of the 3D model. Y dimension vertically, X dimension horizontally.")]
        BackPerspective,

        /// <summary>
        /// Perspective camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in negative X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        LeftPerspective,
        /// <summary>
        /// Perspective camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera, located in positive X space and targeting towards the center of the 3D model. Y dimension vertically, Z dimension horizontally.")]
        RightPerspective,
        /// <summary>
        /// Perspective camera for 3D pie.
        /// </summary>
        [System.ComponentModel.Description("Perspective camera for 3D pie.")]
        PiePerspective,
        /// <summary>
        /// Orthographic top camera.
        /// </summary>
        [System.ComponentModel.Description("Orthographic top camera.")]
        PieTop = TopOrthographicXZ,
    };

    /// <summary>
    /// Projection type.
    /// </summary>
    public enum ProjectionType
    {
        /// <summary>
        /// Members have no explicit values, so Orthographic is 0 and is the value of an unset
        /// field. Inserting a member above another shifts every number after it.
        /// </summary>
        Orthographic,
        /// <summary>
        /// This is the only member here with a Description. A reader of Description attributes gets
        /// this text for OrthographicLegacy and has to fall back to something else for the other
        /// two members.
        /// </summary>
        [System.ComponentModel.Description("Orthographic ")]
        OrthographicLegacy,
        /// <summary>
        /// Perspective is 2. Keep it last, or any value stored as a number will map to a different
        /// projection.
        /// </summary>
        Perspective
    };

    /// <summary>
    /// Enables method RangeChanged for UserInteractiveView interface.
    /// </summary>
    public struct RangeChangeInfo
    {
        /// <summary>
        ///  Axis ranges that just changed.
        /// </summary>
        public ChartingMVVM.Axes.AxisBase Axis;
        /// <summary>
        /// Minimum range value before change.
        /// </summary>
        public double OldMin;
        /// <summary>
        /// Maximum range value before change.
        /// </summary>
        public double OldMax;
        /// <summary>
        /// Minimum range value after change.
        /// </summary>
        public double NewMin;
        /// <summary>
        /// Maximum range value after change.
        /// </summary>
        public double NewMax;
    };

    /// <summary>
    /// Used in SamplingSetChanged- method in UserInteractiveView.
    /// </summary>
    public struct RangeInfo
    {
        /// <summary>
        /// Related axis.
        /// </summary>
        public ChartingMVVM.Axes.AxisBase Axis;
        /// <summary>
        /// Current minimum range value.
        /// </summary>
        public double CurrentMin;
        /// <summary>
        /// Current maximum range value.
        /// </summary>
        public double CurrentMax;
    };

    /// <summary>
    /// Rendering device type.
    /// </summary>
    [System.ComponentModel.Description("Rendering device type.")]
    public enum RayFunction
    {
        /// <summary>
        /// Accumulation function combines the data from entire dataset and provides an opportunity to control the opacity of the model.
        /// </summary>
        [System.ComponentModel.Description("Accumulation function combines the data from entire dataset and provides an opportunity to control the opacity of the model.")]
        Accumulation,		
        /// <summary>
        /// Isosurface rendering extracts normals from the dataset according to threshold settings and visualize the surface of desirable tissue.
        /// </summary>
        [System.ComponentModel.Description("Isosurface rendering extracts normals from the dataset according to threshold settings and visualize the surface of desirable tissue.")]
        Isosurface,		  
        /// <summary>
        /// MaximalIntensity rendering shows the most bright structures inside the dataset.
        /// </summary>
        [System.ComponentModel.Description("MaximalIntensity rendering shows the most bright structures inside the dataset.")]	
        MaximalIntensity,
    }

    /// <summary>
    /// Rectangle fill style.
    /// </summary>
    [System.ComponentModel.Description("Rectangle fill style.")]
    public enum RectFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [System.ComponentModel.Description("No fill.")]
        None,	
        /// <summary>
        /// Color, gradient or solid.
        /// </summary>
        [System.ComponentModel.Description("Color, gradient or solid.")]
        ColorOnly,					
        /// <summary>
        /// Bitmap is drawn op top of the gradient color. 
        /// </summary>
        [System.ComponentModel.Description("Bitmap is drawn op top of the gradient color. ")]
        Bitmap,					
        /// <summary>
        /// Gradient color is drawn on top of the Bitmap.
        /// </summary>
        [System.ComponentModel.Description("Gradient color is drawn on top of the Bitmap.")]
        ColorOverBitmap			
    }

    /// <summary>
    /// Zoom mode.
    /// </summary>
    [System.ComponentModel.Description("Zoom mode.")]
    public enum RectangleZoomMode
    {
        /// <summary>
        /// Zooms on X-axis range. Y-axis range remain as is.
        /// </summary>
        [System.ComponentModel.Description("Zooms on X-axis range. Y-axis range remain as is.")]
        Horizontal,
        /// <summary>
        /// Zooms on Y-axis range. X-axis range remain as is.
        /// </summary>
        [System.ComponentModel.Description("Zooms on Y-axis range. X-axis range remain as is.")]
        Vertical,
        /// <summary>
        /// Zooms on X and Y-axis.
        /// </summary>
        [System.ComponentModel.Description("Zooms on X and Y-axis.")]
        HorizontalAndVertical,
        /// <summary>
        /// Zooms on X-axis, around X-axis ZoomOrigin value. Y-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [System.ComponentModel.Description("Zooms on X-axis, around X-axis ZoomOrigin value. Y-axis range will be set by mouse start and end coordinates.")]
        AboutXAxisZoomOrigin,
        /// <summary>
        /// Zooms on Y-axis, around Y-axis ZoomOrigin value. X-axis range will be set by mouse start and end coordinates.
        /// </summary>
        [System.ComponentModel.Description("Zooms on Y-axis, around Y-axis ZoomOrigin value. X-axis range will be set by mouse start and end coordinates.")]
        AboutYAxisZoomOrigin,
        /// <summary>
        /// Zooms on both X and Y-axis about axes ZoomOrigin values.
        /// </summary>
        [System.ComponentModel.Description("Zooms on both X- and Y-axis about axes ZoomOrigin values.")]
        AboutXYZoomOrigin
    }

    /// <summary>
    /// Regression type.
    /// </summary>
    [System.ComponentModel.Description("Regression type.")]
    public enum Regression {
        /// <summary>
        /// No regression.
        /// </summary>
        [System.ComponentModel.Description("No regression.")]
        None, 
        /// <summary>
        /// Line fit.
        /// </summary>
        [System.ComponentModel.Description("Line fit.")]
        LineFit,
        /// <summary>
        /// Polynomial fit.
        /// </summary>
        [System.ComponentModel.Description("Polynomial fit.")]
        PolynomialFit
    };

    /// <summary>
    /// Rendering device type.
    /// </summary>
    [System.ComponentModel.Description("Rendering device type.")]
    public enum RendererDeviceType
    {
        /// <summary>
        /// Auto is 0, so a field of this type that is never assigned holds Auto.
        /// </summary>
        Auto,
        /// <summary>
        /// The implicit numbering follows declaration order, from Auto = 0 to None = 7. Reordering
        /// these lines changes the meaning of any value kept as a number.
        /// </summary>
        AutoPreferD9,
        AutoPreferD11,
        /// <summary>
        /// The HardwareOnly and SoftwareOnly members come in D9/D11 pairs. Add any new device after
        /// them rather than between them so existing numbers stay put.
        /// </summary>
        HardwareOnlyD9,					
        SoftwareOnlyD9,					
        HardwareOnlyD11,					
        SoftwareOnlyD11,					
        /// <summary>
        /// None is the highest number (7), not 0, so default(RendererDeviceType) is Auto, not None.
        /// </summary>
        None
    };

    /// <summary>
    /// Right-to-left zoom operation.
    /// </summary>
    [System.ComponentModel.Description("Right-to-left zoom operation.")]
    public enum RightToLeftZoomAction3D
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [System.ComponentModel.Description("Disabled.")]
        Off,
        /// <summary>
        /// Zoom in.
        /// </summary>
        [System.ComponentModel.Description("Zoom in.")]
        RectangleZoomIn,
        /// <summary>
        /// Zoom out.
        /// </summary>
        [System.ComponentModel.Description("Zoom out.")]
        ZoomOut
    };

    /// <summary>
    /// Right-to-left zoom operation for Smith and Polar views.
    /// </summary>
    [System.ComponentModel.Description("Right-to-left zoom operation for Smith and Polar views.")]
    public enum RightToLeftZoomActionRound
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [System.ComponentModel.Description("Disabled.")]
        Off,
        /// <summary>
        /// Zoom to show all data
        /// </summary>
        [System.ComponentModel.Description("Zoom to show all data")]
        ZoomToData,
        /// <summary>
        /// Zooming based on the default zoom and centering settings
        /// </summary>
        [System.ComponentModel.Description("Zooming based on the default zoom and centering settings")]
        DefaultSettings,
        /// <summary>
        /// Zooming based on LabelsArea, showing the graph and the labels.
        /// </summary>
        [System.ComponentModel.Description("Zooming based on LabelsArea, showing the graph and the labels.")]
        ZoomToLabelsArea,
        /// <summary>
        /// Zoom in.
        /// </summary>
        [System.ComponentModel.Description("Zoom in.")]
        RectangleZoomIn,
        /// <summary>
        /// Zoom out.
        /// </summary>
        [System.ComponentModel.Description("Zoom out.")]
        ZoomOut,
        /// <summary>
        /// Zoom to previous level.
        /// </summary>
        [System.ComponentModel.Description("Zoom to previous level.")]
        PopFromZoomStack
    };

    /// <summary>
    /// Right-to-left zoom operation.
    /// </summary>
    [System.ComponentModel.Description("Right-to-left zoom operation.")]
    public enum RightToLeftZoomActionXY
    {
        /// <summary>
        /// Disabled.
        /// </summary>
        [System.ComponentModel.Description("Disabled.")]
        Off,	
        /// <summary>
        /// Fit view.
        /// </summary>
        [System.ComponentModel.Description("Fit view.")]
        ZoomToFit,					
        /// <summary>
        /// Zoom in.
        /// </summary>
        [System.ComponentModel.Description("Zoom in.")]
        RectangleZoomIn,				
        /// <summary>
        /// Zoom out.
        /// </summary>
        [System.ComponentModel.Description("Zoom out.")]
        ZoomOut,					
        /// <summary>
        /// Revert axis ranges.
        /// </summary>
        [System.ComponentModel.Description("Revert axis ranges.")]
        RevertAxisRanges,	
        /// <summary>
        /// Zoom to previous level.
        /// </summary>
        [System.ComponentModel.Description("Zoom to previous level.")]
        PopFromZoomStack			
    };

    /// <summary>
    /// Round grid mark location in relation to circle.
    /// </summary>
    [System.ComponentModel.Description("Round grid mark location in relation to circle.")]
    public enum RoundGridTickmarkLocation
    {
        /// <summary>
        /// Tick mark is outside circle
        /// </summary>
        [System.ComponentModel.Description("Tick mark is outside circle")]
        Outside,
        /// <summary>
        /// Tick mark is inside circle
        /// </summary>
        [System.ComponentModel.Description("Tick mark is inside circle")]
        Inside
    };

    /// <summary>
    /// Sample data line series sample storage format.
    /// </summary>
    [System.ComponentModel.Description("Sample data line series sample storage format.")]
    public enum SampleFormat
    {
        /// <summary>
        /// Single floating point number. Use this to save memory.
        /// </summary>
        [System.ComponentModel.Description("Single floating point number. Use this to save memory.")]
        SingleFloat,
        /// <summary>
        /// Double floating point number. Use this for better accuracy.
        /// </summary>
        [System.ComponentModel.Description("Double floating point number. Use this for better accuracy.")]
        DoubleFloat
    };

    /// <summary>
    /// Scale multiple flags.
    /// </summary>
    [System.ComponentModel.Description("Scale multiple flags.")]
    public enum ScaleMultipleFlags
    {
        /// <summary>
        /// Allow values that are 2-based, like 2, 0.2, 0.02...
        /// </summary>
        [System.ComponentModel.Description("Allow values that are 2-based, like 2, 0.2, 0.02...")]
        Allow2 = 0x01,
        /// <summary>
        /// Allow values that are 5-based, like 5, 0.5, 0.05...
        /// </summary>
        [System.ComponentModel.Description("Allow values that are 5-based, like 5, 0.5, 0.05...")]
        Allow5 = 0x02,
    };

    /// <summary>
    /// Axis scale type.
    /// </summary>
    [System.ComponentModel.Description("Axis scale type.")]
    public enum ScaleType
    {
        /// <summary>
        /// Linear scale.
        /// </summary>
        [System.ComponentModel.Description("Linear scale.")]
        Linear,
        /// <summary>
        /// Logarithmic scale.
        /// </summary>
        [System.ComponentModel.Description("Logarithmic scale.")]
        Logarithmic
    };

    /// <summary>
    /// Scroll bar scrolling type.
    /// </summary>
    [System.ComponentModel.Description("Scroll bar scrolling type.")]
    public enum ScrollBarScrollType
    {
        /// <summary>
        /// Small decrement.
        /// </summary>
        [System.ComponentModel.Description("Small decrement.")]
        SmallDecrement,
        /// <summary>
        /// Small increment.
        /// </summary>
        [System.ComponentModel.Description("Small increment.")]
        SmallIncrement,
        /// <summary>
        /// Large decrement.
        /// </summary>
        [System.ComponentModel.Description("Large decrement.")]
        LargeDecrement,
        /// <summary>
        /// Large increment.
        /// </summary>
        [System.ComponentModel.Description("Large increment.")]
        LargeIncrement,
        /// <summary>
        /// Scroll box is dragged.
        /// </summary>
        [System.ComponentModel.Description("Scroll box is dragged.")]
        ScrollDrag,
        /// <summary>
        /// Device wheel has been scrolled down.
        /// </summary>
        [System.ComponentModel.Description("Device wheel has been scrolled down.")]
        WheelDecrement,
        /// <summary>
        /// Device wheel has been scrolled up.
        /// </summary>
        [System.ComponentModel.Description("Device wheel has been scrolled up.")]
        WheelIncrement
    }

    /// <summary>
    /// Scroll bar button style.
    /// </summary>
    [System.ComponentModel.Description("Scroll bar button style.")]
    public enum ScrollButtonStyle
    {	
        /// <summary>
        /// Rectangular shape.
        /// </summary>
        [System.ComponentModel.Description("Rectangular shape.")]
        Rectangle,			
        /// <summary>
        /// Oval shape.
        /// </summary>
        [System.ComponentModel.Description("Oval shape.")]
        Oval		
    };

    /// <summary>
    /// CSV file export separator.
    /// </summary>
    [System.ComponentModel.Description("CSV file export separator.")]
    public enum SeparatorCSV
    {
        /// <summary>
        /// Use comma as value separator, and point as decimal separator.
        /// </summary>
        [System.ComponentModel.Description("Use comma as value separator, and point as decimal separator.")]
        Comma,
        /// <summary>
        /// Use semicolon as value separator, and comma as decimal separator.
        /// </summary>
        [System.ComponentModel.Description("Use semicolon as value separator, and comma as decimal separator.")]
        Semicolon,
        /// <summary>
        /// Decimal separator is detected from system settings. If it's comma, a semicolon is used as value separator. Else a comma is used as value separator.
        /// </summary>
        [System.ComponentModel.Description("Decimal separator is detected from system settings. If it's comma, a semicolon is used as value separator. Else a comma is used as value separator.")]
        Auto
    };

    /// <summary>
    /// Series event marker horizontal position.
    /// </summary>
    [System.ComponentModel.Description("Series event marker horizontal position.")]
    public enum SeriesEventMarkerHorizontalPosition
    {
        /// <summary>
        /// Snap to nearest data point.
        /// </summary>
        [System.ComponentModel.Description("Snap to nearest data point.")]
        SnapToPoints,
        /// <summary>
        /// Position at given X value (series value, not coordinate).
        /// </summary>
        [System.ComponentModel.Description("Position at given X value (series value, not coordinate).")]
        AtXValue,
    };

    /// <summary>
    /// Series event marker vertical position.
    /// </summary>
    [System.ComponentModel.Description("Series event marker vertical position.")]
    public enum SeriesEventMarkerVerticalPosition
    {
        /// <summary>
        /// Track the series. The Y value is solved from X value.
        /// </summary>
        [System.ComponentModel.Description("Track the series. The Y value is solved from X value.")]
        TrackSeries,
        /// <summary>
        /// Position at given Y value (series value, not coordinate).
        /// </summary>
        [System.ComponentModel.Description("Position at given Y value (series value, not coordinate).")]
        AtYValue,
        /// <summary>
        /// Position at zero level.
        /// </summary>
        [System.ComponentModel.Description("Position at zero level.")]
        ZeroLevel,
        /// <summary>
        /// Position at Y-axis top.
        /// </summary>
        [System.ComponentModel.Description("Position at Y-axis top.")]
        YAxisTop,
        /// <summary>
        /// Position at Y-axis center.
        /// </summary>
        [System.ComponentModel.Description("Position at Y-axis center.")]
        YAxisCenter,
        /// <summary>
        /// Position at Y-axis bottom.
        /// </summary>
        [System.ComponentModel.Description("Position at Y-axis bottom.")]
        YAxisBottom
    };

    /// <summary>
    /// Point shape.
    /// </summary>
    [System.ComponentModel.Description("Point shape.")]
    public enum SeriesMarkerPointShape
    {
        /// <summary>
        /// Hollow Basic Active.
        /// </summary>
        [System.ComponentModel.Description("Hollow Basic Active.")]
        HollowBasicActive,
        /// <summary>
        /// Hollow Basic.
        /// </summary>
        [System.ComponentModel.Description("Hollow Basic.")]
        HollowBasic,
        /// <summary>
        /// Hollow Harmonic.
        /// </summary>
        [System.ComponentModel.Description("Hollow Harmonic.")]
        HollowHarmonic,
        /// <summary>
        /// Hollow Active Sideband.
        /// </summary>
        [System.ComponentModel.Description("Hollow Active Sideband.")]
        HollowActiveSideband,
        /// <summary>
        /// Hollow Sideband.
        /// </summary>
        [System.ComponentModel.Description("Hollow Sideband.")]
        HollowSideband,
        /// <summary>
        /// Hollow Tailed Active.
        /// </summary>
        [System.ComponentModel.Description("Hollow Tailed Active.")]
        HollowTailedActive,
        /// <summary>
        /// Hollow Tailed.
        /// </summary>
        [System.ComponentModel.Description("Hollow Tailed.")]
        HollowTailed,
        /// <summary>
        /// Rectangle.
        /// </summary>
        [System.ComponentModel.Description("Rectangle.")]
        Rectangle,
        /// <summary>
        /// Triangle.
        /// </summary>
        [System.ComponentModel.Description("Triangle.")]
        Triangle,
        /// <summary>
        /// Circle.
        /// </summary>
        [System.ComponentModel.Description("Circle.")]
        Circle,
        /// <summary>
        /// Flag.
        /// </summary>
        [System.ComponentModel.Description("Flag.")]
        Flag,
        /// <summary>
        /// Flag with lightning bolt.
        /// </summary>
        [System.ComponentModel.Description("Flag with lightning bolt.")]
        FlagLightning,
        /// <summary>
        /// Cross.
        /// </summary>
        [System.ComponentModel.Description("Cross.")]
        Cross,
        /// <summary>
        /// Aiming cross.
        /// </summary>
        [System.ComponentModel.Description("Aiming cross.")]
        CrossAim,
        /// <summary>
        /// Bitmap graphics.
        /// </summary>
        [System.ComponentModel.Description("Bitmap graphics.")]
        Bitmap,
        /// <summary>
        /// Hollow Y-axis shape with Cursor.
        /// </summary>
        [System.ComponentModel.Description("Hollow Y-axis shape with Cursor.")]
        HollowYAxis,
        /// <summary>
        /// Hollow active Y-axis shape with Cursor.
        /// </summary>
        [System.ComponentModel.Description("Hollow active Y-axis shape with Cursor.")]
        HollowYAxisActive
    }

    /// <summary>
    /// Shade mode.
    /// </summary>
    [System.ComponentModel.Description("Shade mode.")]
    public enum ShadeMode
    {
        /// <summary>
        /// Flat is 0 and is the default when nothing is set.
        /// </summary>
        Flat,
        Gouraud
    };

    /// <summary>
    /// Point shape.
    /// </summary>
    [System.ComponentModel.Description("Point shape.")]
    public enum Shape
    {	
        /// <summary>
        /// Hollow Basic Active.
        /// </summary>
        [System.ComponentModel.Description("Hollow Basic Active.")]
        HollowBasicActive,		
        /// <summary>
        /// Hollow Basic.
        /// </summary>
        [System.ComponentModel.Description("Hollow Basic.")]
        HollowBasic,					
        /// <summary>
        /// Hollow Harmonic.
        /// </summary>
        [System.ComponentModel.Description("Hollow Harmonic.")]
        HollowHarmonic,				
        /// <summary>
        /// Hollow Active Sideband.
        /// </summary>
        [System.ComponentModel.Description("Hollow Active Sideband.")]
        HollowActiveSideband,		
        /// <summary>
        /// Hollow Sideband.
        /// </summary>
        [System.ComponentModel.Description("Hollow Sideband.")]
        HollowSideband,				
        /// <summary>
        /// Hollow Tailed Active.
        /// </summary>
        [System.ComponentModel.Description("Hollow Tailed Active.")]
        HollowTailedActive,		
        /// <summary>
        /// Hollow Tailed.
        /// </summary>
        [System.ComponentModel.Description("Hollow Tailed.")]
        HollowTailed,					
        /// <summary>
        /// Rectangle.
        /// </summary>
        [System.ComponentModel.Description("Rectangle.")]
        Rectangle,					
        /// <summary>
        /// Triangle.
        /// </summary>
        [System.ComponentModel.Description("Triangle.")]
        Triangle,						
        /// <summary>
        /// Circle.
        /// </summary>
        [System.ComponentModel.Description("Circle.")]
        Circle,						
        /// <summary>
        /// Flag.
        /// </summary>
        [System.ComponentModel.Description("Flag.")]
        Flag,	
        /// <summary>
        /// Flag with lightning bolt.
        /// </summary>
        [System.ComponentModel.Description("Flag with lightning bolt.")]
        FlagLightning,				
        /// <summary>
        /// Cross.
        /// </summary>
        [System.ComponentModel.Description("Cross.")]
        Cross,						
        /// <summary>
        /// Aiming cross.
        /// </summary>
        [System.ComponentModel.Description("Aiming cross.")]
        CrossAim,					
        /// <summary>
        /// Bitmap graphics.
        /// </summary>
        [System.ComponentModel.Description("Bitmap graphics.")]
        Bitmap						
    };

    /// <summary>
    /// Shape type. Used with 3D PointLineSeries.
    /// </summary>
    [System.ComponentModel.Description("Shape type. Used with 3D PointLineSeries.")]
    public enum ShapeType
    {
        /// <summary>
        /// Shape2D is 0, so an unset ShapeType means Shape2D.
        /// </summary>
        Shape2D,
        Shape3D,
    };

    /// <summary>
    /// Font style
    /// </summary>
    public enum SharedFontStyle
    {
        /// <summary>
        /// Normal is 0 and is the default. Oblique and Italic keep distinct values even though both
        /// slant the text.
        /// </summary>
        Normal,
        Oblique,
        Italic
    };

    /// <summary>
    /// Font weight
    /// </summary>
    public enum SharedFontWeight
    {
        /// <summary>
        /// The values follow the common 100 to 950 font weight scale, so they can be compared or
        /// stored as plain numbers. A heavier weight always has a larger value.
        /// </summary>
        Thin = 100,
        /// <summary>
        /// ExtraLight and UltraLight share 200, so they are the same value. Enum.ToString or
        /// Enum.GetName on 200 may return either name, so compare values, not names.
        /// </summary>
        ExtraLight = 200,
        UltraLight = 200,
        Light = 300,
        /// <summary>
        /// SemiLight at 350 sits between the hundreds. Code that steps weights by 100 will skip it.
        /// </summary>
        SemiLight = 350,
        /// <summary>
        /// Normal and Regular are both 400. 400 is also the value to use when no weight is given,
        /// since no member here is 0 and default(SharedFontWeight) is an unnamed 0.
        /// </summary>
        Normal = 400,
        Regular = 400,
        Medium = 500,
        /// <summary>
        /// DemiBold and SemiBold are both 600, so either name parses to the same value.
        /// </summary>
        DemiBold = 600,
        SemiBold = 600,
        Bold = 700,
        /// <summary>
        /// ExtraBold and UltraBold are both 800.
        /// </summary>
        ExtraBold = 800,
        UltraBold = 800,
        /// <summary>
        /// Black and Heavy are both 900.
        /// </summary>
        Black = 900,
        Heavy = 900,
        /// <summary>
        /// ExtraBlack and UltraBlack are both 950, the largest value in this set.
        /// </summary>
        ExtraBlack = 950,
        UltraBlack = 950
    };

    /// <summary>
    /// On is 0, so a StockSeriesPacking that is never assigned is On, not Off.
    /// </summary>
    public enum StockSeriesPacking
    {
        /// <summary>
        /// Swapping On and Off would invert the meaning of every stored or defaulted value.
        /// </summary>
        On,
        Off
    }

    /// <summary>
    /// Stock style.
    /// </summary>
    [System.ComponentModel.Description("Stock style.")]
    public enum StockStyle
    {
        /// <summary>
        /// CandleStick.
        /// </summary>
        [System.ComponentModel.Description("CandleStick.")]
        CandleStick,					
        /// <summary>
        /// OptimizedCandleStick.
        /// </summary>
        [System.ComponentModel.Description("OptimizedCandleStick.")]
        OptimizedCandleStick,		
        /// <summary>
        /// Bars.
        /// </summary>
        [System.ComponentModel.Description("Bars.")]
        Bars,						
    };

    /// <summary>
    /// Surface series fill style.
    /// </summary>
    [System.ComponentModel.Description("Surface series fill style.")]
    public enum SurfaceFillStyle
    {
        /// <summary>
        /// No fill.
        /// </summary>
        [System.ComponentModel.Description("No fill.")]
        None,				
        /// <summary>
        /// Coloring is made from surface data point array colors.
        /// </summary>
        [System.ComponentModel.Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints,	
        /// <summary>
        /// Single color tone applied over base color.
        /// </summary>
        [System.ComponentModel.Description("Single color tone applied over base color.")]
        Toned,				
        /// <summary>
        /// Paletted by Y (height), various colors set by the palette, applied over base color.
        /// </summary>
        [System.ComponentModel.Description("Paletted by Y (height), various colors set by the palette, applied over base color.")]
        PalettedByY,			
        /// <summary>
        /// Paletted by Value field, various colors set by the palette.
        /// </summary>
        [System.ComponentModel.Description("Paletted by Value field, various colors set by the palette.")]
        PalettedByValue,		
        /// <summary>
        /// Fill with bitmap.
        /// </summary>
        [System.ComponentModel.Description("Fill with bitmap.")]
        Bitmap				
    };

    /// <summary>
    /// 3D surface legend box title position.
    /// </summary>
    [System.ComponentModel.Description("3D surface legend box title position.")]
    public enum SurfaceLegendBoxTitlePosition
    {
        /// <summary>
        /// Left.
        /// </summary>
        [System.ComponentModel.Description("Left.")]
        Left,				
        /// <summary>
        /// Top.
        /// </summary>
        [System.ComponentModel.Description("Top.")]
        Top					
    };	

    /// <summary>
    /// 3D Surface series performance optimization.
    /// </summary>
    [System.ComponentModel.Description("3D Surface series performance optimization.")]
    public enum SurfaceOptimization
    {
        /// <summary>
        /// Optimize surface to give better performance with data changing frequently
        /// </summary>
        [System.ComponentModel.Description("Optimize surface to give better performance with data changing frequently")]
        DynamicData,		
        /// <summary>
        /// Optimize surface to give better performance with data that is not changed frequently
        /// </summary>
        [System.ComponentModel.Description("Optimize surface to give better performance with data that is not changed frequently")]
        StaticData,
    };	

    /// <summary>
    /// BeforePointLineSeries is 0 and is therefore the default order.
    /// </summary>
    public enum SurfaceRenderingOrder
    {
        /// <summary>
        /// Keep declaration order if values are persisted as numbers. The two members are 0 and 1.
        /// </summary>
        BeforePointLineSeries,
        AfterPointLineSeries,
    };	

    /// <summary>
    /// Surface series wireframe type.
    /// </summary>
    [System.ComponentModel.Description("Surface series wireframe type.")]
    public enum SurfaceWireframeType
    {
        /// <summary>
        /// No wireframe.
        /// </summary>
        [System.ComponentModel.Description("No wireframe.")]
        None,
        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, solid color.")]
        Wireframe,
        /// <summary>
        /// Wireframe mesh, paletted color by Value.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue,
        /// <summary>
        /// Source data point colored.
        /// </summary>
        [System.ComponentModel.Description("Source data point colored.")]
        WireframeSourcePointColored,
        /// <summary>
        /// Dots.
        /// </summary>
        [System.ComponentModel.Description("Dots.")]
        Dots,
        /// <summary>
        /// Dots, paletted.
        /// </summary>
        [System.ComponentModel.Description("Dots, paletted.")]
        DotsPaletted,
        /// <summary>
        /// Dots, source ,data point colored.
        /// </summary>
        [System.ComponentModel.Description("Dots, source ,data point colored.")]
        DotsSourcePointColored
    }

    /// <summary>
    /// Surface series 3D wireframe type.
    /// </summary>
    [System.ComponentModel.Description("Surface series 3D wireframe type.")]
    public enum SurfaceWireframeType3D
    {
        /// <summary>
        /// No wireframe.
        /// </summary>
        [System.ComponentModel.Description("No wireframe.")]
        None,
        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, solid color.")]
        Wireframe,
        /// <summary>
        /// Wireframe mesh, paletted color by Y.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY,
        /// <summary>
        /// Source data point colored.
        /// </summary>
        [System.ComponentModel.Description("Source data point colored.")]
        WireframeSourcePointColored,
        /// <summary>
        /// Wireframe mesh, paletted color by Value.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue,
        /// <summary>
        /// Dots.
        /// </summary>
        [System.ComponentModel.Description("Dots.")]
        Dots,
        /// <summary>
        /// Dots, paletted by Y.
        /// </summary>
        [System.ComponentModel.Description("Dots, paletted by Y.")]
        DotsPalettedByY,
        /// <summary>
        /// Dots, source ,data point colored.
        /// </summary>
        [System.ComponentModel.Description("Dots, source ,data point colored.")]
        DotsSourcePointColored,
        /// <summary>
        /// Dots, paletted by Value.
        /// </summary>
        [System.ComponentModel.Description("Dots, paletted by Value.")]
        DotsPalettedByValue,
    }

    /// <summary>
    /// 3D annotation target crosshair style.
    /// </summary>
    [System.ComponentModel.Description("3D annotation target crosshair style.")]
    public enum TargetCrossHair
    {	
        /// <summary>
        /// Show/hide automatically.
        /// </summary>
        [System.ComponentModel.Description("Show/hide automatically.")]
        Auto,			
        /// <summary>
        /// Show always.
        /// </summary>
        [System.ComponentModel.Description("Show always.")]
        On,				
        /// <summary>
        /// Don't show.
        /// </summary>
        [System.ComponentModel.Description("Don't show.")]
        Off				
    };

    /// <summary>
    /// Target image format.
    /// </summary>	
    [System.ComponentModel.Description("Target image format.")]
    public enum TargetImageFormat
    {
        /// <summary>
        /// Windows bitmap, raster format.
        /// </summary>
        [System.ComponentModel.Description("Windows bitmap, raster format.")]
        Bmp,				
        /// <summary>
        /// Portable network graphics, raster format.
        /// </summary>
        [System.ComponentModel.Description("Portable network graphics, raster format.")]
        Png,				
        /// <summary>
        /// JPG, JPEG, raster format.
        /// </summary>
        [System.ComponentModel.Description("JPG, JPEG, raster format.")]
        Jpg,				
        /// <summary>
        /// Tagged image format file, raster format.
        /// </summary>
        [System.ComponentModel.Description("Tagged image format file, raster format.")]
        Tif,				
        /// <summary>
        /// Graphic interchange format, raster format.
        /// </summary>
        [System.ComponentModel.Description("Graphic interchange format, raster format.")]
        Gif,				
        /// <summary>
        /// Enhanced metafile, vector format.
        /// </summary>
        [System.ComponentModel.Description("Enhanced metafile, vector format.")]
        Emf,				
        /// <summary>
        /// Scalable vector grapics, vector format.
        /// </summary>
        [System.ComponentModel.Description("Scalable vector grapics, vector format.")]
        Svg,				
        /// <summary>
        /// Windows metafile, vector format.
        /// </summary>
        [System.ComponentModel.Description("Windows metafile, vector format.")]
        Wmf					
    };

    /// <summary>
    /// Text shadow style.
    /// </summary>	
    [System.ComponentModel.Description("Text shadow style.")]
    public enum TextShadowStyle
    {
        /// <summary>
        /// No shadow.
        /// </summary>
        [System.ComponentModel.Description("No shadow.")]
        Off,					
        /// <summary>
        /// Drop shadow with offset control.
        /// </summary>
        [System.ComponentModel.Description("Drop shadow with offset control.")]
        DropShadow,			
        /// <summary>
        /// High-contrast shading all around the text.
        /// </summary>
        [System.ComponentModel.Description("High-contrast shading all around the text.")]
        HighContrast			
    };

    /// <summary>
    /// Numbering starts at 1, so default(TextureWrapMode), 0, is not a named member. Assign a
    /// member explicitly rather than relying on the default.
    /// </summary>
    public enum TextureWrapMode
    {
        /// <summary>
        /// The values 1 to 5 equal the Direct3D texture address mode numbers for wrap, mirror,
        /// clamp, border and mirror-once. Keep them fixed so a numeric conversion between the two
        /// stays exact.
        /// </summary>
        Wrap = 1,
        Mirror = 2,
        Clamp = 3,
        Border = 4,
        MirrorOnce = 5
    };

    /// <summary>
    /// Render mode for transpararent objects.
    /// </summary>
    [System.ComponentModel.Description("Render mode for transpararent objects.")]
    public enum TransparencyRenderMode
    {
        /// <summary>
        /// Render transparent object faces in the order they are created.
        /// </summary>
        [System.ComponentModel.Description("Render transparent object faces in the order they are created.")]
        Unordered,
        /// <summary>
        /// Use shader for transparency.
        /// </summary>
        [System.ComponentModel.Description("Use shader for transparency.")]
        ShaderApproximation,
        /// <summary>
        /// Order object face triangles in proper z-order. This would be slow on items with large count of faces.
        /// </summary>
        [System.ComponentModel.Description("Order object face triangles in proper z-order. This would be slow on items with large count of faces.")]
        OrderingTriangles
    };

    /// <summary>
    /// Triggering edge direction.
    /// </summary>
    [System.ComponentModel.Description("Triggering edge direction.")]
    public enum TriggeringEdge
    {
        /// <summary>
        /// Raising edge.
        /// </summary>
        [System.ComponentModel.Description("Raising edge.")]
        Raising,
        /// <summary>
        /// Falling edge.
        /// </summary>
        [System.ComponentModel.Description("Falling edge.")]
        Falling,
    };

    /// <summary>
    /// Triggering series type.
    /// </summary>
    [System.ComponentModel.Description("Triggering series type.")]
    public enum TriggeringSeriesType
    {
        /// <summary>
        /// A PointLineSeries is used for triggering.
        /// </summary>
        [System.ComponentModel.Description("A PointLineSeries is used for triggering.")]
        PointLineSeries,
        /// <summary>
        /// A SampleDataSeries is used for triggering.
        /// </summary>
        [System.ComponentModel.Description("A SampleDataSeries is used for triggering.")]
        SampleDataSeries,
        /// <summary>
        /// A SampleDataBlockSeries is used for triggering.
        /// </summary>
        [System.ComponentModel.Description("A SampleDataBlockSeries is used for triggering.")]
        SampleDataBlockSeries,
        /// <summary>
        /// A LiteLineSeries is used for triggering.
        /// </summary>
        [System.ComponentModel.Description("A LiteLineSeries is used for triggering.")]
        LiteLineSeries,
        /// <summary>
        /// A DigitalLineSeries is used for triggering.
        /// </summary>
        [System.ComponentModel.Description("A DigitalLineSeries is used for triggering.")]
        DigitalLineSeries,
    };

    /// <summary>
    /// Friendly scale calculation conditions.
    /// </summary>
    [System.ComponentModel.Description("Friendly scale calculation conditions.")]
    public enum UserFriendlyScaleCalcCondition
    {
        /// <summary>
        /// Find nearest bigger.
        /// </summary>
        [System.ComponentModel.Description("Find nearest bigger.")]
        NearestBigger,
        /// <summary>
        /// Find nearest.
        /// </summary>
        [System.ComponentModel.Description("Find nearest.")]
        Nearest,
        /// <summary>
        /// Find nearest smaller.
        /// </summary>
        [System.ComponentModel.Description("Find nearest smaller.")]
        NearestSmaller,
    };

    /// <summary>
    /// With [Flags], several buttons can be held in one value, for example Primary | Secondary =
    /// 0x03. Test with (value &amp; Primary) != 0 rather than ==.
    /// </summary>
    [Flags]
    public enum UserInteractiveDeviceButton
    {
        /// <summary>
        /// None is 0, meaning no button bits are set. HasFlag(None) is always true, so do not use
        /// it to test for no buttons; compare the whole value with None instead.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each member must stay a distinct single bit, a power of two, or combined values become
        /// ambiguous.
        /// </summary>
        Primary = 0x01,
        Secondary = 0x02,
        Tertiary = 0x04,
        Other1 = 0x08,
        Other2 = 0x10,
        /// <summary>
        /// Barrel is 0x20, the next free bit after Other2 at 0x10.
        /// </summary>
        Barrel = 0x20,
        /// <summary>
        /// NotRecognized has its own bit (0x40), so it can appear alongside recognized buttons in
        /// one value. The next free bit for a new button is 0x80.
        /// </summary>
        NotRecognized = 0x40
    };

    /// <summary>
    /// UserInteractiveObject action related to device button.
    /// </summary>
    [System.ComponentModel.Description("UserInteractiveObject action related to device button.")]
    public enum UserInteractiveDeviceButtonAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        [System.ComponentModel.Description("No action.")]
        None,
        /// <summary>
        /// Pan.
        /// </summary>
        [System.ComponentModel.Description("Pan.")]
        Pan,
        /// <summary>
        /// Zoom.
        /// </summary>
        [System.ComponentModel.Description("Zoom.")]
        Zoom
    };

    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D view.
    /// </summary>
    [System.ComponentModel.Description("UserInteractiveObject action related to device button, for 3D view.")]
    public enum UserInteractiveDeviceButtonAction3D
    {
        /// <summary>
        /// No action.
        /// </summary>
        [System.ComponentModel.Description("No action.")]
        None,
        /// <summary>
        /// Pan.
        /// </summary>
        [System.ComponentModel.Description("Pan.")]
        Pan,
        /// <summary>
        /// Rotate.
        /// </summary>
        [System.ComponentModel.Description("Rotate.")]
        Rotate,
        /// <summary>
        /// Pans the PrimaryX and PrimaryZ axis ranges.
        /// </summary>
        [System.ComponentModel.Description("Pans the PrimaryX and PrimaryZ axis ranges.")]
        PanPrimaryXZ,
        /// <summary>
        /// Pans the PrimaryX and PrimaryY axis ranges.
        /// </summary>
        [System.ComponentModel.Description("Pans the PrimaryX and PrimaryY axis ranges.")]
        PanPrimaryXY,
        /// <summary>
        /// Pans the PrimaryY and PrimaryZ axis ranges.
        /// </summary>
        [System.ComponentModel.Description("Pans the PrimaryY and PrimaryZ axis ranges.")]
        PanPrimaryYZ,
        /// <summary>
        /// Zoom by XY plane.
        /// </summary>
        [System.ComponentModel.Description("Zoom by XY plane.")]
        ZoomXY,
        /// <summary>
        /// Zoom by XZ plane.
        /// </summary>
        [System.ComponentModel.Description("Zoom by XZ plane.")]
        ZoomXZ,
        /// <summary>
        /// Zoom by YZ plane.
        /// </summary>
        [System.ComponentModel.Description("Zoom by YZ plane.")]
        ZoomYZ,
        /// <summary>
        /// Zoom by X-axis.
        /// </summary>
        [System.ComponentModel.Description("Zoom by X-axis.")]
        ZoomX,
        /// <summary>
        /// Zoom on Y-axis.
        /// </summary>
        [System.ComponentModel.Description("Zoom on Y-axis.")]
        ZoomY,
        /// <summary>
        /// Zoom on Z-axis.
        /// </summary>
        [System.ComponentModel.Description("Zoom on Z-axis.")]
        ZoomZ
    };

    /// <summary>
    /// UserInteractiveObject action related to device button, for 3D Pie.
    /// </summary>
    [System.ComponentModel.Description("UserInteractiveObject action related to device button, for 3D Pie.")]
    public enum UserInteractiveDeviceButtonAction3DPie
    {
        /// <summary>
        /// No action.
        /// </summary>
        [System.ComponentModel.Description("No action.")]
        None,
        /// <summary>
        /// Pan.
        /// </summary>
        [System.ComponentModel.Description("Pan.")]
        Pan,
        /// <summary>
        /// Rotate.
        /// </summary>
        [System.ComponentModel.Description("Rotate.")]
        Rotate,
    }

    /// <summary>
    /// Pressed is 0, so an unset state reads as Pressed.
    /// </summary>
    public enum UserInteractiveDeviceButtonState
    {
        /// <summary>
        /// Keep Pressed before Released, or stored numeric states will flip.
        /// </summary>
        Pressed, 
        Released 
    };

    /// <summary>
    /// User interactive device event types.
    /// </summary>
    [System.ComponentModel.Description("User interactive device event types.")]
    public enum UserInteractiveDeviceEventType
    {
        /// <summary>
        /// Button has been pressed down.
        /// </summary>
        [System.ComponentModel.Description("Button has been pressed down.")]
        ButtonDown,
        /// <summary>
        /// Device has been moved.
        /// </summary>
        [System.ComponentModel.Description("Device has been moved.")]
        Moved,
        /// <summary>
        /// Button has been released.
        /// </summary>
        [System.ComponentModel.Description("Button has been released.")]
        ButtonUp,
        /// <summary>
        /// Button has been pressed down and released.
        /// </summary>
        [System.ComponentModel.Description("Button has been pressed down and released.")]
        ButtonClicked,
        /// <summary>
        /// Button has been clicked twice.
        /// </summary>
        [System.ComponentModel.Description("Button has been clicked twice.")]
        ButtonDoubleClicked,
        /// <summary>
        /// Wheel was scrolled.
        /// </summary>
        [System.ComponentModel.Description("Wheel was scrolled.")]
        WheelScrolled
    };

    /// <summary>
    /// Vertical direction.
    /// </summary>
    [System.ComponentModel.Description("Vertical direction.")]
    public enum VerticalDirection
    {
        /// <summary>
        /// Up.
        /// </summary>
        [System.ComponentModel.Description("Up.")]
        Up,
        /// <summary>
        /// Center (no direction).
        /// </summary>
        [System.ComponentModel.Description("Center (no direction).")]
        Center,
        /// <summary>
        /// Down.
        /// </summary>
        [System.ComponentModel.Description("Down.")]
        Down
    };

    /// <summary>
    /// Vertical scroll bar alignment.
    /// </summary>
    [System.ComponentModel.Description("Vertical scroll bar alignment.")]
    public enum VerticalScrollBarAlignment
    {
        /// <summary>
        /// No alignment.
        /// </summary>
        [System.ComponentModel.Description("No alignment.")]
        None,				
        /// <summary>
        /// Scrollbar is vertically aligned to the right of the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is vertically aligned to the right of the graph area.")]
        RightToGraph,		
        /// <summary>
        /// Scrollbar is vertically aligned to the center of the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is vertically aligned to the center of the graph area.")]
        GraphCenter,		
        /// <summary>
        /// Scrollbar is vertically aligned to the left of the the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is vertically aligned to the left of the the graph area.")]
        LeftToGraph		
    };

    /// <summary>
    /// Aspect ratio.
    /// </summary>
    [System.ComponentModel.Description("Aspect ratio.")]
    public enum ViewAspectRatio
    {
        /// <summary>
        /// Off is 0 and is the default aspect ratio setting.
        /// </summary>
        Off,
        Manual,
        /// <summary>
        /// The trailing comma is allowed by C# and adds no member. AutoLatitude is 2.
        /// </summary>
        AutoLatitude,
    };

    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [System.ComponentModel.Description("Grid bands in between major grid lines.")]
    public enum WallGridStripXY
    {
        /// <summary>
        /// None.
        /// </summary>
        [System.ComponentModel.Description("None.")]
        None,				
        /// <summary>
        /// X.
        /// </summary>
        [System.ComponentModel.Description("X.")]
        X,					
        /// <summary>
        /// Y.
        /// </summary>
        [System.ComponentModel.Description("Y.")]
        Y,					
        /// <summary>
        /// Both.
        /// </summary>
        [System.ComponentModel.Description("Both.")]
        Both					
    };		

    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [System.ComponentModel.Description("Grid bands in between major grid lines.")]
    public enum WallGridStripXZ
    {
        /// <summary>
        /// None.
        /// </summary>
        [System.ComponentModel.Description("None.")]
        None,				
        /// <summary>
        /// X.
        /// </summary>
        [System.ComponentModel.Description("X.")]
        X,					
        /// <summary>
        /// Z.
        /// </summary>
        [System.ComponentModel.Description("Z.")]
        Z,					
        /// <summary>
        /// Both.
        /// </summary>
        [System.ComponentModel.Description("Both.")]
        Both					
    };	

    /// <summary>
    /// Grid bands in between major grid lines.
    /// </summary>
    [System.ComponentModel.Description("Grid bands in between major grid lines.")]
    public enum WallGridStripYZ
    {
        /// <summary>
        /// None.
        /// </summary>
        [System.ComponentModel.Description("None.")]
        None,				
        /// <summary>
        /// Y.
        /// </summary>
        [System.ComponentModel.Description("Y.")]
        Y,					
        /// <summary>
        /// Z.
        /// </summary>
        [System.ComponentModel.Description("Z.")]
        Z,					
        /// <summary>
        /// Both.
        /// </summary>
        [System.ComponentModel.Description("Both.")]
        Both					
    };

    /// <summary>
    /// Wall type.
    /// </summary>
    [System.ComponentModel.Description("Wall type.")]
    public enum WallType
    {
        /// <summary>
        /// Left wall.
        /// </summary>
        [System.ComponentModel.Description("Left wall.")]
        Left,
        /// <summary>
        /// Right wall.
        /// </summary>
        [System.ComponentModel.Description("Right wall.")]
        Right,
        /// <summary>
        /// Back wall.
        /// </summary>
        [System.ComponentModel.Description("Back wall.")]
        Back,
        /// <summary>
        /// Front wall.
        /// </summary>
        [System.ComponentModel.Description("Front wall.")]
        Front,
        /// <summary>
        /// Top wall.
        /// </summary>
        [System.ComponentModel.Description("Top wall.")]
        Top,
        /// <summary>
        /// Bottom wall.
        /// </summary>
        [System.ComponentModel.Description("Bottom wall.")]
        Bottom,
    };

    /// <summary>
    /// Waterfall series contour line type.
    /// </summary>
    [System.ComponentModel.Description("Waterfall series contour line type.")]
    public enum WaterfallContourLineType {

        /// <summary>
        /// No contour line.
        /// </summary>
        [System.ComponentModel.Description("No contour line.")]
        None, 

        /// <summary>
        /// Performance optimized thin zone at palette step edge.
        /// </summary>
        [System.ComponentModel.Description("Performance optimized thin zone at palette step edge.")]
        FastColorZones, 

        /// <summary>
        /// Performance optimized thin zone at palette step edge, various colors set by the palette.
        /// </summary>
        [System.ComponentModel.Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZones,
    };

    /// <summary>
    /// Waterfall series wireframe type.
    /// </summary>
    [System.ComponentModel.Description("Waterfall series wireframe type.")]
    public enum WaterfallWireframeType {

        /// <summary>
        /// No wireframe.
        /// </summary>
        [System.ComponentModel.Description("No wireframe.")]
        None, 

        /// <summary>
        /// Wireframe mesh, solid color.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, solid color.")]
        Wireframe, 

        /// <summary>
        /// Wireframe, source data point colored.
        /// </summary>
        [System.ComponentModel.Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored, 

        /// <summary>
        /// Wireframe mesh, paletted color by Y.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, paletted color by Y.")]
        WireframePalettedByY, 

        /// <summary>
        /// Wireframe mesh, paletted color by Value.
        /// </summary>
        [System.ComponentModel.Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue, 
    };	

    /// <summary>
    /// Wheel zooming.
    /// </summary>
    [System.ComponentModel.Description("Wheel zooming.")]
    public enum WheelZooming
    {
        /// <summary>
        /// Wheel zoom is disabled
        /// </summary>
        [System.ComponentModel.Description("Wheel zoom is disabled")]
        Off,		
        /// <summary>
        /// Horizontal zoom only.
        /// </summary>
        [System.ComponentModel.Description("Horizontal zoom only.")]
        Horizontal,	
        /// <summary>
        /// Vertical zoom only.
        /// </summary>
        [System.ComponentModel.Description("Vertical zoom only.")]
        Vertical,		
        /// <summary>
        /// Zoom in horizontal and vertical direction.
        /// </summary>
        [System.ComponentModel.Description("Zoom in horizontal and vertical direction.")]
        HorizontalAndVertical	
    };

    /// <summary>
    /// X-axis auto placement locations related to chart draw area.
    /// </summary>
    [System.ComponentModel.Description("X-axis auto placement locations related to chart draw area.")]
    public enum XAxisAutoPlacement
    {
        /// <summary>
        /// Off is 0, so automatic X-axis placement is off unless it is set.
        /// </summary>
        Off,
        /// <summary>
        /// The implicit numbers run from Off = 0 to Explicit = 5 in declaration order. Add new
        /// modes at the end to keep stored values valid.
        /// </summary>
        AllBottom,
        AllTop,
        BottomThenTop,
        TopThenBottom,
        /// <summary>
        /// Explicit is the last member, 5.
        /// </summary>
        Explicit,
    };

    /// <summary>
    /// X-axis explicit automatic location.
    /// </summary>
    [System.ComponentModel.Description("X-axis explicit automatic location.")]
    public enum XAxisExplicitAutoPlacementSide
    {
        /// <summary>
        /// Top is 0, so an unset side reads as Top.
        /// </summary>
        Top,
        Bottom,
    };

}
