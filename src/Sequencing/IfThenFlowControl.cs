using System;
using System.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A branch: runs the item list "Then" when <see cref="Condition"/> is true, else the item list
	/// "Else". The calling item sets the condition (a value or a reference to a variable) before
	/// each run.
	/// </summary>
	public class IfThenFlowControl : FlowControl
	{
		private const string s_thenName = "Then";
		private const string s_elseName = "Else";

		private bool m_condition;

		/// <summary>
		/// Creates the branch; the condition starts false.
		/// </summary>
		public IfThenFlowControl()
		{
		}

		/// <summary>
		/// Creates the branch and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the branch joins.</param>
		public IfThenFlowControl(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// The names of the item lists of a branch: "Then", then "Else".
		/// </summary>
		public static string[] FlowControlItemListNames
		{
			get { return new string[] { s_thenName, s_elseName }; }
		}

		/// <summary>
		/// Chooses the list that runs: true for "Then", false for "Else".
		/// </summary>
		[Description("True runs the Then items, false the Else items.")]
		public bool Condition
		{
			get { return m_condition; }
			set { m_condition = value; }
		}

		/// <summary>
		/// Builds the summary shown for an item that calls a branch: "If" and its condition.
		/// </summary>
		/// <param name="flowName">The name of the branch called.</param>
		/// <param name="properties">The overrides of the call; may be null.</param>
		/// <returns>The summary text.</returns>
		public static new string CallSummary(string flowName, PropertyDescriptorCollection properties)
		{
			PropertyDescriptor condition = (properties != null) ? properties.Find("Condition", false) : null;
			if (condition == null)
				return FlowControl.CallSummary(flowName, properties);

			return "If " + Convert.ToString(condition.GetValue(null));
		}

		/// <summary>
		/// Runs the items of "Then" or of "Else", by the condition.
		/// </summary>
		protected override void UserRun()
		{
			if (m_condition)
				RunItems(s_thenName, false);
			else
				RunItems(s_elseName, false);
		}
	}
}
