using System;
using System.ComponentModel;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary> ///  <para>Our base class for design-time descriptions needing names.</para>
	///  </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class NamedDefinition : Definition, ISequenceSerializable
	{
		/// <summary>Serialization: this item's name.</summary>
		protected const string s_nameOfName = "name";
		/// <summary>Serialization: this item's Type ident</summary>
		public const string TypeIdName = "type";
		/// <summary>Serialization: type name for the streaming context.</summary>
		private const string s_namedDefinitionDefaultName = "NamedDefinition";

		/// <summary>Serialization: format/version.</summary>
		private const int s_namedDefinitionSerializationVersion = 2;
		///The parent definition for this definition, cross reference back
		private NamedDefinition m_parent = null;

		/// <summary>
		/// Set through Name, which stores trimmed text and never null, though DeserializeAttributes
		/// assigns it directly.
		/// </summary>
		private string m_name = string.Empty;
		private string m_typeId;

		public NamedDefinition()
			: base()
		{
			m_serializedName = s_namedDefinitionDefaultName;
		}

		///Parent(returns the parent of this currently selected node)
		[
		Browsable(false),
		]
		public NamedDefinition Parent
		{
			get
			{
				return m_parent;
			}
			set
			{
				m_parent = value;
			}
		}

		/// <summary>
		///  Reference to the building structures for this sequence.
		/// </summary> 		///
		///
		[
		Browsable(false)
		]
		public SequenceDefinitionBuilder Builder
		{
			get
			{
				return SequenceDefinitionBuilder.GetBuilder(this);
			}
		}

		/// <summary> 		///  		<para>This sequence's name</para>
		///  	</summary>
		[Description( "Define a sequence-unique name for this element." )]
		public virtual string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				// A null value is stored as an empty string, and surrounding whitespace is removed
				// before the equality test and validation.
				string newName = string.Empty;
				if (value != null)
					newName = value.Trim();

				if (m_name == newName)
					return;

				// An invalid name throws here, before any undo action is recorded or the field is
				// changed.
				Validation.ValidateName(newName);

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, "Name"));

				m_name = newName;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> 		///  		<para>Get the scoped name for this element.</para>
		///  	</summary>
		public string FullName
		{
			get
			{
				// Property and flow-control definitions are scoped by their own name only.
				if (this is PropertyDefinition || this is FlowControlDefinition)
					return m_name;

				System.Text.StringBuilder builder = new System.Text.StringBuilder();

				builder.Append(m_name);

				NamedDefinition cur = Parent;

				while (cur != null)
				{
					//KLUDGE sort of, can't help it because we don't have a SequenceItemListDefinition, but need to have it there for serialziation issues, so skip it.
					if (cur is NamedItemList && cur.Name == "Items")
					{
						cur = cur.Parent;
						continue;
					}

					// Ancestors without names add nothing to the path and no extra dot.
					if (cur.Name != null && cur.Name.Length > 0)
					{
						if (builder.Length > 0)
							builder.Insert(0, '.');

						builder.Insert(0, cur.Name);
					}


					// The path stops after a property or flow-control ancestor, so names are never
					// qualified beyond it.
					if (cur is PropertyDefinition || cur is FlowControlDefinition)
						break;

					cur = cur.Parent;
				}

				return builder.ToString();
			}
		}

		/// <summary> 		///  		<para>This sequences type name.</para>
		///  	</summary>
		[Browsable(false),
		Description( "Define the full type name, including the namespace." ),
		DefaultValue( "" )]
		public virtual string TypeId
		{
			get
			{
				return m_typeId;
			}
			set
			{
				string newTypeId = string.Empty;
				if (value != null)
					newTypeId = value.Trim();

				if (m_typeId == newTypeId)
					return;

				Validation.ValidateTypeId(newTypeId);

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, "TypeId"));

				m_typeId = newTypeId;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> 		///  		<para>The kind of sequence content registered for this definition type and
		///     its type id, or null if none is found.</para>
		///  	</summary>
		[Browsable(false)]
		public virtual SequenceContentKind ContentKind
		{
			get
			{

				SequenceContentKind result = null;

				// Lookup failures are reported as null, the same result as when nothing is
				// registered.
				try
				{
					result = SequenceHost.FindSequenceContentKind(this.GetType().FullName,
					TypeId, string.Empty);
					return result;
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// The undo manager of the root sequence definition, if there is one;
		/// otherwise our own.
		/// </summary>
		///
		[
		Browsable(false),
		]
		public override UndoActionManager UndoActionManager
		{
			get
			{
				// The sequence definition itself owns the undo manager that the rest of the tree
				// shares.
				if (SequenceDefinitionBuilder.IsSequenceDefinition(this))
					return base.UndoActionManager;

				UndoActionManager retval = SequenceDefinitionBuilder.GetRootUndoActionManager(this);

				// A local manager is dropped, with Invalidate called on it, once a root manager is
				// available, so undo history does not split between the two.
				if (retval != null)
				{
					base.UndoActionManager = null;
					return (retval);
				}
				else
					return base.UndoActionManager;
			}
			set
			{
				SequenceDefinitionBuilder builder = Builder;

				// When a root sequence definition exists, the assigned manager is ignored and the
				// root's manager stays in use.
				if (builder == null || builder.GetRootSequenceDefinition() == null)
					base.UndoActionManager = value;
			}
		}

		/// <summary>
		/// Writes the name and type id of this definition.
		/// </summary> 		///
		/// <param name="serializer">the sequence serializer</param>
		///
		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(NamedDefinition).FullName, s_namedDefinitionSerializationVersion);

			// Name
			if (m_name != null && m_name.Length > 0)
				serializer.AddValue(s_nameOfName, m_name, true);

			// Type Id
			if (m_typeId != null && m_typeId.Length > 0)
				serializer.AddValue(TypeIdName, m_typeId, true);

			base.SerializeData(serializer);
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{
			// Check serialized object's version
			CheckVersion(serializer, s_namedDefinitionSerializationVersion, typeof(NamedDefinition).FullName);

			base.DeserializeData(serializer);
		}
		
		/// <summary>
		/// Reads the name and type id of this definition.
		/// </summary>
		/// <param name="serializer">The sequence Serializer object</param>
		/// 
		protected override void DeserializeAttributes
		   (SequenceSerializer serializer)
		{
			// Attributes are read from the empty namespace; the matching ClearNameSpace below must
			// run on every path.
			serializer.SetNameSpace(string.Empty);

			int readVersion = CheckVersion(serializer, s_namedDefinitionSerializationVersion, typeof(NamedDefinition).FullName);

			base.DeserializeAttributes(serializer);

			// Snag properties from Attribute namespace
			if (serializer.Contains(s_nameOfName))
				m_name = serializer.GetString(s_nameOfName);
			else
				m_name = string.Empty;

			if (serializer.Contains(TypeIdName))
				m_typeId = serializer.GetString(TypeIdName);

			// Version 1 data used the old namespace in type ids.
			if (readVersion == 1)
			{
				string oldNamespace = "Agilent.TMFramework.TMComponentModel.Sequencing";
				string newNamespace = "Agilent.TMFramework.Sequencing";

				//make sure that this typeId begins with the old type, then replace it with the new name
				if (m_typeId != null && m_typeId.IndexOf(oldNamespace) == 0)
					m_typeId = String.Format("{0}.{1}", newNamespace, m_typeId.Substring(oldNamespace.Length + 1));
			}

			serializer.ClearNameSpace(string.Empty);
		}

		public override ProblemList Validate()
		{
			ProblemList retval = base.Validate();

			// An empty name is not reported here, and an empty type id is skipped below in the
			// same way.
			if (m_name != null && m_name.Length > 0)
			{
				try
				{
					Validation.ValidateName(m_name);
				}
				catch (Exception e)
				{
					Problem problem = new ProblemExceptionWrapper(new ProblemLocation("Name", ProblemIdKind.Property), e);
					// The location hint gives the full scoped path, for example "Seq.Step1.Name".
					problem.LocationHint = FullName + ".Name";
					Problem.Add(ref retval, problem);
					
				}
			}

			if (m_typeId != null && m_typeId.Length > 0)
			{
				try
				{
					Validation.ValidateTypeId(m_typeId);
				}
				catch (Exception e)
				{
					Problem problem = new ProblemExceptionWrapper(new ProblemLocation("TypeId", ProblemIdKind.Property), e);
					problem.LocationHint = FullName + ".TypeId";
					Problem.Add(ref retval, problem);
				}
			}

			return retval;
		}
	}
}
