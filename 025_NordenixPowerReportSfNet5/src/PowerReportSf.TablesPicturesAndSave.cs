/*
 * Builds the tables, pictures, recommendation text and conclusion of a Syncfusion DocIO Word
 * report, then writes the finished document to a file. The feature and profile tables fill their
 * cells through _addTextToTable, which sets the header shading, font size, value color and
 * footnotes, and the color helpers turn each value into red or black. The conclusion chains the
 * z-score head maps, peak alpha sentences and power norm results into one section. The picture
 * helpers scale images against the section's page setup. Saving runs a fixed order on the shared
 * _wordDocument: tidy the sections and headers, refresh the fields, then either write the bytes as
 * they are or reload them to apply styles first.
 */
using System;
using System.Collections.Generic;
using Syncfusion.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Arction.Wpf.Charting;
using Zalbezo.CoreUtils.Enums;
using Zalbezo.CoreUtils.Helpers;
using Syncfusion.DocIO;
using SyncfusionWord = Syncfusion.DocIO.DLS;
using Nordenix.CoreUtils;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.Cloud;
using Nordenix.Report;
using Nordenix.PowerReportSfNet5.Helpers;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;

namespace Nordenix.PowerReportSfNet5
{
	public partial class PowerReportSf : NordenixPowerReportBase
	{
		/// <summary>
		/// Writes one sentence for a single site into the given paragraph. Only the frequency is
		/// bold, so the text is split into three AppendText calls around it. Any result other than
		/// NotDetected or Normal reads as outside the normal range.
		/// </summary>
		private static void _addPeakAlphaResult(string SiteName, PeakAlphaResultInformation alphaResultInformation, IWParagraph paragraph)
		{
			var text = new StringBuilder();

			// With no detected peak, advice text is written instead of a frequency and the method
			// returns early.
			if (alphaResultInformation.Result == PeakAlphaResult.NotDetected)
			{
				text.Append("Eyes closed peak alpha has not been detected. ");
				text.Append("Please check that the data was collected properly, and the filtering/montage settings are correct.");
				paragraph.AppendText(text.ToString());
				return;
			}

			text.Append("Eyes closed peak alpha at " + SiteName + " is ");
			paragraph.AppendText(text.ToString());
			// Invariant culture keeps a '.' decimal separator whatever the machine locale is, so
			// 9.5 never prints as 9,5.
			paragraph.AppendText(alphaResultInformation.PeakAlphaFrequency.ToString(CultureInfo.InvariantCulture)).Bold();
			text.Clear();
			text.Append(" Hz which is ");
			text.Append(alphaResultInformation.Result == PeakAlphaResult.Normal ? "in the normal range. " : "outside the normal range. ");
			paragraph.AppendText(text.ToString());
		}

