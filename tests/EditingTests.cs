/*
 * The tests edit a sequence definition the way a host's editing program does: a SequenceGuiHelper
 * whose Host holds the definition, editors the host creates and places on a Form, and the helper's
 * UndoManager. Most tests start from CreateHelper and look up tree nodes by name through Node,
 * which refreshes the node list first. Each tree edit is preceded by RegisterUndo, so it becomes
 * one undo checkpoint with the given action name. Editor internals such as combo boxes, buttons
 * and key handlers are reached by reflection through Field and Call, and nested controls through
 * Find.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;
using Microsoft.CSharp;
using Xunit;

namespace Sequencing.Tests
{
	/// <summary>
	/// Editing a sequence as a host program does, through SequenceGuiHelper, its SequenceHost and
	/// the editors: new, open, validate, variables, tree edits with undo, clipboard, auto-complete.
	/// </summary>
	public class EditingTests
	{
		#region Helpers
		/// <summary>A helper whose host holds a new definition "Test".</summary>
		private static SequenceGuiHelper CreateHelper()
		{
			SequenceGuiHelper helper = new SequenceGuiHelper();
			// CreateDefinition reports success as a bool; asserting it here stops a test at setup
			// instead of at some later lookup.
			Assert.True(helper.Host.CreateDefinition("Test", "tests", string.Empty, new string[0], string.Empty));
			return helper;
		}

		/// <summary>The first node of that name, from nodes brought up to date.</summary>
		private static SequenceNode Node(SequenceGuiHelper helper, string name)
		{
			// Refreshed on every call, because tests edit the definition between lookups and need
			// nodes added or renamed since the last one.
			helper.UpdateSequenceNodes();
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.Name == name)
					return node;
			// A missing name fails the test here, with the name in the message, instead of
			// yielding null.
			throw new ArgumentException("No node " + name);
		}

		/// <summary>Inserts an item of the kind at the node as the example's Insert menu does (here without its dialog).</summary>
		private static object Insert(SequenceGuiHelper helper, Form form, string label, string at, out Editor editor)
		{
			// The label is the menu text, accelerator ampersand and dots included, such as
			// "&Assignment...".
			SequenceContentKind kind = SequenceHost.FindSequenceContentKindByLabel(label);
			editor = (Editor)helper.Host.CreateInstance(kind.EditorTypeId);
			// The editor is given the helper and a parent form before it creates anything, as it
			// would have when shown in a host.
			editor.Helper = helper;
			form.Controls.Add(editor);
			SequenceNode node = Node(helper, at);
			// A variable goes where GetIndexForNewVariable puts it for the node; any other kind of
			// item is placed by the node's own ID.
			int index = (editor is PropertyEditor) ? helper.GetIndexForNewVariable(node) : node.ID;
			// The checkpoint is taken before the insert, so one Undo takes the insert back.
			helper.RegisterUndo("Insert " + kind.DisplayName);
			// The object created here is returned so tests can set its values on the item the next
			// line inserts.
			object item = editor.CreateNewSelectedObject(kind, index);
			editor.InsertSelectedObject(kind, index);
			return item;
		}

		private static string[] MainItems(SequenceGuiHelper helper)
		{
			List<string> names = new List<string>();
			// Only the first item list of Main is read; the names come back in tree order, which
			// the tests compare after moves and undos.
			foreach (SequenceItemDefinition item in helper.Host.Definition.Builder.FlowControl.Find("Main").ItemLists[0].Items)
				names.Add(item.Name);
			return names.ToArray();
		}

		private static NamedValue Value(SequenceItemDefinition item, string name)
		{
			return (NamedValue)item.Properties.Find(name);
		}

		private static void Copy(SequenceGuiHelper helper, string name)
		{
			// Clearing first makes the named node the only one in the subset.
			helper.ClearSelectedNodes();
			Node(helper, name).Selected = true;
			// The subset built here also stays in the builder's DefinitionSubset, which a cut then
			// removes with RemoveSubsetFromParent.
			helper.BuildSelectedSequenceDefinitionSubset().Builder.SetClipboardDataObject();
		}

		private static void Paste(SequenceGuiHelper helper, string name)
		{
			SequenceNode node = Node(helper, name);
			// Asserting the node accepts the clipboard data makes a rejected paste fail here
			// instead of as a missing item later.
			Assert.True(helper.IsClipboardDataPresent(node.ID));
			helper.RegisterUndo("Paste");
			helper.MergeDataObject(Clipboard.GetDataObject(), node.ID, true);
		}

		/// <summary>A private field of a control, such as an editor's own controls.</summary>
		private static object Field(object target, string name)
		{
			// GetField with NonPublic and Instance does not return private fields declared on a
			// base class, so each type up the chain is searched in turn.
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null)
					return field.GetValue(target);
			}
			throw new ArgumentException("No field " + name);
		}

		/// <summary>Calls a non-public method, such as a handler of a user's keys.</summary>
		private static void Call(object target, string name, params object[] arguments)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				// GetMethod by name alone throws AmbiguousMatchException when a type declares
				// overloads of that name, so only unique method names can be called this way.
				MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
				if (method != null)
				{
					method.Invoke(target, arguments);
					return;
				}
			}
			throw new ArgumentException("No method " + name);
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				// Depth first: each child is tested before its own children, in Controls order, so
				// the first match in that order is returned.
				T found = (child as T) ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>The problem text the editor shows beside its summary.</summary>
		private static string EditorError(Editor editor)
		{
			// ErrorProvider.GetError returns an empty string when no error is set, which is what
			// the tests compare against once a problem is gone.
			return ((ErrorProvider)Field(editor, "m_errorProvider")).GetError((Control)Field(editor, "m_summaryLabel"));
		}
		#endregion

		[Fact]
		public void NewDefinitionShowsAsATreeWhoseNodesTheDefaultEditorShowsInTurn()
		{
			SequenceGuiHelper helper = new SequenceGuiHelper();
			int loaded = 0;
			// Counts DefinitionLoaded events to show that creating a definition raises exactly
			// one.
			helper.DefinitionLoaded += delegate { loaded++; };
			Assert.True(helper.Host.CreateDefinition("Test", "tests", string.Empty, new string[0], string.Empty));
			Assert.Equal(1, loaded);
			List<string> names = new List<string>();
			foreach (SequenceNode node in helper.GetSequenceNodes())
				names.Add(node.Name);
			// A new definition's tree in order: the definition, its global variables, App,
			// Initialize, Main and the routines.
			Assert.Equal(new string[] { "Test", SequenceGuiHelper.GlobalVariables, "App", "Initialize", "Main", SequenceGuiHelper.Routines }, names);

			using (Form form = new Form())
			{
				Editor editor = (Editor)helper.Host.CreateInstance(typeof(DefaultEditor).FullName);
				editor.Helper = helper;
				form.Controls.Add(editor);
				form.Show();
				// Selecting every node in turn passes as long as the default editor shows each
				// kind of item without throwing.
				foreach (SequenceNode node in helper.GetSequenceNodes())
					editor.SelectedObject = node.SeqItem;
			}

			// The builder's own New gives the new definition, not the current one, its App.
			SequenceDefinition other = helper.Host.Definition.Builder.CreateSequenceDefinition("Other", "tests", null, null, null);
			Assert.NotNull(other.Builder.Property.Find("App"));
		}

		[Fact]
		public void OpenLoadsTheLibrariesInTheFilesFolder()
		{
			// A fresh folder, so the only library in it is the one compiled next.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// Compiles a small library with Meter and Gauge into the folder, where loading a
			// sequence from that folder looks for DLLs.
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll" }, Path.Combine(folder, "EditingTypes.dll"));
			CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"namespace EditingTypes { public class Meter { public double Read() { return 1.5; } } public class Gauge {} }");
			Assert.Empty(compiled.Errors);
			SequenceHost writer = new SequenceHost();
			// The writer loads the folder's library so that the variable type EditingTypes.Meter
			// resolves when it is added.
			writer.LoadAssemblies(folder);
			writer.CreateDefinition("Opened", "tests", string.Empty, new string[0], string.Empty);
			writer.Definition.Builder.Property.Add("M", "EditingTypes.Meter", null, Access.Public);
			string fileName = Path.Combine(folder, "Opened.tsd");
			// WriteDefinition writes into a folder of its own; moving the file next to the library
			// makes the open below load it.
			File.Move(SequenceDefinitionTests.WriteDefinition(writer.Definition), fileName);

			SequenceGuiHelper helper = new SequenceGuiHelper();
			// This helper's host never loaded the folder itself, so everything that follows
			// depends on LoadDefinition doing it.
			Assert.True(helper.Host.LoadDefinition(fileName));
			Assert.Equal("EditingTypes.Meter", helper.Host.Definition.Builder.Property.Find("M").TypeId);
			ProblemList problems = null;
			Assert.True(helper.Host.ValidateDefinition(ref problems));
			// Gauge is in no variable: only the folder's library offers it.
			List<string> offered = new List<string>();
			for (int i = 0; i < helper.Host.GetTypeAlternatesCount(); i++)
				offered.Add(helper.Host.GetTypeAlternate(i).ClassId);
			Assert.Contains("EditingTypes.Gauge", offered);
			// CreateInstance can build a type that exists only in the loaded library.
			Assert.Equal("EditingTypes.Meter", helper.Host.CreateInstance("EditingTypes.Meter").GetType().FullName);
		}

		[Fact]
		public void ValidateListsTheProblemsAndTheEditorShowsItsItemsProblem()
		{
			using (Form form = new Form())
			{
				form.Show();
				SequenceGuiHelper helper = CreateHelper();
				helper.Host.Definition.Builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
				Editor editor;
				SequenceItemDefinition item = (SequenceItemDefinition)Insert(helper, form, "&Assignment...", "Main", out editor);
				// X is defined and Y is not, so validation must report exactly one problem, in the
				// expression.
				Value(item, "Result").Text = "@X";
				Value(item, "Expression").Text = "Y + 1";

				ProblemList problems = null;
				Assert.False(helper.Host.ValidateDefinition(ref problems));
				Problem problem = (Problem)Assert.Single(problems);
				// The new step's default name is Assignment, so its location reads
				// Main.Assignment.
				Assert.Contains("Main.Assignment", problem.LocationHint);
				Assert.Contains("'Y'", problem.FullDescription);
				Assert.Contains("'Y'", EditorError(editor));

				// Fixing the expression clears the editor's error with no further call to
				// ValidateDefinition.
				Value(item, "Expression").Text = "X + 1";
				Assert.Equal(string.Empty, EditorError(editor));
				problems = null;
				Assert.True(helper.Host.ValidateDefinition(ref problems));
			}
		}

		[Fact]
		public void VariableEditorAddsRetypesAndSetsDefaultsAndTheInsertStillUndoes()
		{
			using (Form form = new Form())
			{
				form.Show();
				SequenceGuiHelper helper = CreateHelper();
				Editor editor;
				// Inserted at the global variables node, the variable takes the default name
				// AString.
				PropertyDefinition global = (PropertyDefinition)Insert(helper, form, "&Variable...", SequenceGuiHelper.GlobalVariables, out editor);
				// The insert's action name is kept to check later that editing the variable added
				// no checkpoint of its own.
				string insertName = helper.UndoManager.UndoActionName;
				((ComboBox)Field(editor, "m_typeComboBox")).SelectedItem = "Int32";
				ComboBox defaultBox = (ComboBox)Field(editor, "m_defaultComboBox");
				defaultBox.Text = "5";
				// The typed default is committed by the box's Leave handler, called here as losing
				// focus would.
				Call(editor, "m_defaultComboBox_Leave", defaultBox, EventArgs.Empty);
				Assert.Equal("AString", global.Name);
				Assert.Equal(typeof(int).FullName, global.TypeId);
				Assert.Equal(5, global.DefaultValue.GetValue());

				Insert(helper, form, "&Local Routine", SequenceGuiHelper.Routines, out editor);
				PropertyDefinition local = (PropertyDefinition)Insert(helper, form, "&Variable...", SequenceGuiHelper.LocalVariables, out editor);
				// A variable inserted under a local routine is named after that routine, here
				// Shared.Routine.AString.
				Assert.Equal("Shared.Routine.AString", local.Name);

				// Editing the new variable kept the checkpoint of its insert.
				helper.UndoManager.Undo();
				// The first two undos take back the local variable and the routine; the global's
				// insert must then be next.
				helper.UndoManager.Undo();
				Assert.Equal(insertName, helper.UndoManager.UndoActionName);
				helper.UndoManager.Undo();
				// The third undo removes the global variable, type and default edits included.
				Assert.Null(helper.Host.Definition.Builder.Property.Find("AString"));
			}
		}

		[Fact]
		public void ArrayDialogOfTheVariableEditorPastesResizesAndCopies()
		{
			using (Form form = new Form())
			using (Timer timer = new Timer())
			{
				form.Show();
				SequenceGuiHelper helper = CreateHelper();
				// A double[] variable whose default the editor's array dialog edits.
				helper.Host.Definition.Builder.Property.Add("A", typeof(double[]).FullName, null, Access.Public);
				PropertyDefinition array = helper.Host.Definition.Builder.Property.Find("A");
				PropertyEditor editor = (PropertyEditor)helper.Host.CreateInstance(typeof(PropertyEditor).FullName);
				editor.Helper = helper;
				form.Controls.Add(editor);
				editor.SelectedObject = array;

				// Two lines on the clipboard become two rows when pasted.
				Clipboard.SetText("1.5\r\n2.5\r\n");
				string copied = null;
				Exception failure = null;
				// The edit button's click returns only after the dialog closes, so the timer,
				// ticking in the dialog's message loop, drives the dialog from inside.
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Form dialog = null;
					foreach (Form open in Application.OpenForms)
						if (open is ArrayDialog)
							dialog = open;
					if (dialog == null)
						return;
					// Stopped first so the tick does not run again while the dialog is being
					// handled.
					timer.Stop();
					try
					{
						((Button)Field(dialog, "m_pasteButton")).PerformClick();
						((NumericUpDown)Field(dialog, "m_rowsNumericUpDown")).Value = 3;
						((Button)Field(dialog, "m_copyButton")).PerformClick();
						copied = Clipboard.GetText();
					}
					catch (Exception exception)
					{
						// The exception is kept so the OK click below still closes the dialog and
						// the click on the edit button returns; it is asserted afterwards.
						failure = exception;
					}
					((Button)Field(dialog, "m_okayButton")).PerformClick();
				};
				timer.Start();
				((Button)Field(editor, "m_editDefaultButton")).PerformClick();

				Assert.Null(failure);
				// Two pasted rows, then three rows in all: the added row is 0, giving 1.5, 2.5, 0.
				Assert.Equal(new double[] { 1.5, 2.5, 0 }, array.DefaultValue.GetValue());
				// The copy writes each row followed by CR LF, the added row too.
				Assert.Equal("1.5\r\n2.5\r\n0\r\n", copied);
			}
		}

		[Fact]
		public void TreeEditsThroughTheHelperUndoAndRedoACheckpointEach()
		{
			using (Form form = new Form())
			{
				SequenceGuiHelper helper = CreateHelper();
				Editor editor;
				Insert(helper, form, "&Assignment...", "Main", out editor);
				SequenceNode at = Node(helper, "Assignment");
				helper.RegisterUndo("Insert before");
				// A second assignment before the first takes the free name Assignment1, giving
				// Assignment1, Assignment.
				SequenceItemDefinition before = (SequenceItemDefinition)editor.CreateNewSelectedObject(
					SequenceHost.FindSequenceContentKindByLabel("&Assignment..."), at.ID);
				helper.InsertSequenceItemBefore(before, at.ID);
				helper.RegisterUndo("Rename");
				Assert.True(helper.Rename(Node(helper, "Assignment"), "Step"));
				helper.RegisterUndo("Move Up");
				// After the rename the order is Assignment1, Step; moving Step up gives Step,
				// Assignment1.
				helper.MoveNodeUp(Node(helper, "Step").ID);
				Assert.Equal(new string[] { "Step", "Assignment1" }, MainItems(helper));
				helper.RegisterUndo("Move Down");
				helper.MoveNodeDown(Node(helper, "Step").ID);
				helper.ClearSelectedNodes();
				Node(helper, "Assignment1").Selected = true;
				// Builds the subset that RemoveSubsetFromParent removes two lines down.
				helper.BuildSelectedSequenceDefinitionSubset();
				helper.RegisterUndo("Delete");
				helper.Host.Definition.Builder.DefinitionSubset.RemoveSubsetFromParent();
				Assert.Equal(new string[] { "Step" }, MainItems(helper));

				// Six checkpoints undone in reverse: delete, move down, move up, rename, insert
				// before and the first insert, which leaves Main empty.
				string[][] undone = {
					new string[] { "Assignment1", "Step" }, new string[] { "Step", "Assignment1" },
					new string[] { "Assignment1", "Step" }, new string[] { "Assignment1", "Assignment" },
					new string[] { "Assignment" }, new string[0] };
				foreach (string[] items in undone)
				{
					helper.UndoManager.Undo();
					Assert.Equal(items, MainItems(helper));
				}
				Assert.False(helper.UndoManager.CanUndo);
				// Redoing every checkpoint returns to the state after the delete.
				while (helper.UndoManager.CanRedo)
					helper.UndoManager.Redo();
				Assert.Equal(new string[] { "Step" }, MainItems(helper));
			}
		}

		[Fact]
		public void ClipboardCopiesCutsAndPastesStepsVariablesAndRoutinesUnderFreeNames()
		{
			using (Form form = new Form())
			{
				SequenceGuiHelper helper = CreateHelper();
				SequenceDefinitionBuilder builder = helper.Host.Definition.Builder;
				builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
				Editor editor;
				SequenceItemDefinition step = (SequenceItemDefinition)Insert(helper, form, "&Assignment...", "Main", out editor);
				Value(step, "Result").Text = "@X";
				Value(step, "Expression").Text = "X + 1";
				Insert(helper, form, "&Local Routine", SequenceGuiHelper.Routines, out editor);
				Insert(helper, form, "&Variable...", SequenceGuiHelper.LocalVariables, out editor);
				SequenceItemDefinition inRoutine = (SequenceItemDefinition)Insert(helper, form, "&Assignment...", "Routine", out editor);
				Value(inRoutine, "Result").Text = "@AString";

				Copy(helper, "X");
				Paste(helper, "X");
				// The pasted variable takes the free name X1 and keeps X's type.
				Assert.Equal(typeof(int).FullName, builder.Property.Find("X1").TypeId);
				Copy(helper, "Assignment");
				Paste(helper, "Assignment");
				Assert.Equal(new string[] { "Assignment", "Assignment1" }, MainItems(helper));
				// The pasted step takes the free name Assignment1 and keeps its Result reference.
				Assert.Equal("@X", Value(builder.SequenceItem.Find("Main", "Items", "Assignment1"), "Result").Text);

				// The routine comes back as Routine1 with its own local variable, to which the
				// copied step refers.
				Copy(helper, "Routine");
				Paste(helper, SequenceGuiHelper.Routines);
				Assert.NotNull(builder.Property.Find("Shared.Routine1.AString"));
				SequenceItemDefinition copied = builder.SequenceItem.Find("Shared.Routine1", "Items", "Assignment");
				Assert.Equal("Shared.Routine1.AString", builder.FindReferenceDefinition(copied, "AString").FullName);

				Copy(helper, "Assignment1");
				// A cut is a copy followed by removing the subset, under its own checkpoint.
				helper.RegisterUndo("Cut");
				builder.DefinitionSubset.RemoveSubsetFromParent();
				Paste(helper, "Routine1");
				Assert.Equal(new string[] { "Assignment" }, MainItems(helper));
				// In Routine1 the name Assignment is taken by the copied routine's step, and the
				// cut step keeps Assignment1.
				Assert.NotNull(builder.SequenceItem.Find("Shared.Routine1", "Items", "Assignment1"));
			}
		}

		[Fact]
		public void TypingAReferenceOffersTheVariablesAndInsertsTheChosenOne()
		{
			using (Form form = new Form())
			{
				SequenceGuiHelper helper = CreateHelper();
				helper.Host.Definition.Builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
				Editor editor;
				SequenceItemDefinition item = (SequenceItemDefinition)Insert(helper, form, "&Assignment...", "Main", out editor);
				ElementValueCombo combo = new ElementValueCombo();
				form.Controls.Add(combo);
				form.Show();
				combo.ElementValue = Value(item, "Result");
				List<string> offered = new List<string>();
				// Collects the alternates the combo offers, as they are shown.
				combo.DisplayingAlternates += delegate(object sender, TypingTextBox.DisplayingAlternatesEventArgs e)
				{
					foreach (object alternate in e.Alternates)
						offered.Add(alternate.ToString());
				};

				// The combo's first button opens the list of alternates.
				Find<Button>(combo).PerformClick();
				Assert.Contains("@X", offered);
				ListBox list = null;
				// The list is in an open form found by its type name.
				foreach (Form open in Application.OpenForms)
					if (open.GetType().Name == "TextAlternateDialog")
						list = Find<ListBox>(open);
				list.SelectedIndex = list.Items.IndexOf("@X");
				// Chosen with the mouse it is in; with the focus still in the text, Enter takes it.
				Call(Find<TypingTextBox>(combo), "OnKeyPress", new KeyPressEventArgs('\r'));
				Assert.Equal("@X", Value(item, "Result").Text);
				Assert.Equal("@X", Find<TypingTextBox>(combo).Text);
			}
		}

		[Fact]
		public void ReferencesOfferedToANewStepStopAtItsProposedPreviousItemThoughThatHasNoArguments()
		{
			SequenceDefinitionBuilder builder = CreateHelper().Host.Definition.Builder;
			string assignment = typeof(Agilent.TMFramework.Sequencing.AssignExpressionItemRuntime).FullName;
			// Main holds Before, then Group1, a flow control item made with no overrides and so no
			// arguments, then After.
			builder.SequenceItem.AddSequenceItem("Main", "Items", builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(AssignExpressionItemDefinition), "Before", string.Empty, null, builder.SequenceItem.BuildDefaultOverrides(assignment)));
			SequenceItemDefinition group = builder.SequenceItem.CreateDerivedSequenceItem(typeof(FlowControlItemDefinition), "Group1", string.Empty, null, null);
			builder.SequenceItem.AddSequenceItem("Main", "Items", group);
			builder.SequenceItem.AddSequenceItem("Main", "Items", builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(AssignExpressionItemDefinition), "After", string.Empty, null, builder.SequenceItem.BuildDefaultOverrides(assignment)));

			SequenceItemDefinition step = builder.SequenceItem.CreateDerivedSequenceItem(typeof(AssignExpressionItemDefinition), "New", string.Empty, null, null);
			// The new step is never added; only ProposedPreviousItem tells the lookup where it
			// would stand.
			step.ProposedPreviousItem = group;
			List<object> offered = new List<object>();
			foreach (object alternate in builder.Property.GetMergedReferenceAlternates(step, false, ReferenceDirection.In))
				offered.Add(alternate);
			Assert.Contains("@Before", offered);
			// Before precedes the group and is offered; After follows it and is not.
			Assert.DoesNotContain("@After", offered);
		}

		[Fact]
		public void RenameFollowsReferencesAndRefusesTakenInvalidOrRedefinedNames()
		{
			SequenceGuiHelper helper = CreateHelper();
			SequenceDefinitionBuilder builder = helper.Host.Definition.Builder;
			builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
			Assert.Equal(Access.Public, builder.Property.Find("X").Access);
			SequenceItemDefinition item = builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(AssignExpressionItemDefinition), "Assign1", string.Empty, null,
				builder.SequenceItem.BuildDefaultOverrides(typeof(Agilent.TMFramework.Sequencing.AssignExpressionItemRuntime).FullName));
			Value(item, "Result").Text = "@X";
			builder.SequenceItem.AddSequenceItem("Main", "Items", item);

			helper.RegisterUndo("Rename");
			Assert.True(helper.Rename(Node(helper, "X"), "N"));
			// The rename reaches the step's reference, so @X becomes @N.
			Assert.Equal("@N", Value(item, "Result").Text);
			// App is a name already in the tree, so the rename is refused with false.
			Assert.False(helper.Rename(Node(helper, "N"), "App"));
			Assert.Throws<ArgumentException>(delegate { helper.Rename(Node(helper, "N"), "1 bad"); });
			// Neither failed rename changed the variable.
			Assert.NotNull(builder.Property.Find("N"));
			helper.UndoManager.Undo();
			// Undoing the rename restores the reference text as well as the name.
			Assert.Equal("@X", Value(item, "Result").Text);

			builder.Property.Add("X", typeof(int).FullName, 2, Access.Public);
			// Adding X again with the same type is accepted and keeps the first default, 1.
			Assert.Equal(1, builder.Property.Find("X").DefaultValue.GetValue());
			ArgumentException redefined = Assert.Throws<ArgumentException>(delegate { builder.Property.Add("X", typeof(string).FullName, "a", Access.Public); });
			// A different type for an existing name throws, and the message names it.
			Assert.Contains("'X'", redefined.Message);

			// A step is renamed past a later item that has no arguments, such as a new group.
			builder.SequenceItem.AddSequenceItem("Main", "Items", builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(FlowControlItemDefinition), "Group1", string.Empty, null, null));
			Assert.True(helper.Rename(Node(helper, "Assign1"), "Step1"));
		}

		[Fact]
		public void UndoAndRedoOfAReferenceReachTheEditorShowingIt()
		{
			using (Form form = new Form())
			{
				form.Show();
				SequenceGuiHelper helper = CreateHelper();
				helper.Host.Definition.Builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
				Editor editor;
				SequenceItemDefinition item = (SequenceItemDefinition)Insert(helper, form, "&Assignment...", "Main", out editor);
				// The editor's combo holds the very NamedValue of the item's Result, not a copy.
				ElementValueCombo combo = Find<ElementValueCombo>(editor);
				Assert.Same(Value(item, "Result"), combo.ElementValue);
				helper.RegisterUndo("Result");
				Value(item, "Result").Text = "@X";

				helper.UndoManager.Undo();
				// After Undo the combo shows the empty text of the restored value.
				Assert.Equal(string.Empty, Find<TypingTextBox>(combo).Text);
				helper.UndoManager.Redo();
				Assert.Equal("@X", Value(item, "Result").Text);
				// After Redo both the value and the combo show @X again.
				Assert.Equal("@X", Find<TypingTextBox>(combo).Text);
			}
		}

		[Fact]
		public void RenameFollowsAReferenceOfALimitCheckWhoseEditorChangesItsOverrides()
		{
			using (Form form = new Form())
			{
				SequenceGuiHelper helper = CreateHelper();
				SequenceDefinitionBuilder builder = helper.Host.Definition.Builder;
				builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
				SequenceItemDefinition check = builder.SequenceItem.CreateDerivedSequenceItem(
					typeof(LimitCheckItemDefinition), "Check1", string.Empty, null,
					builder.SequenceItem.BuildDefaultOverrides(typeof(Agilent.TMFramework.ComponentModel.LimitCheckers.TwoSidedLimitChecker).FullName));
				Value(check, "MeasuredValue").Text = "@X";
				Value(check, "LowerLimit").TypeId = typeof(int).FullName;
				builder.SequenceItem.AddSequenceItem("Main", "Items", check);
				// The editor is created directly here, not through the host, and bound to the item
				// before the rename.
				LimitCheckItemEditor editor = new LimitCheckItemEditor();
				editor.Helper = helper;
				form.Controls.Add(editor);
				editor.SelectedObject = check;

				// The new reference's type differs from the limits', so the editor drops the
				// item's decoration overrides while the rename goes through them.
				helper.RegisterUndo("Rename");
				Assert.True(helper.Rename(Node(helper, "X"), "N"));
				Assert.Equal("@N", Value(check, "MeasuredValue").Text);
			}
		}
	}
}
