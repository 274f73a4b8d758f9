using System;
using System.Windows.Forms;

using Agilent.TMFramework.ResultsManagement;

namespace Sequencing.Example
{
	/// <summary>
	/// A results listener that writes each published result into a list box.
	/// </summary>
	public class ResultsPaneListener : ResultsListener
	{
		private ListBox m_listBox;

		/// <summary>
		/// Construct a listener writing into a list box.
		/// </summary>
		/// <param name="listBox">The list box that shows the results.</param>
		public ResultsPaneListener(ListBox listBox) : base("ResultsPane")
		{
			m_listBox = listBox;
		}

		/// <summary>
		/// Adds the result to the list box, on the list box's thread.
		/// </summary>
		/// <param name="result">The published result.</param>
		public override void ResultPublished(Result result)
		{
			string text = result.ToString();
			m_listBox.BeginInvoke(new MethodInvoker(delegate { m_listBox.Items.Add(text); }));
		}
	}
}
