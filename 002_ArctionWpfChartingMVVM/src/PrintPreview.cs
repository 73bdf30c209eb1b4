/*
 * Shows a print preview of a LightningChart in a Windows Forms dialog and lets the user change
 * page, printer and format options before printing. Each control handler writes its option into
 * the shared pageSettings, printDocument or the PrintPreview_Dispose helper, then calls
 * ShowPrintPreview so the helper redraws with the current pageSettings. The constructor must build
 * the controls first, then the page and print objects and the helper, then fill the printer list
 * and margins. The margin handlers are attached only after that, and detached again when the form
 * closes. Dispose releases the helper and the print document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Print preview and settings.
	/// </summary>
	[Description("Print preview and settings.")]
	class PrintPreview: System.Windows.Forms.Form
	{

		//=====================================================
		//Variables
		System.Drawing.Printing.PageSettings pageSettings = null;
		/// <summary>
		/// Attached to printPreviewControl in the constructor. Its PrinterSettings are replaced
		/// after an accepted page setup and renamed by the printer combo box.
		/// </summary>
		System.Drawing.Printing.PrintDocument printDocument = null;
		System.Windows.Forms.PageSetupDialog pageSetupDialog;
		/// <summary>
		/// Helper that draws the preview and prints. Most handlers here set its option fields
		/// before asking it to redraw.
		/// </summary>
		PrintPreview_Dispose dispose;
		//=====================================================
		//Public Variables
		//Designer
		internal bool topmost;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textboxTitle;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textboxFooter;
		private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.RadioButton radioButtonPortrait;
		private System.Windows.Forms.RadioButton radioButtonLandscape;
		private System.Windows.Forms.GroupBox groupBoxOrientation;
		private System.Windows.Forms.GroupBox groupBoxPrinter;
		private System.Windows.Forms.Button buttonPageSetup;
		private System.Windows.Forms.ComboBox comboBoxPrinterName;
		private System.Windows.Forms.CheckBox checkboxTitle;
		private System.Windows.Forms.CheckBox checkboxFooter;
		private System.Windows.Forms.CheckBox checkboxBorder;
		private System.Windows.Forms.GroupBox groupBoxMargins;
		private System.Windows.Forms.NumericUpDown numericUpDownTop;
		private System.Windows.Forms.NumericUpDown numericUpDownRight;
		private System.Windows.Forms.NumericUpDown numericUpDownLeft;
		private System.Windows.Forms.NumericUpDown numericUpDownBottom;
		private System.Windows.Forms.PrintPreviewControl printPreviewControl;
		private System.Windows.Forms.GroupBox groupBoxFormat;
		private System.Windows.Forms.Button buttonTitleFont;
		private System.Windows.Forms.Button buttonFooterFont;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.CheckBox checkboxColor;
		private System.Windows.Forms.RadioButton radioButtonImageMode;
		private System.Windows.Forms.RadioButton radioButtonVectorMode;
		//=====================================================
		//public methods
		/// <summary>
		/// Creates PrintPreview object.
		/// </summary>
		/// <param name="chart">
		/// Chart object.
		/// </param>
		/// <param name="title">
		/// Title.
		/// </param>
		public PrintPreview(Arction.Wpf.ChartingMVVM.LightningChart chart, string title, string footer, 
		                    bool useTopMost, Arction.Wpf.ChartingMVVM.ChartUpdateTypes chartUpdateType, bool option)
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			//======================================
			//Required for designer support.
			topmost=useTopMost;
			// Every control field is null until this runs, so all code below that touches controls
			// depends on this order.
			InitializeComponent();
			//======================================
			pageSettings=new System.Drawing.Printing.PageSettings();
			// The preview control renders whatever this document produces, so it must exist before
			// the helper is built.
			printDocument=new System.Drawing.Printing.PrintDocument();
			printPreviewControl.Document=printDocument;
			//======================================
			//Title 
			if(title!=null) this.textboxTitle.Text=title;
			else this.textboxTitle.Text=chart.Title.Text;
			//Footer 
			if(footer!=null) this.textboxFooter.Text=footer;

			//Create print preview
			dispose=new PrintPreview_Dispose(this, printPreviewControl, chart, pageSettings, printDocument, this.textboxTitle.Text,  this.textboxFooter.Text, chartUpdateType, option);

			//===============================================================
			//Printer
			string currentPrinterName=printDocument.PrinterSettings.PrinterName;
			foreach(string printer in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
			{
				this.comboBoxPrinterName.Items.Add(printer);
			}
			// Preselects the default printer. Setting SelectedItem raises SelectedIndexChanged,
			// which writes the same name back to the printer settings.
			this.comboBoxPrinterName.SelectedItem=currentPrinterName;
			//===============================================================
			setPrinterMargins();
			//===============================================================
			this.numericUpDownBottom.ValueChanged+=new System.EventHandler(numericUpDownMargins_ValueChanged);
			// Hooked only after setPrinterMargins has filled the spinners, so loading the initial
			// values does not redraw the preview before the form is shown.
			this.numericUpDownLeft.ValueChanged+=new System.EventHandler(numericUpDownMargins_ValueChanged);
			this.numericUpDownRight.ValueChanged+=new System.EventHandler(numericUpDownMargins_ValueChanged);
			this.numericUpDownTop.ValueChanged+=new System.EventHandler(numericUpDownMargins_ValueChanged);
			//===============================================================
			if(chart.ActiveView==ActiveView.View3D)
			{
				// The border option is hidden in 3D view, and the colour checkbox moves up into
				// its slot.
				this.checkboxBorder.Enabled=false;
				this.checkboxBorder.Visible=false;
				this.checkboxColor.Top=this.checkboxBorder.Top;
			}
			//===============================================================
			// Chart-mode options for print preview
			radioButtonVectorMode.Enabled = chart.m_chartType == ActiveView.ViewXY || chart.m_chartType == ActiveView.ViewSmith || chart.m_chartType == ActiveView.ViewPolar;
			// The title option is unavailable when _viewXY is a ViewRoundBase.
			checkboxTitle.Enabled = !(chart._viewXY is Views.ViewRound.ViewRoundBase);
			//===============================================================
			
			//Events
			FormClosed +=  new System.Windows.Forms.FormClosedEventHandler(PrintPreview_FormClosed);
		}
		/// <summary>
		/// Removes only the handlers the constructor added. Handlers wired in InitializeComponent
		/// stay attached.
		/// </summary>
		void PrintPreview_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			FormClosed -=  new System.Windows.Forms.FormClosedEventHandler(PrintPreview_FormClosed);
			this.numericUpDownBottom.ValueChanged-=new System.EventHandler(numericUpDownMargins_ValueChanged);
			this.numericUpDownLeft.ValueChanged-=new System.EventHandler(numericUpDownMargins_ValueChanged);
			this.numericUpDownRight.ValueChanged-=new System.EventHandler(numericUpDownMargins_ValueChanged);
			this.numericUpDownTop.ValueChanged-=new System.EventHandler(numericUpDownMargins_ValueChanged);
		}
		/// <summary>
		/// Redraws through the helper's own stored settings rather than through ShowPrintPreview
		/// and pageSettings.
		/// </summary>
		public void loadSettings()
		{
			dispose.ShowPrintPreview_FromSettings();
		}
		//END public methods
		//=====================================================
		//Event handlers
		private void PrintPreview_Shown(object sender, EventArgs e)
		{
			// Copies the format choice into the helper before the first redraw. Image mode is the
			// designer default.
			dispose.printAsImage=radioButtonImageMode.Checked;
			ShowPrintPreview();
		}
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
			// Resyncs the spinners from pageSettings before printing. With the handlers attached,
			// any value that changes here also redraws the preview.
			setPrinterMargins();
			// The Image radio selects bitmap output, otherwise vector output. Every current option
			// and the live pageSettings are passed explicitly.
			dispose.Print(radioButtonImageMode.Checked ? ImageType.Bitmap : ImageType.Vector, checkboxFooter.Checked, checkboxBorder.Checked, checkboxColor.Checked, textboxTitle.Text, textboxFooter.Text, checkboxTitle.Checked, pageSettings);
		}
		private void textboxHeaderFooter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter commits both texts at once. Setting Handled stops the key from reaching the
			// text box.
			if(e.KeyChar=='\r')
			{
				e.Handled=true;
				//Header
				dispose.currentTitle=textboxTitle.Text;
				//Footer
				dispose.currentFooter=textboxFooter.Text;
				ShowPrintPreview();
			}
		}
		private void buttonHeaderFont_Click(object sender, System.EventArgs e)
		{
			//Select header font
			if(DialogResult.OK==fontDialog.ShowDialog())
			{
				// Cloned because the same FontDialog serves both title and footer and keeps its
				// own Font object. This also means the dialog opens with whichever font was picked
				// last.
				dispose.fontTitle=(System.Drawing.Font)fontDialog.Font.Clone();
				ShowPrintPreview();
			}
		}
		private void buttonFooterFont_Click(object sender, System.EventArgs e)
		{
			//Select footer font
			if(DialogResult.OK==fontDialog.ShowDialog())
			{
				dispose.fontFooter=(System.Drawing.Font)fontDialog.Font.Clone();
				ShowPrintPreview();
			}
		}
		private void radioButtonOrientation_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both orientation radios fire CheckedChanged on a single toggle. The comparison lets
			// only the first one update and redraw.
			if(pageSettings.Landscape!=radioButtonLandscape.Checked)
			{
				pageSettings.Landscape=radioButtonLandscape.Checked;
				dispose.showDialog_PageSetup=true;
				ShowPrintPreview();
			}
		}
		private void numericUpDownMargins_ValueChanged(object sender, System.EventArgs e)
		{
			if(sender==numericUpDownBottom)
			{
				// Spinners are in millimetres, Margins in hundredths of an inch (0.254 mm each).
				// For example, 10 mm gives 10 / 0.254 = 39.37, which is truncated to 39.
				pageSettings.Margins.Bottom=(int)(this.numericUpDownBottom.Value/(decimal)0.254);
			}
			else if(sender==numericUpDownLeft)
			{
				pageSettings.Margins.Left=(int)(this.numericUpDownLeft.Value/(decimal)0.254);
			}
			else if(sender==numericUpDownRight)
			{
				pageSettings.Margins.Right=(int)(this.numericUpDownRight.Value/(decimal)0.254);
			}
			else if(sender==numericUpDownTop)
			{
				pageSettings.Margins.Top=(int)(this.numericUpDownTop.Value/(decimal)0.254);
			}
			ShowPrintPreview();
		}
		private void checkboxColor_CheckedChanged(object sender, System.EventArgs e)
		{
			dispose.printInColor=checkboxColor.Checked;
			dispose.showDialog_PageSetup=true;
			ShowPrintPreview();
		}
		private void checkboxTitles_CheckedChanged(object sender, System.EventArgs e)
		{
			dispose.showTitle=checkboxTitle.Checked;
			dispose.showDialog_PageSetup=true;
			ShowPrintPreview();
		}
		private void checkboxFooter_CheckedChanged(object sender, System.EventArgs e)
		{
			dispose.showFooter=checkboxFooter.Checked;
			dispose.showDialog_PageSetup=true;
			ShowPrintPreview();
		}
		private void checkboxBorder_CheckedChanged(object sender, System.EventArgs e)
		{
			dispose.showBorder=checkboxBorder.Checked;
			dispose.showDialog_PageSetup=true;
			ShowPrintPreview();
		}
		private void buttonPreview_Click(object sender, System.EventArgs e)
		{
			dispose.showDialog_PageSetup=true;
			ShowPrintPreview();
		}
		private void buttonPageSetup_Click(object sender, System.EventArgs e)
		{
			pageSetupDialog =new System.Windows.Forms.PageSetupDialog();

			pageSetupDialog.PageSettings = (System.Drawing.Printing.PageSettings)pageSettings.Clone();
			pageSetupDialog.PrinterSettings = (System.Drawing.Printing.PrinterSettings)printDocument.PrinterSettings.Clone();
			pageSetupDialog.EnableMetric=true;

			// Handle result
			if (System.Windows.Forms.DialogResult.OK == pageSetupDialog.ShowDialog())
			{

				// The dialog worked on clones, so a cancelled dialog leaves the originals
				// untouched. On OK, fresh clones replace the live objects.
				pageSettings = (PageSettings)pageSetupDialog.PageSettings.Clone();
				printDocument.PrinterSettings = (PrinterSettings)pageSetupDialog.PrinterSettings.Clone();
				
				// Once pageSettings already holds the new orientation, the orientation handler's
				// comparison finds no difference and skips its redraw.
				radioButtonLandscape.Checked=pageSettings.Landscape;
				this.radioButtonPortrait.Checked=!pageSettings.Landscape;

				// Keeps the combo box in step with a printer chosen in the dialog.
				comboBoxPrinterName.SelectedItem=printDocument.PrinterSettings.PrinterName;
				setPrinterMargins();
				ShowPrintPreview();
			}
		}
		void comboBoxPrinterName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Only the printer name changes here; the preview is not redrawn.
			printDocument.PrinterSettings.PrinterName=comboBoxPrinterName.SelectedItem.ToString();
		}
		//END event handlers
		//=====================================================
		//Private methods
		private void ShowPrintPreview()
		{
			// Central redraw. It passes the field at call time because page setup can replace the
			// pageSettings object.
			dispose.showPrintPreview(pageSettings);
		}
		private void setPrinterMargins()
		{
			// Converts hundredths of an inch to millimetres. For example, 100 becomes 25.4. A
			// NumericUpDown throws if given a value above its Maximum of 200.
			numericUpDownBottom.Value=pageSettings.Margins.Bottom*(decimal)0.254;
			numericUpDownLeft.Value=pageSettings.Margins.Left*(decimal)0.254;
			numericUpDownRight.Value=pageSettings.Margins.Right*(decimal)0.254;
			numericUpDownTop.Value=pageSettings.Margins.Top*(decimal)0.254;
		}
		private void radioButtonVectorMode_CheckedChanged(object sender, EventArgs e)
		{
			// Image and Vector radios both route here. The guard stops the second CheckedChanged
			// of a toggle from redrawing again.
			if(dispose.printAsImage!=radioButtonImageMode.Checked)
			{
				dispose.printAsImage = radioButtonImageMode.Checked;
				dispose.showDialog_PageSetup = true;
				ShowPrintPreview();
			}
		}
		private void textboxTitleAndFooter_Leave(object sender, EventArgs e)
		{
			// Both texts are copied on leaving either box, so the helper always holds the pair as
			// shown.
			dispose.currentTitle=textboxTitle.Text;
			dispose.currentFooter=textboxFooter.Text;
			ShowPrintPreview();
		}

		private void textboxTitle_Leave(object sender, EventArgs e)
		{
			// Same steps as the footer's Leave handler, wired to the title box.
			dispose.currentTitle=textboxTitle.Text;
			dispose.currentFooter=textboxFooter.Text;
			ShowPrintPreview();
		}
		//END Private methods
		//=====================================================
		//Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed objects are released only on an explicit dispose. The fields are cleared in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if (dispose != null) 
				{
					// The helper is released before the print document it was given.
					dispose.Dispose();
				}
				if (printDocument != null) 
				{
					printDocument.Dispose();
				}
			}
			dispose=null;
			printDocument=null;
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			
			this.label1 = new System.Windows.Forms.Label();
			this.textboxTitle = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textboxFooter = new System.Windows.Forms.TextBox();
			this.buttonPrint = new System.Windows.Forms.Button();
			this.radioButtonPortrait = new System.Windows.Forms.RadioButton();
			this.radioButtonLandscape = new System.Windows.Forms.RadioButton();
			this.groupBoxOrientation = new System.Windows.Forms.GroupBox();
			this.groupBoxPrinter = new System.Windows.Forms.GroupBox();
			this.comboBoxPrinterName = new System.Windows.Forms.ComboBox();
			this.buttonPageSetup = new System.Windows.Forms.Button();
			this.checkboxTitle = new System.Windows.Forms.CheckBox();
			this.checkboxFooter = new System.Windows.Forms.CheckBox();
			this.checkboxBorder = new System.Windows.Forms.CheckBox();
			this.groupBoxMargins = new System.Windows.Forms.GroupBox();
			this.numericUpDownBottom = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownRight = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownLeft = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownTop = new System.Windows.Forms.NumericUpDown();
			this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
			this.groupBoxFormat = new System.Windows.Forms.GroupBox();
			this.radioButtonImageMode = new System.Windows.Forms.RadioButton();
			this.radioButtonVectorMode = new System.Windows.Forms.RadioButton();
			this.checkboxColor = new System.Windows.Forms.CheckBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonTitleFont = new System.Windows.Forms.Button();
			this.buttonFooterFont = new System.Windows.Forms.Button();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.groupBoxOrientation.SuspendLayout();
			this.groupBoxPrinter.SuspendLayout();
			this.groupBoxMargins.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTop)).BeginInit();
			this.groupBoxFormat.SuspendLayout();
			this.SuspendLayout();
			//===================================================
			// label1
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 103);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(42, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "Title text:";
			// textboxTitle
			this.textboxTitle.Location = new System.Drawing.Point(12, 120);
			this.textboxTitle.Name = "textboxTitle";
			this.textboxTitle.Size = new System.Drawing.Size(148, 20);
			this.textboxTitle.TabIndex = 2;
			this.textboxTitle.Leave += new System.EventHandler(this.textboxTitle_Leave);
			this.textboxTitle.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textboxHeaderFooter_KeyPress);
			// label2
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(9, 147);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(37, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Footer:";
			// textboxFooter
			this.textboxFooter.Location = new System.Drawing.Point(12, 164);
			this.textboxFooter.Name = "textboxFooter";
			this.textboxFooter.Size = new System.Drawing.Size(148, 20);
			this.textboxFooter.TabIndex = 5;
			this.textboxFooter.Leave += new System.EventHandler(this.textboxTitleAndFooter_Leave);
			this.textboxFooter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textboxHeaderFooter_KeyPress);
			// buttonPrint
			this.buttonPrint.Location = new System.Drawing.Point(134, 48);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.Size = new System.Drawing.Size(75, 23);
			this.buttonPrint.TabIndex = 2;
			this.buttonPrint.Text = "Print";
			this.buttonPrint.UseVisualStyleBackColor = true;
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// radioButtonPortrait
			this.radioButtonPortrait.AutoSize = true;
			this.radioButtonPortrait.Checked = true;
			this.radioButtonPortrait.Location = new System.Drawing.Point(6, 19);
			this.radioButtonPortrait.Name = "radioButtonPortrait";
			this.radioButtonPortrait.Size = new System.Drawing.Size(58, 17);
			this.radioButtonPortrait.TabIndex = 0;
			this.radioButtonPortrait.TabStop = true;
			this.radioButtonPortrait.Text = "Portrait";
			this.radioButtonPortrait.UseVisualStyleBackColor = true;
			this.radioButtonPortrait.CheckedChanged += new System.EventHandler(this.radioButtonOrientation_CheckedChanged);
			// radioButtonLandscape
			this.radioButtonLandscape.AutoSize = true;
			this.radioButtonLandscape.Location = new System.Drawing.Point(6, 42);
			this.radioButtonLandscape.Name = "radioButtonLandscape";
			this.radioButtonLandscape.Size = new System.Drawing.Size(78, 17);
			this.radioButtonLandscape.TabIndex = 1;
			this.radioButtonLandscape.Text = "Landscape";
			this.radioButtonLandscape.UseVisualStyleBackColor = true;
			this.radioButtonLandscape.CheckedChanged += new System.EventHandler(this.radioButtonOrientation_CheckedChanged);
			// groupBoxOrientation
			this.groupBoxOrientation.Controls.Add(this.radioButtonPortrait);
			this.groupBoxOrientation.Controls.Add(this.radioButtonLandscape);
			this.groupBoxOrientation.Location = new System.Drawing.Point(12, 190);
			this.groupBoxOrientation.Name = "groupBoxOrientation";
			this.groupBoxOrientation.Size = new System.Drawing.Size(215, 68);
			this.groupBoxOrientation.TabIndex = 7;
			this.groupBoxOrientation.TabStop = false;
			this.groupBoxOrientation.Text = "Orientation";
			// groupBoxPrinter
			this.groupBoxPrinter.Controls.Add(this.comboBoxPrinterName);
			this.groupBoxPrinter.Controls.Add(this.buttonPageSetup);
			this.groupBoxPrinter.Controls.Add(this.buttonPrint);
			this.groupBoxPrinter.Location = new System.Drawing.Point(12, 6);
			this.groupBoxPrinter.Name = "groupBoxPrinter";
			this.groupBoxPrinter.Size = new System.Drawing.Size(215, 79);
			this.groupBoxPrinter.TabIndex = 0;
			this.groupBoxPrinter.TabStop = false;
			this.groupBoxPrinter.Text = "Printer";
			// comboBoxPrinterName
			this.comboBoxPrinterName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPrinterName.FormattingEnabled = true;
			this.comboBoxPrinterName.Location = new System.Drawing.Point(7, 20);
			this.comboBoxPrinterName.Name = "comboBoxPrinterName";
			this.comboBoxPrinterName.Size = new System.Drawing.Size(202, 21);
			this.comboBoxPrinterName.TabIndex = 0;
			this.comboBoxPrinterName.SelectedIndexChanged += new System.EventHandler(this.comboBoxPrinterName_SelectedIndexChanged);
			// buttonPageSetup
			this.buttonPageSetup.Location = new System.Drawing.Point(7, 48);
			this.buttonPageSetup.Name = "buttonPageSetup";
			this.buttonPageSetup.Size = new System.Drawing.Size(75, 23);
			this.buttonPageSetup.TabIndex = 1;
			this.buttonPageSetup.Text = "Page setup";
			this.buttonPageSetup.UseVisualStyleBackColor = true;
			this.buttonPageSetup.Click += new System.EventHandler(this.buttonPageSetup_Click);
			// checkboxTitle
			this.checkboxTitle.AutoSize = true;
			this.checkboxTitle.Checked = true;
			this.checkboxTitle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkboxTitle.Location = new System.Drawing.Point(94, 19);
			this.checkboxTitle.Name = "checkboxTitle";
			this.checkboxTitle.Size = new System.Drawing.Size(109, 17);
			this.checkboxTitle.TabIndex = 0;
			this.checkboxTitle.Text = "Show chart title";
			this.checkboxTitle.UseVisualStyleBackColor = true;
			this.checkboxTitle.CheckedChanged += new System.EventHandler(this.checkboxTitles_CheckedChanged);
			// checkboxFooter
			this.checkboxFooter.AutoSize = true;
			this.checkboxFooter.Checked = true;
			this.checkboxFooter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkboxFooter.Location = new System.Drawing.Point(94, 42);
			this.checkboxFooter.Name = "checkboxFooter";
			this.checkboxFooter.Size = new System.Drawing.Size(117, 17);
			this.checkboxFooter.TabIndex = 1;
			this.checkboxFooter.Text = "Show chart footer";
			this.checkboxFooter.UseVisualStyleBackColor = true;
			this.checkboxFooter.CheckedChanged += new System.EventHandler(this.checkboxFooter_CheckedChanged);
			// checkboxBorder
			this.checkboxBorder.AutoSize = true;
			this.checkboxBorder.Checked = true;
			this.checkboxBorder.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkboxBorder.Location = new System.Drawing.Point(94, 65);
			this.checkboxBorder.Name = "checkboxBorder";
			this.checkboxBorder.Size = new System.Drawing.Size(87, 17);
			this.checkboxBorder.TabIndex = 2;
			this.checkboxBorder.Text = "Show border";
			this.checkboxBorder.UseVisualStyleBackColor = true;
			this.checkboxBorder.CheckedChanged += new System.EventHandler(this.checkboxBorder_CheckedChanged);
			// groupBoxMargins
			this.groupBoxMargins.Controls.Add(this.numericUpDownBottom);
			this.groupBoxMargins.Controls.Add(this.numericUpDownRight);
			this.groupBoxMargins.Controls.Add(this.numericUpDownLeft);
			this.groupBoxMargins.Controls.Add(this.numericUpDownTop);
			this.groupBoxMargins.Location = new System.Drawing.Point(12, 264);
			this.groupBoxMargins.Name = "groupBoxMargins";
			this.groupBoxMargins.Size = new System.Drawing.Size(215, 101);
			this.groupBoxMargins.TabIndex = 8;
			this.groupBoxMargins.TabStop = false;
			this.groupBoxMargins.Text = "Margins (mm)";
			// numericUpDownBottom
			this.numericUpDownBottom.Location = new System.Drawing.Point(72, 74);
			this.numericUpDownBottom.Maximum = new decimal(new int[] {
			200,
			0,
			0,
			0});
			this.numericUpDownBottom.Name = "numericUpDownBottom";
			this.numericUpDownBottom.Size = new System.Drawing.Size(62, 20);
			this.numericUpDownBottom.TabIndex = 3;
			this.numericUpDownBottom.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// numericUpDownRight
			this.numericUpDownRight.Location = new System.Drawing.Point(134, 48);
			this.numericUpDownRight.Maximum = new decimal(new int[] {
			200,
			0,
			0,
			0});
			this.numericUpDownRight.Name = "numericUpDownRight";
			this.numericUpDownRight.Size = new System.Drawing.Size(62, 20);
			this.numericUpDownRight.TabIndex = 2;
			this.numericUpDownRight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// numericUpDownLeft
			this.numericUpDownLeft.Location = new System.Drawing.Point(6, 48);
			this.numericUpDownLeft.Maximum = new decimal(new int[] {
			200,
			0,
			0,
			0});
			this.numericUpDownLeft.Name = "numericUpDownLeft";
			this.numericUpDownLeft.Size = new System.Drawing.Size(62, 20);
			this.numericUpDownLeft.TabIndex = 1;
			// numericUpDownTop
			this.numericUpDownTop.Location = new System.Drawing.Point(72, 19);
			this.numericUpDownTop.Maximum = new decimal(new int[] {
			200,
			0,
			0,
			0});
			this.numericUpDownTop.Name = "numericUpDownTop";
			this.numericUpDownTop.Size = new System.Drawing.Size(62, 20);
			this.numericUpDownTop.TabIndex = 0;
			this.numericUpDownTop.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// printPreviewControl
			this.printPreviewControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.printPreviewControl.Location = new System.Drawing.Point(244, 12);
			this.printPreviewControl.Name = "printPreviewControl";
			this.printPreviewControl.Size = new System.Drawing.Size(745, 507);
			this.printPreviewControl.TabIndex = 10;
			this.printPreviewControl.TabStop = false;
			// groupBoxFormat
			this.groupBoxFormat.Controls.Add(this.radioButtonImageMode);
			this.groupBoxFormat.Controls.Add(this.radioButtonVectorMode);
			this.groupBoxFormat.Controls.Add(this.checkboxColor);
			this.groupBoxFormat.Controls.Add(this.buttonClose);
			this.groupBoxFormat.Controls.Add(this.checkboxTitle);
			this.groupBoxFormat.Controls.Add(this.checkboxFooter);
			this.groupBoxFormat.Controls.Add(this.checkboxBorder);
			this.groupBoxFormat.Location = new System.Drawing.Point(12, 371);
			this.groupBoxFormat.Name = "groupBoxFormat";
			this.groupBoxFormat.Size = new System.Drawing.Size(215, 151);
			this.groupBoxFormat.TabIndex = 9;
			this.groupBoxFormat.TabStop = false;
			this.groupBoxFormat.Text = "Format";
			// radioButtonImageMode
			this.radioButtonImageMode.AutoSize = true;
			this.radioButtonImageMode.Checked = true;
			this.radioButtonImageMode.Location = new System.Drawing.Point(6, 19);
			this.radioButtonImageMode.Name = "radioButtonImageMode";
			this.radioButtonImageMode.Size = new System.Drawing.Size(57, 17);
			this.radioButtonImageMode.TabIndex = 6;
			this.radioButtonImageMode.TabStop = true;
			this.radioButtonImageMode.Text = "Image";
			this.radioButtonImageMode.UseVisualStyleBackColor = true;
            this.radioButtonImageMode.CheckedChanged += new System.EventHandler(this.radioButtonVectorMode_CheckedChanged);
			// radioButtonVectorMode
			this.radioButtonVectorMode.AutoSize = true;
			this.radioButtonVectorMode.Location = new System.Drawing.Point(6, 42);
			this.radioButtonVectorMode.Name = "radioButtonVectorMode";
			this.radioButtonVectorMode.Size = new System.Drawing.Size(56, 17);
			this.radioButtonVectorMode.TabIndex = 5;
			this.radioButtonVectorMode.Text = "Vector";
			this.radioButtonVectorMode.UseVisualStyleBackColor = true;
            this.radioButtonVectorMode.CheckedChanged += new System.EventHandler(this.radioButtonVectorMode_CheckedChanged);
			// checkboxColor
			this.checkboxColor.AutoSize = true;
			this.checkboxColor.Location = new System.Drawing.Point(94, 88);
			this.checkboxColor.Name = "checkboxColor";
			this.checkboxColor.Size = new System.Drawing.Size(108, 17);
			this.checkboxColor.TabIndex = 4;
			this.checkboxColor.Text = "Print in colours";
			this.checkboxColor.UseVisualStyleBackColor = true;
			this.checkboxColor.CheckedChanged += new System.EventHandler(this.checkboxColor_CheckedChanged);
			// buttonClose
			this.buttonClose.Location = new System.Drawing.Point(6, 122);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.TabIndex = 3;
			this.buttonClose.Text = "Preview";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonPreview_Click);
			// buttonTitleFont
			this.buttonTitleFont.Location = new System.Drawing.Point(166, 120);
			this.buttonTitleFont.Name = "buttonTitleFont";
			this.buttonTitleFont.Size = new System.Drawing.Size(61, 23);
			this.buttonTitleFont.TabIndex = 3;
			this.buttonTitleFont.Text = "Font";
			this.buttonTitleFont.UseVisualStyleBackColor = true;
			this.buttonTitleFont.Click += new System.EventHandler(this.buttonHeaderFont_Click);
			// buttonFooterFont
			this.buttonFooterFont.Location = new System.Drawing.Point(166, 164);
			this.buttonFooterFont.Name = "buttonFooterFont";
			this.buttonFooterFont.Size = new System.Drawing.Size(61, 23);
			this.buttonFooterFont.TabIndex = 6;
			this.buttonFooterFont.Text = "Font";
			this.buttonFooterFont.UseVisualStyleBackColor = true;
			this.buttonFooterFont.Click += new System.EventHandler(this.buttonFooterFont_Click);
			//===========================================
			//PrintPreviewDisplay
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(1001, 531);
			this.Controls.Add(this.buttonFooterFont);
			this.Controls.Add(this.buttonTitleFont);
			this.Controls.Add(this.groupBoxFormat);
			this.Controls.Add(this.printPreviewControl);
			this.Controls.Add(this.groupBoxMargins);
			this.Controls.Add(this.groupBoxPrinter);
			this.Controls.Add(this.groupBoxOrientation);
			this.Controls.Add(this.textboxFooter);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textboxTitle);
			this.Controls.Add(this.label1);
			this.Name = "PrintPreviewDisplay";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Print preview";
			this.Shown += new System.EventHandler(this.PrintPreview_Shown);
			this.groupBoxOrientation.ResumeLayout(false);
			this.groupBoxOrientation.PerformLayout();
			this.groupBoxPrinter.ResumeLayout(false);
			this.groupBoxMargins.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownBottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTop)).EndInit();
			this.groupBoxFormat.ResumeLayout(false);
			this.groupBoxFormat.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
