namespace TagHealthTester.Tests
{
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
	}
}
