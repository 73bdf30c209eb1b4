/// <summary>
/// Prints a LightningChart through a PrintDocument and redraws the same page in a print preview
/// control. Print and UpdatePreview store a cloned PageSettings, which OnQueryPageSettings hands to
/// each page. OnPrintPage then measures the page, draws the header, may swap the chart's fills for
/// plain white, and starts a chart render, at double size for high-resolution raster output.
/// FinishPrintPage captures the render into a cached bitmap, restores the fills and chart size, and
/// draws the image, the footer and, after UpdatePreview, the margin lines. The page Graphics is
/// kept in a field between those two calls, so FinishPrintPage must follow OnPrintPage for the same
/// page.
/// </summary>
internal class ChartPrinter : System.IDisposable
{
   /// <summary>
   /// There are 72 points per inch, so this is 100/72 and turns a font size in points into
   /// hundredths of an inch, the unit of page settings; a 14 pt font gives about 19.44.
   /// </summary>
   internal const float PointsToHundredthsOfInch = 1.388889f;
   internal const float TitleSpacing = 25f;
   private Arction.WinForms.Charting.LightningChart chart;
   private System.Drawing.Bitmap chartImage;
   private System.Windows.Forms.PrintPreviewControl previewControl;
   private System.Drawing.Printing.PageSettings pageSettings;
   private System.Drawing.Printing.PrintDocument printDocument;
   /// <summary>
   /// When true, the next page renders the chart again instead of reusing chartImage; only a raster
   /// capture in FinishPrintPage clears it, so vector output renders on every page.
   /// </summary>
   internal bool refreshImage = true;
   internal bool printBackground = true;
   internal bool printGraphBackground = true;
   internal bool highResolution;
   internal bool keepAspectRatio = true;
   internal bool renderingDoubleSize;
   /// <summary>
   /// True for ImageType.Raster; false routes XY, polar and Smith views to draw straight onto the
   /// page Graphics.
   /// </summary>
   internal bool rasterImage = true;
   /// <summary>
   /// Set by UpdatePreview and cleared by Print, so margin lines appear only on preview pages.
   /// </summary>
   private bool showMarginLines;
   internal string headerText;
   internal string footerText;
   internal System.Drawing.Font headerFont;
   internal System.Drawing.Font footerFont;
   /// <summary>
   /// Top-left of the area below the header; contentTop grows by the header height in OnPrintPage,
   /// and GetChartRectangle and the footer both use these values.
   /// </summary>
   private int contentLeft;
   private int contentTop;
   /// <summary>
   /// Page Graphics kept from OnPrintPage until FinishPrintPage disposes it and sets it to null.
   /// </summary>
   private System.Drawing.Graphics graphics;
   private int marginLeft;
   private int marginTop;
   private int marginRight;
   private int marginBottom;
   private int pageWidth;
   private int pageHeight;
   /// <summary>
   /// Chart fills replaced by white while printing without backgrounds; FinishPrintPage puts them
   /// back and clears these fields.
   /// </summary>
   private Arction.WinForms.Charting.Fill savedGraphFill;
   private Arction.WinForms.Charting.Fill savedBackgroundFill;
   /// <summary>
   /// Chart size before a print render, used to put the chart back after a double-size or
   /// printer-sized render.
   /// </summary>
   private double originalWidth;
   private double originalHeight;
   private eexjj previewForm;
   /// <summary>
   /// One hundredth of an inch is 0.254 millimetres.
   /// </summary>
   internal const decimal HundredthsOfInchToMillimeters = 0.254m;
   private Arction.WinForms.Charting.ChartUpdateTypes updateType = Arction.WinForms.Charting.ChartUpdateTypes.Async;
   private bool resizeOption;

