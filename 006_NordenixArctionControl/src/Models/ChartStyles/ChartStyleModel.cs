/*
 * Keeps a list of named style schemas and the name of the selected one. GetSelectedSchema resolves
 * that name and stores the result in Current.
 */
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Arction.Control.Models.ChartStyles
{
    public class ChartStyleModel
    {
        public ChartStyleModel()
        {
            Schemas = new List<ChartStyleSchema>();
        }

        public ChartStyleSchema GetSelectedSchema()
        {
            ChartStyleSchema schema = Schemas.FirstOrDefault(x => x.SchemaName == SelectedSchemaName);
            // An unknown name falls back to the schema named Default and rewrites
            // SelectedSchemaName to match. If no Default schema exists either, the method returns
            // null and Current becomes null.
            if (schema == null)
            {
                schema = Schemas.FirstOrDefault(x => x.SchemaName == "Default");
                SelectedSchemaName = "Default";
            }

            Current = schema;
            return schema;
        }

        public ChartStyleSchema Current { get; private set; }

        public string SelectedSchemaName { get; set; }

        public List<ChartStyleSchema> Schemas { get; set; }
    }


    public class ChartStyleSchema
    {
        public string SchemaName { get; set; }

        public ChartStyleDto ChartProperty { get; set; }
    }
}
