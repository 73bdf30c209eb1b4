using System.Drawing;
using System.Windows.Forms;

namespace Arction.WinForms.Charting.Maps
{
    internal partial class ShapeFileReaderUserInterface
    {
        private System.ComponentModel.IContainer components;
        private ListBox listBoxHeaderContents;
        private Label labelHeaderContents;
        private ComboBox comboBoxEncoding;
        private Label labelEncoding;
        private Button buttonOK;
        private ComboBox comboBoxHeaderItem;
        private Label labelHeaderItem;
        private Label labelFileName;
        private TextBox textBoxFileName;
        private Label labelDescription;
        private TextBox textBoxDescription;

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Disposing managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; controls are disposed by the base
            // Form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Control names and captions are taken from configuration keys instead of
        /// literals, and the OK button closes the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxHeaderContents = new ListBox();
            this.labelHeaderContents = new Label();
            this.comboBoxEncoding = new ComboBox();
            this.labelEncoding = new Label();
            this.buttonOK = new Button();
            this.comboBoxHeaderItem = new ComboBox();
            this.labelHeaderItem = new Label();
            this.labelFileName = new Label();
            this.textBoxFileName = new TextBox();
            this.labelDescription = new Label();
            this.textBoxDescription = new TextBox();
            this.SuspendLayout();

            this.listBoxHeaderContents.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxHeaderContents.FormattingEnabled = true;
            this.listBoxHeaderContents.Location = new Point(12, 127);
            this.listBoxHeaderContents.Name = Configuration.Get(21423);
            this.listBoxHeaderContents.SelectionMode = SelectionMode.MultiSimple;
            this.listBoxHeaderContents.Size = new Size(409, 251);
            this.listBoxHeaderContents.TabIndex = 0;

            this.labelHeaderContents.AutoSize = true;
            this.labelHeaderContents.Location = new Point(9, 111);
            this.labelHeaderContents.Name = Configuration.Get(21458);
            this.labelHeaderContents.Size = new Size(247, 13);
            this.labelHeaderContents.TabIndex = 1;
            this.labelHeaderContents.Text = Configuration.Get(21449);

            this.comboBoxEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxEncoding.FormattingEnabled = true;
            this.comboBoxEncoding.Location = new Point(198, 76);
            this.comboBoxEncoding.Name = Configuration.Get(21277);
            this.comboBoxEncoding.Size = new Size(109, 21);
            this.comboBoxEncoding.TabIndex = 2;
            this.comboBoxEncoding.SelectedIndexChanged += new System.EventHandler(this.OnChangeEncoding);

            this.labelEncoding.AutoSize = true;
            this.labelEncoding.Location = new Point(195, 60);
            this.labelEncoding.Name = Configuration.Get(21250);
            this.labelEncoding.Size = new Size(82, 13);
            this.labelEncoding.TabIndex = 3;
            this.labelEncoding.Text = Configuration.Get(21305);

            this.buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(346, 76);
            this.buttonOK.Name = Configuration.Get(21303);
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = Configuration.Get(21295);
            this.buttonOK.UseVisualStyleBackColor = true;

            this.comboBoxHeaderItem.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxHeaderItem.FormattingEnabled = true;
            this.comboBoxHeaderItem.Location = new Point(12, 76);
            this.comboBoxHeaderItem.Name = Configuration.Get(21282);
            this.comboBoxHeaderItem.Size = new Size(180, 21);
            this.comboBoxHeaderItem.TabIndex = 5;
            this.comboBoxHeaderItem.SelectedIndexChanged += new System.EventHandler(this.OnChangeHeader);

            this.labelHeaderItem.AutoSize = true;
            this.labelHeaderItem.Location = new Point(9, 60);
            this.labelHeaderItem.Name = Configuration.Get(21321);
            this.labelHeaderItem.Size = new Size(57, 13);
            this.labelHeaderItem.TabIndex = 6;
            this.labelHeaderItem.Text = Configuration.Get(21312);

            this.labelFileName.AutoSize = true;
            this.labelFileName.Location = new Point(9, 9);
            this.labelFileName.Name = Configuration.Get(21371);
            this.labelFileName.Size = new Size(52, 13);
            this.labelFileName.TabIndex = 7;
            this.labelFileName.Text = Configuration.Get(21362);

            this.textBoxFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxFileName.Location = new Point(70, 6);
            this.textBoxFileName.Name = Configuration.Get(21356);
            this.textBoxFileName.ReadOnly = true;
            this.textBoxFileName.Size = new Size(351, 20);
            this.textBoxFileName.TabIndex = 8;

            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new Point(9, 33);
            this.labelDescription.Name = Configuration.Get(21148);
            this.labelDescription.Size = new Size(33, 13);
            this.labelDescription.TabIndex = 9;
            this.labelDescription.Text = Configuration.Get(21139);

            this.textBoxDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxDescription.Location = new Point(70, 30);
            this.textBoxDescription.Name = Configuration.Get(21129);
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.Size = new Size(351, 20);
            this.textBoxDescription.TabIndex = 10;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(433, 392);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textBoxFileName);
            this.Controls.Add(this.labelFileName);
            this.Controls.Add(this.labelHeaderItem);
            this.Controls.Add(this.comboBoxHeaderItem);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelEncoding);
            this.Controls.Add(this.comboBoxEncoding);
            this.Controls.Add(this.labelHeaderContents);
            this.Controls.Add(this.listBoxHeaderContents);
            this.Name = Configuration.Get(21178);
            this.ShowIcon = false;
            this.Text = Configuration.Get(21153);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
