namespace Nordenix.Common.Cloud.Dtos
{
    /// <summary>
    /// Request to render images from chart specifications.
    /// </summary>
    public class AIChartImagesRequestBody
    {
        /// <summary>
        /// The full File URL that will be used to download the CSV files that are part of the selected parent folder
        /// </summary>
        public string FileURL { get; set; }

        public List<AIChartSpecificationDto> Specifications { get; set; }
    }
}
