/*
 * Holds one numbered matrix chunk passed between blocks; DeepCopy keeps Index and takes Data from
 * the array's DeepCopy helper.
 */
using System.Xml.Serialization;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing
{
    public class DataFlow
    {
        public int Index { get; set; }
        public double[,] Data { get; set; }

        public DataFlow DeepCopy()
        {
            return new DataFlow()
            {
                Index = Index, 
                Data = Data.DeepCopy()
            };
        }
    }
}
