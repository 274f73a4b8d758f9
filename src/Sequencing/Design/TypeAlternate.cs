using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// A type offered for use in a sequence (as a variable type or as the class of a method call),
	/// listed by the <see cref="SequenceHost"/> under its <see cref="Label"/>.
	/// </summary>
	/// <remarks>
	/// The label is the short class name, for example "Double[]" for "System.Double[]". When two
	/// alternates of different classes share a short name, the host switches the later one to its
	/// full name through <see cref="LabelUsesFullName"/>.
	/// </remarks>
	[Serializable]
	public class TypeAlternate
	{
		#region Private Members

		private string m_classId = string.Empty;
		private string m_interfaceId = string.Empty;
		private bool m_labelUsesFullName = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an alternate with no class and no interface.
		/// </summary>
		public TypeAlternate()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The full name of the class.
		/// </summary>
		public string ClassId
		{
			get
			{
				return m_classId;
			}
			set
			{
				m_classId = value;
			}
		}

		/// <summary>
		/// The full name of the interface through which the class is used; empty when the class is
		/// used directly.
		/// </summary>
		public string InterfaceId
		{
			get
			{
				return m_interfaceId;
			}
			set
			{
				m_interfaceId = value;
			}
		}

		/// <summary>
		/// Whether the <see cref="Label"/> shows the full class name instead of the short one.
		/// </summary>
		public bool LabelUsesFullName
		{
			get
			{
				return m_labelUsesFullName;
			}
			set
			{
				m_labelUsesFullName = value;
			}
		}

		/// <summary>
		/// The text the alternate is listed under: the class name without its namespace, or the full
		/// class name when <see cref="LabelUsesFullName"/> is set.
		/// </summary>
		public string Label
		{
			get
			{
				if (m_labelUsesFullName)
					return m_classId;

				return SimpleName(m_classId);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Removes the assembly qualifier and the namespace from a type name, the same way the
		/// method pickers shorten type names.
		/// </summary>
		private static string SimpleName(string fullName)
		{
			// A generic name keeps its argument list up to the first ']'; any other name is cut at
			// the first ',' that starts an assembly qualifier.
			if (fullName.IndexOf(']') > 0)
			{
				fullName = fullName.Substring(0, fullName.IndexOf(']') + 1);
			}
			else if (fullName.IndexOf(',') > 0)
			{
				fullName = fullName.Substring(0, fullName.IndexOf(','));
			}

			return fullName.Substring(fullName.LastIndexOf('.') + 1);
		}

		#endregion
	}
}
