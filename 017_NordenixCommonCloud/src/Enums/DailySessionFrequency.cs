/*
 * Number of sessions per day a request plans for. SingleSessionPerDay is 0 and TwoSessionsPerDay
 * is 1.
 */
namespace Nordenix.Common.Cloud.Enums;

public enum DailySessionFrequency
{
    SingleSessionPerDay,
    TwoSessionsPerDay
}
