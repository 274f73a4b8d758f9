using System.Collections.Generic;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ResultsManagement;
using Xunit;

namespace Sequencing.Tests
{
	/// <summary>A results listener as a host adds one: it keeps what it receives.</summary>
	public class CollectingListener : ResultsListener
	{
		public readonly List<Result> Received = new List<Result>();

		public CollectingListener(string name) : base(name)
		{
		}

		public override void ResultPublished(Result result)
		{
			lock (Received)
				Received.Add(result);
		}
	}

	[Collection("Results")]
	public class LimitCheckerTests
	{
		private static Outcome CheckTwoSided(TwoSidedComparisonType comparison, double value)
		{
			TwoSidedLimitChecker checker = new TwoSidedLimitChecker();
			checker.CompareType = typeof(double);
			checker.LowerLimit = 1.0;
			checker.UpperLimit = 2.0;
			checker.ComparisonType = comparison;
			checker.MeasuredValue = value;
			checker.Assemble();
			checker.Check();
			return checker.Outcome;
		}

		[Fact]
		public void TwoSidedCheckPassesInsideAndJudgesBoundsByInclusiveness()
		{
			Assert.Equal(Outcome.Pass, CheckTwoSided(TwoSidedComparisonType.InsideInclusive, 1.5));
			Assert.Equal(Outcome.Fail, CheckTwoSided(TwoSidedComparisonType.InsideInclusive, 2.5));
			Assert.Equal(Outcome.Pass, CheckTwoSided(TwoSidedComparisonType.InsideInclusive, 2.0));
			Assert.Equal(Outcome.Fail, CheckTwoSided(TwoSidedComparisonType.InsideExclusive, 2.0));
			Assert.Equal(Outcome.Pass, CheckTwoSided(TwoSidedComparisonType.LowerInclusive, 1.0));
			Assert.Equal(Outcome.Fail, CheckTwoSided(TwoSidedComparisonType.LowerInclusive, 2.0));
			Assert.Equal(Outcome.Pass, CheckTwoSided(TwoSidedComparisonType.OutsideExclusive, 3.0));
			Assert.Equal(Outcome.Unspecified, CheckTwoSided(TwoSidedComparisonType.Publish, 3.0));
		}

		[Fact]
		public void SingleSidedCheckComparesWithItsLimit()
		{
			SingleSidedLimitChecker checker = new SingleSidedLimitChecker();
			checker.CompareType = typeof(int);
			checker.Limit = "5";
			checker.ComparisonType = SingleSidedComparisonType.GreaterThan;
			checker.MeasuredValue = 5;
			checker.Assemble();
			checker.Check();
			Assert.Equal(Outcome.Fail, checker.Outcome);

			checker.ComparisonType = SingleSidedComparisonType.GreaterThanOrEqualTo;
			checker.Check();
			Assert.Equal(Outcome.Pass, checker.Outcome);
		}

		[Fact]
		public void CheckPublishesItsResultToEveryListener()
		{
			CollectingListener listener = new CollectingListener("checker test");
			Results.Listeners.Add(listener);
			try
			{
				TwoSidedLimitChecker checker = new TwoSidedLimitChecker();
				checker.CompareType = typeof(double);
				checker.LowerLimit = 0.0;
				checker.UpperLimit = 1.0;
				checker.ComparisonType = TwoSidedComparisonType.InsideInclusive;
				checker.Locator = "Main.Check1";
				checker.MeasuredValue = 4.0;
				checker.Assemble();
				checker.Check();
			}
			finally
			{
				Results.Listeners.Remove(listener.Name);
			}

			Result result = Assert.Single(listener.Received);
			Assert.Equal(4.0, result.Value);
			Assert.Equal(ResultStatus.Fail, result.Status);
		}
	}
}
