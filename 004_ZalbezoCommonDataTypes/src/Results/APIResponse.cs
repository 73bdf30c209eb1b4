/*
 * Reports an API call's outcome as a success flag and an optional exception message.
 */
namespace Zalbezo.Common.DataTypes.Results
{
    public class APIResponse
    {
        public APIResponse()
        {
        }

        public APIResponse(bool isSuccessful) : this()
        {
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Constructors chain, each setting one more value; unset fields stay false or null.
        /// </summary>
        public APIResponse(bool isSuccessful, string exceptionMessage) : this(isSuccessful)
        {
            ExceptionMessage = exceptionMessage;
        }
        public bool IsSuccessful { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
