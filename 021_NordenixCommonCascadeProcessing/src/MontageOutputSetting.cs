/*
 * Records which channel view to output and whether to include the HR channel; GetMap in both
 * channel-map classes switches on it. DeepCopy and Equals both work field by field over these two
 * values.
 */
using System;

namespace Nordenix.Common.CascadeProcessing
{
    public class MontageOutputSetting : IEquatable<MontageOutputSetting>
    {
        public bool IncludeHR { get; set; }

        public ChannelViewType OutputView { get; set; }

        /// <summary>
        /// Example: ViewA with IncludeHR true gives "ViewA, IncludeHR: True".
        /// </summary>
        public override string ToString()
        {
            return OutputView.ToString() + ", IncludeHR: " + IncludeHR.ToString();
        }

        public MontageOutputSetting DeepCopy()
        {
            return new MontageOutputSetting() {IncludeHR = this.IncludeHR, OutputView = this.OutputView};
        }

        /// <summary>
        /// A null argument is never equal; otherwise both fields must match.
        /// </summary>
        public bool Equals(MontageOutputSetting other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.IncludeHR == other.IncludeHR && this.OutputView == other.OutputView;
        }
    }
}
