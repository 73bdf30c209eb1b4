using System;
using System.Drawing;
using System.Windows.Forms;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_SourceURLs_Edit
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.cbCategories = new System.Windows.Forms.ComboBox();
            this.lbCategories = new System.Windows.Forms.Label();
            this.checkedListBoxLocalString = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btLocalString = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbCategories
            // 
            this.cbCategories.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCategories.FormattingEnabled = true;
            this.cbCategories.Location = new System.Drawing.Point(15, 26);
            this.cbCategories.Name = "cbCategories";
            this.cbCategories.Size = new System.Drawing.Size(142, 21);
            this.cbCategories.TabIndex = 3;
            this.cbCategories.SelectedIndexChanged += new System.EventHandler(this.cbCategories_SelectedIndexChanged);
            // 
            // lbCategories
            // 
            this.lbCategories.AutoSize = true;
            this.lbCategories.Location = new System.Drawing.Point(12, 9);
            this.lbCategories.Name = "lbCategories";
            this.lbCategories.Size = new System.Drawing.Size(29, 13);
            this.lbCategories.TabIndex = 2;
            this.lbCategories.Text = "Categories";
            // 
            // checkedListBoxLocalString
            // 
            this.checkedListBoxLocalString.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxLocalString.CheckOnClick = true;
            this.checkedListBoxLocalString.FormattingEnabled = true;
            this.checkedListBoxLocalString.Location = new System.Drawing.Point(15, 83);
            this.checkedListBoxLocalString.Name = "checkedListBoxLocalString";
            this.checkedListBoxLocalString.Size = new System.Drawing.Size(278, 154);
            this.checkedListBoxLocalString.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Local string";
            // 
            // btLocalString
            // 
            this.btLocalString.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btLocalString.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btLocalString.Location = new System.Drawing.Point(215, 25);
            this.btLocalString.Name = "btLocalString";
            this.btLocalString.Size = new System.Drawing.Size(75, 23);
            this.btLocalString.TabIndex = 6;
            this.btLocalString.Text = "Use";
            this.btLocalString.UseVisualStyleBackColor = true;
            // 
            // Windows_SourceURLs_Edit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 249);
            this.Controls.Add(this.btLocalString);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkedListBoxLocalString);
            this.Controls.Add(this.cbCategories);
            this.Controls.Add(this.lbCategories);
            this.Name = "Windows_SourceURLs_Edit";
            this.ShowIcon = false;
            this.Text = "View  / Edit URLs";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox cbCategories;
        private System.Windows.Forms.Label lbCategories;
        private System.Windows.Forms.CheckedListBox checkedListBoxLocalString;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btLocalString;
    }
}
