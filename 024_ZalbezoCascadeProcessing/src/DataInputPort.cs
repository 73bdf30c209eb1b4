/*
 * One block input: a label table and a FIFO queue of incoming data chunks.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;


namespace Zalbezo.CascadeProcessing
{
    public class DataInputPort
    {
        public string[,] LabelList { get; set; }
        public Queue<DataFlow> IncomingData { get; set; }
    }
}
