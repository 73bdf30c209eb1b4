using System;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views;
using System.ComponentModel;
using Arction.WinForms.Charting.Views.ViewSmith;
using System.Runtime.Serialization;


namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Base class for smith axes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for smith axes.")]
    public abstract class AxisSmithBase : AxisRoundBase
    {


        #region internal fields

        internal ViewSmithBase m_View = null;

        internal AxisTickStyleRound m_AngularTickStyle = null;//angular axis ticks



        #endregion

        #region private fields

        // Constants
        private const GridTypeSmith m_enumGridTypeDefault = GridTypeSmith.Distance;
        private const double m_dDefaultGridSpacing = 80;
        private const bool m_bDefaultShowAbsoluteValues = true;
        internal const double m_dRefValueDefault = 50;



        #endregion

        #region protected fields

        //Variables

        /// <summary>
        /// Reference value.
        /// </summary>
        protected internal double m_dRefValue = m_dRefValueDefault;

        /// <summary>
        /// Defines if the grid outside the r = 1 circle or not.
        /// </summary>
        protected bool m_bDrawGridOutside = false;

        /// <summary>
        /// Determines if the axis shows absolute or normalized values.
        /// </summary>
        protected bool m_bShowAbsValues = m_bDefaultShowAbsoluteValues;



        #endregion


        #region internal fields

        internal GridOptionsSmith m_GridOptionsReal = null;
        internal GridOptionsSmith m_GridOptionsImg = null;

        [NonSerialized]
        internal DrawData m_background_draw = null;
        [NonSerialized]
        internal DrawData m_backgroundLine_draw = null;
        [NonSerialized]
        internal List<DrawData> m_AngularTicks_draw_27k = null;
        [NonSerialized]
        internal List<DrawData> m_AngularGrid_draw_27k = null;
        [NonSerialized]
        internal List<BatchTextDrawItem> m_textBatchListAngularAxisEng27kBig = null;
        [NonSerialized]
        internal List<BatchTextDrawItem> m_textBatchListAngularAxisEng27kSmall = null;

        #endregion

        #region private fields

        private GridTypeSmith m_GridType = m_enumGridTypeDefault;

        private double m_dGridSpacing = m_dDefaultGridSpacing;

        [NonSerialized]
        private double oldRefValue = m_dRefValueDefault;

        #endregion

        /// <summary>
        /// Construct axis.
        /// </summary>
        protected AxisSmithBase(Views.ViewSmith.ViewSmithBase owner)
            : base(owner)
        {
            this.m_View = owner;
        }

        ///<summary>
        ///Default constructor.
        ///</summary>
        protected AxisSmithBase() //needs parent
        {
        }
        #region protected methods




        /// <summary>
        /// Initializes class.
        /// </summary>
        protected override void Construct()
        {
            // Order matters. CreateGridOptionsImg copies its color from m_GridOptionsReal, so the
            // real-part grid must exist first.
            ConstructImpl();

            CreateGridOptionsReal();

            CreateGridOptionsImg();

            base.Construct();
        }



        /// <summary>
        /// Clean up after deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // oldRefValue is not serialized, so it is reset to the default after load. It only
            // matters as the drag start value, which is captured again on the next press.
            this.oldRefValue = m_dRefValueDefault;
        }



        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or 
        /// resetting unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //dispose all batch text items
                if (m_textBatchListAngularAxisEng27kBig != null)
                {
                    m_textBatchListAngularAxisEng27kBig.DisposeItemsAndClear();
                }
                if (m_textBatchListAngularAxisEng27kSmall != null)
                {
                    m_textBatchListAngularAxisEng27kSmall.DisposeItemsAndClear();
                }


                if (m_AngularTickStyle != null)
                {
                    m_AngularTickStyle.Dispose();
                }
                if (m_GridOptionsReal != null)
                {
                    m_GridOptionsReal.Dispose();
                }
                if (m_GridOptionsImg != null)
                {
                    m_GridOptionsImg.Dispose();
                }
            }
            // These references are cleared even when disposing is false. The disposal calls above
            // run only when disposing is true.
            this.m_textBatchListAngularAxisEng27kBig = null;
            this.m_textBatchListAngularAxisEng27kSmall = null;

            this.m_GridOptionsReal = null;
            this.m_GridOptionsImg = null;
            this.m_cursorAxisDrag = null;


            this.m_AngularTickStyle = null;

            base.Dispose(disposing);
        }



        /// <summary>
        /// Creates the labels font.
        /// </summary>
        protected override void CreateLabelsFont()
        {
            m_labelsFont = FontTools.CreateFont(DefaultFonts.AxisLabelsFont);
            // The previous GDI+ based font reference is disposed before it is replaced, so it is
            // not left alive.
            if (m_labelsFontRef != null)
            {
                this.m_labelsFontRef.Dispose();
            }

            this.m_labelsFontRef = m_labelsFont.CreateNewBasedOnGDIPlusFont(this);

        }

        void ConstructImpl()
        {


            if (this.m_AngularTickStyle != null)
            {
                this.m_AngularTickStyle.Dispose();
            }
            // Any previous tick style is disposed above before it is replaced. Smith axes default
            // to 8 px angular ticks instead of the base style's 5.
            this.m_AngularTickStyle = new AxisTickStyleRound(this);
            this.m_AngularTickStyle.m_iLineLength = 8;
            ChartTools.AssignColor(ref this.m_AngularTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref this.m_AngularTickStyle.m_colorRD);
            this.m_AngularTickStyle.m_enumAlignment = Alignment.Near;
        }



        /// <summary>
        /// Constructs the gridline values.
        /// </summary>
        protected virtual void CreateGridOptionsReal()
        {
            if (m_GridOptionsReal != null)
            {
                m_GridOptionsReal.Dispose();
            }
            this.m_GridOptionsReal = new GridOptionsSmith(this);
            // The real-part grid uses the major tick color with a third of its alpha, e.g. alpha
            // 255 becomes 85.
            ColorRD transparentTickColor = ColorRD.FromArgb(DefaultColors.AxisMajorDivTick.A / 3, DefaultColors.AxisMajorDivTick.R, DefaultColors.AxisMajorDivTick.G, DefaultColors.AxisMajorDivTick.B);
            ChartTools.AssignColorRD(ref this.m_GridOptionsReal.m_colorRD, transparentTickColor, ref this.m_GridOptionsReal.m_colorUI);
        }



        /// <summary>
        /// Constructs the gridline values.
        /// </summary>
        protected virtual void CreateGridOptionsImg()
        {
            if (m_GridOptionsImg != null)
            {
                m_GridOptionsImg.Dispose();
            }
            this.m_GridOptionsImg = new GridOptionsSmith(this);
            // This reads m_GridOptionsReal, so CreateGridOptionsReal must already have run.
            ChartTools.AssignColorRD(ref this.m_GridOptionsImg.m_colorRD, this.m_GridOptionsReal.m_colorRD, ref this.m_GridOptionsImg.m_colorUI);
        }



        /// <summary>
        /// Constructs the angular gridline values.
        /// </summary>
        protected override void CreateGridOptionsAngular()
        {
            base.CreateGridOptionsAngular();
            // The angular grid keeps a quarter of its base alpha, e.g. 255 becomes 63, and starts
            // hidden.
            ChartTools.AssignColorRD(ref this.m_gridOptionsAngular.m_colorRD, ColorRD.FromArgb(this.m_gridOptionsAngular.m_colorRD.A / 4, this.m_gridOptionsAngular.m_colorRD), ref this.m_gridOptionsAngular.m_colorUI);//divide by 4
            this.m_gridOptionsAngular.Visible = false;
        }



        #endregion
        #region internal methods


        internal override void FreeDrawData()
        {
            //full refresh needed
            this.m_bAllStaticDrawDataDirty = true;
            this.m_bAllDynamicDrawDataDirty = true;

            ExtensionsClass.SafeFreeNative(this.m_background_draw);
            this.m_background_draw = null;

            ExtensionsClass.SafeFreeNative(this.m_backgroundLine_draw);
            this.m_backgroundLine_draw = null;

            DrawData.Dispose(this.m_AngularTicks_draw_27k);
            DrawData.Dispose(this.m_AngularGrid_draw_27k);

            this.m_AngularTicks_draw_27k = null;
            this.m_AngularGrid_draw_27k = null;

            DrawData.DisposeAndNull(ref this.m_AngularLabels_draw);

            DrawData.DisposeAndNull(ref this.m_title_draw);

            base.FreeDrawData();
        }

        internal override void OnPropertyChanged(object parentObject, object changedObject, uint flags, string parameter)
        {
            // A change in the tick style rebuilds only the tick draw data. A change coming from
            // the scale nib marks all static draw data dirty.
            if (changedObject == this.m_AngularTickStyle)
            {
                //recreate angular ticks drawdatalist
                this.m_bAllStaticDrawDataDirty = true;
                ExtensionsClass.SafeFreeNative(this.m_AngularTicks_draw);
                this.m_AngularTicks_draw = null;
            }
            if (parentObject == this.m_scaleNib)
            {

                //full refresh needed
                this.m_bAllStaticDrawDataDirty = true;
            }


            base.OnPropertyChanged(this, changedObject, flags, parameter);

        }


        internal bool ShouldCloneView
        {
            get
            {
                // Returns false only when no dynamic data is dirty, neither grid has dirty
                // gridline settings, visible angular ticks are already built, and visible angular
                // labels are already built. Anything else asks for a clone.
                if (!this.m_bAllDynamicDrawDataDirty)
                {
                    if (this.m_GridOptionsReal== null || !this.m_GridOptionsReal.m_bIsGridlineSettingsDirty)
                    {
                        if (this.m_GridOptionsImg == null || !this.m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                        {
                            if (this.m_AngularTickStyle == null || this.m_AngularTickStyle.Visible == false || this.m_AngularTicks_draw != null)
                            {
                                return this.m_bAngularLabelsVisible && this.m_AngularLabels_draw == null;
                            }
                        }
                    }
                }
                return true;
            }
        }


        #region Private Methods
        private void ReferenceValue_set(double val)
        {
            // Setting the current value again does nothing: no RangeChanged and no property
            // notification.
            if (m_dRefValue != val)
            {
                m_dRefValue = val;
                bool useNotify = false;
                // fireRangeEvent never sets useNotify, so the property notification always follows
                // the RangeChanged event.
                fireRangeEvent(ref useNotify);
                if (useNotify == false)
                {
                    OnPropertyChanged(this, this, 128, "");
                }
            }
        }

        private void ShowAbsoluteValues_set(bool val)
        {
            this.m_bShowAbsValues = val;
            this.m_bAllDynamicDrawDataDirty = true;
        }


        private bool GridReal_set(GridOptionsSmith val)
        {
            if (m_GridOptionsReal != val)
            {
                // Passing null does not clear the grid. It creates fresh default options, so
                // GridReal never stays null through this setter.
                if (val == null)
                {
                    CreateGridOptionsReal();
                }
                else
                {
                    if (m_GridOptionsReal != null)
                    {
                        m_GridOptionsReal.Dispose();
                    }
                    this.m_GridOptionsReal = val;
                    if (this.m_GridOptionsReal != null)
                    {
                        this.m_GridOptionsReal.Construct(this);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }


        private bool GridImg_set(GridOptionsSmith val)
        {
            if (m_GridOptionsImg != val)
            {
                // Passing null does not clear the grid. It creates fresh default options, with the
                // color taken from the current real-part grid.
                if (val == null)
                {
                    CreateGridOptionsImg();
                }
                else
                {
                    if (m_GridOptionsImg != null)
                    {
                        m_GridOptionsImg.Dispose();
                    }
                    this.m_GridOptionsImg = val;
                    if (this.m_GridOptionsImg != null)
                    {
                        this.m_GridOptionsImg.Construct(this);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        private bool AngularTickStyle_set(AxisTickStyleRound val)
        {
            if (m_AngularTickStyle == val)
            {
                return false;
            }

            // Null is stored but reports no change, so no property notification is raised.
            this.m_AngularTickStyle = val;
            if (this.m_AngularTickStyle != null)
            {
                this.m_AngularTickStyle.Construct(this);
                return true;
            }

            return false;
        }


        private bool GridType_set(GridTypeSmith val)
        {
            if (this.m_GridType != val)
            {
                this.m_GridType = val;
                this.m_bAllDynamicDrawDataDirty = true;
                return true;
            }
            return false;
        }

        private bool GridDivSpacing_set(double val)
        {
            if (this.m_dGridSpacing != val)
            {
                this.m_dGridSpacing = val;
                // The spacing only affects drawing when the grid type is Distance. For other types
                // the value is stored without marking draw data dirty.
                if (this.m_GridType == GridTypeSmith.Distance)
                {
                    this.m_bAllDynamicDrawDataDirty = true;
                }
                return true;

            }
            return false;
        }


        private bool ClipGridInsideGraph_set(bool val)
        {
            // The stored flag is the inverse of ClipGridInsideGraph. The property negates the
            // value on both get and set.
            if (val != this.m_bDrawGridOutside)
            {
                this.m_bDrawGridOutside = val;
                this.m_bAllDynamicDrawDataDirty = true;
                return true;
            }
            return false;
        }


        #endregion


        /// <summary>
        /// Forwards an imaginary value formatting request to the SupplyCustomImgString event.
        /// </summary>
        protected void AxisEventToString(Object o, SupplyCustomImgStringEventArgs args)
        {
            if (this.SupplyCustomImgString != null)
            {
                this.SupplyCustomImgString(this, args);
            }
        }


        /// <summary>
        /// Forwards a real value formatting request to the SupplyCustomRealString event.
        /// </summary>
        protected void AxisEventToString(Object o, SupplyCustomRealStringEventArgs args)
        {
            if (this.SupplyCustomRealString != null)
            {
                this.SupplyCustomRealString(this, args);
            }
        }

        internal override bool Construct(IChartNodeInt parent)
        {
            bool changed = base.Construct(parent);

            // A non-null parent must be a ViewSmithBase. A null parent is allowed and clears
            // m_View, after which the coordinate conversions throw.
            ViewSmithBase view = parent as ViewSmithBase;
            if (view == null && parent != null)
            {
                throw new System.ArgumentException(ChartTools.GetResourceStr("wrong_parent_type"));
            }
            this.m_View = view;

            bool gridChanged = false;//for dynamic update

            // Set parent
            if (m_AngularTickStyle != null)
            {
                changed |= m_AngularTickStyle.Construct(this);
            }
            if (m_title != null)
            {
                changed |= m_title.Construct(this);
            }
            if (m_units != null)
            {
                changed |= m_units.Construct(this);
            }



            if (m_GridOptionsReal != null)
            {
                gridChanged |= m_GridOptionsReal.Construct(this);
            }
            if (m_GridOptionsImg != null)
            {
                gridChanged |= m_GridOptionsImg.Construct(this);
            }


            changed |= gridChanged;
            // Only grid option changes force dynamic draw data to be rebuilt. Title, units and
            // tick changes just report changed.
            if (gridChanged)
            {
                m_bAllDynamicDrawDataDirty = true;
            }


            // Set parent for marker
            if (this.m_scaleNib != null)
            {
                changed |= m_scaleNib.Construct(this);
            }


            return changed;
        }
        #endregion
        #region public methods





        internal override bool HandleEvent(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, UserInteractiveDeviceState eventState, bool mouseLeftEvent, bool mouseOverDetection, bool commitChanges)
        {
            if (!this.m_bVisible)
            {
                return false;
            }

            base.HandleEvent(eventArgs, eventType, eventState, true, mouseOverDetection, commitChanges);

            oldMouseOverState = this.m_mouseOverState;
            this.m_mouseOverState = AxisRoundBase.AxisMouseOverState.None;

            if (!mouseOverDetection)
            {
                // Hit tests run in priority order: the marker (only when mouse scaling is
                // allowed), then the real axis line, then the angular labels. The first hit wins.
                if (this.m_bAllowMouseScaling && MouseIsInsideMarker(m_mousePoint, eventArgs))//check markers first
                {
                    this.m_mouseOverState = AxisRoundBase.AxisMouseOverState.Marker;
                }
                else if (this.m_bDiamAxisLineVisible && MouseIsOnRadialConnector(m_iMouseX, m_iMouseY))
                {
                    this.m_mouseOverState = AxisRoundBase.AxisMouseOverState.Line;
                }
                else if (this.m_bAngularAxisCircleVisible && MouseIsInsideAngularLabel(m_iMouseX, m_iMouseY))
                {
                    this.m_mouseOverState = AxisRoundBase.AxisMouseOverState.AngularLabelSmith;
                }
            }

            if (this.m_mouseOverState != AxisRoundBase.AxisMouseOverState.None)
            {

                HandleOver();

            }
            else
            {

                HandleNotOver();

            }
            if (m_mouseOverState != AxisRoundBase.AxisMouseOverState.None && m_state == UserInteractiveObject.InteractionState.Idle)
            {
                m_state = UserInteractiveObject.InteractionState.IdleOver;
            }



            if (oldMouseOverState != m_mouseOverState)
            {
                redrawNeeded = true;
            }


            if (m_state == UserInteractiveObject.InteractionState.Selecting)
            {
                if (eventType == UserInteractiveDeviceEventType.Pressed)//selects
                {
                    // The start value is captured on press, so each drag step scales from the
                    // original value rather than compounding the previous step.
                    oldRefValue = m_dRefValue;

                    switch (m_mouseOverState)
                    {
                        case AxisRoundBase.AxisMouseOverState.Line:
                            if (m_bAllowMouseScaling)
                            {
                                m_eInteractionChartPart = AxisRoundBase.ObjectLevelInteractionChartPart.AxisDiameterLineSmith;
                                //real axis line
                            }
                            break;
                        case AxisRoundBase.AxisMouseOverState.Marker:
                            if (m_bAllowMouseScaling)
                            {
                                m_eInteractionChartPart = AxisRoundBase.ObjectLevelInteractionChartPart.AxisSmith_Marker;
                                //refvalue
                            }
                            break;
                        // Pressing anywhere other than the line or the marker starts no drag part,
                        // and the state falls back to IdleOver.
                        default:
                            m_eInteractionChartPart = AxisRoundBase.ObjectLevelInteractionChartPart.None;
                            m_state = UserInteractiveObject.InteractionState.IdleOver;
                            break;
                    }
                    redrawNeeded = true;
                    return true;
                }
                else if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    m_state = UserInteractiveObject.InteractionState.Drag;
                }
            }


            if (m_state == UserInteractiveObject.InteractionState.Drag)
            {
                // diff is positive when the mouse moves left of the press point.
                double diff = m_iMouseOrigX - m_iMouseX;
                switch (m_eInteractionChartPart)
                {
                    case AxisRoundBase.ObjectLevelInteractionChartPart.AxisDiameterLineSmith:
                    case AxisRoundBase.ObjectLevelInteractionChartPart.AxisSmith_Marker:
                        // For the marker, the sign is flipped unless the scale nib is reversed, so
                        // dragging right enlarges the value.
                        if (m_eInteractionChartPart != AxisRoundBase.ObjectLevelInteractionChartPart.AxisDiameterLineSmith)
                        {
                            //inverse the effect for real axis scaling
                            if (!m_scaleNib.Reversed)
                            {
                                diff *= -1;
                            }
                        }


                        if (this.m_bAllowMouseScaling)
                        {
                            // move is the horizontal drag distance as a fraction of the view
                            // radius.
                            double move = Math.Abs(diff / m_View.m_radius);
                            if (diff < 0)
                            {
                                // Example: oldRefValue 50, radius 200, diff -100 gives move 0.5
                                // and a new value of 25. If move is 1 or more, the product is 0 or
                                // less and the setter raises it to 1e-8.
                                ReferenceValue = oldRefValue * (1 - move); //move towards center
                            }
                            else
                            {
                                // Example: oldRefValue 50 with move 0.5 gives 50^1.5 ≈ 353.6.
                                ReferenceValue = Math.Pow(oldRefValue, 1 + move); //move towards edge
                            }
                        }
                        break;
                    case AxisRoundBase.ObjectLevelInteractionChartPart.None:
                        break;
                }
                redrawNeeded = true;
                return true;
            }
            else if (m_state == UserInteractiveObject.InteractionState.Release)
            {
                if (m_mouseOverState == AxisRoundBase.AxisMouseOverState.None)
                {
                    m_state = UserInteractiveObject.InteractionState.Idle;
                }

            }
            else
            {
                m_eInteractionChartPart = AxisRoundBase.ObjectLevelInteractionChartPart.None;
                if (m_mouseOverState == AxisRoundBase.AxisMouseOverState.None)
                {
                    m_state = UserInteractiveObject.InteractionState.Idle;
                }

            }

            // Returns whether the interaction state changed during this event. The press and drag
            // branches above return true directly.
            return oldState != m_state;
        }




        /// <summary>
        /// Converts a value to pixel coordinate point (float) corresponding to the point coordinates in the control.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="useDIP">Control the screen resolution used in the calculations. Default is true for High DPI aware coordinate output. Use false for debugging and diagnosing purposes.</param>
        /// <remarks>
        /// When calling PointD2D.Update(PointFloat pDIP) or PointD2Screen.Update(PointFloat pDIP) methods you typically want to use the default value (true) for <c>useDIP</c> parameter.
        /// </remarks>
        /// <returns>PointFloat corresponding to value.</returns>
        public override PointFloat ValueToCoord(IPointRound value, bool useDIP = true)
        {
            // Custom IPointSmith types are copied into a PointSmith. Any other type returns
            // NaNPoint instead of throwing.
            if (value is PointSmith)
            {
                PointSmith val = (PointSmith)value;
                return ValueToCoord(val, useDIP);
            }
            else if (value is IPointSmith)
            { //Custom type, convert to PointSmith
                IPointSmith val = (IPointSmith)value;
                return ValueToCoord(new PointSmith(val.RealValue, val.ImgValue), useDIP);
            }
            else
            {
                return PointFloat.NaNPoint; //Invalid use --> return NaNPoint
            }
        }

        /// <summary>
        /// Converts a value to a pixel coordinate point.
        ///  </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="useDIP">Control the screen resolution used in the calculations. Default is true for High DPI aware coordinate output. Use false for debugging and diagnosing purposes.</param>
        /// <remarks>
        /// When calling PointD2D.Update(PointFloat pDIP) or PointD2Screen.Update(PointFloat pDIP) methods you typically want to use the default value (true) for <c>useDIP</c> parameter.
        /// </remarks>
        /// <returns>PointFloat corresponding to value.</returns>
        public PointFloat ValueToCoord(PointSmith value, bool useDIP = true)
        {


            if (m_View == null)
            {
                throw new ArgumentException(ChartTools.GetResourceStr("wrong_owner"));
            }
            PointFloat retval;
            // The value is normalized by the reference value before projection. The temporary
            // normalized point is disposed after use.
            using (PointSmith val = value.NormalizedValue(m_dRefValue))
            {
                retval = ValueToUCValue(val);
                m_View.UCValueToCoord(ref retval, useDIP);
            }

            return retval;
        }




        /// <summary>
        /// Converts a value on this axis to pixel coordinates.
        /// </summary>
        /// <param name="real">Real value.</param>
        /// <param name="imaginary">Imaginary value.</param>
        /// <param name="x">Output pixel X coordinate.</param>
        /// <param name="y">Output pixel Y coordinate.</param>
        /// <param name="useDIP">Control the screen resolution used in the calculations. Default is true for High DPI aware coordinate output. Use false for debugging and diagnosing purposes.</param>
        /// <remarks>
        /// When calling PointD2D.Update(PointFloat pDIP) or PointD2Screen.Update(PointFloat pDIP) methods you typically want to use the default value (true) for <c>useDIP</c> parameter.
        /// </remarks>
        public void ValueToCoord(double real, double imaginary, out float x, out float y, bool useDIP = true)
        {

            using (PointSmith val = new PointSmith(real, imaginary))
            {
                PointFloat ret = ValueToCoord(val, useDIP);
                x = ret.X;
                y = ret.Y;
            }
        }




        /// <summary>
        /// Converts a pixel coordinate to a value on this axis.
        /// </summary>
        /// <param name="coord">Coordinate to convert.</param>
        /// <param name="useDIP">Control the screen resolution used in the calculations. Default is true for High DPI aware coordinate output. Use false for debugging and diagnosing purposes.</param>
        /// <remarks>
        /// When calling PointD2D.Update(PointFloat pDIP) or PointD2Screen.Update(PointFloat pDIP) methods you typically want to use the default value (true) for <c>useDIP</c> parameter.
        /// </remarks>
        /// <returns>PointSmith corresponding to screen pixel coordinates.</returns>
        public PointSmith CoordToValue(PointFloat coord, bool useDIP = true)
        {

            if (m_View == null)
            {
                throw new ArgumentException(ChartTools.GetResourceStr("wrong_owner"));
            }

            m_View.CoordsToUCValue(ref coord, useDIP);

            // The inverse projection yields normalized units, and AbsoluteValue scales them back
            // by the reference value.
            PointSmith retVal = CoordToNormalizedValue(coord);
            retVal.AbsoluteValue(m_dRefValue);

            return retVal;

        }



        /// <summary>
        /// Converts a pixel coordinate to a value on this axis.
        /// </summary>
        /// <param name="x"> x pixel coordinate.</param>
        /// <param name="y"> y pixel coordinate.</param>
        /// <param name="real">output value.</param>
        /// <param name="imaginary">output value.</param>
        /// <param name="useDIP">Control the screen resolution used in the calculations. Default is true for High DPI aware coordinate output. Use false for debugging and diagnosing purposes.</param>
        /// <remarks>
        /// When calling PointD2D.Update(PointFloat pDIP) or PointD2Screen.Update(PointFloat pDIP) methods you typically want to use the default value (true) for <c>useDIP</c> parameter.
        /// </remarks>
        public void CoordToValue(float x, float y, out double real, out double imaginary, bool useDIP = true)
        {

            PointSmith ret = CoordToValue(new PointFloat(x, y), useDIP);

            real = ret.m_real;
            imaginary = ret.m_img;

        }

        #endregion

        /// <summary>
        /// Converts an engineering-units imaginary value to normalized units.
        /// </summary>
        /// <param name="Img">Imaginary value to convert.</param>
        /// <Returns>Normalized value.</Returns>
        protected internal double NormImg(double Img)
        {
            // Example: with reference 50, an imaginary value of 25 normalizes to 0.5.
            return Img / this.m_dRefValue;
        }

        /// <summary>
        /// Converts an engineering-units real value to normalized units.
        /// </summary>
        /// <param name="Real">Real value to convert.</param>
        /// <Returns>Normalized value.</Returns>
        protected internal double NormReal(double Real)
        {
            return Real / this.m_dRefValue;
        }


        /// <summary>
        /// Converts a normalized imaginary value to engineering units.
        /// </summary>
        /// <param name="Img">Normalized value to convert.</param>
        /// <Returns>Engineering-units value</Returns>
        protected double AbsImg(double Img)
        {

            return Img * m_dRefValue;
        }

        /// <summary>
        /// Converts a normalized real value to engineering units.
        /// </summary>
        /// <param name="Real">Normalized value to convert.</param>
        /// <Returns>Engineering-units value.</Returns>
        protected internal double AbsReal(double Real)
        {
            // Example: with reference 50, a normalized 2 becomes 100.
            return Real * m_dRefValue;

        }

        /// <summary>
        /// Converts a normalized value to absolute units.
        /// </summary>
        /// <param name="value">Value to convert to absolute value.</param>
        /// <returns>Normalized value converted to absolute value.</returns>
        public double NormToAbs(double value)
        {
            return AbsReal(value);
        }

        /// <summary>
        /// Converts an absolute value to normalized units.
        /// </summary>
        /// <param name="value">Value to normalize.</param>
        /// <returns>Absolute value normalized to reference value.</returns>
        public double AbsToNorm(double value)
        {
            return NormReal(value);
        }


        #region Private Methods
        static internal double Inverse(double x, double s = 1)
        {
            // Example: Inverse(4) = 0.25. x = 0 gives infinity, which ValueToUCValue passes on to
            // Atan2.
            return (double)((1 / x) * s);
        }

        static internal double InverseOfOnePlus(double x, double s = 1)
        {
            // Example: InverseOfOnePlus(1) = 0.5. x = -1 divides by zero.
            return (double)((1 / (1 + x)) * s);
        }

        static internal double ScaleDivide(double x, double s = 1)
        {
            return (double)(s / x); ;
        }

        static internal double InverseMinusOne(double x, double s = 1)
        {

            // Example: InverseMinusOne(0.5) = 1.
            return s / x - 1;
        }




        #endregion
        #region Public Methods



        /// <summary>
        /// Converts PointSmith point to a 2D point with normalized radio values [-1, +1].
        /// </summary>
        /// <param name="point">Point to convert.</param>
        /// <Returns>2D point representing the normalized point on the basis of 2D screen.</Returns>
        public PointFloat ValueToUCValue(IPointSmith point)
        {//calc the pixel coordinates corresponding to 2D point. 

            PointSmith value;
            if (point is PointSmith)
            {
                value = point as PointSmith;
                if (!value.m_bNormalized)
                {
                    value = value.NormalizedValue(m_dRefValue);
                }
            }
            else
            {
                // Foreign point types are copied and normalized by the reference value before
                // projection.
                value = new PointSmith(point);
                value.Normalize(m_dRefValue);
            }


            return ValueToUCValue(value);

        }
        internal PointFloat ValueToUCValue(PointSmith value)
        {
            return ValueToUCValue(new PointDouble(value.m_real, value.m_img));
        }
        internal PointFloat ValueToUCValue(PointDouble value)

        {
            //---> to convert values to float being real and imaginary parts 
            double n = InverseOfOnePlus(value.X, 1d); // 1 / (1 + value.Real);
            // An imaginary part of 0 gives infinity here, so theta becomes ±π. Both signs land on
            // the same point.
            double d = Inverse(value.Y, 1d); // 1 / m_value.Imaginary;

            //based on e = (g - 1) / (g + 1) e = n * d in order to calc the projection of
            //the 3d semi circle we have to solv cos and sin of this angle

            double theta = 2 * Math.Atan2(d, n);
            double cos_e = Math.Cos(theta) * n;
            double sin_e = Math.Sin(theta) * n;

            // Examples: normalized (0,0) gives n = 1 and theta = π, so it maps to (-1,0) on the
            // left edge. Normalized (1,0) gives n = 0.5 and theta = π, so it maps to the center
            // (0,0).
            PointFloat res = new PointFloat((float)(1 - n + cos_e), (float)(sin_e));

            return res;

        }



        internal PointSmith CoordToNormalizedValue(PointFloat coord)
        {

            //coordinates transform
            double x = coord.X - 1;
            // The origin is shifted to the right edge (1,0) of the unit circle, which is where the
            // projection sends infinite values.
            double y = coord.Y;

            //create theta and amp
            double amp = Math.Sqrt(Math.Pow(x, 2.0) + Math.Pow(y, 2.0));
            // theta is measured from the negative x direction, so points toward the circle
            // interior have small angles.
            double theta = Math.Atan2(y, (-x));

            //calc distance to the intersection between the diameter and the real axis
            double tan = amp / 2 / Math.Cos(theta);

            //calc distance to the intersection between the diameter and the img axis
            double theta_inv = Math.PI / 2 - theta;
            double cot = amp / 2 / Math.Cos(theta_inv);

            PointSmith ret_value;
            // Example: the center (0,0) gives amp 1 and theta 0, so tan is 0.5 and real = 1/0.5 -
            // 1 = 1.
            double real = InverseMinusOne(tan, 1d);
            double img;
            // At the center, cos(π/2) is only about 6e-17, so cot is huge and img comes out near 0
            // rather than exactly 0.
            img = ScaleDivide(cot, 1d);
            // The result is marked as normalized. Callers must scale it by the reference value to
            // get engineering units.
            ret_value = new PointSmith(real, img)
            { m_bNormalized = true };


            return ret_value;

        }




        /// <summary>
        /// Convert class contents to string.
        /// </summary>
        /// <returns>String representation.</returns>
        public override String ToString()
        {
            return "";
        }


        #endregion








        #region view getproperty interface
        internal override PointFloat GetDIPMarker2dXY(BorderedFilledTitle markerobj)
        {
            // The marker's location is read as a real, imaginary pair in engineering units. useDIP
            // false gives raw pixels, which are converted to DIP afterwards.
            return ValueToCoord(new PointSmith(markerobj.m_location.X, markerobj.m_location.Y), false).ToDIPPoint();
        }



        internal override AxisRoundBase.AxisMainStyles_result GetAxisProperties()
        {
            var ax = new AxisRoundBase.AxisMainStyles_result();
            // Without a tick style, the fallbacks are: hidden, width 1, color 0, length 5, Near
            // alignment.
            ax.AngularTickVisible = m_AngularTickStyle != null ? m_AngularTickStyle.m_bVisible : false;
            ax.AngularTickThickness = m_AngularTickStyle != null ? m_AngularTickStyle.TickMarkWidth : 1;
            ax.AngularTickColor = m_AngularTickStyle != null ? m_AngularTickStyle.m_colorRD.ToArgb() : 0;


            ax.AngularTickSize = m_AngularTickStyle != null ? m_AngularTickStyle.m_iLineLength : 5;
            ax.AngularTickOffset = 0;
            ax.AngularTickEnableTransparency = false;//no transparency effect
            ax.AngularTickAlignment = (Alignment)(m_AngularTickStyle != null ? (int)m_AngularTickStyle.m_enumAlignment : (int)Alignment.Near);
            return ax;
        }

        internal override int GetAxisProperty_long_StyleLenght()
        {
            if (m_AngularTickStyle == null)
            {
                return 0;
            }
            return m_AngularTickStyle.m_iLineLength;
        }


        #endregion
        #region event "RangeChanged"

        /// <summary>
        /// The delegate to use for handlers that receive the RangeChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(Object sender, RangeChangedSmithEventArgs e);


        /// <summary>
        /// Range has changed.
        /// </summary>
        [Description("Range has changed.")]
        [field: NonSerialized]
        public event RangeChangedEventHandler RangeChanged;




        internal void fireRangeEvent(ref bool useNotify)
        {
            if (this.m_bRangeEventEnabled && this.RangeChanged != null)
            {
                this.RangeChanged(this, new RangeChangedSmithEventArgs(this, m_dRefValue));
            }
        }


        #endregion
        #region event "SupplyCustomRealString"



        /// <summary>
        /// Event to format Real as a custom string.
        /// </summary>
        [Description("Event to format Real as a custom string.")]
        public event SupplyCustomRealStringEventHandler SupplyCustomRealString;

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomRealString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomRealString event.")]
        public delegate void SupplyCustomRealStringEventHandler(Object sender, SupplyCustomRealStringEventArgs e);


        #endregion
        #region event "SupplyCustomImgString"


        /// <summary>
        /// Event to format imaginary value as a custom string.
        /// </summary>
        [Description("Event to format imaginary value as a custom string.")]
        public event SupplyCustomImgStringEventHandler SupplyCustomImgString;

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomImgString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomImgString event.")]
        public delegate void SupplyCustomImgStringEventHandler(Object sender, SupplyCustomImgStringEventArgs e);
        #endregion

        #region Properties

        /// <summary>
        /// Axis reference value.
        /// </summary>
        [Description("Axis reference value.")]
        [DefaultValue(m_dRefValueDefault)]
        public double ReferenceValue
        {
            get
            {
                return m_dRefValue;
            }
            set
            {
                // Values below 1e-8 are raised to 1e-8, so the reference value stays positive. The
                // Norm* helpers divide by it.
                ReferenceValue_set(Math.Max(value, 1e-8));
            }
        }


        /// <summary>
        /// Determines if the axis shows absolute or normalized values.
        /// </summary>
        [Description("Determines if the axis shows absolute or normalized values.")]
        [DefaultValue(m_bDefaultShowAbsoluteValues)]
        public bool ShowAbsoluteValues
        {
            get
            {
                return m_bShowAbsValues;
            }
            set
            {
                ShowAbsoluteValues_set(value);
                OnPropertyChanged(this, this, 0, null);
            }
        }

        /// <summary>
        /// Number of gridlines in the view.
        /// </summary>
        [Description("Number of gridlines in the view.")]
        [DefaultValue(5)]
        public int GridDivCount
        {
            get
            {
                return this.m_iGridDivCount;
            }
            set
            {
                // Zero or negative counts are silently ignored and keep the previous value.
                if (value > 0)
                {
                    this.m_iGridDivCount = value;
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }


        /// <summary>
        /// Approximate distance between gridlines.
        /// </summary>
        [Description("Approximate distance between gridlines.")]
        [DefaultValue(m_dDefaultGridSpacing)]
        public double GridDivSpacing
        {
            get
            {
                return this.m_dGridSpacing;
            }
            set
            {
                if (GridDivSpacing_set(value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }

        /// <summary>
        /// Defines how the grid is defined. .
        /// </summary>
        [Description(" Defines how the grid is defined. .")]
        [DefaultValue(GridTypeSmith.Distance)]
        public GridTypeSmith GridType
        {
            get
            {
                return this.m_GridType;
            }
            set
            {
                if (GridType_set(value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }


        //smith axes use additinal grid (img and real) 
        /// <summary>
        /// Gridline options for the real-part grid.
        /// </summary>
        [Description("Gridline options for the real-part grid.")]
        [DefaultValue(false)]
        public GridOptionsSmith GridReal
        {
            get
            {
                return this.m_GridOptionsReal;
            }
            set
            {
                if (GridReal_set(value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }


        /// <summary>
        /// Gridline options for the img-part grid.
        /// </summary>
        [Description("Gridline options for the img-part grid.")]
        [DefaultValue(false)]
        public GridOptionsSmith GridImg
        {
            get
            {
                return this.m_GridOptionsImg;
            }
            set
            {
                if (GridImg_set(value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }


        /// <summary>
        /// Angular ticks style.
        /// </summary>
        [Description("Angular ticks style.")]
        public AxisTickStyleRound AngularTickStyle
        {
            get
            {
                return this.m_AngularTickStyle;
            }
            set
            {
                if (AngularTickStyle_set(value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }


        /// <summary>
        /// Defines if the gridline is visible outside the chart circle.
        /// </summary>
        [Description("Defines if the gridline is visible outside the chart circle.")]
        [DefaultValue(true)]
        public bool ClipGridInsideGraph
        {
            get
            {
                return !(this.m_bDrawGridOutside);
            }
            set
            {
                if (ClipGridInsideGraph_set(!value))
                {
                    OnPropertyChanged(this, this, 1024, "");
                }
            }
        }

        /// <summary>
        /// Show Real axis.
        /// </summary>
        [Description("Show Real axis.")]
        [DefaultValue(true)]
        public bool RealAxisLineVisible
        {
            get
            {
                return this.m_bDiamAxisLineVisible;
            }
            set
            {
                this.m_bDiamAxisLineVisible = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }


        #endregion

        internal static readonly double m_dMinRealVal = 0;
        /// <summary>
        /// This is the largest finite double, the same value as double.MaxValue.
        /// </summary>
        internal static readonly double m_dMaxRealVal = 1.7976931348623157E+308;




    }
}
