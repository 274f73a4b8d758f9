using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.TMFramework.Sequencing.Design;
using Sequencing.Example;
using Xunit;

namespace Sequencing.Tests
{
	public class ExampleTests
	{
		private static void CollectTexts(TreeNodeCollection nodes, List<string> texts)
		{
			foreach (TreeNode node in nodes)
			{
				texts.Add(node.Text);
				CollectTexts(node.Nodes, texts);
			}
		}

		private static TreeView FindTree(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				TreeView tree = (control as TreeView) ?? FindTree(control);
				if (tree != null)
					return tree;
			}
			return null;
		}

		[Fact]
		public void ExampleOpensASequenceFileAndShowsItsStepsInTheTree()
		{
			SequenceHost host = SequenceDefinitionTests.CreateHostWithAssignment();
			string fileName = SequenceDefinitionTests.WriteDefinition(host.Definition);

			using (MainForm form = new MainForm(fileName, false))
			{
				form.Show();
				Application.DoEvents();
				TreeView tree = FindTree(form);
				List<string> texts = new List<string>();
				CollectTexts(tree.Nodes, texts);
				Assert.Contains("Main", texts);
				Assert.Contains("X", texts);
				Assert.Contains("Assign1", texts);
				form.Close();
			}
		}
	}
}
