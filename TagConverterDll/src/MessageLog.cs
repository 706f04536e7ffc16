/*
 * Keeps an in-memory list of timestamped messages and tells subscribers about each new one through
 * an event; the list itself is private, so outside code sees messages only as they arrive.
 */
using System;
using System.Collections.Generic;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    public class MessageLog : IMessageLog
    {
        public MessageLog()
        {
            Messages = new List<IMessage>();
        }

        private List<IMessage> Messages
        {
            get;
            set;
        }

        public void Log(MessageStateEnum state, string text)
        {
            // Stamped with local time; the message is stored before the event fires, so handlers
            // run after it is already in the list.
            Message message = new Message(state, text, DateTime.Now);
            Messages.Add(message);
            if(OnMessageLogged!=null)
            {
                OnMessageLogged(this, new MessageLogEventArgs(message));
            }
        }
        /// <summary>
        /// Empties the list without raising any event.
        /// </summary>
        public void Clear()
        {
            Messages.Clear();
        }
        public event MessageLogged OnMessageLogged;

        /// <summary>
        /// Immutable once built, since all setters are private.
        /// </summary>
        private class Message : IMessage
        {
            public Message(MessageStateEnum state, string text, DateTime dateTime)
            {
                State = state;
                Text = text;
                DateTime = dateTime;
            }
            public MessageStateEnum State
            {
                get;
                private set;
            }
            public string Text
            {
                get;
                private set;
            }
            public DateTime DateTime
            {
                get;
                private set;
            }
        }
    }
}
