using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Proxy.Interface.Log;
using Proxy.Log;

namespace Proxy.Log.Tests
{
	/// <summary>
	/// A caller's own logger that keeps each message as "&lt;level code in hex&gt; text".
	/// </summary>
	class Recorder : IPrxLog
	{
		public readonly List<string> Lines = new List<string>();

		public IntPtr LoggerContext { get; set; }
		public void Handle(LogLevel level, string message) { Lines.Add(string.Format("{0:X2} {1}", (int)level, message)); }
		public void WriteError(string format, params object[] arguments) { Handle(LogLevel.Error, string.Format(format, arguments)); }
		public void WriteError(string module, int threadId, string format, params object[] arguments) { WriteError(format, arguments); }
		public void WriteWarning(string format, params object[] arguments) { Handle(LogLevel.Warning, string.Format(format, arguments)); }
		public void WriteWarning(string module, int threadId, string format, params object[] arguments) { WriteWarning(format, arguments); }
		public void WriteDebug(string format, params object[] arguments) { Handle(LogLevel.Debug, string.Format(format, arguments)); }
		public void WriteDebug(string module, int threadId, string format, params object[] arguments) { WriteDebug(format, arguments); }
		public void WriteInfo(string format, params object[] arguments) { Handle(LogLevel.Info, string.Format(format, arguments)); }
		public void WriteInfo(string module, int threadId, string format, params object[] arguments) { WriteInfo(format, arguments); }
		public void WriteException(Exception ex) { Handle(LogLevel.Error, ex.Message); }
		public void WriteException(string module, int threadId, Exception ex) { WriteException(ex); }
		public bool IsLogLevelEnable(LogLevel level) { return true; }
	}

	/// <summary>
	/// The logger that LogManager holds for this test run, set once as a program sets it: the debug
	/// logger, the first in the process to load PrxLog.dll, handing each message to Log.
	/// </summary>
	static class Global
	{
		public static readonly Recorder Log = new Recorder();

		/// <summary>
		/// The file that the PrxLog.dll stand-in writes to, in the test output folder.
		/// </summary>
		public static readonly string NativeOutput = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "prxlog-output.txt");

		static Global()
		{
			File.Delete(NativeOutput);
			Environment.SetEnvironmentVariable("PRXLOG_FILE", NativeOutput);
			LogManager.InitializeDebugLogger("ProxyLogTests", "TST", typeof(Global).Assembly, true, Log.Handle);
		}
	}

	/// <summary>
	/// Runs a check in a new AppDomain, where LogManager holds no logger yet; unloading the domain
	/// closes the log files that its loggers hold open.
	/// </summary>
	static class Fresh
	{
		public static object Run(CrossAppDomainDelegate body, object input = null)
		{
			AppDomain domain = AppDomain.CreateDomain("Fresh", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.SetData("in", input);
				domain.DoCallBack(body);
				return domain.GetData("out");
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		public static object Input { get { return AppDomain.CurrentDomain.GetData("in"); } }
		public static object Output { set { AppDomain.CurrentDomain.SetData("out", value); } }
	}

	/// <summary>
	/// Points the LogFilePath value that FileLogger reads at a new folder while body runs, and
	/// returns that folder.
	/// </summary>
	static class LogFolder
	{
		public const string LoggingKey = @"SOFTWARE\Proxy Networks, Inc.\Proxy v10\Logging\Default";

		public static string Use(Action body)
		{
			string dir = Path.Combine(Path.GetTempPath(), "ProxyLogTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LoggingKey))
			{
				key.SetValue("LogFilePath", dir);
				// Another AppDomain reads the registry from its files.
				key.Flush();
				try
				{
					body();
				}
				finally
				{
					key.DeleteValue("LogFilePath");
					key.Flush();
				}
			}
			return dir;
		}
	}
}
