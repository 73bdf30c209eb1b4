/*
 * Event data for a state change: the previous and new StimState plus an optional payload.
 */
using System;
using Zalbezo.Common.DataTypes;
 

namespace Nordenix.CoreUtils.Stim
{
    public class NewStimStateArgs : EventArgs
    {
        public StimState OldState { get; set; }
        public StimState NewState { get; set; }
        public object Data { get; set; }

    }
}