   internal ChartPrinter(eexjj previewForm, System.Windows.Forms.PrintPreviewControl previewControl, Arction.WinForms.Charting.LightningChart chart, System.Drawing.Printing.PageSettings pageSettings, System.Drawing.Printing.PrintDocument printDocument, string headerText, string footerText, Arction.WinForms.Charting.ChartUpdateTypes updateType, bool resizeOption)
   {
      this.previewForm = previewForm;
      this.previewControl = previewControl;
      this.chart = chart;
      this.headerText = headerText;
      this.footerText = footerText;
      this.pageSettings = pageSettings;
      this.printDocument = printDocument;
      // Both handlers stay attached for the life of this object and are detached in Dispose.
      this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
      this.printDocument.QueryPageSettings += new System.Drawing.Printing.QueryPageSettingsEventHandler(this.OnQueryPageSettings);
      // Printer settings kept on the chart, when present, replace the document's own.
      if (null != this.chart.dsuyr)
      {
         this.printDocument.PrinterSettings = this.chart.dsuyr;
      }
      this.headerFont = new System.Drawing.Font(eexkz.snhnm(16007), 14f, System.Drawing.FontStyle.Regular);
      this.footerFont = new System.Drawing.Font(eexkz.snhnm(16007), 14f, System.Drawing.FontStyle.Regular);
      this.updateType = updateType;
      this.resizeOption = resizeOption;
   }

   public void Dispose()
   {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
   }

   private void Dispose(bool disposing)
   {
      // Both saved fills are checked by eexgs.vycgl before disposal; the disposing branch below
      // still disposes whichever of them is set.
      eexgs.vycgl(null == this.savedBackgroundFill, eexkz.snhnm(16061));
      eexgs.vycgl(null == this.savedGraphFill, eexkz.snhnm(16061));
      if (disposing)
      {
         Arction.WinForms.Charting.ExtensionsClass.xcxec(this.savedBackgroundFill);
         Arction.WinForms.Charting.ExtensionsClass.xcxec(this.savedGraphFill);
         if (null != this.headerFont)
         {
            this.headerFont.Dispose();
         }
         if (null != this.footerFont)
         {
            this.footerFont.Dispose();
         }
         if (null != this.chartImage)
         {
            this.chartImage.Dispose();
         }
         if (null != this.printDocument)
         {
            this.printDocument.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
            this.printDocument.QueryPageSettings -= new System.Drawing.Printing.QueryPageSettingsEventHandler(this.OnQueryPageSettings);
         }
      }
      // The fields are cleared even when called with disposing false; the page Graphics and the
      // preview form are not disposed here.
      this.savedBackgroundFill = null;
      this.savedGraphFill = null;
      this.printDocument = null;
      this.headerFont = null;
      this.footerFont = null;
      this.chartImage = null;
      this.chart = null;
      this.previewControl = null;
   }

   internal void Print(Arction.WinForms.Charting.ImageType imageType, bool printBackground, bool printGraphBackground, bool highResolution, string headerText, string footerText, bool keepAspectRatio, System.Drawing.Printing.PageSettings pageSettings)
   {
      this.rasterImage = Arction.WinForms.Charting.ImageType.Raster == imageType;
      this.showMarginLines = false;
      // A change of resolution makes any cached image the wrong size, so a new render is forced.
      if (this.highResolution != highResolution)
      {
         this.refreshImage = true;
      }
      this.printBackground = printBackground;
      this.printGraphBackground = printGraphBackground;
      this.highResolution = highResolution;
      this.headerText = headerText;
      this.footerText = footerText;
      this.keepAspectRatio = keepAspectRatio;
      // The settings are cloned so later changes by the caller don't reach the page settings used
      // by OnQueryPageSettings.
      this.pageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
      try
      {
         // Print raises QueryPageSettings and then PrintPage for the page, so this runs
         // OnQueryPageSettings and OnPrintPage.
         this.printDocument.Print();
      }
      catch (System.Exception)
      {
      }
   }

