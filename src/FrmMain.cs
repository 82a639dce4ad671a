/*
 * Runs the main window of a tag tester: the user picks an apparel type from a carousel of animated
 * pictures, and a serial port and two antenna addresses in a settings form, then presses Start.
 * Start hands those choices to TagTester.StartTestApparel on a background thread. TagTester
 * reports back through three events, each re-posted to the UI thread with BeginInvoke. A
 * one-second scan timer counts down a 20-second test and asks TagTester to time out at zero. In
 * kiosk mode a second timer counts idle and unplugged time and opens a shutdown dialog that powers
 * Windows off. m_bScanStarted is the shared flag that locks the carousel, settings and Start while
 * a test runs.
 */
namespace TagHealthTester
{
	using System;
	using System.IO;
	using System.IO.Ports;
	using System.Reflection;
	using System.Threading;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Diagnostics;
	
	/// <summary>
	/// Summary description for FrmMain.
	/// </summary>
	public class FrmMain : Form
	{
        /// <summary>
        /// Tick period of the idle/battery timer in milliseconds; each tick adds this value to the
        /// counters, so every counter and limit below is in milliseconds.
        /// </summary>
        private const int m_IdleBatteryTimerInterval = 1000;
        /// <summary>
        /// Accepted range for the -unplugtm argument is this value down to the lower limit; zero
        /// turns the unplugged check off, because the tick handler only counts while the maximum is
        /// above zero.
        /// </summary>
        private const uint m_iMaxUnpluggedTicksUpperLimit = 3600000; //60 minutes (3,600,000 ms)
        private const uint m_iMaxUnpluggedTicksLowerLimit = 0; //Disabled
        /// <summary>
        /// Used when -unplugtm is absent, unparsable or out of range: 20 ticks of 1000 ms with the
        /// machine on battery.
        /// </summary>
        private const uint m_iDefaultMaxUnpluggedTicks = 20000; //20 seconds
        /// <summary>
        /// Accepted upper bound for the -idletm argument; 18,000,000 / 1000 gives 18,000 ticks.
        /// </summary>
        private const uint m_iMaxIdleTicksUpperLimit = 18000000; //300 minutes (18,000,000 ms)
        private const uint m_iMaxIdleTicksLowerLimit = 0; //Disabled
        /// <summary>
        /// Used when -idletm is absent or rejected: 600 one-second ticks without a click on the
        /// form.
        /// </summary>
        private const uint m_iDefaultMaxIdleTicks = 600000; //10 minutes
        /// <summary>
        /// Length of the final countdown once an idle or unplugged limit is reached; 60 ticks later
        /// ShutdownWindows runs even if the dialog is still open.
        /// </summary>
        private const uint m_iDefaultMaxFinalTicks = 60000; //60 seconds
        /// <summary>
        /// Test length in one-second scan timer ticks; also the number of sections of the time
        /// indicator, so each tick removes one section.
        /// </summary>
        private const int m_iMaxScanTime = 20; //seconds
        private const int m_iScanTimerInterval = 1000; //milliseconds
        /// <summary>
        /// Sent as the source address in every test request.
        /// </summary>
        private const int m_iAddrPC = 1;
        /// <summary>
        /// How long the UI thread waits for the test thread to end after stop or close; after that
        /// it carries on without it.
        /// </summary>
        private const int m_iApparelTestThreadJoinTimeout = 3000; //3 seconds
        /// <summary>
        /// Named mutex that marks a running instance; the constructor creates it, and Dispose
        /// closes the handle.
        /// </summary>
        private Mutex m_SingleInstance;
        private PowerStatus m_PowerStatus;
        /// <summary>
        /// Static so that the public static ClearUnpluggedCounter can reset it without a form
        /// reference; counts milliseconds on battery.
        /// </summary>
        private static uint m_iUnpluggedTicks;
        /// <summary>
        /// Zero disables the unplugged shutdown; set in OnLoad from -unplugtm or the default.
        /// </summary>
        private uint m_iMaxUnpluggedTicks;
        /// <summary>
        /// Static for the same reason as the unplugged counter; OnMouseClick resets it through
        /// ClearIdleCounter on every click.
        /// </summary>
        private static uint m_iIdleTicks;
        private uint m_iMaxIdleTicks;
        /// <summary>
        /// Milliseconds elapsed since m_bBeginFinal was set; reaching m_iDefaultMaxFinalTicks
        /// triggers ShutdownWindows.
        /// </summary>
        private uint m_iFinalTicks;
        private TagTester m_TagTester = new TagTester();
        /// <summary>
        /// Worker thread running TagTester.StartTestApparel; it stays null until the first Start.
        /// </summary>
        private Thread m_ScanApparel = null;
        private System.Windows.Forms.Timer m_ScanTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer m_IdleBatteryTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Seconds left in the current test; TimerTick lowers it and stops at zero.
        /// </summary>
        private int m_iScanTime;
        /// <summary>
        /// True from Start until HandleTagTesterStopped; while set, clicks on the apparel, settings
        /// and arrows are ignored and Start cannot be pressed again.
        /// </summary>
        private bool m_bScanStarted;
        /// <summary>
        /// Set when the constructor finds no serial ports; it makes DlgAnimPicBoxStart_Click refuse
        /// to start.
        /// </summary>
        private bool m_bNoCOMAvail;
        /// <summary>
        /// Set when an idle or unplugged limit is reached; it freezes both of those counters and
        /// starts the final countdown.
        /// </summary>
        private bool m_bBeginFinal = false;
        /// <summary>
        /// Guards the final-countdown dialog against reentry: the timer keeps ticking while
        /// ShowDialog pumps messages.
        /// </summary>
        private bool m_bDisplayFinal = false;
        private FrmSettings m_FrmSettings;
        private FrmShutdown m_FrmShutdown;
        /// <summary>
        /// Apparel code sent to TagTester; the constructor loads it from settings, Select* methods
        /// change it, and SaveAppSettings stores it.
        /// </summary>
        private int m_iApparelType = TagTester.ApparelTypeVest14;
        /// <summary>
        /// Set only by "-opmode K"; it decides window chrome, cursor visibility, whether the idle
        /// timer runs, and whether Power shuts Windows down or just exits.
        /// </summary>
        private bool m_bIsKioskMode = false;
        /// <summary>
        /// Makes Dispose run its cleanup only once.
        /// </summary>
        private bool m_bIsDisposed = false;
        private System.ComponentModel.IContainer components = null;

        private AnimatedPictureBox DlgAnimPicBoxStart;
        private AnimatedPictureBox DlgAnimPicBoxStop;
        private AnimatedPictureBox DlgAnimPicBoxPower;
        private AnimatedPictureBox DlgAnimPicBoxSettings;
        private AnimatedPictureBox DlgAnimPicBoxYellowVest;
        private AnimatedPictureBox DlgAnimPicBoxOrangeVest;
        private AnimatedPictureBox DlgAnimPicBoxHardHat;
        private AnimatedPictureBox DlgAnimPicBoxDetectionDome;
        private AnimatedPictureBox DlgAnimPicBoxBapTag;
        private AnimatedPictureBox DlgAnimPicBoxAssetTag;
        private AnimatedPictureBox DlgAnimPicBoxLeftArrow;
        private AnimatedPictureBox DlgAnimPicBoxRightArrow;
        private ProgressIndicator DlgHealthStatusIndicator;
        private ProgressIndicator DlgTimeStatusIndicator;
        private PictureTextBox DlgMessageOutputBox;
        /// <summary>
        /// The six apparel pictures in carousel order; the Shift methods rotate their Locations
        /// through this order, while the list order itself never changes.
        /// </summary>
        private ArrayList ApparelArrayList;

		public FrmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Must follow InitializeComponent, which creates the controls; it also builds
            // ApparelArrayList, which ShowSelectedApparel below needs.
            InitializeGraphics();

            try {
                // OpenExisting succeeds only when another process already holds the named mutex,
                // so reaching the next line means a second instance. When no such mutex exists it
                // throws, and the catch creates it.
                m_SingleInstance = Mutex.OpenExisting("THTMutex0");
                MessageBox.Show("Another instance of the application is already running!",
                                "Multiple Instances",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk,
                                MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly,
                                false);
                // Ends this duplicate process at once so it never shows its own window.
                Process.GetCurrentProcess().Kill();
            } catch {
                // First instance: creates the mutex without owning it; the named object lasts
                // while its handle stays open.
                m_SingleInstance = new Mutex(false, "THTMutex0");	
            }

			//Setup the serial port devices
            string[] ComPorts = SerialPort.GetPortNames();
			m_bScanStarted = false;
            m_bNoCOMAvail = false;

			// Handlers are attached before any test thread exists; all three may be raised on the
			// worker thread.
			m_TagTester.UpdateHealthBar+=new TagTester.UpdateHealthBarHandler(HandleUpdateHealthBar);
            m_TagTester.OutputConsole += new TagTester.OutputConsoleHandler(HandleOutputConsole);
            m_TagTester.TagTesterStopped += new TagTester.TagTesterStoppedHandler(HandleTagTesterStopped);

