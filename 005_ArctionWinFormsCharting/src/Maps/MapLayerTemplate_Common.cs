/*
 * Base class for the map layer template parts read from XML. It holds an authority value and a
 * list of author integers, and offers helpers that move a forward-only XmlReader to a named
 * element and read that element's content. Because each helper only scans forward, callers must
 * read the elements in document order.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Arction.WinForms.Charting.Maps
{
    internal class MapLayerTemplate_Common
    {
        internal int m_authority = -1;
        internal List<int> m_authors = new List<int>();

        public MapLayerTemplate_Common()
        {

        }
        protected int ReadElementContentAsInt(XmlReader reader, string nodeName)
        {
            reader.ReadToFollowing(nodeName);
            return reader.ReadElementContentAsInt();
        }
        protected string ReadElementContentAsString(XmlReader reader, string nodeName)
        {
            reader.ReadToFollowing(nodeName);
            return reader.ReadElementContentAsString();
        }
        protected void EncodingAuthors(XmlReader reader)
        {
            reader.ReadToFollowing("authorization");
            if (reader.NodeType == XmlNodeType.Element)
            {
                XmlReader sReader = reader.ReadSubtree();
                int i = 1;                
                string name = "authority";
                sReader.ReadToFollowing(name);
                // Reads authority, then authority1, authority2 and so on, and stops when the next
                // numbered element is missing, because ReadToFollowing then leaves the reader off
                // any element.
                while (sReader.NodeType == XmlNodeType.Element)
                {
                    m_authors.Add(sReader.ReadElementContentAsInt());
                    name = "authority" + i.ToString();
                    sReader.ReadToFollowing(name);
                    i++;
                }
                sReader.Close();
            }
        }
    }
}
