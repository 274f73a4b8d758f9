/*
 * Editor panel that attaches a sequence definition file to an external routine. Setting
 * SelectedObject stores the definition and shows its current file in the combo box. Opening the
 * drop-down refills the list by crawling the samples and default assembly directories for "tsd"
 * files. Choosing an entry writes the file name back to the definition and rebuilds the summary.
 * CreateNewSelectedObject builds a definition and selects it, and InsertSelectedObject then names
 * it uniquely and adds it, so a definition must be selected before inserting.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;

namespace Agilent.TMFramework.Sequencing.Design
{
	public class ExternalSequenceEditor : Agilent.TMFramework.Sequencing.Design.Editor
	{
		private ExternalSequenceDefinition m_externalDefinition = null;

		private System.Windows.Forms.Label FileNameLabel;
		private System.Windows.Forms.ComboBox FileNameComboBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ExternalSequenceEditor()
		{
			//
			// Required for Windows Form Designer support
			//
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ExternalSequenceEditor));
			this.FileNameLabel = new System.Windows.Forms.Label();
			this.FileNameComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// FileNameLabel
			// 
			this.FileNameLabel.AccessibleDescription = resources.GetString("FileNameLabel.AccessibleDescription");
			this.FileNameLabel.AccessibleName = resources.GetString("FileNameLabel.AccessibleName");
			this.FileNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("FileNameLabel.Anchor")));
			this.FileNameLabel.AutoSize = ((bool)(resources.GetObject("FileNameLabel.AutoSize")));
			this.FileNameLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("FileNameLabel.Dock")));
			this.FileNameLabel.Enabled = ((bool)(resources.GetObject("FileNameLabel.Enabled")));
			this.FileNameLabel.Font = ((System.Drawing.Font)(resources.GetObject("FileNameLabel.Font")));
			this.FileNameLabel.Image = ((System.Drawing.Image)(resources.GetObject("FileNameLabel.Image")));
			this.FileNameLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("FileNameLabel.ImageAlign")));
			this.FileNameLabel.ImageIndex = ((int)(resources.GetObject("FileNameLabel.ImageIndex")));
			this.FileNameLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("FileNameLabel.ImeMode")));
			this.FileNameLabel.Location = ((System.Drawing.Point)(resources.GetObject("FileNameLabel.Location")));
			this.FileNameLabel.Name = "FileNameLabel";
			this.FileNameLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("FileNameLabel.RightToLeft")));
			this.FileNameLabel.Size = ((System.Drawing.Size)(resources.GetObject("FileNameLabel.Size")));
			this.FileNameLabel.TabIndex = ((int)(resources.GetObject("FileNameLabel.TabIndex")));
			this.FileNameLabel.Text = resources.GetString("FileNameLabel.Text");
			this.FileNameLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("FileNameLabel.TextAlign")));
			this.FileNameLabel.Visible = ((bool)(resources.GetObject("FileNameLabel.Visible")));
			// 
			// FileNameComboBox
			// 
			this.FileNameComboBox.AccessibleDescription = resources.GetString("FileNameComboBox.AccessibleDescription");
			this.FileNameComboBox.AccessibleName = resources.GetString("FileNameComboBox.AccessibleName");
			this.FileNameComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("FileNameComboBox.Anchor")));
			this.FileNameComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("FileNameComboBox.BackgroundImage")));
			this.FileNameComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("FileNameComboBox.Dock")));
			this.FileNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.FileNameComboBox.Enabled = ((bool)(resources.GetObject("FileNameComboBox.Enabled")));
			this.FileNameComboBox.Font = ((System.Drawing.Font)(resources.GetObject("FileNameComboBox.Font")));
			this.FileNameComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("FileNameComboBox.ImeMode")));
			this.FileNameComboBox.IntegralHeight = ((bool)(resources.GetObject("FileNameComboBox.IntegralHeight")));
			this.FileNameComboBox.ItemHeight = ((int)(resources.GetObject("FileNameComboBox.ItemHeight")));
			this.FileNameComboBox.Location = ((System.Drawing.Point)(resources.GetObject("FileNameComboBox.Location")));
			this.FileNameComboBox.MaxDropDownItems = ((int)(resources.GetObject("FileNameComboBox.MaxDropDownItems")));
			this.FileNameComboBox.MaxLength = ((int)(resources.GetObject("FileNameComboBox.MaxLength")));
			this.FileNameComboBox.Name = "FileNameComboBox";
			this.FileNameComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("FileNameComboBox.RightToLeft")));
			this.FileNameComboBox.Size = ((System.Drawing.Size)(resources.GetObject("FileNameComboBox.Size")));
			this.FileNameComboBox.TabIndex = ((int)(resources.GetObject("FileNameComboBox.TabIndex")));
			this.FileNameComboBox.Text = resources.GetString("FileNameComboBox.Text");
			this.FileNameComboBox.Visible = ((bool)(resources.GetObject("FileNameComboBox.Visible")));
			this.FileNameComboBox.DropDown += new System.EventHandler(this.FileNameComboBox_DropDown);
			this.FileNameComboBox.SelectedIndexChanged += new System.EventHandler(this.FileNameComboBox_SelectedIndexChanged);
			// 
			// ExternalSequenceEditor
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.FileNameComboBox);
			this.Controls.Add(this.FileNameLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ExternalSequenceEditor";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.FileNameLabel, 0);
			this.Controls.SetChildIndex(this.FileNameComboBox, 0);
			this.ResumeLayout(false);

		}
		#endregion

		public override string HelpHtm
		{
		    get {return "Creating_and_Using_a_Remote_Routine.htm";}
		}

		public override string GetDefaultComment(SequenceContentKind kind, object forThisObject)
		{
			string comment = base.GetDefaultComment(kind, forThisObject);

			return comment;
		}

		public override object CreateNewSelectedObject(SequenceContentKind kind, int proposedIndex)
		{
			CheckCreateParameters(kind, proposedIndex);

			ExternalSequenceDefinition sequence;
			sequence = (ExternalSequenceDefinition) base.Host.CreateInstance(typeof(ExternalSequenceDefinition).FullName);
			// InsertSelectedObject compares against this exact default name to tell whether the
			// user kept it.
			sequence.Name = "External." +  kind.DefaultItemName;
			sequence.Parent = base.Host.Definition;
			sequence.Comment = GetDefaultComment(kind, sequence);

			SelectedObject = sequence;
			return sequence;
		}

		public override void InsertSelectedObject(SequenceContentKind kind, int index)
		{
			CheckInsertParameters(kind, index);

			// If we've not changed the item's name from the default, and we have a real filename
			// rename the object so that it's (hopefully) unique
			string strName = m_externalDefinition.Name;
			string strFileName = m_externalDefinition.FileName;

			// For example, with the default name kept and FileName "Samples\Foo.tsd", the name
			// becomes "External.Foo"; a name the user changed is kept and only made unique.
			if (strName == "External." + kind.DefaultItemName && strFileName != string.Empty)
			{
				strName = "External." + Path.GetFileNameWithoutExtension(strFileName);
			}

			// Not in the sequence yet: renamed without a parent, so routines already there under
			// the same default name keep theirs. Adding it sets the parent again.
			m_externalDefinition.Parent = null;
			m_externalDefinition.Name = Builder.FindUniqueName(this.Definition.FlowControls, strName);
			
			// Add the item
			Builder.FlowControl.AddExternal(m_externalDefinition);
		}

		public override object SelectedObject 
		{
			get
			{
				return m_externalDefinition;
			}

			set
			{
				// Cleared first so a null or non-external value, or a definition with an empty
				// FileName, leaves an empty list.
				FileNameComboBox.Items.Clear();

				base.SelectedObject = value;
				
				m_externalDefinition = value as ExternalSequenceDefinition;
				if (m_externalDefinition == null)
					return;

				if (m_externalDefinition.FileName.Length > 0)
				{
					string defName = m_externalDefinition.FileName;
					// Selecting the entry raises SelectedIndexChanged, but m_externalDefinition is
					// already set and holds the same FileName, so the handler does not reassign
					// it.
					FileNameComboBox.SelectedIndex = FileNameComboBox.Items.Add(defName);
					
					// Update the editor summary information
					UpdateSummary();
				}
			}
		}

		private void UpdateSummary()
		{
			if (m_externalDefinition == null)
			{
				Summary = string.Empty;
			}
			
			Summary = m_externalDefinition.ToString();
		}

		private string RelativeName(string fileFullName)
		{
			if (fileFullName.StartsWith(SequenceHost.DefaultAssemblyDir))
			{
				// The extra character skips the separator after the root, e.g. root "C:\Seq" and
				// "C:\Seq\a\b.tsd" give "a\b.tsd". The default directory is tested first, so it
				// wins if the samples directory lies inside it.
				return fileFullName.Remove(0, SequenceHost.DefaultAssemblyDir.Length + 1);
			}
			else if (fileFullName.StartsWith(SequenceHost.SamplesDirectory))
			{
                return @"Samples\" + fileFullName.Remove(0, SequenceHost.SamplesDirectory.Length + 1);
			}

			return fileFullName;
		}

		private bool AddDefinitionName(FileInfo file)
		{
			// Always returns true after adding the relative name.
			FileNameComboBox.Items.Add ( RelativeName(file.FullName) );
			return true;
		}

		private void FileNameComboBox_DropDown(object sender, System.EventArgs e)
		{
			string[] dirsToSearch = new string[] {SequenceHost.SamplesDirectory, SequenceHost.DefaultAssemblyDir};
			string[] filesToSearchFor = new string[] {"tsd"};

			FileSystemCrawler crawler = new FileSystemCrawler();
		
			// Cleared before crawling so each opening shows a fresh scan rather than appending
			// duplicates.
			FileNameComboBox.Items.Clear();
			crawler.Crawl(dirsToSearch, filesToSearchFor, new FileSystemCrawler.CrawlerCallBack( AddDefinitionName ) );
		}

		private void FileNameComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;

				// Entries are the relative names from RelativeName, and that relative form is what
				// gets stored in FileName.
				string strSelectedFile = (string)FileNameComboBox.Items[FileNameComboBox.SelectedIndex];
			
				// Assigning FileName can raise the SerializationException handled below, leaving
				// the definition's previous file in place.
				if (m_externalDefinition.FileName != strSelectedFile)
				{
					m_externalDefinition.FileName = strSelectedFile;

					// Update the editor summary information
					UpdateSummary();
				}
			}
			catch(System.Runtime.Serialization.SerializationException sEx)
			{
				// The title is the outer message, and the body lists it followed by each nested
				// inner exception's message on its own line.
				string resultMessage = string.Format("  {0}\r\n\r\n", sEx.Message);
				string title = sEx.Message;

				Exception inner = sEx.InnerException;

				while (inner != null)
				{
					resultMessage += string.Format("  {0}\r\n", inner.Message);
					inner = inner.InnerException;
				}

				MessageBox.Show(resultMessage, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				// With no earlier file there is nothing to restore, so the list is emptied;
				// otherwise the combo text shows the file still held.
				if (m_externalDefinition.FileName == string.Empty)
				{
					FileNameComboBox.Items.Clear();
				}
				else
				{
					// Put back the orignal value
					FileNameComboBox.Text = m_externalDefinition.FileName;
				}
			}
			finally
			{
				// Runs on every path, so the wait cursor is reset even when an exception other
				// than SerializationException escapes.
				Cursor = Cursors.Default;
			}
		}
	}
}