		/// <summary>
		/// Builds the features table and returns the footnote counter, advanced by one for each
		/// group added (EC, EC with EO, ERP), so the caller can keep numbering later footnotes. The
		/// row layout depends on which results are included, and the Alpha Asymmetry row is written
		/// to a fixed row index rather than the running index i.
		/// </summary>
		private int _addFeaturesResultTable(CloudProfilerResult cloudProfilerResult, IWSection section, bool includeEcResult, bool includeEoResult, bool includeERP, int headingLevel, int currentFootnoteIndex, int percentileReference)
		{
			var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Features Summary");

			// Row count is one header row, plus 2 for EC (PDR Corcoran and Alpha Asymmetry), plus
			// 1 for EC/EO, plus 2 for ERP. Example: EC and ERP without EO gives 1 + 2 + 2 = 5
			// rows.
			var tableRowCount = 1;
			// eoEcRow is where Alpha Asymmetry goes. It is row 2 normally and row 3 when the EC/EO
			// PDR row takes row 2, so the asymmetry row always follows every PDR row.
			var eoEcRow = 2;
			if (includeEcResult)
				tableRowCount += 2;
			if (includeEcResult && includeEoResult)
			{
				tableRowCount += 1;
				eoEcRow = 3;
			}
			if (includeERP)
				tableRowCount += 2;

			var table = section.AddTable();
			table.ResetCells(tableRowCount, 3);

			var i = 0;

			_addTextToTable(table, i, 0, "Feature", null, Color.Black);
			_addTextToTable(table, i, 1, "Value", null, Color.Black);
			_addTextToTable(table, i, 2, "Nominal Range", null, Color.Black);
			i += 1;

			if (includeEcResult)
			{
				const string PDR_CORCORAN_TOOLTIP = "PDR (Posterior Dominant Rhythm) and Alpha Asymmetry (between F3 and F4) are calculated using the EEGLAB EEGStats plugin.";

				_addTextToTable(table, i, 0, "PDR (Corcoran)", PDR_CORCORAN_TOOLTIP, Color.Black);
				// The counter is pre-incremented to the number of the footnote just added for PDR
				// Corcoran. Alpha Asymmetry then shows that number as a superscript, so both rows
				// point to the same note.
				int alphaCurrentFootnoteIndex = ++currentFootnoteIndex;
				// PAF is printed with two decimals and turns red outside the inclusive 8 to 12
				// range, so 12.00 stays black and 12.01 turns red.
				_addTextToTable(table, i, 1, cloudProfilerResult.PAF.ToString("F2"), null, _getColorTextRange(cloudProfilerResult.PAF, 8, 12));
				_addTextToTable(table, i, 2, "[8, 12]", null, Color.Black);
				i += 1;

				_addTextToTable(table, eoEcRow, 0, "Alpha Asymmetry", null, Color.Black, alphaCurrentFootnoteIndex);
				_addTextToTable(table, eoEcRow, 1, cloudProfilerResult.AlphaAsymmetry.ToString("F2"), null, _getColorTextRange(cloudProfilerResult.AlphaAsymmetry, -1, 1));
				_addTextToTable(table, eoEcRow, 2, "[-1, 1]", null, Color.Black);
			}
			if (includeEcResult && includeEoResult)
			{
				const string PDR_ECEO_TOOLTIP = "This PDR is calculated by comparing the Eyes Closed Recording to the Eyes Open Recording. The frequency within the 6-14 Hz band with the maximum increase in magnitude from Eyes Open to Eyes Closed is reported as the Alpha frequency.";

				_addTextToTable(table, i, 0, "PDR (EC/EO)", PDR_ECEO_TOOLTIP, Color.Black);
				_addTextToTable(table, i, 1, cloudProfilerResult.Alpha2.ToString("F2"), null, _getColorTextRange(cloudProfilerResult.Alpha2, 8, 12));
				_addTextToTable(table, i, 2, "[8, 12]", null, Color.Black);
				i += 1;
				// The EC/EO tooltip footnote also takes a number, so the counter moves on to keep
				// later superscripts aligned.
				currentFootnoteIndex++;
			}

			// Steps i past the asymmetry row that was written out of order. Example with EC only:
			// after PDR Corcoran i is 2, which equals eoEcRow, so the ERP rows start at 3. Without
			// EC, i is 1 and eoEcRow is 2, so nothing is skipped.
			if (i == eoEcRow)
			{
				i++;
			}

			if (includeERP)
			{
				const string ERP_MEDIAN_PERCENTILE_TOOLTIP = "Reaction Time Percentiles are calculated from the Nordenix Cloud Data. As of 2/12/2025, N = 1150 patients.";

				// This row passes both a tooltip and an index. In _addTextToTable the paragraph
				// then points into the new footnote body, so the superscript number lands after
				// the footnote text rather than in the cell.
				_addTextToTable(table, i, 0, "ERP Reaction Time Median Percentile", ERP_MEDIAN_PERCENTILE_TOOLTIP, Color.Black, currentFootnoteIndex);
				// Percentiles below percentileReference are red. A value equal to the reference
				// stays black, even though the range column reads "> reference".
				_addTextToTable(table, i, 1, cloudProfilerResult.ERPReactionTimeStats.MedianPercentile.ToString(), null, _getRedIfBelowThreshold(cloudProfilerResult.ERPReactionTimeStats.MedianPercentile, percentileReference));
				_addTextToTable(table, i, 2, "> " + percentileReference, null, Color.Black);
				int medianCurrentFootnoteIndex = ++currentFootnoteIndex;
				i += 1;

				_addTextToTable(table, i, 0, "ERP Reaction Time Variance Percentile", null, Color.Black, medianCurrentFootnoteIndex);
				_addTextToTable(table, i, 1, cloudProfilerResult.ERPReactionTimeStats.VariancePercentile.ToString(), null, _getRedIfBelowThreshold(cloudProfilerResult.ERPReactionTimeStats.VariancePercentile, percentileReference));
				_addTextToTable(table, i, 2, "> " + percentileReference, null, Color.Black);
				i += 1;
			}

			// The page break follows the table only when EC or ERP rows were added. An EO-only
			// call leaves just the header row and no break.
			if (includeEcResult || includeERP)
			{
				var paragraph = section.AddParagraph();
				paragraph.AppendBreak(BreakType.PageBreak);
			}

			return currentFootnoteIndex;
		}

