/*
 * Checks how Logger and InstanceLogger filter and format messages. Logger drops messages below
 * LogManager.LogLevel and needs a matching debug flag for flagged info and debug. Both loggers
 * write hex dumps as a header line followed by up to sixteen bracketed bytes a line.
 */
using System;
using System.Linq;
using Proxy.Interface.Log;
using Proxy.Mono.Utility.PrxLog;
using Xunit;

namespace Proxy.Log.Tests
{
	public class LoggerTests
	{
		/// <summary>
		/// Reading Global.Log makes the debug logger LogManager's; it is shared by every test, so
		/// each test clears Lines first.
		/// </summary>
		readonly Recorder global = Global.Log;

		static readonly byte[] Twenty = Enumerable.Range(0, 20).Select(b => (byte)b).ToArray();
		/// <summary>
		/// Expected text of one full dump line, bytes 0x00 to 0x0f.
		/// </summary>
		const string Sixteen = "[00] [01] [02] [03] [04] [05] [06] [07] [08] [09] [0a] [0b] [0c] [0d] [0e] [0f] ";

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
			Logger logger = new Logger("TestModule");
			logger.WriteError("error {0}", 1);
			logger.WriteWarning("warn {0}", 2);
			logger.WriteInfo("info");
			logger.WriteDebug("debug");
			logger.WriteException(new Exception("thrown"));
			// At DebugWarn, info and debug are dropped while the exception still comes through.
			AssertMessages(global, "error 1", "warn 2", "Message: thrown");

			logger.LoggerContext = new IntPtr(42);
			// Setting the context on a Logger sets it on LogManager's logger.
			Assert.Equal(new IntPtr(42), LogManager.PrxLog.LoggerContext);
		}

		[Fact]
		public void LoggerDebugAndInfoWithFlagsNeedAMatchingFlag()
		{
			global.Lines.Clear();
			LogManager.LogLevel = LogLevel.DebugInfo;
			LogManager.DebugFlags = DBG.RPC;
			Logger logger = new Logger("TestModule");
			logger.WriteDebug(DBG.RPC, "debug {0}", 1);
			logger.WriteDebug(DBG.CERT, "debug {0}", 2);
			logger.WriteInfo(DBG.RPC | DBG.CERT, "info {0}", 3);
			logger.WriteInfo(DBG.CERT, "info {0}", 4);
			logger.WriteDebugWithPrefix(DBG.RPC, "pre: ", "debug {0}", 5);
			logger.WriteDebugWithPrefix(DBG.CERT, "pre: ", "debug {0}", 6);
			logger.WriteWarning(DBG.CERT, "warn {0}", 7);
			// Warnings ignore the flag; debug and info need a bit in common with DebugFlags, so
			// the CERT-only calls are dropped.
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
			// A null owner gives unknown with a zero hash, and a string owner is used as the
			// prefix itself.
			new InstanceLogger(log, (object)null).WriteError("error");
			new InstanceLogger(log, "Mine::").WriteWarning(DBG.RPC, "warn");
			AssertMessages(log,
				string.Format("Object[0x{0:x8}]::info 1", owner.GetHashCode()),
				string.Format("Object[0x{0:x8}]::debug", owner.GetHashCode()),
				"unknown[0x00000000]::error",
				"Mine::warn");
		}

		[Fact]
		public void LoggerDumpHexWritesSixteenBytesALine()
		{
			global.Lines.Clear();
			LogManager.LogLevel = LogLevel.DebugDebug;
			LogManager.DebugFlags = DBG.RPC;
			Logger logger = new Logger("TestModule");
			logger.DumpHex(DBG.RPC, "twenty", Twenty);
			logger.DumpHex(DBG.RPC, "rest", Twenty, 17);
			logger.DumpHex(DBG.CERT, "unflagged", Twenty);
			LogManager.LogLevel = LogLevel.DebugWarn;
			logger.DumpHex(DBG.RPC, "below the level", Twenty);
			// Twenty bytes give a header, a line of sixteen and a line of four; from offset 17
			// only 3 bytes remain, 0x11 to 0x13; the CERT dump and the dump below DebugDebug are
			// dropped.
			Assert.Equal(new[] { "08 dump: twenty, size: 20", "08 " + Sixteen, "08 [10] [11] [12] [13] ", "08 dump: rest, size: 3", "08 [11] [12] [13] " }, global.Lines);
		}

		[Fact]
		public void InstanceLoggerDumpHexWritesSixteenBytesALine()
		{
			Recorder log = new Recorder();
			InstanceLogger instance = new InstanceLogger(log, "Mine::");
			instance.DumpHex(0, "twenty", Twenty);
			instance.DumpHex(0, "rest", Twenty, 17);
			Assert.Equal(new[] { "08 Mine::dump: twenty, size: 20", "08 Mine::" + Sixteen, "08 Mine::[10] [11] [12] [13] ", "08 Mine::dump: rest, size: 3", "08 Mine::[11] [12] [13] " }, log.Lines);
		}
	}
}
