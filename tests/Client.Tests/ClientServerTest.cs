extern alias client;
extern alias server;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Com.Beltetro.RD.TotalInputElite;
using ClientX250Intelect = client::Com.Beltetro.RD.TotalInput.ClientX250Intelect;
using Intelect = server::Com.Beltetro.RD.TotalInput.Intelect;
using TotalInputServer = server::Com.Beltetro.RD.TotalInput.TotalInputServer;

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// The real server on a free loopback port, with what its desktop stand-in prints gathered in
	/// Output, a theme file of two active themes and an active wallpaper, and the client's settings
	/// file pointing at it. The client's forms load ResourceLib.dll and TotalInDB.xsd from the
	/// working folder, so both are copied there.
	/// </summary>
	public abstract class ClientServerTest : TestSandbox
	{
		protected int Port;
		protected Guid Office, Browser, CtrlC;

		protected ClientServerTest()
		{
			foreach (string Name in new string[] { "ResourceLib.dll", "TotalInDB.xsd" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name), Path.Combine(Folder, Name));
		}

		protected void StartServer()
		{
			TotalInDBClass DB = new TotalInDBClass();
			Guid VirtualKey = new Guid(TotalInDBReadClass.FUNCTIONTYPE_VIRTUALKEY);
			Office = DB.InserItemType("Office Tools");
			Browser = DB.InserItemType("Browser");
			DB.ItemTypeActiveStateUpdate(Office, true);
			DB.ItemTypeActiveStateUpdate(Browser, true);
			CtrlC = DB.InsertItem("Copy", new Bitmap(40, 40), Office, VirtualKey, "Ctrl(17)+C(67)", true, 1, 20, 60, 40, 40);
			DB.InsertItem("Enter", null, Office, VirtualKey, "Enter(13)", true, 2, 100, 60, 40, 40);
			DB.SkinActiveStateUpdate(DB.InserSkin("Green", new Bitmap(240, 272)), true);

			Port = FreePort();
			Intelect Settings = new Intelect();
			Settings.ComputerName = "127.0.0.1";
			Settings.PortNumber = Port;
			CaptureOutput();
			new TotalInputServer(new Intelect()).Start();

			ClientX250Intelect ClientSettings = new ClientX250Intelect();
			ClientSettings.ServerName = "127.0.0.1";
			ClientSettings.ServerPort = Port;
			ClientSettings.WriteIni();
		}

		protected bool Printed(params string[] Lines)
		{
			return WaitFor(() => Output.ToString().Contains(string.Join(Environment.NewLine, Lines)));
		}

		protected static object Call(object Target, string Method, params object[] Arguments)
		{
			return Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Target, Arguments);
		}

		protected static object Field(object Target, string Name)
		{
			return Target.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Target);
		}
	}
}
