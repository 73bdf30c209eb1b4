/*
 * Appends report content to Syncfusion DocIO Word sections: z-score and absolute head-map grids, a
 * summary row with a legend, tagged image tables, spectrum images with per-band peak frequencies,
 * rows of images, and AI image results with footnotes and recommendations. It also writes the
 * general-information, clinician and header content. Every method adds paragraphs or tables to the
 * end of the section it writes to, so the order in which callers invoke them is the order the
 * content appears. The page-level methods all write into _wordDocument.Sections[0]. Images are
 * read through FileStream with FileMode.Open, so a missing file throws and stops the build midway.
 */
#region Using Directives

using Accord;
using Nordenix.Report;
using Nordenix.Common.Cloud;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Eeg;

using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;


using Syncfusion.Drawing;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

using Nordenix.PowerReportSfNet5.Helpers;
#endregion Using Directives

namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : NordenixPowerReportBase
    {
        #region Private Functions

        /// <summary>
        /// Lays out a pair of head maps in each column. The top row shows the z-scored image from
        /// FolderName with its title and z range. The bottom row shows the image with the same file
        /// name from AbsoluteImagesFolder, with its absolute range. Titles, FileNames and
        /// AbsoluteRanges are read at the same index as ZScoreRanges, so each must hold at least
        /// ZScoreRanges.Count entries.
        /// </summary>
        private void _addZScoreRangeHeadMaps(ZScoredHeadMapImageInformation zScoredHeadMapInformation, IWSection section, int headingLevel, string topImageUnit, string bottomImageUnit, bool isPowerRatio = false)
        {
            var paraG = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
            paraG.AppendText(zScoredHeadMapInformation.Title);
            if (!CollectionHelper.IsNullOrEmpty(zScoredHeadMapInformation.TextAfterTitle))
            {
                paraG = section.AddParagraph();
                paraG.AppendText(zScoredHeadMapInformation.TextAfterTitle);
            }
            // ZScoreRanges decides how many maps are drawn. Capacity is 9 in one table, or 12 in
            // two tables of 6 for power ratios, so ranges beyond that are never placed.
            var nTopMaps = zScoredHeadMapInformation.ZScoreRanges.Count;
            var nMapsPerRow = isPowerRatio ? 6 : 9;
            var nRowGroups = isPowerRatio ? 2 : 1;
            // Integer division over a 495-point row: 495 / 9 gives 55 points per column and 495 /
            // 6 gives 82, leaving a few points of the row unused.
            var columnWidth = 495 / nMapsPerRow;
            // iMap runs across both row groups, so the second power-ratio table continues where
            // the first one stopped, e.g. with maps 6 to 11.
            var iMap = 0;

            for (int rowGroup = 0; rowGroup < nRowGroups; rowGroup++)
            {
                // Each row group is its own left-aligned table with a text-and-image row on top
                // and its absolute counterpart below.
                var table = section.AddTable();
                table.TableFormat.HorizontalAlignment = RowAlignment.Left;
                var nRows = 2; // rows: text (title/units), header map

                // ResetCells builds the full 2 by nMapsPerRow grid up front. When fewer maps
                // remain, the trailing cells stay empty and never get columnWidth assigned.
                table.ResetCells(nRows, nMapsPerRow);

                for (int column = 0; column < nMapsPerRow; column++)
                {
                    // Running out of maps ends the columns of this table only. For power ratios
                    // the outer loop still adds the second table and its spacer, which then stay
                    // empty.
                    if (iMap >= nTopMaps)
                    {
                        break;
                    }

                    var headMapHorizontalAlignment = isPowerRatio ? HorizontalAlignment.Center : HorizontalAlignment.Left;
                    var cell = table[0, column];
                    cell.Width = columnWidth;
                    cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                    paraG = cell.AddParagraph();
                    paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                    var headMapTitle = zScoredHeadMapInformation.Titles[iMap];
                    var rangeTopTitleParagraphText = paraG.AppendText(headMapTitle);
                    // Longer titles drop to 6 points to fit the narrow column: a 13-character
                    // title gets 6 points and a 12-character one gets 8.
                    rangeTopTitleParagraphText.CharacterFormat.FontSize = headMapTitle.Length > 12 ? 6 : 8;
                    rangeTopTitleParagraphText.CharacterFormat.Bold = true;

                    // parts of image
                    paraG = cell.AddParagraph();
                    paraG.ParagraphFormat.HorizontalAlignment = headMapHorizontalAlignment;
                    paraG.ParagraphFormat.LeftIndent = 0;

                    // Each stream is only needed while AppendPicture reads it. The nested using
                    // keeps this top stream open until the bottom image has been added too.
                    using (var fileImageStream = new FileStream(Path.Combine(zScoredHeadMapInformation.FolderName, zScoredHeadMapInformation.FileNames[iMap]), FileMode.Open))
                    {
                        var imageMap = paraG.AppendPicture(fileImageStream);
                        imageMap.TextWrappingStyle = TextWrappingStyle.Inline;
                        imageMap.Height = 50;
                        imageMap.Width = 50;

                        // units thigny
                        var range = zScoredHeadMapInformation.ZScoreRanges[iMap];

                        paraG = cell.AddParagraph();
                        paraG.ParagraphFormat.HorizontalAlignment = headMapHorizontalAlignment;
                        // Z ranges print with two decimals, e.g. Min -1.5 and Max 2.25 give "-1.50
                        // to 2.25" followed by topImageUnit.
                        var rangeTop = paraG.AppendText(range.Min.ToString("0.00") + " to " + range.Max.ToString("0.00") + " " + topImageUnit);
                        rangeTop.CharacterFormat.FontSize = 8;

                        // BOTTOM
                        cell = table[1, column];
                        cell.Width = columnWidth;
                        cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                        paraG = cell.AddParagraph();
                        paraG.ParagraphFormat.HorizontalAlignment = headMapHorizontalAlignment;
                        paraG.ParagraphFormat.LeftIndent = 0;

                        using (var fileImageStreamAbsolute = new FileStream(Path.Combine(zScoredHeadMapInformation.AbsoluteImagesFolder, zScoredHeadMapInformation.FileNames[iMap]), FileMode.Open))
                        {
                            var imageMapBottom = paraG.AppendPicture(fileImageStreamAbsolute);
                            imageMapBottom.TextWrappingStyle = TextWrappingStyle.Inline;
                            imageMapBottom.Height = 50;
                            imageMapBottom.Width = 50;

                            var rangeAbsolute = zScoredHeadMapInformation.AbsoluteRanges[iMap];

                            paraG = cell.AddParagraph();
                            paraG.ParagraphFormat.HorizontalAlignment = headMapHorizontalAlignment;
                            // Absolute ranges use one decimal, e.g. 3.14 and 12 print as "3.1 to
                            // 12.0" followed by bottomImageUnit.
                            var rangeBottom = paraG.AppendText(rangeAbsolute.Min.ToString("0.0") + " to " + rangeAbsolute.Max.ToString("0.0") + " " + bottomImageUnit);
                            rangeBottom.CharacterFormat.FontSize = 8;

                            // This is the only place iMap advances, after both images and both
                            // range lines are written, so top and bottom always describe the same
                            // map.
                            iMap++;

                        }
                    }
                }
                // Layouts that are not power ratios have a single table and stop here without a
                // spacer paragraph.
                if (nRowGroups < 2)
                {
                    break;
                }

                // For power ratios a short text paragraph follows each table, including the last
                // one, keeping the two tables apart in the document flow.
                paraG = section.AddParagraph();
                paraG.AppendText("   ");
            }
        }

        /// <summary>
        /// Adds one borderless row of up to five 100-point head maps, followed by a legend image in
        /// the sixth cell. The heading paragraph is added even when Title is empty, which leaves an
        /// empty heading.
        /// </summary>
        public void _addZScoreSummaryHeadMaps(ZScoredHeadMapImageInformation zScoredHeadMapInformation, string legendBoxPath, IWSection section, int headingLevel)
        {
            var paraG = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
            if (!CollectionHelper.IsNullOrEmpty(zScoredHeadMapInformation.Title))
            {
                paraG.AppendText(zScoredHeadMapInformation.Title);
            }
            if (!CollectionHelper.IsNullOrEmpty(zScoredHeadMapInformation.TextAfterTitle))
            {
                paraG = section.AddParagraph();
                paraG.AppendText(zScoredHeadMapInformation.TextAfterTitle);
            }
            // Titles and FileNames are indexed in step with the maps placed, so each needs at
            // least as many entries as maps shown.
            var nTopMaps = zScoredHeadMapInformation.ZScoreRanges.Count;
            var nMapsPerRow = 6;
            var iMap = 0;

            var table = section.AddTable();
            table.TableFormat.HorizontalAlignment = RowAlignment.Left;
            table.TableFormat.Borders.BorderType = BorderStyle.None;

            var nRows = 1;

            table.ResetCells(nRows, nMapsPerRow);

            // The loop stops one column early to reserve the last cell for the legend. At most
            // five maps appear, even when more ranges are supplied.
            for (int column = 0; column < nMapsPerRow-1; column++)
            {
                if (iMap >= nTopMaps)
                {
                    break;
                }

                var headMapHorizontalAlignment = HorizontalAlignment.Left;
                var cell = table[0, column];
                cell.Width = 90;
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                paraG = cell.AddParagraph();
                paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                var headMapTitle = zScoredHeadMapInformation.Titles[iMap];
                var rangeTopTitleParagraphText = paraG.AppendText(headMapTitle);
                rangeTopTitleParagraphText.CharacterFormat.FontSize = 8;
                rangeTopTitleParagraphText.CharacterFormat.Bold = true;

                // parts of image
                paraG = cell.AddParagraph();
                paraG.ParagraphFormat.HorizontalAlignment = headMapHorizontalAlignment;
                paraG.ParagraphFormat.LeftIndent = 0;

                using (var fileImageStream = new FileStream(Path.Combine(zScoredHeadMapInformation.FolderName, zScoredHeadMapInformation.FileNames[iMap]), FileMode.Open))
                {
                    var imageMap = paraG.AppendPicture(fileImageStream);
                    imageMap.TextWrappingStyle = TextWrappingStyle.Inline;
                    imageMap.Height = 100;
                    imageMap.Width = 100;
                    iMap++;
                }
            }
            // The legend is added even when no maps were placed, so legendBoxPath must point to an
            // existing file.
            var cellLegend = table[0, nMapsPerRow-1];
            cellLegend.Width = 35;
            cellLegend.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
            paraG = cellLegend.AddParagraph();
            paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            paraG.ParagraphFormat.LeftIndent = 0;
            using (var fileImageStream = new FileStream(legendBoxPath, FileMode.Open))
            {
                var imageMap = paraG.AppendPicture(fileImageStream);
                imageMap.TextWrappingStyle = TextWrappingStyle.Inline;
                imageMap.Height = 100;
                imageMap.Width = 30;
            }
        }

        /// <summary>
        /// Reduces a z-score range to its more extreme endpoint and maps it to a color band.
        /// All-positive ranges use Max and all-negative ranges use Min. Ranges that straddle zero
        /// use whichever end has the larger magnitude, and a tie goes to Min.
        /// </summary>
        private Syncfusion.Drawing.Color _getZScoreColor(DoubleRange range)
        {
            double val;

            if (range.Min >= 0)
            {
                val = range.Max;
            }
            else if (range.Max < 0)
            {
                val = range.Min;
            }
            else
            {
                // E.g. for -2.5 to 1.0, 1.0 is not above 2.5, so val is -2.5, which falls in the
                // light-blue band.
                val = range.Max > Math.Abs(range.Min) ? range.Max : range.Min;
            }

            // Bands: val of 3 or more is red, 1.75 up to 3 is orange, above -1.75 is light green,
            // above -2.99 is light blue, and -2.99 or below is blue. At the boundaries, 1.75 is
            // orange and -1.75 is light blue.
            if (val >= 3.0)
                return Syncfusion.Drawing.Color.Red;
            else if (val >= 1.75)
                return Syncfusion.Drawing.Color.Orange;
            else if (val > -1.75)
                return Syncfusion.Drawing.Color.LightGreen;
            else if (val > -2.99)
                return Syncfusion.Drawing.Color.LightBlue;
            else
                return Syncfusion.Drawing.Color.Blue;
        }

        /// <summary>
        /// Builds a two-column table with one row per tag: a bold 16-point tag on the left and its
        /// image on the right. FileNames is read at the row index, so it needs at least Tags.Count
        /// entries.
        /// </summary>
        private void _addMultiImageAndTagTable(MultiImageTagInformation imageAndTagInformation, IWSection section)
        {
            var nRows = imageAndTagInformation.Tags.Count;

            var table = section.AddTable();
            table.ResetCells(nRows, 2);
            for (int row = 0; row < nRows; row++)
            {
                var cell = table[row, 0];
                cell.Width = 70;

                var paraG = cell.AddParagraph();
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                paraG.ParagraphFormat.LeftIndent = 0;

                var text = paraG.AppendText(imageAndTagInformation.Tags[row]);
                text.CharacterFormat.FontSize = 16;
                text.CharacterFormat.Bold = true;

                cell = table[row, 1];
                cell.Width = 400;
                cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                paraG = cell.AddParagraph();
                paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                paraG.ParagraphFormat.LeftIndent = 0;

                using (var fileImageStream = new FileStream(Path.Combine(imageAndTagInformation.FolderName, imageAndTagInformation.FileNames[row]), FileMode.Open, FileAccess.Read))
                {
                    var image = paraG.AppendPicture(fileImageStream);

                    var leftPadding = cell.CellFormat.Paddings.Left;
                    var rightPadding = cell.CellFormat.Paddings.Right;

                    // The width left for the picture is the 400-point cell width minus the cell's
                    // own left and right padding.
                    float cellAvailableWidth = cell.Width - leftPadding - rightPadding;

                    float maxHeight = 150;

                    float widthScale = cellAvailableWidth / image.Width;
                    float heightScale = maxHeight / image.Height;
                    // Takes the tighter of the two limits so the picture keeps its aspect ratio.
                    // E.g. with 390 points free, a 600 by 300 image gives 0.65 by width and 0.5 by
                    // height, so the scale is 0.5 and the result is 300 by 150.
                    float scale = Math.Min(widthScale, heightScale);

                    // Capping at 1 means images smaller than both limits keep their own size and
                    // are never enlarged.
                    scale = Math.Min(scale, 1f);

                    image.Width *= scale;
                    image.Height *= scale;
                    image.TextWrappingStyle = TextWrappingStyle.Inline;

                }
            }
        }

        /// <summary>
        /// Ceiling division of nItems by nItemPerRow: 5 items at 2 per row give 2 full rows plus 1,
        /// so 3, while 4 items give exactly 2. nItemPerRow must be non-zero.
        /// </summary>
        private int _calcNOfRows(int nItemPerRow, int nItems)
        {
            var nRows = nItems / nItemPerRow;
            if (nItems % nItemPerRow != 0)
            {
                return nRows + 1;
            }
            return nRows;
        }

        /// <summary>
        /// Places two spectra per table row in a 4-column layout: an image cell, then a cell
        /// listing each band's peak frequency, and the same pair again. PeakFrequencies is indexed
        /// by spectrum and then band, so each entry needs at least as many values as the band
        /// definition has bands.
        /// </summary>
        private void _addSpectrumImageGroup(SpectrumImageInformation spectrumImageInformation, IWSection section)
        {
            var nItems = spectrumImageInformation.FileNames.Count;
            var nRows = _calcNOfRows(2, nItems);
            var table = section.AddTable();
            table.ResetCells(nRows, 4);

            // The band labels come from the band definition, not from the spectrum data, so labels
            // and PeakFrequencies values are paired purely by position.
            var bandDef = BandDefinition.NordenixBandDefinitions();
            var nBands = bandDef.Bands.Count;

            var ii = 0;
            for (int row = 0; row < nRows; row++)
            {
                for (int col = 0; col < 2; col++)
                {
                    var cell = table[row, col * 2];
                    cell.Width = 155;

                    var paraG = cell.AddParagraph();
                    cell.CellFormat.VerticalAlignment = VerticalAlignment.Middle;
                    paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    paraG.ParagraphFormat.LeftIndent = 0;
                    // An odd count leaves the second slot of the last row empty. Both of its cells
                    // get "<>" instead of an image and frequencies.
                    if (ii < nItems)
                    {
                        using (var fileImageStream = new FileStream(Path.Combine(spectrumImageInformation.FolderName, spectrumImageInformation.FileNames[ii]), FileMode.Open))
                        {
                            var image = paraG.AppendPicture(fileImageStream);
                            image.TextWrappingStyle = TextWrappingStyle.Inline;
                            image.Height = 110;
                            image.Width = 150;
                        }
                    }
                    else
                    {
                        paraG.AppendText("<>");
                    }

                    cell = table[row, col * 2 + 1]; // next column
                    cell.Width = 70;
                    if (ii < nItems)
                    {
                        for (int bandI = 0; bandI < nBands; bandI++)
                        {
                            var paraR = cell.AddParagraph();
                            paraR.ParagraphFormat.AfterSpacing = 0;
                            paraR.ParagraphFormat.BeforeSpacing = 0;
                            // Each line reads as label = value, using the default string form of
                            // the peak frequency. There is one 8-point paragraph per band with no
                            // spacing before or after.
                            var peakFreqTitle = bandDef.Bands[bandI].Label + " = " + spectrumImageInformation.PeakFrequencies[ii][bandI];
                            var peakFreq = paraR.AppendText(peakFreqTitle); // freq
                            peakFreq.CharacterFormat.FontSize = 8;
                        }
                        // ii advances only after the frequency cell is filled, so the image and
                        // the list beside it always refer to the same spectrum.
                        ii++;
                    }
                    else
                    {
                        cell.AddParagraph().AppendText("<>");
                    }

                }
            }
        }

        // imagePerLine: start with small images for spectrum per electrode (7), and have 2 images per line
        private void _addImageGroup(MultiImageInformation multiImageInformation, IWSection section, int imagePerLine = 2, int scale = 70)
        {
            // Each line is a centered paragraph of imagePerLine inline pictures. nLines is the
            // ceiling of size / imagePerLine, e.g. 7 images at 2 per line give 4 lines, with one
            // picture on the last.
            var size = multiImageInformation.FileNames.Count;
            var divideBy = size / imagePerLine;
            var nLines = size % imagePerLine == 0 ? divideBy : divideBy + 1;

            int iImg = 0;
            IWParagraph? paraG = null;
            for (int iLine = 0; iLine < nLines; iLine++)
            {
                paraG = section.AddParagraph();
                paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                for (int iI = 0; iI < imagePerLine; iI++)
                {
                    // HeightScale and WidthScale are percentages, so the default of 70 shows each
                    // picture at 70% of its own size.
                    using (var inputs = new FileStream(Path.Combine(multiImageInformation.FolderName, multiImageInformation.FileNames[iImg]), FileMode.Open))
                    {
                        var view1 = paraG.AppendPicture(inputs);
                        view1.TextWrappingStyle = TextWrappingStyle.Inline;
                        view1.HeightScale = scale;
                        view1.WidthScale = scale;
                    }
                    iImg++;
                    // Leaves the partial last line once every file has been used, so FileNames is
                    // never read past its end.
                    if (iImg == multiImageInformation.FileNames.Count)
                    {
                        break;
                    }
                }
            }

            // With no files, no paragraph is created and paraG stays null, so no page break is
            // added.
            paraG?.AppendBreak(BreakType.PageBreak);
        }

        /// <summary>
        /// Renders each AI image result as a heading and a borderless table, followed by optional
        /// summary sections, and returns how many footnotes it added. Results are awaited one by
        /// one, so their content lands in list order.
        /// </summary>
        private async Task<int> _addAIImageGroup(AIImageResult aiImageResults, WordDocument wordDocument, IWSection section, int headingLevel, int scale = 70)
        {
            int footnoteCount = 0;
            var size = aiImageResults.AIImageResultInformations.Count;
            var countAiImageResults = 0;

            while (countAiImageResults < size)
            {
                var aiImageResult = aiImageResults.AIImageResultInformations[countAiImageResults];

                // Heading for the current AIImageResult
                var aiImageResultHeading = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
                aiImageResultHeading.AppendText(aiImageResult.Title);
                aiImageResultHeading.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;

                var table = section.AddTable();

                // if either the image or the text is missing
                var isAdditionalImageMissing = string.IsNullOrEmpty(aiImageResult.AdditionalImageFilePath);
                var isTextMissing = string.IsNullOrEmpty(aiImageResult.InformationText);
                var isFootnoteMissing = string.IsNullOrEmpty(aiImageResult.Footnote);

                // A second row is needed only when both the extra image and the text exist: row 0
                // then holds the two images and row 1 holds the text across 500 points. Otherwise
                // a single row holds the main image and, in its right cell, whichever of the two
                // exists.
                if (isAdditionalImageMissing || isTextMissing)
                {
                    // Create a new row
                    table.ResetCells(1, 2);

                    // Set the width of each cell
                    table[0, 0].Width = 200;
                    table[0, 1].Width = 300;
                }
                else
                {
                    // Create a new row
                    table.ResetCells(2, 2);

                    // Set the width of each cell
                    table[0, 0].Width = 200;
                    table[0, 1].Width = 300;

                    table[1, 0].Width = 500;
                }

                table.TableFormat.Borders.BorderType = BorderStyle.None;

                var aiImagePara = table[0, 0].AddParagraph();
                aiImagePara.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                // The main image at FilePath is always inserted, so it must exist even when
                // everything else is missing.
                using (var imageFileStream = new FileStream(aiImageResult.FilePath, FileMode.Open))
                {
                    var image = aiImagePara.AppendPicture(imageFileStream);
                    image.TextWrappingStyle = TextWrappingStyle.Inline;
                    image.HeightScale = scale;
                    image.WidthScale = scale;
                }


                if (!isAdditionalImageMissing)
                {
                    using (var imageFileStream = new FileStream(aiImageResult.AdditionalImageFilePath, FileMode.Open))
                    {
                        var paragraph = table[0, 1].AddParagraph();
                        var image = paragraph.AppendPicture(imageFileStream);
                        image.TextWrappingStyle = TextWrappingStyle.Inline;
                        // Scaled unevenly, to 40% of its width and 30% of its height.
                        image.HeightScale = 30;
                        image.WidthScale = 40;
                    }
                }

                if (!isTextMissing)
                {
                    // The text goes beside the main image when there is no extra image, and below
                    // both images in row 1 otherwise.
                    var informationParagraph = isAdditionalImageMissing ? table[0, 1].AddParagraph() : table[1, 0].AddParagraph();
                    informationParagraph.AppendText(aiImageResult.InformationText);
                    // A footnote is only added after existing text, so a footnote without
                    // InformationText is dropped and not counted. InformationTextAfterSuperscript
                    // follows the footnote marker and is written only when a footnote exists.
                    if (!isFootnoteMissing)
                    {
                        IWFootnote footnote = informationParagraph.AppendFootnote(FootnoteType.Footnote);

                        footnote.TextBody.AddParagraph().AppendText(aiImageResult.Footnote);
                        footnoteCount++;
                        informationParagraph.AppendText(aiImageResult.InformationTextAfterSuperscript);
                    }
                    informationParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Justify;
                }

                // Results with a summary get a Results heading one level deeper and never trigger
                // the periodic page break below.
                var nfaiSummary = aiImageResult.NFAISummary;
                if (nfaiSummary != null)
                {
                    var resultsHeading = SfFormattingHelper.AddHeadingParagraph(section, headingLevel+1);
                    resultsHeading.AppendText("Results");

                    // The summary text is passed to the document object rather than to section.
                    await wordDocument.InsertMarkdownIntoDocument(nfaiSummary.SummaryText);

                    var hasNfbRecs = !string.IsNullOrEmpty(nfaiSummary.NFBRecommendation?.RecommendationHtml);
                    var hasStimRecs = !string.IsNullOrEmpty(nfaiSummary.StimRecommendation?.RecommendationFormatted);

                    // The recommendations heading appears only if at least one of the two
                    // recommendation texts is non-empty. Both flags are passed along with
                    // headingLevel + 2.
                    if (hasNfbRecs || hasStimRecs)
                    {
                        var protocolRecommendationsHeading = SfFormattingHelper.AddHeadingParagraph(section, headingLevel+1);
                        protocolRecommendationsHeading.AppendText("Protocol Recommendations");

                        await _addProtocolRecommendationSection(nfaiSummary, hasNfbRecs, hasStimRecs, wordDocument, section, headingLevel + 2);
                    }
                }
                else if ((countAiImageResults + 1) % 3 == 0)
                {
                    // Reached for results without a summary when countAiImageResults + 1 is a
                    // multiple of 3, so after the 3rd, 6th and 9th result. Results that have a
                    // summary still count toward that position.
                    IWParagraph para = section.AddParagraph();
                    para.AppendBreak(BreakType.PageBreak);                    
                }

                countAiImageResults++;
            }

            return footnoteCount;
        }
        #endregion

        #region Common Helper Functions

        /// <summary>
        /// Writes the General Information page into the first section. It covers the introduction,
        /// instrumentation text, montage and condition sentences, the 10-20 diagram, two
        /// placeholder subsections and a closing page break. reportSettingsList must hold at least
        /// one entry, since index 0 is read unconditionally.
        /// </summary>
        private void _AddGeneralInformation(List<ReportSettings> reportSettingsList)
        {
            var paraG = SfFormattingHelper.AddHeadingParagraph(_wordDocument.Sections[0], 1);
            paraG.AppendText("General Information");

            paraG = SfFormattingHelper.AddHeadingParagraph(_wordDocument.Sections[0], 2);
            paraG.AppendText("Introduction");
            paraG = SfFormattingHelper.AddTextParagraph(_wordDocument.Sections[0]);
            var text = "The QEEG is a test that quantifies (Q) the electroencephalography (EEG), or electrical activity, generated by the brain of the individual to absolute power, relative power and power ratio statistics in order to determine power distribution within the human brain. ";
            paraG.AppendText(text);
            text = "The QEEG data is used to generate data in the delta, theta, alpha, alpha1, alpha2, beta, beta1, beta2, beta3, high beta and gamma frequency bands. The frequency range analyzed is measured from 1 - 64 hertz (Hz).";
            paraG.AppendText(text + "\n");

            paraG = SfFormattingHelper.AddHeadingParagraph(_wordDocument.Sections[0], 2);
            paraG.AppendText("Instrumentation and Methods");
            // Channel count, sampling rate and device type come only from the first entry, even
            // when several recordings are described.
            var reportSettings = reportSettingsList[0];

            paraG = SfFormattingHelper.AddTextParagraph(_wordDocument.Sections[0]);
            text = $"A {reportSettings.RecordingInfo.ChannelCount}-channel continuous {reportSettings.RecordingInfo.SamplingRate} sample per second EEG was recorded using a {reportSettings.RecordingInfo.DeviceType}. ";
            paraG.AppendText(text);
            text = "All electrode locations are based on the international 10-20 system. ";
            paraG.AppendText(text);
            text = "All EEG sites were confirmed to have less than 5 kilo-ohms resistance values. ";
            paraG.AppendText(text);
            text = "EEG was recorded in two passive conditions where the subject does not engage in any activity. ";
            paraG.AppendText(text);
            text = "The data was analyzed using the NordeNix EEG Analysis Program. ";
            paraG.AppendText(text);
            // A single recording gets singular wording. Several recordings get montage and
            // condition sentences built from the whole list.
            if (reportSettingsList.Count == 1)
            {
                text = "Data was analyzed in " + reportSettingsList[0].AnalysisInfo.Montage + " montage. ";
                paraG.AppendText(text + "\n");
                text = "The condition is " + reportSettingsList[0].RecordingInfo.Condition + ".";
                paraG.AppendText(text);
            }
            else
            {
                // Each montage is compared to the first one with Equals. A single difference
                // switches to listing every montage, duplicates included.
                bool isSameMontage = true;
                for (int i = 1; i < reportSettingsList.Count; i++)
                {
                    if (!reportSettingsList[i].AnalysisInfo.Montage.Equals(reportSettingsList[0].AnalysisInfo.Montage))
                    {
                        isSameMontage = false;
                        break;
                    }
                }
                if (isSameMontage)
                {
                    text = "Data was analyzed in " + reportSettingsList[0].AnalysisInfo.Montage + " montage. ";
                    paraG.AppendText(text + "\n");
                }
                else
                {
                    // Montages are comma-joined in list order, e.g. A, A, B produce "Data was
                    // analyzed in A, A, B montages."
                    var montageString = "";
                    for (int i = 0; i < reportSettingsList.Count; i++)
                    {
                        montageString += reportSettingsList[i].AnalysisInfo.Montage;
                        if (i != reportSettingsList.Count - 1)
                        {
                            montageString += ", ";
                        }
                    }
                    text = "Data was analyzed in " + montageString + " montages. ";
                    paraG.AppendText(text + "\n");
                }

                // With several recordings, all conditions are listed in full even when they
                // repeat, e.g. A and B give "The conditions are A, B."
                var conditionString = "";
                for (int i = 0; i < reportSettingsList.Count; i++)
                {
                    conditionString += reportSettingsList[i].RecordingInfo.Condition;
                    if (i != reportSettingsList.Count - 1)
                    {
                        conditionString += ", ";
                    }
                }
                text = "The conditions are " + conditionString + ".";
                paraG.AppendText(text + "\n");
            }

            // eeg 1020 diagram
            paraG = _wordDocument.Sections[0].AddParagraph();
            paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            // The diagram is read from Resources/EEG1020.png beside the executing assembly, and a
            // missing file throws.
            using (var inputStyleFile = new FileStream(_getEEG1020Path(), FileMode.Open, FileAccess.Read))
            {
                var inView = paraG.AppendPicture(inputStyleFile);
                inView.TextWrappingStyle = TextWrappingStyle.Inline;
            }

            paraG = SfFormattingHelper.AddHeadingParagraph(_wordDocument.Sections[0], 2);
            paraG.AppendText("Reasons for Referral");

            paraG = SfFormattingHelper.AddTextParagraph(_wordDocument.Sections[0]);
            // Literal placeholder text, written under both this heading and the next.
            paraG.AppendText("ENTER INFO");

            paraG = SfFormattingHelper.AddHeadingParagraph(_wordDocument.Sections[0], 2);
            paraG.AppendText("Presenting Problem");
            paraG = SfFormattingHelper.AddTextParagraph(_wordDocument.Sections[0]);
            paraG.AppendText("ENTER INFO");

            paraG.AppendBreak(BreakType.PageBreak);
        }

        /// <summary>
        /// Prints the clinician block as five centered, bold 14-point paragraphs (name, two address
        /// lines, phone and e-mail), then a page break. A null clinician adds nothing at all, not
        /// even the break.
        /// </summary>
        private void _addClinicianInfo(ClinicianInformation clinician)
        {
            if (clinician == null)
            {
                return;
            }
            var paraG = SfFormattingHelper.AddCenteredParagraph(_wordDocument.Sections[0]);
            var text = clinician.Name + " " + clinician.LastName;
            SfFormattingHelper.Bold(paraG.AppendText(text), 14);

            paraG = SfFormattingHelper.AddCenteredParagraph(_wordDocument.Sections[0]);
            text = clinician.AddressLine1;
            SfFormattingHelper.Bold(paraG.AppendText(text), 14);

            paraG = SfFormattingHelper.AddCenteredParagraph(_wordDocument.Sections[0]);
            text = clinician.AddressLine2;
            SfFormattingHelper.Bold(paraG.AppendText(text), 14);

            paraG = SfFormattingHelper.AddCenteredParagraph(_wordDocument.Sections[0]);
            text = "Phone: " + clinician.Phone;
            // Fax joins the phone line after a tab only when it has content. Otherwise the line
            // holds just the phone number.
            if (!CollectionHelper.IsNullOrEmpty(clinician.Fax))
            {
                text = text + "\tFax: " + clinician.Fax;
            }
            SfFormattingHelper.Bold(paraG.AppendText(text), 14);

            paraG = SfFormattingHelper.AddCenteredParagraph(_wordDocument.Sections[0]);
            text = "E-mail: " + clinician.Email;
            SfFormattingHelper.Bold(paraG.AppendText(text), 14);
            paraG.AppendBreak(BreakType.PageBreak);
        }

        /// <summary>
        /// Returns the directory of the executing assembly, which is the base for resource paths
        /// such as the 10-20 diagram. If either lookup yields null, a plain Exception is thrown.
        /// </summary>
        private string _getProgramPath()
        {
            Assembly? currentAssembly = Assembly.GetExecutingAssembly();
            if (currentAssembly == null)
            {
                throw new Exception("Assembly null?");
            }
            var assemblyPath = Path.GetDirectoryName(currentAssembly.Location);
            if (assemblyPath == null)
            {
                throw new Exception("Assembly Path null?");
            }

            return assemblyPath;
        }

        /// <summary>
        /// A non-null LogoImagePath is returned as is, even an empty string. Only null falls back
        /// to the default image under the local application data folder.
        /// </summary>
        private string _getLogoPath(ReportSettingsBase settings)
        {
            if (settings.LogoImagePath != null)
            {
                return settings.LogoImagePath;
            }

            var comAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            return Path.Combine(comAppData, "NordenixCommon/Resources/NordeNixBrainColored.jpg");
        }

        private string _getEEG1020Path()
        {
            return Path.Combine(_getProgramPath(), "Resources/EEG1020.png");
        }

        /// <summary>
        /// Adds a centered header paragraph holding the logo at 40% scale. When ReportTitle has
        /// content, a 26-point centered title paragraph in the Normal style follows it.
        /// </summary>
        private void _addReportHeader(ReportSettingsBase settings)
        {
            var section = _wordDocument.Sections[0];

            //Create Header paragraph
            var headerGraph = section.AddParagraph();

            //Set alinment for header paragraph as center
            headerGraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            var logoImagePath = _getLogoPath(settings);

            // An empty path or a file that does not exist leaves the header paragraph empty
            // instead of throwing.
            if (!string.IsNullOrEmpty(logoImagePath))
            {
                if (File.Exists(logoImagePath))
                {
                    using (FileStream inputStyleFile = new FileStream(logoImagePath, FileMode.Open))
                    {
                        //Insert picture into header paragraph
                        var inView = headerGraph.AppendPicture(inputStyleFile);
                        inView.TextWrappingStyle = TextWrappingStyle.Inline;
                        inView.HeightScale = 40;
                        inView.WidthScale = 40;
                    }
                }
            }

            // Returning here keeps the logo paragraph, even an empty one, and adds no title.
            if (CollectionHelper.IsNullOrEmpty(settings.ReportTitle))
            {
                return;
            }

            //Add text paragraph
            var paraG = section.AddParagraph();
            paraG.ApplyStyle("Normal");
            paraG.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            var rangeTitle = paraG.AppendText(settings.ReportTitle);
            rangeTitle.CharacterFormat.FontSize = 26;
        }

        #endregion
    }
}
