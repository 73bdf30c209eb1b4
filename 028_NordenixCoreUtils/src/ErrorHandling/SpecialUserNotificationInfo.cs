/*
 * Holds search texts together with a user message, a caption and a save-file flag, as plain
 * settable properties with no logic.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.ErrorHandling
{
    public class SpecialUserNotificationInfo
    {
        public List<string> SearchTexts { get; set; }
        public string UserMsg { get; set; }
        public string Caption { get; set; }
        public bool SaveFile { get; set; }
        public SpecialUserNotificationInfo()
        {
        }
    }
}
