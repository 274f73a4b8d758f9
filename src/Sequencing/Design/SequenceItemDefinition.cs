using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// 	<summary>
	/// 		<para>Describe a particular type within the sequence.
	/// </para>
	/// 	</summary>
	///
	public class SequenceItemDefinition : NamedDefinition, ISequenceSerializable
	{
		private const string s_sequenceItemDefinitionDefaultName = "Item";
		/// <summary>Serialization: version for this class</summary>
		private const int s_sequenceItemDefinitionVersion = 2;
		/// <summary>Serialization: the reporting name for this item.</summary>
		private const string s_reportingNameName = "ReportingName";
		/// <summary>Serialization: this item's break status</summary>
		private const string s_breakName = "Break";
		/// <summary>Serialization: should item be executed</summary>
		private const string s_enabledName = "Enabled";
		/// <summary>Serialization: name for SequencedObject</summary>
		private const string s_sequencedObjectName = "SequencedObject";
		/// <summary>Serialization: name for Method</summary>
		private const string s_methodCallName = "MethodCall";
		/// <summary>Serialization: name for Property</summary>
		private const string s_propertyName = "Property";

		public SequenceItemDefinition( ) : base( )
		{
			m_serializedName = s_sequenceItemDefinitionDefaultName;
		}
		private string m_reportingName = string.Empty;

		private bool m_breakEnabled = false;
		
		private bool m_enabled = true;
		/// <summary>Private member to hold our host object name</summary>
		private string m_hostObject = string.Empty;
		private MethodCallDefinition m_methodCall = null;
		private NamedValueList m_properties = null;

		/// <summary>
		/// Set only by CreateItemRuntime; BreakEnabled passes changes on to it while it exists.
		/// </summary>
		private SequenceItemRuntime m_itemRuntime = null;

		public override string ToString()
		{
			if (m_methodCall == null)
				return string.Empty;
				
			return TruncateSummary(m_methodCall.ToString( ));
		}

		/// <summary> ///  <para>This sequence's name</para>
		///  </summary>
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// Special case: if the name is changing, we need to go fix up all our references
				if (base.Name != value)
				{
					// Store field full name
					string oldFullName = this.FullName;
					string oldName = base.Name;

					// Assign new value
					base.Name = value;

					// Reference updates must occur after the Name member
					// updates, and after setting full name and reference
					// name members. It's possible that in the middle of
					// updating all references of this field, we'll blow out
					// org tables and have to update full names, virtual names,
					// etc.
					if (Builder != null)
						Builder.UpdateSequenceItemReferences(this, oldFullName, oldName, value);
				}
			}
		}

		/// <summary> ///  <para>This sequence's reporting name</para>
		///  </summary>
		[Description( "Define the unique name for reporting results." ),
		DefaultValue( "" )]
		public string ReportingName
		{
			get
			{
				return m_reportingName;
			}
			set
			{
				if (m_reportingName == value)
					return;

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, s_reportingNameName));

				m_reportingName = value;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> ///  <para>This sequence's break status.</para>
		///  </summary>
		[Category( "Control" ),
		DefaultValue( false )]
		public bool BreakEnabled
		{
			get
			{
				return m_breakEnabled;
			}
			set
			{
				if (m_breakEnabled == value)
					return;

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, "BreakEnabled"));

				m_breakEnabled = value;

				// set it in the runtime, if it's around
				if (m_itemRuntime != null)
				{
					m_itemRuntime.BreakEnabled = value;
				
					// if we're running, breakpoint events are the recomended way of updating this (atomic events)
					if (m_itemRuntime.RuntimeRoot != null &&
						 m_itemRuntime.RuntimeRoot.IsExecuting( ))
					{
						// While the sequence is executing, no definition change event is raised;
						// only the runtime is updated.
						return;
					}
				}

				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> ///  <para>Whether this sequence item is executed.</para>
		///  </summary>
		[
		DefaultValue( true ),
		Category( "Control" ),
		]
		public bool Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				if (m_enabled == value)
					return;

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, s_enabledName));

				m_enabled = value;
				RaiseDefinitionChangeEvent();
			}
		}


		/// <summary>
		/// Indicate the name of the object containing a method.
		///
		/// This overload is in terms of a string.
		/// </summary> 		///
		[
		DefaultValue(""),
		Description("Define the name of the object containing the Method, if any."),
		Category("Call"),
		XmlElement("SequencedObject"),
		]
		public string HostObject
		{
			get
			{
				return m_hostObject;
			}

			set
			{
				string newHostObject = string.Empty;
				if (value != null)
					newHostObject = value.Trim();

				if (m_hostObject == newHostObject)
					return;

				ValidateHostObject(newHostObject);

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, "HostObject"));

				m_hostObject = newHostObject;
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> 		///  		<para>Store the Method call for this step..</para>
		///  	</summary>
		[Category( "Call" ),
		Description("Define the Method call this sequence item should make.")]
		public virtual MethodCallDefinition MethodCall
		{
			get
			{
					return m_methodCall;
			}
			set
			{
				// Equals decides whether anything changed, so a call that compares equal is
				// neither validated nor recorded for undo.
				if (m_methodCall == null && value == null)
					return;
				if (m_methodCall != null && m_methodCall.Equals(value))
					return;

				// Test the new method call object to make sure it's valid (throws if it's not valid)
				if (value != null)
				{
					// An invalid method call throws here, before undo is recorded or the old call
					// is detached.
					ProblemList problemList = value.Validate();
					if (problemList != null)
					{
						throw new ArgumentException(Validation.ProblemsDescription(problemList));
					}
				}

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, s_methodCallName));

				// Remove us as a model observer watching our old method call contents.
				if (m_methodCall != null)
					RemoveChangeMonitoredChild(m_methodCall);

				m_methodCall = value;

				// Add us as a model observer watching out method call contents.
				if (m_methodCall != null)
				{
					// Parent is set before change monitoring starts, so FullName and Builder
					// lookups from the new call see this item.
					m_methodCall.Parent = this;
					AddChangeMonitoredChild(m_methodCall);
				}
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> 		///  		<para>List of Property Overrides.</para>
		///  	</summary>
		[TypeConverter(typeof(ExpandableObjectConverter)),
		Category( "Call" ),
		Description("Define override values for HostObject Properties."),
		XmlElement("Property")]

		public NamedValueList Properties
		{
			get
			{
				return m_properties;
			}
			set
			{
				// The same early exit and checks are used as for MethodCall; ValidateProperties
				// throws on a bad list before any state changes.
				if (m_properties == null && value == null)
					return;
				if (m_properties != null && m_properties.Equals(value))
					return;

				// Validate the property list first.
				ValidateProperties(value);

				if (AllowUndo)
					RegisterUndoAction(new PropertyUndoAction(this, "Properties"));

				if (m_properties != null)
					m_properties.DefinitionChanged -= new DefinitionChangeEventHandler(OnChildChanged);

				m_properties = value;

				if (m_properties != null)
				{
					m_properties.Parent = this;
					m_properties.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				}
				RaiseDefinitionChangeEvent();
			}
		}

		/// <summary> 		///  		<para>The kind of sequence content registered for this item, looked up by
		///     its type id and, failing that, also by the type of its host object.</para>
		///  	</summary>
		[Browsable(false)]
		public override SequenceContentKind ContentKind
		{
			get
			{
				try
				{
					string typeId = TypeId;
					SequenceContentKind content = null;

					// An item without a type id is looked up as the plain SequenceItemRuntime
					// type.
					if (TypeId == null || TypeId.Length == 0)
						typeId = typeof(SequenceItemRuntime).FullName;

					content = SequenceHost.FindSequenceContentKind(this.GetType().FullName, typeId, 
					string.Empty);

					if (content != null)
						return (content);

					// The second lookup, keyed by the host object's type, is only tried when the
					// type id alone matches nothing.
					if (Builder != null)
					{
						Type hostObjectType = Builder.FindReferenceType(this, HostObject);

						if (hostObjectType != null)
							content = SequenceHost.FindSequenceContentKind(this.GetType().FullName, typeId,
						    hostObjectType.FullName);
					}
					return content;
				}
				catch
				{
					return null;
				}
			}
		}

		public virtual SequenceItemRuntime ItemRuntime
		{
			get
			{
				
				return m_itemRuntime;
			}
		}


		SequenceItemDefinition m_proposedPreviousItem;

		[Browsable(false)]
		public SequenceItemDefinition ProposedPreviousItem
		{
			get
			{
				
				return m_proposedPreviousItem;
			}
			set
			{
				m_proposedPreviousItem = value;
				
			}
		}
		
		public virtual SequenceItemRuntime CreateItemRuntime()
		{
			// safeguard
			m_itemRuntime = null;

			if (this.TypeId != null && this.TypeId.Length > 0)
			{
				// type passed is not null, try creating our runtime from it
				Type sequenceItemType = SequenceDefinition.GetType(this.TypeId);

				// type was returned and is the excpeted base type
				if (sequenceItemType != null && sequenceItemType.IsSubclassOf(typeof(SequenceItemRuntime)))
					m_itemRuntime = (SequenceItemRuntime)System.Activator.CreateInstance(sequenceItemType);
			}

			if (m_itemRuntime == null)
				m_itemRuntime = new SequenceItemRuntime();

			return m_itemRuntime;
		}

		/// <summary> 		///  		<para>Whether the method call no longer matches its method's signature
		///     but the method can still be found, so it can be updated.</para>
		///  	</summary>
		public virtual bool CanUpdateMethodCall()
		{
			// If there's no call target, then we can't do anything
			if (MethodCall == null)
				return false;

			Type t = SequenceDefinition.GetType(MethodCall.InterfaceId);
			try
			{
				MethodCallDefinition.ValidateMethodSignature(t, MethodCall);
				// If ValidateMethodSignature() doesn't throw, we're already there
				return false;
			}
			catch
			{
				// A method that is still found by name after the signature check fails means the
				// call can be rebuilt by UpdateMethodCall.
				if (MethodCallDefinition.GetMethodInfo(t, MethodCall.MethodName, null) != null)
					return true;
			}

			return false;
		}

		/// <summary> 		///  		<para>Replaces the method call with one built from the current method
		///     signature, keeping the values of parameters whose name and type are unchanged.</para>
		///  	</summary>
		public virtual bool UpdateMethodCall()
		{
			// There's no call target, then we can't do anything
			if (MethodCall == null || Builder == null)
				return false;

			try
			{
				// Find the signature
				Type t = SequenceDefinition.GetType(MethodCall.InterfaceId);
				MethodInfo method = MethodCallDefinition.GetMethodInfo(t, MethodCall.MethodName, null);

				MethodCallDefinition oldMethodCall = MethodCall;
				MethodCallDefinition newMethodCall = Builder.SequenceItem.CreateMethodCallDefinition(MethodCall.InterfaceId, method, method.ReturnType);

				foreach (NamedValue p in newMethodCall.Parameters)
				{
					NamedValue oldP = oldMethodCall.Parameters.Find(p.Name) as NamedValue;

					// Values are carried over only where both name and type id match; any other
					// parameter keeps the new default.
					if (oldP != null && oldP.TypeId == p.TypeId)
					{
						// Copy old value
						if (oldP.GetValue() == null || oldP.Kind == TextKind.NullValue)
							p.SetValue(null);
						else
							p.Text = oldP.Text;
					}
				}

				// Save new method call into sequence item
				MethodCall = newMethodCall;

				return true;

			}
			catch
			{
				return false;
			}
		}

		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(SequenceItemDefinition).FullName, s_sequenceItemDefinitionVersion);

			base.SerializeData(serializer);

			// Reporting name
			if (m_reportingName.Length > 0)
				serializer.AddValue(s_reportingNameName, m_reportingName, false);
			// Set break status emphasis true ( not default )
			if (m_breakEnabled)
				serializer.AddValue(s_breakName, m_breakEnabled, false);

			// Save off whether the sequence item is enabled
			if (!m_enabled)
				serializer.AddValue(s_enabledName, m_enabled, false);

			// Self explanitory
			serializer.AddValue(s_sequencedObjectName, m_hostObject, false);
			// Method Call Definition Object
			if (m_methodCall != null)
				serializer.AddValue(s_methodCallName, m_methodCall, false);

			// Property Call Definition Object
			if (m_properties != null)
			{
				foreach (NamedValue prop in m_properties)
					serializer.AddValue(s_propertyName, prop, false);
			}
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{
			// Check serialized object's version
			CheckVersion(serializer, s_sequenceItemDefinitionVersion, typeof(SequenceItemDefinition).FullName);

			base.DeserializeData(serializer);

			if (serializer.Contains(s_reportingNameName))
				m_reportingName = serializer.GetString(s_reportingNameName);
			
			if (serializer.Contains(s_breakName))
				m_breakEnabled = serializer.GetBoolean(s_breakName);

			if (serializer.Contains(s_enabledName))
				m_enabled = serializer.GetBoolean(s_enabledName);
			
			m_hostObject = serializer.GetString(s_sequencedObjectName);

			// Retrieve Method Version V2.03a+
			if (serializer.Contains("Callee"))
				m_methodCall = (MethodCallDefinition) serializer.GetValue("Callee", typeof(MethodCallDefinition));

			if (serializer.Contains(s_methodCallName))
				m_methodCall = (MethodCallDefinition) serializer.GetValue(s_methodCallName, typeof(MethodCallDefinition));

			// Add callbacks (hooks) to the method call
			if (m_methodCall != null)
			{
				m_methodCall.Parent = this;
				AddChangeMonitoredChild(m_methodCall);
			}

			// After loading, the property list is never null, even when the data holds no
			// properties.
			m_properties = new NamedValueList();
			m_properties.Parent = this;

			// Repeated "Property" entries are read in order until none remain, each GetValue
			// taking the next one.
			while (serializer.Contains(s_propertyName))
			{
				NamedValue prop = (NamedValue) serializer.GetValue(s_propertyName, typeof(NamedValue));
				m_properties.Add(prop);
			}

			m_properties.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
		}

		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			// Check serialized object's version
			CheckVersion(serializer, s_sequenceItemDefinitionVersion, typeof(SequenceItemDefinition).FullName);

			base.DeserializeAttributes(serializer);
		}

		public override ProblemList Validate()
		{
			ProblemList retval = base.Validate();

			try
			{
				ValidateHostObject(m_hostObject);
			}
			catch (Exception e)
			{
				Problem problem = new ProblemExceptionWrapper(new ProblemLocation("HostObject", ProblemIdKind.Property), e);
				problem.LocationHint = this.FullName + ".HostObject";
				Problem.Add(ref retval, problem);
			}

			try
			{
				ValidateProperties(m_properties);
			}
			catch (Exception e)
			{
				Problem problem = new ProblemExceptionWrapper(new ProblemLocation("Properties", ProblemIdKind.Property), e);
				problem.LocationHint = this.FullName + ".Properties";
				Problem.Add(ref retval, problem);
			}
			
			if (m_methodCall != null)
				ProblemList.Merge(ref retval, m_methodCall.Validate(), SequenceItemDefinition.s_methodCallName );

			return retval;
		}

		/// <summary> 		///  		<para>Validate the host object and each entry of the Property collection.</para>
		///  	</summary>
		private void ValidateProperties(NamedValueList properties)
		{
			// An empty list passes without checking the host object.
			if (properties == null || properties.Count == 0)
				return;

			// A detached item, one with no Parent, has its properties accepted without validation.
			if (Parent != null)
			{
				ValidateHostObject(m_hostObject);

				ProblemList problemList = null;
				for (int i = 0; i < properties.Count; i ++)
				{
					NamedValue value = properties[ i ];

					// Problems from all entries are gathered, each tagged with its index, before a
					// single exception is thrown.
					ProblemList.Merge(ref problemList, value.Validate(), "Properties", i);
				}

				// Test the new method call object to make sure it's valid (throws if it's not valid)
				if (problemList != null)
				{
					throw new ArgumentException(Validation.ProblemsDescription(problemList));
				}
			}
		}

		private void ValidateHostObject(string hostObjectName)
		{
			// Reference checks run only when both this item and its builder allow them and a host
			// object name is given.
			if (AllowReferenceValidation &&
			   Builder != null && Builder.AllowReferenceValidation &&
				 hostObjectName != null && hostObjectName.Length > 0)
			{
				NamedDefinition hostObjectDef = Builder.FindReferenceHostObjectDefinition(this, hostObjectName);

				if (hostObjectDef == null)
				{
					throw new ArgumentException(Sequencing.Design.SR.GetString("ReferenceNotFound",
					hostObjectName));
				}

				// The type check is skipped when the host's type id already equals the call's
				// interface id.
				if (this.MethodCall != null && hostObjectDef.TypeId != this.MethodCall.InterfaceId)
				{
					Type hostObjectType = Builder.FindReferenceType(this, hostObjectName);

					if (hostObjectType == null)
					{
						throw new ArgumentException(Sequencing.Design.SR.GetString("HostObjectNotFound",
							hostObjectName));
					}
					else if (hostObjectType.FullName != MethodCall.InterfaceId && hostObjectType.GetInterface(MethodCall.InterfaceId, false) == null)
					{
						throw new ArgumentException(Sequencing.Design.SR.GetString("InterfaceNotFoundOnObject",
							(object)MethodCall.InterfaceId, (object)hostObjectName));
					}
				}
			}
		}
	}
}
