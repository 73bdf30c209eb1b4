using System;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Neurofeedback.Protocol
{
    /// <summary>
    /// Base class for Protocol Components. Contains the basic structures that are common to all protocol elements.
    /// </summary>
	[Serializable]
    public abstract class ProtocolElementBase
    {
        /// <summary>
        /// Name of the protocol or protocol element (such as a feedback package or a measure within it).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of the protocol or protocol element (such as a feedback package or a measure within it).
        /// </summary>
        public string Description { get; set; }


        /// <summary>
        /// Serializes the infomration stored in the the object to a binary stream. This is used for teransmitting
        /// protocol information over the network (mostly to the scene).
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // Name and Description always come first, before any subclass data, so every element's
            // stream starts the same way.
            BinaryFileHelper.WriteASCIIString(writer, Name);
            BinaryFileHelper.WriteASCIIString(writer, Description);
            // Subclasses append their own fields after the common header.
            ElementChildSerialize(writer);
        }

        /// <summary>
        /// Serializes the infomration stored in the the object to a binary stream. This is used for teransmitting
        /// protocol information over the network (mostly to the scene).
        /// </summary>
        protected abstract void ElementChildSerialize(BinaryWriter writer);

    }
}
