/*
 * Exports the study sessions held by the StudyViewModel in DataContext to an Excel sheet, a Word
 * report, a PDF report or a single chart image. Each export handler asks for a target path with a
 * SaveFileDialog and builds the file inside a try block. Exceptions go to the view model's
 * ShowExceptionMessage. The handler then passes a success flag and the path to
 * _openFileInformation, which offers to open the file or its folder. The Word and PDF reports step
 * TaskTypeSelectionBox through indices 0 to 4, force StudyChart to redraw through non-public
 * SfChart methods found by reflection, and capture each view as a PNG. A finally block then
 * restores the user's selection and the chart's transparent background and zero margin, so the
 * combo box and the chart's appearance are state shared by the handlers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Nordenix.Common.WPF.Models.Enums;
using SelbeLor.Models.Studies;
using SelbeLor.ViewModels;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Ioc;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Grid;
using Syncfusion.UI.Xaml.Charts;
using Syncfusion.XlsIO;
using Zalbezo.Common.DataTypes.Enums;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;
using VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment;

namespace SelbeLor.Views;

/// <summary>
/// Interaction logic for Study.xaml
/// </summary>
public partial class Study : UserControl
{
    /// <summary>
    /// Resolved once in the constructor and used only by _openFileInformation to show the
    /// post-export prompt.
    /// </summary>
    private readonly IMessageBoxService _messageBoxService;

    public Study()
    {
        InitializeComponent();
        // The constructor takes no parameters, so the service is pulled from the Prism container
        // locator instead of being injected.
        _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
    }

    /// <summary>
    /// Forwards every selection change to the view model so the chart data follows the chosen task
    /// type. The report exports depend on this, because setting SelectedIndex in code also raises
    /// SelectionChanged. If DataContext is not a StudyViewModel, the null-conditional call makes
    /// this do nothing.
    /// </summary>
    private void TaskTypeSelectionBox_SelectionChanged(object sender, SelectionChangedEventArgs e) =>
        (DataContext as StudyViewModel)?.TaskTypeChangedCommand.Execute();

    /// <summary>
    /// Writes a five-column summary with one header row. Rows follow in a fixed order: one row per
    /// study with an audio task, then one per visual task, then three per mixed task. For example,
    /// two audio studies and one mixed study fill rows 2–3 and 4–6. Numbers use InvariantCulture,
    /// so the decimal separator is a period whatever the user's locale.
    /// </summary>
    private void ExportData(object sender, RoutedEventArgs e)
    {
        var vm = DataContext as StudyViewModel;

        var result = false;
        var fileName = string.Empty;
        try
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Save Session As",
                DefaultExt = "xlsx",
                Filter = "Excel files (*.xlsx)|*.xlsx"
            };

            // ShowDialog returns bool?, and the pattern treats anything other than true as a
            // cancel. Returning there skips _openFileInformation entirely.
            if (saveFileDialog.ShowDialog() is true)
            {
                fileName = saveFileDialog.FileName;
            }
            else
            {
                return;
            }

            // EXCEL CREATION
            using ExcelEngine excelEngine = new ExcelEngine();
            var application = excelEngine.Excel;
            // Sets the file format of the workbook that XlsIO creates. Create(1) makes a workbook
            // with a single worksheet, which is index 0.
            application.DefaultVersion = ExcelVersion.Excel2013;
            var workbook = application.Workbooks.Create(1);
            var worksheet = workbook.Worksheets[0];
            // XlsIO rows and columns are 1-based, so row 1, column 1 is cell A1. The counter is
            // advanced after every written row and always points to the next empty row.
            var row = 1;

            // ADD COLUMN HEADERS
            string[] header = { "Session Type", "Session No", "Average Reaction Time", "Reaction Time STD", "Correct%" };
            // The final false writes the array across columns A–E of one row instead of down a
            // column.
            worksheet.ImportArray(header, row, 1, false);
            row++;

            // ADD AUDIO DATA
            var audioData = vm.StudiesFromService.Where(x => x.AudioTaskStudy != null)
                .Select(x => new[]
                {
                    EnumHelpers.GetDescription(ERPTaskType.Audio),
                    x.Order.ToString(),
                    x.AudioTaskStudy.GetAverageReactionTime().ToString(CultureInfo.InvariantCulture),
                    x.AudioTaskStudy.GetStdReactionTime().ToString(CultureInfo.InvariantCulture),
                    x.AudioTaskStudy.GetCorrectPercentage().ToString(CultureInfo.InvariantCulture)
                }).ToList();
            if (audioData.Any())
            {
                // Each array is already formatted as strings: the task description, the session
                // order, then average reaction time, its standard deviation and the correct
                // percentage.
                foreach (var item in audioData)
                {
                    worksheet.ImportArray(item, row, 1, false);
                    row++;
                }
            }

            // ADD VISUAL DATA
            var visualData = vm.StudiesFromService.Where(x => x.VisualTaskStudy != null)
                .Select(x => new[]
                {
                    EnumHelpers.GetDescription(ERPTaskType.Visual),
                    x.Order.ToString(),
                    x.VisualTaskStudy.GetAverageReactionTime().ToString(CultureInfo.InvariantCulture),
                    x.VisualTaskStudy.GetStdReactionTime().ToString(CultureInfo.InvariantCulture),
                    x.VisualTaskStudy.GetCorrectPercentage().ToString(CultureInfo.InvariantCulture)
                }).ToList();
            if (visualData.Any())
            {
                foreach (var item in visualData)
                {
                    worksheet.ImportArray(item, row, 1, false);
                    row++;
                }
            }

            // ADD MIXED DATA
            var mixedData = vm.StudiesFromService.Where(x => x.MixedTaskStudy != null).ToList();
            if (mixedData.Any())
            {
                foreach (var item in mixedData)
                {
                    // The overloads taking an ERPTaskType restrict the statistic to that stimulus
                    // type. The parameterless calls for the "(both)" row use all trials of the
                    // mixed study.
                    string[] audio =
                    {
                        EnumHelpers.GetDescription(ERPTaskType.Mixed) + " (audio only)",
                        item.Order.ToString(),
                        item.MixedTaskStudy.GetAverageReactionTime(ERPTaskType.Audio).ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetStdReactionTime(ERPTaskType.Audio).ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetCorrectPercentage(ERPTaskType.Audio).ToString(CultureInfo.InvariantCulture)
                    };
                    worksheet.ImportArray(audio, row, 1, false);
                    row++;

                    string[] visual =
                    {
                        EnumHelpers.GetDescription(ERPTaskType.Mixed) + " (visual only)",
                        item.Order.ToString(),
                        item.MixedTaskStudy.GetAverageReactionTime(ERPTaskType.Visual).ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetStdReactionTime(ERPTaskType.Visual).ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetCorrectPercentage(ERPTaskType.Visual).ToString(CultureInfo.InvariantCulture)
                    };
                    worksheet.ImportArray(visual, row, 1, false);
                    row++;

                    string[] both =
                    {
                        EnumHelpers.GetDescription(ERPTaskType.Mixed) + " (both)",
                        item.Order.ToString(),
                        item.MixedTaskStudy.GetAverageReactionTime().ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetStdReactionTime().ToString(CultureInfo.InvariantCulture),
                        item.MixedTaskStudy.GetCorrectPercentage().ToString(CultureInfo.InvariantCulture)
                    };
                    worksheet.ImportArray(both, row, 1, false); 
                    row++;
                }
            }

            // SAVING THE EXCEL.
            using var stream = new FileStream(fileName, FileMode.Create);
            workbook.SaveAs(stream);
            // Set only after a complete save, so any exception above leaves it false and
            // suppresses the success prompt.
            result = true;
        }
        catch (Exception exception)
        {
            // Catches failures from the dialog, the workbook building and the file write. The
            // message is shown through the view model, and no partially written path is reported
            // as a success.
            vm.ShowExceptionMessage(exception, "While data exporting");
        }

        _openFileInformation(result, fileName);
    }

    /// <summary>
    /// Builds a two-section Word report. Page one holds the logo, report date, title, subject name
    /// and birth date, and a session table. The second section holds five chart captures in the
    /// order audio, visual, then mixed audio, mixed visual and mixed both. The current selection is
    /// remembered first so the finally block can put it back.
    /// </summary>
    private void ExportWord(object sender, RoutedEventArgs e)
    {
        var vm = DataContext as StudyViewModel;
        var selectedIndex = TaskTypeSelectionBox.SelectedIndex;

        var result = false;
        var fileName = string.Empty;
        try
        {
            var exportDialog = new SaveFileDialog
            {
                Title = "Save Study Report",
                DefaultExt = "docx",
                Filter = "Word(*.docx)|*.docx"
            };
            // The finally block below still runs on this return, so the chart is re-rendered with
            // its original settings even when the user cancels.
            if (exportDialog.ShowDialog() is false) return;

            // CREATE WORD DOCUMENT.
            var document = new WordDocument();

            // ADD SECTION TO WORD DOCUMENT.
            var section = document.AddSection();
            section.PageSetup.Margins.All = 72; //1 Inch Margin for All Sides

            // ADD BODY AND LOGO
            var paragraph = section.AddParagraph();
            // The logo is read from an embedded pack resource, not from disk.
            var resourceInfo = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/NordenixLogoAsResource.jpg"));
            var picture = paragraph.AppendPicture(resourceInfo.Stream);
            // Wrapping Behind with page-relative origins places the 75×75 logo absolutely, 25
            // points from the page's left edge and at its top edge, so it does not push the
            // following paragraphs down.
            picture.TextWrappingStyle = TextWrappingStyle.Behind;
            picture.HorizontalOrigin = HorizontalOrigin.Page;
            picture.VerticalOrigin = VerticalOrigin.Page;
            picture.Width = picture.Height = 75;
            picture.HorizontalPosition = 25;
            picture.VerticalPosition = 0;

            // ADD HEADER
            var tbxBody = section.AddParagraph();
            tbxBody.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Right;
            // "D" is the long date pattern of the current culture, so the report date reads in the
            // user's locale.
            var date = "Report Date: " + System.DateTime.Now.ToString("D");
            tbxBody.AppendText(date);

            var pTitle = section.AddParagraph();
            var title = "ERP (Event Related Potential) Report";
            var pTitleText = pTitle.AppendText(title);
            pTitleText.CharacterFormat.FontSize = 20;
            pTitle.ApplyStyle(BuiltinStyle.Heading1);
            pTitle.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;

            // SUBJECT NAME AND DATE OF BIRTH INFO
            var body = "Subject Name: " + vm.FullName + "\nDate of Birth: " + vm.DateOfBirth.Value.ToString("d") + "\n";
            var pBody = section.AddParagraph();
            // The three line breaks add vertical space before the subject block.
            pBody.AppendBreak(BreakType.LineBreak);
            pBody.AppendBreak(BreakType.LineBreak);
            pBody.AppendBreak(BreakType.LineBreak);
            pBody.AppendText(body);
            pBody.AppendBreak(BreakType.LineBreak);

            // ADD SESSIONS HEADER.
            var pSector = section.AddParagraph();
            var sectionName = "Session List";
            var pSectorText = pSector.AppendText(sectionName);
            pSectorText.CharacterFormat.FontSize = 16;
            pSector.ApplyStyle(BuiltinStyle.Heading2);
            pSector.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
            pSector.AppendBreak(BreakType.LineBreak);

            // CREATE TABLE.
            var sessionCount = vm.StudiesFromService.Count;
            var table = section.AddTable();
            table.ResetCells(sessionCount + 1, 5);
            table.TableFormat.Paddings.Bottom = 10;
            table.TableFormat.Paddings.Top = 10;

            // ADD HEADERS.
            table[0, 0].AddParagraph().AppendText("Session No");
            table[0, 1].AddParagraph().AppendText("Date");
            table[0, 2].AddParagraph().AppendText("Audio\n Go / No-Go");
            table[0, 3].AddParagraph().AppendText("Visual\n Go / No-Go");
            table[0, 4].AddParagraph().AppendText("Audio/Visual\n Go / No-Go");
            // Each header cell's first child entity is the paragraph added just above, so the cast
            // reaches the text and centres it.
            foreach (WTableCell tabCell in table.Rows[0].Cells)
            {
                tabCell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                (tabCell.ChildEntities[0] as WParagraph).ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
            }

            // Row 0 is the header, so table row i shows session i - 1.
            for (var i = 1; i < sessionCount + 1; i++)
            {
                var session = vm.StudiesFromService[i - 1];

                table[i, 0].AddParagraph().AppendText(session.Order.ToString());

                // A resolved session shows its recording date and "go/no-go" counts per task, for
                // example "12/4", or "-" when that task study is missing. Only the three count
                // columns are centred.
                if (session.IsResolved)
                {
                    var dateOfSession = session.RecordedOn.ToString("d");
                    var audio = session.AudioTaskStudy == null ? "-" : session.AudioTaskStudy.NumberOfGo+"/"+session.AudioTaskStudy.NumberOfNoGo;
                    var visual = session.VisualTaskStudy == null ? "-" : session.VisualTaskStudy.NumberOfGo+"/"+session.VisualTaskStudy.NumberOfNoGo;
                    var mixed = session.MixedTaskStudy == null ? "-" : session.MixedTaskStudy.NumberOfGo + "/" + session.MixedTaskStudy.NumberOfNoGo;

                    table[i, 1].AddParagraph().AppendText(dateOfSession);
                    table[i, 2].AddParagraph().AppendText(audio);
                    table[i, 3].AddParagraph().AppendText(visual);
                    table[i, 4].AddParagraph().AppendText(mixed);
                    for (var j = 2; j < 5; j++)
                    {
                        var tabCell = table.Rows[i].Cells[j];
                        tabCell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                        (tabCell.ChildEntities[0] as WParagraph).ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                    }
                }
                else
                {
                    // An unresolved session shows its path in column 1, and ApplyHorizontalMerge
                    // joins columns 1 through 4 of that row into one cell. Columns 2–4 get no
                    // paragraph of their own.
                    table[i, 1].AddParagraph().AppendText("not resolved: "+session.AbsolutePath);
                    table.ApplyHorizontalMerge(i, 1, 4);
                }
            }

            // CREATE SECOND PAGE
            var secondSection = document.AddSection();
            secondSection.PageSetup.Margins.All = 72;

            // ADD PARAGRAPH
            var imageSection = secondSection.AddParagraph();
            // Temporarily gives the chart a white background and extra margin so the captured PNG
            // is not transparent. Both are reset in the finally block.
            StudyChart.Background = new SolidColorBrush(Colors.White);
            StudyChart.Margin = new System.Windows.Thickness(10, 10, 15, 40);

            /* AUDIO */
            TaskTypeSelectionBox.SelectedIndex = 0;
            // RenderSeries is a non-public SfChart method, so it is reached by reflection. Without
            // the ?. here, an absent method makes Invoke fail on null and abort the export.
            // UpdateLayout then completes layout before the chart is saved.
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            // Each capture uses its own MemoryStream, and the picture is appended while the stream
            // is still open.
            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                imageSection.AppendPicture(stream);
            }

            /* VISUAL */
            TaskTypeSelectionBox.SelectedIndex = 1;
            // The explicit parameter-type array selects the UpdateArea overload that takes one
            // bool. Because of the ?., the call is skipped if that overload is not found. It runs
            // before RenderSeries for every capture after the first.
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                imageSection.AppendPicture(stream);
            }

            /* MIXED */
            // AUDIO
            TaskTypeSelectionBox.SelectedIndex = 2;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                imageSection.AppendPicture(stream);
            }

            // VISUAL
            TaskTypeSelectionBox.SelectedIndex = 3;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                imageSection.AppendPicture(stream);
            }

            // BOTH
            TaskTypeSelectionBox.SelectedIndex = 4;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                imageSection.AppendPicture(stream);
            }

            // SAVE FILE
            fileName = exportDialog.FileName;
            using FileStream fileStream = new(fileName, FileMode.Create);
            // The document is saved in the Word 2013 format and closed while the file stream is
            // still open.
            document.Save(fileStream, FormatType.Word2013);
            document.Close();
            result = true;
        }
        catch (Exception exception)
        {
            vm.ShowExceptionMessage(exception, "While word exporting");
        }
        finally
        {
            // Runs after success, failure or cancel. Restoring the index raises SelectionChanged
            // again, so the view model reloads the user's task type, and the chart is re-rendered
            // with a transparent background and no margin.
            TaskTypeSelectionBox.SelectedIndex = selectedIndex;
            StudyChart.Background = new SolidColorBrush(Colors.Transparent);
            StudyChart.Margin = new Thickness(0);
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();
        }

        _openFileInformation(result, fileName);
    }

    /// <summary>
    /// Builds a PDF report on Letter pages. Page one holds the logo, header text, subject block and
    /// a session grid, all placed at absolute point coordinates. A second section adds page two
    /// with the audio and visual charts and page three with the three mixed charts. Selection and
    /// chart appearance are restored in finally, as in ExportWord.
    /// </summary>
    private void ExportPdf(object sender, RoutedEventArgs e)
    {
        var vm = DataContext as StudyViewModel;
        var selectedIndex = TaskTypeSelectionBox.SelectedIndex;

        var result = false;
        var fileName = string.Empty;
        try
        {
            var exportDialog = new SaveFileDialog
            {
                Title = "Save Study Report",
                DefaultExt = "pdf",
                Filter = "PDF(*.pdf)|*.pdf"
            };
            if (exportDialog.ShowDialog() is false) return;

            // CREATE PDF DOCUMENT.
            var document = PreparePdfDocument();

            // Creates page
            var page = document.Pages.Add();
            var graphics = page.Graphics;

            // set logo
            var resourceInfo = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/NordenixLogoAsResource.jpg"));
            var image = new PdfBitmap(resourceInfo.Stream);
            // The logo is drawn 50×50 at the top-left of the page's drawing area.
            graphics.DrawImage(image, 0, 0, 50, 50);

            // header
            var pdfTextElement = new PdfTextElement("ERP (Event Related Potential) Report", new PdfStandardFont(PdfFontFamily.Helvetica, 16));

            // Positions are absolute points: the title at x 150, y 20, and the date at x 350, y 0,
            // above the title line.
            pdfTextElement.Draw(page, 150, 20);

            var date = "Report Date: " + System.DateTime.Now.ToString("D");
            var pdfTextElement2 = new PdfTextElement(date, new PdfStandardFont(PdfFontFamily.TimesRoman, 10));
            pdfTextElement2.Draw(page, 350, 0);

            // SUBJECT NAME AND DATE OF BIRTH INFO
            var body = "Subject Name: " + vm.FullName + "\nDate of Birth: " + vm.DateOfBirth.Value.ToString("d") + "\n";
            // LineSpacing 2 adds space between the name line and the birth-date line.
            var pdfTextElement3 = new PdfTextElement(body, new PdfStandardFont(PdfFontFamily.TimesRoman, 14)) { StringFormat = new PdfStringFormat { LineSpacing = 2 } };
            pdfTextElement3.Draw(page, 0, 70);

            var pdfTextElement4 = new PdfTextElement("Session List", new PdfStandardFont(PdfFontFamily.Helvetica, 14));
            pdfTextElement4.Draw(page, 250, 100);

            // create table
            var pdfGrid = new PdfGrid();
            var dataTable = new System.Data.DataTable();
            dataTable.Columns.Add("Session No");
            dataTable.Columns.Add("Date");
            dataTable.Columns.Add("Audio\n Go / No-Go");
            dataTable.Columns.Add("Visual\n Go / No-Go");
            dataTable.Columns.Add("Audio/Visual\n Go / No-Go");
            // Each session adds one DataTable row holding its order number and four nulls. The
            // nulls are filled for resolved sessions and replaced by a spanning cell for
            // unresolved ones below.
            for (var i = 0; i < vm.StudiesFromService.Count; i++)
            {
                var session = vm.StudiesFromService[i];
                string[] sessionString =
                {
                    session.Order.ToString(),
                    null,
                    null,
                    null,
                    null
                };

                if (session.IsResolved)
                {
                    var dateOfSession = session.RecordedOn.ToString("d");
                    var audio = session.AudioTaskStudy == null ? "-" : session.AudioTaskStudy.NumberOfGo + "/" + session.AudioTaskStudy.NumberOfNoGo;
                    var visual = session.VisualTaskStudy == null ? "-" : session.VisualTaskStudy.NumberOfGo + "/" + session.VisualTaskStudy.NumberOfNoGo;
                    var mixed = session.MixedTaskStudy == null ? "-" : session.MixedTaskStudy.NumberOfGo + "/" + session.MixedTaskStudy.NumberOfNoGo;

                    sessionString[1] = dateOfSession;
                    sessionString[2] = audio;
                    sessionString[3] = visual;
                    sessionString[4] = mixed;
                }

                dataTable.Rows.Add(sessionString);
            }
            // Binding the table creates grid rows in the same order as StudiesFromService. The
            // column names become pdfGrid.Headers, so pdfGrid.Rows[i] is session i.
            pdfGrid.DataSource = dataTable;

            // Set properties to populate table
            for (var i = 0; i < vm.StudiesFromService.Count; i++)
            {
                var session = vm.StudiesFromService[i];
                if (!session.IsResolved)
                {
                    var pdfCell = pdfGrid.Rows[i].Cells[1];
                    // ColumnSpan 4 makes column 1 cover columns 1–4, matching the merged cell in
                    // the Word report.
                    pdfCell.ColumnSpan = 4;
                    pdfCell.Value = "not resolved: " + session.AbsolutePath;
                }
            }

            pdfGrid.Style.CellPadding = new PdfPaddings(5, 5, 5, 5);
            
            // Session number and date stay left-aligned but are vertically centred. The header row
            // and the three count columns are fully centred with wider character spacing.
            var format = new PdfStringFormat { LineAlignment = PdfVerticalAlignment.Middle, CharacterSpacing = 1 };
            pdfGrid.Columns[0].Format = format;
            pdfGrid.Columns[1].Format = format;
            var format2 = new PdfStringFormat
            {
                Alignment = PdfTextAlignment.Center,
                LineAlignment = PdfVerticalAlignment.Middle,
                CharacterSpacing = 2
            };
            var style = new PdfGridCellStyle { StringFormat = format2 };
            pdfGrid.Headers.ApplyStyle(style);
            pdfGrid.Columns[2].Format = format2;
            pdfGrid.Columns[3].Format = format2;
            pdfGrid.Columns[4].Format = format2;
            // The grid starts at y 125, just below the "Session List" heading drawn at y 100.
            pdfGrid.Draw(page, 0, 125);

            // create second section
            var sectionSecond = document.Sections.Add();
            // Pages added to this section have no bottom margin.
            sectionSecond.PageSettings.Margins.Bottom = 0;
            var pageSecond = sectionSecond.Pages.Add();
            var graphicsSecond = pageSecond.Graphics;

            /* AUDIO */
            // create chart image
            StudyChart.Background = new SolidColorBrush(Colors.White);
            StudyChart.Margin = new Thickness(10, 10, 15, 40);

            TaskTypeSelectionBox.SelectedIndex = 0;
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                var pdfBitmap = new PdfBitmap(stream);
                // The images are drawn at their native size. The y offsets -20 and 220, and 460 on
                // the third page, stack the captures 240 points apart.
                graphicsSecond.DrawImage(pdfBitmap, 50, -20);
            }

            /* VISUAL */
            // create chart image
            TaskTypeSelectionBox.SelectedIndex = 1;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                var pdfBitmap = new PdfBitmap(stream);
                graphicsSecond.DrawImage(pdfBitmap, 50, 220);
            }

            /* MIXED */
            // create third page
            var pageThird = sectionSecond.Pages.Add();
            var graphicsThird = pageThird.Graphics;

            // AUDIO
            // create chart image
            TaskTypeSelectionBox.SelectedIndex = 2;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                var pdfBitmap = new PdfBitmap(stream);
                graphicsThird.DrawImage(pdfBitmap, 50, -20);
            }

            // VISUAL
            // create chart image
            TaskTypeSelectionBox.SelectedIndex = 3;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                var pdfBitmap = new PdfBitmap(stream);
                graphicsThird.DrawImage(pdfBitmap, 50, 220);
            }

            // BOTH
            // create chart image
            TaskTypeSelectionBox.SelectedIndex = 4;
            typeof(SfChart).GetMethod("UpdateArea", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, Type.DefaultBinder, new Type[] { typeof(bool) }, null)?.Invoke(StudyChart, new object[] { true });
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();

            using (System.IO.Stream stream = new MemoryStream())
            {
                StudyChart.Save(stream, new PngBitmapEncoder());
                var pdfBitmap = new PdfBitmap(stream);
                graphicsThird.DrawImage(pdfBitmap, 50, 460);
            }

            // SAVE FILE
            fileName = exportDialog.FileName;
            using FileStream fileStream = new(fileName, FileMode.Create);
            document.Save(fileStream);
            // Close(true) also disposes the document's content after it has been written to the
            // stream.
            document.Close(true);
            result = true;
        }
        catch (Exception exception)
        {
            vm.ShowExceptionMessage(exception, "While pdf exporting");
        }
        finally
        {
            TaskTypeSelectionBox.SelectedIndex = selectedIndex;
            StudyChart.Background = new SolidColorBrush(Colors.Transparent);
            StudyChart.Margin = new Thickness(0);
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();
        }

        _openFileInformation(result, fileName);
    }

    /// <summary>
    /// Saves only the chart as currently shown, without changing the task selection. Chosen formats
    /// come from the dialog filter, and the file is written through the stream that OpenFile
    /// returns for the selected path.
    /// </summary>
    private void ExportChart(object sender, RoutedEventArgs e)
    {
        var vm = DataContext as StudyViewModel;

        var result = false;
        var fileName = string.Empty;
        try
        {
            var exportDialog = new SaveFileDialog
            {
                Title = "Save Chart",
                DefaultExt = "jpg",
                Filter = "JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Bitmap(*.bmp)|*.bmp|PNG(*.png)|*.png"
            };
            // The chart is given a white background and margin only after the user confirms. On
            // cancel, the finally block still re-renders it with the default look.
            if (exportDialog.ShowDialog() is true)
            {
                StudyChart.Background = new SolidColorBrush(Colors.White);
                StudyChart.Margin = new Thickness(10, 10, 10, 40);
                typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
                StudyChart.UpdateLayout();

                // The path is recorded before writing, but result becomes true only after Save
                // returns, so a failed write still suppresses the prompt.
                fileName = exportDialog.FileName;
                using var stream = exportDialog.OpenFile();
                StudyChart.Save(stream, new PngBitmapEncoder());
                result = true;
            }
        }
        catch (Exception exception)
        {
            vm.ShowExceptionMessage(exception, "While chart exporting");
        }
        finally
        {
            // Restores the transparent background and zero margin, then forces a redraw so the
            // on-screen chart matches its normal appearance.
            StudyChart.Background = new SolidColorBrush(Colors.Transparent);
            StudyChart.Margin = new Thickness(0);
            typeof(SfChart).GetMethod("RenderSeries", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(StudyChart, null);
            StudyChart.UpdateLayout();
        }

        _openFileInformation(result, fileName);
    }

    /// <summary>
    /// Builds an empty Letter-size portrait PDF. Its metadata fields are filled and the creation
    /// date is set to the current local time; the caller adds sections and pages.
    /// </summary>
    private PdfDocument PreparePdfDocument()
    {
        var document = new PdfDocument
        {
            PageSettings = { Size = PdfPageSize.Letter, Orientation = PdfPageOrientation.Portrait }
        };
        document.DocumentInformation.Author = "Nordenix.Erp";
        document.DocumentInformation.CreationDate = System.DateTime.Now;
        document.DocumentInformation.Creator = "Nordenix.Erp";
        document.DocumentInformation.Keywords = "PDF";
        document.DocumentInformation.Subject = "Study Report";
        document.DocumentInformation.Title = "Nordenix Study Report";
        return document;
    }

    /// <summary>
    /// Does nothing unless the export succeeded and a path was chosen. The three custom buttons map
    /// to the Yes, No and Cancel results, so "Close", or any other result, simply dismisses the
    /// dialog.
    /// </summary>
    private void _openFileInformation(bool isSuccessful,string filePath)
    {
        if (isSuccessful is false || string.IsNullOrEmpty(filePath)) return;
        var result = _messageBoxService.ShowYesNoCancel("Data exported successfully.", "Export Successful", CustomDialogIcons.Information, new[] { "Open", "Open File Location", "Close" });
        // The first button (Yes) is "Open". It opens the file with the program associated with its
        // extension, which is why UseShellExecute is true.
        if (result == CustomDialogResults.Yes)
        {
            var processStartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = filePath,
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(processStartInfo);
        }
        else if(result == CustomDialogResults.No)
        {
            // Starts explorer with /select so the containing folder opens with the exported file
            // highlighted. The quotes keep paths with spaces intact.
            var processStartInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = "explorer.exe",
                Arguments = $"/select,\"{filePath}\"",
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(processStartInfo);
        }
    }
}
