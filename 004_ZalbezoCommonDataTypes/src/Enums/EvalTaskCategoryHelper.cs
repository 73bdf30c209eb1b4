/*
 * Classifies channels by name and maps evaluation task types to categories. ChannelTypeHelper
 * picks a channel type from substrings of the lowercased name and falls back to EEG. The two
 * extension methods give one category or a list; the list adds TBI_Analysis for attention and
 * encoding tasks, gives recall tasks only their memory category, and gives None for any unlisted
 * type.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    using System;
    using System.Collections.Generic;

    public class ChannelTypeHelper
    {
        /// <summary>
        /// Checks run in order and stop at the first hit, so a name containing both "acc" and
        /// "temp" is Acc. Substrings match inside longer words. A null name throws.
        /// </summary>
        public static ChannelType InferChannelTypeFromChannelName(string name)
        {
            var cleaned = name.ToLower();
            if (cleaned.Contains("lma")) return ChannelType.LMA;
            if (cleaned.Contains("acc")) return ChannelType.Acc;
            if (cleaned.Contains("temp")) return ChannelType.Temperature;
            // Any name containing "hr", even inside another word, is HR, and this check comes
            // before the ECG, EOG and EMG checks.
            if (cleaned.Contains("hr") || cleaned.Contains("heart")) return ChannelType.HR;
            if (cleaned.Contains("ecg")) return ChannelType.ECG;
            if (cleaned.Contains("eog")) return ChannelType.EOG;
            return cleaned.Contains("emg") ? ChannelType.EMG : ChannelType.EEG;
        }
    }

	public static class EvalTaskCategoryHelper
	{
		/// <summary>
		/// Gives only the primary category, with no TBI_Analysis; encoding and recall tasks share
		/// their memory category, so Auditory_Encoding and Auditory_Memory_IR_Silent both give
		/// Auditory_Memory.
		/// </summary>
		public static EvalTaskCategory GetEvalTaskCategory( this EvalTaskType evalTaskType )
		{
			switch ( evalTaskType )
			{
				case EvalTaskType.Auditory_Attention: return EvalTaskCategory.Auditory_Attention;
				case EvalTaskType.Visual_Attention: return EvalTaskCategory.Visual_Attention;

				case EvalTaskType.Auditory_Encoding:
				case EvalTaskType.Auditory_Memory_DR_Outloud:
				case EvalTaskType.Auditory_Memory_DR_Silent:
				case EvalTaskType.Auditory_Memory_IR_Outloud:
				case EvalTaskType.Auditory_Memory_IR_Silent: return EvalTaskCategory.Auditory_Memory;

				case EvalTaskType.Reading_Encoding:
				case EvalTaskType.Reading_Memory_DR_Outloud:
				case EvalTaskType.Reading_Memory_DR_Silent:
				case EvalTaskType.Reading_Memory_IR_Outloud:
				case EvalTaskType.Reading_Memory_IR_Silent: return EvalTaskCategory.Reading_Memory;

				case EvalTaskType.Working_Memory: return EvalTaskCategory.Working_Memory;
				case EvalTaskType.Problem_Solving: return EvalTaskCategory.Problem_Solving;

				default: return EvalTaskCategory.None;
			}
		}

		/// <summary>
		/// The first element always equals GetEvalTaskCategory's result; TBI_Analysis is added
		/// second only for the attention and encoding tasks.
		/// </summary>
		public static List<EvalTaskCategory> GetEvalTaskCategories( this EvalTaskType evalTaskType )
		{
			var ret = new List<EvalTaskCategory>();

			switch ( evalTaskType )
			{
				case EvalTaskType.Auditory_Attention:
					ret.Add( EvalTaskCategory.Auditory_Attention );
					ret.Add( EvalTaskCategory.TBI_Analysis );
					break;

				case EvalTaskType.Visual_Attention:
					ret.Add( EvalTaskCategory.Visual_Attention );
					ret.Add( EvalTaskCategory.TBI_Analysis );
					break;

				case EvalTaskType.Auditory_Encoding:
					ret.Add( EvalTaskCategory.Auditory_Memory );
					ret.Add( EvalTaskCategory.TBI_Analysis );
					break;

				case EvalTaskType.Auditory_Memory_IR_Outloud:
				case EvalTaskType.Auditory_Memory_DR_Outloud:
				case EvalTaskType.Auditory_Memory_DR_Silent:
				case EvalTaskType.Auditory_Memory_IR_Silent:
					ret.Add( EvalTaskCategory.Auditory_Memory );
					break;

				case EvalTaskType.Reading_Encoding:
					ret.Add( EvalTaskCategory.Reading_Memory );
					ret.Add( EvalTaskCategory.TBI_Analysis );
					break;

				case EvalTaskType.Reading_Memory_IR_Outloud:
				case EvalTaskType.Reading_Memory_DR_Outloud:
				case EvalTaskType.Reading_Memory_DR_Silent:
				case EvalTaskType.Reading_Memory_IR_Silent:
					ret.Add( EvalTaskCategory.Reading_Memory );
					break;

				case EvalTaskType.Working_Memory:
					ret.Add( EvalTaskCategory.Working_Memory );
					break;

				case EvalTaskType.Problem_Solving:
					ret.Add( EvalTaskCategory.Problem_Solving );
					break;

				default:
					// Unlisted types still add None, so the list is never empty.
					ret.Add( EvalTaskCategory.None );
					break;
			}

			return ret;
		}
	}
}
