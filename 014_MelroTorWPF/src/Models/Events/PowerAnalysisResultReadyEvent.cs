/*
 * A payload-free Prism pub/sub event; subscribers receive only the notification.
 */
using Prism.Events;

namespace MelroTor.WPF.Models.Events
{
    public class PowerAnalysisResultReadyEvent : PubSubEvent
    {

    }
}