		/// <summary>
		/// Builds a table with one row per profile found in informations, in the fixed order below,
		/// and then adds a disclaimer paragraph.
		/// </summary>
		private void _addProfilesResultTable(List<AIImageResultInformation> informations, IWSection section, int headingLevel)
		{
			var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Profiles Summary");

			// The table is sized by the input count, but rows are filled only for the listed
			// profile types. Any rows left unfilled stay empty.
			var tableRowCount = informations.Count + 1;

			var table = section.AddTable();
			table.ResetCells(tableRowCount, 3);

			var i = 0;

			_addTextToTable(table, i, 0, "Profiles", null, Color.Black);
			_addTextToTable(table, i, 1, "Score", null, Color.Black);
			_addTextToTable(table, i, 2, "Nominal Range", null, Color.Black);
			i += 1;

			var profileTypeToName = new List<(NFProfileAssistantType type, string name)>()
			{
				new (NFProfileAssistantType.Degenerative, "Degenerative"),
				new (NFProfileAssistantType.Developmental, "Developmental"),
				new (NFProfileAssistantType.ADHD, "ADHD"),
				new (NFProfileAssistantType.Mood, "Mood"),
				new (NFProfileAssistantType.PTSD, "PTSD"),
				new (NFProfileAssistantType.Personality, "Personality"),
				new (NFProfileAssistantType.Substance, "Substance"),
				new (NFProfileAssistantType.TBI, "TBI"),
			};

			// For each type, only the first matching entry is used. Types with no entry, or
			// entries with a null NFAISummary, are skipped without using up a row.
			foreach ((var type, var name) in profileTypeToName)
			{
				var profileInformation = informations.FirstOrDefault(i => i.NFAISummary?.NFProfileAssistantType == type);
				if (profileInformation is null)
				{
					continue;
				}

				double score = profileInformation.NFAISummary.Score;

				_addTextToTable(table, i, 0, name, null, Color.Black);
				// Scores at or above 50 turn red. For example, 50 is red and 49.9 is black, which
				// matches the "< 50" nominal text.
				_addTextToTable(table, i, 1, score.ToString(), null, _getRedIfAboveOrEqualThreshold(score, 50));
				_addTextToTable(table, i, 2, "< 50", null, Color.Black);
				i += 1;
			}

			IWParagraph paragraph = section.AddParagraph();
			paragraph.AppendText("Disclaimer: ").CharacterFormat.Bold = true;
			paragraph.AppendText(" Clinical profiling scores and features / percentiles are generated using the NF Clinical Database (Number of Subjects ~= 4200). The profiling AI models are NF machine learning models trained on the clinical database. The text-based summary is generated using a Large Language Model, using the machine learning model outputs. The profile scores do not constitute diagnoses. The score signifies the resemblance of this recording to the specific profile diagnosed patients’ recordings. EEG alone should not be used to diagnose a patient.");
		}

		/// <summary>
		/// Adds the overall-picture recommendations under one heading. Null-conditional access lets
		/// a null result, or a null sub-recommendation, count as absent. When both parts are
		/// absent, nothing at all is written, not even the heading.
		/// </summary>
		private async Task _addOverallRecommendation(ProtocolRecommendationsResult protocolRecommendations, WordDocument wordDocument, IWSection section, int headingLevel)
		{
			var isNFBRecommendationExist = !string.IsNullOrEmpty(protocolRecommendations?.NFBRecommendation?.RecommendationHtml);
			var isStimRecommendationExist = !string.IsNullOrEmpty(protocolRecommendations?.StimRecommendation?.RecommendationFormatted);

			if (!isNFBRecommendationExist && !isStimRecommendationExist)
			{
				return;
			}

			var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Protocol Recommendations Using Overall Picture");

			// The sub-sections go one heading level deeper so they nest under this heading.
			await _addProtocolRecommendationSection(protocolRecommendations, isNFBRecommendationExist, isStimRecommendationExist, wordDocument, section, headingLevel + 1);
		}

