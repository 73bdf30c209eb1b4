/*
 * A Windows Forms dialog that reads the .dbf file next to a given shape file and lists one field's
 * value for each record. The user picks the field and a text encoding. Changing the encoding
 * passes it to the loader and reads the file again. After the dialog closes with OK, the caller
 * reads the load success, the field index, the selected values and the encoding through the public
 * methods. Setting the combo box indexes in the constructor fires their handlers, and those
 * handlers fill the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

[Description("Shape file reader.")]
[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
internal class ShapeFileReaderForm : Form
{
    #region PrivateField
    private List<ShapeRecord> _shapesRecord;
    private int _shpFieldIndex;
    /// <summary>
    /// Record count, set in the constructor after the first loadFieldRecords call.
    /// </summary>
    private int _shpFieldNum;
    /// <summary>
    /// These display strings fill the encoding combo box and also act as the switch cases in its
    /// handler.
    /// </summary>
    private const string _StrASCII = "ASCII";
    private const string _StrBigEndianUnicode = "BigEndianUnicode";
    private const string _StrUnicode = "Unicode";
    private const string _StrUTF7 = "UTF7";
    private const string _StrUTF8 = "UTF8";
    private const string _StrUTF32 = "UTF32";
    private const string _StrSysDefault = "System default";
    private VectorLoad _vectorLoad;
    private string _dbfFilePath;
    /// <summary>
    /// Stays false when ReadDBFRecords returned null; the controls are then left empty.
    /// </summary>
    private bool _isSuccessFullyLoad;
    private IContainer components;
    private ListBox mylistbox;
    private Label labelRecords;
    private ComboBox mycombobox2;
    private Label labelEncoding;
    private Button buttonOk;
    private ComboBox mycombobox1;
    private Label labelField;
    private Label labelShapeFile;
    private TextBox textBoxShapeFile;
    private Label labelInfo;
    private TextBox textBoxInfo;
    /// <summary>
    /// UTF8 is kept only when loading fails; otherwise selecting index 0 of the encoding box in the
    /// constructor changes it to ASCII.
    /// </summary>
    private Encoding _selectedEncoding = Encoding.UTF8;
    #endregion

    public ShapeFileReaderForm(string shapeFilePath, string info)
    {
        this.InitializeComponent();
        this._vectorLoad = new VectorLoad();
        // Replaces the text after the last dot, so "map.shp" becomes "map.dbf".
        this._dbfFilePath = shapeFilePath.Substring(0, shapeFilePath.LastIndexOf(".")) + ".dbf";
        this.textBoxShapeFile.Text = shapeFilePath;
        this.textBoxInfo.Text = info;
        this._shapesRecord = this._vectorLoad.ReadDBFRecords(this._dbfFilePath);
        if (this._shapesRecord != null)
        {
            // _shpFieldNum is still 0 here, so the list is only cleared; it is filled when
            // mycombobox1 gets its index below.
            this.loadFieldRecords();
            this._shpFieldNum = this._shapesRecord.Count;
            if (0 < this._shpFieldNum && this._shapesRecord[0].FieldNames != null)
            {
                this.mycombobox1.Items.Clear();
                for (int i = 0; i < this._shapesRecord[0].FieldNames.Count; i++)
                {
                    this.mycombobox1.Items.Add(this._shapesRecord[0].FieldNames[i]);
                }
            }
            this.mycombobox2.Items.Clear();
            this.mycombobox2.Items.Add(_StrASCII);
            this.mycombobox2.Items.Add(_StrBigEndianUnicode);
            this.mycombobox2.Items.Add(_StrUnicode);
            this.mycombobox2.Items.Add(_StrUTF7);
            this.mycombobox2.Items.Add(_StrUTF8);
            this.mycombobox2.Items.Add(_StrUTF32);
            this.mycombobox2.Items.Add(_StrSysDefault);
            // Setting the index fires mycombobox1_SelectedIndexChanged, which fills the list from
            // column 0.
            if (0 < this.mycombobox1.Items.Count) this.mycombobox1.SelectedIndex = 0;
            // Fires the encoding handler, which selects ASCII and reads the file again.
            this.mycombobox2.SelectedIndex = 0;
            this._isSuccessFullyLoad = true;
        }
    }

    public bool IsSuccessfullyLoaded()
    {
        return this._isSuccessFullyLoad;
    }

    public Encoding DataEncoding()
    {
        return this._selectedEncoding;
    }

    public List<string> SelectedFields()
    {
        // Returns the text of the selected list items in index order, or an empty list when none
        // are selected.
        List<string> list = new List<string>();
        if (0 < this.mylistbox.SelectedIndices.Count)
        {
            foreach (int index in this.mylistbox.SelectedIndices)
            {
                list.Add(this.mylistbox.Items[index].ToString());
            }
        }
        return list;
    }

    public int SelectedShape()
    {
        return this._shpFieldIndex;
    }

    private void loadFieldRecords()
    {
        this.mylistbox.Items.Clear();
        if (this._shapesRecord != null)
        {
            for (int i = 0; i < this._shpFieldNum; i++)
            {
                // Each record's value in the chosen column is decoded as UTF-8 here; the selected
                // encoding is only handed to the loader.
                this.mylistbox.Items.Add(Encoding.UTF8.GetString(this._shapesRecord[i].FieldValues[this._shpFieldIndex]));
            }
        }
    }

    private void mycombobox1_SelectedIndexChanged(object sender, EventArgs e)
    {
        this._shpFieldIndex = this.mycombobox1.SelectedIndex;
        this.loadFieldRecords();
    }

    private void mycombobox2_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The item text is matched against the same constants that were added to the box.
        switch (this.mycombobox2.SelectedItem.ToString())
        {
            case _StrASCII:
                this._selectedEncoding = Encoding.ASCII;
                break;
            case _StrBigEndianUnicode:
                this._selectedEncoding = Encoding.BigEndianUnicode;
                break;
            case _StrUnicode:
                this._selectedEncoding = Encoding.Unicode;
                break;
            case _StrUTF7:
                this._selectedEncoding = Encoding.UTF7;
                break;
            case _StrUTF8:
                this._selectedEncoding = Encoding.UTF8;
                break;
            case _StrUTF32:
                this._selectedEncoding = Encoding.UTF32;
                break;
            case _StrSysDefault:
                this._selectedEncoding = Encoding.Default;
                break;
        }
        this._vectorLoad.encoding = this._selectedEncoding;
        // The whole file is read again with the new encoding before the list is refilled.
        this._shapesRecord = this._vectorLoad.ReadDBFRecords(this._dbfFilePath);
        this.loadFieldRecords();
    }

    protected override void Dispose(bool disposing)
    {
        // Disposes the designer component container, if one was created, before the base form
        // cleanup.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and positions the controls; the list allows multiple selection by click, and the OK
    /// button closes the dialog with DialogResult.OK.
    /// </summary>
    private void InitializeComponent()
    {
        this.mylistbox = new ListBox();
        this.labelRecords = new Label();
        this.mycombobox2 = new ComboBox();
        this.labelEncoding = new Label();
        this.buttonOk = new Button();
        this.mycombobox1 = new ComboBox();
        this.labelField = new Label();
        this.labelShapeFile = new Label();
        this.textBoxShapeFile = new TextBox();
        this.labelInfo = new Label();
        this.textBoxInfo = new TextBox();
        this.SuspendLayout();
        // 
        // mylistbox
        // 
        this.mylistbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.mylistbox.FormattingEnabled = true;
        this.mylistbox.Location = new Point(12, 127);
        this.mylistbox.Name = "mylistbox";
        this.mylistbox.SelectionMode = SelectionMode.MultiSimple;
        this.mylistbox.Size = new Size(409, 251);
        this.mylistbox.TabIndex = 0;
        // 
        // labelRecords
        // 
        this.labelRecords.AutoSize = true;
        this.labelRecords.Location = new Point(9, 111);
        this.labelRecords.Name = "labelRecords";
        this.labelRecords.Size = new Size(247, 13);
        this.labelRecords.TabIndex = 1;
        this.labelRecords.Text = "Records:";
        // 
        // mycombobox2
        // 
        this.mycombobox2.DropDownStyle = ComboBoxStyle.DropDownList;
        this.mycombobox2.FormattingEnabled = true;
        this.mycombobox2.Location = new Point(198, 76);
        this.mycombobox2.Name = "mycombobox2";
        this.mycombobox2.Size = new Size(109, 21);
        this.mycombobox2.TabIndex = 2;
        this.mycombobox2.SelectedIndexChanged += new EventHandler(this.mycombobox2_SelectedIndexChanged);
        // 
        // labelEncoding
        // 
        this.labelEncoding.AutoSize = true;
        this.labelEncoding.Location = new Point(195, 60);
        this.labelEncoding.Name = "labelEncoding";
        this.labelEncoding.Size = new Size(82, 13);
        this.labelEncoding.TabIndex = 3;
        this.labelEncoding.Text = "Text encoding:";
        // 
        // buttonOk
        // 
        this.buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        this.buttonOk.DialogResult = DialogResult.OK;
        this.buttonOk.Location = new Point(346, 76);
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Size = new Size(75, 23);
        this.buttonOk.TabIndex = 4;
        this.buttonOk.Text = "OK";
        this.buttonOk.UseVisualStyleBackColor = true;
        // 
        // mycombobox1
        // 
        this.mycombobox1.DropDownStyle = ComboBoxStyle.DropDownList;
        this.mycombobox1.FormattingEnabled = true;
        this.mycombobox1.Location = new Point(12, 76);
        this.mycombobox1.Name = "mycombobox1";
        this.mycombobox1.Size = new Size(180, 21);
        this.mycombobox1.TabIndex = 5;
        this.mycombobox1.SelectedIndexChanged += new EventHandler(this.mycombobox1_SelectedIndexChanged);
        // 
        // labelField
        // 
        this.labelField.AutoSize = true;
        this.labelField.Location = new Point(9, 60);
        this.labelField.Name = "labelField";
        this.labelField.Size = new Size(57, 13);
        this.labelField.TabIndex = 6;
        this.labelField.Text = "Field:";
        // 
        // labelShapeFile
        // 
        this.labelShapeFile.AutoSize = true;
        this.labelShapeFile.Location = new Point(9, 9);
        this.labelShapeFile.Name = "labelShapeFile";
        this.labelShapeFile.Size = new Size(52, 13);
        this.labelShapeFile.TabIndex = 7;
        this.labelShapeFile.Text = "Shape file:";
        // 
        // textBoxShapeFile
        // 
        this.textBoxShapeFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.textBoxShapeFile.Location = new Point(70, 6);
        this.textBoxShapeFile.Name = "textBoxShapeFile";
        this.textBoxShapeFile.ReadOnly = true;
        this.textBoxShapeFile.Size = new Size(351, 20);
        this.textBoxShapeFile.TabIndex = 8;
        // 
        // labelInfo
        // 
        this.labelInfo.AutoSize = true;
        this.labelInfo.Location = new Point(9, 33);
        this.labelInfo.Name = "labelInfo";
        this.labelInfo.Size = new Size(33, 13);
        this.labelInfo.TabIndex = 9;
        this.labelInfo.Text = "Info:";
        // 
        // textBoxInfo
        // 
        this.textBoxInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.textBoxInfo.Location = new Point(70, 30);
        this.textBoxInfo.Name = "textBoxInfo";
        this.textBoxInfo.ReadOnly = true;
        this.textBoxInfo.Size = new Size(351, 20);
        this.textBoxInfo.TabIndex = 10;
        // 
        // ShapeFileReaderForm
        // 
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(433, 392);
        this.Controls.Add(this.textBoxInfo);
        this.Controls.Add(this.labelInfo);
        this.Controls.Add(this.textBoxShapeFile);
        this.Controls.Add(this.labelShapeFile);
        this.Controls.Add(this.labelField);
        this.Controls.Add(this.mycombobox1);
        this.Controls.Add(this.buttonOk);
        this.Controls.Add(this.labelEncoding);
        this.Controls.Add(this.mycombobox2);
        this.Controls.Add(this.labelRecords);
        this.Controls.Add(this.mylistbox);
        this.Name = "ShapeFileReaderForm";
        this.ShowIcon = false;
        this.Text = "Shape file reader";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
