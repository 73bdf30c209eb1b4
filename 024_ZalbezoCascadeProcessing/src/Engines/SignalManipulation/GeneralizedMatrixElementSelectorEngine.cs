/*
 * Block that picks single elements from its first input by row and column index and stacks them
 * into a column matrix, in the order of the configured OutputSelections.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.DiagramWrappers;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;

namespace Zalbezo.CascadeProcessing.Engines.SignalManipulation
{
    public class GeneralizedMatrixElementSelectorEngine : ProcessingBlockBase
    {

        /// <summary>
        /// Holds the same list object as settings.OutputSelections, so any changes made to that
        /// list also apply here.
        /// </summary>
        private readonly List<GeneralizedMatrixElementSelectorOutputSelection> _elements;

        public GeneralizedMatrixElementSelectorEngine(GeneralizedMatrixElementSelectorBlockSettings settings) : base(settings)
        {
            _elements = settings.OutputSelections;
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            var cur = inputData[0];
            var n = _elements.Count;
            // One row per selection. For example, selections (0,2) and (1,0) on a 2x3 input give a
            // 2x1 matrix holding input[0,2] and input[1,0], while an index outside the input
            // throws.
            var newarr = new double[n, 1];
            for (var i = 0; i < n; i++)
            {
                var sel = _elements[i];
                newarr[i, 0] = cur[sel.RowIndex, sel.ColumnIndex];
            }

            return newarr;
        }
    }
}
