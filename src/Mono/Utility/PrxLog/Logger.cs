/*
 * Gives a named module a logger that filters each message and then forwards it, with the module
 * name and the managed thread id, to whatever IPrxLog LogManager.PrxLog returns at the time of the
 * call. Each write first compares LogManager.LogLevel with the message's level and returns early
 * if the message ranks higher. The flags overloads of WriteDebug, WriteDebugWithPrefix, WriteInfo
 * and DumpHex also need at least one bit shared with LogManager.DebugFlags, while the error,
 * warning and exception overloads ignore flags. Nothing is cached, so changes to LogManager's
 * level, flags or logger take effect on the next call.
 */
using System;
using Proxy.Log;
using System.Threading;

namespace Proxy.Mono.Utility.PrxLog
{
	public class Logger
	{
        string module;
		public Logger(string Module)
		{
            module = Module;
		}

		/// <summary>
		/// Reads and writes the context of the shared LogManager logger, not a value kept by this
		/// object.
		/// </summary>
		public IntPtr LoggerContext
		{
			set { Proxy.Log.LogManager.PrxLog.LoggerContext = value; }
			get { return Proxy.Log.LogManager.PrxLog.LoggerContext; }
		}

		public void WriteError(string format, params object[] arguments)
		{
			// The message is written only when LogManager.LogLevel is not below DebugError in the
			// LogLevel ordering.
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugError)
				return;

            // Take DebugLogger's filtering out of the equation.
            Proxy.Log.LogManager.PrxLog.WriteError(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
		}

        /// <summary>
        /// The flags are not checked, so errors pass whenever the level allows them.
        /// </summary>
        public void WriteError(UInt64 flags, string format, params object[] arguments)
        {
            if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugError)
                return;

            // Take DebugLogger's filtering out of the equation.
            Proxy.Log.LogManager.PrxLog.WriteError(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
        }

		public void WriteDebug(string format, params object[] arguments)
		{
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugDebug)
				return;

            Proxy.Log.LogManager.PrxLog.WriteDebug(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
		}

        public void WriteDebug(UInt64 flags, string format, params object[] arguments)
        {
            if (Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugDebug)
                return;

            // CheckDebugFlags tests (DebugFlags & flags) != 0. With DebugFlags set to
            // TRANSPORT|CERT (0x1100), an RPC message (0x20000) is dropped and a CERT message is
            // written. A flags value of 0 is never written.
            if (LogManager.CheckDebugFlags(flags))
            {
                Proxy.Log.LogManager.PrxLog.WriteDebug(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
            }
        }

        public void WriteDebugWithPrefix(UInt64 flags, string prefix, string format, params object[] arguments)
        {
            if (Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugDebug)
                return;

            if (LogManager.CheckDebugFlags(flags))
            {
                // The prefix is joined to the format string before any formatting is done.
                Proxy.Log.LogManager.PrxLog.WriteDebug(module, Thread.CurrentThread.ManagedThreadId, prefix + format, arguments);
            }
        }

		public void WriteInfo(string format, params object[] arguments)
		{
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugInfo)
				return;

            Proxy.Log.LogManager.PrxLog.WriteInfo(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
		}

        public void WriteInfo(UInt64 flags, string format, params object[] arguments)
        {
            if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugInfo)
                return;

            if (LogManager.CheckDebugFlags(flags))
            {
                Proxy.Log.LogManager.PrxLog.WriteInfo(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
            }
        }

		public void WriteWarning(string format, params object[] arguments)
		{
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugWarn)
				return;

            Proxy.Log.LogManager.PrxLog.WriteWarning(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
		}

        /// <summary>
        /// As with errors, the flags are ignored and only the level is checked.
        /// </summary>
        public void WriteWarning(UInt64 flags, string format, params object[] arguments)
        {
            if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugWarn)
                return;

            Proxy.Log.LogManager.PrxLog.WriteWarning(module, Thread.CurrentThread.ManagedThreadId, format, arguments);
        }

		public void WriteException(Exception ex)
		{
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugError)
				return;

            Proxy.Log.LogManager.PrxLog.WriteException(module, Thread.CurrentThread.ManagedThreadId, ex);
		}

        public void WriteException(UInt64 flags, Exception ex)
        {
            if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugError)
                return;

            Proxy.Log.LogManager.PrxLog.WriteException(module, Thread.CurrentThread.ManagedThreadId, ex);
        }

        public string Module { get { return module; } }

		public void DumpHex(UInt64 flags, string dataSourceName, byte[] Data, int Offset = 0, int Count = -1)
		{
			// Both checks come before any formatting, so a filtered-out dump costs no string
			// building.
			if (Proxy.Log.LogManager.LogLevel < Interface.Log.LogLevel.DebugDebug)
				return;

			if (!Proxy.Log.LogManager.CheckDebugFlags(flags))
				return;

			// For example, a 40-byte Data with Offset 8 and Count -1 gives Count 32, which is
			// dumped as two lines of 16 bytes.
			int d, i;
			// Count of -1 means the rest of Data from Offset.
			if (Count == -1)
				Count = Data.Length - Offset;

			// The header is formatted here and passed as the format with no arguments.
			Proxy.Log.LogManager.PrxLog.WriteDebug(module, Thread.CurrentThread.ManagedThreadId, String.Format("dump: {0}, size: {1}", dataSourceName, Count));

			for (i = 0; i < Count; i += 16)
			{
				System.Text.StringBuilder sbConsole = new System.Text.StringBuilder();

				for (d = 0; d < 16 && i + d < Count; d++)
				{
					sbConsole.AppendFormat("[{0:x2}] ", Data[Offset + i + d]);
				}

				Proxy.Log.LogManager.PrxLog.WriteDebug(module, Thread.CurrentThread.ManagedThreadId, sbConsole.ToString());
			}
		}
	}
}
