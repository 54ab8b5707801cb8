/*
 * Checks the debug logger's behaviour: the process's first one writes an application header to the
 * PRXLOG_FILE output, and a second one writes to its own file and handler without replacing
 * LogManager's. It also checks that debug log filter flags come from PRXLOG_FLAGS with a debug
 * logger but fall back to the default with another logger.
 */
using System;
using System.IO;
using Proxy.Interface.Log;
using Xunit;

namespace Proxy.Log.Tests
{
	public class DebugLogLoggerTests
	{
		// Touching Global makes its debug logger the process's first, and LogManager's, before each test.
		readonly Recorder global = Global.Log;

		[Fact]
		public void InitializeDebugLoggerRegistersAndForwardsEveryMessage()
		{
			// The global logger, passed true, wrote an Application header with the assembly
			// version and its [20] lines.
			string first = File.ReadAllText(Global.NativeOutput);
			Assert.StartsWith("Application ProxyLogTests 1.2.3.4\n", first);
			Assert.Contains("TST [20] Main Assembly FullName = Proxy.Log.Tests, Version=1.2.3.4,", first);
			Assert.Contains("TST [20] Loaded PRXLOG.DLL from ", first);

			string output = Path.GetTempFileName();
			Recorder handler = new Recorder();
			Environment.SetEnvironmentVariable("PRXLOG_FILE", output);
			try
			{
				// Passed false, this logger's file begins with a Component header instead, and the
				// expected output has no Loaded PRXLOG.DLL line.
				IPrxLog second = LogManager.InitializeDebugLogger("Part", "AB", typeof(DebugLogLoggerTests).Assembly, false, handler.Handle);
				Assert.NotSame(second, LogManager.PrxLog);
				second.WriteError("error {0}", 1);
				second.WriteWarning("warn {0}", 2);
				// With no arguments the braces pass through unformatted.
				second.WriteInfo("info {braces}");
				second.WriteDebug("debug {0}", 3);
				second.WriteException(new AggregateException(new ArgumentException("first"), new AggregateException(new FormatException("second"))));
			}
			finally
			{
				// Restored so that output written after this test goes back to the shared file.
				Environment.SetEnvironmentVariable("PRXLOG_FILE", Global.NativeOutput);
			}

			string text = File.ReadAllText(output);
			File.Delete(output);
			Assert.StartsWith("Component Part 1.2.3.4\nAB  [02] ERROR: error 1\nAB  [04] WARNING: warn 2\nAB  [20] info {braces}\nAB  [08] debug 3\nAB  [02] EXCEPTION: Type: System.AggregateException", text);
			Assert.DoesNotContain("Loaded PRXLOG.DLL", text);
			// The handler gets level codes 02, 04, 20 and 08 for error, warning, info and debug.
			Assert.Equal(new[] { "02 ERROR: error 1", "04 WARNING: warn 2", "20 info {braces}", "08 debug 3" }, handler.Lines.GetRange(0, 4));
			string exception = handler.Lines[4];
			Assert.StartsWith("02 EXCEPTION: Type: System.AggregateException", exception);
			Assert.Contains("Type: ArgumentException" + Environment.NewLine + "  Message: first", exception);
			Assert.Contains("Type: FormatException" + Environment.NewLine + "  Message: second", exception);
		}

		[Fact]
		public void DebugLogFilterFlagsComeFromTheDebugLogger()
		{
			Environment.SetEnvironmentVariable("PRXLOG_FLAGS", "Net=0x300;NetEx=0x1;Cert=0x100;AlwaysOn=0x100;OnlyEx=0x5");
			try
			{
				// Net=0x300 lands in the low 32 bits and NetEx=0x1 in the high ones; Cert, with no
				// CertEx, is 0x100 combined with the default 0xF000; Only has just OnlyEx and
				// gives 0.
				Assert.Equal(0x0000000100000300UL, LogManager.GetDebugLogFilterFlags("Net", 0xF000));
				Assert.Equal(0x000000000000F100UL, LogManager.GetDebugLogFilterFlags("Cert", 0xF000));
				Assert.Equal(0UL, LogManager.GetDebugLogFilterFlags("Only", 0xF000));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PRXLOG_FLAGS", null);
			}

			object otherLogger = Fresh.Run(() =>
			{
				LogManager.InitializeFromIPrxLog(new Recorder());
				Fresh.Output = LogManager.GetDebugLogFilterFlags("Net", 0xF000);
			});
			// With a logger that is not a debug logger, the default comes back unchanged.
			Assert.Equal(0xF000UL, (ulong)otherLogger);
		}
	}
}
