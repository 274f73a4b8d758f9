/*
 * Holds a named, ordered list of sequence items and an optional reporting name, and forwards the
 * list's change events as its own. Items can be added, inserted and removed by index, or replaced
 * as a whole through the Items setter, which first checks every item and never leaves the list
 * null. Serialization writes each item as an Item element. Reading picks each item's definition
 * type from its xs:type by matching it against the registered content kinds, with flow-control
 * items mapped directly. Validate merges each item's problems under an Items index.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ResultsManagement;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// An object that holds a snippet of sequence code.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	[XmlTypeAttribute(Namespace = "urn:Agilent.TMFramework.Sequencing:Sequence-1")]
	public class NamedItemList : NamedDefinition, ISequenceSerializable
	{
		private const string s_itemListDefinitionDefaultName = "ItemList";
		private const int s_itemListDefinitionVersion = 1;
		private const string s_itemDefinitionName = "Item";
		private const string s_xmlTypeIdName = "type";
		private const string s_reportingName = "ReportingName";

		private string m_reportingName;
		/// <summary>
		/// Never null: created in the constructor, and replaced by an empty list when Items is set
		/// to null.
		/// </summary>
		private ItemList m_items;

		public NamedItemList()
		{
			m_serializedName = s_itemListDefinitionDefaultName;
			m_items = new ItemList();
			m_items.Parent = this;
			// Subscribing here lets edits to the initial list surface as changes of this object.
			m_items.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
		}

		[ 
			System.ComponentModel.DefaultValue(""),
			System.ComponentModel.Description("Define the unique name for reporting results.")
		]
		public string ReportingName
		{
			get
			{
				return m_reportingName;
			}
			set 
			{
				// No checking is applied; an unchanged value returns without an undo action or
				// change event.
				if (m_reportingName == value)
				{
					return;
				}
				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, s_reportingName));
				}
				m_reportingName = value;
				RaiseDefinitionChangeEvent();
			}
		}

		[
			XmlElement(s_itemDefinitionName),
			System.ComponentModel.Browsable(false)
		]
		public ItemList Items
		{
			get
			{
				return m_items;
			}
			set 
			{
				if (m_items == null && value == null)
				{
					return;
				}
				if (m_items != null && m_items.Equals(value))
				{
					return;
				}
				if (value != null)
				{
					// Validate content of each item.
					ProblemList problems = null;
					// Gathers every item's problems first and throws them together as one
					// ArgumentException, so an invalid list leaves the old list in place.
					for (int i=0; i<value.Count; i++)
					{
						SequenceItemDefinition item = value[i];
						ProblemList.Merge(
							ref problems, 
							item.Validate(),
							"Items",
							i);
					}
					if (problems != null)
					{
						throw new ArgumentException(Validation.ProblemsDescription(problems));
					}
				}
				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, "Items"));
				}
				if (m_items != null)
				{
					m_items.DefinitionChanged -= new DefinitionChangeEventHandler(OnChildChanged);
				}
				if (value == null)
				{
					m_items = new ItemList();
				}
				else
				{
					m_items = value;
				}
				// Parent and the change subscription move to the new list so that its edits
				// surface here.
				m_items.Parent = this;
				m_items.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				RaiseDefinitionChangeEvent();
			}
		}


		#region Building

		/// <summary>
		/// Add, insert and remove go straight to the list, with no checking at this level.
		/// </summary>
		public void AddItem(SequenceItemDefinition itemDefinition)
		{
			m_items.Add(itemDefinition);
		}

		public void InsertItem(SequenceItemDefinition itemDefinition, int itemIndex)
		{
			m_items.Insert(itemIndex, itemDefinition);
		}

		public SequenceItemDefinition RemoveItem(int itemIndex)
		{
			SequenceItemDefinition item = m_items[itemIndex];
			m_items.RemoveAt(itemIndex);
			return item;
		}

		public void DeleteItem(int itemIndex)
		{
			RemoveItem(itemIndex);
		}

		public void DeleteAllItems()
		{
			// Deletes from the last index down, so each removal never shifts an index still to be
			// visited.
			for (int i = m_items.Count - 1; i >= 0; --i)
			{
				DeleteItem(i);
			}
		}
		#endregion


		#region Serialization (ISequenceSerializable)
		protected override void SerializeData(SequenceSerializer serializer)
		{			
			serializer.SetDataVersion(typeof(NamedItemList).FullName, s_itemListDefinitionVersion);
			base.SerializeData(serializer);

			// The reporting name is written only when it is non-empty; items follow in list order.
			if (m_reportingName != null && m_reportingName.Length > 0)
			{
				serializer.AddValue(s_reportingName, m_reportingName, false);
			}

			foreach (SequenceItemDefinition item in m_items)
			{
				serializer.AddValue(s_itemDefinitionName, item, false);
			}
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{			
			CheckVersion(serializer, s_itemListDefinitionVersion, typeof(NamedItemList).FullName);
            		
			base.DeserializeData(serializer);
			
			if (serializer.Contains(s_reportingName))
			{
				m_reportingName = serializer.GetString(s_reportingName);
			}

			// Undo is switched off while the loaded items are added and switched on again
			// afterwards, so loading is not recorded as edits.
			m_items.AllowUndo = false;
			while (serializer.Contains(s_itemDefinitionName))
			{
				// Used when an item has no xs:type attribute.
				string itemTypeId = typeof(SequenceItemDefinition).FullName;
				if (serializer.Contains("xs:type"))
				{
					string itemXmlTypeId = serializer.GetString("xs:type");
					itemTypeId = ConvertXmlTypeToDefinitionTypeId(serializer, itemXmlTypeId);
					// An empty result means no content kind matched, and reading stops with the
					// item's name and the reader position.
					if (itemTypeId.Length == 0)
					{
						// Unrecognized content type.
						throw new SerializationException(SR.GetString("XmlElementReadError", 
							string.Format("Item({0})", 
							serializer.GetString(s_nameOfName)), 
							serializer.ReaderLineNumber, serializer.ReaderLinePosition));
					}
				}

				AddItem((SequenceItemDefinition)serializer.GetValue(s_itemDefinitionName, 
					SequenceDefinition.GetType(itemTypeId)));
			}
			m_items.AllowUndo = true;
		}

		/// <summary>
		/// Maps "tm:FlowControlItem" directly. Otherwise it reads xs:type from the serializer again
		/// and returns the DefinitionTypeId of the first content kind whose non-empty XmlTypeId
		/// occurs anywhere in that text, or an empty string. Because this is a substring match, the
		/// order of SequenceContentKinds decides when several kinds match.
		/// </summary>
		private string ConvertXmlTypeToDefinitionTypeId(SequenceSerializer serializer, string xmlTypeName)
		{
			// Flow controls don't have a separate namespace of their own.
			if (xmlTypeName == "tm:FlowControlItem")
			{
				return typeof(FlowControlItemDefinition).FullName;
			}

			// Look up each content namespace and compare it to the xmlTypeId of the node we're
			// interpreting.  If they match, we use the corresponding definition typeId in our object
			// data model.
			string itemTypeId = string.Empty;
			string itemXmlTypeName = serializer.GetString("xs:type");
			foreach (SequenceContentKind kind in SequenceHost.SequenceContentKinds)
			{
				if (kind.XmlTypeId.Length > 0 && itemXmlTypeName.IndexOf(kind.XmlTypeId) >= 0)
				{
					itemTypeId = kind.DefinitionTypeId;
					break;
				}
			}
			return itemTypeId;
		}

		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{			
			CheckVersion(serializer, s_itemListDefinitionVersion, typeof(NamedItemList).FullName);
            		
			base.DeserializeAttributes(serializer);
		}
		#endregion

		
		public override ProblemList Validate()
		{
			ProblemList problems = base.Validate();

			// Prefixes each item's problems with "Items" and its index, so a problem can be traced
			// to its position.
			for (int i=0; i<m_items.Count; i++)
			{
				SequenceItemDefinition item = m_items[i];
				ProblemList.Merge(
					ref problems, 
					item.Validate(),
					"Items",
					i);
			}

			return problems;
		}

	}
}
