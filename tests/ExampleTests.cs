/*
 * Drives the example program's main form as a user would: it finds the tree view and menu entries
 * by their text, selects a node, clicks an Insert menu entry and answers each dialog that opens
 * from a timer. The first test inserts variables, a publish step and a DirectIO call, runs the
 * sequence through the form's host and checks the stored value, the item texts and the results
 * list. The second test opens a written sequence file and checks the tree. Private fields of the
 * form are read by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;
using Sequencing.Example;
using Xunit;

namespace Sequencing.Tests
{
	public class ExampleTests
	{
		/// <summary>
		/// Depth-first: each node's text is added before the texts of its children, so the list
		/// comes out in tree order.
		/// </summary>
		private static void CollectTexts(TreeNodeCollection nodes, List<string> texts)
		{
			foreach (TreeNode node in nodes)
			{
				texts.Add(node.Text);
				CollectTexts(node.Nodes, texts);
			}
		}

		/// <summary>
		/// Depth-first over the control tree: a control that is not a TreeView is searched through
		/// before its next sibling is tried; null when no tree exists anywhere.
		/// </summary>
		private static TreeView FindTree(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				TreeView tree = (control as TreeView) ?? FindTree(control);
				if (tree != null)
					return tree;
			}
			return null;
		}

		/// <summary>
		/// Returns the first node whose text matches exactly, searching each subtree before the
		/// next sibling; null when none matches.
		/// </summary>
		private static TreeNode FindNode(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = (node.Text == text) ? node : FindNode(node.Nodes, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Text is compared exactly, mnemonic ampersand included, so callers pass
		/// "&amp;Variable...". Items that are not menu items are skipped without looking beneath
		/// them.
		/// </summary>
		private static ToolStripMenuItem FindMenuItem(ToolStripItemCollection items, string text)
		{
			foreach (ToolStripItem item in items)
			{
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (menuItem == null)
					continue;
				ToolStripMenuItem found = (menuItem.Text == text) ? menuItem : FindMenuItem(menuItem.DropDownItems, text);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Selects the node and clicks the Insert menu's entry; each modal form that opens
		/// meanwhile (the editor's dialog, a message box) is answered in turn, as a user would.
		/// </summary>
		private static void Insert(MainForm form, string at, string label, params Action<Form>[] answers)
		{
			// Each answer is used once, in order, for the next visible form that is new and is not
			// the main form.
			Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
			List<Form> answered = new List<Form>();
			// A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal
			// dialog's message loop runs inside PerformClick below.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms)
				{
					// One form per tick; remembering answered forms keeps a dialog that is still
					// closing from taking the next answer.
					if (open != form && open.Visible && !answered.Contains(open) && queue.Count > 0)
					{
						answered.Add(open);
						queue.Dequeue()(open);
						return;
					}
				}
			};
			TreeView tree = FindTree(form);
			tree.SelectedNode = FindNode(tree.Nodes, at);
			timer.Start();
			// When the command shows modal forms, this call returns only after they are closed, by
			// which time the timer has answered them.
			FindMenuItem(form.MainMenuStrip.Items, label).PerformClick();
			timer.Dispose();
			// Any unused answer means an expected dialog never opened, and the test fails here.
			Assert.Empty(queue);
		}

		private static Control Find(Form dialog, string name)
		{
			// Searches nested controls too; the [0] index throws if no control has this name.
			Control control = dialog.Controls.Find(name, true)[0];
			// For an ElementValueCombo the inner "ValueTextBox" is returned, so that setting Text
			// types into the box itself.
			return (control is ElementValueCombo) ? control.Controls.Find("ValueTextBox", true)[0] : control;
		}

		/// <summary>Focus leaves the editor for the dialog's button, which the user clicks.</summary>
		private static void Click(Form dialog, string text)
		{
			// Only top-level controls and their direct children are searched for the button.
			foreach (Control control in dialog.Controls)
			{
				// OnLeave is protected and is invoked by reflection, so the editor sees focus
				// leave before the button is clicked.
				if (control is Editor)
					typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
				foreach (Control button in control.Controls)
					if (button is Button && button.Text == text)
						((Button)button).PerformClick();
			}
		}

		[Fact]
		public void InsertFillsTheNewItemInItsEditorShownAsADialog()
		{
			using (MainForm form = new MainForm(null, false))
			{
				form.Show();
				Application.DoEvents();
				// The helper is private; it gives the host and the undo manager the asserts check.
				SequenceGuiHelper helper = (SequenceGuiHelper)typeof(MainForm).GetField("m_helper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				SequenceHost host = helper.Host;
				// Cancel must add no variable and leave nothing to undo.
				Insert(form, "Global Variables", "&Variable...", dialog => Click(dialog, "Cancel"));
				Assert.Null(host.Definition.Builder.Property.Find("AString"));
				Assert.False(helper.UndoManager.CanUndo);

				// The first OK adds "AString", the second "AString1", as the checks on those names
				// below show.
				Insert(form, "Global Variables", "&Variable...", dialog => Click(dialog, "OK"));
				Insert(form, "Global Variables", "&Variable...", dialog => Click(dialog, "OK"));
				// The variable is given type DirectIO; the message box that follows the dialog is
				// closed as the second answer.
				Insert(form, "Global Variables", "&Variable...", dialog =>
				{
					((ComboBox)Find(dialog, "m_typeComboBox")).SelectedItem = "DirectIO";
					Click(dialog, "OK");
				}, messageBox => messageBox.Close());
				Assert.NotNull(host.Definition.Builder.Property.Find("AString1"));
				SequenceItemDefinition create = (SequenceItemDefinition)host.Definition.Builder.FlowControl.Find("Initialize").ItemLists[0].Items[0];
				Assert.Equal("Create_ADirectIO", create.Name);
				// With the second parameter of the create call set to "echo", the run below
				// expects the saved response to equal the command sent, "MEAS 4.25".
				create.MethodCall.Parameters[1].Text = "echo";

				Insert(form, "Main", "Result &Publish...", dialog =>
				{
					Find(dialog, "m_valueComboBox").Text = "@AString";
					Click(dialog, "OK");
				});
				Insert(form, "Main", "&DirectIO Call...", dialog =>
				{
					Find(dialog, "DirectIOComboBox").Text = "@ADirectIO";
					Find(dialog, "CommandTextBox").Text = "MEAS 4.25";
					((CheckBox)Find(dialog, "SaveResponseCheckBox")).Checked = true;
					Find(dialog, "ResponseComboBox").Text = "@AString";
					Click(dialog, "OK");
				});
				// The state event may come from another thread, so the test blocks on an event for
				// up to 10 s; the assert message shows the state on timeout.
				ManualResetEvent ended = new ManualResetEvent(false);
				host.SequenceRuntimeStateChanged += (sender, e) => { if (e.State == TmExecutableState.Completed) ended.Set(); };
				host.RunSequenceRuntime(null);
				Assert.True(ended.WaitOne(10000), host.SequenceRuntimeState.ToString());
				Assert.Equal("MEAS 4.25", host.Definition.Builder.Property.Find("AString").CurrentValue.GetValue());
				// Lets the form handle pending messages before its item texts and results list are
				// read.
				Application.DoEvents();
				// Items[1] is the publish step: the DirectIO call inserted later at "Main" went in
				// at Items[0].
				Assert.StartsWith("Publish ", host.Definition.Builder.FlowControl.Find("Main").ItemLists[0].Items[1].ToString());
				ListBox results = (ListBox)typeof(MainForm).GetField("m_resultsListBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				Assert.Contains("/NewSequence/Main/PublishResult = MEAS 4.25 (None)", results.Items.Cast<string>());
				Assert.NotEqual(Outcome.Fail, host.SequenceRuntimeOutcome);

				// Inserting at "Main" puts the new check first, as Items[0] shows.
				Insert(form, "Main", "Result &Check...", dialog => Click(dialog, "OK"));
				Assert.StartsWith("Limit", host.Definition.Builder.FlowControl.Find("Main").ItemLists[0].Items[0].ToString());
				form.Close();
			}
		}

		[Fact]
		public void ExampleOpensASequenceFileAndShowsItsStepsInTheTree()
		{
			// The sequence with public X and step Assign1 is written to a file that the form then
			// opens.
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			string fileName = SequenceDefinitionTests.WriteDefinition(host.Definition);

			using (MainForm form = new MainForm(fileName, false))
			{
				form.Show();
				Application.DoEvents();
				TreeView tree = FindTree(form);
				List<string> texts = new List<string>();
				CollectTexts(tree.Nodes, texts);
				Assert.Contains("Main", texts);
				Assert.Contains("X", texts);
				Assert.Contains("Assign1", texts);
				form.Close();
			}
		}
	}
}
