/*
 * A plain value type grouping three integer reference-channel states, set together by its
 * constructor.
 */
namespace Ralvidor.Essentials
{
    public struct REFChannelStates
    {
        public int AAState;
        public int A1State;
        public int A2State;

        public REFChannelStates(int AAState, int A1State, int A2State)
        {
            this.AAState = AAState;
            this.A1State = A1State;
            this.A2State = A2State;
        }
    }
}
