/*
 * Lists the event kinds that ReceivedEventArgs carries alongside a received string.
 */
namespace Com.Beltetro.RD.TotalInput
{
	public enum EventType  { Received, SessionShutDown, Connected, Disconnected, Sent }
}
