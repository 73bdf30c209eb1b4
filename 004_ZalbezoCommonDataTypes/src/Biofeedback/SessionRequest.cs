/*
 * Describes one session request: patient name, time conducted, evaluation task, and the reward and
 * inhibit labels.
 */
using System;
using System.Xml.Serialization;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Biofeedback
{
    public class SessionRequest
    {
        public string PatientName { get; set; }
        public DateTime ConductedAt { get; set; }
        public EvalTaskType Task { get; set; }
        public string RewardLabel { get; set; }
        public string InhibitLabel { get; set; }
    }
}
