/*
 * Holds one parsed channel-file row: its integer id and its normalized label.
 */
namespace Zalbezo.CoreUtils.Helpers
{
    public class CEDChannel
    {
        public int Id { get; set; }
        public string Label { get; set; }
    }
}
