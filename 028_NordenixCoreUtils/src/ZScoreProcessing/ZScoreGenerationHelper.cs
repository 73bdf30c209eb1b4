/*
 * Static helpers for z-score generation: a condition suffix, where 0 gives EC and any other value
 * gives EO, and fixed absolute folders used as sources and outputs.
 */
namespace Nordenix.CoreUtils.ZScoreProcessing {
	public static class ZScoreGenerationHelper {
		public static string GetSuffixCondition(int iCondition) {
			return iCondition == 0 ? "EC" : "EO";
		}

		public static string NgFitSourceFolder => @"G:\My Drive\NordenixTeamDrive\nfeeg\NGZScoresRevEng";
		public static string ZScoreSpectrumsOutputFolder => @"D:\repos\Nordenix\Matlab\ZScores";
		public static string AgeFitZScoreSpectrumsOutputFolder => @"E:\ETests\BlobAgeFitZScoreSpectrums";
		public static string AgeFitZScoresSourceFolder => @"E:\Jane Roe Dropbox\BlobAIRecording\AIReportDataProcess";
	}
}
