using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
   /// <summary>
   /// User control that selects sequence root and sequence to run.
   /// </summary>
   public partial class SequenceLoadControl : UserControl
   {
      public SequenceLoadControl() 
      {
         InitializeComponent();
      }

      #region SequenceRunManager Member Variable

      /// <summary>
      /// Created in InitializeComponent, so it's set once construction finishes.
      /// </summary>
      private SequenceRunManager m_sequenceRunManager;
      /// <summary>
      /// This is the SequenceRunManager that must be used to control test sequences
      /// in this application.
      /// </summary>
      public SequenceRunManager SequenceRunManager
      {
         get { return m_sequenceRunManager; }
      }

      #endregion


      #region Sequence Root Path Member Variable

      private string m_sequenceRootPath = String.Empty;

      /// <summary>
      /// This is path to the directory where sequences are stored.
      /// </summary>
      public string SequenceRootPath
      {
         get { return m_sequenceRootPath; }
         set { m_sequenceRootPath = value; }
      }

      #endregion


      #region DisplayedProperties Member Variable

      private NamedValueList m_displayedProperties;

      /// <summary>
      /// This is the sequence properties that are currently being displayed in the property grid.
      /// </summary>
      public NamedValueList DisplayedProperties
      {
         get { return m_displayedProperties; }
      }

      #endregion


      #region Update Sequence List

      private List<String> m_sequenceDropList = new List<string>();
      private List<String> m_sequenceFileList = new List<string>();
   
      /// <summary>
      /// This function adds any sequences found in the root directory where sequences are
      /// kept to the available sequence list.
      /// </summary>
      private void UpdateAvailableSequenceList()
      {
         // Both lists are rebuilt from scratch on every drop-down, so repeated opens don't add
         // duplicates.
         m_sequenceDropList.Clear();
         m_sequenceFileList.Clear();

         if (m_sequenceRootPath == null || m_sequenceRootPath.Length == 0)
         {
            // A null or empty root falls back to the application base directory. The fallback is
            // stored, so SequenceRootPath returns it from then on.
            m_sequenceRootPath = AppDomain.CurrentDomain.BaseDirectory;
         }

         AddAvailableSequences(m_sequenceRootPath, String.Empty, true);
         // The items are replaced only after both lists are rebuilt, which keeps the combo
         // positions matching the file list.
         m_sequenceComboBox.Items.Clear();
         m_sequenceComboBox.Items.AddRange(m_sequenceDropList.ToArray());
      }

      /// <summary>
      /// Add the test sequences found in the given directory to the available sequence list.
      /// </summary>
      /// <param name="directoryPath">Current directory we are searching.</param>
      /// <param name="directoryLabel">Directory label if sequence is in a directory.</param>
      /// <param name="addSubdirectorySequences">Recurse through subdirectories to look for .tsd files.</param>
      private void AddAvailableSequences(string directoryPath, string directoryLabel, 
         bool addSubdirectorySequences)
      {
         DirectoryInfo rootDirectory = new DirectoryInfo(directoryPath);
          
         //Add .tsd files in this directory
         FileInfo[] tsdFiles = rootDirectory.GetFiles("*.tsd");

         foreach (FileInfo file in tsdFiles)
         {
            // These two adds must stay paired, so the display name and full path of a file share
            // one index.
            m_sequenceDropList.Add(directoryLabel + file.Name);
            m_sequenceFileList.Add(file.FullName);
         }

         //If recursion is specified look for more .tsd files in subdirectories
         if (addSubdirectorySequences == true)
         {
            DirectoryInfo[] subDirectories = rootDirectory.GetDirectories();

            foreach (DirectoryInfo directory in subDirectories)
            {
               // The label gains one "name/" per level. For example, x.tsd in root\sub\inner shows
               // as "sub/inner/x.tsd". The call passes its own flag on, and
               // UpdateAvailableSequenceList passes true, so the whole tree under the root is
               // searched.
               AddAvailableSequences(directory.FullName, directoryLabel + directory.Name + "/", addSubdirectorySequences);
            }
         }

      }

      #endregion


      #region Sequence Load Changed Event

      public event SequenceLoadEventHandler SequenceLoadChanged;

      void OnSequenceLoaded(SequenceLoadEventArgs data)
      {
         //Raise the event
         if (SequenceLoadChanged != null)
         {
            // Listeners are told only after a load succeeds. By then DisplayedProperties already
            // holds the new list, but the grid hasn't been assigned yet.
            SequenceLoadChanged(this, data);
         }
      }

      #endregion


      #region Form Loaded SequenceDescription

      /// <summary>
      /// Get our parent form so that we can set it in the SequenceRunManager so
      /// that it can be disables while sequences run.
      /// </summary>
      private void SequenceLoadControl_Load(object sender, EventArgs e)
      {
         Form myForm = ParentForm;

         // Walks up the ParentForm chain to the outermost form. If the control has no parent form,
         // TopLevelForm is set to null.
         while (myForm != null)
         {
            if (myForm.ParentForm == null)
            {
               break;
            }
            
            myForm = myForm.ParentForm;
         }

         m_sequenceRunManager.TopLevelForm = myForm;
      }

      #endregion


      #region Sequence Dropdown Event Handling

      /// <summary>
      /// Holds the last file that a load was attempted on, and the error text uses it.
      /// </summary>
      string m_sequenceFileName = String.Empty;

      /// <summary>
      /// Refresh the combo box list of available sequences.
      /// </summary>
      private void m_sequenceComboBox_DropDown(object sender, EventArgs e)
      {
         UpdateAvailableSequenceList();
      }


      /// <summary>
      /// Stop the running sequence and load the new one.
      /// </summary>
      private void m_sequenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
      {
         try
         {
            // The combo index maps straight into m_sequenceFileList because both lists are filled
            // in the same order. An index of -1 (nothing selected) throws here and ends in the
            // catch below.
            m_sequenceFileName = m_sequenceFileList[m_sequenceComboBox.SelectedIndex];
            m_sequenceRunManager.Load(m_sequenceFileName);
            
            //Get sequence description and new properties
            m_statusTextBox.Text = m_sequenceRunManager.SequenceDescription;
            m_displayedProperties = new NamedValueList(m_sequenceRunManager.SequenceProperties);

            //Raise event
            OnSequenceLoaded(new SequenceLoadEventArgs(m_sequenceRunManager.SequenceName, true));

            //Load/refresh the displayed properties
            m_sequencePropertyGrid.SelectedObject = m_displayedProperties;
            
         }
         catch (Exception ex)
         {
            // If the index lookup failed, m_sequenceFileName still holds the previously loaded
            // file.
            m_statusTextBox.Text = "Unable to load " + m_sequenceFileName + "\r\nException: " +
               ex.Message;
         }

      }

      #endregion


      #region Load sequence Properties after state changes

      /// <summary>
      /// This event takes care of loading/updating the properties when any
      /// changes to the state occur.
      /// </summary>
      private void m_sequenceRunManager_SequenceStateChange(object sender, 
         TmExecutableStateChangeEventArgs data)
      {
         // Add newly loaded, reloaded, or unloaded properties. 
         if (data.State == TmExecutableState.Initialized ||
            data.State == TmExecutableState.None)
         {
            // The grid is reassigned on Initialized or None, so it shows DisplayedProperties after
            // a load or unload. Before the first load this is null and the grid is empty.
            m_sequencePropertyGrid.SelectedObject = DisplayedProperties;
         }
      }

      #endregion


      #region Designer generated code

      private System.ComponentModel.IContainer components = null;

      private PropertyGrid m_sequencePropertyGrid;
      private TextBox m_statusTextBox;
      private ComboBox m_sequenceComboBox;
      private Label m_sequenceLabel;
      private GroupBox m_groupBox;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      private void InitializeComponent()
      {
         this.m_sequencePropertyGrid = new System.Windows.Forms.PropertyGrid();
         this.m_statusTextBox = new System.Windows.Forms.TextBox();
         this.m_sequenceComboBox = new System.Windows.Forms.ComboBox();
         this.m_sequenceLabel = new System.Windows.Forms.Label();
         this.m_groupBox = new System.Windows.Forms.GroupBox();
         this.m_sequenceRunManager = new SequenceRunManager();
         this.m_groupBox.SuspendLayout();
         this.SuspendLayout();
         // 
         // m_sequencePropertyGrid
         // 
         this.m_sequencePropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.m_sequencePropertyGrid.Location = new System.Drawing.Point(9, 186);
         this.m_sequencePropertyGrid.Name = "m_sequencePropertyGrid";
         this.m_sequencePropertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
         this.m_sequencePropertyGrid.Size = new System.Drawing.Size(317, 176);
         this.m_sequencePropertyGrid.TabIndex = 0;
         this.m_sequencePropertyGrid.ToolbarVisible = false;
         // 
         // m_statusTextBox
         // 
         this.m_statusTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.m_statusTextBox.Location = new System.Drawing.Point(9, 51);
         this.m_statusTextBox.Multiline = true;
         this.m_statusTextBox.Name = "m_statusTextBox";
         this.m_statusTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
         this.m_statusTextBox.Size = new System.Drawing.Size(317, 129);
         this.m_statusTextBox.TabIndex = 1;
         // 
         // m_sequenceComboBox
         // 
         this.m_sequenceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.m_sequenceComboBox.FormattingEnabled = true;
         this.m_sequenceComboBox.Location = new System.Drawing.Point(73, 14);
         this.m_sequenceComboBox.Name = "m_sequenceComboBox";
         this.m_sequenceComboBox.Size = new System.Drawing.Size(256, 21);
         this.m_sequenceComboBox.TabIndex = 2;
         this.m_sequenceComboBox.SelectedIndexChanged += new System.EventHandler(this.m_sequenceComboBox_SelectedIndexChanged);
         this.m_sequenceComboBox.DropDown += new System.EventHandler(this.m_sequenceComboBox_DropDown);
         // 
         // m_sequenceLabel
         // 
         this.m_sequenceLabel.AutoSize = true;
         this.m_sequenceLabel.Location = new System.Drawing.Point(14, 20);
         this.m_sequenceLabel.Name = "m_sequenceLabel";
         this.m_sequenceLabel.Size = new System.Drawing.Size(56, 13);
         this.m_sequenceLabel.TabIndex = 3;
         this.m_sequenceLabel.Text = "Sequence";
         // 
         // m_groupBox
         // 
         this.m_groupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
         this.m_groupBox.Controls.Add(this.m_sequenceComboBox);
         this.m_groupBox.Location = new System.Drawing.Point(0, -3);
         this.m_groupBox.Name = "m_groupBox";
         this.m_groupBox.Size = new System.Drawing.Size(338, 378);
         this.m_groupBox.TabIndex = 4;
         this.m_groupBox.TabStop = false;
         // 
         // m_sequenceRunManager
         // 
         this.m_sequenceRunManager.TopLevelForm = null;
         this.m_sequenceRunManager.SequenceStateChange += new TmExecutableStateChangeEventHandler(this.m_sequenceRunManager_SequenceStateChange);
         // 
         // SequenceLoadControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.m_sequenceLabel);
         this.Controls.Add(this.m_statusTextBox);
         this.Controls.Add(this.m_sequencePropertyGrid);
         this.Controls.Add(this.m_groupBox);
         this.Name = "SequenceLoadControl";
         this.Size = new System.Drawing.Size(338, 375);
         this.Load += new System.EventHandler(this.SequenceLoadControl_Load);
         this.m_groupBox.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion


   }

   #region Event args class

   /// <summary>The Sequence Loaded event signature declaration.</summary>
   public delegate void SequenceLoadEventHandler(object sender, SequenceLoadEventArgs data);


   #endregion


}
