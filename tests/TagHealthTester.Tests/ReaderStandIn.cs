/*
 * Starts a Python script in a separate process, giving it a file of tag lines and a fresh path,
 * and runs one TagTester scan on a worker thread that collects every line the tester reports.
 * Build ReaderStandIn first: its Port is what ScanRun opens. ScanRun's event handlers and its
 * worker share Lines and m_Stopped. Tests poll WaitForLine while the scan runs and call Result
 * once to wait for the end, then disposing ReaderStandIn kills the script and deletes both files.
 */
namespace TagHealthTester.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;
	using Xunit;

	/// <summary>
	/// Runs stubs/rs485_reader.py in its own process on a tag file, linked to a fresh path under
	/// /tmp.
	/// </summary>
	sealed class ReaderStandIn : IDisposable
	{
		/// <summary>
		/// The "N" format gives 32 hex digits with no hyphens, so each instance gets its own path
		/// under /tmp.
		/// </summary>
		public readonly string Port = "/tmp/tht-" + Guid.NewGuid().ToString("N");
		private readonly string m_sTagFile = Path.GetTempFileName();
		private readonly Process m_Reader;

		public ReaderStandIn(params string[] l_asTagLines)
		{
			File.WriteAllLines(m_sTagFile, l_asTagLines);
			string l_sDir = AppDomain.CurrentDomain.BaseDirectory;
			// Climbs from the test binary folder, one parent at a time, until it reaches a folder
			// that holds stubs.
			while (!Directory.Exists(Path.Combine(l_sDir, "stubs"))) {
				l_sDir = Path.GetDirectoryName(l_sDir.TrimEnd('/'));
			}
			ProcessStartInfo l_StartInfo = new ProcessStartInfo("python3",
				Path.Combine(l_sDir, "stubs", "rs485_reader.py") + " " + m_sTagFile + " " + Port);
			l_StartInfo.UseShellExecute = false;
			l_StartInfo.RedirectStandardOutput = true;
			m_Reader = Process.Start(l_StartInfo);
			// Blocks until the script writes its first output line, so the constructor returns
			// only after the script has started.
			m_Reader.StandardOutput.ReadLine();
		}

		public void Dispose()
		{
			m_Reader.Kill();
			m_Reader.WaitForExit();
			File.Delete(Port);
			File.Delete(m_sTagFile);
		}
	}

	/// <summary>
	/// One TagTester run on a worker thread, started as FrmMain starts it, with its events
	/// collected.
	/// </summary>
	sealed class ScanRun
	{
		public readonly TagTester Tester = new TagTester();
		public readonly List<string> Lines = new List<string>();
		private readonly ManualResetEvent m_Stopped = new ManualResetEvent(false);
		private Exception m_Error;

		public ScanRun(string l_sPort, int l_iApparelType, params int[] l_aiAntAddr)
		{
			// Handlers run on the scanning thread, so every access to Lines takes its lock.
			Tester.OutputConsole += (l_sText, l_bClear) => { lock (Lines) Lines.Add(l_sText); };
			Tester.TagTesterStopped += () => m_Stopped.Set();
			TagTester.StartTestApparelParms l_Parms = new TagTester.StartTestApparelParms();
			l_Parms.ComPortString = l_sPort;
			l_Parms.SrcAddr = 1;
			l_Parms.AntAddr = l_aiAntAddr;
			l_Parms.ApparelType = l_iApparelType;
			Thread l_Worker = new Thread(() => {
				try {
					Tester.StartTestApparel(l_Parms);
				} catch (Exception l_Exception) {
					m_Error = l_Exception;
				}
				// Set after a throw as well, so Result reports m_Error at once instead of waiting
				// out its 20 s.
				m_Stopped.Set();
			});
			l_Worker.IsBackground = true;
			l_Worker.Start();
		}

		public void WaitForLine(string l_sStart)
		{
			// 200 polls at 50 ms give about 10 s before the test fails.
			for (int i = 0; i < 200; i++) {
				lock (Lines) {
					if (Lines.Exists(l_sLine => l_sLine.StartsWith(l_sStart))) return;
				}
				Thread.Sleep(50);
			}
			Assert.Fail("no line " + l_sStart + " in: " + string.Join(" | ", Lines));
		}

		/// <summary>
		/// Waits for the stopped event and returns the lines from "Test completed" or "Test
		/// interrupted" on.
		/// </summary>
		public string[] Result()
		{
			Assert.True(m_Stopped.WaitOne(20000), "no stopped event");
			Assert.Null(m_Error);
			// The first line starting with "Test " opens the result block; the lines before it are
			// progress.
			int l_iFirst = Lines.FindIndex(l_sLine => l_sLine.StartsWith("Test "));
			Assert.True(l_iFirst >= 0, string.Join(" | ", Lines));
			return Lines.GetRange(l_iFirst, Lines.Count - l_iFirst).ToArray();
		}
	}
}
