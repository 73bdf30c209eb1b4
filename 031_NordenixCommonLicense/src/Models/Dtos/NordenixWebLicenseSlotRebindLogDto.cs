/*
 * Log entry for one slot rebind: slot id and index, license code, facility name, previous and new
 * serial numbers, and time.
 */
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixWebLicenseSlotRebindLogDto
    {
        public int Id { get; set; }

        public int WebLicenseSlotId { get; set; }

        public int SlotIndex { get; set; }

        public string LicenseCode { get; set; }

        public string FacilityName { get; set; }

        public string PreviousSerialNumber { get; set; }

        public string NewSerialNumber { get; set; }

        public DateTime ReboundAt { get; set; }
    }
}
