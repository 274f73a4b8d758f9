using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Agilent.TMFramework.ComponentModel
{
	/// <summary>
	/// Reads data out of the configuration file of the running program (the .exe.config named by
	/// the application domain) through "/"-separated paths.
	/// </summary>
	/// <remarks>
	/// <para>A path starts under the &lt;configuration&gt; element: "a.section/entries/entry/value"
	/// goes down through child elements and may end on an attribute. A child element is found by
	/// its "key" attribute when it has one, otherwise by its element name.</para>
	/// <para>An element read as data is a dictionary (<see cref="Hashtable"/>): its attributes
	/// give string entries and its child elements nested entries under their key; an element
	/// with neither gives its text. So a section such as</para>
	/// <code>
	/// &lt;agilent.tmFramework.sequencing&gt;
	///   &lt;references&gt;
	///     &lt;add key="System.Xml" value="System.Xml, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" /&gt;
	///   &lt;/references&gt;
	/// &lt;/agilent.tmFramework.sequencing&gt;
	/// </code>
	/// <para>read at "agilent.tmFramework.sequencing/references" as an IDictionary gives
	/// { "System.Xml" : { "key" : "System.Xml", "value" : "System.Xml, ..." } }. The section must
	/// be declared in configSections (for example with System.Configuration.IgnoreSectionHandler)
	/// so that System.Configuration accepts the file.</para>
	/// <para>The file is read once, on the first request.</para>
	/// </remarks>
	public sealed class ConfigurationData
	{
		private const char s_pathSeparator = '/';
		private const string s_keyAttributeName = "key";

		private static readonly object s_sync = new object();
		/// <summary>
		/// The configuration file; null when the program has none or it cannot be read.
		/// </summary>
		private static XmlDocument s_document;
		private static bool s_documentRead;

		private ConfigurationData()
		{
		}

		/// <summary>
		/// Reads the data at a path as an object of a given type.
		/// </summary>
		/// <param name="context">The object that asks (not used to find the data).</param>
		/// <param name="path">The "/"-separated path.</param>
		/// <param name="type">The type wanted: IDictionary (or Hashtable) for an element, string for
		/// an attribute or the text of an element.</param>
		/// <returns>The data, or null when the path leads nowhere or its data is not of that type.</returns>
		public static object GetData(object context, string path, Type type)
		{
			lock (s_sync)
			{
				XmlNode node = FindNode(path);
				if (node == null)
					return null;

				object value = ReadValue(node);
				return type.IsInstanceOfType(value) ? value : null;
			}
		}

		/// <summary>
		/// Reads the data at a path as an object of the type of a default value.
		/// </summary>
		/// <param name="context">The object that asks (not used to find the data).</param>
		/// <param name="path">The "/"-separated path.</param>
		/// <param name="defaultValue">Returned when there is no such data; its type is the type
		/// wanted (a string when it is null).</param>
		/// <returns>The data, or the default value.</returns>
		public static object GetData(object context, string path, object defaultValue)
		{
			Type type = (defaultValue == null) ? typeof(string) : defaultValue.GetType();
			object value = GetData(context, path, type);
			return (value == null) ? defaultValue : value;
		}

		#region Private detail

		/// <summary>
		/// The element or attribute at the path, or null.
		/// </summary>
		private static XmlNode FindNode(string path)
		{
			XmlDocument document = Document;
			if (document == null || document.DocumentElement == null || path == null)
				return null;

			string[] segments = path.Split(s_pathSeparator);
			XmlNode node = document.DocumentElement;
			for (int i = 0; i < segments.Length; i++)
			{
				string segment = segments[i];
				if (segment.Length == 0)
					continue;

				XmlElement element = node as XmlElement;
				if (element == null)
					return null;

				XmlNode next = FindChild(element, segment);
				// Only the last segment may name an attribute.
				if (next == null && i == segments.Length - 1)
					next = element.Attributes[segment];
				if (next == null)
					return null;

				node = next;
			}
			return node;
		}

		private static XmlElement FindChild(XmlElement element, string key)
		{
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement != null && KeyOf(childElement) == key)
					return childElement;
			}
			return null;
		}

		private static string KeyOf(XmlElement element)
		{
			XmlAttribute key = element.Attributes[s_keyAttributeName];
			return (key != null) ? key.Value : element.Name;
		}

		/// <summary>
		/// An attribute gives its value; an element with attributes or child elements a
		/// dictionary; any other element its text.
		/// </summary>
		private static object ReadValue(XmlNode node)
		{
			XmlElement element = node as XmlElement;
			if (element == null)
				return node.Value;

			Hashtable values = new Hashtable();
			foreach (XmlAttribute attribute in element.Attributes)
				values[attribute.Name] = attribute.Value;

			bool hasChildElements = false;
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement == null)
					continue;

				hasChildElements = true;
				values[KeyOf(childElement)] = ReadValue(childElement);
			}

			if (values.Count == 0 && !hasChildElements)
				return element.InnerText;

			return values;
		}

		/// <summary>
		/// The configuration file of the application domain, read on first use.
		/// </summary>
		private static XmlDocument Document
		{
			get
			{
				if (!s_documentRead)
				{
					s_documentRead = true;

					string fileName = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
					if (fileName != null && File.Exists(fileName))
					{
						try
						{
							XmlDocument document = new XmlDocument();
							document.Load(fileName);
							s_document = document;
						}
						catch (XmlException)
						{
							// A file that is not well-formed holds no data.
						}
					}
				}
				return s_document;
			}
		}

		#endregion
	}
}
