using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;

using System.Drawing.Design;
using Arction.WinForms.Charting;

using SharpDX;
using System.Windows.Forms;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Axes;

using Arction.WinForms.Charting.Series;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.TypeConverters;

using BYTE = System.Byte;
using Long = System.Int64;
using ULong = System.UInt64;

using ImgProc = Arction.WinForms.Charting.ChartTools.ImageProcessing;
using RD = Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Annotations
{
	/// <summary>
	/// Defines style of annotation to be positioned on <see cref="Arction.WinForms.Charting.Views.ViewPolar.ViewPolar">ViewPolar</see>.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Annotation for ViewPolar.")]
	public class AnnotationPolar : AnnotationRound
	{
        #region Events 

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserPolarEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserPolarEventArgs e);

        #endregion

        #region Members 

        internal PointPolar m_locationAxisValues;		// Location of annotation, in axis values
		internal PointPolar m_pnTargetAxisValues;		// Target position, in axis values

        /// <summary>
        /// Kept so the axis can be found again by index after loading, when the axis reference
        /// itself is not restored.
        /// </summary>
        internal int m_iAssignPolarAxisIndex = 0;		// Polar axis which this annotation should be positioned

        [NonSerialized]
        TargetChangedByUserEventHandler m_event_TargetChangedByUser;
        [NonSerialized]
        LocationAxisValuesChangedByUserEventHandler m_event_LocationAxisValuesChangedByUser;

        #endregion

        #region Public 

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">View where to add Annotation to.</param>
        /// <param name="axis">Polar axis.</param>
        public AnnotationPolar(ViewPolar owner, AxisPolar axis) : base(owner)
		{
			m_axisPolar		= axis;
			if (owner != null)
			{
				// IndexOf gives -1 when the axis is not in the owner's list.
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
			}
			Init();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AnnotationPolar()
		{
			Init();
		}

        #endregion

        #region Init 

        private void Init()
        {
	        InitAfter_New_LocationAxisValues();
	        InitAfter_New_TargetAxisValues();
        }

        #endregion

        #region IDisposable 

        /// <summary>
        /// The Dispose member overrides Dispose member in ChartBase.
        /// </summary>
        /// <param name="disposing">Disposes the Nodes.</param>
        protected override void Dispose(bool disposing)
		{
			// Dispose what we have created.
			if( disposing  )
			{
				if (m_locationAxisValues != null)
					m_locationAxisValues.Dispose();

				if (m_pnTargetAxisValues != null)
					m_pnTargetAxisValues.Dispose();
			}

			// Reset all our members.
			m_locationAxisValues = null;
			m_pnTargetAxisValues = null;

			base.Dispose(disposing);
		}
        #endregion

        #region Internal - Functional

        internal override bool SetOwner(IChartNodeInt owner)
        {
            // Returns early so an owner callback that is already running is not re-entered.
            if (m_bOwnerCallbackIsActive)
                return false;

            bool bAnyChanged = base.SetOwner(owner);

            bool bSetSpecifiedAxis = false;
            // Without a polar view or its axis list there is nothing to resolve the axis against.
            if (m_chartLinks.m_viewPolar == null || m_chartLinks.m_viewPolar.m_listAxesPolar == null)
                return true;

            // Ensure that this annotation has a axis assigned - it can be null if it has been loaded from XML file.
            if (m_axisPolar == null && m_chartLinks.IsInitialized(false) && m_iAssignPolarAxisIndex >= 0 && m_iAssignPolarAxisIndex < m_chartLinks.m_viewPolar.m_listAxesPolar.Count)
            {
                // Restores the axis from the stored index; an index outside the axis list leaves
                // the axis unassigned.
                this.m_axisPolar = m_chartLinks.m_viewPolar.m_listAxesPolar[this.m_iAssignPolarAxisIndex];
                bSetSpecifiedAxis = true;
            }

            // Ensure the correct index is always set...
            if (!bSetSpecifiedAxis && this.m_axisPolar != null && m_chartLinks.IsInitialized(false))
                this.m_iAssignPolarAxisIndex = m_chartLinks.m_viewPolar.m_listAxesPolar.IndexOf(this.m_axisPolar);

            // Handle target positions
            if (this.m_pnTargetAxisValues != null)
                bAnyChanged |= this.m_pnTargetAxisValues.SetOwner(this);

            return bAnyChanged;
        }

        /// <summary>
        /// Calculates target position of Annotation in screen coordinates.
        /// This calculation involves basic math just to be fast enough.
        /// </summary>
        internal override RD.PointFloat CalcTargetScreenCoords_UserDefined(double Index, double Total, int nSubIndex = 0)
        {
			RD.PointFloat pn;
			if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				// With no axis the target cannot be mapped and falls back to the origin.
				if (m_axisPolar == null)
				{
					pn.X = 0;
					pn.Y = 0;
					return pn;
				}

				double minValue;
				double maxValue;
                // The inner and outer values of the axis give the amplitude range used to map the
                // point to screen.
                this.m_axisPolar.GetInnerOuterValues(out minValue, out maxValue);

                this.m_axisPolar.GetDataCoordinates(this.m_pnTargetAxisValues.Angle,
												   this.m_pnTargetAxisValues.Amplitude,
												   minValue,
												   maxValue,
												   out float tmpX, out float tmpY, false);

				pn.X = tmpX;
				pn.Y = tmpY;
			}
			else
			{
				pn.X = (float)this.m_targetScreenCoord.m_dX;
				pn.Y = (float)this.m_targetScreenCoord.m_dY;
			}

			return pn;
        }

        /// <summary>
        /// Calculates position of Annotation when LocationCoordinateSystem == UserDefined.
        /// This calculation involves basic math just to be fast enough.
        /// </summary>
        /// <param name = "Index">Evolvement index of calculation..</param>
        /// <param name = "Total">Total amount of indexes.</param>
        internal override RD.PointFloat CalcLocationScreenCoords_UserDefined(double Index, double Total, int nSubIndex = 0)
        {
			RD.PointFloat pn;
					// The origin is the result for axis values with no axis, and for any
					// coordinate system not handled below.
					pn.X = 0;
					pn.Y = 0;
			if (this.m_locationCoordSystem == CoordinateSystem.AxisValues)
			{
				if (this.m_axisPolar != null)
				{
					double minValue;
					double maxValue;
					this.m_axisPolar.GetInnerOuterValues(out minValue, out maxValue);

					this.m_axisPolar.GetDataCoordinates(this.m_locationAxisValues.Angle,
							this.m_locationAxisValues.Amplitude,
							minValue,
							maxValue,
							out float tmpX, out float tmpY, false);

					pn.X = tmpX;
					pn.Y = tmpY;
				}
			}
			else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
			{
				pn.X = (float)this.m_pnLocationScreenCoords.m_dX;
				pn.Y = (float)this.m_pnLocationScreenCoords.m_dY;
			}
			else if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
			{
				// Calculate target position in screen coordinates.
				RD.PointFloat pnScreen = this.CalcTargetScreenCoords_UserDefined(-1, -1);

				pn.X = pnScreen.X;
				pn.Y = pnScreen.Y;

				pn.X += (float)this.m_pnLocationRelativeOffset.X;
				pn.Y += (float)this.m_pnLocationRelativeOffset.Y;
			}

			return pn;
        }
   
        void SetLocationAxisValues(PointPolar pnLocationAxisValues)
        {
	        // The old point is disposed only when a different instance replaces it, so assigning
	        // the same object keeps it alive.
	        if (this.m_locationAxisValues != null && this.m_locationAxisValues != pnLocationAxisValues)
		        this.m_locationAxisValues.Dispose();
	        this.m_locationAxisValues = pnLocationAxisValues;
	        if (this.m_locationAxisValues != null)
		        this.m_locationAxisValues.SetOwner(this);
	        else
		        InitAfter_New_LocationAxisValues();
        }

        void SetTargetAxisValues(PointPolar pnTargetAxisValues)
        {
	        if (this.m_pnTargetAxisValues != null && this.m_pnTargetAxisValues != pnTargetAxisValues)
		        this.m_pnTargetAxisValues.Dispose();
	        this.m_pnTargetAxisValues = pnTargetAxisValues;
	        if (m_pnTargetAxisValues != null)
		        m_pnTargetAxisValues.SetOwner(this);
	        else
		        InitAfter_New_TargetAxisValues();
        }

        /// <summary>
        /// Calculates and sets new location coord values based on specified screen coordinates.
        /// </summary>
        /// <param name = "Coords">New screen location.</param>
        protected override void SetLocationFromAxisValues(PointFloat Coords)
        {
	        if (this.m_axisPolar == null)
		        return;
	        // Half the radius is passed as the reference amplitude for the screen-to-value
	        // conversion.
	        double halfAmp = this.m_axisPolar.Radius / 2.0;
	        // Screen coordinates are truncated to whole pixels before conversion.
	        this.m_axisPolar.GetValuesFromCoordinates((int) Coords.X, (int) Coords.Y, halfAmp, out double angle, out double amp, false);
	        this.m_locationAxisValues.m_dAngle = angle;
	        this.m_locationAxisValues.Amplitude = amp;
        }

        bool SetAssignPolarAxisIndex(int index)
        {
	        if (m_chartLinks.IsInitialized(false))
	        {
		        AxisPolar tmpPrevAxis = this.m_axisPolar;
		        if (index == -1)
		        {
			        this.m_axisPolar = null;
		        }
		        else if (index >= 0 && index < m_chartLinks.m_viewPolar.m_listAxesPolar.Count)
		        {
			        this.m_axisPolar = m_chartLinks.m_viewPolar.m_listAxesPolar[index] as AxisPolar;
		        }
		        else
		        {
			        // Only -1 or an index inside the axis list is accepted.
			        throw new Exception("You can not assign undefined axis index!");
		        }

		        this.m_iAssignPolarAxisIndex = index;

                // True only when the assigned axis actually changed, which decides whether a
                // change is raised.
                return this.m_axisPolar != tmpPrevAxis;      
	        }

            // Before initialization the axis is not resolved here; the index is stored by the
            // caller and applied in SetOwner.
            return false;
        }


        /// <summary>
        /// Handles user moving this annotation Location-coords by mouse.
        /// </summary>
        protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
        {
	        // Calculate position of this nib based on current mouse location and original button location of this annotation.
	        if (this.m_axisPolar != null)
	        {				
		        double halfAmp = this.m_axisPolar.Radius / 2.0;
		        // New position is the location at button down plus how far the mouse moved since
		        // then.
		        this.m_axisPolar.GetValuesFromCoordinates((int) (pnRenderLocationCoordOnButtonDown.X + (x - this.m_pnRenderLocationCoordOnButtonDown.X)),
									        (int) (pnRenderLocationCoordOnButtonDown.Y + (y - this.m_pnRenderLocationCoordOnButtonDown.Y)),
									        halfAmp, out double angle, out double amp, false);
		        this.m_locationAxisValues.m_dAngle = angle;
				this.m_locationAxisValues.Amplitude = amp;
	        }
        }

        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
	        // Calculate position of this nib based on current mouse location and original button location of this annotation.
	        RD.PointFloat pnNibDeltaScreen = new RD.PointFloat(0, 0);
	        pnNibDeltaScreen = this.m_pnNibDeltaScreenOnUpdate;

	        if (this.m_axisPolar != null)
	        {				
		        double halfAmp = this.m_axisPolar.Radius / 2.0;
		        // The stored nib offset keeps the grab point under the cursor instead of snapping
		        // the nib centre to it.
		        this.m_axisPolar.GetValuesFromCoordinates(this.m_mouseX + (int) pnNibDeltaScreen.X, this.m_mouseY + (int) pnNibDeltaScreen.Y,
									        halfAmp, out double angle, out double amp, false);
		        this.m_locationAxisValues.m_dAngle = angle;
		        this.m_locationAxisValues.Amplitude = amp;
	        }

        }

        /// <summary>
        /// Handles user moving this annotation Target-coords by mouse.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
        {
	        if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
	            if (this.m_axisPolar != null)
	            {
		            double halfAmp = this.m_axisPolar.Radius / 2.0;
		            // Subtracting the button-down offset from the target centre keeps the target
		            // from jumping to the cursor.
		            this.m_axisPolar.GetValuesFromCoordinates((int) (x - vButtonDownFromTargetRenderCenter.X),
										            (int) (y - vButtonDownFromTargetRenderCenter.Y),
										            halfAmp, out double angle, out double amp, false);
		            this.m_pnTargetAxisValues.m_dAngle = angle;
					this.m_pnTargetAxisValues.Amplitude = amp;
	            }
            }
            else
            {
	            // Outside axis values, the target follows the raw mouse position.
	            m_targetScreenCoord.m_dX = x;
	            m_targetScreenCoord.m_dY = y;
            }
        }

        void InitAfter_New_LocationAxisValues()
        {
	        this.m_locationAxisValues = new PointPolar(0, 10, this);
        }

        void InitAfter_New_TargetAxisValues()
        {
	        this.m_pnTargetAxisValues = new PointPolar(0, 10, this);
        }

        internal override void OnEventTargetChangedByUser(ref bool bCancelRendering)
        {
	        if (this.m_event_TargetChangedByUser != null)
	        {
		        TargetChangedByUserPolarEventArgs e = new TargetChangedByUserPolarEventArgs();
		        e.Annotation = this;
		        e.Angle = m_pnTargetAxisValues.m_dAngle;
		        // A handler may set CancelRendering; the value is passed back through the ref
		        // parameter.
		        e.CancelRendering = bCancelRendering;
		        e.Radius = m_pnTargetAxisValues.Amplitude;

		        this.m_event_TargetChangedByUser(this, e);
		        bCancelRendering = e.CancelRendering;
	        }
        }

        internal override void OnEventLocationAxisValuesChangedByUser(ref bool bCancelRendering)
        {
	        if (this.m_event_LocationAxisValuesChangedByUser != null)
	        {
		        LocationAxisValuesChangedByUserPolarEventArgs e = new LocationAxisValuesChangedByUserPolarEventArgs();
		        e.Annotation = this;
		        e.Angle = m_locationAxisValues.m_dAngle;
		        // A handler may set CancelRendering; the value is passed back through the ref
		        // parameter.
		        e.CancelRendering = bCancelRendering;
		        e.Radius = m_locationAxisValues.Amplitude;

		        this.m_event_LocationAxisValuesChangedByUser(this, e);
		        bCancelRendering = e.CancelRendering;
	        }
        }
        #endregion

        #region DUser 
        /// <summary>
        /// Tells if size needs to be calculated from user 2D shape text properties.
        /// </summary>
        /// <returns>True if automatic size calculation is enabled.</returns>
        internal override bool Sizing_EnableAuto()
        {
	        return this.m_sizing == AnnotationRoundSizing.Automatic;
        }

        protected override void HandleUserOverResizeNib()
        {
	        base.HandleUserOverResizeNib();

	        // Resizing by hand freezes the automatic size as fixed screen pixels, so later text
	        // changes no longer resize it.
	        if (this.m_sizing == AnnotationRoundSizing.Automatic)
	        {
		        RD.SizeFloat sizeCurrent = CalcSize_UserDefined(-1, -1);
		        this.m_sizeScreenCoords.m_dWidth = sizeCurrent.Width;
		        this.m_sizeScreenCoords.m_dHeight = sizeCurrent.Height;
		        this.m_sizing = AnnotationRoundSizing.ScreenCoordinates;
	        }
        }

        // Polar specific events

        /// <summary>
        /// Occurs when target changed by user.
        /// </summary>
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
	        add
	        {
		        TargetChangedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Lock-free add: retries until no other thread changed the delegate between read
		        // and swap.
		        do{ _pOrg = this.m_event_TargetChangedByUser; _pPrev = (TargetChangedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_TargetChangedByUser, (TargetChangedByUserEventHandler)System.Delegate.Combine(this.m_event_TargetChangedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg); 
	        }
	        remove
	        {
		        TargetChangedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Lock-free remove, retried the same way as add.
		        do {_pOrg = this.m_event_TargetChangedByUser; _pPrev = (TargetChangedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_TargetChangedByUser, (TargetChangedByUserEventHandler)System.Delegate.Remove(this.m_event_TargetChangedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg);
	        }
        }

        /// <summary>
        /// Occurs when location angular and/ or radius values changed by user.
        /// </summary>
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
	        add
	        {
		        LocationAxisValuesChangedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Lock-free add: retries until no other thread changed the delegate between read
		        // and swap.
		        do{ _pOrg = this.m_event_LocationAxisValuesChangedByUser; _pPrev = (LocationAxisValuesChangedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_LocationAxisValuesChangedByUser, (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Combine(this.m_event_LocationAxisValuesChangedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg); 
	        }
	        remove
	        {
		        LocationAxisValuesChangedByUserEventHandler _pOrg, _pNew, _pPrev;
		        _pNew = value;
		        // Lock-free remove, retried the same way as add.
		        do {_pOrg = this.m_event_LocationAxisValuesChangedByUser; _pPrev = (LocationAxisValuesChangedByUserEventHandler)Interlocked.CompareExchange(ref this.m_event_LocationAxisValuesChangedByUser, (LocationAxisValuesChangedByUserEventHandler)System.Delegate.Remove(this.m_event_LocationAxisValuesChangedByUser, _pNew), _pOrg); } while(_pPrev != _pOrg);
	        }
        }
        #endregion

        #region Public 

        #region Appearance 

        /// <summary>
        /// Angular and radius value of annotation location.
        /// </summary>
        [Description("Location as axis values.")]
        public PointPolar LocationAxisValues
        {
	        get {return this.m_locationAxisValues;}
	        set 
	        {
		        SetLocationAxisValues(value);
		        OnPropertyChanged(this, this);
	        }
        }

        /// <summary>
        /// Angular and radius values of annotation target position.
        /// </summary>
        [Description("Target as axis values.")]
        public PointPolar TargetAxisValues
        {
	        get {return this.m_pnTargetAxisValues;}
	        set 
	        {
		        SetTargetAxisValues(value);
		        OnPropertyChanged(this, this);
	        }
        }

        /// <summary>
        /// Polar axis whose index will be assigned to this annotation. 
        /// </summary>
        [Description("Index of Polar axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignPolarAxisIndex
        {
	        get 
            {
		        // Once initialized the index is read from the axis list, so it follows axes
		        // reordered in the view.
		        if (m_chartLinks.IsInitialized(false) && this.m_axisPolar != null)
			        return m_chartLinks.m_viewPolar.m_listAxesPolar.IndexOf(this.m_axisPolar);
		        else
			        return this.m_iAssignPolarAxisIndex;
	        }
	        set 
	        {			
		        if (SetAssignPolarAxisIndex(value) == true)
			        OnPropertyChanged(this, this);

            // Stored even when not initialized, so SetOwner can resolve the axis later.
            this.m_iAssignPolarAxisIndex = value;
	        }

        }

        #endregion

        #endregion
    }
}
