using System;
using System.Text;
using System.Windows.Forms;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// Displays the definition and runtime details of a sequence item.
    /// </summary>
    public class DetailsDisplayEditor : Editor
    {
        private System.Windows.Forms.TextBox DetailsTextBox;
        private System.ComponentModel.Container components;
        private SequenceItemDefinition m_item;

        public DetailsDisplayEditor()
        {
            //
            // Required by the Windows Form Designer
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        /// <summary>
        /// This method gets the HTM help file for the selected item.
        /// </summary>
        public override string HelpHtm
        {
            get
            {
                // Only a try/catch flow control gets a help page; a null item, a null content kind
                // or any other host type gets an empty string.
                if (m_item != null &&
                    m_item.ContentKind != null &&
                    m_item.ContentKind.HostObjectTypeId == typeof(TryCatchFlowControl).FullName)
                {
                    return "Adding_a_Try_Catch_Statement.htm";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a default comment for when the user checks the meta-comment
        /// checkbox, based on the type of object passed in.
        /// </summary>
        /// <param name="kind">The sequence content kind (null should return a general comment)</param>
        /// <param name="forThisObject">The object on which to base the default comment (null should return a default comment in all cases)</param>
        /// <returns>The suggested default comment</returns>
        public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
        {
            // Passes the base comment through unchanged.
            string defaultComment = base.GetDefaultComment(kind, forThisObject);
            return defaultComment;
        }

        /// <summary>
        /// Gets or sets the object this editor has been assigned to process.
        /// </summary>
        public override object SelectedObject
        {
            get
            {
                return m_item;
            }
            set
            {
                // The base receives the value before its type is checked, so a rejected value
                // still reaches the base while m_item keeps the previous item.
                base.SelectedObject = value;

                if (value == null)
                {
                    m_item = null;
                    // Refreshes the form so the text box shows the placeholders, then returns.
                    InitializeForm();
                    return;
                }
                else if (!(value is SequenceItemDefinition))
                {
                    throw new System.ArgumentException(
                        "SelectedObject must be of type 'SequenceItemDefinition'"
                    );
                }
                else
                {
                    m_item = value as SequenceItemDefinition;
                    if (m_item.TypeId == null || m_item.TypeId.Length == 0)
                    {
                        // This writes the default into the selected item itself, so an item with a
                        // null or empty TypeId leaves here set to the try/catch runtime type.
                        m_item.TypeId = typeof(TryCatchItemRuntime).FullName;
                    }
                }

                InitializeForm();
            }
        }

        /// <summary>
        /// Enable controls when the read-only status changes.
        /// </summary>
        public override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            UpdateControlEnables();
        }

        /// <summary>
        /// Call this after the selected object is changed to initialize the form.
        /// </summary>
        private void InitializeForm()
        {
            UpdateDetails();
            UpdateControlEnables();
        }

        /// <summary>
        /// This method combines the definition with the runtime, fairly crudely.
        /// </summary>
        private void UpdateDetails()
        {
            StringBuilder stringBuilder = new System.Text.StringBuilder();

            // The layout is the definition heading, a blank line, the item text, a blank line, the
            // runtime heading, a blank line, then the runtime text. The TextBox needs "\r\n" for
            // its line breaks.
            stringBuilder.Append("Definition Details:\r\n\r\n");
            if (m_item != null)
            {
                stringBuilder.Append(m_item.ToString());
            }
            else
            {
                stringBuilder.Append("No definition available.");
            }

            stringBuilder.Append("\r\n\r\n");
            stringBuilder.Append("Runtime Status Details:\r\n\r\n");
            // An item can exist without a runtime, so each half falls back to its own placeholder.
            if (m_item != null && m_item.ItemRuntime != null)
            {
                stringBuilder.Append(m_item.ItemRuntime.ToString());
            }
            else
            {
                stringBuilder.Append("No runtime status available.");
            }

            DetailsTextBox.Text = stringBuilder.ToString();
        }

        private void UpdateControlEnables()
        {
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DetailsDisplayEditor));
            this.DetailsTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // DetailsTextBox
            // 
            this.DetailsTextBox.AccessibleDescription = resources.GetString("DetailsTextBox.AccessibleDescription");
            this.DetailsTextBox.AccessibleName = resources.GetString("DetailsTextBox.AccessibleName");
            this.DetailsTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("DetailsTextBox.Anchor")));
            this.DetailsTextBox.AutoSize = ((bool)(resources.GetObject("DetailsTextBox.AutoSize")));
            this.DetailsTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("DetailsTextBox.BackgroundImage")));
            this.DetailsTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("DetailsTextBox.Dock")));
            this.DetailsTextBox.Enabled = ((bool)(resources.GetObject("DetailsTextBox.Enabled")));
            this.DetailsTextBox.Font = ((System.Drawing.Font)(resources.GetObject("DetailsTextBox.Font")));
            this.DetailsTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("DetailsTextBox.ImeMode")));
            this.DetailsTextBox.Location = ((System.Drawing.Point)(resources.GetObject("DetailsTextBox.Location")));
            this.DetailsTextBox.MaxLength = ((int)(resources.GetObject("DetailsTextBox.MaxLength")));
            this.DetailsTextBox.Multiline = ((bool)(resources.GetObject("DetailsTextBox.Multiline")));
            this.DetailsTextBox.Name = "DetailsTextBox";
            this.DetailsTextBox.PasswordChar = ((char)(resources.GetObject("DetailsTextBox.PasswordChar")));
            this.DetailsTextBox.ReadOnly = true;
            this.DetailsTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("DetailsTextBox.RightToLeft")));
            this.DetailsTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("DetailsTextBox.ScrollBars")));
            this.DetailsTextBox.Size = ((System.Drawing.Size)(resources.GetObject("DetailsTextBox.Size")));
            this.DetailsTextBox.TabIndex = ((int)(resources.GetObject("DetailsTextBox.TabIndex")));
            this.DetailsTextBox.Text = resources.GetString("DetailsTextBox.Text");
            this.DetailsTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("DetailsTextBox.TextAlign")));
            this.DetailsTextBox.Visible = ((bool)(resources.GetObject("DetailsTextBox.Visible")));
            this.DetailsTextBox.WordWrap = ((bool)(resources.GetObject("DetailsTextBox.WordWrap")));
            // 
            // DetailsDisplayEditor
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.DetailsTextBox);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "DetailsDisplayEditor";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Controls.SetChildIndex(this.DetailsTextBox, 0);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
