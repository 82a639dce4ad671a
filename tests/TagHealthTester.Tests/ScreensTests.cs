/*
 * Drives the program's forms and controls without real input, by invoking their protected On*
 * handlers through reflection with built mouse, paint and closing arguments. Clicks are raised on
 * the form at the center of a child's bounds, so the form's own hit testing picks the child. The
 * tests check apparel selection and its saved setting, the right arrow's rotation of pictures,
 * settings picks, shutdown dialog pictures, message box scrolling, gauge painting and the
 * countdown floor. Private state is read through FieldInfo, or through fields the tests can reach
 * directly.
 */
namespace TagHealthTester.Tests
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;
	using Xunit;

	[Collection("Forms")]
	public class ScreensTests
	{
		/// <summary>
		/// Order matters: after one right-arrow click each picture must sit where the picture
		/// before it in this list was, and the first where the last was.
		/// </summary>
		private static readonly string[] m_asApparel = {"DlgAnimPicBoxYellowVest", "DlgAnimPicBoxOrangeVest",
		                                                "DlgAnimPicBoxHardHat", "DlgAnimPicBoxDetectionDome",
		                                                "DlgAnimPicBoxBapTag", "DlgAnimPicBoxAssetTag"};

		/// <summary>
		/// A 1 x 1 GIF of three frames, each one orange (200, 100, 50) pixel.
		/// </summary>
		private static readonly byte[] m_abThreeFrameGif = Convert.FromBase64String(
			"R0lGODlhAQABAIAAAMhkMv///yH5BAAKAAAALAAAAAABAAEAAAICRAEAIfkEAAoAAAAsAAAAAAEAAQAAAgJEAQAh+QQACgAAACwAAAAAAQABAAACAkQBADs=");

		/// <summary>
		/// Raises a protected event method (OnMouseClick, OnFormClosing, ...) as Windows Forms
		/// would.
		/// </summary>
		private static void Raise(object l_Target, Type l_Declaring, string l_sMethod, EventArgs l_Args)
		{
			// The method is looked up on the declaring type because the handlers are protected;
			// Invoke still dispatches virtually, so an override in the form or control runs.
			l_Declaring.GetMethod(l_sMethod, BindingFlags.NonPublic | BindingFlags.Instance)
			           .Invoke(l_Target, new object[] {l_Args});
		}

		private static void ClickAt(Control l_Target, int l_iX, int l_iY)
		{
			// A left single click with no wheel delta, at a point in the target's client
			// coordinates.
			Raise(l_Target, typeof(Control), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, l_iX, l_iY, 0));
		}

		private static void ClickOn(Control l_Form, string l_sControl)
		{
			// Bounds are in the form's client coordinates, so the center is too; e.g. bounds (10,
			// 20, 100, 50) give a click at (60, 45).
			Rectangle l_Bounds = l_Form.Controls[l_sControl].Bounds;
			ClickAt(l_Form, l_Bounds.Left + l_Bounds.Width / 2, l_Bounds.Top + l_Bounds.Height / 2);
		}

		[Fact]
		public void ClickedItemIsSelectedAndSavedOnClose()
		{
			// Starting from the 14-tag vest means the hard hat click must change the selection for
			// the saved value to differ.
			Properties.Settings.Default.ApparelType = TagTester.ApparelTypeVest14;
			using (FrmMain l_FrmMain = new FrmMain()) {
				// A GIF loads in an indexed format; deselecting must still gray it.
				AnimatedPictureBox l_OrangeVest = (AnimatedPictureBox)l_FrmMain.Controls["DlgAnimPicBoxOrangeVest"];
				l_OrangeVest.SetupGifImage(new MemoryStream(m_abThreeFrameGif));
				ClickOn(l_FrmMain, "DlgAnimPicBoxHardHat");
				Assert.True(((AnimatedPictureBox)l_FrmMain.Controls["DlgAnimPicBoxHardHat"]).Selected);
				Assert.False(((AnimatedPictureBox)l_FrmMain.Controls["DlgAnimPicBoxYellowVest"]).Selected);
				// The orange vest was not clicked, so after the click its first pixel must have
				// been turned to this gray.
				Assert.Equal(Color.FromArgb(124, 124, 124), ((Bitmap)l_OrangeVest.Image).GetPixel(0, 0));
				// Closing is raised through the handler, so the selection is saved without showing
				// the form.
				Raise(l_FrmMain, typeof(Form), "OnFormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));
			}
			// Reload rereads the stored settings, so the check sees what closing persisted rather
			// than the in-memory value.
			Properties.Settings.Default.Reload();
			Assert.Equal(TagTester.ApparelTypeHat, Properties.Settings.Default.ApparelType);
		}

		[Fact]
		public void RightArrowMovesEveryPictureOnePlaceAfterAScan()
		{
			using (FrmMain l_FrmMain = new FrmMain()) {
				// Start puts the arrows on the ghosted frame, in which their clicks are ignored.
				AnimatedPictureBox l_RightArrow = (AnimatedPictureBox)l_FrmMain.Controls["DlgAnimPicBoxRightArrow"];
				l_RightArrow.SetupGifImage(new MemoryStream(m_abThreeFrameGif));
				l_RightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.GHOSTEDARROW);
				// Called directly, as at the end of a scan; the click below counts only if this
				// moved the arrow off the ghosted frame.
				l_FrmMain.HandleTagTesterStopped();
				Point[] l_aBefore = Array.ConvertAll(m_asApparel, l_sName => l_FrmMain.Controls[l_sName].Location);
				ClickOn(l_FrmMain, "DlgAnimPicBoxRightArrow");
				for (int i = 0; i < m_asApparel.Length; i++) {
					// With six names, i = 0 expects the yellow vest at the asset tag's former
					// place, i = 1 the orange vest at the yellow vest's place.
					Assert.Equal(l_aBefore[(i + m_asApparel.Length - 1) % m_asApparel.Length],
					             l_FrmMain.Controls[m_asApparel[i]].Location);
				}
			}
		}

		[Fact]
		public void SettingsClicksPickPortAndAddressAndReturnCloses()
		{
			using (FrmSettings l_FrmSettings = new FrmSettings()) {
				l_FrmSettings.ComSelectionMenu.AddItem("/dev/ttyA");
				l_FrmSettings.ComSelectionMenu.AddItem("/dev/ttyB");
				// With ttyA selected, a click in the bottom half must switch to ttyB.
				l_FrmSettings.ComSelectionMenu.SelectItem("/dev/ttyA");
				// Two items split the selector into a top and a bottom half.
				ClickAt(l_FrmSettings.ComSelectionMenu, 100, 90);
				Assert.Equal("/dev/ttyB", l_FrmSettings.ComSelectionMenu.SelectedItem);
				// The track runs from y 28 to 476 at 7 px a step: (476 - 300) / 7 = 25.
				Raise(l_FrmSettings.AddressOneTrackBar, typeof(Control), "OnMouseDown",
				      new MouseEventArgs(MouseButtons.Left, 1, 30, 300, 0));
				Assert.Equal(25, l_FrmSettings.AddressOneTrackBar.Value);
				// The Return button's click sets the result to OK on the same instance.
				ClickOn(l_FrmSettings, "ReturnButton");
				Assert.Equal(DialogResult.OK, l_FrmSettings.DialogResult);
			}
		}

		[Fact]
		public void ShutdownDialogYesGivesOkAndCancelGivesCancel()
		{
			using (FrmShutdown l_FrmShutdown = new FrmShutdown()) {
				l_FrmShutdown.SetDesktopMode();
				ClickOn(l_FrmShutdown, "ShutdownButton");
				Assert.Equal(DialogResult.OK, l_FrmShutdown.DialogResult);
				// Both buttons are clicked on one instance, so the second click's result replaces
				// OK with Cancel.
				ClickOn(l_FrmShutdown, "CancelShutdownButton");
				Assert.Equal(DialogResult.Cancel, l_FrmShutdown.DialogResult);
			}
		}

		[Theory]
		[InlineData(FrmShutdown.WarningMessage.ShutdownWarning, "ShutDownPicBox", "StopTestPicBox")]
		[InlineData(FrmShutdown.WarningMessage.IdleWarning, "IdleWarningPicBox", "CancelShutdownPicBox")]
		[InlineData(FrmShutdown.WarningMessage.BatteryWarning, "BatteryWarningPicBox", "CancelShutdownPicBox")]
		public void EachWarningShowsItsOwnPictures(FrmShutdown.WarningMessage l_Warning, string l_sMessage, string l_sOption)
		{
			using (FrmShutdown l_FrmShutdown = new FrmShutdown()) {
				l_FrmShutdown.SetKioskMode();
				// A child's Visible reads false while its form is hidden, so the form is shown
				// before the visibility checks.
				l_FrmShutdown.Show();
				l_FrmShutdown.SetWarningMessage(l_Warning);
				foreach (string l_sPicture in new string[] {"ShutDownPicBox", "IdleWarningPicBox", "BatteryWarningPicBox",
				                                            "StopTestPicBox", "CancelShutdownPicBox"}) {
					// Each of the five pictures must be visible exactly when it is the expected
					// message or option; e.g. IdleWarning shows IdleWarningPicBox and
					// CancelShutdownPicBox and hides the other three.
					Assert.Equal(l_sPicture == l_sMessage || l_sPicture == l_sOption,
					             l_FrmShutdown.Controls[l_sPicture].Visible);
				}
			}
		}

		[Fact]
		public void MessageBoxKeepsTwentyLinesShowsThirteenAndScrollsBack()
		{
			using (PictureTextBox l_Box = new PictureTextBox()) {
				for (int i = 1; i <= 25; i++) {
					l_Box.AddText("line " + i);
				}
				Assert.Equal(20, l_Box.m_sLineBuffer.Count);
				Assert.Equal("line 6", l_Box.m_sLineBuffer[0]);
				FieldInfo l_DrawnText = typeof(PictureTextBox).GetField("m_sDrawnText", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.Equal(Lines(13, 25), l_DrawnText.GetValue(l_Box));
				// The up mark is the top 20 px of the bar at the right edge.
				ClickAt(l_Box, 450, 10);
				Assert.Equal(Lines(12, 24), l_DrawnText.GetValue(l_Box));
			}
		}

		private static string Lines(int l_iFirst, int l_iLast)
		{
			string[] l_asLines = new string[l_iLast - l_iFirst + 1];
			for (int i = 0; i < l_asLines.Length; i++) {
				l_asLines[i] = "line " + (l_iFirst + i);
			}
			return string.Join("\n", l_asLines);
		}

		[Fact]
		public void HealthGaugeLightsOnlyTheSectionsThePercentageFills()
		{
			using (ProgressIndicator l_Gauge = new ProgressIndicator())
			using (Bitmap l_Bitmap = new Bitmap(280, 280))
			using (Graphics l_Graphics = Graphics.FromImage(l_Bitmap)) {
				l_Gauge.NumSections = 10;
				l_Gauge.SeparatorAngle = 2F;
				l_Gauge.PercentageMode = true;
				// 99% of 10 sections fills 9, so only the last one stays unlit.
				l_Gauge.PercentValue = 99;
				Raise(l_Gauge, typeof(Control), "OnPaint", new PaintEventArgs(l_Graphics, new Rectangle(0, 0, 280, 280)));
				// Sections of 34 degrees every 36, clockwise from 3 o'clock, between radii 90 and 130.
				for (int i = 0; i < 10; i++) {
					// 36 i + 17 is the middle of the 34-degree section starting at 36 i; screen y
					// grows downward, so growing angles run clockwise.
					double l_dAngle = (36 * i + 17) * Math.PI / 180;
					// Radius 110 lies midway between 90 and 130, around the bitmap center; e.g.
					// section 0 at 17 degrees samples (245, 172).
					Color l_Pixel = l_Bitmap.GetPixel((int)(140 + 110 * Math.Cos(l_dAngle)), (int)(140 + 110 * Math.Sin(l_dAngle)));
					Assert.True((i < 9) == (l_Pixel.R > 150), "section " + i + ": " + l_Pixel);
				}
			}
		}

		[Fact]
		public void CountdownStopsAtZeroAndKeepsItsStartValue()
		{
			using (ProgressIndicator l_Gauge = new ProgressIndicator()) {
				l_Gauge.NumSections = 20;
				// One decrement more than the 20 sections, so the count would go below zero if it
				// were not held there.
				for (int i = 0; i < 21; i++) {
					l_Gauge.DecrementCount();
				}
				FieldInfo l_Count = typeof(ProgressIndicator).GetField("m_iCountDownVal", BindingFlags.NonPublic | BindingFlags.Instance);
				// The boxed field is a ushort, so the expected value is cast to match.
				Assert.Equal((ushort)0, l_Count.GetValue(l_Gauge));
				Assert.Equal(20, (int)l_Gauge.CountDownStartValue);
			}
		}
	}
}
