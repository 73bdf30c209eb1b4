/*
 * One slot of a web license: its index, bound serial number, nullable binding time and license
 * code.
 */
using Zalbezo.CoreUtils.Interfaces;
using System;

namespace Nordenix.Common.License.Models.Dtos
{
    public class NordenixWebLicenseSlotWebDto : IDto
    {
        public int Id { get; set; }

        public int SlotIndex { get; set; }

        /// <summary>
        /// Defaults to an empty string, not null, when unset.
        /// </summary>
        public string SerialNumber { get; set; } = string.Empty;

        public DateTime? BoundAt { get; set; }

        public string LicenseCode { get; set; }
    }
}
