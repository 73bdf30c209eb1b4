/*
 * Same as CreditsUploadAddDto, but the facility is named by FacilityCode instead of id.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.Common.License.Models.Dtos
{
    public class CreditsUploadAddWebDto: IDto
    {
        public int Credits { get; set; }

        public string FacilityCode { get; set; }
    }
}
