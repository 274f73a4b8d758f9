using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// 	<summary>
	///  		<para>Our base type for design-time descriptions of sequence content.</para>
	/// 	</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Definition : System.MarshalByRefObject, ISequenceSerializable, IUndo, IValidatable
	{
		/// <summary>
		/// Summaries longer than this are cut so the result is exactly this many characters, for
		/// example a 2500 character summary becomes its first 1996 characters plus "...".
		/// </summary>
		private const int c_summaryMax = 2000;
		/// <summary>Serialization: type name for the streaming context.</summary>
		private const string s_definitionDefaultName = "Definition";
		/// <summary>Serialization: this item's comment.</summary>
		private const string s_commentName = "Comment";
		/// <summary>Serialization: format/version.</summary>
		private const int s_definitionSerializationVersion = 2;
		/// <summary>
		/// Created lazily by the UndoActionManager getter, so a definition that never records undo
		/// never allocates one.
		/// </summary>
		private UndoActionManager m_undoActionManager = null;
		/// <summary>
		/// Static, so it is shared by every definition in the process rather than kept per
		/// instance.
		/// </summary>
		protected static bool s_newerDataVersionRead = false;
		protected string m_serializedName;
		/// <summary>
		/// Set only while SetObjectData runs, and always cleared again by its finally block.
		/// </summary>
		protected bool m_deserializing = false;

		private event DefinitionChangeEventHandler m_definitionChanged;

		public Definition()
		{
			m_serializedName = s_definitionDefaultName;
		}

		private string m_comment = string.Empty;
		private bool m_allowUndo = true;
		private bool m_allowReferenceValidation = true;

		protected string TruncateSummary(string summary)
		{
			if (summary == null)
				summary = string.Empty;

			// A null summary has already become empty here, so only the length check can shorten
			// the text.
			if (summary.Length > c_summaryMax)
				summary = summary.Substring(0, (c_summaryMax - 4)) + "...";

			return summary;
		}
		/// <summary> 		///  		<para>Force this sequence definition to always live (never retire due to
		///     Singleton.Lifetime)
		/// 			</para>
		///  	</summary>
		public override object InitializeLifetimeService()
		{
			// Make always live till client / server app exits.
			// Never retire.
			return null;
		}

		/// <summary> 		///  		<para>The comment attached to this definition.</para>
		///  	</summary>
		public virtual string Comment
		{
			get
			{
				return m_comment;
			}
			set
			{
				// Assigning the same value records no undo action and raises no change event.
				if (m_comment != value)
				{
					// The undo action is registered before the field changes so that it can
					// capture the old comment.
					if (AllowUndo)
						RegisterUndoAction(new PropertyUndoAction(this, s_commentName));
					m_comment = value;
					RaiseDefinitionChangeEvent();
				}
			}
		}

		[
		Browsable(false),
		]
		public virtual UndoActionManager UndoActionManager
		{
			get
			{
				// The getter never returns null, because a fresh manager is created on first use.
				if (m_undoActionManager == null)
					m_undoActionManager = new UndoActionManager();

				return m_undoActionManager;
			}
			set
			{
				// A manager that is being replaced is invalidated, so nothing can still undo
				// through it after the swap.
				if (value != m_undoActionManager && m_undoActionManager != null)
					m_undoActionManager.Invalidate();

				m_undoActionManager = value;
			}
		}


		[
		Browsable(false),
		]
		internal bool AllowUndo
		{
			get
			{
				return m_allowUndo;
			}

			set
			{
				m_allowUndo = value;
			}
		}

		/// <summary>
		/// Actions that are refused are invalidated rather than dropped; a null action reaches
		/// Invalidate on the else branch.
		/// </summary>
		protected void RegisterUndoAction(UndoAction action)
		{
			if (AllowUndo && action != null && action.CanUndo)
				UndoActionManager.RegisterUndoAction(action);
			else
				action.Invalidate();
		}

		[
		Browsable(false),
		]
		public string SerializedName
		{
			get
			{
				return m_serializedName;
			}
			set
			{
				m_serializedName = value;
			}
		}

		protected virtual void SerializeData(SequenceSerializer serializer)
		{
			// The version is set before any values are added, which lets readers call CheckVersion
			// on this type's data.
			serializer.SetDataVersion(typeof(Definition).FullName, s_definitionSerializationVersion);

			// An empty comment is not written, and DeserializeData keeps the existing value when
			// the key is absent.
			if (m_comment != string.Empty && m_comment != null)
				serializer.AddValue(s_commentName, m_comment, false);
		}

		protected virtual void DeserializeData(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_definitionSerializationVersion, typeof(Definition).FullName);

			if (serializer.Contains(s_commentName))
				m_comment = serializer.GetString(s_commentName);
		}

		/// <summary>
		/// Reads the attributes of this definition.
		/// </summary> 		///
		/// <param name="serializer">The sequence Serializer object</param>
		///
		protected virtual void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_definitionSerializationVersion, typeof(Definition).FullName);
		}

		/// <summary>
		/// Checks to see if the version that we have in our serialization object is known,
		/// i.e. not newer than the version number we're looking for.
		/// </summary> 		///
		/// <param name="serializer">The sequence Serializer object</param>
		/// <param name="expectedVersion">The highest version number supported for your call</param>
		/// <param name="typeId">The type whose data version is checked</param>
		/// <returns>returns the version of the data format read</returns>
		///
		protected int CheckVersion(SequenceSerializer serializer, int expectedVersion, string typeId)
		{
			int readVersion = serializer.GetDataVersion(typeId);

			// Returns the version that was read, so callers can convert older formats, as
			// NamedDefinition does for version 1.
			if (readVersion == -1)
				throw new ArgumentException(SR.GetString("DataVersionUnrecognized", readVersion, typeId));

			// Older or equal versions are accepted; newer data, or data with no version for this
			// type, throws ArgumentException.
			if (readVersion <= expectedVersion)
				return readVersion;
			else
				throw new ArgumentException(SR.GetString("DataVersionUnrecognized", readVersion, typeId));
		}

		/// <summary>
		/// Writes this definition.
		/// </summary> 		///
		/// <param name="serializer">the sequence serializer</param>
		/// <param name="context">the streaming context for this serialization</param>
		///
		public void GetObjectData(SequenceSerializer serializer, StreamingContext context)
		{
			// Prepare our construction namespace for deserialization
			serializer.StartAddValue(m_serializedName);
			// Have our Definition base implementation serialize the rest
			SerializeData(serializer);

			// Close out our serialization namespace
			serializer.StopAddValue(m_serializedName);
		}

		/// <summary>
		/// Reads this definition.
		/// </summary> 		///
		/// <param name="serializer">the sequence serializer</param>
		/// <param name="context">the streaming context for this serialization</param>
		///
		public void SetObjectData(SequenceSerializer serializer, StreamingContext context)
		{
			// Attributes are read before the value namespace is opened, so names and type ids are
			// already in place when the rest of the data loads.
			try
			{
				// Set flag to prevent change signals prior to deserialization complete
				m_deserializing = true;
				DeserializeAttributes(serializer);

				// Prepare our construction namespace for deserialization
				serializer.StartGetValue(m_serializedName);
				// Deserialize rest of Definition
				DeserializeData(serializer);

				// Close out construction namespace
				serializer.StopGetValue(m_serializedName);
			}
			finally
			{
				// Clear flag to allow change signals after deserialization complete
				m_deserializing = false;
			}
		}

		// Any child that has us as a model will have this called
		public virtual void OnChildChanged(object sender, DefinitionChangeEventArgs data)
		{
			// With no listeners there is no need to translate the child's change and pass it on.
			if (m_definitionChanged != null)
			{
				ChangeCode childChangeCode = data.ChangeCode;

				// a property change of a child is a child change at our level
				if (childChangeCode == ChangeCode.PropertyChange)
					childChangeCode = ChangeCode.ChildChange;

				// The event keeps the child that actually changed, so listeners higher up can find
				// the changed definition.
				RaiseDefinitionChangeEvent(childChangeCode, data.DefinitionChanged);
			}
		}

		/// <summary> 		///  		<para>Watch the given child for changes and signal that it was added.</para>
		///  	</summary>
		///
		protected void AddChangeMonitoredChild(Definition child)
		{
			// Subscribing happens before the add event is raised, so any change the child reports
			// in response is also passed up.
			RegisterForChildChanges(child);

			if (m_definitionChanged != null)
				m_definitionChanged(this, new DefinitionChangeEventArgs(child, ChangeCode.ChildAdd));

		}

		protected void RemoveChangeMonitoredChild(Definition child)
		{
			// Unsubscribing comes first, so a later change from the removed child no longer
			// reaches this definition.
			UnregisterForChildChanges(child);

			if (m_definitionChanged != null)
				m_definitionChanged(this, new DefinitionChangeEventArgs(child, ChangeCode.ChildRemove));
		}

		private void RegisterForChildChanges(Definition child)
		{
			// Handlers attach to the child's private event field directly, which skips any
			// override of the public DefinitionChanged accessors.
			child.m_definitionChanged += new DefinitionChangeEventHandler(this.OnChildChanged);
		}
		private void UnregisterForChildChanges(Definition child)
		{
			child.m_definitionChanged -= new DefinitionChangeEventHandler(this.OnChildChanged);
		}

		protected virtual void RaiseDefinitionChangeEvent()
		{
			// Changes to this definition's own properties are reported as ChildChange with itself
			// as the subject.
			RaiseDefinitionChangeEvent(ChangeCode.ChildChange, this);
		}

		protected void RaiseDefinitionChangeEvent(ChangeCode change, Definition child)
		{
			if (m_definitionChanged != null && !m_deserializing)
				m_definitionChanged(this, new DefinitionChangeEventArgs(child, change));
		}

		/// <summary> 		///  		<para>We signal when our content has changed in some fashion, such as
		/// property changes and children being added, removed or changed.</para>
		/// 		</summary>
		public event DefinitionChangeEventHandler DefinitionChanged
		{
			add
			{
				m_definitionChanged += value;
			}

			remove
			{
				m_definitionChanged -= value;
			}
		}


		public virtual ProblemList Validate()
		{
			// The base type reports no problems; a null list means nothing was found.
			return null;
		}

		[
		Browsable(false)
		]
		public bool AllowReferenceValidation
		{
			get
			{
				return m_allowReferenceValidation;
			}
			set
			{
				m_allowReferenceValidation = value;
			}
		}
	}
}
