/*
 * Records a playback state change as its previous and new values, both settable after
 * construction.
 */
namespace MelroTor.Scenarios.CascadeProcessing.Models
{
    public class PlayStopStateEventModel
    {
        /// <summary>
        /// Equal old and new states are stored as given.
        /// </summary>
        public PlayStopStateEventModel(PlayStopState oldState, PlayStopState newState ) 
        {
            OldState = oldState;
            NewState = newState;
        }

        public PlayStopState OldState { get; set; }
        public PlayStopState NewState { get; set; }
    }
}
