using System;
using System.IO;
using System.Threading;
using Proxy.Interface.Log;
using Microsoft.Win32;

namespace Proxy.Log
{
	/// <summary>
	/// Writes each message as a timestamped line to its own log file, flushed after every write.
	/// </summary>
	public class FileLogger : IPrxLog
	{
		private TextWriter logWriter;
		private string fileNameBase;

		public FileLogger( string FileNameBase )
		{
			fileNameBase = FileNameBase;

			OpenLogFile(null);
		}

		/// <summary>
		/// When installerLogInTempDirectory is true the file goes to the user temp folder instead
		/// of the configured log folder.
		/// </summary>
		public FileLogger( string FileNameBase, bool installerLogInTempDirectory )
		{
			fileNameBase = FileNameBase;

			OpenLogFile(installerLogInTempDirectory ? Path.GetTempPath() : null );
		}

		~FileLogger()
		{
			CloseLogFile();
		}

		// IPrxLog
		public IntPtr LoggerContext { set; get; }
		public void WriteError(string module, int threadId, string format, params object[] arguments) { WriteError( format, arguments ); }
		public void WriteWarning(string module, int threadId, string format, params object[] arguments) { WriteWarning( format, arguments ); }
		public void WriteDebug(string module, int threadId, string format, params object[] arguments) { WriteDebug( format, arguments ); }
		public void WriteInfo(string module, int threadId, string format, params object[] arguments) { WriteInfo( format, arguments ); }
		public void WriteException(string module, int threadId, Exception ex) { WriteException( ex ); }

		private string LinePrefix()
		{
			// Only the day of month appears, not month or year; the file name carries the full
			// date. Thread id is right-aligned in four columns.
			DateTime n = DateTime.Now;
			return 
				string.Format("{0:dd}~{0:HH}:{0:mm}:{0:ss}.{0:fff} [{1,4:d}]", 
				n, Thread.CurrentThread.ManagedThreadId);
		}

		// IPrxLog
		public void WriteError(string format, params object[] arguments)
		{
			logWriter.WriteLine(LinePrefix() + " [ERR ] " + string.Format(format, arguments));
		}

		// IPrxLog
		public void WriteInfo(string format, params object[] arguments)
		{
			logWriter.WriteLine(LinePrefix() + " [INFO] " + string.Format(format, arguments));
		}

		// IPrxLog
		public void WriteWarning(string format, params object[] arguments)
		{
			logWriter.WriteLine(LinePrefix() + " [WARN] " + string.Format(format, arguments));
		}

		// IPrxLog
		public void WriteException(Exception ex)
		{
			DumpException("Exception", ex);
			// Writes the outer exception, then each inner exception in turn until the chain ends.
			for (Exception exInner = ex.InnerException; exInner != null; exInner = exInner.InnerException)
			{
				DumpException("InnerException", exInner);
			}
		}

		// IPrxLog
		public void WriteDebug(string format, params object[] arguments)
		{
			logWriter.WriteLine(LinePrefix() + " [DEBG] " + string.Format(format, arguments));
		}

		// Rather this log instance is logging trace output at a certain level.
		// This allows modules that try to pre-format optional debug messages
		// to check this before trying to do it.
		public bool IsLogLevelEnable(LogLevel level)
		{
			// FileLogger doesn't support these checks,
			// Defer to higher levels.
			return true;
		}

