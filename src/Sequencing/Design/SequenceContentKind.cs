using System;
using System.Text;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Describes one kind of sequence content that can be inserted into a sequence: the types that
	/// define, edit and run it, how it is shown in menus and in the tree, and how it is stored.
	/// </summary>
	/// <remarks>
	/// The kinds are built by <see cref="SequenceHost.SequenceContentKinds"/>, from the application's
	/// configuration or from the built-in table. Every text property is an empty string until set.
	/// A kind whose <see cref="Label"/> is "-" only separates menu entries.
	/// </remarks>
	[Serializable]
	public class SequenceContentKind
	{
		#region Private Members

		private string m_sectionName = string.Empty;
		private string m_name = string.Empty;
		private string m_label = string.Empty;
		private string m_category = string.Empty;
		private string m_definitionTypeId = string.Empty;
		private string m_editorTypeId = string.Empty;
		private string m_runtimeTypeId = string.Empty;
		private string m_hostObjectTypeId = string.Empty;
		private string m_xmlTypeId = string.Empty;
		private string m_imageResourceName = string.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a kind with every text property empty.
		/// </summary>
		public SequenceContentKind()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The configuration section this kind was read from, for example
		/// "agilent.tmFramework.sequencing/contentKinds/Call"; empty for the kinds built in code.
		/// Further settings of the kind (its default comment, its disabled image) are read below it.
		/// </summary>
		public string SectionName
		{
			get
			{
				return m_sectionName;
			}
			set
			{
				m_sectionName = value;
			}
		}

		/// <summary>
		/// The name of the kind. When set, it is also the name given to new items of this kind.
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		/// <summary>
		/// The menu caption of the kind, with '&amp;' before the access key, for example "&amp;Method Call".
		/// It also keys the kind's image in the tree.
		/// </summary>
		public string Label
		{
			get
			{
				return m_label;
			}
			set
			{
				m_label = value;
			}
		}

		/// <summary>
		/// The caption of the sub menu the kind is listed in; empty for the top level.
		/// </summary>
		public string Category
		{
			get
			{
				return m_category;
			}
			set
			{
				m_category = value;
			}
		}

		/// <summary>
		/// The full name of the definition type that describes items of this kind.
		/// </summary>
		public string DefinitionTypeId
		{
			get
			{
				return m_definitionTypeId;
			}
			set
			{
				m_definitionTypeId = value;
			}
		}

		/// <summary>
		/// The full name of the editor control that edits items of this kind.
		/// </summary>
		public string EditorTypeId
		{
			get
			{
				return m_editorTypeId;
			}
			set
			{
				m_editorTypeId = value;
			}
		}

		/// <summary>
		/// The full name of the runtime type that runs items of this kind; empty when the definition
		/// decides it.
		/// </summary>
		public string RuntimeTypeId
		{
			get
			{
				return m_runtimeTypeId;
			}
			set
			{
				m_runtimeTypeId = value;
			}
		}

		/// <summary>
		/// The full name of the type of the object an item of this kind works on, for example the
		/// flow control of a group; empty when any object will do.
		/// </summary>
		public string HostObjectTypeId
		{
			get
			{
				return m_hostObjectTypeId;
			}
			set
			{
				m_hostObjectTypeId = value;
			}
		}

		/// <summary>
		/// The xml type written for items of this kind in a sequence file, for example
		/// "tm:SequenceItem"; empty when items of this kind are not stored as list items.
		/// </summary>
		public string XmlTypeId
		{
			get
			{
				return m_xmlTypeId;
			}
			set
			{
				m_xmlTypeId = value;
			}
		}

		/// <summary>
		/// The name of the manifest resource holding the kind's image.
		/// </summary>
		public string ImageResourceName
		{
			get
			{
				return m_imageResourceName;
			}
			set
			{
				m_imageResourceName = value;
			}
		}

		/// <summary>
		/// The name proposed for a new item of this kind: the <see cref="Name"/> if there is one,
		/// otherwise the last part of the <see cref="SectionName"/> (the configuration entry, for
		/// example "Call"), otherwise the letters and digits of the <see cref="Label"/>.
		/// </summary>
		public string DefaultItemName
		{
			get
			{
				if (m_name.Length > 0)
					return m_name;

				if (m_sectionName.Length > 0)
				{
					string entryName = m_sectionName.Substring(m_sectionName.LastIndexOf('/') + 1);
					if (entryName.Length > 0)
						return entryName;
				}

				// "&Method Call..." gives "MethodCall", which is a valid item name.
				StringBuilder builder = new StringBuilder();
				foreach (char c in m_label)
				{
					if (char.IsLetterOrDigit(c) || c == '_')
						builder.Append(c);
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// The <see cref="Label"/> as it reads in text: without the access key marks and without a
		/// trailing "...", for example "Method Call" for "&amp;Method Call...". A kind without a label
		/// shows its <see cref="DefaultItemName"/>.
		/// </summary>
		public string DisplayName
		{
			get
			{
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < m_label.Length; i++)
				{
					// A single '&' marks the access key and is dropped; "&&" stands for one '&'.
					if (m_label[i] == '&')
					{
						if (i + 1 < m_label.Length && m_label[i + 1] == '&')
						{
							builder.Append('&');
							i++;
						}
						continue;
					}
					builder.Append(m_label[i]);
				}

				string displayName = builder.ToString().Trim();
				if (displayName.EndsWith("..."))
					displayName = displayName.Substring(0, displayName.Length - 3).TrimEnd();

				if (displayName.Length == 0)
					return DefaultItemName;

				return displayName;
			}
		}

		#endregion
	}
}
