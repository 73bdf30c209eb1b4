/*
 * Event payload carrying a text message for a logger handler.
 */
using System;

namespace Zalbezo.CascadeProcessing
{
    public class LogMessageEventArgs : EventArgs
    {
        public String Message { get; set; }
    }
}
