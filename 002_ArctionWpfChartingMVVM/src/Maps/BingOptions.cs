using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Maps;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Class containing Map options concerning the the map itself. This class
    ///    contains data that affects the map as whole.
    /// </summary>
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    public class BingOptions : ChartNode
    {
        /// <summary>
        /// The key is null until it is set.
        /// </summary>
        internal string m_strLicenseKey = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BingOptions()
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public BingOptions(TileLayer owner)
            : base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Map license key.
        /// </summary>
        [Description("Map license key.")]
		public string LicenseKey { get => m_strLicenseKey;
            set {
				m_strLicenseKey = value;
				// Setting the key notifies the owner chain of a change. The same call is made for
				// any value, even one equal to the current key.
				yspxn(this, this, 0, "");
			}
		}
    }
}
