/*
 * Pairs each annotation text with its epoch indices. GetAnnotations returns only the texts, in
 * list order, and keeps duplicates.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Recording.EDFLib.Annotation
{
    public class EDFAnnotationList : List<System.Tuple<string,List<int>>>
    {
        public List<string> GetAnnotations()
        {
            var result = new List<string>();
            foreach (var annotation in this)
            {
                result.Add(annotation.Item1);
            }
            return result;
        }
    }
}
