/*
 * Carries one session event to listeners: either a complete received message or a peer shutdown,
 * together with its text.
 */
namespace Com.Beltetro.RD.TotalInput 
{
    using System;

    public enum EventType
    {
        Received,
        SessionShutDown
    }
    
    public class ReceivedEventArgs : EventArgs
    {
        private EventType  EventT;
        private String ReceivedString;
        /// <summary>
        /// Stores both values as given, so null text reaches listeners unchanged.
        /// </summary>
        public ReceivedEventArgs(EventType EventT, String ReceivedString)
        {
            this.EventT = EventT;
            this.ReceivedString = ReceivedString;
        }

        public EventType EventTp
        {
            get
            {
                return EventT;
            }
        }

        public String StringReceived
        {
            get
            {
                return ReceivedString;
            }
        }
    }
}
