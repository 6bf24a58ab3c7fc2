/*
 * xUnit tests for how FormMain gathers input files: from the command line, the file and folder
 * dialogs, drag and drop, and direct AddInputFileOrDir calls. Each test builds a form through
 * Ui.NewForm, calls handlers by reflection through Ui.Click or Ui.Call, and answers any dialog a
 * handler opens through Ui.Answering. Results are checked on the job rows that Ui.Rows returns,
 * sorted by input file path, and on the status bar text. The Data folder beside the test program
 * supplies clip.avi, notes.txt and sub/clip2.mpg.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace VirtualDubBatcher.Tests
{
	public class InputTests
	{
		[Fact]
		public void StartOpensMainWindowWithCommandLineFilesAndFolders()
		{
			// Deleting the settings file keeps an earlier run's settings from affecting the
			// started program.
			File.Delete( Ui.SettingsFile );
			String[] seen = null;
			Ui.Answering( f =>
			{
				FormMain shown = (FormMain)f;
				seen = new String[] {
					shown.Text,
					( shown.Icon != null ).ToString(),
					String.Join( "|", shown.MainMenuStrip.Items.Cast<ToolStripItem>().Select( i => i.Text ) ),
					( (ToolStrip)Ui.Get( shown, "toolStrip1" ) ).Items.OfType<ToolStripButton>().Count( b => b.Image != null ).ToString(),
					String.Join( "|", ( (DataGridView)Ui.Get( shown, "dataGridViewJobs" ) ).Columns.Cast<DataGridViewColumn>().Select( c => c.HeaderText ) ),
					String.Join( "|", Ui.Rows( shown ).Select( r => Path.GetFileName( r.InputFile ) ) ),
					Ui.Status( shown ) };
				// Closing the form ends Application.Run, so the invoked entry point returns and
				// the assertions can run.
				f.Close();
			}, () => typeof( FormMain ).Assembly.EntryPoint.Invoke( null, new object[] {
				new String[] { Path.Combine( Ui.Data, "notes.txt" ), Path.Combine( Ui.Data, "sub" ) } } ) );

			// Command-line arguments take the same path as added inputs: the file notes.txt is
			// kept although it is no video, and the folder sub yields clip2.mpg.
			Assert.Equal( new[] { "VirtualDub Batcher", "True", "Input|Selection|Output|Help", "5",
				"Input file|Resolution|Video|Audio|Bitrate|Processing settings|Output file",
				"notes.txt|clip2.mpg", "Selected 1 of total 2 items" }, seen );
		}

		[Fact]
		public void AddFilesReadsMediaInfoAndKeepsFilesWithoutIt()
		{
			FormMain form = Ui.NewForm();
			// The answer types both paths into the file dialog that the handler opens; Ui.Click
			// passes the toolbar button tsAddFiles as sender.
			Ui.Answering( f => Ui.OpenFiles( f, Path.Combine( Ui.Data, "clip.avi" ), Path.Combine( Ui.Data, "notes.txt" ) ),
				() => Ui.Click( form, "miAddFile_Click", "tsAddFiles" ) );

			// Rows sort by input path, so clip.avi comes before notes.txt whatever the order of
			// adding.
			DataSetBatcher.JobRow[] rows = Ui.Rows( form );
			Assert.Equal( 2, rows.Length );
			Assert.Equal( "64 x 48", rows[0].Resolution );
			Assert.Contains( "XviD", rows[0].VideoCodec );
			Assert.Contains( "PCM", rows[0].AudioCodec );
			Assert.Equal( 68, rows[0].Bitrate );
			// A file with no readable media information is still added, and its media columns stay
			// null rather than empty.
			Assert.True( rows[1].IsResolutionNull() && rows[1].IsVideoCodecNull() && rows[1].IsBitrateNull() );
			form.Dispose();
		}

		[Fact]
		public void AddDirectoryTakesOnlyVideoFilesAndSubfoldersWhenRecursive()
		{
			FormMain form = Ui.NewForm();
			// The folder dialog is answered by setting SelectedPath on the form's own
			// FolderBrowserDialog field and closing the dialog with OK.
			Ui.Answering( f => Ui.ChooseFolder( form, "inputFolderBrowserDialog", f, Ui.Data ),
				() => Ui.Click( form, "miAddDir_Click", "miAddDir" ) );
			DataSetBatcher.JobRow[] rows = Ui.Rows( form );
			// From Data, notes.txt is left out as no video, and sub/clip2.mpg is taken because
			// recursion is on when no settings exist.
			Assert.Equal( new[] { "clip.avi", "clip2.mpg" }, rows.Select( r => Path.GetFileName( r.InputFile ) ) );
			// SubDir holds the folder below the added one; the Trim allows separators at either
			// end of it.
			Assert.Equal( "sub", rows[1].SubDir.Trim( Path.DirectorySeparatorChar ) );
			Assert.Equal( "MPEG Video", rows[1].VideoCodec.Substring( 0, 10 ) );

			// Skip already included files
			form.AddInputFileOrDir( Ui.Data );
			// Adding Data again adds nothing while miSkip is checked, because both files already
			// have rows.
			Assert.Equal( 2, Ui.Rows( form ).Length );
			( (ToolStripMenuItem)Ui.Get( form, "miSkip" ) ).Checked = false;
			form.AddInputFileOrDir( Path.Combine( Ui.Data, "clip.avi" ) );
			// With miSkip unchecked, the same file is added a second time and gives a duplicate
			// row.
			Assert.Equal( 3, Ui.Rows( form ).Length );
			form.Dispose();

			form = Ui.NewForm();
			( (ToolStripMenuItem)Ui.Get( form, "miRecursive" ) ).Checked = false;
			form.AddInputFileOrDir( Ui.Data );
			// With miRecursive unchecked, only files directly in Data are taken.
			Assert.Equal( new[] { "clip.avi" }, Ui.Rows( form ).Select( r => Path.GetFileName( r.InputFile ) ) );
			form.Dispose();
		}

		[DllImport( "libc" )]
		static extern int chmod( String path, int mode );

		[DllImport( "libc" )]
		static extern int setfsuid( int fsuid );

		[Fact]
		public void AddDirectorySkipsSubfolderThatCannotBeRead()
		{
			// A fresh temp folder holds a copy of clip.avi and a subfolder that will be made
			// unreadable.
			String dir = Path.Combine( Path.GetTempPath(), "vdb-tests-" + Guid.NewGuid().ToString( "N" ) );
			String locked = Path.Combine( dir, "locked" );
			Directory.CreateDirectory( locked );
			File.Copy( Path.Combine( Ui.Data, "clip.avi" ), Path.Combine( dir, "clip.avi" ) );
			// Mode 0 leaves nobody but root able to list the folder, so the setfsuid call below
			// makes this thread read as another user.
			chmod( locked, 0 );
			FormMain form = Ui.NewForm();
			int fsuid = setfsuid( 65534 );		// Run as root, this thread reads files as user nobody
			try
			{
				form.AddInputFileOrDir( dir );
			}
			finally
			{
				// The old uid and a readable mode must come back before Directory.Delete, or the
				// cleanup itself could fail on the locked folder.
				setfsuid( fsuid );
				chmod( locked, Convert.ToInt32( "755", 8 ) );
				Directory.Delete( dir, true );
			}
			// The unreadable subfolder is skipped without an exception escaping AddInputFileOrDir,
			// and the readable file is still added.
			Assert.Equal( new[] { "clip.avi" }, Ui.Rows( form ).Select( r => Path.GetFileName( r.InputFile ) ) );
			form.Dispose();
		}

		[Fact]
		public void DropAddsFilesAndFolders()
		{
			FormMain form = Ui.NewForm();
			DataObject data = new DataObject( DataFormats.FileDrop, new String[] { Path.Combine( Ui.Data, "notes.txt" ), Path.Combine( Ui.Data, "sub" ) } );
			// The drop handler is called directly with a FileDrop data object, in the form a drag
			// from a file manager delivers.
			Ui.Call( form, "dataGridViewJobs_DragDrop", Ui.Get( form, "dataGridViewJobs" ),
				new DragEventArgs( data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy ) );
			// A dropped file is kept whatever its type, and a dropped folder contributes its video
			// file.
			Assert.Equal( new[] { "notes.txt", "clip2.mpg" }, Ui.Rows( form ).Select( r => Path.GetFileName( r.InputFile ) ) );
			form.Dispose();
		}

		[Fact]
		public void RemoveAndClearAskFirst()
		{
			FormMain form = Ui.NewForm();
			form.AddInputFileOrDir( Ui.Data );
			DataGridView grid = (DataGridView)Ui.Get( form, "dataGridViewJobs" );
			grid.ClearSelection();
			grid.Rows[0].Selected = true;
			String question = null;
			// Cancelling the confirmation message box leaves both rows in place.
			Ui.Answering( f => f.DialogResult = DialogResult.Cancel, () => Ui.Click( form, "miRemove_Click", "miRemove" ) );
			Assert.Equal( 2, Ui.Rows( form ).Length );
			Ui.Answering( f => { question = Ui.MessageText( f ); f.DialogResult = DialogResult.OK; },
				() => Ui.Click( form, "miRemove_Click", "miRemove" ) );
			// The question counts the selected rows, here 1.
			Assert.Equal( "Remove 1 selected items?", question );
			Assert.Single( Ui.Rows( form ) );

			Ui.Answering( f => f.DialogResult = DialogResult.Cancel, () => Ui.Click( form, "miClear_Click", "miClear" ) );
			Assert.Single( Ui.Rows( form ) );
			// Clear asks as well, and it empties every row only on OK.
			Ui.Answering( f => f.DialogResult = DialogResult.OK, () => Ui.Click( form, "miClear_Click", "miClear" ) );
			Assert.Empty( Ui.Rows( form ) );
			form.Dispose();
		}

		[Fact]
		public void SelectionMenuSelectsAndStatusBarCounts()
		{
			FormMain form = Ui.NewForm();
			form.AddInputFileOrDir( Ui.Data );
			form.AddInputFileOrDir( Path.Combine( Ui.Data, "notes.txt" ) );
			// All three selection menu items share one handler, which tells them apart by the
			// sender that Ui.Click passes.
			Ui.Click( form, "miSelection_Click", "miSelectAll" );
			Assert.Equal( "Selected 3 of total 3 items", Ui.Status( form ) );
			Ui.Click( form, "miSelection_Click", "miSelectNone" );
			Assert.Equal( "Selected 0 of total 3 items", Ui.Status( form ) );
			DataGridView grid = (DataGridView)Ui.Get( form, "dataGridViewJobs" );
			grid.Rows[1].Selected = true;
			// Inverting flips each row: row 1 was the only selected row, so rows 0 and 2 end up
			// selected, 2 of 3.
			Ui.Click( form, "miSelection_Click", "miSelectInvert" );
			Assert.Equal( "Selected 2 of total 3 items", Ui.Status( form ) );
			Assert.False( grid.Rows[1].Selected );
			form.Dispose();
		}
	}
}
