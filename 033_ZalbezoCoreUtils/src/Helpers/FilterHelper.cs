/*
 * Adds an upper frequency limit on top of the filter settings' own validation.
 */
using System;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class FilterHelper
    {
        /// <summary>
        /// Runs the settings' own Validate first, then fails if FMax is above maxFMaxValue,
        /// appending to that message; a value equal to the limit passes. The message text assumes
        /// the caller passes half the sampling rate.
        /// </summary>
        public static bool Validate(this FilterPackIIRSettings filterSettings, double maxFMaxValue, out String message)
        {
            var fRet = filterSettings.Validate(out message);
            if (filterSettings.FMax > maxFMaxValue)
            {
                message += "Maximum Frequency must be smaller than half of the sampling rate.";
                return false;
            }

            return fRet;
        }
    }
}
