/*
 * Holds a chart node's on/off flag and a double value for data gaps, and keeps a cached NaN flag
 * in step with that value. Both property setters store the new value, then call xvryd only when it
 * differs from the old one. After loading, serialization restores the cached flag from the stored
 * value.
 */
using System;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting
{
    #region --- class DataBreakingOptions ---
    /// <summary>
    /// Data gap settings.
    /// </summary>
    [Serializable]
    [global::System.ComponentModel.Description("Data gap settings.")]
    public class DataBreakingOptions : ChartNode
    {
        #region --- fields ---
        internal bool m_bEnabled;
        /// <summary>
        /// Starts as NaN, so a new instance agrees with the NaN flag, which is initialized to true
        /// below.
        /// </summary>
        internal Double m_dValue = Double.NaN;
        #endregion --- fields ---

        /// <summary>
        /// Not serialized; it is recomputed from m_dValue on every Value set and again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_bValueIsNaN = true;

        #region --- constructor ---
        /// <summary>
        /// Create a new instance of this class.
        /// </summary>
        public DataBreakingOptions()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="owner">An owner.</param>
        public DataBreakingOptions(ChartNode owner)
            : base(owner)
        {
        }
        #endregion --- constructor ---

        /// <summary>
        /// Overridden. 
        /// </summary>
        /// <returns>The string representation of the object.</returns>
        public override String ToString()
        {
            // Returns an empty string instead of the type name that object.ToString would give.
            return "";
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Formatter-based deserialization does not run field initializers, so without this
            // line the flag would stay false even when the loaded value is NaN.
            m_bValueIsNaN = double.IsNaN(m_dValue);
        }

        #region --- Enabled ---
        /// <summary>
        /// Data gap enabled state.
        /// </summary>
        [global::System.ComponentModel.Description("Data gap enabled state.")]
        public Boolean Enabled
        {
            get
            {
                return m_bEnabled;
            }
            set
            {
                // Despite its name, iNew is true when the value is unchanged, and then no
                // notification is sent.
                Boolean iNew = value == m_bEnabled;
                m_bEnabled = value;
                if (!iNew)
                {
                    xvryd(this, this, 0u, "");
                }
            }
        }
        #endregion --- Enabled ---

        #region --- Value ---
        /// <summary>
        /// Data gap defining value.
        /// </summary>
        [global::System.ComponentModel.Description("Data gap defining value.")]
        public double Value
        {
            get
            {
                return m_dValue;
            }
            set
            {
                // NaN never equals itself, so assigning NaN while the value is already NaN still
                // counts as a change and still reaches xvryd.
                Boolean iNew = value == m_dValue;
                m_dValue = value;
                m_bValueIsNaN = double.IsNaN(m_dValue);

                if (!iNew)
                {
                    xvryd(this, this, 0u, "");
                }
            }
        }
        #endregion --- Value ---
    }
    #endregion --- class DataBreakingOptions ---
}
