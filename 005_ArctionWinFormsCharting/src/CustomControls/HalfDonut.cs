/*
 * Draws a gauge-style partial donut on a LightningChart polar view. A list of sectors holds, in
 * fixed order, a thin marker sector, then a narrow ring that carries the needle readout, then one
 * sector per slice. Parallel lists keep each slice's value and color. Slice angles come from
 * splitting the span between the start and end angle in proportion to the values of the visible
 * slices, and the same visible total scales where the marker and needle sit. Setters store their
 * field and re-run SliceUpdate, SetIndicatorSize or SetNeedle, which call one another with a flag
 * that stops the chain after one round. Annotations are also kept in a fixed order, needle first
 * and hover overlay second, because later code reaches them by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting.CustomControls
{
        
     /// <summary>
     /// Public members mostly store a value and hand off to the private helpers further down. Those
     /// helpers rely on one layout: sectors[0] is the marker, sectors[1] is the needle ring, and
     /// sectors[i + 2] matches values[i] and usedColors[i].
     /// </summary>
     [ToolboxBitmap(typeof(LightningChart), "HalfDonut.bmp")]
    public class HalfDonut : UserControl

    {
        #region Public

        /// <summary>
        /// CalculatePolarAngles must run before Initialize, because Initialize builds the needle
        /// with TargetAxisValues.Angle = polarBeginAngle. With the default start of 0, that angle
        /// is 180.
        /// </summary>
        public HalfDonut()
        {
                InitializeComponent();
                //Initialize polar angle values.
                CalculatePolarAngles();

                //Initialize chart
                Initialize();

        }
    
        /// <summary>
        /// Special formatting for text in the middle of the chart
        /// </summary>
        public string CustomMarkerText
        {
            get { return customMarkerText; }
            // Re-renders the marker title without re-laying out slices. An empty string makes the
            // title show only the start text, the value and the end text.
            set { customMarkerText = value; InvokeMarkerValue(false); }
        }
        /// <summary>
        /// Text in the middle of the chart
        /// </summary>
        public string MiddleText
        {
            get { return middleText; }
            // Writes straight to the middle annotation. No layout pass is needed because the
            // middle text does not depend on any slice angle.
            set { middleText = value;  middletext.Text = middleText; }
        }
        /// <summary>
        /// Location of the middle text
        /// </summary>
        public PointPolar MiddleTextLocation
        {
            get { return middleTextLocation; }
            set { middleTextLocation = value; middletext.LocationAxisValues = middleTextLocation; }
        }
        /// <summary>
        /// Text showing when hovering over new
        /// </summary>
        public string CustomHoverText
        {
            get { return customHoverText; }
            // Read only by the mouse-move handler, and only when the hover mode is Custom.
            set { customHoverText = value; }
        }
        /// <summary>
        /// Get annotation text on the left side
        /// </summary>
        /// <returns></returns>
        public Annotations.AnnotationPolar GetLeftSideText()
        {
            return leftSideText;
        }
        /// <summary>
        /// Get annotation text on the right side
        /// </summary>
        /// <returns>Annotation instance</returns>
        public Annotations.AnnotationPolar GetRightSideText()
        {
            return rightSideText;
        }
        /// <summary>
        /// Get the Sector used for the marker
        /// </summary>
        /// <returns>Sector instance</returns>
        public Sector GetMarker()
        {
            // Index 0 of sectors is the marker created in Initialize, and slices start at index 2.
            return sectors[0];
        }
        /// <summary>
        /// Get annotation used for the needle
        /// </summary>
        /// <returns>Annotation instance</returns>
        public Annotations.AnnotationPolar GetNeedle()
        {
            // The needle is the first annotation added in Initialize. SetNeedle, ShowOrHideNeedle
            // and UpdateNeedleColor all address it as Annotations[0], so no annotation may be
            // inserted before it.
            return lightningChart.ViewPolar.Annotations[0];
        }
        /// <summary>
        /// Set main colors (HSV, HSVA or Slice) with 1. double value
        /// </summary>
        public double Value
        {
            get { return value1; }
            // Out-of-range input is clamped rather than rejected: 1.4 becomes 1 and -0.2 becomes
            // 0. The value only affects slice colors under the HSVA palette, but SetColors runs on
            // every set.
            set { if (value < 0) { value1 = 0; } else if (value > 1) { value1 = 1; } else { value1 = value; } SetColors(); }
        }
        /// <summary>
        /// Set main colors (HSV, HSVA or Slice) with 2. double value
        /// </summary>
        public double Saturation
        {
            get { return saturation; }
            // Clamped to 0..1 like Value and passed as the saturation argument of the HSVA color.
            set { if (value < 0) { saturation = 0; } else if (value > 1) { saturation = 1; } else { saturation = value; } SetColors(); }
        }
        /// <summary>
        /// Set main colors (HSV, HSVA or Slice) with 3. double value
        /// </summary>
        public double Alpha
        {
            get { return alpha; }
            // Clamped to 0..1 and passed as the alpha argument, so under HSVA every slice shares
            // this transparency.
            set { if (value < 0) { alpha = 0; } else if (value > 1) { alpha = 1; } else { alpha = value; } SetColors(); }
        }
        /// <summary>
        /// Updates the locations of the side texts from the current angles
        /// </summary>
        internal void UpdateSideTextLocations()
        {
            ChartUpdate(true);
            // Each side text sits 180 degrees plus a 15-degree margin beyond its end of the arc.
            // With start 0 and end 220, the left text goes to 0 - 180 - 15 = -195 and the right
            // text to 220 + 180 + 15 = 415, both at amplitude 85.
            leftSideText.LocationAxisValues.Angle = beginAngle - 180 - angleForSideText;
            leftSideText.LocationAxisValues.Amplitude = amplitudeForText;
            rightSideText.LocationAxisValues.Angle = endingAngle + 180 + angleForSideText;
            rightSideText.LocationAxisValues.Amplitude = amplitudeForText;
            ChartUpdate(false);
        }
        /// <summary>
        /// Title text
        /// </summary>
        public string Title
        {
            get
            {
                return titleText;
            }
            set
            {
                titleText = value;
                lightningChart.Title.Text = titleText;
            }
        }

        /// <summary>
        /// Overlay annotation. This is used when showing overlay text on the HalfDonut UserControl.
        /// </summary>
        public Annotations.AnnotationPolar OverlayAnnotation
        {
            // Initialize adds this field to the chart as Annotations[1], and the mouse-move
            // handler addresses the overlay through that index.
            get { return nosedive; }

            set
            {
                nosedive = value;
            }
        }
        /// <summary>
        /// Show legend box
        /// </summary>
        public bool ShowLegendBox
        {
            get { return showLegendBox; }
            set
            {
                showLegendBox = value;
                lightningChart.ViewPolar.LegendBox.Visible = showLegendBox;
            }
        }
        /// <summary>
        /// Color palette used for the slices
        /// </summary>
        public ColorScale SelectedColorPalette
        {
            get
            {
                return colorScale;
            }
            set
            {
                colorScale = value;
                // Switching palettes recolors the existing slices at once. For Slice, the colors
                // saved in usedColors are restored. The field defaults to HSV, the enum's first
                // member.
                SetColors();
            }
        }
        /// <summary>
        /// What happens when mouse is clicked over indicator slice  
        /// </summary>
        public SliceClickFunction SliceClick
        {
            get { return sliceClick; }
            set
            {
                // Read only in DataPoint_MouseClick. The default is Disabled, the enum's first
                // member, so clicks do nothing until this is set.
                sliceClick = value;
            }
        }
        /// <summary>
        /// What value (overall/percentage or custom) is showed when hovering over the needle
        /// </summary>
        public NeedleValueTypes NeedleValueType
        {
            get { return needleValueType; }
            // Passing true makes SetNeedle also re-lay out the slices and refresh the marker,
            // since the readout format on the needle ring changes.
            set { needleValueType = value; InvokeNeedleValue(true); }
        }
        /// <summary>
        /// Value showed by the needle, after method call, needle is moved in correct location
        /// </summary>
        /// 
        public double NeedleValue
        {
            get
            {
                return needleValue;
            }
            set
            {
                // SetNeedle stores the value even when the needle is hidden or no slice exists
                // yet, and clamps the drawn angle to the arc.
                SetNeedle(value);

            }
        }
        /// <summary>
        ///  How start and end points are showed
        /// </summary>   
        public EndAndStartPointTexts EndAndStartPointText
        {
            get { return endAndStartPointTexts; }
            set
            {
                endAndStartPointTexts = value;
                // SliceUpdate calls EndandStartText, which rewrites both side texts in the chosen
                // format.
                SliceUpdate();
            }
        }
        /// <summary>
        /// Needle custom text (when NeedleValueType.Custom is selected)
        /// </summary>
        public string CustomNeedleText
        {
            get { return customNeedleText; }
            // Shown only when NeedleValueType is Custom. Passing false refreshes the ring text
            // without a slice re-layout.
            set { customNeedleText = value; InvokeNeedleValue(false); }
        }
        /// <summary>
        /// Marker width
        /// </summary>
        public double MarkerWidth
        {
            get { return markerWidth; }
            // Width in degrees of the marker sector. SetIndicatorSize draws the marker as this
            // many degrees ending at the marker position, clamped to the arc.
            set { markerWidth = value; InvokeMarkerValue(false); }
        }
        /// <summary>
        /// Show needle
        /// </summary>
        public bool ShowNeedle
        {
            get { return showNeedle; }
            set { showNeedle = value; ShowOrHideNeedle(); }
        }
        /// <summary>
        /// Custom text for left side (instead of "0 %")
        /// </summary>
        public string CustomLeftSideText
        {
            get { return customLeftSideText; }
            // Calls EndandStartText directly instead of SliceUpdate, because only the side texts
            // change, not any angle.
            set { customLeftSideText = value; EndandStartText(); }
        }
        /// <summary>
        /// Custom text for right side (instead of "100 %")
        /// </summary>
        public string CustomRightSideText
        {
            get { return customRightSideText; }
            set { customRightSideText = value; EndandStartText(); }
        }
        /// <summary>
        /// Show tooltip when hovering over slices
        /// </summary>
        public bool ShowToolTip
        {
            get { return showToolTip; }
            // The comparison only skips a redundant write. The flag is read on every mouse move,
            // so nothing else needs refreshing here.
            set { if (showToolTip != value) { showToolTip = value; } }
        }
        /// <summary>
        /// Beginning angle in degrees (smaller than end angle, bigger or equal to zero)
        /// </summary>
        public double StartAngle
        {
            get
            {
                return beginAngle;
            }
            set
            {
                // Values outside 0 <= value < EndAngle are ignored silently, so order matters when
                // moving the arc. To go from 0..220 to 250..300, set EndAngle to 300 first,
                // because StartAngle 250 is refused while EndAngle is still 220.
                if (value < endingAngle && value >= 0) { beginAngle = value; PolarAngleCalculationsAndRelatedStuff(); UpdateSideTextLocations(); }
            }
        }
        /// <summary>
        /// End angle (bigger than begin angle, smaller or equal to 360)
        /// </summary>
        public double EndAngle
        {
            get
            {
                return endingAngle;
            }
            set
            {
                // Accepted only when StartAngle < value <= 360. For example, with StartAngle 100,
                // setting 90 leaves EndAngle unchanged.
                if (value > beginAngle && value <= 360) { endingAngle = value; PolarAngleCalculationsAndRelatedStuff(); UpdateSideTextLocations(); }
            }
        }

        /// <summary>
        /// Angle origin (Rotates whole HalfDonut while keeping angle size)
        /// </summary>
        public double AngleOrigin
        {
            get { return angleOrigin; }
            set
            {
                // Only 0..360 is accepted. Side text positions are not recomputed here, because
                // they are derived from StartAngle and EndAngle, not from the origin.
                if (value <= 360 && value >= 0)
                {
                    angleOrigin = value;
                    lightningChart.ViewPolar.Axes[0].AngleOrigin = angleOrigin;
                    PolarAngleCalculationsAndRelatedStuff();
                }
            }
        }

        /// <summary>
        /// Initialize and update polar angles and other angle related stuff
        /// </summary>
        private void PolarAngleCalculationsAndRelatedStuff()
        {
            // One update batch re-lays out the slices, recomputes the 180-offset polar angles, and
            // stretches the needle ring over the new arc.
            ChartUpdate(true);
            
            SliceUpdate();
            CalculationUpdate();
            GraphicalLineMove();
            ChartUpdate(false);
        }
        /// <summary>
        /// Marker value showed
        /// </summary>
        public double MarkerValue
        {
            get { return markerValue; }
            set
            {
                markerValue = value;
                // Passing true lets SetIndicatorSize re-lay out the slices and refresh the needle,
                // whose percentage readout is derived from the marker value.
                InvokeMarkerValue(true);
            }
        }
        /// <summary>
        /// Decimal point count for needle texts
        /// </summary>
        public int Digits
        {
            get { return digits; }
            set
            {
                digits = value;
                // Digits is the Math.Round precision for the needle's value text, so it must lie
                // within 0..15, the range Math.Round accepts.
                InvokeIndicatorTexts();
            }
        }
        /// <summary>
        /// Marker text radial offset %
        /// </summary>
        public int MarkerTextOffsetRadialPercentage
        {
            get { return markerTextOffsetRadialPercentage; }
            set 
            { 
                // Uses the public batch methods so the offset change and the marker refresh reach
                // the chart together. The offset is a percentage applied to the marker title, and
                // the default is 115.
                BeginUpdate();
                markerTextOffsetRadialPercentage = value;
                marker.Title.RadialOffsetPercentage = markerTextOffsetRadialPercentage;
                InvokeMarkerValue();
                EndUpdate();
            }
        }
        /// <summary>
        /// Text showed at the beginning of the marker
        /// </summary>
        public string IndicatorStartText
        {
            get { return indicatorStartText; }
            // The start and end texts wrap every number shown by the side texts, the marker title
            // and the needle readout, so all three are refreshed.
            set { indicatorStartText = value; InvokeIndicatorTexts(); }
        }
        /// <summary>
        /// Text showed at the end of the marker
        /// </summary>
        public string IndicatorEndText
        {
            get { return indicatorEndText; }
            set { indicatorEndText = value; InvokeIndicatorTexts(); }
        }
        /// <summary>
        /// First colorstep value used when calculating colors of slices
        /// </summary>
        public double StartingColorValue
        {
            get { return startingValue; }
            // Added to (slice index * ColorStep) to form the hue passed to ChartTools.ColorHSVA.
            // Only the HSV and HSVA palettes use it.
            set { startingValue = value; SetColors(); }
        }
        /// <summary>
        /// Colorstep and hue size (1/step). 
        /// </summary>
        public double ColorStep
        {
            get { return colorStep; }
            // Hue spacing between consecutive slices. With the default 3 and StartingColorValue 0,
            // SetColors gives the slices hues 0, 3, 6 and so on.
            set { colorStep = value; SetColors(); }
        }
        /// <summary>
        /// Add a new Slice and it's text
        /// </summary>
        /// <param name="SliceValue">Slice Width</param>
        /// <param name="SliceIndicator">Text, this is used for legend</param>
        /// <param name="color">Slice color</param>
        public void AddSlice(double SliceValue, string SliceIndicator, Color color)
        {
            // Negative widths are dropped by AddIndicatorSlice, while zero is accepted.
            AddIndicatorSlice(SliceValue, SliceIndicator, color);

        }
        /// <summary>
        /// Returns internal LightningChart used in this control for When you need to do more detailed customizations to charts
        /// </summary>
        /// <returns>LightningChart instance</returns>
        public LightningChart GetInternalChart()
        {
            return lightningChart;
        }
        /// <summary>
        /// HalfDonut Background color
        /// </summary>
        public Color HalfDonutBackgroundColor
        {
            get { return lightningChart.Background.Color; }
            set { lightningChart.Background.Color = value; }
        }
        /// <summary>
        /// Color used for the needle
        /// </summary>
        public Color NeedleColor
        {
            get
            {
                return color1;
            }
            set { color1 = value; UpdateNeedleColor(); }
        }
      
        /// <summary>
        /// Color used for the Inner circle
        /// </summary>
        public Color InnerCircleColor
        {
            get
            {
                return color2;
            }
            set { color2 = value; UpdateInnerCircleColor(); }
        }
        /// <summary>
        /// Marker color (indicator color)
        /// </summary>
        public Color MarkerColor
        {
            get
            {
                return color3;
            }
            set { color3 = value; UpdateMarkerColor(); }
        }
        /// <summary>
        /// You must call this in Parent forms Dispose()
        /// </summary>
        public new void Dispose()
        {
            // Declared with new, so it hides Component.Dispose and runs only through a
            // HalfDonut-typed reference. It disposes the chart, not the control itself.
            CloseAndDispose();
        }
        /// <summary>
        /// Remove a slice
        /// </summary>
        public bool RemoveSlice(int i)
        {

            return Remove(i);
        }
        /// <summary>
        /// Hide a slice
        /// </summary>
        /// <param name="i">Slice number (Starts from 0)</param>
        /// <param name="Visible">True = shows the slice, False = hides</param>
        /// <returns></returns>
        public bool HideSlice(int i, bool Visible = false)
        {

            return Hide(i, Visible);
        }
        /// <summary>
        /// Returns amount of slices
        /// </summary>
        /// <returns></returns>
        public int SliceCount()
        {
            // Subtracts the marker and the needle ring, which occupy the first two entries.
            return sectors.Count - 2;
        }
        /// <summary>
        /// Change color of a slice
        /// </summary>
        /// <param name="slice">Slice number (Starts from 0)</param>
        /// <param name="color">Slice Color</param>
        /// <returns></returns>
        public bool ChangeSliceColor(int slice, Color color)
        {
            // Writes both the sector fill and usedColors, so the color survives a later SetColors
            // under the Slice palette. Under HSV or HSVA, the next SetColors overwrites it.
            if (IsSliceValid(slice))
            {
                sectors[slice + 2].Fill.Color = color;
                usedColors[slice] = color;
                return true;
            }
            return false;
        }
        #endregion
        #region Private
        #region Variables
        #region Chart
        private LightningChart lightningChart;
        /// <summary>
        /// Also assigned as ViewPolar.Sectors in Initialize, in the order marker, needle ring, then
        /// slices.
        /// </summary>
        private List<Sector> sectors;
        /// <summary>
        /// values[i] is the width of sectors[i + 2]. Each slice gets values[i] divided by the sum
        /// of visible values, times the arc span.
        /// </summary>
        private List<double> values;
        /// <summary>
        /// Parallel to values. Holds the color passed to AddSlice or ChangeSliceColor, and is used
        /// when the palette is Slice.
        /// </summary>
        private List<Color> usedColors;
        private System.ComponentModel.IContainer components;
        #endregion
        #region Title
        private string titleText = "Temperature";
        #endregion
        #region Tooltip
        private bool showToolTip = true;
        #endregion
        #region Polar angles
        /// <summary>
        /// Arc start in degrees. It defaults to 0, and the StartAngle setter keeps it at or above 0
        /// and below endingAngle.
        /// </summary>
        private double beginAngle;
        private double endingAngle = 220;
        /// <summary>
        /// Rotation of the polar axis, copied to the axis in Initialize and by the AngleOrigin
        /// setter.
        /// </summary>
        private double angleOrigin = 160;
        /// <summary>
        /// Needle RotateAngle, read only when Initialize creates the needle annotation.
        /// </summary>
        private double needleAngle = 220;
        private double angleForSideText = 15;
        private double amplitudeForText = 85;
        /// <summary>
        /// polarBeginAngle and polarEndAngle are beginAngle and endingAngle plus 180, and the
        /// needle target angle is interpolated between them.
        /// </summary>
        private double polarBeginAngle;
        private double polarEndAngle;
        #endregion
        #region texts
        private int digits = 3;
        private int markerTextOffsetRadialPercentage = 115;
        private string indicatorStartText = "Value: ";
        private string indicatorEndText = " %";
        /// <summary>
        /// Sum of the hidden slice values. Each EndandStartText call refreshes it, and in Default
        /// mode it appears on the left side text.
        /// </summary>
        private double totalLengthCheck;
        #endregion

        #region Needles and colors and such
        private SliceClickFunction sliceClick;
        private double needleValue;
        private double markerValue;
        private double startingValue;
        private double colorStep = 3;

        /// <summary>
        /// color1 is the needle, color2 the needle ring and color3 the marker. The marker default
        /// has alpha 250.
        /// </summary>
        private Color color1 = Color.Gray;
        private Color color2 = Color.Gray;
        private Color color3 = Color.FromArgb(250, 0, 0, 0);

        private double markerWidth = 0.5;

        private bool showNeedle = true;

        private bool showLegendBox = true;
        private ColorScale colorScale;
        private string customLeftSideText = "Minimum";
        private string customRightSideText = "Maximum";
        private NeedleValueTypes needleValueType;
        private EndAndStartPointTexts endAndStartPointTexts;

        private string customNeedleText = "";

        /// <summary>
        /// Hover overlay placed in screen coordinates. It starts hidden, and the mouse-move handler
        /// toggles it.
        /// </summary>
        private Annotations.AnnotationPolar nosedive = new Annotations.AnnotationPolar
        {
            Style = AnnotationStyle.Rectangle,
            TargetCoordinateSystem = AnnotationTargetCoordinates.ScreenCoordinates,
            LocationCoordinateSystem = CoordinateSystem.ScreenCoordinates,
            Text = "",
            AllowUserInteraction = false,
            Visible = false
        };
        #endregion
        #region Marker
        /// <summary>
        /// Initialize disposes this initial sector and replaces it with the real marker.
        /// </summary>
        private Sector marker = new Sector();
        #endregion
        #region Side texts
        private Annotations.AnnotationPolar leftSideText;
        private Annotations.AnnotationPolar rightSideText;
        #endregion
        #region Middle text
        private Annotations.AnnotationPolar middletext;
        private PointPolar middleTextLocation = new PointPolar(290, 35, null);
        private string middleText = "";
        #endregion
        #region Color palettes
        /// <summary>
        /// Inputs for the HSVA palette, each kept within 0..1 by its property setter.
        /// </summary>
        private double alpha = 0.85;
        private double value1 = 0.78;
        private double saturation = 0.8;
        #endregion
        #region HoverText
        private HoverAnnotationText hoverAnnotationText;
        private string customHoverText = "";
        private string customMarkerText = "";
        #endregion
        #endregion
        #region Methods

        public void BeginUpdate()
        {
            // Every BeginUpdate must be matched by an EndUpdate on the same chart.
            lightningChart.BeginUpdate();
        }
        public void EndUpdate()
        {
            lightningChart.EndUpdate();
        }
        /// <summary>
        /// Calculates polar angles
        /// </summary>
        private void CalculatePolarAngles()
        {
            // With the default arc 0..220, this yields 180..400. CalculationUpdate repeats the
            // same formula when the angles change.
            polarBeginAngle = 180 + beginAngle;
            polarEndAngle = 180 + endingAngle;
        }
        /// <summary>
        /// LightningChart initializing
        /// </summary>
        private void Initialize()
        {
            //Initialize LightningChart.
            lightningChart = new LightningChart();
            lightningChart.Title.Text = titleText;
            
            //Reverse the axes
            lightningChart.ViewPolar.Axes[0].AmplitudeReversed = true;
            lightningChart.ViewPolar.Axes[0].AngularReversed = true;
            //Rotoate chart
            lightningChart.ViewPolar.Axes[0].AngleOrigin = angleOrigin;


      
            // The batch opened here stays open until the ChartUpdate(false) near the end of this
            // method, covering all sector and annotation setup.
            ChartUpdate(true);
                
            //Create new sector objects.
            sectors = new List<Sector>();
            values = new List<double>();
            usedColors = new List<Color>();
            // Disposes the sector from the field initializer before the real marker replaces it.
            if (marker != null)
            {
                marker.Dispose();
            }

            // The marker becomes sectors[0]: a 1-degree sector from amplitude 0 to 20.
            // SetIndicatorSize later replaces its angles.
            sectors.Add(marker = new Sector
            {
                EndAngle = beginAngle + 1,
                BeginAngle = beginAngle,
                MaxAmplitude = 20,
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                Fill = new Fill
                {
                    Color = color3,
                    GradientColor = color3,
                },
                Behind = false,

            });
            sectors[0].Title.Visible = true;
            sectors[0].Title.RadialOffsetPercentage = markerTextOffsetRadialPercentage;
            // The needle ring becomes sectors[1], amplitude 35..40 across the whole arc. Its title
            // carries the needle readout.
            sectors.Add(new Sector
            {
                EndAngle = endingAngle,
                BeginAngle = beginAngle,
                MaxAmplitude = 40,
                MinAmplitude = 35,
                AllowUserInteraction = false,
                ShowInLegendBox = false,
                Fill = new Fill
                {
                    Color = Color.LightGray
                }
            });
            sectors[1].Title.Visible = true;
            //this must be set to false if there is a possibility that polar indicator calculating will get messed up
            sectors[0].Title.AllowUserInteraction = false;
            sectors[1].Title.AllowUserInteraction = false;
            sectors[1].Title.RadialOffsetPercentage = -30;
            
            //Set polar view active
            lightningChart.ActiveView = ActiveView.ViewPolar;

            //Customize chart.
            lightningChart.Background.GradientFill = GradientFill.Solid;
            lightningChart.Background.Color = Color.White;
            lightningChart.ViewPolar.Axes[0].Visible = false;
            lightningChart.ViewPolar.Axes[0].MaxAmplitude = 50;
            //Disable Zoom and Pan options
            lightningChart.ViewPolar.ZoomPanOptions.WheelZooming = false;
            // All mouse zoom and pan actions are switched off, so mouse input reaches only the
            // hover handler and the slice click handlers.
            lightningChart.ViewPolar.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            lightningChart.ViewPolar.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            lightningChart.ViewPolar.ZoomPanOptions.DeviceTertiaryButtonAction = UserInteractiveDeviceButtonAction.None;
            lightningChart.ViewPolar.ZoomPanOptions.RightToLeftZoomAction = RightToLeftZoomActionRound.Off;
            lightningChart.ViewPolar.ZoomPanOptions.RectangleZoomAboutOrigin = false;
            //Make the LightningChart background color invisible since it's not used.
            lightningChart.ViewPolar.GraphBackground.Color = lightningChart.ViewPolar.GraphBackground.GradientColor = Color.Transparent;
            //Show sectors.
            lightningChart.ViewPolar.Sectors = sectors;

            lightningChart.ViewPolar.ZoomCenter = new PointUnitCircle(0, 0.3, null);
            //Add needle
            lightningChart.ViewPolar.Annotations.Add(new Annotations.AnnotationPolar
            {
                Style = AnnotationStyle.Arrow,
                ArrowLineStyle = new LineStyle
                {
                    Width = 5,
                    Color = color1
                },
                ArrowEndAspectRatio = 10,
                RotateAngle = needleAngle,
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                LocationAxisValues = new PointPolar
                {
                    Amplitude = 50
                },
                TargetAxisValues = new PointPolar
                {
                    Amplitude = 95,
                    Angle = polarBeginAngle
                },
                Text = "",
                AllowUserInteraction = false,

            });
            //Add hovering annotation
            lightningChart.ViewPolar.Annotations.Add(nosedive);
            //Add side text
            lightningChart.ViewPolar.Annotations.Add(leftSideText = new Annotations.AnnotationPolar
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = new Fill
                {
                    Color = Color.Transparent,
                    GradientColor = Color.Transparent,
                    Style = RectFillStyle.None
                },
                Shadow = new Shadow
                {
                    Visible = false
                },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,

                Text = customLeftSideText + " %",

                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = new PointPolar(beginAngle - 180 - angleForSideText, amplitudeForText, null)
            });
            lightningChart.ViewPolar.Annotations.Add(rightSideText = new Annotations.AnnotationPolar
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = new Fill
                {
                    Color = Color.Transparent,
                    GradientColor = Color.Transparent,
                    Style = RectFillStyle.None
                },
                Shadow = new Shadow
                {
                    Visible = false
                },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,

                Text = customRightSideText + " %",

                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = new PointPolar(endingAngle + 180 + angleForSideText, amplitudeForText, null)


            });
            //Add middletext
            lightningChart.ViewPolar.Annotations.Add(middletext = new Annotations.AnnotationPolar
            {
                Style = AnnotationStyle.Rectangle,
                BorderVisible = false,
                CornerRoundRadius = 0,
                Fill = new Fill
                {
                    Color = Color.Transparent,
                    GradientColor = Color.Transparent,
                    Style = RectFillStyle.None
                },
                Shadow = new Shadow
                {
                    Visible = false
                },
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,

                Text = "",

                AllowUserInteraction = false,
                Visible = true,
                LocationAxisValues = middleTextLocation
            });
            middletext.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
            //Customize legend box.
            lightningChart.ViewPolar.LegendBox.Layout = LegendBoxLayout.HorizontalRowSpan;
            // Re-lays out the slices when a legend check box changes, since SliceUpdate sums only
            // sectors whose Visible flag is set.
            lightningChart.ViewPolar.LegendBox.CheckBoxStateChanged += LegendBox_CheckBoxStateChanged;
            // Runs before any slice exists, so the side texts are filled in from the start.
            SliceUpdate();
            //Show hover text over slices.
            lightningChart.MouseMove += LightningChart_MouseMove;
            
            ChartUpdate(false);
            //Assign LightningChart to this control.
            lightningChart.Parent = this;
            lightningChart.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// CheckBoxStateChanged event handler.
        /// </summary>
        private void LegendBox_CheckBoxStateChanged(object sender, CheckBoxStateChangedEventArgs e)
        {
            SliceUpdate();
        }
        private void LightningChart_MouseMove(object sender, MouseEventArgs e)
        {
            // A reference-type holder lets the parallel lambda report the hit flag and index back
            // to this method.
            IndexUpdate qqq = new IndexUpdate();
            ChartUpdate(true);
            qqq.relative_point = new Point(e.X, e.Y);
            qqq.sectors = lightningChart.ViewPolar.Sectors;
            qqq.IsHit = false;
            qqq.i = 0;
            // Tests each sector against the mouse position in parallel, and calls Break once one
            // reports a hit. The marker and ring are tested as well, which is why the index is
            // checked afterwards.
            Parallel.For(0, qqq.sectors.Count,(s, state) =>
            {
                if (qqq.sectors[s].IsPositionOver(qqq.relative_point.X, qqq.relative_point.Y, true))
                {
                    qqq.IsHit = true;
                    qqq.i = s;
                   
                    state.Break();
                }
            });

            // Only indexes 2 and up are slices. A hit on the marker or the needle ring, no hit at
            // all, or a disabled tooltip all hide the overlay.
            if (qqq.IsHit && qqq.i >= 2 && showToolTip)
            {

                lightningChart.ViewPolar.Annotations[1].Visible = true;

                if (hoverAnnotationText == HoverAnnotationText.Default)
                {
                    // values[qqq.i - 2] is the width given to AddSlice, so a slice titled A with
                    // width 25 shows "A : 25".
                    lightningChart.ViewPolar.Annotations[1].Text = sectors[qqq.i].Title.Text + " : " + values[qqq.i - 2];
                }
                else if (hoverAnnotationText == HoverAnnotationText.Custom)
                {
                    lightningChart.ViewPolar.Annotations[1].Text = customHoverText;
                }

                //Set the annotation location.
                lightningChart.ViewPolar.Annotations[1].LocationScreenCoords = new PointDoubleXY(DpiHelper.DipToPx(qqq.relative_point.X - 25, true), DpiHelper.DipToPx(qqq.relative_point.Y - 25, true));


            }
            else { lightningChart.ViewPolar.Annotations[1].Visible = false; }

            ChartUpdate(false);

        }
        /// <summary>
        /// Updates the inner circle begin and end angles
        /// </summary>
        private void GraphicalLineMove()
        {
            ChartUpdate(true);
            // Returns when the list is missing or lacks the needle ring at index 1.
            if (sectors == null) { return; }
            if (sectors.Count < 2) { return; }
            sectors[1].BeginAngle = beginAngle;
            sectors[1].EndAngle = endingAngle;
            ChartUpdate(false);
        }
        /// <summary>
        /// Updates the polar angle values.
        /// </summary>
        private void CalculationUpdate()
        {
            ChartUpdate(true);
            polarBeginAngle = 180 + beginAngle;
            polarEndAngle = 180 + endingAngle;
            ChartUpdate(false);
        }
        /// <summary>
        /// This is called by others that are not this method.
        /// Updates the LightningChart Slices.
        /// </summary>
        private void SliceUpdate(bool update = true)
        {
            // With fewer than two sectors the marker or ring is missing, so there is nothing to
            // lay out.
            if (sectors.Count <= 1)
                return;
            ChartUpdate(true);
            // div is the sum of visible slice values, so hidden slices give up their share of the
            // arc to the rest.
            double div = EndandStartText();
            for (int i = 2; i <= sectors.Count - 1; i++)
            {
                    
                if (sectors[i].Visible)
                {
                    if (i == 2)
                    {
                        //Set slice begin and end angles.
                        sectors[i].BeginAngle = beginAngle;
                        // Example: arc 0..220, visible values 1 and 3, div 4. The first slice
                        // spans 0..55.
                        sectors[i].EndAngle = beginAngle + ((endingAngle - beginAngle) * (values[i - 2] / div));
                    }
                    else
                    {
                        // Walks back to the nearest visible predecessor and starts where it ends.
                        // If every slice before this one is hidden, it starts at the arc start.
                        // Continuing the example, the second slice spans 55..220.
                        for (int f = i; f > 2; f--)
                        {
                                
                            if (f - 1 == 2 && sectors[2].Visible == false)
                            {
                                sectors[i].BeginAngle = beginAngle;
                                sectors[i].EndAngle = beginAngle + ((endingAngle - beginAngle) * (values[i - 2] / div));
                                break;
                            }
                            else if (sectors[f - 1].Visible == true)
                            {
                                sectors[i].BeginAngle = sectors[f - 1].EndAngle;
                                sectors[i].EndAngle = sectors[f - 1].EndAngle + ((endingAngle - beginAngle) * (values[i - 2] / div));
                                break;
                            }
                        }

                    }
                }
            }
            // A single visible slice is pinned to the arc end, whatever its ratio gives.
            if (sectors.Count == 3 && sectors[2].Visible == true)
            {
                sectors[sectors.Count - 1].EndAngle = endingAngle;
            }
            // SetIndicatorSize and SetNeedle pass false here, so this method and they do not call
            // one another again.
            if (update)
            {
                InvokeMarkerValue();
                InvokeNeedleValue();
            }

            ChartUpdate(false);
        }
        /// <summary>
        /// This is called by others that are not this method.
        /// Updates the LightningChart Texts.
        /// </summary>
        private double EndandStartText()
        {
            ChartUpdate(true);
            double totalLength = 0;
            // totalLength collects the visible slice values, which become the layout divisor
            // returned below. totalLengthCheck collects the hidden ones.
            totalLengthCheck = 0;
            // Relies on values and sectors staying aligned, with values[i] belonging to sectors[i
            // + 2].
            for (int i = 0; i < values.Count; i++)
            {
                if (sectors[i + 2].Visible)
                {
                    totalLength += values[i];
                }
                else
                {
                    totalLengthCheck += values[i];
                }
            }
            if (endAndStartPointTexts == EndAndStartPointTexts.Default)
            {
                // In Default mode the left text shows the hidden total and the right text the
                // visible total. With hidden 10, visible 90 and the default texts, they read
                // "Minimum Value: 10 %" and "Maximum Value: 90 %".
                leftSideText.Text = customLeftSideText + " " + indicatorStartText + totalLengthCheck + indicatorEndText;
                leftSideText.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;

                rightSideText.Text = customRightSideText + " " + indicatorStartText + totalLength + indicatorEndText;
                rightSideText.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
            }
            else if (endAndStartPointTexts == EndAndStartPointTexts.Custom)
            {
                // Custom mode shows the two custom strings alone, without totals.
                leftSideText.Text = customLeftSideText;
                leftSideText.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;

                rightSideText.Text = customRightSideText;
                rightSideText.TextStyle.MultiLineTextHorizontalAlign = AlignmentHorizontal.Center;
            }
            ChartUpdate(false);
            return totalLength;
        }
        /// <summary>
        /// Add a new indicator slice.
        /// </summary>
        /// <param name="sliceAmp">New slice width.</param>
        /// <param name="sliceState">Slice text.</param>
        /// <param name="color">Slice color.</param>
        private void AddIndicatorSlice(double sliceAmp, string sliceState, Color color)
        {
            
            // Negative widths are dropped before any list changes, so the parallel lists stay
            // aligned.
            if(sliceAmp < 0)
            {
                return;
            }
            ChartUpdate(true);
            // values and usedColors grow first, so usedColors[sectors.Count - 2] below is the
            // color just added.
            values.Add(sliceAmp);
            usedColors.Add(color);
            if (colorScale == ColorScale.Slice)
            {
                if (usedColors == null || usedColors.Count == 0)
                {
                    ChartUpdate(false);
                    return;
                }
                sectors.Add(new Sector
                {
                    BeginAngle = sectors.Count > 1 ? sectors[sectors.Count - 1].EndAngle : beginAngle,
                    EndAngle = sliceAmp,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill = new Fill
                    {
                        Color = usedColors[sectors.Count - 2],
                        GradientColor = Color.FromArgb(50, usedColors[sectors.Count - 2].R, usedColors[sectors.Count - 2].G, usedColors[sectors.Count - 2].B),
                        GradientFill = GradientFill.Solid
                    }
                });
            }
            else if (colorScale == ColorScale.HSV)
            {
                sectors.Add(new Sector
                {
                    BeginAngle = sectors.Count > 1 ? sectors[sectors.Count - 1].EndAngle : beginAngle,
                    EndAngle = sliceAmp,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill = new Fill
                    {
                        Color = ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1),
                        GradientColor = Color.FromArgb(50, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).R, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).G, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).B),
                        GradientFill = GradientFill.Solid

                    }
                });

            }
            else if (colorScale == ColorScale.HSVA)
            {
                sectors.Add(new Sector
                {
                    BeginAngle = sectors.Count > 1 ? sectors[sectors.Count - 1].EndAngle : beginAngle,
                    EndAngle = sliceAmp,
                    MaxAmplitude = 20,
                    AllowUserInteraction = true,
                    AllowDragging = false,
                    Highlight = Highlight.Simple,
                    Fill = new Fill
                    {
                        Color = ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, saturation, value1, alpha),
                        GradientColor = Color.FromArgb(50, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).R, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).G, ChartTools.ColorHSVA(((sectors.Count) * colorStep) + startingValue, 1, 1, 1).B),
                        GradientFill = GradientFill.Solid

                    }
                });
            }
            sectors[sectors.Count - 1].Title.Text = sliceState;
            sectors[sectors.Count - 1].Title.AllowUserInteraction = false;
            // Every slice routes its clicks to DataPoint_MouseClick, which reads SliceClick to
            // choose the action.
            sectors[sectors.Count - 1].MouseClick += DataPoint_MouseClick;
            SliceUpdate();
            ChartUpdate(false);


        }
        /// <summary>
        /// Slice Mouse Click event handler if user wants clicking the slice to do something (SliceClick)
        /// </summary>
        private void DataPoint_MouseClick(object sender, MouseEventArgs e)
        {
            if (sliceClick == SliceClickFunction.Disabled)
            {
                return;
            }
            else if (sliceClick == SliceClickFunction.Remove)
            {
                // Finds the clicked sector's position in the list and subtracts 2 for the marker
                // and ring to get the slice index.
                for (int i = 0; i < sectors.Count; i++)
                {
                    if ((sender as Sector) == sectors[i])
                    {
                        Remove(i - 2);
                    }
                }
                return;
            }
            else if (sliceClick == SliceClickFunction.Hides)
            {
                for (int i = 0; i < sectors.Count; i++)
                {
                    if ((sender as Sector) == sectors[i])
                    {
                        // Hides rather than removes: the value stays in values and moves into the
                        // hidden total on the left text.
                        Hide(i - 2, false);
                    }
                }
                return;
            }

        }
        /// <summary>
        /// Custom text has been updated?
        /// Updates the LightningChart texts.
        /// </summary>
        internal void InvokeIndicatorTexts()
        {
            // Recomputes every text that embeds the start and end strings or the digit count,
            // inside one batch.
            ChartUpdate(true);
            SliceUpdate();
            InvokeNeedleValue(false);
            InvokeMarkerValue(false);
            ChartUpdate(false);
        }
        /// <summary>
        /// Updates marker value
        /// </summary>
        /// <param name="chart_update">Chart update</param>
        internal void InvokeMarkerValue(bool chart_update = false)
        {
            // Replays the stored marker value. With false, no slice re-layout or needle refresh
            // follows.
            SetIndicatorSize(markerValue, chart_update);

        }
        /// <summary>
        /// Updates needle value
        /// </summary>
        /// <param name="chart_update">Chart update</param>
        internal void InvokeNeedleValue(bool chart_update = false)
        {
            SetNeedle(needleValue, chart_update);
        }
        /// <summary>
        /// For the needle texts
        /// </summary>
        /// <param name="value">Value shown by the needle</param>
        /// <param name="chart_update">Chart update needed?</param>
        internal void SetIndicatorSize(double value, bool chart_update = true)
        {
            // Nothing can be positioned until the ring exists.
            if (sectors.Count <= 1)
                return;

            ChartUpdate(true);
            markerValue = value;
            // div is the visible total, and the marker position is beginAngle + span * value /
            // div.
            double div = EndandStartText();
            // Past the end of the arc, the marker is drawn as the last markerWidth degrees of the
            // arc.
            if (beginAngle + ((endingAngle - beginAngle) * (value / div)) > endingAngle)
            {

                lightningChart.ViewPolar.Sectors[0].BeginAngle = endingAngle - markerWidth;
                lightningChart.ViewPolar.Sectors[0].EndAngle = endingAngle;
            }
            else if (beginAngle + ((endingAngle - beginAngle) * (value / div)) < beginAngle)
            {
                lightningChart.ViewPolar.Sectors[0].BeginAngle = beginAngle;
                lightningChart.ViewPolar.Sectors[0].EndAngle = beginAngle + markerWidth;
            }
            else
            {
                // Otherwise the marker ends at the computed position and extends markerWidth
                // backwards, clamped to the arc. Arc 0..220, div 4, value 2 and width 0.5 give
                // 109.5..110, while value 0.001 gives 0..0.5.
                lightningChart.ViewPolar.Sectors[0].BeginAngle = (beginAngle + ((endingAngle - beginAngle) * (value / div))) - markerWidth < beginAngle ? beginAngle : beginAngle + ((endingAngle - beginAngle) * (value / div)) - markerWidth;
                lightningChart.ViewPolar.Sectors[0].EndAngle = (lightningChart.ViewPolar.Sectors[0].BeginAngle + markerWidth) > (endingAngle) ? (endingAngle) : lightningChart.ViewPolar.Sectors[0].BeginAngle + markerWidth;

            }
            if(customMarkerText != "")
            {
                // The value is concatenated unformatted, so it keeps default double formatting.
                // The needle text, by contrast, rounds to Digits.
                lightningChart.ViewPolar.Sectors[0].Title.Text = customMarkerText + " " + indicatorStartText + value + indicatorEndText;
            }
            else
            {
                lightningChart.ViewPolar.Sectors[0].Title.Text = indicatorStartText + value + indicatorEndText;
            }
            // With true, the slices are re-laid out without calling back here, and the needle then
            // follows the new visible total.
            if (chart_update) { SliceUpdate(false); InvokeNeedleValue(); }
            ChartUpdate(false);
            
        }
        /// <summary>
        /// For the needle
        /// </summary>
        /// <param name="value">Value shown by the needle</param>
        /// <param name="chart_update">Chart update needed?</param>
        internal void SetNeedle(double value, bool chart_update = true)
        {
            // If the needle is hidden, the value is stored and applied when the needle is shown
            // again.
            needleValue = value;
            // Storing the value first lets ShowOrHideNeedle re-apply it once the needle is shown
            // again.
            if (sectors.Count <= 1 || !showNeedle)
                return;
            ChartUpdate(true);
            double div = EndandStartText();


            // The needle angle is interpolated on the 180-offset polar range and clamped to it.
            // Arc 0..220 (polar 180..400), div 4 and value 1 give 180 + 220 * 0.25 = 235.
            if (polarBeginAngle + ((polarEndAngle - polarBeginAngle) * (value / div)) > polarEndAngle)
            {

                lightningChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = polarEndAngle;
            }
            else if (polarBeginAngle + ((polarEndAngle - polarBeginAngle) * (value / div)) < polarBeginAngle)
            {
                lightningChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = polarBeginAngle;
            }
            else
            {
                lightningChart.ViewPolar.Annotations[0].TargetAxisValues.Angle = polarBeginAngle + ((polarEndAngle - polarBeginAngle) * (needleValue / div));
            }

            // Without a marker value, the percentage is the raw value times 100. Otherwise it is
            // the needle value as a share of the marker value, so needle 30 and marker 60 give
            // 50.00.
            double percentage = Math.Round(needleValue * 100, 2);
            
            if (markerValue != 0)
            {
                percentage = Math.Round(needleValue / markerValue * 100, 2);
            }
            if (needleValueType == NeedleValueTypes.PercentualAndOverall)
            {

                // The percentage is formatted with two decimals, and the raw value is rounded to
                // Digits, between the start and end texts.
                sectors[1].Title.Text = "\n" + string.Format("{0,0:0.00}", percentage) + "\n" + indicatorStartText + Math.Round(value, digits).ToString() + indicatorEndText + "\n";
            }
            else if (needleValueType == NeedleValueTypes.Custom)
            {
                sectors[1].Title.Text = customNeedleText;
            }
            // Mirrors SetIndicatorSize: the slices are re-laid out without recursion, then the
            // marker is repositioned against the same total.
            if (chart_update) { SliceUpdate(false); InvokeMarkerValue(); }
            ChartUpdate(false);
        }
        /// <summary>
        /// Invoke ShowOrHideNeedle
        /// </summary>
        internal void ShowOrHideNeedle()
        {
            ChartUpdate(true);
            // The ring, its title and the needle annotation share one flag, so all three appear
            // and vanish together. Showing them re-applies the stored needle value.
            sectors[1].Visible = sectors[1].Title.Visible = lightningChart.ViewPolar.Annotations[0].Visible = showNeedle;  
            if (showNeedle) { InvokeNeedleValue(); }
            ChartUpdate(false);
        }
        /// <summary>
        /// Updates the LightningChart needle color.
        /// </summary>
        internal void UpdateNeedleColor()
        {
            ChartUpdate(true);
            lightningChart.ViewPolar.Annotations[0].ArrowLineStyle.Color = color1;
            ChartUpdate(false);
        }
        /// <summary>
        /// Updates the LightningChart inner circle color.
        /// </summary>
        internal void UpdateInnerCircleColor()
        {
            ChartUpdate(true);
            // Sets both fill colors, so the ring is drawn in one flat color.
            lightningChart.ViewPolar.Sectors[1].Fill.Color = color2;
            lightningChart.ViewPolar.Sectors[1].Fill.GradientColor = color2;
            ChartUpdate(false);
        }
        /// <summary>
        /// Update LightningChart marker color.
        /// </summary>
        internal void UpdateMarkerColor()
        {
            ChartUpdate(true);
            
            lightningChart.ViewPolar.Sectors[0].Fill.Color = color3;
            lightningChart.ViewPolar.Sectors[0].Fill.GradientColor = color3;
            ChartUpdate(false);
        }
        /// <summary>
        /// Begin chart updating (eg. BeginUpdate();)
        /// </summary>
        /// <param name="update">Update?</param>
        internal void ChartUpdate(bool update)
        {
            // Returns while the chart does not exist yet, so helpers called before Initialize do
            // nothing here.
            if (lightningChart == null)
                return;
            if (update)
            {
                // Every ChartUpdate(true) in this class is followed by a ChartUpdate(false), and
                // these pairs nest through the helper chain.
                lightningChart.BeginUpdate();
            }
            else
            {
                lightningChart.EndUpdate();
            }

        }
        /// <summary>
        /// Updates marker width
        /// </summary>
        internal void MarkerbarUpdate()
        {
            ChartUpdate(true);
            // Keeps the marker's start and sets its end markerWidth degrees later, with no
            // clamping to the arc.
            lightningChart.ViewPolar.Sectors[0].EndAngle = lightningChart.ViewPolar.Sectors[0].BeginAngle + markerWidth;
            ChartUpdate(false);
        }
        /// <summary>
        /// Closes and disposes LightningChart.
        /// </summary>
        internal void CloseAndDispose()
        {
            if (lightningChart != null)
            {
                lightningChart.Dispose();
            }
        }
        //Methods for slice adding and removing and color changing and some stuff.
        /// <summary>
        /// Is the slice number valid?
        /// </summary>
        /// <param name="slice"></param>
        /// <returns>True/False</returns>
        private bool IsSliceValid(int slice)
        {
            // Valid slice indexes run from 0 to SliceCount() - 1, and a null list makes every
            // index invalid.
            return (0 <= slice && sectors != null && slice < sectors.Count - 2);
        }
        /// <summary>
        /// Remove a slice
        /// </summary>
        internal bool Remove(int i)
        {
            try
            {
                // An empty slice list or an out-of-range index returns false before any batch is
                // opened.
                if (sectors.Count() - 2 == 0 || !IsSliceValid(i))
                {
                    return false;
                }
                ChartUpdate(true);
                // The sector leaves the list before it is disposed. Its value and color are then
                // removed, so the three lists stay aligned.
                Sector temp = sectors[i + 2];

                sectors.RemoveAt(i + 2);
                temp.Dispose();
                values.RemoveAt(i);
                usedColors.RemoveAt(i);
                SliceUpdate();
                ChartUpdate(false);



            }
            catch (Exception)
            {
                // Any exception during removal closes the batch and reports false.
                ChartUpdate(false);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Hides sector.
        /// </summary>
        /// <param name="i">Sector number (starts from 0)</param>
        /// <param name="Visible">True = shows the slice, False = hides</param>
        internal bool Hide(int i, bool Visible)
        {
            try
            {
                if (sectors.Count() - 2 == 0 || !IsSliceValid(i))
                {
                    return false;
                }
                ChartUpdate(true);
                // Changes visibility only. SliceUpdate then spreads the arc over the visible
                // slices.
                sectors[i + 2].Visible = Visible;

                SliceUpdate();
                ChartUpdate(false);



            }
            catch (Exception)
            {
                ChartUpdate(false);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Set indicator colors
        /// </summary>
        internal void SetColors()
        {
            ChartUpdate(true);
            // Only Fill.Color changes here. The gradient colors set in AddIndicatorSlice stay as
            // they were.
            if (colorScale == ColorScale.Slice)
            {
                for (int i = 2; i < sectors.Count; i++)
                {
                    sectors[i].Fill.Color = usedColors[i - 2];
                }
            }
            else if (colorScale == ColorScale.HSV)
            {
                for (int i = 2; i < sectors.Count; i++)
                {
                    sectors[i].Fill.Color = ChartTools.ColorHSVA(((i - 2) * colorStep) + startingValue, 1, 1, 1);
                }
            }
            else if (colorScale == ColorScale.HSVA)
            {
                for (int i = 2; i < sectors.Count; i++)
                {
                    // Same hue sequence as HSV, with saturation, value and alpha taken from the
                    // clamped properties.
                    sectors[i].Fill.Color = ChartTools.ColorHSVA(((i - 2) * colorStep) + startingValue, saturation, value1, alpha);
                }
            }
            ChartUpdate(false);

        }

        #region Notsoimportantstuff

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
        #endregion
        #endregion
        /// <summary>
        /// Shared holder for the parallel hit test. IsHit and i are written from inside the loop
        /// body.
        /// </summary>
        private class IndexUpdate{
        public System.Collections.Generic.List<Sector> sectors;
        public System.Drawing.Point relative_point;
        public bool IsHit;
            public int i;
        }
        #endregion
        #region enumerations
        /// <summary>
        /// Enum for colors
        /// </summary>
        public enum ColorScale
        {
            /// <summary>
            /// HSV and HSVA derive slice hues from StartingColorValue and ColorStep. Slice uses
            /// each slice's own stored color.
            /// </summary>
            HSV,
            HSVA,
            Slice
        };
        public enum EndAndStartPointTexts
        {
            /// <summary>
            /// Default shows the hidden and visible totals on the side texts. Custom shows
            /// CustomLeftSideText and CustomRightSideText only.
            /// </summary>
            Default,
            Custom
        }
        public enum HoverAnnotationText
        {
            /// <summary>
            /// Default shows the slice title and width. Custom shows CustomHoverText.
            /// </summary>
            Default,
            Custom
        }
        public enum NeedleValueTypes
        {
            /// <summary>
            /// PercentualAndOverall writes the percentage and the rounded needle value on the ring
            /// title. Custom writes CustomNeedleText.
            /// </summary>
            PercentualAndOverall,
            Custom
        }
        public enum SliceClickFunction
        {
            /// <summary>
            /// Remove deletes the clicked slice, Hides hides it, and Disabled ignores clicks.
            /// </summary>
            Disabled,
            Remove,
            Hides
        }
        #endregion
    }
       
        
}
