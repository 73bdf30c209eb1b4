/*
 * Turns credit usage DTOs into display rows with a date string and counts.
 */
using Nordenix.Common.Cloud.Dtos;
using System.Collections.Generic;
using System.Globalization;

namespace Nordenix.Common.WPF.Models.CreditsDetails
{
    public class CreditsDetailsModel
    {
        public string Date { get; set; }
        public int UsageCount { get; set; }
        public int Upload { get; set; }

        private static CreditsDetailsModel _mapDtoToModel(CreditsDetailsDto dto)
        {
            return new CreditsDetailsModel()
            {
                Date = dto.DateTime.ToString("d", CultureInfo.CurrentCulture),
                UsageCount = dto.UsageCount ?? 0,
                Upload = dto.Upload ?? 0
            };
        }

        /// <summary>
        /// Maps the items one by one and keeps their order. A null list throws when the foreach
        /// starts.
        /// </summary>
        public static List<CreditsDetailsModel> MapDtoListToModelList(List<CreditsDetailsDto> dto)
        {
            List<CreditsDetailsModel> model = new List<CreditsDetailsModel>();
            foreach (var dt in dto)
            {
                model.Add(_mapDtoToModel(dt));
            }

            return model;
        }
    }
}