            // With no ports, a placeholder entry fills the port menu and the flag blocks Start;
            // the saved antenna addresses are not restored in this case.
            if (ComPorts.Length == 0) {
                DlgMessageOutputBox.AddText("Error: No serial COM ports available!");
                m_FrmSettings.ComSelectionMenu.AddItem("No Serial COMs");
                m_bNoCOMAvail = true;
            } else {
                // The saved port name is matched exactly against the ports found now. If it is
                // missing, index 0 selects the first port. Example: ports COM1, COM3 and saved
                // COM3 give index 1.
                string LastComPortSelected = Properties.Settings.Default.SerialPort;
                int SelectedComPortIndex = 0;
                int Counter = 0;
                foreach (string ComPortName in ComPorts) {
                    m_FrmSettings.ComSelectionMenu.AddItem(ComPortName);
			        if (ComPortName == LastComPortSelected)
				        SelectedComPortIndex = Counter;
                    Counter += 1;
                }
		        // Selection is by name, using the port chosen above.
		        m_FrmSettings.ComSelectionMenu.SelectItem(ComPorts[SelectedComPortIndex]);
                m_FrmSettings.AddressOneTrackBar.Value = Properties.Settings.Default.AntAddr1;
                m_FrmSettings.AddressTwoTrackBar.Value = Properties.Settings.Default.AntAddr2;
            }
			
			//Setup the app settings
            m_iApparelType = Properties.Settings.Default.ApparelType;
            // Restores the saved apparel so that exactly one picture is marked Selected and the
            // other five are grayed. Selected is set directly rather than through Select*, so
            // nothing animates at startup.
            if (m_iApparelType == TagTester.ApparelTypeVest14) {
                DlgAnimPicBoxYellowVest.Selected = true;
                DeselectOrangeVest();
                DeselectHardHat();
                DeselectDetectionDome();
                DeselectBapTag();
                DeselectAssetTag();
            } else if (m_iApparelType == TagTester.ApparelTypeVest15) {
                DeselectYellowVest();
                DlgAnimPicBoxOrangeVest.Selected = true;
                DeselectHardHat();
                DeselectDetectionDome();
                DeselectBapTag();
                DeselectAssetTag();
            } else if (m_iApparelType == TagTester.ApparelTypeHat) {
                DeselectYellowVest();
                DeselectOrangeVest();
                DlgAnimPicBoxHardHat.Selected = true;
                DeselectDetectionDome();
                DeselectBapTag();
                DeselectAssetTag();
            } else if (m_iApparelType == TagTester.ApparelTypeDome5) {
                DeselectYellowVest();
                DeselectOrangeVest();
                DeselectHardHat();
                DlgAnimPicBoxDetectionDome.Selected = true;
                DeselectBapTag();
                DeselectAssetTag();
            } else if(m_iApparelType == TagTester.ApparelTypeBAPTag) {
                DeselectYellowVest();
                DeselectOrangeVest();
                DeselectHardHat();
                DeselectDetectionDome();
                DlgAnimPicBoxBapTag.Selected = true;
                DeselectAssetTag();
            } else if(m_iApparelType == TagTester.ApparelTypeAssetTag) {
                DeselectYellowVest();
                DeselectOrangeVest();
                DeselectHardHat();
                DeselectDetectionDome();
                DeselectBapTag();
                DlgAnimPicBoxAssetTag.Selected = true;
            } else {
                DlgAnimPicBoxYellowVest.Selected = true;
                DeselectOrangeVest();
                DeselectHardHat();
                DeselectDetectionDome();
                DeselectBapTag();
                DeselectAssetTag();
            }

            DlgAnimPicBoxStart.ResetAnimation();
            DlgAnimPicBoxStop.ResetAnimation();
            // Rotates the carousel until the restored selection is not beyond the form's right
            // edge.
            ShowSelectedApparel();

            // Interval is set when a test starts.
            m_ScanTimer.Tick += new EventHandler(TimerTick);

            // Wired here but started only in OnLoad for kiosk mode, so the idle and unplugged
            // shutdown never runs in desktop mode.
            m_IdleBatteryTimer.Tick += new EventHandler(IdleUnpluggedTick);
            m_IdleBatteryTimer.Interval = m_IdleBatteryTimerInterval;
		}
		
        /// <summary>
        /// Used on form close: requests a stop until TagTester accepts it, halts the countdown,
        /// then waits a bounded time for the worker.
        /// </summary>
        private void AbortTagTesterThread()
		{
            // Spins on the UI thread until StopTestApparel returns true; nothing else runs
            // meanwhile.
            while (!(m_TagTester.StopTestApparel())) {}
			m_ScanTimer.Stop();
			
            try {
				// If no test was ever started m_ScanApparel is null, and the empty catch absorbs
				// the resulting exception.
				m_ScanApparel.Join(m_iApparelTestThreadJoinTimeout);
            } catch { }
		}
		
        public static void ClearIdleCounter()
		{
            // Restarts the idle countdown from zero.
            m_iIdleTicks = 0;
		}
		
        public static void ClearUnpluggedCounter()
		{
            // Restarts the unplugged countdown from zero.
            m_iUnpluggedTicks = 0;
		}
		
		/// <summary>
		/// Each Deselect* method makes the same four changes to one picture: clears Selected, stops
		/// it, rewinds it and grays it. Callers pair one Select* with five Deselect* calls.
		/// </summary>
		private void DeselectYellowVest()
		{
            DlgAnimPicBoxYellowVest.Selected = false;
            DlgAnimPicBoxYellowVest.StopAnimation();
            DlgAnimPicBoxYellowVest.ResetAnimation();
            DlgAnimPicBoxYellowVest.SetGrayScale();
		}
		
        private void DeselectOrangeVest()
		{
            DlgAnimPicBoxOrangeVest.Selected = false;
            DlgAnimPicBoxOrangeVest.StopAnimation();
            DlgAnimPicBoxOrangeVest.ResetAnimation();
            DlgAnimPicBoxOrangeVest.SetGrayScale();
		}
		
        private void DeselectHardHat()
		{
            DlgAnimPicBoxHardHat.Selected = false;
            DlgAnimPicBoxHardHat.StopAnimation();
            DlgAnimPicBoxHardHat.ResetAnimation();
            DlgAnimPicBoxHardHat.SetGrayScale();
		}
		
        private void DeselectDetectionDome()
		{
            DlgAnimPicBoxDetectionDome.Selected = false;
            DlgAnimPicBoxDetectionDome.StopAnimation();
            DlgAnimPicBoxDetectionDome.ResetAnimation();
            DlgAnimPicBoxDetectionDome.SetGrayScale();
		}
		
        private void DeselectBapTag()
		{
            DlgAnimPicBoxBapTag.Selected = false;
            DlgAnimPicBoxBapTag.StopAnimation();
            DlgAnimPicBoxBapTag.ResetAnimation();
            DlgAnimPicBoxBapTag.SetGrayScale();
		}
		
        private void DeselectAssetTag()
		{
            DlgAnimPicBoxAssetTag.Selected = false;
            DlgAnimPicBoxAssetTag.StopAnimation();
            DlgAnimPicBoxAssetTag.ResetAnimation();
            DlgAnimPicBoxAssetTag.SetGrayScale();
		}
		
        /// <summary>
        /// Reached only through OnMouseClick and only when no test is running. It sets up the UI
        /// and countdown first, then starts the worker.
        /// </summary>
        private void DlgAnimPicBoxStart_Click(object l_Sender, System.EventArgs l_EventArgs)
		{
            if (!m_bNoCOMAvail) {
                DlgAnimPicBoxStop.ResetAnimation();
                // The ghosted frame is the state in which OnMouseClick ignores arrow clicks, so the
                // carousel cannot move during a scan.
                DlgAnimPicBoxLeftArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.GHOSTEDARROW);
                DlgAnimPicBoxRightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.GHOSTEDARROW);
                ShowSelectedApparel();
                // Set before the worker starts, so clicks that arrive while the test begins are
                // already locked out.
                m_bScanStarted = true;
                DlgAnimPicBoxStart.StartAnimation();
                // The gear animates continuously for the whole test; HandleTagTesterStopped clears
                // RepeatPlayback again.
                DlgAnimPicBoxSettings.RepeatPlayback = true;
                DlgAnimPicBoxSettings.StartAnimation();
                m_ScanTimer.Interval = m_iScanTimerInterval;
                m_ScanTimer.Start();
                // 20 seconds; TimerTick reaches zero after 20 ticks and then times the test out.
                m_iScanTime = m_iMaxScanTime;
                DlgTimeStatusIndicator.ResetCountdown();
                
                // Everything the worker needs is copied into this object, so the thread does not
                // read the settings form's controls.
                TagTester.StartTestApparelParms Parameters = new TagTester.StartTestApparelParms();
                Parameters.ComPortString = m_FrmSettings.ComSelectionMenu.SelectedItem;
                Parameters.SrcAddr = m_iAddrPC;
                Parameters.AntAddr = new int[] {m_FrmSettings.AddressOneTrackBar.Value,
                                                m_FrmSettings.AddressTwoTrackBar.Value};
                Parameters.ApparelType = m_iApparelType;
                                
