/*
 * Holds the look of the X and Y error bars: whether each is shown, its color, its line thickness
 * and its end length. Each color is kept twice, as a System.Drawing.Color for the public property
 * and as a rendering ColorRD. Only the Color fields are serialized, so OnDeserialized rebuilds the
 * ColorRD values from them. Every setter stores its value and then raises OnPropertyChanged with
 * code 0.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Security.Permissions;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewXY
{        
    /// <summary>
    /// This class contains error bar settings.
    /// </summary>
    [Serializable]    
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Error bar settings.")]
    public class ErrorBarSettings : ChartNode
    {
        #region Public

        /// <summary>
        /// Default constructor. 
        /// </summary>
        public ErrorBarSettings()
            :
            this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ErrorBarSettings(IChartNode owner)
            :
            base(owner)
        {
            // Field initializers have already set the ColorRD fields to the default error bar
            // color before this body runs, so the Color fields are derived from them here.
            m_colorXUI = ExtensionsClass.ToColor(m_colorXRD);
            m_colorYUI = ExtensionsClass.ToColor(m_colorYRD);
        }
                
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Call the base member.
            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The ColorRD fields are NonSerialized and come back unset. They are rebuilt from the
            // deserialized Color values so the two copies stay equal.
            m_colorXRD = ExtensionsClass.ToColorRD(m_colorXUI);
            m_colorYRD = ExtensionsClass.ToColorRD(m_colorYUI);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Show X error.
        /// </summary>
        [DefaultValue(false)]
        [Description("Show X error.")]
        public bool ShowXError
        {
            get
            {
                return m_bShowXError;
            }
            set
            {
                m_bShowXError = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Show Y error.
        /// </summary>
        [DefaultValue(false)]
        [Description("Show Y error.")]
        public bool ShowYError
        {
            get
            {
                return m_bShowYError;
            }
            set
            {
                m_bShowYError = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        
        /// <summary>
        /// X color
        /// </summary>
        [DefaultValue(typeof(Color), "Silver")]
        [Description("X color")]
        public Color XColor
        {
            get
            {
                return m_colorXUI;
            }
            set
            {
                // Both the Color field and the ColorRD field are passed by reference so the two
                // can be updated in one call.
                ChartTools.SetColor(ref m_colorXUI, value, ref m_colorXRD);

                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Y color
        /// </summary>
        [DefaultValue(typeof(Color), "Silver")]
        [Description("Y color")]
        public Color YColor
        {
            get
            {
                // The Y color is read back by converting the ColorRD field, whereas XColor returns
                // the stored Color field directly.
                return ExtensionsClass.ToColor(m_colorYRD);
            }
            set
            {
                ChartTools.SetColor(ref m_colorYUI, value, ref m_colorYRD);

                OnPropertyChanged(this, this, 0u, "");
            }
        }
        

        /// <summary>
        /// X thickness
        /// </summary>
        [DefaultValue(2)]
        [Description("X thickness")]
        public int XThickness
        {
            get
            {
                return m_iXThickness;
            }
            set
            {
                // Values below 1 are raised to 1: 0 or -3 becomes 1, while 4 stays 4.
                m_iXThickness = ((1 < value) ? value : 1);

                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// Y thickness
        /// </summary>
        [DefaultValue(2)]
        [Description("Y thickness")]
        public int YThickness
        {
            get
            {
                return m_iYThickness;
            }
            set
            {
                m_iYThickness = ((1 < value) ? value : 1);

                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>
        /// End length
        /// </summary>
        [DefaultValue(10)]
        [Description("End length")]
        public int EndLength
        {
            get
            {
                return m_iEndLength;
            }
            set
            {
                // End length uses the same lower bound of 1 as the two thicknesses.
                m_iEndLength = ((1 < value) ? value : 1);

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion


        #region Internal variables
        internal bool m_bShowXError;
        internal bool m_bShowYError;

        /// <summary>
        /// Excluded from serialization; rebuilt from m_colorXUI after deserialization.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorXRD = ExtensionsClass.ToColorRD(DefaultColors.ErrorBars);
        internal int m_iXThickness = 2;

        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_colorYRD = ExtensionsClass.ToColorRD(DefaultColors.ErrorBars);
        internal int m_iYThickness = 2;

        internal int m_iEndLength = 10;

        /// <summary>
        /// These Color fields are the serialized copies of the error bar colors; the constructor
        /// derives them from the ColorRD defaults.
        /// </summary>
        internal Color m_colorXUI;
        internal Color m_colorYUI;
        
        #endregion
    }

}
