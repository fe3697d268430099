extern alias client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ClientX250Intelect = client::Com.Beltetro.RD.TotalInput.ClientX250Intelect;
using EventType = client::Com.Beltetro.RD.TotalInput.EventType;
using ReceivedEventArgs = client::Com.Beltetro.RD.TotalInput.ReceivedEventArgs;
using TcpSreamSession = client::Com.Beltetro.RD.TotalInput.TcpSreamSession;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// The client's end of the protocol, its TcpSreamSession, against a peer on loopback that speaks
	/// the server's end byte by byte.
	/// </summary>
	public class ClientSessionTests : TestSandbox
	{
		private Socket Peer;
		private List<ReceivedEventArgs> Events = new List<ReceivedEventArgs>();

		/// <summary>
		/// A session with the chunk size of the client's settings, its announcement acknowledged.
		/// </summary>
		private void Connect(int BufferSize)
		{
			ClientX250Intelect Settings = new ClientX250Intelect();
			Settings.BufferSize = BufferSize;
			Settings.WriteIni();
			TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			Socket Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			Client.Connect(Listener.LocalEndpoint);
			Peer = Listener.AcceptSocket();
			Listener.Stop();
			TcpSreamSession Session = new TcpSreamSession(Client);
			Session.OnStreamSReceivedEvent += delegate (object sender, ReceivedEventArgs e) { lock (Events) Events.Add(e); };
			Session.Start();
			Assert.Equal("<BUFFERSIZE>" + BufferSize + "</BUFFERSIZE>", Read());
			Send("<RECEIVEOK/>");
			Assert.StartsWith("<ENDTRANSMISSION>", Read());
		}

		private void Send(string Text)
		{
			Peer.Send(Encoding.UTF8.GetBytes(Text));
		}

		/// <summary>
		/// What the session has sent within the time, after a pause that lets pieces sent together
		/// arrive together; null for nothing.
		/// </summary>
		private string Read(int Milliseconds = 2000)
		{
			Thread.Sleep(100);
			byte[] Buffer = new byte[65536];
			Peer.ReceiveTimeout = Milliseconds;
			try
			{
				return Encoding.UTF8.GetString(Buffer, 0, Peer.Receive(Buffer));
			}
			catch (SocketException)
			{
				return null;
			}
		}

		private string[] Received(EventType Type)
		{
			lock (Events)
				return Events.Where(Event => Event.EventTp == Type).Select(Event => Event.StringReceived).ToArray();
		}

		[Fact]
		public void A_message_of_many_chunks_and_characters_of_several_bytes_is_received_whole()
		{
			Connect(1024);
			// The chunk edges fall inside an "é"; each whole chunk is acknowledged once.
			byte[] Message = Encoding.UTF8.GetBytes("a" + new string('é', 1000) + "ü");
			for (int Position = 0; Position < Message.Length; Position += 1024)
			{
				Peer.Send(Message, Position, Math.Min(1024, Message.Length - Position), SocketFlags.None);
				Assert.Equal("<RECEIVEOK/>", Read());
			}
			Send("<ENDTRANSMISSION>" + Message.Length + "</ENDTRANSMISSION>");
			Thread.Sleep(200);
			Assert.Equal(new string[] { "a" + new string('é', 1000) + "ü" }, Received(EventType.Received));
		}

		[Fact]
		public void A_stray_acknowledgement_sends_nothing_and_the_peers_buffer_size_is_acknowledged()
		{
			Connect(512);
			Send("<RECEIVEOK/>");
			Assert.Null(Read(300));
			Send("<BUFFERSIZE>512</BUFFERSIZE>");
			Assert.Equal("<RECEIVEOK/>", Read());
		}

		[Fact]
		public void The_peer_closing_the_connection_is_told_once()
		{
			Connect(512);
			Peer.Shutdown(SocketShutdown.Both);
			Peer.Close();
			Thread.Sleep(500);
			Assert.Single(Received(EventType.SessionShutDown));
		}

		public override void Dispose()
		{
			if (Peer != null)
				Peer.Close();
			base.Dispose();
		}
	}
}