                // Background thread, so a test still running cannot keep the process alive after
                // the window closes.
                m_ScanApparel = new Thread(new ParameterizedThreadStart(m_TagTester.StartTestApparel));
                m_ScanApparel.IsBackground = true;
                m_ScanApparel.Start(Parameters);
            } else {
                // No ports were found at startup, so nothing is started and the scan flag stays
                // false.
                DlgMessageOutputBox.AddText("Error: Cannot begin testing!  No serial COM ports available!");
                System.Media.SystemSounds.Exclamation.Play();
            }
		}
		
        /// <summary>
        /// Only requests the stop; the UI is restored when TagTester raises TagTesterStopped and
        /// HandleTagTesterStopped runs.
        /// </summary>
        private void DlgAnimPicBoxStop_Click(object l_Sender, System.EventArgs l_EventArgs)
		{
            m_ScanTimer.Stop();
            // Busy-waits on the UI thread until TagTester accepts the stop.
            while (!(m_TagTester.StopTestApparel())) {}
		}
		
        /// <summary>
        /// Output sink for TagTester messages; it can be called from any thread.
        /// </summary>
        public void HandleOutputConsole(string l_sText, bool l_bClear)
		{
            if (this.InvokeRequired) {
                TagTester.OutputConsoleHandler dlgt = new TagTester.OutputConsoleHandler(HandleOutputConsole);
                object[] arguments = new object[] { l_sText, l_bClear };
                // BeginInvoke queues the same call on the UI thread and returns at once, so the
                // worker never waits on the UI.
                this.BeginInvoke(dlgt, arguments);
            } else {
                // Clearing happens before appending, so one call can replace the whole output;
                // null text with l_bClear true just empties the box.
                if (l_bClear) {
					DlgMessageOutputBox.Clear();
				}
				
                if (l_sText != null) {
                    DlgMessageOutputBox.AddText(l_sText);
                }
            }	
		}
		
        /// <summary>
        /// Runs when the worker reports it has stopped, whether from Stop, timeout or its own end,
        /// and returns the window to the idle state.
        /// </summary>
        public void HandleTagTesterStopped()
		{
            if (this.InvokeRequired) {
                this.BeginInvoke(new TagTester.TagTesterStoppedHandler(HandleTagTesterStopped));
            } else {
                try {
                    // Waits up to 3 s for the thread to finish; the catch covers a null or
                    // unstartable thread reference.
                    m_ScanApparel.Join(m_iApparelTestThreadJoinTimeout);
                } catch { }
				
                m_ScanTimer.Stop();
                // Clearing the flag unlocks the carousel, the settings form and Start.
                m_bScanStarted = false;
                DlgAnimPicBoxSettings.RepeatPlayback = false;
                DlgAnimPicBoxStop.StopAnimation();
                DlgAnimPicBoxStop.ResetAnimation();
                DlgAnimPicBoxStart.StopAnimation();
                DlgAnimPicBoxStart.ResetAnimation();
                // Solid arrows are clickable again; the ghosted frame set at Start is what blocked
                // them.
                DlgAnimPicBoxLeftArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
                DlgAnimPicBoxRightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
                // Zeroes the remaining time so a pending scan tick cannot count down further, then
                // removes one more section from the time bar.
                m_iScanTime = 0;
                UpdateTestTimeBar();
            }
		}

        /// <summary>
        /// Receives the health value from the worker and shows it as a percentage on the health
        /// indicator.
        /// </summary>
        public void HandleUpdateHealthBar(int l_iHealth)
		{
            if (this.InvokeRequired) {
                TagTester.UpdateHealthBarHandler dlgt = new TagTester.UpdateHealthBarHandler(HandleUpdateHealthBar);
                object[] arguments = new object[] { l_iHealth };
                this.BeginInvoke(dlgt, arguments);
            } else { 
                // Cast to ushort for the indicator's PercentValue; the range of the value is left
                // to TagTester.
                DlgHealthStatusIndicator.PercentValue = (ushort)l_iHealth;
            }
		}
		
        /// <summary>
        /// Runs each second, in kiosk mode only, in three stages. The idle and unplugged stages add
        /// 1000 ms per tick and, at their limit, arm the final stage by setting m_bBeginFinal. The
        /// final stage shows the shutdown dialog and shuts Windows down after 60 s or on OK.
        /// </summary>
        private void IdleUnpluggedTick(object l_Sender, System.EventArgs l_EventArgs) {
			//Handle Idle counter
            if ((m_iMaxIdleTicks > 0) && !m_bBeginFinal) {
                // Counts only while enabled and before the final stage; any mouse click on the
                // form resets it. Example with the default 600000: 600 quiet ticks, about 10
                // minutes.
                m_iIdleTicks += (uint)m_IdleBatteryTimer.Interval;
                if (m_iIdleTicks >= m_iMaxIdleTicks) {
                    m_iIdleTicks = 0;

                    // If the shutdown dialog is already open, for example from the Power button,
                    // it is force-cancelled first so it can return with the idle message.
                    if (!m_bBeginFinal && m_FrmShutdown.Modal) {
                        m_FrmShutdown.ForceCancellation();
                    }

                    if (!m_bBeginFinal) {
                        m_FrmShutdown.SetWarningMessage(FrmShutdown.WarningMessage.IdleWarning);
                    }
                    
                    // Stops both counters and starts the final countdown on this same tick.
                    m_bBeginFinal = true;
                }
            }

			//Handle Unplugged counter
            if ((m_iMaxUnpluggedTicks > 0) && !m_bBeginFinal) {
                // Battery time is not counted during a test.
                if (!m_bScanStarted) {
                    m_PowerStatus = SystemInformation.PowerStatus;
                    // Only an Offline power line counts; Online or Unknown resets the counter
                    // below. Example with the default 20000: 20 consecutive ticks on battery.
                    if ((m_PowerStatus != null) && (m_PowerStatus.PowerLineStatus == PowerLineStatus.Offline)) {
                        m_iUnpluggedTicks += (uint)m_IdleBatteryTimer.Interval;
                        if (m_iUnpluggedTicks >= m_iMaxUnpluggedTicks) {
                            m_iUnpluggedTicks = 0;

                            if (!m_bBeginFinal && m_FrmShutdown.Modal) {
                                m_FrmShutdown.ForceCancellation();
                            }

                            if (!m_bBeginFinal) {
                                // Same steps as the idle branch, but with the battery message.
                                m_FrmShutdown.SetWarningMessage(FrmShutdown.WarningMessage.BatteryWarning);
                            }
                                
                            m_bBeginFinal = true;
                        }
                    } else {
                        // Reconnecting power, or an unreadable status, restarts the count from
                        // zero.
                        m_iUnpluggedTicks = 0;
                    }
                }
            }
			
			//Handle Final counter
            if (m_bBeginFinal) {
                // 60 ticks of 1000 ms reach the 60000 limit. Nested ticks that arrive while the
                // dialog below is open only advance this counter, so the limit can shut Windows
                // down with the dialog still showing.
                m_iFinalTicks += (uint)m_IdleBatteryTimer.Interval;
                if (m_iFinalTicks >= m_iDefaultMaxFinalTicks) {
                    m_iFinalTicks = 0;
                    m_bBeginFinal = false;
                    ShutdownWindows();
                }
				
                // The first tick of the final stage opens the dialog; the flag makes later ticks
                // skip this block while ShowDialog runs its message loop.
                if (!m_bDisplayFinal) {
                    m_bDisplayFinal = true;
                    // Not opened again if it is already showing; the dialog is centred over the
                    // main window.
                    if (!m_FrmShutdown.Modal) {
                        m_FrmShutdown.Location = new Point(this.Left + (this.Width - m_FrmShutdown.Width) / 2,
                                                           this.Top + (this.Height - m_FrmShutdown.Height) / 2);
                        // Blocks this tick until the dialog closes; timer ticks keep arriving
                        // inside the modal loop.
                        DialogResult MessageResult = m_FrmShutdown.ShowDialog(this);
                        // OK shuts down now; any other result falls through and cancels the final
                        // stage.
                        if (MessageResult == DialogResult.OK) {
							ShutdownWindows();
						}
                        // Resets all three counters so idle and unplugged timing starts over after
                        // a cancel.
                        m_iFinalTicks = 0;				
                        m_bBeginFinal = false;
                        m_iIdleTicks = 0;
                        m_iUnpluggedTicks = 0;
                    }
                    // Cleared after ShowDialog returns, so the next final stage can show the
                    // dialog again.
                    m_bDisplayFinal = false;
                }
            }
        }
		
        /// <summary>
        /// Loads the animation GIFs, icon and background from resources embedded in this assembly
        /// and sets up the indicators and carousel list. Resource names follow the
        /// namespace.folder.file pattern.
        /// </summary>
        private void InitializeGraphics()
		{
            // Every stream below is read from this assembly's embedded resources.
            Assembly HealthTesterAssembly = Assembly.GetExecutingAssembly();

            Stream GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.StartButtonAnim.gif");
            DlgAnimPicBoxStart.SetupGifImage(GifStream);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.StopButtonAnim.gif");
            DlgAnimPicBoxStop.SetupGifImage(GifStream);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.GearsAnim.gif");
            DlgAnimPicBoxSettings.SetupGifImage(GifStream);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.YellowVestAnim.gif");
            DlgAnimPicBoxYellowVest.SetupGifImage(GifStream);
            // Apparel pictures skip their drawing region and take a transparent background,
            // replacing the designer's White/Gray colours so the background image shows through.
            DlgAnimPicBoxYellowVest.ExcludeDrawingRegion = true;
            DlgAnimPicBoxYellowVest.BackColor = System.Drawing.Color.Transparent;
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.OrangeVestAnim.gif");
            DlgAnimPicBoxOrangeVest.SetupGifImage(GifStream);
            DlgAnimPicBoxOrangeVest.ExcludeDrawingRegion = true;
            DlgAnimPicBoxOrangeVest.BackColor = System.Drawing.Color.Transparent;
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.HardHatAnim.gif");
            DlgAnimPicBoxHardHat.SetupGifImage(GifStream);
            DlgAnimPicBoxHardHat.ExcludeDrawingRegion = true;
            DlgAnimPicBoxHardHat.BackColor = System.Drawing.Color.Transparent;
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.DetectionDomeAnim.gif");
            DlgAnimPicBoxDetectionDome.SetupGifImage(GifStream);
            DlgAnimPicBoxDetectionDome.ExcludeDrawingRegion = true;
            DlgAnimPicBoxDetectionDome.BackColor = System.Drawing.Color.Transparent;
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.BapTagAnim.gif");
            DlgAnimPicBoxBapTag.SetupGifImage(GifStream);
            DlgAnimPicBoxBapTag.ExcludeDrawingRegion = true;
            DlgAnimPicBoxBapTag.BackColor = System.Drawing.Color.Transparent;
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.AssetTagAnim.gif");
            DlgAnimPicBoxAssetTag.SetupGifImage(GifStream);
            DlgAnimPicBoxAssetTag.ExcludeDrawingRegion = true;
            DlgAnimPicBoxAssetTag.BackColor = System.Drawing.Color.Transparent; 
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.LeftArrowAnim.gif");
            DlgAnimPicBoxLeftArrow.SetupGifImage(GifStream);
            // Arrows start on the solid frame, the state in which OnMouseClick accepts them.
            DlgAnimPicBoxLeftArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.RightArrowAnim.gif");
            DlgAnimPicBoxRightArrow.SetupGifImage(GifStream);
            DlgAnimPicBoxRightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.PowerButtonAnim.gif");
            DlgAnimPicBoxPower.SetupGifImage(GifStream);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.HealthTesterIcon.ico");
            this.Icon = new Icon(GifStream);
            GifStream = HealthTesterAssembly.GetManifestResourceStream("TagHealthTester.Resources.BackImage.jpg");
            this.BackgroundImage = new Bitmap(GifStream);
            DlgHealthStatusIndicator.PercentageMode = true;
            // Replaces the designer's 12 sections with 20, one per second of the test, which is
            // what UpdateTestTimeBar counts down.
            DlgTimeStatusIndicator.NumSections = m_iMaxScanTime;
            DlgTimeStatusIndicator.PercentageMode = false;

            // This order is the carousel order used by ShiftApparelLeft, ShiftApparelRight and
            // ShowSelectedApparel; changing it changes how the arrows rotate the pictures.
            ApparelArrayList = new ArrayList();
            ApparelArrayList.Add(DlgAnimPicBoxYellowVest);
            ApparelArrayList.Add(DlgAnimPicBoxOrangeVest);
            ApparelArrayList.Add(DlgAnimPicBoxHardHat);
            ApparelArrayList.Add(DlgAnimPicBoxDetectionDome);
            ApparelArrayList.Add(DlgAnimPicBoxBapTag);
            ApparelArrayList.Add(DlgAnimPicBoxAssetTag);
		}
		
        /// <summary>
        /// Stops the worker before the settings are written.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs l_EventArgs)
		{
            // Runs on every close, even if no test was started.
            AbortTagTesterThread();
			SaveAppSettings();
            base.OnFormClosing(l_EventArgs);
		}
		
        /// <summary>
        /// Reads the command-line options before the window is shown and applies kiosk or desktop
        /// presentation to this form and both child forms.
        /// </summary>
        protected override void OnLoad(System.EventArgs l_EventArgs)
		{
            bool bApplyIdleParameter = true;
            bool bApplyUnpluggedParameter = true;
            // Element 0 is the program path. iParameter tracks the index of the current element,
            // so an option's value is the next element.
            string[] astrCmdLinePars = Environment.GetCommandLineArgs();
            int iParameter = 0;
			
            foreach (string CmdLinePar in astrCmdLinePars) {
                // "/u=<path>" runs the system msiexec with "/i" on that path, with any quote
                // characters removed, and then ends this process.
                if ((CmdLinePar.Split(new char[] {'='}))[0].ToLower() == "/u") {
                    string strPathAndFileName = (CmdLinePar.Split(new char[] {'='}))[1];
                    string strSystemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
                    ProcessStartInfo StartInstaller = new ProcessStartInfo(strSystemPath + "\\msiexec.exe",
                                                                           "/i \"" + strPathAndFileName.Replace("\"", "") + "\"");
                    Process.Start(StartInstaller);
                    Close();
                    Application.Exit();
                    // Environment.Exit ends the process immediately, so nothing after this point
                    // runs.
                    Environment.Exit(0);
                } else if (CmdLinePar == "-idletm") {
                    try {
                        // A missing next element or a value that is not an unsigned number throws
                        // and falls back to the default. A later bad -idletm also overrides an
                        // earlier good one.
                        uint iTimerValue = Convert.ToUInt32(astrCmdLinePars[iParameter + 1]);
                        // Zero is accepted and disables the idle shutdown. Example: "-idletm
                        // 300000" gives 5 minutes, while 20000000 is over the limit and the
                        // default applies.
                        if ((iTimerValue >= m_iMaxIdleTicksLowerLimit) && (iTimerValue <= m_iMaxIdleTicksUpperLimit)) {
                            m_iMaxIdleTicks = iTimerValue;
                            bApplyIdleParameter = false;
                        } else {
                            bApplyIdleParameter = true;
                        }
                    } catch {
                        bApplyIdleParameter = true;
                    }
                } else if (CmdLinePar == "-unplugtm") {
                    try {
                        // Same parsing as -idletm, using the unplugged range; zero disables the
                        // battery shutdown.
                        uint iTimerValue = Convert.ToUInt32(astrCmdLinePars[iParameter + 1]);
                        if ((iTimerValue >= m_iMaxUnpluggedTicksLowerLimit) && (iTimerValue <= m_iMaxUnpluggedTicksUpperLimit)) {
                            m_iMaxUnpluggedTicks = iTimerValue;
                            bApplyUnpluggedParameter = false;
                        } else {
                            bApplyUnpluggedParameter = true;
                        }
                    } catch {
                        bApplyUnpluggedParameter = true;
                    }
                } else if (CmdLinePar == "-opmode") {
                    try {
                        // Convert.ToChar needs a one-character string, so "K" or "k" selects kiosk
                        // mode and anything else, including a missing value, selects desktop mode.
                        char chOpMode = Convert.ToChar(astrCmdLinePars[iParameter + 1]);
                        switch (Char.ToUpper(chOpMode)) {
                            case 'D':
                                m_bIsKioskMode = false;
                                break;
                            case 'K':
                                m_bIsKioskMode = true;
                                break;
                            default:
                                m_bIsKioskMode = false;
                                break;
                        }
                    } catch {
                        m_bIsKioskMode = false;
                    }
                }
                iParameter += 1;
            }

            // Defaults apply only when no valid value was read, which also covers an option that
            // was never given.
            if (bApplyIdleParameter) {
                m_iMaxIdleTicks = m_iDefaultMaxIdleTicks;
            }
            if (bApplyUnpluggedParameter) {
                m_iMaxUnpluggedTicks = m_iDefaultMaxUnpluggedTicks;
            }
            
            // Kiosk: no window controls or border, always on top, centred on the primary screen's
            // working area, cursor hidden, and idle/battery monitoring started.
            if (m_bIsKioskMode) {
                this.ControlBox = false;
                m_FrmSettings.ControlBox = false;
                m_FrmShutdown.ControlBox = false;

                this.TopMost = true;
                m_FrmSettings.TopMost = true;
                m_FrmShutdown.TopMost = true;

                this.FormBorderStyle = FormBorderStyle.None;
                m_FrmSettings.FormBorderStyle = FormBorderStyle.None;
                m_FrmShutdown.FormBorderStyle = FormBorderStyle.None;

                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                m_FrmSettings.StartPosition = FormStartPosition.Manual;
                m_FrmShutdown.StartPosition = FormStartPosition.Manual;
                // Centred by the form's outer size within the working area.
                this.Location = new Point((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - this.Width) / 2,
                                          (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - this.Height) / 2);
                
                Cursor.Hide();

                if (m_IdleBatteryTimer != null) {
                    // The only place the idle/battery timer is started.
                    m_IdleBatteryTimer.Start();
                }
                m_FrmShutdown.SetKioskMode();
            } else {
                // Desktop: only the main window gets a control box and a fixed border; the child
                // forms stay borderless and positioned by this code.
                this.ControlBox = true;
                m_FrmSettings.ControlBox = false;
                m_FrmShutdown.ControlBox = false;

                this.TopMost = false;
                m_FrmSettings.TopMost = false;
                m_FrmShutdown.TopMost = false;

                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                m_FrmSettings.FormBorderStyle = FormBorderStyle.None;
                m_FrmShutdown.FormBorderStyle = FormBorderStyle.None;

                this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;
                m_FrmSettings.StartPosition = FormStartPosition.Manual;
                m_FrmShutdown.StartPosition = FormStartPosition.Manual;

                Cursor.Show();

                m_FrmShutdown.SetDesktopMode();
            }
            
            // Base OnLoad runs after the settings above, so Load handlers see the final mode.
            base.OnLoad(l_EventArgs);
        }
		
        /// <summary>
        /// Handles every click by testing the point against each control's Bounds, inclusive on all
        /// edges; the first match in this order wins. Each click also resets the idle countdown.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs l_EventArgs)
		{
            ClearIdleCounter();
            if (((l_EventArgs.X >= DlgAnimPicBoxSettings.Bounds.Left) &&
                (l_EventArgs.X <= DlgAnimPicBoxSettings.Bounds.Right)) &&
                ((l_EventArgs.Y >= DlgAnimPicBoxSettings.Bounds.Top) &&
                (l_EventArgs.Y <= DlgAnimPicBoxSettings.Bounds.Bottom))) {
                // Settings cannot open during a test; the gear is stopped, and the form is aligned
                // to the main window's right edge and shown modally.
                if (!m_bScanStarted) {
                    DlgAnimPicBoxSettings.StopAnimation();
                    DlgAnimPicBoxSettings.ResetAnimation();
                    m_FrmSettings.Location = new Point(this.Right - m_FrmSettings.Width, this.Top);
                    m_FrmSettings.ShowDialog();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxPower.Bounds.Left) &&
                       (l_EventArgs.X <= DlgAnimPicBoxPower.Bounds.Right)) &&
                       ((l_EventArgs.Y >= DlgAnimPicBoxPower.Bounds.Top) &&
                       (l_EventArgs.Y <= DlgAnimPicBoxPower.Bounds.Bottom))) {
                // Power works even during a test. OK shuts Windows down in kiosk mode or exits the
                // application in desktop mode; Cancel rewinds the power animation.
                DlgAnimPicBoxPower.StartAnimation();
                m_FrmShutdown.SetWarningMessage(FrmShutdown.WarningMessage.ShutdownWarning);
                m_FrmShutdown.Location = new Point(this.Left + (this.Width - m_FrmShutdown.Width) / 2,
                                                   this.Top + (this.Height - m_FrmShutdown.Height) / 2);
                m_FrmShutdown.ShowDialog();
                if (m_FrmShutdown.DialogResult == DialogResult.OK) {
                    if (m_bIsKioskMode) {
                        ShutdownWindows();
                    } else {
                        Application.Exit();
                    }
                } else if (m_FrmShutdown.DialogResult == DialogResult.Cancel) {
                    DlgAnimPicBoxPower.ResetAnimation();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxYellowVest.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxYellowVest.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxYellowVest.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxYellowVest.Bounds.Bottom))) {
                // Each apparel branch selects the clicked picture and grays the other five; all of
                // them are ignored while a test runs.
                if (!m_bScanStarted) {
                    SelectYellowVest();
                    DeselectOrangeVest();
                    DeselectHardHat();
                    DeselectDetectionDome();
                    DeselectBapTag();
                    DeselectAssetTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxOrangeVest.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxOrangeVest.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxOrangeVest.Bounds.Top) && 
                        (l_EventArgs.Y <= DlgAnimPicBoxOrangeVest.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    SelectOrangeVest();
                    DeselectYellowVest();
                    DeselectHardHat();
                    DeselectDetectionDome();
                    DeselectBapTag();
                    DeselectAssetTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxHardHat.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxHardHat.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxHardHat.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxHardHat.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    SelectHardHat();
                    DeselectYellowVest();
                    DeselectOrangeVest();
                    DeselectDetectionDome();
                    DeselectBapTag();
                    DeselectAssetTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxDetectionDome.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxDetectionDome.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxDetectionDome.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxDetectionDome.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    SelectDetectionDome();
                    DeselectYellowVest();
                    DeselectOrangeVest();
                    DeselectHardHat();
                    DeselectBapTag();
                    DeselectAssetTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxBapTag.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxBapTag.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxBapTag.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxBapTag.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    SelectBapTag();
                    DeselectYellowVest();
                    DeselectOrangeVest();
                    DeselectHardHat();
                    DeselectDetectionDome();
                    DeselectAssetTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxAssetTag.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxAssetTag.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxAssetTag.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxAssetTag.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    SelectAssetTag();
                    DeselectYellowVest();
                    DeselectOrangeVest();
                    DeselectHardHat();
                    DeselectDetectionDome();
                    DeselectBapTag();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxStart.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxStart.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxStart.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxStart.Bounds.Bottom))) {
                // Start is ignored while a test runs, so a second worker cannot be launched.
                if (!m_bScanStarted) {
                    DlgAnimPicBoxStart_Click(this, new System.EventArgs());
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxStop.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxStop.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxStop.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxStop.Bounds.Bottom))) {
                // Stop reacts only while a test is running.
                if (m_bScanStarted) {
                    DlgAnimPicBoxStop.StartAnimation();
                    DlgAnimPicBoxStop_Click(this, new System.EventArgs());
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxLeftArrow.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxLeftArrow.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxLeftArrow.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxLeftArrow.Bounds.Bottom))) {
                // Shows the pressed frame, forces a synchronous repaint, holds it for 100 ms on
                // the UI thread, then returns to the solid frame. The left arrow moves the
                // carousel right.
                if (!m_bScanStarted && (DlgAnimPicBoxLeftArrow.CurrentFrame != (int)AnimatedPictureBox.Keyframes.GHOSTEDARROW)) {
                    DlgAnimPicBoxLeftArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.PRESSARROW);
                    this.Refresh();
                    Thread.Sleep(100);
                    DlgAnimPicBoxLeftArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
                    ShiftApparelRight();
                }
            } else if (((l_EventArgs.X >= DlgAnimPicBoxRightArrow.Bounds.Left) &&
                        (l_EventArgs.X <= DlgAnimPicBoxRightArrow.Bounds.Right)) &&
                        ((l_EventArgs.Y >= DlgAnimPicBoxRightArrow.Bounds.Top) &&
                        (l_EventArgs.Y <= DlgAnimPicBoxRightArrow.Bounds.Bottom))) {
                // Same press effect as the left arrow; the right arrow moves the carousel left.
                if (!m_bScanStarted && (DlgAnimPicBoxRightArrow.CurrentFrame != (int)AnimatedPictureBox.Keyframes.GHOSTEDARROW)) {
                    DlgAnimPicBoxRightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.PRESSARROW);
                    this.Refresh();
                    Thread.Sleep(100);
                    DlgAnimPicBoxRightArrow.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.SOLIDARROW);
                    ShiftApparelLeft();
                }
            }

			base.OnMouseClick(l_EventArgs);
		}
		
        /// <summary>
        /// While the pointer is over the gear and no test is running, the gear loops. Leaving it
        /// clears the looping so the animation finishes its current cycle. During a test the gear
        /// keeps looping regardless.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs l_EventArgs)
		{
            if (((l_EventArgs.X >= DlgAnimPicBoxSettings.Bounds.Left) &&
                (l_EventArgs.X <= DlgAnimPicBoxSettings.Bounds.Right)) &&
                ((l_EventArgs.Y >= DlgAnimPicBoxSettings.Bounds.Top) &&
                (l_EventArgs.Y <= DlgAnimPicBoxSettings.Bounds.Bottom))) {
                if (!m_bScanStarted) {
                    DlgAnimPicBoxSettings.RepeatPlayback = true;
                    DlgAnimPicBoxSettings.StartAnimation();
                }
            } else {
                if (!m_bScanStarted) {
                    DlgAnimPicBoxSettings.RepeatPlayback = false;
                }
            }

			base.OnMouseMove(l_EventArgs);
		}
		
        /// <summary>
        /// Called from OnFormClosing; stores the port, both antenna addresses and the apparel code
        /// as the next start's defaults.
        /// </summary>
        private void SaveAppSettings()
		{
            Properties.Settings.Default.SerialPort = m_FrmSettings.ComSelectionMenu.SelectedItem;
            Properties.Settings.Default.AntAddr1 = m_FrmSettings.AddressOneTrackBar.Value;
            Properties.Settings.Default.AntAddr2 = m_FrmSettings.AddressTwoTrackBar.Value;
            Properties.Settings.Default.ApparelType = m_iApparelType;
            Properties.Settings.Default.Save();
		}
		
        /// <summary>
        /// Each Select* method sets the apparel code sent to TagTester, marks the picture Selected
        /// and starts its animation. Callers then deselect the other five.
        /// </summary>
        private void SelectYellowVest()
		{
            m_iApparelType = TagTester.ApparelTypeVest14;
            DlgAnimPicBoxYellowVest.Selected = true;
            DlgAnimPicBoxYellowVest.StartAnimation();
		}
		
        private void SelectOrangeVest()
		{
            m_iApparelType = TagTester.ApparelTypeVest15;
            DlgAnimPicBoxOrangeVest.Selected = true;
            DlgAnimPicBoxOrangeVest.StartAnimation();
		}
		
        private void SelectHardHat()
		{
            m_iApparelType = TagTester.ApparelTypeHat;
            DlgAnimPicBoxHardHat.Selected = true;
            DlgAnimPicBoxHardHat.StartAnimation();
		}
		
        private void SelectDetectionDome()
		{
            m_iApparelType = TagTester.ApparelTypeDome5;
            DlgAnimPicBoxDetectionDome.Selected = true;
            DlgAnimPicBoxDetectionDome.StartAnimation();
		}
		
        private void SelectBapTag()
		{
            m_iApparelType = TagTester.ApparelTypeBAPTag;
            DlgAnimPicBoxBapTag.Selected = true;
            DlgAnimPicBoxBapTag.StartAnimation();
		}
		
        private void SelectAssetTag()
		{
            m_iApparelType = TagTester.ApparelTypeAssetTag;
            DlgAnimPicBoxAssetTag.Selected = true;
            DlgAnimPicBoxAssetTag.StartAnimation();
		}

        /// <summary>
        /// Rotates positions only: each picture takes the Location of the one before it in the
        /// list, and the first takes the last's. Example with slots x0,x1,x2 for A,B,C: A→x2, B→x0,
        /// C→x1, so all move one slot left and the first wraps to the end.
        /// </summary>
        private void ShiftApparelLeft()
		{
            int i;
            // Saved before the loop, because the loop overwrites the last picture's Location
            // first.
            Point NewLocation = ((AnimatedPictureBox)(ApparelArrayList[ApparelArrayList.Count - 1])).Location;
            
            for (i = ApparelArrayList.Count - 1; i > 0; i--) {
                ((AnimatedPictureBox)(ApparelArrayList[i])).Location = ((AnimatedPictureBox)(ApparelArrayList[i - 1])).Location;
            }
            ((AnimatedPictureBox)(ApparelArrayList[i])).Location = NewLocation;
		}
		
        /// <summary>
        /// Mirror of ShiftApparelLeft: each picture takes the Location of the next one and the last
        /// takes the first's. With A,B,C at x0,x1,x2: A→x1, B→x2, C→x0.
        /// </summary>
        private void ShiftApparelRight()
		{
            int i;
            Point NewLocation = ((AnimatedPictureBox)(ApparelArrayList[0])).Location;
            
            for (i = 0; i < ApparelArrayList.Count - 1; i++) {
                ((AnimatedPictureBox)(ApparelArrayList[i])).Location = ((AnimatedPictureBox)(ApparelArrayList[i + 1])).Location;
            }
            ((AnimatedPictureBox)(ApparelArrayList[i])).Location = NewLocation;
		}

        /// <summary>
        /// Shifts right repeatedly until the selected picture's Left is no greater than the form's
        /// Right. Setting i to -1 restarts the scan at index 0 after each shift. If no picture is
        /// selected, nothing moves.
        /// </summary>
        private void ShowSelectedApparel()
		{
            for (int i = 0; i < ApparelArrayList.Count; i++) {
                if (((AnimatedPictureBox)(ApparelArrayList[i])).Selected && (((AnimatedPictureBox)(ApparelArrayList[i])).Left > this.Right)) {
                    ShiftApparelRight();
                    i = -1;
                }
            }
		}
		
        /// <summary>
        /// Runs shutdown.exe with "-s -t 0", an immediate power-off, in a hidden window; a failure
        /// to start it is ignored.
        /// </summary>
        private void ShutdownWindows()
		{
			try {
                ProcessStartInfo StartInfo = new ProcessStartInfo("shutdown.exe", "-s -t 0");
                StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process.Start(StartInfo);
				
            } catch {}
		}

        private void UpdateTestTimeBar()
		{
			// Removes one section from the countdown indicator; called once per scan tick and once
			// more when a test ends.
			DlgTimeStatusIndicator.DecrementCount();
		}
		
        /// <summary>
        /// Scan timer handler, ticking once a second while a test runs.
        /// </summary>
        private void TimerTick(Object sender, EventArgs l_EventArgs)
		{
			// Floors at zero, so a tick arriving after the count hits zero still updates the bar
			// without going negative.
			if (m_iScanTime > 0) {
                m_iScanTime -= 1;
			}
			
			UpdateTestTimeBar();
			
			if (m_iScanTime == 0) {
				//Stop the COM test thread
				m_ScanTimer.Stop();
                // At zero the timer has already been stopped; this spins until TagTester accepts
                // the timeout. The UI reset is left to HandleTagTesterStopped.
                while (!(m_TagTester.TimeoutTestApparel())) { }
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool l_bDisposing)
		{
			// Later calls do nothing, so disposing twice is harmless.
			if (!m_bIsDisposed) {
                // Managed cleanup runs only on explicit disposal. Each field is nulled after
                // disposal so the null checks also skip it on any later pass.
                if (l_bDisposing) {
                    //Dispose of all collaborating objects
                    if (DlgAnimPicBoxPower != null) {
                        DlgAnimPicBoxPower.Dispose();
                        DlgAnimPicBoxPower = null;
                    }
                    if (DlgAnimPicBoxSettings != null) {
                        DlgAnimPicBoxSettings.Dispose();
                        DlgAnimPicBoxSettings = null;
                    }
                    if (DlgAnimPicBoxYellowVest != null) {
                        DlgAnimPicBoxYellowVest.Dispose();
                        DlgAnimPicBoxYellowVest = null;
                    }
                    if (DlgAnimPicBoxOrangeVest != null) {
                        DlgAnimPicBoxOrangeVest.Dispose();
                        DlgAnimPicBoxOrangeVest = null;
                    }
                    if (DlgAnimPicBoxHardHat != null) {
                        DlgAnimPicBoxHardHat.Dispose();
                        DlgAnimPicBoxHardHat = null;
                    }
                    if (DlgAnimPicBoxDetectionDome != null) {
                        DlgAnimPicBoxDetectionDome.Dispose();
                        DlgAnimPicBoxDetectionDome = null;
                    }
                    if (DlgAnimPicBoxBapTag != null) {
                        DlgAnimPicBoxBapTag.Dispose();
                        DlgAnimPicBoxBapTag = null;
                    }
                    if (DlgAnimPicBoxAssetTag != null) {
                        DlgAnimPicBoxAssetTag.Dispose();
                        DlgAnimPicBoxAssetTag = null;
                    }
                    if (DlgAnimPicBoxLeftArrow != null) {
                        DlgAnimPicBoxLeftArrow.Dispose();
                        DlgAnimPicBoxLeftArrow = null;
                    }
                    if (DlgAnimPicBoxRightArrow != null) {
                        DlgAnimPicBoxRightArrow.Dispose();
                        DlgAnimPicBoxRightArrow = null;
                    }
                    if (DlgAnimPicBoxStart != null) {
                        DlgAnimPicBoxStart.Dispose();
                        DlgAnimPicBoxStart = null;
                    }
                    if (DlgAnimPicBoxStop != null) {
                        DlgAnimPicBoxStop.Dispose();
                        DlgAnimPicBoxStop = null;
                    }
                    if (DlgMessageOutputBox != null) {
                        DlgMessageOutputBox.Dispose();
                        DlgMessageOutputBox = null;
                    }
                    if (DlgTimeStatusIndicator != null) {
                        DlgTimeStatusIndicator.Dispose();
                        DlgTimeStatusIndicator = null;
                    }
                    if (DlgHealthStatusIndicator != null) {
                        DlgHealthStatusIndicator.Dispose();
                        DlgHealthStatusIndicator = null;
                    }
                    // The settings and shutdown forms are never added to Controls, so they are
                    // disposed here explicitly.
                    if (m_FrmSettings != null) {
                        m_FrmSettings.Dispose();
                        m_FrmSettings = null;
                    }
                    if (m_FrmShutdown != null) {
                        m_FrmShutdown.Dispose();
                        m_FrmShutdown = null;
                    }
                    // The timers are disposed so no tick can reach an already disposed form.
                    if (m_IdleBatteryTimer != null) {
                        m_IdleBatteryTimer.Dispose();
                        m_IdleBatteryTimer = null;
                    }
                    if (m_ScanTimer != null) {
                        m_ScanTimer.Dispose();
                        m_ScanTimer = null;
                    }
					
					//Clean up the mutex before exiting
                    if (m_SingleInstance != null) {
                        // Closing this handle lets the named mutex vanish once no process holds
                        // it, so a later instance's OpenExisting fails and that instance starts
                        // normally.
                        m_SingleInstance.Close();
                    }
					
                    // Clean up the components container
                    if (components != null) {
                        components.Dispose();
					}
                }

				//Clean up own resources
                m_bIsDisposed = true;

				//Pass the call to collaborating objects
                base.Dispose(l_bDisposing);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.DlgAnimPicBoxPower = new AnimatedPictureBox();
            this.DlgAnimPicBoxSettings = new AnimatedPictureBox();
            this.DlgAnimPicBoxYellowVest = new AnimatedPictureBox();
            this.DlgAnimPicBoxOrangeVest = new AnimatedPictureBox();
            this.DlgAnimPicBoxHardHat = new AnimatedPictureBox();
            this.DlgAnimPicBoxDetectionDome = new AnimatedPictureBox();
            this.DlgAnimPicBoxBapTag = new AnimatedPictureBox();
            this.DlgAnimPicBoxAssetTag = new AnimatedPictureBox();
            this.DlgAnimPicBoxLeftArrow = new AnimatedPictureBox();
            this.DlgAnimPicBoxRightArrow = new AnimatedPictureBox();
            this.DlgAnimPicBoxStop = new AnimatedPictureBox();
            this.DlgAnimPicBoxStart = new AnimatedPictureBox();
            this.DlgMessageOutputBox = new PictureTextBox();
            this.DlgHealthStatusIndicator = new ProgressIndicator();
            this.DlgTimeStatusIndicator = new ProgressIndicator();
            this.m_FrmSettings = new FrmSettings();
            this.m_FrmShutdown = new FrmShutdown();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxPower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxYellowVest)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxOrangeVest)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxHardHat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxDetectionDome)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxBapTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxAssetTag)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxLeftArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxRightArrow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxStop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgMessageOutputBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgHealthStatusIndicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgTimeStatusIndicator)).BeginInit();
            this.SuspendLayout();
            // 
            // DlgAnimPicBoxPower
            // 
            this.DlgAnimPicBoxPower.AnimateMouseOver = false;
            this.DlgAnimPicBoxPower.Enabled = false;
            this.DlgAnimPicBoxPower.EndOnStartFrame = false;
            this.DlgAnimPicBoxPower.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxPower.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxPower.Location = new System.Drawing.Point(67, 601);
            this.DlgAnimPicBoxPower.Name = "DlgAnimPicBoxPower";
            this.DlgAnimPicBoxPower.RepeatPlayback = false;
            this.DlgAnimPicBoxPower.ReversePlayback = false;
            this.DlgAnimPicBoxPower.Selected = false;
            this.DlgAnimPicBoxPower.Size = new System.Drawing.Size(125, 125);
            this.DlgAnimPicBoxPower.StepSize = 1;
            this.DlgAnimPicBoxPower.TabIndex = 22;
            this.DlgAnimPicBoxPower.TabStop = false;
            // 
            // DlgAnimPicBoxSettings
            // 
            this.DlgAnimPicBoxSettings.AnimateMouseOver = false;
            this.DlgAnimPicBoxSettings.Enabled = false;
            this.DlgAnimPicBoxSettings.EndOnStartFrame = true;
            this.DlgAnimPicBoxSettings.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxSettings.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxSettings.Location = new System.Drawing.Point(1179, 560);
            this.DlgAnimPicBoxSettings.Name = "DlgAnimPicBoxSettings";
            this.DlgAnimPicBoxSettings.RepeatPlayback = false;
            this.DlgAnimPicBoxSettings.ReversePlayback = false;
            this.DlgAnimPicBoxSettings.Selected = false;
            this.DlgAnimPicBoxSettings.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxSettings.StepSize = 1;
            this.DlgAnimPicBoxSettings.TabIndex = 21;
            this.DlgAnimPicBoxSettings.TabStop = false;
            // 
            // DlgAnimPicBoxYellowVest
            // 
            this.DlgAnimPicBoxYellowVest.AnimateMouseOver = false;
            this.DlgAnimPicBoxYellowVest.BackColor = System.Drawing.Color.White;
            this.DlgAnimPicBoxYellowVest.Enabled = false;
            this.DlgAnimPicBoxYellowVest.EndOnStartFrame = true;
            this.DlgAnimPicBoxYellowVest.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxYellowVest.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxYellowVest.Location = new System.Drawing.Point(247, 69);
            this.DlgAnimPicBoxYellowVest.Name = "DlgAnimPicBoxYellowVest";
            this.DlgAnimPicBoxYellowVest.RepeatPlayback = false;
            this.DlgAnimPicBoxYellowVest.ReversePlayback = false;
            this.DlgAnimPicBoxYellowVest.Selected = false;
            this.DlgAnimPicBoxYellowVest.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxYellowVest.StepSize = 1;
            this.DlgAnimPicBoxYellowVest.TabIndex = 21;
            this.DlgAnimPicBoxYellowVest.TabStop = false;
            // 
            // DlgAnimPicBoxOrangeVest
            // 
            this.DlgAnimPicBoxOrangeVest.AnimateMouseOver = false;
            this.DlgAnimPicBoxOrangeVest.BackColor = System.Drawing.Color.White;
            this.DlgAnimPicBoxOrangeVest.Enabled = false;
            this.DlgAnimPicBoxOrangeVest.EndOnStartFrame = true;
            this.DlgAnimPicBoxOrangeVest.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxOrangeVest.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxOrangeVest.Location = new System.Drawing.Point(562, 69);
            this.DlgAnimPicBoxOrangeVest.Name = "DlgAnimPicBoxOrangeVest";
            this.DlgAnimPicBoxOrangeVest.RepeatPlayback = false;
            this.DlgAnimPicBoxOrangeVest.ReversePlayback = false;
            this.DlgAnimPicBoxOrangeVest.Selected = false;
            this.DlgAnimPicBoxOrangeVest.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxOrangeVest.StepSize = 1;
            this.DlgAnimPicBoxOrangeVest.TabIndex = 22;
            this.DlgAnimPicBoxOrangeVest.TabStop = false;
            // 
            // DlgAnimPicBoxHardHat
            // 
            this.DlgAnimPicBoxHardHat.AnimateMouseOver = false;
            this.DlgAnimPicBoxHardHat.BackColor = System.Drawing.Color.Gray;
            this.DlgAnimPicBoxHardHat.Enabled = false;
            this.DlgAnimPicBoxHardHat.EndOnStartFrame = true;
            this.DlgAnimPicBoxHardHat.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxHardHat.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxHardHat.Location = new System.Drawing.Point(877, 69);
            this.DlgAnimPicBoxHardHat.Name = "DlgAnimPicBoxHardHat";
            this.DlgAnimPicBoxHardHat.RepeatPlayback = false;
            this.DlgAnimPicBoxHardHat.ReversePlayback = false;
            this.DlgAnimPicBoxHardHat.Selected = false;
            this.DlgAnimPicBoxHardHat.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxHardHat.StepSize = 1;
            this.DlgAnimPicBoxHardHat.TabIndex = 23;
            this.DlgAnimPicBoxHardHat.TabStop = false;
            // 
            // DlgAnimPicBoxDetectionDome
            // 
            this.DlgAnimPicBoxDetectionDome.AnimateMouseOver = false;
            this.DlgAnimPicBoxDetectionDome.BackColor = System.Drawing.Color.Gray;
            this.DlgAnimPicBoxDetectionDome.Enabled = false;
            this.DlgAnimPicBoxDetectionDome.EndOnStartFrame = true;
            this.DlgAnimPicBoxDetectionDome.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxDetectionDome.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxDetectionDome.Location = new System.Drawing.Point(1367, 0);
            this.DlgAnimPicBoxDetectionDome.Name = "DlgAnimPicBoxDetectionDome";
            this.DlgAnimPicBoxDetectionDome.RepeatPlayback = false;
            this.DlgAnimPicBoxDetectionDome.ReversePlayback = false;
            this.DlgAnimPicBoxDetectionDome.Selected = false;
            this.DlgAnimPicBoxDetectionDome.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxDetectionDome.StepSize = 1;
            this.DlgAnimPicBoxDetectionDome.TabIndex = 23;
            this.DlgAnimPicBoxDetectionDome.TabStop = false;
            // 
            // DlgAnimPicBoxBapTag
            // 
            this.DlgAnimPicBoxBapTag.AnimateMouseOver = false;
            this.DlgAnimPicBoxBapTag.BackColor = System.Drawing.Color.Gray;
            this.DlgAnimPicBoxBapTag.Enabled = false;
            this.DlgAnimPicBoxBapTag.EndOnStartFrame = true;
            this.DlgAnimPicBoxBapTag.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxBapTag.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxBapTag.Location = new System.Drawing.Point(1367, 0);
            this.DlgAnimPicBoxBapTag.Name = "DlgAnimPicBoxBapTag";
            this.DlgAnimPicBoxBapTag.RepeatPlayback = false;
            this.DlgAnimPicBoxBapTag.ReversePlayback = false;
            this.DlgAnimPicBoxBapTag.Selected = false;
            this.DlgAnimPicBoxBapTag.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxBapTag.StepSize = 1;
            this.DlgAnimPicBoxBapTag.TabIndex = 23;
            this.DlgAnimPicBoxBapTag.TabStop = false;
            // 
            // DlgAnimPicBoxAssetTag
            // 
            this.DlgAnimPicBoxAssetTag.AnimateMouseOver = false;
            this.DlgAnimPicBoxAssetTag.BackColor = System.Drawing.Color.Gray;
            this.DlgAnimPicBoxAssetTag.Enabled = false;
            this.DlgAnimPicBoxAssetTag.EndOnStartFrame = true;
            this.DlgAnimPicBoxAssetTag.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxAssetTag.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxAssetTag.Location = new System.Drawing.Point(1367, 0);
            this.DlgAnimPicBoxAssetTag.Name = "DlgAnimPicBoxAssetTag";
            this.DlgAnimPicBoxAssetTag.RepeatPlayback = false;
            this.DlgAnimPicBoxAssetTag.ReversePlayback = false;
            this.DlgAnimPicBoxAssetTag.Selected = false;
            this.DlgAnimPicBoxAssetTag.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxAssetTag.StepSize = 1;
            this.DlgAnimPicBoxAssetTag.TabIndex = 23;
            this.DlgAnimPicBoxAssetTag.TabStop = false;
            // 
            // DlgAnimPicBoxLeftArrow
            // 
            this.DlgAnimPicBoxLeftArrow.AnimateMouseOver = false;
            this.DlgAnimPicBoxLeftArrow.Enabled = false;
            this.DlgAnimPicBoxLeftArrow.EndOnStartFrame = false;
            this.DlgAnimPicBoxLeftArrow.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxLeftArrow.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxLeftArrow.Location = new System.Drawing.Point(56, 98);
            this.DlgAnimPicBoxLeftArrow.Name = "DlgAnimPicBoxLeftArrow";
            this.DlgAnimPicBoxLeftArrow.RepeatPlayback = false;
            this.DlgAnimPicBoxLeftArrow.ReversePlayback = false;
            this.DlgAnimPicBoxLeftArrow.Selected = false;
            this.DlgAnimPicBoxLeftArrow.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxLeftArrow.StepSize = 1;
            this.DlgAnimPicBoxLeftArrow.TabIndex = 23;
            this.DlgAnimPicBoxLeftArrow.TabStop = false;
            // 
            // DlgAnimPicBoxRightArrow
            // 
            this.DlgAnimPicBoxRightArrow.AnimateMouseOver = false;
            this.DlgAnimPicBoxRightArrow.Enabled = false;
            this.DlgAnimPicBoxRightArrow.EndOnStartFrame = false;
            this.DlgAnimPicBoxRightArrow.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxRightArrow.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxRightArrow.Location = new System.Drawing.Point(1156, 101);
            this.DlgAnimPicBoxRightArrow.Name = "DlgAnimPicBoxRightArrow";
            this.DlgAnimPicBoxRightArrow.RepeatPlayback = false;
            this.DlgAnimPicBoxRightArrow.ReversePlayback = false;
            this.DlgAnimPicBoxRightArrow.Selected = false;
            this.DlgAnimPicBoxRightArrow.Size = new System.Drawing.Size(100, 50);
            this.DlgAnimPicBoxRightArrow.StepSize = 1;
            this.DlgAnimPicBoxRightArrow.TabIndex = 23;
            this.DlgAnimPicBoxRightArrow.TabStop = false;
            // 
            // DlgAnimPicBoxStop
            // 
            this.DlgAnimPicBoxStop.AnimateMouseOver = false;
            this.DlgAnimPicBoxStop.Enabled = false;
            this.DlgAnimPicBoxStop.EndOnStartFrame = false;
            this.DlgAnimPicBoxStop.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxStop.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxStop.Location = new System.Drawing.Point(708, 570);
            this.DlgAnimPicBoxStop.Name = "DlgAnimPicBoxStop";
            this.DlgAnimPicBoxStop.RepeatPlayback = false;
            this.DlgAnimPicBoxStop.ReversePlayback = false;
            this.DlgAnimPicBoxStop.Selected = false;
            this.DlgAnimPicBoxStop.Size = new System.Drawing.Size(200, 150);
            this.DlgAnimPicBoxStop.StepSize = 1;
            this.DlgAnimPicBoxStop.TabIndex = 20;
            this.DlgAnimPicBoxStop.TabStop = false;
            this.DlgAnimPicBoxStop.Click += new System.EventHandler(this.DlgAnimPicBoxStop_Click);
            // 
            // DlgAnimPicBoxStart
            // 
            this.DlgAnimPicBoxStart.AnimateMouseOver = false;
            this.DlgAnimPicBoxStart.Enabled = false;
            this.DlgAnimPicBoxStart.EndOnStartFrame = false;
            this.DlgAnimPicBoxStart.ExcludeDrawingRegion = false;
            this.DlgAnimPicBoxStart.FramePeriod = AnimatedPictureBox.FrameRate.FPS16;
            this.DlgAnimPicBoxStart.Location = new System.Drawing.Point(458, 570);
            this.DlgAnimPicBoxStart.Name = "DlgAnimPicBoxStart";
            this.DlgAnimPicBoxStart.RepeatPlayback = false;
            this.DlgAnimPicBoxStart.ReversePlayback = false;
            this.DlgAnimPicBoxStart.Selected = false;
            this.DlgAnimPicBoxStart.Size = new System.Drawing.Size(200, 150);
            this.DlgAnimPicBoxStart.StepSize = 1;
            this.DlgAnimPicBoxStart.TabIndex = 19;
            this.DlgAnimPicBoxStart.TabStop = false;
            this.DlgAnimPicBoxStart.Click += new System.EventHandler(this.DlgAnimPicBoxStart_Click);
            // 
            // DlgMessageOutputBox
            // 
            this.DlgMessageOutputBox.BackColor = System.Drawing.Color.Transparent;
            this.DlgMessageOutputBox.Location = new System.Drawing.Point(453, 325);
            this.DlgMessageOutputBox.Name = "DlgMessageOutputBox";
            this.DlgMessageOutputBox.Size = new System.Drawing.Size(460, 240);
            this.DlgMessageOutputBox.TabIndex = 0;
            this.DlgMessageOutputBox.TabStop = false;
            // 
            // DlgHealthStatusIndicator
            // 
            this.DlgHealthStatusIndicator.BackColor = System.Drawing.Color.Transparent;
            this.DlgHealthStatusIndicator.CountDownStartValue = 10;
            this.DlgHealthStatusIndicator.DrawBorder = true;
            this.DlgHealthStatusIndicator.DrawGlow = true;
            this.DlgHealthStatusIndicator.Location = new System.Drawing.Point(935, 325);
            this.DlgHealthStatusIndicator.Name = "DlgHealthStatusIndicator";
            this.DlgHealthStatusIndicator.NumSections = 10;
            this.DlgHealthStatusIndicator.PercentageMode = true;
            this.DlgHealthStatusIndicator.PercentValue = ((ushort)(0));
            this.DlgHealthStatusIndicator.SeparatorAngle = 2F;
            this.DlgHealthStatusIndicator.Size = new System.Drawing.Size(280, 280);
            this.DlgHealthStatusIndicator.TabIndex = 23;
            this.DlgHealthStatusIndicator.TabStop = false;
            // 
            // DlgTimeStatusIndicator
            // 
            this.DlgTimeStatusIndicator.BackColor = System.Drawing.Color.Transparent;
            this.DlgTimeStatusIndicator.CountDownStartValue = 12;
            this.DlgTimeStatusIndicator.DrawBorder = true;
            this.DlgTimeStatusIndicator.DrawGlow = true;
            this.DlgTimeStatusIndicator.Location = new System.Drawing.Point(150, 325);
            this.DlgTimeStatusIndicator.Name = "DlgTimeStatusIndicator";
            this.DlgTimeStatusIndicator.NumSections = 12;
            this.DlgTimeStatusIndicator.PercentageMode = false;
            this.DlgTimeStatusIndicator.PercentValue = ((ushort)(0));
            this.DlgTimeStatusIndicator.SeparatorAngle = 2F;
            this.DlgTimeStatusIndicator.Size = new System.Drawing.Size(280, 280);
            this.DlgTimeStatusIndicator.TabIndex = 24;
            this.DlgTimeStatusIndicator.TabStop = false;
            // 
            // m_FrmSettings
            // 
            this.m_FrmSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.m_FrmSettings.ClientSize = new System.Drawing.Size(400, 768);
            this.m_FrmSettings.ControlBox = false;
            this.m_FrmSettings.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.m_FrmSettings.Location = new System.Drawing.Point(966, 0);
            this.m_FrmSettings.MaximizeBox = false;
            this.m_FrmSettings.MaximumSize = new System.Drawing.Size(400, 768);
            this.m_FrmSettings.MinimizeBox = false;
            this.m_FrmSettings.MinimumSize = new System.Drawing.Size(400, 768);
            this.m_FrmSettings.Name = "m_FrmSettings";
            this.m_FrmSettings.ShowIcon = false;
            this.m_FrmSettings.ShowInTaskbar = false;
            this.m_FrmSettings.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.m_FrmSettings.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.m_FrmSettings.Text = "FrmSettings";
            this.m_FrmSettings.TopMost = true;
            this.m_FrmSettings.Visible = false;
            // 
            // m_FrmShutdown
            // 
            this.m_FrmShutdown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.m_FrmShutdown.ClientSize = new System.Drawing.Size(600, 300);
            this.m_FrmShutdown.ControlBox = false;
            this.m_FrmShutdown.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.m_FrmShutdown.Location = new System.Drawing.Point(198, 198);
            this.m_FrmShutdown.MaximizeBox = false;
            this.m_FrmShutdown.MaximumSize = new System.Drawing.Size(600, 300);
            this.m_FrmShutdown.MinimizeBox = false;
            this.m_FrmShutdown.MinimumSize = new System.Drawing.Size(600, 300);
            this.m_FrmShutdown.Name = "m_FrmShutdown";
            this.m_FrmShutdown.ShowIcon = false;
            this.m_FrmShutdown.ShowInTaskbar = false;
            this.m_FrmShutdown.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.m_FrmShutdown.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.m_FrmShutdown.Text = "FrmShutdown";
            this.m_FrmShutdown.TopMost = true;
            this.m_FrmShutdown.Visible = false;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(1366, 768);
            this.Controls.Add(this.DlgAnimPicBoxPower);
            this.Controls.Add(this.DlgAnimPicBoxSettings);
            this.Controls.Add(this.DlgAnimPicBoxYellowVest);
            this.Controls.Add(this.DlgAnimPicBoxOrangeVest);
            this.Controls.Add(this.DlgAnimPicBoxHardHat);
            this.Controls.Add(this.DlgAnimPicBoxDetectionDome);
            this.Controls.Add(this.DlgAnimPicBoxBapTag);
            this.Controls.Add(this.DlgAnimPicBoxAssetTag);
            this.Controls.Add(this.DlgAnimPicBoxLeftArrow);
            this.Controls.Add(this.DlgAnimPicBoxRightArrow);
            this.Controls.Add(this.DlgAnimPicBoxStop);
            this.Controls.Add(this.DlgAnimPicBoxStart);
            this.Controls.Add(this.DlgMessageOutputBox);
            this.Controls.Add(this.DlgHealthStatusIndicator);
            this.Controls.Add(this.DlgTimeStatusIndicator);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximumSize = new System.Drawing.Size(1366, 768);
            this.MinimumSize = new System.Drawing.Size(1366, 768);
            this.Name = "FrmMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Tag Health Tester - Version 1.6.0";
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxPower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxYellowVest)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxOrangeVest)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxHardHat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxDetectionDome)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxBapTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxAssetTag)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxLeftArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxRightArrow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxStop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgAnimPicBoxStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgMessageOutputBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgHealthStatusIndicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DlgTimeStatusIndicator)).EndInit();
            this.ResumeLayout(false);
            this.m_FrmSettings.Hide();
            this.m_FrmShutdown.Hide();
		}
		#endregion
	}
}
