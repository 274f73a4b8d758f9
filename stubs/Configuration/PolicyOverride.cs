// Stand-in for the configuration library's policies: which named policy the current thread's
// configuration is read under, overridden for a while and then reset.
using System;

namespace Agilent.TMFramework.Configuration
{
	/// <summary>
	/// Puts a configuration policy in force on the current thread until <see cref="Reset"/> is
	/// called, which restores the policy in force before. Overrides nest.
	/// </summary>
	/// <remarks>
	/// The policies known are listed by <see cref="Policies"/>; naming any other one throws,
	/// so constructing an override without applying it checks a policy name.
	/// </remarks>
	public class PolicyOverride
	{
		private static readonly string[] s_policies = new string[] { "Normal", "Initialization" };

		[ThreadStatic]
		private static string s_currentPolicy;

		private string m_previousPolicy;
		private bool m_applied;

		/// <summary>
		/// Construct an override of the policy.
		/// </summary>
		/// <param name="policy">The name of the policy.</param>
		/// <param name="apply">Whether to put the policy in force now; false only checks the name.</param>
		/// <exception cref="ArgumentException">The policy is not known.</exception>
		public PolicyOverride(string policy, bool apply)
		{
			if (Array.IndexOf(s_policies, policy) < 0)
			{
				throw new ArgumentException(string.Format("Unknown policy '{0}'. The known policies are: {1}.",
					policy, string.Join(", ", s_policies)), "policy");
			}

			if (apply)
			{
				m_previousPolicy = s_currentPolicy;
				s_currentPolicy = policy;
				m_applied = true;
			}
		}

		/// <summary>
		/// The names of the known policies.
		/// </summary>
		public static string[] Policies
		{
			get { return (string[])s_policies.Clone(); }
		}

		/// <summary>
		/// Ends the override: the policy in force before it was applied is in force again. Does
		/// nothing for an override that was not applied or is already reset.
		/// </summary>
		public void Reset()
		{
			if (m_applied)
			{
				s_currentPolicy = m_previousPolicy;
				m_applied = false;
			}
		}
	}
}
