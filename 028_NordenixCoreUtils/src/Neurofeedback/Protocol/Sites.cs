/*
 * List of channel or region names that can be built from any string sequence. It writes its count
 * followed by each name as an ASCII string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class Sites : List<string>
    {
        public Sites() { }
        public Sites(IEnumerable<string> collection)
            : base(collection)
        { }
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Count);
            foreach (var site in this)
            {
                BinaryFileHelper.WriteASCIIString(writer, site);
            }
        }
    }
}
