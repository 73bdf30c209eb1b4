using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Input
{
	/// <summary>
	/// Interaction logic for NumericUpDownControl.xaml
	/// </summary>
	public partial class NumericUpDownControl : UserControl
	{
		public NumericUpDownControl()
		{
			this.InitializeComponent();
		}
	}
}
