/*
 * Code-behind whose constructor builds the control from its XAML markup through
 * InitializeComponent.
 */
namespace Nordenix.Arction.Control.QCheck;

public partial class QCheckControl
{
    public QCheckControl()
    {
        InitializeComponent();
    }
}
