/*
 * Result of a connection check: an error flag and its message.
 */
namespace Zalbezo.CascadeProcessing
{
    public class CascadeConnectionError
    {
        public bool AnyError { get; set; }
        public string Message { get; set; }
    }
}
