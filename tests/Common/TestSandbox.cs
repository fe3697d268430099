using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Sockets, the registry and the working folder are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.Beltetro.RD.TotalInput.Tests
{
	/// <summary>
	/// Gives each test a fresh folder of its own as the working folder, what the process prints
	/// while the test captures it, and the process a
	/// registry of its own (Mono reads MONO_REGISTRY_PATH at its first registry access), so
	/// tests never touch this machine's settings or theme file. Derived classes reach the
	/// registry and the theme file only from their constructors and tests, never from field
	/// initializers, which run before this class is set up.
	/// </summary>
	public abstract class TestSandbox : IDisposable
	{
		static TestSandbox()
		{
			string Registry = Path.Combine(Path.GetTempPath(), "TotalInputTests", Guid.NewGuid().ToString(), "registry");
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetDirectoryName(Registry), "eventlog"));
		}

		private readonly string PreviousFolder = Directory.GetCurrentDirectory();
		protected readonly string Folder = Path.Combine(Path.GetTempPath(), "TotalInputTests", Guid.NewGuid().ToString());
		private readonly TextWriter PreviousOutput = Console.Out;
		protected readonly StringWriter Output = new StringWriter();

		protected TestSandbox()
		{
			Directory.CreateDirectory(Folder);
			Directory.SetCurrentDirectory(Folder);
		}

		protected void CaptureOutput()
		{
			Console.SetOut(TextWriter.Synchronized(Output));
		}

		/// <summary>
		/// Waits up to 5 s for the condition, for what a socket or a timer does on another thread.
		/// </summary>
		protected static bool WaitFor(Func<bool> Condition)
		{
			for (int i = 0; i < 250 && !Condition(); i++)
				Thread.Sleep(20);
			return Condition();
		}

		protected static int FreePort()
		{
			TcpListener Free = new TcpListener(IPAddress.Loopback, 0);
			Free.Start();
			int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
			Free.Stop();
			return Port;
		}

		public virtual void Dispose()
		{
			Console.SetOut(PreviousOutput);
			Directory.SetCurrentDirectory(PreviousFolder);
		}
	}
}
