/*
 * Edits an assignment sequence item made of a result value, picked in a combo, and an expression,
 * typed in a text box. Setting SelectedObject binds the editor to an item, fills in a runtime type
 * id and default properties when they are missing, and then loads the "Result" and "Expression"
 * named values into the controls. Expression edits are written back to the item while typing and
 * again on leave. Leaving the editor or changing the result asks the item to recompute its result
 * type. Validation problems and exceptions are shown in a status box that hides itself whenever
 * its text is empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	///     This editor is used to edit an Assignment Expression.
	/// </summary>
	public class AssignExpressionItemEditor : Editor
	{
		/// <summary>
		/// Keys looked up in the item's Properties. InitializeForm expects both to exist, because
		/// it calls methods on the values it finds.
		/// </summary>
		internal const string ResultName = "Result";
		internal const string ExpressionName = "Expression";

		#region Windows Forms Designer generated code

		private System.Windows.Forms.TextBox StatusTextBox;
		private System.Windows.Forms.Label SetSymbolLabel;
		private Agilent.TMFramework.Sequencing.Design.ElementValueCombo ResultCombo;
		private Agilent.TMFramework.Sequencing.Design.TypingTextBox ExpressionTextBox;
		private System.Windows.Forms.Label m_equalsLabel;
		private System.Windows.Forms.Label ExpressionLabel;
		private System.ComponentModel.Container components = null;
		
		#endregion

		private SequenceItemDefinition m_expressionItem;
		private NamedValue m_result;
		private NamedValue m_expression;
		/// <summary>
		/// When true, leaving the expression box after validation succeeds replaces the status text
		/// with the parse tree of the expression.
		/// </summary>
		private bool m_debugExpressions = false;
		/// <summary>
		/// Raised by SetResultType while the item recomputes its result type, so
		/// ResultCombo_DefinitionChanged returns early instead of starting another recompute.
		/// </summary>
		private bool m_ignoreResultChanges = false;

		/// <summary>
		///     constructor 
		/// </summary>
		public AssignExpressionItemEditor()
		{
			// This call is required by the Windows Forms Designer.
			InitializeComponent();
		}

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

		public override string HelpHtm
		{
			get	{	return "Adding_an_Assignment_to_the_Sequence.htm";	}
		}

		public override string GetDefaultComment( SequenceContentKind kind, object forThisObject )
		{
			string comment = base.GetDefaultComment( kind, forThisObject );
			return comment;
		}

		public override object CreateNewSelectedObject( SequenceContentKind kind, int proposedIndex )
		{
			CheckCreateParameters( kind, proposedIndex );
			SequenceItemDefinition newItem = (SequenceItemDefinition)Builder.SequenceItem.CreateDerivedSequenceItem(
				typeof( AssignExpressionItemDefinition ),
				kind.DefaultItemName,
				String.Empty,
                null,
				Builder.SequenceItem.BuildDefaultOverrides( typeof( AssignExpressionItemRuntime ).FullName ) );
			newItem.Parent = Helper.FindParent( proposedIndex );
			newItem.Comment = GetDefaultComment( kind, newItem );
			// Assigning through the property binds the editor and loads the new item's properties
			// into the controls.
			this.SelectedObject = newItem;
			return newItem;
		}

		public override object SelectedObject
		{
			get { return m_expressionItem;	}
			set
			{
				// The base class sees every assignment, including null, before the type check
				// below can throw.
				base.SelectedObject = value;
				if( value == null )
				{
					m_expressionItem = null;
					return;
				}
				if( !(value is AssignExpressionItemDefinition) )
				{
					throw new ArgumentException( "SelectedObject must be of type 'AssignExpressionItemDefinition'" );
				}

				m_expressionItem = value as SequenceItemDefinition;

				// The type id must be set before InitializeForm runs, because default properties
				// are built from it.
				if( (m_expressionItem.TypeId == null) || (m_expressionItem.TypeId.Length == 0) )
				{
					m_expressionItem.TypeId = typeof( AssignExpressionItemRuntime ).FullName;
				}

				InitializeForm();
			}
		}


		/// <summary>
		/// This event is triggered when the ReadOnly property changes. The editor updates its appearance.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			UpdateControlEnables();
		}

		private void InitializeForm()
		{
			// Because the setter has just filled in TypeId, the default overrides here are always
			// built from a non-empty type id.
			if( m_expressionItem.Properties == null )
			{
				m_expressionItem.Properties = Host.Definition.Builder.SequenceItem.BuildDefaultOverrides( m_expressionItem.TypeId );
			}

			m_result = (NamedValue)m_expressionItem.Properties.Find( ResultName );

			this.ResultCombo.Host = this.Host;
			this.ResultCombo.AllowTypeChanges = true;
			this.ResultCombo.ElementValue = m_result;
			m_ignoreResultChanges = false;

			this.StatusTextBox.Text = String.Empty;

			m_expression = (NamedValue)m_expressionItem.Properties.Find( ExpressionName );
			// m_expression must be assigned before Text is set. Setting Text raises
			// ExpressionTextBox_TextChanged, which compares against m_expression and may write to
			// it.
			this.ExpressionTextBox.ParentDefinition = m_expressionItem;
			// If the stored value is not a string, the cast gives null and the text box shows
			// empty text.
			this.ExpressionTextBox.Text = m_expression.GetValue() as string;

			UpdateControlEnables();
		}

		private void UpdateSummary()
		{
			this.Summary = m_expressionItem.ToString();
		}

		private void UpdateControlEnables()
		{
			this.ResultCombo.Enabled = !this.ReadOnly;
			this.ExpressionTextBox.Enabled = !this.ReadOnly;
		}

		private bool ValidateItem()
		{
			// A null ProblemList from Validate means the item is valid; any non-null list is shown
			// as the status text.
			if( m_expressionItem == null )
			{
				this.StatusTextBox.Text = "Definition missing.";
				return false;
			}
			Agilent.TMFramework.ComponentModel.ProblemList problems = m_expressionItem.Validate();
			if( problems != null )
			{
				this.StatusTextBox.Text = problems.ToString();
				return false;
			}

			return true;
		}

		private void SetResultType()
		{
            // With no Builder the result type is left unchanged and the flag is never raised.
            if (Builder == null)
                return;

			// Any DefinitionChanged the combo raises while the item updates its result type is
			// ignored through this flag.
			m_ignoreResultChanges = true;

			AssignExpressionItemDefinition assign = m_expressionItem as AssignExpressionItemDefinition;
			if( assign != null )
			{
				assign.UpdateResultTypeId();
			}

			m_ignoreResultChanges = false;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AssignExpressionItemEditor));
            this.StatusTextBox = new System.Windows.Forms.TextBox();
            this.SetSymbolLabel = new System.Windows.Forms.Label();
            this.ResultCombo = new Agilent.TMFramework.Sequencing.Design.ElementValueCombo();
            this.ExpressionTextBox = new Agilent.TMFramework.Sequencing.Design.TypingTextBox();
            this.m_equalsLabel = new System.Windows.Forms.Label();
            this.ExpressionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // StatusTextBox
            // 
            this.StatusTextBox.AccessibleDescription = resources.GetString("StatusTextBox.AccessibleDescription");
            this.StatusTextBox.AccessibleName = resources.GetString("StatusTextBox.AccessibleName");
            this.StatusTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("StatusTextBox.Anchor")));
            this.StatusTextBox.AutoSize = ((bool)(resources.GetObject("StatusTextBox.AutoSize")));
            this.StatusTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("StatusTextBox.BackgroundImage")));
            this.StatusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.StatusTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("StatusTextBox.Dock")));
            this.StatusTextBox.Enabled = ((bool)(resources.GetObject("StatusTextBox.Enabled")));
            this.StatusTextBox.Font = ((System.Drawing.Font)(resources.GetObject("StatusTextBox.Font")));
            this.StatusTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("StatusTextBox.ImeMode")));
            this.StatusTextBox.Location = ((System.Drawing.Point)(resources.GetObject("StatusTextBox.Location")));
            this.StatusTextBox.MaxLength = ((int)(resources.GetObject("StatusTextBox.MaxLength")));
            this.StatusTextBox.Multiline = ((bool)(resources.GetObject("StatusTextBox.Multiline")));
            this.StatusTextBox.Name = "StatusTextBox";
            this.StatusTextBox.PasswordChar = ((char)(resources.GetObject("StatusTextBox.PasswordChar")));
            this.StatusTextBox.ReadOnly = true;
            this.StatusTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("StatusTextBox.RightToLeft")));
            this.StatusTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("StatusTextBox.ScrollBars")));
            this.StatusTextBox.Size = ((System.Drawing.Size)(resources.GetObject("StatusTextBox.Size")));
            this.StatusTextBox.TabIndex = ((int)(resources.GetObject("StatusTextBox.TabIndex")));
            this.StatusTextBox.TabStop = false;
            this.StatusTextBox.Text = resources.GetString("StatusTextBox.Text");
            this.StatusTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("StatusTextBox.TextAlign")));
            this.StatusTextBox.Visible = ((bool)(resources.GetObject("StatusTextBox.Visible")));
            this.StatusTextBox.WordWrap = ((bool)(resources.GetObject("StatusTextBox.WordWrap")));
            this.StatusTextBox.TextChanged += new System.EventHandler(this.StatusTextBox_TextChanged);
            // 
            // SetSymbolLabel
            // 
            this.SetSymbolLabel.AccessibleDescription = resources.GetString("SetSymbolLabel.AccessibleDescription");
            this.SetSymbolLabel.AccessibleName = resources.GetString("SetSymbolLabel.AccessibleName");
            this.SetSymbolLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("SetSymbolLabel.Anchor")));
            this.SetSymbolLabel.AutoSize = ((bool)(resources.GetObject("SetSymbolLabel.AutoSize")));
            this.SetSymbolLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("SetSymbolLabel.Dock")));
            this.SetSymbolLabel.Enabled = ((bool)(resources.GetObject("SetSymbolLabel.Enabled")));
            this.SetSymbolLabel.Font = ((System.Drawing.Font)(resources.GetObject("SetSymbolLabel.Font")));
            this.SetSymbolLabel.Image = ((System.Drawing.Image)(resources.GetObject("SetSymbolLabel.Image")));
            this.SetSymbolLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SetSymbolLabel.ImageAlign")));
            this.SetSymbolLabel.ImageIndex = ((int)(resources.GetObject("SetSymbolLabel.ImageIndex")));
            this.SetSymbolLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("SetSymbolLabel.ImeMode")));
            this.SetSymbolLabel.Location = ((System.Drawing.Point)(resources.GetObject("SetSymbolLabel.Location")));
            this.SetSymbolLabel.Name = "SetSymbolLabel";
            this.SetSymbolLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("SetSymbolLabel.RightToLeft")));
            this.SetSymbolLabel.Size = ((System.Drawing.Size)(resources.GetObject("SetSymbolLabel.Size")));
            this.SetSymbolLabel.TabIndex = ((int)(resources.GetObject("SetSymbolLabel.TabIndex")));
            this.SetSymbolLabel.Text = resources.GetString("SetSymbolLabel.Text");
            this.SetSymbolLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("SetSymbolLabel.TextAlign")));
            this.SetSymbolLabel.Visible = ((bool)(resources.GetObject("SetSymbolLabel.Visible")));
            // 
            // ResultCombo
            // 
            this.ResultCombo.AccessibleDescription = resources.GetString("ResultCombo.AccessibleDescription");
            this.ResultCombo.AccessibleName = resources.GetString("ResultCombo.AccessibleName");
            this.ResultCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ResultCombo.Anchor")));
            this.ResultCombo.AutoScroll = ((bool)(resources.GetObject("ResultCombo.AutoScroll")));
            this.ResultCombo.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("ResultCombo.AutoScrollMargin")));
            this.ResultCombo.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("ResultCombo.AutoScrollMinSize")));
            this.ResultCombo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ResultCombo.BackgroundImage")));
            this.ResultCombo.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ResultCombo.Dock")));
            this.ResultCombo.Enabled = ((bool)(resources.GetObject("ResultCombo.Enabled")));
            this.ResultCombo.Font = ((System.Drawing.Font)(resources.GetObject("ResultCombo.Font")));
            this.ResultCombo.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ResultCombo.ImeMode")));
            this.ResultCombo.Location = ((System.Drawing.Point)(resources.GetObject("ResultCombo.Location")));
            this.ResultCombo.Name = "ResultCombo";
            this.ResultCombo.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ResultCombo.RightToLeft")));
            this.ResultCombo.Size = ((System.Drawing.Size)(resources.GetObject("ResultCombo.Size")));
            this.ResultCombo.TabIndex = ((int)(resources.GetObject("ResultCombo.TabIndex")));
            this.ResultCombo.Visible = ((bool)(resources.GetObject("ResultCombo.Visible")));
            this.ResultCombo.DefinitionChanged += new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler(this.ResultCombo_DefinitionChanged);
            // 
            // ExpressionTextBox
            // 
            this.ExpressionTextBox.AccessibleDescription = resources.GetString("ExpressionTextBox.AccessibleDescription");
            this.ExpressionTextBox.AccessibleName = resources.GetString("ExpressionTextBox.AccessibleName");
            this.ExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ExpressionTextBox.Anchor")));
            this.ExpressionTextBox.AutoSize = ((bool)(resources.GetObject("ExpressionTextBox.AutoSize")));
            this.ExpressionTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ExpressionTextBox.BackgroundImage")));
            this.ExpressionTextBox.CloseOnLeave = true;
            this.ExpressionTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ExpressionTextBox.Dock")));
            this.ExpressionTextBox.Enabled = ((bool)(resources.GetObject("ExpressionTextBox.Enabled")));
            this.ExpressionTextBox.Font = ((System.Drawing.Font)(resources.GetObject("ExpressionTextBox.Font")));
            this.ExpressionTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ExpressionTextBox.ImeMode")));
            this.ExpressionTextBox.Location = ((System.Drawing.Point)(resources.GetObject("ExpressionTextBox.Location")));
            this.ExpressionTextBox.MaxLength = ((int)(resources.GetObject("ExpressionTextBox.MaxLength")));
            this.ExpressionTextBox.Multiline = ((bool)(resources.GetObject("ExpressionTextBox.Multiline")));
            this.ExpressionTextBox.Name = "ExpressionTextBox";
            this.ExpressionTextBox.PasswordChar = ((char)(resources.GetObject("ExpressionTextBox.PasswordChar")));
            this.ExpressionTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ExpressionTextBox.RightToLeft")));
            this.ExpressionTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("ExpressionTextBox.ScrollBars")));
            this.ExpressionTextBox.SingleReference = false;
            this.ExpressionTextBox.Size = ((System.Drawing.Size)(resources.GetObject("ExpressionTextBox.Size")));
            this.ExpressionTextBox.TabIndex = ((int)(resources.GetObject("ExpressionTextBox.TabIndex")));
            this.ExpressionTextBox.Text = resources.GetString("ExpressionTextBox.Text");
            this.ExpressionTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("ExpressionTextBox.TextAlign")));
            this.ExpressionTextBox.Visible = ((bool)(resources.GetObject("ExpressionTextBox.Visible")));
            this.ExpressionTextBox.WordWrap = ((bool)(resources.GetObject("ExpressionTextBox.WordWrap")));
            this.ExpressionTextBox.Leave += new System.EventHandler(this.ExpressionTextBox_Leave);
            this.ExpressionTextBox.TextChanged += new System.EventHandler(this.ExpressionTextBox_TextChanged);
            // 
            // m_equalsLabel
            // 
            this.m_equalsLabel.AccessibleDescription = resources.GetString("m_equalsLabel.AccessibleDescription");
            this.m_equalsLabel.AccessibleName = resources.GetString("m_equalsLabel.AccessibleName");
            this.m_equalsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_equalsLabel.Anchor")));
            this.m_equalsLabel.AutoSize = ((bool)(resources.GetObject("m_equalsLabel.AutoSize")));
            this.m_equalsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_equalsLabel.Dock")));
            this.m_equalsLabel.Enabled = ((bool)(resources.GetObject("m_equalsLabel.Enabled")));
            this.m_equalsLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_equalsLabel.Font")));
            this.m_equalsLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_equalsLabel.Image")));
            this.m_equalsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_equalsLabel.ImageAlign")));
            this.m_equalsLabel.ImageIndex = ((int)(resources.GetObject("m_equalsLabel.ImageIndex")));
            this.m_equalsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_equalsLabel.ImeMode")));
            this.m_equalsLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_equalsLabel.Location")));
            this.m_equalsLabel.Name = "m_equalsLabel";
            this.m_equalsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_equalsLabel.RightToLeft")));
            this.m_equalsLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_equalsLabel.Size")));
            this.m_equalsLabel.TabIndex = ((int)(resources.GetObject("m_equalsLabel.TabIndex")));
            this.m_equalsLabel.Text = resources.GetString("m_equalsLabel.Text");
            this.m_equalsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_equalsLabel.TextAlign")));
            this.m_equalsLabel.Visible = ((bool)(resources.GetObject("m_equalsLabel.Visible")));
            // 
            // ExpressionLabel
            // 
            this.ExpressionLabel.AccessibleDescription = resources.GetString("ExpressionLabel.AccessibleDescription");
            this.ExpressionLabel.AccessibleName = resources.GetString("ExpressionLabel.AccessibleName");
            this.ExpressionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ExpressionLabel.Anchor")));
            this.ExpressionLabel.AutoSize = ((bool)(resources.GetObject("ExpressionLabel.AutoSize")));
            this.ExpressionLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ExpressionLabel.Dock")));
            this.ExpressionLabel.Enabled = ((bool)(resources.GetObject("ExpressionLabel.Enabled")));
            this.ExpressionLabel.Font = ((System.Drawing.Font)(resources.GetObject("ExpressionLabel.Font")));
            this.ExpressionLabel.Image = ((System.Drawing.Image)(resources.GetObject("ExpressionLabel.Image")));
            this.ExpressionLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ExpressionLabel.ImageAlign")));
            this.ExpressionLabel.ImageIndex = ((int)(resources.GetObject("ExpressionLabel.ImageIndex")));
            this.ExpressionLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ExpressionLabel.ImeMode")));
            this.ExpressionLabel.Location = ((System.Drawing.Point)(resources.GetObject("ExpressionLabel.Location")));
            this.ExpressionLabel.Name = "ExpressionLabel";
            this.ExpressionLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ExpressionLabel.RightToLeft")));
            this.ExpressionLabel.Size = ((System.Drawing.Size)(resources.GetObject("ExpressionLabel.Size")));
            this.ExpressionLabel.TabIndex = ((int)(resources.GetObject("ExpressionLabel.TabIndex")));
            this.ExpressionLabel.Text = resources.GetString("ExpressionLabel.Text");
            this.ExpressionLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("ExpressionLabel.TextAlign")));
            this.ExpressionLabel.Visible = ((bool)(resources.GetObject("ExpressionLabel.Visible")));
            // 
            // AssignExpressionItemEditor
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.ExpressionLabel);
            this.Controls.Add(this.m_equalsLabel);
            this.Controls.Add(this.ExpressionTextBox);
            this.Controls.Add(this.ResultCombo);
            this.Controls.Add(this.SetSymbolLabel);
            this.Controls.Add(this.StatusTextBox);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "AssignExpressionItemEditor";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Leave += new System.EventHandler(this.AssignExpressionItemEditor_Leave);
            this.Controls.SetChildIndex(this.StatusTextBox, 0);
            this.Controls.SetChildIndex(this.SetSymbolLabel, 0);
            this.Controls.SetChildIndex(this.ResultCombo, 0);
            this.Controls.SetChildIndex(this.ExpressionTextBox, 0);
            this.Controls.SetChildIndex(this.m_equalsLabel, 0);
            this.Controls.SetChildIndex(this.ExpressionLabel, 0);
            this.ResumeLayout(false);

        }
		#endregion


		private void ExpressionTextBox_TextChanged( object sender, System.EventArgs e )
		{
			// The item is written only when the text really differs, and the summary is refreshed
			// after each such write.
			if( m_expression.Text != ExpressionTextBox.Text )
			{
				m_expression.SetValue( ExpressionTextBox.Text );
				UpdateSummary();
			}
		}

		private void AssignExpressionItemEditor_Leave(object sender, System.EventArgs e)
		{
			// Flushes any pending text before recomputing the result type, so the recompute sees
			// the final expression.
			if( m_expression.Text != ExpressionTextBox.Text )
			{
				m_expression.SetValue( ExpressionTextBox.Text );
			}
			SetResultType();
		}

		private void ResultCombo_DefinitionChanged( object sender, Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventArgs data )
		{
			if( m_ignoreResultChanges )
            {
                return;
            }
			
            // Calls from another thread are passed to the UI thread through Invoke, which runs
            // this same handler there.
            if( this.InvokeRequired )
			{
				this.Invoke( new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler( ResultCombo_DefinitionChanged ), new object [] { sender, data } );
				return;
			}

			SetResultType();
			UpdateControlEnables();
		}

		private void ExpressionTextBox_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Validation always runs. The parse tree is shown only in debug mode, and
				// otherwise the validation text is kept. Exceptions from either step replace the
				// status text with their message.
				if( ValidateItem() && m_debugExpressions)
				{
					SequenceExpression parsedExpression = new SequenceExpression( m_expression.Text );
					this.StatusTextBox.Text = "Parse Tree:\r\n" + parsedExpression.GetExpressionTreeSummary();
				}
			}
			catch( System.Exception ex )
			{
				this.StatusTextBox.Text = ex.Message;
			}
		}

		private void StatusTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Clearing the status, as InitializeForm does, therefore also hides the box.
			this.StatusTextBox.Visible = this.StatusTextBox.Text.Length > 0;
		}

	}
}
