/*
 * xUnit tests for the output side of FormMain: choosing a processing settings file and an output
 * folder, the filename template, and writing or running the VirtualDub job list. Each test gets a
 * fresh temp folder and a form holding the two Data videos, all selected; the constructor sets
 * these up and Dispose removes them. Out builds paths under temp/out. VirtualDubStandIn copies the
 * VirtualDub.exe built beside the tests into temp/vd, and the job list is expected next to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace VirtualDubBatcher.Tests
{
	public class OutputTests : IDisposable
	{
		/// <summary>
		/// Unique per test, since xUnit creates a new class instance for each test.
		/// </summary>
		readonly String temp = Path.Combine( Path.GetTempPath(), "vdb-tests-" + Guid.NewGuid().ToString( "N" ) );
		readonly String vcf;
		readonly FormMain form;

		public OutputTests()
		{
			Directory.CreateDirectory( temp );
			vcf = Path.Combine( temp, "fast.vcf" );
			// A one-line settings file; the job list test later finds this text once per job.
			File.WriteAllText( vcf, "VirtualDub.audio.SetMode(0);\n" );
			form = Ui.NewForm();
			form.AddInputFileOrDir( Ui.Data );
			// Later handlers in these tests act on the selection, so all rows are selected up
			// front.
			Ui.Click( form, "miSelection_Click", "miSelectAll" );
		}

		public void Dispose()
		{
			form.Dispose();
			Directory.Delete( temp, true );
		}

		String Out( params String[] parts )
		{
			// Out() with no parts is the out folder itself; Out("sub", "clip2.avi") is
			// temp/out/sub/clip2.avi.
			return Path.Combine( new[] { temp, "out" }.Concat( parts ).ToArray() );
		}

		void ChooseVcfAndOutputDir()
		{
			// The settings file comes through a file dialog, and the output folder comes through
			// the form's outputFolderBrowserDialog.
			Ui.Answering( f => Ui.OpenFiles( f, vcf ), () => Ui.Click( form, "miChooseVcf_Click", "tsChooseVcf" ) );
			Ui.Answering( f => Ui.ChooseFolder( form, "outputFolderBrowserDialog", f, Out() ), () => Ui.Click( form, "miChooseOutputDir_Click", "tsChooseOut" ) );
		}

		[Fact]
		public void OutputDirectorySetsOutputFilesInTheirSubfolders()
		{
			ChooseVcfAndOutputDir();
			// Default naming keeps each input's subfolder under the output folder and changes the
			// extension to .avi: sub/clip2.mpg becomes out/sub/clip2.avi.
			Assert.Equal( new[] { Out( "clip.avi" ), Out( "sub", "clip2.avi" ) }, Ui.Rows( form ).Select( r => r.OutputFile ) );
			Assert.All( Ui.Rows( form ), r => Assert.Equal( vcf, r.VcfTemplate ) );

			// Rows added later take both
			form.AddInputFile( Path.Combine( Ui.Data, "notes.txt" ), "" );
			// Sorted by input path, notes.txt lands between clip.avi and sub/clip2.mpg, at index
			// 1.
			DataSetBatcher.JobRow added = Ui.Rows( form )[1];
			Assert.Equal( vcf, added.VcfTemplate );
			// notes.txt becomes notes.avi although it is no video.
			Assert.Equal( Out( "notes.avi" ), added.OutputFile );
		}

		[Fact]
		public void TemplateRecomputesSelectedOutputFilesOnOkOnly()
		{
			ChooseVcfAndOutputDir();
			// Cancel discards the typed template, so the output names stay as they were.
			Ui.Answering( f => { ( (FormFilenameTemplate)f ).cbTemplate.Text = "x.avi"; Ui.Press( f, "Cancel" ); },
				() => Ui.Click( form, "setOutputFilenameTemplateToolStripMenuItem_Click", "setOutputFilenameTemplateToolStripMenuItem" ) );
			Assert.Equal( Out( "clip.avi" ), Ui.Rows( form )[0].OutputFile );

			// With %d as subfolder, %f as input name and %s as settings name, clip.avi with
			// fast.vcf gives out/clip_fast.avi; the backslash in the template still yields the
			// platform's separator.
			Ui.Answering( f => { ( (FormFilenameTemplate)f ).cbTemplate.Text = @"%d\%f_%s.avi"; Ui.Press( f, "OK" ); },
				() => Ui.Click( form, "setOutputFilenameTemplateToolStripMenuItem_Click", "setOutputFilenameTemplateToolStripMenuItem" ) );
			Assert.Equal( new[] { Out( "clip_fast.avi" ), Out( "sub", "clip2_fast.avi" ) }, Ui.Rows( form ).Select( r => r.OutputFile ) );

			// A new settings file renames the outputs of a template with %s
			String slow = Path.Combine( temp, "slow.vcf" );
			// The copy gives a second settings file with the same text under another name.
			File.Copy( vcf, slow );
			Ui.Answering( f => Ui.OpenFiles( f, slow ), () => Ui.Click( form, "miChooseVcf_Click", "miChooseVcf" ) );
			// Choosing slow.vcf applies the stored template again, so clip_fast.avi becomes
			// clip_slow.avi.
			Assert.Equal( Out( "clip_slow.avi" ), Ui.Rows( form )[0].OutputFile );
		}

		String VirtualDubStandIn()
		{
			String dir = Path.Combine( temp, "vd" );
			Directory.CreateDirectory( dir );
			String exe = Path.Combine( dir, "VirtualDub.exe" );
			// The VirtualDub program built with the tests is copied here, so the job list lands in
			// temp/vd and not in the test folder.
			File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "VirtualDub.exe" ), exe );
			return exe;
		}

		[Fact]
		public void GenerateAsksForVirtualDubAndWritesJobListBesideIt()
		{
			// A folder name with a non-ASCII letter checks how paths are written into the job
			// list.
			String dir = Path.Combine( temp, "vidéo" );
			Directory.CreateDirectory( dir );
			File.Copy( Path.Combine( Ui.Data, "clip.avi" ), Path.Combine( dir, "clip.avi" ) );
			// Adding the whole temp folder brings in vidéo/clip.avi as a third row, fast.vcf not
			// being a video.
			form.AddInputFileOrDir( temp );
			// Selecting again includes the new row.
			Ui.Click( form, "miSelection_Click", "miSelectAll" );
			ChooseVcfAndOutputDir();
			String exe = VirtualDubStandIn();
			String message = null;
			// Generate first asks for the VirtualDub program in a file dialog, since none is set,
			// then reports in a message box titled Done.
			Ui.Answering( f =>
			{
				if (f.Text == "Done")
				{
					message = Ui.MessageText( f );
					f.DialogResult = DialogResult.OK;
				}
				else
				{
					Ui.OpenFiles( f, exe );
				}
			}, () => Ui.Click( form, "miGenerate_Click", "miGenerate" ) );

			// The job list takes the program's name with a .jobs extension, in the program's
			// folder.
			String jobs = Path.Combine( temp, "vd", "VirtualDub.jobs" );
			Assert.Equal( String.Format( "Job file '{0}' containing 3 items created succesfully.", jobs ), message );
			String list = File.ReadAllText( jobs );
			Assert.StartsWith( "// VirtualDub job list", list );
			Assert.Contains( "// $numjobs 3\n", list );
			Assert.Equal( new[] { "Job 1", "Job 2", "Job 3" }, Regex.Matches( list, "// \\$job \"(.*)\"" ).Cast<Match>().Select( m => m.Groups[1].Value ) );
			String[] inputs = Regex.Matches( list, "// \\$input \"(.*)\"" ).Cast<Match>().Select( m => m.Groups[1].Value ).ToArray();
			Assert.Equal( Ui.Rows( form ).Select( r => r.InputFile ), inputs );
			// The settings file's text is copied into each job's script.
			Assert.Equal( 3, Regex.Matches( list, "VirtualDub.audio.SetMode\\(0\\);" ).Count );
			// Paths sit in U-prefixed strings, in which the é of vidéo appears as escaped bytes.
			Assert.Contains( "VirtualDub.Open(U\"" + Path.Combine( temp, "vid\\xc3\\xa9o", "clip.avi" ) + "\");", list );
			Assert.Contains( "VirtualDub.SaveAVI(U\"" + Out( "vid\\xc3\\xa9o", "clip.avi" ) + "\");", list );
			Assert.EndsWith( "// $done\n", list );
			// Generating also creates the output subfolders, here out/sub.
			Assert.True( Directory.Exists( Out( "sub" ) ) );
		}

		[Fact]
		public void GenerateStopsAtRowWithoutSettingsAndWritesNothing()
		{
			// Setting the program path directly skips its file dialog.
			Ui.Set( form, "virtualDubExePath", VirtualDubStandIn() );
			// No settings file was chosen, so every row, notes.txt included, lacks settings.
			form.AddInputFile( Path.Combine( Ui.Data, "notes.txt" ), "" );
			String message = null;
			Ui.Answering( f => { message = f.Text + ": " + Ui.MessageText( f ); f.DialogResult = DialogResult.OK; },
				() => Ui.Click( form, "miGenerate_Click", "miGenerate" ) );
			// The error names rows[0], the first row by input path.
			Assert.Equal( String.Format( "Error: Processing settings for input file '{0}' not specified.", Ui.Rows( form )[0].InputFile ), message );
			// No job list is written when a row fails.
			Assert.False( File.Exists( Path.Combine( temp, "vd", "VirtualDub.jobs" ) ) );
		}

		[DllImport( "libc" )]
		static extern int dup( int fd );

		[DllImport( "libc" )]
		static extern int dup2( int fd, int fd2 );

		[Fact]
		public void GenerateAndStartRunsVirtualDubOnTheJobList()
		{
			ChooseVcfAndOutputDir();
			Ui.Set( form, "virtualDubExePath", VirtualDubStandIn() );
			String printed = Path.Combine( temp, "stdout.txt" );
			String seen = "";

			// What VirtualDub prints goes to this process's standard output: catch it in a file
			using (FileStream capture = new FileStream( printed, FileMode.Create, FileAccess.Write, FileShare.ReadWrite ))
			{
				// Flushing sends text that Console already buffered to the real output, not to the
				// capture file.
				Console.Out.Flush();
				// Keeps a copy of the real standard output, to be restored in the finally block.
				int stdout = dup( 1 );
				dup2( capture.SafeFileHandle.DangerousGetHandle().ToInt32(), 1 );
				try
				{
					// Any dialog fails the test: with settings, folder and program all set,
					// Generate and Start should open none.
					Ui.Answering( f => { throw new Exception( "Unexpected dialog: " + f.Text ); },
						() => Ui.Click( form, "miGenerate_Click", "tsGenerateAndStart" ) );
					// The program runs as a separate process, so the file is polled every 100 ms,
					// up to 300 times (30 s), until the closing line appears.
					for (int i = 0; i < 300 && !seen.Contains( "jobs read" ); i++)
					{
						System.Threading.Thread.Sleep( 100 );
						// FileShare.ReadWrite lets the file be read while the capture stream still
						// holds it open for writing.
						using (StreamReader r = new StreamReader( new FileStream( printed, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ))
						{
							seen = r.ReadToEnd();
						}
					}
				}
				finally
				{
					// Restored before the using block closes the capture file.
					dup2( stdout, 1 );
				}
			}
			// Only the two rows from the constructor reach the list, in path order, each with its
			// computed output.
			Assert.Equal( String.Format( "Job 1\n  input:  {0}\n  output: {1}\nJob 2\n  input:  {2}\n  output: {3}\n2 jobs read from '{4}'.\n",
				Path.Combine( Ui.Data, "clip.avi" ), Out( "clip.avi" ), Path.Combine( Ui.Data, "sub", "clip2.mpg" ), Out( "sub", "clip2.avi" ),
				Path.Combine( temp, "vd", "VirtualDub.jobs" ) ), seen );
		}
	}
}
