// Language=C#
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.InstrumentIO;


namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Editor for a sequence item that calls a shared or external routine: the combo box picks the
	/// routine and the property grid edits the item's Properties list.
	/// </summary>
	public class FlowControlCallEditor : Agilent.TMFramework.Sequencing.Design.Editor
	{
		private System.Windows.Forms.PropertyGrid m_propertyGrid;
		private System.Windows.Forms.Label m_RoutineLabel;
		private System.Windows.Forms.ComboBox m_routineComboBox;
		private System.Windows.Forms.Label m_variablesLabel;
		/// <summary>
		/// Item being edited; stays null when SelectedObject is given anything other than a
		/// FlowControlItemDefinition, and the handlers check for that.
		/// </summary>
		private FlowControlItemDefinition m_flowItem;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FlowControlCallEditor()
		{
			// This call is required by the Windows.Forms Designer.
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlowControlCallEditor));
			this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.m_RoutineLabel = new System.Windows.Forms.Label();
			this.m_routineComboBox = new System.Windows.Forms.ComboBox();
			this.m_variablesLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_propertyGrid
			// 
			this.m_propertyGrid.AccessibleDescription = ((string)(resources.GetObject("m_propertyGrid.AccessibleDescription")));
			this.m_propertyGrid.AccessibleName = ((string)(resources.GetObject("m_propertyGrid.AccessibleName")));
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
			// m_RoutineLabel
			// 
			this.m_RoutineLabel.AccessibleDescription = ((string)(resources.GetObject("m_RoutineLabel.AccessibleDescription")));
			this.m_RoutineLabel.AccessibleName = ((string)(resources.GetObject("m_RoutineLabel.AccessibleName")));
			this.m_RoutineLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_RoutineLabel.Anchor")));
			this.m_RoutineLabel.AutoSize = ((bool)(resources.GetObject("m_RoutineLabel.AutoSize")));
			this.m_RoutineLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_RoutineLabel.Dock")));
			this.m_RoutineLabel.Enabled = ((bool)(resources.GetObject("m_RoutineLabel.Enabled")));
			this.m_RoutineLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_RoutineLabel.Font")));
			this.m_RoutineLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_RoutineLabel.Image")));
			this.m_RoutineLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_RoutineLabel.ImageAlign")));
			this.m_RoutineLabel.ImageIndex = ((int)(resources.GetObject("m_RoutineLabel.ImageIndex")));
			this.m_RoutineLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_RoutineLabel.ImeMode")));
			this.m_RoutineLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_RoutineLabel.Location")));
			this.m_RoutineLabel.Name = "m_RoutineLabel";
			this.m_RoutineLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_RoutineLabel.RightToLeft")));
			this.m_RoutineLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_RoutineLabel.Size")));
			this.m_RoutineLabel.TabIndex = ((int)(resources.GetObject("m_RoutineLabel.TabIndex")));
			this.m_RoutineLabel.Text = resources.GetString("m_RoutineLabel.Text");
			this.m_RoutineLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_RoutineLabel.TextAlign")));
			this.m_RoutineLabel.Visible = ((bool)(resources.GetObject("m_RoutineLabel.Visible")));
			// 
			// m_routineComboBox
			// 
			this.m_routineComboBox.AccessibleDescription = ((string)(resources.GetObject("m_routineComboBox.AccessibleDescription")));
			this.m_routineComboBox.AccessibleName = ((string)(resources.GetObject("m_routineComboBox.AccessibleName")));
			this.m_routineComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_routineComboBox.Anchor")));
			this.m_routineComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_routineComboBox.BackgroundImage")));
			this.m_routineComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_routineComboBox.Dock")));
			this.m_routineComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_routineComboBox.Enabled = ((bool)(resources.GetObject("m_routineComboBox.Enabled")));
			this.m_routineComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_routineComboBox.Font")));
			this.m_routineComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_routineComboBox.ImeMode")));
			this.m_routineComboBox.IntegralHeight = ((bool)(resources.GetObject("m_routineComboBox.IntegralHeight")));
			this.m_routineComboBox.ItemHeight = ((int)(resources.GetObject("m_routineComboBox.ItemHeight")));
			this.m_routineComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_routineComboBox.Location")));
			this.m_routineComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_routineComboBox.MaxDropDownItems")));
			this.m_routineComboBox.MaxLength = ((int)(resources.GetObject("m_routineComboBox.MaxLength")));
			this.m_routineComboBox.Name = "m_routineComboBox";
			this.m_routineComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_routineComboBox.RightToLeft")));
			this.m_routineComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_routineComboBox.Size")));
			this.m_routineComboBox.TabIndex = ((int)(resources.GetObject("m_routineComboBox.TabIndex")));
			this.m_routineComboBox.Text = resources.GetString("m_routineComboBox.Text");
			this.m_routineComboBox.Visible = ((bool)(resources.GetObject("m_routineComboBox.Visible")));
			this.m_routineComboBox.DropDown += new System.EventHandler(this.m_routineComboBox_DropDown);
			this.m_routineComboBox.SelectedIndexChanged += new System.EventHandler(this.m_routineComboBox_SelectedIndexChanged);
			// 
			// m_variablesLabel
			// 
			this.m_variablesLabel.AccessibleDescription = ((string)(resources.GetObject("m_variablesLabel.AccessibleDescription")));
			this.m_variablesLabel.AccessibleName = ((string)(resources.GetObject("m_variablesLabel.AccessibleName")));
			this.m_variablesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_variablesLabel.Anchor")));
			this.m_variablesLabel.AutoSize = ((bool)(resources.GetObject("m_variablesLabel.AutoSize")));
			this.m_variablesLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_variablesLabel.Dock")));
			this.m_variablesLabel.Enabled = ((bool)(resources.GetObject("m_variablesLabel.Enabled")));
			this.m_variablesLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_variablesLabel.Font")));
			this.m_variablesLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_variablesLabel.Image")));
			this.m_variablesLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_variablesLabel.ImageAlign")));
			this.m_variablesLabel.ImageIndex = ((int)(resources.GetObject("m_variablesLabel.ImageIndex")));
			this.m_variablesLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_variablesLabel.ImeMode")));
			this.m_variablesLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_variablesLabel.Location")));
			this.m_variablesLabel.Name = "m_variablesLabel";
			this.m_variablesLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_variablesLabel.RightToLeft")));
			this.m_variablesLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_variablesLabel.Size")));
			this.m_variablesLabel.TabIndex = ((int)(resources.GetObject("m_variablesLabel.TabIndex")));
			this.m_variablesLabel.Text = resources.GetString("m_variablesLabel.Text");
			this.m_variablesLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_variablesLabel.TextAlign")));
			this.m_variablesLabel.Visible = ((bool)(resources.GetObject("m_variablesLabel.Visible")));
			// 
			// FlowControlCallEditor
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_variablesLabel);
			this.Controls.Add(this.m_routineComboBox);
			this.Controls.Add(this.m_RoutineLabel);
			this.Controls.Add(this.m_propertyGrid);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "FlowControlCallEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.m_propertyGrid, 0);
			this.Controls.SetChildIndex(this.m_RoutineLabel, 0);
			this.Controls.SetChildIndex(this.m_routineComboBox, 0);
			this.Controls.SetChildIndex(this.m_variablesLabel, 0);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Override the help anchor here
		/// </summary>
		/// <returns>The help anchor</returns>
		public override string HelpHtm
		{
			get
			{
				return "Using_the_Routine_Call_Editor.htm";
			}
		}
		public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
		{
			string comment = base.GetDefaultComment (kind, forThisObject);
			return comment;
		}

		public override object SelectedObject
		{
			get
			{
				return m_flowItem;
			}
			set
			{
				base.SelectedObject = value;
				
				m_flowItem = value as FlowControlItemDefinition;
				if(m_flowItem==null)
					return;

				// The mismatch prompt needs a non-null problem list and a Helper, and appears only
				// when the builder finds the definition that the item's HostObject refers to.
				ProblemList problems = m_flowItem.Validate();
				if(problems != null && Helper != null)
				{
					NamedDefinition flowItem = Helper.Host.Definition.Builder.FindReferenceHostObjectDefinition(m_flowItem, m_flowItem.HostObject);
					
					if (flowItem != null)
					{
						DialogResult dialogResults = MessageBox.Show(this, string.Format(SR.GetString("RoutineCallMismatch")), SR.GetString("RoutineCallError"),
							MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
						// OK rebuilds the item's parameter list through UpdatePropertiesList;
						// Cancel leaves the stored list as it is.
						if (dialogResults == DialogResult.OK)
						{
							m_flowItem.UpdatePropertiesList();
						}
					}
				}
				// Until the user opens the combo it holds just the current routine, and the
				// DropDown handler loads the full list. Selecting index 0 raises
				// SelectedIndexChanged, which returns at once because the text already equals
				// HostObject.
				m_routineComboBox.Items.Clear();
				m_routineComboBox.Items.Add(m_flowItem.HostObject);
				m_routineComboBox.SelectedIndex = 0;

				RefreshProperties();
			}
			
		}

		
		/// <summary>
		/// Builds a new call item under the parent found for the insert index; assigning
		/// SelectedObject at the end runs the setter that fills the combo and grid.
		/// </summary>
		public override object CreateNewSelectedObject(SequenceContentKind kind, int index)
		{
			CheckCreateParameters(kind, index);

			SequenceItemDefinition routine = Builder.SequenceItem.CreateDerivedSequenceItem(typeof(FlowControlItemDefinition),
				kind.DefaultItemName, string.Empty, null, null);
			
			routine.TypeId = typeof(FlowControlCallRuntime).FullName;
			routine.Parent = this.Helper.FindParent(index);
			routine.Comment = GetDefaultComment(kind, routine);
			SelectedObject = routine;
			return routine;		
		}

		public override void InsertSelectedObject(SequenceContentKind kind, int index)
		{
			// An item that still has its default name is renamed after the chosen routine: picking
			// "Shared.Calibrate" shows "Calibrate", so the item becomes "Calibrate".
			if(m_flowItem.Name == kind.DefaultItemName && m_routineComboBox.Text != string.Empty)
			{
				m_flowItem.Name = m_routineComboBox.Text ;
			}
			base.InsertSelectedObject(kind, index);
		}

		/// <summary>
		/// We need to override this so that we can modify the param list enable/disable state
		/// when read-only gets turned on and off.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged ();

			// The grid is re-enabled only when there are properties; with none it stays disabled,
			// as RefreshProperties left it.
			if((m_flowItem !=null) && ( m_flowItem.Properties != null) && (m_flowItem.Properties.Count >0))
			{
				m_propertyGrid.Enabled = ! this.ReadOnly;
				m_propertyGrid.Invalidate();
			}

		}


		private void RefreshProperties()
		{
			// A null list clears the grid and, as an empty one, leaves it grey and disabled.
			m_propertyGrid.SelectedObject = (object)m_flowItem.Properties;
			if(m_flowItem.Properties != null && m_flowItem.Properties.Count > 0)
			{
				m_propertyGrid.ViewBackColor = SystemColors.Window;
				m_propertyGrid.Enabled = ! this.ReadOnly;
			}
			else
			{
				m_propertyGrid.ViewBackColor = SystemColors.Control; 
				m_propertyGrid.Enabled = false;
			}
			m_propertyGrid.Refresh();		
		}


		/// <summary>
		/// Rebuilds the list from the host definition's flow controls, offering shared and external
		/// ones with their prefix dropped.
		/// </summary>
		private void m_routineComboBox_DropDown(object sender, System.EventArgs e)
		{
			if(Host == null || Host.Definition == null) { return; }

			m_routineComboBox.Items.Clear();
			foreach(FlowControlDefinition flowControl in Host.Definition.FlowControls)
			{
				string flowControlName = string.Empty;

				// Each prefix is removed by its length, so "Shared.Init" becomes "Init" and
				// "External.Io" becomes "Io".
				if(flowControl.Use == FlowControlUse.Shared)
					flowControlName = flowControl.Name.Remove(0, ("Shared.").Length);
				else if(flowControl.Use == FlowControlUse.External)
					// We don't want the word "External" in the variable name
					flowControlName = flowControl.Name.Remove(0, ("External.").Length);
			
				// Flow controls of any other use keep an empty name and are left out.
				if(flowControlName.Length > 0)
					m_routineComboBox.Items.Add(flowControlName);
			
			}
		}
	
		/// <summary>
		/// Points the item at the chosen routine, rebuilds its method call and parameter list, and
		/// registers each parameter type with the host.
		/// </summary>
		private void m_routineComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(m_flowItem == null)				
				return; // If no routines, the usercontrol gets disposed resulting in null object.
			
			if(m_routineComboBox.Text == m_flowItem.HostObject)
				return; // The item wasn't changed
			
			m_flowItem.HostObject = m_routineComboBox.Text;
			// Falls back to the host definition's builder when the item has none of its own.
			SequenceDefinitionBuilder builder = m_flowItem.Builder;
			if(builder == null && Host != null && Host.Definition != null)
				builder = Host.Definition.Builder;
			if(builder != null)
			{
				m_flowItem.MethodCall = builder.SequenceItem.CreateMethodCallDefinition(typeof(ISequenceControl).FullName,
					typeof(ITmExecutable).GetMethod("Run"), null);
			
				m_flowItem.UpdatePropertiesList();
				// Each parameter's TypeId is added as a type alternate on the host, with an empty
				// string as the second argument.
				foreach(NamedValue parameter in m_flowItem.Properties)
					Helper.Host.AddTypeAlternate( parameter.TypeId, string.Empty);
			}
			// Without a builder, HostObject still changes but the method call and the list stay as
			// before; the grid is refreshed either way.
			RefreshProperties();
		}
	}
}
