using System;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The root of a sequence document: wraps one definition (a whole sequence in a sequence file,
	/// or a single definition on the clipboard) in the document's root element.
	/// </summary>
	/// <remarks>
	/// The root element declares the "xs" prefix that list items use for their "xs:type" attribute.
	/// Writing and then reading a definition through this class gives back an equal definition.
	/// </remarks>
	public class TmComponentDefinition : ISequenceSerializable
	{
		#region Private Members

		/// <summary>
		/// The root element of a sequence document; the same name as SequenceSerializer's root
		/// element name and the root element of the sequence schema.
		/// </summary>
		private const string s_rootElementName = "TMComponent";

		/// <summary>Prefix of the xml schema instance namespace, as used in "xs:type".</summary>
		private const string s_schemaInstancePrefix = "xs";

		/// <summary>The xml schema instance namespace.</summary>
		private const string s_schemaInstanceNameSpace = "http://www.w3.org/2001/XMLSchema-instance";

		private NamedDefinition m_item = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a document root without a definition.
		/// </summary>
		public TmComponentDefinition()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// The definition held by the document.
		/// </summary>
		/// <remarks>
		/// When this is null, reading creates a <see cref="SequenceDefinition"/>. When it is set,
		/// reading fills the given definition, so a definition of another kind is read into an
		/// object of that kind.
		/// </remarks>
		public NamedDefinition Item
		{
			get
			{
				return m_item;
			}
			set
			{
				m_item = value;
			}
		}

		/// <summary>
		/// The name of the root element. The root element always has the same name, so setting it
		/// has no effect.
		/// </summary>
		public string SerializedName
		{
			get
			{
				return s_rootElementName;
			}
			set
			{
			}
		}

		#endregion

		#region ISequenceSerializable

		/// <summary>
		/// Writes the root element with the definition inside it.
		/// </summary>
		/// <param name="serializer">The sequence serializer to write to.</param>
		/// <param name="context">The streaming context of the serialization.</param>
		public void GetObjectData(SequenceSerializer serializer, StreamingContext context)
		{
			serializer.StartAddValue(s_rootElementName);
			// The declaration must be written before any child element starts.
			serializer.AddNameSpace(s_schemaInstancePrefix, s_schemaInstanceNameSpace);

			// The definition is written under its own serialized name, for example "Sequence".
			if (m_item != null)
				m_item.GetObjectData(serializer, context);

			serializer.StopAddValue(s_rootElementName);
		}

		/// <summary>
		/// Reads the root element and the definition inside it into <see cref="Item"/>.
		/// </summary>
		/// <param name="serializer">The sequence serializer to read from.</param>
		/// <param name="context">The streaming context of the serialization.</param>
		/// <exception cref="SerializationException">The document does not start with the root
		/// element.</exception>
		public void SetObjectData(SequenceSerializer serializer, StreamingContext context)
		{
			// Moves into the root element, onto the definition's element.
			serializer.StartGetValue(s_rootElementName);

			if (m_item == null)
				m_item = new SequenceDefinition();

			// The definition is read under the name of the element found, which need not be the
			// default name of a newly created definition of the same kind.
			m_item.SerializedName = serializer.XmlReader.Name;
			m_item.SetObjectData(serializer, context);

			serializer.StopGetValue(s_rootElementName);
		}

		#endregion
	}
}
