/*
 * Returned by the ILicenseService verify calls: an automatic-binding flag, an activation code and
 * a list of slot records.
 */
using Zalbezo.CoreUtils.Interfaces;
using System.Collections.Generic;

namespace Nordenix.Common.License.Models.Dtos
{
    public class AutoBindResultDto : IDto
    {
        public bool WasBoundAutomatically { get; set; }

        public string ActivationCode { get; set; }

        public List<NordenixWebLicenseSlotDto> AllSlots { get; set; }
    }
}
