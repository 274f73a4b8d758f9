/*
 * A Windows Forms editor that shows the selected object in one property grid, except for a
 * NamedItemList, for which it hides the grid and only stores the list. The SelectedObject setter
 * decides for each value whether the grid is shown, what it inspects, its background colour and
 * its sort order. The getter returns the stored list before anything in the grid.
 * OnReadOnlyChanged enables or disables the grid from the inherited ReadOnly flag.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// General-purpose editor that shows the selected object in a property grid.
	/// </summary>
	public class DefaultEditor : Editor
	{
		private System.Windows.Forms.PropertyGrid m_propertyGrid;
		private System.ComponentModel.IContainer components = null;
	    /// <summary>
	    /// Set only while a NamedItemList is selected, and in that case it takes priority over the
	    /// grid's selection.
	    /// </summary>
	    private NamedItemList m_namedItemList;

		/// <summary>
		/// Creates a new <see cref="DefaultEditor"/> instance.
		/// </summary>
		public DefaultEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
                {
				    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DefaultEditor));
		    this.m_propertyGrid = new System.Windows.Forms.PropertyGrid();
		    this.SuspendLayout();
		    // 
            // m_propertyGrid
            // 
		    m_propertyGrid.AccessibleDescription = resources.GetString("m_propertyGrid.AccessibleDescription");
		    m_propertyGrid.AccessibleName = resources.GetString("m_propertyGrid.AccessibleName");
		    m_propertyGrid.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("m_propertyGrid.Anchor"));
		    m_propertyGrid.BackgroundImage = (System.Drawing.Image)(resources.GetObject("m_propertyGrid.BackgroundImage"));
		    m_propertyGrid.CommandsVisibleIfAvailable = true;
		    m_propertyGrid.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("m_propertyGrid.Dock"));
		    m_propertyGrid.Enabled = ((bool)(resources.GetObject("m_propertyGrid.Enabled")));
		    m_propertyGrid.Font = ((System.Drawing.Font)(resources.GetObject("m_propertyGrid.Font")));
		    m_propertyGrid.HelpVisible = ((bool)(resources.GetObject("m_propertyGrid.HelpVisible")));
		    m_propertyGrid.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_propertyGrid.ImeMode")));
		    m_propertyGrid.LargeButtons = false;
		    m_propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
		    m_propertyGrid.Location = ((System.Drawing.Point)(resources.GetObject("m_propertyGrid.Location")));
		    m_propertyGrid.Name = "m_propertyGrid";
		    m_propertyGrid.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_propertyGrid.RightToLeft")));
		    m_propertyGrid.Size = ((System.Drawing.Size)(resources.GetObject("m_propertyGrid.Size")));
		    m_propertyGrid.TabIndex = ((int)(resources.GetObject("m_propertyGrid.TabIndex")));
		    m_propertyGrid.Text = resources.GetString("m_propertyGrid.Text");
		    m_propertyGrid.ViewBackColor = System.Drawing.SystemColors.Window;
		    m_propertyGrid.ViewForeColor = System.Drawing.SystemColors.WindowText;
		    m_propertyGrid.Visible = ((bool)(resources.GetObject("m_propertyGrid.Visible")));
            // 
            // DefaultEditor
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
		    this.Name = "DefaultEditor";
		    this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
		    this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		    this.Controls.SetChildIndex(this.m_propertyGrid, 0);
		    this.ResumeLayout(false);
 
		}

		public override object SelectedObject
		{
            get 
            {
                // A stored list wins because the grid is hidden and is never handed that list.
                if (m_namedItemList != null)
                {
                    return m_namedItemList;
                }

                if (m_propertyGrid == null)
                {
                    return null;
                }

                return m_propertyGrid.SelectedObject;
            }
			set
			{
                // The base class receives every value first, and the stored list is cleared before
                // each new value is classified.
                base.SelectedObject = value;
                // Set this in un-initialized state
                m_namedItemList = null;

                if (value == null)
                {
                    m_propertyGrid.Visible = false;
                    return;
                }

                // If selectedObject field is set to NamedItemList, the NamedItemList will be set to
                // that special object and then redirected to SelectedObject property get accessor 
                //
                if (value.GetType().FullName == typeof(NamedItemList).FullName)
                {
                    // The match is by full type name, so only an exact NamedItemList gets here,
                    // and the grid keeps its previous selection.
                    m_propertyGrid.Visible = false;
                    m_namedItemList = value as NamedItemList;
                    return;
                }

                m_propertyGrid.Visible = true;
                if (value is SequenceDefinition)
                {
                    // annoying problem is the fact that the PropertyGrid inspects the 
                    // Component property which (properly) returns the SequenceDefinition.
			        m_propertyGrid.SelectedObject = ((SequenceDefinition)value).Header;
                }
                else
                {
                    m_propertyGrid.SelectedObject = value;
                }

                // display in two colors if there are properties
                if (System.ComponentModel.TypeDescriptor.GetProperties(value).Count == 0)
                {
                    // Properties are counted on the original value, not on the Header. With none,
                    // the grid turns the Control colour and its sort order stays as it was.
                    m_propertyGrid.ViewBackColor = SystemColors.Control;
                    return;
                }
                else
                {
                    m_propertyGrid.ViewBackColor = SystemColors.Window;
                }

                // Collections keep their own property order, and everything else is grouped by
                // category and then sorted alphabetically.
                if (value is System.Collections.CollectionBase)
                {
                    m_propertyGrid.PropertySort = PropertySort.NoSort;
                }
                else
                {
                    m_propertyGrid.PropertySort = PropertySort.CategorizedAlphabetical;
                }
            }
		}


        public override void OnReadOnlyChanged()
        {
            m_propertyGrid.Enabled = ! ReadOnly;
            m_propertyGrid.Invalidate();
        }
	}
}
