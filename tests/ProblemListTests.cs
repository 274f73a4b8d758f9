/*
 * Merging "Name" under "Items" with index 2, then under "Main", gives the location
 * "Main.Items[2].Name"; merging a null list adds no problem, so one problem is left.
 */
using Agilent.TMFramework.ComponentModel;
using Xunit;

namespace Sequencing.Tests
{
	public class ProblemListTests
	{
		[Fact]
		public void MergePrefixesEachLocationWithItsPropertyOrCollectionIndex()
		{
			ProblemList inner = null;
			Problem.Add(ref inner, new Problem(new ProblemLocation("Name", ProblemIdKind.Property), "bad name", ProblemSeverity.Error));
			ProblemList items = null;
			ProblemList.Merge(ref items, inner, "Items", 2);
			ProblemList all = null;
			ProblemList.Merge(ref all, items, "Main");
			ProblemList.Merge(ref all, null, "Ignored");

			Assert.Equal(1, all.Count);
			foreach (Problem problem in all)
				Assert.Equal("Main.Items[2].Name", problem.LocationHint);
			Assert.Contains("Main.Items[2].Name", all.ToString());
		}
	}
}
