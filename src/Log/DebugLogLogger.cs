using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

using Proxy.Interface.Log;

namespace Proxy.Log
{
	/// <summary>
	/// Logger that forwards every message to the native PrxLog.dll and, if given, to a host
	/// callback; it does no level or flag filtering of its own.
	/// </summary>
	internal class DebugLogLogger : IPrxLog
	{
		[DllImport( "kernel32.dll" )]
		private static extern IntPtr LoadLibrary( string dllToLoad );

		[DllImport( "kernel32.dll" )]
		private static extern IntPtr GetModuleHandle( string moduleName );

		/// <summary>
		/// The PrxLog.dll imports resolve against whichever copy is already loaded in the process,
		/// so the constructor must load the right one before any of these are called.
		/// </summary>
		[DllImport( "PrxLog.dll", EntryPoint = "PrxLogInitializeApplicationW", ExactSpelling = true, SetLastError = true )]
		private static extern void PrxLogInitializeApplication(
			[MarshalAs( UnmanagedType.LPWStr )]
			String szApplicationName,
			[MarshalAs( UnmanagedType.LPArray )]
			UInt16[] wVersion
		);

		[DllImport( "PrxLog.dll", EntryPoint = "PrxLogInitializeComponentW", ExactSpelling = true, SetLastError = true )]
		private static extern void PrxLogInitializeComponent(
			[MarshalAs( UnmanagedType.LPWStr )]
			String szComponentName,
			[MarshalAs( UnmanagedType.LPArray )]
			UInt16[] wVersion,
			IntPtr hInstance
		);

		[DllImport( "PrxLog.dll", EntryPoint = "PrxLogWritePreformattedW", ExactSpelling = true, SetLastError = true )]
		private static extern void PrxLogWriteEntry(
			[MarshalAs( UnmanagedType.LPWStr )]
			String szComponentPrefix,
			UInt32 dwCode,
			[MarshalAs( UnmanagedType.LPWStr )]
			String szMessage
		);

		[DllImport( "PrxLog.dll", EntryPoint = "PrxLogGetLogFilterFlagsW", ExactSpelling = true, SetLastError = true )]
		private static extern UInt32 PrxLogGetLogFilterFlags(
			[MarshalAs( UnmanagedType.LPWStr )]
			String szComponent
		);
		
		private string m_name;
		private string m_prefix;

		/// <summary>
		/// Returns fileName placed in the folder of the registered in-process server, or null when
		/// the key or its default value is missing or empty.
		/// </summary>
		private static string FindDrareRaDirectory( string fileName )
		{
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey( @"CLSID\{F632313B-2910-11E2-A0AC-005056C00008}\InprocServer32" );
			if (key != null)
			{
				// The default value of the registry key is the path to the drareranet.dll.
				string path = key.GetValue(null)?.ToString();
				key.Close();
				if (path != null && path.Length != 0)
				{
					// Remove the file name and concat the fileName passed to this method.
					path = path.Substring(0, path.LastIndexOf('\\') + 1);
					path = Path.Combine( path, fileName );
					return path;
				}
			}
			return null;
		}

        System.Action<LogLevel, string> m_LogMessageHandler;

