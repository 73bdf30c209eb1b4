using Arction.Wpf.Charting;
using Nordenix.Arction.Control.Models;
using Xunit;

namespace Program.Tests.Charts
{
    public class FeedbackModelTests
    {
        [Fact]
        public void FeedbackChartShowsTheStartupScreenRoundedUpToWholeSeconds()
        {
            // As the offline feedback view builds it: from 0 over a 15.2 s startup screen, at 10 Hz feedback.
            var model = new FeedbackControlModel(new EEGScrollTypeOptions(), XAxisScrollMode.None, false, 1, null,
                startTime: 0, 15.2, 10);

            Assert.Equal(16, model.XLen);
            Assert.Equal(10, model.SamplingFrequency);
        }
    }
}
