/*
 * Wraps the IIR filter settings stored with a task summary. The wrapped value may be null.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Nordenix.CoreUtils.DataProcessing
{
    public class TaskFilterSettings
    {
        public FilterPackIIRSettings FilterSettings { get; set; }
    }
}
