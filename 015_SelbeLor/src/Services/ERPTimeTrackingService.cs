/*
 * Time tracker for ERP that builds its base with the value 20 and exposes the base tracker through
 * the ITimeTracker interface. Each interface member is implemented explicitly and forwards
 * straight to the matching base method, so calls made through the interface and directly on the
 * base share the same state. OfflineDuration is overridden as a plain settable property.
 */
using Zalbezo.CoreUtils.Services.Implementation;
using Zalbezo.CoreUtils.Services.Interfaces;
using System;

namespace SelbeLor.Services
{
    public class ERPTimeTrackingService : TimeTrackingServiceBase, ITimeTracker
    {
        public ERPTimeTrackingService() : base(20) { }

        public override TimeSpan OfflineDuration { get; set; }

        void ITimeTracker.Reset()
        {
            base.Reset();
        }

        void ITimeTracker.Start()
        {
            base.Start();
        }

        void ITimeTracker.Stop()
        {
            base.Stop();
        }

        TimeSpan ITimeTracker.TimeLeft()
        {
            return base.TimeLeft();
        }

        bool ITimeTracker.OfflineTimeLimitExpired() => base.OfflineTimeLimitExpired();

        bool ITimeTracker.OfflineTimeLimitExpired(int updatedHoursLimit) => base.OfflineTimeLimitExpired(updatedHoursLimit);
    }
}
