using Nordenix.Arction.Control.Models.Dtos.ChartStyles;

namespace Nordenix.Common.WPF.Interfaces
{
    /// <summary>
    /// Catch what style has changed by user
    /// </summary>
    public interface IChartStyleViewModel
    {
        /// <summary>
        /// Called with the style the user has just changed.
        /// </summary>
        void UpdateChartStyle(ChartStyleDto styleDto);
    }
}
