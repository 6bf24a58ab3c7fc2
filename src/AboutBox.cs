/*
 * Shows a fixed-size About dialog with the product name and the executing assembly's version; its
 * single OK button both accepts and cancels.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VirtualDubBatcher
{
	public class AboutBox : Form
	{
		#region Designer

		private Label labelProduct;
		private Label labelVersion;
		private Button okButton;

		private void InitializeComponent()
		{
			this.labelProduct = new Label();
			this.labelVersion = new Label();
			this.okButton = new Button();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Location = new Point( 12, 12 );
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new Size( 260, 17 );
			this.labelProduct.Text = "VirtualDub Batcher";
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new Point( 12, 36 );
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size( 260, 17 );
			// 
			// okButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point( 197, 64 );
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size( 75, 23 );
			this.okButton.Text = "OK";
			// 
			// AboutBox
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.okButton;
			this.ClientSize = new Size( 284, 99 );
			this.Controls.Add( this.labelProduct );
			this.Controls.Add( this.labelVersion );
			this.Controls.Add( this.okButton );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout( false );
		}

		#endregion

		public AboutBox()
		{
			InitializeComponent();
			labelVersion.Text = String.Format( "Version {0}", Assembly.GetExecutingAssembly().GetName().Version );
		}
	}
}
