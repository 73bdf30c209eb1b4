using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// Button click on map item event arguments.
	/// </summary>
	[Description("Button click on map item event arguments.")]
	public class ButtonClickOnMapItemEventArgs : EventArgs
	{
        #region Private variables
        private MapItem m_mapItem;
        /// <summary>
        /// Defaults to -1, but the only constructor always overwrites it with the caller's layer
        /// value.
        /// </summary>
        private int m_iLayer = -1;
        #endregion

        /// <summary>
        /// Instantiation constructor.
        /// </summary>
        /// <param name="mapItem">Map item.</param>
        /// <param name="layer">Map item's layer.</param>
        public ButtonClickOnMapItemEventArgs(MapItem mapItem, int layer)
        {
            this.m_mapItem = mapItem;
            this.m_iLayer = layer;
        }

        #region Public properties

        /// <summary>
        /// Map item.
        /// </summary>
        [DescriptionAttribute("Map item.")]
        public MapItem MapItem
        {
            get
            {
                return this.m_mapItem;
            }
        }
        /// <summary>
        /// Map item's layer.
        /// </summary>
        [DescriptionAttribute("Layer.")]
        public int Layer
        {
            get
            {
                return this.m_iLayer;
            }
        }
        #endregion
    }
}
