/*
 * Runs TagTester scans against the Python reader process through ReaderStandIn and ScanRun, and
 * judges each run by the lines from "Test completed" or "Test interrupted" on. Some runs end by
 * themselves. Others are ended by spinning on TimeoutTestApparel or StopTestApparel until it
 * returns true, after waiting for a progress line. Vest14 builds the tag file for the vest cases.
 * The last test checks RFID_RS485.RightShiftArray on a short byte array.
 */
namespace TagHealthTester.Tests
{
	using System.Collections.Generic;
	using System.Threading;
	using Xunit;

	public class TagTesterTests
	{
		/// <summary>
		/// The tag file lines of a 14-tag vest (tag type 1, apparel type 1, class 2) on antenna 5,
		/// without the given positions.
		/// </summary>
		private static string[] Vest14(params int[] l_aiMissing)
		{
			List<string> l_Lines = new List<string>();
			for (int l_iPos = 1; l_iPos <= 14; l_iPos++) {
				if (System.Array.IndexOf(l_aiMissing, l_iPos) < 0) {
					// The last byte is the position in two hex digits, e.g. position 10 gives "5 2
					// 010100420001230A ext=0001".
					l_Lines.Add(string.Format("5 2 01010042000123{0:X2} ext=0001", l_iPos));
				}
			}
			// A bare line for antenna 6, the second antenna these vest tests pass to ScanRun.
			l_Lines.Add("6");
			return l_Lines.ToArray();
		}

		[Theory]
		[InlineData(new int[0])]
		[InlineData(new int[] {1, 9})]
		public void VestWithEveryPositionReadOrCompensatedPasses(int[] l_aiMissing)
		{
			using (ReaderStandIn l_Reader = new ReaderStandIn(Vest14(l_aiMissing))) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 5, 6);
				Assert.Equal(new string[] {"Test completed", "Vest (14 tag) test results:", "PASS: 100%"},
				             l_Run.Result());
				// The reported ID ends in 00, not in the position byte of any tag line.
				Assert.Contains("Vest (14 tag) tag ID found: 0101004200012300", l_Run.Lines);
			}
		}

		[Fact]
		public void VestPassesWhenTheReaderLeavesNextBatchRequestsUnanswered()
		{
			// Antenna 5 answers a scan with 7 of its 14 tags and then no request for the rest.
			List<string> l_Lines = new List<string>(Vest14());
			// An extra line for antenna 5 on top of the full 14-tag file.
			l_Lines.Add("5 quiet-next");
			using (ReaderStandIn l_Reader = new ReaderStandIn(l_Lines.ToArray())) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 5, 6);
				Assert.Equal(new string[] {"Test completed", "Vest (14 tag) test results:", "PASS: 100%"},
				             l_Run.Result());
			}
		}

		[Fact]
		public void VestMissingUncoveredPositionsFailsAtTimeoutWithPartialHealth()
		{
			using (ReaderStandIn l_Reader = new ReaderStandIn(Vest14(13, 14))) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 5, 6);
				l_Run.WaitForLine("Vest (14 tag) tag ID found");
				// Gives the scan time to read more tags before it is timed out.
				Thread.Sleep(300);
				// Spins until the tester accepts the timeout; Result then waits for the stopped
				// event.
				while (!l_Run.Tester.TimeoutTestApparel()) {}
				Assert.Equal(new string[] {"Test completed", "Vest (14 tag) test results:", "FAIL: 85%"},
				             l_Run.Result());
			}
		}

		[Fact]
		public void StopDuringScanInterruptsWithPartialResults()
		{
			using (ReaderStandIn l_Reader = new ReaderStandIn(Vest14(13, 14))) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 5, 6);
				l_Run.WaitForLine("Vest (14 tag) tag ID found");
				// Spins until the stop is accepted, so the scan ends with partial results.
				while (!l_Run.Tester.StopTestApparel()) {}
				Assert.Equal(new string[] {"Test interrupted", "Vest (14 tag) partial test results:", "FAIL: 85%"},
				             l_Run.Result());
			}
		}

		[Theory]
		[InlineData("E001,8001,0400,0001", "PASS: 100%")]
		[InlineData("E001,8001,0200,0001", "FAIL: 0%")]
		public void BapTagPassesOnlyWhenDatasetZeroMatchesTheChecks(string l_sWords, string l_sResult)
		{
			// The two cases differ only in the third word of dataset 0, 0400 against 0200.
			using (ReaderStandIn l_Reader = new ReaderStandIn("5 2 0204004200012301 d0=" + l_sWords)) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeBAPTag, 5);
				l_Run.WaitForLine("BAP Tag tag ID found: 0204004200012300");
				Thread.Sleep(300);
				while (!l_Run.Tester.TimeoutTestApparel()) {}
				Assert.Equal(new string[] {"Test completed", "BAP Tag test results:", l_sResult}, l_Run.Result());
			}
		}

		[Fact]
		public void OnlyAnotherItemTypeGivesNoApparelFound()
		{
			// These IDs begin 0102 rather than the 0101 of Vest14, so none of them is a vest tag.
			using (ReaderStandIn l_Reader = new ReaderStandIn("5 2 0102004200012301", "5 2 0102004200012302",
			                                                  "5 2 0102004200012303", "5 2 0102004200012304")) {
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 5);
				l_Run.WaitForLine("Communicating on serial port");
				Thread.Sleep(500);
				while (!l_Run.Tester.TimeoutTestApparel()) {}
				Assert.Equal(new string[] {"Test completed", "No apparel found"}, l_Run.Result());
			}
		}

		[Fact]
		public void SilentAntennaTimesOutAndTheNextAntennaIsTried()
		{
			using (ReaderStandIn l_Reader = new ReaderStandIn(Vest14())) {
				// The tag file holds only antenna 5 lines, so antenna 7 is tried first and gets no
				// answer, and antenna 5 then yields the full vest.
				ScanRun l_Run = new ScanRun(l_Reader.Port, TagTester.ApparelTypeVest14, 7, 5);
				Assert.Equal(new string[] {"Test completed", "Vest (14 tag) test results:", "PASS: 100%"},
				             l_Run.Result());
				Assert.Contains("ERR: Communications timeout -- Antenna RS485 address: 7", l_Run.Lines);
			}
		}

		[Fact]
		public void MissingPortReportsCannotOpenAndStopsCleanly()
		{
			// No file exists at this path, so opening the port fails.
			ScanRun l_Run = new ScanRun("/tmp/tht-no-such-port", TagTester.ApparelTypeVest14, 5);
			l_Run.WaitForLine("ERR: Cannot open RS485 port -- Antenna RS485 address: 5");
			while (!l_Run.Tester.StopTestApparel()) {}
			Assert.Equal(new string[] {"Test interrupted", "No apparel found"}, l_Run.Result());
		}

		[Fact]
		public void RightShiftArrayShiftsTheWholeBitString()
		{
			byte[] l_abArray = {0xAB, 0xCD, 0xEF};
			Assert.True(new RFID_RS485(1, 0).RightShiftArray(l_abArray, 10));
			// Byte 0 is the most significant: 0xABCDEF shifted right 10 bits is 0x002AF3, zeros
			// entering at the left and the low 10 bits dropped.
			Assert.Equal(new byte[] {0x00, 0x2A, 0xF3}, l_abArray);
		}
	}
}
