/*
 * A Windows Forms control that edits an ElementValue through a TypingTextBox and a drop-down
 * button. Assigning ElementValue subscribes to the element's DefinitionChanged event and copies
 * the element's text into the box. Text edits flow back through SetValueFromText: silently on
 * every keystroke, and with a warning dialog when focus leaves. The m_ignoreDefinitionChange and
 * m_settingTextValue flags stop changes made by this control from resetting its own text or from
 * being handled again. Errors go to the nearest Editor ancestor, or else to a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing.Design
{
/// <summary>
///		Text box with a drop-down button for editing an element value.
/// </summary>
public class ElementValueCombo : System.Windows.Forms.UserControl
{
	#region Image List Information
	/// <summary>
	/// Index of the arrow bitmap in m_typeImageList; it is 0 because BuildImageList adds that
	/// bitmap first.
	/// </summary>
	private const int ImageIndexDropArrow = 0;
	#endregion

	#region Member Variables
	/// <summary>
	/// Last TypeId seen; DefinitionChangedEventHandler compares it with the element's current
	/// TypeId to detect a type change.
	/// </summary>
	private string m_elementTypeId = string.Empty;
	private ElementValue m_elementValue;
	private bool m_allowTypeChanges = false;
	/// <summary>
	/// Mirrors the inner box's typing state, kept current by ValueTextBox_TypingStateChanging, so
	/// DropButton_Click knows whether to open or close the list.
	/// </summary>
	private TypingTextBox.TypingState m_typingState = TypingTextBox.TypingState.Text;
	private SequenceHost m_host;
	private System.Windows.Forms.ImageList m_typeImageList;
	private TypingTextBox ValueTextBox;
	private System.Windows.Forms.Button DropButton;
	private System.ComponentModel.Container components = null;
	#endregion

	#region Constructor
	public ElementValueCombo()
	{
		InitializeComponent();
	}
	#endregion

	#region Dispose
	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null)
				components.Dispose();
		}
		base.Dispose( disposing );
	}
	#endregion

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ElementValueCombo));
		this.ValueTextBox = new Agilent.TMFramework.Sequencing.Design.TypingTextBox();
		this.DropButton = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// ValueTextBox
		// 
		this.ValueTextBox.AccessibleDescription = ((string)(resources.GetObject("ValueTextBox.AccessibleDescription")));
		this.ValueTextBox.AccessibleName = ((string)(resources.GetObject("ValueTextBox.AccessibleName")));
		this.ValueTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ValueTextBox.Anchor")));
		this.ValueTextBox.AutoSize = ((bool)(resources.GetObject("ValueTextBox.AutoSize")));
		this.ValueTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ValueTextBox.BackgroundImage")));
		this.ValueTextBox.CloseOnLeave = true;
		this.ValueTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ValueTextBox.Dock")));
		this.ValueTextBox.Enabled = ((bool)(resources.GetObject("ValueTextBox.Enabled")));
		this.ValueTextBox.Font = ((System.Drawing.Font)(resources.GetObject("ValueTextBox.Font")));
		this.ValueTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ValueTextBox.ImeMode")));
		this.ValueTextBox.Location = ((System.Drawing.Point)(resources.GetObject("ValueTextBox.Location")));
		this.ValueTextBox.MaxLength = ((int)(resources.GetObject("ValueTextBox.MaxLength")));
		this.ValueTextBox.Multiline = ((bool)(resources.GetObject("ValueTextBox.Multiline")));
		this.ValueTextBox.Name = "ValueTextBox";
		this.ValueTextBox.PasswordChar = ((char)(resources.GetObject("ValueTextBox.PasswordChar")));
		this.ValueTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ValueTextBox.RightToLeft")));
		this.ValueTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("ValueTextBox.ScrollBars")));
		this.ValueTextBox.SingleReference = true;
		this.ValueTextBox.Size = ((System.Drawing.Size)(resources.GetObject("ValueTextBox.Size")));
		this.ValueTextBox.TabIndex = ((int)(resources.GetObject("ValueTextBox.TabIndex")));
		this.ValueTextBox.Text = resources.GetString("ValueTextBox.Text");
		this.ValueTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("ValueTextBox.TextAlign")));
		this.ValueTextBox.Visible = ((bool)(resources.GetObject("ValueTextBox.Visible")));
		this.ValueTextBox.WordWrap = ((bool)(resources.GetObject("ValueTextBox.WordWrap")));
		this.ValueTextBox.InsertingSymbol += new TypingTextBox.InsertingSymbolEventHandler(this.ValueTextBox_InsertingSymbol);
		this.ValueTextBox.TypingStateChanging += new TypingTextBox.TypingStateChangingEventHandler(this.ValueTextBox_TypingStateChanging);
		this.ValueTextBox.TextChanged += new System.EventHandler(this.ValueTextBox_TextChanged);
		this.ValueTextBox.DisplayingAlternates += new TypingTextBox.DisplayingAlternatesEventHandler(this.ValueTextBox_DisplayingAlternates);
		// 
		// DropButton
		// 
		this.DropButton.AccessibleDescription = ((string)(resources.GetObject("DropButton.AccessibleDescription")));
		this.DropButton.AccessibleName = ((string)(resources.GetObject("DropButton.AccessibleName")));
		this.DropButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DropButton.Anchor")));
		this.DropButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("DropButton.BackgroundImage")));
		this.DropButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DropButton.Dock")));
		this.DropButton.Enabled = ((bool)(resources.GetObject("DropButton.Enabled")));
		this.DropButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("DropButton.FlatStyle")));
		this.DropButton.Font = ((System.Drawing.Font)(resources.GetObject("DropButton.Font")));
		this.DropButton.Image = ((System.Drawing.Image)(resources.GetObject("DropButton.Image")));
		this.DropButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DropButton.ImageAlign")));
		this.DropButton.ImageIndex = ((int)(resources.GetObject("DropButton.ImageIndex")));
		this.DropButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DropButton.ImeMode")));
		this.DropButton.Location = ((System.Drawing.Point)(resources.GetObject("DropButton.Location")));
		this.DropButton.Name = "DropButton";
		this.DropButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DropButton.RightToLeft")));
		this.DropButton.Size = ((System.Drawing.Size)(resources.GetObject("DropButton.Size")));
		this.DropButton.TabIndex = ((int)(resources.GetObject("DropButton.TabIndex")));
		this.DropButton.Text = resources.GetString("DropButton.Text");
		this.DropButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("DropButton.TextAlign")));
		this.DropButton.Visible = ((bool)(resources.GetObject("DropButton.Visible")));
		this.DropButton.Click += new System.EventHandler(this.DropButton_Click);
		// 
		// ElementValueCombo
		// 
		this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
		this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
		this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
		this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
		this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
		this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
		this.Controls.Add(this.DropButton);
		this.Controls.Add(this.ValueTextBox);
		this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
		this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
		this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
		this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
		this.Name = "ElementValueCombo";
		this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
		this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		this.Load += new System.EventHandler(this.ElementValueCombo_Load);
		this.SizeChanged += new System.EventHandler(this.ElementValueCombo_SizeChanged);
		this.Leave += new System.EventHandler(this.ElementValueCombo_Leave);
		this.ResumeLayout(false);

	}
	#endregion

	#region ElementValue Property Manipulations

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public ElementValue ElementValue
	{
		get
		{
			return m_elementValue;
		}

		set
		{
			// Compares references, so assigning the same element again returns here and does not
			// add a second DefinitionChanged subscription.
			if ((object)m_elementValue == (object)value)
				return;

			if (m_elementValue != null)
			{
				// Disconnect our event handling while we're still assigned the old element amd just before we detach...
				m_elementValue.DefinitionChanged -= new DefinitionChangeEventHandler(DefinitionChangedEventHandler);
			}

			// Set our new element and whip through all sub-controls with new values
			m_elementValue = value;
			if (m_elementValue != null)
			{
				// m_elementValue is already the new element, so the TextChanged raised by the next
				// Text assignment reaches SetValueFromText with equal text and returns without
				// writing back.
				ValueTextBox.ParentDefinition = m_elementValue;
				m_elementTypeId = m_elementValue.TypeId;
				ValueTextBox.Text = m_elementValue.Text;
				// ...connect our event handling once the element is attached completely.
				m_elementValue.DefinitionChanged += new DefinitionChangeEventHandler(DefinitionChangedEventHandler);
			}
			else
			{
				// With no element, the resulting TextChanged reaches SetValueFromText, which does
				// nothing when m_elementValue is null.
				ValueTextBox.Text = string.Empty;
				ValueTextBox.ParentDefinition = null;
			}

			// Always clear any error setting - the set of m_element value above will probably
			// re-insert any error that needs to be displayed in the parent Editor...
			SetError(null);
		}
	}

	/// <summary>
	/// When true, typing a reference may change the element's TypeId to the referenced type (see
	/// SetValueFromText).
	/// </summary>
	[DefaultValue(false)]
	public bool AllowTypeChanges
	{
		get
		{
			return m_allowTypeChanges;
		}
		set
		{
			m_allowTypeChanges = value;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public SequenceHost Host
	{
		get
		{
			return m_host;
		}
		set
		{
			m_host = value;
		}
	}

	/// <summary>
	/// Loads the bitmap from the manifest resource named after this type's namespace plus
	/// ".Images.DropArrow.bmp".
	/// </summary>
	private void BuildImageList()
	{
		m_typeImageList = new ImageList();
		m_typeImageList.TransparentColor = System.Drawing.Color.FromArgb(255, 255, 255);
		m_typeImageList.ColorDepth = ColorDepth.Depth24Bit;

		string path = GetType().Namespace + ".Images.";
		m_typeImageList.Images.Add(GetBitmap(path + "DropArrow.bmp"));
	}

	private Bitmap GetBitmap(string imageResourceName)
	{
		if (imageResourceName == string.Empty)
			return null;

		Stream resource = this.GetType().Module.Assembly.GetManifestResourceStream(imageResourceName);
		if (resource == null)
			return null;

		return new Bitmap(resource);
	}

	/// <summary>
	/// Prefers the element's own builder, then the host definition's builder, and returns null when
	/// neither exists.
	/// </summary>
	private SequenceDefinitionBuilder GetBuilder()
	{
		if (m_elementValue != null && m_elementValue.Builder != null)
			return m_elementValue.Builder;

		if (Host != null && Host.Definition != null)
			return Host.Definition.Builder;

		return null;
	}

	/// <summary>
	/// Resolves the element's TypeId through SequenceDefinition first, then the builder; a builder
	/// exception yields null instead of propagating.
	/// </summary>
	private System.Type GetValueType()
	{
		if (m_elementValue == null)
			return null;

		System.Type valueType = SequenceDefinition.GetType(m_elementValue.TypeId);
		if (valueType == null && GetBuilder() != null)
		{
			try
			{
				valueType = GetBuilder().GetType(m_elementValue.TypeId);
			}
			catch (Exception)
			{
				valueType = null;
			}
		}
		return valueType;
	}

	/// <summary>
	/// Returns true when there is no element, the text is unchanged, the text is empty for a
	/// constant, or the element accepts the text. It returns false only when assigning Text throws.
	/// </summary>
	private bool SetValueFromText(string text, bool doErrorsDialog)
	{
		bool success = true;
		if (m_elementValue != null)
		{
			string currentText = m_elementValue.Text;
			if (currentText == text)
				return success;

			if (text == string.Empty && m_elementValue.Kind == SequenceDefinitionComponentKind.IsConstant)
				return success;

			if (m_allowTypeChanges && ElementValue.IsReference(text))
			{
				SequenceDefinitionBuilder builder = GetBuilder();
				Type dataType = builder != null ? builder.FindReferenceType(m_elementValue, text) : null;
				if (dataType != null && dataType.FullName != m_elementValue.TypeId)
				{
					// Suppresses DefinitionChangedEventHandler while the TypeId is retargeted, so
					// the handler does not clear the value of an element that is about to receive
					// the new text.
					m_ignoreDefinitionChange = true;
					m_elementValue.TypeId = dataType.FullName;
					m_ignoreDefinitionChange = false;
				}
			}

			try
			{
				// While set, the change handler leaves the text box alone, so the element cannot
				// overwrite what the user is typing.
				m_settingTextValue = true;
				m_elementValue.Text = text;
				SetError(null);
			}
			catch (Exception ex)
			{
				// On the keystroke path the rejected text stays in the box. On Leave, the user is
				// warned and the box reverts to the element's text, which equals the stored text,
				// so the resulting TextChanged does nothing.
				if (doErrorsDialog)
				{
					// Catch any errors and put them up in a nice popup box
					MessageBox.Show(this,SR.GetString("ValueErrorDialogMessage", ex.Message), SR.GetString("ErrorValueTitle"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					
					// Reset the text box to a valid value
					ValueTextBox.Text = m_elementValue.Text;
				}
				success = false;
			}
			finally
			{
				m_settingTextValue = false;
			}
		}
		return success;
	}

	/// <summary>
	/// Walks up the parent chain to the first Editor. With no Editor, a null error does nothing,
	/// and any other error shows its message joined with each inner exception's message by CRLF,
	/// for example "Outer\r\nInner".
	/// </summary>
	private void SetError(Exception ex)
	{
		// Hand the error to the parent Editor if there is one; otherwise
		// pop up a window and display the error...
		Control parent = Parent;
		while (parent != null && !(parent is Editor))
			parent = parent.Parent;
		if (parent is Editor)
			 ((Editor)parent).SetError(this, ex);
		else if( ex != null )
		{
			string message = ex.Message;
			for( ex = ex.InnerException; ex != null; ex = ex.InnerException )
				message = String.Concat( message, "\r\n", ex.Message );

			MessageBox.Show( this, message );
		}
	}

	#endregion

	#region Events and Event Delegates

	private event DefinitionChangeEventHandler m_definitionChanged;
	/// <summary>
	/// Raised from DefinitionChangedEventHandler after this control has synchronised with the
	/// element, on the UI thread.
	/// </summary>
	public event DefinitionChangeEventHandler DefinitionChanged
	{
		add
		{
			m_definitionChanged += value;
		}
		remove
		{
			m_definitionChanged -= value;
		}
	}
	private bool m_ignoreDefinitionChange = false;
	private bool m_settingTextValue = false;

	/// <summary>
	/// Runs on the UI thread; calls from other threads are re-sent through Invoke.
	/// m_ignoreDefinitionChange is held for the whole body so that a DefinitionChanged raised by
	/// SetValue(null) returns at once.
	/// </summary>
	public void DefinitionChangedEventHandler(object sender, DefinitionChangeEventArgs e)
	{
		// If we started this change by changing our own stuff, return...
		if (m_ignoreDefinitionChange)
			return;

		// If we need to marshal this call up, do so and return...
		if (this.InvokeRequired)
		{
			this.Invoke(new DefinitionChangeEventHandler(DefinitionChangedEventHandler), new object[] {sender, e});
			return;
		}
			
		m_ignoreDefinitionChange = true;

		// Check for a new kind value for our element and replace the value and reset the
		// text if so.
		if (m_elementValue != null && m_elementTypeId != m_elementValue.TypeId)
		{
			m_elementTypeId = m_elementValue.TypeId;
			try
			{
				// After a type change, the value is cleared when Validate returns anything other
				// than null or when validation throws.
				if (m_elementValue.Validate() != null)
					m_elementValue.SetValue(null);
			}
			catch
			{
				m_elementValue.SetValue(null);
			}
		}

		// If we're not currently editing our text value, make sure the text value
		// is up-to-date with the definition...
		if (m_elementValue != null && ValueTextBox.Text != m_elementValue.Text && m_settingTextValue == false)
			ValueTextBox.Text = m_elementValue.Text;

		// Send the event up to the author to handle...
		if (m_definitionChanged != null)
			m_definitionChanged(sender, e);
			
		m_ignoreDefinitionChange = false;
	}
	#endregion

	#region Event Handlers

	/// <summary>
	/// Builds the image list on Load and sets CloseOnLeave to false, replacing the true value set
	/// by the designer code.
	/// </summary>
	private void ElementValueCombo_Load(object sender, System.EventArgs e)
	{
		// Build our image list
		BuildImageList();

		// Set up the image links for the drop down button...
		DropButton.ImageList = m_typeImageList;
		DropButton.ImageIndex = ImageIndexDropArrow;

		// Set defaults for our edit
		ValueTextBox.CloseOnLeave = false;
		ValueTextBox.SingleReference = true;
		ValueTextBox.DropDownWidth = Width;
	}

	private void DropButton_Click(object sender, System.EventArgs e)
	{
		// In the Text state the list opens and all text is selected; in any other state the button
		// closes the list.
		if (m_typingState == TypingTextBox.TypingState.Text)
		{
			// If we're open and writing, set the drop down to open, select all, and give the
			// text focus...
			ValueTextBox.DroppedDown = true;
			ValueTextBox.SelectionStart = 0;
			ValueTextBox.SelectionLength = ValueTextBox.Text.Length;
		}
		else
		{
			// If we're anywhere else, just close it...
			ValueTextBox.DroppedDown = false;
		}

		// Finally, regardless of what we did, set focus back to the text box...
		ValueTextBox.Focus();
	}

	private void ValueTextBox_TypingStateChanging(object sender, TypingTextBox.TypingStateChangingEventArgs e)
	{
		m_typingState = e.NewState;
	}

	private TypingTextBox.InsertingSymbolEventHandler m_insertingSymbol;
	public event TypingTextBox.InsertingSymbolEventHandler InsertingSymbol
	{
		// Synchronized accessors lock on this instance while the delegate is combined or removed.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_insertingSymbol += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_insertingSymbol -= value;
		}
	}

	/// <summary>
	/// Re-raises the inner box's event with this control as the sender.
	/// </summary>
	private void ValueTextBox_InsertingSymbol(object sender, TypingTextBox.InsertingSymbolEventArgs e)
	{
		if (m_insertingSymbol != null)
			m_insertingSymbol(this, e);
	}

	private TypingTextBox.DisplayingAlternatesEventHandler m_alternatesNeeded;
	public event TypingTextBox.DisplayingAlternatesEventHandler DisplayingAlternates
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_alternatesNeeded += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_alternatesNeeded -= value;
		}
	}

	/// <summary>
	/// Re-raises the inner box's event with this control as the sender.
	/// </summary>
	private void ValueTextBox_DisplayingAlternates(object sender, TypingTextBox.DisplayingAlternatesEventArgs e)
	{
		if (m_alternatesNeeded != null)
			m_alternatesNeeded(this, e);
	}

	/// <summary>
	/// Each change is tried silently, so text that is only partly typed can fail without
	/// interrupting the user.
	/// </summary>
	private void ValueTextBox_TextChanged(object sender, System.EventArgs e)
	{
		// Attempt to set our new value here...
		SetValueFromText(ValueTextBox.Text, false);
	}
	#endregion

	/// <summary>
	/// Leaving commits the text with the dialog enabled, so a rejected value is reported and
	/// reverted.
	/// </summary>
	private void ElementValueCombo_Leave(object sender, System.EventArgs e)
	{
		// When we lose focus, we'd like to make sure the text fits.
		// To do this, close the drop down (if we left without ESCAPING)
		// and set the element's value...
		ValueTextBox.DroppedDown = false;
		SetValueFromText(ValueTextBox.Text, true);
	}

	/// <summary>
	/// Keeps the drop-down list as wide as the whole control after a resize.
	/// </summary>
	private void ElementValueCombo_SizeChanged(object sender, System.EventArgs e)
	{
		if (ValueTextBox.DropDownWidth != Width)
			ValueTextBox.DropDownWidth = Width;
	}
}
}
