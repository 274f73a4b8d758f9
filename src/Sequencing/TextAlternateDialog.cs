/*
 * Presents a list of alternate values in a borderless, topmost form with no control box, and
 * forwards its items, selection and text to one internal list box. The constructor builds that
 * list box, so every member after it works on it. Load sizes the form to the smaller of
 * MaxDropDownItems rows and the list's preferred height, then subscribes to the list's
 * SelectedValueChanged. From then on each list change is re-raised as this form's own
 * SelectedValueChanged, and Dispose removes that subscription.
 */
namespace Agilent.TMFramework.Sequencing
{
   using System;
   using System.Drawing;
   using System.ComponentModel;
   using System.Resources;
   using System.Windows.Forms;

	/// <summary>
	/// Summary description for TextAlternateDialog.
	/// </summary>
	internal class TextAlternateDialog : System.Windows.Forms.Form
	{
      #region Member Variables __________________________________
      /// <summary>Contains the available values.</summary>
      private System.Windows.Forms.ListBox m_alternates = null;
      /// <summary>Required designer variable.</summary>
      private System.ComponentModel.Container components = null;
      #endregion ......................................... Member Variables
      
      #region Properties ________________________________________

      /// <summary>Gets the collection of alternate items.</summary>
      public ListBox.ObjectCollection Items
      {
         get 
         {
            // The list box is created in the constructor, so null is returned only when it is
            // absent.
            if ( m_alternates != null )
            {
               return m_alternates.Items;
            }

            return null;
         }
      }

      /// <summary>Gets or sets the index of the selected item.</summary>
      public int SelectedIndex
      {
         get 
         {
            if ( m_alternates != null )
            {
               return m_alternates.SelectedIndex;
            }

            // -1 is the list box's own value for no selection.
            return -1;
         }
         set
         {
            if ( m_alternates != null )
            {
               m_alternates.SelectedIndex = value;
            }
         }
      }

      /// <summary>Gets or sets the selected value.</summary>
      public object SelectedValue
      {
         get 
         {
            if ( m_alternates != null )
            {
               return m_alternates.SelectedValue;
            }

            // With no list box this falls back to the overridden Text, which then returns the
            // form's caption.
            return this.Text;
         }
         set
         {
            if ( m_alternates != null )
            {
               m_alternates.SelectedValue = value;
            }
         }
      }
      
      /// <summary>
      /// Gets or sets the editor window text.  Generally, this is what the user sees in
      /// the <see cref="VisaAttributeValueDropDownWindow">drop-down window</see>.
      /// </summary>
      public override string Text
      {
         get 
         {
            //
            // if we have an internal list box, we will use it's text instead of
            // our window's text.
            //

            if ( m_alternates != null )
            {
               return m_alternates.Text;
            }

            return base.Text;
         }
         set
         {
            //
            // if we have an internal list box, use its text instead of the 
            // window's text.
            //

            if ( m_alternates != null )
            {
               m_alternates.Text = value;
            }
            else
            {
               base.Text = value;
            }
         }
      }

      /// <summary>
      /// Gets or sets the maximum number of items to display at once in the drop down window.
      /// </summary>
      public int MaxDropDownItems
      {
         get
         {
            // Defaults to 8 and is applied to the height in Load and in the setter below.
            return m_maxDropDownItems;
         }
         set
         {
            // Re-applies the height only on a real change, so setting the same value leaves a
            // hand-set height alone.
            if ( m_maxDropDownItems != value )
            {
               m_maxDropDownItems = value;

               if ( m_alternates != null )
               {
                  int height = m_maxDropDownItems * m_alternates.ItemHeight;
                  // The setter only ever shrinks the form. With 8 items of height 16 the cap is
                  // 128, so a height of 200 becomes 128, while a height of 100 stays as it is.
                  if ( this.Height > height )
                  {
                     this.Height = height;
                  }
               }
            }
         }
      }
      private int m_maxDropDownItems = 8;
      #endregion ..................................... Properties 

      #region Public Methods ____________________________________

      /// <summary>
      /// Default constructor.
      /// </summary>
      public TextAlternateDialog() 
      {
         // Creates and configures the list box, so it must run before any property or method
         // touches it.
         InitializeComponent();
      }

      
      /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
         if( disposing )
         {
            if (m_alternates != null)
            {
               // Removing a fresh delegate works because delegates compare equal by target and
               // method. Removing one that was never added, such as before Load, does nothing.
               m_alternates.SelectedValueChanged -= new EventHandler(m_alternates_SelectedValueChanged);
            }

            if(components != null)
            {
               components.Dispose();
            }
         }         
         base.Dispose( disposing );
		}

      /// <summary>
      /// Perform a search through the alternate items looking for a match to the input string
      /// and moving the selection to the index of the item in the drop down.
      /// </summary>
      /// <param name="s">String to search for</param>
      /// <param name="startIndex">The index to start the search at.</param>
      public int FindString( string s, int startIndex )
      {
         // Returns the list box's match index, or -1 when no item starts with s, and leaves the
         // selection unchanged.
         return m_alternates.FindString( s, startIndex );
      }

      /// <summary>
      /// Move down one page.
      /// </summary>
      public void PageDown()
      {
         // A page is the number of whole items that fit in the list's height. For example, a
         // height of 80 with items of height 16 gives 5, so index 2 becomes 7; with 6 items that
         // is clamped to 5. With no items the index ends at -1, which clears the selection.
         int index = m_alternates.SelectedIndex 
            + m_alternates.Height / m_alternates.ItemHeight;
         
         if (index >= m_alternates.Items.Count)
         {
            index = m_alternates.Items.Count - 1;
         }

         m_alternates.SelectedIndex = index;
      }

