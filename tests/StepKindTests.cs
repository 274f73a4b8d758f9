using System;
using System.Text;
using System.Linq;
using System.Threading;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;
using Xunit.Abstractions;

namespace Sequencing.Tests
{
	public class StepKindTests
	{
		ITestOutputHelper m_out;
		public StepKindTests(ITestOutputHelper o) { m_out = o; }

		static SequenceGuiHelper NewHelper()
		{
			SequenceGuiHelper helper = new SequenceGuiHelper();
			Assert.True(helper.Host.CreateDefinition("Steps", "tests", "", new string[0], ""));
			helper.UpdateSequenceNodes();
			return helper;
		}

		static int NodeId(SequenceGuiHelper helper, object item)
		{
			helper.UpdateSequenceNodes();
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.SeqItem == item)
					return node.ID;
			throw new ArgumentException("no node");
		}

		static Editor s_editor;

		static SequenceItemDefinition Insert(SequenceGuiHelper helper, string kindKey, object at)
		{
			SequenceContentKind kind = null;
			foreach (SequenceContentKind each in SequenceHost.SequenceContentKinds)
				if (each.SectionName.EndsWith("/" + kindKey))
					kind = each;
			Editor editor = (Editor)helper.Host.CreateInstance(kind.EditorTypeId);
			editor.Helper = helper;
			s_editor = editor;
			int index = NodeId(helper, at);
			helper.RegisterUndo("Insert " + kind.DisplayName);
			object item = editor.CreateNewSelectedObject(kind, index);
			editor.InsertSelectedObject(kind, index);
			helper.UpdateSequenceNodes();
			return item as SequenceItemDefinition;
		}

