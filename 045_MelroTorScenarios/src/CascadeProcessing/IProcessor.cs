/*
 * Declares a block data receiver that extends IIndicatorDataReceiver and exposes four read-only
 * option sets: filtering, montage, SubLoreta and power map. The attribute marks it obsolete in
 * favour of the live recording controllers.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.Inverse;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Scenarios.DataProcessing;
using System;
using MelroTor.Scenarios.CascadeProcessing.Models;

namespace MelroTor.Scenarios.CascadeProcessing
{
    [Obsolete("Block data receiver. Use the live recording controllers in Nordenix.CoreUtils.LiveRecording.")]
    public interface IProcessor : IIndicatorDataReceiver
    {
        BasicFilteringOptions FilteringOptions { get; }
        MontageOptions MontageOptions { get; }
        SubLoretaOptions SubLoretaOptions { get; }
        PowerMapOptions PowerMapOptions { get; }
    }
}
