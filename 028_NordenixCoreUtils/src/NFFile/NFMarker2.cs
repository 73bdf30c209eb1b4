/*
 * Serializable marker whose LabelIndex points into an NFMarkerLabelList, with Start and End as
 * sample positions and Channels as channel numbers; the XML attributes fix the element names used
 * when serialized.
 */
using System;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    public class NFMarker2List : List<NFMarker2>
    {
        public NFMarker2List(){}
        
        public NFMarker2List(int n) : base(n){}
    }

    [Serializable]
    public class NFMarker2
    {
        [System.Xml.Serialization.XmlElement("label-index")]
        public int LabelIndex { get; set; }

        [System.Xml.Serialization.XmlElement("start")]
        public int Start { get; set; }

        [System.Xml.Serialization.XmlElement("end")]
        public int End { get; set; }

        /// <summary>
        /// May be null; NFAnnotations.IsSame treats that as an empty list.
        /// </summary>
        [System.Xml.Serialization.XmlArray("channels")]
        [System.Xml.Serialization.XmlArrayItem("channel")]
        public List<int> Channels { get; set; }

    }
}
