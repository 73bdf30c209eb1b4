/*
 * Prism pub-sub event that carries GenesisSleepInterComponentEventArgs between components.
 */
using Prism.Events;

namespace Nordenix.GenesisSleep.WPF.Models.Events;

public class GenesisSleepInterComponentEvent : PubSubEvent<GenesisSleepInterComponentEventArgs>
{
}
