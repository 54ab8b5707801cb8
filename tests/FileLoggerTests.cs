/*
 * Checks the file logger's output: where the file goes, its name, its header and per-kind tags,
 * how a name already taken in the same second gets a -1 suffix, and that lines stay whole under
 * concurrent writes. Each logger runs in a Fresh AppDomain, so LogManager starts empty and
 * unloading closes the file.
 */
using System;
using System.IO;
using System.Linq;
using Proxy.Interface.Log;
using Xunit;

namespace Proxy.Log.Tests
{
	public class FileLoggerTests
	{
		/// <summary>
		/// Writes one message of each kind; the exception lines carry this method's name, which
		/// AssertLogFile checks.
		/// </summary>
		static void WriteEveryKind(IPrxLog log)
		{
			log.WriteInfo("info {0}", 1);
			log.WriteWarning("warn {0}", 2);
			log.WriteError("error {0}", 3);
			log.WriteDebug("debug {0}", 4);
			log.WriteException(new InvalidOperationException("outer", new ArgumentException("inner")));
		}

		static void AssertLogFile(string file, string name)
		{
			// Names follow machine-name-time.log, with an optional -1 before the extension.
			Assert.Matches("^" + Environment.MachineName + "-" + name + @"-\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d(-1)?\.log$", Path.GetFileName(file));
			string text = File.ReadAllText(file);
			Assert.Contains("[HDR ] ---------- Starting Log for Process ID", text);
			Assert.Contains("[HDR ] Computer Name = " + Environment.MachineName, text);
			Assert.Contains("[INFO] info 1", text);
			Assert.Contains("[WARN] warn 2", text);
			Assert.Contains("[ERR ] error 3", text);
			Assert.Contains("[DEBG] debug 4", text);
			Assert.Contains("[EXCP] WriteEveryKind: Exception outer generated: System.InvalidOperationException", text);
			Assert.Contains("[EXCP] WriteEveryKind: InnerException inner generated: System.ArgumentException", text);
		}

		[Fact]
		public void InitializeFileLoggerWritesInTheRegistryFolder()
		{
			// LogFolder points LogFilePath at an empty folder, so exactly one file should appear
			// there.
			string dir = LogFolder.Use(() => Fresh.Run(() => WriteEveryKind(LogManager.InitializeFileLogger("Configured"))));
			AssertLogFile(Assert.Single(Directory.GetFiles(dir)), "Configured");
			Directory.Delete(dir, true);
		}

		[Fact]
		public void InitializeFileLoggerInTempDirectoryNumbersATakenName()
		{
			string name = "Temp-" + Guid.NewGuid().ToString("N");
			// Both loggers start in the same second, so the second one finds the name taken.
			while (DateTime.Now.Millisecond > 500) { }
			Fresh.Run(() =>
			{
				string same = (string)Fresh.Input;
				WriteEveryKind(LogManager.InitializeFileLoggerInTempDirectory(same));
				WriteEveryKind(LogManager.InitializeFileLoggerInTempDirectory(same));
			}, name);
			// The test expects exactly two files: one with the plain name and one with -1
			// appended.
			string[] files = Directory.GetFiles(Path.GetTempPath(), "*-" + name + "-*.log").OrderBy(f => f).ToArray();
			Assert.Equal(2, files.Length);
			Assert.EndsWith("-1.log", files[1]);
			Assert.Equal(files[0], files[1].Replace("-1.log", ".log"));
			foreach (string file in files)
			{
				AssertLogFile(file, name);
				File.Delete(file);
			}
		}

		[Fact]
		public void FileLoggerKeepsEachLineWholeWhenThreadsShareIt()
		{
			string name = "Threads-" + Guid.NewGuid().ToString("N");
			Fresh.Run(() =>
			{
				IPrxLog log = LogManager.InitializeFileLoggerInTempDirectory((string)Fresh.Input);
				// Makes 4000 writes from pool threads, and each must come out as one full line.
				System.Threading.Tasks.Parallel.For(0, 4000, i => log.WriteInfo("line {0} of four thousand", i));
			}, name);
			string file = Assert.Single(Directory.GetFiles(Path.GetTempPath(), "*-" + name + "-*.log"));
			// Header lines are dropped so that only the 4000 messages are counted.
			string[] lines = File.ReadAllLines(file).Where(l => !l.Contains("[HDR ]")).ToArray();
			File.Delete(file);
			Assert.Equal(4000, lines.Length);
			Assert.All(lines, l => Assert.Matches(@"^\d\d~\d\d:\d\d:\d\d\.\d{3} \[ *\d+\] \[INFO\] line \d+ of four thousand$", l));
		}
	}
}
