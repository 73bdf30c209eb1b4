/*
 * A map layer that holds two draw-style settings, one for region areas and one for borders. Each
 * setting is a dependency property whose change callback copies the new value into a field and
 * notifies the parent with 16384u. A value equal to the stored one is ignored. Both constructors
 * run Construct after the base constructor, and Freezable cloning uses the parameterless one.
 */
using System;
using System.Windows;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.MathInt;
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Represents layers of Regions.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("RegionLayer.")]
    public class RegionLayer : MapLayer
    {

        /// <summary>
        /// Both fields start at Options, the same as the property defaults, so the fields and the
        /// properties agree before any change.
        /// </summary>
        internal Map.DrawStyle m_drawStyleRegion = Map.DrawStyle.Options;
        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        #region Construct
        public RegionLayer()
        {
            // This parameterless constructor is also the one used by CreateInstanceCore.
            Construct();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public RegionLayer(Map owner)
            : base(owner)
        {
            Construct();
        }
        #endregion Construct

        internal static void OnRegionDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (RegionLayer)d;
            Map.DrawStyle value = (Map.DrawStyle)e.NewValue;
            // Setting the value already stored does nothing, so no redundant change notification
            // is sent.
            if (obj.m_drawStyleRegion == value) return;
            obj.m_drawStyleRegion = value;
            obj.NotifyPropertyChanged(16384u, null);
        }
        internal static void OnBorderDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = (RegionLayer)d;
            Map.DrawStyle value = (Map.DrawStyle)e.NewValue;
            // Same early return as for the region draw style.
            if (obj.m_lineDrawStyle == value) return;
            obj.m_lineDrawStyle = value;
            obj.NotifyPropertyChanged(16384u, null);
        }


        #region --- DP (Dependency Properties) ---
        
        /// <summary>
        /// Gets or sets region draw style. Determine which property is used to draw area if any.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets region draw style. Determine which property is used to draw area if any. This is a dependency property.")]
        public Map.DrawStyle RegionDrawStyle
        {
            get { return (Map.DrawStyle)GetValue(RegionDrawStyleProperty); }
            set { SetValue(RegionDrawStyleProperty, value); }
        }
        /// <summary>
        /// Registered with a default of Options, matching m_drawStyleRegion.
        /// </summary>
        public static readonly DependencyProperty RegionDrawStyleProperty =
            DependencyProperty.Register("RegionDrawStyle", typeof(Map.DrawStyle), typeof(RegionLayer),
            new PropertyMetadata(Map.DrawStyle.Options, OnRegionDrawStyleChanged)
            );

        /// <summary>
        /// Gets or sets Border draw style. Determine how border is drawn.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Border draw style. Determine how border is drawn. This is a dependency property.")]
        public Map.DrawStyle BorderDrawStyle
        {
            get { return (Map.DrawStyle)GetValue(BorderDrawStyleProperty); }
            set { SetValue(BorderDrawStyleProperty, value); }
        }
        /// <summary>
        /// Registered with a default of Options, matching m_lineDrawStyle.
        /// </summary>
        public static readonly DependencyProperty BorderDrawStyleProperty =
            DependencyProperty.Register("BorderDrawStyle", typeof(Map.DrawStyle), typeof(RegionLayer),
            new PropertyMetadata(Map.DrawStyle.Options, OnBorderDrawStyleChanged)
            );
        #endregion


        #region --- Construct --------------------------------------------------------------------------------------------------------

        #region Freezable
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Clones start from the parameterless constructor, which runs Construct.
            return new RegionLayer();
        }
        #endregion Freezable
        #endregion --- Construct -----------------------------------------------------------------------------------------------------

    }
}