		static void Enter(string name, object value)
		{
			System.Windows.Forms.Control control = s_editor.Controls.Find(name, true)[0];
			if (control is ElementValueCombo)
				control = control.Controls.Find("ValueTextBox", true)[0];
			if (control is System.Windows.Forms.CheckBox)
				((System.Windows.Forms.CheckBox)control).Checked = (bool)value;
			else if (control is System.Windows.Forms.RadioButton)
				((System.Windows.Forms.RadioButton)control).Checked = (bool)value;
			else if (control is System.Windows.Forms.NumericUpDown)
				((System.Windows.Forms.NumericUpDown)control).Value = Convert.ToDecimal(value);
			else if (control is System.Windows.Forms.ComboBox && ((System.Windows.Forms.ComboBox)control).DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
			{
				System.Windows.Forms.ComboBox combo = (System.Windows.Forms.ComboBox)control;
				if (!combo.Items.Contains(value))
					combo.Items.Add(value);
				combo.SelectedItem = value;
			}
			else
				control.Text = (string)value;
		}

		static void Set(SequenceItemDefinition item, string name, string text)
		{
			((NamedValue)item.Properties.Find(name)).Text = text;
		}

		static string Validate(SequenceHost host)
		{
			ProblemList problems = null;
			host.ValidateDefinition(ref problems);
			return problems == null ? "" : problems.ToString();
		}

		static TmExecutableState Run(SequenceHost host)
		{
			ManualResetEvent ended = new ManualResetEvent(false);
			RuntimeThreadExceptionEventHandler failed = (sender, e) => { s_error = e.Exception; ended.Set(); };
			s_error = null;
			host.RuntimeThreadExceptionDetected += failed;
			TmExecutableStateChangeEventHandler handler = (sender, e) =>
			{
				if (sender is SequenceRuntime && (e.State == TmExecutableState.Completed || e.State == TmExecutableState.Terminated || e.State == TmExecutableState.Stopped))
					ended.Set();
			};
			host.SequenceRuntimeStateChanged += handler;
			host.RunSequenceRuntime(null);
			Assert.True(ended.WaitOne(10000));
			host.SequenceRuntimeStateChanged -= handler;
			host.RuntimeThreadExceptionDetected -= failed;
			return host.SequenceRuntimeState;
		}

		static Exception s_error;

		static object Value(SequenceHost host, string name)
		{
			return host.Definition.Builder.Property.Find(name).CurrentValue.GetValue();
		}

		static FlowControlDefinition Main(SequenceHost host)
		{
			return host.Definition.Builder.FlowControl.Find("Main");
		}

		static SequenceItemDefinition InsertCall(SequenceGuiHelper helper, object at, string hostObject, Type type, System.Reflection.MethodBase method, params string[] parameters)
		{
			SequenceItemDefinition item = Insert(helper, "Call", at);
			item.HostObject = hostObject;
			Type returnType = (method is System.Reflection.MethodInfo) ? ((System.Reflection.MethodInfo)method).ReturnType : method.DeclaringType;
			item.MethodCall = helper.Host.Definition.Builder.SequenceItem.CreateMethodCallDefinition(type.FullName, method, returnType);
			for (int i = 0; i < parameters.Length; i++)
				if (parameters[i] != null)
					item.MethodCall.Parameters[i].Text = parameters[i];
			return item;
		}

		[Fact]
		public void ExploreCalls()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			host.Definition.Builder.Property.Add("M", typeof(int).FullName, 0, Access.Public);
			host.Definition.Builder.Property.Add("P", typeof(int).FullName, 0, Access.Public);
			host.Definition.Builder.Property.Add("OK", typeof(bool).FullName, false, Access.Public);
			host.Definition.Builder.Property.Add("S", typeof(string).FullName, "", Access.Public);
			host.Definition.Builder.Property.Add("SB", typeof(StringBuilder).FullName, null, Access.Private); PropertyDefinition sb = host.Definition.Builder.Property.Find("SB");
			SequenceItemDefinition create = host.Definition.Builder.SequenceItem.AddCreationItem(sb, string.Empty);
			m_out.WriteLine("create: " + create);
			SequenceItemDefinition a = InsertCall(helper, Main(host), "", typeof(Math), typeof(Math).GetMethod("Max", new Type[] { typeof(int), typeof(int) }), "@M", "@X", "10");
			SequenceItemDefinition b = InsertCall(helper, a, "", typeof(System.Threading.Interlocked), typeof(System.Threading.Interlocked).GetMethod("Increment", new Type[] { typeof(int).MakeByRefType() }), null, "@X");
			SequenceItemDefinition c = InsertCall(helper, b, "", typeof(int), typeof(int).GetMethod("TryParse", new Type[] { typeof(string), typeof(int).MakeByRefType() }), "@OK", "42", "@P");
			SequenceItemDefinition d = InsertCall(helper, c, "SB", typeof(StringBuilder), typeof(StringBuilder).GetMethod("Append", new Type[] { typeof(string) }), null, "abc");
			SequenceItemDefinition e = InsertCall(helper, d, "SB", typeof(StringBuilder), typeof(StringBuilder).GetMethod("ToString", new Type[0]), "@S");
			foreach (SequenceItemDefinition i in new SequenceItemDefinition[] { a, b, c, d, e })
			{
				string t = i.Name + ": " + i.MethodCall.FullName;
				foreach (NamedValue v in i.MethodCall.Parameters) t += " [" + v.Name + " " + v.Direction + " " + v.Text + "]";
				m_out.WriteLine(t);
			}
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			foreach (string n in new string[] { "X", "M", "P", "OK", "S", "SB" })
				m_out.WriteLine(n + "=" + Value(host, n));
		}

