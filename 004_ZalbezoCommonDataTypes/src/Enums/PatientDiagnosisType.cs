/*
 * Single diagnosis codes grouped in numeric bands, with display text in Description for some
 * members. Unlike PatientDiagnosis it has no [Flags] attribute, so the values 1, 2 and 4 are
 * separate codes rather than combinable bits.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum PatientDiagnosisType
    {
        None = 0,
        PrimaryDisorderADHD = 1,
        PrimaryDisorderSubstanceAlcoholAbuse = 2,
        SeizureDisorderFocal = 4,

        /* Support up to 100 (including) */
        Normal = 100,

        /* Support range from 101 to 199 (including) */
        Other = 101,
        /// <summary>
        /// Members such as this one carry no Description attribute, so only the member name is
        /// available from the enum itself.
        /// </summary>
        Depression = 102,
        Anxiety = 103,
        [Description("ADHD Impulsive Type")] ADHDImpulsiveType = 104,
        [Description("ADHD Inattentive Type")] ADHDInattentiveType = 105,
        [Description("ADHD Mixed Type")] ADHDMixedType = 106,
        [Description("TBI/Concussion")] TBIAndConcussion = 107,
        PTSD = 108,
        [Description("Generalized Anxiety Disorder")] GeneralizedAnxietyDisorder = 109,
        [Description("Bipolar |")] BipolarOne = 110,
        [Description("Bipolar ||")] BipolarTwo = 111,
        Schizophrenia = 112,
        OCD = 113,
        Migraine = 114,
        Epilepsy = 115,
        [Description("Substance Abuse Other")] SubstanceAbuseOther = 116,
        [Description("Alcohol Abuse")] AlcoholAbuse = 117,
        PMDD = 118,
        ASD = 119,
        [Description("Cognitive Decline")] CognitiveDecline = 120,
        [Description("Learning Disability")] LearningDisability = 121,
        [Description("Developmental Disability")] DevelopmentalDisability = 122,
        [Description("Opioid Abuse")] OpioidAbuse = 123,
        [Description("Marijuana Abuse")] MarijuanaAbuse = 124,
        [Description("Benzodiazepine Abuse")] BenzodiazepineAbuse = 125,
        [Description("Stimulant Abuse")] StimulantAbuse = 126,
        Alzheimers = 127,
        [Description("Frontal Temporal Dementia")] FrontalTemporalDementia = 128,
        Parkinsons = 129,
        Dyslexia = 130,
        Dysgraphia = 131,
        Dyscalculia = 132,
        Schizoaffective = 133,
        [Description("Mood Disorder Other")] MoodDisorderOther = 134,
        [Description("Dissociative Identity Disorder")] DissociativeIdentityDisorder = 135,
        Psychosis = 136,
        Insomnia = 137,
        [Description("Sleep Apnea")] SleepApnea = 138,
        [Description("Borderline Personality Disorder")] BorderlinePersonalityDisorder = 139,
        [Description("Histrionic Personality Disorder")] HistrionicPersonalityDisorder = 140,
        [Description("Schizoid Personality Disorder")] SchizoidPersonalityDisorder = 141,
        /// <summary>
        /// The 101 to 199 band uses 101 through 142, which is 42 codes, leaving 143 to 199
        /// unassigned.
        /// </summary>
        [Description("OCD Personality Disorder")] OCDPersonalityDisorder = 142,

        /* Support range from 200 to 299 (including) */

        /* Support range from 300 to 399 (including) */

        /* Support range from 400 to up (including - forever :-p ) */
    }
}
