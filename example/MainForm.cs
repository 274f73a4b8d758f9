/*
 * Edits and runs a test sequence through a SequenceGuiHelper and its host. Helper events rebuild a
 * TreeView from the helper's flat node list. Selecting a node shows a cached editor control beside
 * the tree. Menu handlers change the definition through the helper, most of them registering an
 * undo step first, and then rebuild the tree with the same item selected. Runtime notifications
 * are moved onto the form's thread with BeginInvoke. Results reach the list box through a listener
 * that is added in the constructor and removed when the form closes. A second tab drives a
 * SequenceLoadControl's own run manager, independent of the helper's host.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;

namespace Sequencing.Example
{
	/// <summary>
	/// The host program's part: a SequenceGuiHelper and its SequenceHost joined to a tree of the
	/// sequence, the editor of the selected node, menus for the file, editing, inserting, running
	/// and the tools, a status line and a results pane; on a second tab the load-and-run panel.
	/// </summary>
	public class MainForm : Form
	{
		#region Member variables
		/// <summary>
		/// Owns the host and its definition; created after InitializeComponent, and every handler
		/// here reaches the sequence through it.
		/// </summary>
		private SequenceGuiHelper m_helper;
		private string m_startFileName;
		/// <summary>
		/// Maps an editor type id (a full type name) to the single Editor instance made for it,
		/// reused for every later selection of that kind.
		/// </summary>
		private Hashtable m_editors = new Hashtable();
		/// <summary>
		/// The editor now in the panel, compared by reference in ShowEditor so the panel is only
		/// rebuilt when the editor type changes.
		/// </summary>
		private Editor m_editor;
		/// <summary>
		/// True while a deferred RefreshTree is queued, so a burst of DefinitionChanged events
		/// costs one rebuild.
		/// </summary>
		private bool m_refreshPending;
		private ResultsPaneListener m_resultsListener;

		private MenuStrip m_menuStrip;
		private ToolStripMenuItem m_insertMenu;
		private TabControl m_tabControl;
		private SplitContainer m_mainSplit;
		private SplitContainer m_rightSplit;
		private TreeView m_treeView;
		private Panel m_editorPanel;
		private ListBox m_resultsListBox;
		private StatusStrip m_statusStrip;
		private ToolStripStatusLabel m_statusLabel;
		private SequenceLoadControl m_loadControl;
		private Label m_loadStateLabel;
		#endregion

		/// <summary>
		/// Construct the main form.
		/// </summary>
		/// <param name="fileName">A sequence file to open when the form loads; null for a new sequence.</param>
		/// <param name="inSeparateDomain">Whether the host lives in an application domain of its own.</param>
		public MainForm(string fileName, bool inSeparateDomain)
		{
			// Only remembered here; MainForm_Load opens it once the form and its handle exist.
			m_startFileName = fileName;
			// Must come first: the lines below use m_resultsListBox and m_treeView, which are
			// created there.
			InitializeComponent();

			// The handlers are attached before any definition exists; the first one is created or
			// loaded in MainForm_Load.
			m_helper = new SequenceGuiHelper();
			m_helper.InSeparateDomain = inSeparateDomain;
			m_helper.DefinitionLoaded += new EventHandler(Helper_DefinitionLoaded);
			m_helper.DefinitionUnloading += new EventHandler(Helper_DefinitionUnloading);
			m_helper.DefinitionChanged += new DefinitionChangeEventHandler(Helper_DefinitionChanged);
			m_helper.Host.SequenceRuntimeStateChanged += new TmExecutableStateChangeEventHandler(Host_SequenceRuntimeStateChanged);
			m_helper.Host.RuntimeThreadExceptionDetected += new RuntimeThreadExceptionEventHandler(Host_RuntimeThreadExceptionDetected);
			m_resultsListener = new ResultsPaneListener(m_resultsListBox);
			m_helper.Host.AddResultsListener(m_resultsListener);
			m_treeView.ImageList = m_helper.TypeImageList;
			// Runs after the helper exists because each entry takes its image from
			// m_helper.GetImage.
			BuildInsertMenu();
		}

		#region Layout
		private void InitializeComponent()
		{
			m_menuStrip = new MenuStrip();
			ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
			fileMenu.DropDownItems.Add(NewMenuItem("&New", Keys.Control | Keys.N, new EventHandler(New_Click)));
			fileMenu.DropDownItems.Add(NewMenuItem("&Open...", Keys.Control | Keys.O, new EventHandler(Open_Click)));
			fileMenu.DropDownItems.Add(NewMenuItem("&Save", Keys.Control | Keys.S, new EventHandler(Save_Click)));
			fileMenu.DropDownItems.Add(NewMenuItem("Save &As...", Keys.None, new EventHandler(SaveAs_Click)));
			fileMenu.DropDownItems.Add(NewMenuItem("&Validate", Keys.F7, new EventHandler(Validate_Click)));
			fileMenu.DropDownItems.Add(new ToolStripSeparator());
			fileMenu.DropDownItems.Add(NewMenuItem("E&xit", Keys.None, new EventHandler(Exit_Click)));

			ToolStripMenuItem editMenu = new ToolStripMenuItem("&Edit");
			editMenu.DropDownItems.Add(NewMenuItem("&Undo", Keys.Control | Keys.Z, new EventHandler(Undo_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("&Redo", Keys.Control | Keys.Y, new EventHandler(Redo_Click)));
			editMenu.DropDownItems.Add(new ToolStripSeparator());
			editMenu.DropDownItems.Add(NewMenuItem("Cu&t", Keys.Control | Keys.X, new EventHandler(Cut_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("&Copy", Keys.Control | Keys.C, new EventHandler(Copy_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("&Paste", Keys.Control | Keys.V, new EventHandler(Paste_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("&Delete", Keys.Delete, new EventHandler(Delete_Click)));
			editMenu.DropDownItems.Add(new ToolStripSeparator());
			editMenu.DropDownItems.Add(NewMenuItem("Re&name", Keys.F2, new EventHandler(Rename_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("Move &Up", Keys.Control | Keys.Up, new EventHandler(MoveUp_Click)));
			editMenu.DropDownItems.Add(NewMenuItem("Move Do&wn", Keys.Control | Keys.Down, new EventHandler(MoveDown_Click)));

			m_insertMenu = new ToolStripMenuItem("&Insert");

			ToolStripMenuItem runMenu = new ToolStripMenuItem("&Run");
			runMenu.DropDownItems.Add(NewMenuItem("&Run", Keys.F5, new EventHandler(Run_Click)));
			runMenu.DropDownItems.Add(NewMenuItem("S&tep", Keys.F10, new EventHandler(Step_Click)));
			runMenu.DropDownItems.Add(NewMenuItem("R&esume", Keys.F6, new EventHandler(Resume_Click)));
			runMenu.DropDownItems.Add(NewMenuItem("&Stop", Keys.Shift | Keys.F5, new EventHandler(Stop_Click)));
			runMenu.DropDownItems.Add(NewMenuItem("Toggle &Breakpoint", Keys.F9, new EventHandler(ToggleBreakpoint_Click)));

			ToolStripMenuItem toolsMenu = new ToolStripMenuItem("&Tools");
			toolsMenu.DropDownItems.Add(NewMenuItem("&Find Type...", Keys.None, new EventHandler(FindType_Click)));
			toolsMenu.DropDownItems.Add(NewMenuItem("&Import Type Library...", Keys.None, new EventHandler(ImportTypeLibrary_Click)));

			m_menuStrip.Items.AddRange(new ToolStripItem[] { fileMenu, editMenu, m_insertMenu, runMenu, toolsMenu });

			// The sequence tab: the tree beside the editor panel, the results pane below the editor.
			m_treeView = new TreeView();
			m_treeView.Dock = DockStyle.Fill;
			m_treeView.HideSelection = false;
			m_treeView.ShowNodeToolTips = true;
			m_treeView.AfterSelect += new TreeViewEventHandler(TreeView_AfterSelect);
			m_treeView.AfterLabelEdit += new NodeLabelEditEventHandler(TreeView_AfterLabelEdit);

			m_editorPanel = new Panel();
			m_editorPanel.Dock = DockStyle.Fill;
			m_editorPanel.AutoScroll = true;

			m_resultsListBox = new ListBox();
			m_resultsListBox.Dock = DockStyle.Fill;
			m_resultsListBox.HorizontalScrollbar = true;

			m_rightSplit = new SplitContainer();
			m_rightSplit.Dock = DockStyle.Fill;
			m_rightSplit.Orientation = Orientation.Horizontal;
			m_rightSplit.FixedPanel = FixedPanel.Panel2;
			m_rightSplit.Panel1.Controls.Add(m_editorPanel);
			m_rightSplit.Panel2.Controls.Add(m_resultsListBox);

			m_mainSplit = new SplitContainer();
			m_mainSplit.Dock = DockStyle.Fill;
			m_mainSplit.FixedPanel = FixedPanel.Panel1;
			m_mainSplit.Panel1.Controls.Add(m_treeView);
			m_mainSplit.Panel2.Controls.Add(m_rightSplit);

			TabPage sequencePage = new TabPage("Sequence");
			sequencePage.Controls.Add(m_mainSplit);

			// The load-and-run tab.
			m_loadControl = new SequenceLoadControl();
			m_loadControl.Dock = DockStyle.Fill;
			m_loadControl.SequenceRootPath = Environment.CurrentDirectory;
			m_loadControl.SequenceRunManager.SequenceStateChange += new TmExecutableStateChangeEventHandler(RunManager_SequenceStateChange);

			Button runButton = new Button();
			runButton.Text = "Run";
			runButton.Location = new Point(8, 8);
			runButton.Click += Guarded(new EventHandler(LoadRun_Click));
			Button stopButton = new Button();
			stopButton.Text = "Stop";
			stopButton.Location = new Point(90, 8);
			stopButton.Click += Guarded(new EventHandler(LoadStop_Click));
			m_loadStateLabel = new Label();
			m_loadStateLabel.AutoSize = true;
			m_loadStateLabel.Location = new Point(175, 13);

			Panel loadButtonPanel = new Panel();
			loadButtonPanel.Dock = DockStyle.Bottom;
			loadButtonPanel.Height = 40;
			loadButtonPanel.Controls.AddRange(new Control[] { runButton, stopButton, m_loadStateLabel });

			TabPage loadPage = new TabPage("Load and Run");
			loadPage.Controls.Add(m_loadControl);
			loadPage.Controls.Add(loadButtonPanel);

			m_tabControl = new TabControl();
			m_tabControl.Dock = DockStyle.Fill;
			m_tabControl.TabPages.Add(sequencePage);
			m_tabControl.TabPages.Add(loadPage);

			m_statusStrip = new StatusStrip();
			m_statusLabel = new ToolStripStatusLabel();
			m_statusStrip.Items.Add(m_statusLabel);

			Controls.Add(m_tabControl);
			Controls.Add(m_menuStrip);
			Controls.Add(m_statusStrip);
			MainMenuStrip = m_menuStrip;
			ClientSize = new Size(1000, 700);
			Text = "Sequence Example";
			Load += Guarded(new EventHandler(MainForm_Load));
			FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
			FormClosed += new FormClosedEventHandler(MainForm_FormClosed);
		}

		/// <summary>
		/// A menu item whose handler shows what it throws.
		/// </summary>
		private ToolStripMenuItem NewMenuItem(string text, Keys keys, EventHandler click)
		{
			// Every menu handler is wrapped, so an exception is reported through ShowError instead
			// of escaping the click.
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, Guarded(click));
			item.ShortcutKeys = keys;
			return item;
		}

		/// <summary>
		/// Returns a delegate that closes over the handler; any exception from it is shown in the
		/// results pane and a message box.
		/// </summary>
		private EventHandler Guarded(EventHandler handler)
		{
			return delegate(object sender, EventArgs e)
			{
				try
				{
					handler(sender, e);
				}
				catch (Exception exception)
				{
					ShowError(exception);
				}
			};
		}

		/// <summary>
		/// One entry per content kind, under a submenu for its category; "-" kinds are separators.
		/// </summary>
		private void BuildInsertMenu()
		{
			// For example, kinds ("Flow", "If"), ("Flow", "-") and ("", "Run") give a Flow submenu
			// holding If and a separator, plus Run directly under Insert.
			foreach (SequenceContentKind kind in SequenceHost.SequenceContentKinds)
			{
				ToolStripMenuItem parent = m_insertMenu;
				if (kind.Category.Length > 0)
				{
					parent = null;
					// Finds an existing submenu by its text; a category's submenu is made on its
					// first kind, so the submenus keep the order of first appearance.
					foreach (ToolStripItem each in m_insertMenu.DropDownItems)
						if (each.Text == kind.Category)
							parent = (ToolStripMenuItem)each;
					if (parent == null)
					{
						parent = new ToolStripMenuItem(kind.Category);
						m_insertMenu.DropDownItems.Add(parent);
					}
				}
				if (kind.Label == "-")
				{
					parent.DropDownItems.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripMenuItem item = new ToolStripMenuItem(kind.Label, m_helper.GetImage(kind), Guarded(new EventHandler(Insert_Click)));
				// Insert_Click reads the kind back from the sender's Tag.
				item.Tag = kind;
				parent.DropDownItems.Add(item);
			}
		}
		#endregion

		#region File
		private void MainForm_Load(object sender, EventArgs e)
		{
			// Set in Load rather than the constructor so the split's actual height is known: the
			// tree gets 280 pixels and the results pane about 160 at the bottom.
			m_mainSplit.SplitterDistance = 280;
			m_rightSplit.SplitterDistance = m_rightSplit.Height - 160;
			UpdateStatus();
			// Without a start file the form begins with a new, empty definition.
			if (m_startFileName != null)
				OpenFile(m_startFileName);
			else
				New_Click(this, EventArgs.Empty);
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// When the host will not stop its runtime, closing is cancelled and the window stays
			// open.
			if (!m_helper.Host.StopSequenceRuntime(this, true))
				e.Cancel = true;
		}

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Detached after closing so no more results are posted to the list box of the closed
			// form.
			m_helper.Host.RemoveResultsListener(m_resultsListener);
		}

		private void New_Click(object sender, EventArgs e)
		{
			// Creates a definition named "NewSequence" with the current user's name and empty
			// remaining values.
			m_helper.Host.CreateDefinition("NewSequence", Environment.UserName, string.Empty, new string[0], string.Empty);
		}

		private void Open_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Sequence files (*.tsd;*.xml)|*.tsd;*.xml|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == DialogResult.OK)
					OpenFile(dialog.FileName);
			}
		}

		private void OpenFile(string fileName)
		{
			// Made absolute so that a relative name from the command line resolves against the
			// current directory, and the load control's root is a full folder path.
			fileName = Path.GetFullPath(fileName);
			m_helper.Host.LoadDefinition(fileName);
			m_loadControl.SequenceRootPath = Path.GetDirectoryName(fileName);
		}

		private void Save_Click(object sender, EventArgs e)
		{
			// An empty file name means the definition has never been saved, so the user is asked
			// for one.
			if (m_helper.Host.DefinitionFileName.Length == 0)
				SaveAs_Click(sender, e);
			else
				SaveFile(m_helper.Host.DefinitionFileName);
		}

		private void SaveAs_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = "Sequence files (*.tsd)|*.tsd|All files (*.*)|*.*";
				if (dialog.ShowDialog(this) == DialogResult.OK)
					SaveFile(dialog.FileName);
			}
		}

		private void SaveFile(string fileName)
		{
			// A false return is reported as a warning, not an exception, and the definition stays
			// unsaved.
			if (!m_helper.Host.SaveDefinition(fileName))
			{
				MessageBox.Show(this, "The sequence was not saved: the licence check refused.\r\n" + SequenceHost.ProductInfo,
					"Save", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void Validate_Click(object sender, EventArgs e)
		{
			ProblemList problems = null;
			// A true result and a null problem list are both treated as a clean definition.
			if (m_helper.Host.ValidateDefinition(ref problems) || problems == null)
			{
				m_resultsListBox.Items.Add("Validate: no problems.");
				return;
			}
			m_resultsListBox.Items.Add("Validate: " + problems.Count + " problem(s).");
			foreach (Problem problem in problems)
				m_resultsListBox.Items.AddRange(problem.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None));
		}

		private void Exit_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region Tree and editors
		private void Helper_DefinitionLoaded(object sender, EventArgs e)
		{
			// The title shows the file name, or the definition's name while it has no file.
			Text = "Sequence Example - " + ((m_helper.Host.DefinitionFileName.Length > 0) ? m_helper.Host.DefinitionFileName : m_helper.Host.Definition.Name);
			RefreshTree(null);
			UpdateStatus();
		}

		private void Helper_DefinitionUnloading(object sender, EventArgs e)
		{
			// The editor is detached before the nodes go, so it no longer shows an item of the
			// definition being unloaded.
			ShowEditor(null);
			m_treeView.Nodes.Clear();
		}

		/// <summary>
		/// Refreshes the tree once, after the changes that come together.
		/// </summary>
		private void Helper_DefinitionChanged(object sender, DefinitionChangeEventArgs e)
		{
			// Skipped when a refresh is already queued, or before the handle exists, since
			// BeginInvoke needs one. The selection is read when the queued refresh runs, not when
			// it is queued.
			if (m_refreshPending || !IsHandleCreated)
				return;
			m_refreshPending = true;
			BeginInvoke(new MethodInvoker(delegate { RefreshTree(SelectedItem); }));
		}

		private SequenceNode SelectedNode
		{
			// Each TreeNode's Tag holds its SequenceNode, set in RefreshTree.
			get { return (m_treeView.SelectedNode != null) ? (SequenceNode)m_treeView.SelectedNode.Tag : null; }
		}

		private object SelectedItem
		{
			get { return (SelectedNode != null) ? SelectedNode.SeqItem : null; }
		}

		/// <summary>
		/// Rebuilds the tree from the helper's nodes and selects the node of an item.
		/// </summary>
		/// <param name="select">The item whose node to select; null for the first node.</param>
		private void RefreshTree(object select)
		{
			// Cleared first so a change raised during this rebuild can queue another one.
			m_refreshPending = false;
			m_helper.UpdateSequenceNodes();
			SequenceNodes nodes = m_helper.GetSequenceNodes();

			m_treeView.BeginUpdate();
			m_treeView.Nodes.Clear();
			TreeNode selected = null;
			if (nodes != null)
			{
				// Indexed by node ID: this needs IDs in the range 0 to Count-1 and each parent
				// listed before its children, since treeNodes[node.ParentID] must already be
				// filled.
				TreeNode[] treeNodes = new TreeNode[nodes.Count];
				foreach (SequenceNode node in nodes)
				{
					TreeNode treeNode = new TreeNode(node.Name, node.ImageIndex, node.ImageIndex);
					treeNode.Tag = node;
					treeNode.ToolTipText = node.ProblemDescription;
					treeNodes[node.ID] = treeNode;
					if (node.ParentID < 0)
						m_treeView.Nodes.Add(treeNode);
					else
						treeNodes[node.ParentID].Nodes.Add(treeNode);
					// Matched by the sequence item, not by the node, because the helper's nodes
					// are rebuilt on each refresh.
					if (select != null && node.SeqItem == select)
						selected = treeNode;
				}
			}
			m_treeView.ExpandAll();
			m_treeView.EndUpdate();
			// Falls back to the first root, for example after the selected item was deleted.
			if (selected == null && m_treeView.Nodes.Count > 0)
				selected = m_treeView.Nodes[0];
			m_treeView.SelectedNode = selected;
			// A selected node reaches the editor through AfterSelect; with no node the editor is
			// cleared here.
			if (selected == null)
				ShowEditor(null);
		}

		private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ShowEditor((SequenceNode)e.Node.Tag);
		}

		/// <summary>
		/// Shows the editor of the node's item in the panel beside the tree.
		/// </summary>
		private void ShowEditor(SequenceNode node)
		{
			Editor editor = null;
			if (node != null && node.SeqItem != null)
				editor = GetEditor(EditorTypeId(node.SeqItem));

			// The panel is cleared and refilled only when the editor type changes; a selection of
			// the same kind just retargets the existing control.
			if (editor != m_editor)
			{
				m_editorPanel.Controls.Clear();
				if (editor != null)
				{
					editor.Dock = DockStyle.Fill;
					m_editorPanel.Controls.Add(editor);
				}
				m_editor = editor;
			}
			// The assignment is skipped when the editor already shows this item. An editor that
			// throws is reported but stays in the panel.
			if (editor != null && editor.SelectedObject != node.SeqItem)
			{
				try
				{
					editor.SelectedObject = node.SeqItem;
				}
				catch (Exception exception)
				{
					ShowError(exception);
				}
			}
		}

		/// <summary>
		/// The editor named by the item's content kind; the property editor for a variable and
		/// the default editor for an item without a kind.
		/// </summary>
		private static string EditorTypeId(object item)
		{
			// Variables are checked first and always get the property editor, whatever kind they
			// have.
			if (item is PropertyDefinition)
				return typeof(PropertyEditor).FullName;
			SequenceContentKind kind = (item is NamedDefinition) ? ((NamedDefinition)item).ContentKind : null;
			if (kind != null && kind.EditorTypeId.Length > 0)
				return kind.EditorTypeId;
			return typeof(DefaultEditor).FullName;
		}

		/// <summary>
		/// One editor of each type, created in this (the user interface's) domain and joined to the helper.
		/// </summary>
		private Editor GetEditor(string editorTypeId)
		{
			Editor editor = m_editors[editorTypeId] as Editor;
			if (editor != null)
				return editor;
			try
			{
				// The type is looked up only in the assembly that defines Editor, and an unknown
				// id throws. A failure is not cached, so the next selection tries again.
				editor = Activator.CreateInstance(typeof(Editor).Assembly.GetType(editorTypeId, true)) as Editor;
			}
			catch (Exception exception)
			{
				ShowError(exception);
			}
			if (editor == null)
			{
				m_resultsListBox.Items.Add("No editor " + editorTypeId);
				return null;
			}
			// Set once, on creation, before the editor is cached.
			editor.Helper = m_helper;
			m_editors[editorTypeId] = editor;
			return editor;
		}
		#endregion

		#region Insert
		private void Insert_Click(object sender, EventArgs e)
		{
			SequenceContentKind kind = (SequenceContentKind)((ToolStripItem)sender).Tag;
			SequenceNode node = SelectedNode;
			// An insert needs a selected node as its anchor.
			if (node == null)
				return;
			Editor editor = GetEditor(kind.EditorTypeId);
			if (editor == null)
				return;
			try
			{
				// A variable's position comes from the helper; every other kind is placed by the
				// selected node's ID.
				int index = (editor is PropertyEditor) ? m_helper.GetIndexForNewVariable(node) : node.ID;
				// The dialog path registers its own undo step, and only when OK is pressed.
				if (editor.IsDialogRequired)
				{
					object inserted = InsertInDialog(editor.GetType(), kind, index);
					if (inserted != null)
						RefreshTree(inserted);
					return;
				}
				// The undo step is registered before creating and inserting, so the insert can be
				// undone.
				m_helper.RegisterUndo("Insert " + kind.DisplayName);
				object item = editor.CreateNewSelectedObject(kind, index);
				editor.InsertSelectedObject(kind, index);
				RefreshTree(item);
			}
			catch (Exception exception)
			{
				ShowError(exception);
				// After a failure the tree is rebuilt, so it shows whatever the definition now
				// holds.
				RefreshTree(SelectedItem);
			}
		}

		/// <summary>
		/// Creates the new object in an editor of that type shown as a modal dialog; OK applies
		/// what the editor holds (its boxes apply their text as the focus leaves them for OK) and
		/// inserts it, Cancel inserts nothing. Enter is left to the editor's boxes.
		/// </summary>
		/// <returns>The inserted object; null when the dialog was cancelled.</returns>
		private object InsertInDialog(Type editorType, SequenceContentKind kind, int index)
		{
			// A fresh editor of the same type, separate from the cached one, disposed together
			// with the dialog.
			using (Form dialog = new Form())
			using (Editor editor = (Editor)Activator.CreateInstance(editorType))
			{
				editor.Helper = m_helper;
				editor.DialogMode = true;
				editor.Dock = DockStyle.Fill;

				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				Button cancel = new Button();
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
				buttonPanel.Dock = DockStyle.Bottom;
				buttonPanel.Height = 36;
				buttonPanel.FlowDirection = FlowDirection.RightToLeft;
				// Right-to-left flow with Cancel added first puts Cancel at the right edge and OK
				// to its left.
				buttonPanel.Controls.AddRange(new Control[] { cancel, ok });

				dialog.Text = "Insert " + kind.DisplayName;
				Size editorSize = editor.DefaultEditorSize;
				// The button strip's height is added below the editor: a 400 by 300 default gives
				// a 400 by 336 client area.
				dialog.ClientSize = new Size(editorSize.Width, editorSize.Height + buttonPanel.Height);
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.MinimizeBox = false;
				dialog.MaximizeBox = false;
				dialog.ShowInTaskbar = false;
				// No AcceptButton is set, so Enter stays with the editor's boxes while Escape
				// cancels.
				dialog.CancelButton = cancel;
				dialog.Controls.Add(editor);
				dialog.Controls.Add(buttonPanel);

				// The object is made before the dialog opens so the user edits it there; on Cancel
				// it is dropped without an undo step.
				object item = editor.CreateNewSelectedObject(kind, index);
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return null;
				m_helper.RegisterUndo("Insert " + kind.DisplayName);
				editor.InsertSelectedObject(kind, index);
				return item;
			}
		}
		#endregion

		#region Edit
		private void Rename_Click(object sender, EventArgs e)
		{
			if (SelectedNode == null || !(SelectedNode.SeqItem is NamedDefinition))
				return;
			// Label editing is turned on only for this rename; TreeView_AfterLabelEdit turns it
			// off again.
			m_treeView.LabelEdit = true;
			m_treeView.SelectedNode.BeginEdit();
		}

		private void TreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			m_treeView.LabelEdit = false;
			// A null label means the edit was cancelled or left unchanged.
			if (e.Label == null)
				return;
			try
			{
				// The undo step is registered even when the rename then fails.
				m_helper.RegisterUndo("Rename");
				if (!m_helper.Rename((SequenceNode)e.Node.Tag, e.Label))
				{
					// CancelEdit puts the old label back on the node.
					e.CancelEdit = true;
					m_resultsListBox.Items.Add("Rename: the name '" + e.Label + "' is in use.");
				}
			}
			catch (Exception exception)
			{
				e.CancelEdit = true;
				ShowError(exception);
			}
		}

		private void MoveUp_Click(object sender, EventArgs e)
		{
			SequenceNode node = SelectedNode;
			if (node == null || !m_helper.CanMoveNodeUp(node.ID))
				return;
			m_helper.RegisterUndo("Move Up");
			m_helper.MoveNodeUp(node.ID);
			RefreshTree(node.SeqItem);
		}

		private void MoveDown_Click(object sender, EventArgs e)
		{
			SequenceNode node = SelectedNode;
			if (node == null || !m_helper.CanMoveNodeDown(node.ID))
				return;
			m_helper.RegisterUndo("Move Down");
			m_helper.MoveNodeDown(node.ID);
			RefreshTree(node.SeqItem);
		}

		/// <summary>
		/// Marks only the selected node as selected in the helper and builds the subset of the
		/// definition that it holds; null when the node holds nothing that can be copied or removed.
		/// </summary>
		private SequenceDefinition BuildSelectedSubset()
		{
			SequenceNode node = SelectedNode;
			if (node == null)
				return null;
			// Only variables, sequence items and shared or external routines can be copied or
			// removed; for anything else the result is null.
			FlowControlDefinition routine = node.SeqItem as FlowControlDefinition;
			if (!(node.SeqItem is PropertyDefinition || node.SeqItem is SequenceItemDefinition ||
				(routine != null && (routine.Use == FlowControlUse.Shared || routine.Use == FlowControlUse.External))))
				return null;
			// All other selection is cleared so the subset holds this node alone.
			m_helper.ClearSelectedNodes();
			node.Selected = true;
			return m_helper.BuildSelectedSequenceDefinitionSubset();
		}

		private void Copy_Click(object sender, EventArgs e)
		{
			SequenceDefinition subset = BuildSelectedSubset();
			if (subset != null)
				subset.Builder.SetClipboardDataObject();
		}

		private void Cut_Click(object sender, EventArgs e)
		{
			RemoveSelected("Cut", true);
		}

		private void Delete_Click(object sender, EventArgs e)
		{
			RemoveSelected("Delete", false);
		}

		private void RemoveSelected(string undoName, bool toClipboard)
		{
			SequenceDefinition subset = BuildSelectedSubset();
			if (subset == null)
				return;
			if (toClipboard)
				subset.Builder.SetClipboardDataObject();
			m_helper.RegisterUndo(undoName);
			// Removal goes through the definition's builder, after BuildSelectedSubset has built
			// the subset for the selected node.
			m_helper.Host.Definition.Builder.DefinitionSubset.RemoveSubsetFromParent();
			// The removed item has no node any more, so the first node is selected.
			RefreshTree(null);
		}

		private void Paste_Click(object sender, EventArgs e)
		{
			SequenceNode node = SelectedNode;
			// The helper decides whether the clipboard holds data that can go under this node.
			if (node == null || !m_helper.IsClipboardDataPresent(node.ID))
				return;
			m_helper.RegisterUndo("Paste");
			m_helper.MergeDataObject(Clipboard.GetDataObject(), node.ID, true);
			RefreshTree(node.SeqItem);
		}

		private void Undo_Click(object sender, EventArgs e)
		{
			// The undo manager may be null, and then Undo does nothing.
			if (m_helper.UndoManager == null || !m_helper.UndoManager.CanUndo)
				return;
			m_helper.UndoManager.Undo();
			RefreshTree(SelectedItem);
		}

		private void Redo_Click(object sender, EventArgs e)
		{
			if (m_helper.UndoManager == null || !m_helper.UndoManager.CanRedo)
				return;
			m_helper.UndoManager.Redo();
			RefreshTree(SelectedItem);
		}
		#endregion

		#region Run
		private void Run_Click(object sender, EventArgs e)
		{
			m_helper.Host.RunSequenceRuntime(this);
		}

		private void Step_Click(object sender, EventArgs e)
		{
			m_helper.Host.StepSequenceRuntime(StepKind.StepOver, this);
		}

		private void Resume_Click(object sender, EventArgs e)
		{
			m_helper.Host.ResumeSequenceRuntime();
		}

		private void ToggleBreakpoint_Click(object sender, EventArgs e)
		{
			// Only sequence items take breakpoints; this change registers no undo step and does
			// not rebuild the tree.
			SequenceItemDefinition item = SelectedItem as SequenceItemDefinition;
			if (item != null)
				item.BreakEnabled = !item.BreakEnabled;
		}

		private void Stop_Click(object sender, EventArgs e)
		{
			m_helper.Host.StopSequenceRuntime(this, true);
			UpdateStatus();
		}

		/// <summary>
		/// Raised on the runtime thread: the status line is updated on the form's thread.
		/// </summary>
		private void Host_SequenceRuntimeStateChanged(object sender, TmExecutableStateChangeEventArgs e)
		{
			// BeginInvoke needs a window handle, so state changes before it exists are dropped.
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(UpdateStatus));
		}

		private void Host_RuntimeThreadExceptionDetected(object sender, RuntimeThreadExceptionEventArgs data)
		{
			BeginInvoke(new MethodInvoker(delegate { ShowError(data.Exception); }));
		}

		private void UpdateStatus()
		{
			SequenceHost host = m_helper.Host;
			string text = "State: " + host.SequenceRuntimeState + "    Outcome: " + host.SequenceRuntimeOutcome;
			SequenceApplication application = host.Application;
			// Without an application only the state and outcome are shown.
			if (application != null)
			{
				text += string.Format("    Runs: {0}  Completed: {1}  Passed: {2}  Failed: {3}",
					application.Runtime.RunCount, application.Runtime.CompletedItems,
					application.Runtime.PassingItems, application.Runtime.FailingItems);
			}
			m_statusLabel.Text = text;
		}
		#endregion

		#region Load and run tab
		private void LoadRun_Click(object sender, EventArgs e)
		{
			// This run manager belongs to the load control, not to m_helper.Host.
			m_loadControl.SequenceRunManager.BeginRun();
		}

		private void LoadStop_Click(object sender, EventArgs e)
		{
			m_loadControl.SequenceRunManager.Stop();
		}

		private void RunManager_SequenceStateChange(object sender, TmExecutableStateChangeEventArgs data)
		{
			SequenceRunManager manager = m_loadControl.SequenceRunManager;
			m_loadStateLabel.Text = manager.SequenceName + ": " + manager.State + ", " + manager.Outcome;
		}
		#endregion

		#region Tools
		private void FindType_Click(object sender, EventArgs e)
		{
			// A negative index means no type was added.
			int index = m_helper.Host.FindTypeViaDialog();
			if (index >= 0)
				m_resultsListBox.Items.Add("Type added: " + m_helper.Host.GetTypeAlternate(index).Label);
		}

		private void ImportTypeLibrary_Click(object sender, EventArgs e)
		{
			using (TlbImportDialog dialog = new TlbImportDialog())
			{
				// Sited on the host, the dialog proposes the sequence's bin folder as destination.
				dialog.Site = m_helper.Host;
				dialog.ShowDialog(this);
			}
		}
		#endregion

		private void ShowError(Exception exception)
		{
			string message = exception.Message;
			// An exception "A" with inner "B" gives "A\r\n  B" in the message box and "Error: A
			// B" on a single results line.
			for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
				message += "\r\n  " + inner.Message;
			m_resultsListBox.Items.Add("Error: " + message.Replace("\r\n", " "));
			MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
