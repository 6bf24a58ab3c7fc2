/*
 * Windows Forms window that builds a VirtualDub batch job list from video files the user adds
 * through dialogs, drag-and-drop or a directory scan. Each file becomes a row in the Job table of
 * dsBatcher, which the grid displays, with media details read by TagLib and with the settings file
 * and output path taken from the last chosen values. Generating checks every row, fills the
 * header, item and footer text templates with String.Format, writes a .jobs file next to the
 * VirtualDub executable and may then launch it. The shared state is lastVcf, lastOutputDir,
 * outFileTemplate and virtualDubExePath, which the constructor loads from an XML settings file and
 * FormClosing saves back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace VirtualDubBatcher
{
	public class FormMain : Form
	{

		/// <summary>
		/// Each dialog is created lazily on first use and then kept, so later openings reuse the
		/// same instance and its last selection.
		/// </summary>
		private OpenFileDialog openInputFileDialog;
		private OpenFileDialog openVcfFileDialog;
		private FolderBrowserDialog inputFolderBrowserDialog;
		private FolderBrowserDialog outputFolderBrowserDialog;

		/// <summary>
		/// When empty, AddInputFile leaves OutputFile unset on new rows, and generation then
		/// refuses those rows.
		/// </summary>
		private string lastOutputDir = "";
		/// <summary>
		/// Becomes the VcfTemplate of each newly added row and supplies the %s placeholder in
		/// output names.
		/// </summary>
		private string lastVcf = "";
		/// <summary>
		/// Null until chosen or loaded from settings; the job file is written into this
		/// executable's folder.
		/// </summary>
		private string virtualDubExePath;
		private string settingsFile;
		private XmlSerializer settingsSerializer;
		/// <summary>
		/// %d is replaced by the subdirectory relative to the added root, and %f by the input name
		/// without its extension. For example, C:\in\a\clip.mpg added from root C:\in with output
		/// dir D:\out gives a\clip.avi, which becomes D:\out\a\clip.avi.
		/// </summary>
		private string outFileTemplate = @"%d\%f.avi";

		
		#region Designer

		private IContainer components;
		private DataGridView dataGridViewJobs;
		private DataSetBatcher dsBatcher;
		private MenuStrip mainMenuStrip;
		private ToolStripMenuItem miRecursive;		
		private StatusStrip statusStrip;
		private ToolStripMenuItem miInput;
		private ToolStripMenuItem miOutput;
		private ToolStripMenuItem miChooseVcf;
		private ToolStripMenuItem miChooseOutputDir;
		private ToolStripMenuItem miAddFile;
		private ToolStripMenuItem miAddDir;
		private ToolStripMenuItem miClear;
		private ToolStripMenuItem miSkip;
		private ToolStripMenuItem miGenerate;
		private ToolStripMenuItem miChooseVdubExe;
		private ToolStripMenuItem miRemove;
		private ToolStripMenuItem miSelect;
		private ToolStripMenuItem miSelectAll;
		private ToolStripMenuItem miSelectNone;
		private ToolStripSeparator miSep1;
		private ToolStripSeparator miSep2;
		private ToolStripSeparator miSep3;
		private ToolStripMenuItem miGenerateAndStart;
		private ToolStripMenuItem miHelp;
		private ToolStripMenuItem miAbout;
		private ToolStripProgressBar toolStripProgressBar1;
		private DataGridViewTextBoxColumn inputFileDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn resolutionDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn videoCodecDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn AudioCodec;
		private DataGridViewTextBoxColumn Bitrate;
		private DataGridViewTextBoxColumn vcfTemplateDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn outputFileDataGridViewTextBoxColumn;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripMenuItem miSelectInvert;
		private ToolStrip toolStrip1;
		private ToolStripButton tsAddFiles;
		private ToolStripButton tsAddDirectory;
		private ToolStripButton tsChooseVcf;
		private ToolStripButton tsChooseOut;
		private ToolStripButton tsGenerateAndStart;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem setOutputFilenameTemplateToolStripMenuItem;

		/// <summary>
		/// Disposes the designer component container when disposing is true, then lets the base
		/// form release the rest.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the menus, toolbar, status strip and grid. The grid is bound to the "Job" member
		/// of dsBatcher with AutoGenerateColumns off, so each column maps to a field through its
		/// DataPropertyName. Toolbar buttons reuse the menu handlers, and miGenerate,
		/// miGenerateAndStart and tsGenerateAndStart all share miGenerate_Click, which tells them
		/// apart by sender.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			this.mainMenuStrip = new MenuStrip();
			this.miInput = new ToolStripMenuItem();
			this.miClear = new ToolStripMenuItem();
			this.miRemove = new ToolStripMenuItem();
			this.miSep1 = new ToolStripSeparator();
			this.miAddFile = new ToolStripMenuItem();
			this.miAddDir = new ToolStripMenuItem();
			this.miSep2 = new ToolStripSeparator();
			this.miRecursive = new ToolStripMenuItem();
			this.miSkip = new ToolStripMenuItem();
			this.miSelect = new ToolStripMenuItem();
			this.miSelectAll = new ToolStripMenuItem();
			this.miSelectNone = new ToolStripMenuItem();
			this.miSelectInvert = new ToolStripMenuItem();
			this.miOutput = new ToolStripMenuItem();
			this.miChooseVcf = new ToolStripMenuItem();
			this.miChooseOutputDir = new ToolStripMenuItem();
			this.setOutputFilenameTemplateToolStripMenuItem = new ToolStripMenuItem();
			this.miChooseVdubExe = new ToolStripMenuItem();
			this.miSep3 = new ToolStripSeparator();
			this.miGenerate = new ToolStripMenuItem();
			this.miGenerateAndStart = new ToolStripMenuItem();
			this.miHelp = new ToolStripMenuItem();
			this.miAbout = new ToolStripMenuItem();
			this.statusStrip = new StatusStrip();
			this.toolStripStatusLabel1 = new ToolStripStatusLabel();
			this.toolStripProgressBar1 = new ToolStripProgressBar();
			this.dataGridViewJobs = new DataGridView();
			this.inputFileDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			this.resolutionDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			this.videoCodecDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			this.AudioCodec = new DataGridViewTextBoxColumn();
			this.Bitrate = new DataGridViewTextBoxColumn();
			this.vcfTemplateDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			this.outputFileDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
			this.dsBatcher = new DataSetBatcher();
			this.toolStrip1 = new ToolStrip();
			this.tsAddFiles = new ToolStripButton();
			this.tsAddDirectory = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.tsChooseVcf = new ToolStripButton();
			this.tsChooseOut = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.tsGenerateAndStart = new ToolStripButton();
			this.mainMenuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			((ISupportInitialize)this.dataGridViewJobs).BeginInit();
			((ISupportInitialize)this.dsBatcher).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenuStrip
			// 
			this.mainMenuStrip.Items.AddRange( new ToolStripItem[] {
				this.miInput,
				this.miSelect,
				this.miOutput,
				this.miHelp } );
			this.mainMenuStrip.Location = new Point( 0, 0 );
			this.mainMenuStrip.Name = "mainMenuStrip";
			this.mainMenuStrip.Size = new Size( 792, 24 );
			this.mainMenuStrip.TabIndex = 1;
			this.mainMenuStrip.Text = "menuStrip1";
			// 
			// miInput
			// 
			this.miInput.DropDownItems.AddRange( new ToolStripItem[] {
				this.miClear,
				this.miRemove,
				this.miSep1,
				this.miAddFile,
				this.miAddDir,
				this.miSep2,
				this.miRecursive,
				this.miSkip } );
			this.miInput.Name = "miInput";
			this.miInput.Size = new Size( 47, 20 );
			this.miInput.Text = "Input";
			// 
			// miClear
			// 
			this.miClear.Name = "miClear";
			this.miClear.ShortcutKeys = Keys.Control | Keys.Delete;
			this.miClear.Size = new Size( 251, 22 );
			this.miClear.Text = "Clear all";
			this.miClear.Click += new EventHandler( this.miClear_Click );
			// 
			// miRemove
			// 
			this.miRemove.Name = "miRemove";
			this.miRemove.ShortcutKeys = Keys.Delete;
			this.miRemove.Size = new Size( 251, 22 );
			this.miRemove.Text = "Remove selected";
			this.miRemove.Click += new EventHandler( this.miRemove_Click );
			// 
			// miSep1
			// 
			this.miSep1.Name = "miSep1";
			this.miSep1.Size = new Size( 248, 6 );
			// 
			// miAddFile
			// 
			this.miAddFile.Name = "miAddFile";
			this.miAddFile.ShortcutKeys = Keys.Insert;
			this.miAddFile.Size = new Size( 251, 22 );
			this.miAddFile.Text = "Add file(s)";
			this.miAddFile.Click += new EventHandler( this.miAddFile_Click );
			// 
			// miAddDir
			// 
			this.miAddDir.Name = "miAddDir";
			this.miAddDir.ShortcutKeys = Keys.Control | Keys.Insert;
			this.miAddDir.Size = new Size( 251, 22 );
			this.miAddDir.Text = "Add directory";
			this.miAddDir.Click += new EventHandler( this.miAddDir_Click );
			// 
			// miSep2
			// 
			this.miSep2.Name = "miSep2";
			this.miSep2.Size = new Size( 248, 6 );
			// 
			// miRecursive
			// 
			this.miRecursive.Checked = true;
			this.miRecursive.CheckOnClick = true;
			this.miRecursive.CheckState = CheckState.Checked;
			this.miRecursive.Name = "miRecursive";
			this.miRecursive.Size = new Size( 251, 22 );
			this.miRecursive.Text = "Recursive (include subdirectories)";
			// 
			// miSkip
			// 
			this.miSkip.Checked = true;
			this.miSkip.CheckOnClick = true;
			this.miSkip.CheckState = CheckState.Checked;
			this.miSkip.Name = "miSkip";
			this.miSkip.Size = new Size( 251, 22 );
			this.miSkip.Text = "Skip already included files";
			// 
			// miSelect
			// 
			this.miSelect.DropDownItems.AddRange( new ToolStripItem[] {
				this.miSelectAll,
				this.miSelectNone,
				this.miSelectInvert } );
			this.miSelect.Name = "miSelect";
			this.miSelect.Size = new Size( 67, 20 );
			this.miSelect.Text = "Selection";
			// 
			// miSelectAll
			// 
			this.miSelectAll.Name = "miSelectAll";
			this.miSelectAll.ShortcutKeys = Keys.Control | Keys.A;
			this.miSelectAll.Size = new Size( 162, 22 );
			this.miSelectAll.Text = "Select all";
			this.miSelectAll.Click += new EventHandler( this.miSelection_Click );
			// 
			// miSelectNone
			// 
			this.miSelectNone.Name = "miSelectNone";
			this.miSelectNone.Size = new Size( 162, 22 );
			this.miSelectNone.Text = "Select none";
			this.miSelectNone.Click += new EventHandler( this.miSelection_Click );
			// 
			// miSelectInvert
			// 
			this.miSelectInvert.Name = "miSelectInvert";
			this.miSelectInvert.Size = new Size( 162, 22 );
			this.miSelectInvert.Text = "Invert selection";
			this.miSelectInvert.Click += new EventHandler( this.miSelection_Click );
			// 
			// miOutput
			// 
			this.miOutput.DropDownItems.AddRange( new ToolStripItem[] {
				this.miChooseVcf,
				this.miChooseOutputDir,
				this.setOutputFilenameTemplateToolStripMenuItem,
				this.miChooseVdubExe,
				this.miSep3,
				this.miGenerate,
				this.miGenerateAndStart } );
			this.miOutput.Name = "miOutput";
			this.miOutput.Size = new Size( 57, 20 );
			this.miOutput.Text = "Output";
			// 
			// miChooseVcf
			// 
			this.miChooseVcf.Name = "miChooseVcf";
			this.miChooseVcf.Size = new Size( 265, 22 );
			this.miChooseVcf.Text = "Choose processing settings file (vcf)";
			this.miChooseVcf.Click += new EventHandler( this.miChooseVcf_Click );
			// 
			// miChooseOutputDir
			// 
			this.miChooseOutputDir.Name = "miChooseOutputDir";
			this.miChooseOutputDir.Size = new Size( 265, 22 );
			this.miChooseOutputDir.Text = "Choose output directory";
			this.miChooseOutputDir.Click += new EventHandler( this.miChooseOutputDir_Click );
			// 
			// setOutputFilenameTemplateToolStripMenuItem
			// 
			this.setOutputFilenameTemplateToolStripMenuItem.Name = "setOutputFilenameTemplateToolStripMenuItem";
			this.setOutputFilenameTemplateToolStripMenuItem.Size = new Size( 265, 22 );
			this.setOutputFilenameTemplateToolStripMenuItem.Text = "Output filename template";
			this.setOutputFilenameTemplateToolStripMenuItem.Click += new EventHandler( this.setOutputFilenameTemplateToolStripMenuItem_Click );
			// 
			// miChooseVdubExe
			// 
			this.miChooseVdubExe.Name = "miChooseVdubExe";
			this.miChooseVdubExe.Size = new Size( 265, 22 );
			this.miChooseVdubExe.Text = "Choose VirtualDub location";
			this.miChooseVdubExe.Click += new EventHandler( this.miChooseVdubExe_Click );
			// 
			// miSep3
			// 
			this.miSep3.Name = "miSep3";
			this.miSep3.Size = new Size( 262, 6 );
			// 
			// miGenerate
			// 
			this.miGenerate.Name = "miGenerate";
			this.miGenerate.Size = new Size( 265, 22 );
			this.miGenerate.Text = "Generate Joblist";
			this.miGenerate.Click += new EventHandler( this.miGenerate_Click );
			// 
			// miGenerateAndStart
			// 
			this.miGenerateAndStart.Name = "miGenerateAndStart";
			this.miGenerateAndStart.Size = new Size( 265, 22 );
			this.miGenerateAndStart.Text = "Generate Joblist and start VirtualDub";
			this.miGenerateAndStart.Click += new EventHandler( this.miGenerate_Click );
			// 
			// miHelp
			// 
			this.miHelp.DropDownItems.AddRange( new ToolStripItem[] {
				this.miAbout } );
			this.miHelp.Name = "miHelp";
			this.miHelp.Size = new Size( 44, 20 );
			this.miHelp.Text = "Help";
			// 
			// miAbout
			// 
			this.miAbout.Name = "miAbout";
			this.miAbout.Size = new Size( 107, 22 );
			this.miAbout.Text = "About";
			this.miAbout.Click += new EventHandler( this.miAbout_Click );
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange( new ToolStripItem[] {
				this.toolStripStatusLabel1,
				this.toolStripProgressBar1 } );
			this.statusStrip.Location = new Point( 0, 351 );
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new Size( 792, 22 );
			this.statusStrip.TabIndex = 2;
			this.statusStrip.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.AutoSize = false;
			this.toolStripStatusLabel1.BorderSides = ToolStripStatusLabelBorderSides.All;
			this.toolStripStatusLabel1.BorderStyle = Border3DStyle.SunkenOuter;
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new Size( 200, 17 );
			// 
			// toolStripProgressBar1
			// 
			this.toolStripProgressBar1.AutoSize = false;
			this.toolStripProgressBar1.Name = "toolStripProgressBar1";
			this.toolStripProgressBar1.Size = new Size( 200, 16 );
			this.toolStripProgressBar1.Step = 1;
			this.toolStripProgressBar1.Style = ProgressBarStyle.Continuous;
			// 
			// dataGridViewJobs
			// 
			this.dataGridViewJobs.AllowDrop = true;
			this.dataGridViewJobs.AllowUserToAddRows = false;
			this.dataGridViewJobs.AllowUserToDeleteRows = false;
			this.dataGridViewJobs.AllowUserToOrderColumns = true;
			this.dataGridViewJobs.AllowUserToResizeRows = false;
			this.dataGridViewJobs.AutoGenerateColumns = false;
			this.dataGridViewJobs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridViewJobs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewJobs.Columns.AddRange( new DataGridViewColumn[] {
				this.inputFileDataGridViewTextBoxColumn,
				this.resolutionDataGridViewTextBoxColumn,
				this.videoCodecDataGridViewTextBoxColumn,
				this.AudioCodec,
				this.Bitrate,
				this.vcfTemplateDataGridViewTextBoxColumn,
				this.outputFileDataGridViewTextBoxColumn } );
			this.dataGridViewJobs.DataMember = "Job";
			this.dataGridViewJobs.DataSource = this.dsBatcher;
			this.dataGridViewJobs.Dock = DockStyle.Fill;
			this.dataGridViewJobs.Location = new Point( 0, 49 );
			this.dataGridViewJobs.Name = "dataGridViewJobs";
			this.dataGridViewJobs.ReadOnly = true;
			this.dataGridViewJobs.RowHeadersWidth = 30;
			this.dataGridViewJobs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewJobs.Size = new Size( 792, 302 );
			this.dataGridViewJobs.TabIndex = 0;
			this.dataGridViewJobs.SelectionChanged += new EventHandler( this.dataGridViewJobs_SelectionChanged );
			this.dataGridViewJobs.DragDrop += new DragEventHandler( this.dataGridViewJobs_DragDrop );
			this.dataGridViewJobs.DragOver += new DragEventHandler( this.dataGridViewJobs_DragOver );
			// 
			// inputFileDataGridViewTextBoxColumn
			// 
			this.inputFileDataGridViewTextBoxColumn.DataPropertyName = "InputFile";
			this.inputFileDataGridViewTextBoxColumn.HeaderText = "Input file";
			this.inputFileDataGridViewTextBoxColumn.Name = "inputFileDataGridViewTextBoxColumn";
			this.inputFileDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// resolutionDataGridViewTextBoxColumn
			// 
			this.resolutionDataGridViewTextBoxColumn.DataPropertyName = "Resolution";
			this.resolutionDataGridViewTextBoxColumn.FillWeight = 30F;
			this.resolutionDataGridViewTextBoxColumn.HeaderText = "Resolution";
			this.resolutionDataGridViewTextBoxColumn.Name = "resolutionDataGridViewTextBoxColumn";
			this.resolutionDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// videoCodecDataGridViewTextBoxColumn
			// 
			this.videoCodecDataGridViewTextBoxColumn.DataPropertyName = "VideoCodec";
			this.videoCodecDataGridViewTextBoxColumn.FillWeight = 20F;
			this.videoCodecDataGridViewTextBoxColumn.HeaderText = "Video";
			this.videoCodecDataGridViewTextBoxColumn.Name = "videoCodecDataGridViewTextBoxColumn";
			this.videoCodecDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// AudioCodec
			// 
			this.AudioCodec.DataPropertyName = "AudioCodec";
			this.AudioCodec.FillWeight = 20F;
			this.AudioCodec.HeaderText = "Audio";
			this.AudioCodec.Name = "AudioCodec";
			this.AudioCodec.ReadOnly = true;
			// 
			// Bitrate
			// 
			this.Bitrate.DataPropertyName = "Bitrate";
			dataGridViewCellStyle1.Format = "0 kbps";
			this.Bitrate.DefaultCellStyle = dataGridViewCellStyle1;
			this.Bitrate.FillWeight = 20F;
			this.Bitrate.HeaderText = "Bitrate";
			this.Bitrate.Name = "Bitrate";
			this.Bitrate.ReadOnly = true;
			// 
			// vcfTemplateDataGridViewTextBoxColumn
			// 
			this.vcfTemplateDataGridViewTextBoxColumn.DataPropertyName = "VcfTemplate";
			this.vcfTemplateDataGridViewTextBoxColumn.HeaderText = "Processing settings";
			this.vcfTemplateDataGridViewTextBoxColumn.Name = "vcfTemplateDataGridViewTextBoxColumn";
			this.vcfTemplateDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// outputFileDataGridViewTextBoxColumn
			// 
			this.outputFileDataGridViewTextBoxColumn.DataPropertyName = "OutputFile";
			this.outputFileDataGridViewTextBoxColumn.HeaderText = "Output file";
			this.outputFileDataGridViewTextBoxColumn.Name = "outputFileDataGridViewTextBoxColumn";
			this.outputFileDataGridViewTextBoxColumn.ReadOnly = true;
			// 
			// dsBatcher
			// 
			this.dsBatcher.DataSetName = "DataSetBatcher";
			this.dsBatcher.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange( new ToolStripItem[] {
				this.tsAddFiles,
				this.tsAddDirectory,
				this.toolStripSeparator1,
				this.tsChooseVcf,
				this.tsChooseOut,
				this.toolStripSeparator2,
				this.tsGenerateAndStart } );
			this.toolStrip1.Location = new Point( 0, 24 );
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new Size( 792, 25 );
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsAddFiles
			// 
			this.tsAddFiles.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsAddFiles.Image = VirtualDubBatcher.Properties.Resources.imageAddFile;
			this.tsAddFiles.ImageTransparentColor = Color.Magenta;
			this.tsAddFiles.Name = "tsAddFiles";
			this.tsAddFiles.Size = new Size( 23, 22 );
			this.tsAddFiles.Text = "Add file";
			this.tsAddFiles.Click += new EventHandler( this.miAddFile_Click );
			// 
			// tsAddDirectory
			// 
			this.tsAddDirectory.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsAddDirectory.Image = VirtualDubBatcher.Properties.Resources.imageAddDir;
			this.tsAddDirectory.ImageTransparentColor = Color.Magenta;
			this.tsAddDirectory.Name = "tsAddDirectory";
			this.tsAddDirectory.Size = new Size( 23, 22 );
			this.tsAddDirectory.Text = "Add directory";
			this.tsAddDirectory.Click += new EventHandler( this.miAddDir_Click );
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size( 6, 25 );
			// 
			// tsChooseVcf
			// 
			this.tsChooseVcf.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsChooseVcf.Image = VirtualDubBatcher.Properties.Resources.imageChooseVcf;
			this.tsChooseVcf.ImageTransparentColor = Color.Magenta;
			this.tsChooseVcf.Name = "tsChooseVcf";
			this.tsChooseVcf.Size = new Size( 23, 22 );
			this.tsChooseVcf.Text = "Choose processing settings file";
			this.tsChooseVcf.Click += new EventHandler( this.miChooseVcf_Click );
			// 
			// tsChooseOut
			// 
			this.tsChooseOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsChooseOut.Image = VirtualDubBatcher.Properties.Resources.imageChooseOutDir;
			this.tsChooseOut.ImageTransparentColor = Color.Magenta;
			this.tsChooseOut.Name = "tsChooseOut";
			this.tsChooseOut.Size = new Size( 23, 22 );
			this.tsChooseOut.Text = "Choose output directory";
			this.tsChooseOut.Click += new EventHandler( this.miChooseOutputDir_Click );
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size( 6, 25 );
			// 
			// tsGenerateAndStart
			// 
			this.tsGenerateAndStart.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsGenerateAndStart.Image = VirtualDubBatcher.Properties.Resources.imageStart;
			this.tsGenerateAndStart.ImageTransparentColor = Color.Magenta;
			this.tsGenerateAndStart.Name = "tsGenerateAndStart";
			this.tsGenerateAndStart.Size = new Size( 23, 22 );
			this.tsGenerateAndStart.Text = "Generate job list and start VirtualDub";
			this.tsGenerateAndStart.Click += new EventHandler( this.miGenerate_Click );
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size( 792, 373 );
			this.Controls.Add( this.dataGridViewJobs );
			this.Controls.Add( this.toolStrip1 );
			this.Controls.Add( this.statusStrip );
			this.Controls.Add( this.mainMenuStrip );
			this.MainMenuStrip = this.mainMenuStrip;
			this.MinimumSize = new Size( 320, 120 );
			this.Name = "FormMain";
			this.Text = "VirtualDub Batcher";
			this.FormClosing += new FormClosingEventHandler( this.FormMain_FormClosing );
			this.Resize += new EventHandler( this.FormMain_Resize );
			this.mainMenuStrip.ResumeLayout( false );
			this.mainMenuStrip.PerformLayout();
			this.statusStrip.ResumeLayout( false );
			this.statusStrip.PerformLayout();
			((ISupportInitialize)this.dataGridViewJobs).EndInit();
			((ISupportInitialize)this.dsBatcher).EndInit();
			this.toolStrip1.ResumeLayout( false );
			this.toolStrip1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion

		// For escaping UTF8 in output to ASCII
		public static String EncodeQuotedUtf8(String input)
		{
			// Null passes straight through, so callers can hand in values unchecked.
			if (input == null)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			byte[] utf;
			// Characters are encoded one at a time: a character whose UTF-8 form is one byte is
			// copied unchanged, and any other becomes one \xNN per byte. For example, é is bytes
			// C3 A9, so it becomes \xc3\xa9.
			for (int i = 0; i < input.Length; i++)
			{
				utf = Encoding.UTF8.GetBytes( input[i].ToString() );
				if (utf.Length == 1)
				{
					sb.Append( input[i] );
				} else {
					foreach (byte b in utf)
					{
						sb.Append( @"\x" );
						// Lowercase hex padded to two digits, so every byte yields exactly four
						// characters.
						sb.Append( b.ToString( "x" ).PadLeft(2, '0' ) );
					}
				}
			}
			return sb.ToString();
		}
		

		#region Main methods


		public FormMain()
		{
			// The controls must exist before the status label and progress bar below are touched.
			InitializeComponent();

			// Fills the status label once, before any selection event has fired.
			dataGridViewJobs_SelectionChanged( this, EventArgs.Empty );
			// The grid's own SelectionChanged does not cover rows being added or removed, so the
			// view's ListChanged also refreshes the count.
			dsBatcher.Job.DefaultView.ListChanged += new ListChangedEventHandler( dataGridViewJobs_SelectionChanged );
			this.FormMain_Resize( this, EventArgs.Empty );

			Icon = VirtualDubBatcher.Properties.Resources.AppIcon;

			// The settings file sits beside the executable under the same name, for example
			// C:\Tools\VirtualDubBatcher.exe gives C:\Tools\VirtualDubBatcher.cfg.
			settingsFile = Path.Combine(
				Path.GetDirectoryName(Application.ExecutablePath),
				Path.GetFileNameWithoutExtension( Application.ExecutablePath ) + ".cfg" );
			settingsSerializer = new XmlSerializer( typeof( VdbSettings ) );
			// Loaded last, so the saved values override the designer defaults such as the checked
			// Recursive and Skip items.
			LoadSettings();
		}


		/// <summary>
		/// Used for dropped paths: a directory goes through the filtered scan, and anything else is
		/// added as a single file with an empty subdirectory and no extension filter.
		/// </summary>
		public void AddInputFileOrDir( String fileordir )
		{
			if (Directory.Exists( fileordir ))
			{
				AddInputDir( fileordir );
			}
			else
			{
				AddInputFile( fileordir, String.Empty );
			}
		}

		/// <summary>
		/// Breadth-first walk using a queue; subdirectories are queued only when Recursive is
		/// checked. Folders that raise UnauthorizedAccessException are skipped, while other
		/// exceptions propagate to the caller.
		/// </summary>
		private void AddInputDir( String dirname )
		{
			List<String> files = new List<String>();
			Queue<String> dirs = new Queue<String>();
			dirs.Enqueue( dirname );
			while (dirs.Count > 0)
			{
				String dir = dirs.Dequeue();
				try
				{
					files.AddRange( Directory.GetFiles( dir, "*.*" ) );
					if (miRecursive.Checked)
					{
						foreach (String sub in Directory.GetDirectories( dir ))
						{
							dirs.Enqueue( sub );
						}
					}
				}
				catch (UnauthorizedAccessException) { }		// Skip folders that can't be read
			}
			// The scan root is passed on so each file's subdirectory can be made relative to it.
			AddInputFiles( files.ToArray(), true, dirname );
		}

		/// <summary>
		/// The progress bar advances one step per file, including files the filter rejects, so it
		/// reaches Maximum exactly and is then reset to 0. The subdirectory is the file's directory
		/// with rootDir cut from the front and leading backslashes trimmed; with an empty rootDir
		/// it is the whole directory path.
		/// </summary>
		private void AddInputFiles( String[] filenames, bool filterByExtension, String rootDir )
		{
			toolStripProgressBar1.Value = 0;
			toolStripProgressBar1.Maximum = filenames.Length;
			foreach (String fn in filenames)
			{
				String subdir = Path.GetDirectoryName( fn ).Substring( rootDir.Length ).TrimStart( '\\' );
				if (filterByExtension)
				{
					// ToLower makes the match case-insensitive, so .AVI is accepted too.
					switch (Path.GetExtension( fn ).ToLower())
					{
						case ".avi":		// Filter only known extensions
						case ".mpg":
						case ".mpeg":
							AddInputFile( fn, subdir );
							break;
						default:
							break;
					}
				}
				else
				{
					AddInputFile( fn, subdir );
				}
				toolStripProgressBar1.PerformStep();
			}
			toolStripProgressBar1.Value = 0;
		}

		public void AddInputFile( String filename, String subdir )
		{
			if ( miSkip.Checked )
			{
				// Apostrophes are doubled for the DataTable filter syntax: O'Neil.avi becomes
				// InputFile='O''Neil.avi'. The match is on the exact path string.
				if ( dsBatcher.Job.Select( String.Format( "InputFile='{0}'", filename.Replace( "'", "''" ) ) ).Length > 0 )
				{
					return;
				}
			}

			// The row is filled completely before AddJobRow, so the grid receives it in one
			// change.
			DataSetBatcher.JobRow row = dsBatcher.Job.NewJobRow();
			row.InputFile = filename;
			row.SubDir = subdir;

			// Include media info
			TagLib.File f = null;
			// Media details are best-effort: any failure is swallowed, and fields set before the
			// failure keep their values.
			try
			{
				f = TagLib.File.Create( filename );
				foreach (TagLib.ICodec c in f.Properties.Codecs)
				{
					switch (c.MediaTypes)
					{
						case TagLib.MediaTypes.Video:
							row.VideoCodec = c.Description;
							break;
						case TagLib.MediaTypes.Audio:
							row.AudioCodec = c.Description;
							break;
					}
				}
				row.Resolution = String.Format( "{0} x {1}", f.Properties.VideoWidth, f.Properties.VideoHeight );
				// Byte span divided by 128 gives kilobits (8/1024), then divided by seconds. For
				// example, 9,000,000 bytes over 60 s gives 70312 / 60 ≈ 1171, shown as "1171
				// kbps".
				row.Bitrate = (int)( (f.InvariantEndPosition - f.InvariantStartPosition) / 128 / f.Properties.Duration.TotalSeconds );
			}
			catch { }

			// Include processing settings and output file
			if ( !String.IsNullOrEmpty( lastVcf ) )
			{
				row.VcfTemplate = lastVcf;
			}
			if ( !String.IsNullOrEmpty( lastOutputDir ) )
			{
				// Uses row.SubDir assigned above, so the subdirectory must be set first.
				row.OutputFile = GetOutputFilePath( filename, row.SubDir );
			}

			dsBatcher.Job.AddJobRow( row );
		}

		public String GetOutputFilePath( String inputFile, String subDir )
		{
			// %s always comes from lastVcf, not from the row's own VcfTemplate.
			String s = outFileTemplate.Replace( "%f", Path.GetFileNameWithoutExtension( inputFile ) );
			s = s.Replace( "%s", Path.GetFileNameWithoutExtension( lastVcf ) );
			// Backslashes become the platform separator, and leading separators are trimmed so
			// that Path.Combine does not treat an empty %d result like "\clip.avi" as rooted.
			s = s.Replace( "%d", subDir ).Replace( '\\', Path.DirectorySeparatorChar ).TrimStart( Path.DirectorySeparatorChar );
			s = Path.Combine( lastOutputDir, s);
			return s;
		}


		#endregion

		#region Main Menu Items


		private void miClear_Click(object sender, EventArgs e)
		{
			if ( MessageBox.Show("Clear whole job list?", "Clear",
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				dsBatcher.Job.Clear();
			}
		}

		/// <summary>
		/// Files picked here skip the extension filter and get an empty root, whatever filter the
		/// dialog showed.
		/// </summary>
		private void miAddFile_Click(object sender, EventArgs e)
		{
			if (openInputFileDialog == null)
			{
				openInputFileDialog = new OpenFileDialog();
				openInputFileDialog.Title = miAddFile.Text;
				openInputFileDialog.Multiselect = true;
				openInputFileDialog.Filter = "*.avi;*.mpg|*.avi;*.mpg|*.*|*.*";
			}
			if (openInputFileDialog.ShowDialog() == DialogResult.OK)
			{
				AddInputFiles( openInputFileDialog.FileNames, false, String.Empty );
			}
		}

		private void miAddDir_Click(object sender, EventArgs e)
		{
			if (inputFolderBrowserDialog == null)
			{
				inputFolderBrowserDialog = new FolderBrowserDialog();
				inputFolderBrowserDialog.Description = miAddDir.Text;
				inputFolderBrowserDialog.ShowNewFolderButton = false;
			}
			if (inputFolderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				AddInputDir( inputFolderBrowserDialog.SelectedPath );
			}
		}

		private void miChooseVcf_Click(object sender, EventArgs e)
		{
			if (openVcfFileDialog == null)
			{
				openVcfFileDialog = new OpenFileDialog();
				openVcfFileDialog.Title = miChooseVcf.Text;
				openVcfFileDialog.Filter = "*.vcf|*.vcf";
				// The previous file is preselected only when the dialog is first created.
				if ( !String.IsNullOrEmpty( lastVcf ) )
				{
					openVcfFileDialog.FileName = lastVcf;
				}
			}
			if (openVcfFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Only selected rows get the new settings file; lastVcf applies it to rows added
				// later.
				foreach (DataGridViewRow row in dataGridViewJobs.SelectedRows)
				{
					DataSetBatcher.JobRow filerow = (DataSetBatcher.JobRow)( (System.Data.DataRowView)row.DataBoundItem ).Row;
					filerow.VcfTemplate = openVcfFileDialog.FileName;
				}
				lastVcf = openVcfFileDialog.FileName;

				// Output names depend on the settings file only through %s, so they are recomputed
				// only in that case.
				if ( outFileTemplate.Contains( "%s" ) )
				{
					UpdateOutputfiles();
				}
			}
		}

		private void miChooseOutputDir_Click(object sender, EventArgs e)
		{
			if (outputFolderBrowserDialog == null)
			{
				outputFolderBrowserDialog = new FolderBrowserDialog();
				outputFolderBrowserDialog.Description = miChooseOutputDir.Text;
				outputFolderBrowserDialog.ShowNewFolderButton = true;
				if ( !String.IsNullOrEmpty( lastOutputDir ) )
				{
					outputFolderBrowserDialog.SelectedPath = lastOutputDir;
				}
			}
			if (outputFolderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				lastOutputDir = outputFolderBrowserDialog.SelectedPath;
				UpdateOutputfiles();
			}
		}

		/// <summary>
		/// Recomputes output paths for selected rows only; unselected rows keep their old
		/// OutputFile.
		/// </summary>
		private void UpdateOutputfiles()
		{
			foreach (DataGridViewRow row in dataGridViewJobs.SelectedRows)
			{
				DataSetBatcher.JobRow filerow = (DataSetBatcher.JobRow)( (System.Data.DataRowView)row.DataBoundItem ).Row;
				filerow.OutputFile = GetOutputFilePath( filerow.InputFile, filerow.SubDir );
			}
		}

		private void miRemove_Click(object sender, EventArgs e)
		{
			// The rows are collected first so that deleting them does not alter the SelectedRows
			// collection while it is being enumerated.
			List<System.Data.DataRow> selected = new List<System.Data.DataRow>();
			// Save already selected rows
			foreach (DataGridViewRow dr in dataGridViewJobs.SelectedRows)
			{
				selected.Add( ( (System.Data.DataRowView)dr.DataBoundItem ).Row );
			}
			if ( selected.Count > 0 && MessageBox.Show(String.Format("Remove {0} selected items?", selected.Count),
				"Remove", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
			{
				foreach (System.Data.DataRow row in selected)
				{
					row.Delete();
				}
			}
		}

		/// <summary>
		/// One handler for all three items; any sender other than Select all or Invert clears the
		/// selection.
		/// </summary>
		private void miSelection_Click(object sender, EventArgs e)
		{
			foreach (DataGridViewRow r in dataGridViewJobs.Rows)
			{
				if (sender == miSelectAll)
				{
					r.Selected = true;
				}
				else if (sender == miSelectInvert)
				{
					r.Selected = !r.Selected;
				}
				else
				{
					r.Selected = false;
				}
			}
		}

		/// <summary>
		/// A fresh dialog opens in Program Files each time; Cancel leaves the current path
		/// unchanged.
		/// </summary>
		private void miChooseVdubExe_Click(object sender, EventArgs e)
		{
			OpenFileDialog openVdubExeDialog = new OpenFileDialog();
			openVdubExeDialog.Filter = "VirtualDub*.exe|VirtualDub*.exe|*.exe|*.exe";
			openVdubExeDialog.InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.ProgramFiles );
			openVdubExeDialog.Title = miChooseVdubExe.Text;
			if (openVdubExeDialog.ShowDialog() == DialogResult.OK)
			{
				virtualDubExePath = openVdubExeDialog.FileName;
			}
		}

		/// <summary>
		/// Every failure is raised as an exception and shown in one error box by the outer catch.
		/// If the executable is missing, the chooser opens once, and if it is still missing the
		/// method returns silently.
		/// </summary>
		private void miGenerate_Click(object sender, EventArgs e)
		{
			try
			{
				// Prerequisites
				if (dsBatcher.Job.Rows.Count == 0)
				{
					throw new ApplicationException( "Nothing to do" );
				}
				if ( String.IsNullOrEmpty( virtualDubExePath ) || !File.Exists( virtualDubExePath ) )
				{
					miChooseVdubExe_Click( sender, e );
				}
				if ( String.IsNullOrEmpty( virtualDubExePath ) || !File.Exists( virtualDubExePath ) )
				{
					return;
				}
				// Returns every row sorted by input file, which fixes the job order. The progress
				// bar gets two steps per row: one for checking and one for writing.
				DataSetBatcher.JobRow[] items = (DataSetBatcher.JobRow[])dsBatcher.Job.Select("", "InputFile");
				toolStripProgressBar1.Value = 0;
				toolStripProgressBar1.Maximum = items.Length * 2;
				// All rows are checked before any output is written, and the first bad row aborts
				// the run.
				foreach (DataSetBatcher.JobRow row in items)
				{
					if ( !File.Exists( row.InputFile ) )
					{
						throw new ApplicationException( String.Format( "Input file '{0}' not found.", row.InputFile ));
					}
					else if ( row.IsVcfTemplateNull() || String.IsNullOrEmpty( row.VcfTemplate ) )
					{
						throw new ApplicationException( String.Format( "Processing settings for input file '{0}' not specified.", row.InputFile ));
					}
					else if ( !File.Exists( row.VcfTemplate ) )
					{
						throw new ApplicationException( String.Format( "Processing settings file '{0}' not found.", row.VcfTemplate ));
					}
					else if ( row.IsOutputFileNull() || String.IsNullOrEmpty( row.OutputFile ) )
					{
						throw new ApplicationException( String.Format( "Output directory for input file '{0}' not specified.", row.InputFile ));
					}
					toolStripProgressBar1.PerformStep();
				}
				// The templates folder is VdbTemplates beside this executable. Header and footer
				// use {0} for the item count, so any literal braces in them must be doubled.
				String templateDir = Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "VdbTemplates" );

				StreamReader srHeader;
				{
					String filenameHeader = Path.Combine( templateDir, "header.txt" );
					if ( !File.Exists( filenameHeader ) )
					{
						throw new ApplicationException( String.Format( "Header template '{0}' not found.", filenameHeader ) );
					}
					srHeader = new StreamReader( filenameHeader );
				}
				String header = srHeader.ReadToEnd();
				srHeader.Close();
				header = String.Format(
					header,
					items.Length );

				String item;
				StreamReader srItem;
				{
					String filenameItem = Path.Combine( templateDir, "item.txt" );
					if ( !File.Exists( filenameItem ) )
					{
						throw new ApplicationException( String.Format( "Item template '{0}' not found.", filenameItem ) );
					}
					srItem = new StreamReader( filenameItem );
				}
				item = srItem.ReadToEnd();
				srItem.Close();

				StreamReader srFooter;
				{
					String filenameFooter = Path.Combine( templateDir, "footer.txt" );
					if ( !File.Exists( filenameFooter ) )
					{
						throw new ApplicationException( String.Format( "Footer template '{0}' not found.", filenameFooter ) );
					}
					srFooter = new StreamReader( filenameFooter );
				}
				String footer = srFooter.ReadToEnd();
				srFooter.Close();
				footer = String.Format(
					footer,
					items.Length );

				// The job file is named after the VirtualDub executable in the same folder, for
				// example C:\VD\VirtualDub.exe gives C:\VD\VirtualDub.jobs, and it is overwritten
				// in the system's default ANSI encoding.
				String filenameJobfile = Path.GetFileNameWithoutExtension( virtualDubExePath );
				filenameJobfile = Path.Combine( Path.GetDirectoryName( virtualDubExePath ), filenameJobfile + @".jobs" );
				StreamWriter sw = new StreamWriter( filenameJobfile, false, Encoding.Default );

                // On any failure the writer is closed and the exception rethrown to the outer
                // error box, leaving whatever was already written in the file.
                try
				{
					sw.Write( header );

					int c = 0;
					// Encoded strings for the item
					String inputfile_utf8;
					String outputfile_utf8;
					String vcfFile = "";
					String vcfText = "";
					foreach (DataSetBatcher.JobRow row in items)
					{
						// A settings file is read again only when it differs from the previous
						// row's; rows sharing one file reuse the text.
						if (vcfFile != row.VcfTemplate)
						{
							StreamReader srvcf = new StreamReader( row.VcfTemplate );
							vcfText = srvcf.ReadToEnd();
							srvcf.Close();
							vcfFile = row.VcfTemplate;
						}

						c++;
						// Backslashes are doubled before escaping, so C:\in\a.avi becomes
						// C:\\in\\a.avi, and any non-ASCII characters become \xNN sequences.
						inputfile_utf8 = EncodeQuotedUtf8( row.InputFile.Replace( @"\", @"\\" ) );
						outputfile_utf8 = EncodeQuotedUtf8( row.OutputFile.Replace( @"\", @"\\" ) );
						// Item placeholders: {0} counter from 1, {1} and {2} raw input and output
						// paths, {3} escaped input, {4} settings text, {5} escaped output.
						sw.Write( String.Format(
							item,
							c, row.InputFile, row.OutputFile, inputfile_utf8, vcfText, outputfile_utf8 ) );


						// The output folder is created while writing, so it exists before
						// VirtualDub runs.
						String subdir = Path.GetDirectoryName( row.OutputFile );
						if ( !Directory.Exists( subdir ) )
						{
							Directory.CreateDirectory( subdir );
						}
						toolStripProgressBar1.PerformStep();
					}

					sw.Write( footer );
					sw.Close();

					toolStripProgressBar1.Value = 0;
					// Only the combined menu item and the toolbar button launch VirtualDub; the
					// plain Generate item just reports the file it wrote.
					if ( sender == miGenerateAndStart || sender == tsGenerateAndStart)
					{
						System.Diagnostics.Process.Start( virtualDubExePath, "/r" );
					}
					else
					{
						MessageBox.Show( String.Format( "Job file '{0}' containing {1} items created succesfully.", filenameJobfile, c ),
							"Done", MessageBoxButtons.OK, MessageBoxIcon.Information );
					}
				}
				catch
				{
					sw.Close();
					throw;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show( ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		#endregion

		#region Events


		/// <summary>
		/// Copy is offered only for file drops; other data keeps the default effect and cannot be
		/// dropped.
		/// </summary>
		private void dataGridViewJobs_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent( DataFormats.FileDrop ))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Each dropped path may be a file or a folder.
		/// </summary>
		private void dataGridViewJobs_DragDrop(object sender, DragEventArgs e)
		{
			String[] a = e.Data.GetData( DataFormats.FileDrop ) as String[];
			if (a != null)
			{
				foreach (String s in a)
				{
					AddInputFileOrDir( s );
				}
			}
		}

		private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
		{
			SaveSettings();
		}

		/// <summary>
		/// Any failure while saving is ignored, so closing the window is never blocked.
		/// </summary>
		private void SaveSettings()
		{
			VdbSettings settings = new VdbSettings();
			settings.VirtualDubExePath = virtualDubExePath;
			settings.VcfTemplate = lastVcf;
			settings.OutputDir = lastOutputDir;
			settings.Recursive = miRecursive.Checked;
			settings.SkipIncluded = miSkip.Checked;
			settings.OutFilenameTemplate = outFileTemplate;
			try
			{
				FileStream fs = File.Create( settingsFile );
				settingsSerializer.Serialize( fs, settings );
				fs.Close();
			}
			catch { }
		}

		/// <summary>
		/// If the file is missing or cannot be deserialized, every field keeps its initializer or
		/// designer default.
		/// </summary>
		private void LoadSettings()
		{
			FileStream fs = null;
			try
			{
				fs = File.OpenRead( settingsFile );
				VdbSettings s = (VdbSettings)settingsSerializer.Deserialize( fs );
				fs.Close();
				virtualDubExePath = s.VirtualDubExePath;
				lastVcf = s.VcfTemplate;
				lastOutputDir = s.OutputDir;
				miRecursive.Checked = s.Recursive;
				miSkip.Checked = s.SkipIncluded;
				outFileTemplate = s.OutFilenameTemplate;
			}
			catch
			{
				if (fs != null)
				{
					fs.Close();
				}
				return;
			}
		}

		private void miAbout_Click(object sender, EventArgs e)
		{
			AboutBox ab = new AboutBox();
			ab.ShowDialog( this );
			ab.Dispose();
		}

		/// <summary>
		/// Handles both grid selection changes and list changes on the Job view, so the counts stay
		/// current after adds and removes.
		/// </summary>
		private void dataGridViewJobs_SelectionChanged(object sender, EventArgs e)
		{
			toolStripStatusLabel1.Text = String.Format( @"Selected {0} of total {1} items", dataGridViewJobs.SelectedRows.Count, dataGridViewJobs.Rows.Count );
		}

		private void FormMain_Resize(object sender, EventArgs e)
		{
			// The progress bar takes the form width minus the label and a 30-pixel margin.
			toolStripProgressBar1.Width = this.Width - toolStripStatusLabel1.Width - 30;
		}

		/// <summary>
		/// The dialog is prefilled with the current template; on OK the new template is applied to
		/// the selected rows' output paths.
		/// </summary>
		private void setOutputFilenameTemplateToolStripMenuItem_Click( object sender, EventArgs e )
		{
			FormFilenameTemplate f = new FormFilenameTemplate();
			f.cbTemplate.Text = outFileTemplate;
			if (f.ShowDialog() == DialogResult.OK)
			{
				outFileTemplate = f.cbTemplate.Text;
				UpdateOutputfiles();
			}
			f.Dispose();
		}

		#endregion
	}
}
