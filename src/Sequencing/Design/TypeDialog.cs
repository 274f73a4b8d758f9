/*
 * Shows a modal Windows Forms dialog that lists the public types of a SequenceHost's reference
 * assemblies as a tree of assembly, namespace and type nodes, and returns the chosen type's full
 * name. Setting Helper or SequenceHost clears the tree and rebuilds it when a host is given, and
 * the Load event rebuilds it once more. AfterSelect records the chosen node, fills the description
 * box and, while Cancel is visible, enables OK only for type nodes. Find walks the tree
 * depth-first, starting just after the current selection, and selects the first node whose text
 * contains the search text, ignoring case.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Agilent.TMFramework.Sequencing.Design {

	/// <summary>
	/// Dialog which allows the user to browse the types available in a <see cref="SequenceHost"/>.
	/// </summary>
	public class TypeDialog : Form, ISequenceGuiControl {
		#region Constructors
		//===============================================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeDialog"/> class.
		/// </summary>
		public TypeDialog() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#endregion Constructors

		#region System.Windows.Forms.Form overrides
		//===============================================================================

		/// <summary>
		/// Releases the resources used by the <see cref="TypeDialog"/>.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// disposing is true only on an explicit Dispose call, so the designer container is
			// released only on that path.
			if( disposing ) {
				if( components != null ) {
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TypeDialog));
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_imageList = new System.Windows.Forms.ImageList(this.components);
			this.m_panel = new System.Windows.Forms.Panel();
			this.m_treeView = new System.Windows.Forms.TreeView();
			this.m_splitter = new System.Windows.Forms.Splitter();
			this.m_descriptionTextBox = new System.Windows.Forms.TextBox();
			this.m_horizontalLineGroupBox = new System.Windows.Forms.GroupBox();
			this.m_findButton = new System.Windows.Forms.Button();
			this.m_findTextBox = new System.Windows.Forms.TextBox();
			this.m_panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_okButton
			// 
			this.m_okButton.AccessibleDescription = resources.GetString("m_okButton.AccessibleDescription");
			this.m_okButton.AccessibleName = resources.GetString("m_okButton.AccessibleName");
			this.m_okButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_okButton.Anchor")));
			this.m_okButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_okButton.BackgroundImage")));
			this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_okButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_okButton.Dock")));
			this.m_okButton.Enabled = ((bool)(resources.GetObject("m_okButton.Enabled")));
			this.m_okButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_okButton.FlatStyle")));
			this.m_okButton.Font = ((System.Drawing.Font)(resources.GetObject("m_okButton.Font")));
			this.m_okButton.Image = ((System.Drawing.Image)(resources.GetObject("m_okButton.Image")));
			this.m_okButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okButton.ImageAlign")));
			this.m_okButton.ImageIndex = ((int)(resources.GetObject("m_okButton.ImageIndex")));
			this.m_okButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_okButton.ImeMode")));
			this.m_okButton.Location = ((System.Drawing.Point)(resources.GetObject("m_okButton.Location")));
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_okButton.RightToLeft")));
			this.m_okButton.Size = ((System.Drawing.Size)(resources.GetObject("m_okButton.Size")));
			this.m_okButton.TabIndex = ((int)(resources.GetObject("m_okButton.TabIndex")));
			this.m_okButton.Text = resources.GetString("m_okButton.Text");
			this.m_okButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okButton.TextAlign")));
			this.m_okButton.Visible = ((bool)(resources.GetObject("m_okButton.Visible")));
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
			// 
			// m_imageList
			// 
			this.m_imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.m_imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("m_imageList.ImageSize")));
			this.m_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imageList.ImageStream")));
			this.m_imageList.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(0)))), ((int)(((byte)(254)))));
			// 
			// m_panel
			// 
			this.m_panel.AccessibleDescription = resources.GetString("m_panel.AccessibleDescription");
			this.m_panel.AccessibleName = resources.GetString("m_panel.AccessibleName");
			this.m_panel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_panel.Anchor")));
			this.m_panel.AutoScroll = ((bool)(resources.GetObject("m_panel.AutoScroll")));
			this.m_panel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_panel.AutoScrollMargin")));
			this.m_panel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_panel.AutoScrollMinSize")));
			this.m_panel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_panel.BackgroundImage")));
			this.m_panel.Controls.Add(this.m_treeView);
			this.m_panel.Controls.Add(this.m_splitter);
			this.m_panel.Controls.Add(this.m_descriptionTextBox);
			this.m_panel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_panel.Dock")));
			this.m_panel.Enabled = ((bool)(resources.GetObject("m_panel.Enabled")));
			this.m_panel.Font = ((System.Drawing.Font)(resources.GetObject("m_panel.Font")));
			this.m_panel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_panel.ImeMode")));
			this.m_panel.Location = ((System.Drawing.Point)(resources.GetObject("m_panel.Location")));
			this.m_panel.Name = "m_panel";
			this.m_panel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_panel.RightToLeft")));
			this.m_panel.Size = ((System.Drawing.Size)(resources.GetObject("m_panel.Size")));
			this.m_panel.TabIndex = ((int)(resources.GetObject("m_panel.TabIndex")));
			this.m_panel.Text = resources.GetString("m_panel.Text");
			this.m_panel.Visible = ((bool)(resources.GetObject("m_panel.Visible")));
			// 
			// m_treeView
			// 
			this.m_treeView.AccessibleDescription = resources.GetString("m_treeView.AccessibleDescription");
			this.m_treeView.AccessibleName = resources.GetString("m_treeView.AccessibleName");
			this.m_treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_treeView.Anchor")));
			this.m_treeView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_treeView.BackgroundImage")));
			this.m_treeView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_treeView.Dock")));
			this.m_treeView.Enabled = ((bool)(resources.GetObject("m_treeView.Enabled")));
			this.m_treeView.Font = ((System.Drawing.Font)(resources.GetObject("m_treeView.Font")));
			this.m_treeView.ImageIndex = ((int)(resources.GetObject("m_treeView.ImageIndex")));
			this.m_treeView.ImageList = this.m_imageList;
			this.m_treeView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_treeView.ImeMode")));
			this.m_treeView.Indent = ((int)(resources.GetObject("m_treeView.Indent")));
			this.m_treeView.ItemHeight = ((int)(resources.GetObject("m_treeView.ItemHeight")));
			this.m_treeView.Location = ((System.Drawing.Point)(resources.GetObject("m_treeView.Location")));
			this.m_treeView.Name = "m_treeView";
			this.m_treeView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_treeView.RightToLeft")));
			this.m_treeView.SelectedImageIndex = ((int)(resources.GetObject("m_treeView.SelectedImageIndex")));
			this.m_treeView.Size = ((System.Drawing.Size)(resources.GetObject("m_treeView.Size")));
			this.m_treeView.TabIndex = ((int)(resources.GetObject("m_treeView.TabIndex")));
			this.m_treeView.Text = resources.GetString("m_treeView.Text");
			this.m_treeView.Visible = ((bool)(resources.GetObject("m_treeView.Visible")));
			this.m_treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_treeView_AfterSelect);
			// 
			// m_splitter
			// 
			this.m_splitter.AccessibleDescription = resources.GetString("m_splitter.AccessibleDescription");
			this.m_splitter.AccessibleName = resources.GetString("m_splitter.AccessibleName");
			this.m_splitter.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_splitter.Anchor")));
			this.m_splitter.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_splitter.BackgroundImage")));
			this.m_splitter.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_splitter.Dock")));
			this.m_splitter.Enabled = ((bool)(resources.GetObject("m_splitter.Enabled")));
			this.m_splitter.Font = ((System.Drawing.Font)(resources.GetObject("m_splitter.Font")));
			this.m_splitter.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_splitter.ImeMode")));
			this.m_splitter.Location = ((System.Drawing.Point)(resources.GetObject("m_splitter.Location")));
			this.m_splitter.MinExtra = ((int)(resources.GetObject("m_splitter.MinExtra")));
			this.m_splitter.MinSize = ((int)(resources.GetObject("m_splitter.MinSize")));
			this.m_splitter.Name = "m_splitter";
			this.m_splitter.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_splitter.RightToLeft")));
			this.m_splitter.Size = ((System.Drawing.Size)(resources.GetObject("m_splitter.Size")));
			this.m_splitter.TabIndex = ((int)(resources.GetObject("m_splitter.TabIndex")));
			this.m_splitter.TabStop = false;
			this.m_splitter.Visible = ((bool)(resources.GetObject("m_splitter.Visible")));
			this.m_splitter.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawDarkBorder_Paint);
			// 
			// m_descriptionTextBox
			// 
			this.m_descriptionTextBox.AccessibleDescription = resources.GetString("m_descriptionTextBox.AccessibleDescription");
			this.m_descriptionTextBox.AccessibleName = resources.GetString("m_descriptionTextBox.AccessibleName");
			this.m_descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_descriptionTextBox.Anchor")));
			this.m_descriptionTextBox.AutoSize = ((bool)(resources.GetObject("m_descriptionTextBox.AutoSize")));
			this.m_descriptionTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_descriptionTextBox.BackgroundImage")));
			this.m_descriptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_descriptionTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_descriptionTextBox.Dock")));
			this.m_descriptionTextBox.Enabled = ((bool)(resources.GetObject("m_descriptionTextBox.Enabled")));
			this.m_descriptionTextBox.Font = ((System.Drawing.Font)(resources.GetObject("m_descriptionTextBox.Font")));
			this.m_descriptionTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_descriptionTextBox.ImeMode")));
			this.m_descriptionTextBox.Location = ((System.Drawing.Point)(resources.GetObject("m_descriptionTextBox.Location")));
			this.m_descriptionTextBox.MaxLength = ((int)(resources.GetObject("m_descriptionTextBox.MaxLength")));
			this.m_descriptionTextBox.Multiline = ((bool)(resources.GetObject("m_descriptionTextBox.Multiline")));
			this.m_descriptionTextBox.Name = "m_descriptionTextBox";
			this.m_descriptionTextBox.PasswordChar = ((char)(resources.GetObject("m_descriptionTextBox.PasswordChar")));
			this.m_descriptionTextBox.ReadOnly = true;
			this.m_descriptionTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_descriptionTextBox.RightToLeft")));
			this.m_descriptionTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_descriptionTextBox.ScrollBars")));
			this.m_descriptionTextBox.Size = ((System.Drawing.Size)(resources.GetObject("m_descriptionTextBox.Size")));
			this.m_descriptionTextBox.TabIndex = ((int)(resources.GetObject("m_descriptionTextBox.TabIndex")));
			this.m_descriptionTextBox.TabStop = false;
			this.m_descriptionTextBox.Text = resources.GetString("m_descriptionTextBox.Text");
			this.m_descriptionTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_descriptionTextBox.TextAlign")));
			this.m_descriptionTextBox.Visible = ((bool)(resources.GetObject("m_descriptionTextBox.Visible")));
			this.m_descriptionTextBox.WordWrap = ((bool)(resources.GetObject("m_descriptionTextBox.WordWrap")));
			// 
			// m_horizontalLineGroupBox
			// 
			this.m_horizontalLineGroupBox.AccessibleDescription = resources.GetString("m_horizontalLineGroupBox.AccessibleDescription");
			this.m_horizontalLineGroupBox.AccessibleName = resources.GetString("m_horizontalLineGroupBox.AccessibleName");
			this.m_horizontalLineGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_horizontalLineGroupBox.Anchor")));
			this.m_horizontalLineGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_horizontalLineGroupBox.BackgroundImage")));
			this.m_horizontalLineGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_horizontalLineGroupBox.Dock")));
			this.m_horizontalLineGroupBox.Enabled = ((bool)(resources.GetObject("m_horizontalLineGroupBox.Enabled")));
			this.m_horizontalLineGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_horizontalLineGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("m_horizontalLineGroupBox.Font")));
			this.m_horizontalLineGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_horizontalLineGroupBox.ImeMode")));
			this.m_horizontalLineGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("m_horizontalLineGroupBox.Location")));
			this.m_horizontalLineGroupBox.Name = "m_horizontalLineGroupBox";
			this.m_horizontalLineGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_horizontalLineGroupBox.RightToLeft")));
			this.m_horizontalLineGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("m_horizontalLineGroupBox.Size")));
			this.m_horizontalLineGroupBox.TabIndex = ((int)(resources.GetObject("m_horizontalLineGroupBox.TabIndex")));
			this.m_horizontalLineGroupBox.TabStop = false;
			this.m_horizontalLineGroupBox.Text = resources.GetString("m_horizontalLineGroupBox.Text");
			this.m_horizontalLineGroupBox.Visible = ((bool)(resources.GetObject("m_horizontalLineGroupBox.Visible")));
			// 
			// m_findButton
			// 
			this.m_findButton.AccessibleDescription = resources.GetString("m_findButton.AccessibleDescription");
			this.m_findButton.AccessibleName = resources.GetString("m_findButton.AccessibleName");
			this.m_findButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_findButton.Anchor")));
			this.m_findButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_findButton.BackgroundImage")));
			this.m_findButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_findButton.Dock")));
			this.m_findButton.Enabled = ((bool)(resources.GetObject("m_findButton.Enabled")));
			this.m_findButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_findButton.FlatStyle")));
			this.m_findButton.Font = ((System.Drawing.Font)(resources.GetObject("m_findButton.Font")));
			this.m_findButton.Image = ((System.Drawing.Image)(resources.GetObject("m_findButton.Image")));
			this.m_findButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_findButton.ImageAlign")));
			this.m_findButton.ImageIndex = ((int)(resources.GetObject("m_findButton.ImageIndex")));
			this.m_findButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_findButton.ImeMode")));
			this.m_findButton.Location = ((System.Drawing.Point)(resources.GetObject("m_findButton.Location")));
			this.m_findButton.Name = "m_findButton";
			this.m_findButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_findButton.RightToLeft")));
			this.m_findButton.Size = ((System.Drawing.Size)(resources.GetObject("m_findButton.Size")));
			this.m_findButton.TabIndex = ((int)(resources.GetObject("m_findButton.TabIndex")));
			this.m_findButton.Text = resources.GetString("m_findButton.Text");
			this.m_findButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_findButton.TextAlign")));
			this.m_findButton.Visible = ((bool)(resources.GetObject("m_findButton.Visible")));
			this.m_findButton.Click += new System.EventHandler(this.m_findButton_Click);
			// 
			// m_findTextBox
			// 
			this.m_findTextBox.AccessibleDescription = resources.GetString("m_findTextBox.AccessibleDescription");
			this.m_findTextBox.AccessibleName = resources.GetString("m_findTextBox.AccessibleName");
			this.m_findTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_findTextBox.Anchor")));
			this.m_findTextBox.AutoSize = ((bool)(resources.GetObject("m_findTextBox.AutoSize")));
			this.m_findTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_findTextBox.BackgroundImage")));
			this.m_findTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_findTextBox.Dock")));
			this.m_findTextBox.Enabled = ((bool)(resources.GetObject("m_findTextBox.Enabled")));
			this.m_findTextBox.Font = ((System.Drawing.Font)(resources.GetObject("m_findTextBox.Font")));
			this.m_findTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_findTextBox.ImeMode")));
			this.m_findTextBox.Location = ((System.Drawing.Point)(resources.GetObject("m_findTextBox.Location")));
			this.m_findTextBox.MaxLength = ((int)(resources.GetObject("m_findTextBox.MaxLength")));
			this.m_findTextBox.Multiline = ((bool)(resources.GetObject("m_findTextBox.Multiline")));
			this.m_findTextBox.Name = "m_findTextBox";
			this.m_findTextBox.PasswordChar = ((char)(resources.GetObject("m_findTextBox.PasswordChar")));
			this.m_findTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_findTextBox.RightToLeft")));
			this.m_findTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_findTextBox.ScrollBars")));
			this.m_findTextBox.Size = ((System.Drawing.Size)(resources.GetObject("m_findTextBox.Size")));
			this.m_findTextBox.TabIndex = ((int)(resources.GetObject("m_findTextBox.TabIndex")));
			this.m_findTextBox.Text = resources.GetString("m_findTextBox.Text");
			this.m_findTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_findTextBox.TextAlign")));
			this.m_findTextBox.Visible = ((bool)(resources.GetObject("m_findTextBox.Visible")));
			this.m_findTextBox.WordWrap = ((bool)(resources.GetObject("m_findTextBox.WordWrap")));
			this.m_findTextBox.TextChanged += new System.EventHandler(this.m_findTextBox_TextChanged);
			// 
			// TypeDialog
			// 
			this.AcceptButton = this.m_okButton;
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
			this.Controls.Add(this.m_findButton);
			this.Controls.Add(this.m_findTextBox);
			this.Controls.Add(this.m_horizontalLineGroupBox);
			this.Controls.Add(this.m_panel);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "TypeDialog";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.TypeDialog_Load);
			this.m_panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion //Windows Form Designer generated code
		#endregion //System.Windows.Forms.Form overrides

		#region ISequenceGuiControl implementations
		//===============================================================================

		/// <summary>
		/// Sets the <see cref="SequenceGuiHelper"/>.
		/// </summary>
		/// <value>SequenceGuiHelper.</value>
		public SequenceGuiHelper Helper {
			// Stores the helper; a non-null helper's Host is passed through the SequenceHost
			// setter, which rebuilds the tree, while a null helper leaves the host and tree
			// untouched.
			set {
				m_helper = value;
				if (value != null) {
					SequenceHost = value.Host;
				}
			}
		}


		/// <summary>
		/// Sets the <see cref="SequenceHost"/>.
		/// </summary>
		/// <value>SequenceHost.</value>
		public SequenceHost SequenceHost {
			set {
				// Clearing first means nodes and the remembered selection from a previous host
				// never survive a change, even a change to null.
				ClearTreeNodes();

				m_sequenceHost = value;
				if (value != null) {
					BuildTreeNodes();
				}
			}
		}

		#endregion //ISequenceGuiControl implementations

		#region Public properties
		//===============================================================================

		/// <summary>
		/// Sets the viewonly state of the control.
		/// </summary>
		/// <value><see langword="true"/> if this <see cref="TypeDialog"/> is view only; otherwise, <see langword="false"/>.</value>
		public bool ViewOnly {
			set {
				// Only true has an effect. OK moves into Cancel's place, stays enabled and also
				// answers Escape. Hiding Cancel stops AfterSelect from toggling OK.
				if( value ) {
					m_okButton.Enabled = true;
					m_okButton.Location = m_cancelButton.Location;
					m_cancelButton.Visible = false;
					this.CancelButton = m_okButton;
					this.Text = "View Types";
				}
			}
		}

		/// <summary>
		/// Gets the full name of the type selected in the tree view.
		/// </summary>
		/// <value>The full name of the type.</value>
		public string TypeFullName {
			get {
				if( m_treeView == null ) {
					return string.Empty;
				}

				// The node kept by AfterSelect is read, because under Mono the tree loses its handle,
				// and with it SelectedNode, when the modal dialog closes.
				if( m_selectedNode == null ) {
					return string.Empty;
				}

				TypeTreeNode typeTreeNode = m_selectedNode as TypeTreeNode;
				// Assembly and namespace nodes give an empty string, so only a type selection
				// yields a name.
				if( typeTreeNode == null ) {
					return string.Empty;
				}

				return typeTreeNode.Type.FullName;
			}
		}
		#endregion //Public properties

		#region Private event handlers
		//===============================================================================

		private void TypeDialog_Load( object sender, EventArgs e ) {
			// Runs again when the dialog loads even if a host was already set; with no host it
			// only shows the hint text.
			BuildTreeNodes();
		}

		private void DrawDarkBorder_Paint( object sender, PaintEventArgs e ) {
			Control control = sender as Control;
			if( control == null ) {
				return;
			}

			// Width and height are reduced by 2 so the right and bottom edges of the outline land
			// inside the control; a rectangle of width w - 2 covers pixels 0 through w - 2.
			e.Graphics.DrawRectangle( SystemPens.ControlDark, 0, 0, control.Width - 2, control.Height - 2 );
		}


		private void m_treeView_AfterSelect( object sender, TreeViewEventArgs e ) {
			// Kept before the type test so TypeFullName can read the selection after the dialog
			// closes.
			m_selectedNode = e.Node;
			TypeDialogTreeNode typeDialogTreeNode = e.Node as TypeDialogTreeNode;
			if( typeDialogTreeNode == null ) {
				return;
			}

			m_descriptionTextBox.Text = typeDialogTreeNode.Description;
			// Cancel is hidden only in view-only mode, where OK must stay enabled whatever is
			// selected.
			if( m_cancelButton.Visible ) {
				m_okButton.Enabled = ( typeDialogTreeNode as TypeTreeNode ) != null;
			}
		}


		private void m_findButton_Click( object sender, System.EventArgs e ) {
			this.Cursor = Cursors.WaitCursor;
			if( m_findTextBox.Text == string.Empty ) {
				return;
			}

			// The search starts at the node that follows the selection in depth-first order: its
			// first child, else its next sibling, else the next sibling of the nearest ancestor
			// that has one. For example, a type node that is the last under namespace N starts the
			// search at N's next sibling.
			TreeNode startNode = null;
			if( m_treeView.SelectedNode != null ) {
				if( m_treeView.SelectedNode.Nodes.Count > 0 ) {
					startNode = m_treeView.SelectedNode.Nodes[0];
				} else if( m_treeView.SelectedNode.NextNode != null ) {
					startNode = m_treeView.SelectedNode.NextNode;
				} else {
					startNode = getParentSibling( m_treeView.SelectedNode.Parent );
				}
			}

			// With a selection but no following node, the search is skipped and the not-found
			// message appears; it does not wrap to the top.
			if( m_treeView.SelectedNode == null || startNode != null ) {
				foreach( TreeNode node in m_treeView.Nodes ) {
					// startNode is passed by ref so its cleared state carries across root nodes;
					// every node before it is skipped.
					if( findMatch( ref startNode, m_findTextBox.Text, node ) ) {
						this.Cursor = Cursors.Default;
						return;
					}
				}
			}

			this.Cursor = Cursors.Default;
			MessageBox.Show( this, "The specified text was not found.", "Find", MessageBoxButtons.OK, MessageBoxIcon.Information );
		}

		private void m_findTextBox_TextChanged( object sender, System.EventArgs e ) {
			// Find stays disabled while the search box is empty.
			m_findButton.Enabled = m_findTextBox.Text != string.Empty;
		}
		#endregion //Private event handlers

		#region Private methods
		//===============================================================================

		private void ClearTreeNodes() {
			// The remembered node is reset along with the nodes so TypeFullName cannot report a
			// type from a previous tree.
			m_selectedNode = null;
			m_treeView.Nodes.Clear();
		}


		private void BuildTreeNodes() {
			if( m_sequenceHost == null ) {
				m_descriptionTextBox.Text = "The 'SequenceHost' property must be set to see reference assemblies.";
				return;
			}

			ClearTreeNodes();

			for( int i = 0; i < m_sequenceHost.GetReferenceAssemblyCount(); i++ ) {

				Assembly assembly = null;
				// Each assembly has its own try, so a failure is reported and the loop goes on
				// with the next index; nodes added before the failure remain.
				try {
					assembly = m_sequenceHost.GetReferenceAssembly( i );

					bool hide = false;
					// Matches are prefixes of the simple assembly name; with the list as
					// initialized nothing is hidden.
					foreach( string s in HideTheseAssemblies ) {
						if( assembly.GetName().Name.StartsWith( s ) ) {
							hide = true;
							break;
						}
					}
					if( hide ) {
						continue;
					}

					int assemblyNodeIndex = m_treeView.Nodes.Add( new AssemblyTreeNode( assembly ) );
					TreeNode assemblyNode = m_treeView.Nodes[ assemblyNodeIndex ];

					Type[] assemblyTypes = assembly.GetExportedTypes();

					ArrayList publicTypes = new ArrayList();
					foreach( Type type in assemblyTypes ) {
						// Keeps top-level public types and public nested types.
						if( type.IsPublic || type.IsNestedPublic ) {
							publicTypes.Add( type );
						}
					}

					// Distinct namespaces are collected and sorted, so namespace nodes appear in
					// alphabetical order.
					ArrayList namespaces = new ArrayList();
					foreach( Type type in publicTypes ) {
						if( !namespaces.Contains( type.Namespace ) ) {
							namespaces.Add( type.Namespace );
						}
					}
					namespaces.Sort();

					foreach( string nameSpace in namespaces ) {
						TreeNode namespaceNode = null;
						// Types with no namespace are added straight under the assembly node.
						if( nameSpace == null || nameSpace == string.Empty ) {
							namespaceNode = assemblyNode;
						} else {
							int namespaceNodeIndex = assemblyNode.Nodes.Add( new NamespaceTreeNode( nameSpace ) );
							namespaceNode = assemblyNode.Nodes[ namespaceNodeIndex ];
						}

						ArrayList types = new ArrayList();
						ArrayList typeNames = new ArrayList();
						foreach( Type type in publicTypes ) {
							// String equality also matches a null namespace against null.
							if( type.Namespace == nameSpace ) {
								types.Add( type );
								typeNames.Add( type.Name );
							}
						}
						Type[] typeArray = ( Type[] )types.ToArray( typeof( Type ) );
						// Sorts the types by the parallel array of simple names; for names Zeta,
						// Alpha the nodes come out Alpha, Zeta.
						Array.Sort( typeNames.ToArray( typeof( string ) ), typeArray );

						foreach( Type type in typeArray ) {
							namespaceNode.Nodes.Add( new TypeTreeNode( type ) );
						}
					}
				} catch( Exception ex ) {
					ReportException( ex );
					string text = "Error analyzing ";
					// A null assembly means GetReferenceAssembly itself threw, so the message
					// names the index instead.
					if( assembly != null ) {
						text += "'" + assembly.FullName + "'\r\n  Exception: " + ex.Message;
					} else {
						text += "assembly " + i.ToString() + "\r\n  Exception: " + ex.Message;
					}
					text += "\r\nSee Trace Output for details";
					MessageBox.Show( this, text, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				}
			}
		}


		/// <summary>
		/// Logs one line per exception in the inner chain and the stack trace of the innermost one,
		/// since each pass overwrites stackTrace.
		/// </summary>
		private void ReportException( Exception ex ) {
			Exception originalException = ex;
			string stackTrace = string.Empty;
			string exception = "\r\nType Reference Load Exception\r\n";
			while( ex != null ) {
				stackTrace = ex.StackTrace;
				exception += string.Format( "  {0}\r\n", ex.Message );
				ex = ex.InnerException;
			}
			Trace.WriteLine( exception );
			Trace.WriteLine( "StackTrace:" );
			Trace.WriteLine( stackTrace );

			// Each non-null loader exception is logged separately with its own inner-exception
			// messages.
			if( originalException is ReflectionTypeLoadException ) {
				ReflectionTypeLoadException reflectionTypeLoadException = originalException as ReflectionTypeLoadException;
				foreach( Exception loaderException in reflectionTypeLoadException.LoaderExceptions ) {
					if( loaderException != null ) {
						exception = "\r\nLoader Exception";
						for( Exception inner = loaderException; inner != null; inner = inner.InnerException ) {
							exception += string.Format( "  {0}\r\n", inner.Message );
						}
						Trace.WriteLine( exception );
					}
				}
			}
		}


		/// <summary>
		/// Climbs the ancestors and returns the first next sibling found; null means the node lay
		/// on the last branch of the tree.
		/// </summary>
		private TreeNode getParentSibling( TreeNode node ) {
			if( node == null ) {
				return null;
			}

			if( node.NextNode != null ) {
				return node.NextNode;
			}

			if( node.Parent == null ) {
				return null;
			}

			return getParentSibling( node.Parent );
		}


		/// <summary>
		/// Preorder walk in which startNode acts as a skip marker: nodes are only tested for a
		/// match once the walk has reached the node with the same FullPath, which is then cleared.
		/// </summary>
		private bool findMatch( ref TreeNode startNode, string searchString, TreeNode node ) {
			if( node == null ) {
				return false;
			}

			if( searchString == null ||
				searchString == string.Empty ) {
				return false;
			}


			if( startNode != null && startNode.FullPath == node.FullPath ) {
				startNode = null;
			}

			// Case-insensitive substring test; the start node itself can match because it is
			// cleared before this test.
			if( startNode == null &&
				node.Text.ToLower().IndexOf( searchString.ToLower() ) >= 0 ) {
				m_treeView.SelectedNode = node;
				m_treeView.Focus();
				return true;
			}

			// Children are searched even while still skipping, since the start node may lie below
			// this node.
			foreach( TreeNode subNode in node.Nodes ) {
				if( findMatch( ref startNode, searchString, subNode ) ) {
					return true;
				}
			}

			return false;
		}
		#endregion //Private methods

		#region Private types
		//===============================================================================

		private class TypeDialogTreeNode : TreeNode {
			public TypeDialogTreeNode( string text )
				: base( text ) {
			}

			public string Description = string.Empty;
		}


		private class AssemblyTreeNode : TypeDialogTreeNode {
			private Assembly m_assembly;

			public AssemblyTreeNode( Assembly assembly )
				: base( assembly.GetName().Name ) {
				m_assembly = assembly;

				string description = string.Empty;
				// The first AssemblyDescriptionAttribute is used; with none, the description part
				// stays empty.
				object[] descriptionAttribs = assembly.GetCustomAttributes( typeof( AssemblyDescriptionAttribute ), false );
				if( descriptionAttribs.Length > 0 ) {
					description = ( ( AssemblyDescriptionAttribute )descriptionAttribs[ 0 ] ).Description;
				}

				string company = string.Empty;
				object[] companyAttribs = assembly.GetCustomAttributes( typeof( AssemblyCompanyAttribute ), false );
				if( companyAttribs.Length > 0 ) {
					company = ( ( AssemblyCompanyAttribute )companyAttribs[ 0 ] ).Company;
				}

				string location = assembly.Location;

				Description = description + "\r\n\r\n" + assembly.FullName + "\r\nCompany: " + company + "\r\nLocation: " + location + "\r\n";

				// The Images value picks a picture from m_imageList by position.
				ImageIndex = ( int )Images.Assembly;
				SelectedImageIndex = ImageIndex;
			}

			public Assembly Assembly {
				get { return m_assembly; }
			}
		}


		private class NamespaceTreeNode : TypeDialogTreeNode {
			private string m_namespaceName = string.Empty;

			public NamespaceTreeNode( string namespaceName )
				: base( namespaceName ) {
				m_namespaceName = namespaceName;
				ImageIndex = ( int )Images.Namespace;
				SelectedImageIndex = ImageIndex;
				Description = "namespace " + namespaceName;
			}

			public string NamespaceName {
				get { return m_namespaceName; }
			}
		}


		private class TypeTreeNode : TypeDialogTreeNode {
			private Type m_type;

			public TypeTreeNode( Type type )
				: base( type.Name ) {
				m_type = type;

				Description = "public ";
				// Enum is tested first because enums are value types and would otherwise fall into
				// the struct branch; delegates are classes, so they are told apart inside the
				// class branch.
				if( type.IsEnum ) {
					ImageIndex = ( int )Images.Enum;
					Description += "enum ";
				} else if( type.IsInterface ) {
					ImageIndex = ( int )Images.Interface;
					Description += "interface ";
				} else if( type.IsClass ) {
					if( type.IsAbstract ) {
						Description += "abstract ";
					}
					if( type.IsSubclassOf( typeof( Delegate ) ) ) {
						ImageIndex = ( int )Images.Delegate;
						Description += "delegate ";
					} else {
						ImageIndex = ( int )Images.Class;
						Description += "class ";
					}
				} else if( type.IsValueType ) {
					ImageIndex = ( int )Images.Struct;
					Description += "struct ";
				}
				SelectedImageIndex = ImageIndex;

				Description += type.Name + "\r\n\r\nName: " + type.FullName + "\r\nAssembly: " + type.Assembly.GetName().Name;
			}

			public Type Type {
				get { return m_type; }
			}
		}


		/// <summary>
		/// Positions of the pictures in m_imageList; the numbers must follow the order of the
		/// images stored in the resource stream.
		/// </summary>
		private enum Images {
			Assembly = 0,
			Namespace = 1,
			Class = 2,
			Delegate = 3,
			Enum = 4,
			Interface = 5,
			Struct = 6
		}
		#endregion //Private types
		
		#region Private fields
		//===============================================================================

		private SequenceHost m_sequenceHost;
		private SequenceGuiHelper m_helper;
		/// <summary>
		/// Selection recorded by AfterSelect and read by TypeFullName.
		/// </summary>
		private TreeNode m_selectedNode;

		/// <summary>
		/// Simple-name prefixes of reference assemblies to leave out of the tree.
		/// </summary>
		private string[] HideTheseAssemblies = new string[] { };

		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.ImageList m_imageList;
		private System.Windows.Forms.Panel m_panel;
		private System.Windows.Forms.Splitter m_splitter;
		private System.Windows.Forms.TextBox m_descriptionTextBox;
		private System.Windows.Forms.TreeView m_treeView;
		private System.Windows.Forms.GroupBox m_horizontalLineGroupBox;
		private System.Windows.Forms.Button m_findButton;
		private System.Windows.Forms.TextBox m_findTextBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion //Private fields
	}
}
