/*
 * Builds XML serializer overrides for CascadeDiagram. It starts from the base attribute set for
 * the BlockSettings member and adds an element named ERPTaskBlockSettings bound to that type. A
 * serializer created with these overrides can then read and write that settings type. Every get
 * builds a fresh overrides object.
 */
using Zalbezo.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using System.Xml.Serialization;

namespace Nordenix.Common.CascadeProcessing
{
    public static class NordenixDiagramSerializingHelper
    {
        public static XmlAttributeOverrides SettingsAttributes
        {
            get
            {
                var newBlockSettingsAttributes = CascadeDiagram.BaseAttributes();

                var erpTaskBlockSettingsElement = new XmlElementAttribute()
                {
                    ElementName = nameof(ERPTaskBlockSettings),
                    Type = typeof(ERPTaskBlockSettings)
                };
                newBlockSettingsAttributes.XmlElements.Add(erpTaskBlockSettingsElement);

                var newCascadeDiagramAttribute = new XmlAttributeOverrides();
                // The extended attribute set replaces the one for BlockSettings only; other
                // members keep their own mapping.
                newCascadeDiagramAttribute.Add(typeof(CascadeDiagram), nameof(CascadeDiagram.BlockSettings), newBlockSettingsAttributes);

                return newCascadeDiagramAttribute;
            }
        }
    }
}
