/*
 * A dialog that shows a read-only source URL and returns the trimmed pattern typed by the user.
 * Enter in the pattern box closes it with OK, and the Escape character, code 27, closes it with
 * Cancel.
 */
using System;
using System.Windows.Forms;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_URL_Edit : Form
    {
        public Windows_URL_Edit(string strURLSource)
        {
            InitializeComponent();
            tbURLSource.Text = strURLSource;
        }

        public string GetURLPattern()
        {
            return tbURLPattern.Text.Trim();
        }

        private void tbURLPattern_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else if (e.KeyChar == (char)27)
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }
    }
}
