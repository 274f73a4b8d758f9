/*
 * A WinForms editor that lets the user build a sequence item's method call in three steps: pick a
 * host object, then a type, then a method, and finally edit the call's parameters in a property
 * grid. The SelectedObject setter resets all per-item state and fills the type list. Selecting a
 * type creates an ObjectAlternate and fills the method list. Selecting a method creates a new
 * MethodCallDefinition. Changing the object clears the call and rebuilds the type list. While an
 * item loads, m_loadingItem stops the selection handlers from discarding the item's existing
 * MethodCall.
 */
namespace Agilent.TMFramework.Sequencing.Design
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;

	/// <summary>
	/// An editor for sequence items.
	/// </summary>
	public class SequenceItemEditor : Editor
	{
		private ComboBox m_methodComboBox;
		private ElementValueCombo m_objectComboBox;
		private PropertyGrid m_propertyGrid;
		private Label m_objectLabel;
		private Label m_typeLabel;
		private ComboBox m_typeComboBox;
		private Label m_methodLabel;
		private Label m_parametersLabel;

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Type id currently chosen in the type combo, or empty when none is chosen; the type
		/// handler compares against it so that reselecting the same type keeps the method list and
		/// call.
		/// </summary>
		private string m_interfaceTypeId = string.Empty;
		/// <summary>
		/// Set by FillMethodComboBoxDropDown: true when the alternate has an empty Name, meaning
		/// the listed methods are static.
		/// </summary>
		private bool m_isStaticMethod;
		/// <summary>
		/// True only while the SelectedObject setter runs, so that selection changes made in code
		/// keep the loaded MethodCall and are not treated as user edits.
		/// </summary>
		private bool m_loadingItem;
		private SequenceItemDefinition m_seqItem;
		/// <summary>
		/// String-typed value behind the object combo, recreated for every selected item; its
		/// DefinitionChanged handler is detached when it is replaced and in Dispose.
		/// </summary>
		private ElementValue m_objectValue;
		/// <summary>
		/// Source of the method list for the selected type; null when no type is selected.
		/// </summary>
		private ObjectAlternate m_objectAlternate;

		/// <summary>
		/// Initializes a new instance of SequenceItemEditor class.
		/// </summary>
		public SequenceItemEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the unmanaged resources used by the SequenceItemEditor and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only 
		/// unmanaged resources.
		/// </param>
		protected override void Dispose( bool disposing ) 
		{
			// Detaching the handler stops a still-living value from raising events into a disposed
			// editor.
			if( disposing )
			{
				if( m_objectValue != null ) 
				{
					m_objectValue.DefinitionChanged -= new DefinitionChangeEventHandler(m_objectValue_DefinitionChanged);
				}
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Control Members
		#region Visual Studio Generated
		/// <summary>
		/// Layout comes entirely from resources; the type and method combos wire
		/// SelectedIndexChanged here, while object changes arrive through m_objectValue's
		/// DefinitionChanged event instead.
		/// </summary>
		private void InitializeComponent() 
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SequenceItemEditor));
			this.m_objectLabel = new System.Windows.Forms.Label();
			this.m_methodLabel = new System.Windows.Forms.Label();
			this.m_parametersLabel = new System.Windows.Forms.Label();
			this.m_methodComboBox = new System.Windows.Forms.ComboBox();
			this.m_objectComboBox = new ElementValueCombo();
			this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.m_typeLabel = new System.Windows.Forms.Label();
			this.m_typeComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_objectLabel
			// 
			this.m_objectLabel.AccessibleDescription = resources.GetString("m_objectLabel.AccessibleDescription");
			this.m_objectLabel.AccessibleName = resources.GetString("m_objectLabel.AccessibleName");
			this.m_objectLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_objectLabel.Anchor")));
			this.m_objectLabel.AutoSize = ((bool)(resources.GetObject("m_objectLabel.AutoSize")));
			this.m_objectLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_objectLabel.Dock")));
			this.m_objectLabel.Enabled = ((bool)(resources.GetObject("m_objectLabel.Enabled")));
			this.m_objectLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_objectLabel.Font")));
			this.m_objectLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_objectLabel.Image")));
			this.m_objectLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_objectLabel.ImageAlign")));
			this.m_objectLabel.ImageIndex = ((int)(resources.GetObject("m_objectLabel.ImageIndex")));
			this.m_objectLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_objectLabel.ImeMode")));
			this.m_objectLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_objectLabel.Location")));
			this.m_objectLabel.Name = "m_objectLabel";
			this.m_objectLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_objectLabel.RightToLeft")));
			this.m_objectLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_objectLabel.Size")));
			this.m_objectLabel.TabIndex = ((int)(resources.GetObject("m_objectLabel.TabIndex")));
			this.m_objectLabel.Text = resources.GetString("m_objectLabel.Text");
			this.m_objectLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_objectLabel.TextAlign")));
			this.m_objectLabel.Visible = ((bool)(resources.GetObject("m_objectLabel.Visible")));
			// 
			// m_methodLabel
			// 
			this.m_methodLabel.AccessibleDescription = resources.GetString("m_methodLabel.AccessibleDescription");
			this.m_methodLabel.AccessibleName = resources.GetString("m_methodLabel.AccessibleName");
			this.m_methodLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_methodLabel.Anchor")));
			this.m_methodLabel.AutoSize = ((bool)(resources.GetObject("m_methodLabel.AutoSize")));
			this.m_methodLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_methodLabel.Dock")));
			this.m_methodLabel.Enabled = ((bool)(resources.GetObject("m_methodLabel.Enabled")));
			this.m_methodLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_methodLabel.Font")));
			this.m_methodLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_methodLabel.Image")));
			this.m_methodLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_methodLabel.ImageAlign")));
			this.m_methodLabel.ImageIndex = ((int)(resources.GetObject("m_methodLabel.ImageIndex")));
			this.m_methodLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_methodLabel.ImeMode")));
			this.m_methodLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_methodLabel.Location")));
			this.m_methodLabel.Name = "m_methodLabel";
			this.m_methodLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_methodLabel.RightToLeft")));
			this.m_methodLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_methodLabel.Size")));
			this.m_methodLabel.TabIndex = ((int)(resources.GetObject("m_methodLabel.TabIndex")));
			this.m_methodLabel.Text = resources.GetString("m_methodLabel.Text");
			this.m_methodLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_methodLabel.TextAlign")));
			this.m_methodLabel.Visible = ((bool)(resources.GetObject("m_methodLabel.Visible")));
			// 
			// m_parametersLabel
			// 
			this.m_parametersLabel.AccessibleDescription = resources.GetString("m_parametersLabel.AccessibleDescription");
			this.m_parametersLabel.AccessibleName = resources.GetString("m_parametersLabel.AccessibleName");
			this.m_parametersLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_parametersLabel.Anchor")));
			this.m_parametersLabel.AutoSize = ((bool)(resources.GetObject("m_parametersLabel.AutoSize")));
			this.m_parametersLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_parametersLabel.Dock")));
			this.m_parametersLabel.Enabled = ((bool)(resources.GetObject("m_parametersLabel.Enabled")));
			this.m_parametersLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_parametersLabel.Font")));
			this.m_parametersLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_parametersLabel.Image")));
			this.m_parametersLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_parametersLabel.ImageAlign")));
			this.m_parametersLabel.ImageIndex = ((int)(resources.GetObject("m_parametersLabel.ImageIndex")));
			this.m_parametersLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_parametersLabel.ImeMode")));
			this.m_parametersLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_parametersLabel.Location")));
			this.m_parametersLabel.Name = "m_parametersLabel";
			this.m_parametersLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_parametersLabel.RightToLeft")));
			this.m_parametersLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_parametersLabel.Size")));
			this.m_parametersLabel.TabIndex = ((int)(resources.GetObject("m_parametersLabel.TabIndex")));
			this.m_parametersLabel.Text = resources.GetString("m_parametersLabel.Text");
			this.m_parametersLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_parametersLabel.TextAlign")));
			this.m_parametersLabel.Visible = ((bool)(resources.GetObject("m_parametersLabel.Visible")));
			// 
			// m_methodComboBox
			// 
			this.m_methodComboBox.AccessibleDescription = resources.GetString("m_methodComboBox.AccessibleDescription");
			this.m_methodComboBox.AccessibleName = resources.GetString("m_methodComboBox.AccessibleName");
			this.m_methodComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_methodComboBox.Anchor")));
			this.m_methodComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_methodComboBox.BackgroundImage")));
			this.m_methodComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_methodComboBox.Dock")));
			this.m_methodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_methodComboBox.Enabled = ((bool)(resources.GetObject("m_methodComboBox.Enabled")));
			this.m_methodComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_methodComboBox.Font")));
			this.m_methodComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_methodComboBox.ImeMode")));
			this.m_methodComboBox.IntegralHeight = ((bool)(resources.GetObject("m_methodComboBox.IntegralHeight")));
			this.m_methodComboBox.ItemHeight = ((int)(resources.GetObject("m_methodComboBox.ItemHeight")));
			this.m_methodComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_methodComboBox.Location")));
			this.m_methodComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_methodComboBox.MaxDropDownItems")));
			this.m_methodComboBox.MaxLength = ((int)(resources.GetObject("m_methodComboBox.MaxLength")));
			this.m_methodComboBox.Name = "m_methodComboBox";
			this.m_methodComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_methodComboBox.RightToLeft")));
			this.m_methodComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_methodComboBox.Size")));
			this.m_methodComboBox.TabIndex = ((int)(resources.GetObject("m_methodComboBox.TabIndex")));
			this.m_methodComboBox.Text = resources.GetString("m_methodComboBox.Text");
			this.m_methodComboBox.Visible = ((bool)(resources.GetObject("m_methodComboBox.Visible")));
			this.m_methodComboBox.SelectedIndexChanged += new System.EventHandler(this.m_methodComboBox_SelectedIndexChanged);
			// 
			// m_objectComboBox
			// 
			this.m_objectComboBox.AccessibleDescription = resources.GetString("m_objectComboBox.AccessibleDescription");
			this.m_objectComboBox.AccessibleName = resources.GetString("m_objectComboBox.AccessibleName");
			this.m_objectComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_objectComboBox.Anchor")));
			this.m_objectComboBox.AutoScroll = ((bool)(resources.GetObject("m_objectComboBox.AutoScroll")));
			this.m_objectComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_objectComboBox.AutoScrollMargin")));
			this.m_objectComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_objectComboBox.AutoScrollMinSize")));
			this.m_objectComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_objectComboBox.BackgroundImage")));
			this.m_objectComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_objectComboBox.Dock")));
			this.m_objectComboBox.Enabled = ((bool)(resources.GetObject("m_objectComboBox.Enabled")));
			this.m_objectComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_objectComboBox.Font")));
			this.m_objectComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_objectComboBox.ImeMode")));
			this.m_objectComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_objectComboBox.Location")));
			this.m_objectComboBox.Name = "m_objectComboBox";
			this.m_objectComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_objectComboBox.RightToLeft")));
			this.m_objectComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_objectComboBox.Size")));
			this.m_objectComboBox.TabIndex = ((int)(resources.GetObject("m_objectComboBox.TabIndex")));
			this.m_objectComboBox.Visible = ((bool)(resources.GetObject("m_objectComboBox.Visible")));
			// 
			// m_propertyGrid
			// 
			this.m_propertyGrid.AccessibleDescription = resources.GetString("m_propertyGrid.AccessibleDescription");
			this.m_propertyGrid.AccessibleName = resources.GetString("m_propertyGrid.AccessibleName");
			this.m_propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_propertyGrid.Anchor")));
			this.m_propertyGrid.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_propertyGrid.BackgroundImage")));
			this.m_propertyGrid.CommandsVisibleIfAvailable = true;
			this.m_propertyGrid.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_propertyGrid.Dock")));
			this.m_propertyGrid.Enabled = ((bool)(resources.GetObject("m_propertyGrid.Enabled")));
			this.m_propertyGrid.Font = ((System.Drawing.Font)(resources.GetObject("m_propertyGrid.Font")));
			this.m_propertyGrid.HelpVisible = ((bool)(resources.GetObject("m_propertyGrid.HelpVisible")));
			this.m_propertyGrid.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_propertyGrid.ImeMode")));
			this.m_propertyGrid.LargeButtons = false;
			this.m_propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.m_propertyGrid.Location = ((System.Drawing.Point)(resources.GetObject("m_propertyGrid.Location")));
			this.m_propertyGrid.Name = "m_propertyGrid";
			this.m_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this.m_propertyGrid.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_propertyGrid.RightToLeft")));
			this.m_propertyGrid.Size = ((System.Drawing.Size)(resources.GetObject("m_propertyGrid.Size")));
			this.m_propertyGrid.TabIndex = ((int)(resources.GetObject("m_propertyGrid.TabIndex")));
			this.m_propertyGrid.Text = resources.GetString("m_propertyGrid.Text");
			this.m_propertyGrid.ToolbarVisible = false;
			this.m_propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
			this.m_propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.m_propertyGrid.Visible = ((bool)(resources.GetObject("m_propertyGrid.Visible")));
			// 
			// m_typeLabel
			// 
			this.m_typeLabel.AccessibleDescription = resources.GetString("m_typeLabel.AccessibleDescription");
			this.m_typeLabel.AccessibleName = resources.GetString("m_typeLabel.AccessibleName");
			this.m_typeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_typeLabel.Anchor")));
			this.m_typeLabel.AutoSize = ((bool)(resources.GetObject("m_typeLabel.AutoSize")));
			this.m_typeLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_typeLabel.Dock")));
			this.m_typeLabel.Enabled = ((bool)(resources.GetObject("m_typeLabel.Enabled")));
			this.m_typeLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_typeLabel.Font")));
			this.m_typeLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_typeLabel.Image")));
			this.m_typeLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_typeLabel.ImageAlign")));
			this.m_typeLabel.ImageIndex = ((int)(resources.GetObject("m_typeLabel.ImageIndex")));
			this.m_typeLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_typeLabel.ImeMode")));
			this.m_typeLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_typeLabel.Location")));
			this.m_typeLabel.Name = "m_typeLabel";
			this.m_typeLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_typeLabel.RightToLeft")));
			this.m_typeLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_typeLabel.Size")));
			this.m_typeLabel.TabIndex = ((int)(resources.GetObject("m_typeLabel.TabIndex")));
			this.m_typeLabel.Text = resources.GetString("m_typeLabel.Text");
			this.m_typeLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_typeLabel.TextAlign")));
			this.m_typeLabel.Visible = ((bool)(resources.GetObject("m_typeLabel.Visible")));
			// 
			// m_typeComboBox
			// 
			this.m_typeComboBox.AccessibleDescription = resources.GetString("m_typeComboBox.AccessibleDescription");
			this.m_typeComboBox.AccessibleName = resources.GetString("m_typeComboBox.AccessibleName");
			this.m_typeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_typeComboBox.Anchor")));
			this.m_typeComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_typeComboBox.BackgroundImage")));
			this.m_typeComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_typeComboBox.Dock")));
			this.m_typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_typeComboBox.Enabled = ((bool)(resources.GetObject("m_typeComboBox.Enabled")));
			this.m_typeComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_typeComboBox.Font")));
			this.m_typeComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_typeComboBox.ImeMode")));
			this.m_typeComboBox.IntegralHeight = ((bool)(resources.GetObject("m_typeComboBox.IntegralHeight")));
			this.m_typeComboBox.ItemHeight = ((int)(resources.GetObject("m_typeComboBox.ItemHeight")));
			this.m_typeComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_typeComboBox.Location")));
			this.m_typeComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_typeComboBox.MaxDropDownItems")));
			this.m_typeComboBox.MaxLength = ((int)(resources.GetObject("m_typeComboBox.MaxLength")));
			this.m_typeComboBox.Name = "m_typeComboBox";
			this.m_typeComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_typeComboBox.RightToLeft")));
			this.m_typeComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_typeComboBox.Size")));
			this.m_typeComboBox.TabIndex = ((int)(resources.GetObject("m_typeComboBox.TabIndex")));
			this.m_typeComboBox.Text = resources.GetString("m_typeComboBox.Text");
			this.m_typeComboBox.Visible = ((bool)(resources.GetObject("m_typeComboBox.Visible")));
			this.m_typeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_typeComboBox_SelectedIndexChanged);
			// 
			// SequenceItemEditor
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_typeComboBox);
			this.Controls.Add(this.m_typeLabel);
			this.Controls.Add(this.m_propertyGrid);
			this.Controls.Add(this.m_objectComboBox);
			this.Controls.Add(this.m_methodComboBox);
			this.Controls.Add(this.m_parametersLabel);
			this.Controls.Add(this.m_methodLabel);
			this.Controls.Add(this.m_objectLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "SequenceItemEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.m_objectLabel, 0);
			this.Controls.SetChildIndex(this.m_methodLabel, 0);
			this.Controls.SetChildIndex(this.m_parametersLabel, 0);
			this.Controls.SetChildIndex(this.m_methodComboBox, 0);
			this.Controls.SetChildIndex(this.m_objectComboBox, 0);
			this.Controls.SetChildIndex(this.m_propertyGrid, 0);
			this.Controls.SetChildIndex(this.m_typeLabel, 0);
			this.Controls.SetChildIndex(this.m_typeComboBox, 0);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		#region Public, Override
		/// <summary>
		/// Gets a generic help topic. 
		/// </summary>
		public override string HelpHtm 
		{
			get 
			{
				return "Adding_a_Method_to_the_Sequence.htm";
			}
		}
		#endregion

		#region IVerbCommands
		/// <summary>
		/// Gets the default comment for the passed in object.
		/// </summary>
		/// <param name="kind">The kind of DefinitionContent that the definition represents.</param> 
		/// <param name="forThisObject">The object being annotated with the default comment.</param>
		/// <returns>The default comment string for the object.</returns>
		public override string GetDefaultComment(SequenceContentKind kind,
			object forThisObject) 
		{
			// Adds nothing to the base comment.
			string comment = base.GetDefaultComment(kind,forThisObject);
			return comment;
		}

		#endregion

		/// <summary>
		/// Gets and Sets the SelectedObject property.
		/// </summary>
		public override object SelectedObject 
		{
			get 
			{
				return m_seqItem;
			}
			set 
			{
				// Per-item state is reset before anything else, so every early return below leaves
				// an empty editor rather than the previous item's data.
				m_methodComboBox.Enabled = false;
				m_methodComboBox.Items.Clear();
				SetError(this, String.Empty);
				m_objectAlternate = null;
				m_interfaceTypeId = String.Empty;
				m_seqItem = null;
				m_isStaticMethod = false;

				try 
				{
					// Set inside the try so the finally clears it even when the ArgumentException
					// below is thrown.
					m_loadingItem = true;
					base.SelectedObject = value;

					if( value == null ) 
					{
						m_propertyGrid.SelectedObject = null;
						SetViewBackColor();
						m_seqItem = null;
						return;
					}

					// Without a host definition no types or references can be resolved, so the
					// grid is cleared and m_seqItem stays null.
					if( Host == null || Host.Definition == null ) 
					{
						m_propertyGrid.SelectedObject = null;
						SetViewBackColor();
						return;
					}

					if( !(value is SequenceItemDefinition ) ) 
					{
						throw new ArgumentException( "SelectedObject must be a SequenceItemDefinition" );
					}

					m_seqItem = (SequenceItemDefinition) value;

					if( m_objectValue != null ) 
					{
						m_objectValue.DefinitionChanged -= new DefinitionChangeEventHandler(m_objectValue_DefinitionChanged);
					}

					// The object choice is modelled as a string NamedValue parented to the item,
					// with undo and reference validation off; it starts empty before the handler
					// is attached.
					m_objectValue = new NamedValue();
					m_objectValue.AllowUndo = false;
					m_objectValue.Parent = m_seqItem;
				
					m_objectValue.TypeId = typeof( string ).FullName;
					m_objectValue.AllowReferenceValidation = false;
					m_objectValue.SetValue( null );
					m_objectValue.DefinitionChanged += new DefinitionChangeEventHandler(m_objectValue_DefinitionChanged);
					// Needs m_seqItem set; if only one type is found it is auto-selected, which
					// runs the type handler while loading.
					FillTypeComboBoxDropDown();

					if( m_seqItem.MethodCall != null && 
						m_seqItem.MethodCall.InterfaceId != null && m_seqItem.MethodCall.InterfaceId.Length > 0 ) 
					{
						// A stored interface missing from the list is registered with the host and
						// the list rebuilt; when a host object is set the list ignores type
						// alternates, so index can remain -1 and clear the selection.
						int index = FindTypeIndex( m_seqItem.MethodCall.InterfaceId );
						if( index < 0 && Host != null ) 
						{
							Host.AddTypeAlternate( m_seqItem.MethodCall.InterfaceId, string.Empty );
							FillTypeComboBoxDropDown();
							index = FindTypeIndex( m_seqItem.MethodCall.InterfaceId );
						}
						// Fires the type handler, which builds the alternate and fills methods,
						// matching the kept MethodCall.
						m_typeComboBox.SelectedIndex = index;
					} 
					else 
					{
						m_typeComboBox.SelectedIndex = -1;
					}
					if( m_seqItem.HostObject != null && m_seqItem.HostObject.Length > 0 ) 
					{
						// May raise DefinitionChanged; the handler ignores it because
						// m_loadingItem is still true.
						m_objectValue.SetReference( Host.Definition, m_seqItem.HostObject, ReferenceDirection.InOut );
					}
					m_objectComboBox.ElementValue = m_objectValue;
					UpdatePropertyGrid();
					UpdateEnables();
				}
				finally 
				{
					m_loadingItem = false;
				}
			}
		}

		/// <summary>
		/// This method is called when read only value is changed.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			// Invalidate repaints the grid so its new back color shows at once.
			m_methodComboBox.Enabled = !ReadOnly;
			m_objectComboBox.Enabled = !ReadOnly;
			m_typeComboBox.Enabled = !ReadOnly;
			m_propertyGrid.Enabled = !ReadOnly;
			m_propertyGrid.Invalidate();
			SetViewBackColor();
		}

		#region Private Implementation
		private void SetViewBackColor() 
		{
			// When I (the editor) am disabled or no selected object, set the property grid back color
			// to the color of my background. Otherwise set it to Window (usually white);
			if( ReadOnly || m_propertyGrid.SelectedObject == null ) 
			{
				m_propertyGrid.ViewBackColor = BackColor;
			}
			else 
			{
				m_propertyGrid.ViewBackColor = SystemColors.Window;
			}
		}

		/// <summary>
		/// Linear search by exact TypeId; returns -1 when no entry matches.
		/// </summary>
		private int FindTypeIndex( string typeId ) 
		{
			for( int count = 0; count < m_typeComboBox.Items.Count; count++ ) 
			{
				TypeDropDownItem item = m_typeComboBox.Items[count] as TypeDropDownItem;
				if( item != null && typeId == item.TypeId ) 
				{
					return count;
				}
			}
			return -1;
		}

		/// <summary>
		/// With no host object the list offers classes with static methods; otherwise it offers the
		/// object's own type and interfaces. If nothing is found, the item's stored interface is
		/// added so an existing call still shows its type. A single entry is selected
		/// automatically.
		/// </summary>
		private void FillTypeComboBoxDropDown() 
		{
			m_typeComboBox.Items.Clear();
			if( m_seqItem.HostObject == null || m_seqItem.HostObject.Length == 0 ) 
			{
				AddClassesWithStaticMethods();
			} 
			else 
			{
				AddObjectInterfaces( m_seqItem.HostObject );
			}

			if( m_typeComboBox.Items.Count == 0 && m_seqItem.MethodCall != null &&
				m_seqItem.MethodCall.InterfaceId != null && m_seqItem.MethodCall.InterfaceId.Length > 0 ) 
			{
				TypeDropDownItem item = new TypeDropDownItem( m_seqItem.MethodCall.InterfaceId );
				m_typeComboBox.Items.Add( item );
			}
			if( m_typeComboBox.Items.Count == 1 ) 
			{
				m_typeComboBox.SelectedIndex = 0;
			}
		}

		private void AddClassesWithStaticMethods() 
		{
			if( Host == null ) 
			{
				return;
			}

			// InterfaceId takes precedence over ClassId; types that do not resolve or have no
			// static methods are skipped.
			for( int count = 0; count < Host.GetTypeAlternatesCount(); count++ ) 
			{
				TypeAlternate item = Host.GetTypeAlternate( count );
				string typeId = item.ClassId;
				if( item.InterfaceId != null && item.InterfaceId.Length > 0 ) 
				{
					typeId = item.InterfaceId;
				}

				Type type = SequenceDefinition.GetType( typeId );
				if( type != null && ObjectAlternate.HasStaticMethods( type ) ) 
				{
					TypeDropDownItem typeDropDownItem = new TypeDropDownItem( typeId );
					m_typeComboBox.Items.Add( typeDropDownItem );
				}
			}
		}

		private void AddObjectInterfaces( string hostObject ) 
		{
			if( Host == null || Host.Definition == null ) 
			{
				return;
			}

			// Find the runtime type of the object.
			Type typeOfHostObject = Host.Definition.Builder.FindReferenceType( m_seqItem, hostObject );
			// An unresolved reference leaves the list empty, so the caller's fallback entry
			// applies.
			if( typeOfHostObject == null ) 
			{
				return;
			}

			// Add the object's own type first.
			TypeDropDownItem item = new TypeDropDownItem( typeOfHostObject.FullName );
			m_typeComboBox.Items.Add( item );

			// Add the object's interfaces that have methods or static methods.
			Type[] ifaces = typeOfHostObject.GetInterfaces();
			if( ifaces != null && ifaces.Length > 0 ) 
			{
				foreach( Type iface in ifaces ) 
				{
					// Interfaces excluded by the host, or with neither instance nor static
					// methods, are skipped.
					if( SequenceHost.ExcludeType( iface) ) 
					{
						continue;
					}

					if( !ObjectAlternate.HasMethods( iface ) &&
						!ObjectAlternate.HasStaticMethods( iface ) ) 
					{
						continue;
					}

					item = new TypeDropDownItem( iface.FullName );
					m_typeComboBox.Items.Add( item );
				}
			}
		}

		private void FillMethodComboBoxDropDown() 
		{
			m_methodComboBox.Items.Clear();
			if( m_objectAlternate == null ) 
			{
				m_methodComboBox.Enabled = false;
				m_methodComboBox.Text = string.Empty;
				return;
			}

			int count = 0;
			// Combo positions equal the alternate's method indexes; the method handler relies on
			// this when it reads GetMethodInfo(SelectedIndex).
			if( m_objectAlternate.Name.Length == 0 ) 
			{
				m_isStaticMethod = true;
				count = m_objectAlternate.GetStaticMethodCount();
			} 
			else 
			{
				m_isStaticMethod = false;
				count = m_objectAlternate.GetMethodCount();
			}
			m_methodComboBox.Enabled = !ReadOnly && (count > 0);
			if( count == 0 ) 
			{
				m_methodComboBox.Text = string.Empty;
			}
			for( int index = 0; index < count; index++ ) 
			{
				MethodBase methodInfo = null;
				if( m_isStaticMethod ) 
				{
					methodInfo = m_objectAlternate.GetStaticMethodInfo( index );
				} 
				else 
				{
					methodInfo = m_objectAlternate.GetMethodInfo( index );
				}
				m_methodComboBox.Items.Add( m_objectAlternate.MethodLabel( methodInfo ) );
			}

			// An existing call is matched by label. If no label matches and the item can update
			// its call, the user is asked; OK updates the call and retries the match, while Cancel
			// leaves nothing selected.
			if( m_seqItem.MethodCall != null ) 
			{
				int methodIndex = FindMethodIndex( m_seqItem.MethodCall );
				if( methodIndex >= 0 ) 
				{
					m_methodComboBox.SelectedIndex = methodIndex;
				} 
				else if( m_seqItem.CanUpdateMethodCall() ) 
				{
					DialogResult result = MessageBox.Show(this, 
						string.Format( SR.GetString("MethodCallMismatch") ) , 
						SR.GetString("MethodCallError" ) ,
						MessageBoxButtons.OKCancel, 
						MessageBoxIcon.Exclamation);
					if( result == DialogResult.OK ) 
					{
						m_seqItem.UpdateMethodCall();
						methodIndex = FindMethodIndex( m_seqItem.MethodCall );
						if( methodIndex >= 0 ) 
						{
							m_methodComboBox.SelectedIndex = methodIndex;
						}
					}
				}
			} 
			else if( count == 1 ) 
			{
				m_methodComboBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Builds "Name(T1, T2)" from short parameter type names, skipping a first parameter whose
		/// name ends in "_Return". For example, a return parameter followed by "Ns.Outer+Inner"
		/// gives "Name(Inner)": the text after the last '.' is "Outer+Inner", then the text after
		/// '+' is kept. The label must equal the combo text exactly to match.
		/// </summary>
		private int FindMethodIndex( MethodCallDefinition methodCall ) 
		{
			if( methodCall == null ) 
			{
				return -1;
			}

			// If method has a return which is always parameter 0.
			string label = methodCall.MethodName + "(";
			int startIndex = 0;
			if( methodCall.Parameters != null ) 
			{
				if( methodCall.Parameters.Count > 0 && methodCall.Parameters[0].Name.EndsWith( "_Return" ) ) 
				{
					startIndex = 1;
				}
				for( int index = startIndex; index < methodCall.Parameters.Count; index++ ) 
				{
					if( !label.EndsWith( "(" ) ) 
					{
						label += ", ";
					}

					string paramType = methodCall.Parameters[index].TypeId;
					paramType = paramType.Substring( paramType.LastIndexOf( '.' ) + 1);
					if( paramType.IndexOf( '+') > 0 ) 
					{
						paramType = paramType.Substring( paramType.LastIndexOf( '+' ) + 1 );
					}
					label += paramType;
				}
			}
			label += ")";

			for( int index = 0; index < m_methodComboBox.Items.Count; index++ ) 
			{
				string text = m_methodComboBox.Items[index].ToString();
				if( label == text ) 
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Cuts from the last '(' to the end, so "Run(Int32)" gives "Run".
		/// </summary>
		private string RemoveParameters( string methodName ) 
		{
			int firstParen = methodName.LastIndexOf( "(" );
			return methodName.Remove( firstParen , methodName.Length - firstParen );
		}

		private void UpdateEnables() 
		{
			m_objectComboBox.Enabled = !ReadOnly;
			m_typeComboBox.Enabled = !ReadOnly;
			// Enabled only when there is an alternate and at least one method to choose.
			m_methodComboBox.Enabled = !ReadOnly && m_objectAlternate != null && 
				m_methodComboBox.Items.Count > 0;
			m_propertyGrid.Enabled = !ReadOnly;
		}

		private void UpdatePropertyGrid() 
		{
			if( m_seqItem == null || m_seqItem.MethodCall == null ||
				m_seqItem.MethodCall.Parameters == null || m_seqItem.MethodCall.Parameters.Count == 0 ) 
			{
				m_propertyGrid.SelectedObject = null;
				SetViewBackColor();
				return;
			}

			// The grid edits the Parameters collection itself, so changes go directly into the
			// item's method call.
			m_propertyGrid.SelectedObject = m_seqItem.MethodCall.Parameters;
			SetViewBackColor();
		}
		#endregion

		#region Control Event Handlers
		private void m_methodComboBox_SelectedIndexChanged(object sender, 
			System.EventArgs e) 
		{
			if( Host == null || Host.Definition == null ) 
			{
				return;
			}

			// Returns when the selection already matches the current call; this is what stops
			// programmatic selection during loading from replacing the call and its parameter
			// values.
			int methodIndex = FindMethodIndex( m_seqItem.MethodCall );
			if( methodIndex == m_methodComboBox.SelectedIndex ) 
			{
				return;
			}

			Type type = SequenceDefinition.GetType( m_interfaceTypeId );
			if( type == null ) 
			{
				return;
			}
			
			MethodBase minfo = null;
			Type retType = null;

			// The static or instance choice follows HostObject emptiness, which matches the
			// alternate, whose Name was copied from HostObject.
			if( m_seqItem.HostObject == null || m_seqItem.HostObject.Length == 0 ) 
			{
				minfo = m_objectAlternate.GetStaticMethodInfo( m_methodComboBox.SelectedIndex );
				retType = m_objectAlternate.GetStaticMethodReturnType( m_methodComboBox.SelectedIndex );
			} 
			else 
			{ 
				minfo = m_objectAlternate.GetMethodInfo( m_methodComboBox.SelectedIndex );
				retType = m_objectAlternate.GetMethodReturnType( m_methodComboBox.SelectedIndex );
			}
			if( minfo == null ) 
			{
				return;
			}

			m_seqItem.MethodCall = 
				Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition( 
				m_objectAlternate.TypeId , minfo, retType );
			if( m_seqItem.MethodCall == null ) 
			{
				return;
			}
			if( retType != null && retType != typeof( void ) ) 
			{
				// The return type and each parameter type are registered as host type alternates,
				// which AddClassesWithStaticMethods later reads.
				Host.AddTypeAlternate( retType.FullName , string.Empty );
			}
			ParameterInfo[] parameters = minfo.GetParameters();
			foreach( ParameterInfo info in parameters ) 
			{
				Host.AddTypeAlternate( info.ParameterType.FullName, string.Empty );
			}

			UpdatePropertyGrid();
			UpdateEnables();
		}

		private void m_typeComboBox_SelectedIndexChanged(object sender,
			System.EventArgs e) 
		{
			// A null selection drops the alternate and, outside loading, the call; it also empties
			// the method list.
			TypeDropDownItem item = m_typeComboBox.SelectedItem as TypeDropDownItem;
			if( item == null ) 
			{
				m_interfaceTypeId = String.Empty;
				m_objectAlternate = null;
				if( !m_loadingItem ) 
				{
					m_seqItem.MethodCall = null;
				}
				FillMethodComboBoxDropDown();
				return;
			}

			// Selecting a new type id discards the call outside loading and builds an alternate
			// named after the host object; an empty name makes the method list show static
			// methods.
			if( item.TypeId != m_interfaceTypeId ) 
			{
				m_interfaceTypeId = item.TypeId;
				if( !m_loadingItem ) 
				{
					m_seqItem.MethodCall = null;
				}
				m_objectAlternate = new ObjectAlternate();
				m_objectAlternate.TypeId = m_interfaceTypeId;
				m_objectAlternate.Name = m_seqItem.HostObject;
				FillMethodComboBoxDropDown();
			}
		}
		#endregion

		#region ElementValue Event Handler
		private void m_objectValue_DefinitionChanged(object sender, 
			DefinitionChangeEventArgs data) 
		{
			if( Host == null || Host.Definition == null ) 
			{
				return;
			}

			// Check to see then value is different than the original because we're called EVERY time
			// the element value edit box loses the focus.
			if( !m_loadingItem &&
				((string)m_objectValue.GetValue() != m_seqItem.HostObject) ) 
			{
				m_seqItem.MethodCall = null;
				m_interfaceTypeId = string.Empty;
				m_objectAlternate = null;
				m_seqItem.HostObject = m_objectValue.GetValue() as string;
				SetError(this, String.Empty);
				m_typeComboBox.SelectedIndex = -1;
				FillTypeComboBoxDropDown();
				UpdatePropertyGrid();
				UpdateEnables();
			}
		}
		#endregion
	}
}
