using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	#region using
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	#endregion

	#region comment
	/// <summary>
	/// A specialized UserControl that is capable of editing a single <see cref="Definition"/>-derived type.
	/// </summary>
	/// <remarks>
	/// When Programming with the <see cref="Editor"/>, keep in mind that the editor
	///  is a <see cref="UserControl"/> that is designed to be reusable.  You set the
	///  editor's <see cref="SelectedObject"/> property with the object you're editing.
	///  You can create new definitions using the CreateNewSelectedObject() and
	///  InsertSelectedObject() methods.
	/// </remarks>
	#endregion
	[Designer(typeof(EditorDesigner))]
	public class Editor : UserControl
	{
		#region Constructors
		/// <overloads>Creates a new Editor control</overloads>
		/// <summary>
		/// Creates a new <see cref="Editor"/> control.
		/// </summary>
		#region comment
		///<remarks>
		///Using the constructor is no different then creating a UserControl:
		/// <code>Agilent.TMFramework.Sequencing.Design.Editor editor = new Agilent.TMFramework.Sequencing.Design.Editor();</code>
		///</remarks>
		#endregion
		public Editor()
		{
			InitializeComponent();
			// Starts with a visible placeholder. The SelectedObject setter replaces it.
			m_summary = "(None)";
            // Turns off the designer's FixedSingle borders. The Paint handlers draw the borders in
            // ControlDark instead.
            m_summaryBoxLabel.BorderStyle = BorderStyle.None;
			m_bottomPanel.BorderStyle = BorderStyle.None;
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching here stops the helper from keeping this disposed control reachable and
				// calling into it.
				if (m_helper != null)
					m_helper.DefinitionChanged -= new DefinitionChangeEventHandler(this.Sequence_DefinitionChanged);
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Designer
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(Editor));
            this.m_summaryBoxLabel = new System.Windows.Forms.Label();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_summaryLabel = new System.Windows.Forms.Label();
            this.m_helpButton = new System.Windows.Forms.Button();
            this.m_bottomPanel = new System.Windows.Forms.Panel();
            this.m_commentPanel = new System.Windows.Forms.Panel();
            this.m_commentTextBox = new System.Windows.Forms.TextBox();
            this.m_commentLabel = new System.Windows.Forms.Label();
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider();
            this.m_bottomPanel.SuspendLayout();
            this.m_commentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_summaryBoxLabel
            // 
            this.m_summaryBoxLabel.AccessibleDescription = resources.GetString("m_summaryBoxLabel.AccessibleDescription");
            this.m_summaryBoxLabel.AccessibleName = resources.GetString("m_summaryBoxLabel.AccessibleName");
            this.m_summaryBoxLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_summaryBoxLabel.Anchor")));
            this.m_summaryBoxLabel.AutoSize = ((bool)(resources.GetObject("m_summaryBoxLabel.AutoSize")));
            this.m_summaryBoxLabel.BackColor = System.Drawing.SystemColors.Info;
            this.m_summaryBoxLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_summaryBoxLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_summaryBoxLabel.Dock")));
            this.m_summaryBoxLabel.Enabled = ((bool)(resources.GetObject("m_summaryBoxLabel.Enabled")));
            this.m_errorProvider.SetError(this.m_summaryBoxLabel, resources.GetString("m_summaryBoxLabel.Error"));
            this.m_summaryBoxLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_summaryBoxLabel.Font")));
            this.m_summaryBoxLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.m_errorProvider.SetIconAlignment(this.m_summaryBoxLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_summaryBoxLabel.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_summaryBoxLabel, ((int)(resources.GetObject("m_summaryBoxLabel.IconPadding"))));
            this.m_summaryBoxLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_summaryBoxLabel.Image")));
            this.m_summaryBoxLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_summaryBoxLabel.ImageAlign")));
            this.m_summaryBoxLabel.ImageIndex = ((int)(resources.GetObject("m_summaryBoxLabel.ImageIndex")));
            this.m_summaryBoxLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_summaryBoxLabel.ImeMode")));
            this.m_summaryBoxLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_summaryBoxLabel.Location")));
            this.m_summaryBoxLabel.Name = "m_summaryBoxLabel";
            this.m_summaryBoxLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_summaryBoxLabel.RightToLeft")));
            this.m_summaryBoxLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_summaryBoxLabel.Size")));
            this.m_summaryBoxLabel.TabIndex = ((int)(resources.GetObject("m_summaryBoxLabel.TabIndex")));
            this.m_summaryBoxLabel.Text = resources.GetString("m_summaryBoxLabel.Text");
            this.m_summaryBoxLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_summaryBoxLabel.TextAlign")));
            this.m_toolTip.SetToolTip(this.m_summaryBoxLabel, resources.GetString("m_summaryBoxLabel.ToolTip"));
            this.m_summaryBoxLabel.Visible = ((bool)(resources.GetObject("m_summaryBoxLabel.Visible")));
            this.m_summaryBoxLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.m_summaryBoxLabel_Paint);
            // 
            // m_summaryLabel
            // 
            this.m_summaryLabel.AccessibleDescription = resources.GetString("m_summaryLabel.AccessibleDescription");
            this.m_summaryLabel.AccessibleName = resources.GetString("m_summaryLabel.AccessibleName");
            this.m_summaryLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_summaryLabel.Anchor")));
            this.m_summaryLabel.AutoSize = ((bool)(resources.GetObject("m_summaryLabel.AutoSize")));
            this.m_summaryLabel.BackColor = System.Drawing.SystemColors.Info;
            this.m_summaryLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_summaryLabel.Dock")));
            this.m_summaryLabel.Enabled = ((bool)(resources.GetObject("m_summaryLabel.Enabled")));
            this.m_errorProvider.SetError(this.m_summaryLabel, resources.GetString("m_summaryLabel.Error"));
            this.m_summaryLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_summaryLabel.Font")));
            this.m_summaryLabel.ForeColor = System.Drawing.SystemColors.InfoText;
            this.m_errorProvider.SetIconAlignment(this.m_summaryLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_summaryLabel.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_summaryLabel, ((int)(resources.GetObject("m_summaryLabel.IconPadding"))));
            this.m_summaryLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_summaryLabel.Image")));
            this.m_summaryLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_summaryLabel.ImageAlign")));
            this.m_summaryLabel.ImageIndex = ((int)(resources.GetObject("m_summaryLabel.ImageIndex")));
            this.m_summaryLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_summaryLabel.ImeMode")));
            this.m_summaryLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_summaryLabel.Location")));
            this.m_summaryLabel.Name = "m_summaryLabel";
            this.m_summaryLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_summaryLabel.RightToLeft")));
            this.m_summaryLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_summaryLabel.Size")));
            this.m_summaryLabel.TabIndex = ((int)(resources.GetObject("m_summaryLabel.TabIndex")));
            this.m_summaryLabel.Text = resources.GetString("m_summaryLabel.Text");
            this.m_summaryLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_summaryLabel.TextAlign")));
            this.m_toolTip.SetToolTip(this.m_summaryLabel, resources.GetString("m_summaryLabel.ToolTip"));
            this.m_summaryLabel.Visible = ((bool)(resources.GetObject("m_summaryLabel.Visible")));
            this.m_summaryLabel.Resize += new System.EventHandler(this.m_summaryLabel_Resize);
            // 
            // m_helpButton
            // 
            this.m_helpButton.AccessibleDescription = resources.GetString("m_helpButton.AccessibleDescription");
            this.m_helpButton.AccessibleName = resources.GetString("m_helpButton.AccessibleName");
            this.m_helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_helpButton.Anchor")));
            this.m_helpButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_helpButton.BackgroundImage")));
            this.m_helpButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_helpButton.Dock")));
            this.m_helpButton.Enabled = ((bool)(resources.GetObject("m_helpButton.Enabled")));
            this.m_errorProvider.SetError(this.m_helpButton, resources.GetString("m_helpButton.Error"));
            this.m_helpButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_helpButton.FlatStyle")));
            this.m_helpButton.Font = ((System.Drawing.Font)(resources.GetObject("m_helpButton.Font")));
            this.m_errorProvider.SetIconAlignment(this.m_helpButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_helpButton.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_helpButton, ((int)(resources.GetObject("m_helpButton.IconPadding"))));
            this.m_helpButton.Image = ((System.Drawing.Image)(resources.GetObject("m_helpButton.Image")));
            this.m_helpButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_helpButton.ImageAlign")));
            this.m_helpButton.ImageIndex = ((int)(resources.GetObject("m_helpButton.ImageIndex")));
            this.m_helpButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_helpButton.ImeMode")));
            this.m_helpButton.Location = ((System.Drawing.Point)(resources.GetObject("m_helpButton.Location")));
            this.m_helpButton.Name = "m_helpButton";
            this.m_helpButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_helpButton.RightToLeft")));
            this.m_helpButton.Size = ((System.Drawing.Size)(resources.GetObject("m_helpButton.Size")));
            this.m_helpButton.TabIndex = ((int)(resources.GetObject("m_helpButton.TabIndex")));
            this.m_helpButton.Text = resources.GetString("m_helpButton.Text");
            this.m_helpButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_helpButton.TextAlign")));
            this.m_toolTip.SetToolTip(this.m_helpButton, resources.GetString("m_helpButton.ToolTip"));
            this.m_helpButton.Visible = ((bool)(resources.GetObject("m_helpButton.Visible")));
            this.m_helpButton.Click += new System.EventHandler(this.m_helpButton_Click);
            // 
            // m_bottomPanel
            // 
            this.m_bottomPanel.AccessibleDescription = resources.GetString("m_bottomPanel.AccessibleDescription");
            this.m_bottomPanel.AccessibleName = resources.GetString("m_bottomPanel.AccessibleName");
            this.m_bottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_bottomPanel.Anchor")));
            this.m_bottomPanel.AutoScroll = ((bool)(resources.GetObject("m_bottomPanel.AutoScroll")));
            this.m_bottomPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_bottomPanel.AutoScrollMargin")));
            this.m_bottomPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_bottomPanel.AutoScrollMinSize")));
            this.m_bottomPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_bottomPanel.BackgroundImage")));
            this.m_bottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_bottomPanel.Controls.Add(this.m_commentPanel);
            this.m_bottomPanel.Controls.Add(this.m_commentLabel);
            this.m_bottomPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_bottomPanel.Dock")));
            this.m_bottomPanel.Enabled = ((bool)(resources.GetObject("m_bottomPanel.Enabled")));
            this.m_errorProvider.SetError(this.m_bottomPanel, resources.GetString("m_bottomPanel.Error"));
            this.m_bottomPanel.Font = ((System.Drawing.Font)(resources.GetObject("m_bottomPanel.Font")));
            this.m_errorProvider.SetIconAlignment(this.m_bottomPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_bottomPanel.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_bottomPanel, ((int)(resources.GetObject("m_bottomPanel.IconPadding"))));
            this.m_bottomPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_bottomPanel.ImeMode")));
            this.m_bottomPanel.Location = ((System.Drawing.Point)(resources.GetObject("m_bottomPanel.Location")));
            this.m_bottomPanel.Name = "m_bottomPanel";
            this.m_bottomPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_bottomPanel.RightToLeft")));
            this.m_bottomPanel.Size = ((System.Drawing.Size)(resources.GetObject("m_bottomPanel.Size")));
            this.m_bottomPanel.TabIndex = ((int)(resources.GetObject("m_bottomPanel.TabIndex")));
            this.m_bottomPanel.Text = resources.GetString("m_bottomPanel.Text");
            this.m_toolTip.SetToolTip(this.m_bottomPanel, resources.GetString("m_bottomPanel.ToolTip"));
            this.m_bottomPanel.Visible = ((bool)(resources.GetObject("m_bottomPanel.Visible")));
            // 
            // m_commentPanel
            // 
            this.m_commentPanel.AccessibleDescription = resources.GetString("m_commentPanel.AccessibleDescription");
            this.m_commentPanel.AccessibleName = resources.GetString("m_commentPanel.AccessibleName");
            this.m_commentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_commentPanel.Anchor")));
            this.m_commentPanel.AutoScroll = ((bool)(resources.GetObject("m_commentPanel.AutoScroll")));
            this.m_commentPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_commentPanel.AutoScrollMargin")));
            this.m_commentPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_commentPanel.AutoScrollMinSize")));
            this.m_commentPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_commentPanel.BackgroundImage")));
            this.m_commentPanel.Controls.Add(this.m_commentTextBox);
            this.m_commentPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_commentPanel.Dock")));
            this.m_commentPanel.Enabled = ((bool)(resources.GetObject("m_commentPanel.Enabled")));
            this.m_errorProvider.SetError(this.m_commentPanel, resources.GetString("m_commentPanel.Error"));
            this.m_commentPanel.Font = ((System.Drawing.Font)(resources.GetObject("m_commentPanel.Font")));
            this.m_errorProvider.SetIconAlignment(this.m_commentPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_commentPanel.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_commentPanel, ((int)(resources.GetObject("m_commentPanel.IconPadding"))));
            this.m_commentPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_commentPanel.ImeMode")));
            this.m_commentPanel.Location = ((System.Drawing.Point)(resources.GetObject("m_commentPanel.Location")));
            this.m_commentPanel.Name = "m_commentPanel";
            this.m_commentPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_commentPanel.RightToLeft")));
            this.m_commentPanel.Size = ((System.Drawing.Size)(resources.GetObject("m_commentPanel.Size")));
            this.m_commentPanel.TabIndex = ((int)(resources.GetObject("m_commentPanel.TabIndex")));
            this.m_commentPanel.Text = resources.GetString("m_commentPanel.Text");
            this.m_toolTip.SetToolTip(this.m_commentPanel, resources.GetString("m_commentPanel.ToolTip"));
            this.m_commentPanel.Visible = ((bool)(resources.GetObject("m_commentPanel.Visible")));
            this.m_commentPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawDarkBorder_Paint);
            // 
            // m_commentTextBox
            // 
            this.m_commentTextBox.AcceptsReturn = true;
            this.m_commentTextBox.AccessibleDescription = resources.GetString("m_commentTextBox.AccessibleDescription");
            this.m_commentTextBox.AccessibleName = resources.GetString("m_commentTextBox.AccessibleName");
            this.m_commentTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_commentTextBox.Anchor")));
            this.m_commentTextBox.AutoSize = ((bool)(resources.GetObject("m_commentTextBox.AutoSize")));
            this.m_commentTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_commentTextBox.BackgroundImage")));
            this.m_commentTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_commentTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_commentTextBox.Dock")));
            this.m_commentTextBox.Enabled = ((bool)(resources.GetObject("m_commentTextBox.Enabled")));
            this.m_errorProvider.SetError(this.m_commentTextBox, resources.GetString("m_commentTextBox.Error"));
            this.m_commentTextBox.Font = ((System.Drawing.Font)(resources.GetObject("m_commentTextBox.Font")));
            this.m_errorProvider.SetIconAlignment(this.m_commentTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_commentTextBox.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_commentTextBox, ((int)(resources.GetObject("m_commentTextBox.IconPadding"))));
            this.m_commentTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_commentTextBox.ImeMode")));
            this.m_commentTextBox.Location = ((System.Drawing.Point)(resources.GetObject("m_commentTextBox.Location")));
            this.m_commentTextBox.MaxLength = ((int)(resources.GetObject("m_commentTextBox.MaxLength")));
            this.m_commentTextBox.Multiline = ((bool)(resources.GetObject("m_commentTextBox.Multiline")));
            this.m_commentTextBox.Name = "m_commentTextBox";
            this.m_commentTextBox.PasswordChar = ((char)(resources.GetObject("m_commentTextBox.PasswordChar")));
            this.m_commentTextBox.ReadOnly = true;
            this.m_commentTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_commentTextBox.RightToLeft")));
            this.m_commentTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("m_commentTextBox.ScrollBars")));
            this.m_commentTextBox.Size = ((System.Drawing.Size)(resources.GetObject("m_commentTextBox.Size")));
            this.m_commentTextBox.TabIndex = ((int)(resources.GetObject("m_commentTextBox.TabIndex")));
            this.m_commentTextBox.Text = resources.GetString("m_commentTextBox.Text");
            this.m_commentTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_commentTextBox.TextAlign")));
            this.m_toolTip.SetToolTip(this.m_commentTextBox, resources.GetString("m_commentTextBox.ToolTip"));
            this.m_commentTextBox.Visible = ((bool)(resources.GetObject("m_commentTextBox.Visible")));
            this.m_commentTextBox.WordWrap = ((bool)(resources.GetObject("m_commentTextBox.WordWrap")));
            this.m_commentTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.m_commentTextBox_Validating);
            this.m_commentTextBox.TextChanged += new System.EventHandler(this.m_commentTextBox_TextChanged);
            this.m_commentTextBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_commentTextBox_MouseUp);
            this.m_commentTextBox.Enter += new System.EventHandler(this.m_commentTextBox_Enter);
            // 
            // m_commentLabel
            // 
            this.m_commentLabel.AccessibleDescription = resources.GetString("m_commentLabel.AccessibleDescription");
            this.m_commentLabel.AccessibleName = resources.GetString("m_commentLabel.AccessibleName");
            this.m_commentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_commentLabel.Anchor")));
            this.m_commentLabel.AutoSize = ((bool)(resources.GetObject("m_commentLabel.AutoSize")));
            this.m_commentLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_commentLabel.Dock")));
            this.m_commentLabel.Enabled = ((bool)(resources.GetObject("m_commentLabel.Enabled")));
            this.m_errorProvider.SetError(this.m_commentLabel, resources.GetString("m_commentLabel.Error"));
            this.m_commentLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_commentLabel.Font")));
            this.m_errorProvider.SetIconAlignment(this.m_commentLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_commentLabel.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this.m_commentLabel, ((int)(resources.GetObject("m_commentLabel.IconPadding"))));
            this.m_commentLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_commentLabel.Image")));
            this.m_commentLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_commentLabel.ImageAlign")));
            this.m_commentLabel.ImageIndex = ((int)(resources.GetObject("m_commentLabel.ImageIndex")));
            this.m_commentLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_commentLabel.ImeMode")));
            this.m_commentLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_commentLabel.Location")));
            this.m_commentLabel.Name = "m_commentLabel";
            this.m_commentLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_commentLabel.RightToLeft")));
            this.m_commentLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_commentLabel.Size")));
            this.m_commentLabel.TabIndex = ((int)(resources.GetObject("m_commentLabel.TabIndex")));
            this.m_commentLabel.Text = resources.GetString("m_commentLabel.Text");
            this.m_commentLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_commentLabel.TextAlign")));
            this.m_toolTip.SetToolTip(this.m_commentLabel, resources.GetString("m_commentLabel.ToolTip"));
            this.m_commentLabel.Visible = ((bool)(resources.GetObject("m_commentLabel.Visible")));
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_errorProvider.ContainerControl = this;
            this.m_errorProvider.Icon = ((System.Drawing.Icon)(resources.GetObject("m_errorProvider.Icon")));
            // 
            // Editor
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.m_helpButton);
            this.Controls.Add(this.m_bottomPanel);
            this.Controls.Add(this.m_summaryLabel);
            this.Controls.Add(this.m_summaryBoxLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.m_errorProvider.SetError(this, resources.GetString("$this.Error"));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.m_errorProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.m_errorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "Editor";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.m_toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.VisibleChanged += new System.EventHandler(this.Editor_VisibleChanged);
            this.Load += new System.EventHandler(this.Editor_Load);
            this.Enter += new System.EventHandler(this.Editor_Enter);
            this.Leave += new System.EventHandler(this.Editor_Leave);
            this.m_bottomPanel.ResumeLayout(false);
            this.m_commentPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#region Properties
		/// <summary>
		/// The summary string for the <see cref="SelectedObject"/>.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("Summary")]
        [Description("The summary string for the SelectedObject.")]
        [Category("Summary")]
		public virtual string Summary
		{
			get
			{
				return m_summary;
			}
			set
			{
				// Same-value assignments return early and raise no SummaryChanged.
				if (m_summary == value)
					return;
				m_summary = value;
				RefreshSummaryControls(SelectedObject);
				OnSummaryChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// The <see cref="SequenceHost"/> <see cref="SequenceGuiHelper"/> that the editor
		/// is using to help it edit.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SequenceGuiHelper Helper
		{
			get
			{
				return m_helper;
			}
			set
			{
				if (value == m_helper)
					return;
				// The handler is detached from the old helper before switching, so only the
				// current helper's changes reach this editor.
				if (m_helper != null)
					m_helper.DefinitionChanged -= new DefinitionChangeEventHandler(this.Sequence_DefinitionChanged);
				m_helper = value;
				if (m_helper != null)
					m_helper.DefinitionChanged += new DefinitionChangeEventHandler(this.Sequence_DefinitionChanged);
			}
		}
		/// <summary>
		/// When true the object being edited cannot be modified.  
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Prohibit the SelectedObject from being modified.")]
		[Category("Behavior")]
		public bool ReadOnly
		{
			get { return m_readOnly; }
			set
			{
				if (value != m_readOnly)
				{
					m_readOnly = value;
					OnReadOnlyChanged();
				}
			}
		}
		/// <summary>
		/// When true the <see cref="Editor"/> displays itself as if it is inside a dialog box.
		/// </summary>
		[Browsable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Informs the editor to display and run in dialog mode.")]
		public bool DialogMode
		{
			get
			{
				return m_dialogMode;
			}
			set
			{
				if (value != m_dialogMode)
				{
					m_dialogMode = value;
					OnDialogModeChanged();
				}
			}
		}
		/// <summary>
		/// Controls the visibilty of the Summary Label
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[Description("Controls the visibilty of the Summary Label"), Category("Appearance")]
		public virtual bool SummaryVisible
		{
			get
			{
				return m_summaryLabel.Visible;
			}
			set
			{
				m_summaryLabel.Visible = value;
			}
		}
		/// <summary>
		/// Controls the visibilty of the Comments TextBox.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Controls the visibilty of the Comments TextBox.")]
		public virtual bool CommentsVisible
		{
			get
			{
				return m_bottomPanel.Visible;
			}
			set
			{
				m_bottomPanel.Visible = value;
			}
		}
		/// <summary>
		/// A fully defined path to the editor's compiled HTML Help (CHM) file.
		/// </summary>
		/// <remarks>
		/// The editor will use this path and the <see cref="HelpHtm"/> to help
		/// display help pages using the default help viewer. 
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string HelpChm
		{
			get
			{
				// The help file is expected next to the executable, with the same base name and a
				// .chm extension.
				return Path.ChangeExtension(Application.ExecutablePath, ".chm");
			}
		}
		/// <summary>
		/// A relative path from the dll to the the help topic provided
		/// by the editor. 
		/// </summary>
		/// <remarks>
		/// The path is something like Editor/Editor.htm.  The editor uses
		/// this path to find topics specific to the editor in the help viewer.
		/// A blank string will hide the help button for the editor.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string HelpHtm
		{
			get
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// This property will tell the <see cref="EditorDesigner"/> the size of the Editor the first time it is
		/// placed onto the <see cref="EditorFactory"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual Size DefaultEditorSize
		{
			get
			{
				// Reads the size from the resources of the runtime type, so a derived editor
				// reports its own designed size and falls back to the current Size.
				ResourceManager res = new ResourceManager(this.GetType());
				object size = res.GetObject("$this.Size");
				if (size == null)
					return this.Size;
				else
					return (Size)size;
			}
		}
		#endregion

		#region Virutal Get Methods
		/// <summary>
		/// Provides a default comment for a given sequence content kind
		/// </summary>
		/// <param name="kind">The kind of item to be created</param>
		/// <param name="forThisObject">The object
		/// Get the default comment to be used for a given freshly inserted object
		/// </param>		
		/// <returns>default comment</returns>
		/// <remarks>Overriding allows a less smart editor to provide alternative defaults</remarks>
		public virtual string GetDefaultComment(SequenceContentKind kind, object forThisObject){
			// The default comment comes from the "defaultComment" entry under the kind's section
			// name. It is empty when that entry is missing.
			return Agilent.TMFramework.ComponentModel.ConfigurationData.GetData( null, kind.SectionName + "/defaultComment" , string.Empty ) as string;
		}


		/// <summary>
		/// Gets whether new objects must
		/// show a dialog to the user before they can be inserted.
		/// </summary>
		[Browsable(false)]
		[Description("Gets whether new objects must show a dialog to the user before they can be inserted.")]
		public virtual bool IsDialogRequired{
			get{
				return true;
			}
		}

		/// <summary>
		/// Gets whether there are unsaved changes in the GUI that must be applied
		/// before the editor accepts a new object to edit or exits.
		/// </summary>
		[Browsable(false)]
		public virtual bool ValidationNeeded
		{
			get{
				return m_validationNeeded;
			}
		}

		/// <summary>
		/// The object to be edited
		/// </summary>
		/// <remarks>
		/// Setting the <see cref="SelectedObject"/> should cause the editor
		///  to update its GUI so that it is displaying the <see cref="SelectedObject"/>.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual object SelectedObject
		{
			// The base editor holds no object. Subclasses override this getter, and handlers here
			// read SelectedObject through it.
			get { return null; }
			set
			{
				// Setting Summary first clears the old text and raises SummaryChanged before the
				// new object is examined.
				Summary = string.Empty;
				SetCommentTextBox(value);
				UpdateHelpButton();
				if (value == null){
					m_errorProvider.SetError(m_summaryLabel, string.Empty);
					return;
				}
				// Do this first in case subclasses depend on this info from the base classes
				SetSummary(value);
				// Do this second in case subclasses generate validation problems
				SetProposedPreviousItem(value, m_proposedIndex);
				// Do this third to pick up any validation problems generated above.
				RefreshErrorProvider(value);
			}
		}
		#endregion
		#region Protected Properties
		/// <summary>
		/// The <see cref="SequenceHost"/> of the helper
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected SequenceHost Host
		{
			get
			{
				if (m_helper == null)
					return null;
				return m_helper.Host;
			}
		}
		/// <summary>
		/// The <see cref="SequenceDefinition"/> of <see cref="Host"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected SequenceDefinition Definition
		{
			get
			{
				if (Host == null)
					return null;
				return m_helper.Host.Definition;
			}
		}
		/// <summary>
		/// The <see cref="SequenceDefinitionBuilder"/> of <see cref="Definition"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected SequenceDefinitionBuilder Builder
		{
			get
			{
				if (this.Definition == null)
					return null;
				return m_helper.Host.Definition.Builder;
			}
		}
		#endregion

		#region Error Provider
		/// <summary>
		/// Keeps the editor alive for as long as remote clients reference it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			// A null lease means that, under .NET remoting, the editor never expires while remote
			// clients hold it.
			return null;
		}

		/// <summary>
		/// Sets the error text shown next to a control.
		/// </summary>
		public void SetError(Control control, string value)
		{
			m_errorProvider.SetError(control, value);
		}

		/// <summary>
		/// Sets the error text shown next to a control from an exception and its inner exceptions.
		/// </summary>
		public void SetError(Control control, Exception exception)
		{
			string message = string.Empty;
			if (exception != null)
			{
				message = exception.Message;
				// Each inner message goes on its own indented line after the outer message.
				for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
					message = message + "\r\n  " + inner.Message;
			}
			SetError(control, message);
		}

		/// <summary>
		/// Sets where the error icon is placed next to a control.
		/// </summary>
		protected void SetErrorIconAlignment(Control control, ErrorIconAlignment value)
		{
			m_errorProvider.SetIconAlignment(control, value);
		}

		/// <summary>
		/// Sets the space between a control and its error icon.
		/// </summary>
		protected void SetErrorIconPadding(Control control, int padding)
		{
			m_errorProvider.SetIconPadding(control, padding);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Checks the parameters used to create an item.
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="index"></param>
		protected void CheckCreateParameters(SequenceContentKind kind, int index)
		{
			if (kind == null)
				throw new ArgumentNullException("kind");
			if (index < 0 || index >= Helper.GetSequenceNodes().Count)
				throw new ArgumentOutOfRangeException("index", index, "Index must be greater than 0, and less than the number of nodes.");

			// Remembers the index so that the SelectedObject setter, run from
			// CreateNewSelectedObject, can link the new item to the node before it.
			m_proposedIndex = index;
			
			if (Helper == null)
				throw new InvalidOperationException("Cannot create/insert items when the SequenceGuiHelper is null.");
			if (Host == null)
				throw new InvalidOperationException("Cannot create/insert items when the SequenceHost is null.");
			if (Definition == null)
				throw new InvalidOperationException("Cannot create/insert items when the Definition is null.");
			if (Builder == null)
				throw new NullReferenceException("Cannot create/insert items when the SequenceDefinitionBuilder is null.");
		}

		/// <summary>
		/// Checks the parameters used to insert an item.
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="index"></param>
		protected void CheckInsertParameters(SequenceContentKind kind, int index)
		{
			CheckCreateParameters(kind, index);
			// Resetting the index to -1 clears ProposedPreviousItem before the item is really
			// inserted, so a proposed link does not outlive the insertion.
			m_proposedIndex = -1;
			SetProposedPreviousItem(SelectedObject, m_proposedIndex);
			if (SelectedObject == null)
				throw new NullReferenceException("Can not insert when SelectedObject == null.");
		}

		/// <summary>
		/// Creates a new instance of <see cref="SequenceItemDefinition"/>.
		/// </summary>
		/// <param name="kind">The <see cref="SequenceContentKind"/> from <see cref="SequenceContentKindDatabase"/>. 
		/// The SequenceContentKind determines what item is created and 
		/// how it is displayed in the TreeView,  and what icon photo is displayed.</param>
		/// <param name="proposedIndex">The index into <see cref="Helper"/>.<see cref="SequenceGuiHelper.GetSequenceNodes"/> where the Item is going to be created.</param>
		/// <remarks>
		/// When you create a new item you must call InsertSelectedObject() to insert
		/// the item before creating another new item.
		/// </remarks>
		public virtual object CreateNewSelectedObject(SequenceContentKind kind, int proposedIndex)
		{
			CheckCreateParameters(kind, proposedIndex);

			NamedDefinition parent = this.Helper.FindParent(proposedIndex);

			//set the new name
			string newName = kind.DefaultItemName;
			// Unique naming applies only when the parent is a NamedItemList. Otherwise the kind's
			// default name is used as is.
			if (parent is NamedItemList)
				newName = this.Helper.Host.Definition.Builder.FindUniqueName(((NamedItemList)parent).Items, newName);

			SequenceItemDefinition definition = null;

			//create our sequence item
			if (kind.DefinitionTypeId == typeof(SequenceItemDefinition).FullName) 
			{
				definition = this.Host.Definition.Builder.SequenceItem.CreateDerivedSequenceItem(
					System.Type.GetType(kind.DefinitionTypeId), 
					newName, 
					kind.HostObjectTypeId, 
					null,
					null);

				definition.TypeId = kind.RuntimeTypeId; 
			}
			else if (kind.DefinitionTypeId == typeof(FlowControlItemDefinition).FullName) 
			{
				definition = (FlowControlItemDefinition)this.Host.Definition.Builder.SequenceItem.CreateDerivedSequenceItem(
					typeof(FlowControlItemDefinition), 
					newName, 
					string.Empty,
					this.Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition(typeof(ISequenceControl).FullName, typeof(Agilent.TMFramework.ComponentModel.ITmExecutable).GetMethod("Run"), null),
					null);
	
				definition.TypeId = kind.RuntimeTypeId; 
				// Default property overrides come from the kind's host object type, although the
				// item itself was created with an empty host type.
				definition.Properties = Host.Definition.Builder.SequenceItem.BuildDefaultOverrides(kind.HostObjectTypeId);
			}

			//We need to set the parent and default comment for all items that are newly created
			//so that we can properly show the item in the GUI.
			if (definition != null)
			{
				definition.Parent = this.Helper.FindParent(proposedIndex);
				// A default comment is only filled in when the definition has none, so a comment
				// set during creation is kept.
				if (definition.Comment == null || definition.Comment == string.Empty)
					definition.Comment = GetDefaultComment(kind, definition);
				// Assigning SelectedObject runs the summary, previous-item and error refresh, with
				// m_proposedIndex already set by CheckCreateParameters.
				SelectedObject = definition;
			}

			return definition;
		}


		/// <summary>
		/// Inserts the <see cref="SelectedObject"/> into its parent <see cref="NamedItemList"/>.
		/// </summary>
		/// <param name="kind">The <see cref="SequenceContentKind"/> defines necessary settings for
		/// the item to be inserted.</param>
		/// <param name="index">The index into <see cref="Helper"/>.<see cref="SequenceGuiHelper.GetSequenceNodes"/> where the Item is going to be inserted.</param>
		public virtual void InsertSelectedObject(SequenceContentKind kind, int index)
		{
			CheckInsertParameters(kind, index);
			
			//we're really only pertinent in the case that we're adding a child item to a sequence item
			if (!(this.SelectedObject is NamedDefinition))
				return;
			NamedDefinition parent = ((NamedDefinition)SelectedObject).Parent;
			if (parent != null)
			{
				NamedDefinition newParent = Helper.FindParent(index);
				// Parents are compared by FullName, not by reference. Inserting at an index under
				// a different parent than at creation time throws.
				if (newParent.FullName != parent.FullName)
					throw new ArgumentException("Can not insert the Selected Object.  The parent has changed since CreateNewSelectedObject() was called.", "index");
			}
            
			if (!(SelectedObject is SequenceItemDefinition))
				return;
			SequenceItemDefinition seqItemDef = (SequenceItemDefinition)SelectedObject;

			//Add the Item
			this.Helper.AddSequenceItemAfter(seqItemDef, index);

			//	if a new FlowControl is needed (known by the FlowControlItemDefinition and
			//		the runtime type not being the flow control call runtime) 
			//	Add a FlowControl to the FlowControlPool
			//	Add an InlineFlowControl to the FlowControlItemDefinition
			if (seqItemDef is FlowControlItemDefinition)
			{
				// Items using FlowControlCallRuntime call an existing flow. Every other
				// flow-control kind gets its own inline FlowControlDefinition named after the
				// item.
				bool needsFlowControlDefinition = 
					SelectedObject is FlowControlItemDefinition 
					&&
					kind.RuntimeTypeId != typeof(Agilent.TMFramework.Sequencing.FlowControlCallRuntime).FullName;
          
					if (needsFlowControlDefinition)
					{
						FlowControlDefinition callFlow = this.Builder.FlowControl.Create(seqItemDef.FullName, kind.HostObjectTypeId, FlowControlUse.Inline);
						this.Builder.FlowControl.AddInline(seqItemDef, callFlow);
					}
			}

		}

		/// <summary>
		/// Called when the <see cref="ReadOnly"/> property changes.
		/// </summary>
		public virtual void OnReadOnlyChanged()
		{
		}

		/// <summary>
		/// Called when the <see cref="DialogMode"/> property changes.
		/// </summary>
		public virtual void OnDialogModeChanged()
		{
		}
		#endregion
		#region Events

		#region ValidationRequested
		/// <summary>
		/// Invokes subscriber's methods to this event
		/// </summary>
		public virtual void OnValidationRequested(EventArgs e)
		{ 
			if (ValidationRequested != null) 
				ValidationRequested(SelectedObject, e); 
		}

		/// <summary>
		/// Informs the Editor's client that it should Validate the <see cref="SelectedObject"/>
		/// and the GUI changes that may have occured since the last validation.
		/// </summary>
		public event EventHandler ValidationRequested;
		#endregion

		#region SummaryChanged
		/// <summary>
		/// Invokes subscriber's methods to this event
		/// </summary>
		public virtual void OnSummaryChanged(EventArgs e)
		{
			if (SummaryChanged != null) 
				SummaryChanged(SelectedObject, e); 
		}
		/// <summary>
		/// Raised when the <see cref="Editor"/>'s <see cref="Summary"/> property changes.
		/// </summary>
		/// <remarks>
		/// Subscribers generally only need to check the <see cref="SelectedObject"/>
		/// if it's one of the types they are interested in then get the summary from the
		/// <see cref="Editor"/>.
		/// </remarks>
		public event EventHandler SummaryChanged;
		#endregion

		#endregion

		#region Event Handlers
		#region Editor_Load
		private void Editor_Load(object sender, System.EventArgs e)
		{
			UpdateHelpButton();		
		}
		#endregion
		#region Editor_Enter
		private void Editor_Enter(object sender, System.EventArgs e)
		{
			// Entering the editor starts a new edit session with no pending changes.
			m_validationNeeded = false;
		}
		#endregion
		#region Editor_Leave
		private void Editor_Leave(object sender, System.EventArgs e)
		{
			//update our definition's Summary
			if (ValidationNeeded && SelectedObject != null)
			{
				// The summary is refreshed from the object only when changes came in while the
				// editor had focus.
				this.Summary = SelectedObject.ToString();
			}
			// In dialog mode the dialog owns validation, so leaving the editor raises no
			// ValidationRequested.
			if (!DialogMode && ValidationNeeded)
				OnValidationRequested(EventArgs.Empty);	
		}
		#endregion
		#region Editor_VisibleChanged
		private void Editor_VisibleChanged(object sender, System.EventArgs e)
		{
			if (Visible)
			{
				RefreshSummaryControls(SelectedObject);
				RefreshErrorProvider(SelectedObject);
			}
		}
		#endregion
		#region m_summaryLabel_Resize
		private void m_summaryLabel_Resize(object sender, System.EventArgs e)
		{
			RefreshSummaryControls(SelectedObject);			
		}
		#endregion
		#region m_summaryBoxLabel_Paint
		private void m_summaryBoxLabel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (!(sender is Label))
				return;
			if (!((Label)sender).Visible)
				return;

			// Width and Height minus 1 give the last drawable pixel. Each edge stops one pixel
			// short of the corners, so corners stay undrawn.
			Rectangle rect = new Rectangle(0, 0, ((Label)sender).Width - 1, ((Label)sender).Height - 1);
			Point from = new Point(rect.Left + 1, rect.Top);
			Point to = new Point(rect.Right - 1, rect.Top);
			e.Graphics.DrawLine(SystemPens.ControlDark, from, to);
			from = new Point(rect.Left + 1, rect.Bottom);
			to = new Point(rect.Right - 1, rect.Bottom);
			e.Graphics.DrawLine(SystemPens.ControlDark, from, to);
			from = new Point(rect.Left, rect.Top + 1);
			to = new Point(rect.Left, rect.Bottom - 1);
			e.Graphics.DrawLine(SystemPens.ControlDark, from, to);
			from = new Point(rect.Right, rect.Top + 1);
			to = new Point(rect.Right, rect.Bottom - 1);
			e.Graphics.DrawLine(SystemPens.ControlDark, from, to);
		}
		#endregion
    #region DrawDarkBorder_Paint
    private void DrawDarkBorder_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      if (!(sender is Control))
        return;

      //this will grow our rectangle up to 1 pixels to the right and down
      //this fits with the borders that are around all the other controls
      e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, ((Control)sender).Width - 2, ((Control)sender).Height - 2);
    }
    #endregion
    #region Sequence_DefinitionChanged
    public void Sequence_DefinitionChanged(object sender, DefinitionChangeEventArgs e)
		{
      // The flag is sticky. Once any change other than ChangeCode.None arrives, it stays true
      // until Editor_Enter clears it.
      if (!m_validationNeeded)
		    m_validationNeeded = !(e.ChangeCode == ChangeCode.None);
			// Only child changes on a visible editor refresh the summary and errors.
			// Editor_VisibleChanged catches up when the editor is shown again.
			if (Visible && e.ChangeCode == ChangeCode.ChildChange)
			{
					if (this.InvokeRequired)
					{
						//DefinitionBuilder events coming from within another appdomain can not be reflected around
						// to the original Form.  To combat this, we'll check for InvokeRequired
						// and call the listener manually.
						this.Invoke(new DefinitionChangeEventHandler(Sequence_DefinitionChanged), new object[]{sender, e});
					}
					else
					{
						//update the summary string
						SetSummary(SelectedObject);
						//update any ErrorProviders
						RefreshErrorProvider(SelectedObject);
					}
			}
		}
		#endregion
		#region m_helpButton_Click
		private void m_helpButton_Click(object sender, EventArgs e)
		{
			// The wait cursor covers opening the help viewer and is reset afterwards.
			Cursor = Cursors.WaitCursor;
			SequenceGuiHelper.ShowHelp(HelpChm, HelpHtm);
			Cursor = Cursors.Default;
		}
		#endregion
		#region m_commentTextBox_Enter
		private void m_commentTextBox_Enter(object sender, EventArgs e)
		{
			this.m_commentChanged = false;
			if (this.SelectedObject != null && this.SelectedObject is Definition)
			{
				//if we're readonly then we shouldn't be able to change the comment
				m_commentTextBox.ReadOnly = this.ReadOnly;
				//if the comment for the item is currently empty we'll select all
				// so that the comment may be easily overwritten			
				if (!ReadOnly && ((Definition)this.SelectedObject).Comment == string.Empty)
					m_commentTextBox.SelectAll();
			}
		}
		#endregion
		#region m_commentTextBox_MouseUp
		private void m_commentTextBox_MouseUp(object sender, MouseEventArgs e)
		{
			//if the comment for the item is currently empty we'll select all
			// so that the comment may be easily overwritten			
			if (!this.ReadOnly && this.SelectedObject != null && this.SelectedObject is Definition && ((Definition)this.SelectedObject).Comment == string.Empty)
				m_commentTextBox.SelectAll();
		}
		#endregion
		#region m_commentTextBox_TextChanged
		private void m_commentTextBox_TextChanged(object sender, EventArgs e)
		{
			this.m_commentChanged = true;
		}
		#endregion
		#region Validate
		private void m_commentTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!m_commentChanged)
			{
				//make the textbox readonly if our Definition is null or the comment.Length is 0
				// so that doing a mouse-up to select all doesn't occur on a null or empty string
				if (this.SelectedObject == null || !(this.SelectedObject is Definition) || this.SelectedObject != null && (((Definition)this.SelectedObject).Comment == null || ((Definition)this.SelectedObject).Comment.Length == 0))
					m_commentTextBox.ReadOnly = true;
				return;
			}

			//don't do validation for anything other than Definition objects--it's handled externally
			if (!(this.SelectedObject is Definition))
				return;


			try
			{
			    ((Definition)this.SelectedObject).Comment = this.m_commentTextBox.Text;
			}
			catch (Exception ex)
			{
				// Cancelling validation keeps focus in the comment box after the Comment setter
				// rejects the text.
				MessageBox.Show(this, ex.Message, SR.GetString("Comment"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
			}
			finally
			{
				// Runs on success and on failure, so the box always shows what the definition
				// actually stored.
				this.SetCommentTextBox(this.SelectedObject);			
			}
		}
		#endregion
		#endregion

		#region Private Methods
		/// <summary>
		/// Set the value in the SequenceNode that preceeds the ProposedIndex or null
		/// if one does not exist
		/// </summary>
		/// <param name="selectedObject">The object that we want to be the last item in it's itemList</param>
		/// <param name="proposedIndex">The index to search from it's itemList for the previous item</param>
		private void SetProposedPreviousItem(object selectedObject, int proposedIndex)
		{
			//this case is pertinant to those NamedDefinitions that reflect an item in an itemList
			if (!(selectedObject is SequenceItemDefinition))
				return;			
			SequenceItemDefinition selectedSeqItemDef = (SequenceItemDefinition)selectedObject;

			//if we're not on a valid index, set to null
			if (proposedIndex < 0 || proposedIndex >= (Helper.GetSequenceNodes().Count))
			{
				selectedSeqItemDef.ProposedPreviousItem = null;
				return;
			}

			//search the sequence for the item that precedes us
			NamedDefinition compareSeqItemDef = (Helper.GetSequenceNodes()[proposedIndex]).SeqItem as NamedDefinition;
            
			//we're on the right track already (comparing a sequence item to a sequence flow)
			if (compareSeqItemDef is SequenceItemDefinition)
			{
				selectedSeqItemDef.ProposedPreviousItem = compareSeqItemDef as SequenceItemDefinition;
				return;
			}


			//the end result of the search should have resulted in the search above being a compareSeqItemDef			
			// other wise we're currently comparing two business objects (i.e. ItemList compared to FlowCallItemDefinition)'
			// so go back to the ItemList 
			if (compareSeqItemDef is NamedItemList)
				compareSeqItemDef = compareSeqItemDef.Parent;

			//we're comparing a SequenceItemDefinition with a FlowControlDefinition, 
			// the Search would have resulted in a FlowControlDefinition
			// we'll look for the containing item list and the item of the same name
			if (compareSeqItemDef is FlowControlDefinition && compareSeqItemDef.Builder != null)
			{
				// A FlowControlDefinition is not in the node list as an item, so the matching item
				// is looked up by name in the item list that contains it. If no list is found,
				// ProposedPreviousItem is left unchanged.
				NamedItemList itemList = compareSeqItemDef.Builder.FlowControl.FindContainingItemList(compareSeqItemDef.FullName);
				if (itemList == null)
					return;
				string compareName = compareSeqItemDef.FullName;
				// Keeps only the last dotted segment of the full name, so "A.B.C" becomes "C" and
				// matches the item's short Name. A name whose only dot is at index 0 is left
				// whole.
				if(compareName.LastIndexOf('.')>0)
					compareName = compareName.Substring(compareName.LastIndexOf('.') + 1);
				
				foreach (NamedDefinition checkONE in itemList.Items)
				{
					if (checkONE.Name == compareName)
					{
						selectedSeqItemDef.ProposedPreviousItem = checkONE as SequenceItemDefinition;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Retrieves the comment from a definition and places its text into <see cref="m_commentTextBox"/>
		/// </summary>
		/// <param name="selectedObject"></param>
		private void SetCommentTextBox(object selectedObject)
		{
			// Always leaves the box editable and empty first. Non-Definition objects and empty
			// comments keep an empty box.
			this.m_commentTextBox.ReadOnly = false;
			this.m_commentTextBox.Text = string.Empty;
			
			if (selectedObject is Definition)
			{
				string comment = ((Definition)selectedObject).Comment;
				if (comment != null && comment != string.Empty)
				{
					this.m_commentTextBox.Text = comment;
					m_commentTextBox.ReadOnly = false;
				}
			}
		}


		/// <summary>
		/// Attempt to set the summary to value.ToString() if the result differs
		/// from the type's full name and from the current summary.
		/// </summary>
		/// <param name="value">The object whose string is used for the <see cref="Summary"/>.</param>
		private void SetSummary(object value)
		{
			if (!(value is NamedDefinition))
				return;
			try
			{
				string tmpSum = value.ToString();
				// A ToString that returns only the type's full name carries no summary, so the
				// previous summary is kept. Assigning m_summary directly here raises no
				// SummaryChanged.
				if (tmpSum != value.GetType().FullName && tmpSum != m_summary)
				{
					m_summary = tmpSum;
					RefreshSummaryControls(value);
				}
			}
			catch (Exception ex)
			{
				// A failing ToString shows its message as the summary instead of propagating out
				// of the SelectedObject setter.
				m_summary = ex.Message;
				RefreshSummaryControls(value);
			}
		}


		private void RefreshSummaryControls(object o)
		{
			this.m_summaryLabel.Visible = true;
			this.m_summaryBoxLabel.Visible = true;

			//if the summary is empty
			if (m_summary == string.Empty)
			{
				//if it's a NamedDefinition
				if (o is NamedDefinition)
				{
					//load the summary with the embedded name of the object
					this.m_summaryLabel.Text = SequenceGuiHelper.GetDisplayName(((NamedDefinition)o).Name);
				}
				else
				{
					// With no summary and no NamedDefinition there is nothing to show, so both
					// summary labels are hidden. The next refresh shows them again.
					this.m_summaryLabel.Visible = false;
					this.m_summaryBoxLabel.Visible = false;
				}
			}
			//otherwise we'll configure summary controls from the summary property
			else
			{
				//See if we have a content kind
				string summaryStr = SR.GetString("Summary");
				if (o is NamedDefinition)
				{
					SequenceContentKind contentKind = ((NamedDefinition)o).ContentKind;
					if (contentKind != null)
					{
						summaryStr = contentKind.DisplayName;
					}
				}

				//If the item is disabled, the summary gets a "Disabled" prefix.
				if (o is SequenceItemDefinition && !((SequenceItemDefinition)o).Enabled)
				{
					// The "Disabled" prefix goes before the content kind name, ahead of the
					// separator.
					summaryStr = SR.GetString("Disabled") + summaryStr;
				}
				
				//Append the summary.                    
				summaryStr = summaryStr + SR.GetString("SummarySeparator");
				// The summary is capped at 2000 characters before measuring, so PreferredWidth is
				// never computed for very long strings.
				if (m_summary.Length < 2000)
					this.m_summaryLabel.Text = summaryStr + m_summary;
				else
					m_summaryLabel.Text = summaryStr + m_summary.Substring(0, 2000);

				// The tooltip holds the full text only while the label is too narrow. It is
				// cleared in the else branch, so an earlier long summary leaves no stale tooltip.
				if (m_summaryLabel.PreferredWidth > m_summaryLabel.Width)
				{
					// A summary wider than the primary screen's working area could not be read in
					// a tooltip either, so a fixed notice is shown instead.
					if (m_summaryLabel.PreferredWidth > Screen.PrimaryScreen.WorkingArea.Width)
						m_toolTip.SetToolTip(m_summaryLabel, "<Summary too large to display>");
					else
						m_toolTip.SetToolTip(m_summaryLabel, m_summaryLabel.Text);
					//label does not auto-resize for us 
					// however windows will not allow the label so small that it can't show "...".
					// so let's make sure something exists in the label before. 
					if (m_summaryLabel.Width >= 32)
					{
						// The loop stops once the text is 4 characters or fewer, so a label that
						// cannot fit even "x..." does not loop forever.
						while (m_summaryLabel.PreferredWidth > m_summaryLabel.Width && (m_summaryLabel.Text.Length > 4))
						{
							//calulate our new size with the estimate of m-widths removed
							int newResult = (int)((double)m_summaryLabel.Text.Length / (double)m_summaryLabel.PreferredWidth * (double)m_summaryLabel.Width) - 3;
							if (newResult < 0)
								newResult = 0;

							//invalidate our label
							m_summaryLabel.Text =  m_summaryLabel.Text.Substring(0, newResult) + "...";
						}
					}
				}
				else
				{
					this.m_toolTip.SetToolTip(m_summaryLabel, string.Empty);
					//We're cool, no need to truncate or anything
				}
			}
		}

		/// <summary>
		/// Configures the <see cref="m_errorProvider"/> object
		/// </summary>
		private void RefreshErrorProvider(object value)
		{
			//call validate to bring up Tool Tips
			if (value is Agilent.TMFramework.ComponentModel.IValidatable)
			{
				Agilent.TMFramework.ComponentModel.ProblemList problems = ((Agilent.TMFramework.ComponentModel.IValidatable)value).Validate();
				// A null problem list clears the error icon, the same as having no IValidatable
				// object.
				if (problems != null)
				{
					string error = string.Empty;
					foreach (Agilent.TMFramework.ComponentModel.Problem p in problems)
					{
						// Each problem's description is appended to the accumulated text, so all
						// problems appear in one error tooltip.
						error = SequenceGuiHelper.AddProblemDescription(error, p.FullDescription);
					}
					this.m_errorProvider.SetError(this.m_summaryLabel, error);
				}
				else
					this.m_errorProvider.SetError(this.m_summaryLabel, string.Empty);
			}
			else
				this.m_errorProvider.SetError(this.m_summaryLabel, string.Empty);
		}

		/// <summary>
		/// Updates the location of the help button on the summary panel.
		/// </summary>
		private void UpdateHelpButton()
		{
			// The help button shows only when both paths are non-empty. HelpHtm is empty here, so
			// it stays hidden unless a subclass overrides it.
			bool helpAvailable = HelpChm.Length > 0 && HelpHtm.Length > 0;
			m_helpButton.Visible = helpAvailable;

			//update our sizes
			int newWidth = this.Width - 2 * (this.m_summaryBoxLabel.Left);
			if (helpAvailable)
			{ 
				// With help shown, the box gives up the button's width plus one margin, and the
				// button sits one margin to the right of the box.
				this.m_summaryBoxLabel.Width = newWidth - m_helpButton.Width - m_summaryBoxLabel.Left;
				m_helpButton.Left = this.m_summaryBoxLabel.Right + m_summaryBoxLabel.Left; 
			}
			else
			{
				m_summaryBoxLabel.Width = newWidth;
			}
			// Insets the text label inside the box by the same gap on both sides.
			m_summaryLabel.Width = m_summaryBoxLabel.Width - 2 * (m_summaryLabel.Left - m_summaryBoxLabel.Left);
		}
		#endregion
	
		private int m_proposedIndex = -1; //tells where the proposed index is going to be for the next insert or create
		private string m_summary = string.Empty;
		bool m_validationNeeded = false;
  	bool m_commentChanged = false; 
    
		#region Member variables
		private SequenceGuiHelper m_helper = null;
		private System.Windows.Forms.ToolTip m_toolTip;
		private System.Windows.Forms.Label m_summaryLabel;
		private System.Windows.Forms.ErrorProvider m_errorProvider;
		private System.Windows.Forms.Button m_helpButton;
		private System.Windows.Forms.Panel m_bottomPanel;
		private System.Windows.Forms.Panel m_commentPanel;
		private System.Windows.Forms.TextBox m_commentTextBox;
		private System.Windows.Forms.Label m_commentLabel;
		private System.Windows.Forms.Label m_summaryBoxLabel;
		private System.ComponentModel.IContainer components = null;
		private bool m_readOnly;
		private bool m_dialogMode = false;
		#endregion 	
  
	}
}
