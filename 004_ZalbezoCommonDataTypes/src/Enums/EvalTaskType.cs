/*
 * Evaluation task kinds with display text in Description. Numbers do not follow declaration order,
 * so sorting by value differs from the listed order; QeegVariable seeds weights only for
 * Auditory_Encoding, Reading_Encoding and Problem_Solving.
 */
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    public enum EvalTaskType
    {
        [Description("All Tasks Averaged")] All_Tasks_Averaged = 1,
        [Description("Resting Eyes Closed")] Resting_Eyes_Closed = 2,
        [Description("Auditory Attention")] Auditory_Attention = 3,
        [Description("Visual Attention")] Visual_Attention = 4,
        [Description("Auditory Encoding")] Auditory_Encoding = 5,
        [Description("Auditory Memory Immediate Recall Silent")] Auditory_Memory_IR_Silent = 6,
        [Description("Auditory Memory Delayed Recall Silent")] Auditory_Memory_DR_Silent = 7,
        /// <summary>
        /// The out-loud recall tasks take 33 to 36 and Working_Memory takes 32, while neighbouring
        /// silent tasks keep 6 to 10.
        /// </summary>
        [Description("Auditory Memory Immediate Recall Outloud")] Auditory_Memory_IR_Outloud = 33,
        [Description("Auditory Memory Delayed Recall Outloud")] Auditory_Memory_DR_Outloud = 34,
        [Description("Reading Encoding")] Reading_Encoding = 8,
        [Description("Reading Memory Immediate Recall Silent")] Reading_Memory_IR_Silent = 9,
        [Description("Reading Memory Delayed Recall Silent")] Reading_Memory_DR_Silent = 10,
        [Description("Reading Memory Immediate Recall Outloud")] Reading_Memory_IR_Outloud = 35,
        [Description("Reading Memory Delayed Recall Outloud")] Reading_Memory_DR_Outloud = 36,
        [Description("Working Memory")] Working_Memory = 32,
        [Description("Problem Solving")] Problem_Solving = 11,

        // New tasks
        [Description("Instruction")] Instruction = 100,
        /// <summary>
        /// Values from 100 up are spaced apart, e.g. Print is 200 and Finish 400.
        /// </summary>
        [Description("Slide")] Slide = 101,
        [Description("Print")] Print = 200,
        [Description("Idle")] Idle = 300,
        [Description("Finish")] Finish = 400,
    }
}
