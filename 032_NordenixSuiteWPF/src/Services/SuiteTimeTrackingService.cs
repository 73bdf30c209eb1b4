/*
 * Tracks offline usage time by building on a shared base tracker, and keeps the accumulated
 * offline duration encrypted in the common settings. The ITimeTracker members are explicit
 * implementations that forward to the inherited base methods.
 */
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;
using ITimeTracker = Zalbezo.CoreUtils.Services.Interfaces.ITimeTracker;
using Zalbezo.CoreUtils.Services.Implementation;


namespace Nordenix.Suite.WPF.Services
{
    public class SuiteTimeTrackingService : TimeTrackingServiceBase, ITimeTracker
    {
        private readonly ICommonSettingsService _commonSettingsService;

        public SuiteTimeTrackingService(ICommonSettingsService commonSettingsService) : base(20)
        {
            _commonSettingsService = commonSettingsService;
        }

        public override TimeSpan OfflineDuration
        {
            get
            {
                // The stored value is the encrypted text of TimeSpan.ToString, e.g. "02:30:00".
                // Anything that does not parse after decrypting resets the tracker and reads as
                // zero.
                var str = Decrypt(_commonSettingsService.OfflineDuration);
                if (TimeSpan.TryParse(str, out var value))
                {
                    return value;
                }
                Reset();
                return new TimeSpan(0, 0, 0);
            }

            set
            {
                // Stored in the same TimeSpan string form that the getter parses.
                _commonSettingsService.OfflineDuration = Encrypt(value.ToString());
            }
        }

        void ITimeTracker.Reset()
        {
            // Explicit implementations cannot be called through this, so the call binds to the
            // inherited member instead of recursing.
            this.Reset();
        }

        void ITimeTracker.Start()
        {
            this.Start();
        }

        void ITimeTracker.Stop()
        {
            this.Stop();
        }

        TimeSpan ITimeTracker.TimeLeft()
        {
            return this.TimeLeft();
        }

        bool ITimeTracker.OfflineTimeLimitExpired()
        {
            return this.OfflineTimeLimitExpired();
        }

        bool ITimeTracker.OfflineTimeLimitExpired(int updatedHoursLimit)
        {
            return this.OfflineTimeLimitExpired(updatedHoursLimit);
        }
    }
}
