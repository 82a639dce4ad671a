namespace TagHealthTester
{
	partial class FrmShutdown
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.ShutDownPicBox = new System.Windows.Forms.PictureBox();
			this.IdleWarningPicBox = new System.Windows.Forms.PictureBox();
			this.BatteryWarningPicBox = new System.Windows.Forms.PictureBox();
			this.StopTestPicBox = new System.Windows.Forms.PictureBox();
			this.CancelShutdownPicBox = new System.Windows.Forms.PictureBox();
			this.ShutdownButton = new TagHealthTester.AnimatedPictureBox();
			this.CancelShutdownButton = new TagHealthTester.AnimatedPictureBox();

			((System.ComponentModel.ISupportInitialize)(this.ShutDownPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.IdleWarningPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BatteryWarningPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.StopTestPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CancelShutdownPicBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ShutdownButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CancelShutdownButton)).BeginInit();
			this.SuspendLayout();
			// 
			// ShutDownPicBox
			// 
			this.ShutDownPicBox.Location = new System.Drawing.Point(25, 10);
			this.ShutDownPicBox.Name = "ShutDownPicBox";
			this.ShutDownPicBox.Size = new System.Drawing.Size(100, 50);
			this.ShutDownPicBox.TabIndex = 0;
			this.ShutDownPicBox.TabStop = false;
			// 
			// IdleWarningPicBox
			// 
			this.IdleWarningPicBox.Location = new System.Drawing.Point(25, 10);
			this.IdleWarningPicBox.Name = "IdleWarningPicBox";
			this.IdleWarningPicBox.Size = new System.Drawing.Size(100, 50);
			this.IdleWarningPicBox.TabIndex = 0;
			this.IdleWarningPicBox.TabStop = false;
			// 
			// BatteryWarningPicBox
			// 
			this.BatteryWarningPicBox.Location = new System.Drawing.Point(25, 10);
			this.BatteryWarningPicBox.Name = "BatteryWarningPicBox";
			this.BatteryWarningPicBox.Size = new System.Drawing.Size(100, 50);
			this.BatteryWarningPicBox.TabIndex = 0;
			this.BatteryWarningPicBox.TabStop = false;
			// 
			// StopTestPicBox
			// 
			this.StopTestPicBox.Location = new System.Drawing.Point(50, 120);
			this.StopTestPicBox.Name = "StopTestPicBox";
			this.StopTestPicBox.Size = new System.Drawing.Size(100, 50);
			this.StopTestPicBox.TabIndex = 1;
			this.StopTestPicBox.TabStop = false;
			// 
			// CancelShutdownPicBox
			// 
			this.CancelShutdownPicBox.Location = new System.Drawing.Point(50, 120);
			this.CancelShutdownPicBox.Name = "CancelShutdownPicBox";
			this.CancelShutdownPicBox.Size = new System.Drawing.Size(100, 50);
			this.CancelShutdownPicBox.TabIndex = 1;
			this.CancelShutdownPicBox.TabStop = false;
			// 
			// ShutdownButton
			// 
			this.ShutdownButton.AnimateMouseOver = false;
			this.ShutdownButton.Enabled = false;
			this.ShutdownButton.EndOnStartFrame = false;
			this.ShutdownButton.ExcludeDrawingRegion = false;
			this.ShutdownButton.FramePeriod = TagHealthTester.AnimatedPictureBox.FrameRate.FPS20;
			this.ShutdownButton.Location = new System.Drawing.Point(63, 200);
			this.ShutdownButton.Name = "ShutdownButton";
			this.ShutdownButton.RepeatPlayback = false;
			this.ShutdownButton.ReversePlayback = false;
			this.ShutdownButton.Selected = false;
			this.ShutdownButton.Size = new System.Drawing.Size(100, 50);
			this.ShutdownButton.StepSize = 1;
			this.ShutdownButton.TabIndex = 2;
			this.ShutdownButton.TabStop = false;
			// 
			// CancelShutdownButton
			// 
			this.CancelShutdownButton.AnimateMouseOver = false;
			this.CancelShutdownButton.Enabled = false;
			this.CancelShutdownButton.EndOnStartFrame = false;
			this.CancelShutdownButton.ExcludeDrawingRegion = false;
			this.CancelShutdownButton.FramePeriod = TagHealthTester.AnimatedPictureBox.FrameRate.FPS20;
			this.CancelShutdownButton.Location = new System.Drawing.Point(330, 200);
			this.CancelShutdownButton.Name = "CancelShutdownButton";
			this.CancelShutdownButton.RepeatPlayback = false;
			this.CancelShutdownButton.ReversePlayback = false;
			this.CancelShutdownButton.Selected = false;
			this.CancelShutdownButton.Size = new System.Drawing.Size(100, 50);
			this.CancelShutdownButton.StepSize = 1;
			this.CancelShutdownButton.TabIndex = 3;
			this.CancelShutdownButton.TabStop = false;
			// 
			// FrmShutdown
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.ClientSize = new System.Drawing.Size(600, 300);
			this.ControlBox = false;
			this.Controls.Add(this.ShutDownPicBox);
			this.Controls.Add(this.IdleWarningPicBox);
			this.Controls.Add(this.BatteryWarningPicBox);
			this.Controls.Add(this.StopTestPicBox);
			this.Controls.Add(this.CancelShutdownPicBox);
			this.Controls.Add(this.ShutdownButton);
			this.Controls.Add(this.CancelShutdownButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(600, 300);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 300);
			this.Name = "FrmShutdown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "FrmShutdown";
			this.TopMost = true;

			((System.ComponentModel.ISupportInitialize)(this.ShutDownPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.IdleWarningPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BatteryWarningPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.StopTestPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CancelShutdownPicBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ShutdownButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CancelShutdownButton)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.PictureBox ShutDownPicBox;
		private System.Windows.Forms.PictureBox IdleWarningPicBox;
		private System.Windows.Forms.PictureBox BatteryWarningPicBox;
		private System.Windows.Forms.PictureBox StopTestPicBox;
		private System.Windows.Forms.PictureBox CancelShutdownPicBox;

		private AnimatedPictureBox ShutdownButton;
		private AnimatedPictureBox CancelShutdownButton;
	}
}
