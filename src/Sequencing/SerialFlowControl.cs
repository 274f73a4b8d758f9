using System;
using System.ComponentModel;

namespace Agilent.TMFramework.Sequencing
{
	/// <summary>
	/// A group: runs the enabled items of its one item list, "Items", in order. The main and
	/// initialize routines of a sequence, its local routines and the Group step are of this kind.
	/// </summary>
	public class SerialFlowControl : FlowControl
	{
		/// <summary>
		/// Creates the group.
		/// </summary>
		public SerialFlowControl()
		{
		}

		/// <summary>
		/// Creates the group and adds it to a container.
		/// </summary>
		/// <param name="container">The container that the group joins.</param>
		public SerialFlowControl(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// The names of the item lists of a group: "Items".
		/// </summary>
		public static string[] FlowControlItemListNames
		{
			get { return new string[] { "Items" }; }
		}

		/// <summary>
		/// Builds the summary shown for an item that calls a group.
		/// </summary>
		/// <param name="flowName">The name of the group called.</param>
		/// <param name="properties">The overrides of the call; may be null.</param>
		/// <returns>The summary text.</returns>
		public static new string CallSummary(string flowName, PropertyDescriptorCollection properties)
		{
			return FlowControl.CallSummary(flowName, properties);
		}

		/// <summary>
		/// Runs the items of the list "Items".
		/// </summary>
		protected override void UserRun()
		{
			RunItems("Items", false);
		}
	}
}