		[Fact]
		public void ExploreLimit()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			CollectingListener listener = new CollectingListener("steps");
			host.AddResultsListener(listener);
			host.Definition.Builder.Property.Add("V", typeof(double).FullName, 1.5, Access.Public);
			host.Definition.Builder.Property.Add("N", typeof(int).FullName, 7, Access.Public);
			SequenceItemDefinition a = Insert(helper, "LimitCheck", Main(host));
			Enter("m_valueComboBox", "@V");
			foreach (NamedValue v in a.Properties) m_out.WriteLine(" [" + v.Name + " " + v.TypeId + " " + v.Text + " " + v.Direction + "]");
			Enter("m_minimumComboBox", "1");
			Enter("m_maximumComboBox", "2");
			Enter("m_unitsComboBox", "V");
			Enter("m_prefixComboBox", "Milli");
			Enter("m_digitsNumericUpDown", 4);
			string t = "";
			foreach (NamedValue v in a.Properties) t += " [" + v.Name + " " + v.TypeId + " " + v.Text + "]";
			m_out.WriteLine(a + t);
			SequenceItemDefinition b = Insert(helper, "PublishResult", a);
			Enter("m_valueComboBox", "@N");
			t = "";
			foreach (NamedValue v in b.Properties) t += " [" + v.Name + " " + v.TypeId + " " + v.Text + "]";
			m_out.WriteLine(b + t);
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			foreach (object r in listener.Received) m_out.WriteLine("result " + r);
		}

		[Fact]
		public void ExploreKinds()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			object at = Main(host);
			foreach (string key in new string[] { "Call", "DirectIO", "Assignment", "PublishResult", "LimitCheck", "Group", "IfThen", "ForLoop", "TryCatch", "RoutineCall", "LocalRoutine", "ExternalRoutine" })
			{
				try {
				object item = Insert(helper, key, at);
				NamedDefinition nd = item as NamedDefinition;
				if (item == null) item = s_editor.SelectedObject;
				nd = item as NamedDefinition;
				SequenceContentKind k = nd.ContentKind;
				m_out.WriteLine(key + ": " + nd.GetType().Name + " " + nd.FullName + " host='" + ((nd is SequenceItemDefinition) ? ((SequenceItemDefinition)nd).HostObject : "") + "' kind=" + (k == null ? "NULL" : k.SectionName + " " + k.EditorTypeId));
				} catch (Exception e) { m_out.WriteLine(key + " FAIL " + e); }
			}
			helper.UpdateSequenceNodes();
			foreach (SequenceNode n in helper.GetSequenceNodes())
				m_out.WriteLine(n.ID + " p" + n.ParentID + " " + n.Name + " img" + n.ImageIndex + " " + (n.SeqItem == null ? "null" : n.SeqItem.GetType().Name));
		}

		[Fact]
		public void ExploreDirectIO()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("V", typeof(double).FullName, 1.2345, Access.Public);
			host.Definition.Builder.Property.Add("D", typeof(Agilent.TMFramework.InstrumentIO.DirectIO).FullName, null, Access.Private);
			SequenceItemDefinition create = host.Definition.Builder.SequenceItem.AddCreationItem(host.Definition.Builder.Property.Find("D"), string.Empty);
			create.MethodCall.Parameters[1].Text = "echo";
			object at = Main(host);
			Type[] types = { typeof(string), typeof(double), typeof(int), typeof(byte), typeof(short), typeof(byte[]), typeof(double[]), typeof(int[]), typeof(short[]) };
			for (int i = 0; i < types.Length; i++)
			{
				host.Definition.Builder.Property.Add("R" + i, types[i].FullName, null, Access.Public);
				SequenceItemDefinition item = Insert(helper, "DirectIO", at);
				at = item;
				Enter("DirectIOComboBox", "@D");
				Enter("CommandTextBox", types[i].IsArray ? "{V:F2},{V},7" : (i == 0 ? "MEAS {V} {V:F2}" : "{V:F2}"));
				Enter("SaveResponseCheckBox", true);
				Enter("ResponseComboBox", "@R" + i);
				Set(item, "ResponseTypeId", types[i].FullName);
				string t = item.ToString();
				foreach (NamedValue v in item.Properties) t += " [" + v.Name + " " + v.TypeId + " " + v.Text + "]";
				m_out.WriteLine(t);
			}
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			for (int i = 0; i < types.Length; i++)
			{
				object v = Value(host, "R" + i);
				string text = v is Array ? string.Join(";", Array.ConvertAll(((Array)v).Cast<object>().ToArray(), x => x.ToString())) : Convert.ToString(v);
				m_out.WriteLine("R" + i + "=" + (v == null ? "null" : v.GetType().Name) + " " + text);
			}
		}

		static object List(SequenceGuiHelper helper, object item, string name)
		{
			int id = NodeId(helper, item);
			foreach (SequenceNode node in helper.GetSequenceNodes())
				if (node.ParentID == id && node.Name == name)
					return node.SeqItem;
			throw new ArgumentException("no list " + name);
		}

		static SequenceItemDefinition Assign(SequenceGuiHelper helper, object at, string result, string expression)
		{
			SequenceItemDefinition item = Insert(helper, "Assignment", at);
			Set(item, "Result", result);
			Set(item, "Expression", expression);
			return item;
		}

		[Fact]
		public void ExploreFlow()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("C", typeof(int).FullName, 0, Access.Public);
			host.Definition.Builder.Property.Add("T", typeof(int).FullName, 0, Access.Public);
			host.Definition.Builder.Property.Add("B", typeof(bool).FullName, true, Access.Public);
			SequenceItemDefinition group = Insert(helper, "Group", Main(host));
			Assign(helper, group, "@C", "C + 1");
			SequenceItemDefinition ifThen = Insert(helper, "IfThen", group);
			Set(ifThen, "Condition", "@B");
			Assign(helper, List(helper, ifThen, "Then"), "@T", "T + 1");
			Assign(helper, List(helper, ifThen, "Else"), "@T", "T + 2");
			SequenceItemDefinition loop = Insert(helper, "ForLoop", ifThen);
			Set(loop, "Count", "3");
			Assign(helper, loop, "@C", "C + 10");
			SequenceItemDefinition tryCatch = Insert(helper, "TryCatch", loop);
			InsertCall(helper, List(helper, tryCatch, "Try"), "", typeof(int), typeof(int).GetMethod("Parse", new Type[] { typeof(string) }), "@C", "x");
			Assign(helper, List(helper, tryCatch, "Catch"), "@T", "T + 100");
			foreach (SequenceNode n in helper.GetSequenceNodes())
				m_out.WriteLine(n.ID + " p" + n.ParentID + " " + n.Name + " " + n.ItemSummary);
			foreach (NamedValue v in ifThen.Properties) m_out.WriteLine(" if [" + v.Name + " " + v.TypeId + " " + v.Text + " " + v.Direction + "]");
			m_out.WriteLine("IsGroup " + helper.IsGroup(group.ContentKind));
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			foreach (string n in new string[] { "C", "T", "B" })
				m_out.WriteLine(n + "=" + Value(host, n));
		}

		[Fact]
		public void ExploreRoutines()
		{
			string file = SequenceDefinitionTests.WriteDefinition(SequenceDefinitionTests.CreateHostWithAssignment().Definition);
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("Y", typeof(int).FullName, 5, Access.Public);
			host.Definition.Builder.Property.Add("P", typeof(string).FullName, "", Access.Public);
			helper.UpdateSequenceNodes();
			object routines = null;
			foreach (SequenceNode n in helper.GetSequenceNodes()) if (n.Name == SequenceGuiHelper.Routines) routines = n;
			int rid = ((SequenceNode)routines).ID;
			SequenceContentKind lk = null, ek = null;
			foreach (SequenceContentKind each in SequenceHost.SequenceContentKinds) { if (each.SectionName.EndsWith("/LocalRoutine")) lk = each; if (each.SectionName.EndsWith("/ExternalRoutine")) ek = each; }
			Editor fe = (Editor)host.CreateInstance(lk.EditorTypeId); fe.Helper = helper;
			FlowControlDefinition routine = (FlowControlDefinition)fe.CreateNewSelectedObject(lk, rid);
			fe.InsertSelectedObject(lk, rid);
			s_editor = fe;
			Enter("m_policySelector", "Initialization");
			m_out.WriteLine("routine " + routine.FullName + " policy=" + routine.RunPolicy);
			InsertCall(helper, routine, "", typeof(Agilent.TMFramework.Configuration.PolicyOverride), typeof(Agilent.TMFramework.Configuration.PolicyOverride).GetProperty("CurrentPolicy").GetGetMethod(), "@P");
			helper.UpdateSequenceNodes();
			Editor ee = (Editor)host.CreateInstance(ek.EditorTypeId); ee.Helper = helper;
			rid = NodeId(helper, null);
			foreach (SequenceNode n in helper.GetSequenceNodes()) if (n.Name == SequenceGuiHelper.Routines) rid = n.ID;
			ExternalSequenceDefinition ext = (ExternalSequenceDefinition)ee.CreateNewSelectedObject(ek, rid);
			s_editor = ee;
			Enter("FileNameComboBox", file);
			ee.InsertSelectedObject(ek, rid);
			m_out.WriteLine("external " + ext.FullName + " file=" + ext.FileName);
			SequenceItemDefinition call2 = Insert(helper, "RoutineCall", Main(host));
			Enter("m_routineComboBox", ext.Name.Substring("External.".Length));
			foreach (NamedValue v in call2.Properties) m_out.WriteLine(" call2 [" + v.Name + " " + v.TypeId + " " + v.Text + " " + v.Direction + "]");
			Set(call2, "X", "@Y");
			SequenceItemDefinition call1 = Insert(helper, "RoutineCall", Main(host));
			Enter("m_routineComboBox", routine.Name.Substring("Shared.".Length));
			foreach (SequenceNode n in helper.GetSequenceNodes())
				m_out.WriteLine(n.ID + " p" + n.ParentID + " " + n.Name + " " + n.ItemSummary);
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			foreach (string n in new string[] { "Y", "P" })
				m_out.WriteLine(n + "=" + Value(host, n));
		}

		[Fact]
		public void ExploreObsolete()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			SequenceItemDefinition item = Insert(helper, "Call", Main(host));
