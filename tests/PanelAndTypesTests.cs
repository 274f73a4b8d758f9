using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;
using Xunit.Abstractions;

namespace Sequencing.Tests
{
	public class PanelAndTypesTests
	{
		private readonly ITestOutputHelper m_out;
		public PanelAndTypesTests(ITestOutputHelper output) { m_out = output; }

		[Fact]
		public void ExploreRunManager()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "sub"));
			File.Move(SequenceDefinitionTests.WriteDefinition(host.Definition), Path.Combine(root, "sub", "seq.tsd"));

			SequenceLoadControl control = new SequenceLoadControl();
			control.SequenceRootPath = root;
			control.SequenceRunManager.SequenceStateChange += (s, e) => m_out.WriteLine("state " + s + " " + e.PreviousState + "->" + e.State + " cur " + control.SequenceRunManager.CurrentItemName);
			typeof(SequenceLoadControl).GetMethod("m_sequenceComboBox_DropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { null, EventArgs.Empty });
			ComboBox combo = (ComboBox)typeof(SequenceLoadControl).GetField("m_sequenceComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
			foreach (object o in combo.Items) m_out.WriteLine("item " + o);
			combo.SelectedIndex = 0;
			TextBox status = (TextBox)typeof(SequenceLoadControl).GetField("m_statusTextBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
			m_out.WriteLine("status " + status.Text);
			m_out.WriteLine("props " + (control.DisplayedProperties == null ? -1 : control.DisplayedProperties.Count));
			foreach (NamedValue v in control.DisplayedProperties) m_out.WriteLine(" " + v.Name + " " + v.TypeId + " " + v.Text);
			control.DisplayedProperties[0].Text = "10";
			SequenceRunManager manager = control.SequenceRunManager;
			bool done = false;
			Thread t = new Thread(() => { for (int i = 0; i < 100 && !done; i++) { Thread.Sleep(100); if (i % 10 == 0) m_out.WriteLine("watch: state " + manager.State + " running " + manager.IsSequenceRunning + " cur " + manager.CurrentItemName); } });
			t.Start();
			for (int run = 0; run < 2; run++)
			{
				manager.Run();
				m_out.WriteLine("run returned: state " + manager.State + " " + manager.Outcome + " cur " + manager.CurrentItemName);
				foreach (NamedValue v in manager.SequenceProperties) m_out.WriteLine(" " + v.Name + " " + v.TypeId + " " + v.Text);
			}
			done = true;
		}

		[Fact]
		public void ExploreRuntimeWrites()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			host.Definition.DefinitionChanged += (s, e) => m_out.WriteLine("changed on " + Thread.CurrentThread.Name + " " + e.ChangeCode + " " + e.DefinitionChanged + " state " + host.SequenceRuntimeState);
			ManualResetEvent ended = new ManualResetEvent(false);
			host.SequenceRuntimeStateChanged += (sender, e) => { m_out.WriteLine("state " + e.State + " host " + host.SequenceRuntimeState); if (e.State == TmExecutableState.Completed) ended.Set(); };
			for (int run = 0; run < 2; run++)
			{
				ended.Reset();
				host.RunSequenceRuntime(null);
				Assert.True(ended.WaitOne(10000));
				Thread.Sleep(200);
				m_out.WriteLine("after: " + host.SequenceRuntimeState + " X=" + host.Definition.Builder.Property.Find("X").CurrentValue.GetValue());
			}
		}

		[Fact]
		public void ExploreStopInRun()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			host.Definition.Builder.SequenceItem.Find("Main", "Items", "Assign1").BreakEnabled = true;
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tsd");
			File.Move(SequenceDefinitionTests.WriteDefinition(host.Definition), file);
			SequenceRunManager manager = new SequenceRunManager();
			Assert.True(manager.Load(file));
			manager.SequenceStateChange += (s, e) => m_out.WriteLine("state " + e.PreviousState + "->" + e.State + " cur " + manager.CurrentItemName);
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			int ticks = 0;
			timer.Interval = 200;
			timer.Tick += (s, e) => { ticks++; m_out.WriteLine("tick " + ticks + " state " + manager.State + " cur " + manager.CurrentItemName + " running " + manager.IsSequenceRunning); if (ticks == 5) { m_out.WriteLine("stop"); manager.Stop(); m_out.WriteLine("stopped: " + manager.State); } if (ticks == 30) { timer.Stop(); throw new Exception("spinning in " + manager.State); } };
			timer.Start();
			manager.Run();
			timer.Stop();
			m_out.WriteLine("run returned " + manager.State);
		}

		[Fact]
		public void ExploreMissingType()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			host.Definition.Builder.Property.Add("Y", "System.Version", null, Access.Public);
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tsd");
			File.WriteAllText(file, File.ReadAllText(SequenceDefinitionTests.WriteDefinition(host.Definition)).Replace("System.Version", "No.Such.Type"));
			m_out.WriteLine(File.ReadAllText(file));
			SequenceRunManager manager = new SequenceRunManager();
			try { m_out.WriteLine("load " + manager.Load(file)); } catch (Exception ex) { m_out.WriteLine("load threw " + ex); }
			foreach (NamedValue v in manager.SequenceProperties) m_out.WriteLine(" " + v.Name + " " + v.TypeId + " " + v.Text);
			manager.SequenceStateChange += (s, e) => m_out.WriteLine("state " + e.PreviousState + "->" + e.State + " cur " + manager.CurrentItemName);
			manager.BeginRun();
			for (int i = 0; i < 20; i++) { Thread.Sleep(100); Application.DoEvents(); }
			m_out.WriteLine("after 2s " + manager.State + " running " + manager.IsSequenceRunning);
		}

		public class StateWaiter : MarshalByRefObject
		{
			public readonly ManualResetEvent Ended = new ManualResetEvent(false);
			public void StateChanged(object sender, TmExecutableStateChangeEventArgs e)
			{
				if (e.State == TmExecutableState.Completed || e.State == TmExecutableState.Terminated) Ended.Set();
			}
			public int Created, Removing;
			public void HostCreated(object sender, EventArgs e) { Created++; }
			public void HostRemoving(object sender, EventArgs e) { Removing++; }
		}

		[Fact]
		public void ExploreDomain()
		{
			SequenceGuiHelper helper = new SequenceGuiHelper();
			helper.InSeparateDomain = true;
			StateWaiter waiter = new StateWaiter();
			helper.HostCreated += waiter.HostCreated;
			helper.HostRemoving += waiter.HostRemoving;
			CollectingListener listener = new CollectingListener("domain");
			try
			{
				SequenceHost host = helper.Host;
				m_out.WriteLine("proxy " + System.Runtime.Remoting.RemotingServices.IsTransparentProxy(host) + " created " + waiter.Created);
				m_out.WriteLine("create " + host.CreateDefinition("D", "t", "desc", new string[0], ""));
				host.Definition.Builder.Property.Add("X", typeof(double).FullName, 45.0, Access.Public);
				SequenceDefinition definition = host.Definition;
				SequenceItemDefinition item = definition.Builder.SequenceItem.CreateDerivedSequenceItem(
					typeof(LimitCheckItemDefinition), "Check1", string.Empty, null,
					definition.Builder.SequenceItem.BuildDefaultOverrides(typeof(Agilent.TMFramework.ComponentModel.LimitCheckers.TwoSidedLimitChecker).FullName));
				((NamedValue)item.Properties.Find("MeasuredValue")).Text = "@X";
				((NamedValue)item.Properties.Find("CompareTypeId")).Text = typeof(double).FullName;
				foreach (string limit in new string[] { "LowerLimit", "UpperLimit" })
				{
					NamedValue value = (NamedValue)item.Properties.Find(limit);
					value.TypeId = typeof(double).FullName;
					value.SetValue(limit == "LowerLimit" ? 40.0 : 50.0);
				}
				definition.Builder.SequenceItem.AddSequenceItem("Main", "Items", item);
				helper.UpdateSequenceNodes();
				m_out.WriteLine("nodes " + helper.GetSequenceNodes().Count);
				host.AddResultsListener(listener);
				host.SequenceRuntimeStateChanged += waiter.StateChanged;
				host.RunSequenceRuntime(null);
				m_out.WriteLine("ran " + waiter.Ended.WaitOne(10000) + " " + host.SequenceRuntimeState + " " + host.SequenceRuntimeOutcome);
				lock (listener.Received) foreach (var r in listener.Received) m_out.WriteLine("R " + r.Path + " " + r.Name + " " + r.Value + " " + r.Status);
				helper.RefreshUserDomain();
				m_out.WriteLine("refreshed: created " + waiter.Created + " removing " + waiter.Removing + " same " + ReferenceEquals(host, helper.Host) + " def " + (helper.Host.Definition == null));
				helper.UnloadUserDomain();
				m_out.WriteLine("unloaded: removing " + waiter.Removing);
				try { m_out.WriteLine(host.Definition == null ? "null" : "def"); } catch (Exception ex) { m_out.WriteLine("old host: " + ex.GetType().Name); }
			}
			catch (Exception ex) { m_out.WriteLine("threw " + ex); throw; }
		}

		internal static string CompileLibrary(string directory, string name, string source)
		{
			Directory.CreateDirectory(directory);
			System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters(new string[] { "System.dll" }, Path.Combine(directory, name + ".dll"));
			System.CodeDom.Compiler.CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
			foreach (System.CodeDom.Compiler.CompilerError error in results.Errors) Console.WriteLine(error);
			Assert.False(results.Errors.HasErrors);
			return parameters.OutputAssembly;
		}

		[Fact]
		public void ExploreTypes()
		{
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			string lib = "UserLib" + Guid.NewGuid().ToString("N");
			Directory.CreateDirectory(root);
			File.WriteAllBytes(Path.Combine(root, "Broken.dll"), new byte[] { 1, 2, 3, 4 });
			CompileLibrary(Path.Combine(root, "bin"), lib, "namespace " + lib + " { public class Meter : System.ComponentModel.Component { public double Read() { return 1.5; } } public interface IGauge {} public class Gauge : IGauge {} }");
			SequenceHost host = new SequenceHost();
			int before = host.GetTypeAlternatesCount();

			host.LoadAssemblies(root);
			m_out.WriteLine("alternates " + before + " -> " + host.GetTypeAlternatesCount());
			for (int i = 0; i < host.GetTypeAlternatesCount(); i++) { TypeAlternate t = host.GetTypeAlternate(i); m_out.WriteLine(" " + t.Label + " " + t.ClassId + " " + t.InterfaceId); }
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += (s, e) =>
			{
				foreach (Form form in Application.OpenForms)
				{
					TypeDialog dialog = form as TypeDialog;
					if (dialog == null) continue;
					timer.Stop();
					TreeView tree = (TreeView)typeof(TypeDialog).GetField("m_treeView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
					foreach (TreeNode a in tree.Nodes) { m_out.WriteLine("A " + a.Text); foreach (TreeNode n in a.Nodes) { m_out.WriteLine("  N " + n.Text); foreach (TreeNode t in n.Nodes) { m_out.WriteLine("    T " + t.Text); if (t.Text == "Meter") tree.SelectedNode = t; } } }
					m_out.WriteLine("chosen " + dialog.TypeFullName);
					((Button)typeof(TypeDialog).GetField("m_okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
					return;
				}
			};
			timer.Start();
			TypeDialog d2 = new TypeDialog(); d2.SequenceHost = host;
			timer.Start();
			m_out.WriteLine("result " + d2.ShowDialog());
			TreeView tree2 = (TreeView)typeof(TypeDialog).GetField("m_treeView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d2);
			m_out.WriteLine("after close: " + d2.TypeFullName + " sel " + tree2.SelectedNode + " nodes " + tree2.Nodes.Count + " handle " + tree2.IsHandleCreated + " disposed " + d2.IsDisposed);
			timer.Start();
			int index = host.FindTypeViaDialog();
			m_out.WriteLine("index " + index + " " + (index >= 0 ? host.GetTypeAlternate(index).ClassId : ""));
			object meter = host.CreateInstance(lib + ".Meter", true);
			m_out.WriteLine("instance " + meter + " site " + ((System.ComponentModel.IComponent)meter).Site + " " + ReferenceEquals(((System.ComponentModel.IComponent)meter).Site, host));
			m_out.WriteLine("missing " + (host.CreateInstance("No.Such.Type", true) == null));
		}

		[Fact]
		public void ScratchWriteSample()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			Directory.CreateDirectory("/tmp/panel/run/seqs/sub");
			File.Copy(SequenceDefinitionTests.WriteDefinition(host.Definition), "/tmp/panel/run/seqs/assign.tsd", true);
			host.Definition.Builder.SequenceItem.Find("Main", "Items", "Assign1").BreakEnabled = true;
			File.Copy(SequenceDefinitionTests.WriteDefinition(host.Definition), "/tmp/panel/run/seqs/sub/paused.tsd", true);
			File.WriteAllBytes("/tmp/panel/run/seqs/Broken.dll", new byte[] { 1, 2, 3, 4 });
			CompileLibrary("/tmp/panel/run/seqs/sub", "MeterLib", "namespace MeterLib { public class Meter : System.ComponentModel.Component { public double Read() { return 1.5; } } }");
		}
	}
}