		/// <summary>
		/// Single-measure variant: only the neurofeedback part is considered, and the stimulation
		/// flag is passed as false.
		/// </summary>
		private async Task _addOverallSingleMeasureRecommendation(ProtocolRecommendationsResult protocolRecommendations, WordDocument wordDocument, IWSection section, int headingLevel)
		{
			var isNFBRecommendationExist = !string.IsNullOrEmpty(protocolRecommendations?.NFBRecommendation?.RecommendationHtml);

			if (!isNFBRecommendationExist)
			{
				return;
			}

			var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Protocol Recommendation Single Measure");

			await _addProtocolRecommendationSection(protocolRecommendations, isNFBRecommendationExist, false, wordDocument, section, headingLevel + 1);
		}

		/// <summary>
		/// Writes neurostimulation first and then neurofeedback, each under its own heading,
		/// converting the stored text through InsertMarkdownIntoDocument. The flags must come from
		/// the callers' non-empty checks, because the properties are dereferenced here without null
		/// checks.
		/// </summary>
		private async Task _addProtocolRecommendationSection(ProtocolRecommendationsResult protocolRecommendations, bool isNFBRecommendationExist, bool isStimRecommendationExist, WordDocument wordDocument, IWSection section, int headingLevel)
		{
			if (isStimRecommendationExist)
			{
				var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Neurostimulation");

				await wordDocument.InsertMarkdownIntoDocument(protocolRecommendations.StimRecommendation.RecommendationFormatted);
			}

			if (isNFBRecommendationExist)
			{
				var range = SfFormattingHelper.AddHeadingParagraph(section, headingLevel).AppendText("Neurofeedback");

				if (!string.IsNullOrEmpty(protocolRecommendations.NFBRecommendation.RecommendedProtocolFileName))
				{
					string protocolDownloadInformation = $"A new protocol has been created in the report folder with the name '{protocolRecommendations.NFBRecommendation.RecommendedProtocolFileName}'.";
					section.AddParagraph().AppendText(protocolDownloadInformation);
				}

				// Strips Markdown code-fence markers (```html and ```) and surrounding whitespace
				// before insertion, so the fences are not inserted as text.
				string markdownForInsert = protocolRecommendations.NFBRecommendation.RecommendationHtml
					.Replace("```html", "")
					.Replace("```", "")
					.Trim();
				await wordDocument.InsertMarkdownIntoDocument(markdownForInsert);
			}
		}

		/// <summary>
		/// Writes text into one existing cell of a table already sized with ResetCells. A row or
		/// column outside that size fails on indexing. Row 0 is always treated as the header and
		/// shaded yellow. Null text is written as an empty string.
		/// </summary>
		private void _addTextToTable(IWTable table, int row, int col, string text, string footnoteText = null, Color? textColor = null, int? footnoteIndex = null)
		{
			if (text is null)
			{
				text = string.Empty;
			}

			WTableCell cell = table[row, col];

			if (row == 0)
			{
				cell.CellFormat.BackColor = Color.Yellow;
			}

			IWParagraph paragraph = cell.AddParagraph();

			paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Left;
			IWTextRange textRange = paragraph.AppendText(text);
			textRange.CharacterFormat.FontSize = 11;
			textRange.CharacterFormat.TextColor = textColor ?? Color.Black;

			// A tooltip becomes a real Word footnote. From here on, paragraph refers to the
			// footnote's body, which also affects where a footnoteIndex superscript is appended
			// below.
			if (!string.IsNullOrEmpty(footnoteText))
			{
				paragraph = paragraph.AppendFootnote(FootnoteType.Footnote).TextBody.AddParagraph();
				paragraph.AppendText(footnoteText);
			}

			// Appends a manual superscript number, used to point to a footnote created in an
			// earlier row.
			if (footnoteIndex != null)
			{
				string footnoteStr = footnoteIndex.HasValue ? footnoteIndex.Value.ToString() : footnoteIndex.ToString();
				textRange = paragraph.AppendText(footnoteStr);
				textRange.CharacterFormat.SubSuperScript = SubSuperScript.SuperScript;
			}
		}

		/// <summary>
		/// The range is inclusive at both ends: values equal to min or max stay black, and anything
		/// outside is red.
		/// </summary>
		private Color _getColorTextRange(double value, double min, double max)
		{
			return value < min || value > max ? Color.Red : Color.Black;
		}

