/*
 * Exercises a sequence editor and its runtime the way a user of its example application would.
 * Each test builds a definition through SequenceGuiHelper, inserts steps through each kind's own
 * editor and sets their values through that editor's Windows Forms controls. It then validates the
 * definition, runs it on the runtime's thread and checks variable values or the results a listener
 * collected. The editor of the last insertion is kept in m_editor, so Enter and Leave act on that
 * step and must follow the Insert that made it. The last region calls the expression evaluator and
 * format parser directly.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.ResultsManagement;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;

namespace Sequencing.Tests
{
	/// <summary>
	/// Each kind of step inserted as the example's Insert menu does it, without its dialog (the kind's editor creates
	/// and inserts the item), edited through its editor's controls, validated and run; then the
	/// rules the steps rest on.
	/// </summary>
	[Collection("Results")]
	public class StepKindTests
	{
		#region Helpers

		/// <summary>The editor of the last inserted item, as the example keeps it shown.</summary>
		private Editor m_editor;
		/// <summary>
		/// Set by Run's handler for RuntimeThreadExceptionDetected and reset to null before each
		/// run; RunToCompletion puts it in its failure message.
		/// </summary>
		private Exception m_runError;

		/// <summary>
		/// Variables come in triples of name, type and initial value, so ("X", typeof(int), 3) adds
		/// a public int X starting at 3; the node tree is refreshed afterwards so NodeOf and
		/// InsertAt can find Main.
		/// </summary>
		private static SequenceGuiHelper NewHelper(params object[] variables)
		{
			SequenceGuiHelper helper = new SequenceGuiHelper();
			Assert.True(helper.Host.CreateDefinition("Steps", "tests", string.Empty, new string[0], string.Empty));
			for (int i = 0; i < variables.Length; i += 3)
				helper.Host.Definition.Builder.Property.Add((string)variables[i], ((Type)variables[i + 1]).FullName, variables[i + 2], Access.Public);
			helper.UpdateSequenceNodes();
			return helper;
		}

		/// <summary>
		/// Refreshes the node tree, then matches the item by reference and returns the node's ID,
		/// which the editors take as the place to insert at.
		/// </summary>
		private static int NodeOf(SequenceGuiHelper helper, object item)
		{
			helper.UpdateSequenceNodes();
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.SeqItem == item)
					return node.ID;
			throw new ArgumentException("No node shows " + item);
		}

		/// <summary>The node (item list or routine) named so under the node of an item.</summary>
		private static object Child(SequenceGuiHelper helper, object item, string name)
		{
			// Matches on both the parent's ID and the name, so "Then" and "Else" under one if are
			// told apart from those of another.
			int parent = NodeOf(helper, item);
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.ParentID == parent && node.Name == name)
					return node.SeqItem;
			throw new ArgumentException("No node " + name);
		}

		private static FlowControlDefinition Main(SequenceGuiHelper helper)
		{
			return helper.Host.Definition.Builder.FlowControl.Find("Main");
		}

		/// <summary>
		/// Returns the first registered kind whose section name ends in "/" plus the key, so "Call"
		/// does not match a section ending in "RoutineCall".
		/// </summary>
		private static SequenceContentKind Kind(string key)
		{
			foreach (SequenceContentKind kind in SequenceHost.SequenceContentKinds)
				if (kind.SectionName.EndsWith("/" + key))
					return kind;
			throw new ArgumentException("No kind " + key);
		}

		/// <summary>Inserts at the node of an item, as the example's Insert menu does (here without its dialog).</summary>
		private object Insert(SequenceGuiHelper helper, string kindKey, object at)
		{
			// The editor comes from the host by the kind's editor type id and needs its helper
			// before it can create anything.
			SequenceContentKind kind = Kind(kindKey);
			m_editor = (Editor)helper.Host.CreateInstance(kind.EditorTypeId);
			m_editor.Helper = helper;
			int index = NodeOf(helper, at);
			// An undo checkpoint named after the kind is registered before the item is created and
			// inserted.
			helper.RegisterUndo("Insert " + kind.DisplayName);
			// The same node index serves both creating and inserting; the item returned is the one
			// created, which the caller later passes as the place for the next insertion.
			object item = m_editor.CreateNewSelectedObject(kind, index);
			m_editor.InsertSelectedObject(kind, index);
			return item;
		}

		/// <summary>Enters a value into a control of the editor shown, as a user does.</summary>
		private void Enter(string controlName, object value)
		{
			// Searches all descendants and takes the first control with that name; an
			// ElementValueCombo is typed into through its inner ValueTextBox.
			Control control = m_editor.Controls.Find(controlName, true)[0];
			if (control is ElementValueCombo)
				control = control.Controls.Find("ValueTextBox", true)[0];

			// The value must match the control: a bool for check boxes and radio buttons, a number
			// for NumericUpDown, and a string otherwise.
			if (control is CheckBox)
				((CheckBox)control).Checked = (bool)value;
			else if (control is RadioButton)
				((RadioButton)control).Checked = (bool)value;
			else if (control is NumericUpDown)
				((NumericUpDown)control).Value = Convert.ToDecimal(value);
			else if (control is ComboBox && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDownList)
			{
				// Picks the entry shown with this text; a list the editor fills when it drops
				// down gets the entry added first.
				ComboBox combo = (ComboBox)control;
				object entry = null;
				// No break, so if several entries show the same text the last one is picked.
				foreach (object each in combo.Items)
					if (each.ToString() == (string)value)
						entry = each;
				if (entry == null)
					combo.Items.Add(entry = value);
				combo.SelectedItem = entry;
			}
			else
				control.Text = (string)value;
		}

		/// <summary>Focus leaves the editor shown, which commits what it keeps until then.</summary>
		private void Leave()
		{
			// Tests give no control focus, so the protected OnLeave is called by reflection to
			// raise the same commit a real focus change would.
			typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_editor, new object[] { EventArgs.Empty });
		}

		private static void Set(object item, string name, string text)
		{
			((NamedValue)((SequenceItemDefinition)item).Properties.Find(name)).Text = text;
		}

		private object InsertAssignment(SequenceGuiHelper helper, object at, string result, string expression)
		{
			object item = Insert(helper, "Assignment", at);
			Enter("ResultCombo", result);
			Enter("ExpressionTextBox", expression);
			return item;
		}

		/// <summary>A method call chosen in its editor: object, type, method, then the parameters.</summary>
		private SequenceItemDefinition InsertCall(SequenceGuiHelper helper, object at, string hostObject, string type, string method, params string[] parameters)
		{
			// An empty object or type leaves that combo as the editor set it, for static calls or
			// calls on a chosen object.
			SequenceItemDefinition item = (SequenceItemDefinition)Insert(helper, "Call", at);
			if (hostObject.Length > 0)
				Enter("m_objectComboBox", hostObject);
			if (type.Length > 0)
				Enter("m_typeComboBox", type);
			Enter("m_methodComboBox", method);
			// A null parameter keeps what the editor put there; in the calls below index 0 takes
			// the return value, as ToString() shows with its single "@S".
			for (int i = 0; i < parameters.Length; i++)
				if (parameters[i] != null)
					item.MethodCall.Parameters[i].Text = parameters[i];
			return item;
		}

		private static string Problems(SequenceHost host)
		{
			// Stays null when validation finds nothing, which is why the tests compare against the
			// empty string.
			ProblemList problems = null;
			host.ValidateDefinition(ref problems);
			return (problems == null) ? string.Empty : problems.ToString();
		}

		private TmExecutableState Run(SequenceHost host)
		{
			ManualResetEvent ended = new ManualResetEvent(false);
			// Only state changes raised by the SequenceRuntime itself end the wait, and only at
			// Completed, Terminated or Stopped.
			TmExecutableStateChangeEventHandler changed = (sender, e) =>
			{
				if (sender is SequenceRuntime && (e.State == TmExecutableState.Completed || e.State == TmExecutableState.Terminated || e.State == TmExecutableState.Stopped))
					ended.Set();
			};
			// A failure on the runtime thread also ends the wait, so a throwing step does not
			// leave the test waiting for the full timeout.
			RuntimeThreadExceptionEventHandler failed = (sender, e) => { m_runError = e.Exception; ended.Set(); };
			m_runError = null;
			host.SequenceRuntimeStateChanged += changed;
			host.RuntimeThreadExceptionDetected += failed;
			host.RunSequenceRuntime(null);
			// Waits at most ten seconds for one of the handlers to signal.
			Assert.True(ended.WaitOne(10000));
			// The handlers are removed so a later run on the same host signals only its own event.
			host.SequenceRuntimeStateChanged -= changed;
			host.RuntimeThreadExceptionDetected -= failed;
			return host.SequenceRuntimeState;
		}

		/// <summary>Runs to the end and checks that the run completed.</summary>
		private void RunToCompletion(SequenceHost host)
		{
			TmExecutableState state = Run(host);
			Assert.True(state == TmExecutableState.Completed, state + ": " + m_runError);
		}

		private static object Value(SequenceGuiHelper helper, string variable)
		{
			// Reads the variable's current value from the definition, where the run leaves what
			// its steps assigned.
			return helper.Host.Definition.Builder.Property.Find(variable).CurrentValue.GetValue();
		}

		#endregion

		#region One test a kind of step

		[Fact]
		public void MethodCallsRunAConstructorAndStaticAndInstanceMethodsWithEachDirection()
		{
			SequenceGuiHelper helper = NewHelper("X", typeof(int), 3, "M", typeof(int), 0, "P", typeof(decimal), 0m,
				"Ok", typeof(bool), false, "S", typeof(string), string.Empty);
			SequenceHost host = helper.Host;
			// A new private object variable gets an enabled creation item in Initialize, as the
			// variable editor adds it.
			host.Definition.Builder.Property.Add("SB", typeof(StringBuilder).FullName, null, Access.Private);
			SequenceItemDefinition create = host.Definition.Builder.SequenceItem.AddCreationItem(
				host.Definition.Builder.Property.Find("SB"), string.Empty);
			Assert.Same(create, host.Definition.Builder.SequenceItem.Find("Initialize", "Items", "Create_SB"));
			// The types are registered by full name; the calls below then choose them in the type
			// combo by short name.
			host.AddTypeAlternate(typeof(Math).FullName, string.Empty);
			host.AddTypeAlternate(typeof(Interlocked).FullName, string.Empty);
			host.AddTypeAlternate(typeof(decimal).FullName, string.Empty);

			// Inserted at Main one before the other, so they run in the reverse order.
			InsertCall(helper, Main(helper), "@SB", string.Empty, "ToString()", "@S");
			InsertCall(helper, Main(helper), "@SB", string.Empty, "Append(String)", null, "abc");
			InsertCall(helper, Main(helper), string.Empty, "Decimal", "TryParse(String, Decimal&)", "@Ok", "42", "@P");
			SequenceItemDefinition increment = InsertCall(helper, Main(helper), string.Empty, "Interlocked", "Increment(Int32&)", null, "@X");
			// Each method the editor offers can be chosen; the generic ones are not offered.
			ComboBox methods = (ComboBox)m_editor.Controls.Find("m_methodComboBox", true)[0];
			for (int i = 0; i < methods.Items.Count; i++)
				methods.SelectedIndex = i;
			// After cycling through every entry the method is chosen again and its by-ref argument
			// set anew.
			Enter("m_methodComboBox", "Increment(Int32&)");
			increment.MethodCall.Parameters[1].Text = "@X";
			// Run order is Max, Increment, TryParse, Append, ToString: M = Max(3, 10) = 10, X goes
			// from 3 to 4, "42" parses into P with Ok true, and SB's "abc" ends up in S.
			InsertCall(helper, Main(helper), string.Empty, "Math", "Max(Int32, Int32)", "@M", "@X", "10");

			Assert.Equal(string.Empty, Problems(host));
			RunToCompletion(host);
			Assert.Equal(10, Value(helper, "M"));
			Assert.Equal(4, Value(helper, "X"));
			Assert.Equal(true, Value(helper, "Ok"));
			Assert.Equal(42m, Value(helper, "P"));
			Assert.Equal("abc", Value(helper, "S"));
		}

		[Fact]
		public void AssignmentsComputeArithmeticComparisonAndUnaryExpressions()
		{
			SequenceGuiHelper helper = NewHelper("X", typeof(int), 3, "B", typeof(bool), false, "P", typeof(string), string.Empty);
			// Insertion at an item places the new one right after it, so the run order is X, then
			// P, then B.
			object first = InsertAssignment(helper, Main(helper), "@X", "-(X * 2) + 1");
			InsertAssignment(helper, first, "@B", "X < 0 && !B");
			// A string literal may end in an escaped backslash.
			InsertAssignment(helper, first, "@P", "\"C:\\\\dir\\\\\"");

			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			// X = -(3 * 2) + 1 = -5, and B reads that new X: -5 < 0 && !false is true.
			Assert.Equal(-5, Value(helper, "X"));
			Assert.Equal(true, Value(helper, "B"));
			Assert.Equal(@"C:\dir\", Value(helper, "P"));
		}

		[Fact]
		public void MalformedExpressionIsReportedAndNotRun()
		{
			SequenceGuiHelper helper = NewHelper("X", typeof(int), 3);
			InsertAssignment(helper, Main(helper), "@X", "X * (2 +");

			Assert.Contains("Expression error", Problems(helper.Host));
			// The malformed step stops the run with an Error outcome before it can assign, so X
			// keeps its 3.
			Assert.Equal(TmExecutableState.Terminated, Run(helper.Host));
			Assert.Equal(Outcome.Error, helper.Host.SequenceRuntimeOutcome);
			Assert.Equal(3, Value(helper, "X"));

			// A token left over after a whole expression is an error, not dropped.
			Enter("ExpressionTextBox", "X + 1)");
			Assert.Contains("Expression error", Problems(helper.Host));
		}

		[Fact]
		public void ObsoleteAssignmentEditorOpensOnItsMethodCallAndTheStepRuns()
		{
			SequenceGuiHelper helper = NewHelper("X", typeof(int), 3);
			SequenceItemDefinition item = (SequenceItemDefinition)Insert(helper, "Call", Main(helper));
#pragma warning disable 618
			m_editor = (Editor)helper.Host.CreateInstance(typeof(AssignmentItemEditor).FullName);
#pragma warning restore 618
			m_editor.Helper = helper;
			m_editor.SelectedObject = item;
			Enter("m_resultComboBox", "@X");
			Enter("m_value1ComboBox", "@X");
			Enter("m_operator2ComboBox", "+");
			Enter("m_value2ComboBox", "5");
			// Result X = -(X + 5), so with X at 3 the run gives -8.
			Enter("m_negateCheckBox", true);

			// Editing through this editor turns the method call into one on the Assignment type.
			Assert.Equal(typeof(Assignment).FullName, item.MethodCall.InterfaceId);
			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			Assert.Equal(-8, Value(helper, "X"));
		}

		[Fact]
		public void LimitChecksPublishDecoratedResultsAndAFailingCheckFailsTheSequence()
		{
			SequenceGuiHelper helper = NewHelper("V", typeof(double), 1.5, "N", typeof(int), 7, "S", typeof(string), "b");
			CollectingListener listener = new CollectingListener("limit checks");
			helper.Host.AddResultsListener(listener);

			// A text value makes the check single-sided: equal to its one limit.
			Insert(helper, "LimitCheck", Main(helper));
			Enter("m_valueComboBox", "@S");
			Enter("m_minimumComboBox", "a");
			Insert(helper, "PublishResult", Main(helper));
			Enter("m_valueComboBox", "@N");
			Insert(helper, "LimitCheck", Main(helper));
			Enter("m_valueComboBox", "@V");
			Enter("m_minimumComboBox", "1");
			Enter("m_maximumComboBox", "2");
			Enter("m_unitsComboBox", "V");
			Enter("m_prefixComboBox", "Milli");
			Enter("m_digitsNumericUpDown", 4);

			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			helper.Host.RemoveResultsListener(listener);
			Assert.Equal(Outcome.Fail, helper.Host.SequenceRuntimeOutcome);
			Result[] results = listener.Received.ToArray();
			// Three results: V = 1.5 within 1 to 2 passes with its decorations, N = 7 is published
			// with no status, and "b" is not equal to "a", so it fails along with the sequence.
			Assert.Equal(3, results.Length);
			Assert.Equal(ResultStatus.Pass, results[0].Status);
			FloatDecorations decorations = (FloatDecorations)results[0].Decorations;
			Assert.Equal("V", decorations.Units);
			Assert.Equal(SiPrefix.Milli, decorations.Prefix);
			Assert.Equal(4, decorations.SignificantDigits);
			Assert.Equal(7, results[1].Value);
			Assert.Equal(ResultStatus.None, results[1].Status);
			Assert.Equal(ResultStatus.Fail, results[2].Status);
		}

		[Fact]
		public void DirectIOSendsItsFormattedCommandToTheEchoInstrumentAndSavesEachResponseType()
		{
			SequenceGuiHelper helper = NewHelper("V", typeof(double), 1.2345);
			SequenceHost host = helper.Host;
			// A private DirectIO variable that its creation item makes in Initialize, with "echo"
			// as the creation call's parameter 1.
			host.Definition.Builder.Property.Add("D", typeof(DirectIO).FullName, null, Access.Private);
			SequenceItemDefinition create = host.Definition.Builder.SequenceItem.AddCreationItem(
				host.Definition.Builder.Property.Find("D"), string.Empty);
			create.MethodCall.Parameters[1].Text = "echo";
			// Shown before anything is selected, the editor creates an item of its own kind.
			using (Form form = new Form())
			{
				// Nothing is selected here, so SelectedObject holds the item the editor created
				// for itself once the form shows it.
				DirectIOItemEditor shown = new DirectIOItemEditor();
				shown.Helper = helper;
				form.Controls.Add(shown);
				form.Show();
				Assert.IsType<DirectIOItemDefinition>(shown.SelectedObject);
			}
			Type[] responses = { typeof(string), typeof(double), typeof(int), typeof(byte), typeof(short),
				typeof(byte[]), typeof(double[]), typeof(int[]), typeof(short[]) };
			object at = Main(helper);
			for (int i = 0; i < responses.Length; i++)
			{
				host.Definition.Builder.Property.Add("R" + i, responses[i].FullName, null, Access.Public);
				// Each step is inserted after the one before, so they run R0 through R8 in order.
				at = Insert(helper, "DirectIO", at);
				Enter("DirectIOComboBox", "@D");
				// With V = 1.2345 the first command becomes "MEAS 1.2345 1.23 {1}", since escaped
				// braces stay literal; arrays get "1.23,1.2345,7" and scalars "1.23".
				Enter("CommandTextBox", (i == 0) ? "MEAS {V} {V:F2} \\{1\\}" : responses[i].IsArray ? "{V:F2},{V},7" : "{V:F2}");
				Enter("SaveResponseCheckBox", true);
				Enter("ResponseComboBox", "@R" + i);
				// Commits the step's settings before the next insertion replaces m_editor.
				Leave();
			}

			Assert.Equal(string.Empty, Problems(host));
			RunToCompletion(host);
			Assert.Equal("MEAS 1.2345 1.23 {1}", Value(helper, "R0"));
			Assert.Equal(1.23, Value(helper, "R1"));
			// The integer types read "1.23" as 1, and the arrays convert each comma-separated
			// field on its own: 1.23 and 1.2345 both become 1 in the integer arrays.
			Assert.Equal(1, Value(helper, "R2"));
			Assert.Equal((byte)1, Value(helper, "R3"));
			Assert.Equal((short)1, Value(helper, "R4"));
			Assert.Equal(new byte[] { 1, 1, 7 }, Value(helper, "R5"));
			Assert.Equal(new double[] { 1.23, 1.2345, 7 }, Value(helper, "R6"));
			Assert.Equal(new int[] { 1, 1, 7 }, Value(helper, "R7"));
			Assert.Equal(new short[] { 1, 1, 7 }, Value(helper, "R8"));
		}

		/// <summary>
		/// In Main: a group adding 1 to C, then an if on B (Then adds 1 to T, Else 2), a loop of
		/// the count adding 10 to C, a try dividing C by the divisor whose catch adds 100 to T.
		/// </summary>
		private SequenceGuiHelper RunFlowControl(bool condition, int count, int divisor)
		{
			SequenceGuiHelper helper = NewHelper("C", typeof(int), 0, "T", typeof(int), 0,
				"B", typeof(bool), condition, "Divisor", typeof(int), divisor);
			// Inserted at Main each before the last, so the run order is group, if, loop, try.
			object tryCatch = Insert(helper, "TryCatch", Main(helper));
			InsertAssignment(helper, Child(helper, tryCatch, "Try"), "@C", "C / Divisor");
			InsertAssignment(helper, Child(helper, tryCatch, "Catch"), "@T", "T + 100");
			object loop = Insert(helper, "ForLoop", Main(helper));
			Set(loop, "Count", count.ToString());
			// Inserted at the loop's own node, the assignment goes into the loop's list, which the
			// loop repeats Count times.
			InsertAssignment(helper, loop, "@C", "C + 10");
			object ifThen = Insert(helper, "IfThen", Main(helper));
			Set(ifThen, "Condition", "@B");
			InsertAssignment(helper, Child(helper, ifThen, "Then"), "@T", "T + 1");
			InsertAssignment(helper, Child(helper, ifThen, "Else"), "@T", "T + 2");
			object group = Insert(helper, "Group", Main(helper));
			InsertAssignment(helper, group, "@C", "C + 1");

			// IsGroup tells the group's content kind apart from that of the if.
			Assert.True(helper.IsGroup(((NamedDefinition)group).ContentKind));
			Assert.False(helper.IsGroup(((NamedDefinition)ifThen).ContentKind));
			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			return helper;
		}

		[Fact]
		public void GroupIfLoopAndTryRunTheirListsAndTheCatchTakesAFailure()
		{
			// C: group 1, loop 3 × 10 gives 31, then 31 / 0 fails; T: Then adds 1 and the catch
			// adds 100, giving 101.
			SequenceGuiHelper helper = RunFlowControl(true, 3, 0);
			Assert.Equal(31, Value(helper, "C"));
			Assert.Equal(101, Value(helper, "T"));
		}

		[Fact]
		public void RoutineCallRunsItsRoutineAndExternalRoutineExposesItsVariables()
		{
			// The external file lies in the sequences folder, where the editor's list finds it by
			// its name.
			string file = SequenceDefinitionTests.WriteDefinition(SequenceDefinitionTests.CreateHostWithAssignment().Definition);
			// A fresh name keeps the file from meeting any other in the shared folder, and the
			// finally block deletes it even when the test fails.
			string name = Guid.NewGuid().ToString("N") + ".tsd";
			string inSequencesFolder = System.IO.Path.Combine(SequenceHost.DefaultAssemblyDir, name);
			System.IO.File.Move(file, inSequencesFolder);
			try
			{
				RunRoutines(name);
			}
			finally
			{
				System.IO.File.Delete(inSequencesFolder);
			}
		}

		private void RunRoutines(string file)
		{
			SequenceGuiHelper helper = NewHelper("Y", typeof(int), 5);

			FlowControlDefinition routine = (FlowControlDefinition)InsertAt(helper, "LocalRoutine", SequenceGuiHelper.Routines);
			// Sets the local routine's run policy through its editor's selector.
			Enter("m_policySelector", "Initialization");
			// One with no file keeps its default name when the next one is named after its file.
			ExternalSequenceDefinition unnamed = (ExternalSequenceDefinition)InsertAt(helper, "ExternalRoutine", SequenceGuiHelper.Routines);
			ExternalSequenceDefinition external = (ExternalSequenceDefinition)InsertAt(helper, "ExternalRoutine", SequenceGuiHelper.Routines, file);
			// Without a file the external routine keeps its default name, and it is removed so
			// only the named one is left.
			Assert.Equal("External.ExternalRoutine", unnamed.Name);
			helper.Host.Definition.Builder.FlowControl.Remove(unnamed.Name);

			Insert(helper, "RoutineCall", Main(helper));
			// The routine combo lists names without their "External." or "Shared." prefix.
			Enter("m_routineComboBox", external.Name.Substring("External.".Length));
			SequenceItemDefinition externalCall = (SequenceItemDefinition)m_editor.SelectedObject;
			// The call exposes the external routine's variable X as a property, which is then
			// bound to Y.
			Assert.NotNull(externalCall.Properties.Find("X"));
			Set(externalCall, "X", "@Y");
			Insert(helper, "RoutineCall", Main(helper));
			Enter("m_routineComboBox", routine.Name.Substring("Shared.".Length));

			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			Assert.Equal(46, Value(helper, "Y"));
		}

		/// <summary>Inserts a routine at the Routines node, with the file of an external one.</summary>
		private object InsertAt(SequenceGuiHelper helper, string kindKey, string nodeName, string fileName = null)
		{
			helper.UpdateSequenceNodes();
			// Left at -1 if no node has that name; with several matches the last one wins.
			int index = -1;
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.Name == nodeName)
					index = node.ID;
			SequenceContentKind kind = Kind(kindKey);
			m_editor = (Editor)helper.Host.CreateInstance(kind.EditorTypeId);
			m_editor.Helper = helper;
			object routine = m_editor.CreateNewSelectedObject(kind, index);
			// The file chosen from the editor's list (set as its list does, without the message
			// box it shows when the file does not load).
			if (fileName != null)
				((ExternalSequenceDefinition)routine).FileName = fileName;
			m_editor.InsertSelectedObject(kind, index);
			return routine;
		}

		#endregion

		#region The rules the steps rest on

		[Fact]
		public void IfTakesItsOtherBranchALoopOfNoneRunsNothingAndNothingIsCaughtWithoutAFailure()
		{
			// C: group 1, no loop passes, 1 / 1 stays 1; T: Else adds 2 and nothing reaches the
			// catch.
			SequenceGuiHelper helper = RunFlowControl(false, 0, 1);
			Assert.Equal(1, Value(helper, "C"));
			Assert.Equal(2, Value(helper, "T"));
		}

		[Fact]
		public void LimitCheckEditorComparisonsJudgeTheValueAtEachLimit()
		{
			SequenceGuiHelper helper = NewHelper("V", typeof(double), 1.0, "S", typeof(string), "a");
			CollectingListener listener = new CollectingListener("comparisons");
			helper.Host.AddResultsListener(listener);
			string[,] pairs = { { "<=", "<=" }, { "<", "<" }, { "<=", "<" }, { "<", "<=" } };
			// Inserted from the last pair to the first at Main, so they run in the order of the
			// array, after the two equality checks.
			for (int i = pairs.GetLength(0) - 1; i >= 0; i--)
			{
				Insert(helper, "LimitCheck", Main(helper));
				Enter("m_valueComboBox", "@V");
				Enter("m_minimumComboBox", "1");
				Enter("m_maximumComboBox", "2");
				Enter("m_minCompareComboBox", pairs[i, 0]);
				Enter("m_maxCompareComboBox", pairs[i, 1]);
			}
			// "=" is inserted last and so runs first, then "<>", then the four pairs.
			foreach (string equality in new string[] { "<>", "=" })
			{
				Insert(helper, "LimitCheck", Main(helper));
				Enter("m_valueComboBox", "@S");
				Enter("m_minimumComboBox", "a");
				Enter("m_minCompareComboBox", equality);
			}

			Assert.Equal(string.Empty, Problems(helper.Host));
			RunToCompletion(helper.Host);
			// The second run puts V on the upper limit, while S stays "a".
			helper.Host.Definition.Builder.Property.Find("V").CurrentValue.SetValue(2.0);
			RunToCompletion(helper.Host);
			helper.Host.RemoveResultsListener(listener);

			// At the lower limit, then at the upper: equal, not equal, then the four pairs.
			string statuses = string.Empty;
			foreach (Result result in listener.Received)
				statuses += (result.Status == ResultStatus.Pass) ? "P" : "F";
			// At 1: = P, <> F, then <=,<= P; <,< F; <=,< P; <,<= F. At 2 the last two swap, since
			// only the upper comparison now decides.
			Assert.Equal("PF" + "PFPF" + "PF" + "PFFP", statuses);
		}

		[Fact]
		public void ExpressionOperatorsFollowTheTypesOfTheirOperands()
		{
			// Values bind to the names in order of appearance, and integer operands divide as
			// integers, so 7 / 2 gives 3 while 7.0 / 2 gives 3.5.
			Assert.Equal(3, new SequenceExpression("a / b").Evaluate(new object[] { 7, 2 }));
			Assert.Equal(3.5, new SequenceExpression("a / b").Evaluate(new object[] { 7.0, 2 }));
			Assert.Equal(1, new SequenceExpression("a % 2").Evaluate(new object[] { 7 }));
			Assert.Equal("x1", new SequenceExpression("a + b").Evaluate(new object[] { "x", 1 }));
			Assert.Equal(true, new SequenceExpression("a == b").Evaluate(new object[] { 2, 2.0 }));
			Assert.Equal(true, new SequenceExpression("a < b").Evaluate(new object[] { "a", "b" }));
			Assert.Equal(-5L, new SequenceExpression("-a").Evaluate(new object[] { 5L }));
			// With all false, (!a || b) && c would be false, so the true shows && binds tighter
			// than ||.
			Assert.Equal(true, new SequenceExpression("!a || b && c").Evaluate(new object[] { false, false, false }));
			Assert.Throws<ArgumentException>(() => new SequenceExpression("a * b").Evaluate(new object[] { true, 2 }));
		}

		[Fact]
		public void FormatParserNumbersItsPlaceholdersAndKeepsTheirFormats()
		{
			string[] names;
			// Each placeholder gets the next index in turn, even a repeated name, and its format
			// or width is kept after the index.
			Assert.Equal("MEAS {0} {1:F2},{2,5}", FormatParser.ConvertEnhancedFormat("MEAS {V} {V:F2},{W,5}", out names));
			Assert.Equal(new string[] { "V", "V", "W" }, names);
			// A comma inside the format belongs to the format.
			Assert.Equal("{0:#,##0}", FormatParser.ConvertEnhancedFormat("{N:#,##0}", out names));
			Assert.Equal(new string[] { "N" }, names);
			Assert.Equal("*IDN?", FormatParser.ConvertEnhancedFormat("*IDN?", out names));
			Assert.Empty(names);
			// An unclosed brace is rejected with ArgumentException rather than passed through.
			Assert.Throws<ArgumentException>(() => FormatParser.ConvertEnhancedFormat("VOLT {V", out names));
		}

		#endregion
	}
}
