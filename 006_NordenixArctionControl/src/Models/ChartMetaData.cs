/*
 * Pairs a rate value with an untyped data payload.
 */
namespace Nordenix.Arction.Control.Models
{
    public class ChartMetaData
    {
        public ChartMetaData(double rate, object data)
        {
            Rate = rate;
            Data = data;
        }

        public double Rate { get; set; }

        public object Data { get; set; }
    }
}
