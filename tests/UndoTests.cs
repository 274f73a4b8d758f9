/*
 * Tests undo and redo of definition edits by checkpoint. A checkpoint registered just before a
 * change is the point that change is undone to, and Undo and Redo move one checkpoint at a time. A
 * change made after an undo ends the redo. Undoing to a checkpoint already taken off the stack
 * throws an ArgumentException naming it.
 */
using System;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;
using Xunit;

namespace Sequencing.Tests
{
	public class UndoTests
	{
		[Fact]
		public void PropertyAndCollectionChangesUndoAndRedoByCheckpoint()
		{
			SequenceHost host = new SequenceHost();
			host.CreateDefinition("Undo", "tests", "before", new string[0], "");
			SequenceDefinition definition = host.Definition;
			UndoManager undo = new UndoManager(definition.UndoActionManager);

			UndoAction add = new UndoAction();
			add.Name = "Add X";
			// Registered before adding X, so the first undo of this checkpoint removes X.
			undo.RegisterOnDeckCheckpointUndoAction(add);
			definition.Builder.Property.Add("X", typeof(int).FullName, 1, Access.Public);
			string policy = definition.RunPolicy;
			UndoAction initialize = new UndoAction();
			initialize.Name = "Policy";
			undo.RegisterOnDeckCheckpointUndoAction(initialize);
			definition.RunPolicy = "Initialization";

			Assert.Equal("Policy", undo.UndoActionName);
			undo.Undo();
			Assert.Equal(policy, definition.RunPolicy);
			Assert.NotNull(definition.Builder.Property.Find("X"));
			undo.Undo();
			Assert.Null(definition.Builder.Property.Find("X"));
			// Both checkpoints are undone, so nothing is left to undo.
			Assert.False(undo.CanUndo);

			undo.Redo();
			undo.Redo();
			Assert.Equal("Initialization", definition.RunPolicy);
			Assert.NotNull(definition.Builder.Property.Find("X"));

			// A change made after an undo, with no checkpoint of its own, still ends the redo.
			undo.Undo();
			Assert.True(undo.CanRedo);
			definition.Builder.Property.Add("Y", typeof(int).FullName, 1, Access.Public);
			Assert.False(undo.CanRedo);
		}

		[Fact]
		public void UndoOfACheckpointNoLongerOnTheStackThrows()
		{
			UndoActionManager manager = new UndoActionManager();
			// The checkpoint alone makes CanUndo true; Undo then takes it off the stack.
			UndoCheckpoint checkpoint = manager.RegisterCheckpoint("Rename");
			Assert.True(manager.CanUndo);
			manager.Undo();
			Assert.False(manager.CanUndo);

			ArgumentException e = Assert.Throws<ArgumentException>(() => manager.Undo(checkpoint));
			Assert.Contains("Rename", e.Message);
		}
	}
}
