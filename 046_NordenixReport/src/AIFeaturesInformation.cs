/*
 * Groups a list of image entries. Each entry pairs an image path and an optional second image path
 * with a title, information text, text placed after a superscript, a footnote and an NFAISummary.
 */
using System.Collections.Generic;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;

namespace Nordenix.Report
{
    public class AIImageResult
    {
        public List<AIImageResultInformation> AIImageResultInformations { get; set; }
    }

    public class AIImageResultInformation
    {
        public string FilePath { get; set; }

        public string AdditionalImageFilePath { get; set; }
        public string Title { get; set; }

        public string InformationText { get; set; }

        public string InformationTextAfterSuperscript { get; set; }

        public string Footnote { get; set; }

        public NFAISummary NFAISummary { get; set; }
    }
}
