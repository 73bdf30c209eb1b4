/*
 * Settable data for one subject: two identifiers, age, gender, and Sessions, which stays null
 * until assigned.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.BIDS
{
    public class BIDSSubject
    {
        public string IdStr { get; set; }
        public int Id { get; set; }
        public int Age { get; set; }
        public string Gender { get; set; }
        public List<BIDSSession> Sessions { get; set; }
    }
}
