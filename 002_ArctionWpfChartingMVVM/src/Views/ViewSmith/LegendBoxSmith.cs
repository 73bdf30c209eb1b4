#region Using

using System;
using System.ComponentModel;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingEngine.Rendering;

using dclReg = Arction.Wpf.ChartingMVVM;


#endregion Using

#pragma warning disable 0114, 0108

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith
{
	/// <summary>
	/// Represents the LegendBoxSmith.
    /// | <img src="Resources/INFO.png" width="23"></img> Property modifications do not affect immediately to appearance via mouse or touch pad actions. | <img src="Resources/NOTE.png" width="23"></img> -legend box does not show anything -apply -series to -view and -legend box, then do tag-legend box assignment. | <img src="Resources/INFO.png" width="23"></img> 'Additional axes' (as AddValueAxis) do not create extra legend boxes - only standard axes. |
    /// | :--- | :--- | :--- |
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxSmith : Wpf.ChartingMVVM.Views.ViewRound.LegendBoxRound
    {
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner for legend box.</param>
		public LegendBoxSmith(IChartNode owner) : base(owner)
		{
			// Runs after the base constructor, so the owner is already assigned when member setup
			// happens.
			Initialize();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
		public LegendBoxSmith()
		{
			// Both constructors call Initialize, so any setup added there applies with or without
			// an owner.
			Initialize();
		}
		#endregion Constructors

		#region Private methods
		/// <summary>
		/// Initializer for members. Called from constructors.
		/// </summary>
		private void Initialize()
		{
		}
		#endregion Private methods

		#region Method overrides
		/// <summary>
		/// Dispose object resources. It is not recommended to call 
		/// Dispose() explicitly from your application. Instead, use the using {...} statement.
		/// </summary>
		/// <param name="disposing">True if resources are to be disposed; false if not.</param>		
		protected override void Dispose(bool disposing)
		{
            #region Base class dispose
            // No resources of its own; only the base class releases anything.
            base.Dispose(disposing);
            #endregion Base class dispose

        }


		/// <summary>
		/// Object overriden ToString method. Returns object's descriptive string.
		/// </summary>
		/// <returns>Descriptive string.</returns>
        public override string ToString()
        {
            // Returns an empty string, the same as the view's ToString.
            return "";
        }

        #endregion Method overrides
	}
}

#pragma warning restore 0114, 108
