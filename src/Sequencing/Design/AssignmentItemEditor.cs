/*
 * A Windows Forms editor that lets a user build an assignment sequence item, where a result
 * reference is set to value1, optionally negated, and optionally combined with value2 by a binary
 * or comparison operator. Setting SelectedObject binds a SequenceItemDefinition, and
 * InitializeForm makes its method call target Assignment's Assign or AssignBooleanComparison,
 * caches its named parameters in fields and binds them to the combo boxes. Edits in the combos
 * flow into the Handle*ParmChange methods, which resolve reference types, push a shared type id
 * onto both operands and rebuild Summary. Choosing a comparison operator swaps the item to the
 * AssignBooleanComparison call, and a binary operator swaps it back to Assign, carrying values
 * across with SwapValues. Leaving the control runs ValidateParameters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Text;
using Agilent.TMFramework.Sequencing;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// This control provides a GUI for editing the assignment SequenceItem.
	/// </summary>
	[Obsolete("This control is obsolete.  Use AssignExpressionItemEditor instead.")]
	public class AssignmentItemEditor : Editor
	{
		#region Constructors

		/// <summary>
		/// Only builds the child controls; nothing is bound until SelectedObject is set, and Host
		/// must be available by then.
		/// </summary>
		public AssignmentItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Built lazily from Assignment's AssignBooleanComparison by reflection and then reused, so
		/// each switch to the comparison form fills the same parameter objects.
		/// </summary>
		private MethodCallDefinition AssignBooleanComparisonMethodCall
		{
			get
			{
				if ( m_assignBooleanComparisonMethodCall == null )
				{
					Type type = typeof( Assignment );
					MethodInfo method = type.GetMethod( s_assignBooleanComparisonMethodName );
					m_assignBooleanComparisonMethodCall = Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition( type.FullName, method, method.ReturnType );
				}
				return m_assignBooleanComparisonMethodCall;
			}
			set
			{
				// Any definition for another method is ignored without error.
				if ( value.MethodName == s_assignBooleanComparisonMethodName )
				{
					m_assignBooleanComparisonMethodCall = value;
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the selected object to be edited.
		/// </summary>
		/// <value>The selected object may be set to <see langword="null"/> to indicate that no object is selected.</value>
		/// <exception cref="ArgumentException">Thrown when the value to which the property is being set is not a SequenceItemDefinition</exception>
		public override object SelectedObject
		{
			get
			{
				return m_assignmentItem;
			}
			set
			{
				// Null clears only the local item; the combos keep their current bindings and the
				// form is not rebuilt.
				if ( value == null )
				{
					m_assignmentItem = null;
					return;
				}
				if ( ! ( value is SequenceItemDefinition ) )
				{
					throw new ArgumentException( "SelectedObject must be a SequenceItemDefinition" );
				}

				// The order matters: base stores the object, then the field is set, and only then
				// can InitializeForm read m_assignmentItem and Host.
				base.SelectedObject = value;
				m_assignmentItem = value as SequenceItemDefinition;
				InitializeForm();
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// These are the same enable rules used by InitializeForm and HandleResultParmChange:
		/// value2 needs a chosen operator, and every other operand needs a result.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			// parent enables/disables itself
			base.OnReadOnlyChanged();

			// enable/disable children
			m_resultComboBox.Enabled = !ReadOnly;
			m_value2ComboBox.Enabled = !ReadOnly && HaveOperator2();
			m_value1ComboBox.Enabled = !ReadOnly && HaveResult();
			m_operator2ComboBox.Enabled = !ReadOnly && HaveResult();
			m_negateCheckBox.Enabled = !ReadOnly && HaveResult();
		}

		#endregion

		#region Private Variables

		/// <summary>
		/// These names must match the parameter names of Assignment's methods, because parameters
		/// are looked up by these strings; the result names follow the pattern
		/// "&lt;method&gt;_Return".
		/// </summary>
		private const string s_assignMethodName = "Assign";
		private const string s_assignBooleanComparisonMethodName = "AssignBooleanComparison";
		private const string s_value1Name = "value1";
		private const string s_value2Name = "value2";
		private const string s_assignResultName = "Assign_Return";
		private const string s_assignBooleanComparisonResultName = "AssignBooleanComparison_Return";
		private const string s_operator1Name = "operator1";
		private const string s_operator2Name = "operator2";
		private const string s_assignTypeIdName = "assignTypeId";

		private System.Windows.Forms.Label m_equalsLabel;
		private Agilent.TMFramework.Sequencing.Design.ElementValueCombo m_value2ComboBox;
		private Agilent.TMFramework.Sequencing.Design.ElementValueCombo m_value1ComboBox;
		private System.Windows.Forms.Label m_value2Label;
		private System.Windows.Forms.Label m_value1Label;
		private System.Windows.Forms.ComboBox m_operator2ComboBox;
		private System.Windows.Forms.CheckBox m_negateCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label m_resultLabel;
		private Agilent.TMFramework.Sequencing.Design.ElementValueCombo m_resultComboBox;
		private System.ComponentModel.IContainer components;

		private SequenceItemDefinition m_assignmentItem;

		/// <summary>
		/// These always point at the parameters of whichever method call is current, and each
		/// Switch method replaces them.
		/// </summary>
		private NamedValue m_value1Parm;
		/// <summary>
		/// The resolved type of each operand reference is set only when that operand is a
		/// reference, and GetExpressionTypeId reads it.
		/// </summary>
		private Type m_value1Type;
		private NamedValue m_value2Parm;
		private Type m_value2Type;
		private NamedValue m_resultParm;
		private NamedValue m_operator1Parm;
		private NamedValue m_operator2Parm;
		/// <summary>
		/// The index of the first comparison operator in m_operator2ComboBox; every item at or
		/// after it is a CompareOp.
		/// </summary>
		private int m_compareOpStartIndex;
		private NamedValue m_assignTypeIdParm;
		/// <summary>
		/// This is the result's type. It is bool when there is no assignTypeId parameter and null
		/// when the result reference type cannot be found.
		/// </summary>
		private Type m_assignType;
		private MethodCallDefinition m_assignMethodCall;
		private MethodCallDefinition m_assignBooleanComparisonMethodCall;

		#endregion

		#region My Methods

		/// <summary>
		/// Both events of each value combo, DefinitionChanged and Leave, are routed to the same
		/// handler, so it can run twice for one edit.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_resultComboBox = new Agilent.TMFramework.Sequencing.Design.ElementValueCombo();
			this.m_resultLabel = new System.Windows.Forms.Label();
			this.m_equalsLabel = new System.Windows.Forms.Label();
			this.m_value2ComboBox = new Agilent.TMFramework.Sequencing.Design.ElementValueCombo();
			this.m_value1ComboBox = new Agilent.TMFramework.Sequencing.Design.ElementValueCombo();
			this.m_value2Label = new System.Windows.Forms.Label();
			this.m_value1Label = new System.Windows.Forms.Label();
			this.m_operator2ComboBox = new System.Windows.Forms.ComboBox();
			this.m_negateCheckBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_resultComboBox
			// 
			this.m_resultComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_resultComboBox.ElementValue = null;
			this.m_resultComboBox.Host = null;
			this.m_resultComboBox.Location = new System.Drawing.Point(64, 50);
			this.m_resultComboBox.Name = "m_resultComboBox";
			this.m_resultComboBox.Size = new System.Drawing.Size(56, 21);
			this.m_resultComboBox.TabIndex = 1;
			this.m_resultComboBox.DefinitionChanged += new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler(this.m_resultComboBox_DefinitionChanged);
			this.m_resultComboBox.Leave += new System.EventHandler(this.m_resultComboBox_Leave);
			// 
			// m_resultLabel
			// 
			this.m_resultLabel.AutoSize = true;
			this.m_resultLabel.Location = new System.Drawing.Point(8, 52);
			this.m_resultLabel.Name = "m_resultLabel";
			this.m_resultLabel.Size = new System.Drawing.Size(39, 16);
			this.m_resultLabel.TabIndex = 0;
			this.m_resultLabel.Text = "Result:";
			this.m_resultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_equalsLabel
			// 
			this.m_equalsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_equalsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_equalsLabel.Location = new System.Drawing.Point(124, 50);
			this.m_equalsLabel.Name = "m_equalsLabel";
			this.m_equalsLabel.Size = new System.Drawing.Size(16, 23);
			this.m_equalsLabel.TabIndex = 2;
			this.m_equalsLabel.Text = "=";
			this.m_equalsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_value2ComboBox
			// 
			this.m_value2ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_value2ComboBox.ElementValue = null;
			this.m_value2ComboBox.Host = null;
			this.m_value2ComboBox.Location = new System.Drawing.Point(62, 166);
			this.m_value2ComboBox.Name = "m_value2ComboBox";
			this.m_value2ComboBox.Size = new System.Drawing.Size(82, 21);
			this.m_value2ComboBox.TabIndex = 9;
			this.m_value2ComboBox.DefinitionChanged += new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler(this.m_value2ComboBox_DefinitionChanged);
			this.m_value2ComboBox.Leave += new System.EventHandler(this.m_value2ComboBox_Leave);
			// 
			// m_value1ComboBox
			// 
			this.m_value1ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_value1ComboBox.ElementValue = null;
			this.m_value1ComboBox.Host = null;
			this.m_value1ComboBox.Location = new System.Drawing.Point(62, 102);
			this.m_value1ComboBox.Name = "m_value1ComboBox";
			this.m_value1ComboBox.Size = new System.Drawing.Size(82, 21);
			this.m_value1ComboBox.TabIndex = 5;
			this.m_value1ComboBox.DefinitionChanged += new Agilent.TMFramework.Sequencing.Design.DefinitionChangeEventHandler(this.m_value1ComboBox_DefinitionChanged);
			this.m_value1ComboBox.Leave += new System.EventHandler(this.m_value1ComboBox_Leave);
			// 
			// m_value2Label
			// 
			this.m_value2Label.AutoSize = true;
			this.m_value2Label.Location = new System.Drawing.Point(8, 168);
			this.m_value2Label.Name = "m_value2Label";
			this.m_value2Label.Size = new System.Drawing.Size(43, 16);
			this.m_value2Label.TabIndex = 8;
			this.m_value2Label.Text = "Value2:";
			this.m_value2Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_value1Label
			// 
			this.m_value1Label.AutoSize = true;
			this.m_value1Label.Location = new System.Drawing.Point(8, 104);
			this.m_value1Label.Name = "m_value1Label";
			this.m_value1Label.Size = new System.Drawing.Size(43, 16);
			this.m_value1Label.TabIndex = 4;
			this.m_value1Label.Text = "Value1:";
			this.m_value1Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_operator2ComboBox
			// 
			this.m_operator2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_operator2ComboBox.DropDownWidth = 56;
			this.m_operator2ComboBox.Location = new System.Drawing.Point(62, 134);
			this.m_operator2ComboBox.Name = "m_operator2ComboBox";
			this.m_operator2ComboBox.Size = new System.Drawing.Size(64, 21);
			this.m_operator2ComboBox.TabIndex = 7;
			this.m_operator2ComboBox.SelectedIndexChanged += new System.EventHandler(this.m_operator2ComboBox_SelectedIndexChanged);
			// 
			// m_negateCheckBox
			// 
			this.m_negateCheckBox.Location = new System.Drawing.Point(64, 78);
			this.m_negateCheckBox.Name = "m_negateCheckBox";
			this.m_negateCheckBox.Size = new System.Drawing.Size(64, 16);
			this.m_negateCheckBox.TabIndex = 3;
			this.m_negateCheckBox.Text = "Negate";
			this.m_negateCheckBox.CheckedChanged += new System.EventHandler(this.m_negateCheckBox_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Operator:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AssignmentItemEditor
			// 
			this.Controls.Add(this.m_value2ComboBox);
			this.Controls.Add(this.m_value1ComboBox);
			this.Controls.Add(this.m_value2Label);
			this.Controls.Add(this.m_value1Label);
			this.Controls.Add(this.m_operator2ComboBox);
			this.Controls.Add(this.m_negateCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_resultComboBox);
			this.Controls.Add(this.m_equalsLabel);
			this.Controls.Add(this.m_resultLabel);
			this.Name = "AssignmentItemEditor";
			this.Size = new System.Drawing.Size(152, 200);
			this.Leave += new System.EventHandler(this.AssignmentItemEditor_Leave);
			this.Controls.SetChildIndex(this.m_resultLabel, 0);
			this.Controls.SetChildIndex(this.m_equalsLabel, 0);
			this.Controls.SetChildIndex(this.m_resultComboBox, 0);
			this.Controls.SetChildIndex(this.label1, 0);
			this.Controls.SetChildIndex(this.m_negateCheckBox, 0);
			this.Controls.SetChildIndex(this.m_operator2ComboBox, 0);
			this.Controls.SetChildIndex(this.m_value1Label, 0);
			this.Controls.SetChildIndex(this.m_value2Label, 0);
			this.Controls.SetChildIndex(this.m_value1ComboBox, 0);
			this.Controls.SetChildIndex(this.m_value2ComboBox, 0);
			this.ResumeLayout(false);

		}
		
		private void InitializeForm()
		{
			Type assignType = typeof( Assignment );

			// Any call other than Assign or AssignBooleanComparison on Assignment is replaced with
			// a fresh Assign call. Builder reference validation is switched off around the
			// replacement and then restored.
			if ( m_assignmentItem.MethodCall == null ||
				m_assignmentItem.MethodCall.InterfaceId != assignType.FullName ||
				(m_assignmentItem.MethodCall.MethodName != s_assignMethodName &&
				m_assignmentItem.MethodCall.MethodName != s_assignBooleanComparisonMethodName) )
			{
				bool allow = Host.Definition.Builder.AllowReferenceValidation;
				Host.Definition.Builder.AllowReferenceValidation = false;
				MethodInfo method = assignType.GetMethod( s_assignMethodName );
				m_assignMethodCall = Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition( assignType.FullName, method, method.ReturnType );
				m_assignmentItem.MethodCall = m_assignMethodCall;
				Host.Definition.Builder.AllowReferenceValidation = allow;
			}
			NamedValueList parameters = m_assignmentItem.MethodCall.Parameters;
			// The result parameter is named after its method, so the Assign name is tried first
			// and the comparison name second.
			m_resultParm = (NamedValue)parameters.Find( s_assignResultName );
			if ( m_resultParm == null )
			{
				m_resultParm = (NamedValue)parameters.Find( s_assignBooleanComparisonResultName );
			}
			m_value1Parm = (NamedValue)parameters.Find( s_value1Name );
			m_value2Parm = (NamedValue)parameters.Find( s_value2Name );
			m_operator1Parm = (NamedValue)parameters.Find( s_operator1Name );
			m_operator2Parm = (NamedValue)parameters.Find( s_operator2Name );
			m_assignTypeIdParm = (NamedValue)parameters.Find( s_assignTypeIdName );
			// Reference validation is turned off on the three editable parameters;
			// ValidateParameters checks references itself when focus leaves.
			m_resultParm.AllowReferenceValidation = false;
			m_value1Parm.AllowReferenceValidation = false;
			m_value2Parm.AllowReferenceValidation = false;
			// initialize Assign values if necessary
			if ( m_resultParm.GetValue() == null )
			{
				// These defaults come before the GUI setup, which casts operator1 at 383 and reads
				// operator2's Text at 400 and would fail on null.
				m_resultParm.SetValue( String.Empty );
			}
			if ( m_value1Parm.GetValue() == null )
			{
				m_value1Parm.SetValue( String.Empty );
			}
			if ( m_operator1Parm.GetValue() == null )
			{
				m_operator1Parm.SetValue( UnaryExpressionOp.NA );
			}
			if ( m_operator2Parm.GetValue() == null )
			{
				m_operator2Parm.SetValue( BinaryExpressionOp.NA );
			}
			// The assignTypeId parameter may be absent; in that case the type falls back to bool
			// at 372.
			if ( ( m_assignTypeIdParm != null ) && ( m_assignTypeIdParm.GetValue() == null ) )
			{
				m_assignTypeIdParm.SetValue( typeof( object ).FullName );
			}
			// set up the GUI
			if ( m_assignTypeIdParm != null )
			{
				m_assignType = SequenceDefinition.GetType( m_assignTypeIdParm.Text );
			}
			else
			{
				m_assignType = typeof( bool );
			}
			m_resultComboBox.Host = Host;
			m_resultComboBox.ElementValue = m_resultParm;

			m_value1ComboBox.Host = Host;
			m_value1ComboBox.ElementValue = m_value1Parm;

			m_value2ComboBox.Host = Host;
			m_value2ComboBox.ElementValue = m_value2Parm;

			// Negate is shown as checked for any unary operator other than NA.
			m_negateCheckBox.Checked = ( (UnaryExpressionOp)m_operator1Parm.GetValue() != UnaryExpressionOp.NA );
			m_operator2ComboBox.Items.Clear();
			// The list holds every BinaryExpressionOp name including NA, followed by every
			// CompareOp name except NA. With n binary names, the first comparison symbol sits at
			// index n.
			string[] bops = Enum.GetNames(typeof(BinaryExpressionOp));
			foreach ( string op in bops )
			{
				m_operator2ComboBox.Items.Add( SequenceGuiHelper.GetSymbol( op ) );
			}
			// compare operators, if available, are at the end of the lists
			m_compareOpStartIndex = m_operator2ComboBox.Items.Count;
			string[] cops = Enum.GetNames(typeof(CompareOp));
			foreach ( string op in cops )
			{
				if ( op != Enum.GetName( typeof( CompareOp ), CompareOp.NA ) )
				{
					m_operator2ComboBox.Items.Add( SequenceGuiHelper.GetSymbol( op ) );
				}
			}
			// Setting Text on a DropDownList selects the matching item, which can raise
			// SelectedIndexChanged and so run the operator handler.
			m_operator2ComboBox.Text = SequenceGuiHelper.GetSymbol( m_operator2Parm.Text );

			m_value1ComboBox.Enabled = !ReadOnly && HaveResult();
			m_negateCheckBox.Enabled = !ReadOnly && HaveResult();
			m_operator2ComboBox.Enabled = !ReadOnly && HaveResult();
			m_value2ComboBox.Enabled = !ReadOnly && HaveOperator2();

			// With no result yet, focus goes to the one combo that is enabled.
			if ( ! HaveResult() )
			{
				m_resultComboBox.Focus();
			}
		}

		/// <summary>
		/// Builds the readable expression for Summary. For result reference x, unary operator U,
		/// value1 a, binary operator B and value2 b, it produces "x = U (a B b)", using GetSymbol's
		/// symbols.
		/// </summary>
		private void SetAssignSummary()
		{
			// This records the stage reached, so the catch can name which part failed.
			string parseError = "Result";
			StringBuilder buffer = new StringBuilder();
			
			try
			{
				if ( m_resultParm.Kind == TextKind.Reference )
				{
					buffer.Append( m_resultParm.Text );
					buffer.Append( " = " );
				}
				// An operator counts as present when its text is not the NA name.
				bool operator1Present = m_operator1Parm.Text != UnaryExpressionOp.NA.ToString();
				bool operator2Present = m_operator2Parm.Text != UnaryExpressionOp.NA.ToString();
				if ( operator1Present )
				{
					buffer.Append( SequenceGuiHelper.GetSymbol( m_operator1Parm.Text ) + " " );
					// The parentheses are added only when both operators are present, so the
					// negation covers the whole binary expression.
					if ( operator2Present )
					{
						buffer.Append( '(' );
					}
				}
				parseError = "Value1";
				if ( m_value1Parm.Text.Length > 0 )
				{
					buffer.Append( m_value1Parm.Text + " " );
				}
				parseError = "Value2";
				if ( m_operator2Parm.Text.Length > 0 )
				{
					if ( operator2Present )
					{
						buffer.Append( SequenceGuiHelper.GetSymbol( m_operator2Parm.Text ) );
						buffer.Append( ' ' );
						if ( m_value2Parm.Text.Length > 0 )
						{
							buffer.Append( m_value2Parm.Text );
						}
					}
				}
				if ( operator1Present )
				{
					if ( operator2Present )
					{
						buffer.Append( ')' );
					}
				}
			}
			catch ( Exception catchE )
			{
				// there was error parsing the Value1 or Value2 text
				buffer.Remove( 0, buffer.Length );
				// On any failure the partial text is discarded and Summary becomes "<part> error:
				// <message>".
				buffer.Append( parseError );
				buffer.Append( " error: " );
				buffer.Append( catchE.Message );
			}

			Summary = buffer.ToString();
		}

		/// <summary>
		/// Moves the current Assign values onto the comparison call's parameters. Operator2 is set
		/// rather than swapped because its enum type differs. The combos are rebound and the type
		/// propagated before the item's MethodCall changes, with builder validation off throughout.
		/// </summary>
		private void SwitchToAssignBooleanComparison( CompareOp compareOp )
		{
			bool allow = Host.Definition.Builder.AllowReferenceValidation;
			Host.Definition.Builder.AllowReferenceValidation = false;
			NamedValueList parameters = this.AssignBooleanComparisonMethodCall.Parameters;
			m_resultParm = SwapValues( (NamedValue)parameters.Find( s_assignBooleanComparisonResultName ), m_resultParm );
			m_operator1Parm = SwapValues( (NamedValue)parameters.Find( s_operator1Name ), m_operator1Parm );
			m_operator2Parm = (NamedValue)parameters.Find( s_operator2Name );
			m_operator2Parm.SetValue( compareOp );
			m_value1Parm = SwapValues( (NamedValue)parameters.Find( s_value1Name ), m_value1Parm );
			m_value2Parm = SwapValues( (NamedValue)parameters.Find( s_value2Name ), m_value2Parm );
			m_resultParm.AllowReferenceValidation = false;
			m_value1Parm.AllowReferenceValidation = false;
			m_value2Parm.AllowReferenceValidation = false;
			m_resultComboBox.ElementValue = m_resultParm;
			m_value1ComboBox.ElementValue = m_value1Parm;
			m_value2ComboBox.ElementValue = m_value2Parm;
			PropagateExpressionType();
			m_assignmentItem.MethodCall = this.AssignBooleanComparisonMethodCall;
			Host.Definition.Builder.AllowReferenceValidation = allow;
		}

		/// <summary>
		/// The mirror of SwitchToAssignBooleanComparison. The Assign call is created here if
		/// InitializeForm found the item already in comparison form.
		/// </summary>
		private void SwitchToAssignMethodCall( BinaryExpressionOp expressionOp )
		{
			bool allow = Host.Definition.Builder.AllowReferenceValidation;
			Host.Definition.Builder.AllowReferenceValidation = false;
			if ( m_assignMethodCall == null )
			{
				MethodInfo method = typeof( Assignment ).GetMethod( s_assignMethodName );
				m_assignMethodCall = Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition( typeof( Assignment ).FullName, method, method.ReturnType );
			}
			NamedValueList parameters = m_assignMethodCall.Parameters;
			m_resultParm = SwapValues( (NamedValue)parameters.Find( s_assignResultName ), m_resultParm );
			m_operator1Parm = SwapValues( (NamedValue)parameters.Find( s_operator1Name ), m_operator1Parm );
			m_operator2Parm = (NamedValue)parameters.Find( s_operator2Name );
			m_operator2Parm.SetValue( expressionOp );
			m_value1Parm = SwapValues( (NamedValue)parameters.Find( s_value1Name ), m_value1Parm );
			m_value2Parm = SwapValues( (NamedValue)parameters.Find( s_value2Name ), m_value2Parm );
			m_assignTypeIdParm = (NamedValue)parameters.Find( s_assignTypeIdName );
			// TypeId properties will be null until a result reference is set
			if ( m_resultParm != null && m_assignType != null )
			{
				// The Assign form records the result type so that GetExpressionTypeId can prefer
				// it.
				m_assignTypeIdParm.SetValue( m_assignType.FullName );
			}
			m_resultParm.AllowReferenceValidation = false;
			m_value1Parm.AllowReferenceValidation = false;
			m_value2Parm.AllowReferenceValidation = false;
			m_resultComboBox.ElementValue = m_resultParm;
			m_value1ComboBox.ElementValue = m_value1Parm;
			m_value2ComboBox.ElementValue = m_value2Parm;
			PropagateExpressionType();
			m_assignmentItem.MethodCall = m_assignMethodCall;
			Host.Definition.Builder.AllowReferenceValidation = allow;
		}

		/// <summary>
		/// Copies the type id and value from old to new. A literal is copied as its value, while a
		/// reference is copied as its text so the reference name is kept. If either side is null
		/// nothing is copied, and newValue is returned as is.
		/// </summary>
		private NamedValue SwapValues( NamedValue newValue, NamedValue oldValue )
		{
			if ( newValue != null && oldValue != null )
			{
				newValue.TypeId = oldValue.TypeId;
				if ( oldValue.Kind != TextKind.Reference )
				{
					newValue.SetValue( oldValue.GetValue() );
				}
				else
				{
					newValue.Text = oldValue.Text;
				}
			}
			return newValue;
		}

		private string GetExpressionTypeId()
		{
			// In the binary Assign form with a known result, the result type wins. Otherwise the
			// operand type that can hold the other is used. For example, object with int gives
			// object, int with string gives empty, and a single known type is used alone.
			if ( m_operator2Parm.TypeId == typeof( BinaryExpressionOp ).FullName &&
				m_assignType != null )
			{
				// the result type id is used, because this types of assignments
				// are more likely to match the target type of the result
				return m_assignType.FullName;
			}
			if ( m_value1Type != null )
			{
				if ( m_value2Type == null || m_value1Type.IsAssignableFrom( m_value2Type ) )
				{
					return m_value1Type.FullName;
				}
			}
			if ( m_value2Type != null )
			{
				if ( m_value1Type == null || m_value2Type.IsAssignableFrom( m_value1Type ) )
				{
					return m_value2Type.FullName;
				}
			}
			return String.Empty;
		}

		private bool hasParmChanged( NamedValue parm, string newValueText )
		{
			// This is a plain text comparison, so any difference in spelling or case counts as a
			// change.
			string oldValueText = String.Empty;
			oldValueText = parm.Text;
			return ( oldValueText != newValueText );
		}

		private bool HaveOperator2()
		{
			// Returns true only when operator2 holds a non-NA value of whichever enum its TypeId
			// names.
			if ( m_operator2Parm == null || m_operator2Parm.GetValue() == null )
			{
				return false;
			}
			if ( m_operator2Parm.TypeId == typeof( BinaryExpressionOp ).FullName &&
				(BinaryExpressionOp)m_operator2Parm.GetValue() != BinaryExpressionOp.NA )
			{
				return true;
			}
			if ( m_operator2Parm.TypeId == typeof( CompareOp ).FullName &&
				(CompareOp)m_operator2Parm.GetValue() != CompareOp.NA )
			{
				return true;
			}
			return false;
		}

		private bool HaveResult()
		{
			// A result needs both a value and non-empty text, so the empty-string default from
			// InitializeForm counts as no result.
			if ( m_resultParm == null || m_resultParm.GetValue() == null || m_resultParm.Text == String.Empty )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns whether the specified reference is valid.
		/// </summary>
		/// <param name="parm">The reference to check.</param>
		/// <returns>Whether the specified reference is valid.
		/// If the reference type is <see cref="object"/>, or the
		/// type cannot be determined, then the reference is assumed
		/// to be valid.</returns>
		private bool IsValidReference( NamedValue parm )
		{
			// Non-references and undeterminable parameter types pass.
			if ( parm == null || parm.Kind != TextKind.Reference )
			{
				return true;
			}
			Type parmType = SequenceDefinition.GetType( parm.TypeId );
			if ( parmType == null )
			{
				return true;
			}
			Type referenceType = null;
			// The lookup prefers the parameter's own builder and falls back to the host
			// definition. If neither is found, or the lookup gives nothing, the reference fails.
			if ( parm.Builder != null )
			{
				referenceType = parm.Builder.FindReferenceType( parm, parm.Text );
			}
			else if ( Host != null )
			{
				referenceType = Host.Definition.Builder.FindReferenceType( Host.Definition, parm.Text );
			}
			if ( referenceType == null )
			{
				return false;
			}
			if ( parmType.IsAssignableFrom( referenceType ) )
			{
				return true;
			}
			// A type mismatch between two IConvertible types still passes. For example, an int
			// reference for a double parameter fails IsAssignableFrom but passes here.
			if ( typeof( IConvertible ).IsAssignableFrom( referenceType ) && typeof( IConvertible ).IsAssignableFrom( parmType ) )
			{
				return true;
			}
			return false;
		}

		private void ValidateParameters()
		{
			// Every problem adds one line, and all of them are shown together in a single message
			// box.
			string message = String.Empty;
			if ( m_resultParm.Kind != TextKind.Reference )
			{
				message += SR.GetString( "ResultNotReference", m_resultParm.Text );
				message += "\r\n";
			}
			if ( ! IsValidReference( m_resultParm ) )
			{
				message += SR.GetString( "ReferenceInvalidValue", m_resultParm.Text, "Result" );
				message += "\r\n";
			}
			// A value that is a string literal is reported as invalid for its type.
			if ( m_value1Parm.Kind == TextKind.StringLiteral )
			{
				message += SR.GetString( "ValueInvalidForType", m_value1Parm.Text, m_value1Parm.Name, m_value1Parm.TypeId );
				message += "\r\n";
			}
			if ( m_value1Parm.Kind == TextKind.Reference && ! IsValidReference( m_value1Parm ) )
			{
				message += SR.GetString( "ReferenceInvalidValue", m_value1Parm.Text, "Value1" );
				message += "\r\n";
			}
			// Value2 literals are reported only when an operator actually uses value2, but value2
			// references are checked regardless at 690.
			if ( m_operator2Parm.TypeId == typeof( BinaryExpressionOp ).FullName &&
				(BinaryExpressionOp)m_operator2Parm.GetValue() != BinaryExpressionOp.NA )
			{
				if ( m_value2Parm.Kind == TextKind.StringLiteral )
				{
					message += SR.GetString( "ValueInvalidForType", m_value2Parm.Text, m_value2Parm.Name, m_value2Parm.TypeId );
					message += "\r\n";
				}
			}
			if ( m_operator2Parm.TypeId == typeof( CompareOp ).FullName &&
				(CompareOp)m_operator2Parm.GetValue() != CompareOp.NA )
			{
				if ( m_value2Parm.Kind == TextKind.StringLiteral )
				{
					message += SR.GetString( "ValueInvalidForType", m_value2Parm.Text, m_value2Parm.Name, m_value2Parm.TypeId );
					message += "\r\n";
				}
			}
			if ( m_value2Parm.Kind == TextKind.Reference && ! IsValidReference( m_value2Parm ) )
			{
				message += SR.GetString( "ReferenceInvalidValue", m_value2Parm.Text, "Value2" );
				message += "\r\n";
			}
			if ( message.Length > 0 )
			{
				MessageBox.Show( this, message, this.Name + " Errors" );
			}
		}

		private void PropagateExpressionType()
		{
			// propagate either value1 or value2 type id
			string expressionTypeId = GetExpressionTypeId();
			// An empty id, meaning the operand types are incompatible or unknown, leaves both
			// operands unchanged.
			if ( expressionTypeId.Length > 0 )
			{
				if ( m_value1Parm != null && m_value1Parm.TypeId != expressionTypeId )
				{
					m_value1Parm.TypeId = expressionTypeId;
					// After retyping, a reference that no longer fits is cleared rather than kept.
					if ( m_value1Parm.Kind == TextKind.Reference &&
						!IsValidReference( m_value1Parm ) )
					{
						m_value1Parm.SetValue( null );
					}
				}
				if ( m_value2Parm != null && m_value2Parm.TypeId != expressionTypeId )
				{
					m_value2Parm.TypeId = expressionTypeId;
					if ( m_value2Parm.Kind == TextKind.Reference &&
						!IsValidReference( m_value2Parm ) )
					{
						m_value2Parm.SetValue( null );
					}
				}
			}
		}

		private void HandleResultParmChange()
		{
			try
			{
				// A result that is not a reference throws into the catch, which shows the message
				// in Summary and skips the enable and summary updates below.
				if ( m_resultParm.Kind == TextKind.Reference )
				{
					// m_assignType will be null if the result value points to the
					// result of the assignment -- this is OK
					m_assignType = Host.Definition.Builder.FindReferenceType( Host.Definition, m_resultParm.Text );
					if ( m_assignType != null &&
						m_assignTypeIdParm != null &&
						hasParmChanged( m_assignTypeIdParm, m_assignType.FullName ) )
					{
						m_assignTypeIdParm.Text = m_assignType.FullName;
					}
				}
				else
				{
					// result must be assigned to a reference
					throw new ArgumentException( SR.GetString( "ValueMustBeReference", m_resultLabel.Text ) );
				}
				// Any accepted result change, including one that only runs on Leave, resets the
				// negation, both operands and the operator.
				PropagateExpressionType();
				// reset operands
				m_operator1Parm.SetValue( UnaryExpressionOp.NA );
				m_value1Parm.SetValue( null );
				m_value2Parm.SetValue( null );
				// The operator is reset with the NA of the current form's enum, because its TypeId
				// decides how HaveOperator2 and the operator handler cast it.
				if ( m_operator2Parm.TypeId == typeof( BinaryExpressionOp ).FullName )
				{
					m_operator2Parm.SetValue( BinaryExpressionOp.NA );
				}
				else
				{
					m_operator2Parm.SetValue( CompareOp.NA );
				}
				// This keeps the operator combo showing the reset value.
				m_operator2ComboBox.Text = SequenceGuiHelper.GetSymbol( m_operator2Parm.Text );
			}
			catch ( Exception catchE )
			{
				Summary = catchE.Message;
				return;
			}
			m_negateCheckBox.Enabled = !ReadOnly && HaveResult();
			m_value1ComboBox.Enabled = !ReadOnly && HaveResult();
			m_operator2ComboBox.Enabled = !ReadOnly && HaveResult();
			m_value2ComboBox.Enabled = !ReadOnly && HaveOperator2();
			SetAssignSummary();
		}

		private void HandleValue1ParmChange()
		{
			try
			{
				string oldExpressionTypeId = GetExpressionTypeId();
				// A literal leaves the previous m_value1Type in place; only a reference updates
				// it. A failed lookup shows its message and skips the summary rebuild.
				if ( m_value1Parm.Kind == TextKind.Reference )
				{
					// can throw exception
					m_value1Type = Host.Definition.Builder.FindReferenceType( Host.Definition, m_value1Parm.Text );
				}
				PropagateExpressionType();
			}
			catch ( Exception catchE )
			{
				Summary = catchE.Message;
				return;
			}
			SetAssignSummary();
		}

		private void HandleValue2ParmChange()
		{
			try
			{
				string oldExpressionTypeId = GetExpressionTypeId();
				// The same steps as HandleValue1ParmChange, applied to value2.
				if ( m_value2Parm.Kind == TextKind.Reference )
				{
					// can throw exception
					m_value2Type = Host.Definition.Builder.FindReferenceType( Host.Definition, m_value2Parm.Text );
				}
				PropagateExpressionType();
			}
			catch ( Exception catchE )
			{
				Summary = catchE.Message;
				return;
			}
			SetAssignSummary();
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Committing a result edit triggers the full reset in HandleResultParmChange.
		/// </summary>
		private void m_resultComboBox_DefinitionChanged(object sender, DefinitionChangeEventArgs data)
		{
			HandleResultParmChange();
		}

		/// <summary>
		/// Leaving the result combo runs the same reset again.
		/// </summary>
		private void m_resultComboBox_Leave(object sender, EventArgs e)
		{
			HandleResultParmChange();
		}

		private void m_operator2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			string op = SequenceGuiHelper.GetText( m_operator2ComboBox.Text );
			// The selected index decides the form. A comparison needs a bool result, and its
			// symbol is turned back into an enum name by GetText.
			if ( m_operator2ComboBox.SelectedIndex >= m_compareOpStartIndex )
			{
				if ( (object)m_assignType != (object)typeof( bool ) )
				{
					Summary = "Operator not compatible with result type";
					return;
				}
				CompareOp compareOp = (CompareOp)Enum.Parse( typeof( CompareOp ), op );
				// The method call is switched only when the form changes; otherwise only the
				// operator value is updated.
				if ( m_operator2Parm.TypeId != typeof( CompareOp ).FullName )
				{
					SwitchToAssignBooleanComparison( compareOp );
				}
				else if ( (CompareOp)m_operator2Parm.GetValue() != compareOp )
				{
					m_operator2Parm.Text = op;
				}
			}
			else
			{
				BinaryExpressionOp binaryOp = (BinaryExpressionOp)Enum.Parse( typeof( BinaryExpressionOp ), op );
				// If the operator does not fit the result type, only Summary changes and the
				// parameter is left as it was.
				if ( ! Assignment.IsBinaryOperatorTypeCompatible( binaryOp, m_assignType ) )
				{
					Summary = "Operator not compatible with result type";
					return;
				}
				if ( m_operator2Parm.TypeId != typeof( BinaryExpressionOp ).FullName )
				{
					SwitchToAssignMethodCall( binaryOp );
				}
				else if ( (BinaryExpressionOp)m_operator2Parm.GetValue() != binaryOp )
				{
					m_operator2Parm.SetValue( binaryOp );
				}
			}
			// Picking NA disables value2.
			m_value2ComboBox.Enabled = !ReadOnly && HaveOperator2();
			SetAssignSummary();
		}

		private void m_value1ComboBox_DefinitionChanged(object sender, DefinitionChangeEventArgs data)
		{
			HandleValue1ParmChange();
		}

		private void m_value1ComboBox_Leave(object sender, EventArgs e)
		{
			HandleValue1ParmChange();
		}

		private void m_value2ComboBox_DefinitionChanged(object sender, DefinitionChangeEventArgs data)
		{
			HandleValue2ParmChange();
		}

		private void m_value2ComboBox_Leave(object sender, EventArgs e)
		{
			HandleValue2ParmChange();
		}

		private void m_negateCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UnaryExpressionOp op = (UnaryExpressionOp)m_operator1Parm.GetValue();
			if ( m_negateCheckBox.Checked )
			{
				// Minus is preferred when the result type allows it, then Not, so a numeric result
				// is negated arithmetically and a bool one logically.
				if ( Assignment.IsUnaryOperatorTypeCompatible( UnaryExpressionOp.Minus, m_assignType ) )
				{
					if ( op != UnaryExpressionOp.Minus )
					{
						m_operator1Parm.SetValue( UnaryExpressionOp.Minus );
					}
				}
				else if ( Assignment.IsUnaryOperatorTypeCompatible( UnaryExpressionOp.Not, m_assignType ) )
				{
					if ( op != UnaryExpressionOp.Not )
					{
						m_operator1Parm.SetValue( UnaryExpressionOp.Not );
					}
				}
				else
				{
					Summary = "Cannot negate this expression";
					// Unchecking here raises CheckedChanged again, which runs the unchecked branch
					// below.
					m_negateCheckBox.Checked = false;
					return;
				}
			}
			else
			{
				if ( op != UnaryExpressionOp.NA )
				{
					m_operator1Parm.SetValue( UnaryExpressionOp.NA );
				}
			}
			SetAssignSummary();
		}

		private void AssignmentItemEditor_Leave(object sender, EventArgs e)
		{
			// Validation runs when focus leaves the whole editor, not on each edit.
			ValidateParameters();
		}

		#endregion

	}
}
