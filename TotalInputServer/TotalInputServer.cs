using System;
using System.Threading;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// The server's start. It listens where Intelect's settings say, hands every message to
	/// Intelect, and listens again when a PDA's session ends, so the next PDA can connect.
	/// </summary>
	public class TotalInputServer
	{
		private Intelect ServerIntelect;
		private SocketServer Server;

		public TotalInputServer(Intelect ServerIntelect)
		{
			this.ServerIntelect = ServerIntelect;
			Server = new SocketServer(ServerIntelect.ComputerName, ServerIntelect.PortNumber, ServerIntelect.GetPtotocolType(ServerIntelect.Protocol));
			Server.OnServerSReceivedEvent += new SocketServer.ServerSReceivedEvent(OnServerSReceived);
		}

		public void Start()
		{
			Server.StartServer();
		}

		private void OnServerSReceived(object sender, ReceivedEventArgs e)
		{
			// StopServer closes the listener when a session ends and raises Disconnected.
			if (e.EventTp == EventType.Disconnected)
				Server.StartServer();
			else
				ServerIntelect.OnReceive(e, ref Server);
		}

		[STAThread]
		public static void Main()
		{
			Intelect ServerIntelect = new Intelect();
			new TotalInputServer(ServerIntelect).Start();
			Console.WriteLine("Total Input server on {0}:{1}", ServerIntelect.ComputerName, ServerIntelect.PortNumber);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
