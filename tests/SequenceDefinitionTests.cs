/*
 * The tests cover a definition without any editor: building one in a SequenceHost, validating it,
 * writing and reading it back, and running it in a SequenceRuntime. CreateHostWithAssignment and
 * WriteDefinition are also used by the editing tests. The assembly attribute makes xUnit run every
 * test one at a time, which the shared clipboard and forms of the editing tests and the static
 * flag OtherReading.s_read depend on.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sequencing.Tests
{
	public class SequenceDefinitionTests
	{
		/// <summary>A new definition with an Int32 variable X (default 1) and the step "X = X + 41" in Main.</summary>
		internal static SequenceHost CreateHostWithAssignment()
		{
			SequenceHost host = new SequenceHost();
			Assert.True(host.CreateDefinition("Test", "tests", "an assignment", new string[0], ""));
			SequenceDefinition definition = host.Definition;
			definition.Builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
			SequenceItemDefinition item = definition.Builder.SequenceItem.CreateDerivedSequenceItem(
				typeof(AssignExpressionItemDefinition), "Assign1", string.Empty, null,
				definition.Builder.SequenceItem.BuildDefaultOverrides(typeof(AssignExpressionItemRuntime).FullName));
			((NamedValue)item.Properties.Find("Result")).Text = "@X";
			((NamedValue)item.Properties.Find("Expression")).Text = "X + 41";
			definition.Builder.SequenceItem.AddSequenceItem("Main", "Items", item);
			return host;
		}

		/// <summary>Writes the definition as SaveDefinition does behind its licence check.</summary>
		internal static string WriteDefinition(SequenceDefinition definition)
		{
			// A folder of its own: loading a sequence also loads every DLL in its folder.
			string fileName = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "Test.xml");
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
			{
				SequenceSerializer serializer = new SequenceSerializer(stream);
				TmComponentDefinition component = new TmComponentDefinition();
				component.Item = definition;
				// The definition is written wrapped in a TmComponentDefinition, through
				// GetObjectData into the serializer.
				component.GetObjectData(serializer, new StreamingContext(StreamingContextStates.All));
				serializer.Flush();
				serializer.Close();
			}
			return fileName;
		}

		[Fact]
		public void NewDefinitionWithAVariableAndAnAssignmentValidatesClean()
		{
			SequenceHost host = CreateHostWithAssignment();
			ProblemList problems = null;
			Assert.True(host.ValidateDefinition(ref problems), problems == null ? "" : problems.ToString());
		}

		[Fact]
		public void SavedDefinitionReadsBackWithItsVariablesAndSteps()
		{
			SequenceHost host = CreateHostWithAssignment();
			// SaveDefinition refuses and returns false, so the test writes the file itself.
			Assert.False(host.SaveDefinition(Path.Combine(Path.GetTempPath(), "refused.xml")));
			string fileName = WriteDefinition(host.Definition);

			SequenceHost loaded = new SequenceHost();
			Assert.True(loaded.LoadDefinition(fileName));
			Assert.NotNull(loaded.Definition.Builder.Property.Find("X"));
			SequenceItemDefinition item = loaded.Definition.Builder.SequenceItem.Find("Main", "Items", "Assign1");
			Assert.IsType<AssignExpressionItemDefinition>(item);
			Assert.Equal("X + 41", ((NamedValue)item.Properties.Find("Expression")).Text);
		}

		[Serializable]
		public struct Reading
		{
			public double Volts;
		}

		[Serializable]
		public class OtherReading
		{
			public double Volts;
			/// <summary>
			/// Set only by the OnDeserialized callback, so it shows whether any OtherReading was
			/// ever built from a file.
			/// </summary>
			internal static bool s_read;
			[OnDeserialized]
			private void Read(StreamingContext context) { s_read = true; }
		}

		[Fact]
		public void SavedValueOfASerializableTypeReadsBackAsThatTypeAlone()
		{
			SequenceHost host = CreateHostWithAssignment();
			Reading reading = new Reading();
			reading.Volts = 1.5;
			host.Definition.Builder.Property.Add("R", typeof(Reading).AssemblyQualifiedName, reading, Access.Public);
			string fileName = WriteDefinition(host.Definition);
			SequenceHost loaded = new SequenceHost();
			Assert.True(loaded.LoadDefinition(fileName));
			Assert.Equal(reading, loaded.Definition.Builder.Property.Find("R").DefaultValue.GetValue());

			// The saved text names another type than the variable's: it is not read.
			File.WriteAllText(fileName, File.ReadAllText(fileName).Replace("_x002B_Reading", "_x002B_OtherReading"));
			Assert.Throws<SerializationException>(delegate { new SequenceHost().LoadDefinition(fileName); });
			// The load failed without building an OtherReading at all.
			Assert.False(OtherReading.s_read);
		}

		[Fact]
		public void RuntimeRefusesToRunAnEditedDefinitionUntilItIsAssembledAgain()
		{
			SequenceHost host = CreateHostWithAssignment();
			SequenceRuntime runtime = new SequenceRuntime();
			runtime.Definition = host.Definition;
			runtime.Run();
			Assert.Equal(TmExecutableState.Completed, runtime.State);

			SequenceItemDefinition item = host.Definition.Builder.SequenceItem.Find("Main", "Items", "Assign1");
			((NamedValue)item.Properties.Find("Expression")).Text = "X + 1";
			// After the expression is edited the runtime refuses to run the assembled definition.
			Assert.Throws<ArgumentException>(() => runtime.Run());

			// Clear lets the next Run assemble the edited definition again.
			runtime.Clear();
			runtime.Run();
			Assert.Equal(TmExecutableState.Completed, runtime.State);
			// X keeps 42 from the first run, so the edited step X + 1 gives 43.
			Assert.Equal(43, host.Definition.Builder.Property.Find("X").CurrentValue.GetValue());
		}
	}
}
