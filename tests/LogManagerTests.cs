/*
 * Checks LogManager's global state: what PrxLog gives before any logger is set and which set wins,
 * how modules are added, enabled and removed, how debug flags match, and how level names convert.
 */
using System;
using System.IO;
using Proxy.Interface.Log;
using Xunit;

namespace Proxy.Log.Tests
{
	public class LogManagerTests
	{
		[Fact]
		public void TheFirstLoggerSetStaysAndUnsetReadsGiveNewFileLoggers()
		{
			object result = null;
			string dir = LogFolder.Use(() => result = Fresh.Run(() =>
			{
				// With no logger set, each read makes a new FileLogger that writes an
				// UninitializedLogger file with a call stack, so two reads leave two files.
				IPrxLog first = LogManager.PrxLog;
				IPrxLog second = LogManager.PrxLog;
				Recorder mine = new Recorder();
				LogManager.InitializeFromIPrxLog(mine);
				// Once a logger is set, a later initialization still returns a logger and creates
				// its file but leaves PrxLog as mine.
				IPrxLog later = LogManager.InitializeFileLogger("Later");
				Fresh.Output = new[] { first is FileLogger, second is FileLogger, first != second, LogManager.PrxLog == mine, later is FileLogger };
			}));
			Assert.Equal(new[] { true, true, true, true, true }, (bool[])result);
			string[] uninitialized = Directory.GetFiles(dir, "*-UninitializedLogger-*.log");
			Assert.Equal(2, uninitialized.Length);
			Assert.All(uninitialized, f => Assert.Contains("--[CALLSTACK]--", File.ReadAllText(f)));
			Assert.Single(Directory.GetFiles(dir, "*-Later-*.log"));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ModulesAreAddedEnabledAndRemoved()
		{
			LogManager.AddModule("ModA");
			// A repeated add keeps one entry, and an added module starts disabled.
			LogManager.AddModule("ModA");
			Assert.Single(LogManager.Modules, m => m == "ModA");
			Assert.False(LogManager.CheckModule("ModA"));

			// Enabling an unknown module adds it, and disabling it keeps it listed.
			LogManager.EnableModule("ModB", true);
			Assert.Contains("ModB", LogManager.Modules);
			Assert.True(LogManager.CheckModule("ModB"));
			LogManager.EnableModule("ModB", false);
			Assert.False(LogManager.CheckModule("ModB"));
			Assert.Contains("ModB", LogManager.Modules);

			LogManager.EnableModule("ModA", true);
			LogManager.RemoveModule("ModA");
			Assert.DoesNotContain("ModA", LogManager.Modules);
			Assert.False(LogManager.CheckModule("ModA"));
		}

		[Fact]
		public void DebugFlagsMatchAnyRequestedBit()
		{
			LogManager.DebugFlags = DBG.TRANSPORT | DBG.NETCLIENT;
			// NETCLIENT is set, so a request with any one matching bit passes.
			Assert.True(LogManager.CheckDebugFlags(DBG.NETCLIENT | DBG.CERT));
			Assert.False(LogManager.CheckDebugFlags(DBG.CERT | DBG.TERMINAL));
			Assert.Equal("TERMINAL", DBG.DebugFlagsMap[DBG.TERMINAL]);
		}

		[Fact]
		public void LevelNamesConvertBothWays()
		{
			foreach (LogLevel level in new[] { LogLevel.None, LogLevel.DebugError, LogLevel.DebugWarn, LogLevel.DebugInfo, LogLevel.DebugDebug })
			{
				Assert.Equal(level, DBG.StringToLogLevel(DBG.LogLevelToString(level)));
			}
			Assert.Equal("Warning", DBG.LogLevelToString(LogLevel.DebugWarn));
			// The empty string maps to None, DebugTrace has no name, and lower-case error throws.
			Assert.Equal(LogLevel.None, DBG.StringToLogLevel(""));
			Assert.Null(DBG.LogLevelToString(LogLevel.DebugTrace));
			Assert.Equal("Wrong Log Level: error", Assert.Throws<Exception>(() => DBG.StringToLogLevel("error")).Message);
		}
	}
}
