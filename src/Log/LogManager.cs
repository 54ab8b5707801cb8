using System;
using System.Collections.Generic;
using System.Reflection;

using Proxy.Interface.Log;

namespace Proxy.Log
{
	/// <summary>
	/// Static hub holding the active logger, the global level, the debug flag mask and the module
	/// list.
	/// </summary>
	public sealed class LogManager
	{
		// A collection of strings (string list) is defined. Every time a new module (a class representing a module)
		// is created, the name of that module is passed to LogManager.AddModule. The name is added to the Modules list.
		// The purpose of this list is to present the list of all available modules to the user in the debug writer commandline.
		// After a module adds itself to the list by calling AddModule method, the user can enable/disable that module on the fly,
		// during an execution, even before that module has been started by the application.

		/// <summary>
		/// Definition of static Random object. This is reused for retrieving newly generated integers.
		/// </summary>
		static Random m_rnd = new Random();

		/// <summary>
		///  Definition of loggingLevel - used for intelligent filtering of messages internally.
		/// </summary>
		public static LogLevel LogLevel { get; set; }

        /// <summary>
		/// Interface to be implemented by PrxLog objects.
		/// </summary>
		static IPrxLog m_PrxLog = null;

        /// <summary>
        /// The logger can be set only once; later sets are ignored so the first logger stays in
        /// place.
        /// </summary>
        public static IPrxLog PrxLog
        {
            get
            {
                if (m_PrxLog == null)
                {
                    lock (syncObj)
                    {
                        // While no logger is set, every read makes and returns a new uninitialized
                        // file logger, never stored, each with a random name and its own file.
                        if (m_PrxLog == null)
                        {
                            // last ditch efford. We have been given no logger instance by the user. We should now make one with a unique name and dump the callstack.
                            FileLogger fl = new FileLogger("UninitializedLogger-" + m_rnd.Next().ToString());
                            fl.DumpCallStack();
                            return fl;
                        }
                    }
                }
                return m_PrxLog;
            }
            set
            {
                if (m_PrxLog == null)
                {
                    lock (syncObj)
                    {
                        if (m_PrxLog == null)
                        {
                            m_PrxLog = value;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// The method initializes the debug logger that traces through PrxLog.dll.
		/// This method should be the first method to be called by the user, before the user can do any tracing
		/// </summary>
		/// <param name="prefix">The prefix string is put in front of every trace message. 3 character string max.</param>
		public static IPrxLog InitializeDebugLogger(string name, string prefix, Assembly targetAssembly, bool bMainAssembly = false, Action<LogLevel,string> logMessageHandler = null )
		{
			if (targetAssembly == null)
			{
				targetAssembly = Assembly.GetCallingAssembly();
            }

			// The native logger is built even if a logger is already set, in which case it is
			// returned but not made global.
			DebugLogLogger logger = new DebugLogLogger(name, prefix, targetAssembly, bMainAssembly, logMessageHandler );

			LogManager.PrxLog = logger;

			return logger;
		}

		public static IPrxLog InitializeFileLogger(string name)
		{
			FileLogger logger = new FileLogger(name);

			LogManager.PrxLog = logger;

			return logger;
		}

		public static IPrxLog InitializeFileLoggerInTempDirectory( string name )
		{
			FileLogger logger = new FileLogger(name,true);

			LogManager.PrxLog = logger;

			return logger;
		}

		public static IPrxLog InitializeFromIPrxLog(IPrxLog logger)
		{
			LogManager.PrxLog = logger;

			return logger;
		}

		/// <summary>
		/// Only the native logger reads flags from configuration; with any other logger the
		/// defaults are returned unchanged.
		/// </summary>
		public static UInt64 GetDebugLogFilterFlags(string component, UInt64 defaultFlags)
		{
			DebugLogLogger logger = LogManager.PrxLog as DebugLogLogger;

			if (logger != null)
			{
				return logger.GetDebugLogFilterFlags(component, defaultFlags);
			}

			return defaultFlags;
		}

		// The locking object should be a static object that doesn't get garbage
		// collected. If a caller deletes the log object we don't want locks
		// succeeding because the same object has the same hash code.
		static object syncObj = new object();

		static List<string> modules = new List<string>();
		static List<string> enabledModules = new List<string>();

		static UInt64 m_DebugFlags = new UInt64();

		public static  void AddModule(string Module)
		{
			// All module lists share the modules list as one lock so checks and updates on both
			// lists stay consistent.
			lock (modules)
			{
				if (!modules.Contains(Module))
				{
					modules.Add(Module);
				}
			}
		}

		/// <summary>
		/// Enabling or disabling also registers the module, so it can be switched before the module
		/// itself starts.
		/// </summary>
		public static void EnableModule(string Module, bool Enable)
		{
			lock (modules)
			{
				if (!modules.Contains(Module))
				{
					modules.Add(Module);
				}

				if (Enable)
				{
					if (!enabledModules.Contains(Module))
					{
						enabledModules.Add(Module);
					}
				}
				else
				{
					if (enabledModules.Contains(Module))
					{
						enabledModules.Remove(Module);
					}
				}
			}
		}

		public static void RemoveModule(string Module)
		{
			lock (modules)
			{
				if (modules.Contains(Module))
				{
					modules.Remove(Module);
				}

				if (enabledModules.Contains(Module))
				{
					enabledModules.Remove(Module);
				}
			}
		}

		public static bool CheckModule(string Module)
		{
			lock (modules)
			{
				return enabledModules.Contains(Module);
			}
		}

		public static string[] Modules
		{
			get
			{
				lock (modules)
				{
					return modules.ToArray();
				}
			}
		}

		public static bool CheckDebugFlags(UInt64 flags)
		{
			// True when any requested bit is on, e.g. mask 0x300 matches a request of 0x100.
			return ((DebugFlags & flags) != 0);
		}

		public static UInt64 DebugFlags
		{
			get
			{
				return LogManager.m_DebugFlags;
			}

			set
			{
				LogManager.m_DebugFlags = value;
			}
		}
	}
}
