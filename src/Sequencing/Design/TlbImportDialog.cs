/*
 * Runs the type library importer (TlbImp.exe) on a chosen COM DLL and moves the generated wrapper
 * assembly to a destination the user picks. On load the form searches a fixed path, two registry
 * values and two directories for the importer, and closes with an Abort result if none exists.
 * Editing the source enables the destination controls, and editing the destination enables OK. On
 * OK the importer writes to a unique temporary name in the application base directory, its output
 * is shown, and the file is moved into place; the finally block deletes any temporary file left
 * behind.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace Agilent.TMFramework.Sequencing.Design
{
	public class TlbImportDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Subkey under HKEY_LOCAL_MACHINE whose SDK install-root values GetPathToTlbImp reads.
		/// </summary>
		const string c_dotNetKey = @"SOFTWARE\Microsoft\.NETFramework";
		/// <summary>
		/// Win32 error codes compared with Win32Exception.NativeErrorCode when starting the
		/// importer fails.
		/// </summary>
		const int ERROR_FILE_NOT_FOUND = 2;
		const int ERROR_ACCESS_DENIED = 5;

		/// <summary>
		/// First candidate location. Each failed search step in the Load handler overwrites it, so
		/// after a failed search it holds the last path tried.
		/// </summary>
		string m_tlbImpFileName = @"C:\Program Files\Microsoft Visual Studio .NET 2003\SDK\v1.1\bin\tlbimp.exe";

		private System.Windows.Forms.Label m_dllSourceLabel;
		private System.Windows.Forms.TextBox m_dllSourceTextBox;
		private System.Windows.Forms.Button m_browseSourceButton;
		private System.Windows.Forms.Label m_destinationLabel;
		private System.Windows.Forms.TextBox m_destinationTextBox;
		private System.Windows.Forms.Button m_destinationBrowse;
		private System.Windows.Forms.Button m_okayButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.OpenFileDialog openSourceFileDialog;
		private System.Windows.Forms.SaveFileDialog saveDestinationFileDialog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TlbImportDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TlbImportDialog));
			this.m_dllSourceLabel = new System.Windows.Forms.Label();
			this.m_dllSourceTextBox = new System.Windows.Forms.TextBox();
			this.m_browseSourceButton = new System.Windows.Forms.Button();
			this.m_destinationLabel = new System.Windows.Forms.Label();
			this.m_destinationTextBox = new System.Windows.Forms.TextBox();
			this.m_destinationBrowse = new System.Windows.Forms.Button();
			this.m_okayButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.openSourceFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveDestinationFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// m_dllSourceLabel
			// 
			this.m_dllSourceLabel.AccessibleDescription = resources.GetString("m_dllSourceLabel.AccessibleDescription");
			this.m_dllSourceLabel.AccessibleName = resources.GetString("m_dllSourceLabel.AccessibleName");
			this.m_dllSourceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_dllSourceLabel.Anchor")));
			this.m_dllSourceLabel.AutoSize = ((bool)(resources.GetObject("m_dllSourceLabel.AutoSize")));
			this.m_dllSourceLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_dllSourceLabel.Dock")));
			this.m_dllSourceLabel.Enabled = ((bool)(resources.GetObject("m_dllSourceLabel.Enabled")));
			this.m_dllSourceLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_dllSourceLabel.Font")));
			this.m_dllSourceLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_dllSourceLabel.Image")));
			this.m_dllSourceLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_dllSourceLabel.ImageAlign")));
			this.m_dllSourceLabel.ImageIndex = ((int)(resources.GetObject("m_dllSourceLabel.ImageIndex")));
			this.m_dllSourceLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_dllSourceLabel.ImeMode")));
			this.m_dllSourceLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_dllSourceLabel.Location")));
			this.m_dllSourceLabel.Name = "m_dllSourceLabel";
			this.m_dllSourceLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_dllSourceLabel.RightToLeft")));
			this.m_dllSourceLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_dllSourceLabel.Size")));
			this.m_dllSourceLabel.TabIndex = ((int)(resources.GetObject("m_dllSourceLabel.TabIndex")));
			this.m_dllSourceLabel.Text = resources.GetString("m_dllSourceLabel.Text");
			this.m_dllSourceLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_dllSourceLabel.TextAlign")));
			this.m_dllSourceLabel.Visible = ((bool)(resources.GetObject("m_dllSourceLabel.Visible")));
			// 
			// m_dllSourceTextBox
			// 
			this.m_dllSourceTextBox.AccessibleDescription = resources.GetString("m_dllSourceTextBox.AccessibleDescription");
			this.m_dllSourceTextBox.AccessibleName = resources.GetString("m_dllSourceTextBox.AccessibleName");
			this.m_dllSourceTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_dllSourceTextBox.Anchor")));
			this.m_dllSourceTextBox.AutoSize = ((bool)(resources.GetObject("m_dllSourceTextBox.AutoSize")));
			this.m_dllSourceTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_dllSourceTextBox.BackgroundImage")));
			this.m_dllSourceTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_dllSourceTextBox.Dock")));
			this.m_dllSourceTextBox.Enabled = ((bool)(resources.GetObject("m_dllSourceTextBox.Enabled")));
			this.m_dllSourceTextBox.Font = ((System.Drawing.Font)(resources.GetObject("m_dllSourceTextBox.Font")));
			this.m_dllSourceTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_dllSourceTextBox.ImeMode")));
			this.m_dllSourceTextBox.Location = ((System.Drawing.Point)(resources.GetObject("m_dllSourceTextBox.Location")));
			this.m_dllSourceTextBox.MaxLength = ((int)(resources.GetObject("m_dllSourceTextBox.MaxLength")));
			this.m_dllSourceTextBox.Multiline = ((bool)(resources.GetObject("m_dllSourceTextBox.Multiline")));
			this.m_dllSourceTextBox.Name = "m_dllSourceTextBox";
			this.m_dllSourceTextBox.PasswordChar = ((char)(resources.GetObject("m_dllSourceTextBox.PasswordChar")));
			this.m_dllSourceTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_dllSourceTextBox.RightToLeft")));
			this.m_dllSourceTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_dllSourceTextBox.ScrollBars")));
			this.m_dllSourceTextBox.Size = ((System.Drawing.Size)(resources.GetObject("m_dllSourceTextBox.Size")));
			this.m_dllSourceTextBox.TabIndex = ((int)(resources.GetObject("m_dllSourceTextBox.TabIndex")));
			this.m_dllSourceTextBox.Text = resources.GetString("m_dllSourceTextBox.Text");
			this.m_dllSourceTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_dllSourceTextBox.TextAlign")));
			this.m_dllSourceTextBox.Visible = ((bool)(resources.GetObject("m_dllSourceTextBox.Visible")));
			this.m_dllSourceTextBox.WordWrap = ((bool)(resources.GetObject("m_dllSourceTextBox.WordWrap")));
			this.m_dllSourceTextBox.TextChanged += new System.EventHandler(this.m_dllSourceTextBox_TextChanged);
			// 
			// m_browseSourceButton
			// 
			this.m_browseSourceButton.AccessibleDescription = resources.GetString("m_browseSourceButton.AccessibleDescription");
			this.m_browseSourceButton.AccessibleName = resources.GetString("m_browseSourceButton.AccessibleName");
			this.m_browseSourceButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_browseSourceButton.Anchor")));
			this.m_browseSourceButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_browseSourceButton.BackgroundImage")));
			this.m_browseSourceButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_browseSourceButton.Dock")));
			this.m_browseSourceButton.Enabled = ((bool)(resources.GetObject("m_browseSourceButton.Enabled")));
			this.m_browseSourceButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_browseSourceButton.FlatStyle")));
			this.m_browseSourceButton.Font = ((System.Drawing.Font)(resources.GetObject("m_browseSourceButton.Font")));
			this.m_browseSourceButton.Image = ((System.Drawing.Image)(resources.GetObject("m_browseSourceButton.Image")));
			this.m_browseSourceButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_browseSourceButton.ImageAlign")));
			this.m_browseSourceButton.ImageIndex = ((int)(resources.GetObject("m_browseSourceButton.ImageIndex")));
			this.m_browseSourceButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_browseSourceButton.ImeMode")));
			this.m_browseSourceButton.Location = ((System.Drawing.Point)(resources.GetObject("m_browseSourceButton.Location")));
			this.m_browseSourceButton.Name = "m_browseSourceButton";
			this.m_browseSourceButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_browseSourceButton.RightToLeft")));
			this.m_browseSourceButton.Size = ((System.Drawing.Size)(resources.GetObject("m_browseSourceButton.Size")));
			this.m_browseSourceButton.TabIndex = ((int)(resources.GetObject("m_browseSourceButton.TabIndex")));
			this.m_browseSourceButton.Text = resources.GetString("m_browseSourceButton.Text");
			this.m_browseSourceButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_browseSourceButton.TextAlign")));
			this.m_browseSourceButton.Visible = ((bool)(resources.GetObject("m_browseSourceButton.Visible")));
			this.m_browseSourceButton.Click += new System.EventHandler(this.m_browseSourceButton_Click);
			// 
			// m_destinationLabel
			// 
			this.m_destinationLabel.AccessibleDescription = resources.GetString("m_destinationLabel.AccessibleDescription");
			this.m_destinationLabel.AccessibleName = resources.GetString("m_destinationLabel.AccessibleName");
			this.m_destinationLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_destinationLabel.Anchor")));
			this.m_destinationLabel.AutoSize = ((bool)(resources.GetObject("m_destinationLabel.AutoSize")));
			this.m_destinationLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_destinationLabel.Dock")));
			this.m_destinationLabel.Enabled = ((bool)(resources.GetObject("m_destinationLabel.Enabled")));
			this.m_destinationLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_destinationLabel.Font")));
			this.m_destinationLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_destinationLabel.Image")));
			this.m_destinationLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_destinationLabel.ImageAlign")));
			this.m_destinationLabel.ImageIndex = ((int)(resources.GetObject("m_destinationLabel.ImageIndex")));
			this.m_destinationLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_destinationLabel.ImeMode")));
			this.m_destinationLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_destinationLabel.Location")));
			this.m_destinationLabel.Name = "m_destinationLabel";
			this.m_destinationLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_destinationLabel.RightToLeft")));
			this.m_destinationLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_destinationLabel.Size")));
			this.m_destinationLabel.TabIndex = ((int)(resources.GetObject("m_destinationLabel.TabIndex")));
			this.m_destinationLabel.Text = resources.GetString("m_destinationLabel.Text");
			this.m_destinationLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_destinationLabel.TextAlign")));
			this.m_destinationLabel.Visible = ((bool)(resources.GetObject("m_destinationLabel.Visible")));
			// 
			// m_destinationTextBox
			// 
			this.m_destinationTextBox.AccessibleDescription = resources.GetString("m_destinationTextBox.AccessibleDescription");
			this.m_destinationTextBox.AccessibleName = resources.GetString("m_destinationTextBox.AccessibleName");
			this.m_destinationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_destinationTextBox.Anchor")));
			this.m_destinationTextBox.AutoSize = ((bool)(resources.GetObject("m_destinationTextBox.AutoSize")));
			this.m_destinationTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_destinationTextBox.BackgroundImage")));
			this.m_destinationTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_destinationTextBox.Dock")));
			this.m_destinationTextBox.Enabled = ((bool)(resources.GetObject("m_destinationTextBox.Enabled")));
			this.m_destinationTextBox.Font = ((System.Drawing.Font)(resources.GetObject("m_destinationTextBox.Font")));
			this.m_destinationTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_destinationTextBox.ImeMode")));
			this.m_destinationTextBox.Location = ((System.Drawing.Point)(resources.GetObject("m_destinationTextBox.Location")));
			this.m_destinationTextBox.MaxLength = ((int)(resources.GetObject("m_destinationTextBox.MaxLength")));
			this.m_destinationTextBox.Multiline = ((bool)(resources.GetObject("m_destinationTextBox.Multiline")));
			this.m_destinationTextBox.Name = "m_destinationTextBox";
			this.m_destinationTextBox.PasswordChar = ((char)(resources.GetObject("m_destinationTextBox.PasswordChar")));
			this.m_destinationTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_destinationTextBox.RightToLeft")));
			this.m_destinationTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_destinationTextBox.ScrollBars")));
			this.m_destinationTextBox.Size = ((System.Drawing.Size)(resources.GetObject("m_destinationTextBox.Size")));
			this.m_destinationTextBox.TabIndex = ((int)(resources.GetObject("m_destinationTextBox.TabIndex")));
			this.m_destinationTextBox.Text = resources.GetString("m_destinationTextBox.Text");
			this.m_destinationTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_destinationTextBox.TextAlign")));
			this.m_destinationTextBox.Visible = ((bool)(resources.GetObject("m_destinationTextBox.Visible")));
			this.m_destinationTextBox.WordWrap = ((bool)(resources.GetObject("m_destinationTextBox.WordWrap")));
			this.m_destinationTextBox.TextChanged += new System.EventHandler(this.m_destinationTextBox_TextChanged);
			// 
			// m_destinationBrowse
			// 
			this.m_destinationBrowse.AccessibleDescription = resources.GetString("m_destinationBrowse.AccessibleDescription");
			this.m_destinationBrowse.AccessibleName = resources.GetString("m_destinationBrowse.AccessibleName");
			this.m_destinationBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_destinationBrowse.Anchor")));
			this.m_destinationBrowse.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_destinationBrowse.BackgroundImage")));
			this.m_destinationBrowse.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_destinationBrowse.Dock")));
			this.m_destinationBrowse.Enabled = ((bool)(resources.GetObject("m_destinationBrowse.Enabled")));
			this.m_destinationBrowse.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_destinationBrowse.FlatStyle")));
			this.m_destinationBrowse.Font = ((System.Drawing.Font)(resources.GetObject("m_destinationBrowse.Font")));
			this.m_destinationBrowse.Image = ((System.Drawing.Image)(resources.GetObject("m_destinationBrowse.Image")));
			this.m_destinationBrowse.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_destinationBrowse.ImageAlign")));
			this.m_destinationBrowse.ImageIndex = ((int)(resources.GetObject("m_destinationBrowse.ImageIndex")));
			this.m_destinationBrowse.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_destinationBrowse.ImeMode")));
			this.m_destinationBrowse.Location = ((System.Drawing.Point)(resources.GetObject("m_destinationBrowse.Location")));
			this.m_destinationBrowse.Name = "m_destinationBrowse";
			this.m_destinationBrowse.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_destinationBrowse.RightToLeft")));
			this.m_destinationBrowse.Size = ((System.Drawing.Size)(resources.GetObject("m_destinationBrowse.Size")));
			this.m_destinationBrowse.TabIndex = ((int)(resources.GetObject("m_destinationBrowse.TabIndex")));
			this.m_destinationBrowse.Text = resources.GetString("m_destinationBrowse.Text");
			this.m_destinationBrowse.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_destinationBrowse.TextAlign")));
			this.m_destinationBrowse.Visible = ((bool)(resources.GetObject("m_destinationBrowse.Visible")));
			this.m_destinationBrowse.Click += new System.EventHandler(this.m_destinationBrowse_Click);
			// 
			// m_okayButton
			// 
			this.m_okayButton.AccessibleDescription = resources.GetString("m_okayButton.AccessibleDescription");
			this.m_okayButton.AccessibleName = resources.GetString("m_okayButton.AccessibleName");
			this.m_okayButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_okayButton.Anchor")));
			this.m_okayButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_okayButton.BackgroundImage")));
			this.m_okayButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_okayButton.Dock")));
			this.m_okayButton.Enabled = ((bool)(resources.GetObject("m_okayButton.Enabled")));
			this.m_okayButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_okayButton.FlatStyle")));
			this.m_okayButton.Font = ((System.Drawing.Font)(resources.GetObject("m_okayButton.Font")));
			this.m_okayButton.Image = ((System.Drawing.Image)(resources.GetObject("m_okayButton.Image")));
			this.m_okayButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okayButton.ImageAlign")));
			this.m_okayButton.ImageIndex = ((int)(resources.GetObject("m_okayButton.ImageIndex")));
			this.m_okayButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_okayButton.ImeMode")));
			this.m_okayButton.Location = ((System.Drawing.Point)(resources.GetObject("m_okayButton.Location")));
			this.m_okayButton.Name = "m_okayButton";
			this.m_okayButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_okayButton.RightToLeft")));
			this.m_okayButton.Size = ((System.Drawing.Size)(resources.GetObject("m_okayButton.Size")));
			this.m_okayButton.TabIndex = ((int)(resources.GetObject("m_okayButton.TabIndex")));
			this.m_okayButton.Text = resources.GetString("m_okayButton.Text");
			this.m_okayButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okayButton.TextAlign")));
			this.m_okayButton.Visible = ((bool)(resources.GetObject("m_okayButton.Visible")));
			this.m_okayButton.Click += new System.EventHandler(this.m_okayButton_Click);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.AccessibleDescription = resources.GetString("m_cancelButton.AccessibleDescription");
			this.m_cancelButton.AccessibleName = resources.GetString("m_cancelButton.AccessibleName");
			this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cancelButton.Anchor")));
			this.m_cancelButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.BackgroundImage")));
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cancelButton.Dock")));
			this.m_cancelButton.Enabled = ((bool)(resources.GetObject("m_cancelButton.Enabled")));
			this.m_cancelButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cancelButton.FlatStyle")));
			this.m_cancelButton.Font = ((System.Drawing.Font)(resources.GetObject("m_cancelButton.Font")));
			this.m_cancelButton.Image = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.Image")));
			this.m_cancelButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.ImageAlign")));
			this.m_cancelButton.ImageIndex = ((int)(resources.GetObject("m_cancelButton.ImageIndex")));
			this.m_cancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cancelButton.ImeMode")));
			this.m_cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_cancelButton.Location")));
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cancelButton.RightToLeft")));
			this.m_cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("m_cancelButton.Size")));
			this.m_cancelButton.TabIndex = ((int)(resources.GetObject("m_cancelButton.TabIndex")));
			this.m_cancelButton.Text = resources.GetString("m_cancelButton.Text");
			this.m_cancelButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.TextAlign")));
			this.m_cancelButton.Visible = ((bool)(resources.GetObject("m_cancelButton.Visible")));
			this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
			// 
			// openSourceFileDialog
			// 
			this.openSourceFileDialog.DefaultExt = "dll";
			this.openSourceFileDialog.Filter = resources.GetString("openSourceFileDialog.Filter");
			this.openSourceFileDialog.Title = resources.GetString("openSourceFileDialog.Title");
			// 
			// saveDestinationFileDialog
			// 
			this.saveDestinationFileDialog.DefaultExt = "dll";
			this.saveDestinationFileDialog.Filter = resources.GetString("saveDestinationFileDialog.Filter");
			this.saveDestinationFileDialog.Title = resources.GetString("saveDestinationFileDialog.Title");
			// 
			// TlbImportDialog
			// 
			this.AcceptButton = this.m_okayButton;
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okayButton);
			this.Controls.Add(this.m_destinationBrowse);
			this.Controls.Add(this.m_destinationTextBox);
			this.Controls.Add(this.m_destinationLabel);
			this.Controls.Add(this.m_browseSourceButton);
			this.Controls.Add(this.m_dllSourceTextBox);
			this.Controls.Add(this.m_dllSourceLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "TlbImportDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.TlbImportDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each step runs only if every earlier step failed: the fixed path, then two registry
		/// values, then DefaultAssemblyDir\Bin, then the application base directory.
		/// </summary>
		private void TlbImportDialog_Load(object sender, EventArgs e)
		{
			bool found = File.Exists(m_tlbImpFileName);

			if (!found)
			{
				// GetPathToTlbImp returns an empty string on any failure, and File.Exists on an
				// empty string is false, so the search falls through to the next step.
				m_tlbImpFileName = GetPathToTlbImp(c_dotNetKey, "sdkInstallRootv1.1");
				found = File.Exists(m_tlbImpFileName);
			}
			if (!found)
			{
				// .NET 1.1 SDK use to have this subkey (before it was upgraded to 2.0 only).
				m_tlbImpFileName = GetPathToTlbImp(c_dotNetKey, "sdkInstallRoot");
				found = File.Exists(m_tlbImpFileName);
			}
			if (!found)
			{
				// look in the Bin folder of the default assembly directory
				m_tlbImpFileName = Path.Combine(
					SequenceHost.DefaultAssemblyDir, @"Bin\TlbImp.Exe");
				found = File.Exists(m_tlbImpFileName);
			}
			if (!found)
			{
				// look in the same directory as the executable
				m_tlbImpFileName = Path.Combine(
					AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
					"TlbImp.Exe");
				found = File.Exists(m_tlbImpFileName);
			}

			if (!found)
			{
				string message = "Unable to find TlbImp.exe.\r\nTo repair, install the .NET SDK " +
					"to its default directory or copy TlbImp.Exe to the application directory.";

				MessageBox.Show(this, message, "TlbImp.exe Not Found",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Abort tells the caller that the search failed rather than that the user
				// cancelled.
				DialogResult = DialogResult.Abort;
				Close();
			}

			// This runs even after Close. The destination stays disabled until the source text box
			// first raises TextChanged.
			m_destinationBrowse.Enabled = false;
			m_destinationTextBox.Enabled = false;
		}

		/// <summary>
		/// Returns sdkpath\Bin\tlbimp.exe, for example "C:\SDK\v1.1" gives
		/// "C:\SDK\v1.1\Bin\tlbimp.exe". It returns an empty string if the key or value is missing
		/// or empty, or if anything throws, such as the string cast on a non-string value.
		/// </summary>
		private string GetPathToTlbImp(string subKeyName, string valueName)
		{
			try
			{
				using (RegistryKey rootkey = Registry.LocalMachine.OpenSubKey(subKeyName))
				{
					if (rootkey == null)
						return string.Empty;

					string sdkpath = (string)rootkey.GetValue(valueName);
					if (sdkpath == null || sdkpath == string.Empty)
						return string.Empty;

					return Path.Combine(sdkpath, @"Bin\tlbimp.exe");
				}
			}
			catch
			{
				return string.Empty;
			}
		}

		private void m_destinationBrowse_Click(object sender, EventArgs e)
		{
			// A source of "C:\x\Foo.dll" gives "Foo", so the suggested file name becomes
			// FooNETWrapper.dll.
			string dllName = Path.GetFileNameWithoutExtension(m_dllSourceTextBox.Text);
            // When hosted by a SequenceHost with a definition file, this default is replaced by
            // that file's directory plus bin.
            string defaultAssemblyDestDir = Path.Combine(SequenceHost.DefaultAssemblyDir, "bin");
            // Site is set only when this dialog is sited, so an unsited dialog keeps the
            // DefaultAssemblyDir default.
            if (Site != null && Site.Component is SequenceHost)
            {
                SequenceHost host = Site.Component as SequenceHost;
                if (host.DefinitionFileName != null &&
                    host.DefinitionFileName.Length > 0)
                {
                    defaultAssemblyDestDir = Path.Combine(Path.GetDirectoryName(host.DefinitionFileName), "bin");
                }
            }
            if (!File.Exists(defaultAssemblyDestDir))
            {
                Directory.CreateDirectory(defaultAssemblyDestDir);
            }
            // Pre-filling FileName makes the save dialog open in the bin directory with the
            // suggested name.
            saveDestinationFileDialog.FileName = Path.Combine(defaultAssemblyDestDir, dllName + "NETWrapper.dll");

			if (saveDestinationFileDialog.ShowDialog() == DialogResult.OK)
			{
				m_destinationTextBox.Text = saveDestinationFileDialog.FileName;
			}
		}

		private void m_browseSourceButton_Click(object sender, EventArgs e)
		{
			if (openSourceFileDialog.ShowDialog() == DialogResult.OK)
			{
				m_dllSourceTextBox.Text = openSourceFileDialog.FileName;
			}
		}

		private void m_okayButton_Click(object sender, EventArgs e)
		{
			// With either box empty, clicking OK does nothing.
			if (m_dllSourceTextBox.Text.Length > 0
				&& m_destinationTextBox.Text.Length > 0)
			{
				string originalOutputName = null;

				try
				{
					Cursor = Cursors.WaitCursor;

					#region Figure out a temporary file name.

					int num = 1;
					string actualOutputName = Path.GetFileNameWithoutExtension(m_destinationTextBox.Text);
					
					// don't allow weird characters in this file name
					StringBuilder sb = new StringBuilder();
					// Any character that is not a letter or digit becomes an underscore. For
					// example, "My-Lib.v2" becomes "My_Lib_v2".
					for (int i = 0; i < actualOutputName.Length; i++)
					{
						if (Char.IsLetterOrDigit(actualOutputName, i))
							sb.Append(actualOutputName[i]);
						else
							sb.Append("_");
					}
					actualOutputName = sb.ToString();

					originalOutputName = Path.Combine(
						AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
						actualOutputName + ".dll");
					// If My_Lib_v2.dll exists, the loop tries My_Lib_v21.dll, then My_Lib_v22.dll,
					// and so on until it finds an unused name in the same directory.
					while (File.Exists(originalOutputName))
					{
						originalOutputName = Path.Combine(
							Path.GetDirectoryName(originalOutputName),
							actualOutputName + num.ToString() + ".dll");
						++num;
					}

					#endregion

					#region Create a tlbimp process

					// a quote would break out of the quoted argument
					if (m_dllSourceTextBox.Text.IndexOf('"') >= 0)
						throw new ArgumentException("The source file name contains an invalid character.");

					// UseShellExecute must be false for the output and error streams to be
					// redirected.
					Process process = new Process();
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.RedirectStandardOutput = true;
					// typelib.dll name: "C:\Program Files\POE\POE.dll"

					process.StartInfo.Arguments =
						"\"" + m_dllSourceTextBox.Text + "\" /out:\"" + originalOutputName + "\"";
					process.StartInfo.FileName = m_tlbImpFileName;
					process.Start();

					// Both streams are read while the process runs, stderr asynchronously.
					System.Threading.Tasks.Task<string> errorRead = process.StandardError.ReadToEndAsync();
					// If the two streams were read one after the other, the importer could stall
					// writing to a full pipe that nobody is reading.
					string successString = process.StandardOutput.ReadToEnd();
					string errorString = errorRead.Result;

					// End of stream can arrive before the process has fully exited, and ExitCode
					// is only valid after exit, so this loop polls first.
					while (!process.HasExited)
					{
						System.Threading.Thread.Sleep(5);
					}
				
					// On failure the dialog stays open and the finally block removes any partial
					// output.
					if (process.ExitCode != 0)
					{
						#region Something's wrong

						MessageBox.Show(this, errorString, "Import Failed",
							MessageBoxButtons.OK, MessageBoxIcon.Error);

						#endregion
					}
					else
					{
						#region Success case - moving files
						
						// The message appears before the move. If the move then throws, the
						// general catch reports the error and the dialog stays open.
						MessageBox.Show(this, errorString + successString + "\r\nand moved to " +
							m_destinationTextBox.Text, "Import Succeeded",
							MessageBoxButtons.OK, MessageBoxIcon.Information);

						// make sure the destination file doesn't
						// exist - File.Move throws otherwise.
						if (File.Exists(m_destinationTextBox.Text))
							File.Delete(m_destinationTextBox.Text);

						// After the move the temporary name no longer exists, so the finally block
						// has nothing to delete.
						File.Move(originalOutputName, m_destinationTextBox.Text);

						DialogResult = DialogResult.OK;
						Close();

						#endregion
					}

					#endregion
				}
				catch(System.ComponentModel.Win32Exception exp)
				{
					// Process.Start raises Win32Exception when the importer path cannot be
					// started.
					if(exp.NativeErrorCode == ERROR_FILE_NOT_FOUND)
						MessageBox.Show(this, exp.Message + ". Check the path.", "File Not Found",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					else if(exp.NativeErrorCode == ERROR_ACCESS_DENIED)
						MessageBox.Show(this, exp.Message + ". You do not have permission to print this file.",
							"Access Denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
					else
						MessageBox.Show(this, exp.Message, "Import Failed",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch(Exception exp)
				{
					MessageBox.Show(this, exp.Message, "Import Failed",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					// make sure we don't leave the temp file lying around
					if (originalOutputName != null
						&& File.Exists(originalOutputName))
						File.Delete(originalOutputName);
				}
				
				// Both catch blocks handle their exceptions, so this reset also runs after a
				// failed import.
				Cursor = Cursors.Default;
			}
		}

		private void m_cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Any change enables these controls, including clearing the text, and nothing disables
		/// them again.
		/// </summary>
		private void m_dllSourceTextBox_TextChanged(object sender, EventArgs e)
		{
			m_destinationBrowse.Enabled = true;
			m_destinationTextBox.Enabled = true;
		}

		private void m_destinationTextBox_TextChanged(object sender, EventArgs e)
		{
			// OK checks that both boxes are non-empty, so enabling it here is enough to let the
			// user try.
			m_okayButton.Enabled = true;
		}
	}
}
