using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel;

namespace Arction.WinForms.Charting.Views.ViewPie3D
{
	/// <summary>
	/// Zoom, pan and rotation options for View3D control.
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan and rotation options for View3D")]
	public class ZoomPanOptionsPie3D : View3D.ZoomPanOptions3DBase
	{
        #region fields
        /// <summary>
        /// What happens when device primary button is pressed.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3DPie.Rotate;

        /// <summary>
        /// What happens when device tertiary button is pressed.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3DPie.Pan;

        /// <summary>
        /// What happens when device secondary button is pressed.
        /// </summary>
        internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3DPie.Pan;
        #endregion

        #region constructor, destructor

        /// <summary>
        /// Constructor.    
        /// </summary>
        public ZoomPanOptionsPie3D()
        {
            InitObject();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner.</param>
        [Description("Constructor.")]
        public ZoomPanOptionsPie3D(ViewPie3D owner)
            : base(owner as View3D.View3DBase)
        {
            // Kept alongside the base owner so that GetAutoFitRange can ask this pie view for its
            // visible series.
            m_View3D = owner;

            InitObject();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing">Destructor called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            //Remove reference.
            m_View3D = null;

            // The pie view reference is cleared before base disposal runs.
            base.Dispose(disposing);
        }

        private void InitObject()
        {

        }
        #endregion

        #region internal method (04_InternalMethods)
        
		/// <summary>
		/// Get auto fits range.
		/// </summary>
		/// <param name="minimum">minimum.</param>
		/// <param name="maximum">maximum.</param>
		/// <returns>success.</returns>
		public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
		{
			//If no view available then value range is unknown.
			if (m_View == null)
			{
				// Inverted range (MaxValue minimum, MinValue maximum) so any later comparison
				// against it treats it as empty rather than as a real box.
				minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
				maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
				return false;
			}

			//Init fail safe values.
			minimum = new PointDouble3D();
			// With no visible series these zero points are what the caller receives alongside the
			// false result.
			maximum = new PointDouble3D();

			//Calculate minimum and maximum values of series.
			//Get data range for encapsulating all visible series in display.
			List<Series3D.SeriesBase3D> listSeries = m_View3D.GetVisibleSeriesList();

			//Check if any series given as a parameter.
			if (0 < listSeries.Count)
			{
				// Seeded with opposite extremes so the first series that reports a range replaces
				// every component.
				double minimumX = double.MaxValue;
				double minimumY = double.MaxValue;
				double minimumZ = double.MaxValue;
				double maximumX = double.MinValue;
				double maximumY = double.MinValue;
				double maximumZ = double.MinValue;

				//Go through all series in series list.
				int iSeriesCount = listSeries.Count;
				// Stays false unless at least one series reports a range; a base level alone does
				// not make the result a success.
				bool bSuccess = false;
				for (int iSeries = 0; iSeries < iSeriesCount; iSeries++)
				{
					//Get reference to series.
					Series3D.SeriesBase3D series = listSeries[iSeries];

					//Calculate minimum/maximum for this series.
					PointDouble3D minimumSeries, maximumSeries;
					// Series that report no range are skipped for the min/max, but a bar series
					// still contributes its base level below.
					if (series.GetMinMaxValues(out minimumSeries, out maximumSeries))
					{
						if (minimumSeries.X < minimumX)
							minimumX = minimumSeries.X;
						if (minimumSeries.Y < minimumY)
							minimumY = minimumSeries.Y;
						if (minimumSeries.Z < minimumZ)
							minimumZ = minimumSeries.Z;
						if (maximumX < maximumSeries.X)
							maximumX = maximumSeries.X;
						if (maximumY < maximumSeries.Y)
							maximumY = maximumSeries.Y;
						if (maximumZ < maximumSeries.Z)
							maximumZ = maximumSeries.Z;

						//Changes to true since min or max was found.
						bSuccess = true;
					}                
					// Runs even when GetMinMaxValues failed, so the base level can widen Y on its
					// own while the X and Z extremes stay at their seeds.
					if (series is Series3D.BarSeries3D)
					{
						//Bar series has a base level. Must include it.
						double dBaseLevel = ((Series3D.BarSeries3D)series).m_dBaseLevel;
						// Only one side is widened per series. With the seeds still untouched (no
						// range found yet) a base level of 0 moves minimumY only, leaving maximumY
						// at double.MinValue.
						if (dBaseLevel < minimumY)
						{
							minimumY = dBaseLevel;
						}
						else if (maximumY < dBaseLevel)
						{
							maximumY = dBaseLevel;
						}
					}
				}

				// Written even when bSuccess is false, so the outputs may then hold the
				// double.MaxValue / double.MinValue seeds.
				minimum.X = minimumX;
				minimum.Y = minimumY;
				minimum.Z = minimumZ;
				maximum.X = maximumX;
				maximum.Y = maximumY;
				maximum.Z = maximumZ;
				return bSuccess;
			}
			else
				return false;
		}

		#endregion
        
        #region public methods (06_PublicMethods)

        /// <summary>
        /// Internal name of object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Empty name, so property grids show the type converter text instead of a name.
            return "";
        }
        #endregion
        

        #region public properties (50-69)

        /// <summary>
        /// Device primary button action.
        /// 
        /// Button action if mouse left button down on background (not on object).
        /// If no devices were found primary button action will not work.
        /// </summary>
        [Description("Device primary button action.")]
        [DefaultValue(typeof(UserInteractiveDeviceButtonAction3DPie), "Rotate")]
        public UserInteractiveDeviceButtonAction3DPie DevicePrimaryButtonAction
        {
            get
            {

                // Defaults to Rotate, matching the DefaultValue attribute; keep the two in step or
                // designer serialization will misjudge what counts as changed.
                return m_mouseButtonActionLeft;
            }
            set
            {
                m_mouseButtonActionLeft = value;
            }
        }

        /// <summary>
        /// Device tertiary button action.
        /// 
        /// Button action if mouse middle button donw on background (not on object).
        /// If no devices were found tertiary button action will not work.
        /// </summary>
        [Description("Device tertiary button action.")]
        [DefaultValue(typeof(UserInteractiveDeviceButtonAction3DPie), "Pan")]
        public UserInteractiveDeviceButtonAction3DPie DeviceTertiaryButtonAction
        {
            get
            {

                // Defaults to Pan; the attribute and the field initializer must agree.
                return m_mouseButtonActionMiddle;
            }
            set
            {
                m_mouseButtonActionMiddle = value;
            }
        }

        /// <summary>
        /// Device secondary button action.
        /// 
        /// Button action if mouse right button donw on background (not on object).
        /// If no devices were found secondary button action will not work.
        /// </summary>
        [Description("Device secondary button action.")]
        [DefaultValue(typeof(UserInteractiveDeviceButtonAction3DPie), "Pan")]
        public UserInteractiveDeviceButtonAction3DPie DeviceSecondaryButtonAction
        {
            get
            {

                // Defaults to Pan, the same as the middle button.
                return m_mouseButtonActionRight;
            }
            set
            {
                m_mouseButtonActionRight = value;
            }
        }
        #endregion  // public accessors ( get; set; )
	}
}
