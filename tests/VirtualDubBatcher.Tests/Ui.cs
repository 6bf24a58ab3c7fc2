using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace VirtualDubBatcher.Tests
{
	// Drives FormMain as a user does: its handlers, and the dialogs they open (Mono's Windows Forms)
	static class Ui
	{
		public static readonly String Data = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Data" );

		// Where FormMain keeps its settings: beside the running program, here the test program
		public static readonly String SettingsFile = Path.ChangeExtension( Application.ExecutablePath, ".cfg" );

		static Ui()
		{
			// Mono's file dialog first opens the desktop folder, and says so in a message box where there is none
			Directory.CreateDirectory( Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory ) );
		}

		// A FormMain as the program starts it, without settings of an earlier run
		public static FormMain NewForm()
		{
			File.Delete( SettingsFile );
			FormMain form = new FormMain();
			form.Show();
			return form;
		}

		// Runs 'action'; each form that opens meanwhile is handed to 'answer'
		public static void Answering( Action<Form> answer, Action action )
		{
			ArrayList seen = new ArrayList( Application.OpenForms );
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in new ArrayList( Application.OpenForms ))
				{
					if (f.Visible && !seen.Contains( f ))
					{
						seen.Add( f );
						answer( f );
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
		}

		public static String MessageText( Form messageBox )
		{
			return (String)Get( messageBox, "msgbox_text" );
		}

		// Types the file names into a file dialog and presses its Open button
		public static void OpenFiles( Form fileDialog, params String[] files )
		{
			foreach (Control c in fileDialog.Controls)
			{
				if (c.GetType() == typeof( ComboBox ) && ( (ComboBox)c ).DropDownStyle == ComboBoxStyle.DropDown)
				{
					c.Text = "\"" + String.Join( "\" \"", files ) + "\"";
				}
			}
			Press( fileDialog, "Open" );
		}

		// Chooses a folder in the folder dialog that FormMain keeps in its field 'dialogField'
		public static void ChooseFolder( FormMain form, String dialogField, Form folderDialog, String folder )
		{
			( (FolderBrowserDialog)Get( form, dialogField ) ).SelectedPath = folder;
			folderDialog.DialogResult = DialogResult.OK;
		}

		public static void Press( Control parent, String buttonText )
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Button && c.Text == buttonText)
				{
					( (Button)c ).PerformClick();
					return;
				}
			}
			throw new ArgumentException( "No button " + buttonText );
		}

		// A menu item or toolbar button of FormMain clicked
		public static void Click( FormMain form, String handler, String item )
		{
			Call( form, handler, Get( form, item ), EventArgs.Empty );
		}

		public static object Call( object o, String method, params object[] args )
		{
			return o.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public ).Invoke( o, args );
		}

		public static object Get( object o, String field )
		{
			return o.GetType().GetField( field, BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( o );
		}

		public static void Set( object o, String field, object value )
		{
			o.GetType().GetField( field, BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( o, value );
		}

		public static DataSetBatcher.JobRow[] Rows( FormMain form )
		{
			return (DataSetBatcher.JobRow[])( (DataSetBatcher)Get( form, "dsBatcher" ) ).Job.Select( "", "InputFile" );
		}

		public static String Status( FormMain form )
		{
			return ( (ToolStripStatusLabel)Get( form, "toolStripStatusLabel1" ) ).Text;
		}
	}
}
