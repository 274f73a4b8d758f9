/*
 * Lets the user view and edit a one- or two-dimensional array in a DataGrid, resize it with two
 * spin boxes, and exchange it with the clipboard as tab- and line-separated text. Assigning
 * ArraySource copies the array into a DataTable, one row per first-dimension index with a
 * read-only index column first, and shows that table's default view in the grid. Grid edits stay
 * in the table and raise a dirty flag until UpdateArraySource writes them back into the array.
 * Resizing and pasting first write back pending edits, build a new array, store it as the source,
 * and then rebuild the table and view. ReadOnly, FixedSize and the array's own shape decide which
 * controls are enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// Provides an interactive dialog box GUI component to allow the user to view 
    /// and modify the contents of an array.
    /// </summary>
    public class ArrayDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button m_okayButton;
        private System.Windows.Forms.Button m_cancelButton;
        /// <summary>
        /// Holds a copy of the array's values for the grid. It is rebuilt by BuildArrayView and
        /// disposed by DisposeCleanup, so any code that keeps a reference to it must not outlive a
        /// rebuild.
        /// </summary>
        private System.Data.DataTable m_arrayTable;
        /// <summary>
        /// This is the table's DefaultView, with adding and deleting rows turned off. The only way
        /// to change the number of rows is through the rows spin box or a paste.
        /// </summary>
        private System.Data.DataView m_arrayView;
        private System.Windows.Forms.DataGrid m_arrayDataGrid;
        private System.Windows.Forms.Label m_rowsLabel;
        private System.Windows.Forms.Label m_columnsLabel;
        private System.Windows.Forms.NumericUpDown m_rowsNumericUpDown;
        private System.Windows.Forms.NumericUpDown m_columnsNumericUpDown;
        /// <summary>
        /// Copy is enabled whenever the array has at least one element, even in read-only mode,
        /// because copying never changes the array.
        /// </summary>
        private System.Windows.Forms.Button m_copyButton;
        private System.Windows.Forms.Button m_pasteButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Dirty flag. It is set by the table's RowChanged handler and cleared by
        /// UpdateArraySource, which skips its write-back while the flag is false.
        /// </summary>
        private bool m_tableChanged = false;
        /// <summary>
        /// Set while the ArraySource setter is loading the spin boxes. Without it, each value
        /// assignment would raise ValueChanged and start RedimensionArray in the middle of a load.
        /// </summary>
        private bool m_loadingView = false;
        /// <summary>
        /// The array being edited. Resizing and pasting replace this reference with a new array
        /// instead of changing the old one in place, so callers must read ArraySource again after
        /// the dialog closes.
        /// </summary>
        private Object m_arraySource;
        /// <summary>
        /// The element type used for the DataTable value columns and for creating resized or pasted
        /// arrays. It is null until BuildArrayView runs on an editable array.
        /// </summary>
        private Type m_elementType;
        private bool m_readOnly = false;
        /// <summary>
        /// Also forced to true by BuildArrayView when any dimension has a nonzero lower bound.
        /// Resizing always creates zero-based arrays, so such an array keeps its shape.
        /// </summary>
        private bool m_fixedSize = false;

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the array to edit.
        /// </summary>
        /// <value>
        /// The array to edit.
        /// </value>
        public Object ArraySource
        {
            get 
            {
                return m_arraySource;
            }
            set 
            {
                try
                {
                    // The flag is raised before anything else, and the finally block always clears
                    // it, even if building the view throws.
                    m_loadingView = true;
                    m_arraySource = value;
                    // The grid is detached first because BuildArrayView disposes the table and
                    // view it is currently bound to.
                    m_arrayDataGrid.DataSource = null;

                    // If the value is not an editable array, BuildArrayView leaves m_arrayView
                    // null. The grid then stays unbound and the spin boxes keep their old values.
                    BuildArrayView();

                    if (m_arrayView != null)
                    {
                        m_arrayDataGrid.DataSource = m_arrayView;

                        Array array = m_arraySource as Array;
                        if (array != null)
                        {
                            m_arrayDataGrid.CaptionText = array.GetType().Name;
                            int rank = array.Rank;
                            if (rank > 0)
                            {
                                // For example, an int[4,3] sets rows to 4 and columns to 3. A
                                // string[5] sets rows to 5 and columns to 0.
                                m_rowsNumericUpDown.Value = (Decimal)array.GetLength(0);
                            }
                            if (rank > 1)
                            {
                                // A columns value above zero is what RedimensionArray reads as a
                                // request for a two-dimensional array. The minimum of 1 stops a
                                // 2-D array from being shrunk into the 1-D case through the
                                // columns box.
                                m_columnsNumericUpDown.Minimum = 1;
                                m_columnsNumericUpDown.Value = (Decimal)array.GetLength(1);
                            }
                            else
                            {
                                // A columns value of 0 marks the array as one-dimensional.
                                m_columnsNumericUpDown.Minimum = 0;
                                m_columnsNumericUpDown.Value = 0;
                            }
                        }

                        // Runs after the spin boxes are set because the enable rules depend on the
                        // newly assigned array's rank and length.
                        UpdateEnables();
                    }
                }
                finally
                {
                    m_loadingView = false;
                }
            }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets or sets a value indicating whether the dialog allows modification or is display only.
        /// </summary>
        /// <value>
        /// If true, this dialog is display only.
        /// </value>
        public bool ReadOnly
        {
            get 
            {
                return m_readOnly;
            }
            set 
            {
                // UpdateEnables runs only when the value actually changes.
                if (m_readOnly != value)
                {
                    m_readOnly = value;
                    UpdateEnables();
                }
            }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets or sets a value indicating whether a single dimensioned array cannot be resized.
        /// </summary>
        /// <value>
        /// If true, the array size cannot be changed
        /// </value>
        public bool FixedSize
        {
            get 
            {
                return m_fixedSize;
            }
            set 
            {
                if (m_fixedSize != value)
                {
                    m_fixedSize = value;
                    UpdateEnables();
                }
            }
        }
        
        // ----------------------------------------------------------------------
        /// <summary>
        /// Constructor:  Initialize a new instance of the dialog box.
        /// </summary>
        public ArrayDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Raising the maxima to int.MaxValue means the (int) casts of the spin box values in
            // RedimensionArray cannot overflow.
            m_rowsNumericUpDown.Maximum = int.MaxValue;
            m_columnsNumericUpDown.Maximum = int.MaxValue;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                // Disposes the DataTable and DataView built for the grid, which are not part of
                // the designer's components container.
                DisposeCleanup();
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        // ----------------------------------------------------------------------
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArrayDialog));
            this.m_okayButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_arrayDataGrid = new System.Windows.Forms.DataGrid();
            this.m_rowsLabel = new System.Windows.Forms.Label();
            this.m_columnsLabel = new System.Windows.Forms.Label();
            this.m_rowsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.m_columnsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.m_copyButton = new System.Windows.Forms.Button();
            this.m_pasteButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_arrayDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rowsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_columnsNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_okayButton
            // 
            this.m_okayButton.AccessibleDescription = resources.GetString("m_okayButton.AccessibleDescription");
            this.m_okayButton.AccessibleName = resources.GetString("m_okayButton.AccessibleName");
            this.m_okayButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_okayButton.Anchor")));
            this.m_okayButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_okayButton.BackgroundImage")));
            this.m_okayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okayButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_okayButton.Dock")));
            this.m_okayButton.Enabled = ((bool)(resources.GetObject("m_okayButton.Enabled")));
            this.m_okayButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_okayButton.FlatStyle")));
            this.m_okayButton.Font = ((System.Drawing.Font)(resources.GetObject("m_okayButton.Font")));
            this.m_okayButton.Image = ((System.Drawing.Image)(resources.GetObject("m_okayButton.Image")));
            this.m_okayButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okayButton.ImageAlign")));
            this.m_okayButton.ImageIndex = ((int)(resources.GetObject("m_okayButton.ImageIndex")));
            this.m_okayButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_okayButton.ImeMode")));
            this.m_okayButton.Location = ((System.Drawing.Point)(resources.GetObject("m_okayButton.Location")));
            this.m_okayButton.Name = "m_okayButton";
            this.m_okayButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_okayButton.RightToLeft")));
            this.m_okayButton.Size = ((System.Drawing.Size)(resources.GetObject("m_okayButton.Size")));
            this.m_okayButton.TabIndex = ((int)(resources.GetObject("m_okayButton.TabIndex")));
            this.m_okayButton.Text = resources.GetString("m_okayButton.Text");
            this.m_okayButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_okayButton.TextAlign")));
            this.m_okayButton.Visible = ((bool)(resources.GetObject("m_okayButton.Visible")));
            this.m_okayButton.Click += new System.EventHandler(this.m_okayButton_Click);
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.AccessibleDescription = resources.GetString("m_cancelButton.AccessibleDescription");
            this.m_cancelButton.AccessibleName = resources.GetString("m_cancelButton.AccessibleName");
            this.m_cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cancelButton.Anchor")));
            this.m_cancelButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.BackgroundImage")));
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cancelButton.Dock")));
            this.m_cancelButton.Enabled = ((bool)(resources.GetObject("m_cancelButton.Enabled")));
            this.m_cancelButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cancelButton.FlatStyle")));
            this.m_cancelButton.Font = ((System.Drawing.Font)(resources.GetObject("m_cancelButton.Font")));
            this.m_cancelButton.Image = ((System.Drawing.Image)(resources.GetObject("m_cancelButton.Image")));
            this.m_cancelButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.ImageAlign")));
            this.m_cancelButton.ImageIndex = ((int)(resources.GetObject("m_cancelButton.ImageIndex")));
            this.m_cancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cancelButton.ImeMode")));
            this.m_cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_cancelButton.Location")));
            this.m_cancelButton.Name = "m_cancelButton";
            this.m_cancelButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cancelButton.RightToLeft")));
            this.m_cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("m_cancelButton.Size")));
            this.m_cancelButton.TabIndex = ((int)(resources.GetObject("m_cancelButton.TabIndex")));
            this.m_cancelButton.Text = resources.GetString("m_cancelButton.Text");
            this.m_cancelButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cancelButton.TextAlign")));
            this.m_cancelButton.Visible = ((bool)(resources.GetObject("m_cancelButton.Visible")));
            this.m_cancelButton.Click += new System.EventHandler(this.m_cancelButton_Click);
            // 
            // m_arrayDataGrid
            // 
            this.m_arrayDataGrid.AccessibleDescription = resources.GetString("m_arrayDataGrid.AccessibleDescription");
            this.m_arrayDataGrid.AccessibleName = resources.GetString("m_arrayDataGrid.AccessibleName");
            this.m_arrayDataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_arrayDataGrid.Anchor")));
            this.m_arrayDataGrid.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_arrayDataGrid.BackgroundImage")));
            this.m_arrayDataGrid.CaptionFont = ((System.Drawing.Font)(resources.GetObject("m_arrayDataGrid.CaptionFont")));
            this.m_arrayDataGrid.CaptionText = resources.GetString("m_arrayDataGrid.CaptionText");
            this.m_arrayDataGrid.DataMember = "";
            this.m_arrayDataGrid.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_arrayDataGrid.Dock")));
            this.m_arrayDataGrid.Enabled = ((bool)(resources.GetObject("m_arrayDataGrid.Enabled")));
            this.m_arrayDataGrid.Font = ((System.Drawing.Font)(resources.GetObject("m_arrayDataGrid.Font")));
            this.m_arrayDataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.m_arrayDataGrid.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_arrayDataGrid.ImeMode")));
            this.m_arrayDataGrid.Location = ((System.Drawing.Point)(resources.GetObject("m_arrayDataGrid.Location")));
            this.m_arrayDataGrid.Name = "m_arrayDataGrid";
            this.m_arrayDataGrid.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_arrayDataGrid.RightToLeft")));
            this.m_arrayDataGrid.Size = ((System.Drawing.Size)(resources.GetObject("m_arrayDataGrid.Size")));
            this.m_arrayDataGrid.TabIndex = ((int)(resources.GetObject("m_arrayDataGrid.TabIndex")));
            this.m_arrayDataGrid.Visible = ((bool)(resources.GetObject("m_arrayDataGrid.Visible")));
            // 
            // m_rowsLabel
            // 
            this.m_rowsLabel.AccessibleDescription = resources.GetString("m_rowsLabel.AccessibleDescription");
            this.m_rowsLabel.AccessibleName = resources.GetString("m_rowsLabel.AccessibleName");
            this.m_rowsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_rowsLabel.Anchor")));
            this.m_rowsLabel.AutoSize = ((bool)(resources.GetObject("m_rowsLabel.AutoSize")));
            this.m_rowsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_rowsLabel.Dock")));
            this.m_rowsLabel.Enabled = ((bool)(resources.GetObject("m_rowsLabel.Enabled")));
            this.m_rowsLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_rowsLabel.Font")));
            this.m_rowsLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_rowsLabel.Image")));
            this.m_rowsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_rowsLabel.ImageAlign")));
            this.m_rowsLabel.ImageIndex = ((int)(resources.GetObject("m_rowsLabel.ImageIndex")));
            this.m_rowsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_rowsLabel.ImeMode")));
            this.m_rowsLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_rowsLabel.Location")));
            this.m_rowsLabel.Name = "m_rowsLabel";
            this.m_rowsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_rowsLabel.RightToLeft")));
            this.m_rowsLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_rowsLabel.Size")));
            this.m_rowsLabel.TabIndex = ((int)(resources.GetObject("m_rowsLabel.TabIndex")));
            this.m_rowsLabel.Text = resources.GetString("m_rowsLabel.Text");
            this.m_rowsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_rowsLabel.TextAlign")));
            this.m_rowsLabel.Visible = ((bool)(resources.GetObject("m_rowsLabel.Visible")));
            // 
            // m_columnsLabel
            // 
            this.m_columnsLabel.AccessibleDescription = resources.GetString("m_columnsLabel.AccessibleDescription");
            this.m_columnsLabel.AccessibleName = resources.GetString("m_columnsLabel.AccessibleName");
            this.m_columnsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_columnsLabel.Anchor")));
            this.m_columnsLabel.AutoSize = ((bool)(resources.GetObject("m_columnsLabel.AutoSize")));
            this.m_columnsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_columnsLabel.Dock")));
            this.m_columnsLabel.Enabled = ((bool)(resources.GetObject("m_columnsLabel.Enabled")));
            this.m_columnsLabel.Font = ((System.Drawing.Font)(resources.GetObject("m_columnsLabel.Font")));
            this.m_columnsLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_columnsLabel.Image")));
            this.m_columnsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_columnsLabel.ImageAlign")));
            this.m_columnsLabel.ImageIndex = ((int)(resources.GetObject("m_columnsLabel.ImageIndex")));
            this.m_columnsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_columnsLabel.ImeMode")));
            this.m_columnsLabel.Location = ((System.Drawing.Point)(resources.GetObject("m_columnsLabel.Location")));
            this.m_columnsLabel.Name = "m_columnsLabel";
            this.m_columnsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_columnsLabel.RightToLeft")));
            this.m_columnsLabel.Size = ((System.Drawing.Size)(resources.GetObject("m_columnsLabel.Size")));
            this.m_columnsLabel.TabIndex = ((int)(resources.GetObject("m_columnsLabel.TabIndex")));
            this.m_columnsLabel.Text = resources.GetString("m_columnsLabel.Text");
            this.m_columnsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_columnsLabel.TextAlign")));
            this.m_columnsLabel.Visible = ((bool)(resources.GetObject("m_columnsLabel.Visible")));
            // 
            // m_rowsNumericUpDown
            // 
            this.m_rowsNumericUpDown.AccessibleDescription = resources.GetString("m_rowsNumericUpDown.AccessibleDescription");
            this.m_rowsNumericUpDown.AccessibleName = resources.GetString("m_rowsNumericUpDown.AccessibleName");
            this.m_rowsNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_rowsNumericUpDown.Anchor")));
            this.m_rowsNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_rowsNumericUpDown.Dock")));
            this.m_rowsNumericUpDown.Enabled = ((bool)(resources.GetObject("m_rowsNumericUpDown.Enabled")));
            this.m_rowsNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("m_rowsNumericUpDown.Font")));
            this.m_rowsNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_rowsNumericUpDown.ImeMode")));
            this.m_rowsNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("m_rowsNumericUpDown.Location")));
            this.m_rowsNumericUpDown.Name = "m_rowsNumericUpDown";
            this.m_rowsNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_rowsNumericUpDown.RightToLeft")));
            this.m_rowsNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("m_rowsNumericUpDown.Size")));
            this.m_rowsNumericUpDown.TabIndex = ((int)(resources.GetObject("m_rowsNumericUpDown.TabIndex")));
            this.m_rowsNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_rowsNumericUpDown.TextAlign")));
            this.m_rowsNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("m_rowsNumericUpDown.ThousandsSeparator")));
            this.m_rowsNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("m_rowsNumericUpDown.UpDownAlign")));
            this.m_rowsNumericUpDown.Visible = ((bool)(resources.GetObject("m_rowsNumericUpDown.Visible")));
            this.m_rowsNumericUpDown.ValueChanged += new System.EventHandler(this.m_rowsNumericUpDown_ValueChanged);
            this.m_rowsNumericUpDown.Leave += new System.EventHandler(this.m_rowsNumericUpDown_Leave);
            // 
            // m_columnsNumericUpDown
            // 
            this.m_columnsNumericUpDown.AccessibleDescription = resources.GetString("m_columnsNumericUpDown.AccessibleDescription");
            this.m_columnsNumericUpDown.AccessibleName = resources.GetString("m_columnsNumericUpDown.AccessibleName");
            this.m_columnsNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_columnsNumericUpDown.Anchor")));
            this.m_columnsNumericUpDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_columnsNumericUpDown.Dock")));
            this.m_columnsNumericUpDown.Enabled = ((bool)(resources.GetObject("m_columnsNumericUpDown.Enabled")));
            this.m_columnsNumericUpDown.Font = ((System.Drawing.Font)(resources.GetObject("m_columnsNumericUpDown.Font")));
            this.m_columnsNumericUpDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_columnsNumericUpDown.ImeMode")));
            this.m_columnsNumericUpDown.Location = ((System.Drawing.Point)(resources.GetObject("m_columnsNumericUpDown.Location")));
            this.m_columnsNumericUpDown.Name = "m_columnsNumericUpDown";
            this.m_columnsNumericUpDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_columnsNumericUpDown.RightToLeft")));
            this.m_columnsNumericUpDown.Size = ((System.Drawing.Size)(resources.GetObject("m_columnsNumericUpDown.Size")));
            this.m_columnsNumericUpDown.TabIndex = ((int)(resources.GetObject("m_columnsNumericUpDown.TabIndex")));
            this.m_columnsNumericUpDown.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("m_columnsNumericUpDown.TextAlign")));
            this.m_columnsNumericUpDown.ThousandsSeparator = ((bool)(resources.GetObject("m_columnsNumericUpDown.ThousandsSeparator")));
            this.m_columnsNumericUpDown.UpDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("m_columnsNumericUpDown.UpDownAlign")));
            this.m_columnsNumericUpDown.Visible = ((bool)(resources.GetObject("m_columnsNumericUpDown.Visible")));
            this.m_columnsNumericUpDown.ValueChanged += new System.EventHandler(this.m_columnsNumericUpDown_ValueChanged);
            this.m_columnsNumericUpDown.Leave += new System.EventHandler(this.m_columnsNumericUpDown_Leave);
            // 
            // m_copyButton
            // 
            this.m_copyButton.AccessibleDescription = resources.GetString("m_copyButton.AccessibleDescription");
            this.m_copyButton.AccessibleName = resources.GetString("m_copyButton.AccessibleName");
            this.m_copyButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_copyButton.Anchor")));
            this.m_copyButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_copyButton.BackgroundImage")));
            this.m_copyButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_copyButton.Dock")));
            this.m_copyButton.Enabled = ((bool)(resources.GetObject("m_copyButton.Enabled")));
            this.m_copyButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_copyButton.FlatStyle")));
            this.m_copyButton.Font = ((System.Drawing.Font)(resources.GetObject("m_copyButton.Font")));
            this.m_copyButton.Image = ((System.Drawing.Image)(resources.GetObject("m_copyButton.Image")));
            this.m_copyButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_copyButton.ImageAlign")));
            this.m_copyButton.ImageIndex = ((int)(resources.GetObject("m_copyButton.ImageIndex")));
            this.m_copyButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_copyButton.ImeMode")));
            this.m_copyButton.Location = ((System.Drawing.Point)(resources.GetObject("m_copyButton.Location")));
            this.m_copyButton.Name = "m_copyButton";
            this.m_copyButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_copyButton.RightToLeft")));
            this.m_copyButton.Size = ((System.Drawing.Size)(resources.GetObject("m_copyButton.Size")));
            this.m_copyButton.TabIndex = ((int)(resources.GetObject("m_copyButton.TabIndex")));
            this.m_copyButton.Text = resources.GetString("m_copyButton.Text");
            this.m_copyButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_copyButton.TextAlign")));
            this.m_copyButton.Visible = ((bool)(resources.GetObject("m_copyButton.Visible")));
            this.m_copyButton.Click += new System.EventHandler(this.m_copyButton_Click);
            // 
            // m_pasteButton
            // 
            this.m_pasteButton.AccessibleDescription = resources.GetString("m_pasteButton.AccessibleDescription");
            this.m_pasteButton.AccessibleName = resources.GetString("m_pasteButton.AccessibleName");
            this.m_pasteButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_pasteButton.Anchor")));
            this.m_pasteButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_pasteButton.BackgroundImage")));
            this.m_pasteButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_pasteButton.Dock")));
            this.m_pasteButton.Enabled = ((bool)(resources.GetObject("m_pasteButton.Enabled")));
            this.m_pasteButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_pasteButton.FlatStyle")));
            this.m_pasteButton.Font = ((System.Drawing.Font)(resources.GetObject("m_pasteButton.Font")));
            this.m_pasteButton.Image = ((System.Drawing.Image)(resources.GetObject("m_pasteButton.Image")));
            this.m_pasteButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_pasteButton.ImageAlign")));
            this.m_pasteButton.ImageIndex = ((int)(resources.GetObject("m_pasteButton.ImageIndex")));
            this.m_pasteButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_pasteButton.ImeMode")));
            this.m_pasteButton.Location = ((System.Drawing.Point)(resources.GetObject("m_pasteButton.Location")));
            this.m_pasteButton.Name = "m_pasteButton";
            this.m_pasteButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_pasteButton.RightToLeft")));
            this.m_pasteButton.Size = ((System.Drawing.Size)(resources.GetObject("m_pasteButton.Size")));
            this.m_pasteButton.TabIndex = ((int)(resources.GetObject("m_pasteButton.TabIndex")));
            this.m_pasteButton.Text = resources.GetString("m_pasteButton.Text");
            this.m_pasteButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_pasteButton.TextAlign")));
            this.m_pasteButton.Visible = ((bool)(resources.GetObject("m_pasteButton.Visible")));
            this.m_pasteButton.Click += new System.EventHandler(this.m_pasteButton_Click);
            // 
            // ArrayDialog
            // 
            this.AcceptButton = this.m_okayButton;
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.m_cancelButton;
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.ControlBox = false;
            this.Controls.Add(this.m_pasteButton);
            this.Controls.Add(this.m_copyButton);
            this.Controls.Add(this.m_columnsNumericUpDown);
            this.Controls.Add(this.m_rowsNumericUpDown);
            this.Controls.Add(this.m_arrayDataGrid);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_okayButton);
            this.Controls.Add(this.m_columnsLabel);
            this.Controls.Add(this.m_rowsLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximizeBox = false;
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimizeBox = false;
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "ArrayDialog";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.ShowInTaskbar = false;
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            ((System.ComponentModel.ISupportInitialize)(this.m_arrayDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_rowsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_columnsNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        // ----------------------------------------------------------------------
        #region Public Functions
        /// <summary>
        /// Sets the source array by specifying the array type.
        /// </summary>
        /// <param name="arrayType">
        /// The array type.
        /// </param>
        /// <returns>
        /// True if successful.
        /// </returns>
        public bool SetArraySourceByType(Type arrayType)
        {
            // Only array types pass this check. Null or any other type returns false without
            // touching the current source.
            if ( (arrayType == null) || (! (arrayType.IsSubclassOf(typeof(Array)))) )
            {
                return false;
            }
            // For example, typeof(double[,]) gives element type double and rank 2. That becomes a
            // new 2×2 array, unless FixedSize is set, in which case the current source's shape is
            // used.
            return SetArraySourceByShape(arrayType.GetElementType(), arrayType.GetArrayRank());
        }
        
        public bool SetArraySourceByShape(Type elementType, int rank)
        {
            // New arrays start at 2 rows by 2 columns. For rank 1 the column count is ignored.
            return SetArraySourceShape(elementType, rank, 2, 2);
        }
        
        /// <summary>
        /// Returns true if this instance can modify this type of array.  Currently
        /// limited to 1- and 2-d arrays of serializable object.
        /// </summary>
        /// <param name="array">The data to test.</param>
        /// <returns>True if the data can be displayed and edited.</returns>
        public static bool CanEdit(object array)
        {
            if (array == null)
                return false;
            // Checks the runtime type, so a null reference and an object that is not an array both
            // fail.
            return CanEdit(array.GetType());
        }
        
        /// <summary>
        /// Returns true if this instance can modify this type of array.  Currently
        /// limited to 1- and 2-d arrays of serializable object.
        /// </summary>
        /// <param name="type">The array type to test.</param>
        /// <returns>True if this type of array can be displayed and edited.</returns>        
        public static bool CanEdit(Type type)
        {
            // Check general type and rank
            if ( (type == null) || (! (type.IsSubclassOf(typeof(Array)))) )
            {
                return false;
            }
            else if (! type.IsSerializable)
            {
                // Both the array type and its element type must be serializable.
                return false;
            }
            else if (type.GetArrayRank() > 2)
            {
                // Ranks 1 and 2 are the only ones BuildArrayView and UpdateArraySource can lay out
                // as a table.
                return false;
            }
            
            // Get the element type
            Type elem = type.GetElementType();
            if (elem == null)
                return false;
            
            // Can the element type be converted to/from string
            TypeConverter converter = TypeDescriptor.GetConverter(elem);
            // Conversion in both directions is needed. The paste path parses cell text with
            // ConvertFromInvariantString, and the copy path and grid display values as text.
            if ( (converter != null) && converter.CanConvertFrom(typeof(string)) && 
                 converter.CanConvertTo(typeof(string)) )
            {
                return true;
            }
            return false;
        }
        #endregion
        // ----------------------------------------------------------------------
        #region Private helper methods
        
        private bool SetArraySourceShape(Type elementType, int rank, int rows, int columns)
        {
            Array array = null;
            
            // Check for an element type
            if (elementType == null)
            {
                return false;
            }
         
            int row_base = 0;
            int col_base = 0;
         
            // With FixedSize the requested rank and size are replaced by the current source's
            // shape. This fails if there is no current array to copy the shape from.
            if (FixedSize)
            {
                // Use current array dimensions
                Array source = m_arraySource as Array;
                if (source == null)
                    return false;
                rank = source.Rank;
                row_base = source.GetLowerBound(0);
                // Turns bounds into a length. For example, bounds 1..3 give row_base 1 and rows 3
                // - 1 + 1 = 3. The new array keeps the same lower bounds.
                rows = source.GetUpperBound(0) - row_base + 1;
                if (rank > 1)
                {
                    col_base = source.GetLowerBound(1);
                    columns = source.GetUpperBound(1) - col_base + 1;
                }
            }

            // Create the array
            int[] dims = new int[rank];
            // dims and bases are sized by rank, so a rank of 0 gives an empty shape, and any rank
            // above 2 leaves the extra entries at zero.
            int[] bases = new int[rank];
            if (rank >= 1)
            {
                dims[0] = rows;
                bases[0] = row_base;
            }
            if (rank == 2)
            {
                dims[1] = columns;
                bases[1] = col_base;
            }
            // This overload lets the new array keep nonzero lower bounds taken from a fixed-size
            // source.
            array = Array.CreateInstance(elementType, dims, bases);
            // The new array is checked with the same CanEdit rules used for display. An element
            // type with no string converter makes this return false, and the current source is
            // left unchanged.
            if (CanEdit(array))
            {
                InitializeArray(array);
                // Goes through the property setter, so the grid, spin boxes and enables are all
                // refreshed for the new array.
                ArraySource = array;
                return (ArraySource != null);
            }
            return false;
        }
        
        // ----------------------------------------------------------------------
        private void InitializeArray(Object array)
        {
            Array source = array as Array;
            if (source == null)
                return;
            
            Type elementType = array.GetType().GetElementType();
            // Strings are filled with empty strings. Other element types go through
            // Array.Initialize instead.
            if (elementType == typeof(string))
            {
                // Strings start out empty rather than null
                if (source.Rank == 1)
                {
                    for (int row = source.GetLowerBound(0); row <= source.GetUpperBound(0); row++)
                    {
                        source.SetValue(string.Empty, row);
                    }
                }
                else if (source.Rank == 2)
                {
                    for (int row = source.GetLowerBound(0); row <= source.GetUpperBound(0); row++)
                    {
                        for (int column = source.GetLowerBound(1); column <= source.GetUpperBound(1); column++)
                        {
                            source.SetValue(string.Empty, row, column);
                        }
                    }
                }
            }
            else
            {
                source.Initialize();
            }
        }
        
        // ----------------------------------------------------------------------
        private void BuildArrayView()
        {
            // Remove any existing DataTable
            DisposeCleanup();
            
            // Check this array source
            if (!CanEdit(m_arraySource))
            {
                return;
            }
            // An array with non-zero based bounds cannot be resized.
            Array array = m_arraySource as Array;
            // An array with any nonzero lower bound is switched to fixed size, which also disables
            // the size spin boxes through the FixedSize setter.
            for (int rank = 0; rank < array.Rank; rank++)
            {
                if (array.GetLowerBound(rank) != 0)
                {
                    FixedSize = true;
                }
            }

            // Create a data table to store the contents
            m_arrayTable = new DataTable("ArrayView");
            // Every row change marks the table dirty. This also fires while the rows below are
            // added, so a freshly built view already counts as changed.
            m_arrayTable.RowChanged +=new DataRowChangeEventHandler(this.m_arrayTable_RowChanged);
                       
            // Populate the table
            if (array.Rank == 1)
            {
                Type arrayType = m_arraySource.GetType();
                m_elementType = arrayType.GetElementType();
                // no element type?  attempt to get it from the first element
                if (m_elementType == null)
                {
                    // Reads the first element to find a type when the array type reports none.
                    // This is skipped if that element is null.
                    Object arrayElem = (Object)(array.GetValue(array.GetLowerBound(0)));
                    if (arrayElem != null)
                    {
                        m_elementType = arrayElem.GetType();
                    }
                }

                // Index column
                DataColumn colIndex = new DataColumn("Index", typeof(Int32));
                // The index column shows the array's real index, including any nonzero lower
                // bound, and is read-only so users cannot change it.
                colIndex.ReadOnly = true;
                m_arrayTable.Columns.Add(colIndex);
                
                // Value column
                DataColumn colValue = new DataColumn("Value", m_elementType);
                m_arrayTable.Columns.Add(colValue);
                
                // Rows
                for (int row = array.GetLowerBound(0); row <= array.GetUpperBound(0); row++)
                {
                    DataRow newRow = m_arrayTable.NewRow();
                    // Column 0 holds the array index and column 1 holds the element value.
                    newRow[0] = row;
                    newRow[1] = array.GetValue(row);
                    m_arrayTable.Rows.Add(newRow);
                }
            }
            if (array.Rank == 2)
            {
                Type arrayType = m_arraySource.GetType();
                m_elementType = arrayType.GetElementType();
                // no element type?  attempt to get it from the first element
                if (m_elementType == null)
                {
                    Object arrayElem = (Object)(array.GetValue(array.GetLowerBound(0), 
                        array.GetLowerBound(1)));
                    if (arrayElem != null)
                    {
                        m_elementType = arrayElem.GetType();
                    }
                }

                // The first column is the index
                DataColumn colIndex = new DataColumn("Indices", typeof(Int32));
                // For 2-D arrays the index column holds the first-dimension index. Each value
                // column is named after its second-dimension index.
                colIndex.ReadOnly = true;
                m_arrayTable.Columns.Add(colIndex);
                
                // The next-level columns are the values
                for (int column = array.GetLowerBound(1); column <= array.GetUpperBound(1); column++)
                {
                    // For example, second-dimension bounds 1..3 give value columns named "1", "2"
                    // and "3" after "Indices".
                    colIndex = new DataColumn(column.ToString(), m_elementType);
                    m_arrayTable.Columns.Add(colIndex);
                }
                
                // rows
                for (int row = array.GetLowerBound(0); row <= array.GetUpperBound(0); row++)
                {
                    DataRow newRow = m_arrayTable.NewRow();
                    newRow[0] = row;
                    
                    for (int column = array.GetLowerBound(1); column <= array.GetUpperBound(1); column++)
                    {
                        // Maps an array column to a table column by skipping the index column.
                        // With a lower bound of 1, array column 1 goes to table column 1 and array
                        // column 3 goes to table column 3.
                        int desiredColumn = column - array.GetLowerBound(1) + 1;
                        newRow[desiredColumn] = array.GetValue(row, column);
                    }
                    
                    m_arrayTable.Rows.Add(newRow);
                }
            }
            // Create some default view settings
            m_arrayView = m_arrayTable.DefaultView;
            // Turning off new and delete keeps the row count equal to the array length, which
            // UpdateArraySource relies on when it maps row numbers back to indices.
            m_arrayView.AllowNew = false;
            m_arrayView.AllowDelete = false;
        }
        
        // ----------------------------------------------------------------------
        private void UpdateArraySource()
        {
            // If nothing has changed then just return.
            if (!m_tableChanged)
            {
                return;
            }
            // The flag is cleared before writing, so a second call does nothing until the table
            // changes again.
            m_tableChanged = false;
            
            // Check for no array, or non-array type
            Array array = m_arraySource as Array;
            if (array == null)
            {
                return;
            }
            
            Object value = null;
            if (array.Rank == 1)
            {
                for (int row = 0; row < m_arrayTable.Rows.Count; row++)
                {
                    // Table rows are in array order, so row 0 of an array whose lower bound is 5
                    // writes back to index 5.
                    int arrayIndex = row + array.GetLowerBound(0);
                    value = m_arrayTable.Rows[row][1];
                    // Convert DBNull to an empty string for string arrays
                    if ( (value is DBNull) && (m_elementType == typeof(string)) )
                    {
                        value = string.Empty;
                    }
                    // A DBNull from an emptied cell leaves the array element unchanged for
                    // non-string types. For string arrays it is turned into an empty string just
                    // above.
                    if (! (value is DBNull))
                    {
                        array.SetValue(value, arrayIndex);
                    }
                }
            }
            if (array.Rank == 2)
            {
                for (int row = 0; row < m_arrayTable.Rows.Count; row++)
                {
                    DataRow dataRow = m_arrayTable.Rows[row];
                    int arrayIndex = row + array.GetLowerBound(0);
                    
                    // Start at column 1 instead of 0 to skip the Indices column
                    for (int column = 1; column < m_arrayTable.Columns.Count; column++)
                    {
                        // Reverses the column mapping from BuildArrayView. Table column 1 goes to
                        // the first index of the second dimension.
                        int arrayColumn = (column - 1 + array.GetLowerBound(1));
                        value = dataRow[column];
                        // Convert DBNull to an empty string for string arrays
                        if ( (value is DBNull) && (m_elementType == typeof(string)) )
                        {
                            value = string.Empty;
                        }
                        if (! (value is DBNull))
                        {
                            array.SetValue(value, arrayIndex, arrayColumn);
                        }
                    }
                }
            }
        }
        
        // ----------------------------------------------------------------------
        private void DisposeCleanup()
        {
            if (m_arrayTable != null)
            {
                m_arrayTable.Dispose();
                m_arrayTable = null;
            }
            if (m_arrayView != null)
            {
                m_arrayView.Dispose();
                m_arrayView = null;
            }
        }
        
        // ----------------------------------------------------------------------
        private void UpdateEnables()
        {
            m_arrayDataGrid.ReadOnly = ReadOnly;
            m_rowsNumericUpDown.Enabled = (!ReadOnly) && (!FixedSize);
            m_copyButton.Enabled = (m_arraySource is Array) && (((Array)m_arraySource).Length > 0);
            m_pasteButton.Enabled = (!ReadOnly) && IsClipboardArrayData();
            m_columnsNumericUpDown.Enabled = (!ReadOnly) && (!FixedSize) && 
                ((m_arraySource is Array) && (((Array)m_arraySource).Rank > 1));
        }
        
        // ----------------------------------------------------------------------
        private void RedimensionArray()
        {
            // Ignores ValueChanged events raised while ArraySource is loading the spin boxes.
            if (m_loadingView)
            {
                return;
            }
            
            int numRows = (int)m_rowsNumericUpDown.Value;
            int numColumns = (int)m_columnsNumericUpDown.Value;
            Array source = m_arraySource as Array;
            // Counts elements from the bounds. A 1-D source has zero columns, which matches the 0
            // the setter puts in the columns box.
            int sourceRows = (source != null) ? (source.GetUpperBound(0) - source.GetLowerBound(0) + 1) : 0;
            int sourceCols = 0;
            if ((source != null) && (source.Rank > 1))
                sourceCols = source.GetUpperBound(1) - source.GetLowerBound(1) + 1;
            // Nothing is done when a 2-D source already has the requested rows and columns. A 1-D
            // source always continues and is rebuilt.
            Array newArray = null;
            // no need to do anything if the size is the same
            if ( (source != null) && (numRows == sourceRows) && 
                 (source.Rank > 1) && (numColumns == sourceCols) )
            {
                return;
            }
            
            // change of size may require redimensioning array
            if (m_elementType == null)
            {
                return;
            }
            
            // Writes pending grid edits into the old array first, so they are carried over into
            // the resized copy.
            UpdateArraySource();
            
            if (numRows > 0)
            {
                // A columns value above zero asks for a 2-D array and 0 asks for a 1-D array. A
                // request that does not match the source's rank is dropped.
                if (numColumns > 0)
                {
                    if ((source != null) && (source.Rank != 2))
                    {
                        return;
                    }
                    try
                    {
                        newArray = Array.CreateInstance(m_elementType, numRows, numColumns);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Resize failed: " + ex.Message, 
                            "Resize Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Puts the spin boxes back to the source's size after a failed allocation.
                        m_rowsNumericUpDown.Value = sourceRows;
                        m_columnsNumericUpDown.Value = sourceCols;
                        return;
                    }
                    // The new array is zero-based. Copying with the source's indices lines up
                    // because resizing is only enabled for zero-based arrays.
                    InitializeArray(newArray);
                    if (source != null)
                    {
                        for (int row = source.GetLowerBound(0); row <= source.GetUpperBound(0); row++)
                        {
                            for (int column = source.GetLowerBound(1); column <= source.GetUpperBound(1); column++)
                            {
                                // Only elements inside both arrays are copied. For example, going
                                // from 3×3 to 2×4 keeps the top-left 2×3 block and fills the rest
                                // by InitializeArray.
                                if ((row <= newArray.GetUpperBound(0)) && (column <= newArray.GetUpperBound(1)))
                                {
                                    newArray.SetValue(source.GetValue(row, column), row, column);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // For a 1-D array, growing from 3 to 5 copies the first 3 elements and leaves
                    // the last 2 as InitializeArray set them. Shrinking to 2 drops the third.
                    if ((source != null) && (source.Rank != 1))
                    {
                        return;
                    }
                    try
                    {
                        newArray = Array.CreateInstance(m_elementType, numRows);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Resize failed: " + ex.Message, 
                            "Resize Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        m_rowsNumericUpDown.Value = sourceRows;
                        return;
                    }
                    InitializeArray(newArray);
                    if (source != null)
                    {
                        for (int row = source.GetLowerBound(0); row <= source.GetUpperBound(0); row++)
                        {
                            if (row <= newArray.GetUpperBound(0))
                            {
                                newArray.SetValue(source.GetValue(row), row);
                            }
                        }
                    }
                }
                // The source reference is replaced here, not through the ArraySource setter, so
                // the spin boxes keep the values the user entered.
                m_arraySource = newArray;
            }
            else
            {
                // A row count of 0 gives an empty array of the same rank: 0×0 for a 2-D source,
                // otherwise a 1-D array of length 0.
                if ( (source != null) && (source.Rank == 2) )
                {
                    m_arraySource = Array.CreateInstance(m_elementType, 0, 0);
                }
                else
                {
                    m_arraySource = Array.CreateInstance(m_elementType, 0);
                }
            }
            
            // The grid was still bound to the old view, so it is rebound to the rebuilt one.
            BuildArrayView();
            m_arrayDataGrid.DataSource = m_arrayView;
           
        }
        
        // ----------------------------------------------------------------------
        private bool IsClipboardArrayData()
        {
            try
            {
                IDataObject iData = Clipboard.GetDataObject();
                // Any text on the clipboard is enough to enable Paste. Whether it parses is
                // checked only when pasting, and a clipboard error counts as no data.
                return (iData != null) && (iData.GetDataPresent(DataFormats.Text));
            }
            catch
            {
                return false;
            }
        }
        
        // ----------------------------------------------------------------------
        private void CopyClipboardToArray()
        {
            IDataObject iData = null;
            try
            {
                iData = Clipboard.GetDataObject();
            }
            catch 
            { 
                // Ignore clipboard exceptions - just return.
                return; 
            }
            if ((iData == null) || !iData.GetDataPresent(DataFormats.Text))
                return;
            // Takes the clipboard text in the same format CopyArrayToClipboard writes: rows ending
            // in CR LF and cells separated by tabs.
            string clipboardContents = iData.GetData(DataFormats.Text) as string;
            
            // Splitting on CR alone leaves a leading LF on every row after the first. For example,
            // "1\t2\r\n3\t4\r\n" gives "1\t2", "\n3\t4" and "\n". The trim later removes those
            // LFs.
            string[] rows = clipboardContents.Split((char) 0x0D);
            if ((rows == null) || (rows.Length == 0))
            {
                return;
            }
            int numRows = rows.Length;
            // A trailing line break leaves a final piece holding only "\n", which is not counted
            // as a row. In the example above this gives 2 rows.
            if (rows[numRows - 1] == "\n")
            {
                numRows--;
            }
            
            // Get number of values per row
            int numColumns = 0;
            // The column count is the largest number of tab-separated pieces in any row. For
            // example, "1\t2" gives 2, which later selects a 2-D array.
            foreach (string rowValues in rows)
            {
                string[] valuesString = rowValues.Split('\t');
                if ((valuesString != null) && (valuesString.Length > numColumns))
                {
                    numColumns = valuesString.Length;
                }
            }
            if ((numRows == 0) && (numColumns == 0))
            {
                return;
            }
            
            // Get array size
            Array array = m_arraySource as Array;
            int arrayRows = 0;
            // Starts at 1 so a 1-D array is compared against single-column clipboard text.
            int arrayColumns = 1;
            if (array != null)
            {
                if (array.Rank > 0)
                {
                    arrayRows = array.GetUpperBound(0) - array.GetLowerBound(0) + 1;
                }
                if (array.Rank == 2)
                {
                    arrayColumns = array.GetUpperBound(1) - array.GetLowerBound(1) + 1;
                }
            }
            
            // When the size is fixed, the clipboard must match the array's rows and columns
            // exactly, or nothing is pasted.
            if (FixedSize)
            {
                // Array size isn't changeable - verify contents will fit.
                if ((arrayRows != numRows) || (arrayColumns != numColumns))
                {
                    return;
                }
            }
            
            // Get element type
            if (m_elementType == null)
            {
                return;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(m_elementType);
            if (converter == null)
            {
                return;
            }
            
            // Set new array
            int rank = 1;
            // Text with one value per row becomes a 1-D array. Any row with a tab makes the whole
            // paste 2-D.
            if (numColumns > 1)
            {
                rank = 2;
            }
            // The old reference is kept so a conversion failure in the loop can put it back.
            Object originalArray = m_arraySource;
            try
            {
                // SetArraySourceShape creates and shows a fresh array of the pasted shape. With
                // FixedSize it reuses the current shape and bounds instead.
                if (SetArraySourceShape(m_elementType, rank, numRows, numColumns))
                {
                    array = m_arraySource as Array;
                    if (array == null)
                    {
                        return;
                    }
                    // The trim characters remove spaces, tabs and the LF left at the start of rows
                    // by the CR split, before each cell is converted.
                    char[] trimChars = new char[] {' ', '\t', (char)0x0D, (char) 0x0A};
                    int arrayRow = array.GetLowerBound(0);
                    for (int row = 0; row < numRows; row++)
                    {
                        if (rank == 1)
                        {
                            string convertString = rows[row].Trim(trimChars);
                            Object convertValue = converter.ConvertFromInvariantString(convertString);
                            array.SetValue(convertValue, row + array.GetLowerBound(0));
                        }
                        else if (rank == 2)
                        {
                            int arrayColumn = array.GetLowerBound(1);
                            // Cells are written from the array's lower bounds. A row with fewer
                            // cells than the widest row leaves its remaining elements at their
                            // initial values.
                            string[] elements = rows[row].Split('\t');
                            for (int c = 0; c < elements.Length; c++)
                            {
                                string convertString = elements[c];
                                convertString = convertString.Trim(trimChars);
                                Object convertValue = converter.ConvertFromInvariantString(convertString);
                                array.SetValue(convertValue, row + arrayRow, c + arrayColumn);
                            }
                        }
                    }
                    
                    // Rebuild the data viewer to reflect the new array
                    BuildArrayView();
                    // The values were written after SetArraySourceShape built its view, so the
                    // table is rebuilt and rebound to show them.
                    m_arrayDataGrid.DataSource = m_arrayView;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Copy Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // If a cell cannot be converted, the source reference is put back. The grid still
                // shows the view built for the new shape.
                m_arraySource = originalArray;
            }
        }
        
        // ----------------------------------------------------------------------
        private void CopyArrayToClipboard()
        {
            // Pending grid edits are written back first, so the copied text matches what is on
            // screen.
            UpdateArraySource();
            Array array = m_arraySource as Array;
            if (array == null)
            {
                return;
            }
            
            // create the clipboard string
            System.Text.StringBuilder clipboardContents = new System.Text.StringBuilder();
            // For example, a 2×2 array of 1, 2, 3, 4 becomes "1\t2\r\n3\t4\r\n", which pastes back
            // as the same shape.
            if (array.Rank == 1)
            {
                for (int row = array.GetLowerBound(0); row <= array.GetUpperBound(0); row++)
                {
                    clipboardContents.Append(array.GetValue(row));
                    clipboardContents.Append("\r\n");
                }
            }
            else if (array.Rank == 2)
            {
                for (int row = array.GetLowerBound(0); row <= array.GetUpperBound(0); row++)
                {
                    string delimiter = string.Empty;
                    for (int column = array.GetLowerBound(1); column <= array.GetUpperBound(1); column++)
                    {
                        // The delimiter is empty before the first cell, so tabs appear only
                        // between cells and never at the end of a row.
                        if (delimiter != string.Empty)
                        {
                            clipboardContents.Append(delimiter);
                        }
                        delimiter = "\t";
                        clipboardContents.Append(array.GetValue(row, column));
                    }
                    clipboardContents.Append("\r\n");
                }
            }
            
            // The text is placed on the clipboard as plain text, the format that
            // IsClipboardArrayData and the paste path look for.
            DataObject clipboardObject = new DataObject(DataFormats.Text, clipboardContents.ToString());    
            Clipboard.SetDataObject(clipboardObject);
        }
        
        // ----------------------------------------------------------------------
        #endregion
        // ----------------------------------------------------------------------
        #region event handlers
        
        /// <summary>
        /// Set the dirty state of the array.
        /// </summary>
        private void m_arrayTable_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            // Only marks the table dirty. Values reach the array later, when UpdateArraySource
            // runs on OK, resize or copy.
            m_tableChanged = true;
        }
        
        /// <summary>
        /// Save the new array values and quit
        /// </summary>
        private void m_okayButton_Click(object sender, System.EventArgs e)
        {
            // Moving focus onto the button first lets the grid and spin boxes finish any edit in
            // progress before the table is read.
            m_okayButton.Focus();
            UpdateArraySource();
            DialogResult = DialogResult.OK;
            DisposeCleanup();
            Close();
        }
        
        /// <summary>
        /// Discard any changes and quit
        /// </summary>
        private void m_cancelButton_Click(object sender, System.EventArgs e)
        {
            // UpdateArraySource is never called here, so grid edits not yet written back are
            // dropped. The grid is detached before its table and view are disposed.
            m_arrayDataGrid.DataSource = null;
            DisposeCleanup();
            DialogResult = DialogResult.Cancel;
            Close();
        }
        
        /// <summary>
        /// Resize the array to honor a change in row count
        /// </summary>
        private void m_rowsNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Both spin boxes resize on ValueChanged and again on Leave. RedimensionArray decides
            // on its own whether anything actually changed.
            RedimensionArray();
        }
        
        /// <summary>
        /// Resize the array to honor a change in column count
        /// </summary>
        private void m_columnsNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            RedimensionArray();
        }
        
        /// <summary>
        /// Copying writes back pending edits first, through CopyArrayToClipboard.
        /// </summary>
        private void m_copyButton_Click(object sender, System.EventArgs e)
        {
            CopyArrayToClipboard();
        }

        private void m_pasteButton_Click(object sender, System.EventArgs e)
        {
            CopyClipboardToArray();
        }

        /// <summary>
        /// Runs the resize when focus leaves the box, so a typed value is applied even if no
        /// ValueChanged event has come through.
        /// </summary>
        private void m_columnsNumericUpDown_Leave(object sender, System.EventArgs e)
        {
            RedimensionArray();
        }

        private void m_rowsNumericUpDown_Leave(object sender, System.EventArgs e)
        {
            RedimensionArray();
        }
        #endregion
        // ----------------------------------------------------------------------

    }
}
