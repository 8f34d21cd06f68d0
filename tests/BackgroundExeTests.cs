using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Runs the built tools/background program (on Linux through stubs/kernel32/kernel32.c).
	/// </summary>
	public class BackgroundExeTests
	{
		[Fact]
		public void StartsProgramAtLowestCpuPriority()
		{
			string[] lines = Run("/bin/sh", "-c", "nice");

			int banner = Array.FindIndex(lines, line => line.StartsWith("background.exe v1.1"));
			int setting = Array.IndexOf(lines, "Setting process to background priority...");
			int done = Array.IndexOf(lines, "Done.");
			Assert.True(banner >= 0 && banner < setting && setting < done, string.Join("\n", lines));
			// The child prints its nice value, possibly after "Done." since the tool does not wait for it.
			Assert.True(Array.IndexOf(lines, "19") > setting, string.Join("\n", lines));
		}

		[Theory]
		[InlineData]
		[InlineData("-h")]
		public void PrintsUsage(params string[] args)
		{
			Assert.Contains(Run(args), line => line.StartsWith("Usage:"));
		}

		[Fact]
		public void ReportsMissingProgram()
		{
			string[] lines = Run("no-such-program-for-background-tests");

			int error = Array.FindIndex(lines, line => line.StartsWith("Error: "));
			Assert.True(error >= 0 && lines[error + 1] == "Done.", string.Join("\n", lines));
		}

		/// <summary>
		/// Runs tools/background/bin/&lt;Configuration&gt;/net10.0/background and returns the lines it
		/// and the program it starts print.
		/// </summary>
		private static string[] Run(params string[] args)
		{
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Directory.Build.props")))
				root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
			string configuration = typeof(BackgroundExeTests).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;

			ProcessStartInfo start = new ProcessStartInfo(Path.Combine(root, "tools", "background", "bin", configuration, "net10.0", "background"))
			{
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			foreach (string arg in args)
				start.ArgumentList.Add(arg);

			using Process process = Process.Start(start);
			// The child inherits the stdout pipe, so this returns once both have closed it.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output.Split('\n', StringSplitOptions.TrimEntries);
		}
	}
}
