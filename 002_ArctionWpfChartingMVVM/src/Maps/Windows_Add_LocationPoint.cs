/*
 * A dialog with longitude and latitude text boxes. GetLongitude and GetLatitude parse their text
 * with the invariant culture and give 0 when parsing fails.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    partial class Windows_Add_LocationPoint : Form
    {
        public Windows_Add_LocationPoint()
        {
            InitializeComponent();
        }

        static double GetValue(string number)
        {
            double result = 0.0;
            try
            {
                // Only a sign and a decimal point are allowed, so text such as 1e3 or 1,000 fails
                // and leaves result at 0.
                double.TryParse(number, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
            }
            catch (System.ArgumentException)
            {

            }
            return result;
        }

        public double GetLongitude()
        {
            return GetValue(this.TBLongitude.Text);
        }

        public double GetLatitude()
        {
            return GetValue(this.TBLatitude.Text);
        }

    }
}
