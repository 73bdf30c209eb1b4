/*
 * Contract for a function that maps a list of input matrices to one output matrix and reports its
 * data rate.
 */
using System.Collections.Generic;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IAlienCascadeFunction
    {
        double[,] DoProcessing(List<double[,]> inputData);
        double GetDataRate();
    }
}
