/*
 * Shows a flow-control item definition in an editor that holds a single PropertyGrid, which
 * InitializeComponent builds and lays out from the class's resources. Assigning SelectedObject
 * stores the value only when it is a FlowControlItemDefinition and points the grid at that
 * definition's Properties collection. HelpHtm reads the stored definition's ContentKind and maps
 * its host type id to a help page name. OnReadOnlyChanged keeps the grid's Enabled state in step
 * with ReadOnly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// An editor for a FlowControl item.
	/// </summary>
	public class FlowControlItemEditor : Editor
	{
        #region Fields 

        /// <summary>
        /// Underlying control
        /// </summary>
        private FlowControlItemDefinition m_flowControlItemDefinition;

        /// <summary>
        /// Property Grid
        /// </summary>
        private System.Windows.Forms.PropertyGrid m_propertyGrid;
        #endregion

        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public FlowControlItemEditor()
		{
            // This must run first, because SelectedObject and OnReadOnlyChanged both use
            // m_propertyGrid, which is created here.
            InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit Dispose call and not from a
			// finalizer, where disposing is false.
			if( disposing )
			{
				if (components != null) 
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlowControlItemEditor));
            this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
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
            // FlowControlItemEditor
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.m_propertyGrid);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "FlowControlItemEditor";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Controls.SetChildIndex(this.m_propertyGrid, 0);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// HTM Help file for this editor
        /// </summary>
        public override string HelpHtm
        {
            get
            {
                // The getter here is this class's override, so it yields the stored
                // FlowControlItemDefinition or null, and null fails the is test and gives an empty
                // string.
                if( this.SelectedObject is NamedDefinition )
                {
                    string typeName = String.Empty;
                    // When kind is null, typeName stays empty and matches none of the full type
                    // names below.
                    SequenceContentKind kind = ((NamedDefinition)this.SelectedObject).ContentKind;
                    if( kind != null )
                        typeName = kind.HostObjectTypeId;

                    // The id is compared to full type names; an id equal to
                    // typeof(ForLoopFlowControl).FullName gives "Adding_a_For_Loop.htm", and any
                    // id not listed falls through to an empty string.
                    if( typeName == typeof(ForLoopFlowControl).FullName )
                        return "Adding_a_For_Loop.htm";
                    else if( typeName == typeof(IfThenFlowControl).FullName )
                        return "Adding_an_If_Then_Else_Statement.htm";
                    else if( typeName == typeof(SerialFlowControl).FullName )
                        return "Creating_and_Using_a_Group.htm";
                }
                return String.Empty;
            }
        }

        public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
        {
            // The base comment is returned unchanged.
            string s = base.GetDefaultComment (kind, forThisObject);

            return s;
        }

        /// <summary>
        /// Gets the underlying FlowControlItem object
        /// </summary>
        public override object SelectedObject 
        {
            get 
            {
                return m_flowControlItemDefinition;
            }
            set
            {
                // The base class receives every value, including values that are not
                // FlowControlItemDefinition.
                base.SelectedObject = value;

                // For any other type, as gives null, so the getter then returns null and the grid
                // is not updated.
                m_flowControlItemDefinition = value as FlowControlItemDefinition;
                if( m_flowControlItemDefinition != null )
                {
                    m_propertyGrid.SelectedObject = m_flowControlItemDefinition.Properties;
                    // The background colour is set on both branches, so a colour chosen for a
                    // previous empty definition does not carry over.
                    if( m_flowControlItemDefinition.Properties.Count == 0 )
                        m_propertyGrid.ViewBackColor = SystemColors.Control;
                    else
                        m_propertyGrid.ViewBackColor = SystemColors.Window;
                }

            }
        }


        /// <summary>
        /// Called when the value of the ReadOnly property has changed
        /// </summary>
        public override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged ();
            // The grid is editable exactly when the editor is not read-only, and Invalidate
            // repaints it so the change shows.
            m_propertyGrid.Enabled = !this.ReadOnly;
            m_propertyGrid.Invalidate();
        }
	}
}
