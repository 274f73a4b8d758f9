using System;
using System.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A loop: runs its item list "Items" <see cref="Count"/> times. The calling item sets the count
	/// (a value or a reference to a variable) before each run; the items can read the iteration
	/// through <see cref="Index"/>.
	/// </summary>
	public class ForLoopFlowControl : FlowControl
	{
		private const string s_itemsName = "Items";

		private int m_count = 1;
		private int m_index;

		/// <summary>
		/// Creates the loop; the count starts at 1.
		/// </summary>
		public ForLoopFlowControl()
		{
		}

		/// <summary>
		/// Creates the loop and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the loop joins.</param>
		public ForLoopFlowControl(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// The names of the item lists of a loop: "Items".
		/// </summary>
		public static string[] FlowControlItemListNames
		{
			get { return new string[] { s_itemsName }; }
		}

		/// <summary>
		/// The number of times the items run; zero or less runs them never.
		/// </summary>
		[Description("The number of times the items run.")]
		public int Count
		{
			get { return m_count; }
			set { m_count = value; }
		}

		/// <summary>
		/// The iteration that runs, from 0 to Count - 1.
		/// </summary>
		[Browsable(false)]
		public int Index
		{
			get { return m_index; }
		}

		/// <summary>
		/// Builds the summary shown for an item that calls a loop: "For" and its count.
		/// </summary>
		/// <param name="flowName">The name of the loop called.</param>
		/// <param name="properties">The overrides of the call; may be null.</param>
		/// <returns>The summary text.</returns>
		public static new string CallSummary(string flowName, PropertyDescriptorCollection properties)
		{
			PropertyDescriptor count = (properties != null) ? properties.Find("Count", false) : null;
			if (count == null)
				return FlowControl.CallSummary(flowName, properties);

			return "For Count = " + Convert.ToString(count.GetValue(null));
		}

		/// <summary>
		/// Runs the items Count times; the requests are also honoured at the start of each
		/// iteration.
		/// </summary>
		protected override void UserRun()
		{
			for (m_index = 0; m_index < m_count; m_index++)
			{
				CheckRequests();
				RunItems(s_itemsName, false);
			}
		}
	}
}
