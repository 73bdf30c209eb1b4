/*
 * Holds the rotation snapping settings for a 3D view: an enabled flag, a tolerance in degrees, and
 * a flag set choosing the vertical snap angles 0 and 45. Set toggles one flag and drops the cached
 * angle list, so the next GetAllowedAngles call rebuilds it in degrees from the enabled flags. The
 * owner view is kept in a serialized field and copied back into the non-serialized m_view after
 * deserialization. None of the setters here raises a change notification.
 */
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// User interaction based rotation snapping options.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("User interaction based rotation snapping options for View3D & Camera3D.")]
    public class UserInteractionRotateSnappingOptions : ChartNode
    {
        #region General

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserInteractionRotateSnappingOptions()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"> Owner of object. </param>
        [Description("Constructor.")]
        public UserInteractionRotateSnappingOptions(View3DBase owner)
            : base(owner)
        {
            // Both fields get the owner: m_view for use and m_ownerViewTemp as the copy that
            // survives serialization; the parameterless constructor leaves both null.
            m_ownerViewTemp =
            m_view = owner;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing"> True when collecting garbage. </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_view is not serialized, so it is restored from the serialized copy.
            m_view = m_ownerViewTemp;
        }

        // Owner view: temporary variable to reconstruct ownership after deserializing.
        [NonSerialized] internal View3DBase m_view;
        internal View3DBase m_ownerViewTemp;

        #endregion

        #region Enum definitions

        /// <summary>
        /// Each angle is its own bit, so both can be enabled together as value 3; none is 0.
        /// </summary>
        [Flags]
        protected internal enum SnapAngles
        {
            none = 0,
            a0 = 1,
            a45 = 2
        }

        #endregion

        #region Defaults & Members

        protected const bool    m_bDefaultSnapEnabled       = false;

        protected const double  m_dDefaultSnapTolerance     = 10.0;

        /// <summary>
        /// By default only the 0-degree snap is enabled, so SnapToVertAngle0 starts true.
        /// </summary>
        protected const SnapAngles m_eDefaultEnabledVertAngles = SnapAngles.a0;
         
        internal bool   m_bSnapEnabled  = m_bDefaultSnapEnabled;
        internal double m_dSnapTolerance = m_dDefaultSnapTolerance;

        private SnapAngles m_eEnabledVertAngles = m_eDefaultEnabledVertAngles;

        /// <summary>
        /// Cache for GetAllowedAngles; null means it has to be rebuilt.
        /// </summary>
        private List<double> m_lVertAngles;

        #endregion

        #region Internal methods

        internal bool Get(SnapAngles eAngle)
        {
            // HasFlag with none, a zero flag, is always true.
            return m_eEnabledVertAngles.HasFlag(eAngle);
        }
       
        internal void Set(SnapAngles eAngle, bool bState)
        {
            // Starting from the default a0 (1), Set(a45, true) gives 3, and then Set(a0, false)
            // gives 2.
            if (bState)
                m_eEnabledVertAngles |= eAngle;
            else
                m_eEnabledVertAngles &= ~eAngle;

            m_lVertAngles = null; // Remove list of allowed angles.
        }

        private double GetSnapAngleRD(SnapAngles eAngle)
        {
            // A single flag maps to degrees; none or a combined value falls to -1, which
            // GetAllowedAngles never requests.
            switch (eAngle)
            {
                case SnapAngles.a0:
                    return 0.0;

                case SnapAngles.a45:
                    return 45.0;

                default:
                    return -1.0;
            }
        }

        internal List<double> GetAllowedAngles()
        {
            // Built on first use after construction or after Set, then returned as the same list
            // instance.
            if (m_lVertAngles == null)
            {
                m_lVertAngles = new List<double>();

                // Enum.GetValues yields values in ascending order, so with both flags enabled the
                // list is [0, 45], and with none enabled it is empty.
                foreach (SnapAngles eAngle in Enum.GetValues(typeof(SnapAngles)))
                {
                    if (eAngle != SnapAngles.none &&
                        m_eEnabledVertAngles.HasFlag(eAngle))
                    {
                        m_lVertAngles.Add(GetSnapAngleRD(eAngle));
                    }
                }
            }

            return m_lVertAngles;
        }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Public members

        /// <summary>
        /// Defines if the snapping is enabled or not.
        /// </summary>
        [Description("Defines if the snapping is enabled or not."), DefaultValue(m_bDefaultSnapEnabled)]
        public bool SnapEnabled
        {
            get
            {
                return m_bSnapEnabled;
            }
            set
            {
                m_bSnapEnabled = value;
            }
        }

        /// <summary>
        /// Tolerance of the snapping in degrees.
        /// </summary>
        [Description("Tolerance of the snapping in degrees."), DefaultValue(m_dDefaultSnapTolerance)]
        public double SnapTolerance
        {
            get
            {
                return m_dSnapTolerance;
            }
            set
            {
                m_dSnapTolerance = value;
            }
        }

        [Description("Snap to vertical plane of angle 0."), DefaultValue("false")]
        public bool SnapToVertAngle0
        {
            get
            {
                return Get(SnapAngles.a0);
            }
            set
            {
                Set(SnapAngles.a0, value);
            }
        }

        [Description("Snap to vertical plane of angle 45."), DefaultValue("false")]
        public bool SnapToVertAngle45
        {
            get
            {
                return Get(SnapAngles.a45);
            }
            set
            {
                Set(SnapAngles.a45, value);
            }
        }

        #endregion
    }
}
