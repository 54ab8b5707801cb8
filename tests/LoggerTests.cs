using System;
using Proxy.Interface.Log;
using Proxy.Mono.Utility.PrxLog;
using Xunit;

namespace Proxy.Log.Tests
{
	public class LoggerTests
	{
		readonly Recorder global = Global.Log;

		static void AssertMessages(Recorder log, params string[] messages)
		{
			Assert.Equal(messages.Length, log.Lines.Count);
			for (int i = 0; i < messages.Length; i++)
			{
				Assert.Contains(messages[i], log.Lines[i]);
			}
		}

		[Fact]
		public void LoggerDropsMessagesBelowTheLevel()
		{
			global.Lines.Clear();
			LogManager.LogLevel = LogLevel.DebugWarn;
			Logger logger = new Logger("Job8");
			logger.WriteError("error {0}", 1);
			logger.WriteWarning("warn {0}", 2);
			logger.WriteInfo("info");
			logger.WriteDebug("debug");
			logger.WriteException(new Exception("thrown"));
			AssertMessages(global, "error 1", "warn 2", "Message: thrown");

			logger.LoggerContext = new IntPtr(42);
			Assert.Equal(new IntPtr(42), LogManager.PrxLog.LoggerContext);
		}

		[Fact]
		public void LoggerDebugAndInfoWithFlagsNeedAMatchingFlag()
		{
			global.Lines.Clear();
			LogManager.LogLevel = LogLevel.DebugInfo;
			LogManager.DebugFlags = DBG.RPC;
			Logger logger = new Logger("Job8");
			logger.WriteDebug(DBG.RPC, "debug {0}", 1);
			logger.WriteDebug(DBG.CERT, "debug {0}", 2);
			logger.WriteInfo(DBG.RPC | DBG.CERT, "info {0}", 3);
			logger.WriteInfo(DBG.CERT, "info {0}", 4);
			logger.WriteDebugWithPrefix(DBG.RPC, "pre: ", "debug {0}", 5);
			logger.WriteDebugWithPrefix(DBG.CERT, "pre: ", "debug {0}", 6);
			logger.WriteWarning(DBG.CERT, "warn {0}", 7);
			AssertMessages(global, "debug 1", "info 3", "pre: debug 5", "warn 7");
		}

		[Fact]
		public void InstanceLoggerPrefixesEachMessage()
		{
			Recorder log = new Recorder();
			object owner = new object();
			InstanceLogger instance = new InstanceLogger(log, owner);
			instance.WriteInfo("info {0}", 1);
			instance.WriteDebug(DBG.CERT, "debug");
			new InstanceLogger(log, (object)null).WriteError("error");
			new InstanceLogger(log, "Mine::").WriteWarning(DBG.RPC, "warn");
			AssertMessages(log,
				string.Format("Object[0x{0:x8}]::info 1", owner.GetHashCode()),
				string.Format("Object[0x{0:x8}]::debug", owner.GetHashCode()),
				"unknown[0x00000000]::error",
				"Mine::warn");
		}
	}
}
