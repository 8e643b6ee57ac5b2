using System;
using System.Windows.Forms;

namespace AlviNor.DirectoryUpdate.DirectorySetting
{
	/// <summary>
	/// Starts the wizard at its Directory Settings page. The owner form stands in for the page
	/// that came before it, which Back shows again.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			ADSettings page = new ADSettings("Evaluation");
			page.InstanceRef = new Form();
			page.InstanceRef.Closed += delegate { page.Close(); };
			Application.Run(page);
		}
	}
}
