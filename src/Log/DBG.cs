using System;
using System.Collections.Generic;
using Proxy.Interface.Log;

namespace Proxy.Log
{
    /// <summary>
    /// Bit flags for debug output; each area owns one bit so a mask can enable several areas, and
    /// the lowest eight bits are unused here.
    /// </summary>
    public class DBG
    {
        public const UInt64 TRANSPORT = 0x0000000000000100;
        public const UInt64 NETCLIENT = 0x0000000000000200;
        public const UInt64 CONNECTIONNEG = 0x0000000000000400;
        public const UInt64 TRANSPORTDATAFLOW = 0x0000000000000800;
        public const UInt64 CERT = 0x0000000000001000;
        public const UInt64 ASF = 0x0000000000002000;
        public const UInt64 ASFDATAFLOW = 0x0000000000004000;
        public const UInt64 MSGSERVER = 0x0000000000008000;
        public const UInt64 DATASET = 0x0000000000010000;
        public const UInt64 RPC = 0x0000000000020000;
        public const UInt64 STATRPT = 0x0000000000040000;
        public const UInt64 HOSTSETTINGS = 0x0000000000080000;
        public const UInt64 HOSTSERVER = 0x0000000000100000;
        public const UInt64 TOPLEVELAPP = 0x0000000000200000;
        public const UInt64 SCREENCAPTURING = 0x0000000000400000;
        public const UInt64 SCREENDATA = 0x0000000000800000;
        public const UInt64 INPUTINJECTION = 0x0000000001000000;
        /// <summary>
        /// The bit stays reserved so that it is not reused with a new meaning.
        /// </summary>
        public const UInt64 _VACANT_ = 0x0000000002000000;	// This was once ASFControlContent, then ContextManager, but is no longer used anywhere.
        public const UInt64 WEBSOCKETS = 0x0000000004000000;
        public const UInt64 WEBSOCKETDATA = 0x0000000008000000;
        public const UInt64 RECORDING = 0x0000000010000000;
        public const UInt64 REMOTECONTROLAPP = 0x0000000020000000;
        public const UInt64 REMOTECONTROLAPPTK = 0x0000000040000000;
        public const UInt64 CLIPBOARD = 0x0000000080000000;
        public const UInt64 TERMINAL = 0x0000000100000000;

        // NOTE: the following two methods were added so that they could be consumed
        // by the DebugWriter product. They are placed in this class so that Mono
        // could access them (Mono could not access the enum values that VC uses).

        public static string LogLevelToString(Proxy.Interface.Log.LogLevel level)
        {
            // Inverse of StringToLogLevel; an unlisted level returns null.
            switch (level)
            {
                case LogLevel.None: return "None";
                case LogLevel.DebugError: return "Error";
                case LogLevel.DebugWarn: return "Warning";
                case LogLevel.DebugInfo: return "Info";
                case LogLevel.DebugDebug: return "Debug";
                default: return null;
            }
        }

        /// <summary>
        /// Null or empty maps to None; names are case-sensitive, and any other text throws.
        /// </summary>
        public static LogLevel StringToLogLevel(string levelStr)
        {
            if (String.IsNullOrEmpty(levelStr))
            {
                return LogLevel.None;
            }

            switch (levelStr)
            {
                case "None": return LogLevel.None;
                case "Error": return LogLevel.DebugError;
                case "Warning": return LogLevel.DebugWarn;
                case "Info": return LogLevel.DebugInfo;
                case "Debug": return LogLevel.DebugDebug;
            }

			throw new Exception("Wrong Log Level: " + levelStr);
        }

        // NOTE: This isn't a complete emulation because this dictionary is a mirror of the
        // current debug flags defined above. Not all debug flags variables were in all
        // projects and this list is primarily here for debug log filtering.

        public static readonly Dictionary<UInt64, string> DebugFlagsMap = new Dictionary<UInt64, string>()
        {
            {DBG.TRANSPORT, "TRANSPORT" },
            {DBG.NETCLIENT, "NETCLIENT"},
            {DBG.CONNECTIONNEG, "CONNECTIONNEG" },
            {DBG.TRANSPORTDATAFLOW, "TRANSPORTDATAFLOW"},
            {DBG.CERT, "CERT" },
            {DBG.ASF, "ASF" },
            {DBG.ASFDATAFLOW, "ASFDATAFLOW"},
            {DBG.MSGSERVER, "MSGSERVER"},
            {DBG.DATASET, "DATASET"},
            {DBG.RPC, "RPC"},
            {DBG.STATRPT, "STATRPT"},
            {DBG.HOSTSETTINGS, "HOSTSETTINGS"},
            {DBG.HOSTSERVER, "HOSTSERVER"},
            {DBG.TOPLEVELAPP, "TOPLEVELAPP"},
            {DBG.SCREENCAPTURING, "SCREENCAPTURING"},
            {DBG.SCREENDATA, "SCREENDATA"},
            {DBG.INPUTINJECTION, "INPUTINJECTION"},
            {DBG._VACANT_, "_VACANT_"},
            {DBG.WEBSOCKETS, "WEBSOCKETS"},
            {DBG.WEBSOCKETDATA, "WEBSOCKETDATA"},
            {DBG.RECORDING, "RECORDING"},
            {DBG.REMOTECONTROLAPP, "REMOTECONTROLAPP"},
            {DBG.REMOTECONTROLAPPTK, "REMOTECONTROLAPPTK"},
            {DBG.CLIPBOARD, "CLIPBOARD"},
            { DBG.TERMINAL, "TERMINAL" }
        };
    }
}