        /// <summary>
        /// Loads PrxLog.dll when needed, registers the name and version with it, and logs the
        /// identity lines; prefix must not be null.
        /// </summary>
        public DebugLogLogger( string name, string prefix, System.Reflection.Assembly Assembly, bool bMainAssembly, System.Action<LogLevel, string> logMessageHandler )
		{
            string loadedFrom = null;

            // If we didn't load PRXLOG.DLL to match the DrareRaNet.DLL bitness, then resort to
            // Super Crazy Loading Logic to try to find correct PRXLOG.DLL bitness.
            if( IntPtr.Zero == DebugLogLogger.GetModuleHandle( "PRXLOG.DLL" ) )
            {
                // First, try loading PRXLOG.DLL that is side-by-side with this app (or product)
                loadedFrom = Assembly.Location;
                // Assembly.Location is empty for assemblies loaded from bytes, in which case this
                // leaves a bare "PrxLog.dll" that the normal DLL search resolves.
                loadedFrom = loadedFrom.Substring( 0, loadedFrom.LastIndexOf( '\\' ) + 1);
                loadedFrom = Path.Combine(loadedFrom, "PrxLog.dll");
                if (DebugLogLogger.LoadLibrary( loadedFrom ) == IntPtr.Zero)
                {
                    // Second, try to find PrxLog.dll based on registered location of drareranet.dll.
                    loadedFrom = FindDrareRaDirectory("PrxLog.dll");
                    // With && binding tighter than ||, a null result goes straight to the install
                    // folder, while a non-empty path is tried first and only a failed load falls
                    // through.
                    if (loadedFrom == null || loadedFrom.Length != 0 && DebugLogLogger.LoadLibrary(loadedFrom) == IntPtr.Zero)
                    {
                        // Third, assume it is in the install location
                        if (Environment.Is64BitProcess)
                        {
                            loadedFrom = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles );
                        }
                        else
                        {
                            loadedFrom = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86 );
                        }
                        // The install folder matches process bitness: the 64-bit common files
                        // folder for a 64-bit process, the x86 one otherwise.
                        loadedFrom = Path.Combine(loadedFrom, "Proxy Networks\\SDKv10\\PrxLog.dll" );
                        DebugLogLogger.LoadLibrary( loadedFrom );
                    }
                }
            }

			// Version parts are cast to 16 bits; an unset Build or Revision is -1 and becomes
			// 65535.
			Version v = Assembly.GetName().Version;
			UInt16[] ver = new UInt16[4];
			ver[0] = (UInt16)v.Major;
			ver[1] = (UInt16)v.Minor;
			ver[2] = (UInt16)v.Build;
			ver[3] = (UInt16)v.Revision;

			m_name = name;
			// Pads short prefixes to at least three characters; longer ones are passed unchanged.
			m_prefix = prefix.PadRight( 3 );

            m_LogMessageHandler = logMessageHandler;

			// The main assembly registers as the application, any other as a component with no
			// module handle.
			if (bMainAssembly)
			{
				PrxLogInitializeApplication( m_name, ver );
			}
			else
			{
				PrxLogInitializeComponent( m_name, ver, IntPtr.Zero );
			}

