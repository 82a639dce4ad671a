namespace TagHealthTester.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Windows.Forms;
	using Xunit;

	/// <summary>
	/// Every test that builds a form or control runs in this one collection, since FrmMain's
	/// single-instance check allows one FrmMain at a time.
	/// </summary>
	[CollectionDefinition("Forms", DisableParallelization = true)]
	public class FormsCollection
	{
	}

	[Collection("Forms")]
	public class StartTests
	{
		[Fact]
		public void SavedApparelTypeComesBackSelected()
		{
			Properties.Settings.Default.ApparelType = 2;
			using (FrmMain l_FrmMain = new FrmMain()) {
				Assert.True(((AnimatedPictureBox)l_FrmMain.Controls["DlgAnimPicBoxHardHat"]).Selected);
				foreach (string l_sName in new string[] {"DlgAnimPicBoxYellowVest", "DlgAnimPicBoxOrangeVest",
				                                         "DlgAnimPicBoxDetectionDome", "DlgAnimPicBoxBapTag",
				                                         "DlgAnimPicBoxAssetTag"}) {
					Assert.False(((AnimatedPictureBox)l_FrmMain.Controls[l_sName]).Selected);
				}
			}
		}

		[Fact]
		public void InstallSwitchRunsInstallerAndExits()
		{
			// The switch ends the process, so the program runs in its own; tests/run puts
			// stubs/msiexec.exe at /msiexec.exe.
			ProcessStartInfo l_StartInfo = new ProcessStartInfo("mono",
				"\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TagHealthTester.exe") +
				"\" \"/u=\\\"/tmp/my setup.msi\\\"\"");
			l_StartInfo.UseShellExecute = false;
			l_StartInfo.RedirectStandardOutput = true;
			using (Process l_Program = Process.Start(l_StartInfo)) {
				string l_sOutput = l_Program.StandardOutput.ReadToEnd();
				l_Program.WaitForExit();
				Assert.Contains("msiexec.exe stand-in: /i /tmp/my setup.msi", l_sOutput);
				Assert.Equal(0, l_Program.ExitCode);
			}
		}
	}
}
