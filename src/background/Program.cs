/*
 * Runs a named program after switching its own process to background CPU and I/O priority, or
 * shows usage text when no program or a help flag is given. It attaches to the caller's console
 * first so output appears there, passes the remaining command line through unchanged, prints any
 * priority or start error without stopping, and detaches from the console at the end.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace background
{
	static class Program
	{
		/// <summary>
		/// Windows accepts this mode only with the calling process's own handle, so it is applied
		/// to this process.
		/// </summary>
		private static uint PROCESS_MODE_BACKGROUND_BEGIN = 1048576;

		[DllImport("kernel32", SetLastError = true)]
		static extern bool AttachConsole(int dwProcessId);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool FreeConsole();

		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll", SetLastError = true)]
		static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool SetPriorityClass(IntPtr hProcess, uint dwPriorityClass);

		static void Main()
		{
			string[] args = Environment.GetCommandLineArgs();

			AttachToConsole();

			if (args.Length == 1 ||
				(args.Length > 1 &&
				(args[1] == "--help" || args[1] == "--h" || args[1] == "-help" || args[1] == "-h" ||
				args[1] == "--?" || args[1] == "-?" || args[1] == "/help" ||
				args[1] == "/h" || args[1] == "/?")))
			{
				ShowInfo();
			}
			else
			{
				// Expands %NAME% references, so "%windir%\notepad.exe" becomes a full path.
				string program = Environment.ExpandEnvironmentVariables(args[1]);
				// Takes the raw command line after the program name and one separator, so the
				// remaining arguments keep their quoting. The name is looked for after this tool's own
				// path, which may contain it. Example: "background notepad a.txt" gives "a.txt".
				string line = Environment.CommandLine;
				// For a quoted tool path the search for the separating space starts at the closing
				// quote, so spaces inside the path are skipped.
				int afterTool = line.IndexOf(' ', line.StartsWith("\"") ? line.IndexOf('"', 1) : 0);
				string commands = (args.Length > 2) ? line.Substring(line.IndexOf(args[1], afterTool) + args[1].Length + 1) : string.Empty;

				Console.WriteLine();
				Console.WriteLine("background.exe v1.1\thttp://utils.example/");
				Console.WriteLine();

				Console.WriteLine("Setting process to background priority...");
				// GetLastWin32Error gives the failure code here because the import sets
				// SetLastError.
				if (!SetPriorityClass(Process.GetCurrentProcess().Handle, PROCESS_MODE_BACKGROUND_BEGIN))
				{
					Win32Exception e = new Win32Exception(Marshal.GetLastWin32Error());

					Console.WriteLine("Error setting process priority:");
					Console.WriteLine(e.Message);
				}

				Console.WriteLine("Starting " + program + "...");

				try
				{
					// A failed start is caught and printed, and "Done." is still written
					// afterwards.
					Process.Start(program, commands);
				}
				catch (Exception error)
				{
					Console.WriteLine("Error: " + error.Message);
				}

				Console.WriteLine("Done.");
			}

			FreeConsole();
		}

		private static void AttachToConsole()
		{
			// -1 attaches to the parent process's console.
			AttachConsole(-1);
		}

		private static void ShowInfo()
		{
			Console.WriteLine();
			Console.WriteLine("background.exe v1.1\thttp://utils.example/");
			Console.WriteLine();

			Console.WriteLine("Start programs with background I/O and CPU priority.");
			Console.WriteLine("Usage:\tbackground <program> <arguments for program>");
		}
	}
}
