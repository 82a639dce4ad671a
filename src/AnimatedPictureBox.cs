using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace TagHealthTester {
	/// <summary>
	/// Represents a control object that renders an animated series of bitmap images
	///
	/// NOTE:         GIF bitmap with full frame hard copy resolution.
	/// </summary>
	public class AnimatedPictureBox : PictureBox {
		//////////////////////////////////////////////////////////////////////////////////
		// ENUMERATIONS
		//////////////////////////////////////////////////////////////////////////////////
		// Possible frame rate speeds to animate the GIF (by frames per second - exp fmt)
		public enum FrameRate : int {
				/// <summary>
				/// Each value is the timer interval in milliseconds, not a frame count. FPS20 is 50
				/// ms, giving 1000 / 50 = 20 ticks per second; FPS16 is 60 ms, giving about 16.7.
				/// FramePeriod casts Interval straight back, so an interval not in this list reads
				/// back as an unnamed value.
				/// </summary>
				FPS1	= 1000,
				FPS10	= 100,
				FPS16	= 60,
				FPS20	= 50,
				FPS23	= 43,
				FPS30	= 33,
				FPS60	= 17
			}

		// This enum represents the current count of giff images (animation sequences) that
		// an animated picture box will contain.
		public enum Keyframes : int {
				// A normal arrow image that indicates an up, down, or exit path
				SOLIDARROW = 0,

				// A pressed or selected arrow image that indicates a data entry manager by the user
				PRESSARROW = 1,

				// A ghosted arrow - used to indicate a disabled path
				GHOSTEDARROW = 2
			}
		
		//////////////////////////////////////////////////////////////////////////////////
		// PRIVATE MEMBERS
		//////////////////////////////////////////////////////////////////////////////////
		// GIF animation and processing variables for the display
		private const ushort m_iDefaultBorderThickness = 0;
		/// <summary>
		/// AddArc takes this as the side of each corner's bounding square, so the rounded corners
		/// have a radius of 14.5 px.
		/// </summary>
		private const ushort m_iDefaultBorderArcDiameter = 29;
		private const ushort m_iDefaultStepSize = 1;
		private const FrameRate m_iDefaultTimerTickPeriod = FrameRate.FPS20;

		/// <summary>
		/// After SetupGifImage, the base Image property refers to this same object.
		/// SelectActiveFrame changes its frame in place, so the displayed picture follows it.
		/// </summary>
		private Image m_GifImage;
		private FrameDimension m_Dimension;

		/// <summary>
		/// SetExclusionRegion builds this from the control's size at that moment and does not
		/// rebuild it on resize. Every ExcludeDrawingRegion set, true or false, rebuilds it.
		/// </summary>
		private Region m_ExcludeDrawingRegion;
		private bool m_bExcludeDrawingRegion;
		
		private ColorMatrix m_GrayScaleMatrix;

		/// <summary>
		/// ReversePlayback matters only when RepeatPlayback is true, and EndOnStartFrame only when
		/// it is false.
		/// </summary>
		private bool m_bRepeatPlayback;
		private bool m_bReversePlayback;
		private bool m_bAnimateMouseOver;
		private bool m_bEndOnStartFrame;

		/// <summary>
		/// GetNextFrame keeps this within 0 to m_iFrameCount - 1. While m_iFrameCount is 0,
		/// SetCurrentFrame ignores every index. The timer must not be started then, because
		/// GetNextFrame uses m_GifImage without a check.
		/// </summary>
		private int m_iCurrentFrame;
		private int m_iFrameCount;
		/// <summary>
		/// This can turn negative: reverse playback flips its sign in place, so StepSize reads back
		/// negative while playing backwards. With 4 frames from a reset, the ticks show 1, 2, 3, 3,
		/// 2, 1, 0, 0, 1, so each end frame appears on two consecutive ticks.
		/// </summary>
		private int m_iStepSize;
		/// <summary>
		/// This is a Windows Forms timer, so ticks run on the UI thread and never overlap painting
		/// or click handling.
		/// </summary>
		private Timer m_PlayTimer;
		private bool m_bSelected;

		private bool m_bIsDisposed = false;

		//////////////////////////////////////////////////////////////////////////////////
		// PUBLIC PROPERTIES
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  Flag indicating whether the control should animate while the mouse
		///           is over it.
		/// </summary>
		public bool AnimateMouseOver {
			get {
				return m_bAnimateMouseOver;
			}
			set {
				m_bAnimateMouseOver = value;
			}
		}

		/// <summary>
		/// PURPOSE:  To return the current key frame in the GIF on display
		/// </summary>
		public int CurrentFrame {
			get {
				return m_iCurrentFrame;
			}
		}

		/// <summary>
		/// PURPOSE:  Determines whether when the animation completes it resets to displaying its first
		///           key frame or stops at the last keyframe
		/// </summary>
		public bool EndOnStartFrame {
			get {
				return m_bEndOnStartFrame;
			}
			set {
				m_bEndOnStartFrame = value;
			}
		}

		/// <summary>
		/// PURPOSE:  If set to true, disables rendering the control within a
		///           region to allow for a non-rectangular animation.
		///           
		/// NOTE:     When a exclude region is defined, any animation drawing
		///           outside the excluded region will be dropped on the floor
		/// </summary>
		public bool ExcludeDrawingRegion {
			get {
				return m_bExcludeDrawingRegion;
			}
			set {
				m_bExcludeDrawingRegion = value;
				SetExclusionRegion();
			}
		}
		
		/// <summary>
		/// PURPOSE:  Defines the time period rendering of 1 frame
		/// </summary>
		public FrameRate FramePeriod {
			// The designer sets this after the constructor has created m_PlayTimer. After Dispose
			// the timer is null.
			get {
				// Load in the timer interval
				return (FrameRate)m_PlayTimer.Interval;
			}
			set {
				// Set the timer interval
				m_PlayTimer.Interval = (int)value;
			}
		}

		/// <summary>
		/// PURPOSE:  Determines if a repeated animation reverses its direction
		///           when it reaches either end of the sequence.
		/// </summary>
		public bool ReversePlayback {
			get {
				return m_bReversePlayback;
			}
			set {
				m_bReversePlayback = value;
			}
		}

		/// <summary>
		/// PURPOSE:  If set to true, the bitmap animation plays in a repeated
		///           cycle until stopped by an explicity call to StopAnimation
		/// </summary>
		public bool RepeatPlayback {
			get {
				return m_bRepeatPlayback;
			}
			set {
				m_bRepeatPlayback = value;
			}
		}
		
		/// <summary>
		/// PURPOSE:  To determine if the picture is selected or not by the cursor.
		/// </summary>
		public bool Selected {
			get {
				return m_bSelected;
			}
			set {
				m_bSelected = value;
			}
		}

		/// <summary>
		/// PURPOSE:  Represents the number of keyframes that the bitmap animation
		///           advances at each timer tick (all things being equal)
		/// </summary>
		public int StepSize {
			get {
				return m_iStepSize;
			}
			set {
				m_iStepSize = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////////////
		// CONSTRUCTORS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To create an empty AnimatedPictureBox object
		/// </summary>
		public AnimatedPictureBox() {
			// Initialize the state about being dispatched
			m_bIsDisposed = false;

			// Initialize the state about the animated display
			m_iCurrentFrame = 0;
			// This block is repeated in the path constructor, so a change to any default must be
			// made in both.
			m_iFrameCount = 0;
			m_iStepSize = m_iDefaultStepSize;
			m_bRepeatPlayback = false;
			m_bReversePlayback = false;
			m_bAnimateMouseOver = false;
			m_bEndOnStartFrame = false;
			m_bExcludeDrawingRegion = false;
			// Enabled gates input only. It never starts or stops m_PlayTimer; only StartAnimation
			// and StopAnimation do. FrmShutdown hit-tests the button bounds in its own
			// OnMouseClick.
			Enabled = false;

			// Setup the animation display interface parameters to achieve a gixen
			// degree of overdraw when introduced into a defined sequence of keyframes
			// for an animation
			this.BorderStyle = BorderStyle.None;
			// Only this constructor turns on double buffering; the path constructor leaves the
			// default.
			this.DoubleBuffered = true;

			// Now setup the animation timer
			m_PlayTimer = new Timer();
			m_PlayTimer.Tick += new EventHandler(PlayTimer_Tick);
			m_PlayTimer.Interval = (int)m_iDefaultTimerTickPeriod;
			m_PlayTimer.Enabled = false;

			// Initialize the picture "Selected" status to always be false
			m_bSelected = false;

			// Initialize the gray scale filter algorithm
			m_GrayScaleMatrix = new ColorMatrix(new float[][] {
				new float[] {.3f, .3f, .3f, 0, 0},
				new float[] {.59f, .59f, .59f, 0, 0},
				new float[] {.11f, .11f, .11f, 0, 0},
				new float[] {    0,	   0,	   0, 1, 0},
				new float[] {    0,	   0,	   0, 0, 1}
			});
		}

		/// <summary>
		/// PURPOSE:  To create an AnimatedPictureBox object using a specified .gif path
		/// </summary>
		/// <param name="l_sGifPath">The path to the animated gif image</param>
		public AnimatedPictureBox(string l_sGifPath) {
			// Initialize the state about being dispatched
			m_bIsDisposed = false;

			// Initialize the state about the animated display
			m_iCurrentFrame = 0;
			m_iFrameCount = 0;
			m_iStepSize = m_iDefaultStepSize;
			m_bRepeatPlayback = false;
			m_bReversePlayback = false;
			m_bAnimateMouseOver = false;
			m_bEndOnStartFrame = false;
			m_bExcludeDrawingRegion = false;
			Enabled = false;

			// Setup the animation display interface parameters
			this.BorderStyle = BorderStyle.None;

			// Now setup the animation timer
			m_PlayTimer = new Timer();
			m_PlayTimer.Tick += new EventHandler(PlayTimer_Tick);
			m_PlayTimer.Interval = (int)m_iDefaultTimerTickPeriod;
			m_PlayTimer.Enabled = false;

			// Initialize the picture "Selected" status to always be false
			m_bSelected = false;

			// Initialize the gray scale filter algorithm
			m_GrayScaleMatrix = new ColorMatrix(new float[][] {
				new float[] {.3f, .3f, .3f, 0, 0},
				new float[] {.59f, .59f, .59f, 0, 0},
				new float[] {.11f, .11f, .11f, 0, 0},
				new float[] {    0,	   0,	   0, 1, 0},
				new float[] {    0,	   0,	   0, 0, 1}
			});

			// Setup the animated picture pointed to by the arrow graphics
			try {
				// A failure here is written to the console and passed on to the caller.
				SetupGifImage(l_sGifPath);
			} catch(Exception l_Exception) {
				Console.WriteLine("Exception - AnimatedPictureBox() - {0}",l_Exception.Message);
				throw;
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
				// The timer is stopped and disposed before the GIF, so no tick can call
				// SelectActiveFrame on a disposed image.
				if(l_bDisposing) {
					if (m_PlayTimer != null) {
						// Disable the timer
						m_PlayTimer.Enabled = false;

						// Release the timer from memory
						m_PlayTimer.Dispose();

						// Explicitly clear its pointer
						m_PlayTimer = null;
					}

					if (m_GifImage!=null) {
						// Release resources associated with the GIF image
						m_GifImage.Dispose();

						// Expliticity clear its pointer
						m_GifImage = null;
					}

					if (m_ExcludeDrawingRegion!=null) {
						// Release the region from memory
						m_ExcludeDrawingRegion.Dispose();

						// Explicitly clear its pointer
						m_ExcludeDrawingRegion = null;
					}
				}

				// Mark the object as being disposed
				m_bIsDisposed = true;

				// Call the base class behavior
				base.Dispose(l_bDisposing);
			}
		}

		/// <summary>
		/// PURPOSE:  To retrieve the next animation frame to display based on the
		///           property settings that direct the playback behavior
		/// </summary>
		private Image GetNextFrame() {
			// Increment the frame by step for the GIF animation
			m_iCurrentFrame += m_iStepSize;

			// Determine if the end of play has been reached either end, forward or reverse
			if (m_iCurrentFrame >= m_iFrameCount || m_iCurrentFrame < 0) {
				// Determine the type of playback
				if (m_bRepeatPlayback) {
					// If reverse playback, then reverse the direction
					if (m_bReversePlayback) {
						// Change the direction by multiplying the step size by -1
						m_iStepSize*= -1;

						// Restart the animation in the opposite diretion
						m_iCurrentFrame += m_iStepSize;
					}
					else {
						// Restart the animation back from the start
						m_iCurrentFrame = 0;
					}
				} else {
					// Determine what the keyframe should be on an end of animation play
					if (m_bEndOnStartFrame) {
						// Non-repeating playback ends on frame 0 or on the last frame. With 4
						// frames and step 1, the tick that reaches 4 sets 0 here or 3 below and
						// stops the timer, but that tick still selects and shows the frame.
						m_iCurrentFrame = 0;
					}
					else {
						m_iCurrentFrame = m_iFrameCount-1;
					}

					// The animation is complete; stop the animation
					StopAnimation();
				}
			}

			// Set the animation to the current key frame
			m_GifImage.SelectActiveFrame(m_Dimension, m_iCurrentFrame);

			// Return the current frame image
			return m_GifImage;
		}

		/// <summary>
		/// PURPOSE:  To render the control, excluding the exclusion region from
		///           the drawing area when enabled.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe) {			
			// Check if the animation is performed within an included region - except any rendering
			// that appears outside of the region
			if (m_bExcludeDrawingRegion && m_ExcludeDrawingRegion!=null) {
				// Except the excluded region from rendering
				pe.Graphics.ExcludeClip(m_ExcludeDrawingRegion);
			}

			// Perform the rendering using the base behavior
			base.OnPaint(pe);
		}

		//////////////////////////////////////////////////////////////////////////////////
		// EVENT HANDLERS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To handle the event where the animation timer ticks - used to
		///           to advance the animation sequence upon a tick
		/// </summary>
		private void PlayTimer_Tick(object l_Sender, EventArgs l_EventArgs) {
			// Get the next GIF animation in the efeect
			Image = GetNextFrame();
			
			// Post a repaint event 
			this.Invalidate();
		}
		
		//////////////////////////////////////////////////////////////////////////////////
		// PUBLIC METHODS
		//////////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// PURPOSE:  To advance the current frame of the animation to a sepcific keyframe
		/// </summary>
		public void SetCurrentFrame(int l_iCurrentFrame) {
			// If the key frame is a valid frame for the bitmap GIF animation then
			// advance the animation to that frame
			if (l_iCurrentFrame >= 0 && l_iCurrentFrame < m_iFrameCount) {
				// Assign the current frame, increment for the next display
				m_iCurrentFrame = l_iCurrentFrame;

				// Determine the bitmap for the keyframe to display
				m_GifImage.SelectActiveFrame(m_Dimension, m_iCurrentFrame);

				// Assign the GIF image to the controlled display
				Image = m_GifImage;

				// Repaint the control
				this.Invalidate();
			}
		}

		/// <summary>
		/// PURPOSE:  To setup the region within which the picturebox contrl is permitted
		///           to render its contents
		/// </summary>
		private void SetExclusionRegion() {
			// Create a rounded rectangle geometry matching the control bounds
			GraphicsPath gp = new GraphicsPath();
			// The four arcs run clockwise from the top-left corner, each in a 29 x 29 square in
			// its corner. For a 100 x 50 control, the right-hand squares start at x = 71 and the
			// bottom ones at y = 21.
			gp.AddArc(new Rectangle(0, 0, m_iDefaultBorderArcDiameter, m_iDefaultBorderArcDiameter),
				180F, 90F);
			gp.AddArc(new Rectangle(this.Width - m_iDefaultBorderArcDiameter, 0,
				m_iDefaultBorderArcDiameter, m_iDefaultBorderArcDiameter), 270F, 90F);
			gp.AddArc(new Rectangle(this.Width - m_iDefaultBorderArcDiameter,
				this.Height - m_iDefaultBorderArcDiameter, m_iDefaultBorderArcDiameter,
				m_iDefaultBorderArcDiameter), 0F, 90F);
			gp.AddArc(new Rectangle(0, this.Height - m_iDefaultBorderArcDiameter,
				m_iDefaultBorderArcDiameter, m_iDefaultBorderArcDiameter), 90F, 90F);
			gp.CloseAllFigures();

			// Setup the region to be rendered within - consistent with the controls bsae border
			// settings, releasing the one built before.
			if (m_ExcludeDrawingRegion != null) {
				m_ExcludeDrawingRegion.Dispose();
			}
			m_ExcludeDrawingRegion = new Region(new Rectangle(0, 0, this.Width, this.Height));
			// An Xor of the full bounds with the rounded rectangle leaves only the four corner
			// pieces outside the arcs. OnPaint excludes that region from the clip, so the image
			// paints only inside the rounded rectangle.
			m_ExcludeDrawingRegion.Xor(gp);

			// Release the temporary resources
			gp.Dispose();
		}

		/// <summary>
		/// PURPOSE:  To update the control to render in gray scale instead of color
		/// </summary>
		public void SetGrayScale() {
			// Ensure the animation is setup
			if (m_GifImage != null) {
				// Copy the current frame into a 32 bit bitmap: a GIF may load in an indexed format,
				// which Graphics.FromImage refuses
				Bitmap l_TempBmp = new Bitmap(m_GifImage);

				// Set the graphics to draw with this bitmap on update
				Graphics l_TempGraphics = Graphics.FromImage(l_TempBmp);

				// Load in the image attributes
				ImageAttributes l_TempImageAttributes = new ImageAttributes();

				// Assign the grayscale color matrix to the attributes
				l_TempImageAttributes.SetColorMatrix(m_GrayScaleMatrix);

				// Perform the conversion down to gray-scale
				l_TempGraphics.DrawImage(l_TempBmp, new Rectangle(0, 0, l_TempBmp.Width, l_TempBmp.Height),
					0, 0, l_TempBmp.Width, l_TempBmp.Height, GraphicsUnit.Pixel, l_TempImageAttributes);

				// Clean up the resources used
				l_TempGraphics.Dispose();
				// The matrix used by DrawImage above sets each of R, G and B to .3R + .59G + .11B.
				// The weights sum to 1, so white stays white, and (200, 100, 50) becomes 60 + 59 +
				// 5.5 = 124.5 in every channel.
				l_TempImageAttributes.Dispose();

				// Update the control to render in grayscale - the result of using the color matrix
				Image l_OldImage = Image;
				Image = l_TempBmp;
				// l_TempBmp is a copy, so the GIF keeps its colours for the next frame shown. An
				// earlier gray copy is released here.
				if (l_OldImage != m_GifImage) {
					l_OldImage.Dispose();
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// PURPOSE:  To setup the picturebox control to animate a gif image
		/// </summary>
		/// <param name="l_sGifPath">Path to the GIF animation resource image</param>
		public void SetupGifImage(string l_sGifPath) {
			// Initialize the animation sequence from file
			m_GifImage = Image.FromFile(l_sGifPath);

			// Determine the display resolution of the animation - appears to require
			// a first frame dimension definition
			m_Dimension = new FrameDimension(m_GifImage.FrameDimensionsList[0]);

			// Determine the total number of keyframes the sequence may contain
			m_iFrameCount = m_GifImage.GetFrameCount(m_Dimension);

			// Clip the image into the picturebox control
			Image = m_GifImage;

			// Keep the animation idle - we do not start playing it back by default on loading
			Enabled = false;

			// Setup the width and height based upon the current key frame being rendered
			this.Width = m_GifImage.Width;
			// The control takes the GIF's pixel size, overriding any designer Size. An existing
			// exclusion region is not rebuilt for the new size.
			this.Height = m_GifImage.Height;
		}

		/// <summary>
		/// PURPOSE:  To setup the picturebox control to animate a gif image
		/// </summary>
		/// <param name="l_GifStream">
		/// A stream to the GIF animation resource image
		/// </param>
		public void SetupGifImage(Stream l_GifStream) {
			// Initialize the animation sequence from the stream
			m_GifImage = Image.FromStream(l_GifStream);

			// Determine the display resolution of the animation - appears to require
			// a first frame dimension definition
			m_Dimension = new FrameDimension(m_GifImage.FrameDimensionsList[0]);

			// Determine the total number of keyframes the sequence may contain
			m_iFrameCount = m_GifImage.GetFrameCount(m_Dimension);

			// Clip the image into the picturebox control
			Image = m_GifImage;

			// Keep the animation idle - we do not start playing it back by default on loading
			Enabled = false;

			// Setup the width and height based upon the current key frame being rendered
			this.Width = m_GifImage.Width;
			// Image.FromStream keeps reading from the stream for the image's lifetime, so the
			// caller must leave the stream open until the image is disposed. The previous
			// m_GifImage is not disposed here, so FrmShutdown disposes the old Image before
			// calling this.
			this.Height = m_GifImage.Height;
		}

		/// <summary>
		/// PURPOSE:  To reset the animation sequence to its start position
		/// </summary>
		public void ResetAnimation() {
			// Set the current frame back to the beginning of its sequence
			m_iCurrentFrame = 0;
			
			// Set the display - which completes an animation reset call
			SetCurrentFrame(m_iCurrentFrame);
		}

		/// <summary>
		/// PURPOSE:  To start the animation sequence - indicated by the keyframe set
		/// </summary>
		public void StartAnimation() {
			// Start the timer that advances the animation
			m_PlayTimer.Enabled = true;
		}

		/// <summary>
		/// PURPOSE:  To stop the animation sequence - indicated by the keyframse set
		/// </summary>
		public void StopAnimation() {
			// Stop the GIF from animation
			m_PlayTimer.Enabled = false;
		}
	}
}
