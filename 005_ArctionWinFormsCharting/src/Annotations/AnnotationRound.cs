/*
 * Abstract base for annotations placed on round views, adding a pixel-based sizing mode and a
 * resize event to the shared annotation behavior. Size comes from m_sizing: ScreenCoordinates
 * returns the stored pixel size, while Automatic measures the text once, caches the rectangle,
 * adds padding or a triangle shape, then adds shadow room. When the user resizes,
 * CalcLocationTarget computes the new box from the text size and the edge drags. In
 * ScreenCoordinates mode it stores that size and shifts the location by a rotated, anchor-weighted
 * offset. It then raises ResizedByUser and reports a property change. Subclasses supply
 * SetLocationFromAxisValues to turn screen coordinates into their own axis values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;

using System.Drawing.Design;
using Arction.WinForms.Charting;

using SharpDX;
using Arction.WinForms.Charting.Views.ViewSmith;
using System.Windows.Forms;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.TypeConverters;
using System.Drawing;

using BYTE = System.Byte;
using Long = System.Int64;
using ULong = System.UInt64;

using ImgProc = Arction.WinForms.Charting.ChartTools.ImageProcessing;
using RD = Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Annotations
{
	/// <summary>
	/// Defines style of annotation to be positioned on round views (ViewPolar and ViewSmith).
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Annotation for round views (ViewPolar and ViewSmith).")]
	public abstract class AnnotationRound : AnnotationBase
	{
        #region Events 

        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserRoundEventArgs e);

        #endregion

        #region Members 

        /// <summary>
        /// Chooses how both CalcSize_UserDefined overloads get the size; any other value leaves the
        /// size at 0 x 0.
        /// </summary>
        internal AnnotationRoundSizing m_sizing = AnnotationRoundSizing.Automatic;

        /// <summary>
        /// Handlers are not serialized, so a deserialized annotation starts with no ResizedByUser
        /// subscribers.
        /// </summary>
        [NonSerialized]
        ResizedByUserEventHandler m_event_ResizedByUser;

        #endregion

        #region Public 

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">View where to add Annotation to.</param>
        public AnnotationRound(ViewRoundBase owner) : base(owner)
		{
			// Both constructors run InitRound, so the dimension flag is set however the instance
			// is created.
			InitRound();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AnnotationRound()
		{
			InitRound();
		}

        #endregion

        #region Private 

        /// <summary>
        /// Sets the first entry of the inherited dimension flags, and does nothing when that array
        /// is null.
        /// </summary>
        private void InitRound()
        {
	        if (this.m_dimensionValues != null)
		        this.m_dimensionValues[0] = true;
        }
        #endregion

        /// <summary>
        /// Calculates and sets new location axis values based on specified screen coordinates.
        /// </summary>
        /// <param name = "Coords">New screen location.</param>
        protected abstract void SetLocationFromAxisValues(PointFloat Coords);

        #region DUser 

        /// <summary>
        /// Calculates size of annotation.
        /// </summary>
        internal override RD.SizeFloat CalcSize_UserDefined(double Index, double Total, int nSubIndex = 0)
        {
	        RD.SizeFloat sizef = new RD.SizeFloat();
	        sizef.Width = 0;
	        sizef.Height = 0;

	        if (this.m_sizing == AnnotationRoundSizing.ScreenCoordinates)
	        {
		        sizef.Width = (float)this.m_sizeScreenCoords.m_dWidth;
		        sizef.Height = (float)this.m_sizeScreenCoords.m_dHeight;
	        }
	        else if (this.m_sizing == AnnotationRoundSizing.Automatic)
	        {
		        // Measures only while the cached rectangle is empty, so later calls reuse the
		        // earlier measurement; hidden text or a missing measuring delegate leaves it
		        // empty, which gives a size of just padding and shadow.
		        if (this.m_textStyle.m_bVisible == true && this.m_rectaText.IsEmpty == true)
		        {
			        if (this.m_chartLinks.MeasureText != null)
				        this.m_rectaText = this.m_chartLinks.MeasureText(this.m_strText, this.m_textStyle.m_brushColor);
		        }

		        // Triangle styles get their size from the shape helper instead of from plain
		        // padding.
		        if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
		        {
			        CalcSize_UsingRectangles(m_rectaText, ref sizef);
		        }
		        else
		        {
			        // Padding is added on both sides, e.g. text 80x20 with padding 4 gives 88x28.
			        sizef.Width = m_rectaText.Width + 2 * this.m_iAutoSizePadding;
			        sizef.Height = m_rectaText.Height + 2 * this.m_iAutoSizePadding;
		        }

		        // A drop shadow widens the box by its offset so the shadow fits inside it;
		        // high-contrast text adds one pixel on each side.
		        if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
		        {
			        sizef.Width += this.m_textStyle.m_shadow.m_offset.m_iX;
			        sizef.Height += this.m_textStyle.m_shadow.m_offset.m_iY;
		        }
		        else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
		        {
				        sizef.Width += 2;
				        sizef.Height += 2;
			        }
	        }
	        return sizef;
        }

        /// <summary>
        /// Calculates size of annotation.
        /// </summary>
        internal override RD.SizeFloat CalcSize_UserDefined()
        {
	        RD.SizeFloat sizef = new RD.SizeFloat();
	        sizef.Width = 0;
	        sizef.Height = 0;

	        if (this.m_sizing == AnnotationRoundSizing.ScreenCoordinates)
	        {
		        sizef.Width = (float)this.m_sizeScreenCoords.m_dWidth;
		        sizef.Height = (float)this.m_sizeScreenCoords.m_dHeight;
	        }
	        else if (this.m_sizing == AnnotationRoundSizing.Automatic)
	        {
		        // This overload measures when the rendering device is present, unlike the other
		        // one, which checks text visibility and the measuring delegate.
		        if (this.m_rectaText.IsEmpty == true && this.m_chartLinks.m_rd != null)
			        this.m_rectaText = this.m_chartLinks.MeasureText(this.m_strText, this.m_textStyle.m_brushColor);

		        // The same shape, padding and shadow rules apply as in the indexed overload.
		        if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
		        {
			        CalcSize_UsingRectangles(m_rectaText, ref sizef);
		        }
		        else
		        {
			        sizef.Width = m_rectaText.Width + 2 * this.m_iAutoSizePadding;
			        sizef.Height = m_rectaText.Height + 2 * this.m_iAutoSizePadding;
		        }

		        if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
		        {
			        sizef.Width += (float)this.m_textStyle.m_shadow.m_offset.m_iX;
			        sizef.Height += (float)this.m_textStyle.m_shadow.m_offset.m_iY;
		        }
		        else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
		        {
				        sizef.Width += 2;
				        sizef.Height += 2;
			        }
	        }
	        return sizef;
        }

        /// <summary>
        /// Called for a user resize, with the four edge displacements in pixels; it updates the
        /// stored size and location only in ScreenCoordinates sizing, but always raises the event
        /// and a property change.
        /// </summary>
        internal override void CalcLocationTarget(RD.PointFloat pnLocation, RD.PointFloat[] pnTarget, RD.SizeFloat sizeText,
           RD.PointFloat radiusPadding, RD.PointFloat pnLocationScreen, float ptTopSpacePx, float ptLeftSpacePx, float ptBottomSpacePx, float ptRightSpacePx, bool bCalculateSpaceWrtRotation = true)
        {
	        double valueMinAngle = 0;
	        double valueMaxAngle = 0;
	        double valueMinR = 0;
	        double valueMaxR = 0;

	        float Width;
	        float Height;

	        // Axis-value locations stay centered, so each edge drag counts twice to keep the
	        // opposite edge in place: text 100 wide with left and right 5 gives 120 here and 110
	        // in the other branch.
	        if (m_locationCoordSystem == CoordinateSystem.AxisValues)
	        {
		        Width = sizeText.Width + ptRightSpacePx * 2 + ptLeftSpacePx * 2;
		        Height = sizeText.Height + ptTopSpacePx * 2 + ptBottomSpacePx * 2;
	        }
	        else
	        {
		        Width = sizeText.Width + ptRightSpacePx + ptLeftSpacePx;
		        Height = sizeText.Height + ptTopSpacePx + ptBottomSpacePx;
	        }

	        // A negative result, from dragging an edge past its opposite, falls back to 10 pixels.
	        if (Width < 0)
		        Width = 10f;
	        if (Height < 0)
		        Height = 10f;

	        if (this.m_sizing == AnnotationRoundSizing.ScreenCoordinates)
	        {
		        this.m_sizeScreenCoords.m_dWidth = Width;
		        this.m_sizeScreenCoords.m_dHeight = Height;

		        // Handle rotation (of text together with border and background.
		        Vector2 vv = new Vector2();
		        // Weights each edge move by the anchor so the anchored point keeps its place:
		        // anchor 0.5 with right 10 and left 4 gives 0.5*10 - 0.5*4 = 3.
		        vv.X = (float)(m_pnAnchor.m_dX * ptRightSpacePx - (1 - m_pnAnchor.m_dX) * ptLeftSpacePx);
		        vv.Y = (float)(m_pnAnchor.m_dY * ptBottomSpacePx - (1 - m_pnAnchor.m_dY) * ptTopSpacePx);

		        // Degrees become radians, and the negated angle turns the offset to match the
		        // rotated text box; at angle 0 the offset stays as computed.
		        Matrix rotation = Matrix.RotationZ(-(float)(Math.PI * m_dAngle / 180.0));
		        vv = Vector2.TransformCoordinate(vv, rotation);

		        // AxisValues locations are not shifted here, because the doubled size keeps them
		        // centered.
		        if (this.m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
		        {
			        this.m_pnLocationScreenCoords.m_dX = pnLocationScreen.X + vv.X;
			        this.m_pnLocationScreenCoords.m_dY = pnLocationScreen.Y + vv.Y;
		        }
		        else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
		        {
			        // The relative offset is rebuilt from the offset captured as m_pnRelativeOrg
			        // rather than added to its current value, so repeated calls during one drag do
			        // not add up.
			        this.m_pnLocationRelativeOffset.m_dX = this.m_pnRelativeOrg.X + vv.X;
			        this.m_pnLocationRelativeOffset.m_dY = this.m_pnRelativeOrg.Y + vv.Y;
		        }
	        }

	        uint ev = 0;
	        bool bCancelRendering = false;
	        // The old size in the event arguments is the text size passed in, and the new size is
	        // the computed box.
	        if (this.m_event_ResizedByUser != null)
	        {
		        AnnotationResizedByUserRoundEventArgs e = new AnnotationResizedByUserRoundEventArgs();
		        e.AngleValueMax = valueMaxAngle;
		        e.AngleValueMin = valueMinAngle;
		        e.Annotation = this;
		        e.CancelRendering = bCancelRendering;
		        e.NewSize = new SizeFloat(Width, Height);
		        e.OldSize = sizeText.ToPropertyValueSize();
		        e.RadiusValueMax = valueMaxR;
		        e.RadiusValueMin = valueMinR;

		        this.m_event_ResizedByUser(this, e);
		        // A handler may set CancelRendering, and that value is read back here.
		        bCancelRendering = e.CancelRendering;
	        }

	        // Cancellation travels as bit 0x8000 in the flags passed to OnPropertyChanged.
	        if (bCancelRendering == true)
		        ev |= 0x8000u;

	        OnPropertyChanged(this, this, ev);
        }

        internal override bool SetOwner(IChartNodeInt owner)
        {
            return base.SetOwner(owner);
        }
        #endregion

        // Round Angular or round Polar or Smith - specific events
        /// <summary>
        /// Occurs when annotation resized by user.
        /// </summary>
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
	        add
	        {
		        ResizedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Interlocked.CompareExchange retries until the delegate field did not change
		        // between the read and the write, so a handler added or removed on another thread
		        // at the same moment is not lost.
		        do{ _pOrg = this.m_event_ResizedByUser; _pPrev = (ResizedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_ResizedByUser, (ResizedByUserEventHandler)System.Delegate.Combine(this.m_event_ResizedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg); 
	        }
	        remove
	        {
		        ResizedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Removal uses the same retry loop, with Delegate.Remove instead of Combine.
		        do {_pOrg = this.m_event_ResizedByUser; _pPrev = (ResizedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_ResizedByUser, (ResizedByUserEventHandler)System.Delegate.Remove(this.m_event_ResizedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg);
	        }
        }
        #region Public 

        #region Appearance 

        /// <summary>
        /// Size of annotation in screen pixels.
        /// </summary>
        [DefaultValue(AnnotationRoundSizing.Automatic)]
        public AnnotationRoundSizing Sizing
        {
	        get { return this.m_sizing; }
	        set
	        {
		        // Switching modes does not copy sizes; the stored pixel size is only used after a
		        // switch to ScreenCoordinates.
		        this.m_sizing = value;
		        OnPropertyChanged(this, this);
	        }
        }


        #endregion

        #endregion
    }
}
