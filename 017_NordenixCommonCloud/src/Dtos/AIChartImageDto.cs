/*
 * One generated chart: its file name, the image as Base64 text, its report section and an
 * explanation.
 */
namespace Nordenix.Common.Cloud.Dtos
{
    public class AIChartImageDto
    {
        public string Filename { get; set; }

        public string Base64Image { get; set; }
        public string Section { get; set; }

        public string Explanation { get; set; }
    }
}
