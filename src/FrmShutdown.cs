using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TagHealthTester {

	/// <summary>
	/// A FrmShutdown instance represents the the Shutdown series frame displayed by the Tag Health Tester
	/// application.  This frame is where a user is automatically directed if there is a low battery condition
	/// or if a testing session exceeds the maximum available time.  The user may also select the On/Off button
	/// at the bottom left of the status control panel to be directed to this frame.  The frame renderes a 
	/// modal dialog prompting the user - it allows them a chance to canel the shutdown.
	/// </summary>
	public partial class FrmShutdown : Form {
		//////////////////////////////////////////////////////////////////////////////////
		// ENUMERATIONS
		//////////////////////////////////////////////////////////////////////////////////
		public enum WarningMessage : int {
				/// <summary>
				/// SetWarningMessage handles only these three values; any other value matches no
				/// case and leaves every picture box's visibility as it was.
				/// </summary>
				ShutdownWarning = 0,		// Explicit action taken by the user to shutdown (pressed on/off bttn)
				IdleWarning = 1,				// Machine has been left idle for X time period
				BatteryWarning = 2			// Running the machine off the remaining battery life
			}

		//////////////////////////////////////////////////////////////////////////////////
		// STATIC MEMBERS
		//////////////////////////////////////////////////////////////////////////////////
		private static int m_iMenuReturnDelay = 500;  // .5 second

		//////////////////////////////////////////////////////////////////////////////////
		// PRIVATE MEMBERS
		//////////////////////////////////////////////////////////////////////////////////
		private bool m_bIsDisposed = false;
		
		//////////////////////////////////////////////////////////////////////////////////
		// CONSTRUCTORS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To create a form object representing the Shutdown dialog
		/// </summary>
		public FrmShutdown() {
			// This must run first, because InitializeGraphics and SetWarningMessage both use the
			// designer-created controls. The constructor loads only the idle, battery and cancel
			// graphics. ShutDownPicBox, StopTestPicBox and ShutdownButton get images only when the
			// caller picks SetDesktopMode or SetKioskMode.
			InitializeComponent();

			// Setup the graphical display of the form items
			InitializeGraphics();

			// By default and for default startup, set to a shutdown message
			SetWarningMessage(WarningMessage.ShutdownWarning);
		}

		//////////////////////////////////////////////////////////////////////////////////
		// PUBLIC METHODS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To force processing to continue with a Cancellation
		///
		/// NOTE:     This method is used to return the application to normal operating
		///           behavior with a cancellation in the event that the frame does not
		///           have mouse or touch focus.  Effectively it allows the application
		///           to stop executing significant modal dialog processing in the background
		/// </summary>
		public void ForceCancellation() {
			// Refresh the view of the form
			Refresh();

			// Simulate a cancellation shutdown dialog
			DialogResult = DialogResult.Cancel;
  	}

		/// <summary>
		/// PURPOSE:  To initialize the graphical controls for the form
		/// </summary>
		public void InitializeGraphics() {
			// Get the current assembly
			Assembly l_CurrentAssembly = Assembly.GetExecutingAssembly();

			// Get an input stream to the text bitmap representing the Shutdown on Idle message
			Stream l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester." +
				"Resources.ShutdownIdleText.gif");
				
			// If the picture box control has already ben disposed then free up the image file
			if(IdleWarningPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(IdleWarningPicBox.Image != null) {
					// Free up the picture bitmap in memory
					IdleWarningPicBox.Image.Dispose();

					// Delete the object instance
					IdleWarningPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				IdleWarningPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				IdleWarningPicBox.Width = IdleWarningPicBox.Image.Width;
				// Resource names are case-sensitive and must match the embedded name, including
				// its namespace prefix. A wrong name returns a null stream, and the Bitmap
				// constructor then throws. The bitmap keeps reading from the stream it was built
				// on, so that stream must stay open while the image is in use. Resizing keeps the
				// designer Location, so the box grows right and down from (25, 10).
				IdleWarningPicBox.Height = IdleWarningPicBox.Image.Height;
			}

			// Get an input stream to the text bitmap representing the Shutdown on Battery Warning
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources." +
				"ShutdownBatteryText.gif");
			
			// If the picture box control has already ben disposed then free up the image file
			if(BatteryWarningPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(BatteryWarningPicBox.Image != null) {
					// Free up the picture bitmap in memory
					BatteryWarningPicBox.Image.Dispose();

					// Delete the object instance
					BatteryWarningPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				BatteryWarningPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				BatteryWarningPicBox.Width = BatteryWarningPicBox.Image.Width;
				// The idle and battery boxes share ShutDownPicBox's designer Location of (25, 10).
				// They overlap, so SetWarningMessage keeps exactly one of the three visible.
				BatteryWarningPicBox.Height = BatteryWarningPicBox.Image.Height;
			}

			// Get an input stream to the text bitmap representing the Cancel Shutdown message
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources." +
				"CancelShutdownText.gif");

			// If the picture box control has already ben disposed then free up the image file
			if(CancelShutdownPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(CancelShutdownPicBox.Image != null) {
					// Free up the picture bitmap in memory
					CancelShutdownPicBox.Image.Dispose();

					// Delete the object instance
					CancelShutdownPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				CancelShutdownPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				CancelShutdownPicBox.Width = CancelShutdownPicBox.Image.Width;
				// CancelShutdownPicBox shares (50, 120) with StopTestPicBox, and each warning
				// shows one of the two. The old image is disposed before it is replaced, so
				// repeated calls do not keep the previous bitmap alive.
				CancelShutdownPicBox.Height = CancelShutdownPicBox.Image.Height;
			}

			// Get an input stream to the cancel graphics
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources." +
				"CancelBoxAnim.gif");

			// Set the Image box
			if(CancelShutdownButton != null) {
				// If there is already an valid image file loaded into memory (i.e. this funciton may have been
				// called to re-set the graphics after a resolution change) clear it out and make room for
				// a new one.
				if(CancelShutdownButton.Image != null) {
					// Release the resources used by the image
					CancelShutdownButton.Image.Dispose();

					// Clear the image object pointer
					CancelShutdownButton.Image = null;
				}

				// Setup the image file
				CancelShutdownButton.SetupGifImage(l_ResourceStream);
			}
		}

		/// <summary>
		/// PURPOSE:  To handle when the user clicks on the frame window with the mouse
		///
		/// NOTE:     The behavior of the application depends on the control button pressed.
		/// </summary>
		/// <param name="l_EventArgs">Event arguments object</param>
		protected override void OnMouseClick(MouseEventArgs l_EventArgs) {
			// A user interaction has been detected, clear the idle counter
			FrmMain.ClearIdleCounter();

			// Check if the YES button has been clicked
			if(l_EventArgs.X >= ShutdownButton.Left && l_EventArgs.X <= ShutdownButton.Right &&
				l_EventArgs.Y >= ShutdownButton.Top && l_EventArgs.Y <= ShutdownButton.Bottom) {

				// Change the state of the YES button to indicate the button has been pressed
				ShutdownButton.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.PRESSARROW);

				// Force a redraw of the form client area
				this.Refresh();

				// Pause the application
				System.Threading.Thread.Sleep(m_iMenuReturnDelay);

				// Close out the form with an "OK" semantic
				this.DialogResult = DialogResult.OK;
			}
			// Check if the Cancel button has been clicked
			else if(l_EventArgs.X >= CancelShutdownButton.Left && l_EventArgs.X <= CancelShutdownButton.Right &&
			   l_EventArgs.Y >= CancelShutdownButton.Top && l_EventArgs.Y <= CancelShutdownButton.Bottom) {

				// Change the state of the Cancel button to indicate the button has been pressed
				CancelShutdownButton.SetCurrentFrame((int)AnimatedPictureBox.Keyframes.PRESSARROW);

				// Force a redraw of the form client area
				this.Refresh();

				// Pause the application momentarily
				System.Threading.Thread.Sleep(m_iMenuReturnDelay);

				// Close out the form with a "Cancel" semantic
				this.DialogResult = DialogResult.Cancel;
			}

			// Call the base behavior
			base.OnMouseClick(l_EventArgs);
		}

		/// <summary>
		/// PURPOSE:  To handle when the frame window is first shown on the display
		/// </summary>
		/// <param name="l_EventArgs">Event arguments object</param>
		protected override void OnShown(EventArgs l_EventArgs) {
			// Ensure the arrows are showing "normal" graphics
			ShutdownButton.StopAnimation();
			// A click leaves its button on the pressed frame (PRESSARROW, 1), and the same form
			// instance can be shown again. So each showing stops both timers and returns both
			// buttons to frame 0. Stopping first keeps a running timer from moving the frame past
			// the reset.
			ShutdownButton.ResetAnimation();
			// A button with no GIF loaded stays blank. SetCurrentFrame ignores every index while
			// the frame count is 0, so the reset changes nothing there.
			CancelShutdownButton.StopAnimation();
			CancelShutdownButton.ResetAnimation();

			// Pass control to the base behavior
			base.OnShown(l_EventArgs);
		}

		/// <summary>
		/// PURPOSE:  To re-set the graphics to use when operating in desktop mode
		///
		/// NOTE:     In desktop mode, the frame contains graphics that allow for closing
		///           the application or cancellation
		/// </summary>
		public void SetDesktopMode() {
			// Get the current assembly
			Assembly l_CurrentAssembly = Assembly.GetExecutingAssembly();

			// Get an input stream to the text bitmap representing the mode of the shutdown
			Stream l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.CloseApplicationText.gif");
				
			// If the picture box control has already ben disposed then free up the image file
			if(ShutDownPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(ShutDownPicBox.Image != null) {
					// Free up the picture bitmap in memory
					ShutDownPicBox.Image.Dispose();

					// Delete the object instance
					ShutDownPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				ShutDownPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				ShutDownPicBox.Width = ShutDownPicBox.Image.Width;
				// Desktop mode differs from kiosk mode only in the three resource names. Both
				// write the same three controls, so whichever of SetDesktopMode or SetKioskMode
				// runs last decides the text and the button graphic.
				ShutDownPicBox.Height = ShutDownPicBox.Image.Height;
			}

			// Get an input stream to the text bitmap representing the shutdown target
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.StopTestCloseAppText.gif");
			
			// If the picture box control has already ben disposed then free up the image file
			if(StopTestPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(StopTestPicBox.Image != null) {
					// Free up the picture bitmap in memory
					StopTestPicBox.Image.Dispose();

					// Delete the object instance
					StopTestPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				StopTestPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				StopTestPicBox.Width = StopTestPicBox.Image.Width;
				// After SetupGifImage, ShutdownButton's Image is the same object as its internal
				// GIF, so disposing it here frees the previous animation. SetupGifImage then
				// resizes the button to the GIF, replacing the designer's 100 x 50 while keeping
				// its Location of (63, 200).
				StopTestPicBox.Height = StopTestPicBox.Image.Height;
			}

			// Get an input stream to the bitmap representing the option to the right
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.CloseBoxAnim.gif");

			// Set the shutdown button image box
			if(ShutdownButton != null) {
				// If there is already an valid image file loaded into memory (i.e. this funciton may have been
				// called to re-set the graphics after a resolution change) clear it out and make room for
				// a new one.
				if(ShutdownButton.Image != null) {
					// Release the resources used by the image
					ShutdownButton.Image.Dispose();

					// Clear the image object pointer
					ShutdownButton.Image = null;
				}

				// Setup the image file
				ShutdownButton.SetupGifImage(l_ResourceStream);
			}
		}

		/// <summary>
		/// PURPOSE:  To re-set the graphics to use when operating in kiosk mode
		///
		/// NOTE:     In kiosk mode, the frame contains graphics that allow for shutdown or
		///				cancellation.
		/// </summary>
		public void SetKioskMode() {
			// Get the current assembly
			Assembly l_CurrentAssembly = Assembly.GetExecutingAssembly();

			// Get an input stream to the text bitmap representing the mode of the shutdown
			Stream l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.ShutdownSystemText.gif");
				
			// If the picture box control has already ben disposed then free up the image file
			if(ShutDownPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(ShutDownPicBox.Image != null) {
					// Free up the picture bitmap in memory
					ShutDownPicBox.Image.Dispose();

					// Delete the object instance
					ShutDownPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				ShutDownPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				ShutDownPicBox.Width = ShutDownPicBox.Image.Width;
				// These are the same controls and steps as SetDesktopMode, using the
				// system-shutdown graphics.
				ShutDownPicBox.Height = ShutDownPicBox.Image.Height;
			}

			// Get an input stream to the text bitmap representing the shutdown target
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.StopTestShutdownText.gif");
			
			// If the picture box control has already ben disposed then free up the image file
			if(StopTestPicBox != null) {
				// Check if there is a valid image file loaded into memory
				if(StopTestPicBox.Image != null) {
					// Free up the picture bitmap in memory
					StopTestPicBox.Image.Dispose();

					// Delete the object instance
					StopTestPicBox.Image = null;
				}

				// Create a new instance of the image bitmap file
				StopTestPicBox.Image = new Bitmap(l_ResourceStream);

				// Resize the picturebox dimensions to match the image
				StopTestPicBox.Width = StopTestPicBox.Image.Width;
				StopTestPicBox.Height = StopTestPicBox.Image.Height;
			}

			// Get an input stream to the bitmap representing the option to the right
			l_ResourceStream = l_CurrentAssembly.GetManifestResourceStream("TagHealthTester.Resources.ShutdownBoxAnim.gif");

			// Set the shutdown button image box
			if(ShutdownButton != null) {
				// If there is already an valid image file loaded into memory (i.e. this funciton may have been
				// called to re-set the graphics after a resolution change) clear it out and make room for
				// a new one.
				if(ShutdownButton.Image != null) {
					// Release the resources used by the image
					ShutdownButton.Image.Dispose();

					// Clear the image object pointer
					ShutdownButton.Image = null;
				}

				// Setup the image file
				ShutdownButton.SetupGifImage(l_ResourceStream);
			}
		}

		/// <summary>
		/// PURPOSE:  To configure the warning message type to display when
		///           presenting the shutdown warning dialog
		///
		/// NOTE:     The normal operating mode is to present one of three possible
		///           shutdown warning dialogs depending on what the application
		///           has decide to honor as a shutdown reason.  The three possiblities
		///           are complete battery discharge (battery warning), explicit by 
		///           the operator (shutdown warning), or long term idle (idle warning)
		/// </summary>
		/// <param name="l_WarningMessage">The warning message to display</param>
		public void SetWarningMessage(WarningMessage l_WarningMessage) {
			// Set the warning message to show based on what warning is passed as a parameter
			switch(l_WarningMessage) {
				// Configure text for an on/off button press warning
				case WarningMessage.ShutdownWarning:
					// Show the shutdown do warning
					ShutDownPicBox.Visible = true;
					// Each case sets all five picture boxes, so the result never depends on the
					// message shown before. Only these boxes change. The two button graphics and
					// the OK/Cancel results of OnMouseClick are the same for every message.
					IdleWarningPicBox.Visible = false;
					BatteryWarningPicBox.Visible = false;
					
					// Show the option to stop the test and the shutdown process
					StopTestPicBox.Visible = true;

					// Hide the button to allow cancellation of the shutdown beacuse
					// of an explicit user action
					CancelShutdownPicBox.Visible = false;
					break;

				// Configure text for an extended idle period warning
				case WarningMessage.IdleWarning:
					// Hide the warning shutdown message text
					ShutDownPicBox.Visible = false;
					// Idle and battery differ only in which message box is visible; both show the
					// cancel text in place of the stop-test text.
					IdleWarningPicBox.Visible = true;
					BatteryWarningPicBox.Visible = false;

					// Hide the button that manages an interruption of the shutdown process
					StopTestPicBox.Visible = false;

					// Show the option to cancel the shutdown process
					CancelShutdownPicBox.Visible = true;
					break;

				// Configure text for a low battery warning
				case WarningMessage.BatteryWarning:
					// Hide the warning shutdown message text
					ShutDownPicBox.Visible = false;
					IdleWarningPicBox.Visible = false;
					BatteryWarningPicBox.Visible = true;

					// Hide the button that manages an interruption of the shutdown process
					StopTestPicBox.Visible = false;

					// Show the option to cancel the shutdown process
					CancelShutdownPicBox.Visible = true;
					break;
			}
		}

		//////////////////////////////////////////////////////////////////////////////////
		// PROTECTED METHODS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To clean up the memory used by the object instance
		///
		/// NOTE:     Performs cleanup and memory reallocation - always call the base implementation
		///           when overriding this method
		/// </summary>
		/// <param name="l_bDisposing">True if managed resources should be disposed, false otherwise</param>
		protected override void Dispose(bool l_bDisposing) {
			// Check if the object has already been disposed - so not doing anything
			if(m_bIsDisposed) {
				// Do nothing
			}
			// Otherwise, get rid of the unamanaged and managed resources
			else {
				// Release managed resources
				if(l_bDisposing) {
					// Clean up the "Shutdown" image
					if(ShutDownPicBox != null) {
						// m_bIsDisposed makes a second Dispose call do nothing, base.Dispose
						// included. Each field is set to null after disposal so the null checks in
						// InitializeGraphics, SetDesktopMode and SetKioskMode skip it.
						// SetWarningMessage has no such checks and must only be called before
						// Dispose.
						ShutDownPicBox.Dispose();
						ShutDownPicBox = null;
					}

					// Clean up the "Shutdown by Idle" image
					if(IdleWarningPicBox != null) {
						IdleWarningPicBox.Dispose();
						IdleWarningPicBox = null;
					}

					// Clean up the "Shutdown by Battery" image
					if(BatteryWarningPicBox != null) {
						BatteryWarningPicBox.Dispose();
						BatteryWarningPicBox = null;
					}

					// Clean up the "Stop Test" image
					if(StopTestPicBox != null) {
						StopTestPicBox.Dispose();
						StopTestPicBox = null;
					}

					// Clean up the "Cancel Shutdown" image
					if(CancelShutdownPicBox != null) {
						CancelShutdownPicBox.Dispose();
						CancelShutdownPicBox = null;
					}

					// Clean up the shutdown animation sequence
					if(ShutdownButton != null) {
						// Release the animated picture box contents
						ShutdownButton.Dispose();
						// AnimatedPictureBox.Dispose stops its timer before freeing its GIF, so no
						// tick can reach the freed image.
						ShutdownButton = null;
					}

					// Clean up the cancel shutdown animation sequence
					if(CancelShutdownButton != null) {
						// Release the animated picture box contents
						CancelShutdownButton.Dispose();
						CancelShutdownButton = null;
					}

					// Free up the background components
					if(components != null) {
						components.Dispose();
					}
				}

				// Mark the object as being disposed
				m_bIsDisposed = true;

				// Call the base class behavior
				base.Dispose(l_bDisposing);
			}
		}
	}
}
