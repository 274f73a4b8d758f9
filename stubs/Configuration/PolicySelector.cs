// Stand-in for the configuration library's policy picker control.
using System;
using System.Windows.Forms;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Picks a configuration policy: an editable drop-down list of the known policies. Its
	/// <see cref="Text"/> is the chosen (or typed) policy name, empty for none.
	/// </summary>
	public class PolicySelector : UserControl
	{
		private ComboBox m_policyComboBox;

		/// <summary>
		/// Construct a policy selector listing the known policies.
		/// </summary>
		public PolicySelector()
		{
			m_policyComboBox = new ComboBox();
			m_policyComboBox.Dock = DockStyle.Fill;
			m_policyComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			m_policyComboBox.Items.AddRange(PolicyOverride.Policies);
			m_policyComboBox.TextChanged += new EventHandler(m_policyComboBox_TextChanged);
			Controls.Add(m_policyComboBox);
			Height = m_policyComboBox.Height;
		}

		/// <summary>
		/// The chosen policy name.
		/// </summary>
		public override string Text
		{
			get { return m_policyComboBox.Text; }
			set { m_policyComboBox.Text = value; }
		}

		private void m_policyComboBox_TextChanged(object sender, EventArgs e)
		{
			OnTextChanged(e);
		}
	}
}