#pragma warning disable 618
			Editor editor = (Editor)host.CreateInstance(typeof(AssignmentItemEditor).FullName);
#pragma warning restore 618
			editor.Helper = helper;
			editor.SelectedObject = item;
			s_editor = editor;
			Enter("m_resultComboBox", "@X");
			Enter("m_value1ComboBox", "@X");
			Enter("m_operator2ComboBox", "+");
			Enter("m_value2ComboBox", "5");
			Enter("m_negateCheckBox", true);
			string t = item.MethodCall.FullName;
			foreach (NamedValue v in item.MethodCall.Parameters) t += " [" + v.Name + " " + v.TypeId + " " + v.Text + " " + v.Direction + "]";
			m_out.WriteLine(t + " summary=" + editor.Summary);
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			m_out.WriteLine("X=" + Value(host, "X"));
		}

		[Fact]
		public void ExploreCallEditor()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			host.Definition.Builder.Property.Add("M", typeof(int).FullName, 0, Access.Public);
			host.Definition.Builder.Property.Add("SB", typeof(StringBuilder).FullName, null, Access.Private);
			host.AddTypeAlternate(typeof(Math).FullName, "");
			m_out.WriteLine("alternates " + host.GetTypeAlternatesCount());
			SequenceItemDefinition item = Insert(helper, "Call", Main(host));
			System.Windows.Forms.ComboBox types = (System.Windows.Forms.ComboBox)s_editor.Controls.Find("m_typeComboBox", true)[0];
			System.Windows.Forms.ComboBox methods = (System.Windows.Forms.ComboBox)s_editor.Controls.Find("m_methodComboBox", true)[0];
			m_out.WriteLine("types: " + string.Join(", ", types.Items.Cast<object>().Select(o => o.ToString()).ToArray()) + " style " + types.DropDownStyle + " " + methods.DropDownStyle);
			foreach (object o in types.Items) if (o.ToString().Contains("Math")) types.SelectedItem = o;
			m_out.WriteLine("methods: " + string.Join(" | ", methods.Items.Cast<object>().Select(o => o.ToString()).Where(x => x.Contains("Max")).ToArray()));
			foreach (object o in methods.Items) if (o.ToString() == "Max(Int32, Int32)") methods.SelectedItem = o;
			m_out.WriteLine("call " + (item.MethodCall == null ? "null" : item.MethodCall.FullName));
			SequenceItemDefinition item2 = Insert(helper, "Call", item);
			Enter("m_objectComboBox", "@SB");
			types = (System.Windows.Forms.ComboBox)s_editor.Controls.Find("m_typeComboBox", true)[0];
			methods = (System.Windows.Forms.ComboBox)s_editor.Controls.Find("m_methodComboBox", true)[0];
			m_out.WriteLine("host=" + item2.HostObject + " types: " + string.Join(", ", types.Items.Cast<object>().Select(o => o.ToString()).ToArray()) + " sel=" + types.SelectedIndex);
			m_out.WriteLine("methods: " + string.Join(" | ", methods.Items.Cast<object>().Select(o => o.ToString()).Take(12).ToArray()));
		}

		[Fact]
		public void ScratchWriteFiles()
		{
			SequenceHost ext = SequenceDefinitionTests.CreateHostWithAssignment();
			System.IO.File.Copy(SequenceDefinitionTests.WriteDefinition(ext.Definition), "/tmp/steps/ext.tsd", true);
			SequenceHost host = new SequenceHost();
			host.CreateDefinition("GuiSteps", "tests", "", new string[0], "");
			SequenceDefinitionBuilder b = host.Definition.Builder;
			b.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			b.Property.Add("M", typeof(int).FullName, 0, Access.Public);
			b.Property.Add("B", typeof(bool).FullName, false, Access.Public);
			b.Property.Add("V", typeof(double).FullName, 1.2345, Access.Public);
			b.Property.Add("N", typeof(int).FullName, 7, Access.Public);
			b.Property.Add("S", typeof(string).FullName, "", Access.Public);
			b.Property.Add("R", typeof(double).FullName, 0.0, Access.Public);
			b.Property.Add("RS", typeof(string).FullName, "", Access.Public);
			b.Property.Add("Y", typeof(int).FullName, 5, Access.Public);
			b.Property.Add("P", typeof(string).FullName, "", Access.Public);
			b.Property.Add("D", typeof(Agilent.TMFramework.InstrumentIO.DirectIO).FullName, null, Access.Private);
			b.SequenceItem.AddCreationItem(b.Property.Find("D"), string.Empty).MethodCall.Parameters[1].Text = "echo";
			b.Property.Add("SB", typeof(StringBuilder).FullName, null, Access.Private);
			b.SequenceItem.AddCreationItem(b.Property.Find("SB"), string.Empty);
			System.IO.File.Copy(SequenceDefinitionTests.WriteDefinition(host.Definition), "/tmp/steps/vars.tsd", true);
		}

		[Fact]
		public void ExploreStatusBox()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			SequenceItemDefinition a = Insert(helper, "Assignment", Main(host));
			System.Windows.Forms.Form form = new System.Windows.Forms.Form();
			form.ClientSize = new System.Drawing.Size(700, 470);
			s_editor.Dock = System.Windows.Forms.DockStyle.Fill;
			form.Controls.Add(s_editor);
			form.Show();
			System.Windows.Forms.Application.DoEvents();
			System.Windows.Forms.Control expr = s_editor.Controls.Find("ExpressionTextBox", true)[0];
			System.Windows.Forms.Control status = s_editor.Controls.Find("StatusTextBox", true)[0];
			System.Windows.Forms.Control combo = s_editor.Controls.Find("ResultCombo", true)[0];
			expr.Focus();
			System.Windows.Forms.Application.DoEvents();
			expr.Text = "X * (2 +";
			combo.Focus();
			System.Windows.Forms.Application.DoEvents();
			m_out.WriteLine("focused expr? " + expr.Focused + " status visible=" + status.Visible + " text=" + status.Text + " bounds=" + status.Bounds + " expr=" + expr.Bounds + " parent=" + status.Parent.Name + " editor=" + s_editor.Bounds);
			foreach (System.Windows.Forms.Control c in s_editor.Controls) m_out.WriteLine("  " + c.Name + " " + c.Bounds + " " + c.Visible);
			form.Close();
		}

		[Fact]
		public void ExploreMalformed()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			SequenceItemDefinition a = Insert(helper, "Assignment", Main(host));
			Set(a, "Result", "@X");
			Set(a, "Expression", "X * (2 + ");
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome + " err=" + s_error);
			m_out.WriteLine("X=" + Value(host, "X"));
		}

		[Fact]
		public void ExploreAssign()
		{
			SequenceGuiHelper helper = NewHelper();
			SequenceHost host = helper.Host;
			host.Definition.Builder.Property.Add("X", typeof(int).FullName, 3, Access.Public);
			host.Definition.Builder.Property.Add("B", typeof(bool).FullName, false, Access.Public);
			SequenceItemDefinition a = Insert(helper, "Assignment", Main(host));
			Set(a, "Result", "@X");
			Set(a, "Expression", "X * 2 + 1");
			SequenceItemDefinition b = Insert(helper, "Assignment", a);
			Set(b, "Result", "@B");
			Set(b, "Expression", "X > 6");
			m_out.WriteLine("validate: " + Validate(host));
			m_out.WriteLine("run: " + Run(host) + " " + host.SequenceRuntimeOutcome);
			m_out.WriteLine("X=" + Value(host, "X") + " B=" + Value(host, "B"));
		}
	}
}
