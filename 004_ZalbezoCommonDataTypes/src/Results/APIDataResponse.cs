/*
 * An API response that adds a typed payload to the success flag.
 */
namespace Zalbezo.Common.DataTypes.Results
{
    public class APIDataResponse<T> : APIResponse
    {
        public APIDataResponse(bool isSuccessful, T data) : base(isSuccessful)
        {
            Data = data;
        }
        public T Data { get; set; }
    }
}
