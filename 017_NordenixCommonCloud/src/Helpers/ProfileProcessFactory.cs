/*
 * Turns either one assistant type or a set of EvaluateProfile flags into concrete profile-process
 * objects, in a standard or a comparison variant. The single-type methods switch on the DTO's
 * NFProfileAssistantType and copy its Summary onto the new object. The flag-based methods add one
 * process per true flag in a fixed order: Degenerative, Developmental, ADHD, Mood, PTSD,
 * Personality, Substance, TBI. GetSelectedAssistantTypes uses the same order, so for the same
 * flags its i-th type matches the i-th process those methods create.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Dtos;

namespace Nordenix.Common.Cloud.Helpers
{
    /// <summary>
    /// Factory class to create instances of ProfileProcessBase based on type.
    /// </summary>
    public static class ProfileProcessFactory
    {
        /// <summary>
        /// A null dto throws NullReferenceException when the switch reads its type. Any enum value
        /// outside the eight listed ones throws NotSupportedException, so a new assistant type must
        /// be added here before it can be created.
        /// </summary>
        public static ProfileProcessBase Create(ProfileProcessRequestDto dto)
        {
            ProfileProcessBase instance = dto.NFProfileAssistantType switch
            {
                NFProfileAssistantType.Degenerative => new DegenerativeProfileProcess(),
                NFProfileAssistantType.Developmental => new DevelopmentalProfileProcess(),
                NFProfileAssistantType.ADHD => new ADHDProfileProcess(),
                NFProfileAssistantType.Mood => new MoodProfileProcess(),
                NFProfileAssistantType.PTSD => new PTSDProfileProcess(),
                NFProfileAssistantType.Personality => new PersonalityProfileProcess(),
                NFProfileAssistantType.Substance => new SubstanceProfileProcess(),
                NFProfileAssistantType.TBI => new TBIProfileProcess(),
                _ => throw new NotSupportedException($"Unsupported assistant type: {dto.NFProfileAssistantType}")
            };
            // Summary is assigned after construction because every switch arm uses a parameterless
            // constructor. Only the DTO-based methods set Summary; the flag-based overloads leave
            // it at its default.
            instance.Summary = dto.Summary;

            return instance;

        }

        /// <summary>
        /// Same mapping as Create, but it builds the Comparison* subclasses. For example, PTSD
        /// yields ComparisonPTSDProfileProcess, which keeps PTSD scoring but reads comparison file
        /// paths.
        /// </summary>
        public static ProfileProcessBase ComparisonCreate(ProfileProcessRequestDto dto)
        {
            ProfileProcessBase instance = dto.NFProfileAssistantType switch
            {
                NFProfileAssistantType.Degenerative => new ComparisonDegenerativeProfileProcess(),
                NFProfileAssistantType.Developmental => new ComparisonDevelopmentalProfileProcess(),
                NFProfileAssistantType.ADHD => new ComparisonADHDProfileProcess(),
                NFProfileAssistantType.Mood => new ComparisonMoodProfileProcess(),
                NFProfileAssistantType.PTSD => new ComparisonPTSDProfileProcess(),
                NFProfileAssistantType.Personality => new ComparisonPersonalityProfileProcess(),
                NFProfileAssistantType.Substance => new ComparisonSubstanceProfileProcess(),
                NFProfileAssistantType.TBI => new ComparisonTBIProfileProcess(),
                _ => throw new NotSupportedException($"Unsupported assistant type: {dto.NFProfileAssistantType}")
            };
            instance.Summary = dto.Summary;

            return instance;

        }

		/// <summary>
		/// Each true flag adds its own process, so Mood and PTSD both true give two entries. Mood
		/// and TBI true gives [MoodProfileProcess, TBIProfileProcess]. No true flags gives an empty
		/// list, and a null evaluateProfile throws NullReferenceException.
		/// </summary>
		public static List<ProfileProcessBase> Create(EvaluateProfile evaluateProfile)
		{
            var profiles = new List<ProfileProcessBase>();

            if (evaluateProfile.Degenerative)
                profiles.Add(new DegenerativeProfileProcess());

            if (evaluateProfile.Developmental)
                profiles.Add(new DevelopmentalProfileProcess());

            if (evaluateProfile.ADHD)
                profiles.Add(new ADHDProfileProcess());

            if (evaluateProfile.Mood)
                profiles.Add(new MoodProfileProcess());

            if (evaluateProfile.PTSD)
                profiles.Add(new PTSDProfileProcess());

            if (evaluateProfile.Personality)
                profiles.Add(new PersonalityProfileProcess());

            if (evaluateProfile.Substance)
                profiles.Add(new SubstanceProfileProcess());

            if (evaluateProfile.TBI)
                profiles.Add(new TBIProfileProcess());

            return profiles;
        }

        /// <summary>
        /// Determines which NFProfileAssistantType values are selected based on the EvaluateProfile flags.
        /// </summary>
        public static List<NFProfileAssistantType> GetSelectedAssistantTypes(EvaluateProfile evaluateProfile)
        {
            // The checks run in the same order as Create(EvaluateProfile). Keep both in step when
            // a flag is added or reordered, or the index pairing between the two lists breaks.
            var types = new List<NFProfileAssistantType>();

            if (evaluateProfile.Degenerative)
                types.Add(NFProfileAssistantType.Degenerative);

            if (evaluateProfile.Developmental)
                types.Add(NFProfileAssistantType.Developmental);

            if (evaluateProfile.ADHD)
                types.Add(NFProfileAssistantType.ADHD);

            if (evaluateProfile.Mood)
                types.Add(NFProfileAssistantType.Mood);

            if (evaluateProfile.PTSD)
                types.Add(NFProfileAssistantType.PTSD);

            if (evaluateProfile.Personality)
                types.Add(NFProfileAssistantType.Personality);

            if (evaluateProfile.Substance)
                types.Add(NFProfileAssistantType.Substance);

            if (evaluateProfile.TBI)
                types.Add(NFProfileAssistantType.TBI);

            return types;
        }

        /// <summary>
        /// Comparison counterpart of Create(EvaluateProfile), with the same flag order. It likewise
        /// returns an empty list when no flag is set and leaves Summary unset.
        /// </summary>
        public static List<ProfileProcessBase> ComparisonCreate(EvaluateProfile evaluateProfile)
        {
            var profiles = new List<ProfileProcessBase>();

            if (evaluateProfile.Degenerative)
                profiles.Add(new ComparisonDegenerativeProfileProcess());

            if (evaluateProfile.Developmental)
                profiles.Add(new ComparisonDevelopmentalProfileProcess());

            if (evaluateProfile.ADHD)
                profiles.Add(new ComparisonADHDProfileProcess());

            if (evaluateProfile.Mood)
                profiles.Add(new ComparisonMoodProfileProcess());

            if (evaluateProfile.PTSD)
                profiles.Add(new ComparisonPTSDProfileProcess());

            if (evaluateProfile.Personality)
                profiles.Add(new ComparisonPersonalityProfileProcess());

            if (evaluateProfile.Substance)
                profiles.Add(new ComparisonSubstanceProfileProcess());

            if (evaluateProfile.TBI)
                profiles.Add(new ComparisonTBIProfileProcess());

            return profiles;
        }
    }
}