		private Color _getRedIfBelowThreshold(double value, double threshold)
		{
			return value < threshold ? Color.Red : Color.Black;
		}

		/// <summary>
		/// With a null value the comparison is false, so the result is black.
		/// </summary>
		private Color _getRedIfAboveOrEqualThreshold(double? value, double threshold)
		{
			return value >= threshold ? Color.Red : Color.Black;
		}

		/// <summary>
		/// Centers the picture and scales it so its width equals the section's client width,
		/// keeping the aspect ratio. Example: a 900 pt wide picture on a 450 pt client width gets
		/// 50 percent. Pictures narrower than the page are enlarged.
		/// </summary>
		private void _addPageWidthPicture(IWSection section, FileStream imageStream)
		{
			IWParagraph paragraph = section.AddParagraph();
			paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Center;
			IWPicture picture = paragraph.AppendPicture(imageStream);
			picture.TextWrappingStyle = TextWrappingStyle.Inline;
			float scaleFactor = section.PageSetup.ClientWidth / picture.Width * 100;
			picture.WidthScale = scaleFactor;
			picture.HeightScale = scaleFactor;
		}

		/// <summary>
		/// Adds a centered inline picture that fits on one page, with optional caption text and a
		/// trailing page break in the same paragraph. A caller-supplied scaleFactor skips the
		/// fitting entirely.
		/// </summary>
		private void _addFullPagePicture(IWSection section, FileStream imageStream, int heightAbove = 0, string infoText = null, float? scaleFactor = null, bool pageBreak = true)
		{
			IWParagraph paragraph = section.AddParagraph();
			paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Center;
			IWPicture picture = paragraph.AppendPicture(imageStream);
			picture.TextWrappingStyle = TextWrappingStyle.Inline;

			float pageWidth = section.PageSetup.ClientWidth;
			// In landscape the shorter page dimension is taken as the height. In portrait
			// PageSize.Height is used directly.
			float pageHeight = section.PageSetup.Orientation == PageOrientation.Landscape ? Math.Min(section.PageSetup.PageSize.Width, section.PageSetup.PageSize.Height) : section.PageSetup.PageSize.Height;
			// heightAbove reserves space already used on the page above the picture.
			float pageHeightUsable = pageHeight - section.PageSetup.Margins.Top - section.PageSetup.Margins.Bottom - heightAbove;
			// The fit only ever shrinks: each axis stays at 100 unless the picture exceeds it, and
			// the smaller factor wins so both axes fit. Example: a 900x600 picture with 450 width
			// and 650 usable height gives 50 horizontally and 100 vertically, so 50 is used.
			if (!scaleFactor.HasValue)
			{
				float scaleFactorHor = 100;
				if (picture.Width > pageWidth)
				{
					scaleFactorHor = pageWidth / picture.Width * 100;
				}
				float scaleFactorVert = 100;
				if (picture.Height > pageHeightUsable)
				{
					scaleFactorVert = pageHeightUsable / picture.Height * 100;
				}
				scaleFactor = Math.Min(scaleFactorHor, scaleFactorVert);
			}
			picture.WidthScale = scaleFactor.Value;
			picture.HeightScale = scaleFactor.Value;

			if (!string.IsNullOrEmpty(infoText))
			{
				// The caption goes in the picture's own paragraph after a line break. Setting left
				// alignment applies to the whole paragraph, so the picture is left-aligned too
				// when a caption is present.
				paragraph.AppendText("\n");
				IWTextRange textRange = paragraph.AppendText(infoText);
				textRange.CharacterFormat.FontSize = 8;
				textRange.CharacterFormat.Italic = true;
				paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Left;
			}

			if (pageBreak)
			{
				paragraph.AppendBreak(BreakType.PageBreak);
			}
		}

