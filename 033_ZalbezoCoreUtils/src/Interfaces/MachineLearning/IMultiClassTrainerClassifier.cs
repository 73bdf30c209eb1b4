/*
 * Train takes a cancellation source, options and data and reports through ProgressEventHandler;
 * Classify takes no input.
 */
using System;
using System.Threading;

using Zalbezo.Common.DataTypes.Events;

namespace Zalbezo.CoreUtils.Interfaces.MachineLearning
{
    /// <summary>
    /// Values start at 1, so the default value 0 is not a named member.
    /// </summary>
    public enum MatlabSensitivityScheme
    {
        V1 = 1,
        FSCNA = 2
    }

    public interface IMultiClassTrainerClassifier
    {
        ModelGenerationResult Train(CancellationTokenSource cts, MultiClassTrainingOptions options, MultiClassClassificationData data);
        event EventHandler<ZalbezoProgressEventArgs> ProgressEventHandler;
        MultiClassClassificationOutput Classify();
    }
}
