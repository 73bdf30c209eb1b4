/*
 * Passes each message the base device gives to AddMessage on to AddMessageEvent; it is dropped
 * when nothing subscribes.
 */
using Zalbezo.Common.Devices.Ralvidor.LSLBased;
using System;

namespace RalvidorInterface.Models
{
    public class RalvidorInterfaceRalvidorDeviceLSL : RalvidorDeviceLSL
    {
        public EventHandler<string> AddMessageEvent;
        public override void AddMessage(string message)
        {
            AddMessageEvent?.Invoke(this, message);
        }
    }
}
