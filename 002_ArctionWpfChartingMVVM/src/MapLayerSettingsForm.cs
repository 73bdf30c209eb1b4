/*
 * Edits an ordered list of map layers that is held as four ListBoxes side by side (source, name,
 * type, selected flag) plus the layerSelected list, all sharing one row index. Either constructor
 * fills the type combo. The one-URL constructor also seeds a single row and hides the add and
 * delete buttons. The selection in the URL and name lists is mirrored into the other lists. The
 * scroll bar moves the selected row, a combo box laid over the clicked row edits its type, and the
 * selected column holds at most one true. After OK the caller reads the Get methods and filePath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Every handler that adds, removes or moves rows touches all four list boxes and layerSelected
/// together, so their counts stay equal and one index names one layer across them.
/// </summary>
class MapLayerSettingsForm : System.Windows.Forms.Form {
    // 各URLのLayerの指定状況（指定時にtrue）
    internal List<bool> layerSelected;

    // 指定されたファイルパス
    internal string filePath;

    // 編集中のレイヤー種別リスト内indexを保持する
    // ※TypeListBox_MouseClick以外の更新はしない。いつも表示し直しているため。
    int editingTypeIndex = 0;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private System.Windows.Forms.Label urlLabel;
    private System.Windows.Forms.ListBox urlListBox;
    private System.Windows.Forms.Button addButton;
    private System.Windows.Forms.Button deleteButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Label proxyLabel;
    private System.Windows.Forms.TextBox proxyTextBox;
    private System.Windows.Forms.VScrollBar moveScrollBar;
    private System.Windows.Forms.ListBox nameListBox;
    private System.Windows.Forms.Label nameLabel;
    private System.Windows.Forms.Button renameButton;
    private System.Windows.Forms.ListBox typeListBox;
    private System.Windows.Forms.Label typeLabel;
    private System.Windows.Forms.ComboBox typeComboBox;
    private System.Windows.Forms.ListBox selectedListBox;
    private System.Windows.Forms.Label selectedLabel;
    private System.Windows.Forms.CheckBox useProxyCheckBox;
    private System.Windows.Forms.TextBox pathTextBox;
    private System.Windows.Forms.Label pathLabel;
    private System.Windows.Forms.Button browseButton;

    // 種別配列
    Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType[] layerTypes = {
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.City,
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Lake,
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Land,
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.River,
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Road,
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Other
    };

    // 種別文字列配列
    string[] layerTypeNames = {
        "Other",
        "Road",
        "River",
        "Land",
        "Lake",
        "City"
    };

    // ------コンストラクタ------
    // URL登録０の時用
    public MapLayerSettingsForm() {      // ダイアログを作成する
        // InitializeComponent creates the controls, so it must run before typeComboBox or any list
        // box is touched.
        InitializeComponent();

        // レイヤー種別コンボボックスに、文字列データを格納
        typeComboBox.Items.AddRange(this.layerTypeNames);

        // レイヤー指定状況リストを作成する
        layerSelected = new List<bool>();
    }

    // OSM取得URL登録有の時用
    public MapLayerSettingsForm(string url) {
        // 種別配列
        this.layerTypes = new[] {
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.City,
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Lake,
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Land,
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.River,
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Road,
            Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType.Other
        };

        // 種別文字列配列
        this.layerTypeNames = new[] {
            "Other",
            "Road",
            "River",
            "Land",
            "Lake",
            "City"
        };

        // The controls only exist after this call, so the arrays above can be set first but the
        // list setup must follow.
        InitializeComponent();

        // レイヤー種別コンボボックスに、文字列データを格納
        typeComboBox.Items.AddRange(this.layerTypeNames);

        // ボタンを非表示にする
        this.addButton.Enabled = false;
        this.addButton.Visible = false;
        this.deleteButton.Enabled = false;
        this.deleteButton.Visible = false;
        // Moves the rename button up into the slot the hidden add button leaves.
        this.renameButton.Top = this.addButton.Top;
        
        // レイヤー指定状況リストを作成し、登録済みのURLの状態で初期化する
        layerSelected = new List<bool>();

        // レイヤーURLを１個追加する
        urlListBox.Items.Add(url);
        // IDを１個追加する
        nameListBox.Items.Add("Layer1");
        // 種別を１個追加する
        typeListBox.Items.Add(layerTypeNames[0]);
        // ダウンロードしておくか
        layerSelected.Add(false);
        // 表示するか
        selectedListBox.Items.Add(false);
    }
    // ------ここまで------

    /// <summary>URL配列を返す。</summary>
    public string[] GetUrls() {
        // Items are read top to bottom, so the array order is the display order; an empty list
        // gives an empty array.
        string[] urls = new string[urlListBox.Items.Count];
        for (int i = 0; i < urlListBox.Items.Count; i++) {
            urls[i] = urlListBox.Items[i].ToString();
        }
        return urls;
    }

    /// <summary>ID配列を返す。</summary>
    public string[] GetLayerNames() {
        string[] names = new string[nameListBox.Items.Count];
        for (int i = 0; i < nameListBox.Items.Count; i++) {
            names[i] = nameListBox.Items[i].ToString();
        }
        return names;
    }

    /// <summary>レイヤー種別を返す。</summary>
    internal Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType[] GetLayerTypes() {
        // Each item's text comes from layerTypeNames and is parsed back by enum member name;
        // Enum.Parse throws on text that names no member.
        Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType[] types = new Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType[typeListBox.Items.Count];
        for (int i = 0; i < typeListBox.Items.Count; i++) {
            types[i] = (Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType)Enum.Parse(typeof(Arction.Wpf.ChartingMVVM.Maps.MapLayer.LayerType), typeListBox.Items[i].ToString());
        }
        return types;
    }

    /// <summary>プロキシ情報を返す。</summary>
    public string GetProxy() {
        return proxyTextBox.Text;
    }

    /// <summary>ダウンロード指定されているレイヤーのインデックスを返す。指定されていない場合は、-1</summary>
    public int GetSelectedLayerIndex() {
        // Returns the first true entry; because SelectedListBox_MouseClick clears all other
        // entries, this is the only one.
        for(int i = 0; i < layerSelected.Count; i++) {
            if (layerSelected[i] == true) {
                return i;
            }
        }
        return -1;
    }

    // レイヤーファイルを追加する
    private void AddButton_Click(object sender, EventArgs e) {
        // On cancel no row is added, so the lists stay the same length.
        if (openFileDialog.ShowDialog() != DialogResult.OK) {
            return;
        }
        urlListBox.Items.Add(openFileDialog.FileName);
        // The default name uses the new count, e.g. the third row is named "Layer3".
        nameListBox.Items.Add("Layer" + urlListBox.Items.Count.ToString());
        typeListBox.Items.Add(layerTypeNames[0]);
        layerSelected.Add(false);
        selectedListBox.Items.Add(false);
    }

    // 選択中のレイヤーを削除する
    private void DeleteButton_Click(object sender, EventArgs e) {
        int index = urlListBox.SelectedIndex;
        if (index < 0) {
            return;
        }
        urlListBox.Items.RemoveAt(index);
        nameListBox.Items.RemoveAt(index);
        typeListBox.Items.RemoveAt(index);
        selectedListBox.Items.RemoveAt(index);
        layerSelected.RemoveAt(index);
        // The combo box is hidden because the row it was placed over may have shifted or gone.
        typeComboBox.Hide();

        // The previous row is selected, e.g. deleting row 2 selects row 1; deleting row 0 selects
        // the new row 0 if any remain.
        if (index > 0) {
            index--;
        }
        if (urlListBox.Items.Count > 0) {
            urlListBox.SelectedIndex = index;
            nameListBox.SelectedIndex = index;
            typeListBox.SelectedIndex = index;
            selectedListBox.SelectedIndex = index;
        }
    }

    // スクロールバーで選択中のレイヤーを上下に移動する
    private void MoveScrollBar_ValueChanged(object sender, EventArgs e) {
        // The bar runs from -10 to 10 and is reset to 0 at the end, so each click acts as one
        // step; the reset raises this event again with step 0, which returns at once.
        int step = moveScrollBar.Value;
        if (step == 0) {
            return;
        }

        if (urlListBox.SelectedItem != null) {
            int index = urlListBox.SelectedIndex;
            int target = step < 0 ? index - 1 : index + 1;
            if (0 <= target && target < urlListBox.Items.Count) {
                // Moving row 2 up gives target 1, insertAt 1 and removeAt 3, because the insert
                // pushes the original down one; moving row 2 down gives target 3, insertAt 4
                // (below the next row) and removeAt 2.
                int insertAt = step < 0 ? target : index + 2;
                int removeAt = step < 0 ? index + 1 : index;

                ListBox[] lists = { urlListBox, nameListBox, typeListBox, selectedListBox };
                foreach (ListBox list in lists) {
                    list.Items.Insert(insertAt, list.Items[index]);
                    list.Items.RemoveAt(removeAt);
                }
                layerSelected.Insert(insertAt, layerSelected[index]);
                layerSelected.RemoveAt(removeAt);

                // Setting urlListBox also raises UrlListBox_SelectedIndexChanged, which mirrors
                // the index into the other lists.
                urlListBox.SelectedIndex = target;
                nameListBox.SelectedIndex = target;
                selectedListBox.SelectedIndex = target;
            }
        } else if (urlListBox.Items.Count > 0) {
            // 未選択時は端の行を選択する
            int index = step < 0 ? urlListBox.Items.Count - 1 : 0;
            urlListBox.SelectedIndex = index;
            nameListBox.SelectedIndex = index;
            typeListBox.SelectedIndex = index;
            selectedListBox.SelectedIndex = index;
        }

        moveScrollBar.Value = 0;
    }

    // レイヤー名を変更する
    private void RenameButton_Click(object sender, EventArgs e) {
        // With no selection, the last row is used; if the list is empty the index stays -1 and the
        // method returns.
        if (nameListBox.SelectedIndex < 0) {
            nameListBox.SelectedIndex = nameListBox.Items.Count - 1;
        }
        if (nameListBox.SelectedIndex < 0) {
            return;
        }
        // The current name is passed to ryegq, and the row is overwritten with sqedc() only when
        // that dialog returns OK.
        ryegq dialog = new ryegq(nameListBox.SelectedItem.ToString());
        if (dialog.ShowDialog() == DialogResult.OK) {
            nameListBox.Items[nameListBox.SelectedIndex] = dialog.sqedc();
        }
    }

    /// <summary>
    /// Setting the other lists raises their handlers, which set this list back to the index it
    /// already has, so the chain ends there.
    /// </summary>
    private void UrlListBox_SelectedIndexChanged(object sender, EventArgs e) {
        int index = urlListBox.SelectedIndex;
        if (index < 0) {
            return;
        }
        nameListBox.SelectedIndex = index;
        typeListBox.SelectedIndex = index;
        selectedListBox.SelectedIndex = index;
    }

    private void NameListBox_SelectedIndexChanged(object sender, EventArgs e) {
        int index = nameListBox.SelectedIndex;
        if (index < 0) {
            return;
        }
        urlListBox.SelectedIndex = index;
        typeListBox.SelectedIndex = index;
        selectedListBox.SelectedIndex = index;
    }

    // クリックされた行の上に種別コンボボックスを表示する
    private void TypeListBox_MouseClick(object sender, MouseEventArgs e) {
        // The row is saved for TypeComboBox_SelectedIndexChanged, which writes the chosen type
        // back to it.
        editingTypeIndex = typeListBox.SelectedIndex;
        if (editingTypeIndex < 0) {
            return;
        }
        // The item rectangle is relative to the list box, so it is shifted by the list's location
        // to place the combo in form coordinates over that row.
        Rectangle rect = typeListBox.GetItemRectangle(editingTypeIndex);
        rect.Offset(typeListBox.Location);
        typeComboBox.Location = rect.Location;
        typeComboBox.Size = rect.Size;
        typeComboBox.Show();
    }

    private void TypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
        // The chosen name is written into the saved row and the combo is hidden until the next
        // click.
        typeListBox.Items[editingTypeIndex] = typeComboBox.SelectedItem.ToString();
        typeComboBox.Hide();
    }

    // 指定レイヤーを切り替える（指定できるのは１個のみ）
    private void SelectedListBox_MouseClick(object sender, MouseEventArgs e) {
        // Clicking the row that is already true clears it, leaving none selected; e.g.
        // [false,true,false] clicked at 0 becomes [true,false,false].
        int index = selectedListBox.SelectedIndex;
        if (index < 0 || index >= layerSelected.Count) {
            return;
        }
        layerSelected[index] = !layerSelected[index];
        for (int i = 0; i < layerSelected.Count; i++) {
            if (i != index) {
                layerSelected[i] = false;
            }
            // Copies each flag into the visible column so the display matches layerSelected.
            selectedListBox.Items[i] = layerSelected[i];
        }
    }

    private void BrowseButton_Click(object sender, EventArgs e) {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Filter = "exeファイル|*.exe|すべてのファイル|*.*";
        dialog.Title = "cdmAss.exeを選択";
        // CheckFileExists is off, so a name that does not exist yet is accepted; the folder must
        // exist.
        dialog.CheckFileExists = false;
        dialog.CheckPathExists = true;
        dialog.FileName = "cdmAss.exe";
        if (dialog.ShowDialog() == DialogResult.OK) {
            pathTextBox.Text = dialog.FileName;
            // Choosing a path also ticks the checkbox, so OK will require and store the path.
            useProxyCheckBox.Checked = true;
        }
    }

    private void OkButton_Click(object sender, EventArgs e) {
        // The path is checked and stored only when the box is ticked; otherwise filePath keeps its
        // earlier value.
        if (useProxyCheckBox.Checked) {
            if (pathTextBox.Text.Length < 1) {
                MessageBox.Show("cdmAssのパスを入力してください。", "OSM表示設定");
                pathTextBox.Focus();
                return;
            }
            filePath = pathTextBox.Text;
        }
        // Setting DialogResult closes the dialog when it was shown modally; an empty path returns
        // first and keeps the dialog open.
        DialogResult = DialogResult.OK;
    }

    protected override void Dispose(bool disposing) {
        // Disposes the components container, if one exists, before the base form releases its
        // controls.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls and wires their handlers. The type combo starts hidden,
    /// and the move scroll bar is centred on 0 so a click can go either way.
    /// </summary>
    private void InitializeComponent() {
        this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
        this.urlLabel = new System.Windows.Forms.Label();
        this.urlListBox = new System.Windows.Forms.ListBox();
        this.addButton = new System.Windows.Forms.Button();
        this.deleteButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.proxyLabel = new System.Windows.Forms.Label();
        this.proxyTextBox = new System.Windows.Forms.TextBox();
        this.moveScrollBar = new System.Windows.Forms.VScrollBar();
        this.nameListBox = new System.Windows.Forms.ListBox();
        this.nameLabel = new System.Windows.Forms.Label();
        this.renameButton = new System.Windows.Forms.Button();
        this.typeListBox = new System.Windows.Forms.ListBox();
        this.typeLabel = new System.Windows.Forms.Label();
        this.typeComboBox = new System.Windows.Forms.ComboBox();
        this.selectedListBox = new System.Windows.Forms.ListBox();
        this.selectedLabel = new System.Windows.Forms.Label();
        this.useProxyCheckBox = new System.Windows.Forms.CheckBox();
        this.pathTextBox = new System.Windows.Forms.TextBox();
        this.pathLabel = new System.Windows.Forms.Label();
        this.browseButton = new System.Windows.Forms.Button();
        this.SuspendLayout();

        // 
        // openFileDialog
        // 
        this.openFileDialog.Filter = "txtファイル|*.txt|colファイル|*.col|すべてのファイル|*.*";
        this.openFileDialog.Title = "Select Custumize Data File";
        // 
        // urlLabel
        // 
        this.urlLabel.AutoSize = true;
        this.urlLabel.Location = new System.Drawing.Point(29, 9);
        this.urlLabel.Name = "tsyrp";
        this.urlLabel.Size = new System.Drawing.Size(222, 13);
        this.urlLabel.TabIndex = 0;
        this.urlLabel.Text = "レイヤーURL一覧（上が先にタイル表示される）";
        // 
        // urlListBox
        // 
        this.urlListBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
                    | AnchorStyles.Left) 
                    | AnchorStyles.Right;
        this.urlListBox.FormattingEnabled = true;
        this.urlListBox.Location = new System.Drawing.Point(32, 25);
        this.urlListBox.Name = "tsyrq";
        this.urlListBox.Size = new System.Drawing.Size(321, 212);
        this.urlListBox.TabIndex = 1;
        this.urlListBox.SelectedIndexChanged += new System.EventHandler(this.UrlListBox_SelectedIndexChanged);
        // 
        // addButton
        // 
        this.addButton.Anchor = AnchorStyles.Top
                    | AnchorStyles.Right;
        this.addButton.Location = new System.Drawing.Point(667, 25);
        this.addButton.Name = "tsyrr";
        this.addButton.Size = new System.Drawing.Size(75, 23);
        this.addButton.TabIndex = 8;
        this.addButton.Text = "追加";
        this.addButton.UseVisualStyleBackColor = true;
        this.addButton.Click += new System.EventHandler(this.AddButton_Click);
        // 
        // deleteButton
        // 
        this.deleteButton.Anchor = AnchorStyles.Top 
                    | AnchorStyles.Right;
        this.deleteButton.Location = new System.Drawing.Point(667, 54);
        this.deleteButton.Name = "tsyrs";
        this.deleteButton.Size = new System.Drawing.Size(75, 23);
        this.deleteButton.TabIndex = 9;
        this.deleteButton.Text = "削除";
        this.deleteButton.UseVisualStyleBackColor = true;
        this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
        // 
        // okButton
        // 
        this.okButton.Anchor = AnchorStyles.Bottom
                    | AnchorStyles.Right;
        this.okButton.Location = new System.Drawing.Point(667, 318);
        this.okButton.Name = "tsyrt";
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 10;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.OkButton_Click);
        // 
        // proxyLabel
        // 
        this.proxyLabel.Anchor = AnchorStyles.Bottom
                    | AnchorStyles.Left;
        this.proxyLabel.AutoSize = true;
        this.proxyLabel.Location = new System.Drawing.Point(29, 260);
        this.proxyLabel.Name = "tsyru";
        this.proxyLabel.Size = new System.Drawing.Size(60, 13);
        this.proxyLabel.TabIndex = 6;
        this.proxyLabel.Text = "Proxy情報";
        // 
        // proxyTextBox
        // 
        this.proxyTextBox.Anchor = ((AnchorStyles.Bottom
                    | AnchorStyles.Left)
                    | AnchorStyles.Right)
                    | AnchorStyles.Right;
        this.proxyTextBox.Location = new System.Drawing.Point(32, 276);
        this.proxyTextBox.Name = "tsyrv";
        this.proxyTextBox.Size = new System.Drawing.Size(629, 20);
        this.proxyTextBox.TabIndex = 7;
        this.proxyTextBox.Text = "例）http://203.0.113.10:12345/";
        // 
        // moveScrollBar
        // 
        this.moveScrollBar.Location = new System.Drawing.Point(9, 25);
        this.moveScrollBar.Maximum = 10;
        this.moveScrollBar.Minimum = -10;
        this.moveScrollBar.Name = "tsyrw";
        this.moveScrollBar.Size = new System.Drawing.Size(20, 36);
        this.moveScrollBar.TabIndex = 11;
        this.moveScrollBar.ValueChanged += new System.EventHandler(this.MoveScrollBar_ValueChanged);
        // 
        // nameListBox
        // 
        this.nameListBox.Anchor = ((AnchorStyles.Top 
                    | AnchorStyles.Bottom) 
                    | AnchorStyles.Right)
                    | AnchorStyles.Right;
        this.nameListBox.FormattingEnabled = true;
        this.nameListBox.Location = new System.Drawing.Point(359, 25);
        this.nameListBox.Name = "tsyrx";
        this.nameListBox.Size = new System.Drawing.Size(109, 212);
        this.nameListBox.TabIndex = 12;
        this.nameListBox.SelectedIndexChanged += new System.EventHandler(this.NameListBox_SelectedIndexChanged);
        // 
        // nameLabel
        // 
        this.nameLabel.Anchor = AnchorStyles.Top
                    | AnchorStyles.Right;
        this.nameLabel.AutoSize = true;
        this.nameLabel.Location = new System.Drawing.Point(358, 9);
        this.nameLabel.Name = "tsyry";
        this.nameLabel.Size = new System.Drawing.Size(62, 13);
        this.nameLabel.TabIndex = 13;
        this.nameLabel.Text = "レイヤー名";
        // 
        // renameButton
        // 
        this.renameButton.Anchor = AnchorStyles.Top
                    | AnchorStyles.Right;
        this.renameButton.Location = new System.Drawing.Point(667, 83);
        this.renameButton.Name = "tsyrz";
        this.renameButton.Size = new System.Drawing.Size(75, 23);
        this.renameButton.TabIndex = 14;
        this.renameButton.Text = "Up";
        this.renameButton.UseVisualStyleBackColor = true;
        this.renameButton.Click += new System.EventHandler(this.RenameButton_Click);
        // 
        // typeListBox
        // 
        this.typeListBox.Anchor = (AnchorStyles.Top 
                    | AnchorStyles.Bottom) 
                    | AnchorStyles.Right;
        this.typeListBox.FormattingEnabled = true;
        this.typeListBox.Location = new System.Drawing.Point(474, 25);
        this.typeListBox.Name = "tsysa";
        this.typeListBox.Size = new System.Drawing.Size(98, 212);
        this.typeListBox.TabIndex = 15;
        this.typeListBox.MouseClick += new MouseEventHandler(this.TypeListBox_MouseClick);
        // 
        // typeLabel
        // 
        this.typeLabel.Anchor = AnchorStyles.Top
                    | AnchorStyles.Right;
        this.typeLabel.AutoSize = true;
        this.typeLabel.Location = new System.Drawing.Point(473, 9);
        this.typeLabel.Name = "tsysb";
        this.typeLabel.Size = new System.Drawing.Size(56, 13);
        this.typeLabel.TabIndex = 16;
        this.typeLabel.Text = "レイヤー種";
        // 
        // typeComboBox
        // 
        this.typeComboBox.Anchor = AnchorStyles.Bottom
                    | AnchorStyles.Right;
        this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.typeComboBox.FormattingEnabled = true;
        this.typeComboBox.Location = new System.Drawing.Point(476, 249);
        this.typeComboBox.Name = "tsysc";
        this.typeComboBox.Size = new System.Drawing.Size(75, 21);
        this.typeComboBox.TabIndex = 17;
        this.typeComboBox.Visible = false;
        this.typeComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeComboBox_SelectedIndexChanged);
        // 
        // selectedListBox
        // 
        this.selectedListBox.Anchor = (AnchorStyles.Top 
                    | AnchorStyles.Bottom) 
                    | AnchorStyles.Right;
        this.selectedListBox.FormattingEnabled = true;
        this.selectedListBox.Location = new System.Drawing.Point(578, 25);
        this.selectedListBox.Name = "tsysd";
        this.selectedListBox.Size = new System.Drawing.Size(83, 212);
        this.selectedListBox.TabIndex = 18;
        this.selectedListBox.MouseClick += new MouseEventHandler(this.SelectedListBox_MouseClick);
        // 
        // selectedLabel
        // 
        this.selectedLabel.Anchor = AnchorStyles.Top 
                    | AnchorStyles.Right;
        this.selectedLabel.AutoSize = true;
        this.selectedLabel.Location = new System.Drawing.Point(575, 9);
        this.selectedLabel.Name = "tsyse";
        this.selectedLabel.Size = new System.Drawing.Size(56, 13);
        this.selectedLabel.TabIndex = 19;
        this.selectedLabel.Text = "指定レイヤ";
        // 
        // useProxyCheckBox
        // 
        this.useProxyCheckBox.Anchor = AnchorStyles.Bottom 
                    | AnchorStyles.Right;
        this.useProxyCheckBox.AutoSize = true;
        this.useProxyCheckBox.Location = new System.Drawing.Point(578, 321);
        this.useProxyCheckBox.Name = "tsysf";
        this.useProxyCheckBox.Size = new System.Drawing.Size(83, 17);
        this.useProxyCheckBox.TabIndex = 20;
        this.useProxyCheckBox.Text = "Proxy使用有";
        this.useProxyCheckBox.UseVisualStyleBackColor = true;
        // 
        // pathTextBox
        // 
        this.pathTextBox.Anchor = ((AnchorStyles.Bottom 
                    | AnchorStyles.Left)
                    | AnchorStyles.Left)
                    | AnchorStyles.Right;
        this.pathTextBox.Location = new System.Drawing.Point(32, 318);
        this.pathTextBox.Name = "tsysg";
        this.pathTextBox.Size = new System.Drawing.Size(519, 20);
        this.pathTextBox.TabIndex = 21;
        // 
        // pathLabel
        // 
        this.pathLabel.Anchor = AnchorStyles.Bottom 
                    | AnchorStyles.Left;
        this.pathLabel.AutoSize = true;
        this.pathLabel.Location = new System.Drawing.Point(29, 302);
        this.pathLabel.Name = "tsysh";
        this.pathLabel.Size = new System.Drawing.Size(114, 13);
        this.pathLabel.TabIndex = 22;
        this.pathLabel.Text = "cdmAssのパス（未対応）";
        // 
        // browseButton
        // 
        this.browseButton.Anchor = AnchorStyles.Bottom 
                    | AnchorStyles.Right;
        this.browseButton.Location = new System.Drawing.Point(547, 318);
        this.browseButton.Name = "tsysi";
        this.browseButton.Size = new System.Drawing.Size(25, 20);
        this.browseButton.TabIndex = 23;
        this.browseButton.Text = "...";
        this.browseButton.UseVisualStyleBackColor = true;
        this.browseButton.Click += new System.EventHandler(this.BrowseButton_Click);
        // 
        // MapLayerSettingsForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(754, 351);
        this.Controls.Add(this.browseButton);
        this.Controls.Add(this.pathLabel);
        this.Controls.Add(this.pathTextBox);
        this.Controls.Add(this.useProxyCheckBox);
        this.Controls.Add(this.selectedLabel);
        this.Controls.Add(this.selectedListBox);
        this.Controls.Add(this.typeComboBox);
        this.Controls.Add(this.typeLabel);
        this.Controls.Add(this.typeListBox);
        this.Controls.Add(this.renameButton);
        this.Controls.Add(this.nameLabel);
        this.Controls.Add(this.nameListBox);
        this.Controls.Add(this.moveScrollBar);
        this.Controls.Add(this.proxyTextBox);
        this.Controls.Add(this.proxyLabel);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.deleteButton);
        this.Controls.Add(this.addButton);
        this.Controls.Add(this.urlListBox);
        this.Controls.Add(this.urlLabel);
        this.Name = "ryegk";
        this.ShowIcon = false;
        this.Text = "OSM表示設定";
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
