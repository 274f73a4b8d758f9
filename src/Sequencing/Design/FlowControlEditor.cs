// Language=C#
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Configuration;


namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Editor for flow control definitions.
	/// </summary>
	public class FlowControlEditor : Agilent.TMFramework.Sequencing.Design.Editor
	{
		/// <summary>
		/// Picks the run policy stored on the selected flow control.
		/// </summary>
		private Agilent.TMFramework.Configuration.PolicySelector m_policySelector;
		/// <summary>
		/// Flow control being edited; null when SelectedObject is not a FlowControlDefinition.
		/// </summary>
		private FlowControlDefinition m_flowControlDefinition;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FlowControlEditor()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlowControlEditor));
			this.m_policySelector = new Agilent.TMFramework.Configuration.PolicySelector();
			this.SuspendLayout();
			// 
			// m_policySelector
			// 
			this.m_policySelector.AccessibleDescription = ((string)(resources.GetObject("m_policySelector.AccessibleDescription")));
			this.m_policySelector.AccessibleName = ((string)(resources.GetObject("m_policySelector.AccessibleName")));
			this.m_policySelector.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_policySelector.Anchor")));
			this.m_policySelector.AutoScroll = ((bool)(resources.GetObject("m_policySelector.AutoScroll")));
			this.m_policySelector.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_policySelector.AutoScrollMargin")));
			this.m_policySelector.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_policySelector.AutoScrollMinSize")));
			this.m_policySelector.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_policySelector.BackgroundImage")));
			this.m_policySelector.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_policySelector.Dock")));
			this.m_policySelector.Enabled = ((bool)(resources.GetObject("m_policySelector.Enabled")));
			this.m_policySelector.Font = ((System.Drawing.Font)(resources.GetObject("m_policySelector.Font")));
			this.m_policySelector.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_policySelector.ImeMode")));
			this.m_policySelector.Location = ((System.Drawing.Point)(resources.GetObject("m_policySelector.Location")));
			this.m_policySelector.Name = "m_policySelector";
			this.m_policySelector.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_policySelector.RightToLeft")));
			this.m_policySelector.Size = ((System.Drawing.Size)(resources.GetObject("m_policySelector.Size")));
			this.m_policySelector.TabIndex = ((int)(resources.GetObject("m_policySelector.TabIndex")));
			this.m_policySelector.Visible = ((bool)(resources.GetObject("m_policySelector.Visible")));
			this.m_policySelector.TextChanged += new System.EventHandler(this.m_policySelector_TextChanged);
			// 
			// FlowControlEditor
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_policySelector);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "FlowControlEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.m_policySelector, 0);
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
				// The SelectedObject is of type NamedDefinition for flow controls.
				if(SelectedObject is NamedDefinition)
				{
					// "Main" maps to the sequence-definition page and any "Shared." name to the
					// shared-routines page; other names, or no selection, give an empty string.
					string flowControlName = ((NamedDefinition)SelectedObject).Name;

					// Only these flow controls have a help topic
					if(flowControlName == "Initialize")
						return "What_is_the_Initialization_Category.htm";
					if(flowControlName == "Main")
						return "What_is_a_Sequence_Definition.htm";
					else if(flowControlName.StartsWith("Shared."))
						return "Creating_and_Using_Shared_Routines.htm";
				}


				// Default case is nothing
				return string.Empty;
			}
		}
		public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
		{
			string comment = base.GetDefaultComment (kind, forThisObject);
			return comment;
		}
		public override bool IsDialogRequired
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Creates a new shared routine with a unique name but does not add it to the builder;
		/// InsertSelectedObject does that.
		/// </summary>
		public override object CreateNewSelectedObject(SequenceContentKind kind, int proposedIndex)
		{
			base.CreateNewSelectedObject (kind, proposedIndex);

			string newName = "Shared." + SR.GetString("Routine");
			if(Builder.FlowControl.Find(newName) != null)
			{
				// Counting starts at 1 and stops at the first free suffix: if the base name and
				// the base name plus "1" both exist, the name gets "2".
				int cnt = 1;
				while(Builder.FlowControl.Find(newName + cnt.ToString()) != null)
				{
					cnt++;
				}
				newName += cnt.ToString();
			}

			// The new flow control uses SerialFlowControl as its type.
			FlowControlDefinition flowControl = Builder.FlowControl.Create(
				newName,
				typeof(SerialFlowControl).FullName, 
				FlowControlUse.Shared);

			flowControl.Comment = GetDefaultComment(kind, flowControl);
			SelectedObject = flowControl;
			return flowControl;
		}
		public override void InsertSelectedObject(SequenceContentKind kind, int index)
		{
			base.InsertSelectedObject (kind, index);
			// After the base insert, the definition held in m_flowControlDefinition is registered
			// as a shared flow control with the builder.
			Builder.FlowControl.AddShared(this.m_flowControlDefinition);
		}
		public override object SelectedObject
		{
			get
			{
				return m_flowControlDefinition;
			}
			set 
			{ 
				base.SelectedObject = value;
				
				m_flowControlDefinition = value as FlowControlDefinition;

				// With no flow control selected, the selector keeps its previous text.
				if(m_flowControlDefinition != null)
				{
					// Setting Text raises TextChanged, but that handler writes RunPolicy back only
					// when the values differ.
					m_policySelector.Text = m_flowControlDefinition.RunPolicy;
				}
			}
		}

		/// <summary>
		/// We need to override this so we can disable the policy selector 
		///when ReadOnly is true.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged ();
			m_policySelector.Enabled = !this.ReadOnly;
		}

		private void m_policySelector_TextChanged(object sender, System.EventArgs e)
		{
			// Copies the chosen policy to the definition when one is selected and the value has
			// changed.
			if(m_flowControlDefinition != null && m_flowControlDefinition.RunPolicy != m_policySelector.Text)
			{
				this.m_flowControlDefinition.RunPolicy = m_policySelector.Text;
			}
		
		}

	}
}
