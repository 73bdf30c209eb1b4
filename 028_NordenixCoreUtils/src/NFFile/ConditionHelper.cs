using Nordenix.CoreUtils.ZScoreProcessing;

namespace Nordenix.CoreUtils.NFFile
{
    /// <summary>
    /// Any condition other than EyesClosed, including new values, maps to EyesOpen.
    /// </summary>
    public static class ConditionHelper
    {
        /// <summary>
        /// Converts the Condition var to z score condition.
        /// </summary>
        /// <param name="condition">The condition.</param>
        /// <returns>ZScoreCondition.</returns>
        public static ZScoreCondition ConvertToZScoreCondition(this EvaluatedCondition condition)
        {
            return condition == EvaluatedCondition.EyesClosed
                ? ZScoreCondition.EyesClosed
                : ZScoreCondition.EyesOpen;
        }
    }
}
