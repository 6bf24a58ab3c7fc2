/*
 * Modal dialog that edits an output filename template in the public cbTemplate combo box, which
 * callers read after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VirtualDubBatcher
{
	public class FormFilenameTemplate : Form
	{
		#region Designer

		public ComboBox cbTemplate;
		private Label labelHelp;
		private Button okButton;
		private Button cancelButton;

		private void InitializeComponent()
		{
			this.cbTemplate = new ComboBox();
			this.labelHelp = new Label();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// cbTemplate
			// 
			this.cbTemplate.Items.AddRange( new object[] {
				@"%d\%f.avi",
				@"%d\%f_%s.avi" } );
			this.cbTemplate.Location = new Point( 12, 12 );
			this.cbTemplate.Name = "cbTemplate";
			this.cbTemplate.Size = new Size( 360, 21 );
			this.cbTemplate.TabIndex = 0;
			// 
			// labelHelp
			// 
			this.labelHelp.Location = new Point( 12, 40 );
			this.labelHelp.Name = "labelHelp";
			this.labelHelp.Size = new Size( 360, 45 );
			this.labelHelp.Text = "%f input file name without extension\n%s processing settings file name without extension\n%d subfolder";
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point( 216, 92 );
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size( 75, 23 );
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point( 297, 92 );
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size( 75, 23 );
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// FormFilenameTemplate
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size( 384, 127 );
			this.Controls.Add( this.cbTemplate );
			this.Controls.Add( this.labelHelp );
			this.Controls.Add( this.okButton );
			this.Controls.Add( this.cancelButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFilenameTemplate";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Output filename template";
			this.ResumeLayout( false );
		}

		#endregion

		public FormFilenameTemplate()
		{
			InitializeComponent();
		}
	}
}
