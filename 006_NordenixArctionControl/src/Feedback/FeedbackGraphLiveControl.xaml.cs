/*
 * Code-behind for the live feedback control, plus a view-model that extends the base. The
 * view-model keeps the control passed to its loaded command and forwards protocol ranges to the
 * chart view-model.
 */
using System.Windows.Controls;
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback;
using Zalbezo.Common.ViewModels.Base;

namespace Nordenix.Arction.Control.Feedback
{
    /// <summary>
    /// Interaction logic for FeedbackGraphLiveControl.xaml
    /// </summary>
    public partial class FeedbackGraphLiveControl : UserControl
    {
        public FeedbackGraphLiveControl()
        {
            InitializeComponent();
        }
    }

    public class FeedbackGraphLiveViewModel : FeedbackGraphBaseViewModel
    {
        private FeedbackGraphLiveControl _control;

        public FeedbackGraphLiveViewModel(FeedbackControlModel model) : base(model)
        {
            // The command is typed on FeedbackGraphLiveControl, so the loaded command's parameter
            // must be that control.
            OnLoadedCommandDef = new RelayCommand<FeedbackGraphLiveControl>(_onLoadedCommandHandler);
        }

        private void _onLoadedCommandHandler(FeedbackGraphLiveControl control)
        {
            // Only the first control is kept; later loaded calls do not replace it.
            if (_control == null)
            {
                _control = control;
            }
        }

        public override void Dispose()
        {
            // The base class detaches the chart message relay first, and the control reference is
            // dropped afterwards.
            base.Dispose();
            _control = null;
        }

        public void SetProtocolRanges(ProtocolRanges protocolRanges)
        {
            FeedbackChartViewModel.SetProtocolRanges(protocolRanges);
        }
    }
}
