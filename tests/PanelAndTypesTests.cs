/*
 * Tests the sequence load-and-run panel, the run manager, the user type dialog, loading of user
 * libraries and a host kept in its own application domain. Each test writes what it needs, such as
 * a sequence file, a compiled library or a broken DLL, into a fresh temporary folder, and Dispose
 * deletes every such folder after the test. Private fields and handlers of the controls are
 * reached by reflection. Waits poll for up to 10 s while pumping Windows messages, so timers and
 * dialogs on this thread keep working.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ResultsManagement;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Microsoft.CSharp;
using Xunit;

namespace Sequencing.Tests
{
	/// <summary>
	/// xUnit does not run tests of one collection in parallel, so these never run at the same time
	/// as RunTests, which shares "Results".
	/// </summary>
	[Collection("Results")]
	public class PanelAndTypesTests : IDisposable
	{
		private readonly List<string> m_folders = new List<string>();

		/// <summary>Receives, in this domain, the events of a host in another domain.</summary>
		public class DomainListener : MarshalByRefObject
		{
			/// <summary>
			/// Set by the host's state event; the test blocks on it rather than polling.
			/// </summary>
			public readonly ManualResetEvent Completed = new ManualResetEvent(false);
			/// <summary>
			/// Counts of the helper's host events, compared after the domain is rebuilt and then
			/// dropped.
			/// </summary>
			public int Created;
			public int Removing;

			/// <summary>
			/// Called from the other domain: as a MarshalByRefObject this listener is passed by
			/// reference, so the call runs on this instance and not on a copy.
			/// </summary>
			public void StateChanged(object sender, TmExecutableStateChangeEventArgs e)
			{
				if (e.State == TmExecutableState.Completed)
					Completed.Set();
			}

			public void HostCreated(object sender, EventArgs e)
			{
				Created++;
			}

			public void HostRemoving(object sender, EventArgs e)
			{
				Removing++;
			}
		}

		private static object Field(object target, string name)
		{
			// GetField returns null for an unknown name, and GetValue on it then throws.
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		private static bool WaitFor(Func<bool> condition)
		{
			// Polls every 20 ms, pumping messages each time, until 10 s have passed.
			for (DateTime end = DateTime.Now.AddSeconds(10); DateTime.Now < end; Thread.Sleep(20))
			{
				Application.DoEvents();
				if (condition())
					return true;
			}
			// One last check after the deadline, so a condition that came true during the final
			// sleep still counts.
			return condition();
		}

		/// <summary>A new folder, deleted after the test, so that no library is left where other tests load from.</summary>
		private string NewFolder()
		{
			// A GUID in "N" form gives each folder a unique name without hyphens.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			m_folders.Add(folder);
			return folder;
		}

		/// <summary>
		/// xUnit creates a new instance per test and disposes it after the test, so each test's
		/// folders are deleted recursively once it ends.
		/// </summary>
		public void Dispose()
		{
			foreach (string folder in m_folders)
				Directory.Delete(folder, true);
		}

		/// <summary>Writes the sequence of CreateHostWithAssignment (public X = 1; X = X + 41) as a .tsd file.</summary>
		private static string WriteSequence(string folder, string name, bool breakAtAssign)
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			// With breakAtAssign true a run pauses before Assign1.
			host.Definition.Builder.SequenceItem.Find("Main", "Items", "Assign1").BreakEnabled = breakAtAssign;
			Directory.CreateDirectory(folder);
			string fileName = Path.Combine(folder, name);
			// File.Copy throws if a file with this name is already in the folder.
			File.Copy(SequenceDefinitionTests.WriteDefinition(host.Definition), fileName);
			return fileName;
		}

		/// <summary>Builds a user library holding a component Meter; returns the type's full name.</summary>
		private static string CompileLibrary(string folder, string name)
		{
			Directory.CreateDirectory(folder);
			// The library is named after the namespace and references only System.dll; the source
			// is a single public component class.
			CompilerParameters parameters = new CompilerParameters(new string[] { "System.dll" }, Path.Combine(folder, name + ".dll"));
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"namespace " + name + " { public class Meter : System.ComponentModel.Component { } }");
			Assert.False(results.Errors.HasErrors);
			// For name "LibX" this gives "LibX.Meter".
			return name + ".Meter";
		}

		/// <summary>Opens the panel's sequence list as its drop-down does.</summary>
		private static ComboBox DropDown(SequenceLoadControl control)
		{
			ComboBox combo = (ComboBox)Field(control, "m_sequenceComboBox");
			// The handler is private; invoking it fills the combo's items as opening the list
			// would.
			typeof(SequenceLoadControl).GetMethod("m_sequenceComboBox_DropDown", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(control, new object[] { combo, EventArgs.Empty });
			return combo;
		}

		[Fact]
		public void LoadAndRunPanelRunsTheChosenSequenceWithTheChangedValue()
		{
			string root = NewFolder();
			WriteSequence(Path.Combine(root, "sub"), "assign.tsd", false);
			using (SequenceLoadControl control = new SequenceLoadControl())
			{
				control.SequenceRootPath = root;
				ComboBox combo = DropDown(control);
				// Only the .tsd file in the subfolder is listed, as a path relative to the root
				// with a forward slash.
				Assert.Equal("sub/assign.tsd", Assert.Single(combo.Items));
				combo.SelectedIndex = 0;
				Assert.Equal("an assignment", ((TextBox)Field(control, "m_statusTextBox")).Text);
				// The public X is offered, the private App is not.
				NamedValue x = (NamedValue)Assert.Single(control.DisplayedProperties);
				Assert.Equal("X", x.Name);
				// With X = 10 instead of 1, the step X = X + 41 gives the 51 checked after the
				// run.
				x.Text = "10";

				SequenceRunManager manager = control.SequenceRunManager;
				List<TmExecutableState> states = new List<TmExecutableState>();
				manager.SequenceStateChange += delegate(object sender, TmExecutableStateChangeEventArgs e) { lock (states) states.Add(e.State); };
				// Run blocks until the end, so the state is Completed as soon as it returns.
				manager.Run();
				Assert.Equal(TmExecutableState.Completed, manager.State);
				lock (states)
					Assert.Contains(TmExecutableState.Running, states);
				Assert.Equal("51", x.Text);
			}
		}

		[Fact]
		public void EachBlockingRunWaitsForItsOwnRunToEnd()
		{
			using (SequenceRunManager manager = new SequenceRunManager())
			{
				// A sequence whose one step sleeps 300 ms.
				SequenceHost host = new SequenceHost();
				Assert.True(host.CreateDefinition("Sleep", "tests", string.Empty, new string[0], string.Empty));
				SequenceDefinitionBuilder builder = host.Definition.Builder;
				SequenceItemDefinition sleep = builder.SequenceItem.CreateDerivedSequenceItem(typeof(SequenceItemDefinition), "Sleep", string.Empty,
					builder.SequenceItem.CreateMethodCallDefinition(typeof(Thread).FullName, typeof(Thread).GetMethod("Sleep", new Type[] { typeof(int) }), null), null);
				// The item's TypeId names the plain runtime type, so the step runs the sleep as a
				// method call.
				sleep.TypeId = typeof(SequenceItemRuntime).FullName;
				// The one parameter of Thread.Sleep(int): 300 ms.
				sleep.MethodCall.Parameters[0].Text = "300";
				builder.SequenceItem.AddSequenceItem("Main", "Items", sleep);
				Assert.True(manager.Load(SequenceDefinitionTests.WriteDefinition(host.Definition)));
				// Each of two runs must take at least 300 ms; a second Run that returned on the
				// first run's end state would fail here.
				for (int run = 0; run < 2; run++)
				{
					System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
					manager.Run();
					Assert.True(watch.ElapsedMilliseconds >= 300, "run " + run + " returned after " + watch.ElapsedMilliseconds + " ms");
					Assert.Equal(TmExecutableState.Completed, manager.State);
				}
			}
		}

		[Fact]
		public void RunManagerNamesTheItemItIsPausedAtAndStops()
		{
			using (SequenceRunManager manager = new SequenceRunManager())
			{
				Assert.True(manager.Load(WriteSequence(NewFolder(), "paused.tsd", true)));
				manager.BeginRun();
				// BeginRun returns at once, so the test polls until the manager names the item it
				// paused at.
				Assert.True(WaitFor(delegate { return manager.CurrentItemName == "/Test/Main/Assign1"; }));
				Assert.Equal(TmExecutableState.Pausing, manager.State);
				// Stopping from Pausing must end in Stopped.
				manager.Stop();
				Assert.True(WaitFor(delegate { return manager.State == TmExecutableState.Stopped; }));
			}
		}

		[Fact]
		public void PanelListsNothingForAFolderWithoutSequencesAndTellsWhenAFileDoesNotLoad()
		{
			string root = NewFolder();
			Directory.CreateDirectory(Path.Combine(root, "empty"));
			File.WriteAllText(Path.Combine(root, "notes.txt"), "not a sequence");
			using (SequenceLoadControl control = new SequenceLoadControl())
			{
				control.SequenceRootPath = root;
				// A folder holding only an empty subfolder and a .txt file lists no sequences.
				Assert.Empty(DropDown(control).Items);

				File.WriteAllText(Path.Combine(root, "bad.tsd"), "not a sequence");
				// Opening the list again picks up the new bad.tsd, which is then its only item, at
				// index 0.
				DropDown(control).SelectedIndex = 0;
				Assert.StartsWith("Unable to load " + Path.Combine(root, "bad.tsd"), ((TextBox)Field(control, "m_statusTextBox")).Text);
				// The failed load leaves the manager with an empty sequence name.
				Assert.Equal("", control.SequenceRunManager.SequenceName);
			}
		}

		[Fact]
		public void TypeDialogReturnsTheChosenUserTypeAndItIsCreatedSited()
		{
			// A fresh name per run keeps this assembly apart from any library loaded earlier in
			// the process.
			string name = "Lib" + Guid.NewGuid().ToString("N");
			string folder = NewFolder();
			string meter = CompileLibrary(folder, name);
			SequenceHost host = new SequenceHost();
			host.LoadAssemblies(folder);

			// The timer ticks on this thread while the type dialog runs modally inside
			// FindTypeViaDialog.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						TreeView tree = (form is TypeDialog) ? (TreeView)Field(form, "m_treeView") : null;
						if (tree == null)
							continue;
						// Stopped before clicking, so later ticks do not press OK again.
						timer.Stop();
						// assembly > namespace > Meter
						foreach (TreeNode assembly in tree.Nodes)
							if (assembly.Text == name)
								tree.SelectedNode = assembly.Nodes[0].Nodes[0];
						((Button)Field(form, "m_okButton")).PerformClick();
						return;
					}
				};
				timer.Start();
				// Returns an index into the host's type alternates; its ClassId must be the
				// compiled type.
				int index = host.FindTypeViaDialog();
				Assert.Equal(meter, host.GetTypeAlternate(index).ClassId);
			}

			IComponent instance = (IComponent)host.CreateInstance(meter, true);
			// The created component is sited on the host itself.
			Assert.Same(host, instance.Site);
		}

		[Fact]
		public void ADllThatDoesNotLoadIsSkippedAndAnUnknownTypeGivesNothing()
		{
			string folder = NewFolder();
			// A four-byte .dll that does not load as an assembly; the host must skip it and go on.
			File.WriteAllBytes(Path.Combine(folder, "Broken.dll"), new byte[] { 0x4d, 0x5a, 0, 0 });
			// In a subfolder, so it is crawled after the broken one.
			string meter = CompileLibrary(Path.Combine(folder, "bin"), "Lib" + Guid.NewGuid().ToString("N"));
			SequenceHost host = new SequenceHost();
			// The count before loading; the new library adds exactly one type.
			int count = host.GetTypeAlternatesCount();

			host.LoadAssemblies(folder);
			Assert.Equal(count + 1, host.GetTypeAlternatesCount());
			Assert.NotNull(host.CreateInstance(meter, true));

			// Adding an unknown type name leaves the count unchanged, and creating it gives null.
			host.AddTypeAlternate("No.Such.Type", null);
			Assert.Equal(count + 1, host.GetTypeAlternatesCount());
			Assert.Null(host.CreateInstance("No.Such.Type", true));
		}

		[Fact]
		public void HostInItsOwnDomainRunsAndSendsBackStatesAndResultsUntilRebuiltAndDropped()
		{
			SequenceHost source = SequenceDefinitionTests.CreateHostWithAssignment();
			SequenceDefinition definition = source.Definition;
			// The same check as in RunTests: X must lie between 40 and 50.
			SequenceItemDefinition check = definition.Builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(LimitCheckItemDefinition), "Check1", string.Empty, null,
				definition.Builder.SequenceItem.BuildDefaultOverrides(typeof(TwoSidedLimitChecker).FullName));
			((NamedValue)check.Properties.Find("MeasuredValue")).Text = "@X";
			((NamedValue)check.Properties.Find("CompareTypeId")).Text = typeof(double).FullName;
			foreach (string limit in new string[] { "LowerLimit", "UpperLimit" })
			{
				NamedValue value = (NamedValue)check.Properties.Find(limit);
				value.TypeId = typeof(double).FullName;
				value.SetValue(limit == "LowerLimit" ? 40.0 : 50.0);
			}
			definition.Builder.SequenceItem.AddSequenceItem("Main", "Items", check);
			string fileName = SequenceDefinitionTests.WriteDefinition(definition);

			SequenceGuiHelper helper = new SequenceGuiHelper();
			// Set before Host is first read, so the host is created in a new domain.
			helper.InSeparateDomain = true;
			DomainListener listener = new DomainListener();
			helper.HostCreated += listener.HostCreated;
			helper.HostRemoving += listener.HostRemoving;
			SequenceHost host = helper.Host;
			// A transparent proxy shows that the host lives outside this domain.
			Assert.True(RemotingServices.IsTransparentProxy(host));
			Assert.True(host.LoadDefinition(fileName));

			CollectingListener results = new CollectingListener("domain");
			host.AddResultsListener(results);
			host.SequenceRuntimeStateChanged += listener.StateChanged;
			host.RunSequenceRuntime(null);
			Assert.True(listener.Completed.WaitOne(10000));
			// X starts at 1 and the step adds 41, giving 42, inside 40..50, so the one result
			// passes.
			Assert.Equal(42, host.Definition.Builder.Property.Find("X").CurrentValue.GetValue());
			lock (results.Received)
				Assert.Equal(ResultStatus.Pass, Assert.Single(results.Received).Status);

			// Rebuilding the domain drops the old host and creates a new one that has no
			// definition loaded.
			helper.RefreshUserDomain();
			Assert.Equal(2, listener.Created);
			Assert.Equal(1, listener.Removing);
			Assert.Null(helper.Host.Definition);
			// Unloading raises HostRemoving once more, and the old proxy then throws
			// AppDomainUnloadedException.
			helper.UnloadUserDomain();
			Assert.Equal(2, listener.Removing);
			Assert.Throws<AppDomainUnloadedException>(delegate { return host.Definition; });
		}
	}
}
