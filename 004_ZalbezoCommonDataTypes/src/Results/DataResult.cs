/*
 * A Result that also carries a typed payload in Data.
 */
namespace Zalbezo.Common.DataTypes.Results
{
    public class DataResult<T> : Result
    {
        public T Data { get; set; }
    }
}