		/// <summary>
		/// Lays out a one-row, two-column table: the picture on the left at 85 percent of the
		/// client width and the information text on the right at 15 percent. The picture shrinks to
		/// fit the left column and the usable height, never growing beyond 100 percent. The page
		/// height here is not adjusted for orientation.
		/// </summary>
		private void _addFullPagePictureWithInformation(IWSection section, FileStream imageStream, string informationText, int heightAbove = 0)
		{
			float pageWidth = section.PageSetup.ClientWidth;
			float pageHeight = section.PageSetup.PageSize.Height;
			float pageHeightUsable = pageHeight - section.PageSetup.Margins.Top - section.PageSetup.Margins.Bottom - heightAbove;

			IWTable table = section.AddTable();
			table.ResetCells(1, 2);
			float leftRightColumnRatio = 0.85F;
			table[0, 0].Width = pageWidth * leftRightColumnRatio;
			table[0, 1].Width = pageWidth * (1 - leftRightColumnRatio);

			IWParagraph paragraph = table[0, 0].AddParagraph();
			paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Left;
			IWPicture picture = paragraph.AppendPicture(imageStream);
			picture.TextWrappingStyle = TextWrappingStyle.Inline;

			float scaleFactorHor = 100;
			if (picture.Width > table[0, 0].Width)
			{
				scaleFactorHor = table[0, 0].Width / picture.Width * 100;
			}
			float scaleFactorVert = 100;
			if (picture.Height > pageHeightUsable)
			{
				scaleFactorVert = pageHeightUsable / picture.Height * 100;
			}
			float scaleFactor = scaleFactorHor;
			if (scaleFactorVert < scaleFactor)
			{
				scaleFactor = scaleFactorVert;
			}
			picture.WidthScale = scaleFactor;
			picture.HeightScale = scaleFactor;

			paragraph = table[0, 1].AddParagraph();
			paragraph.AppendText(informationText);
			// The page break sits inside the right-hand cell's paragraph, after the information
			// text.
			paragraph.AppendBreak(BreakType.PageBreak);
		}

		private void _savePrePostReport(string outputFileName)
		{
			_save(outputFileName, "Pre/Post Comparison Report");
		}

		private void _saveQuantitativeReport(string outputFileName)
		{
			_save(outputFileName, "Quantitative EEG Report");
		}

		/// <summary>
		/// Finalizes and writes the report. Sections are cleaned, margins set and headers added
		/// before the field updates, so word count, page references and the table of contents
		/// reflect the final layout. After the call, _wordDocument has been closed.
		/// </summary>
		private void _save(string outputFileName, string headerText)
		{
			_removeEmptySections(_wordDocument);
			_fixSectionMargins(_wordDocument);
			_ensureHeaderInAllSections(_wordDocument, headerText);
			_wordDocument.UpdateWordCount();     // word count update
			_wordDocument.UpdateDocumentFields();   // PAGEREF update
			_wordDocument.UpdateTableOfContents();    // ToC update

			using (var memoryStream = new MemoryStream())
			{
				// The document is saved to memory first and then closed, so its bytes can be
				// either copied out as they are or reopened for styling.
				_wordDocument.Save(memoryStream, FormatType.Docx);
				_wordDocument.Close();
				memoryStream.Position = 0;
				// When a template that exists on disk supplies the fonts, the saved bytes are
				// written unchanged and the restyling pass is skipped. FileMode.Create overwrites
				// any existing output file.
				if (_settingsService.UseReportTemplate && File.Exists(_settingsService.ReportTemplatePath) &&_settingsService.UseFontsFromTemplate)
				{
					using var fileStream = new FileStream(outputFileName, FileMode.Create);
					memoryStream.CopyTo(fileStream);
					return;
				}
				// Reopens the saved bytes as a new document so styles can be created and applied
				// to all existing content.
				using var wordDocument = new WordDocument(memoryStream, FormatType.Docx);
				_ensureStyles(wordDocument);
				_applyStylesToExistingContent(wordDocument);

				// Fields are refreshed again on the reloaded document, since restyling can change
				// the text flow that page references and the table of contents depend on.
				wordDocument.UpdateWordCount();     // word count update
				wordDocument.UpdateDocumentFields();   // PAGEREF update
				wordDocument.UpdateTableOfContents();    // ToC update

				using FileStream newFileStream = new FileStream(outputFileName, FileMode.Create);
				wordDocument.Save(newFileStream, FormatType.Docx);
			}
		}

