/*
 * Keeps the label table that markers index into: a marker's LabelIndex is a position in this list,
 * and each NFMarkerLabel has a name, an integer type, a color string and an abbreviation. Static
 * helpers build a table from names or the default one and pick colors by position. Instance
 * methods compare, copy and look up labels.
 */
using Nordenix.CoreUtils.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.CoreUtils.NFFile
{
    [Serializable]
    public class NFMarkerLabelList : List<NFMarkerLabel>
    {
        public NFMarkerLabelList() : base() { }

        public NFMarkerLabelList(int size) : base(size) { }

        /// <summary>
        /// A null sequence gives an empty list.
        /// </summary>
        public NFMarkerLabelList(IEnumerable<NFMarkerLabel> labels)
            : base(labels ?? Enumerable.Empty<NFMarkerLabel>()) { }

        /// <summary>
        /// Labels keep the input order and all share the given type. Colors come from
        /// GetAColorStringForMarker by position, so entries from index 7 on all get the default
        /// color. Abbreviation stays null.
        /// </summary>
        public static NFMarkerLabelList FromLabelList(List<string> uniqueLabels, int type)
        {
            var markerLabels = new NFMarkerLabelList(uniqueLabels.Count);
            for (int i = 0; i < uniqueLabels.Count; i++)
            {
                markerLabels.Add(new NFMarkerLabel()
                {
                    Name = uniqueLabels[i],
                    Type = type,
                    Color = GetAColorStringForMarker(i)
                });
            }
            return markerLabels;
        }

        /// <summary>
        /// Ignores order: counts must match, and every label here needs a label there with the same
        /// Name, Type, Color and Abbreviation. markerLabelList must not be null.
        /// </summary>
        public bool IsSame(NFMarkerLabelList markerLabelList)
        {
            bool same = true;
            if (Count != markerLabelList.Count)
            {
                return false;
            }
            ForEach((x) =>
            {
                if (!markerLabelList.Any(y => y.Name == x.Name && y.Type == x.Type && y.Color == x.Color && y.Abbreviation == x.Abbreviation) && same)
                {
                    same = false;
                }
            });

            return same;
        }

        /// <summary>
        /// Copies each label through NFMarkerLabel.DeepCopy, so editing the copy's labels leaves
        /// the originals unchanged.
        /// </summary>
        public NFMarkerLabelList DeepCopy()
        {
            var nfMarkerLabelListCopy = new NFMarkerLabelList();
            foreach(var label in this)
            {
                nfMarkerLabelListCopy.Add(label.DeepCopy());
            }
            return nfMarkerLabelListCopy;
        }

        /// <summary>
        /// Returns a new one-entry table whose only label, Clean with type 0, sits at index 0,
        /// which is where the import paths and HasCleanData expect it.
        /// </summary>
        public static NFMarkerLabelList GetDefaultMarkerLabelList()
        {
            return new NFMarkerLabelList(){
                new NFMarkerLabel(){
                    Name = "Clean",
                    Type = 0,
                    Color = MarkerDefaults.CleanColorString,
                    Abbreviation = "Cl"
                }
            };
        }

        /// <summary>
        /// Builds a type 1 label for feedback sessions. It reuses the Clean color and is not part
        /// of the default list.
        /// </summary>
        public static NFMarkerLabel GetDefaultFeedbackSessionMarkerLabel()
        {
            return    new NFMarkerLabel(){
                    Name = "Session",
                    Type = 1,
                    Color = MarkerDefaults.CleanColorString,
                    Abbreviation = "Se"
                };
        }

        /// <summary>
        /// Picks a color by position in the label table: index 0 gets the Clean entry, 1 to 6 get
        /// fixed colors, and every other index, including negative ones, gets the default.
        /// </summary>
        public static string GetAColorStringForMarker(int index)
        {
            switch (index)
            {
                case 0:
                    return "#32CD32"; // clean = green    
                case 1:
                    return "#FF0000"; // red   
                case 2:
                    return "#808000";    // olive      
                case 3:
                    return "#00FF00";      // lime  
                case 4:
                    return "#00FFFF";    // aqua   
                case 5:
                    return "#0000FF";      // blue   
                case 6:
                    return "#800080";    // purple 
                default:
                    return "#000000";
            }
        }

        /// <summary>
        /// Returns the first index whose Name contains label as a case-sensitive substring, so
        /// "Eye" matches "Eyes Open". Returns -1 when no name matches.
        /// </summary>
        public int GetMarkerIndex(string label)
        {
            for(int i =0; i < Count; i++)
            {
                if (this[i].Name.Contains(label))
                {
                    return i;
                }
            }

            return -1;
        }

    }

    [Serializable]
    public class NFMarkerLabel
    {
        [System.Xml.Serialization.XmlElement("name")]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlElement("type")]
        public int Type { get; set; }
        [System.Xml.Serialization.XmlElement("color")]
        public string Color { get; set; }
        [System.Xml.Serialization.XmlElement("abbreviation")]
        public string Abbreviation { get; set; }

        /// <summary>
        /// Copies field by field. The properties are strings and an int, so the copy shares no
        /// mutable state with the source.
        /// </summary>
        public NFMarkerLabel DeepCopy()
        {
            return new NFMarkerLabel()
                {
                    Name = Name,
                    Type = Type,
                    Color = Color,
                    Abbreviation = Abbreviation
                };
        }
    }
}
