/*
 * Time tracker for the feedback program. The base class does the timing and is built here with 20.
 * Every ITimeTracker member is implemented explicitly by passing the call straight to the base.
 */
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;
using System;

namespace Nordenix.Feedback.Services
{
    public class FeedbackTimeTrackingService : TimeTrackingServiceBase, ITimeTracker
    {
        public FeedbackTimeTrackingService() : base(20)
        {
        }

        /// <summary>
        /// A plain auto-property overrides the base member, so it returns only what was last set.
        /// </summary>
        public override TimeSpan OfflineDuration { get; set; }

        void ITimeTracker.Reset() => base.Reset();

        void ITimeTracker.Start() => base.Start();

        void ITimeTracker.Stop() => base.Stop();

        TimeSpan ITimeTracker.TimeLeft() => base.TimeLeft();

        bool ITimeTracker.OfflineTimeLimitExpired() => base.OfflineTimeLimitExpired();

        bool ITimeTracker.OfflineTimeLimitExpired(int updatedHoursLimit) => base.OfflineTimeLimitExpired(updatedHoursLimit);
    }
}