		/// <summary>
		/// Builds a table with a header row and a "Site" label column, so its size is (rows + 1) by
		/// (columns + 1). Example: 19 sites and 4 bands give a 20 by 5 table. All text is 9 pt.
		/// </summary>
		private void _AddSpectrumTable(ReportTabularInformation spectrumData, IWSection section)
		{
			int numOfColumns = spectrumData.ColumnNames.Count;
			int numOfRows = spectrumData.RowLabels.Count;

			IWTable table = section.AddTable();
			table.ResetCells(numOfRows + 1, numOfColumns + 1);

			var cell = table[0, 0];
			IWParagraph paragraph = cell.AddParagraph();
			paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
			paragraph.AppendText("Site").CharacterFormat.FontSize = 9;

			for (int i = 0; i < numOfRows; i++)
			{
				cell = table[i + 1, 0];
				cell.AddParagraph().AppendText(spectrumData.RowLabels[i]).CharacterFormat.FontSize = 9;
			}

			for (var i = 0; i < numOfColumns; i++)
			{
				cell = table[0, i + 1];
				cell.AddParagraph().AppendText(spectrumData.ColumnNames[i]).CharacterFormat.FontSize = 9;
			}

			for (var i = 0; i < numOfColumns; i++)
			{
				for (var j = 0; j < numOfRows; j++)
				{
					cell = table[j + 1, i + 1];
					// TableData is indexed by column first and then row, so TableData[i][j] fills
					// table row j + 1, column i + 1. Values show three decimals.
					cell.AddParagraph().AppendText(spectrumData.TableData[i][j].ToString("0.000"))
						.CharacterFormat.FontSize = 9;

					if (spectrumData.IsZScoreData)
					{
						// set cell background based on zscore for site (rowIndex)
						_palette.GetColorByValue(spectrumData.TableData[i][j], out System.Windows.Media.Color color);
						cell.CellFormat.BackColor = Color.FromArgb(color.A, color.R, color.G, color.B);
					}
				}
			}
		}

