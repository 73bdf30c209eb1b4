/*
 * Holds integer task codes numbered 1 through 31 with no gaps, grouped as evaluation, word-list,
 * further cognitive, face and AVP tasks. The fields are static but neither const nor readonly, so
 * any code can reassign them at run time, and they cannot be used as switch case labels.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public class MlTasks
    {
        /// <summary>
        /// Corresponds to start of PCM AIR but with no category associated.
        /// </summary>
		public static int TASK_AVERAGE_ALL = 1;


		/// <summary>
		/// Because numbering is gapless and unique, each value names exactly one task; a reused
		/// number would make two tasks indistinguishable.
		/// </summary>
		public static int TASK_RESTING_EYES_CLOSED = 2;
		public static int TASK_AUDITORY_ATTENTION = 3;
		public static int TASK_VISUAL_ATTENTION = 4;
		public static int TASK_PARAGRAPH_LISTENING_AVG = 5;
		public static int TASK_PARAGRAPH_RECALL_AVG = 6;
		public static int TASK_LISTENING_DELAYED_RECALL = 7;
		public static int TASK_SILENT_READING = 8;
		public static int TASK_READING_RECALL = 9;
		public static int TASK_READING_DELAYED_RECALL = 10;
		public static int TASK_MATRIX_REASONING = 11;

		/// <summary>
		/// Codes 12 to 16 are the word-list tasks.
		/// </summary>
		public static int TASK_WORDLIST_AVLT_HEARING = 12;
		public static int TASK_WORDLIST_AVLT_PROCESSING = 13;
		public static int TASK_WORDLIST_SILENT_RECALL = 14;
		public static int TASK_WORDLIST_DELAYED_RECALL = 15;
		public static int TASK_WORDLIST_LISTENING_ERR = 16;

		/// <summary>
		/// Codes 17 to 24 are further cognitive tasks.
		/// </summary>
		public static int TASK_SILENT_SPELLING = 17;
		public static int TASK_NUMBERLIST_LISTENING = 18;
		public static int TASK_SILENT_MULTIPLY_TABLES = 19;
		public static int TASK_SILENT_SPATIAL_ADDITION = 20;
		public static int TASK_READING_NONSENSE_WORD_S = 21;
		public static int TASK_OBJECT_LOCATION_MEM = 22;
		public static int TASK_MEMORY_FOR_INTENTIONS = 23;
		public static int TASK_STUDYING_FACES = 24;

		/// <summary>
		/// Codes 25 and 26 are the face recall tasks.
		/// </summary>
		public static int TASK_FACES_SILENT_RECALL = 25;
		public static int TASK_FACES_DELAYED_RECALL = 26;

		// AVP Tasks
		public static int TASK_LOVE_N_15 = 27;
		/// <summary>
		/// Codes 27 to 31 are the AVP tasks.
		/// </summary>
		public static int TASK_HAPPINESS_N_11 = 28;
		public static int TASK_SADNESS_N_11 = 29;
		public static int TASK_ANXIETY = 30;
		public static int TASK_AUTOBIOGRAPHICAL_MEM = 31;
	}
}