   private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
   {
      // A Graphics left from an earlier page that never reached FinishPrintPage is disposed here,
      // and the chart's reference to it is dropped.
      if (null != this.graphics && this.graphics != e.Graphics)
      {
         this.graphics.Dispose();
         if (null != this.chart.dsuyo)
         {
            this.chart.dsuyo = null;
         }
      }
      this.graphics = e.Graphics;
      this.marginLeft = e.PageSettings.Margins.Left;
      this.marginTop = e.PageSettings.Margins.Top;
      this.marginRight = e.PageSettings.Margins.Right;
      this.marginBottom = e.PageSettings.Margins.Bottom;
      // PaperSize is portrait in hundredths of an inch; landscape swaps width and height, so
      // Letter (850 x 1100) becomes 1100 x 850.
      this.pageWidth = e.PageSettings.PaperSize.Width;
      this.pageHeight = e.PageSettings.PaperSize.Height;
      this.contentLeft = this.marginLeft;
      this.contentTop = this.marginTop;
      if (true == e.PageSettings.Landscape)
      {
         this.pageWidth = e.PageSettings.PaperSize.Height;
         this.pageHeight = e.PageSettings.PaperSize.Width;
      }
      if (null != this.headerText && 0 < this.headerText.Length)
      {
         System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
         this.graphics.DrawString(this.headerText, this.headerFont, brush, (float)this.contentLeft, (float)this.contentTop);
         // The content top moves below the header by its font height plus a fixed gap: a 14 pt
         // font gives 19.44 + 6.35 = 25.79, truncated to 25.
         this.contentTop += (int)(this.headerFont.SizeInPoints * PointsToHundredthsOfInch + 6.3500004f);
         brush.Dispose();
      }
      // For vector output of XY, polar or Smith views, the chart is given the page Graphics, the
      // target rectangle and the page settings so it draws straight onto the page.
      if (!this.rasterImage && (Arction.WinForms.Charting.ActiveView.ViewXY == this.chart.m_chartType || Arction.WinForms.Charting.ActiveView.ViewPolar == this.chart.m_chartType || Arction.WinForms.Charting.ActiveView.ViewSmith == this.chart.m_chartType))
      {
         if (null != this.chart.dsuyo && this.graphics != this.chart.dsuyo)
         {
            this.chart.dsuyo.Dispose();
         }
         this.chart.dsuyo = this.graphics;
         this.chart.m_bTriggerGDIRender = true;
         this.chart.dsuyn = eexem.ovuwk;
         this.chart.dsuzs = this.GetChartRectangle();
         this.chart.dsuyq = e.PageSettings;
      }
      else if (null != this.chart.dsuyo && this.graphics != this.chart.dsuyo)
      {
         this.chart.dsuyo.Dispose();
         this.chart.dsuyo = null;
      }
      if (this.refreshImage || null == this.chartImage)
      {
         eexgs.vycgl(null == this.savedGraphFill, eexkz.snhnm(15931));
         eexgs.vycgl(null == this.savedBackgroundFill, eexkz.snhnm(15931));
         this.chart.khrir();
         // With printBackground off, the chart background is swapped for a solid white fill; the
         // original is kept in savedBackgroundFill for FinishPrintPage to restore.
         if (!this.printBackground && null != this.chart.m_fillBackground)
         {
            Arction.WinForms.Charting.Fill whiteBackground = new Arction.WinForms.Charting.Fill((Arction.WinForms.Charting.IChartNode)null);
            whiteBackground.m_enumStyle = Arction.WinForms.Charting.RectFillStyle.ColorOnly;
            whiteBackground.qqfef = Arction.RenderingDefinitions.ColorRD.White;
            whiteBackground.m_enumGradientFillType = Arction.WinForms.Charting.GradientFill.Solid;
            whiteBackground.qqfej = Arction.RenderingDefinitions.ColorRD.White;
            whiteBackground.m_dGradientDirection = 0.0;
            this.savedBackgroundFill = this.chart.m_fillBackground;
            this.savedBackgroundFill.laajj();
            this.chart.m_fillBackground = whiteBackground;
         }
         // The graph area of the XY view is whitened the same way when printGraphBackground is
         // off.
         if (!this.printGraphBackground && null != this.chart.m_viewXY.m_fillGraph)
         {
            Arction.WinForms.Charting.Fill whiteGraph = new Arction.WinForms.Charting.Fill((Arction.WinForms.Charting.IChartNode)null);
            whiteGraph.m_enumStyle = Arction.WinForms.Charting.RectFillStyle.ColorOnly;
            whiteGraph.qqfef = Arction.RenderingDefinitions.ColorRD.White;
            whiteGraph.m_enumGradientFillType = Arction.WinForms.Charting.GradientFill.Solid;
            whiteGraph.qqfej = Arction.RenderingDefinitions.ColorRD.White;
            whiteGraph.m_dGradientDirection = 0.0;
            this.savedGraphFill = this.chart.m_viewXY.m_fillGraph;
            this.savedGraphFill.laajj();
            this.chart.m_viewXY.m_fillGraph = whiteGraph;
         }
         // dsuyx is forced to 1 only for the khris(true) call and then restored, so the chart
         // keeps its own value after printing.
         int savedValue = this.chart.dsuyx;
         this.chart.dsuyx = 1;
         this.chart.khris(true);
         this.chart.dsuyx = savedValue;
         this.chart.dsuxx = true;
         this.chart.dsvbi = true;
         if (!this.rasterImage && (Arction.WinForms.Charting.ActiveView.ViewXY == this.chart.m_chartType || Arction.WinForms.Charting.ActiveView.ViewPolar == this.chart.m_chartType || Arction.WinForms.Charting.ActiveView.ViewSmith == this.chart.m_chartType))
         {
            this.chart.dsvbi = true;
            this.graphics.ResetTransform();
            this.chart.m_bTriggerGDIRender = true;
            this.chart.dsuyn = eexem.ovuwk;
            this.chart.dsuzs = this.GetChartRectangle();
            this.chart.dsuyq = e.PageSettings;
         }
         // Only raster output renders at double size; vector output draws at the page rectangle.
         this.renderingDoubleSize = this.highResolution && this.rasterImage;
         if (this.renderingDoubleSize)
         {
            this.originalWidth = this.chart.Width;
            this.originalHeight = this.chart.Height;
            // Doubling the pixel size, 800 x 400 becoming 1600 x 800, gives the captured bitmap
            // more pixels when it is scaled into the page rectangle.
            this.chart.khrnh(this.originalWidth * 2.0, this.originalHeight * 2.0, true);
         }
         else
         {
            this.originalWidth = this.chart.Width;
            this.originalHeight = this.chart.Height;
            this.chart.khrja();
         }
      }
      else
      {
         this.originalWidth = this.chart.Width;
         this.originalHeight = this.chart.Height;
         this.chart.dsvbi = !this.rasterImage;
         this.chart.khrja();
         this.FinishPrintPage();
      }
   }

