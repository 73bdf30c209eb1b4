/*
 * Plain string record of a stimulation protocol catalog entry: where it lives (Database, Table),
 * plus name, configuration and description.
 */
namespace Nordenix.Common.Cloud.Models
{
    // One stimulation protocol catalog entry.
    public class StimProtocolEntry
    {
        public string Database { get; set; }

        public string Table { get; set; }

        public string Name { get; set; }

        public string Configuration { get; set; }

        public string Description { get; set; }
    }
}
