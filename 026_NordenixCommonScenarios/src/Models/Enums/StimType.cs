namespace Nordenix.Common.Scenarios.Models.Enums
{
    public enum StimType
    {
        Wait,
        NoGo,
        Go,
        WAITING = Wait,
        NOGO = NoGo,
        GO = Go,
    }
}
