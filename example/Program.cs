/*
 * Picks a logger from the first argument, then sets the level, debug flags and module before
 * writing info, flagged debug, warning, instance, exception and hex-dump messages through it; the
 * logger is initialized before any of those settings or Logger calls.
 */
using System;
using System.Text;
using Proxy.Interface.Log;
using Proxy.Log;
using Proxy.Mono.Utility.PrxLog;

namespace Example
{
	/// <summary>
	/// A caller of the library: starts the logger named by the first argument (file, temp or
	/// debug) and writes through a module logger and an instance logger.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			// With no argument the file logger is used.
			string kind = args.Length > 0 ? args[0] : "file";
			switch (kind)
			{
				case "file":
					LogManager.InitializeFileLogger("Example");
					break;
				case "temp":
					LogManager.InitializeFileLoggerInTempDirectory("Example");
					break;
				case "debug":
					LogManager.InitializeDebugLogger("Example", "EX", typeof(Program).Assembly, true,
						(level, message) => Console.WriteLine("{0}: {1}", level, message));
					break;
				default:
					Console.Error.WriteLine("usage: Example.exe file|temp|debug");
					// An unknown kind exits with code 2 before any logger is set, while a full run
					// returns 0.
					return 2;
			}

			LogManager.LogLevel = LogLevel.DebugInfo;
			LogManager.DebugFlags = DBG.TRANSPORT;
			LogManager.AddModule("Example");
			LogManager.EnableModule("Example", true);

			Logger logger = new Logger("Example");
			logger.WriteInfo("Example started with the {0} logger", kind);
			// This message depends on DebugFlags including TRANSPORT, which was set above.
			logger.WriteDebug(DBG.TRANSPORT, "Modules enabled: {0}", string.Join(", ", LogManager.Modules));
			logger.WriteWarning("Nothing is wrong, this is a warning");

			InstanceLogger instance = new InstanceLogger(LogManager.PrxLog, new Program());
			instance.WriteInfo("Hello from an instance");

			try
			{
				// The inner ArgumentException gives WriteException a cause to report as well.
				throw new InvalidOperationException("Example failure", new ArgumentException("Example cause"));
			}
			catch (Exception ex)
			{
				logger.WriteException(ex);
			}

			logger.DumpHex(DBG.TRANSPORT, "greeting", Encoding.ASCII.GetBytes("Hello from the example"));
			return 0;
		}
	}
}
