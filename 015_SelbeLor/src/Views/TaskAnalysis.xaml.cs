/*
 * Code-behind for the task analysis view that exports its two charts, CorrectTrialsChart and
 * TrialsChart, either as two image files or inside a PDF report with the view model's subject
 * details and trial counts. Both export handlers follow the same sequence: ask for a destination,
 * give each chart a white background and re-render it, poll for up to 10 seconds until both charts
 * have raised LayoutUpdated, write the output, and in finally restore a transparent background.
 * Errors are caught and shown through the injected message box service. The outcome goes to
 * ExportHelper.HandleExportResult, except when the PDF dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using SelbeLor.Helper;
using SelbeLor.ViewModels;
using Zalbezo.CoreUtils.Services.Interfaces;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using Syncfusion.UI.Xaml.Charts;

namespace SelbeLor.Views
{
    /// <summary>
    /// Interaction logic for TaskAnalysis.xaml
    /// </summary>
    public partial class TaskAnalysis
    {
        private readonly IMessageBoxService _messageBoxService;

        public TaskAnalysis( IMessageBoxService messageBoxService )
        {
            InitializeComponent();
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Click handler that saves both charts as separate images, deriving two file names from
        /// the single name picked in the dialog.
        /// </summary>
        private void ExportChart( object sender, RoutedEventArgs e )
        {
            // Declared before the try so the call after finally can always read them; after a
            // cancelled dialog or an exception, result stays false.
            var destFile = string.Empty;
            var destFile2 = string.Empty;
            var result = false;
            try
            {
                var dlg = new SaveFileDialog
                          {
                              Title = "Save Chart",
                              DefaultExt = "jpg",
                              Filter = "JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Bitmap(*.bmp)|*.bmp|PNG(*.png)|*.png"
                          };

                // Show save file dialog box
                if ( dlg.ShowDialog() == true )
                {
                    // Set by the LayoutUpdated handlers below; the wait loop treats both being
                    // true as both charts having re-rendered with the new background.
                    var renderedCorrectTrials = false;
                    var renderedTrials = false;

                    this.CorrectTrialsChart.LayoutUpdated += (s, args) => { renderedCorrectTrials = true; };
                    this.TrialsChart.LayoutUpdated += (s, args) => { renderedTrials = true; };

                    // set white theme background
                    this.CorrectTrialsChart.Background = new SolidColorBrush( Colors.White );
                    // RenderSeries is a non-public chart method reached through reflection to
                    // force the series to redraw; the null-conditional call skips it silently if
                    // no such method is found, and UpdateLayout then forces a layout pass.
                    this.CorrectTrialsChart.GetType()
                        .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                        ?.Invoke( this.CorrectTrialsChart, null );
                    this.CorrectTrialsChart.UpdateLayout();

                    // set white theme background
                    this.TrialsChart.Background = new SolidColorBrush( Colors.White );
                    this.TrialsChart.GetType()
                        .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                        ?.Invoke( this.TrialsChart, null );
                    this.TrialsChart.UpdateLayout();

                    var renderComplete = false;
                    var totalDelay = 0;
                    // Polls every 100 ms for at most 10000 ms, so at most 100 rounds, stopping as
                    // soon as both flags are set; reaching the limit first aborts the export
                    // below.
                    while ( !renderComplete && totalDelay < 10000 )
                    {
                        Thread.Sleep( 100 );
                        totalDelay += 100;
                        renderComplete = ( renderedCorrectTrials && renderedTrials );
                    }

                    if ( renderComplete )
                    {
                        // Both files keep the folder and extension of the chosen file and differ
                        // only by a suffix, e.g. C:\out\run.png gives C:\out\runReactionTime.png
                        // for CorrectTrialsChart and C:\out\runTrials.png for TrialsChart.
                        destFile = Path.Combine(
                            Path.GetDirectoryName( dlg.FileName ),
                            Path.GetFileNameWithoutExtension( dlg.FileName ) + "ReactionTime" + Path.GetExtension( dlg.FileName )
                        );
                        this.CorrectTrialsChart.Save( destFile );

                        destFile2 = Path.Combine(
                            Path.GetDirectoryName( dlg.FileName ),
                            Path.GetFileNameWithoutExtension( dlg.FileName ) + "Trials" + Path.GetExtension( dlg.FileName )
                        );
                        this.TrialsChart.Save( destFile2 );
                    }
                    else
                    {
                        // Thrown so the catch shows the message with result still false; finally
                        // still restores both charts.
                        throw new Exception( "Rendering timeout occurred. Export aborted." );
                    }

                    // Reached only after both files were saved.
                    _messageBoxService.ShowInformation( "Image Exported" );
                    result = true;
                }
            }
            catch ( Exception ex )
            {
                // Any failure, such as the timeout or a save error, is shown by its message alone;
                // destFile may already hold a path even though result is false.
                _messageBoxService.ShowError( ex.Message );
            }
            finally
            {
                // back to transparent theme background
                this.CorrectTrialsChart.Background = new SolidColorBrush( Colors.Transparent );
                // Runs in every case, even after a cancelled dialog, returning both charts to a
                // transparent background and re-rendering them the same way as before the export.
                this.CorrectTrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.CorrectTrialsChart, null );
                this.CorrectTrialsChart.UpdateLayout();

                // back to transparent theme background
                this.TrialsChart.Background = new SolidColorBrush( Colors.Transparent );
                this.TrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.TrialsChart, null );
                this.TrialsChart.UpdateLayout();
            }

            // Both paths are passed even when empty, e.g. after a cancelled dialog.
            ExportHelper.HandleExportResult( result, new List<string> { destFile, destFile2 } );
        }

        /// <summary>
        /// Click handler that builds a Letter-size PDF report: a first page with logo, title,
        /// report date, subject details and a table of trial counts, then both charts drawn as
        /// images, saved to the chosen file.
        /// </summary>
        private void ExportPdf( object sender, RoutedEventArgs e )
        {
            var destFile = string.Empty;
            var result = false;
            try
            {
                var dialog = new SaveFileDialog
                             {
                                 Title = "Save Study Report",
                                 DefaultExt = "pdf",
                                 Filter = "PDF(*.pdf)|*.pdf"
                             };
                // Cancelling returns straight out of the try, so finally still restores the
                // charts, but HandleExportResult at the end of the method is not called.
                if ( dialog.ShowDialog() == false )
                {
                    return;
                }

                var viewModel = DataContext as TaskAnalysisViewModel;
                destFile = dialog.FileName;

                // Creation of new PDF document
                var document = _preparePdfDocument();

                // Add a new page
                var pdfPage = document.Pages.Add();
                // These first-page graphics are used for every drawing below, both charts
                // included.
                var graphics = pdfPage.Graphics;

                // add logo
                var stream = Application.GetResourceStream( new Uri( "pack://application:,,,/Resources/NordenixLogoAsResource.jpg" ) );
                // The logo comes from an application resource and is drawn in a 50 by 50 box at
                // the top-left corner.
                var img = new PdfBitmap( stream.Stream );
                graphics.DrawImage( img, 0, 0, 50, 50 );

                //Draw the header text
                var heading = new PdfTextElement( "ERP (Event Related Potential) Report", new PdfStandardFont( PdfFontFamily.TimesRoman, 16 ) );
                heading.Draw( pdfPage, 150, 20 );

                // "D" is the current culture's long date pattern; the text sits at x 350 on the
                // top edge, right of the heading at x 150.
                var dateStr = "Report Date: " + DateTime.Now.ToString( "D" );
                var h1 = new PdfTextElement( dateStr, new PdfStandardFont( PdfFontFamily.Helvetica, 10 ) );
                h1.Draw( pdfPage, 350, 0 );

                // accompacting subject information
                var subjectHeading = "Subject Name: " + viewModel.FullName + "\n";
                // The date of birth line, in short date format, is added only when a value exists;
                // otherwise the block holds just the name.
                if ( viewModel.DateOfBirth.HasValue )
                {
                    subjectHeading += "Date of Birth: " + viewModel.DateOfBirth.Value.ToString( "d" ) + "\n";
                }
                var h2 = new PdfTextElement( subjectHeading, new PdfStandardFont( PdfFontFamily.Helvetica, 14 ) )
                         {
                             StringFormat = new PdfStringFormat { LineSpacing = 2 }
                         };
                h2.Draw( pdfPage, 0, 70 );

                var h3 = new PdfTextElement( "Session List", new PdfStandardFont( PdfFontFamily.TimesRoman, 14 ) );
                h3.Draw( pdfPage, 250, 100 );

                //Create a PdfGrid.
                var grid = new PdfGrid();
                // Two unnamed columns, label and value, with four rows in fixed order; the counts
                // are formatted with the invariant culture.
                var dataTable = new DataTable();

                //Add columns to the DataTable
                dataTable.Columns.Add( "" );
                dataTable.Columns.Add( "" );

                //Add rows to the DataTable
                var dataRow = dataTable.NewRow();
                dataRow[ 0 ] = "Number of Trials";
                dataRow[ 1 ] = viewModel.TotalCount.ToString( CultureInfo.InvariantCulture );
                dataTable.Rows.Add( dataRow );
                dataRow = dataTable.NewRow();
                dataRow[ 0 ] = "Correct";
                dataRow[ 1 ] = viewModel.CorrectCount.ToString( CultureInfo.InvariantCulture );
                dataTable.Rows.Add( dataRow );
                dataRow = dataTable.NewRow();
                dataRow[ 0 ] = "Missed / Late";
                dataRow[ 1 ] = viewModel.MissedCount.ToString( CultureInfo.InvariantCulture );
                dataTable.Rows.Add( dataRow );
                dataRow = dataTable.NewRow();
                dataRow[ 0 ] = "Wrong";
                dataRow[ 1 ] = viewModel.WrongCount.ToString( CultureInfo.InvariantCulture );
                dataTable.Rows.Add( dataRow );
                grid.DataSource = dataTable;

                // Counts cell layouts across the whole grid and skips the first Headers.Count ×
                // Columns.Count of them, e.g. 1 header row × 2 columns = 2, so the header row
                // built from the unnamed columns is not drawn and only the four data rows show.
                var cellLayoutEventCount = 0;
                grid.BeginCellLayout += ( s, args ) =>
                {
                    if ( ++cellLayoutEventCount <= ( ( s as PdfGrid ).Headers.Count * ( s as PdfGrid ).Columns.Count ) )
                    {
                        args.Skip = true;
                    }
                };

                //Apply table style
                var gridStyle = new PdfGridStyle { CellPadding = new PdfPaddings( 5, 5, 5, 5 ) };

                grid.Style = gridStyle;

                var stringFormat = new PdfStringFormat { LineAlignment = PdfVerticalAlignment.Middle, CharacterSpacing = 1f };

                grid.Columns[ 0 ].Format = stringFormat;
                grid.Columns[ 1 ].Format = stringFormat;

                //Draw the grid
                grid.Draw( pdfPage, 0, 125 );

                //create new page
                var page = document.Sections.Add();
                // The new section gets a zero bottom margin; the charts below are still drawn with
                // the first page's graphics.
                page.PageSettings.Margins.Bottom = 0	;

                // Same white-background re-render and 10-second wait as in ExportChart, so the
                // chart images in the PDF are not transparent.
                var renderedCorrectTrials = false;
                var renderedTrials = false;

                this.CorrectTrialsChart.LayoutUpdated += (s, args) => { renderedCorrectTrials = true; };
                this.TrialsChart.LayoutUpdated += (s, args) => { renderedTrials = true; };

                this.CorrectTrialsChart.Background = new SolidColorBrush( Colors.White );
                this.CorrectTrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.CorrectTrialsChart, null );
                this.CorrectTrialsChart.UpdateLayout();

                this.TrialsChart.Background = new SolidColorBrush( Colors.White );
                this.TrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.TrialsChart, null );
                this.TrialsChart.UpdateLayout();

                var renderComplete = false;
                var totalDelay = 0;
                while ( !renderComplete && totalDelay < 10000 )
                {
                    Thread.Sleep( 100 );
                    totalDelay += 100;
                    renderComplete = ( renderedCorrectTrials && renderedTrials );
                }

                if ( renderComplete )
                {
                    // Each chart is saved to its own temporary PNG path, read back as a PdfBitmap,
                    // and the path is deleted once drawn.
                    var tempCorrectTrialsPath = Path.ChangeExtension( Path.GetTempFileName(), ".png" );
                    var tempTrialsPath = Path.ChangeExtension( Path.GetTempFileName(), ".png" );
                    this.CorrectTrialsChart.Save( tempCorrectTrialsPath );
                    this.TrialsChart.Save( tempTrialsPath );

                    var imageHeight = 0;
                    // Opened in a using block so the file handle is released before File.Delete
                    // runs.
                    using ( Stream imageStream = new FileStream( tempCorrectTrialsPath, FileMode.Open ) )
                    {
                        var chartPdfImage = new PdfBitmap( imageStream );
                        imageHeight = chartPdfImage.Height;

                        // Drawn at its own size from (20, 270); its height is kept to place the
                        // second chart directly beneath it.
                        graphics.DrawImage( chartPdfImage, 20, 270 );
                    }

                    using ( Stream imageStream = new FileStream( tempTrialsPath, FileMode.Open ) )
                    {
                        var chartPdfImage = new PdfBitmap( imageStream );
                        var tempHeight = 170f;
                        // Starts at imageHeight + 270, e.g. a first image 300 high puts it at 570,
                        // stretched to the page width minus 40 (20 per side) at a fixed height of
                        // 170.
                        graphics.DrawImage( chartPdfImage, 20, imageHeight + 270, graphics.ClientSize.Width - 40, tempHeight );
                    }

                    //Delete the temporary images from the file system
                    File.Delete( tempCorrectTrialsPath );
                    File.Delete( tempTrialsPath );
                }
                else
                {
                    throw new Exception( "Rendering timeout occurred. Export aborted." );
                }

                // Save the document
                using ( FileStream output = new FileStream( dialog.FileName, FileMode.Create ) )
                {
                    // FileMode.Create overwrites an existing file; result turns true only after
                    // Save and Close(true) both return.
                    document.Save( output );
                    document.Close( true );
                    result = true;
                }
            }
            catch ( Exception ex )
            {
                _messageBoxService.ShowError( ex.Message, @"PDF Export Failed" );
            }
            finally
            {
                this.CorrectTrialsChart.Background = new SolidColorBrush( Colors.Transparent );
                this.CorrectTrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.CorrectTrialsChart, null );
                this.CorrectTrialsChart.UpdateLayout();

                // NaN width and height put TrialsChart back to automatic sizing before its
                // transparent background is restored and it is re-rendered.
                this.TrialsChart.Width = double.NaN;
                this.TrialsChart.Height = double.NaN;
                this.TrialsChart.Background = new SolidColorBrush( Colors.Transparent );
                this.TrialsChart.GetType()
                    .GetMethod( "RenderSeries", BindingFlags.Instance | BindingFlags.NonPublic )
                    ?.Invoke( this.TrialsChart, null );
                this.TrialsChart.UpdateLayout();
            }

            // Reached on success or after a caught exception, not after a cancelled dialog.
            ExportHelper.HandleExportResult( result, new List<string> { destFile } );
        }

        #region PDF Export Prepare Methods

        /// <summary>
        /// Creates an empty Letter-size, portrait document and fills in its metadata; the caller
        /// adds all pages and content.
        /// </summary>
        private PdfDocument _preparePdfDocument()
        {
            var document = new PdfDocument();
            document.PageSettings.Size = PdfPageSize.Letter;
            document.PageSettings.Orientation = PdfPageOrientation.Portrait;
            document.DocumentInformation.Author = "Nordenix.Erp";
            document.DocumentInformation.CreationDate = DateTime.Now;
            document.DocumentInformation.Creator = "Nordenix.Erp";
            document.DocumentInformation.Keywords = "PDF";
            document.DocumentInformation.Subject = "Test Taking Report";
            document.DocumentInformation.Title = "Nordenix Test Taking Report";
            return document;
        }

        #endregion
    }
}
