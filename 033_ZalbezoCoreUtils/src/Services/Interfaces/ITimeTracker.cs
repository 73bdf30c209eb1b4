/*
 * Tracks time with reset, start and stop, reports TimeLeft, and checks the offline limit,
 * optionally against an updated hours limit.
 */
using System;

namespace Zalbezo.CoreUtils.Services.Interfaces
{
    public interface ITimeTracker
    {
        TimeSpan OfflineDuration { get; set; }
        void Reset();
        void Start();
        void Stop();
        TimeSpan TimeLeft();
        bool OfflineTimeLimitExpired();
        bool OfflineTimeLimitExpired(int updatedHoursLimit);
    }
}
