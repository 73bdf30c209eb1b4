/*
 * Holds the parsed annotation lists of each record, where each record is a RecordTALList of
 * timestamped annotations, and derives views over them. Labels can be collected as a distinct
 * list, or grouped into an EDFAnnotationList that maps each text to the epochs it touches. The
 * helper class sizes the annotation signal by counting the characters the annotations in each
 * RecordLength window of onsets would take. It also picks out the annotations whose onset falls in
 * one epoch. RecordLength must be set before GetMaxAnnotationSample runs, because it defines those
 * windows.
 */
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Recording.EDFLib.Annotation
{
    public class EDFTALList : List<RecordTALList>
    {
        public EDFTALList() { }
        public EDFTALList(int size):base(size) { }

        /// <summary>
        /// Window length in seconds for GetMaxAnnotationSample. The caller sets it; neither
        /// constructor does.
        /// </summary>
        public int RecordLength { get; set; }

        public List<string> GetAllLabels()
        {
            var talLabels = new List<string>();
            foreach (var record in this)
            {
                foreach (var annotationList in record)
                {
                    if (annotationList.Annotations != null)
                        talLabels.AddRange(annotationList.Annotations);
                }
            }
            // Distinct uses the default string equality, so labels that differ only in case are
            // both kept, unlike the grouping in GetFullAnnotationList.
            return talLabels.Distinct().ToList();
        }

        public EDFAnnotationList GetFullAnnotationList(int epochLength)
        {
            var annotationList = new EDFAnnotationList();
            foreach (var record in this)
            {
                foreach (var annotation in record)
                {

                    if (annotation.Annotations.IsNullOrEmpty()) continue;
                    foreach (var annotationString in annotation.Annotations)
                    {
                        // Texts are grouped ignoring case under the invariant culture. The first
                        // spelling met is kept, and later matches append their epoch indices, so
                        // an index can appear more than once.
                        var annotationIndex = _findAnnotationIndex(annotationString, annotationList);
                        if (annotationIndex < 0)
                        {
                            annotationList.Add(new System.Tuple<string, List<int>>(annotationString,
                                annotation.GetEpochIndices(epochLength)));

                        }
                        else
                        {
                            var epochIndices = annotation.GetEpochIndices(epochLength);
                            annotationList[annotationIndex].Item2.AddRange(epochIndices);
                        }
                    }
                }
            }
            return annotationList;
        }
        private int _findAnnotationIndex(string annotation, EDFAnnotationList annotationList)
        {
            // Wraps the text in a predicate object for FindIndex, which returns -1 when no entry
            // matches.
            var searchObj = new AnnotationSearch(annotation);

            return annotationList.FindIndex(searchObj.IsSame);
        }
        private class AnnotationSearch
        {
            private readonly string _a;

            public AnnotationSearch(string a)
            {
                _a = a;
            }

            public bool IsSame(System.Tuple<string, List<int>> a)
            {
                return a.Item1.Equals(_a,System.StringComparison.InvariantCultureIgnoreCase);
            }

        }
    }

    public static class EDFTALListHelper
    {
        public static int GetMaxAnnotationSample(this EDFTALList eDFTALList)
        {
            int maxAnnotation = 0;
            // Min and Max throw InvalidOperationException if the list or any record is empty, and
            // the int cast drops fractional seconds.
            double minRecordSec = (int)eDFTALList.Select(t => t.Select(tal => tal.Onset).Min()).Min();
            double maxRecordSec = (int)eDFTALList.Select(t => t.Select(tal => tal.Onset).Max()).Max();

            // Aligns both bounds down to a multiple of RecordLength, so 47 with RecordLength 30
            // becomes 30. A RecordLength of 0 makes both bounds NaN, so the loop never runs and 0
            // is returned.
            minRecordSec = minRecordSec % eDFTALList.RecordLength == 0 ? minRecordSec : minRecordSec - minRecordSec % eDFTALList.RecordLength;
            maxRecordSec = maxRecordSec % eDFTALList.RecordLength == 0 ? maxRecordSec : maxRecordSec - maxRecordSec % eDFTALList.RecordLength;

            double currentRecordSec = minRecordSec; 
            while (currentRecordSec <= maxRecordSec)
            {
                // Gathers, across all records, the annotations whose onset lies in the half-open
                // window [currentRecordSec, currentRecordSec + RecordLength).
                var taListsElementsInRange = eDFTALList.SelectMany(tal => tal.Where(t => t.Onset >= currentRecordSec && t.Onset < currentRecordSec + eDFTALList.RecordLength).ToList());
                int talCharacterCount = 0;

                talCharacterCount++; //First line feed
                talCharacterCount += currentRecordSec.ToString().Length; // Timestamp in annotation
                talCharacterCount += 3; // End of header (Double null terminator+Line feed )

                // Worked count for window 30 with one annotation of Onset 35, Duration 0 and text
                // A: the header gives 1 + 2 + 3 = 6, the onset and duration bring it to 12, and
                // the text adds 1 + 2 for 15.
                foreach (var annotation in taListsElementsInRange)
                {
                    talCharacterCount++; // Onset line feed
                    talCharacterCount += annotation.Onset.ToString().Length; //Onset annotation
                    talCharacterCount++; // Dur line feed
                    talCharacterCount += annotation.Duration.ToString().Length; //Dur annotation
                    talCharacterCount++; // Line feed character
                    annotation.Annotations?.ForEach(annotationText =>
                    {
                        talCharacterCount += annotationText.Length; // Annotation length
                        talCharacterCount += 2;// End of header (Double null terminator)
                    });
                }
                if (talCharacterCount > maxAnnotation) maxAnnotation = talCharacterCount;
                currentRecordSec += eDFTALList.RecordLength;
            }
            // The largest window count is halved and rounded up, at two characters per sample, so
            // 15 becomes 8.
            if (maxAnnotation % 2 != 0)
            {
                maxAnnotation += 1;
                return maxAnnotation / 2;
            }
            else
                return maxAnnotation / 2;
        }

        public static RecordTALList GetEpochEDFTALLists(this EDFTALList eDFTALList,int epochIndex,int epochSizeSec)
        {
            // Selects onsets in [epochIndex × epochSizeSec, (epochIndex + 1) × epochSizeSec)
            // across all records, so index 2 with 30 s gives [60, 90).
            var currentEpochTime = epochIndex * epochSizeSec;
            var nextEpochTime = (epochIndex + 1) * epochSizeSec;
            var taListsElementsInRange = eDFTALList.SelectMany(r => r.Where(t => t.Onset >= currentEpochTime && t.Onset < nextEpochTime)).ToList();
            var result = new RecordTALList();

            foreach (var annotation in taListsElementsInRange)
            {
                // Each copy is a new item, but its Annotations points to the same list object as
                // the source item.
                result.Add(new TimeStampedAnnotationsList()
                {
                    Annotations = annotation.Annotations,
                    Duration = annotation.Duration,
                    Onset = annotation.Onset
                });
            }
            return result;

        }
    }
}
