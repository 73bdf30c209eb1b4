/*
 * Keeps only the configured columns of the first input matrix, using the GetColumns helper.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class ColumnSelectorEngine : ProcessingBlockBase
    {
        public ColumnSelectorEngine(ColumnSelectorBlockSettings settings)
            : base(settings)
        {

        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            // The index list is rebuilt on every call, so edits to SelectedColumns take effect at
            // the next chunk.
            var indices = new List<int>();
            foreach (var item in ((ColumnSelectorBlockSettings)Settings).SelectedColumns)
            {
                indices.Add(item);
            }
            return inputdata[0].GetColumns(indices);
        }
    }
}
