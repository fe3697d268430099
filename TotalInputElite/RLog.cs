using System;
using System.Diagnostics;

namespace Com.Beltetro.RD.TotalInput
{
	/// <summary>
	/// Holds where and under what source events would be logged, with a default event code; the
	/// machine defaults to "." and the log to "Application" until set.
	/// </summary>
	public class RLog
	{
		private string LogName = "Application";
		private string MachineName = ".";
		private string ApplicationName = "";
		/// <summary>
		/// Used as the event code whenever the two-argument WriteLog is called; change it through
		/// LogErrorCode.
		/// </summary>
		private int ErrorCode = ERROR_CODE_GENERAL;

		private const int ERROR_CODE_GENERAL = 1006;

		private EventLog ErrorLog = new EventLog();

		public RLog(string ApplicationName) : this(".", ApplicationName)
		{
		}

		public RLog(string MachineName, string ApplicationName)
		{
			// Any failure while storing the names is swallowed, so construction itself never
			// throws.
			try {
				this.Machine = MachineName;
				this.LogApplication = ApplicationName;
			} catch {
			}
		}

		public string Log {
			get { return LogName; }
			set { LogName = value; }
		}
		public string Machine {
			get { return MachineName; }
			set { MachineName = value; }
		}

		public string LogApplication {
			get { return ApplicationName; }
			set { ApplicationName = value; }
		}

		public int LogErrorCode {
			get { return ErrorCode; }
			set { ErrorCode = value; }
		}

		/// <summary>
		/// Write the event to the event log.
		/// </summary>
		/// <param name="LogMessage">Text of the message.</param>
		/// <param name="LogType">Type of the event.</param>
		public void WriteLog(string LogMessage, EventLogEntryType LogType)
		{
			// Failures are swallowed here too, so logging never raises an error into the caller.
			try {
				//Write to the event log
				this.WriteLog(LogMessage, LogType, this.ErrorCode);
			} catch {
			}
		}


		/// <summary>
		/// Write the event to the event log.
		/// </summary>
		/// <param name="LogMessage">Text of the message.</param>
		/// <param name="LogType">Type of the event.</param>
		/// <param name="ErrorCode">Event code for the event.</param>
		public void WriteLog(string LogMessage, EventLogEntryType LogType, int ErrorCode)
		{
			// Failures are swallowed, as in the overload above.
			try {
				// The source is registered on first use, under the log it writes to.
				if (!EventLog.SourceExists(this.LogApplication, this.Machine)) {
					EventSourceCreationData SourceData = new EventSourceCreationData(this.LogApplication, this.Log);
					SourceData.MachineName = this.Machine;
					EventLog.CreateEventSource(SourceData);
				}
				ErrorLog.Log = this.Log;
				ErrorLog.MachineName = this.Machine;
				ErrorLog.Source = this.LogApplication;
				ErrorLog.WriteEntry(LogMessage, LogType, ErrorCode);
			} catch {
			}
		}

	}
}
