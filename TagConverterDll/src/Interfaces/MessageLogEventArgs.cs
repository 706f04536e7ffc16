/*
 * Event data that carries one IMessage for a log event, fixed once constructed.
 */
using System;
using TagConverterDll.Interfaces;

namespace TagConverterDll.Interfaces
{
    public class MessageLogEventArgs : EventArgs
    {
        public MessageLogEventArgs(IMessage message)
        { this.Message = message; }

        public IMessage Message { get; private set; }
    }
}
