/*
 * Event argument types: one carries the index of a finished modality, the other the per-modality
 * results of a completed task.
 */
using System;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing.ERP;

namespace Nordenix.CoreUtils.ERPProcessing
{
    public class ERPModalityFinishedArgs : EventArgs
    {
        public int Index { get; set; }

    }

    public class ERPTaskCompletedArgs : EventArgs
    {
        public List<ERPModalityInfo> ModalityResults { get; set; }
    }
}
