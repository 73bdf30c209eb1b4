/*
 * Builds Neurofeedback comparison exports from the window's view model and its comparisonChart
 * control: an Excel sheet of session rows, a Word report, a PDF report and a standalone chart
 * image. Each export handler follows the same path: validate the view model with
 * _checkComparisonData, ask for a target path with a save dialog, build the file with Syncfusion,
 * save it, then pass the path to _openFileInformation, which offers to open the file or its
 * folder. The Word, PDF and image exports give the chart a white background and margins, re-render
 * it and snapshot it to PNG. A finally block then restores transparent, margin-free styling.
 * Exceptions are logged through NordenixLogHelper and shown in an error box rather than rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.ViewModels.Reports;
using Nordenix.Common.WPF.Models.NFBComparison;
using Syncfusion.XlsIO;
using System.Globalization;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Media.Imaging;
using Syncfusion.Pdf.Graphics;
using System.Data;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf;
using Nordenix.CoreUtils.NFFile;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.PowerReportSfNet5;
using Nordenix.CoreUtils;
using Microsoft.Win32;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Prism.Ioc;
using System.Diagnostics;
using Nordenix.Common.Scenarios.Helpers;
using Syncfusion.Windows.Shared;
using System.Windows.Media;
using System.Windows.Controls;
using HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment;
using VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment;

namespace Nordenix.Common.WPF.Views.Reports
{
    /// <summary>
    /// Interaction logic for NFBComparisonReportWindow.xaml
    /// </summary>
    public partial class NFBComparisonReportWindow
    {
        /// <summary>
        /// Both services are resolved once in the constructor; _commonSettingsService supplies
        /// ReportLogoPath for the Word and PDF logos, and _messageBoxService shows every error box
        /// and the post-export prompt.
        /// </summary>
        private readonly ICommonSettingsService _commonSettingsService;
        private readonly IMessageBoxService _messageBoxService;
        public NFBComparisonReportWindow()
        {
            // Resolving from the Prism container here, before InitializeComponent, means every
            // export handler can rely on both fields being set.
            _commonSettingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            InitializeComponent();
            // Hooking Closing ties the view model's lifetime to this window, so it is disposed
            // when the window closes.
            Closing += OnWindowClosing;

        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // DataContext may be null or some other type; only an NFBComparisonViewModel is
            // disposed, and any other value is left alone.
            if (DataContext is NFBComparisonViewModel viewModel)
            {
                viewModel.Dispose();
            }

        }

        /// <summary>
        /// Appends a centered "Patient Information" heading and a six-row, two-column label/value
        /// table to the given Word section, then a text paragraph from SfFormattingHelper and a
        /// page break so that whatever ExportWordAsync adds next starts on a fresh page.
        /// </summary>
        private void _addPatientInformationToWord(IWSection section, PatientInformation patientInformation)
        {
            IWParagraph paragraph = section.AddParagraph();
            string title = "Patient Information";
            paragraph.AppendText(title).CharacterFormat.FontSize = 16f;
            paragraph.ApplyStyle(BuiltinStyle.Heading2);
            paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
            paragraph.AppendBreak(BreakType.LineBreak);

            // Must equal the number of label/value pairs written below (six); adding a field means
            // raising it, because the helper can only index cells that ResetCells has created.
            int rowCount = 6;
            IWTable table = section.AddTable();
            // Each call adds a new left-aligned 11-point paragraph to cell (i, j); a null value is
            // turned into an empty string before AppendText.
            void AddText2Table(int i, int j, string textStr)
            {
                if (textStr == null)
                    textStr = string.Empty;
                IWParagraph paragraph = table[i, j].AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Left;
                paragraph.AppendText(textStr).CharacterFormat.FontSize = 11f;
            }

            // ResetCells has to run before the first AddText2Table call, since the helper indexes
            // table[i, j] and those cells only exist after this call.
            table.ResetCells(rowCount, 2);
            int rowIndex = 0;

            // The label call uses rowIndex unchanged and the value call increments it afterwards,
            // so each pair shares one row: row 0 holds the name, row 1 the ID, and so on through
            // row 5 for ethnicity.
            AddText2Table(rowIndex, 0, "Patient Name");
            AddText2Table(rowIndex++, 1, patientInformation.FullName);

            AddText2Table(rowIndex, 0, "Patient ID");
            AddText2Table(rowIndex++, 1, patientInformation.PatientId.ToString());

            AddText2Table(rowIndex, 0, "Date Of Birth");
            // The "D" format gives the long date pattern of the current culture.
            AddText2Table(rowIndex++, 1, patientInformation.DateOfBirth.ToString("D"));

            AddText2Table(rowIndex, 0, "Gender");
            AddText2Table(rowIndex++, 1, patientInformation.Gender);

            AddText2Table(rowIndex, 0, "Handedness");
            // A null or empty Handedness, or the value "0", is written as "Unknown"; any other
            // value, for example "Right", is written as it is.
            AddText2Table(rowIndex++, 1, string.IsNullOrEmpty(patientInformation.Handedness) 
                ? "Unknown" : patientInformation.Handedness.Equals("0") 
                ? "Unknown" : patientInformation.Handedness);
                
            AddText2Table(rowIndex, 0, "Ethnicity");
            AddText2Table(rowIndex++, 1, patientInformation.Ethnicity);


            // The page break after the table pushes the following content onto a new page.
            SfFormattingHelper.AddTextParagraph(section);
            section.AddParagraph().AppendBreak(BreakType.PageBreak);
        }

        /// <summary>
        /// PDF counterpart of _addPatientInformationToWord with the same six fields and the same
        /// Handedness rule. The title is always drawn at x 250 and startY, while startX only moves
        /// the grid, whose top sits 10 points below the title's bottom edge.
        /// </summary>
        private void _addPatientInformationToPdf(PdfPage page, 
            PatientInformation patientInformation, 
            float startX, 
            float startY)
        {
            var graphics = page.Graphics;
            PdfStandardFont boldFont = new PdfStandardFont(PdfFontFamily.Helvetica, 14);

            PdfTextElement titleElement = new PdfTextElement("Patient Information", boldFont);

            // Draw returns a layout result whose Bounds.Bottom is where the title ended; if that
            // is 327, the grid starts at 337.
            float titleBottomY = titleElement.Draw(page, 250, startY).Bounds.Bottom + 10;

            PdfGrid grid = new PdfGrid();

            // The DataTable becomes the grid's data source, so its two columns become the grid
            // columns and their names "Field" and "Value" appear as the header.
            var dataTable = new DataTable();
            void AddRow(string field, string value) {
                // A null value is stored as an empty string, so every cell receives text.
                dataTable.Rows.Add(field, value ?? string.Empty);
            }
            dataTable.Columns.Add("Field");
            dataTable.Columns.Add("Value");

            AddRow("Patient Name", patientInformation.FullName);
            AddRow("Patient ID", patientInformation.PatientId.ToString());
            AddRow("Date Of Birth", patientInformation.DateOfBirth.ToString("D"));
            AddRow("Gender", patientInformation.Gender);

            AddRow("Handedness", string.IsNullOrEmpty(patientInformation.Handedness)||patientInformation.Handedness=="0" 
                ? "Unknown" : patientInformation.Handedness);
            AddRow("Ethnicity", patientInformation.Ethnicity);

            grid.DataSource = dataTable;
            grid.Style = new PdfGridStyle {
                CellPadding = new PdfPaddings(5, 5, 5, 5)
            };
            // grid.Columns is populated from the DataSource assigned above, so these formats must
            // be set after that assignment.
            grid.Columns[0].Format = new PdfStringFormat { 
                Alignment = PdfTextAlignment.Left, 
                LineAlignment = PdfVerticalAlignment.Middle 
            };
            grid.Columns[1].Format = new PdfStringFormat { 
                Alignment = PdfTextAlignment.Left, 
                LineAlignment = PdfVerticalAlignment.Middle 
            };

            // grid.Rows holds only the data rows, not the header, so this bolds the label column
            // of each of the six field rows.
            foreach (PdfGridRow row in grid.Rows) {
                row.Cells[0].Style.Font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Bold);
            }

            grid.Draw(page, startX, titleBottomY);
        }

        /// <summary>
        /// Check if view model can run comparison
        /// </summary>
        private Result _checkComparisonData(NFBComparisonViewModel? vm)
        {
            // IsSuccessful is set to true only when both checks pass; on either failure the error
            // box has already been shown, so callers just return.
            Result result = new Result();
            if (vm == null)
            {
                _messageBoxService.ShowError(
                    "View model is not set. Please reopen the comparison window.",
                    "Export Data");
                return result;
            }

            // A null list and an empty list are both rejected, so every export that proceeds has
            // at least one session row to write.
            if (vm.FeedbackComparisonModels == null ||
                !vm.FeedbackComparisonModels.Any())
            {
                string message = "No comparison session available to export.";
                _messageBoxService.ShowError(message, "Export Data");
                return result;
            }

            result.IsSuccessful = true;
            return result;
        }

        /// <summary>
        /// Writes a header row and one row per comparison model to the first sheet of a new
        /// workbook. Canceling the dialog returns before anything is written, and without reaching
        /// the success prompt.
        /// </summary>
        private async void ExportDataAsync(object sender, RoutedEventArgs e)
        {
            NFBComparisonViewModel? vm = DataContext as NFBComparisonViewModel;
            if (!_checkComparisonData(vm).IsSuccessful)
                return;
            bool isSuccessful = false;
            string filePath = string.Empty;

            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = "Save Session As",
                    DefaultExt = "xlsx",
                    Filter = "Excel files (*.xlsx)|*.xlsx"
                };

                // ShowDialog returns bool?, and only true continues; false or null ends the
                // export.
                if (saveFileDialog.ShowDialog() == true)
                {
                    filePath = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }

                using (ExcelEngine excelEngine = new ExcelEngine())
                {
                    IApplication application = excelEngine.Excel;
                    // Sets the workbook format that the .xlsx file is saved in.
                    application.DefaultVersion = ExcelVersion.Excel2013;
                    IWorkbook workbook = application.Workbooks.Create(1);

                    IWorksheet worksheet = workbook.Worksheets[0];

                    // XlsIO rows and columns start at 1, so the header goes in row 1 and data
                    // starts at row 2; three sessions fill rows 2 to 4.
                    int rowIndex = 1;

                    string[] headerList = { "Session No", "Date", "Min", "Max" };
                    // Passing false imports the array across a row, so the four headers land in
                    // columns A to D.
                    worksheet.ImportArray(headerList, rowIndex, 1, false);
                    rowIndex++;

                    // Every value is written as text. Min and max use "F2" with the invariant
                    // culture, so 12.345 becomes "12.35" with a period whatever the user's locale,
                    // while RecordingDate uses the current culture's default format.
                    var dataList = vm.FeedbackComparisonModels
                        .Select(m => new string[] {
                            m.No.ToString(),
                            m.RecordingDate.ToString(),
                            m.MeasureDataMin.ToString("F2", CultureInfo.InvariantCulture),
                            m.MeasureDataMax.ToString("F2", CultureInfo.InvariantCulture)
                        }).ToList();
                    foreach (var data in dataList)
                    {
                        worksheet.ImportArray(data, rowIndex, 1, false);
                        rowIndex++;
                    }

                    // FileMode.Create overwrites an existing file; isSuccessful is set only after
                    // SaveAs returns without throwing.
                    using (FileStream stream = new FileStream(filePath, FileMode.Create))
                    {
                        workbook.SaveAs(stream);
                        isSuccessful = true;
                    }
                }
            }
            catch (Exception exception)
            {
                string msg = "While data exporting";
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, msg);
                _messageBoxService.ShowError(exception.Message, msg);
            }
            // Reached both after a successful save and after a caught exception;
            // _openFileInformation does nothing unless isSuccessful is true.
            _openFileInformation(isSuccessful, filePath);
        }

        /// <summary>
        /// Builds a portrait section with the logo, report date, title, subject lines, session
        /// table and patient table, then a landscape section holding a chart snapshot, and saves it
        /// as .docx. The finally block restores the chart's on-screen styling on every exit from
        /// the try block, including a canceled dialog.
        /// </summary>
        private async void ExportWordAsync(object sender, RoutedEventArgs e)
        {

            NFBComparisonViewModel? vm = DataContext as NFBComparisonViewModel;
            if (!_checkComparisonData(vm).IsSuccessful)
                return;
            bool isSuccessful = false;
            string filePath = string.Empty;
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = "Save Comparison Report",
                    DefaultExt = "docx",
                    Filter = "Word(*.docx)|*.docx"
                };

                // Returning here still runs the finally block, which re-renders the chart with its
                // normal transparent styling.
                if (saveFileDialog.ShowDialog() != true)
                    return;
                using WordDocument document = new WordDocument();
                IWSection section = document.AddSection();
                // 72 points is one inch, so each page edge keeps a one-inch margin.
                section.PageSetup.Margins.All = 72f;

                IWParagraph paragraph = section.AddParagraph();
                using Stream imageStream = File.OpenRead(_commonSettingsService.ReportLogoPath);
                // The logo stream comes from a using declaration, so it stays open until the end
                // of the try block, after the document has been saved.
                IWPicture picture = paragraph.AppendPicture(imageStream);
                // Through wrapping lets the 75 x 75 point logo float 25 points right of the left
                // margin at the top of its paragraph, with the following paragraphs flowing past
                // it.
                picture.TextWrappingStyle = TextWrappingStyle.Through;
                picture.HorizontalOrigin = HorizontalOrigin.LeftMargin;
                picture.VerticalOrigin = VerticalOrigin.Paragraph;
                picture.Width = 75f;
                picture.Height = 75f;
                picture.HorizontalPosition = 25;
                picture.VerticalPosition = 0;

                IWParagraph paragraph1 = section.AddParagraph();
                paragraph1.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Right;
                string text = "Report Date: " + DateTime.Now.ToString("D");
                paragraph1.AppendText(text);

                IWParagraph paragraph2 = section.AddParagraph();
                string titleStr1 = "Neurofeedback Comparison Report";
                paragraph2.AppendText(titleStr1).CharacterFormat.FontSize = 20f;
                paragraph2.ApplyStyle(BuiltinStyle.Heading1);
                paragraph2.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;

                var fnStr = "Subject Name: " + vm.PatientInformation.FullName
                            + "\nDate of Birth: " + vm.PatientInformation.DateOfBirth.ToString("d")
                            + "\n";
                // The three leading line breaks start the subject name and birth date three lines
                // below the top of this paragraph.
                IWParagraph paragraph4 = section.AddParagraph();
                paragraph4.AppendBreak(BreakType.LineBreak);
                paragraph4.AppendBreak(BreakType.LineBreak);
                paragraph4.AppendBreak(BreakType.LineBreak);
                paragraph4.AppendText(fnStr);
                paragraph4.AppendBreak(BreakType.LineBreak);
                   
                string titleStr = "Session List";
                IWParagraph paragraph3 = section.AddParagraph();
                paragraph3.AppendText(titleStr).CharacterFormat.FontSize = 16f;
                paragraph3.ApplyStyle(BuiltinStyle.Heading2);
                paragraph3.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                paragraph3.AppendBreak(BreakType.LineBreak);
                // One table row is needed per model, plus one header row.
                int protocolTotalCount = vm.FeedbackComparisonModels.Count;

                IWTable table = section.AddTable();
                // With four models this creates five rows by three columns, with row 0 as the
                // header.
                table.ResetCells(protocolTotalCount + 1, 3);
                table.TableFormat.Paddings.Bottom = 10f;
                table.TableFormat.Paddings.Top = 10f;
                table[0, 0].AddParagraph().AppendText("Session No");
                table[0, 1].AddParagraph().AppendText("Date");
                table[0, 2].AddParagraph().AppendText("Min - Max");

                // Each header cell holds exactly the one paragraph added above, so
                // ChildEntities[0] is that paragraph.
                foreach (WTableCell cell in table.Rows[0].Cells)
                {
                    cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                    ((IWParagraph)cell.ChildEntities[0]).ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                }

                // Table row i shows model i - 1 because row 0 is the header.
                for (int i = 1; i < protocolTotalCount + 1; i++)
                {
                    NFBFileComparisonModel model =  vm.FeedbackComparisonModels[i-1];

                    var noString = model.No.ToString();

                    table[i, 0].AddParagraph().AppendText(noString);

                    var dateString = model.RecordingDate.ToString();
                    table[i, 1].AddParagraph().AppendText(dateString);
                    // The two values are joined with a hyphen, for example 1.5 and 3.25 give
                    // "1.50-3.25".
                    table[i, 2].AddParagraph().AppendText(model.MeasureDataMin.ToString("F2", CultureInfo.InvariantCulture) 
                        + "-" + model.MeasureDataMax.ToString("F2", CultureInfo.InvariantCulture));

                    // The loop covers only column 2, so only the Min - Max cells are centered;
                    // Session No and Date keep the default alignment.
                    for (int j = 2; j < 3; j++)
                    {
                        WTableCell cell = table.Rows[i].Cells[j];
                        cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                        ((IWParagraph)cell.ChildEntities[0]).ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                    }
                }

                PatientInformation patientInformation = vm.PatientInformation;
                // The patient table follows the session list in the same section and ends with a
                // page break.
                _addPatientInformationToWord(section, patientInformation);

                // A separate section lets the landscape orientation apply only to the chart page.
                IWSection compareSection = document.AddSection();
                // Landscape mode
                compareSection.PageSetup.Orientation = PageOrientation.Landscape;
                compareSection.PageSetup.Margins.All = 72f;
                IWParagraph paragraph5 = compareSection.AddParagraph();
                // The chart is given a white background and margins, and its non-public
                // RenderSeries method is invoked by reflection and followed by UpdateLayout, so it
                // is redrawn with these settings before Save captures it as PNG.
                comparisonChart.Background = new SolidColorBrush(Colors.White);
                comparisonChart.Margin = new System.Windows.Thickness(10, 10, 15, 40);
                comparisonChart.GetType()
                    .GetMethod("RenderSeries",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance)
                    .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
                using MemoryStream stream = new MemoryStream();                
                comparisonChart.Save(stream, new PngBitmapEncoder());
                // Writing left the position at the end, so the stream is rewound before
                // AppendPicture reads it.
                stream.Position = 0;
                IWPicture picture1 = paragraph5.AppendPicture(stream);

                WPageSetup compareSectionPageSetup = compareSection.PageSetup;
                // The picture is set to the full printable area, page size minus both margins, in
                // both directions independently; a 842 x 595 point page with 72-point margins
                // gives 698 x 451, whatever the snapshot's aspect ratio.
                float widthF = compareSectionPageSetup.PageSize.Width -
                    compareSectionPageSetup.Margins.Left - compareSectionPageSetup.Margins.Right;
                float heightF = compareSectionPageSetup.PageSize.Height -
                    compareSectionPageSetup.Margins.Top - compareSectionPageSetup.Margins.Bottom;
                picture1.Width = widthF;
                picture1.Height = heightF;

                paragraph5.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                paragraph5.ParagraphFormat.BeforeSpacing = 0;
                paragraph5.ParagraphFormat.AfterSpacing = 0;

                // The path is stored only now, so an exception thrown earlier leaves filePath
                // empty.
                filePath = saveFileDialog.FileName;
                using (FileStream stream2 = new FileStream(filePath, FileMode.Create))
                {
                    // Close runs after Save has written the stream; isSuccessful is set only once
                    // both return.
                    document.Save(stream2, FormatType.Docx);
                    document.Close();
                    isSuccessful = true;
                }
            }
            catch (Exception exception)
            {
                string msg = "While word exporting";
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, msg);
                _messageBoxService.ShowError(exception.Message, msg);
            }
            finally
            {
                // Runs after success, failure or cancel, restoring the transparent background and
                // zero margin and redrawing the chart for on-screen use.
                comparisonChart.Background = new SolidColorBrush(Colors.Transparent);
                comparisonChart.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                comparisonChart.GetType()
                   .GetMethod("RenderSeries",
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.Instance)
                   .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
            }
            _openFileInformation(isSuccessful, filePath);
        }

        /// <summary>
        /// Builds a PDF with a portrait first page (logo, title, date, subject lines, session grid
        /// and patient block) and an A4 landscape page holding the chart snapshot scaled to fit. As
        /// in the Word export, the finally block restores the chart's styling on every exit from
        /// the try block.
        /// </summary>
        private async void ExportPdfAsync(object sender, RoutedEventArgs e)
        {
            NFBComparisonViewModel? vm = DataContext as NFBComparisonViewModel;
            if (!_checkComparisonData(vm).IsSuccessful)
                return;
            bool isSuccessful = false;
            string filePath = string.Empty;
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = "Save Comparison Report",
                    DefaultExt = "pdf",
                    Filter = "PDF(*.pdf)|*.pdf"
                };

                if (saveFileDialog.ShowDialog() != true)
                    return;
                using PdfDocument document = PreparePdfDocument();
                PdfPage page = document.Pages.Add();

                PdfGraphics graphics = page.Graphics;

                // Insert logo image to report
                using Stream imageStream = File.OpenRead(_commonSettingsService.ReportLogoPath);
                PdfBitmap image = new PdfBitmap(imageStream);
                // The logo is drawn 50 x 50 points at the top-left corner of the page.
                graphics.DrawImage(image, 0, 0, 50, 50);


                // Add Title and Date information
                PdfTextElement textElement = new PdfTextElement("Neurofeedback Comparison Report",
                    new PdfStandardFont(PdfFontFamily.Helvetica, 16));
                // Everything on the first page is placed at fixed coordinates: title at (150, 20),
                // date at (350, 0), subject lines at y 70, the "Session List" heading at (250,
                // 100) and the grid at y 125. Changing one position may make text overlap its
                // neighbours.
                textElement.Draw(page, 150, 20);
                textElement = new PdfTextElement("Report Date: " + DateTime.Now.ToString("D"),
                    new PdfStandardFont(PdfFontFamily.TimesRoman, 10));
                textElement.Draw(page, 350, 0);

                var patientStr = "Subject Name: " + vm.PatientInformation.FullName
                            + "\nDate of Birth: " + vm.PatientInformation.DateOfBirth.ToString("d")
                            + "\n";
                // LineSpacing adds extra space between the subject name line and the birth date
                // line.
                textElement = new PdfTextElement(patientStr,
                    new PdfStandardFont(PdfFontFamily.TimesRoman, 14))
                {
                    StringFormat = new PdfStringFormat()
                    {
                        LineSpacing = 2,
                    }
                };
                textElement.Draw(page, 0, 70);

                // Add session list
                textElement = new PdfTextElement("Session List",
                    new PdfStandardFont(PdfFontFamily.Helvetica, 14));
                textElement.Draw(page, 250, 100);
                PdfGrid grid = new PdfGrid();
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("Session No");
                dataTable.Columns.Add("Date");
                dataTable.Columns.Add("Min-Max");
                foreach (var model in vm.FeedbackComparisonModels)
                {
                    string[] arr = new string[3];

                    arr[0] = model.No.ToString();

                    arr[1] = model.RecordingDate.ToString();
                    arr[2] = model.MeasureDataMin.ToString("F2", CultureInfo.InvariantCulture)
                        + "-" + model.MeasureDataMax.ToString("F2", CultureInfo.InvariantCulture);
                    // The string array is passed as the row's object values, one element per
                    // column in column order.
                    dataTable.Rows.Add(arr);
                }
                grid.DataSource = dataTable;
                PdfGridStyle gridStyle = new PdfGridStyle()
                {
                    CellPadding = new PdfPaddings(5, 5, 5, 5)
                };
                grid.Style = gridStyle;

                // Shared by columns 0 and 1; with no Alignment set they keep the default
                // horizontal alignment and are centered only vertically.
                PdfStringFormat leftStringFormat = new PdfStringFormat
                {
                    LineAlignment = PdfVerticalAlignment.Middle,
                    CharacterSpacing = 1
                };
                grid.Columns[0].Format = leftStringFormat;
                grid.Columns[1].Format = leftStringFormat;

                PdfStringFormat centerStringFormat = new PdfStringFormat
                {
                    Alignment = PdfTextAlignment.Center,
                    LineAlignment = PdfVerticalAlignment.Middle,
                    CharacterSpacing = 2
                };
                PdfGridCellStyle headerCellStyle = new PdfGridCellStyle
                {
                    StringFormat = centerStringFormat
                };
                // The header cells and the Min-Max column use the centered format with wider
                // character spacing.
                grid.Headers.ApplyStyle(headerCellStyle);
                grid.Columns[2].Format = centerStringFormat;
                // The layout result gives the page the grid finished on and its bounds, which the
                // patient block placement below depends on.
                var gridResult = grid.Draw(page, 0, 125);

                PatientInformation patientInformation = vm.PatientInformation;
                // The patient block is placed at y 310, or lower when the session grid drawn at
                // y 125 extends past that, on the page where the grid ends.
                _addPatientInformationToPdf(gridResult.Page, patientInformation, 0,
                    Math.Max(310, gridResult.Bounds.Bottom + 10));
                // Landscape section
                PdfSection section = document.Sections.Add()!;
                section.PageSettings.Size = PdfPageSize.A4;
                section.PageSettings.Orientation = PdfPageOrientation.Landscape;
                section.PageSettings.Margins.All = 0f;

                PdfPage graphPage = section.Pages.Add();
                PdfGraphics compareGraphics = graphPage.Graphics;
                comparisonChart.Background = new SolidColorBrush(Colors.White);
                comparisonChart.Margin = new System.Windows.Thickness(10, 10, 15, 40);
                comparisonChart.GetType()
                    .GetMethod("RenderSeries",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance)
                    .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
                using (var stream = new MemoryStream())
                {
                    comparisonChart.Save(stream, new PngBitmapEncoder());
                    stream.Position = 0; // 确保流位置在开头

                    PdfBitmap image1 = new PdfBitmap(stream);
                    // With zero margins the client size covers the whole landscape page.
                    float pageWidth = graphPage.GetClientSize().Width;
                    float pageHeight = graphPage.GetClientSize().Height;

                    float width = image1.Width;
                    float height = image1.Height;

                    // 计算缩放比例
                    float scaleX = pageWidth / width;
                    float scaleY = pageHeight / height;
                    // Taking the smaller ratio keeps the aspect ratio and fits both dimensions: a
                    // 1600 x 900 image on an 842 x 595 area gives 0.526 and 0.661, so scale 0.526
                    // and a drawn size of about 842 x 474.
                    float scale = Math.Min(scaleX, scaleY);

                    float newWidth = width * scale;
                    float newHeight = height * scale;

                    // The leftover space is split evenly, so in the example above x is 0 and y is
                    // about 60, centering the image vertically.
                    float x = (pageWidth - newWidth) / 2;
                    float y = (pageHeight - newHeight) / 2;

                    // 绘制图像到PDF页面
                    compareGraphics.DrawImage(image1, x, y, newWidth, newHeight);
                }

                filePath = saveFileDialog.FileName;
                using (FileStream pdfStream = new FileStream(filePath, FileMode.Create))
                {
                    document.Save(pdfStream);
                    // Close(true) also disposes the document's resources once the file has been
                    // written.
                    document.Close(true);
                    isSuccessful = true;
                }
            }
            catch (Exception exception)
            {
                string msg = "While pdf exporting";
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, msg);
                _messageBoxService.ShowError(exception.Message, msg);
            }
            finally
            {
                comparisonChart.Background = new SolidColorBrush(Colors.Transparent);
                comparisonChart.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                comparisonChart.GetType()
                   .GetMethod("RenderSeries",
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.Instance)
                   .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
            }
            _openFileInformation(isSuccessful, filePath);
        }


        /// <summary>
        /// Saves only the chart, restyled and re-rendered the same way as for the reports but with
        /// a 10-point right margin instead of 15, and restores the on-screen styling in the finally
        /// block.
        /// </summary>
        private async void _exportChartAsync(object sender, RoutedEventArgs e)
        {
            NFBComparisonViewModel? vm = DataContext as NFBComparisonViewModel;
            if (!_checkComparisonData(vm).IsSuccessful)
                return;
            bool isSuccessful = false;
            string filePath = string.Empty;
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = "Save Chart",
                    DefaultExt = "jpg",
                    Filter = "JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Bitmap(*.bmp)|*.bmp|PNG(*.png)|*.png"
                };
                if (saveFileDialog.ShowDialog() != true)
                    return;
                comparisonChart.Background = new SolidColorBrush(Colors.White);
                comparisonChart.Margin = new System.Windows.Thickness(10, 10, 10, 40);
                comparisonChart.GetType()
                    .GetMethod("RenderSeries",
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance)
                    .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
                filePath = saveFileDialog.FileName;
                // OpenFile opens the file chosen in the dialog for writing, creating or
                // overwriting it.
                using (Stream stream = (saveFileDialog.OpenFile()))
                {
                    comparisonChart.Save(stream, new PngBitmapEncoder());
                    isSuccessful = true;
                }
            }
            catch (Exception exception)
            {
                string msg = "While chart exporting";
                await NordenixLogHelper.LogForDiagnosticsAsync(exception, msg);
                _messageBoxService.ShowError(exception.Message, msg);
            }
            finally
            {
                comparisonChart.Background = new SolidColorBrush(Colors.Transparent);
                comparisonChart.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                comparisonChart.GetType()
                   .GetMethod("RenderSeries",
                   System.Reflection.BindingFlags.NonPublic |
                   System.Reflection.BindingFlags.Instance)
                   .Invoke(comparisonChart, null);
                comparisonChart.UpdateLayout();
            }
            _openFileInformation(isSuccessful, filePath);
        }


        /// <summary>
        /// Creates the document used by ExportPdfAsync with Letter portrait as the default page
        /// setup and fills in its metadata; the caller owns the returned document and disposes it.
        /// </summary>
        private PdfDocument PreparePdfDocument()
        {
            PdfDocument document = new PdfDocument
            {
                PageSettings =
                {
                    Size = PdfPageSize.Letter,
                    Orientation = PdfPageOrientation.Portrait
                }
            };
            document.DocumentInformation.Author = "Nordenix.NeurofeedbackComparison";
            // The creation date is the moment of export, in local time.
            document.DocumentInformation.CreationDate = DateTime.Now;
            document.DocumentInformation.Creator = "Nordenix.NeurofeedbackComparison";
            document.DocumentInformation.Keywords = "PDF";
            document.DocumentInformation.Subject = "Comparison Report";
            document.DocumentInformation.Title = "Neurofeedback Comparison Report";
            return document;
        }

        /// <summary>
        /// Offers to open the exported file or show it in Explorer, but only when the export
        /// succeeded and a path exists; otherwise it does nothing.
        /// </summary>
        private void _openFileInformation(bool isSuccessful, string filePath)
        {
            if (isSuccessful && !string.IsNullOrEmpty(filePath))
            {
                CustomDialogResults result = _messageBoxService.ShowYesNoCancel(
                    "Data exported successfully.",
                    "Export Successful",
                    CustomDialogIcons.Information,
                    ["Open", "Open File Location", "Close"]);

                if (result == CustomDialogResults.Yes)
                {
                    // UseShellExecute is needed so the file is opened by the application
                    // associated with its extension rather than started as an executable.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = filePath,
                        UseShellExecute = true
                    });
                }
                else if (result == CustomDialogResults.No)
                {
                    // The /select switch opens Explorer with the file highlighted; quoting the
                    // path keeps paths with spaces intact. Any result other than Yes or No closes
                    // the prompt without further action.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = $"/select,\"{filePath}\"",
                        UseShellExecute = true
                    });

                }
            }
        }
    }
}
