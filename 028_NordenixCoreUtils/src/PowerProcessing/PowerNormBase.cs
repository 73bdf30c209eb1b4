/*
 * Base for age-based norm checks: stores the patient's age at recording and rejects zero or
 * negative ages when a subclass is built.
 */
using System;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class PowerNormBase
    {
        #region Fields

        protected readonly int PatientAgeAtRecording;

        #endregion

        #region Constructor

        /// <summary>
        /// Protected, so it is reached only through a subclass constructor, which runs this age
        /// check before its own body.
        /// </summary>
        protected PowerNormBase(int patientAgeAtRecording)
        {
            if (patientAgeAtRecording <= 0)
                throw new ArgumentException("Patient age must be larger than zero.", nameof(patientAgeAtRecording));

            PatientAgeAtRecording = patientAgeAtRecording;
        }

        #endregion
        
    }
}
