/*
 * Binds a limit-check sequence item's property overrides to a WinForms editor panel: the measured
 * value, the limits, the comparison type, and the report units, prefix and digits. Assigning
 * SelectedObject runs InitializeForm. It finds the named properties and picks one of two modes: a
 * two-sided check (LowerLimit/UpperLimit) or an equality check (a single Limit). It then turns the
 * stored comparison enum into a min/max CompareOp pair, hooks the value combos, and refreshes
 * fields and enabled states. User edits flow back as writes to the same NamedValue objects.
 * Comparison dropdowns are rebuilt into a comparison type, and decoration controls create or
 * update overrides through CreateOverride. A change to the measured value's data type can switch
 * the item between the two modes. m_resettingDecorations mutes the decoration handlers while
 * ResetDecorations rewrites overrides.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.ResultsManagement;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// UI class for creating a new limit check item.
	/// </summary>
	public class LimitCheckItemEditor : Editor
	{
		/// <summary>
		/// Display-only sentinel for the empty prefix choice. When it is selected,
		/// m_prefixComboBox_SelectedIndexChanged never creates an override; it only sets an
		/// existing non-empty one to SiPrefix.None.
		/// </summary>
		private const string s_noPrefix = "<NoPrefix>";
		/// <summary>
		/// Display-only sentinel for "no units". UpdateFormFields shows it when ReportUnits is
		/// missing or empty, and selecting it clears an existing override's text instead of storing
		/// this string.
		/// </summary>
		private const string s_noUnits = "<NoUnits>";

		#region MemberVariables

		/// <summary>
		/// The three ElementValueCombo controls are bound to m_minimum, m_maximum and m_value by
		/// UpdateFormFields. Their DefinitionChanged events drive m_value_Changed and the summary
		/// refresh.
		/// </summary>
		private ElementValueCombo m_minimumComboBox;
		private System.Windows.Forms.Label m_minimumLabel;
		private System.Windows.Forms.Label m_maximumLabel;
		private ElementValueCombo m_maximumComboBox;
		/// <summary>
		/// Both comparison dropdowns hold operator symbols from SequenceGuiHelper.GetSymbol. The
		/// handlers turn the selected symbol back into a CompareOp with GetText and Enum.Parse, so
		/// items must stay symbols of CompareOp names.
		/// </summary>
		private System.Windows.Forms.ComboBox m_minCompareComboBox;
		private System.Windows.Forms.ComboBox m_maxCompareComboBox;
		private ElementValueCombo m_valueComboBox;
		private System.Windows.Forms.Label m_valueLabel;
		private System.Windows.Forms.ComboBox m_prefixComboBox;
		private System.Windows.Forms.ComboBox m_unitsComboBox;
		/// <summary>
		/// Range is set to 0..15 in FillDecorationDropDowns, so Convert.ToInt16 of its Value always
		/// fits.
		/// </summary>
		private System.Windows.Forms.NumericUpDown m_digitsNumericUpDown;
		private System.Windows.Forms.Label m_digitsLabel;
		private System.Windows.Forms.GroupBox m_reportGroupBox1;
		/// <summary>
		/// The two radio buttons mirror IsPublishOnly: save-only is checked exactly when the stored
		/// comparison is Save_Only or Save_Only_Eq.
		/// </summary>
		private System.Windows.Forms.RadioButton m_saveOnlyRadioButton;
		private System.Windows.Forms.RadioButton m_checkAndSaveRadioButton;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Becomes null when SelectedObject is set to null. Every method other than that setter
		/// dereferences it without a check.
		/// </summary>
		private LimitCheckItemDefinition m_limitCheckItem;		// The edited limit check

		// Some limit checks are "equalityCheck" versions, which have the same comparison in for each range
		// end. This bool specifies whether the current limitcheck is an equalityCkeck or a min/max limit check.
		private bool m_equalityCheck;

		// During the loading of an existing item, various events are triggered on the propertyvalue overrides. The
		// following flag is a clumsy way of converting those events into NOOPs. There might be a better way.
		private bool m_resettingDecorations;

		/// <summary>
		/// These fields are the same NamedValue objects held in m_limitCheckItem.Properties, so
		/// setting them edits the item directly. In equality mode m_minimum is the "Limit"
		/// property, and m_maximum may be null.
		/// </summary>
		private NamedValue m_minimum;					// The minimum value for limit check
		private NamedValue m_maximum;					// The maximum value for limit check
		private NamedValue m_value;						// The measured value to be checked
		/// <summary>
		/// Holds the element type name of the measured value; for an array value it holds the
		/// array's element type. m_value_Changed keeps it current.
		/// </summary>
		private NamedValue m_compareTypeId;				// The data type of the values being compared
		/// <summary>
		/// Holds a TwoSidedComparisonType in min/max mode and a SingleSidedComparisonType in
		/// equality mode. The casts throughout the class rely on this matching m_equalityCheck.
		/// </summary>
		private NamedValue m_comparisonType;				// The comparison (i.e., <= etc.) to perform
		/// <summary>
		/// The three decoration fields are null when the item has no such override. The control
		/// handlers create them on first use through CreateOverride.
		/// </summary>
		private NamedValue m_reportUnits;					// The report units for value
		private NamedValue m_reportPrefix;				// The report SI prefix for value
		private NamedValue m_reportDigits;				// The report digits for value

		/// <summary>
		/// CompareOp.NA marks an end with no check. Each time m_comparisonType is read or written,
		/// these are rederived from it by GetMinCompareOp/GetMaxCompareOp or GetEqualityCompareOp.
		/// </summary>
		private CompareOp m_minCompare;					// The comparison operation to perform at minimum limit
		private CompareOp m_maxCompare;					// The comparison operation to perform at maximum limit

		#endregion //MemberVariables

		/// <summary>
		/// Constructs an initialized instance of <c>LimitCheckItemEditor</c> that is ready for use.
		/// </summary>
		public LimitCheckItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources used by this <b>Editor</b>.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Unhooks the DefinitionChanged handlers that InitializeForm attached before the child
			// components are disposed.
			if ( disposing )
			{
				m_valueComboBox.DefinitionChanged -= new DefinitionChangeEventHandler( m_value_Changed );
				m_minimumComboBox.DefinitionChanged -= new DefinitionChangeEventHandler( m_minimum_Changed );
				m_maximumComboBox.DefinitionChanged -= new DefinitionChangeEventHandler( m_maximum_Changed );

				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Returns the file name of Html file containing help for this <b>Editor</b>.
		/// </summary>
		public override string HelpHtm
		{
			get
			{
				// Fixed help page name; it does not vary with the edited item or its mode.
				return "Adding_a_Limit_Check.htm";
			}
		}

		/// <summary>
		/// Returns the default comment for a limit check item.
		/// </summary>
		/// <param name="kind">The sequence item kind for which to retrieve a comment.</param>
		/// <param name="forThisObject">the sequence item object for which to retrieve a comment.</param>
		/// <returns>Default comment for the kind and object specified</returns>
		public override string GetDefaultComment( SequenceContentKind kind, object forThisObject )
		{
			// Get default comment based on item type string.
			string defaultComment = base.GetDefaultComment( kind, forThisObject );

			// Returns the base class's comment unchanged for every kind.
			return defaultComment;
		}

		#region Editor SelectedObject and ReadOnly properties/events

		/// <summary>
		/// Gets or sets the sequence item that is being edited by this <b>Editor</b>.
		/// </summary>
		public override object SelectedObject
		{
			get { return m_limitCheckItem; }
			set
			{
				// The base is updated first, so it also sees null when the selection is cleared.
				base.SelectedObject = value;
				if ( value == null )
				{
					m_limitCheckItem = null;
					return;
				}
					
				// Any non-null value of another type throws ArgumentException before
				// InitializeForm runs.
				if ( !(value is LimitCheckItemDefinition) )
				{
					throw new ArgumentException( "SelectedObject must be a LimitCheckItemDefinition" );
				}
				m_limitCheckItem = value as LimitCheckItemDefinition;

				// Clears any error shown on the editor before the controls are rebuilt from the
				// new item.
				SetError( this, String.Empty );
				// Rebuilds every control and rebinds the event handlers from the newly selected
				// item.
				InitializeForm();
			}
		}

		/// <summary>
		/// Updates the display of the <b>Editor</b> when the <b>ReadOnly</b> property is changed.
		/// </summary>
		public override void OnReadOnlyChanged()
		{
			base.OnReadOnlyChanged();
			UpdateEnables();
		}

		/// <summary>
		/// Create a new selected object for omitting a new LimitCheckItem
		/// </summary>
		/// <returns>The newly created LimitCheckItem</returns>
		/// <param name="kind">Kind of the new object.</param>
		/// <param name="proposedIndex">Index of the new sequence item</param>
		public override object CreateNewSelectedObject( SequenceContentKind kind, int proposedIndex )
		{
			CheckCreateParameters( kind, proposedIndex );
			// The new item gets the default overrides for TwoSidedLimitChecker, so InitializeForm
			// finds LowerLimit and starts it in min/max mode.
			SequenceItemDefinition newObject = Builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(LimitCheckItemDefinition),
				kind.DefaultItemName,
				String.Empty,
				null,
				Builder.SequenceItem.BuildDefaultOverrides(typeof(TwoSidedLimitChecker).FullName));

			// Places the new item under the parent found for the proposed index before it is
			// loaded into the form.
			newObject.Parent = Helper.FindParent( proposedIndex );
			newObject.Comment = GetDefaultComment(kind, newObject);
			
			// temporarily turn off the reference validation, because we're currently adding to a sequence, and
			// therefore anything that looks like a reference, really isn't one.
			newObject.AllowReferenceValidation = false;
			// Assigning SelectedObject runs InitializeForm, which may write the comparison type
			// while reference validation is still off. Validation is turned back on only
			// afterwards.
			SelectedObject = newObject;
			newObject.AllowReferenceValidation = true;

			return newObject;
		}

		#endregion // Editor SelectedObject and ReadOnly properties/events

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(LimitCheckItemEditor));
			this.m_valueComboBox = new ElementValueCombo();
			this.m_valueLabel = new System.Windows.Forms.Label();
			this.m_minimumComboBox = new ElementValueCombo();
			this.m_minimumLabel = new System.Windows.Forms.Label();
			this.m_maximumLabel = new System.Windows.Forms.Label();
			this.m_maximumComboBox = new ElementValueCombo();
			this.m_minCompareComboBox = new System.Windows.Forms.ComboBox();
			this.m_maxCompareComboBox = new System.Windows.Forms.ComboBox();
			this.m_prefixComboBox = new System.Windows.Forms.ComboBox();
			this.m_unitsComboBox = new System.Windows.Forms.ComboBox();
			this.m_digitsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_digitsLabel = new System.Windows.Forms.Label();
			this.m_reportGroupBox1 = new System.Windows.Forms.GroupBox();
			this.m_saveOnlyRadioButton = new System.Windows.Forms.RadioButton();
			this.m_checkAndSaveRadioButton = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.m_digitsNumericUpDown)).BeginInit();
			this.m_reportGroupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_valueComboBox
			// 
			this.m_valueComboBox.AccessibleDescription = resources.GetString("m_valueComboBox.AccessibleDescription");
			this.m_valueComboBox.AccessibleName = resources.GetString("m_valueComboBox.AccessibleName");
			this.m_valueComboBox.AllowTypeChanges = true;
			this.m_valueComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_valueComboBox.Anchor")));
			this.m_valueComboBox.AutoScroll = ((bool)(resources.GetObject("m_valueComboBox.AutoScroll")));
			this.m_valueComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_valueComboBox.AutoScrollMargin")));
			this.m_valueComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_valueComboBox.AutoScrollMinSize")));
			this.m_valueComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_valueComboBox.BackgroundImage")));
			this.m_valueComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_valueComboBox.Dock")));
			this.m_valueComboBox.Enabled = ((bool)(resources.GetObject("m_valueComboBox.Enabled")));
			this.m_valueComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_valueComboBox.Font")));
			this.m_valueComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_valueComboBox.ImeMode")));
			this.m_valueComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_valueComboBox.Location")));
			this.m_valueComboBox.Name = "m_valueComboBox";
			this.m_valueComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_valueComboBox.RightToLeft")));
			this.m_valueComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_valueComboBox.Size")));
			this.m_valueComboBox.TabIndex = ((int)(resources.GetObject("m_valueComboBox.TabIndex")));
			this.m_valueComboBox.Visible = ((bool)(resources.GetObject("m_valueComboBox.Visible")));
			// 
			// m_valueLabel
			// 
			this.m_valueLabel.AccessibleDescription = resources.GetString("m_valueLabel.AccessibleDescription");
			this.m_valueLabel.AccessibleName = resources.GetString("m_valueLabel.AccessibleName");
			this.m_valueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_valueLabel.Anchor")));
			this.m_valueLabel.AutoSize = ((bool)(resources.GetObject("m_valueLabel.AutoSize")));
			this.m_valueLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_valueLabel.Dock")));
			this.m_valueLabel.Enabled = ((bool)(resources.GetObject("m_valueLabel.Enabled")));
			this.m_valueLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_valueLabel.Font")));
			this.m_valueLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_valueLabel.Image")));
			this.m_valueLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_valueLabel.ImageAlign")));
			this.m_valueLabel.ImageIndex = ((int)(resources.GetObject("m_valueLabel.ImageIndex")));
			this.m_valueLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_valueLabel.ImeMode")));
			this.m_valueLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_valueLabel.Location")));
			this.m_valueLabel.Name = "m_valueLabel";
			this.m_valueLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_valueLabel.RightToLeft")));
			this.m_valueLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_valueLabel.Size")));
			this.m_valueLabel.TabIndex = ((int)(resources.GetObject("m_valueLabel.TabIndex")));
			this.m_valueLabel.Text = resources.GetString("m_valueLabel.Text");
			this.m_valueLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_valueLabel.TextAlign")));
			this.m_valueLabel.Visible = ((bool)(resources.GetObject("m_valueLabel.Visible")));
			// 
			// m_minimumComboBox
			// 
			this.m_minimumComboBox.AccessibleDescription = resources.GetString("m_minimumComboBox.AccessibleDescription");
			this.m_minimumComboBox.AccessibleName = resources.GetString("m_minimumComboBox.AccessibleName");
			this.m_minimumComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_minimumComboBox.Anchor")));
			this.m_minimumComboBox.AutoScroll = ((bool)(resources.GetObject("m_minimumComboBox.AutoScroll")));
			this.m_minimumComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_minimumComboBox.AutoScrollMargin")));
			this.m_minimumComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_minimumComboBox.AutoScrollMinSize")));
			this.m_minimumComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_minimumComboBox.BackgroundImage")));
			this.m_minimumComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_minimumComboBox.Dock")));
			this.m_minimumComboBox.Enabled = ((bool)(resources.GetObject("m_minimumComboBox.Enabled")));
			this.m_minimumComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_minimumComboBox.Font")));
			this.m_minimumComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_minimumComboBox.ImeMode")));
			this.m_minimumComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_minimumComboBox.Location")));
			this.m_minimumComboBox.Name = "m_minimumComboBox";
			this.m_minimumComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_minimumComboBox.RightToLeft")));
			this.m_minimumComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_minimumComboBox.Size")));
			this.m_minimumComboBox.TabIndex = ((int)(resources.GetObject("m_minimumComboBox.TabIndex")));
			this.m_minimumComboBox.Visible = ((bool)(resources.GetObject("m_minimumComboBox.Visible")));
			// 
			// m_minimumLabel
			// 
			this.m_minimumLabel.AccessibleDescription = resources.GetString("m_minimumLabel.AccessibleDescription");
			this.m_minimumLabel.AccessibleName = resources.GetString("m_minimumLabel.AccessibleName");
			this.m_minimumLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_minimumLabel.Anchor")));
			this.m_minimumLabel.AutoSize = ((bool)(resources.GetObject("m_minimumLabel.AutoSize")));
			this.m_minimumLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_minimumLabel.Dock")));
			this.m_minimumLabel.Enabled = ((bool)(resources.GetObject("m_minimumLabel.Enabled")));
			this.m_minimumLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_minimumLabel.Font")));
			this.m_minimumLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_minimumLabel.Image")));
			this.m_minimumLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_minimumLabel.ImageAlign")));
			this.m_minimumLabel.ImageIndex = ((int)(resources.GetObject("m_minimumLabel.ImageIndex")));
			this.m_minimumLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_minimumLabel.ImeMode")));
			this.m_minimumLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_minimumLabel.Location")));
			this.m_minimumLabel.Name = "m_minimumLabel";
			this.m_minimumLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_minimumLabel.RightToLeft")));
			this.m_minimumLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_minimumLabel.Size")));
			this.m_minimumLabel.TabIndex = ((int)(resources.GetObject("m_minimumLabel.TabIndex")));
			this.m_minimumLabel.Text = resources.GetString("m_minimumLabel.Text");
			this.m_minimumLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_minimumLabel.TextAlign")));
			this.m_minimumLabel.Visible = ((bool)(resources.GetObject("m_minimumLabel.Visible")));
			// 
			// m_maximumLabel
			// 
			this.m_maximumLabel.AccessibleDescription = resources.GetString("m_maximumLabel.AccessibleDescription");
			this.m_maximumLabel.AccessibleName = resources.GetString("m_maximumLabel.AccessibleName");
			this.m_maximumLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_maximumLabel.Anchor")));
			this.m_maximumLabel.AutoSize = ((bool)(resources.GetObject("m_maximumLabel.AutoSize")));
			this.m_maximumLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_maximumLabel.Dock")));
			this.m_maximumLabel.Enabled = ((bool)(resources.GetObject("m_maximumLabel.Enabled")));
			this.m_maximumLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_maximumLabel.Font")));
			this.m_maximumLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_maximumLabel.Image")));
			this.m_maximumLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_maximumLabel.ImageAlign")));
			this.m_maximumLabel.ImageIndex = ((int)(resources.GetObject("m_maximumLabel.ImageIndex")));
			this.m_maximumLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_maximumLabel.ImeMode")));
			this.m_maximumLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_maximumLabel.Location")));
			this.m_maximumLabel.Name = "m_maximumLabel";
			this.m_maximumLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_maximumLabel.RightToLeft")));
			this.m_maximumLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_maximumLabel.Size")));
			this.m_maximumLabel.TabIndex = ((int)(resources.GetObject("m_maximumLabel.TabIndex")));
			this.m_maximumLabel.Text = resources.GetString("m_maximumLabel.Text");
			this.m_maximumLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_maximumLabel.TextAlign")));
			this.m_maximumLabel.Visible = ((bool)(resources.GetObject("m_maximumLabel.Visible")));
			// 
			// m_maximumComboBox
			// 
			this.m_maximumComboBox.AccessibleDescription = resources.GetString("m_maximumComboBox.AccessibleDescription");
			this.m_maximumComboBox.AccessibleName = resources.GetString("m_maximumComboBox.AccessibleName");
			this.m_maximumComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_maximumComboBox.Anchor")));
			this.m_maximumComboBox.AutoScroll = ((bool)(resources.GetObject("m_maximumComboBox.AutoScroll")));
			this.m_maximumComboBox.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("m_maximumComboBox.AutoScrollMargin")));
			this.m_maximumComboBox.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("m_maximumComboBox.AutoScrollMinSize")));
			this.m_maximumComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_maximumComboBox.BackgroundImage")));
			this.m_maximumComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_maximumComboBox.Dock")));
			this.m_maximumComboBox.Enabled = ((bool)(resources.GetObject("m_maximumComboBox.Enabled")));
			this.m_maximumComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_maximumComboBox.Font")));
			this.m_maximumComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_maximumComboBox.ImeMode")));
			this.m_maximumComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_maximumComboBox.Location")));
			this.m_maximumComboBox.Name = "m_maximumComboBox";
			this.m_maximumComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_maximumComboBox.RightToLeft")));
			this.m_maximumComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_maximumComboBox.Size")));
			this.m_maximumComboBox.TabIndex = ((int)(resources.GetObject("m_maximumComboBox.TabIndex")));
			this.m_maximumComboBox.Visible = ((bool)(resources.GetObject("m_maximumComboBox.Visible")));
			// 
			// m_minCompareComboBox
			// 
			this.m_minCompareComboBox.AccessibleDescription = resources.GetString("m_minCompareComboBox.AccessibleDescription");
			this.m_minCompareComboBox.AccessibleName = resources.GetString("m_minCompareComboBox.AccessibleName");
			this.m_minCompareComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_minCompareComboBox.Anchor")));
			this.m_minCompareComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_minCompareComboBox.BackgroundImage")));
			this.m_minCompareComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_minCompareComboBox.Dock")));
			this.m_minCompareComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_minCompareComboBox.Enabled = ((bool)(resources.GetObject("m_minCompareComboBox.Enabled")));
			this.m_minCompareComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_minCompareComboBox.Font")));
			this.m_minCompareComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_minCompareComboBox.ImeMode")));
			this.m_minCompareComboBox.IntegralHeight = ((bool)(resources.GetObject("m_minCompareComboBox.IntegralHeight")));
			this.m_minCompareComboBox.ItemHeight = ((int)(resources.GetObject("m_minCompareComboBox.ItemHeight")));
			this.m_minCompareComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_minCompareComboBox.Location")));
			this.m_minCompareComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_minCompareComboBox.MaxDropDownItems")));
			this.m_minCompareComboBox.MaxLength = ((int)(resources.GetObject("m_minCompareComboBox.MaxLength")));
			this.m_minCompareComboBox.Name = "m_minCompareComboBox";
			this.m_minCompareComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_minCompareComboBox.RightToLeft")));
			this.m_minCompareComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_minCompareComboBox.Size")));
			this.m_minCompareComboBox.TabIndex = ((int)(resources.GetObject("m_minCompareComboBox.TabIndex")));
			this.m_minCompareComboBox.Text = resources.GetString("m_minCompareComboBox.Text");
			this.m_minCompareComboBox.Visible = ((bool)(resources.GetObject("m_minCompareComboBox.Visible")));
			this.m_minCompareComboBox.SelectedIndexChanged += new System.EventHandler(this.m_minCompareComboBox_SelectedIndexChanged);
			// 
			// m_maxCompareComboBox
			// 
			this.m_maxCompareComboBox.AccessibleDescription = resources.GetString("m_maxCompareComboBox.AccessibleDescription");
			this.m_maxCompareComboBox.AccessibleName = resources.GetString("m_maxCompareComboBox.AccessibleName");
			this.m_maxCompareComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_maxCompareComboBox.Anchor")));
			this.m_maxCompareComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_maxCompareComboBox.BackgroundImage")));
			this.m_maxCompareComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_maxCompareComboBox.Dock")));
			this.m_maxCompareComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_maxCompareComboBox.Enabled = ((bool)(resources.GetObject("m_maxCompareComboBox.Enabled")));
			this.m_maxCompareComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_maxCompareComboBox.Font")));
			this.m_maxCompareComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_maxCompareComboBox.ImeMode")));
			this.m_maxCompareComboBox.IntegralHeight = ((bool)(resources.GetObject("m_maxCompareComboBox.IntegralHeight")));
			this.m_maxCompareComboBox.ItemHeight = ((int)(resources.GetObject("m_maxCompareComboBox.ItemHeight")));
			this.m_maxCompareComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_maxCompareComboBox.Location")));
			this.m_maxCompareComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_maxCompareComboBox.MaxDropDownItems")));
			this.m_maxCompareComboBox.MaxLength = ((int)(resources.GetObject("m_maxCompareComboBox.MaxLength")));
			this.m_maxCompareComboBox.Name = "m_maxCompareComboBox";
			this.m_maxCompareComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_maxCompareComboBox.RightToLeft")));
			this.m_maxCompareComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_maxCompareComboBox.Size")));
			this.m_maxCompareComboBox.TabIndex = ((int)(resources.GetObject("m_maxCompareComboBox.TabIndex")));
			this.m_maxCompareComboBox.Text = resources.GetString("m_maxCompareComboBox.Text");
			this.m_maxCompareComboBox.Visible = ((bool)(resources.GetObject("m_maxCompareComboBox.Visible")));
			this.m_maxCompareComboBox.SelectedIndexChanged += new System.EventHandler(this.m_maxCompareComboBox_SelectedIndexChanged);
			// 
			// m_prefixComboBox
			// 
			this.m_prefixComboBox.AccessibleDescription = resources.GetString("m_prefixComboBox.AccessibleDescription");
			this.m_prefixComboBox.AccessibleName = resources.GetString("m_prefixComboBox.AccessibleName");
			this.m_prefixComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_prefixComboBox.Anchor")));
			this.m_prefixComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_prefixComboBox.BackgroundImage")));
			this.m_prefixComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_prefixComboBox.Dock")));
			this.m_prefixComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_prefixComboBox.Enabled = ((bool)(resources.GetObject("m_prefixComboBox.Enabled")));
			this.m_prefixComboBox.Font = ((System.Drawing.Font)(resources.GetObject("m_prefixComboBox.Font")));
			this.m_prefixComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_prefixComboBox.ImeMode")));
			this.m_prefixComboBox.IntegralHeight = ((bool)(resources.GetObject("m_prefixComboBox.IntegralHeight")));
			this.m_prefixComboBox.ItemHeight = ((int)(resources.GetObject("m_prefixComboBox.ItemHeight")));
			this.m_prefixComboBox.Location = ((System.Drawing.Point)(resources.GetObject("m_prefixComboBox.Location")));
			this.m_prefixComboBox.MaxDropDownItems = ((int)(resources.GetObject("m_prefixComboBox.MaxDropDownItems")));
			this.m_prefixComboBox.MaxLength = ((int)(resources.GetObject("m_prefixComboBox.MaxLength")));
			this.m_prefixComboBox.Name = "m_prefixComboBox";
			this.m_prefixComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_prefixComboBox.RightToLeft")));
			this.m_prefixComboBox.Size = ((System.Drawing.Size)(resources.GetObject("m_prefixComboBox.Size")));
			this.m_prefixComboBox.Sorted = true;
			this.m_prefixComboBox.TabIndex = ((int)(resources.GetObject("m_prefixComboBox.TabIndex")));
			this.m_prefixComboBox.Text = resources.GetString("m_prefixComboBox.Text");
			this.m_prefixComboBox.Visible = ((bool)(resources.GetObject("m_prefixComboBox.Visible")));
			this.m_prefixComboBox.SelectedIndexChanged += new System.EventHandler(this.m_prefixComboBox_SelectedIndexChanged);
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
			this.m_unitsComboBox.TextChanged += new System.EventHandler(this.m_unitsComboBox_TextChanged);
			// 
			// m_digitsNumericUpDown
			// 
			this.m_digitsNumericUpDown.AccessibleDescription = resources.GetString("m_digitsNumericUpDown.AccessibleDescription");
			this.m_digitsNumericUpDown.AccessibleName = resources.GetString("m_digitsNumericUpDown.AccessibleName");
			this.m_digitsNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_digitsNumericUpDown.Anchor")));
			this.m_digitsNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_digitsNumericUpDown.Dock")));
			this.m_digitsNumericUpDown.Enabled = ((bool)(resources.GetObject("m_digitsNumericUpDown.Enabled")));
			this.m_digitsNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("m_digitsNumericUpDown.Font")));
			this.m_digitsNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_digitsNumericUpDown.ImeMode")));
			this.m_digitsNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("m_digitsNumericUpDown.Location")));
			this.m_digitsNumericUpDown.Name = "m_digitsNumericUpDown";
			this.m_digitsNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_digitsNumericUpDown.RightToLeft")));
			this.m_digitsNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("m_digitsNumericUpDown.Size")));
			this.m_digitsNumericUpDown.TabIndex = ((int)(resources.GetObject("m_digitsNumericUpDown.TabIndex")));
			this.m_digitsNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_digitsNumericUpDown.TextAlign")));
			this.m_digitsNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("m_digitsNumericUpDown.ThousandsSeparator")));
			this.m_digitsNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("m_digitsNumericUpDown.UpDownAlign")));
			this.m_digitsNumericUpDown.Visible = ((bool)(resources.GetObject("m_digitsNumericUpDown.Visible")));
			this.m_digitsNumericUpDown.ValueChanged += new System.EventHandler(this.m_digitsNumericUpDown_ValueChanged);
			this.m_digitsNumericUpDown.Leave += new System.EventHandler(this.m_digitsNumericUpDown_Leave);
			// 
			// m_digitsLabel
			// 
			this.m_digitsLabel.AccessibleDescription = resources.GetString("m_digitsLabel.AccessibleDescription");
			this.m_digitsLabel.AccessibleName = resources.GetString("m_digitsLabel.AccessibleName");
			this.m_digitsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_digitsLabel.Anchor")));
			this.m_digitsLabel.AutoSize = ((bool)(resources.GetObject("m_digitsLabel.AutoSize")));
			this.m_digitsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_digitsLabel.Dock")));
			this.m_digitsLabel.Enabled = ((bool)(resources.GetObject("m_digitsLabel.Enabled")));
			this.m_digitsLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_digitsLabel.Font")));
			this.m_digitsLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_digitsLabel.Image")));
			this.m_digitsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_digitsLabel.ImageAlign")));
			this.m_digitsLabel.ImageIndex = ((int)(resources.GetObject("m_digitsLabel.ImageIndex")));
			this.m_digitsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_digitsLabel.ImeMode")));
			this.m_digitsLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_digitsLabel.Location")));
			this.m_digitsLabel.Name = "m_digitsLabel";
			this.m_digitsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_digitsLabel.RightToLeft")));
			this.m_digitsLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_digitsLabel.Size")));
			this.m_digitsLabel.TabIndex = ((int)(resources.GetObject("m_digitsLabel.TabIndex")));
			this.m_digitsLabel.Text = resources.GetString("m_digitsLabel.Text");
			this.m_digitsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_digitsLabel.TextAlign")));
			this.m_digitsLabel.Visible = ((bool)(resources.GetObject("m_digitsLabel.Visible")));
			// 
			// m_reportGroupBox1
			// 
			this.m_reportGroupBox1.AccessibleDescription = resources.GetString("m_reportGroupBox1.AccessibleDescription");
			this.m_reportGroupBox1.AccessibleName = resources.GetString("m_reportGroupBox1.AccessibleName");
			this.m_reportGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_reportGroupBox1.Anchor")));
			this.m_reportGroupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_reportGroupBox1.BackgroundImage")));
			this.m_reportGroupBox1.Controls.Add(this.m_digitsNumericUpDown);
			this.m_reportGroupBox1.Controls.Add(this.m_digitsLabel);
			this.m_reportGroupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_reportGroupBox1.Dock")));
			this.m_reportGroupBox1.Enabled = ((bool)(resources.GetObject("m_reportGroupBox1.Enabled")));
			this.m_reportGroupBox1.Font = ((System.Drawing.Font)(resources.GetObject("m_reportGroupBox1.Font")));
			this.m_reportGroupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_reportGroupBox1.ImeMode")));
			this.m_reportGroupBox1.Location = ((System.Drawing.Point)(resources.GetObject("m_reportGroupBox1.Location")));
			this.m_reportGroupBox1.Name = "m_reportGroupBox1";
			this.m_reportGroupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_reportGroupBox1.RightToLeft")));
			this.m_reportGroupBox1.Size = ((System.Drawing.Size)(resources.GetObject("m_reportGroupBox1.Size")));
			this.m_reportGroupBox1.TabIndex = ((int)(resources.GetObject("m_reportGroupBox1.TabIndex")));
			this.m_reportGroupBox1.TabStop = false;
			this.m_reportGroupBox1.Text = resources.GetString("m_reportGroupBox1.Text");
			this.m_reportGroupBox1.Visible = ((bool)(resources.GetObject("m_reportGroupBox1.Visible")));
			// 
			// m_saveOnlyRadioButton
			// 
			this.m_saveOnlyRadioButton.AccessibleDescription = resources.GetString("m_saveOnlyRadioButton.AccessibleDescription");
			this.m_saveOnlyRadioButton.AccessibleName = resources.GetString("m_saveOnlyRadioButton.AccessibleName");
			this.m_saveOnlyRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_saveOnlyRadioButton.Anchor")));
			this.m_saveOnlyRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_saveOnlyRadioButton.Appearance")));
			this.m_saveOnlyRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_saveOnlyRadioButton.BackgroundImage")));
			this.m_saveOnlyRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_saveOnlyRadioButton.CheckAlign")));
			this.m_saveOnlyRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_saveOnlyRadioButton.Dock")));
			this.m_saveOnlyRadioButton.Enabled = ((bool)(resources.GetObject("m_saveOnlyRadioButton.Enabled")));
			this.m_saveOnlyRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_saveOnlyRadioButton.FlatStyle")));
			this.m_saveOnlyRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("m_saveOnlyRadioButton.Font")));
			this.m_saveOnlyRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("m_saveOnlyRadioButton.Image")));
			this.m_saveOnlyRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_saveOnlyRadioButton.ImageAlign")));
			this.m_saveOnlyRadioButton.ImageIndex = ((int)(resources.GetObject("m_saveOnlyRadioButton.ImageIndex")));
			this.m_saveOnlyRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_saveOnlyRadioButton.ImeMode")));
			this.m_saveOnlyRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("m_saveOnlyRadioButton.Location")));
			this.m_saveOnlyRadioButton.Name = "m_saveOnlyRadioButton";
			this.m_saveOnlyRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_saveOnlyRadioButton.RightToLeft")));
			this.m_saveOnlyRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("m_saveOnlyRadioButton.Size")));
			this.m_saveOnlyRadioButton.TabIndex = ((int)(resources.GetObject("m_saveOnlyRadioButton.TabIndex")));
			this.m_saveOnlyRadioButton.Text = resources.GetString("m_saveOnlyRadioButton.Text");
			this.m_saveOnlyRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_saveOnlyRadioButton.TextAlign")));
			this.m_saveOnlyRadioButton.Visible = ((bool)(resources.GetObject("m_saveOnlyRadioButton.Visible")));
			this.m_saveOnlyRadioButton.CheckedChanged += new System.EventHandler(this.m_saveOnlyRadioButton_CheckedChanged);
			// 
			// m_checkAndSaveRadioButton
			// 
			this.m_checkAndSaveRadioButton.AccessibleDescription = resources.GetString("m_checkAndSaveRadioButton.AccessibleDescription");
			this.m_checkAndSaveRadioButton.AccessibleName = resources.GetString("m_checkAndSaveRadioButton.AccessibleName");
			this.m_checkAndSaveRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_checkAndSaveRadioButton.Anchor")));
			this.m_checkAndSaveRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_checkAndSaveRadioButton.Appearance")));
			this.m_checkAndSaveRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_checkAndSaveRadioButton.BackgroundImage")));
			this.m_checkAndSaveRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkAndSaveRadioButton.CheckAlign")));
			this.m_checkAndSaveRadioButton.Checked = true;
			this.m_checkAndSaveRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_checkAndSaveRadioButton.Dock")));
			this.m_checkAndSaveRadioButton.Enabled = ((bool)(resources.GetObject("m_checkAndSaveRadioButton.Enabled")));
			this.m_checkAndSaveRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_checkAndSaveRadioButton.FlatStyle")));
			this.m_checkAndSaveRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("m_checkAndSaveRadioButton.Font")));
			this.m_checkAndSaveRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("m_checkAndSaveRadioButton.Image")));
			this.m_checkAndSaveRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkAndSaveRadioButton.ImageAlign")));
			this.m_checkAndSaveRadioButton.ImageIndex = ((int)(resources.GetObject("m_checkAndSaveRadioButton.ImageIndex")));
			this.m_checkAndSaveRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_checkAndSaveRadioButton.ImeMode")));
			this.m_checkAndSaveRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("m_checkAndSaveRadioButton.Location")));
			this.m_checkAndSaveRadioButton.Name = "m_checkAndSaveRadioButton";
			this.m_checkAndSaveRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_checkAndSaveRadioButton.RightToLeft")));
			this.m_checkAndSaveRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("m_checkAndSaveRadioButton.Size")));
			this.m_checkAndSaveRadioButton.TabIndex = ((int)(resources.GetObject("m_checkAndSaveRadioButton.TabIndex")));
			this.m_checkAndSaveRadioButton.TabStop = true;
			this.m_checkAndSaveRadioButton.Text = resources.GetString("m_checkAndSaveRadioButton.Text");
			this.m_checkAndSaveRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_checkAndSaveRadioButton.TextAlign")));
			this.m_checkAndSaveRadioButton.Visible = ((bool)(resources.GetObject("m_checkAndSaveRadioButton.Visible")));
			// 
			// LimitCheckItemEditor
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.m_checkAndSaveRadioButton);
			this.Controls.Add(this.m_saveOnlyRadioButton);
			this.Controls.Add(this.m_unitsComboBox);
			this.Controls.Add(this.m_prefixComboBox);
			this.Controls.Add(this.m_minimumComboBox);
			this.Controls.Add(this.m_maxCompareComboBox);
			this.Controls.Add(this.m_minCompareComboBox);
			this.Controls.Add(this.m_maximumComboBox);
			this.Controls.Add(this.m_maximumLabel);
			this.Controls.Add(this.m_minimumLabel);
			this.Controls.Add(this.m_valueLabel);
			this.Controls.Add(this.m_valueComboBox);
			this.Controls.Add(this.m_reportGroupBox1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "LimitCheckItemEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Leave += new System.EventHandler(this.LimitCheckItemEditor_Leave);
			this.Controls.SetChildIndex(this.m_reportGroupBox1, 0);
			this.Controls.SetChildIndex(this.m_valueComboBox, 0);
			this.Controls.SetChildIndex(this.m_valueLabel, 0);
			this.Controls.SetChildIndex(this.m_minimumLabel, 0);
			this.Controls.SetChildIndex(this.m_maximumLabel, 0);
			this.Controls.SetChildIndex(this.m_maximumComboBox, 0);
			this.Controls.SetChildIndex(this.m_minCompareComboBox, 0);
			this.Controls.SetChildIndex(this.m_maxCompareComboBox, 0);
			this.Controls.SetChildIndex(this.m_minimumComboBox, 0);
			this.Controls.SetChildIndex(this.m_prefixComboBox, 0);
			this.Controls.SetChildIndex(this.m_unitsComboBox, 0);
			this.Controls.SetChildIndex(this.m_saveOnlyRadioButton, 0);
			this.Controls.SetChildIndex(this.m_checkAndSaveRadioButton, 0);
			((System.ComponentModel.ISupportInitialize)(this.m_digitsNumericUpDown)).EndInit();
			this.m_reportGroupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers

		// Initializes all the controls of the form using the selected test component.  This method
		// is called every time a new test component is selected.
		private void InitializeForm()
		{
			// An item with no properties gets the default two-sided overrides, so the Find calls
			// below always have a collection to search.
			if ( m_limitCheckItem.Properties == null )
			{
				Type limitCheckerType = typeof(TwoSidedLimitChecker);
				m_limitCheckItem.Properties = Host.Definition.Builder.SequenceItem.BuildDefaultOverrides( limitCheckerType.FullName );
			}

			// Map the parameter fields to the appropriate properties
			m_minimum = m_limitCheckItem.Properties.Find( "LowerLimit" ) as NamedValue;
			// Equality mode is chosen purely by the absence of a LowerLimit property; the single
			// "Limit" property then serves as the minimum.
			m_equalityCheck = false;
			if ( m_minimum == null )
			{
				m_minimum = m_limitCheckItem.Properties.Find( "Limit" ) as NamedValue;
				m_equalityCheck = true;
			}
			// In equality mode there is normally no UpperLimit, so m_maximum can be null from here
			// on.
			m_maximum = m_limitCheckItem.Properties.Find( "UpperLimit" ) as NamedValue;
			m_value = m_limitCheckItem.Properties.Find( "MeasuredValue" ) as NamedValue;
			m_compareTypeId = m_limitCheckItem.Properties.Find( "CompareTypeId" ) as NamedValue;
			m_comparisonType = m_limitCheckItem.Properties.Find( "ComparisonType" ) as NamedValue;

			// Each decoration lookup may return null; UpdateFormFields and the handlers treat null
			// as "no override".
			m_reportUnits = m_limitCheckItem.Properties.Find( "ReportUnits" ) as NamedValue;
			m_reportPrefix = m_limitCheckItem.Properties.Find( "ReportPrefix" ) as NamedValue;
			m_reportDigits = m_limitCheckItem.Properties.Find( "ReportDigits" ) as NamedValue;
			
			// In dialog mode the stored comparison is overwritten. CheckingDefault() true gives
			// Check_And_Save or Check_And_Save_Eq; false gives Save_Only or Save_Only_Eq,
			// depending on the mode.
			if( DialogMode )
			{
				bool checkingDefault = CheckingDefault();
				if( checkingDefault )
				{
					if( m_equalityCheck == false )
					{
						m_comparisonType.SetValue( TwoSidedComparisonType.Check_And_Save ); 
					}
					else
					{
						m_comparisonType.SetValue( SingleSidedComparisonType.Check_And_Save_Eq ); 
					}
				}
				else
				{
					if( m_equalityCheck == false )
					{
						m_comparisonType.SetValue( TwoSidedComparisonType.Save_Only ); 
					}
					else
					{
						m_comparisonType.SetValue( SingleSidedComparisonType.Save_Only_Eq ); 
					}
				}

			}

			// Initialize check box states
			m_saveOnlyRadioButton.Checked = IsPublishOnly();
			// Both radio states come from the stored comparison. The CheckedChanged handler
			// therefore sees no disagreement with IsPublishOnly and changes nothing during load.
			m_checkAndSaveRadioButton.Checked = !IsPublishOnly();

			// Map the comparison fields to the appropriate type/properties
			if ( m_equalityCheck )
			{
				// Equality mode maps EQ/NEQ from the single-sided value and always leaves the
				// maximum at NA. The cast requires the stored value to be a
				// SingleSidedComparisonType.
				m_minCompare = GetEqualityCompareOp ( (SingleSidedComparisonType)m_comparisonType.GetValue() );
				m_maxCompare = CompareOp.NA;
			}
			else
			{
				// Example: a stored Check_And_Save_Exc_LowInc_Hi yields m_minCompare LT and
				// m_maxCompare LE.
				TwoSidedComparisonType theComp = (TwoSidedComparisonType)m_comparisonType.GetValue();
				m_minCompare = GetMinCompareOp( theComp );
				m_maxCompare = GetMaxCompareOp( theComp );
			}

			// Initialize event handlers
			m_valueComboBox.DefinitionChanged += new DefinitionChangeEventHandler( m_value_Changed );
			m_minimumComboBox.DefinitionChanged += new DefinitionChangeEventHandler( m_minimum_Changed );
			m_maximumComboBox.DefinitionChanged += new DefinitionChangeEventHandler( m_maximum_Changed );

			// Update the comparison/decoration dropdowns
			FillDecorationDropDowns();
			// The decoration lists must be filled before UpdateFormFields sets their text.
			// UpdateEnables runs last so it sees the final m_minCompare/m_maxCompare and radio
			// states.
			UpdateFormFields();
			UpdateEnables();
		}

		/// <summary>
		/// Hook used only in dialog mode. This base version returns true, so new items start as
		/// check-and-save; an override returning false starts them as save-only.
		/// </summary>
		protected virtual bool CheckingDefault()
		{
			return true;
		}

		/// <summary>
		/// Brings the stored comparison into line with the radio buttons, rederives the operator
		/// pair, then selects the matching symbols. Example: stored Save_Only with check-and-save
		/// checked becomes Check_And_Save, giving LE and LE.
		/// </summary>
		private void UpdateCompareFields()
		{
			if ( m_equalityCheck )
			{
				SingleSidedComparisonType theType = (SingleSidedComparisonType)m_comparisonType.GetValue();
				if ( ( theType == SingleSidedComparisonType.Save_Only_Eq ) && ( m_checkAndSaveRadioButton.Checked ) )
				{
					theType = SingleSidedComparisonType.Check_And_Save_Eq;
					m_comparisonType.SetValue( theType );
				}
				else if ( ( theType != SingleSidedComparisonType.Save_Only_Eq ) && ( m_saveOnlyRadioButton.Checked ) )
				{
					theType = SingleSidedComparisonType.Save_Only_Eq;
					m_comparisonType.SetValue( theType );
				}
				m_minCompare = GetEqualityCompareOp( theType );
				m_maxCompare = CompareOp.NA;
			}
			else
			{
				TwoSidedComparisonType theType = (TwoSidedComparisonType)m_comparisonType.GetValue();
				if ( ( theType == TwoSidedComparisonType.Save_Only ) && ( m_checkAndSaveRadioButton.Checked ) )
				{
					theType = TwoSidedComparisonType.Check_And_Save;
					m_comparisonType.SetValue( theType );
				}
				else if ( ( theType != TwoSidedComparisonType.Save_Only ) && ( m_saveOnlyRadioButton.Checked ) )
				{
					theType = TwoSidedComparisonType.Save_Only;
					m_comparisonType.SetValue( theType );
				}
				m_minCompare = GetMinCompareOp( theType );
				m_maxCompare = GetMaxCompareOp( theType );
			}
			// Needs FillCompareDropDowns to have run first so the symbols exist in the lists.
			// Setting SelectedItem may fire the SelectedIndexChanged handlers.
			m_minCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_minCompare.ToString() );
			m_maxCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_maxCompare.ToString() );
		}

		// Initializes all the non-static form fields using the underlying limit check.  This method
		// is called whenever a new test component is selected and whenever a decoration is changed
		// via the decoration dropdowns.
		private void UpdateFormFields()
		{
			// Map the comparison fields to the appropriate type/properties
			FillCompareDropDowns();
			// FillCompareDropDowns has to come first because UpdateCompareFields selects items
			// that must already be in the lists.
			UpdateCompareFields();

			// Initialize data element fields
			if ( m_valueComboBox.ElementValue != m_value ) 
			{
				// Each combo is rebound only when it points at a different NamedValue, for example
				// after SwitchToMinMaxCheck creates a new m_maximum or SwitchToEqualityCheck sets
				// it to null.
				m_valueComboBox.ElementValue = m_value;
			}
			if ( m_minimumComboBox.ElementValue != m_minimum ) 
			{
				m_minimumComboBox.ElementValue = m_minimum;
			}
			if ( m_maximumComboBox.ElementValue != m_maximum ) 
			{
				m_maximumComboBox.ElementValue = m_maximum;
			}

			// Map the decoration fields to the appropriate property
			string reportUnits = s_noUnits;
			// A missing override and an empty units text are shown the same way, as the s_noUnits
			// sentinel.
			if ( m_reportUnits != null && m_reportUnits.Text != String.Empty )
			{
				reportUnits = m_reportUnits.Text;
			}
			// Setting Text fires m_unitsComboBox_TextChanged, which writes the same text back
			// unless m_resettingDecorations is set.
			if ( m_unitsComboBox.Text != reportUnits )
			{
				m_unitsComboBox.Text = reportUnits;
			}

			// A missing prefix, a null-valued prefix and SiPrefix.None all display as the
			// s_noPrefix sentinel.
			SiPrefix reportPrefix = SiPrefix.None;
			if ( m_reportPrefix != null && m_reportPrefix.Kind != TextKind.NullValue )
			{
				reportPrefix = (SiPrefix)m_reportPrefix.GetValue();
			}
			string reportPrefixStr = s_noPrefix;
			if ( reportPrefix != SiPrefix.None )
			{
				reportPrefixStr = reportPrefix.ToString();
			}
			if ( reportPrefixStr != m_prefixComboBox.Text )
			{
				m_prefixComboBox.Text = reportPrefixStr;
			}
			
			// A missing or null digits override displays as 0. The cast expects the stored value
			// to be a boxed short, as written by m_digitsNumericUpDown_ValueChanged.
			short reportDigits = 0;
			if ( m_reportDigits != null && m_reportDigits.Kind != TextKind.NullValue )
			{
				reportDigits = (short)m_reportDigits.GetValue();
			}
			if ( reportDigits != m_digitsNumericUpDown.Value )
			{
				// Setting Value fires m_digitsNumericUpDown_ValueChanged, which writes this number
				// to ReportDigits and creates the override if it does not exist.
				m_digitsNumericUpDown.Value = reportDigits;
			}
		}

		// Updates the IDE display when summary-related changes happen.
		private void UpdateSummary()
		{
			// The summary text comes straight from the item's ToString.
			Summary = m_limitCheckItem.ToString();
		}

		/// <summary>
		/// Convenience method for creating properties (for the test component or its measurement) not already
		/// on the test component. If an overriden property already exists for the property, it's removed. 
		/// </summary>
		/// <param name="name">The name of the property (e.g. UpperLimit).</param>
		/// <param name="typeId">The .Net assembly type of the property (e.g. System.Double).</param>
		/// <param name="value">The value of the property.</param>
		private NamedValue CreateOverride( string name, string typeId, object value )
		{
			// Builds a fresh NamedValue instead of editing one in place. Any existing entry with
			// the same name is removed first, so each name appears once in Properties; callers
			// store the returned object in the matching field.
			NamedValue valueProperty = new NamedValue();
			valueProperty.Name = name;
			valueProperty.TypeId = typeId;
			valueProperty.SetValue( value );		
			NamedValue existing = m_limitCheckItem.Properties.Find( name ) as NamedValue;
			if ( existing != null )
				m_limitCheckItem.Properties.Remove( existing );
			m_limitCheckItem.Properties.Add( valueProperty );
			return valueProperty;
		}

		/// <summary>
		/// Convenience method for removing overriden properties from the limit check.
		/// </summary>
		private void RemoveOverride( NamedValue overrideProperty )
		{
			// Null or already-removed overrides are ignored, so ResetDecorations can call this on
			// any field state.
			if( overrideProperty != null && m_limitCheckItem.Properties.Contains( overrideProperty ) )
				m_limitCheckItem.Properties.Remove( overrideProperty );
		}

		/// <summary>
		/// Removes any overriden decorations from the limit check and reinitializes the decorations with the
		/// base decorations from the given definition or to empty if the definition is null.
		/// </summary>
		/// <param name="definition"></param>
		private void ResetDecorations( NamedDefinition definition )
		{
			try
			{
				// While this flag is set, the digits, prefix and units handlers return at once.
				// The finally block clears it even if an override call throws.
				m_resettingDecorations = true;

				// Resets the reportUnits from the passed in definition, if it's a PropertyDefinition,
				//  If the definition isn't a PropertyDefinition, it removes the reportUnits override if it exists
				//  Also, if the passed in PropertyDefinition's units are empty, it removes the override
				PropertyDefinition fromDef = definition as PropertyDefinition;
				// Example: a referenced property definition with Unit "V" sets ReportUnits to "V".
				// A literal value, a non-property definition or an empty unit removes the
				// override.
				if (fromDef != null && fromDef.Unit != string.Empty) 
				{
					if ( m_reportUnits == null )
					{
						m_reportUnits = CreateOverride( "ReportUnits", typeof( string ).FullName, fromDef.Unit );
					}
					else
					{
						m_reportUnits.Text = fromDef.Unit;
					}
				}
				else
				{
					RemoveOverride( m_reportUnits );
					m_reportUnits = null;
				}
				// currently, we don't have any way to change reportPrefix/reportDigits from an item definition,
				//  so we just remove them
				RemoveOverride( m_reportPrefix );
				m_reportPrefix = null;
				RemoveOverride( m_reportDigits );
				m_reportDigits = null;
			}
			finally
			{
				m_resettingDecorations = false;
			}
		}
	
		private void UpdateEnables()
		{
			// The value combo follows ReadOnly alone, so its type and browse controls stay usable
			// even when the limits are disabled.
			m_valueComboBox.Enabled = !ReadOnly; // this enables the typechange and browse buttons
		
			// The limits and operators can be edited only when the measured value is a reference
			// rather than a literal.
			bool isRef = ( m_value != null && m_value.Kind == TextKind.Reference );

			if (m_checkAndSaveRadioButton.Checked)
			{
				// Example: an equality check with EQ enables the minimum and its operator. The
				// maximum and its operator stay disabled because of m_equalityCheck, and an NA
				// operator also disables its limit.
				m_minimumComboBox.Enabled = ( !ReadOnly && isRef && m_minCompare != CompareOp.NA );
				m_maximumComboBox.Enabled = ( !ReadOnly && isRef && m_maxCompare != CompareOp.NA && !m_equalityCheck );
				m_minCompareComboBox.Enabled = ( ReadOnly ) ? false : isRef;
				m_maxCompareComboBox.Enabled = ( !ReadOnly && isRef && !m_equalityCheck );
			}
			else
			{
				// In save-only mode there is nothing to compare, so every limit and operator
				// control is disabled regardless of the value.
				m_minimumComboBox.Enabled = false;
				m_maximumComboBox.Enabled = false;
				m_minCompareComboBox.Enabled = false;
				m_maxCompareComboBox.Enabled = false;
			}			

			bool digitsEnabled = false;
			bool prefixUnitsEnabled = false;
			if ( m_value != null )
			{			
				// Arrays are judged by their element type. Only double or float enable digits,
				// prefix and units: System.Double[] enables them, System.String disables them.
				Type valueDataType = SequenceDefinition.GetType( m_value.TypeId );
				if ( valueDataType != null && valueDataType.IsArray )
				{
					valueDataType = valueDataType.GetElementType();
				}
				if ( valueDataType == typeof( double ) || valueDataType == typeof( float ) )
				{
					digitsEnabled = true;
					prefixUnitsEnabled = true;
				}
			}
			// ReadOnly always wins over the type-based decision for the editable decoration
			// controls.
			m_digitsNumericUpDown.Enabled = ( ReadOnly ) ? false : digitsEnabled;
			m_digitsLabel.Enabled = digitsEnabled; // shouldn't matter since it's not possible to get to read only.
			m_prefixComboBox.Enabled =  ( ReadOnly ) ? false : prefixUnitsEnabled;
			m_unitsComboBox.Enabled = ( ReadOnly ) ? false : prefixUnitsEnabled;
		}

		// fills the decoration combo boxes
		private void FillDecorationDropDowns()
		{
			// and fill in the max digits
			m_digitsNumericUpDown.Maximum = 15;
			// The prefix list is the sentinel plus every SiPrefix name. Because the combo is
			// Sorted, display order follows text ordering, not enum order.
			m_digitsNumericUpDown.Minimum = 0;
						
			string [] values = Enum.GetNames( typeof( SiPrefix ) );
			m_prefixComboBox.Items.Clear();
			m_prefixComboBox.Items.Add( s_noPrefix );
			for ( int i = 0; i < values.Length; i++ )
			{
				m_prefixComboBox.Items.Add( values[ i ] );
			}

			// Each unit is listed twice, abbreviated and full name. Whichever the user picks is
			// stored verbatim in ReportUnits.
			m_unitsComboBox.Items.Clear();
			m_unitsComboBox.Items.Add( s_noUnits );
			for ( int i = 0; i < Results.Units.Count(); i++ )
			{
				m_unitsComboBox.Items.Add( Results.Units.GetAbbreviated( i ) );
				m_unitsComboBox.Items.Add( Results.Units.GetFullName( i ) );
			}
		}

		private SingleSidedComparisonType GetEqualityComparisonType( CompareOp minOp )
		{
			// Every switch branch overwrites this initial value. Mapping: EQ gives
			// Check_And_Save_Eq, NEQ gives Check_And_Save_NotEq, and any other operator, including
			// NA, gives Save_Only_Eq.
			SingleSidedComparisonType singleComp = SingleSidedComparisonType.Save_Only_Eq;
			switch ( minOp )
			{
				case CompareOp.EQ:
					singleComp = SingleSidedComparisonType.Check_And_Save_Eq;
					break;

				case CompareOp.NEQ:
					singleComp = SingleSidedComparisonType.Check_And_Save_NotEq;
					break;

				default:
					singleComp = SingleSidedComparisonType.Save_Only_Eq;
					break;
			}
			return singleComp;
		}

		private TwoSidedComparisonType GetComparisonType( CompareOp minOp, CompareOp maxOp )
		{
			// Turns a (min, max) operator pair into a two-sided type; EQ at the minimum is treated
			// like LE. Example: LT with LE gives Check_And_Save_Exc_LowInc_Hi.
			switch( minOp )
			{
				case CompareOp.LE:
				case CompareOp.EQ:
					switch( maxOp )
					{                               
						case CompareOp.EQ:
						case CompareOp.LE:
							return TwoSidedComparisonType.Check_And_Save;
						case CompareOp.LT:
							return TwoSidedComparisonType.Check_And_Save_Inc_LowExc_Hi;
					}
					break;

				case CompareOp.LT:
					switch( maxOp )
					{                               
						case CompareOp.EQ:
						case CompareOp.LE:
							return TwoSidedComparisonType.Check_And_Save_Exc_LowInc_Hi;
						case CompareOp.LT:
							return TwoSidedComparisonType.Check_And_Save_Exc;
					}
					break;

				case CompareOp.GT:
				case CompareOp.NEQ:
					switch( maxOp )
					{                               
						case CompareOp.NEQ:
						case CompareOp.LT:
							return TwoSidedComparisonType.Check_And_Save_NotInc;
						case CompareOp.LE:
							return TwoSidedComparisonType.Check_And_Save_NotInc_LowInc_Hi;
					}
					break;

				case CompareOp.GE:
					switch( maxOp )
					{                               
						case CompareOp.NEQ:
						case CompareOp.LT:
							return TwoSidedComparisonType.Check_And_Save_NotInc_LowExc_Hi;
					}
					break;
			
				// NA at both ends means save only; NA paired with any real operator falls through
				// to the exception.
				case CompareOp.NA:
					switch( maxOp )
					{                               
						case CompareOp.NA:
							return TwoSidedComparisonType.Save_Only;
					}
					break;
			}

			// If we got here, SOL didn't support the combination chosen (therefore will need to update the above switch). 
			throw new ArgumentException(SR.GetString("ComparisonNotSupported", minOp.ToString(), maxOp.ToString()));
		}

		private CompareOp GetEqualityCompareOp( SingleSidedComparisonType equalityComp )
		{
			// Outside equality mode this always returns NA, whatever argument it is given.
			if ( m_equalityCheck )
			{
				if ( equalityComp == SingleSidedComparisonType.Check_And_Save_Eq )
				{
					return CompareOp.EQ;
				}
				else if ( equalityComp == SingleSidedComparisonType.Check_And_Save_NotEq )
				{
					return CompareOp.NEQ;
				}
			}
			return CompareOp.NA;
		}

		private CompareOp GetMinCompareOp( TwoSidedComparisonType comparison )
		{
			// basically, this function maps the three layers of comparisons to two layers in SOL's comparison type
			// enum.
			if ( !m_equalityCheck )
			{
				// Reverse of GetComparisonType for the lower end. Save_Only and any value not
				// listed give NA. Example: Check_And_Save_Inc_LowExc_Hi gives LE.
				if( comparison == TwoSidedComparisonType.Check_And_Save_Exc_LowInc_Hi || 
					comparison == TwoSidedComparisonType.Check_And_Save_Exc)
				{
					// limit = lt
					return CompareOp.LT;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_Inc_LowExc_Hi || 
					comparison == TwoSidedComparisonType.Check_And_Save )
				{
					// limit = lte
					return CompareOp.LE;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_NotInc_LowInc_Hi ||
					comparison == TwoSidedComparisonType.Check_And_Save_NotInc )
				{
					// limit = gt
					return CompareOp.GT;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_NotInc_LowExc_Hi )
				{
					// limit = gte
					return CompareOp.GE;
				}
			}
			return CompareOp.NA;
		}

		private CompareOp GetMaxCompareOp( TwoSidedComparisonType comparison )
		{
			// basically, this function maps the three layers of comparisons to two layers in SOL's comparison type
			// enum.
			if ( !m_equalityCheck )
			{
				// Upper-end counterpart. Example: Check_And_Save_Inc_LowExc_Hi gives LT, so with
				// the lower end this rebuilds the pair (LE, LT).
				if( comparison == TwoSidedComparisonType.Check_And_Save_Inc_LowExc_Hi || 
					comparison == TwoSidedComparisonType.Check_And_Save_Exc)
				{
					// limit = lt
					return CompareOp.LT;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_Exc_LowInc_Hi || 
					comparison == TwoSidedComparisonType.Check_And_Save )
				{
					// limit = lte
					return CompareOp.LE;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_NotInc_LowExc_Hi ||
					comparison == TwoSidedComparisonType.Check_And_Save_NotInc )
				{
					// limit = gt
					return CompareOp.GT;
				}
				else if ( comparison == TwoSidedComparisonType.Check_And_Save_NotInc_LowInc_Hi )
				{
					// limit = gte
					return CompareOp.GE;
				}
			}
			return CompareOp.NA;
		}

		// sets the enumerated types in the comparison combobox.
		private void FillCompareDropDowns()
		{
			// NOTE: the order in which these operations are executed are important, and therefore
			// cannot be sorted.
			m_minCompareComboBox.Items.Clear();
			// Equality mode offers only NEQ and EQ. Two-sided mode offers only LT and LE at each
			// end, so dropdown choices can reach just four Check_And_Save types.
			if ( m_equalityCheck )
			{
				m_minCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.NEQ.ToString() ) );
				m_minCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.EQ.ToString() ) );
			}
			else
			{
				m_minCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.LT.ToString() ) );
				m_minCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.LE.ToString() ) );
			}

			// In equality mode the max list stays empty, which matches m_maxCompare being NA.
			m_maxCompareComboBox.Items.Clear();			
			if ( !m_equalityCheck )
			{
				m_maxCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.LT.ToString() ) );
				m_maxCompareComboBox.Items.Add( SequenceGuiHelper.GetSymbol( CompareOp.LE.ToString() ) );
			}
		}

		// indicates whether a particular .Net type requires an EQ or NEQ comparison (since you can't
		// do an inequality comparison on a string, for example).
		private bool MustBeEqualityComparison( string compareTypeId )
		{
			// Only string and bool force equality mode; every other type name allows min/max
			// limits.
			return compareTypeId == typeof( string ).FullName
				|| compareTypeId == typeof( bool ).FullName;
		}

		// this convenience method converts the LimitCheckItem from using LowerLimit/UpperLimit properties
		// to using a single Limit property.
		private void SwitchToEqualityCheck()
		{
			// The flag is set first so the UpdateFormFields call below takes the single-sided
			// paths.
			m_equalityCheck = true;

			// The lower-limit NamedValue is renamed in place and keeps its value. UpperLimit is
			// removed from the item entirely.
			m_minimum.Name = "Limit";
			if ( m_limitCheckItem.Properties.Contains( m_maximum ) )
			{
				m_limitCheckItem.Properties.Remove( m_maximum );
			}
			m_maximum = null;

			// The comparison is retyped to single-sided before its new value is set, so later
			// casts to SingleSidedComparisonType succeed.
			m_comparisonType.TypeId = typeof( SingleSidedComparisonType ).FullName;
			m_comparisonType.SetValue( SingleSidedComparisonType.Check_And_Save_Eq );
			
			UpdateFormFields();
			UpdateEnables();
		}

		// this convenience method converts the LimitCheckItem from using Limit properties to
		// using LowerLimit/UpperLimit properties.
		private void SwitchToMinMaxCheck()
		{
			// Reverse conversion. The new UpperLimit copies the limit's TypeId but has no value
			// set, and the comparison returns to Check_And_Save, giving LE and LE.
			m_equalityCheck = false;

			m_minimum.Name = "LowerLimit";

			m_maximum = new NamedValue();
			m_maximum.TypeId = m_minimum.TypeId;
			m_maximum.Name = "UpperLimit";
			m_limitCheckItem.Properties.Add( m_maximum );
			
			m_comparisonType.TypeId = typeof( TwoSidedComparisonType ).FullName;
			m_comparisonType.SetValue( TwoSidedComparisonType.Check_And_Save );
			
			UpdateFormFields();
			UpdateEnables();
		}

		/// <summary>
		/// Returns true if publish only comparison 
		///   false otherwise
		/// </summary>
		private bool IsPublishOnly()
		{
			// Returns false when there is no comparison property or its value is null. Otherwise
			// it is true only for Save_Only_Eq or Save_Only, and any other stored type gives
			// false.
			if ( m_comparisonType == null )
				return false;
			
			// If Comparison property does not exist return false
			if ( m_comparisonType.Kind == TextKind.NullValue )
				return false;

			if( m_comparisonType.GetValue() is SingleSidedComparisonType )
			{
				SingleSidedComparisonType seeq = (SingleSidedComparisonType)m_comparisonType.GetValue();
				return  (  (seeq == SingleSidedComparisonType.Save_Only_Eq ) );
			}
			else if( m_comparisonType.GetValue() is TwoSidedComparisonType )
			{
				TwoSidedComparisonType see = (TwoSidedComparisonType)m_comparisonType.GetValue();
				return  ( ( see == TwoSidedComparisonType.Save_Only ) );
			}
			return false;
		}

		private void m_minCompareComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// The new operator is kept in m_minCompare even if the pair turns out to be
			// unsupported and the stored comparison is left as it was.
			m_minCompare = (CompareOp)Enum.Parse( typeof( CompareOp ), SequenceGuiHelper.GetText( m_minCompareComboBox.Text ) );
			try
			{
				if (m_equalityCheck)
				{
					SingleSidedComparisonType singleComp = GetEqualityComparisonType( m_minCompare );
					// Writes only on a real change, so re-selecting the same operator does not add
					// to the item's change history.
					if (singleComp != (SingleSidedComparisonType)m_comparisonType.GetValue())
					{
						// It is important to call SetValue so that the operation can be undone,
						//  but also so that the save only and check and save radio buttons
						//  get initialized correctly
						m_comparisonType.SetValue(singleComp);
					}
				}
				else
				{
					// Combines the new minimum with the current maximum; an unsupported pair
					// throws and is swallowed below.
					TwoSidedComparisonType newComp = GetComparisonType( m_minCompare, m_maxCompare );
					if ( newComp != (TwoSidedComparisonType)m_comparisonType.GetValue() )
					{
						// It is important to call SetValue so that the operation can be undone,
						//  but also so that the save only and check and save radio buttons
						//  get initialized correctly
						m_comparisonType.SetValue( newComp );
					}
				}
			}
			catch
			{
				// the combination of comparisons is nonsensical, so we don't set the comparison type.
			}

			UpdateEnables();
			UpdateSummary();
		}
		
		private void m_maxCompareComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// obviously, this doesn't apply for an equalityCheck (which doesn't have a max comparison)
			if ( !m_equalityCheck )
			{
				// Mirrors the min handler but combines the current minimum with the newly parsed
				// maximum.
				m_maxCompare = (CompareOp)Enum.Parse( typeof( CompareOp ), SequenceGuiHelper.GetText( m_maxCompareComboBox.Text ) );
				try
				{
					TwoSidedComparisonType newComp = GetComparisonType( m_minCompare, m_maxCompare );
					if ( newComp != (TwoSidedComparisonType)m_comparisonType.GetValue() )
					{
						// It is important to call SetValue so that the operation can be undone,
						//  but also so that the save only and check and save radio buttons
						//  get initialized correctly
						m_comparisonType.SetValue( newComp );
					}
				}
				catch
				{
					// the combination of comparisons is nonsensical, so we don't set the comparison type.
				}
				UpdateEnables();
				UpdateSummary();
			}
		}

		private void LimitCheckItemEditor_Leave(object sender, System.EventArgs e)
		{
			// Handles the condition where a limitCheckItem is currently editing some field, and the user clicks away from the editor
			//  without going through the process of confirming their change.. some changes don't get made to the limitcheckItem which causes
			//  SOL to throw an exception
			// NOTE: some changes don't get made by the operations that are currently being executed either
			TwoSidedComparisonType minMaxComp;
			SingleSidedComparisonType equalityComp;

			// Unlike the dropdown handlers, this writes the comparison unconditionally on leaving
			// the editor. An operator pair GetComparisonType rejects stores null.
			try
			{
				if (m_equalityCheck)
				{
					equalityComp = GetEqualityComparisonType ( m_minCompare );
					m_comparisonType.SetValue ( equalityComp );
				}
				else
				{
					minMaxComp = GetComparisonType( m_minCompare, m_maxCompare );
					m_comparisonType.SetValue( minMaxComp );
				}
			}
			catch (System.Exception)
			{
				// Sets the value to null until further notice
				m_comparisonType.SetValue ( null );
			}
		}

		private void m_value_Changed( object sender, DefinitionChangeEventArgs e )
		{
			// The compare type tracks the value's element type. Crossing the string/bool boundary
			// flips modes, for example a double reference changed to a string switches to equality
			// mode.
			Type typeObject = SequenceDefinition.GetType( m_value.TypeId );
			if ( typeObject != null )
			{
				string typeName = typeObject.FullName;
				if ( typeObject.IsArray )
				{
					typeName = typeObject.GetElementType().FullName;
				}
				if ( typeName != m_compareTypeId.Text ) // NOTE: CompareTypeId overrides can't be non-string.
				{
					m_compareTypeId.Text = typeName;

					// see if the comparison must switch back to equality or vice versa based on
					// the data type
					if ( MustBeEqualityComparison( typeName ) && !m_equalityCheck )
					{
						SwitchToEqualityCheck();
					}
					else if ( !MustBeEqualityComparison( typeName ) && m_equalityCheck )
					{
						SwitchToMinMaxCheck();
					}
				}
			}

			// see if the decorations must be reset
			if ( m_minimum.TypeId != m_value.TypeId )
			{
				// Limits are retyped to follow the value, and decorations are reset only when the
				// data type actually changes.
				m_minimum.TypeId = m_value.TypeId;
				if ( m_maximum != null )
				{
					m_maximum.TypeId = m_value.TypeId;
				}

				NamedDefinition valueDefinition = null;				
				// Only a reference has a definition to take units from. A literal passes null, so
				// ResetDecorations removes the units override.
				if ( m_value.Kind == TextKind.Reference )
				{
					valueDefinition = m_limitCheckItem.Builder.FindReferenceDefinition( m_limitCheckItem, m_value.Text );
				}
				ResetDecorations( valueDefinition );
			}

			UpdateFormFields();
			UpdateEnables();
		}

		private void m_minimum_Changed( object sender, DefinitionChangeEventArgs e )
		{
			// The limits affect only the summary text, so both limit handlers just refresh it.
			UpdateSummary();
		}

		private void m_maximum_Changed( object sender, DefinitionChangeEventArgs e )
		{
			UpdateSummary();
		}

		private void m_digitsNumericUpDown_ValueChanged( object sender, System.EventArgs e )
		{
			// Ignores the events raised while ResetDecorations rewrites the overrides.
			if ( m_resettingDecorations )
				return;

			// The control's decimal value is converted to short; the 0..15 range always fits.
			short reportDigits = Convert.ToInt16( m_digitsNumericUpDown.Value );

			if ( m_reportDigits == null )
			{
				m_reportDigits = CreateOverride( "ReportDigits", typeof( short ).FullName, reportDigits );
			}
			else
			{
				m_reportDigits.SetValue( reportDigits );
			}
		}
		private void m_digitsNumericUpDown_Leave(object sender, System.EventArgs e)
		{
			// Commits a digits value not yet written when focus leaves. Example: no override and
			// the control shows 4 creates ReportDigits 4, while 0 with no override does nothing.
			short reportDigits = Convert.ToInt16( m_digitsNumericUpDown.Value );
			// Handles the condition where the digits are changed and then the user goes off to some other editor 
			//  without pressing the tab key so that the valuechanged event is triggered
			//  this prevents the bug where the UI changes, but the limitcheckitem digits value doesn't
			if (m_reportDigits != null && (short)m_reportDigits.GetValue() == reportDigits )
				return;

			// if no reportDigits value, and the 0 is passed in, then return
			if (m_reportDigits == null && reportDigits == 0) return;

			m_digitsNumericUpDown_ValueChanged (sender, e);
		}
		
		private void m_prefixComboBox_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			if ( m_resettingDecorations )
				return;
			
			// The sentinel or empty text never creates an override; it only resets an existing
			// non-empty one to SiPrefix.None.
			if ( ( m_prefixComboBox.Text == s_noPrefix ) || ( m_prefixComboBox.Text == String.Empty ) )
			{
				if ( ( m_reportPrefix != null ) && ( m_reportPrefix.Text != String.Empty) )
				{
					m_reportPrefix.Text = SiPrefix.None.ToString();
				}
				return;
			}

			if ( m_reportPrefix == null )
			{
				// The first real prefix choice creates ReportPrefix with the parsed enum value;
				// later choices just replace the override's text.
				m_reportPrefix = CreateOverride( "ReportPrefix", typeof( SiPrefix ).FullName, 
												Enum.Parse( typeof( SiPrefix ), m_prefixComboBox.Text ) );
			}
			else
			{
				m_reportPrefix.Text = m_prefixComboBox.Text;
			}
		}

		private void m_unitsComboBox_TextChanged( object sender, System.EventArgs e )
		{
			if ( m_resettingDecorations )
				return;

			// Fires on every text change, including typing, since this combo is editable. The
			// sentinel clears an existing override's text instead of storing itself.
			if ( m_unitsComboBox.Text == s_noUnits )
			{
				if ( m_reportUnits != null )
				{
					m_reportUnits.Text = String.Empty;
				}
				return;
			}

			if ( m_reportUnits == null )
			{
				m_reportUnits = CreateOverride( "ReportUnits", typeof( string ).FullName, m_unitsComboBox.Text );
			}
			else
			{
				m_reportUnits.Text = m_unitsComboBox.Text;
			}
		}

		private void m_checkAndSaveRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Passes "checking wanted" as true when the check-and-save button is checked.
			HandleCheckAndSaveChange(m_checkAndSaveRadioButton.Checked);
		}

		private void m_saveOnlyRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Save-only checked means checking is not wanted, so the flag is inverted.
			HandleCheckAndSaveChange(!m_saveOnlyRadioButton.Checked);
		}

		private void HandleCheckAndSaveChange(bool checkValue)
		{
			// Acts only when the wanted state disagrees with the stored comparison, so the second
			// radio button's CheckedChanged in the same toggle does nothing. Example: two-sided
			// Save_Only with checking wanted becomes Check_And_Save, giving LE and LE.
			if ( ( checkValue ) && ( IsPublishOnly() ) )
			{
				if ( m_equalityCheck )
				{
					m_comparisonType.SetValue( SingleSidedComparisonType.Check_And_Save_Eq );
					m_minCompare = GetEqualityCompareOp( SingleSidedComparisonType.Check_And_Save_Eq );
					m_maxCompare = CompareOp.NA;
				}
				else
				{
					m_comparisonType.SetValue( TwoSidedComparisonType.Check_And_Save );
					m_minCompare = GetMinCompareOp( TwoSidedComparisonType.Check_And_Save );
					m_maxCompare = GetMaxCompareOp( TwoSidedComparisonType.Check_And_Save );
				}
				// Selecting the symbols may fire the dropdown handlers. They rebuild the same
				// comparison, so no second SetValue follows.
				m_minCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_minCompare.ToString() );
				m_maxCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_maxCompare.ToString() );
				UpdateFormFields();
				UpdateEnables();
				UpdateSummary();
			}
			else if ( ( !checkValue ) && ( !IsPublishOnly() ) )
			{
				// Switching to save-only stores the save-only type. Both operators become NA, so
				// UpdateEnables disables every limit and operator control.
				if ( m_equalityCheck )
				{
					m_comparisonType.SetValue( SingleSidedComparisonType.Save_Only_Eq );
					m_minCompare = GetEqualityCompareOp( SingleSidedComparisonType.Save_Only_Eq );
					m_maxCompare = CompareOp.NA;
				}
				else
				{
					m_comparisonType.SetValue( TwoSidedComparisonType.Save_Only );
					m_minCompare = GetMinCompareOp( TwoSidedComparisonType.Save_Only );
					m_maxCompare = GetMaxCompareOp( TwoSidedComparisonType.Save_Only );
				}
				m_minCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_minCompare.ToString() );
				m_maxCompareComboBox.SelectedItem = SequenceGuiHelper.GetSymbol( m_maxCompare.ToString() );
				UpdateFormFields();
				UpdateEnables();
				UpdateSummary();
			}
		}
		#endregion //Event handlers
	}
}
