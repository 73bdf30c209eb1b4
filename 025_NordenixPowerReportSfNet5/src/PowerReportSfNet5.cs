/*
 * Builds pieces of a Word report with Syncfusion DocIO. It adds an assessment timeline (a
 * SkiaSharp-drawn PNG plus a date table), a profile comparison score table with a disclaimer, and
 * a reference list to a section. It then restyles the whole document: _ensureStyles defines or
 * updates the named paragraph styles, and _applyStylesToExistingContent walks the body and
 * re-applies those same names to paragraphs and fonts to table text, so the definitions must be in
 * place for the re-applied names to take on this formatting. Portrait sections also get a uniform
 * header stripe and top margin, while landscape sections keep their own.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Drawing;
using Nordenix.Report;
using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Dtos;
using Zalbezo.CoreUtils.Enums;


namespace Nordenix.PowerReportSfNet5
{
    public partial class PowerReportSf : NordenixPowerReportBase
    {
        // Adds a heading, a timeline image and a table of assessment dates to the section.
        private void _addAssessmentTimeline(IWSection section, List<DateTime> assessmentDates)
        {
            // Level 2 heading, so under _ensureStyles it renders as the Heading2 style.
            var sectionHeader = SfFormattingHelper.AddHeadingParagraph(section, 2);
            sectionHeader.AppendText("Assessment Timeline");

            // The method indexes element 0 and the last element, so assessmentDates must hold at
            // least one date. Positions assume ascending order, which keeps every dot between x =
            // 80 and x = 1120.
            int numberOfAssessments = assessmentDates.Count;
            float[] timelineXCoordinates = new float[numberOfAssessments];
            // The line spans 1040 px from x = 80 to x = 1120, leaving an 80 px margin on each side
            // of the 1200 px bitmap for labels centred on the end dots.
            float lineAndTimeIntervalLengthPixels = 1040; // The timeline is made up of n-1 lines and inter-assessment time labels

            // Record x coordinates of each dot, making sure that gaps are horizontally proportional to actual time gaps between assessments
            if (numberOfAssessments == 1)
            {
                // Single point timeline: just put the dot in the center
                timelineXCoordinates[0] = 80 + lineAndTimeIntervalLengthPixels / 2;
            }
            else
            {
                // Multi-point timeline (dots with connecting lines and inter-assessment time labels)
                double totalDays = (assessmentDates[numberOfAssessments - 1].Date - assessmentDates[0].Date).TotalDays;
                // Each later dot sits at 80 plus its share of the total day span. For dates Jan 1,
                // Jan 11 and Jan 31, totalDays is 30, so x = 80, 80 + 10/30 × 1040 ≈ 426.7, and
                // 1120.
                timelineXCoordinates[0] = 80;
                for (int i = 1; i < numberOfAssessments; i++)
                {
                    double daysSinceFirstAssessment = (assessmentDates[i].Date - assessmentDates[0].Date).TotalDays;
                    // When every date falls on the same day, totalDays is 0 and dividing by it
                    // would give NaN. Dots are instead spread evenly by index, so three same-day
                    // assessments land at 80, 600 and 1120.
                    timelineXCoordinates[i] = totalDays != 0
                        ? 80 + (float)(daysSinceFirstAssessment / totalDays) * lineAndTimeIntervalLengthPixels
                        : 80 + (float)i / (numberOfAssessments - 1) * lineAndTimeIntervalLengthPixels;
                }
            }

            // Construct the timeline on a bitmap image using the x coordinates
            using (var bmp = new SkiaSharp.SKBitmap(1200, 200))
            using (var canvas = new SkiaSharp.SKCanvas(bmp))
            {
                // SKBitmap starts with undefined pixels, so the white fill gives the PNG a solid
                // background that matches the page.
                canvas.Clear(SkiaSharp.SKColors.White);

                // --- Define colors, each one helps to determine the visual appearance of the timeline ---
                SkiaSharp.SKColor blue = new SkiaSharp.SKColor(74, 144, 217);
                SkiaSharp.SKColor colorLabelText = new SkiaSharp.SKColor(30, 30, 30);
                SkiaSharp.SKColor colorDateText = new SkiaSharp.SKColor(100, 100, 100);
                SkiaSharp.SKColor colorTimeGapText = new SkiaSharp.SKColor(120, 120, 120);

                // Each paint and font is disposed by its using block, and all of them stay alive
                // until drawing and PNG encoding finish inside the innermost block.
                using (var timelinePaint = new SkiaSharp.SKPaint
                {
                    Color = blue,
                    StrokeWidth = 3,
                    IsAntialias = true
                })
                using (var dotFillPaint = new SkiaSharp.SKPaint
                {
                    Color = blue,
                    IsAntialias = true,
                    Style = SkiaSharp.SKPaintStyle.Fill
                })
                using (var dotBorderPaint = new SkiaSharp.SKPaint
                {
                    Color = SkiaSharp.SKColors.White,
                    StrokeWidth = 3,
                    IsAntialias = true,
                    Style = SkiaSharp.SKPaintStyle.Stroke
                })
                using (var labelFont = new SkiaSharp.SKFont(
                    SkiaSharp.SKTypeface.FromFamilyName("Arial", SkiaSharp.SKFontStyle.Bold),
                    size: 22, scaleX: 1, skewX: 0))
                using (var labelPaint = new SkiaSharp.SKPaint
                {
                    Color = colorLabelText,
                    IsAntialias = true
                })
                using (var dateFont = new SkiaSharp.SKFont(
                    SkiaSharp.SKTypeface.FromFamilyName("Arial", SkiaSharp.SKFontStyle.Normal),
                    size: 18, scaleX: 1, skewX: 0))
                using (var datePaint = new SkiaSharp.SKPaint
                {
                    Color = colorDateText,
                    IsAntialias = true
                })
                using (var gapFont = new SkiaSharp.SKFont(
                    SkiaSharp.SKTypeface.FromFamilyName("Arial", SkiaSharp.SKFontStyle.Italic),
                    size: 16, scaleX: 1, skewX: 0))
                using (var gapPaint = new SkiaSharp.SKPaint
                {
                    Color = colorTimeGapText,
                    IsAntialias = true
                })
                {
                    // Vertical centre of the 200 px image. Labels sit 34 px above it, dates 34 px
                    // below, and gap texts 54 px below. These values are baselines, so the rows do
                    // not overlap at these font sizes.
                    float timelineY = 100;

                    // Draw main timeline line
                    canvas.DrawLine(
                        timelineXCoordinates[0], timelineY,
                        timelineXCoordinates[numberOfAssessments - 1], timelineY,
                        timelinePaint);

                    // Draw time gap labels between dots
                    for (int i = 0; i < numberOfAssessments - 1; i++)
                    {
                        // Taking .Date on both ends drops the time of day, so the gap counts whole
                        // calendar days. An assessment at 23:00 followed by one at 01:00 the next
                        // day gives 1, not 0.
                        int daysBetween = (int)(assessmentDates[i + 1].Date - assessmentDates[i].Date).TotalDays;
                        string gapText = $"{daysBetween} days";

                        // Each gap label is centred on the midpoint between its two dots: the
                        // measured text width is halved and subtracted from midX. With a single
                        // assessment this loop never runs and the main line has zero length.
                        float midX = (timelineXCoordinates[i] + timelineXCoordinates[i + 1]) / 2;
                        float textWidth = gapFont.MeasureText(gapText, gapPaint);

                        // Draw text below the timeline, centered between dots
                        canvas.DrawText(
                            gapText,
                            midX - textWidth / 2,
                            timelineY + 54,
                            gapFont,
                            gapPaint);
                    }

                    // Draw dots and labels
                    for (int i = 0; i < numberOfAssessments; i++)
                    {
                        float x = timelineXCoordinates[i];

                        // Draw circle (dot) with border
                        float dotRadius = 18;
                        // The fill is drawn first and the white stroke over it at the same radius.
                        // The white ring separates the dot from the blue line, which was drawn
                        // earlier and so lies underneath.
                        canvas.DrawCircle(x, timelineY, dotRadius, dotFillPaint);
                        canvas.DrawCircle(x, timelineY, dotRadius, dotBorderPaint);

                        // Center the label above dot
                        string label = $"Assessment {i + 1}";
                        // Measuring with the same font used for drawing lets x − width/2 centre
                        // the label exactly over the dot.
                        float labelWidth = labelFont.MeasureText(label, labelPaint);
                        canvas.DrawText(
                            label,
                            x - labelWidth / 2,
                            timelineY - 34,
                            labelFont,
                            labelPaint);

                        // Center the date below dot
                        string dateText = assessmentDates[i].ToString("yyyy-MM-dd");
                        float dateWidth = dateFont.MeasureText(dateText, datePaint);
                        canvas.DrawText(
                            dateText,
                            x - dateWidth / 2,
                            timelineY + 34,
                            dateFont,
                            datePaint);
                    }

                    // We need to convert our bitmap image to a PNG image to be able to add it to the Word document
                    using (var image = SkiaSharp.SKImage.FromBitmap(bmp))
                    using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
                    using (var stream = new MemoryStream())
                    {
                        // The PNG bytes are copied into a MemoryStream because AppendPicture takes
                        // a stream.
                        data.SaveTo(stream);
                        // SaveTo leaves the position at the end. Rewinding to 0 lets AppendPicture
                        // read the whole image instead of nothing.
                        stream.Position = 0;

                        // Start with a paragraph, set the HorizontalAlignment to be centered.
                        var imageParagraph = section.AddParagraph();
                        imageParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

                        // Picture is scaled to 40% horizontally and vertically (to avoid distorting the image we scale both coordinates by the same factor)
                        IWPicture pic = imageParagraph.AppendPicture(stream);
                        // The same factor is applied to both sides to keep the 6:1 aspect ratio:
                        // 1200 × 200 px becomes 480 × 80.
                        float horizsScalingFactor = 0.4f;
                        pic.Width = (int)(bmp.Width * horizsScalingFactor);
                        pic.Height = (int)(bmp.Height * horizsScalingFactor);

                        // --- Add assessment table with dates and time gaps ---
                        IWTable table = section.AddTable();
                        // One header row plus one row per assessment, with three columns. The
                        // headers go in row 0, so assessment i is written to row i + 1.
                        table.ResetCells(numberOfAssessments + 1, 3);

                        // Add table headers
                        _addTextToTable(table, 0, 0, "Assessment");
                        _addTextToTable(table, 0, 1, "Date");
                        _addTextToTable(table, 0, 2, "Days Since Previous");

                        // Add data rows
                        for (int i = 0; i < numberOfAssessments; i++)
                        {
                            _addTextToTable(table, i + 1, 0, $"{i + 1}");
                            _addTextToTable(table, i + 1, 1, assessmentDates[i].ToString("yyyy-MM-dd"));

                            // The first assessment has no predecessor, so it shows a dash. Every
                            // later row uses the same whole-day difference as the gap labels on
                            // the image, so the table and picture agree.
                            string daysSincePrevious = i == 0
                                ? "—"
                                : $"{(int)(assessmentDates[i].Date - assessmentDates[i - 1].Date).TotalDays}";
                            _addTextToTable(table, i + 1, 2, daysSincePrevious);
                        }

                        // Add something after the assessment table
                        section.AddParagraph();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a table with one row per summary plus a header, and columns for profile name, one
        /// score per assessment and the nominal range. A disclaimer paragraph follows it.
        /// </summary>
        private void _addComparisonProfilesSummaryTable(IWSection section, List<NFAISummary> nfAISummaries, int assessmentCount)
        {
            IWTable comparisonScoresTable = section.AddTable();
            // Rows are sized from nfAISummaries.Count, but only summaries whose type appears in
            // expectedOrder get filled. Any other summaries leave trailing blank rows.
            comparisonScoresTable.ResetCells(nfAISummaries.Count + 1, assessmentCount + 2);

            _addTextToTable(comparisonScoresTable, 0, 0, "Profile");

            for (int i = 0; i < assessmentCount; i++)
            {
                // Assessment columns are numbered from 1 and start at column 1, after the Profile
                // column.
                _addTextToTable(comparisonScoresTable, 0, i + 1, @"Assessment - " + $"{i + 1}");
            }
            _addTextToTable(comparisonScoresTable, 0, assessmentCount + 1, "Nominal Range");

            // Insert scores in order
            NFProfileAssistantType[] expectedOrder = new NFProfileAssistantType[] {
                NFProfileAssistantType.ADD,
                NFProfileAssistantType.ADHD,
                NFProfileAssistantType.ASD,
                NFProfileAssistantType.Epilepsy,
                NFProfileAssistantType.TBI,
                NFProfileAssistantType.Dementia,
                NFProfileAssistantType.Depression,
                NFProfileAssistantType.Healthy_Normative
            };

            // The row counter advances only when a matching summary exists, so missing profile
            // types leave no gaps between filled rows.
            int row = 1;

            // Print by expected order
            foreach (NFProfileAssistantType profileType in expectedOrder)
            {
                // FirstOrDefault takes the first summary of each type. A second summary of the
                // same type is never written.
                NFAISummary? item = nfAISummaries.FirstOrDefault(x => x.NFProfileAssistantType == profileType);

                if (item != null)
                {
                    _addTextToTable(comparisonScoresTable, row, 0, profileType.ToString());

                    for (int i = 0; i < assessmentCount; i++)
                    {
                        // item.ComparisonScores must hold at least assessmentCount entries. Column
                        // i + 1 shows the score of assessment i.
                        double? score = item.ComparisonScores[i];
                        // A null score passes null text. The colour comes from
                        // _getRedIfAboveOrEqualThreshold with threshold 50, the same bound shown
                        // in the "< 50" nominal range column.
                        _addTextToTable(comparisonScoresTable, row, i + 1, score?.ToString(CultureInfo.InvariantCulture), textColor: _getRedIfAboveOrEqualThreshold(score, 50d));
                    }

                    // Every written row gets the same fixed range text, independent of the profile
                    // type.
                    _addTextToTable(comparisonScoresTable, row, assessmentCount + 1, "< 50");

                    row++;
                }
            }

            IWParagraph disclaimerParagraph = section.AddParagraph();
            // AppendText returns the new text range, so Bold is set on "Disclaimer: " alone and
            // the following run keeps normal weight.
            disclaimerParagraph.AppendText("Disclaimer: ").CharacterFormat.Bold = true;
            disclaimerParagraph.AppendText("Clinical profiling scores are generated using the NF Clinical Database (~4200 subjects). The profiling AI models are NF machine learning models trained on the clinical database. The text-based summary is generated using a Large Language Model. Profile scores do not constitute diagnoses. The score signifies resemblance to specific profile diagnosed patients' recordings. EEG alone should not be used to diagnose a patient.");
        }

        /// <summary>
        /// Appends thirteen reference entries, each in its own paragraph from
        /// SfFormattingHelper.AddTextParagraph, so all share that helper's formatting.
        /// </summary>
        private void _addReferences(IWSection section)
        {
            // Entries are in alphabetical order by first author's surname, and new references
            // should be slotted in to keep that order.
            var textParagraph1 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph1.AppendText(@"Avidan, M. S., Palanca, B. J. A., et al. (2023). The posterior dominant rhythm: an electroencephalographic biomarker for cognitive recovery after general anesthesia. *British Journal of Anesthesia*, 130(2), e233–e242.");
            var textParagraph2 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph2.AppendText(@"Chen, Chun-Chuan & Wu, Eric & Chen, Yan-Qing & Tsai, Ho-Jung & Chung, Chia-Ru & Yeh, Shih-Ching. (2023). Neuronal Correlates of Task Irrelevant Distractions Enhance the Detection of Attention Deficit/Hyperactivity Disorder. IEEE Transactions on Neural Systems and Rehabilitation Engineering. PP. 1-1. 10.1109/TNSRE.2023.3241649.");
            var textParagraph3 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph3.AppendText(@"Chen, L. Y., Croce, P., et al. (2008). The default mode network and EEG alpha oscillations: independent component analysis. *Behavioral Brain Research*.");
            var textParagraph4 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph4.AppendText(@"Corcoran (2012). Toward a reliable, automated method of individual posterior (PDR) quantification. Psychophysiology, 55(7)");
            var textParagraph5 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph5.AppendText(@"Donoghue, T., Haller, M., Peterson, E. J., Varma, P., Sebastian, P., Gao, R., ... & Voytek, B. (2020). Parameterizing neural power spectra into periodic and aperiodic components. *Nature Neuroscience*, 23(12), 1655–1665.");
            var textParagraph6 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph6.AppendText(@"He, B. J. (2014). Scale-free brain activity: past, present, and future. *Trends in Cognitive Sciences*, 18(9), 480–487.");
            var textParagraph7 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph7.AppendText(@"Javitt DC. Neurophysiological models for new treatment development in schizophrenia: early sensory approaches. Ann N Y Acad Sci. 2015 May;1344:92-104. doi: 10.1111/nyas.12689. Epub 2015 Feb 26. PMID: 25721890; PMCID: PMC4467888.");
            var textParagraph8 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph8.AppendText(@"Linkenkaer-Hansen, K., Nikouline, V. V., Palva, J. M., & Ilmoniemi, R. J. (2001). Long-range temporal correlations and scaling behavior in human brain oscillations. *The Journal of Neuroscience*, 21(4), 1370–1377.");
            var textParagraph9 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph9.AppendText(@"Michelini G, Kitsune V, Vainieri I, Hosang GM, Brandeis D, Asherson P, Kuntsi J. Shared and Disorder-Specific Event-Related Brain Oscillatory Markers of Attentional Dysfunction in ADHD and Bipolar Disorder. Brain Topogr. 2018 Jul;31(4):672-689. doi: 10.1007/s10548-018-0625-z. Epub 2018 Feb 7. PMID: 29417321; PMCID: PMC5999167.");
            var textParagraph10 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph10.AppendText(@"Reisenhofer, S., Ciuciu, P., et al. (2024). Tracking EEG network dynamics through transitions between eyes-closed, eyes-open, and task states. *Scientific Reports*.");
            var textParagraph11 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph11.AppendText(@"Shin YW, Krishnan G, Hetrick WP, Brenner CA, Shekhar A, Malloy FW, O'Donnell BF. Increased temporal variability of auditory event-related potentials in schizophrenia and Schizotypal Personality Disorder. Schizophr Res. 2010 Dec;124(1-3):110-8. doi: 10.1016/j.schres.2010.08.008. PMID: 20817485; PMCID: PMC3009463.");
            var textParagraph12 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph12.AppendText(@"Voytek, B., & Knight, R. T. (2015). Dynamic network communication as a unifying neural basis for cognition, development, aging, and disease. *Trends in Cognitive Sciences*, 19(10), 558–574.");
            var textParagraph13 = SfFormattingHelper.AddTextParagraph(section);
            textParagraph13.AppendText(@"Zibrandtsen, I. C., & Kjaer, T. W. (2020). Fully automatic peak frequency estimation of the posterior dominant rhythm in a large retrospective hospital EEG cohort. *Clinical Neurophysiology*, S2467981X20300317.");
        }

        #region Apply Styles to Body
        /// <summary>
        /// Walk through every paragraph and table in the document body and apply the matching
        /// paragraph style or table formatting.
        /// </summary>
        private void _applyStylesToExistingContent(WordDocument document)
        {
            // Only direct children of each section body are visited, so paragraphs inside tables
            // are handled by _applyTableStyle rather than being restyled here.
            foreach (WSection section in document.Sections)
            {
                foreach (var entity in section.Body.ChildEntities)
                {
                    // Any other body entity, such as a block content control, is left untouched.
                    if (entity is WParagraph para)
                        _applyParagraphStyle(para);
                    else if (entity is WTable table)
                        _applyTableStyle(table);
                }
            }
        }

        /// <summary>
        /// Creates or updates the paragraph styles used by the report.
        /// </summary>
        private void _ensureStyles(WordDocument document)
        {
            // Returns the existing paragraph style of that name when there is one, so repeated
            // calls overwrite the same properties rather than adding duplicates. Otherwise it
            // creates the style.
            WParagraphStyle GetOrAdd(string name)
            {
                // The as-cast yields null for a style of that name that is not a paragraph style,
                // and that case falls through to AddParagraphStyle.
                var existing = document.Styles.FindByName(name) as WParagraphStyle;
                if (existing != null) return existing;

                var built = document.AddParagraphStyle(name);
                return built as WParagraphStyle;
            }

            // ---- Heading 1 ----
            // Navy #0B2545, Calibri Light 16pt, bold, underline rule below, space before.
            var h1 = GetOrAdd("Heading1");
            // These style names are the ones _applyParagraphStyle applies, so the properties set
            // here decide how the re-applied paragraphs look.
            h1.CharacterFormat.FontName = "Calibri Light";
            h1.CharacterFormat.FontSize = 16f;
            h1.CharacterFormat.Bold = true;
            h1.CharacterFormat.TextColor = Color.FromArgb(11, 37, 69);
            h1.ParagraphFormat.BeforeSpacing = 18f;
            h1.ParagraphFormat.AfterSpacing = 10f;
            h1.ParagraphFormat.OutlineLevel = OutlineLevel.Level1;
            // Bottom border = accent rule
            h1.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            h1.ParagraphFormat.Borders.Bottom.LineWidth = 0.75f;
            h1.ParagraphFormat.Borders.Bottom.Color = Color.FromArgb(11, 37, 69);
            // Every Heading1 paragraph starts on a new page, so top-level headings always open a
            // page.
            h1.ParagraphFormat.PageBreakBefore = true;

            // ---- Heading 2 ----
            // Navy #13315C, Calibri Light 13pt, bold.
            var h2 = GetOrAdd("Heading2");
            h2.CharacterFormat.FontName = "Calibri Light";
            h2.CharacterFormat.FontSize = 13f;
            h2.CharacterFormat.Bold = true;
            h2.CharacterFormat.TextColor = Color.FromArgb(19, 49, 92);
            h2.ParagraphFormat.BeforeSpacing = 14f;
            h2.ParagraphFormat.AfterSpacing = 6f;
            h2.ParagraphFormat.OutlineLevel = OutlineLevel.Level2;

            // ---- Heading 3 ----
            // Navy #0B2545, Calibri Light 11pt, bold.
            var h3 = GetOrAdd("Heading3");
            h3.CharacterFormat.FontName = "Calibri Light";
            h3.CharacterFormat.FontSize = 11f;
            h3.CharacterFormat.Bold = true;
            h3.CharacterFormat.TextColor = Color.FromArgb(11, 37, 69);
            h3.ParagraphFormat.BeforeSpacing = 10f;
            h3.ParagraphFormat.AfterSpacing = 4f;
            h3.ParagraphFormat.OutlineLevel = OutlineLevel.Level3;

            // ---- Heading 4 ----
            // Blue-grey #2C4A6E, Calibri Light 10.5pt, bold italic.
            var h4 = GetOrAdd("Heading4");
            h4.CharacterFormat.FontName = "Calibri Light";
            h4.CharacterFormat.FontSize = 10.5f;
            h4.CharacterFormat.Bold = true;
            h4.CharacterFormat.Italic = true;
            h4.CharacterFormat.TextColor = Color.FromArgb(44, 74, 110);
            h4.ParagraphFormat.BeforeSpacing = 8f;
            h4.ParagraphFormat.AfterSpacing = 4f;
            h4.ParagraphFormat.OutlineLevel = OutlineLevel.Level4;

            // ---- Normal ----
            // Calibri 11pt, black body text, 8pt after, 1.15 line spacing.
            var normal = GetOrAdd("Normal");
            normal.CharacterFormat.FontName = "Calibri";
            normal.CharacterFormat.FontSize = 11f;
            normal.ParagraphFormat.AfterSpacing = 8f;
            // 13.8 pt equals 1.15 × 12 pt, the 1.15 line spacing stated above, given as an
            // absolute value.
            normal.ParagraphFormat.LineSpacing = 13.8f;
            normal.CharacterFormat.TextColor = Color.Black;

            // ---- Caption (figure captions) ----
            // Centred, italic Calibri 9pt, muted colour.
            var caption = GetOrAdd("Caption");
            caption.CharacterFormat.FontName = "Calibri";
            caption.CharacterFormat.FontSize = 9f;
            caption.CharacterFormat.Italic = true;
            caption.CharacterFormat.TextColor = Color.FromArgb(85, 85, 85);
            caption.ParagraphFormat.AfterSpacing = 10f;
            caption.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;

            // ---- List Paragraph ----
            // Calibri 11pt, 4pt after, 36pt left indent.
            var listPara = GetOrAdd("ListParagraph");
            listPara.CharacterFormat.FontName = "Calibri";
            listPara.CharacterFormat.FontSize = 11f;
            listPara.ParagraphFormat.AfterSpacing = 4f;
            listPara.ParagraphFormat.LeftIndent = 36f;
        }


        /// <summary>
        /// Maps a paragraph's current style name onto one of the styles from _ensureStyles. The
        /// tests run in order and the first match wins.
        /// </summary>
        private void _applyParagraphStyle(WParagraph para)
        {
            // The name is matched loosely because the same built-in style can appear under
            // different spellings and spacing.
            string styleName = para.StyleName;

            // Normalize — Syncfusion sometimes returns "Normal (Web)" or variants
            if (styleName.Contains("normal", StringComparison.OrdinalIgnoreCase))
            {
                // This test runs before the heading tests, so any name containing "normal" in any
                // case, such as "Normal (Web)", becomes Normal.
                para.ApplyStyle("Normal");
                return;
            }

            // Heading styles (Syncfusion may return "heading 1", "Heading1", "heading1" etc.)
            if (styleName.Replace(" ", "").Contains("heading1", StringComparison.OrdinalIgnoreCase))
            { para.ApplyStyle("Heading1"); return; }

            // Spaces are stripped before matching, so "heading 2" and "Heading2" both map to
            // Heading2. Heading 4 paragraphs and other unmatched names keep their current style.
            if (styleName.Replace(" ", "").Contains("heading2", StringComparison.OrdinalIgnoreCase))
            { para.ApplyStyle("Heading2"); return; }

            if (styleName.Replace(" ", "").Contains("heading3", StringComparison.OrdinalIgnoreCase))
            { para.ApplyStyle("Heading3"); return; }

            // Caption
            if (styleName == "Caption")
            { para.ApplyStyle("Caption"); return; }

            // List paragraph / bullets
            if (styleName == "List Paragraph" || styleName == "ListParagraph")
            { para.ApplyStyle("ListParagraph"); return; }

            // TOC entries — leave as-is (auto-generated)
            if (styleName == "TOC 1" || styleName == "TOC 2" || styleName == "TOC 3")
                return;
        }

        /// <summary>
        /// Apply per-run font formatting (Calibri 10pt) to all content inside tables so that
        /// table text matches the body style.
        /// The first cell of each row is made bold in dark navy; the other cells are not bold.
        /// </summary>
        private void _applyTableStyle(WTable table)
        {
            // Text size and font are set run by run, so direct run formatting inside cells is
            // replaced, not just the style.
            foreach (WTableRow row in table.Rows)
            {
                // Reset for each row and cleared after the first cell, so the flag marks the first
                // column of every row, not the first row.
                bool isFirstRow = true;
                foreach (WTableCell cell in row.Cells)
                {
                    foreach (var entity in cell.Paragraphs)
                    {
                        // Only paragraphs directly in the cell are visited, so tables nested in a
                        // cell keep their formatting.
                        if (!(entity is WParagraph para)) continue;
                        foreach (var child in para.ChildEntities)
                        {
                            // Only text runs are reformatted. Fields, pictures and other inline
                            // items are skipped.
                            if (!(child is WTextRange t)) continue;
                            t.CharacterFormat.FontName = "Calibri";
                            t.CharacterFormat.FontSize = 10f;
                            // First-column text becomes bold navy, and all other cells are forced
                            // non-bold, which also clears bold on the header row apart from its
                            // first cell.
                            if (isFirstRow)
                            {
                                t.CharacterFormat.Bold = true;
                                t.CharacterFormat.TextColor = Color.FromArgb(11, 37, 69);
                            }
                            else
                            {
                                t.CharacterFormat.Bold = false;
                            }
                        }
                    }
                    isFirstRow = false; // only first column cells matter
                }
            }
        }
        #endregion
        #region Header Stripe
        /// <summary>
        /// Sets the first section to use a different first page and to restart page numbering at 1,
        /// then replaces the header of every portrait section with the report header paragraph.
        /// Landscape sections are left unchanged.
        /// </summary>
        private void _ensureHeaderInAllSections(WordDocument document, string headerText)
        {
            // Document.Sections[0] is read directly, so the document must have at least one
            // section.
            WSection firstSection = document.Sections[0];

            // With a different first page, the first page of the first section uses its own
            // first-page header. The loop below writes only the main header, so that page does not
            // get the stripe.
            firstSection.PageSetup.DifferentFirstPage = true;
            firstSection.PageSetup.PageStartingNumber = 1;
            firstSection.PageSetup.RestartPageNumbering = true;

            foreach (WSection section in document.Sections)
            {
                // Landscape sections keep whatever header they already have.
                if (section.PageSetup.Orientation == PageOrientation.Landscape)
                    continue;

                HeaderFooter header = section.HeadersFooters.Header;

                // Clearing the header first means repeated calls replace the stripe instead of
                // stacking another paragraph under it.
                while (header.ChildEntities.Count > 0)
                    header.ChildEntities.RemoveAt(0);

                // Every portrait section gets the same header text, whether or not it was
                // previously linked to the previous section's header.
                _applyHeaderParagraph(header, headerText);
            }
        }

        /// <summary>
        /// Writes a right-aligned paragraph with a navy bottom border and small upper-case header text into a header or footer.
        /// </summary>
        /// <param name="header">The header to write into.</param>
        /// <param name="headerText">The header text.</param>
        private void _applyHeaderParagraph(HeaderFooter header, string headerText)
        {
            // The pattern checks end the method quietly if DocIO returns a different entity type,
            // so no header paragraph or run is formatted in that case.
            if (!(header.AddParagraph() is WParagraph hp)) return;

            hp.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            hp.ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            hp.ParagraphFormat.Borders.Bottom.LineWidth = 0.5f;
            hp.ParagraphFormat.Borders.Bottom.Color = Color.FromArgb(11, 37, 69);
            hp.ParagraphFormat.AfterSpacing = 20f;

            // Formatting is applied to the returned run, so only this header text gets the small
            // spaced capitals.
            if (!(hp.AppendText(headerText) is WTextRange t)) return;

            t.CharacterFormat.FontName = "Calibri Light";
            t.CharacterFormat.FontSize = 7.5f;
            t.CharacterFormat.Bold = false;
            // AllCaps changes only how the text is displayed. The stored header text keeps its
            // original case.
            t.CharacterFormat.AllCaps = true;
            t.CharacterFormat.TextColor = Color.FromArgb(27, 54, 93);
            t.CharacterFormat.CharacterSpacing = 2.5f;
        }
        #endregion
        /// <summary>
        /// Sets the top margin and header distance of every portrait section.
        /// </summary>
        private void _fixSectionMargins(WordDocument document)
        {
            // Same portrait-only rule as the header stripe, so margins and headers change together
            // and landscape sections keep their own layout.
            foreach (WSection section in document.Sections)
            {
                if (section.PageSetup.Orientation == PageOrientation.Landscape)
                    continue;

                // 72 pt is one inch. The header sits 35 pt from the page top, above the body,
                // which begins at the 72 pt margin.
                section.PageSetup.Margins.Top = 72f;
                section.PageSetup.HeaderDistance = 35f;
            }
        }

        /// <summary>
        /// Passes true, false to _addAICharts. The only difference from the text variant below is
        /// that this pair of flags is swapped.
        /// </summary>
        private void _addAIChartsFootnoteExplanation(List<AIChartImageDto> reportSettingsAICharts, IWSection currentSection)
        {
            _addAICharts(reportSettingsAICharts, currentSection, true, false);
        }

        /// <summary>
        /// Passes false, true to _addAICharts. This is the reverse of the footnote variant, with
        /// the same chart list and section.
        /// </summary>
        private void _addAIChartsTextExplanation(List<AIChartImageDto> reportSettingsAICharts, IWSection currentSection)
        {
            _addAICharts(reportSettingsAICharts, currentSection, false, true);
        }
    }
}
