/*
 * xUnit tests for settings that persist across runs and for the About dialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace VirtualDubBatcher.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void SettingsSavedOnClosingAreReadByNextStart()
		{
			FormMain form = Ui.NewForm();
			// Private fields are set by reflection as if chosen in dialogs; closing the form
			// writes them to Ui.SettingsFile.
			Ui.Set( form, "virtualDubExePath", "/opt/vd/VirtualDub.exe" );
			Ui.Set( form, "lastVcf", "/vcf/fast.vcf" );
			Ui.Set( form, "lastOutputDir", "/out" );
			Ui.Set( form, "outFileTemplate", "%f_%s.avi" );
			( (ToolStripMenuItem)Ui.Get( form, "miRecursive" ) ).Checked = false;
			form.Close();
			Assert.True( File.Exists( Ui.SettingsFile ) );

			// A plain new FormMain instead of Ui.NewForm, so the file just written is read back.
			form = new FormMain();
			Assert.Equal( "/opt/vd/VirtualDub.exe", Ui.Get( form, "virtualDubExePath" ) );
			Assert.Equal( "/vcf/fast.vcf", Ui.Get( form, "lastVcf" ) );
			Assert.Equal( "/out", Ui.Get( form, "lastOutputDir" ) );
			Assert.Equal( "%f_%s.avi", Ui.Get( form, "outFileTemplate" ) );
			Assert.False( ( (ToolStripMenuItem)Ui.Get( form, "miRecursive" ) ).Checked );
			// miSkip was never changed, so it comes back checked.
			Assert.True( ( (ToolStripMenuItem)Ui.Get( form, "miSkip" ) ).Checked );
			form.Dispose();
		}

		[Fact]
		public void AboutShowsNameAndVersion()
		{
			FormMain form = Ui.NewForm();
			String text = null;
			Ui.Answering( f =>
			{
				// Controls[0] and Controls[1] are the product and version labels, in the order
				// that InitializeComponent adds them.
				text = f.Controls[0].Text + " " + f.Controls[1].Text;
				Ui.Press( f, "OK" );
			}, () => Ui.Click( form, "miAbout_Click", "miAbout" ) );
			Assert.Matches( @"^VirtualDub Batcher Version \d+\.\d+", text );
			form.Dispose();
		}
	}
}
