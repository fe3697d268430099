using System;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// This is the event object that gets passed around after the TCP SOcket receives a message.
	/// </summary>
	public class ReceivedEventArgs : EventArgs
	{
		private EventType EventT;
		private string ReceivedString;

		/// <summary>
		/// Both values are stored as given, null included, and never change afterwards because the
		/// properties have no setters.
		/// </summary>
		public ReceivedEventArgs(EventType EventT,string ReceivedString)
		{
			this.EventT = EventT;
			this.ReceivedString = ReceivedString;
		}

		public EventType EventTp
		{
			get{ return EventT;}
		}
		public string StringReceived{
			get{return ReceivedString;}
		}
	}
}
