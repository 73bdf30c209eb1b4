namespace Ralvidor.Essentials
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Impedance element whose result is the median of its last readings.</summary>
    public class ImpedanceElementMedian : ImpedanceElement
    {
        private const int WindowLength = 5;
        private readonly Queue<float> window = new Queue<float>();

        public ImpedanceElementMedian(UID uid, int EmitterIndex, int ArrangeIndex, int LedIndex)
            : base(uid, EmitterIndex, ArrangeIndex, LedIndex)
        {
        }

        /// <summary>Adds a reading and returns the median of the window.</summary>
        public double Pacify(float Value)
        {
            window.Enqueue(Value);
            if (window.Count > WindowLength)
                window.Dequeue();
            var sorted = window.OrderBy(v => v).ToArray();
            return sorted.Length % 2 == 1
                ? sorted[sorted.Length / 2]
                : (sorted[sorted.Length / 2 - 1] + sorted[sorted.Length / 2]) / 2.0;
        }
    }
}
