// Stand-in for the Windows desktop, a host this machine lacks. It is not the desktop: each key
// and mouse event that the server would send to Windows is written as one line to standard
// output, and the running processes of this machine stand for the top-level windows.
using System;
using System.Collections;
using System.Diagnostics;

namespace Com.Beltetro.RD.TotalInput
{
	public class Win32Window
	{
		private IntPtr FWindow;
		private string FText = "";

		public Win32Window(IntPtr Window)
		{
			FWindow = Window;
		}

		public IntPtr Window
		{
			get { return FWindow; }
		}

		public string Text
		{
			get { return FText; }
		}

		/// <summary>
		/// This machine's running processes, one window each: the handle is the process id and
		/// the text is the process name.
		/// </summary>
		public ArrayList TopLevelWindows
		{
			get
			{
				ArrayList Windows = new ArrayList();
				foreach (Process RunningProcess in Process.GetProcesses())
				{
					Win32Window ProcessWindow = new Win32Window(new IntPtr(RunningProcess.Id));
					ProcessWindow.FText = RunningProcess.ProcessName;
					Windows.Add(ProcessWindow);
				}
				return Windows;
			}
		}

		public bool IsParent(IntPtr Window)
		{
			return true;
		}

		public bool IsWindowVisible2(IntPtr Window)
		{
			return true;
		}

		public void KeybdEvent(byte Key, int Flags)
		{
			Console.WriteLine("KeybdEvent({0}, {1})", Key, Flags);
		}

		public void MouseEvent(int X, int Y, bool LeftButton, bool RightButton, bool Scroll)
		{
			Console.WriteLine("MouseEvent({0}, {1}, {2}, {3}, {4})", X, Y, LeftButton, RightButton, Scroll);
		}
	}
}
