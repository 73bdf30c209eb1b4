/*
 * Carries one play/stop transition as the pair of previous and new states, both set through the
 * constructor.
 */
namespace MelroTor.Scenarios.Models
{
    public class PlayStopStateEventModel
    {
        public PlayStopStateEventModel(PlayStopState oldState, PlayStopState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public PlayStopState OldState { get; set; }
        public PlayStopState NewState { get; set; }
    }
}
