/*
 * Creates the main form, passes each command-line argument to AddInputFileOrDir before the form
 * shows, then runs the message loop.
 */
using System;
using System.Windows.Forms;

namespace VirtualDubBatcher
{
	static class Program
	{
		[STAThread]
		static void Main( String[] args )
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			FormMain form = new FormMain();
			foreach (String arg in args)
			{
				form.AddInputFileOrDir( arg );
			}
			Application.Run( form );
		}
	}
}