      /// <summary>
      /// Move up one page.
      /// </summary>
      public void PageUp()
      {
         int index = m_alternates.SelectedIndex 
            - m_alternates.Height / m_alternates.ItemHeight;
      
         if (index < 0)
         {
             // Math.Min gives 0 when there are items and -1 when the list is empty. For example,
             // with index 3 and a page of 5, the result -2 becomes 0.
             index = Math.Min(0, m_alternates.Items.Count - 1);
         }

         m_alternates.SelectedIndex = index;
      }

      /// <summary>
      /// Move selection to next item.
      /// </summary>
      public void MoveDown()
      {
         // With no selection (-1) and at least one item, this moves to the first item.
         if ( m_alternates.SelectedIndex < (m_alternates.Items.Count-1) )
         {
            m_alternates.SelectedIndex ++;
         }
      }

      /// <summary>
      /// Move selection to previous item.
      /// </summary>
      public void MoveUp()
      {
         // Does nothing at the first item or when nothing is selected.
         if ( m_alternates.SelectedIndex > 0 )
         {
            m_alternates.SelectedIndex --;
         }
      }
      #endregion ......................................... Public Methods
      #region Windows Form Designer generated code _________________________________________
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TextAlternateDialog));
         this.m_alternates = new System.Windows.Forms.ListBox();
         this.SuspendLayout();
         // 
         // m_alternates
         // 
         this.m_alternates.AccessibleDescription = resources.GetString("m_alternates.AccessibleDescription");
         this.m_alternates.AccessibleName = resources.GetString("m_alternates.AccessibleName");
         this.m_alternates.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_alternates.Anchor")));
         this.m_alternates.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_alternates.BackgroundImage")));
         this.m_alternates.ColumnWidth = ((int)(resources.GetObject("m_alternates.ColumnWidth")));
         this.m_alternates.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_alternates.Dock")));
         this.m_alternates.Enabled = ((bool)(resources.GetObject("m_alternates.Enabled")));
         this.m_alternates.Font = ((System.Drawing.Font)(resources.GetObject("m_alternates.Font")));
         this.m_alternates.HorizontalExtent = ((int)(resources.GetObject("m_alternates.HorizontalExtent")));
         this.m_alternates.HorizontalScrollbar = ((bool)(resources.GetObject("m_alternates.HorizontalScrollbar")));
         this.m_alternates.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_alternates.ImeMode")));
         this.m_alternates.IntegralHeight = ((bool)(resources.GetObject("m_alternates.IntegralHeight")));
         this.m_alternates.ItemHeight = ((int)(resources.GetObject("m_alternates.ItemHeight")));
         this.m_alternates.Location = ((System.Drawing.Point)(resources.GetObject("m_alternates.Location")));
         this.m_alternates.Name = "m_alternates";
         this.m_alternates.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_alternates.RightToLeft")));
         this.m_alternates.ScrollAlwaysVisible = ((bool)(resources.GetObject("m_alternates.ScrollAlwaysVisible")));
         this.m_alternates.Size = ((System.Drawing.Size)(resources.GetObject("m_alternates.Size")));
         this.m_alternates.TabIndex = ((int)(resources.GetObject("m_alternates.TabIndex")));
         this.m_alternates.Visible = ((bool)(resources.GetObject("m_alternates.Visible")));

         // 
         // TextAlternateDialog
         // 
         this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
         this.AccessibleName = resources.GetString("$this.AccessibleName");
         this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
         this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
         this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
         this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
         this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
         this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
         this.ControlBox = false;
         this.Controls.Add(this.m_alternates);
         this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
         this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
         this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
         this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
         this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
         this.MaximizeBox = false;
         this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
         this.MinimizeBox = false;
         this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
         this.Name = "TextAlternateDialog";
         this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
         this.ShowInTaskbar = false;
         this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
         this.Text = resources.GetString("$this.Text");
         this.TopMost = true;
         this.Load += new System.EventHandler(this.TextAlternateDialog_Load);
         this.ResumeLayout(false);
   
		}
      #endregion Windows Form Designer generated code .........................

      #region Event handlers ________________________________
      /// <summary>
      /// Raised with this form as the sender, not the list box, and only after Load has wired the
      /// list's event.
      /// </summary>
      public event EventHandler SelectedValueChanged;
      private void m_alternates_SelectedValueChanged(
         object sender, 
         System.EventArgs e)
      {
         if ( SelectedValueChanged != null )
         {
            SelectedValueChanged( this, e );
         }
      }
      #endregion .......................................... Event handlers 

      private void TextAlternateDialog_Load(object sender, EventArgs e)
      {
         if ( m_alternates != null )
         {
            // For example, 8 rows of height 16 give 128; if the list's PreferredHeight is 96, the
            // form is made 96 high.
            int height = m_maxDropDownItems * m_alternates.ItemHeight;
            if ( height > m_alternates.PreferredHeight )
            {
               height = m_alternates.PreferredHeight;
            }
            this.Height = height;

            // Subscribing here, rather than in the constructor, means selection changes made
            // before the form loads are not re-raised.
            m_alternates.SelectedValueChanged += 
               new EventHandler(m_alternates_SelectedValueChanged);
         }
      }
	}
}
