/*
 * A Windows Forms editor control that binds one sequence item definition's named properties to the
 * form's controls. These properties are the send flag, command text, instrument, save flag,
 * response reference and response type id, shown through two checkboxes, a text box and two
 * element combos. Assigning SelectedObject, directly or through CreateNewSelectedObject or Load,
 * runs InitializeForm, which reads each property into its control. Control events then write each
 * change back into the matching NamedValue, and UpdateEnables recomputes which controls are
 * usable. On Leave the command text is written again and the response type id is refreshed from
 * the chosen response reference.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	///    Writes a command to a direct I/O instrument.
	/// </summary>
	public class DirectIOItemEditor : Editor
	{
		/// <summary>
		/// These strings are the keys InitializeForm passes to Properties.Find, so they must match
		/// the property names of the definition being edited.
		/// </summary>
		internal const string SendCommandName = "SendCommand";
		internal const string CommandName = "Command";
		internal const string DirectIOName = "DirectIO";
		internal const string SaveResponseName = "SaveResponse";
		internal const string ResponseName = "Response";
		internal const string ResponseTypeIdName = "ResponseTypeId";

		#region Constructor and destructor
		/// <summary>
		/// Initializes a new instance of the DirectIOItemEditor class.
		/// </summary>
		public DirectIOItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// Overriden to dispose all of the resources used by the control.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Overridden Properties
		/// <summary>
		/// Gets the HTML help file for a DirectIO.
		/// </summary>
		public override string HelpHtm { get { return "using_directio.htm"; } }
		#endregion
		#region Overridden Methods
		/// <summary>
		///		Overriden to get a proper default comment.
		/// </summary>
		/// <param name="kind">
		///		The sequence content kind to get for.
		/// </param>
		/// <param name="forThisObject">
		///		The object to get for or null to use SelectedObject.
		/// </param>
		/// <returns>
		///		The new comment.
		/// </returns>
		public override string GetDefaultComment( SequenceContentKind kind, object forThisObject )
		{
			// The base comment is returned unchanged, so the result depends only on
			// Editor.GetDefaultComment.
			string defaultComment = base.GetDefaultComment( kind, forThisObject );
			return defaultComment;
		}
		/// <summary>
		///     Overriden to provide default settings.
		/// </summary>
		public override object CreateNewSelectedObject( SequenceContentKind kind, int proposedIndex )
		{
			// Parameters are checked before any definition is built.
			CheckCreateParameters( kind, proposedIndex );
			// The overrides are built for DirectIORuntime's full type name, which gives Properties
			// the named values that InitializeForm looks up by name.
			SequenceItemDefinition directIOItemDefinition = Builder.SequenceItem.CreateDerivedSequenceItem( 
				typeof( DirectIOItemDefinition ), // itemDefinitionType 
				kind.DefaultItemName,             // name
				string.Empty,                     // comment 
				null,                             // timerNameList 
				Builder.SequenceItem.BuildDefaultOverrides( typeof( DirectIORuntime ).FullName ) ); //overrides

			directIOItemDefinition.Parent  = Helper.FindParent( proposedIndex );
			directIOItemDefinition.Comment = GetDefaultComment( kind, directIOItemDefinition );
			// Parent and Comment are filled in before this assignment because the SelectedObject
			// setter calls InitializeForm, which reads the definition.
			SelectedObject = directIOItemDefinition;
			return directIOItemDefinition;
		}
		/// <summary>
		///     Gets/sets a SequenceItemDefinition for editing (sets Dirty to false).
		/// </summary>
		/// <value>
		///     SelectedObject must be a SequenceItemDefinition or null.
		/// </value>
		public override object SelectedObject
		{
			set
			{
				// Null only clears the local reference; the controls keep showing the last
				// definition and InitializeForm does not run.
				if( value == null )
				{
					m_directIOItemDefinition = null;
				}
				else
				{
					if( !( value is SequenceItemDefinition ) )
					{
						throw new ArgumentException( "SelectedObject must be a SequenceItemDefinition" );
					}
					base.SelectedObject = value;
					m_directIOItemDefinition = value as SequenceItemDefinition;
					// A null or empty TypeId becomes DirectIORuntime's full name, which
					// InitializeForm uses to build default overrides when Properties is null.
					if ( m_directIOItemDefinition.TypeId == null || m_directIOItemDefinition.TypeId.Length == 0 )
					{
						m_directIOItemDefinition.TypeId = typeof( DirectIORuntime ).FullName;
					}
					InitializeForm();
				}
			}
			get
			{
				return m_directIOItemDefinition;
			}
		}
		/// <summary>
		/// Overriden to modify enabled/disabled states.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			UpdateEnables();
		}
		#endregion
		#region Local Methods
		/// <summary>
		/// Update Enables (based on ReadOnly, SendCommand)
		/// </summary>
		private void UpdateEnables()
		{
			DirectIOComboBox.Enabled = !ReadOnly;
			bool directIOSelected = false;
			// A null element value or empty text both count as no instrument chosen.
			if( DirectIOComboBox.ElementValue != null )
				directIOSelected = ( DirectIOComboBox.ElementValue.Text != string.Empty );
			// Example: not read-only, an instrument chosen, SendCommand unchecked, SaveResponse
			// checked gives enabled checkboxes, a disabled command box and an enabled response
			// combo. The response combo follows SendCommandCheckBox.Enabled, which here always
			// equals SaveResponseCheckBox.Enabled.
			SendCommandCheckBox.Enabled = ReadOnly ? false : directIOSelected;
			CommandTextBox.Enabled      = SendCommandCheckBox.Enabled && SendCommandCheckBox.Checked;
			SaveResponseCheckBox.Enabled = ReadOnly ? false : directIOSelected;
			ResponseComboBox.Enabled     = SendCommandCheckBox.Enabled && SaveResponseCheckBox.Checked;
		}
		/// <summary>
		/// Init all user interface elements.
		/// </summary>
		private void InitializeForm()
		{
			if ( m_directIOItemDefinition.Properties == null )
			{
				m_directIOItemDefinition.Properties = Host.Definition.Builder.SequenceItem.BuildDefaultOverrides( m_directIOItemDefinition.TypeId );
			}
			// Each lookup is cast to NamedValue, and the send and save values are then unboxed as
			// bool, so those two properties must hold booleans.
			m_sendCommand    = ( NamedValue )m_directIOItemDefinition.Properties.Find( SendCommandName );
			m_directIO  = ( NamedValue )m_directIOItemDefinition.Properties.Find( DirectIOName );
			m_saveResponse = ( NamedValue )m_directIOItemDefinition.Properties.Find( SaveResponseName );
			m_response     = ( NamedValue )m_directIOItemDefinition.Properties.Find( ResponseName );
			m_responseTypeId = ( NamedValue )m_directIOItemDefinition.Properties.Find( ResponseTypeIdName );
			// Setting Checked can raise the CheckedChanged handlers, but they write back only when
			// the control differs from the stored value.
			SendCommandCheckBox.Checked  = ( bool )m_sendCommand.GetValue();
			SaveResponseCheckBox.Checked = ( bool )m_saveResponse.GetValue();
			// m_command must be assigned before the text box text is set, because
			// CommandTextBox_TextChanged reads m_command.
			m_command                  = ( NamedValue )m_directIOItemDefinition.Properties.Find( CommandName );
			CommandTextBox.Text = m_command.Text;
			CommandTextBox.ParentDefinition = m_directIOItemDefinition;
			// must create new named value for editing InsertText
			// Direction must be 'Out' since we don't evaluate the content.
			m_insertText = new NamedValue();
			m_insertText.Name = "InsertText";
			m_insertText.Direction = ReferenceDirection.Out;
			m_insertText.TypeId = typeof( string ).FullName;

			DirectIOComboBox.Host                       = Host;
			DirectIOComboBox.ElementValue               = m_directIO;
			ResponseComboBox.Host                       = Host;
			ResponseComboBox.ElementValue               = m_response;
			// UpdateEnables runs last because it reads DirectIOComboBox.ElementValue, which is
			// assigned just above.
			UpdateSummary();
			UpdateEnables();
		}
		/// <summary>
		///    Update Summary with the expression.
		/// </summary>
		private void UpdateSummary()
		{
			// The summary is the definition's own string form, recomputed after each command edit.
			Summary = m_directIOItemDefinition.ToString();
		}
		#endregion

		#region Visual Editor Code
		private System.Windows.Forms.Label DirectIOLabel;
		private ElementValueCombo DirectIOComboBox;
		private ElementValueCombo ResponseComboBox;
		private System.ComponentModel.IContainer components;

		// --- added for specific functionality ---
		private SequenceItemDefinition m_directIOItemDefinition;
		private NamedValue m_sendCommand;
		private NamedValue m_command;
		private NamedValue m_directIO;
		private NamedValue m_saveResponse;
		private NamedValue m_response;
		private NamedValue m_responseTypeId;
		private NamedValue m_insertText;
		private System.Windows.Forms.CheckBox SendCommandCheckBox;
		private TypingTextBox CommandTextBox;
		private System.Windows.Forms.CheckBox SaveResponseCheckBox;
		// --- end added section ---

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DirectIOItemEditor));
			this.DirectIOLabel = new System.Windows.Forms.Label();
			this.DirectIOComboBox = new ElementValueCombo();
			this.ResponseComboBox = new ElementValueCombo();
			this.SendCommandCheckBox = new System.Windows.Forms.CheckBox();
			this.CommandTextBox = new TypingTextBox();
			this.SaveResponseCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// DirectIOLabel
			// 
			this.DirectIOLabel.AccessibleDescription = resources.GetString("DirectIOLabel.AccessibleDescription");
			this.DirectIOLabel.AccessibleName = resources.GetString("DirectIOLabel.AccessibleName");
			this.DirectIOLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DirectIOLabel.Anchor")));
			this.DirectIOLabel.AutoSize = ((bool)(resources.GetObject("DirectIOLabel.AutoSize")));
			this.DirectIOLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DirectIOLabel.Dock")));
			this.DirectIOLabel.Enabled = ((bool)(resources.GetObject("DirectIOLabel.Enabled")));
			this.DirectIOLabel.Font = ((System.Drawing.Font)(resources.GetObject("DirectIOLabel.Font")));
			this.DirectIOLabel.Image = ((System.Drawing.Image)(resources.GetObject("DirectIOLabel.Image")));
			this.DirectIOLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DirectIOLabel.ImageAlign")));
			this.DirectIOLabel.ImageIndex = ((int)(resources.GetObject("DirectIOLabel.ImageIndex")));
			this.DirectIOLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DirectIOLabel.ImeMode")));
			this.DirectIOLabel.Location = ((System.Drawing.Point)(resources.GetObject("DirectIOLabel.Location")));
			this.DirectIOLabel.Name = "DirectIOLabel";
			this.DirectIOLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DirectIOLabel.RightToLeft")));
			this.DirectIOLabel.Size = ((System.Drawing.Size)(resources.GetObject("DirectIOLabel.Size")));
			this.DirectIOLabel.TabIndex = ((int)(resources.GetObject("DirectIOLabel.TabIndex")));
			this.DirectIOLabel.Text = resources.GetString("DirectIOLabel.Text");
			this.DirectIOLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DirectIOLabel.TextAlign")));
			this.DirectIOLabel.Visible = ((bool)(resources.GetObject("DirectIOLabel.Visible")));
			// 
			// DirectIOComboBox
			// 
			this.DirectIOComboBox.AccessibleDescription = resources.GetString("DirectIOComboBox.AccessibleDescription");
			this.DirectIOComboBox.AccessibleName = resources.GetString("DirectIOComboBox.AccessibleName");
			this.DirectIOComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DirectIOComboBox.Anchor")));
			this.DirectIOComboBox.AutoScroll = ((bool)(resources.GetObject("DirectIOComboBox.AutoScroll")));
			this.DirectIOComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("DirectIOComboBox.AutoScrollMargin")));
			this.DirectIOComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("DirectIOComboBox.AutoScrollMinSize")));
			this.DirectIOComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("DirectIOComboBox.BackgroundImage")));
			this.DirectIOComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DirectIOComboBox.Dock")));
			this.DirectIOComboBox.Enabled = ((bool)(resources.GetObject("DirectIOComboBox.Enabled")));
			this.DirectIOComboBox.Font = ((System.Drawing.Font)(resources.GetObject("DirectIOComboBox.Font")));
			this.DirectIOComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DirectIOComboBox.ImeMode")));
			this.DirectIOComboBox.Location = ((System.Drawing.Point)(resources.GetObject("DirectIOComboBox.Location")));
			this.DirectIOComboBox.Name = "DirectIOComboBox";
			this.DirectIOComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DirectIOComboBox.RightToLeft")));
			this.DirectIOComboBox.Size = ((System.Drawing.Size)(resources.GetObject("DirectIOComboBox.Size")));
			this.DirectIOComboBox.TabIndex = ((int)(resources.GetObject("DirectIOComboBox.TabIndex")));
			this.DirectIOComboBox.Visible = ((bool)(resources.GetObject("DirectIOComboBox.Visible")));
			this.DirectIOComboBox.DefinitionChanged += new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler(this.DirectIOComboBox_DefinitionChanged);
			// 
			// ResponseComboBox
			// 
			this.ResponseComboBox.AccessibleDescription = resources.GetString("ResponseComboBox.AccessibleDescription");
			this.ResponseComboBox.AccessibleName = resources.GetString("ResponseComboBox.AccessibleName");
			this.ResponseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ResponseComboBox.Anchor")));
			this.ResponseComboBox.AutoScroll = ((bool)(resources.GetObject("ResponseComboBox.AutoScroll")));
			this.ResponseComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ResponseComboBox.AutoScrollMargin")));
			this.ResponseComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ResponseComboBox.AutoScrollMinSize")));
			this.ResponseComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ResponseComboBox.BackgroundImage")));
			this.ResponseComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ResponseComboBox.Dock")));
			this.ResponseComboBox.Enabled = ((bool)(resources.GetObject("ResponseComboBox.Enabled")));
			this.ResponseComboBox.Font = ((System.Drawing.Font)(resources.GetObject("ResponseComboBox.Font")));
			this.ResponseComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ResponseComboBox.ImeMode")));
			this.ResponseComboBox.Location = ((System.Drawing.Point)(resources.GetObject("ResponseComboBox.Location")));
			this.ResponseComboBox.Name = "ResponseComboBox";
			this.ResponseComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ResponseComboBox.RightToLeft")));
			this.ResponseComboBox.Size = ((System.Drawing.Size)(resources.GetObject("ResponseComboBox.Size")));
			this.ResponseComboBox.TabIndex = ((int)(resources.GetObject("ResponseComboBox.TabIndex")));
			this.ResponseComboBox.Visible = ((bool)(resources.GetObject("ResponseComboBox.Visible")));
			// 
			// SendCommandCheckBox
			// 
			this.SendCommandCheckBox.AccessibleDescription = resources.GetString("SendCommandCheckBox.AccessibleDescription");
			this.SendCommandCheckBox.AccessibleName = resources.GetString("SendCommandCheckBox.AccessibleName");
			this.SendCommandCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("SendCommandCheckBox.Anchor")));
			this.SendCommandCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("SendCommandCheckBox.Appearance")));
			this.SendCommandCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SendCommandCheckBox.BackgroundImage")));
			this.SendCommandCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SendCommandCheckBox.CheckAlign")));
			this.SendCommandCheckBox.Checked = true;
			this.SendCommandCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.SendCommandCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("SendCommandCheckBox.Dock")));
			this.SendCommandCheckBox.Enabled = ((bool)(resources.GetObject("SendCommandCheckBox.Enabled")));
			this.SendCommandCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("SendCommandCheckBox.FlatStyle")));
			this.SendCommandCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("SendCommandCheckBox.Font")));
			this.SendCommandCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("SendCommandCheckBox.Image")));
			this.SendCommandCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SendCommandCheckBox.ImageAlign")));
			this.SendCommandCheckBox.ImageIndex = ((int)(resources.GetObject("SendCommandCheckBox.ImageIndex")));
			this.SendCommandCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("SendCommandCheckBox.ImeMode")));
			this.SendCommandCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("SendCommandCheckBox.Location")));
			this.SendCommandCheckBox.Name = "SendCommandCheckBox";
			this.SendCommandCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("SendCommandCheckBox.RightToLeft")));
			this.SendCommandCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("SendCommandCheckBox.Size")));
			this.SendCommandCheckBox.TabIndex = ((int)(resources.GetObject("SendCommandCheckBox.TabIndex")));
			this.SendCommandCheckBox.Text = resources.GetString("SendCommandCheckBox.Text");
			this.SendCommandCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SendCommandCheckBox.TextAlign")));
			this.SendCommandCheckBox.Visible = ((bool)(resources.GetObject("SendCommandCheckBox.Visible")));
			this.SendCommandCheckBox.CheckedChanged += new System.EventHandler(this.SendCommandCheckBox_CheckedChanged);
			// 
			// CommandTextBox
			// 
			this.CommandTextBox.AccessibleDescription = resources.GetString("CommandTextBox.AccessibleDescription");
			this.CommandTextBox.AccessibleName = resources.GetString("CommandTextBox.AccessibleName");
			this.CommandTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("CommandTextBox.Anchor")));
			this.CommandTextBox.AutoSize = ((bool)(resources.GetObject("CommandTextBox.AutoSize")));
			this.CommandTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CommandTextBox.BackgroundImage")));
			this.CommandTextBox.CloseOnLeave = true;
			this.CommandTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("CommandTextBox.Dock")));
			this.CommandTextBox.Enabled = ((bool)(resources.GetObject("CommandTextBox.Enabled")));
			this.CommandTextBox.Font = ((System.Drawing.Font)(resources.GetObject("CommandTextBox.Font")));
			this.CommandTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("CommandTextBox.ImeMode")));
			this.CommandTextBox.Location = ((System.Drawing.Point)(resources.GetObject("CommandTextBox.Location")));
			this.CommandTextBox.MaxLength = ((int)(resources.GetObject("CommandTextBox.MaxLength")));
			this.CommandTextBox.Multiline = ((bool)(resources.GetObject("CommandTextBox.Multiline")));
			this.CommandTextBox.Name = "CommandTextBox";
			this.CommandTextBox.PasswordChar = ((char)(resources.GetObject("CommandTextBox.PasswordChar")));
			this.CommandTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("CommandTextBox.RightToLeft")));
			this.CommandTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("CommandTextBox.ScrollBars")));
			this.CommandTextBox.Size = ((System.Drawing.Size)(resources.GetObject("CommandTextBox.Size")));
			this.CommandTextBox.TabIndex = ((int)(resources.GetObject("CommandTextBox.TabIndex")));
			this.CommandTextBox.Text = resources.GetString("CommandTextBox.Text");
			this.CommandTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("CommandTextBox.TextAlign")));
			this.CommandTextBox.Visible = ((bool)(resources.GetObject("CommandTextBox.Visible")));
			this.CommandTextBox.WordWrap = ((bool)(resources.GetObject("CommandTextBox.WordWrap")));
			this.CommandTextBox.TextChanged += new System.EventHandler(this.CommandTextBox_TextChanged);
			// 
			// SaveResponseCheckBox
			// 
			this.SaveResponseCheckBox.AccessibleDescription = resources.GetString("SaveResponseCheckBox.AccessibleDescription");
			this.SaveResponseCheckBox.AccessibleName = resources.GetString("SaveResponseCheckBox.AccessibleName");
			this.SaveResponseCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("SaveResponseCheckBox.Anchor")));
			this.SaveResponseCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("SaveResponseCheckBox.Appearance")));
			this.SaveResponseCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("SaveResponseCheckBox.BackgroundImage")));
			this.SaveResponseCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SaveResponseCheckBox.CheckAlign")));
			this.SaveResponseCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("SaveResponseCheckBox.Dock")));
			this.SaveResponseCheckBox.Enabled = ((bool)(resources.GetObject("SaveResponseCheckBox.Enabled")));
			this.SaveResponseCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("SaveResponseCheckBox.FlatStyle")));
			this.SaveResponseCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("SaveResponseCheckBox.Font")));
			this.SaveResponseCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("SaveResponseCheckBox.Image")));
			this.SaveResponseCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SaveResponseCheckBox.ImageAlign")));
			this.SaveResponseCheckBox.ImageIndex = ((int)(resources.GetObject("SaveResponseCheckBox.ImageIndex")));
			this.SaveResponseCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("SaveResponseCheckBox.ImeMode")));
			this.SaveResponseCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("SaveResponseCheckBox.Location")));
			this.SaveResponseCheckBox.Name = "SaveResponseCheckBox";
			this.SaveResponseCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("SaveResponseCheckBox.RightToLeft")));
			this.SaveResponseCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("SaveResponseCheckBox.Size")));
			this.SaveResponseCheckBox.TabIndex = ((int)(resources.GetObject("SaveResponseCheckBox.TabIndex")));
			this.SaveResponseCheckBox.Text = resources.GetString("SaveResponseCheckBox.Text");
			this.SaveResponseCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SaveResponseCheckBox.TextAlign")));
			this.SaveResponseCheckBox.Visible = ((bool)(resources.GetObject("SaveResponseCheckBox.Visible")));
			this.SaveResponseCheckBox.CheckedChanged += new System.EventHandler(this.SaveResponseCheckBox_CheckedChanged);
			// 
			// DirectIOItemEditor
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.SendCommandCheckBox);
			this.Controls.Add(this.CommandTextBox);
			this.Controls.Add(this.DirectIOComboBox);
			this.Controls.Add(this.DirectIOLabel);
			this.Controls.Add(this.SaveResponseCheckBox);
			this.Controls.Add(this.ResponseComboBox);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "DirectIOItemEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Load += new System.EventHandler(this.DirectIOItemEditor_Load);
			this.Leave += new System.EventHandler(this.DirectIOItemEditor_Leave);
			this.Controls.SetChildIndex(this.ResponseComboBox, 0);
			this.Controls.SetChildIndex(this.SaveResponseCheckBox, 0);
			this.Controls.SetChildIndex(this.DirectIOLabel, 0);
			this.Controls.SetChildIndex(this.DirectIOComboBox, 0);
			this.Controls.SetChildIndex(this.CommandTextBox, 0);
			this.Controls.SetChildIndex(this.SendCommandCheckBox, 0);
			this.ResumeLayout(false);
		}
		#endregion

		#region Control Event Methods

		private void DirectIOComboBox_DefinitionChanged(object sender, DefinitionChangeEventArgs data)
		{
			// Choosing or clearing an instrument changes which controls are enabled.
			UpdateEnables();
		}

		private void SendCommandCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnables();
			// The stored flag is written only when it differs from the checkbox, so reloading the
			// form leaves it untouched.
			if( ( bool )m_sendCommand.GetValue() != SendCommandCheckBox.Checked )
			{
				m_sendCommand.SetValue( SendCommandCheckBox.Checked );
			}
		}

		private void CommandTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Text that already equals the stored command, as after InitializeForm, is not written
			// again.
			if ( m_command.Text != CommandTextBox.Text )
			{
				try
				{
					m_command.SetValue( CommandTextBox.Text );
					// if TextBox text is assigned programmatically, Error Provider must be cleared
					SetError( CommandTextBox, string.Empty );
				}
				catch ( Exception ex )
				{
					// Draw error icon if string can't be evaluated.
					SetError( CommandTextBox, ex );
				}
			}
			// The summary is refreshed even when the text was unchanged or could not be stored.
			UpdateSummary();
		}

		private void SaveResponseCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnables();
			bool checkedVal = ( bool )m_saveResponse.GetValue();
			if( checkedVal != SaveResponseCheckBox.Checked )
			{
				m_saveResponse.SetValue( SaveResponseCheckBox.Checked );
			}
			// Unchecking clears the response reference to null, so checking again starts with no
			// response chosen.
			if ( !SaveResponseCheckBox.Checked )
			{
				m_response.SetValue( null );
			}
		}

		private void DirectIOItemEditor_Leave(object sender, System.EventArgs e)
		{
			// The command text is written back on every leave; text that can't be evaluated
			// keeps the previous value and shows the error icon.
			try
			{
				// Text that can't be evaluated makes SetValue throw, which is shown as the error
				// icon instead of stopping the leave.
				m_command.SetValue( CommandTextBox.Text );
			}
			catch ( Exception ex )
			{
				SetError( CommandTextBox, ex );
			}
			// The response type is resolved only when saving is on and the whole Host chain to
			// Builder exists.
			if ( SaveResponseCheckBox.Checked && Host != null && Host.Definition != null && Host.Definition.Builder != null )
			{
				Type responseType = Host.Definition.Builder.FindReferenceType( m_directIOItemDefinition, m_response.Text );
				// The type id is written only when the reference resolves and differs. Example: a
				// reference resolving to System.String while the id holds System.Double sets the
				// id to System.String.
				if ( responseType != null && m_responseTypeId.Text != responseType.FullName )
				{
					m_responseTypeId.SetValue( responseType.FullName );
				}
			}
		}

		private void DirectIOItemEditor_Load(object sender, System.EventArgs e)
		{
			// When no definition was selected before loading, a default one is created at index 0.
			if ( m_directIOItemDefinition == null )
			{
				// The content kind is found by DirectIORuntime's type name, and index 0 goes to
				// Helper.FindParent as the proposed position.
				CreateNewSelectedObject( SequenceHost.FindSequenceContentKindByRuntimeId( typeof( DirectIORuntime ).FullName ), 0 );
			}
		}

		#endregion
	}
}
