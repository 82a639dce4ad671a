/*
 * Shows a fixed-size, borderless, topmost settings panel with a COM port selector, two vertical
 * track bars for antenna addresses and an animated return button. The constructor builds the
 * controls and then loads the return button's GIF from an embedded resource. Each form click is
 * hit-tested against the return button's bounds. A hit shows the pressed frame, pauses, and sets
 * DialogResult to OK, which closes the form when it was shown as a dialog. Showing the form resets
 * the button's animation, and Dispose releases each control once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.IO;

namespace TagHealthTester
{
	/// <summary>
	///  Provides UI for modifying current COM port settings.
	/// </summary>
	public class FrmSettings : Form
	{
		/// <summary>
		///  Upon return button selection delay the response.
		/// </summary>
		private static int m_iMenuReturnDelay = 500;

		#region Component Designer generated code
		
		/// <summary> 
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Label AntAddr1Label;
		private Label AntAddr2Label;
		private Label SerialPortLabel;
		/// <summary>
		/// The selector and both track bars are public, so code outside the form can read or set
		/// them.
		/// </summary>
		public DividingSelector ComSelectionMenu;
		private AnimatedPictureBox ReturnButton;
		public VerticalTrackBar AddressOneTrackBar;
		public VerticalTrackBar AddressTwoTrackBar;

		/// <summary>
		/// Guards Dispose so its body and base.Dispose run only on the first call.
		/// </summary>
		private bool m_bIsDisposed = false;

		/// <summary>
		///  Constructor.
		/// </summary>
		public FrmSettings()
		{
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();
			// Must follow InitializeComponent, because ReturnButton is created there.
			InitializeGraphics();
		}

		/// <summary>
		///  Initialize image controls.
		/// </summary>
		private void InitializeGraphics()
		{
			Assembly l_Assem = Assembly.GetExecutingAssembly();

			// GetManifestResourceStream returns null if this name does not match an embedded
			// resource exactly.
			Stream l_Return = l_Assem.GetManifestResourceStream( "TagHealthTester.Resources.ReturnArrowAnim.gif" );

			ReturnButton.SetupGifImage( l_Return );
		}
		
		/// <summary>
		///  Setup state when UI is shown.
		/// </summary>
		protected override void OnShown( EventArgs				l_EventArgs )
		{			
			// Runs on every showing, so animation state from an earlier visit does not carry over.
			ReturnButton.StopAnimation();
			ReturnButton.ResetAnimation();

			base.OnShown( l_EventArgs );
		}

		/// <summary>
		///  Closes the form when the click falls on the return button.
		/// </summary>
		protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs l_EventArgs)
		{		
			// Any click on the form counts as activity, whether or not it lands on the return
			// button.
			FrmMain.ClearIdleCounter();

			///
			/// Check to see if the mouse click was over the return button.
			/// 
			if( l_EventArgs.X >= ReturnButton.Left	&& l_EventArgs.X <= ReturnButton.Right	&&
				l_EventArgs.Y >= ReturnButton.Top	&& l_EventArgs.Y <= ReturnButton.Bottom )
			{			
				ReturnButton.SetCurrentFrame( (int)AnimatedPictureBox.Keyframes.PRESSARROW );
				// Refresh repaints the pressed frame now, because the Sleep below blocks the UI
				// thread for 500 ms.
				Refresh();
				Thread.Sleep( m_iMenuReturnDelay );

				// Force return.
				DialogResult = DialogResult.OK;			
			}

			// Called last so MouseClick handlers still fire after DialogResult is set.
			base.OnMouseClick( l_EventArgs );
		}

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(m_bIsDisposed)
			{
				return;
			}

			if( disposing )
			{
				if ( SerialPortLabel != null )
				{
					SerialPortLabel.Dispose();
					SerialPortLabel = null;
				}
				if ( AntAddr1Label != null )
				{
					AntAddr1Label.Dispose();
					AntAddr1Label = null;
				}
				if ( AntAddr2Label != null )
				{
					AntAddr2Label.Dispose();
					AntAddr2Label = null;
				}


				if ( ComSelectionMenu != null )
				{
					ComSelectionMenu.Dispose();
					ComSelectionMenu = null;
				}
				if ( AddressOneTrackBar != null )
				{
					AddressOneTrackBar.Dispose();
					AddressOneTrackBar = null;
				}
				if ( AddressTwoTrackBar != null )
				{
					AddressTwoTrackBar.Dispose();
					AddressTwoTrackBar = null;
				}
				if ( ReturnButton != null )
				{
					ReturnButton.Dispose();
					ReturnButton = null;
				}

				if(components != null)
				{
					// The container is disposed but, unlike the controls above, not set to null.
					components.Dispose();
				}
			}

			m_bIsDisposed = true;

			base.Dispose( disposing );
		}

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SerialPortLabel = new System.Windows.Forms.Label();
			this.AntAddr1Label = new System.Windows.Forms.Label();
			this.AntAddr2Label = new System.Windows.Forms.Label();
			this.ComSelectionMenu = new TagHealthTester.DividingSelector();
			this.AddressOneTrackBar = new TagHealthTester.VerticalTrackBar();
			this.AddressTwoTrackBar = new TagHealthTester.VerticalTrackBar();
			this.ReturnButton = new TagHealthTester.AnimatedPictureBox();
			((System.ComponentModel.ISupportInitialize)(this.ComSelectionMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.AddressOneTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.AddressTwoTrackBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ReturnButton)).BeginInit();
			this.SuspendLayout();
			// 
			// SerialPortLabel
			// 
			this.SerialPortLabel.AutoSize = true;
			this.SerialPortLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SerialPortLabel.ForeColor = System.Drawing.SystemColors.ButtonFace;
			this.SerialPortLabel.Location = new System.Drawing.Point(105, 15);
			this.SerialPortLabel.Name = "SerialPortLabel";
			this.SerialPortLabel.Size = new System.Drawing.Size(97, 15);
			this.SerialPortLabel.TabIndex = 0;
			this.SerialPortLabel.Text = "Serial COM Port";
			// 
			// AntAddr1Label
			// 
			this.AntAddr1Label.AutoSize = true;
			this.AntAddr1Label.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.AntAddr1Label.ForeColor = System.Drawing.SystemColors.ButtonFace;
			this.AntAddr1Label.Location = new System.Drawing.Point(79, 155);
			this.AntAddr1Label.MaximumSize = new System.Drawing.Size(100, 50);
			this.AntAddr1Label.Name = "AntAddr1Label";
			this.AntAddr1Label.Size = new System.Drawing.Size(95, 30);
			this.AntAddr1Label.TabIndex = 2;
			this.AntAddr1Label.Text = "Antenna 1 RS485 Address";
			this.AntAddr1Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// AntAddr2Label
			// 
			this.AntAddr2Label.AutoSize = true;
			this.AntAddr2Label.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.AntAddr2Label.ForeColor = System.Drawing.SystemColors.ButtonFace;
			this.AntAddr2Label.Location = new System.Drawing.Point(227, 155);
			this.AntAddr2Label.MaximumSize = new System.Drawing.Size(100, 50);
			this.AntAddr2Label.Name = "AntAddr2Label";
			this.AntAddr2Label.Size = new System.Drawing.Size(95, 30);
			this.AntAddr2Label.TabIndex = 3;
			this.AntAddr2Label.Text = "Antenna 2 RS485 Address";
			this.AntAddr2Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ComSelectionMenu
			// 
			this.ComSelectionMenu.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.ComSelectionMenu.Location = new System.Drawing.Point(100, 25);
			this.ComSelectionMenu.Name = "ComSelectionMenu";
			this.ComSelectionMenu.Size = new System.Drawing.Size(200, 125);
			this.ComSelectionMenu.TabIndex = 1;
			this.ComSelectionMenu.TabStop = false;
			// 
			// AddressOneTrackBar
			// 
			this.AddressOneTrackBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.AddressOneTrackBar.Location = new System.Drawing.Point(93, 190);
			this.AddressOneTrackBar.Name = "AddressOneTrackBar";
			this.AddressOneTrackBar.Size = new System.Drawing.Size(60, 484);
			this.AddressOneTrackBar.TabIndex = 4;
			this.AddressOneTrackBar.TabStop = false;
			this.AddressOneTrackBar.Value = ((byte)(0));
			// 
			// AddressTwoTrackBar
			// 
			this.AddressTwoTrackBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.AddressTwoTrackBar.Location = new System.Drawing.Point(246, 190);
			this.AddressTwoTrackBar.Name = "AddressTwoTrackBar";
			this.AddressTwoTrackBar.Size = new System.Drawing.Size(60, 484);
			this.AddressTwoTrackBar.TabIndex = 5;
			this.AddressTwoTrackBar.TabStop = false;
			this.AddressTwoTrackBar.Value = ((byte)(0));
			// 
			// ReturnButton
			// 
			this.ReturnButton.AnimateMouseOver = false;
			this.ReturnButton.Enabled = false;
			this.ReturnButton.EndOnStartFrame = false;
			this.ReturnButton.ExcludeDrawingRegion = false;
			this.ReturnButton.FramePeriod = TagHealthTester.AnimatedPictureBox.FrameRate.FPS20;
			this.ReturnButton.Location = new System.Drawing.Point(10, 670);
			this.ReturnButton.Name = "ReturnButton";
			this.ReturnButton.RepeatPlayback = false;
			this.ReturnButton.ReversePlayback = false;
			this.ReturnButton.Selected = false;
			this.ReturnButton.Size = new System.Drawing.Size(100, 50);
			this.ReturnButton.StepSize = 1;
			this.ReturnButton.TabIndex = 7;
			this.ReturnButton.TabStop = false;
			// 
			// FrmSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.ClientSize = new System.Drawing.Size(400, 768);
			this.ControlBox = false;
			this.Controls.Add(this.SerialPortLabel);
			this.Controls.Add(this.ComSelectionMenu);
			this.Controls.Add(this.AntAddr1Label);
			this.Controls.Add(this.AntAddr2Label);
			this.Controls.Add(this.AddressOneTrackBar);
			this.Controls.Add(this.AddressTwoTrackBar);
			this.Controls.Add(this.ReturnButton);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(966, 0);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(400, 768);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 768);
			this.Name = "FrmSettings";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "FrmSettings";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.ComSelectionMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.AddressOneTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.AddressTwoTrackBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ReturnButton)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