   /// <summary>
   /// Completes a page started by OnPrintPage, using the graphics, margins and content origin that
   /// OnPrintPage stored.
   /// </summary>
   internal void FinishPrintPage()
   {
      this.chart.dsuxx = false;
      this.chart.dsvbi = false;
      // Computed before refreshImage is cleared below, so the later size restore still knows a new
      // render happened.
      bool newCapture = this.refreshImage || null == (object)this.chartImage;
      if (newCapture)
      {
         if (this.rasterImage)
         {
            if (null != this.chart.m_rd)
            {
               Arction.RenderingDefinitions.BitmapAntialiasOptions antialiasOptions = (Arction.RenderingDefinitions.BitmapAntialiasOptions)null;
               Arction.RenderingDefinitions.IBitmapRD capturedBitmap = this.chart.m_rd.CaptureToBitmap(antialiasOptions);
               System.Drawing.Bitmap captured = Arction.WinForms.Charting.ExtensionsClass.xcxga(capturedBitmap);
               if (null != this.chartImage)
               {
                  this.chartImage.Dispose();
               }
               // The converted bitmap is copied into a new Bitmap and then disposed, so chartImage
               // owns its pixels.
               this.chartImage = new System.Drawing.Bitmap((System.Drawing.Image)captured);
               captured.Dispose();
            }
            else
            {
               if (null != this.chartImage)
               {
                  this.chartImage.Dispose();
               }
               // If the chart has no m_rd, a blank bitmap of size dsuza x dsuyz is cached instead.
               this.chartImage = new System.Drawing.Bitmap(this.chart.dsuza, this.chart.dsuyz);
            }
            this.refreshImage = false;
         }
      }
      this.chart.khrir();
      // The white fill installed by OnPrintPage is detached before it is disposed, then the
      // original fill is restored and the saved field cleared so Dispose won't dispose it.
      if (null != this.savedGraphFill && !this.savedGraphFill.etmgg)
      {
         eexgs.vycgl(this.chart.m_viewXY.m_fillGraph != this.savedGraphFill, eexkz.snhnm(15996));
         Arction.WinForms.Charting.Fill fill = this.chart.m_viewXY.m_fillGraph != this.savedGraphFill ? this.chart.m_viewXY.m_fillGraph : (Arction.WinForms.Charting.Fill)null;
         this.chart.m_viewXY.m_fillGraph = (Arction.WinForms.Charting.Fill)null;
         Arction.WinForms.Charting.ExtensionsClass.xcxec(fill);
         this.chart.m_viewXY.m_fillGraph = this.savedGraphFill;
         this.savedGraphFill = (Arction.WinForms.Charting.Fill)null;
      }
      if (null != this.savedBackgroundFill && !this.savedBackgroundFill.etmgg)
      {
         eexgs.vycgl(this.chart.m_fillBackground != this.savedBackgroundFill, eexkz.snhnm(15996));
         Arction.WinForms.Charting.Fill fill = this.chart.m_fillBackground != this.savedBackgroundFill ? this.chart.m_fillBackground : (Arction.WinForms.Charting.Fill)null;
         this.chart.m_fillBackground = (Arction.WinForms.Charting.Fill)null;
         Arction.WinForms.Charting.ExtensionsClass.xcxec(fill);
         this.chart.m_fillBackground = this.savedBackgroundFill;
         this.savedBackgroundFill = (Arction.WinForms.Charting.Fill)null;
      }
      if (newCapture && this.rasterImage)
      {
         // After a raster capture the render target is rebuilt at the chart's size, and a
         // double-size render is shrunk back to the stored original size, with the margins of the
         // active view; 3D and pie views use empty padding.
         this.chart.m_rd.RecreateGraphicsDevice(this.chart.dsuza, this.chart.dsuyz, this.chart.dsvbn);
         this.chart.khrnm(false);
         this.chart.khris(true);
         if (this.renderingDoubleSize)
         {
            this.renderingDoubleSize = false;
            switch (this.chart.m_chartType)
            {
               case Arction.WinForms.Charting.ActiveView.ViewXY:
                  this.chart.khrlz((int)this.originalWidth, (int)this.originalHeight, this.chart.m_viewXY.Margins, this.updateType, this.resizeOption);
                  break;
               case Arction.WinForms.Charting.ActiveView.ViewPolar:
                  this.chart.khrlz((int)this.originalWidth, (int)this.originalHeight, this.chart.m_viewPolar.Margins, this.updateType, this.resizeOption);
                  break;
               case Arction.WinForms.Charting.ActiveView.ViewSmith:
                  this.chart.khrlz((int)this.originalWidth, (int)this.originalHeight, this.chart.m_viewSmith.Margins, this.updateType, this.resizeOption);
                  break;
               case Arction.WinForms.Charting.ActiveView.View3D:
               case Arction.WinForms.Charting.ActiveView.ViewPie3D:
                  this.chart.khrlz((int)this.originalWidth, (int)this.originalHeight, new System.Windows.Forms.Padding(), this.updateType, this.resizeOption);
                  break;
            }
         }
      }
      else
      {
         // Without a new raster capture, the chart only gets its stored original size back.
         this.chart.khrnh(this.originalWidth, this.originalHeight, true);
         this.chart.khris(true);
      }
      this.graphics.ResetTransform();
      // The clip covers the whole page so the image and footer can draw outside any clip left by
      // the chart render.
      this.graphics.SetClip(new System.Drawing.Rectangle(0, 0, this.pageWidth, this.pageHeight));
      if (null != this.chartImage && this.rasterImage)
      {
         Arction.RenderingDefinitions.RectangleRD rectangleRd = this.GetChartRectangle();
         this.graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
         // The whole cached bitmap is scaled into the rectangle from GetChartRectangle, so a
         // double-size capture is shrunk back with bicubic filtering.
         this.graphics.DrawImage((System.Drawing.Image)this.chartImage, Arction.WinForms.Charting.ExtensionsClass.xcxbg(rectangleRd), 0, 0, this.chartImage.Width, this.chartImage.Height, System.Drawing.GraphicsUnit.Pixel);
      }
      if (null != this.footerText && 0 < this.footerText.Length)
      {
         System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
         // The footer sits one font height above the bottom margin: 1100 - 100 - 19.44 = 980.56,
         // drawn at 980.
         int footerTop = (int)(this.pageHeight - this.marginBottom - this.footerFont.SizeInPoints * PointsToHundredthsOfInch);
         this.graphics.DrawString(this.footerText, this.footerFont, brush, (float)this.contentLeft, (float)footerTop);
         brush.Dispose();
      }
      if (this.showMarginLines)
      {
         // Dash-dot lines in translucent black mark all four margins across the full page.
         System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 0, 0, 0));
         System.Drawing.Pen pen = new System.Drawing.Pen((System.Drawing.Brush)solidBrush, 1f);
         pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
         this.graphics.DrawLine(pen, new System.Drawing.Point(0, this.marginTop), new System.Drawing.Point(this.pageWidth, this.marginTop));
         this.graphics.DrawLine(pen, new System.Drawing.Point(this.pageWidth - this.marginRight, 0), new System.Drawing.Point(this.pageWidth - this.marginRight, this.pageHeight));
         this.graphics.DrawLine(pen, new System.Drawing.Point(0, this.pageHeight - this.marginBottom), new System.Drawing.Point(this.pageWidth, this.pageHeight - this.marginBottom));
         this.graphics.DrawLine(pen, new System.Drawing.Point(this.marginLeft, 0), new System.Drawing.Point(this.marginLeft, this.pageHeight));
         solidBrush.Dispose();
         pen.Dispose();
      }
      else if (this.previewForm != null && this.previewForm.rqosk)
      {
         this.previewForm.Close();
         this.previewForm = null;
      }
      // Disposing and clearing the Graphics ends the page; the next OnPrintPage then finds no
      // Graphics left over.
      this.graphics.Dispose();
      this.graphics = (System.Drawing.Graphics)null;
   }

   /// <summary>
   /// Finds the chart's place on the page: the width between the side margins and the height from
   /// contentTop to the bottom margin, less the footer height when there is a footer.
   /// </summary>
   private Arction.RenderingDefinitions.RectangleRD GetChartRectangle()
   {
      double availableWidth = (double)this.pageWidth - (double)this.marginLeft - (double)this.marginRight;
      double availableHeight = (double)this.pageHeight - (double)this.contentTop - (double)this.marginBottom;
      if (null != this.footerText && 0 < this.footerText.Length)
      {
         availableHeight -= this.footerFont.SizeInPoints * PointsToHundredthsOfInch;
      }
      double width = availableWidth;
      double height = availableHeight;
      // Keeping the aspect ratio starts from the full width and scales both sides down if the
      // height doesn't fit. Example: 650 x 880.56 free and a 400 x 800 chart give height 1300,
      // scale 1.476, so 440 x 880. Vector output of round views keeps the full area.
      if (this.keepAspectRatio && (this.rasterImage || !(this.chart.dsuxw is Arction.WinForms.Charting.Views.ViewRound.ViewRoundBase)))
      {
         double aspectRatio = (double)this.chart.dsuza / (double)this.chart.dsuyz;
         height = width / aspectRatio;
         if (availableWidth < width)
         {
            double scale = width / availableWidth;
            width /= scale;
            height /= scale;
         }
         else if (availableHeight < height)
         {
            double scale = height / availableHeight;
            width /= scale;
            height /= scale;
         }
      }
      // Width and height are truncated to whole hundredths of an inch; the origin is the content
      // corner below the header.
      return new Arction.RenderingDefinitions.RectangleRD((float)this.contentLeft, (float)this.contentTop, (float)(int)width, (float)(int)height);
   }

   private void OnQueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e)
   {
      // Each page gets the settings stored by Print or UpdatePreview.
      e.PageSettings = this.pageSettings;
   }

   internal void UpdatePreview(System.Drawing.Printing.PageSettings pageSettings)
   {
      this.pageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
      // Margin lines are drawn only in the preview; InvalidatePreview makes the control print its
      // pages again, so the new settings show at once.
      this.showMarginLines = true;
      this.previewControl.InvalidatePreview();
   }
}
