/*
 * Wraps ProcessingBlockBase without adding behaviour: the constructor only hands its settings to
 * the base class, which does all the work.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Engines
{
    #region using
    using Zalbezo.CascadeProcessing;
    #endregion using

    public class NFEEGEngine : ProcessingBlockBase
    #region class NFEEGEngine
    {

        #region ctor
        public NFEEGEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }
        #endregion ctor

    }
    #endregion class NFEEGEngine
}
