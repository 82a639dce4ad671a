namespace TagHealthTester
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Entry point: runs the main form.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FrmMain());
		}
	}
}
