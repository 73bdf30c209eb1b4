/*
 * Prism pub-sub event that carries PatientInterComponentEventArgs between components through the
 * event aggregator.
 */
using Prism.Events;

namespace Nordenix.Common.WPF.Models.Events
{
    public class PatientInterComponentEvent : PubSubEvent<PatientInterComponentEventArgs>
    {
    }
}
