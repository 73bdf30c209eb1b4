/*
 * Reports whether a call succeeded, with a failure message on failure and, in the generic form, a
 * Data payload.
 */
namespace Zalbezo.Common.DataTypes.HelperModels
{
    public class CallOutputResult
    {
        /// <summary>
        /// Success is the default; only the constructors taking a message mark failure.
        /// </summary>
        public CallOutputResult()
        {
            IsSuccess = true;
        }

        public CallOutputResult(string failureMessage)
        {
            IsSuccess = false;
            FailureMessage = failureMessage;
        }

        public bool IsSuccess { get; private set; }

        public string FailureMessage { get; private set; }
    }

    public class CallOutputResult<T> : CallOutputResult
    {
        public CallOutputResult()
        {
        }

        /// <summary>
        /// Chains to the base parameterless constructor, so supplying data alone means success.
        /// </summary>
        public CallOutputResult(T data)
        {
            Data = data;
        }

        public CallOutputResult(string failureMessage) : base(failureMessage)
        {
        }

        public CallOutputResult(string failureMessage, T data) : base(failureMessage)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
