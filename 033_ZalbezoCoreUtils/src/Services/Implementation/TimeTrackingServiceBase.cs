/*
 * Adds up elapsed time across Start and Stop pairs into OfflineDuration, which each subclass
 * stores. It compares that total with an hour limit that defaults to 20. It also offers Base64
 * text conversion for subclasses.
 */
using System.Text;

namespace Zalbezo.CoreUtils.Services.Implementation;

public abstract class TimeTrackingServiceBase
{
    private int _hoursLimit;
    private System.Diagnostics.Stopwatch? _stopWatch;

    public abstract TimeSpan OfflineDuration { get; set; }

    protected TimeTrackingServiceBase()
    {
        _hoursLimit = 20;
    }

    protected TimeTrackingServiceBase(int hoursLimit)
    {
        _hoursLimit = hoursLimit;
    }

    public void Reset()
    {
        OfflineDuration = new TimeSpan(0, 0, 0);
    }

    public void Start()
    {
        _stopWatch = new System.Diagnostics.Stopwatch();
        _stopWatch.Start();
    }

    /// <summary>
    /// With no earlier Start this does nothing. Otherwise it adds the stopwatch's Elapsed to the
    /// total.
    /// </summary>
    public void Stop()
    {
        if (_stopWatch == null)
        {
            return;
        }

        _stopWatch.Stop();
        OfflineDuration = OfflineDuration.Add(_stopWatch.Elapsed);
    }

    /// <summary>
    /// The result goes negative once the total passes the limit. For example, a 20 hour limit with
    /// 21.5 hours used gives minus 1.5 hours.
    /// </summary>
    public TimeSpan TimeLeft()
    {
        var tsLimit = new TimeSpan(_hoursLimit, 0, 0);
        return tsLimit.Subtract(OfflineDuration);
    }

    public bool OfflineTimeLimitExpired()
    {
        return OfflineDuration.TotalHours >= _hoursLimit;
    }

    /// <summary>
    /// Replaces the stored limit permanently, so later calls without an argument use the new value.
    /// </summary>
    public bool OfflineTimeLimitExpired(int updatedHoursLimit)
    {
        _hoursLimit = updatedHoursLimit;
        return OfflineDuration.TotalHours >= _hoursLimit;
    }

    /// <summary>
    /// Returns the Base64 form of the UTF-8 bytes, and Decrypt reverses it.
    /// Convert.FromBase64String throws FormatException on input that is not valid Base64.
    /// </summary>
    protected string Encrypt(string plainText)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
    }

    protected string Decrypt(string base64EncodedData)
    {
        byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
        return Encoding.UTF8.GetString(base64EncodedBytes);
    }
}
