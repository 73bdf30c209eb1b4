/*
 * Base for XML layer file descriptions, with forward-only helpers that read named integer or
 * string elements and an ordered list of integer items.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
    using System.Collections.Generic;
    using System.Xml;

    internal class LayerFileInfo
    {
        internal int count = -1;

        internal List<int> items = new List<int>();

        public LayerFileInfo()
        {
        }

        protected int ReadInt(XmlReader reader, string elementName)
        {
            // Elements must be read in document order, because ReadToFollowing only searches
            // forward from the current position.
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsInt();
        }

        protected string ReadString(XmlReader reader, string elementName)
        {
            reader.ReadToFollowing(elementName);
            return reader.ReadElementContentAsString();
        }

        protected void ReadItems(XmlReader reader)
        {
            // A subtree reader keeps the scan inside the container; the first item has its own
            // element name, later ones use a prefix plus 1, 2, 3, and the scan stops at the first
            // missing number.
            reader.ReadToFollowing(ryehn.relyo(47319));
            if (reader.NodeType == XmlNodeType.Element)
            {
                XmlReader subtree = reader.ReadSubtree();
                int num = 1;
                subtree.ReadToFollowing(ryehn.relyo(47312));
                while (subtree.NodeType == XmlNodeType.Element)
                {
                    this.items.Add(subtree.ReadElementContentAsInt());
                    string strName = ryehn.relyo(47325) + num.ToString();
                    subtree.ReadToFollowing(strName);
                    num++;
                }
                subtree.Close();
            }
        }
    }
}
