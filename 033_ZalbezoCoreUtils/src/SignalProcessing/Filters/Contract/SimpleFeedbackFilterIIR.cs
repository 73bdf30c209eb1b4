/*
 * Runs each block through a fixed chain, all designed at fs: a 1 Hz high-pass, a 48 Hz low-pass,
 * then a 50 Hz notch and a 60 Hz notch. Each section keeps its state between calls, so one
 * instance filters one continuous signal.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.Contract
{
	public class SimpleFeedbackFilterIIR
    {
        private readonly FilterIIR2ndOrder _lpFilter;
        private readonly FilterIIR2ndOrder _hpFilter;
        private readonly FilterIIR2ndOrder _notch50;
        private readonly FilterIIR2ndOrder _notch60;

        public SimpleFeedbackFilterIIR(double fs)
        {
			_hpFilter = FilterIIR2ndOrder.HPFFactory(fs, 1);
			_lpFilter = FilterIIR2ndOrder.LPFFactory(fs, 48);
			_notch50 = FilterIIR2ndOrder.NotchFactory(fs, 50);
			_notch60 = FilterIIR2ndOrder.NotchFactory(fs, 60);
		}

        public double[] Filter(double[] data)
        {
            var d1 = _hpFilter.Filter(data);
			var d2 = _lpFilter.Filter(d1);
			var d3 = _notch50.Filter(d2);
			return _notch60.Filter(d3);
        }
    }

}
