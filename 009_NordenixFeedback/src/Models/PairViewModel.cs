namespace Nordenix.Feedback.Models
{
    /// <summary>
    /// One site pair of a coherence measure.
    /// </summary>
    public class PairViewModel
    {
        public PairViewModel(string element1, string element2)
        {
            Element1 = element1;
            Element2 = element2;
        }

        public string Element1 { get; }
        public string Element2 { get; }
    }
}
