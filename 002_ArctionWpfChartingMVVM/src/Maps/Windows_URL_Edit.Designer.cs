using System.Drawing;
using System.Windows.Forms;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_URL_Edit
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
            this.lbURLSource = new System.Windows.Forms.Label();
            this.tbURLSource = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbURLPattern = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbURLSource
            // 
            this.lbURLSource.AutoSize = true;
            this.lbURLSource.Location = new System.Drawing.Point(12, 9);
            this.lbURLSource.Name = "lbURLSource";
            this.lbURLSource.Size = new System.Drawing.Size(52, 13);
            this.lbURLSource.TabIndex = 3;
            this.lbURLSource.Text = "URL source";
            // 
            // tbURLSource
            // 
            this.tbURLSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbURLSource.Location = new System.Drawing.Point(15, 25);
            this.tbURLSource.Name = "tbURLSource";
            this.tbURLSource.ReadOnly = true;
            this.tbURLSource.Size = new System.Drawing.Size(334, 20);
            this.tbURLSource.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "URL pattern";
            // 
            // tbURLPattern
            // 
            this.tbURLPattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbURLPattern.Location = new System.Drawing.Point(15, 64);
            this.tbURLPattern.Name = "tbURLPattern";
            this.tbURLPattern.Size = new System.Drawing.Size(334, 20);
            this.tbURLPattern.TabIndex = 1;
            this.tbURLPattern.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbURLPattern_KeyPress);
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(362, 64);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            // 
            // Windows_URL_Edit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 107);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tbURLPattern);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbURLSource);
            this.Controls.Add(this.lbURLSource);
            this.Name = "Windows_URL_Edit";
            this.ShowIcon = false;
            this.Text = "View / Edit URL";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lbURLSource;
        private System.Windows.Forms.TextBox tbURLSource;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbURLPattern;
        private System.Windows.Forms.Button btOK;
    }
}
