/*
 * Describes a media file tied to a recording by name, path, time offset and length, serialized to
 * XML under the element names given below. MediaDefinitionList is a plain List of them that
 * accepts a null source as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    public class MediaDefinition: IEquatable<MediaDefinition>
    {
        #region Properties
        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("offset")]
        public double Offset { get; set; }

        [XmlElement("file-path")]
        public string FilePath { get; set; }

        [XmlElement("video-length")]
        public TimeSpan VideoLength { get; set; }
        #endregion

        #region Comp.
        /// <summary>
        /// Compares all four properties field by field; other, Name and FilePath must be non-null,
        /// since Equals is called on them directly. String comparison here is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool Equals(MediaDefinition other)
        {
            if (!Name.Equals(other.Name)) return false;
            if (Offset != other.Offset) return false;
            if (!FilePath.Equals(other.FilePath)) return false;
            if(!VideoLength.Equals(other.VideoLength)) return false;
            return true;
        }
        #endregion
        
    }

    [Serializable]
    public class MediaDefinitionList : List<MediaDefinition>
    {
        #region Constructor

        public MediaDefinitionList()
        {

        }
        /// <summary>
        /// A null sequence gives an empty list instead of an exception from the List constructor.
        /// </summary>
        public MediaDefinitionList(IEnumerable<MediaDefinition> mediaDefinitions) : base(mediaDefinitions ?? Enumerable.Empty<MediaDefinition>())
        {
            
        }
        #endregion
    }
}
