/*
 * Edits one PropertyDefinition of a sequence definition through a WinForms panel of combo boxes
 * and buttons. Assigning SelectedObject loads the property's access, type and unit into the
 * controls, and each control's event handler writes the user's change straight back into that
 * PropertyDefinition. Adding a property takes two calls in order: CreateNewSelectedObject builds
 * an unattached String property, and InsertSelectedObject later names it, places it in the
 * definition's property list and may add a creation item. Type choices come from the Host's type
 * alternates list, and UpdateEnables decides which value, array and unit controls apply to the
 * chosen type. Changes that alter the property's summary text raise OnValidationRequested.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ResultsManagement;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Editor for a property of the sequence definition.
	/// </summary>
	public class PropertyEditor : Editor
	{
		// Do not localize this string
		private const string s_noUnits = "<NoUnits>";

		/// <summary>
		/// The property being edited; the SelectedObject setter and UpdateEnables return early when
		/// it is null.
		/// </summary>
		private PropertyDefinition m_propertyDefinition;
		/// <summary>
		/// True only while CreateNewSelectedObject assigns SelectedObject, so UpdateEnables keeps
		/// the current-value box disabled for a property not yet in the definition.
		/// </summary>
		private bool m_isNewObject = false;
		private System.Windows.Forms.ComboBox m_accessComboBox;
		private System.Windows.Forms.ComboBox m_typeComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label m_currentLabel;
		private System.Windows.Forms.ComboBox m_defaultComboBox;
		private System.Windows.Forms.ComboBox m_currentComboBox;
		private System.Windows.Forms.Label m_defaultLabel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button m_editDefaultButton;
		private System.Windows.Forms.Button m_editCurrentButton;
		private System.Windows.Forms.Button m_findTypeButton;
		private System.Windows.Forms.Label m_valuesLabel;
		private System.Windows.Forms.ComboBox m_unitsComboBox;
		private System.Windows.Forms.Label m_unitsLabel;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// A standard constructor
		/// </summary>
		public PropertyEditor()
		{
			// Must run first, since the fill methods below add items to combo boxes created here.
			InitializeComponent();

			// Access names and units are filled once, while the type list is refilled on each
			// selection and drop-down because the alternates list can grow.
			FillAccessComboBox();
			FillUnitsComboBox();
		}

		/// <summary>
		/// The standard Disposer
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout, text and accessibility values are read from the resource set under keys built
		/// from each control's name. The event wiring here links every handler below to its
		/// control.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertyEditor));
			this.m_accessComboBox = new System.Windows.Forms.ComboBox();
			this.m_typeComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.m_defaultLabel = new System.Windows.Forms.Label();
			this.m_currentLabel = new System.Windows.Forms.Label();
			this.m_defaultComboBox = new System.Windows.Forms.ComboBox();
			this.m_currentComboBox = new System.Windows.Forms.ComboBox();
			this.m_unitsLabel = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_editDefaultButton = new System.Windows.Forms.Button();
			this.m_editCurrentButton = new System.Windows.Forms.Button();
			this.m_findTypeButton = new System.Windows.Forms.Button();
			this.m_valuesLabel = new System.Windows.Forms.Label();
			this.m_unitsComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// m_accessComboBox
			// 
			this.m_accessComboBox.AccessibleDescription = resources.GetString("m_accessComboBox.AccessibleDescription");
			this.m_accessComboBox.AccessibleName = resources.GetString("m_accessComboBox.AccessibleName");
			this.m_accessComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_accessComboBox.Anchor")));
			this.m_accessComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_accessComboBox.BackgroundImage")));
			this.m_accessComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_accessComboBox.Dock")));
			this.m_accessComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_accessComboBox.Enabled = ((bool)(resources.GetObject("m_accessComboBox.Enabled")));
			this.m_accessComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_accessComboBox.Font")));
			this.m_accessComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_accessComboBox.ImeMode")));
			this.m_accessComboBox.IntegralHeight = ((bool)(resources.GetObject("m_accessComboBox.IntegralHeight")));
			this.m_accessComboBox.ItemHeight = ((int)(resources.GetObject("m_accessComboBox.ItemHeight")));
			this.m_accessComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_accessComboBox.Location")));
			this.m_accessComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_accessComboBox.MaxDropDownItems")));
			this.m_accessComboBox.MaxLength = ((int)(resources.GetObject("m_accessComboBox.MaxLength")));
			this.m_accessComboBox.Name = "m_accessComboBox";
			this.m_accessComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_accessComboBox.RightToLeft")));
			this.m_accessComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_accessComboBox.Size")));
			this.m_accessComboBox.TabIndex = ((int)(resources.GetObject("m_accessComboBox.TabIndex")));
			this.m_accessComboBox.Text = resources.GetString("m_accessComboBox.Text");
			this.m_accessComboBox.Visible = ((bool)(resources.GetObject("m_accessComboBox.Visible")));
			this.m_accessComboBox.SelectedIndexChanged += new System.EventHandler(this.m_accessComboBox_SelectedIndexChanged);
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
			this.m_typeComboBox.DropDown += new System.EventHandler(this.m_typeComboBox_DropDown);
			this.m_typeComboBox.SelectedIndexChanged += new System.EventHandler(this.m_typeComboBox_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AccessibleDescription = resources.GetString("label1.AccessibleDescription");
			this.label1.AccessibleName = resources.GetString("label1.AccessibleName");
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label1.Anchor")));
			this.label1.AutoSize = ((bool)(resources.GetObject("label1.AutoSize")));
			this.label1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label1.Dock")));
			this.label1.Enabled = ((bool)(resources.GetObject("label1.Enabled")));
			this.label1.Font = ((System.Drawing.Font)(resources.GetObject("label1.Font")));
			this.label1.Image = ((System.Drawing.Image)(resources.GetObject("label1.Image")));
			this.label1.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.ImageAlign")));
			this.label1.ImageIndex = ((int)(resources.GetObject("label1.ImageIndex")));
			this.label1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label1.ImeMode")));
			this.label1.Location = ((System.Drawing.Point)(resources.GetObject("label1.Location")));
			this.label1.Name = "label1";
			this.label1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label1.RightToLeft")));
			this.label1.Size = ((System.Drawing.Size)(resources.GetObject("label1.Size")));
			this.label1.TabIndex = ((int)(resources.GetObject("label1.TabIndex")));
			this.label1.Text = resources.GetString("label1.Text");
			this.label1.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label1.TextAlign")));
			this.label1.Visible = ((bool)(resources.GetObject("label1.Visible")));
			// 
			// label2
			// 
			this.label2.AccessibleDescription = resources.GetString("label2.AccessibleDescription");
			this.label2.AccessibleName = resources.GetString("label2.AccessibleName");
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("label2.Anchor")));
			this.label2.AutoSize = ((bool)(resources.GetObject("label2.AutoSize")));
			this.label2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("label2.Dock")));
			this.label2.Enabled = ((bool)(resources.GetObject("label2.Enabled")));
			this.label2.Font = ((System.Drawing.Font)(resources.GetObject("label2.Font")));
			this.label2.Image = ((System.Drawing.Image)(resources.GetObject("label2.Image")));
			this.label2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.ImageAlign")));
			this.label2.ImageIndex = ((int)(resources.GetObject("label2.ImageIndex")));
			this.label2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("label2.ImeMode")));
			this.label2.Location = ((System.Drawing.Point)(resources.GetObject("label2.Location")));
			this.label2.Name = "label2";
			this.label2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("label2.RightToLeft")));
			this.label2.Size = ((System.Drawing.Size)(resources.GetObject("label2.Size")));
			this.label2.TabIndex = ((int)(resources.GetObject("label2.TabIndex")));
			this.label2.Text = resources.GetString("label2.Text");
			this.label2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("label2.TextAlign")));
			this.label2.Visible = ((bool)(resources.GetObject("label2.Visible")));
			// 
			// m_defaultLabel
			// 
			this.m_defaultLabel.AccessibleDescription = resources.GetString("m_defaultLabel.AccessibleDescription");
			this.m_defaultLabel.AccessibleName = resources.GetString("m_defaultLabel.AccessibleName");
			this.m_defaultLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_defaultLabel.Anchor")));
			this.m_defaultLabel.AutoSize = ((bool)(resources.GetObject("m_defaultLabel.AutoSize")));
			this.m_defaultLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_defaultLabel.Dock")));
			this.m_defaultLabel.Enabled = ((bool)(resources.GetObject("m_defaultLabel.Enabled")));
			this.m_defaultLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_defaultLabel.Font")));
			this.m_defaultLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_defaultLabel.Image")));
			this.m_defaultLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_defaultLabel.ImageAlign")));
			this.m_defaultLabel.ImageIndex = ((int)(resources.GetObject("m_defaultLabel.ImageIndex")));
			this.m_defaultLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_defaultLabel.ImeMode")));
			this.m_defaultLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_defaultLabel.Location")));
			this.m_defaultLabel.Name = "m_defaultLabel";
			this.m_defaultLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_defaultLabel.RightToLeft")));
			this.m_defaultLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_defaultLabel.Size")));
			this.m_defaultLabel.TabIndex = ((int)(resources.GetObject("m_defaultLabel.TabIndex")));
			this.m_defaultLabel.Text = resources.GetString("m_defaultLabel.Text");
			this.m_defaultLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_defaultLabel.TextAlign")));
			this.m_defaultLabel.Visible = ((bool)(resources.GetObject("m_defaultLabel.Visible")));
			// 
			// m_currentLabel
			// 
			this.m_currentLabel.AccessibleDescription = resources.GetString("m_currentLabel.AccessibleDescription");
			this.m_currentLabel.AccessibleName = resources.GetString("m_currentLabel.AccessibleName");
			this.m_currentLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_currentLabel.Anchor")));
			this.m_currentLabel.AutoSize = ((bool)(resources.GetObject("m_currentLabel.AutoSize")));
			this.m_currentLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_currentLabel.Dock")));
			this.m_currentLabel.Enabled = ((bool)(resources.GetObject("m_currentLabel.Enabled")));
			this.m_currentLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_currentLabel.Font")));
			this.m_currentLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_currentLabel.Image")));
			this.m_currentLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_currentLabel.ImageAlign")));
			this.m_currentLabel.ImageIndex = ((int)(resources.GetObject("m_currentLabel.ImageIndex")));
			this.m_currentLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_currentLabel.ImeMode")));
			this.m_currentLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_currentLabel.Location")));
			this.m_currentLabel.Name = "m_currentLabel";
			this.m_currentLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_currentLabel.RightToLeft")));
			this.m_currentLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_currentLabel.Size")));
			this.m_currentLabel.TabIndex = ((int)(resources.GetObject("m_currentLabel.TabIndex")));
			this.m_currentLabel.Text = resources.GetString("m_currentLabel.Text");
			this.m_currentLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_currentLabel.TextAlign")));
			this.m_currentLabel.Visible = ((bool)(resources.GetObject("m_currentLabel.Visible")));
			// 
			// m_defaultComboBox
			// 
			this.m_defaultComboBox.AccessibleDescription = resources.GetString("m_defaultComboBox.AccessibleDescription");
			this.m_defaultComboBox.AccessibleName = resources.GetString("m_defaultComboBox.AccessibleName");
			this.m_defaultComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_defaultComboBox.Anchor")));
			this.m_defaultComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_defaultComboBox.BackgroundImage")));
			this.m_defaultComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_defaultComboBox.Dock")));
			this.m_defaultComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.m_defaultComboBox.Enabled = ((bool)(resources.GetObject("m_defaultComboBox.Enabled")));
			this.m_defaultComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_defaultComboBox.Font")));
			this.m_defaultComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_defaultComboBox.ImeMode")));
			this.m_defaultComboBox.IntegralHeight = ((bool)(resources.GetObject("m_defaultComboBox.IntegralHeight")));
			this.m_defaultComboBox.ItemHeight = ((int)(resources.GetObject("m_defaultComboBox.ItemHeight")));
			this.m_defaultComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_defaultComboBox.Location")));
			this.m_defaultComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_defaultComboBox.MaxDropDownItems")));
			this.m_defaultComboBox.MaxLength = ((int)(resources.GetObject("m_defaultComboBox.MaxLength")));
			this.m_defaultComboBox.Name = "m_defaultComboBox";
			this.m_defaultComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_defaultComboBox.RightToLeft")));
			this.m_defaultComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_defaultComboBox.Size")));
			this.m_defaultComboBox.TabIndex = ((int)(resources.GetObject("m_defaultComboBox.TabIndex")));
			this.m_defaultComboBox.Text = resources.GetString("m_defaultComboBox.Text");
			this.m_defaultComboBox.Visible = ((bool)(resources.GetObject("m_defaultComboBox.Visible")));
			this.m_defaultComboBox.Leave += new System.EventHandler(this.m_defaultComboBox_Leave);
			// 
			// m_currentComboBox
			// 
			this.m_currentComboBox.AccessibleDescription = resources.GetString("m_currentComboBox.AccessibleDescription");
			this.m_currentComboBox.AccessibleName = resources.GetString("m_currentComboBox.AccessibleName");
			this.m_currentComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_currentComboBox.Anchor")));
			this.m_currentComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_currentComboBox.BackgroundImage")));
			this.m_currentComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_currentComboBox.Dock")));
			this.m_currentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.m_currentComboBox.Enabled = ((bool)(resources.GetObject("m_currentComboBox.Enabled")));
			this.m_currentComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_currentComboBox.Font")));
			this.m_currentComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_currentComboBox.ImeMode")));
			this.m_currentComboBox.IntegralHeight = ((bool)(resources.GetObject("m_currentComboBox.IntegralHeight")));
			this.m_currentComboBox.ItemHeight = ((int)(resources.GetObject("m_currentComboBox.ItemHeight")));
			this.m_currentComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_currentComboBox.Location")));
			this.m_currentComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_currentComboBox.MaxDropDownItems")));
			this.m_currentComboBox.MaxLength = ((int)(resources.GetObject("m_currentComboBox.MaxLength")));
			this.m_currentComboBox.Name = "m_currentComboBox";
			this.m_currentComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_currentComboBox.RightToLeft")));
			this.m_currentComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_currentComboBox.Size")));
			this.m_currentComboBox.TabIndex = ((int)(resources.GetObject("m_currentComboBox.TabIndex")));
			this.m_currentComboBox.Text = resources.GetString("m_currentComboBox.Text");
			this.m_currentComboBox.Visible = ((bool)(resources.GetObject("m_currentComboBox.Visible")));
			this.m_currentComboBox.Leave += new System.EventHandler(this.m_currentComboBox_Leave);
			// 
			// m_unitsLabel
			// 
			this.m_unitsLabel.AccessibleDescription = resources.GetString("m_unitsLabel.AccessibleDescription");
			this.m_unitsLabel.AccessibleName = resources.GetString("m_unitsLabel.AccessibleName");
			this.m_unitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_unitsLabel.Anchor")));
			this.m_unitsLabel.AutoSize = ((bool)(resources.GetObject("m_unitsLabel.AutoSize")));
			this.m_unitsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_unitsLabel.Dock")));
			this.m_unitsLabel.Enabled = ((bool)(resources.GetObject("m_unitsLabel.Enabled")));
			this.m_unitsLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_unitsLabel.Font")));
			this.m_unitsLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_unitsLabel.Image")));
			this.m_unitsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_unitsLabel.ImageAlign")));
			this.m_unitsLabel.ImageIndex = ((int)(resources.GetObject("m_unitsLabel.ImageIndex")));
			this.m_unitsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_unitsLabel.ImeMode")));
			this.m_unitsLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_unitsLabel.Location")));
			this.m_unitsLabel.Name = "m_unitsLabel";
			this.m_unitsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_unitsLabel.RightToLeft")));
			this.m_unitsLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_unitsLabel.Size")));
			this.m_unitsLabel.TabIndex = ((int)(resources.GetObject("m_unitsLabel.TabIndex")));
			this.m_unitsLabel.Text = resources.GetString("m_unitsLabel.Text");
			this.m_unitsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_unitsLabel.TextAlign")));
			this.m_unitsLabel.Visible = ((bool)(resources.GetObject("m_unitsLabel.Visible")));
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
			this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
			this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
			this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
			this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
			this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
			this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
			this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
			this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
			this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = resources.GetString("groupBox1.Text");
			this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
			// 
			// m_editDefaultButton
			// 
			this.m_editDefaultButton.AccessibleDescription = resources.GetString("m_editDefaultButton.AccessibleDescription");
			this.m_editDefaultButton.AccessibleName = resources.GetString("m_editDefaultButton.AccessibleName");
			this.m_editDefaultButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_editDefaultButton.Anchor")));
			this.m_editDefaultButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_editDefaultButton.BackgroundImage")));
			this.m_editDefaultButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_editDefaultButton.Dock")));
			this.m_editDefaultButton.Enabled = ((bool)(resources.GetObject("m_editDefaultButton.Enabled")));
			this.m_editDefaultButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_editDefaultButton.FlatStyle")));
			this.m_editDefaultButton.Font = ((System.Drawing.Font)(resources.GetObject("m_editDefaultButton.Font")));
			this.m_editDefaultButton.Image = ((System.Drawing.Image)(resources.GetObject("m_editDefaultButton.Image")));
			this.m_editDefaultButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_editDefaultButton.ImageAlign")));
			this.m_editDefaultButton.ImageIndex = ((int)(resources.GetObject("m_editDefaultButton.ImageIndex")));
			this.m_editDefaultButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_editDefaultButton.ImeMode")));
			this.m_editDefaultButton.Location = ((System.Drawing.Point)(resources.GetObject("m_editDefaultButton.Location")));
			this.m_editDefaultButton.Name = "m_editDefaultButton";
			this.m_editDefaultButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_editDefaultButton.RightToLeft")));
			this.m_editDefaultButton.Size = ((System.Drawing.Size)(resources.GetObject("m_editDefaultButton.Size")));
			this.m_editDefaultButton.TabIndex = ((int)(resources.GetObject("m_editDefaultButton.TabIndex")));
			this.m_editDefaultButton.Text = resources.GetString("m_editDefaultButton.Text");
			this.m_editDefaultButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_editDefaultButton.TextAlign")));
			this.m_editDefaultButton.Visible = ((bool)(resources.GetObject("m_editDefaultButton.Visible")));
			this.m_editDefaultButton.Click += new System.EventHandler(this.m_editDefaultButton_Click);
			// 
			// m_editCurrentButton
			// 
			this.m_editCurrentButton.AccessibleDescription = resources.GetString("m_editCurrentButton.AccessibleDescription");
			this.m_editCurrentButton.AccessibleName = resources.GetString("m_editCurrentButton.AccessibleName");
			this.m_editCurrentButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_editCurrentButton.Anchor")));
			this.m_editCurrentButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_editCurrentButton.BackgroundImage")));
			this.m_editCurrentButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_editCurrentButton.Dock")));
			this.m_editCurrentButton.Enabled = ((bool)(resources.GetObject("m_editCurrentButton.Enabled")));
			this.m_editCurrentButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_editCurrentButton.FlatStyle")));
			this.m_editCurrentButton.Font = ((System.Drawing.Font)(resources.GetObject("m_editCurrentButton.Font")));
			this.m_editCurrentButton.Image = ((System.Drawing.Image)(resources.GetObject("m_editCurrentButton.Image")));
			this.m_editCurrentButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_editCurrentButton.ImageAlign")));
			this.m_editCurrentButton.ImageIndex = ((int)(resources.GetObject("m_editCurrentButton.ImageIndex")));
			this.m_editCurrentButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_editCurrentButton.ImeMode")));
			this.m_editCurrentButton.Location = ((System.Drawing.Point)(resources.GetObject("m_editCurrentButton.Location")));
			this.m_editCurrentButton.Name = "m_editCurrentButton";
			this.m_editCurrentButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_editCurrentButton.RightToLeft")));
			this.m_editCurrentButton.Size = ((System.Drawing.Size)(resources.GetObject("m_editCurrentButton.Size")));
			this.m_editCurrentButton.TabIndex = ((int)(resources.GetObject("m_editCurrentButton.TabIndex")));
			this.m_editCurrentButton.Text = resources.GetString("m_editCurrentButton.Text");
			this.m_editCurrentButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_editCurrentButton.TextAlign")));
			this.m_editCurrentButton.Visible = ((bool)(resources.GetObject("m_editCurrentButton.Visible")));
			this.m_editCurrentButton.Click += new System.EventHandler(this.m_editCurrentButton_Click);
			// 
			// m_findTypeButton
			// 
			this.m_findTypeButton.AccessibleDescription = resources.GetString("m_findTypeButton.AccessibleDescription");
			this.m_findTypeButton.AccessibleName = resources.GetString("m_findTypeButton.AccessibleName");
			this.m_findTypeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_findTypeButton.Anchor")));
			this.m_findTypeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_findTypeButton.BackgroundImage")));
			this.m_findTypeButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_findTypeButton.Dock")));
			this.m_findTypeButton.Enabled = ((bool)(resources.GetObject("m_findTypeButton.Enabled")));
			this.m_findTypeButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_findTypeButton.FlatStyle")));
			this.m_findTypeButton.Font = ((System.Drawing.Font)(resources.GetObject("m_findTypeButton.Font")));
			this.m_findTypeButton.Image = ((System.Drawing.Image)(resources.GetObject("m_findTypeButton.Image")));
			this.m_findTypeButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_findTypeButton.ImageAlign")));
			this.m_findTypeButton.ImageIndex = ((int)(resources.GetObject("m_findTypeButton.ImageIndex")));
			this.m_findTypeButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_findTypeButton.ImeMode")));
			this.m_findTypeButton.Location = ((System.Drawing.Point)(resources.GetObject("m_findTypeButton.Location")));
			this.m_findTypeButton.Name = "m_findTypeButton";
			this.m_findTypeButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_findTypeButton.RightToLeft")));
			this.m_findTypeButton.Size = ((System.Drawing.Size)(resources.GetObject("m_findTypeButton.Size")));
			this.m_findTypeButton.TabIndex = ((int)(resources.GetObject("m_findTypeButton.TabIndex")));
			this.m_findTypeButton.Text = resources.GetString("m_findTypeButton.Text");
			this.m_findTypeButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_findTypeButton.TextAlign")));
			this.m_findTypeButton.Visible = ((bool)(resources.GetObject("m_findTypeButton.Visible")));
			this.m_findTypeButton.Click += new System.EventHandler(this.m_findTypeButton_Click);
			// 
			// m_valuesLabel
			// 
			this.m_valuesLabel.AccessibleDescription = resources.GetString("m_valuesLabel.AccessibleDescription");
			this.m_valuesLabel.AccessibleName = resources.GetString("m_valuesLabel.AccessibleName");
			this.m_valuesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_valuesLabel.Anchor")));
			this.m_valuesLabel.AutoSize = ((bool)(resources.GetObject("m_valuesLabel.AutoSize")));
			this.m_valuesLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_valuesLabel.Dock")));
			this.m_valuesLabel.Enabled = ((bool)(resources.GetObject("m_valuesLabel.Enabled")));
			this.m_valuesLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_valuesLabel.Font")));
			this.m_valuesLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_valuesLabel.Image")));
			this.m_valuesLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_valuesLabel.ImageAlign")));
			this.m_valuesLabel.ImageIndex = ((int)(resources.GetObject("m_valuesLabel.ImageIndex")));
			this.m_valuesLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_valuesLabel.ImeMode")));
			this.m_valuesLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_valuesLabel.Location")));
			this.m_valuesLabel.Name = "m_valuesLabel";
			this.m_valuesLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_valuesLabel.RightToLeft")));
			this.m_valuesLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_valuesLabel.Size")));
			this.m_valuesLabel.TabIndex = ((int)(resources.GetObject("m_valuesLabel.TabIndex")));
			this.m_valuesLabel.Text = resources.GetString("m_valuesLabel.Text");
			this.m_valuesLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_valuesLabel.TextAlign")));
			this.m_valuesLabel.Visible = ((bool)(resources.GetObject("m_valuesLabel.Visible")));
			// 
			// m_unitsComboBox
			// 
			this.m_unitsComboBox.AccessibleDescription = resources.GetString("m_unitsComboBox.AccessibleDescription");
			this.m_unitsComboBox.AccessibleName = resources.GetString("m_unitsComboBox.AccessibleName");
			this.m_unitsComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_unitsComboBox.Anchor")));
			this.m_unitsComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_unitsComboBox.BackgroundImage")));
			this.m_unitsComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_unitsComboBox.Dock")));
			this.m_unitsComboBox.Enabled = ((bool)(resources.GetObject("m_unitsComboBox.Enabled")));
			this.m_unitsComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_unitsComboBox.Font")));
			this.m_unitsComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_unitsComboBox.ImeMode")));
			this.m_unitsComboBox.IntegralHeight = ((bool)(resources.GetObject("m_unitsComboBox.IntegralHeight")));
			this.m_unitsComboBox.ItemHeight = ((int)(resources.GetObject("m_unitsComboBox.ItemHeight")));
			this.m_unitsComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_unitsComboBox.Location")));
			this.m_unitsComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_unitsComboBox.MaxDropDownItems")));
			this.m_unitsComboBox.MaxLength = ((int)(resources.GetObject("m_unitsComboBox.MaxLength")));
			this.m_unitsComboBox.Name = "m_unitsComboBox";
			this.m_unitsComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_unitsComboBox.RightToLeft")));
			this.m_unitsComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_unitsComboBox.Size")));
			this.m_unitsComboBox.TabIndex = ((int)(resources.GetObject("m_unitsComboBox.TabIndex")));
			this.m_unitsComboBox.Text = resources.GetString("m_unitsComboBox.Text");
			this.m_unitsComboBox.Visible = ((bool)(resources.GetObject("m_unitsComboBox.Visible")));
			this.m_unitsComboBox.SelectedIndexChanged += new System.EventHandler(this.m_unitsComboBox_SelectedIndexChanged);
			// 
			// PropertyEditor
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_unitsComboBox);
			this.Controls.Add(this.m_valuesLabel);
			this.Controls.Add(this.m_findTypeButton);
			this.Controls.Add(this.m_editCurrentButton);
			this.Controls.Add(this.m_editDefaultButton);
			this.Controls.Add(this.m_unitsLabel);
			this.Controls.Add(this.m_currentComboBox);
			this.Controls.Add(this.m_defaultComboBox);
			this.Controls.Add(this.m_defaultLabel);
			this.Controls.Add(this.m_currentLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_typeComboBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.m_accessComboBox);
			this.Controls.Add(this.label1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "PropertyEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.m_accessComboBox, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.m_typeComboBox, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.m_currentLabel, 0);
			this.Controls.SetChildIndex(this.m_defaultLabel, 0);
			this.Controls.SetChildIndex(this.m_defaultComboBox, 0);
			this.Controls.SetChildIndex(this.m_currentComboBox, 0);
			this.Controls.SetChildIndex(this.m_unitsLabel, 0);
			this.Controls.SetChildIndex(this.m_editDefaultButton, 0);
			this.Controls.SetChildIndex(this.m_editCurrentButton, 0);
			this.Controls.SetChildIndex(this.m_findTypeButton, 0);
			this.Controls.SetChildIndex(this.m_valuesLabel, 0);
			this.Controls.SetChildIndex(this.m_unitsComboBox, 0);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The help page for this editor
		/// </summary>
		public override string HelpHtm
		{
			get
			{
				return "Creating_a_Variable.htm";
			}
		}

		/// <summary>
		/// Produces the default comment for a new Property being added to the definition
		/// </summary>
		/// <param name="kind">The kind of object being added</param>
		/// <param name="forThisObject">The parent object of the new object</param>
		/// <returns>The default comment</returns>
		public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
		{
			// Returns the base comment unchanged.
			string comment = base.GetDefaultComment(kind, forThisObject);
			return comment;
		}

		/// <summary>
		/// A new Property is to be added to the sequence definition
		/// </summary>
		/// <param name="kind">The kind of object being added</param>
		/// <param name="proposedIndex">The object that will be the parent of the new object</param>
		/// <returns>The newly created property</returns>
		public override object CreateNewSelectedObject( SequenceContentKind kind , int proposedIndex)
		{
			// Parameters are checked before anything is built.
			CheckCreateParameters(kind, proposedIndex);

			// Setting SelectedObject below fires the type handler, whose UpdateEnables call reads
			// this flag to keep the current value disabled.
			this.m_isNewObject = true;

			// Create a new property
			PropertyDefinition propertyDef = Builder.Property.Create( kind.DefaultItemName , "System.String" ,
				Access.Private );
			// Both values start as the empty string to fit the System.String type.
			propertyDef.DefaultValue.SetValue( string.Empty );
			propertyDef.CurrentValue.SetValue( string.Empty );

			// Set up the default comments
			propertyDef.Comment = GetDefaultComment( kind , propertyDef );

			// Make this new object the SelectedObject
			this.SelectedObject = propertyDef;
			// Cleared again, so later type changes can enable the current value.
			this.m_isNewObject = false;

			// We don't add the SeqItems to the definition here
			// We need to wait for the user to enter a valid name, etc

			return propertyDef;
		}

		/// <summary>
		/// Adds a newly created Property to the defintion at an appropriate place
		/// </summary>
		/// <param name="kind">The kind of object being added</param>
		/// <param name="index">The parent of the object to be added</param>
		public override void InsertSelectedObject( SequenceContentKind kind , int index)
		{
			// Must follow CreateNewSelectedObject, because it works on m_propertyDefinition set
			// there.
			CheckInsertParameters(kind, index);

			// A non-empty scope gets a dot separator, so a scope "Shared" yields the prefix
			// "Shared.".
			string scopedName = Helper.GetScopeForNewVariable(index);
			if (scopedName != string.Empty)
			{
				scopedName += '.';
			}

			// We want to rename the object if the name is the default name.
			if (this.m_propertyDefinition.Name == kind.DefaultItemName)
			{
				// Based on the type, pick a default name.
				int pos = this.m_propertyDefinition.TypeId.LastIndexOf(".");
				// Example: TypeId "System.Int32" has its last dot at 6, Remove(0, 7) leaves
				// "Int32", giving "AInt32". A TypeId with no dot gives pos -1 and keeps the whole
				// id.
				System.Text.StringBuilder defaultName =	new System.Text.StringBuilder("A" + this.m_propertyDefinition.TypeId.Remove(0, pos+1));
				char[] vowels = {'a', 'A', 'e', 'E', 'i', 'I', 'o', 'O', 'u', 'U'};
				// Start 1, count 1 tests only the first letter of the type name; "AInt32" finds
				// 'I' at 1, so it becomes "AnInt32".
				if (defaultName.ToString().IndexOfAny(vowels, 1, 1) > 0)
				{
					defaultName.Insert(1, 'n');	// Must do "An" instead of "A" for vowels
				}
				// Any character that is not a letter or digit becomes an underscore, e.g.
				// "AList`1" becomes "AList_1".
				for (int i = 0; i < defaultName.Length; i++)
				{
					if (!Char.IsLetterOrDigit(defaultName.ToString(), i))
					{
						defaultName[i] = '_';	// must convert invalid name chars (dots, squiggles, etc) to underscores.
					}
				}
				scopedName += defaultName.ToString();
			}
			else
			{
				// They've introduced their own name.  Add scope to it.
				scopedName += this.m_propertyDefinition.Name;
			}

			// The final name is checked against the existing properties so it is distinct from
			// them.
			this.m_propertyDefinition.Name = Builder.FindUniqueName(this.Definition.Properties, scopedName);

			// The node at the given index decides where the property goes in the list.
			SequenceNode node = Helper.GetSequenceNodes()[index];
			// A PropertyList node puts the new property at the front.
			if (node.SeqItem is PropertyList) // Is PropertyList
			{
				(this.Definition.Builder).Property.Insert(0, this.m_propertyDefinition);
			}
			else if (node.SeqItem is PropertyDefinition) // Top level
			{
				// Find the index from the top
				string parentFullName = ((PropertyDefinition)node.SeqItem).FullName;
				// The search starts at index - ParentID - 1 and looks for the selected property by
				// FullName. Example: a start of 2 and a match at 4 give ToAdd 4, then 5, so the
				// new property follows it. With no match ToAdd ends at the last index; if the
				// start is at or past Count the loop is skipped and ToAdd stays 0.
				int ParentToLeft = index - node.ParentID - 1;
				int LineLeftIndex = this.Definition.Properties.Count;
				int ToAdd = 0;
				for (int i = ParentToLeft; i < LineLeftIndex; i++)
				{
					ToAdd = i;
					if (this.Definition.Properties[i].FullName == parentFullName)
					{
						break;
					}
				}
				ToAdd += 1;
				(this.Definition.Builder).Property.Insert(ToAdd, this.m_propertyDefinition);
			}
			else
			{
				(this.Definition.Builder).Property.Add(this.m_propertyDefinition);
			}

			// Names in the "Shared." scope get no creation item.
			if (this.m_propertyDefinition.Name.StartsWith("Shared.") == false)
			{
				SequenceItemDefinition newItem = this.Definition.Builder.SequenceItem.AddCreationItem(this.m_propertyDefinition, string.Empty);
				if (newItem != null)
				{
					// More than one parameter on the creation call triggers a warning naming the
					// method, with dots shown as " | ".
					if (newItem.MethodCall.Parameters.Count > 1)
					{
						string methodName = newItem.MethodCall.FullName;
						methodName = methodName.Replace(".", " | ");
						MessageBox.Show(this, "'" + methodName + "' has parameters that are not set to a value." + "\r\n\r\n"
							+ "You must set these parameters before the sequence definition can be run.", "'" +
							methodName + "' Invalid",
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Updates the GUI to reflect the new property
		/// </summary>
		public override object SelectedObject
		{
			set
			{
				// The base setter runs first; a value that is not a PropertyDefinition fails at
				// the cast.
				base.SelectedObject = value;

				this.m_propertyDefinition = (PropertyDefinition) value;
				if ( m_propertyDefinition == null )
				{
					return;
				}

				// The access entry is found by enum name; assigning only on a difference avoids
				// firing the access handler needlessly, and a missing name gives -1, which clears
				// the selection.
				int i = m_accessComboBox.Items.IndexOf( m_propertyDefinition.Access.ToString() );
				if ( i != m_accessComboBox.SelectedIndex )
				{
					m_accessComboBox.SelectedIndex = i;
				}

				// Registers the property's type as an alternate before refilling, so GetLabel
				// below can find its label.
				this.Host.AddTypeAlternate( m_propertyDefinition.TypeId , string.Empty );
				FillTypeComboBox();
				string label = GetLabel( m_propertyDefinition.TypeId );
				i = m_typeComboBox.Items.IndexOf( label );
				// Changing the index fires m_typeComboBox_SelectedIndexChanged, which refreshes
				// enables and value texts; when the index is already right that refresh does not
				// happen here.
				if ( i != m_typeComboBox.SelectedIndex )
				{
					m_typeComboBox.SelectedIndex = i;
				}

				// An empty unit is shown as the s_noUnits entry, which the units handler maps back
				// to empty.
				if (m_propertyDefinition.Unit == string.Empty)
				{
					m_unitsComboBox.Text = s_noUnits;
				}
				else
				{
					m_unitsComboBox.Text = m_propertyDefinition.Unit;
				}
			}
			get
			{
				return this.m_propertyDefinition;
			}
		}

		/// <summary>
		/// Updates the GUI to reflect the ReadOnly status of this property
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			// Read-only locks access and type here; UpdateEnables handles the value, array and
			// unit controls.
			this.m_accessComboBox.Enabled = ReadOnly == true ? false : true;
			this.m_typeComboBox.Enabled = ReadOnly == true ? false : true;
			UpdateEnables();
		}

		private void FillAccessComboBox()
		{
            // Items hold the Access enum names, which the access handler parses back with
            // Enum.Parse.
            string[] s = Enum.GetNames(typeof(Access));
			foreach ( string m in s )
			{
				m_accessComboBox.Items.Add(m);
			}
		}

		private void FillTypeComboBox()
		{
			// We want to ensure that alternates created in the new edit session
			// are available now :)
			m_typeComboBox.Items.Clear();
			// Items follow the alternates' order, so a SelectedIndex maps straight back through
			// GetTypeAlternate.
			for( int i = 0 ; i < this.Host.GetTypeAlternatesCount() ; i++ )
			{
				string label = this.Host.GetTypeAlternate( i ).Label;
                m_typeComboBox.Items.Add(label);
			}
		}

		private void FillUnitsComboBox()
		{
			this.m_unitsComboBox.Items.Clear();
			this.m_unitsComboBox.Items.Add(s_noUnits);
			// Each unit adds two entries, its abbreviation then its full name; either text is
			// stored as the unit.
			for (int i = 0; i < Results.Units.Count(); i++)
			{
				this.m_unitsComboBox.Items.Add(Results.Units.GetAbbreviated(i));
				this.m_unitsComboBox.Items.Add(Results.Units.GetFullName(i));
			}
		}

		private void UpdateEnables()
		{
			if ( m_propertyDefinition == null )
			{
				return;
			}

			Type type = SequenceDefinition.GetType( m_propertyDefinition.TypeId );
			// Default values are typed as text only for primitives, strings and enums.
			bool enable = ( type.IsPrimitive || type.Equals( typeof( string ) ) );
            this.m_defaultComboBox.Enabled = ReadOnly == true ? false : (enable || type.IsEnum );
            this.m_defaultLabel.Enabled = ReadOnly == true ? false : this.m_defaultComboBox.Enabled;
			// The current value also needs the property not to be new.
			this.m_currentComboBox.Enabled = this.m_defaultComboBox.Enabled && !m_isNewObject;
			this.m_currentLabel.Enabled = this.m_currentComboBox.Enabled;
			this.m_editDefaultButton.Enabled = ArrayDialog.CanEdit( type );
            // The current-value array button also stays off while the current value's kind is
            // NullValue.
            this.m_editCurrentButton.Enabled = ArrayDialog.CanEdit(type) && !(m_propertyDefinition.CurrentValue.Kind == TextKind.NullValue);
			// Enums and bool get fixed pick lists; other types get a free text box.
			if ( type.IsEnum )
			{
				this.m_defaultComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_currentComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_defaultComboBox.Items.Clear();
				this.m_currentComboBox.Items.Clear();
				string[] names = Enum.GetNames( type );
				foreach ( string name in names )
				{
					this.m_defaultComboBox.Items.Add( name );
					this.m_currentComboBox.Items.Add( name );
				}
			}
			else if ( type == typeof( bool ) )
			{
				this.m_defaultComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_currentComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_defaultComboBox.Items.Clear();
				this.m_currentComboBox.Items.Clear();
				this.m_defaultComboBox.Items.Add( "True" );
				this.m_defaultComboBox.Items.Add( "False" );
				this.m_currentComboBox.Items.Add( "True" );
				this.m_currentComboBox.Items.Add( "False" );
			}
			else
			{
				this.m_defaultComboBox.DropDownStyle = ComboBoxStyle.Simple;
				this.m_currentComboBox.DropDownStyle = ComboBoxStyle.Simple;
			}

			// Arrays are judged by their element type for units, so Double[] counts as numeric.
			if ( type.IsArray )
			{
				type = type.GetElementType();
			}

			bool numeric = false;
			// Only these six types enable units; for example UInt32 and Decimal leave them
			// disabled.
			if ((type == typeof(Single)) || 
				(type == typeof(Double)) ||
				(type == typeof(byte)) ||
				(type == typeof(Int16)) ||
				(type == typeof(Int32)) ||
				(type == typeof(Int64)))
			{
				numeric = true;
			}

			// Units are enabled only when the editor is writable and the type is numeric.
			m_unitsLabel.Enabled = ReadOnly == true ? false : true == numeric;
			m_unitsComboBox.Enabled = ReadOnly == true ? false : true == numeric;
		}

		/// <summary>
		/// Returns the label of the first alternate whose ClassId equals typeName, or the empty
		/// string, which matches no combo item and so gives index -1.
		/// </summary>
		private string GetLabel( string typeName )
		{
			for( int i = 0 ; i < this.Host.GetTypeAlternatesCount() ; i++ )
			{
				if ( this.Host.GetTypeAlternate( i ).ClassId == typeName )
				{
					return this.Host.GetTypeAlternate( i ).Label;
				}
			}
			return string.Empty;
		}

		private void m_typeComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// A null alternate ends the handler before the property is touched.
			TypeAlternate alternate = this.Host.GetTypeAlternate( m_typeComboBox.SelectedIndex );
			if ( alternate == null )
			{
				return;
			}

			if ( m_propertyDefinition.TypeId != alternate.ClassId )
			{
				m_propertyDefinition.TypeId = alternate.ClassId;
			}

			// Must run before the texts below, since it sets each value box's style and pick list.
			UpdateEnables();
			
			if ( m_defaultComboBox.DropDownStyle == ComboBoxStyle.Simple )
			{
				if ( m_propertyDefinition.DefaultValue != null )
				{
					m_defaultComboBox.Text = m_propertyDefinition.DefaultValue.Text;
				}

				if ( m_propertyDefinition.CurrentValue != null )
				{
					m_currentComboBox.Text = m_propertyDefinition.CurrentValue.Text;
				}
			}
			else // enum or bool
			{
				if ( m_propertyDefinition.DefaultValue != null )
				{
					m_defaultComboBox.Text = m_propertyDefinition.DefaultValue.Text;
				}

				if ( m_propertyDefinition.CurrentValue != null )
				{
					m_currentComboBox.Text = m_propertyDefinition.CurrentValue.Text;
				}
			}
			
			// Validation is requested only when the summary text actually changed.
			string localSummary = this.Summary;
			this.Summary = m_propertyDefinition.ToString();
			if ( localSummary != Summary )
			{
				OnValidationRequested( new EventArgs() );
			}
		}

		private void m_accessComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_propertyDefinition.Access = (Access) Enum.Parse( typeof( Access ) , m_accessComboBox.Text );
		}

		private void m_defaultComboBox_Leave(object sender, System.EventArgs e)
		{
			// Leaving without an edit writes nothing.
			if ( m_propertyDefinition.DefaultValue.Text == this.m_defaultComboBox.Text )
			{
				return;
			}
			
			try
			{
                // The value's Text setter may reject the text; the box then shows the warning and
                // reverts to the stored text.
                m_propertyDefinition.DefaultValue.Text = m_defaultComboBox.Text;
            }
			catch ( Exception ex )
			{
				MessageBox.Show(this, SR.GetString("ValueErrorDialogMessage", ex.Message), SR.GetString("ErrorValueTitle"),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);

				m_defaultComboBox.Text = m_propertyDefinition.DefaultValue.Text;
			}
		}

		private void m_currentComboBox_Leave(object sender, System.EventArgs e)
		{
			if ( m_propertyDefinition.CurrentValue.Text == this.m_currentComboBox.Text )
			{
				return;
			}
			
			try
			{
				// After a successful write the summary is recomputed and validation requested as
				// in the type handler.
				m_propertyDefinition.CurrentValue.Text = m_currentComboBox.Text;
				string localSummary = this.Summary;
				this.Summary = m_propertyDefinition.ToString();
				if ( localSummary != Summary )
				{
					OnValidationRequested( new EventArgs() );
				}
			}
			catch ( Exception ex )
			{
				// Failed text is discarded and the box shows the last stored value again.
				MessageBox.Show( this , ex.Message + "\r\n\r\nReverting to last valid value"  , "Value Error" ,
					MessageBoxButtons.OK , MessageBoxIcon.Warning );

				m_currentComboBox.Text = m_propertyDefinition.CurrentValue.Text;
			}
		}

		private void m_typeComboBox_DropDown(object sender, System.EventArgs e)
		{
			// Refilled on each drop-down so alternates added elsewhere appear.
			FillTypeComboBox();
		}

		private void m_editCurrentButton_Click( object sender, System.EventArgs e )
		{
			if ( ArrayDialog.CanEdit( SequenceDefinition.GetType( m_propertyDefinition.TypeId ) ) )
			{
                try
                {
                    ArrayDialog dialog = new ArrayDialog();
                    dialog.FixedSize = true;
                    dialog.ReadOnly = this.ReadOnly;
                    // A null current value is first seeded from the default, when the default has
                    // a value.
                    if (m_propertyDefinition.CurrentValue.GetValue() == null && m_propertyDefinition.DefaultValue.GetValue() != null)
                    {
                        m_propertyDefinition.DefaultValue.CopyTo(m_propertyDefinition.CurrentValue);
                    }

                    if (m_propertyDefinition.CurrentValue.GetValue() != null)
                    {
                        dialog.ArraySource = m_propertyDefinition.CurrentValue.GetValue();
                    }
                    else
                    {
                        // With both values null there is nothing to edit, so no dialog opens.
                        return;
                    }

                    DialogResult result = dialog.ShowDialog( this );

					if ( result == DialogResult.OK )
					{
						// Only OK stores the edited array; Cancel leaves the current value as it
						// was.
						m_propertyDefinition.CurrentValue.SetValue( dialog.ArraySource );
                    }
				}
                catch (Exception ex)
                {
                    // Any failure is written to the trace output rather than shown to the user.
                    Trace.WriteLine("Edit failed: " + ex.Message);
                }
			}
		}

		private void m_editDefaultButton_Click( object sender, System.EventArgs e )
		{
			if ( ArrayDialog.CanEdit( SequenceDefinition.GetType( m_propertyDefinition.TypeId ) ) )
			{
                try
                {
                    ArrayDialog dialog = new ArrayDialog();
                    dialog.ReadOnly = this.ReadOnly;
                    if (m_propertyDefinition.DefaultValue.GetValue() != null)
                    {
                        dialog.ArraySource = m_propertyDefinition.DefaultValue.GetValue();
                    }
                    else
                    {
                        // With no default yet, the dialog starts from an array built from the
                        // property's type.
                        dialog.SetArraySourceByType(SequenceDefinition.GetType(m_propertyDefinition.TypeId));
                    }

                    DialogResult result = dialog.ShowDialog( this );

					if ( result == DialogResult.OK )
					{
						m_propertyDefinition.DefaultValue.SetValue( dialog.ArraySource );
						// The stored default is marked as XML-serialized text.
						m_propertyDefinition.DefaultValue.Kind = TextKind.XMLSerial;

						// If there are control flows available that test for the value of this property, we
						// want to disable them, since the user has changed the value of this array.
						// To do this, we find any items in the control flow whose name ends with
						// the property name and disable them.

						if (this.Definition != null)
						{
							// Disable the Variables in the UserLevelFlows
							FlowControlDefinition fcDef = this.Definition.FlowControls[1];
							// Items in the first item list of the second flow control whose names
							// end with this property's name are disabled.
							foreach (SequenceItemDefinition itemDef in fcDef.ItemLists[0].Items)
							{
								if (itemDef.Name.EndsWith(m_propertyDefinition.Name))
								{
									itemDef.Enabled = false;
								}
							}
						}

						// Copy to current;
						if (m_propertyDefinition.CurrentValue.Kind == TextKind.NullValue)
						{
							// A current value of NullValue kind takes a copy of the new default.
							m_propertyDefinition.DefaultValue.CopyTo(m_propertyDefinition.CurrentValue);
						}
					}
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Edit failed: " + ex.Message);
                }
			}
		}

		private void m_findTypeButton_Click(object sender, System.EventArgs e)
		{
			// A negative result means no type was chosen.
			int index = this.Host.FindTypeViaDialog();
			if ( index >-1 )
			{
				// Refilled first so the returned index exists; selecting it fires the type
				// handler.
				FillTypeComboBox();
				m_typeComboBox.SelectedIndex = index;
			}
		}

		private void m_unitsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The s_noUnits entry maps back to an empty unit; any other text, abbreviated or full,
			// is stored as given.
			if (this.m_unitsComboBox.Text == s_noUnits)
			{
				this.m_propertyDefinition.Unit = string.Empty;
			}
			else
			{
				this.m_propertyDefinition.Unit = this.m_unitsComboBox.Text;
			}
		}
	}
}