			// These log statements aren't guarded by anything because we want to know
			// for sure that the module and version are being loaded and identified.
			if (bMainAssembly)
			{
                WriteInfo( "Main Assembly FullName = {0}", Assembly.FullName );
                WriteInfo( "Main Assembly CodeBase = {0}", Assembly.CodeBase );
				WriteInfo( "AssemblyName Version   = {0}", Assembly.GetName().Version.ToString() );
				WriteInfo( "Framework ImageRuntimeVersion = {0}", Assembly.ImageRuntimeVersion );
			}
            // loadedFrom stays null when PRXLOG.DLL was already in the process, so this line only
            // appears when this constructor did the search.
            if( null != loadedFrom )
            {
                WriteInfo( "Loaded PRXLOG.DLL from {0}", loadedFrom );
            }
		}

		~DebugLogLogger()
		{
		}
		// IPrxLog
		public IntPtr LoggerContext { set; get; }
		public void WriteError(string module, int threadId, string format, params object[] arguments) { WriteError( format, arguments ); }
		public void WriteWarning(string module, int threadId, string format, params object[] arguments) { WriteWarning( format, arguments ); }
		public void WriteDebug(string module, int threadId, string format, params object[] arguments) { WriteDebug( format, arguments ); }
		public void WriteInfo(string module, int threadId, string format, params object[] arguments) { WriteInfo( format, arguments ); }
		public void WriteException(string module, int threadId, Exception ex) { WriteException( ex ); }

		// DebugLogLogger
		public UInt64 GetDebugLogFilterFlags(string component, UInt64 defaultFlags)
		{
			UInt32 lowFlags;
			UInt32 highFlags;
			UInt64 flags = 0;

			// The component's 64 flags are split over two native lookups: the name itself gives
			// the low 32 bits and name + "Ex" the high 32.
			lowFlags = PrxLogGetLogFilterFlags(component);
			highFlags = PrxLogGetLogFilterFlags(component + "Ex");

			// If no low flags are set, the result is 0 even when high flags or defaultFlags exist.
			if (lowFlags != 0)
			{
				// For example low 0x00000100 and high 0x1 give 0x0000000100000100.
				flags = ((UInt64)highFlags << 32) | lowFlags;
				// Normally we require each Module's logger to explicitly enable the flags it wants 
				// by specifying them in the registry. However, we don't want that explicit enabling 
				// to affect the AlwaysOn flags which were passed in via the defaultFlags parameter.
				// If the low flags are equal to those of AlwaysOn then simply or the defaultFlags
				// with the registry setting we got.
				if (PrxLogGetLogFilterFlags("AlwaysOn") == lowFlags)
				{
					flags |= defaultFlags;
				}
			}

			return flags;
		}

		private void WriteLine(LogLevel level, string msgPrefix, string format, params object[] arguments)
		{
			string msgWithPrefix;
			// Text is only run through String.Format when arguments are given, so a plain message
			// may hold literal braces.
			if (arguments != null && arguments.Length != 0)
			{
				// This is a format string.
				msgWithPrefix = msgPrefix + String.Format(format, arguments);
			}
			else
			{
				msgWithPrefix = msgPrefix + format;
			}
			DebugLogLogger.PrxLogWriteEntry(m_prefix, (UInt32)level, msgWithPrefix);

            // Log message to host if a callback was defined.
            if( null != m_LogMessageHandler )
            {
                m_LogMessageHandler( level, msgWithPrefix );
            }
        }

		// IPrxLog
		public void WriteError(string format, params object[] arguments)
		{
            WriteLine( LogLevel.DebugError, "ERROR: ", format, arguments );
		}

		// IPrxLog
		public void WriteInfo(string format, params object[] arguments)
		{
            WriteLine( LogLevel.DebugInfo, "", format, arguments );
        }

		// IPrxLog
		public void WriteWarning(string format, params object[] arguments)
		{
            WriteLine( LogLevel.DebugWarn, "WARNING: ", format, arguments );
        }

		// IPrxLog
		public void WriteException(Exception ex)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.AppendFormat("Type: {0}{1}Message: {2}{3}Call Stack: {4}",
				ex.GetType().FullName, Environment.NewLine, ex.Message,
				Environment.NewLine, ex.StackTrace);
			// Flatten pulls nested aggregate exceptions into one list so every inner exception is
			// listed once, at one level.
			if (ex is AggregateException)
			{
				AggregateException ae = ((AggregateException) ex).Flatten();
				
				sb.AppendFormat("{0} Inner Exception(s){1}",
					Environment.NewLine, Environment.NewLine);
				
				foreach (Exception ie in ae.InnerExceptions)
				{
					sb.AppendFormat("  Type: {0}{1}  Message: {2}",
						ie.GetType().Name, Environment.NewLine, ie.Message);
				}
			}
			else if (ex.InnerException != null)
			{
				sb.AppendFormat("{0} Inner Exception(s) {1}",
					Environment.NewLine, Environment.NewLine);
				
				sb.AppendFormat("Type: {0}{1}Message: {2}",
					ex.InnerException.GetType().Name,
					Environment.NewLine, ex.InnerException.Message);
				
				if (ex.InnerException.InnerException != null)
				{
					sb.AppendFormat("Type: {0}{1}Message: {2}",
						ex.InnerException.InnerException.GetType().Name,
						Environment.NewLine, ex.InnerException.InnerException.Message);
				}
			}
			// No arguments are passed, so braces in exception text are not treated as format
			// items.
			WriteLine( LogLevel.DebugError, "EXCEPTION: ", sb.ToString() );
		}

		// IPrxLog
		public void WriteDebug(string format, params object[] arguments)
		{
            WriteLine( LogLevel.DebugDebug, "", format, arguments );
        }

		// Rather this log instance is logging trace output at a certain level.
		// This allows modules that try to pre-format optional debug messages
		// to check this before trying to do it.
		public bool IsLogLevelEnable(LogLevel level)
		{
			// DebugLogger doesn't support these checks,
			// Defer to higher levels.
			return true;
		}
	
	} // end of class DebugLogLogger
} // end of namespace Proxy.Log
