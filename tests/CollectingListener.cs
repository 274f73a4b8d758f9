using System.Collections.Generic;
using Agilent.TMFramework.ResultsManagement;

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
}
