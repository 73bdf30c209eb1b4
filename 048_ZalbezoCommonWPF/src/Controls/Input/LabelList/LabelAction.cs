/*
 * Holds a description with two callbacks: one that receives a single label's value, and one that
 * acts on all labels at once.
 */
using System;

namespace Zalbezo.Common.WPF.Controls.Input.LabelList
{
    public class LabelAction
    {
        public string ActionDescription
        {
            get;
            set;
        }

        public Action<double> OnActionInvoked
        {
            get;
            set;
        }
        public Action OnActionInvokedForAll
        {
            get;
            set;
        }
    }
}
