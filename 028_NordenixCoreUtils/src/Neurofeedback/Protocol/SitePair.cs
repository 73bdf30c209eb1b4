/*
 * Names two channels as a pair and writes both names to a binary stream as ASCII strings, Channel1
 * before Channel2.
 */
using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    [Serializable]
    public class SitePair
    {
        public string Channel1 { get; set; }
        public string Channel2 { get; set; }

        public void Serialize(BinaryWriter writer)
        {
            BinaryFileHelper.WriteASCIIString(writer, Channel1);
            BinaryFileHelper.WriteASCIIString(writer, Channel2);
        }

    }
}
