using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.Beltetro.RD.TotalInputElite;
using Xunit;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// A PDA's end of the protocol, written from the client's TcpSreamSession: the BUFFERSIZE handshake, data in
	/// 512-byte chunks each acknowledged with RECEIVEOK and closed by ENDTRANSMISSION, or one
	/// SENDFAST piece.
	/// </summary>
	public class ProtocolPeer : IDisposable
	{
		private Socket S = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

		public ProtocolPeer(int Port, bool Handshake = true)
		{
			S.ReceiveTimeout = 5000;
			S.Connect(IPAddress.Loopback, Port);
			if (Handshake)
				Send("<BUFFERSIZE>512</BUFFERSIZE>");
		}

		public void Send(string Message)
		{
			byte[] Bytes = Encoding.UTF8.GetBytes(Message);
			for (int Position = 0; Position < Bytes.Length; Position += 512)
			{
				S.Send(Bytes, Position, Math.Min(512, Bytes.Length - Position), SocketFlags.None);
				Assert.StartsWith("<RECEIVEOK/>", Read());
			}
			Thread.Sleep(20);
			S.Send(Encoding.UTF8.GetBytes("<ENDTRANSMISSION>" + Bytes.Length + "</ENDTRANSMISSION>"));
			Thread.Sleep(100);
		}

		public void SendFast(string Message)
		{
			S.Send(Encoding.UTF8.GetBytes("<SENDFAST/>" + Message));
			Thread.Sleep(100);
		}

		public string Receive()
		{
			StringBuilder Message = new StringBuilder();
			for (string Piece = Read(); !Piece.StartsWith("<ENDTRANSMISSION>"); Piece = Read())
			{
				Message.Append(Piece);
				S.Send(Encoding.UTF8.GetBytes("<RECEIVEOK/>"));
			}
			return Message.ToString();
		}

		private string Read()
		{
			byte[] Buffer = new byte[65536];
			return Encoding.UTF8.GetString(Buffer, 0, S.Receive(Buffer));
		}

		public void Dispose()
		{
			S.Close();
		}
	}

	/// <summary>
	/// The server as its start joins it, on a free loopback port, with what the desktop
	/// stand-in prints gathered in Output.
	/// </summary>
	public abstract class ServerTest : TestSandbox
	{
		protected int Port;

		protected void StartServer()
		{
			Port = FreePort();
			Intelect Settings = new Intelect();
			Settings.ComputerName = "127.0.0.1";
			Settings.PortNumber = Port;
			CaptureOutput();
			new TotalInputServer(new Intelect()).Start();
		}

		/// <summary>
		/// The lines printed so far, once there are at least Count of them or 5 s have passed.
		/// </summary>
		protected string[] Lines(int Count = 0)
		{
			string[] Printed = null;
			WaitFor(() => (Printed = Output.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)).Length >= Count);
			return Printed;
		}
	}
}
