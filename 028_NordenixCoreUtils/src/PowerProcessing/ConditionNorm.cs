/*
 * Data holder that groups the AgeVRMSNorm entries applying to one recording condition.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class ConditionNorm
    {
        public ConditionType Condition { get; set; }
        public List<AgeVRMSNorm> Norms { get; set; }
    }
}
