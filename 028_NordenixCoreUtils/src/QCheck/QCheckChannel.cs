/*
 * Holds a labelled channel with X and Y values and can copy itself into a new instance.
 */
namespace Nordenix.CoreUtils.QCheck
{
    public class QCheckChannel
    {
        public string Label { get; set; }
        public double X { get; set; }
        public double Y { get; set; }


        public QCheckChannel DeepCopy()
        {
            return new QCheckChannel() { X = X, Y = Y, Label = Label };
        }

    }
}
