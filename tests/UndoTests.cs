using System;
using Agilent.TMFramework.ComponentModel;
using Xunit;

namespace Sequencing.Tests
{
	public class UndoTests
	{
		[Fact]
		public void UndoOfACheckpointNoLongerOnTheStackThrows()
		{
			UndoActionManager manager = new UndoActionManager();
			UndoCheckpoint checkpoint = manager.RegisterCheckpoint("Rename");
			Assert.True(manager.CanUndo);
			manager.Undo();
			Assert.False(manager.CanUndo);

			ArgumentException e = Assert.Throws<ArgumentException>(() => manager.Undo(checkpoint));
			Assert.Contains("Rename", e.Message);
		}
	}
}
