/*
 * Places a text annotation on a polar chart, with its target and its location given either as
 * angle and amplitude values of one polar axis or as screen coordinates. AnnotationPolar converts
 * these values to screen points through the assigned axis for drawing, and converts screen points
 * back to polar values when the user drags the annotation. The axis is kept both as a reference
 * and as an index into the polar view's axis list, and UpdateNodeLinked restores the reference
 * from the index when only the index is known. AnnotationRound, its base, computes the shape size,
 * either from stored screen dimensions or from measured text plus padding and shadow, and handles
 * user resizing, raising ResizedByUser. Both classes mirror their dependency properties into
 * fields through property-changed callbacks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Media;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Framework;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Framework.XmlSerialization;

using Arction.RenderingDefinitions;

using SharpDX;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    #region AnnotationPolar

    /// <summary>
    ///		Annotation for polar view. This annotation can have its target and its location as axis values. 
    ///	It is assigned to a specific polar axis. This is used for example to emphasize values on angular scale.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Annotation for ViewPolar.")]
    public class AnnotationPolar : AnnotationRound
    {
        // Location coordinates
        internal PointPolar m_locationAxisValues;
        // Target coordinates
        internal PointPolar m_pnTargetAxisValues;
        // Index of assigned polar axis. This will be valid after collection into view or after restoring from file setup.
        internal int m_iAssignPolarAxisIndex;



        #region event handlers

        // TargetChangedByUser event.
        [NonSerialized]
        TargetChangedByUserEventHandler 
            m_targetChangedByUser;
        
        // LocationAxisValuesChangedByUser event.
        [NonSerialized]
        LocationAxisValuesChangedByUserEventHandler
            m_locationAxisValuesChangedByUser;
            
        #endregion event handlers

        #region constructor and destructor

        #region public

        /// <summary>
        ///		Constructor.
        /// </summary>
        public AnnotationPolar(ViewPolar owner, AxisPolar axis) : base(owner)
        {
            // The index is looked up from the owner's axis list and pushed into the dependency
            // property. Property-changed callbacks run only when the value differs from the
            // current one, so index 0, the registered default, does not run
            // HandleAssignPolarAxisIndex. Any other index does, and that handler resolves m_axis
            // again from the index when the chart is valid.
            m_axis = axis;
            if (owner != null) {
                // IndexOf yields -1 when the given axis is not in the owner's list, which
                // SetAssignPolarAxisIndex treats as "no axis".
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
                SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
            }

            // Both constructors give the annotation its own location and target points instead of
            // the shared default values held in the dependency property metadata.
            InitObjects();
        }

        /// <summary>
        ///		Constructor.
        /// </summary>
        public AnnotationPolar()
        {
            // No axis is stored here, and m_iAssignPolarAxisIndex keeps its default of 0, so a
            // later UpdateNodeLinked resolves axis 0 if the polar view has one.
            InitObjects();
        }

        #endregion public

        #region private
        
        /// <summary>
        /// Creates the two owned PointPolar children, in the order location first, then target.
        /// </summary>
        void InitObjects()
        {
            InitLocationAxisValues();
            InitTargetAxisValues();
        }

        
        
        /// <summary></summary>
        /// <exclude/>
      protected override void Dispose(bool disposing)
      {
         // The child points are disposed only on explicit disposal, but the fields are nulled in
         // both cases. Later code in this class that reads the fields without a null check
         // therefore must not run after disposal.
         if (disposing)
         {
            if (m_locationAxisValues != null)
               m_locationAxisValues.Dispose();
            if (m_pnTargetAxisValues != null)
               m_pnTargetAxisValues.Dispose();
         }
         m_locationAxisValues = null;
         m_pnTargetAxisValues = null;

         base.Dispose(disposing);
      }

        #endregion private

        #endregion constructor and destructor

        #region methods

        #region internal

        /// <exclude/>
        internal override bool UpdateNodeLinked(IChartNodeInt parentRef)
      {
			// A disposed annotation reports no change and does no relinking.
			if (m_isDisposed)
			{
				return false;
			}

			bool changed = base.UpdateNodeLinked(parentRef);

         bool axisFound = false;
         // Without a polar view or its axis list there is nothing to resolve the axis against, so
         // the method returns true at once and skips the target relink below.
         if (m_chart.m_viewPolar == null || m_chart.m_viewPolar.m_listAxesPolar == null)
         {
            return true;
         }
         // After deserialization the axis reference is null and only the stored index survives, so
         // the axis is looked up from the view's list again. The index is checked against the
         // list size here, and an index outside the list leaves the axis unassigned.
         if (m_axis == null && ExtensionsClass.IsValid(m_chart, false) && 0 <= m_iAssignPolarAxisIndex && m_iAssignPolarAxisIndex < m_chart.m_viewPolar.m_listAxesPolar.Count)
         {
            // If axis is not assigned (deserialization) and dimension is assigned, attempt to set the axis.
            m_axis = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
            // Marks that the index was just used to find the axis, so the IndexOf refresh below is
            // skipped for this call.
            axisFound = true;
         }

         // Assure that the m_iAssignPolarAxisIndex is up to date.
         if (!axisFound && m_axis != null && ExtensionsClass.IsValid(m_chart, false))
         {
            // Refreshes only the field, not the dependency property. If the axis has been removed
            // from the list, this becomes -1.
            m_iAssignPolarAxisIndex = m_chart.m_viewPolar.m_listAxesPolar.IndexOf(m_axis);
         }

         // The target point's own relink result is OR-ed in, so a change in either node reports
         // true.
         if (m_pnTargetAxisValues != null)
            changed |= m_pnTargetAxisValues.UpdateNodeLinked(this);

         return changed;
      }

        /// <exclude/>
      internal override PointFloat GetTargetScreenCoords(double width, double height, int iPage = 0)
      {
         // In axis-value mode the target is projected through the assigned axis around its screen
         // origin center, and without an axis it falls back to (0, 0). In other modes the stored
         // screen point is returned.
         PointFloat outp;

         // Are they as axis values?
         if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
         {
            // Must have axis.
            if (m_axis == null)
            {
               outp.X = 0;
               outp.Y = 0;
               return outp;
            }

            // Get as screen point.
            double originX, originY;
            m_axis.GetScreenOriginCenter(out originX, out originY);

            float screenX, screenY;
            m_axis.GetScreenCoordsForPolarValues(m_pnTargetAxisValues.Angle, m_pnTargetAxisValues.Amplitude, originX, originY, out screenX, out screenY, false);
            outp.X = screenX;
            outp.Y = screenY;
         }
         else
         {
            // Screen coordinates.
            outp.X = (float)m_targetScreenCoord.m_dX;
            // Stored screen coordinates are doubles and are narrowed to float for rendering.
            outp.Y = (float)m_targetScreenCoord.m_dY;
         }
         return outp;
      }

        /// <exclude/>
      internal override PointFloat GetLocationScreenCoords(double width, double height, int iPage = 0)
      {
         // Starts at (0, 0), which is also the result in axis-value mode without an axis and for
         // any coordinate system not handled below.
         PointFloat outp;
         outp.X = 0;
         outp.Y = 0;
         if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axis != null)
         {
            double originX, originY;
            m_axis.GetScreenOriginCenter(out originX, out originY);
            float screenX, screenY;
            m_axis.GetScreenCoordsForPolarValues(m_locationAxisValues.Angle, m_locationAxisValues.Amplitude, originX, originY, out screenX, out screenY, false);
            outp.X = screenX;
            outp.Y = screenY;
         }
         else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
         {
            outp.X = (float)m_pnLocationScreenCoords.m_dX;
            outp.Y = (float)m_pnLocationScreenCoords.m_dY;
         }
         else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
         {
            // Relative location is the target's screen point plus the stored offset. For example,
            // target (200, 150) with offset (30, -20) gives (230, 130).
            PointFloat target = GetTargetScreenCoords(-1, -1);
            outp.X = target.X;
            outp.Y = target.Y;
            outp.X += (float)m_pnLocationRelativeOffset.X;
            outp.Y += (float)m_pnLocationRelativeOffset.Y;
         }
         return outp;
      }
        #endregion internal
        #region private
      /// <summary>
      /// Disposes the previous point only when a different instance arrives, so passing the current
      /// one again does not destroy it. A null value is replaced by a fresh default point.
      /// InitLocationAxisValues sets the field before calling SetCurrentValue, so the re-entered
      /// HandleLocationAxisValues sees the same instance and returns without recursing.
      /// </summary>
      private void SetLocationAxisValuesProperty(PointPolar newValue)
      {
         if (m_locationAxisValues != null && m_locationAxisValues != newValue)
         {
            m_locationAxisValues.Dispose();
         }
         m_locationAxisValues = newValue;
         if (m_locationAxisValues != null)
         {
            m_locationAxisValues.UpdateNodeLinked(this);
         }
         else
         {
            InitLocationAxisValues();
         }
      }

      /// <summary>
      /// Same replace, dispose and link rules as SetLocationAxisValuesProperty, applied to the
      /// target point.
      /// </summary>
      private void SetTargetAxisValuesProperty(PointPolar newValue)
      {
         if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != newValue)
         {
            m_pnTargetAxisValues.Dispose();
         }
         m_pnTargetAxisValues = newValue;
         if (m_pnTargetAxisValues != null)
         {
            m_pnTargetAxisValues.UpdateNodeLinked(this);
         }
         else
         {
            InitTargetAxisValues();
         }
      }
        /// <exclude/>
      protected override void SetLocationFromAxisValues(PointFloat Coords)
      {
         // Converts a screen point back into polar values, truncating the coordinates to int. The
         // center hole is passed as a radius, so a hole width of 40 gives 20. Without an axis the
         // location is left unchanged.
         if (m_axis == null)
            return;
         double centerHoleRadius = m_axis.m_dWidthOfCenterHole / 2;

         double angle, amplitude;
         m_axis.GetPolarValuesForScreenCoords((int)Coords.X, (int)Coords.Y, centerHoleRadius, out angle, out amplitude, false);
         m_locationAxisValues.m_angle = angle;
         m_locationAxisValues.Amplitude = amplitude;
         m_locationAxisValues.UpdateValues();
      }
        /// <summary>
        ///		Sets the AssignPolarAxisIndex.
        /// </summary>
      private bool SetAssignPolarAxisIndex(int assignPolarAxisIndex)
      {
         // Nothing happens and false is returned while the chart is not valid, so in that case the
         // field keeps its old index. When the chart is valid, -1 clears the axis, an index inside
         // the list selects that axis, and any other value throws before any field changes. The
         // return value is true only when the axis reference actually changed, so re-selecting the
         // same axis causes no NotifyChanged.
         if (ExtensionsClass.IsValid(m_chart, false))
         {
            AxisPolar axisOld = m_axis;
            if (assignPolarAxisIndex == -1)
            {
               m_axis = null;
            }
            else if (assignPolarAxisIndex >= 0 && assignPolarAxisIndex < m_chart.m_viewPolar.m_listAxesPolar.Count)
            {
               m_axis = m_chart.m_viewPolar.m_listAxesPolar[assignPolarAxisIndex];
            }
            else
            {
               throw new System.Exception(StringTable.Get(88635));
            }
            m_iAssignPolarAxisIndex = assignPolarAxisIndex;

            if (m_axis != axisOld)
            {
               return true;
            }
         }
         return false;
      }
        #endregion private

        #region protected

        /// <exclude/>
      protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
      {
         // The new screen position is the location's render point at button down plus the mouse
         // movement since then. For example, render point (100, 80), button down at (110, 90) and
         // mouse now at (130, 85) give (120, 75), which is then converted to angle and amplitude.
         if (m_axis != null)
         {
            double centerHoleRadius = m_axis.m_dWidthOfCenterHole / 2;
            double angle, amplitude;
            m_axis.GetPolarValuesForScreenCoords((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnButtonDownCoord.X)), (int)(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnButtonDownCoord.Y)), centerHoleRadius, out angle, out amplitude, false);
            m_locationAxisValues.m_angle = angle;
            m_locationAxisValues.Amplitude = amplitude;
            m_locationAxisValues.UpdateValues();
         }
      }

        /// <exclude/>
      protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
      {
         // Converts the current render position plus the render offset back into polar values, so
         // the stored axis values follow where the annotation is drawn.
         PointFloat offset = m_pnLocationRenderOffset;
         if (m_axis != null)
         {
            double centerHoleRadius = m_axis.m_dWidthOfCenterHole / 2;
            double angle, amplitude;
            m_axis.GetPolarValuesForScreenCoords(m_iLocationRenderX + (int)offset.X, m_iLocationRenderY + (int)offset.Y, centerHoleRadius, out angle, out amplitude, false);
            m_locationAxisValues.m_angle = angle;
            m_locationAxisValues.Amplitude = amplitude;
            m_locationAxisValues.UpdateValues();
         }
      }

        /// <exclude/>
      protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
      {
         // In axis-value mode the vector from the press point to the target's render center is
         // subtracted, so the target keeps its grab offset instead of jumping to the cursor. For
         // example, x = 300 with vector X = 5 gives 295. In screen mode the raw mouse position is
         // stored and the point is flagged as changed.
         if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
         {
            if (m_axis != null)
            {
               double centerHoleRadius = m_axis.m_dWidthOfCenterHole / 2;
               double angle, amplitude;
               m_axis.GetPolarValuesForScreenCoords((int)(x - vButtonDownFromTargetRenderCenter.X), (int)(y - vButtonDownFromTargetRenderCenter.Y), centerHoleRadius, out angle, out amplitude, false);
               m_pnTargetAxisValues.m_angle = angle;
               m_pnTargetAxisValues.Amplitude = amplitude;
               m_pnTargetAxisValues.UpdateValues();
            }
         }
         else
         {
            m_targetScreenCoord.m_dX = x;
            m_targetScreenCoord.m_dY = y;
            m_targetScreenCoord.SetChangedFlag();
         }
      }

        #endregion protected

        #region public

        /// <summary>
        ///		Location changed by user event.
        /// </summary>
        [Description("Location screen coordinates have changed.")]
		public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
		{
			// Adds the handler without a lock: the combined delegate is written only if the field
			// still holds the value read, and otherwise the loop retries with the newer value so
			// that concurrent subscriptions are not lost.
			add
			{
            LocationAxisValuesChangedByUserEventHandler existingHandler = m_locationAxisValuesChangedByUser;
				LocationAxisValuesChangedByUserEventHandler assumedValue;

				do
				{
					assumedValue = existingHandler;
               LocationAxisValuesChangedByUserEventHandler newHandler = (LocationAxisValuesChangedByUserEventHandler)Delegate.Combine(assumedValue, value);
               existingHandler = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, newHandler, assumedValue);
				} while (existingHandler != assumedValue);
			}
			// Removal uses the same compare-and-retry loop with Delegate.Remove.
			remove
			{
            LocationAxisValuesChangedByUserEventHandler existingHandler = m_locationAxisValuesChangedByUser;
				LocationAxisValuesChangedByUserEventHandler assumedValue;

				do
				{
					assumedValue = existingHandler;
               LocationAxisValuesChangedByUserEventHandler newHandler = (LocationAxisValuesChangedByUserEventHandler)Delegate.Remove(assumedValue, value);
               existingHandler = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, newHandler, assumedValue);
				} while (existingHandler != assumedValue);
			}
		}

		/// <summary>
		///		The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
		public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserPolarEventArgs e);


      /// <summary>
      ///		Target changed by user event.
      /// </summary>
      [Description("Target has changed.")]
      public event TargetChangedByUserEventHandler TargetChangedByUser
      {
         // Same lock-free add as LocationAxisValuesChangedByUser, applied to
         // m_targetChangedByUser.
         add
         {
            TargetChangedByUserEventHandler existingHandler = m_targetChangedByUser;
            TargetChangedByUserEventHandler assumedValue;

            do
            {
               assumedValue = existingHandler;
               TargetChangedByUserEventHandler newHandler = (TargetChangedByUserEventHandler)Delegate.Combine(assumedValue, value);
               existingHandler = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, newHandler, assumedValue);
            } while (existingHandler != assumedValue);
         }
         // Same lock-free removal loop, applied to m_targetChangedByUser.
         remove
         {
            TargetChangedByUserEventHandler existingHandler = m_targetChangedByUser;
            TargetChangedByUserEventHandler assumedValue;

            do
            {
               assumedValue = existingHandler;
               TargetChangedByUserEventHandler newHandler = (TargetChangedByUserEventHandler)Delegate.Remove(assumedValue, value);
               existingHandler = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, newHandler, assumedValue);
            } while (existingHandler != assumedValue);
         }
      }

      /// <summary>
      ///		The delegate to use for handlers that receive the TargetChangedByUser event.
      /// </summary>
      [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
      public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserPolarEventArgs e);

        #endregion public

        #region dependency properties


        internal static void HandleLocationAxisValues(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The same-instance check returns early when the value already matches the field. This
            // happens when InitLocationAxisValues pushes its new point through SetCurrentValue,
            // and the check stops that point from being disposed.
            AnnotationPolar me = (AnnotationPolar)d;
            PointPolar newPn = (PointPolar)e.NewValue;
            
            if (me.m_locationAxisValues == newPn)
            {
                return;
            }
            // Replaces the field, disposing the old point if it is a different one, and then
            // notifies that the annotation changed.
            me.SetLocationAxisValuesProperty(newPn);

            me.NotifyChanged(0, null);
        }
        
        /// <summary>
        ///		Location, as axis units.
        /// </summary>
        [Description("Gets or sets location axis values. This is a dependency property.")]
        public PointPolar LocationAxisValues
        {
            // Reads the dependency property store. The change handler keeps m_locationAxisValues
            // pointing to the same instance, which the rendering code reads directly.
            get => (PointPolar)GetValue(LocationAxisValuesProperty);
            set => SetValue(LocationAxisValuesProperty, value);
        }

        /// <summary>
        ///		Identifies the LocationAxisValues dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty =
            DependencyProperty.Register(StringTable.Get(88594), typeof(PointPolar), typeof(AnnotationPolar),
            new PropertyMetadata(new PointPolar(), HandleLocationAxisValues));


        internal static void HandleTargetAxisValues(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationPolar me = (AnnotationPolar)d;
            PointPolar newPn = (PointPolar)e.NewValue;

            // Same early return as the location handler, which protects the instance just created
            // by InitTargetAxisValues.
            if (me.m_pnTargetAxisValues == newPn)
            {
                return;
            }
            me.SetTargetAxisValuesProperty(newPn);

            me.NotifyChanged(0, null);
        }

      /// <summary>
      ///		Target, as axis units.
      /// </summary>
      [Description("Gets or sets target axis values. This is a dependency property.")]
      public PointPolar TargetAxisValues
      {
         // Reads the dependency property store, which the change handler keeps in step with
         // m_pnTargetAxisValues.
         get => (PointPolar)GetValue(TargetAxisValuesProperty);
         set => SetValue(TargetAxisValuesProperty, value);
      }

      /// <summary>
		///		Identifies the TargetAxisValues dependency property.
		/// </summary>
		public static readonly DependencyProperty TargetAxisValuesProperty =
            DependencyProperty.Register(StringTable.Get(88815), typeof(PointPolar), typeof(AnnotationPolar),
            new PropertyMetadata(new PointPolar(), HandleTargetAxisValues));


        internal static void HandleAssignPolarAxisIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationPolar me = (AnnotationPolar)d;
            // Notifies only when SetAssignPolarAxisIndex reports that the axis reference changed.
            // An invalid index throws from that call.
            int np = (int)e.NewValue;

            if (me.SetAssignPolarAxisIndex(np))
            {
                me.NotifyChanged(0, null);
            }
        }

        /// <summary>
		///		The index of the polar axis assigned to this annotation. This is a dependency property.
		/// </summary>
		[Description("Gets or sets index of Polar axis assigned to this Annotation. Give -1 when you don't want to assign it yet to any Polar axis. This is a dependency property.")]
		[DefaultValue(0)]
		public int AssignPolarAxisIndex
		{
			// A value of -1 leaves the annotation without an axis. In that state axis-value target
			// and location resolve to (0, 0), and drags in axis-value mode do nothing.
			get => (int)GetValue(AssignPolarAxisIndexProperty);
			set => SetValue(AssignPolarAxisIndexProperty, value);
		}

        /// <summary>
        ///		Identifies the AssignPolarAxisIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty =
            DependencyProperty.Register(StringTable.Get(88830), typeof(int), typeof(AnnotationPolar),
            new PropertyMetadata(0, HandleAssignPolarAxisIndex));



        void InitLocationAxisValues()
		{
			// The registered default value is a single PointPolar created once for the type, so
			// each annotation replaces it here with its own child linked to this annotation.
			// SetCurrentValue sets the property value without replacing a binding on it.
			m_locationAxisValues = new PointPolar(0, 10, this);
			SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
		}

        
        void InitTargetAxisValues()
        {
            // Gives the target its own PointPolar, in the same way as InitLocationAxisValues.
            m_pnTargetAxisValues = new PointPolar(0, 10, this);
            SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
        }

      #endregion dependency properties

      #region event calls
      internal override void FireTargetChangedByUser(ref bool cancel)
      {
         // Handlers receive the target's current angle and amplitude and may set CancelRendering.
         // That choice is passed back to the caller through the ref parameter.
         if (m_targetChangedByUser != null)
         {
            TargetChangedByUserPolarEventArgs args = new TargetChangedByUserPolarEventArgs { Annotation = this, Angle = m_pnTargetAxisValues.m_angle, CancelRendering = cancel, Radius = m_pnTargetAxisValues.Amplitude };
            // Call the event handler.
            m_targetChangedByUser(this, args);
            cancel = args.CancelRendering;
         }
      }

      /// <summary>
      /// 	Location screen coordinates changed by user event.
      /// </summary>
      internal override void FireLocationAxisValuesChangedByUser(ref bool cancel)
      {
         // Same pattern for the location point. When no handler is attached, cancel keeps the
         // value the caller passed in.
         if (m_locationAxisValuesChangedByUser != null)
         {
            LocationAxisValuesChangedByUserPolarEventArgs args = new LocationAxisValuesChangedByUserPolarEventArgs { Annotation = this, Angle = m_locationAxisValues.m_angle, CancelRendering = cancel, Radius = m_locationAxisValues.Amplitude };
				// Call the event handler.
            m_locationAxisValuesChangedByUser(this, args);
            cancel = args.CancelRendering;
			}
		}

		/// <exclude/>
      internal override bool IsAutomaticSizing()
      {
         // Only Automatic counts as automatic sizing. ScreenCoordinates, and any other value,
         // count as fixed.
         return m_sizing == AnnotationRoundSizing.Automatic;
      }

		/// <exclude/>
		protected override void HandleUserOverResizeNib()
		{
			// Before a resize starts, an automatic size is frozen into screen coordinates so that
			// the drag has fixed dimensions to change. The size is measured while still automatic,
			// and only afterwards is the mode switched. SetCurrentValue then runs HandleSizing,
			// which returns early because m_sizing already matches.
			base.HandleUserOverResizeNib();
			// Change to screen coordinates in the case it is dynamic (automatic).
			if (m_sizing == AnnotationRoundSizing.Automatic)
			{
				SizeFloat size = GetShapeSize(-1, -1);
				m_sizeScreenCoords.m_dWidth = size.Width;
				m_sizeScreenCoords.m_dHeight = size.Height;
				m_sizing = AnnotationRoundSizing.ScreenCoordinates;
				m_sizeScreenCoords.SetChangedFlag();
				SetCurrentValue(SizingProperty, m_sizing);
			}
		}

		#endregion

		#endregion
	}
    #endregion

    #region AnnotationRound

    /// <summary>
    ///		Annotation for smith and polar view. This class is the base for <see cref="AnnotationSmith"/> and <see cref="AnnotationPolar"/>.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Annotation for round views (ViewPolar and ViewSmith).")]
    public abstract class AnnotationRound : AnnotationBase
    {
        /// <summary>
        /// Mirrors the Sizing dependency property, kept in step by HandleSizing and by
        /// HandleUserOverResizeNib.
        /// </summary>
        internal AnnotationRoundSizing m_sizing;

        #region event handler variables

        /// <summary>
        /// Excluded from serialization, so handlers attached to ResizedByUser are not stored with
        /// the annotation.
        /// </summary>
        [NonSerialized]
        ResizedByUserEventHandler m_resizedByUser;

        #endregion event handler variables

        /// <exclude/>
        protected abstract void SetLocationFromAxisValues(PointFloat Coords);

        #region constructors


        /// <summary>
        ///		Constructor.
        /// </summary>
        public AnnotationRound(ViewRoundBase owner) : base(owner)
        {
            // Both constructors run the same sizing setup.
            SizingInit();
        }

        /// <summary>
        ///		Constructor.
        /// </summary>
        public AnnotationRound()
        {
            SizingInit();
        }

        #endregion constructors

        void SizingInit()
        {
            // Sets the first entry of the linked-parent flags only when the base has created the
            // array.
            if (m_flagsLinkedParentNode != null)
            {
                m_flagsLinkedParentNode[0] = true;
            }
        }

      #region methods

      #region internal

      /// <exclude/>
      internal override SizeFloat GetShapeSize(double width, double height, int iPage = 0)
      {
         // ScreenCoordinates returns the stored size. Automatic measures the text once, caches it
         // in m_sizeRenderedFor until that is emptied, and adds padding on every side. For
         // example, text of 80×16 with padding 5 gives 90×26. A drop shadow adds its offset, and
         // high contrast adds 2 in each direction. Any other sizing value returns 0×0.
         SizeFloat size;
         size.Width = 0;
         size.Height = 0;

         if (m_sizing == AnnotationRoundSizing.ScreenCoordinates) // Screen coordinates.
         {
            size.Width = (float)m_sizeScreenCoords.m_dWidth;
            size.Height = (float)m_sizeScreenCoords.m_dHeight;
         }
         else if (m_sizing == AnnotationRoundSizing.Automatic)
         {
            // Text is measured only when it is visible, nothing is cached yet and a measuring
            // delegate is present. Otherwise the cached, possibly empty, size is used.
            if (m_textStyle.m_bVisible && m_sizeRenderedFor.IsEmpty && m_chart.m_measureText != null)
            {
               m_sizeRenderedFor = m_chart.m_measureText(m_strText, m_textStyle.m_stylePrivate);
            }

            if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
            {
               // Triangle styles take their size from GetSizeFromTriangleSize instead of the
               // padding rule.
               GetSizeFromTriangleSize(m_sizeRenderedFor, ref size);
            }
            else
            {
               size.Width = m_sizeRenderedFor.Width + 2 * m_iAutoSizePadding;
               size.Height = m_sizeRenderedFor.Height + 2 * m_iAutoSizePadding;
            }
            if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
               size.Width += m_textStyle.m_shadow.m_offset.m_iX;
               size.Height += m_textStyle.m_shadow.m_offset.m_iY;
            }
            else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
               size.Width += 2;
               size.Height += 2;
            }
         }
         return size;
      }

        /// <exclude/>
        internal override SizeFloat GetShapeSize()
        {
            // Same sizing rules as the overload that takes dimensions, except that measuring
            // depends on m_chart.m_rd being set and not on text visibility.
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;

            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates) // Screen coordinates.
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                if (m_sizeRenderedFor.IsEmpty && m_chart.m_rd != null)
                {
                    m_sizeRenderedFor = m_chart.m_measureText(m_strText, m_textStyle.m_stylePrivate);
                }

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    GetSizeFromTriangleSize(m_sizeRenderedFor, ref size);
                }
                else
                {
                    size.Width = m_sizeRenderedFor.Width + 2 * m_iAutoSizePadding;
                    size.Height = m_sizeRenderedFor.Height + 2 * m_iAutoSizePadding;
                }
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    size.Width += 2;
                    size.Height += 2;
                }
            }
            return size;
        }

        /// <exclude/>
        internal override void CalculateScreenRectCoords(PointFloat screenCoordOrigin,
            PointFloat[] verticesScreenCoords,
            SizeFloat shapeSize,
            PointFloat targetCoord,
            PointFloat locationCoord,
            float negativeSizeY,
            float positiveSizeX,
            float positiveSizeY,
            float negativeSizeX,
            bool shouldResize = true)
        {
            // These range values are never changed below, so ResizedByUser handlers always receive
            // zeros for them.
            double angleValueMin = 0.0,
                angleValueMax = 0.0,
                radiusValueMin = 0.0,
                radiusValueMax = 0.0;

            float sizeX = 0, sizeY = 0;
            // In axis-value location mode each side's drag amount counts twice, and in other modes
            // it counts once. For example, width 100 with negativeSizeX 5 and positiveSizeX 10
            // gives 130 in axis-value mode and 115 otherwise.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                sizeX = shapeSize.Width + negativeSizeX * 2 + positiveSizeX * 2;
                sizeY = shapeSize.Height + negativeSizeY * 2 + positiveSizeY * 2;
            }
            else
            {
                sizeX = shapeSize.Width + negativeSizeX + positiveSizeX;
                sizeY = shapeSize.Height + negativeSizeY + positiveSizeY;
            }
            // A negative result is replaced by 10 so that the shape never gets a negative size.
            if (sizeX < 0)
            {
                sizeX = 10;
            }

            if (sizeY < 0)
            {
                sizeY = 10;
            }

            // Only fixed screen sizing stores the new size and moves the location. Automatic
            // sizing only reports the size through the event.
            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates) // Screen coordinates.
            {
                m_sizeScreenCoords.m_dWidth = sizeX;
                m_sizeScreenCoords.m_dHeight = sizeY;
                m_sizeScreenCoords.SetChangedFlag();

                SharpDX.Vector2 vscRender;
                // The reference point of this shape will be its left bottom corner.
                vscRender.X = (float)(m_pnAnchor.m_dX * positiveSizeX - (1 - m_pnAnchor.m_dX) * negativeSizeX);
                vscRender.Y = (float)(m_pnAnchor.m_dY * positiveSizeY - (1 - m_pnAnchor.m_dY) * negativeSizeY);

                // Rotate it.
                SharpDX.Matrix mat = SharpDX.Matrix.RotationZ((float)(-(float)(Math.PI * m_dAngle / 180.0)));
                vscRender = SharpDX.Vector2.TransformCoordinate(vscRender, mat);

                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    m_pnLocationScreenCoords.m_dX = locationCoord.X + vscRender.X;
                    m_pnLocationScreenCoords.m_dY = locationCoord.Y + vscRender.Y;
                    m_pnLocationScreenCoords.SetChangedFlag();
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    // In relative mode the stored offset becomes the target render coordinate plus
                    // the rotated shift.
                    m_pnLocationRelativeOffset.m_dX = m_pnTargetRenderCoord.X + vscRender.X;
                    m_pnLocationRelativeOffset.m_dY = m_pnTargetRenderCoord.Y + vscRender.Y;
                    m_pnLocationRelativeOffset.SetChangedFlag();
                }
            }

            // The flags start empty. A handler that sets CancelRendering adds one bit, which is
            // passed to NotifyNodeChanged.
            uint flags = 0;
            bool cancel = false;
            if (m_resizedByUser != null)
            {
                AnnotationResizedByUserRoundEventArgs args = new AnnotationResizedByUserRoundEventArgs { AngleValueMax = angleValueMax, AngleValueMin = angleValueMin, Annotation = this, CancelRendering = cancel, NewSize = new SizeFloat(sizeX, sizeY), OldSize = ExtensionsClass.CopySize(shapeSize), RadiusValueMax = radiusValueMax, RadiusValueMin = radiusValueMin };
                // Call the event handler.
                m_resizedByUser(this, args);
                cancel = args.CancelRendering;
            }

            if (cancel)
            {
                flags |= 32768u;
            }

            // Every resize notifies the node of the change, whether or not a handler cancelled
            // rendering.
            NotifyNodeChanged(this, this, flags, "");
        }
        #endregion internal


        /// <summary>
        ///		Annotation resized by user.
        /// </summary>
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
            // Lock-free add, using the same compare-and-retry loop as the polar events.
            add
            {
                ResizedByUserEventHandler existingHandler = m_resizedByUser;
                ResizedByUserEventHandler assumedValue;

                do
                {
                    assumedValue = existingHandler;
                    ResizedByUserEventHandler newHandler = (ResizedByUserEventHandler)Delegate.Combine(assumedValue, value);
                    existingHandler = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, newHandler, assumedValue);
                } while (existingHandler != assumedValue);
            }
            // Removal uses the same compare-and-retry loop with Delegate.Remove.
            remove
            {
                ResizedByUserEventHandler existingHandler = m_resizedByUser;
                ResizedByUserEventHandler assumedValue;

                do
                {
                    assumedValue = existingHandler;
                    ResizedByUserEventHandler newHandler = (ResizedByUserEventHandler)Delegate.Remove(assumedValue, value);
                    existingHandler = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, newHandler, assumedValue);
                } while (existingHandler != assumedValue);
            }
        }

        /// <summary>
        ///		The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserRoundEventArgs e);

        #endregion
        
        /// <exclude/>
        internal override bool UpdateNodeLinked(IChartNodeInt parentRef)
        {
				// Adds nothing of its own and returns the base relink result.
				return base.UpdateNodeLinked(parentRef);
        }
        #region dependency properties

        internal static void HandleSizing(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationRound me = (AnnotationRound)d;
            AnnotationRoundSizing np = (AnnotationRoundSizing)e.NewValue;
            // Returns early when the value is unchanged. HandleUserOverResizeNib relies on this
            // after it sets m_sizing itself.
            if (me.m_sizing == np)
            {
                return;
            }

            me.m_sizing = np;
            me.NotifyChanged(0, null);
        }

        /// <summary>
        ///		Annotation sizing (if in axis units). This is a dependency property.
        /// </summary>
        [Description("Gets or sets annotation sizing. This is a dependency property.")]
        [DefaultValue(AnnotationRoundSizing.Automatic)]
        public AnnotationRoundSizing Sizing
        {
            get => (AnnotationRoundSizing)GetValue(SizingProperty);
            set => SetValue(SizingProperty, value);
        }
        /// <summary>
        /// 	Identifies the Sizing dependency property.
        /// </summary>
        public static readonly DependencyProperty SizingProperty =
            DependencyProperty.Register(StringTable.Get(88777), typeof(AnnotationRoundSizing), typeof(AnnotationRound),
            new PropertyMetadata(AnnotationRoundSizing.Automatic, HandleSizing));

        #endregion dependency properties
    }
    #endregion
}
