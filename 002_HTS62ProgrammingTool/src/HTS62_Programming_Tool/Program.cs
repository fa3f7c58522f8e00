/*
 * Entry point: enables visual styles, starts the network auto-discovery singleton, then runs the
 * single-instance controller that shows MainForm.
 */
using System;
using System.Windows.Forms;

namespace HTS62_Programming_Tool
{
	static class Program
	{
		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			var application = new SingleInstanceController();
			Network.AutoDiscoverServer.Instance.Start();
			application.Run(args);
		}
		
	}
}