		/// <summary>
		/// Writes the conclusion: the z-score summary always comes first, then peak alpha, absolute
		/// power norms and power ratio norms. When Evaluation is null, only the z-score part is
		/// written. Headings are one level deeper when the report holds several recordings.
		/// </summary>
		private void _addConclusion(ReportSettings settings, IWSection section, bool multipleReport)
		{
			IWParagraph paragraph;
			var headingLevel = multipleReport ? 3 : 2;

			// Z-Score Summary
			_addZScoreSummary(settings, section, out paragraph, headingLevel, "Summary Z-Score");

			if(settings.Evaluation == null)
			{
				return;
			}

			// Peak Alpha Frequency
			if (settings.Evaluation.O1PeakAlpha != null && settings.Evaluation.O1PeakAlpha.Result != PeakAlphaResult.NotApplicable)
			{
				paragraph = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
				paragraph.AppendText("Peak Alpha Frequency");
				if (settings.AbsolutePowerSpectrumImagesStacked != null)
				{
					paragraph = SfFormattingHelper.AddTextParagraph(section);
					paragraph.ParagraphFormat.HorizontalAlignment = SyncfusionWord.HorizontalAlignment.Center;
					var images = new O1O2ImageInformation(settings.AbsolutePowerSpectrumImagesStacked);
					IWPicture picture;
					// The O1 and O2 spectrum images go into the same centered paragraph, so they
					// sit side by side at 80 percent. Each stream is closed right after
					// AppendPicture.
					using (var stream = new FileStream(images.O1FilePath, FileMode.Open))
					{
						picture = paragraph.AppendPicture(stream);
					}

					picture.HeightScale = 80;
					picture.WidthScale = 80;
					using (var stream = new FileStream(images.O2FilePath, FileMode.Open))
					{
						picture = paragraph.AppendPicture(stream);
					}

					picture.HeightScale = 80;
					picture.WidthScale = 80;
				}

				var paragraphString = new StringBuilder();
				// The honorific is chosen from IsFemale alone, before the full name.
				paragraphString.Append(settings.RecordingInfo.IsFemale ? "Ms. " : "Mr. ");
				paragraphString.Append(settings.RecordingInfo.FullName);
				paragraphString.Append("'s eyes closed peak alpha analysis results are as follows:");
				paragraph = SfFormattingHelper.AddTextParagraph(section);
				paragraph.AppendText(paragraphString.ToString());

				paragraph = SfFormattingHelper.AddTextParagraph(section);
				_addPeakAlphaResult("O1", settings.Evaluation.O1PeakAlpha, paragraph);

				paragraph = SfFormattingHelper.AddTextParagraph(section);
				_addPeakAlphaResult("O2", settings.Evaluation.O2PeakAlpha, paragraph);

				paragraph = SfFormattingHelper.AddTextParagraph(section);
				paragraphString.Clear();
				paragraphString.Append("Normal peak alpha ranges from 8-12 Hz in adults and children 10 years of age or older. ");
				paragraphString.Append("Peak alpha is the idling rhythm of the brain and is an indicator of processing speed. ");
				paragraphString.Append("Slow alpha has been associated with depressive symptoms, brain fog, concentration and attentional problems. ");
				paragraphString.Append("Fast alpha has been associated with anxiety, mania, ruminations, perseverations, obsessions and insomnia. ");
				paragraph.AppendText(paragraphString.ToString());
			}

			// Absolute Power Norms
			if (settings.Evaluation.PowerNormResults.GeneralResult == AllPowerNormsResult.Calculated)
			{
				paragraph = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
				paragraph.AppendText("Absolute Power Norms");
				var powerNormResult = new ReportAbsolutePowerNormResult(settings.Evaluation.PowerNormResults.BandResults);
				powerNormResult.AddToDocumentSection(section);
			}

			// Power Ratio Norms
			paragraph = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
			paragraph.AppendText("Power Ratio Norms");
			switch (settings.Evaluation.PowerRatioNormResults.GeneralResult)
			{
				// Not applicable for this condition
				case AllPowerRatiosNormsResult.NotApplicableCondition:
					paragraph = SfFormattingHelper.AddTextParagraph(section);
					paragraph.AppendText("Not applicable for this condition.");
					break;
				// Patient Age is outside the norm limits
				case AllPowerRatiosNormsResult.NotApplicableAge:
					paragraph = SfFormattingHelper.AddTextParagraph(section);
					int age = settings.Evaluation.PowerRatioNormResults.Results.AgeAtRecording;
					paragraph.AppendText("Patient Age (" + age + ") is outside the norm limits.");
					break;
				case AllPowerRatiosNormsResult.Calculated:
					var powerRatioResult = new ReportPowerRatioResult(settings.Evaluation.PowerRatioNormResults.Results);
					powerRatioResult.AddToDocumentSection(section);
					break;
				default:
					// Any other result value throws, so a new enum member needs its own case here.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Always assigns the out paragraph, even on the early returns. With no head maps it is an
		/// empty text paragraph. When the first map carries alternate text, that text replaces all
		/// images. Otherwise the code reads ZScoredSummaryHeadMaps[0] and [1] and head maps 0 to 2,
		/// so fewer entries throw on indexing.
		/// </summary>
		public void _addZScoreSummary(ReportSettings settings, IWSection section, out IWParagraph paragraph, int headingLevel, string heading)
		{
			var headMaps = settings.ZScoredHeadMaps;
			if (CollectionHelper.IsNullOrEmpty(headMaps))
			{
				paragraph = SfFormattingHelper.AddTextParagraph(section);
				return;
			}

			if (!CollectionHelper.IsNullOrEmpty(headMaps[0].AlternateText))
			{
				paragraph = SfFormattingHelper.AddTextParagraph(section);
				paragraph.AppendText(headMaps[0].AlternateText);
				return;
			}

			// heading
			paragraph = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
			paragraph.AppendText(heading);

			// Both summary head map sets use the same legend box image, one heading level below
			// the summary heading.
			_addZScoreSummaryHeadMaps(settings.ZScoredSummaryHeadMaps[0], settings.ZScoredSummaryLegendBoxPath, section, headingLevel + 1);
			_addZScoreSummaryHeadMaps(settings.ZScoredSummaryHeadMaps[1], settings.ZScoredSummaryLegendBoxPath, section, headingLevel + 1);

			// page break
			paragraph = section.AddParagraph();
			paragraph.AppendBreak(BreakType.PageBreak);

			// The three range head map sets are split two and one by page breaks. Only the first
			// passes "µV²" as its unit text.
			_addZScoreRangeHeadMaps(headMaps[0], section, headingLevel, string.Empty, "µV²", false);
			_addZScoreRangeHeadMaps(headMaps[1], section, headingLevel, string.Empty, string.Empty, false);

			// page break
			paragraph = section.AddParagraph();
			paragraph.AppendBreak(BreakType.PageBreak);

			_addZScoreRangeHeadMaps(headMaps[2], section, headingLevel, string.Empty, string.Empty, true);
		}
	}
}