		private void OpenLogFile(string outputDirectory)
		{
			string logFilePath;

			DateTime now = DateTime.Now;

			int retryCount = 0;

			string directory = String.IsNullOrEmpty( outputDirectory ) ? GetLogFilePath() : outputDirectory;

			// Ignore exceptions if directory already exists.
			try { Directory.CreateDirectory(directory); } catch (Exception) { }

			// Name is machine-base-date-time.log; a name already taken gets -1 up to -9 appended,
			// and the tenth failure goes to the caller.
			logFilePath = string.Format("{0}\\{3}-{2}-{1:yyyy-MM-dd}-{1:HH-mm-ss}.log",
				directory, now, fileNameBase, Environment.MachineName);
			FileStream logFile = null;
			do
			{
				try
				{
					// CreateNew with no sharing ensures two loggers started in the same second
					// never write one file.
					logFile = new FileStream(logFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
				}
				catch (IOException)
				{
					retryCount++;
					if (retryCount == 10)
						throw;
					logFilePath = string.Format("{0}\\{3}-{2}-{1:yyyy-MM-dd}-{1:HH-mm-ss}-{4}.log",
						directory, now, fileNameBase, Environment.MachineName, retryCount);
				}
			} while (logFile == null && retryCount < 10);

			if (logFile != null)
			{
				// AutoFlush keeps the file complete if the process stops without closing it; the
				// synchronized wrapper keeps lines whole when several threads share this logger.
				logWriter = TextWriter.Synchronized(new StreamWriter(logFile) { AutoFlush = true });
			}
			
			if (logWriter != null)
			{
				logWriter.WriteLine(LinePrefix() + " [HDR ] " + string.Format("---------- Starting Log for Process ID {0} (0x{0:x}) ----------", System.Diagnostics.Process.GetCurrentProcess().Id));
				logWriter.WriteLine(LinePrefix() + " [HDR ] " + string.Format("Current Date/Time = {0:F}", DateTime.Now));
				logWriter.WriteLine(LinePrefix() + " [HDR ] " + string.Format("Executable path = {0}", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName));
				logWriter.WriteLine(LinePrefix() + " [HDR ] " + string.Format("Executable version = {0}", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.FileVersion));
				logWriter.WriteLine(LinePrefix() + " [HDR ] " + string.Format("Computer Name = {0}", Environment.MachineName));
				logWriter.WriteLine(LinePrefix() + " [HDR ] ----------");
			}
		}

		/// <summary>
		/// Reads LogFilePath from the 64-bit registry view even in a 32-bit process; any registry
		/// error falls back to the default folder.
		/// </summary>
		private string GetLogFilePath()
		{
			string path = null;
			// Try to use the directory given by the named value LogFilePath of the
			// logging defaults key, read from the 64-bit view of HKLM.
			try
			{
				RegistryKey HKLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
				if (HKLM != null)
				{
					RegistryKey Key = HKLM.OpenSubKey(@"SOFTWARE\Proxy Networks, Inc.\Proxy v10\Logging\Default");
					if (Key != null)
					{
						// If name LogFilePath is found, use its path (ignore if error)
						object val = Key.GetValue("LogFilePath");
						Key.Close();
						if (val != null)
						{
							path = val.ToString();
						}
					}
					HKLM.Close();
				}
			}
			catch (Exception) { }
			// If LogFilePath isn't found, default to C:\ProgramData\RalvoDex,
			// creating the directory if needed.
			if (path == null)
			{
				path = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
					"RalvoDex");
				Directory.CreateDirectory(path);
			}
			return path;
		}

		private void CloseLogFile()
		{
			if (logWriter != null)
			{
				try { logWriter.Close(); } catch (Exception) { }
				logWriter = null;
			}
		}

		private void DumpException(string Caption, Exception exc)
		{
			string message = string.Format(
				"{0}: {1} {2} generated: {3}\nCall stack:\n{4}",
				FindCallingMethod(), Caption, exc.Message, exc.GetType().FullName, exc.StackTrace);
			logWriter.WriteLine(LinePrefix() + " [EXCP] " + message);
		}

		private string FindCallingMethod()
		{
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			System.Diagnostics.StackFrame[] sfArray = st.GetFrames();
			foreach (System.Diagnostics.StackFrame f in sfArray)
			{
				// Returns the first stack frame outside this class, which is the caller that
				// logged the exception.
				if (f.GetMethod().DeclaringType != GetType())
					return f.GetMethod().Name;
			}
			return "*****";
		}

		public void DumpCallStack()
		{
			int i = 0;
			logWriter.WriteLine(LinePrefix() + " --[CALLSTACK]--");

			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
			System.Diagnostics.StackFrame[] sfArray = st.GetFrames();
			foreach (System.Diagnostics.StackFrame f in sfArray)
			{
				// The prefix is joined to the format string, so the format items follow it.
				logWriter.WriteLine(LinePrefix() + " {0} = {1} - {2}", i++, f.GetMethod().Module, f.GetMethod().Name);
			}
		}
	}
}
