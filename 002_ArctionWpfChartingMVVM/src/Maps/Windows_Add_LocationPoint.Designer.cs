using System.Drawing;
using System.Windows.Forms;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_Add_LocationPoint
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
            this.lb1 = new System.Windows.Forms.Label();
            this.TBLongitude = new System.Windows.Forms.TextBox();
            this.lb2 = new System.Windows.Forms.Label();
            this.TBLatitude = new System.Windows.Forms.TextBox();
            this.BTAdd = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb1
            // 
            this.lb1.AutoSize = true;
            this.lb1.Location = new System.Drawing.Point(9, 9);
            this.lb1.Name = "lb1";
            this.lb1.Size = new System.Drawing.Size(123, 13);
            this.lb1.TabIndex = 0;
            this.lb1.Text = "Longitude:";
            // 
            // TBLongitude
            // 
            this.TBLongitude.Location = new System.Drawing.Point(12, 25);
            this.TBLongitude.MaxLength = 20;
            this.TBLongitude.Name = "TBLongitude";
            this.TBLongitude.Size = new System.Drawing.Size(100, 20);
            this.TBLongitude.TabIndex = 1;
            // 
            // lb2
            // 
            this.lb2.AutoSize = true;
            this.lb2.Location = new System.Drawing.Point(9, 58);
            this.lb2.Name = "lb2";
            this.lb2.Size = new System.Drawing.Size(114, 13);
            this.lb2.TabIndex = 2;
            this.lb2.Text = "Latitude:";
            // 
            // TBLatitude
            // 
            this.TBLatitude.Location = new System.Drawing.Point(12, 74);
            this.TBLatitude.MaxLength = 20;
            this.TBLatitude.Name = "TBLatitude";
            this.TBLatitude.Size = new System.Drawing.Size(100, 20);
            this.TBLatitude.TabIndex = 3;
            // 
            // BTAdd
            // 
            this.BTAdd.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BTAdd.Location = new System.Drawing.Point(251, 9);
            this.BTAdd.Name = "BTAdd";
            this.BTAdd.Size = new System.Drawing.Size(75, 23);
            this.BTAdd.TabIndex = 4;
            this.BTAdd.Text = "&Add";
            this.BTAdd.UseVisualStyleBackColor = true;
            // 
            // Windows_Add_LocationPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(338, 110);
            this.Controls.Add(this.BTAdd);
            this.Controls.Add(this.TBLatitude);
            this.Controls.Add(this.lb2);
            this.Controls.Add(this.TBLongitude);
            this.Controls.Add(this.lb1);
            this.Name = "Windows_Add_LocationPoint";
            this.ShowIcon = false;
            this.Text = "http request : /search / suggest";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label lb1;
        private System.Windows.Forms.TextBox TBLongitude;
        private System.Windows.Forms.Label lb2;
        private System.Windows.Forms.TextBox TBLatitude;
        private System.Windows.Forms.Button BTAdd;
    }
}
