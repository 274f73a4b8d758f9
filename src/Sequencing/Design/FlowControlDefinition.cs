namespace Agilent.TMFramework.Sequencing.Design
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
    using System.Xml.Serialization;

	using Agilent.TMFramework.ComponentModel;
	using Agilent.TMFramework.Configuration;
	using Agilent.TMFramework.Sequencing;

	/// <summary>
	/// This class contains a descripition of a Flow Control used in a test sequence.
	/// </summary>
	public class FlowControlDefinition : NamedDefinition, ISequenceSerializable
	{
		private const string s_flowControlDefinitionDefaultName = "FlowControl";
		/// <summary>
		/// This is written as the data version on save and passed to CheckVersion on load; raise it
		/// whenever the saved layout changes.
		/// </summary>
		private const int s_flowControlDefinitionVersion = 3;

		// obsolete attributes to skip
		private const string s_stopOnFailName = "StopOnFailCount";
		private const string s_logLevelName = "LogLevel";
		private const string s_reportingLevelName = "ReportingLevel";

		private const string s_runPolicyName = "RunPolicy";
		private const string s_reportingName = "ReportingName";
		private const string s_itemListName = "ItemList";
		private const string s_useName = "use";
		private const string s_flowControlItemListNames = "FlowControlItemListNames";

		private NamedItemList[] m_itemLists;
		private string m_runPolicy = string.Empty;
		private string m_reportingName;
		private FlowControlUse m_use = FlowControlUse.Inline;

		/// <summary>
		/// Constructor
		/// </summary>
		public FlowControlDefinition()
		{
			this.m_serializedName = s_flowControlDefinitionDefaultName;
			this.m_use = FlowControlUse.Inline;
		}
		/// <summary>
		/// Returns a friendly string representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string ret = s_flowControlDefinitionDefaultName;
			if (this.ReportingName != null && this.ReportingName.Length > 0)
				ret = this.ReportingName;
			else if (this.Name != null && this.Name.Length > 0)
				ret = this.Name;
			ret += "; Policy = ";
			if (this.RunPolicy != null && this.RunPolicy.Length > 0)
				ret += this.RunPolicy;
			else
				ret += "<default>";

			int numItems = 0;
			if (this.ItemLists != null)
			{
				foreach (NamedItemList list in this.ItemLists)
				{
					numItems += list.Items.Count;
				}
			}
			ret += "; "+numItems.ToString()+" items";

			return TruncateSummary(ret);
		}
		/// <summary>
		/// This gets or sets the name used to identify the sequence.
		/// When the name is changed, all references to the name are updated.
		/// </summary>
		public override string Name
		{
			get 
			{
				return base.Name;
			}
			set
			{
				// Localized names and references are updated only on a real change, and the old
				// full name is captured before base.Name changes it.
				if (base.Name != value)
				{
                    string oldFullName = this.FullName;
					string oldName = base.Name;
					base.Name = value;
                    SequenceDefinitionBuilder builder = this.Builder;
                    if (builder != null)
                    {
                        builder.UpdateLocalizedNames(oldFullName, this.FullName);
                        builder.UpdateReferenceNames(this, oldFullName, oldName, value);
                    }
				}
			}
		}

		/// <summary>
		/// This gets or sets the run policy used.
		/// </summary>
		[
		Browsable(false)
		]
		public string RunPolicy
		{
			get { return this.m_runPolicy; }
			set
			{
				if (this.m_runPolicy == value)
					return;
				// The policy is validated before the undo action is registered and before the
				// field changes, so a rejected policy throws and leaves no trace in the undo
				// history or the stored value.
				this.ValidatePolicy(value);
				if (this.AllowUndo)
					UndoActionManager.RegisterUndoAction(new PropertyUndoAction(this, s_runPolicyName));
				this.m_runPolicy = value;
				this.RaiseDefinitionChangeEvent();
			}
		}
		/// <summary>
		/// Defines the string used for this flow control name in reporting results.
		/// This is only used if there are name conflicts.
		/// </summary>
		[
		Description("Define the unique name for reporting results."),
		DefaultValue(typeof(string), "")
		]
		public string ReportingName
		{
			get { return this.m_reportingName; }
			set
			{
				if (this.m_reportingName == value)
					return;
				if (this.AllowUndo)
                    this.RegisterUndoAction(new PropertyUndoAction(this, s_reportingName));
				this.m_reportingName = value;
				this.RaiseDefinitionChangeEvent();
			}
		}
		/// <summary>
		/// Set of ItemLists with this flow control definition
		/// </summary>
		[
		Browsable(false),
		XmlElement("ItemList")
		]
		public NamedItemList[] ItemLists
		{
			get { return this.m_itemLists;}
			set
			{
				if (this.m_itemLists == null && value == null)
					return;
				// Equals on an array compares references, so assigning a new array with the same
				// contents still records an undo step and raises a change event.
				if (this.m_itemLists != null && this.m_itemLists.Equals(value))
					return;
				if (this.AllowUndo)
                    this.RegisterUndoAction(new PropertyUndoAction(this, "ItemLists"));
				this.m_itemLists = value;
				this.RaiseDefinitionChangeEvent();
			}
		}
		/// <summary>
		/// Defines how the use of a flow control.
		/// </summary>
		[
		Browsable(false),
		DefaultValue(FlowControlUse.Inline)
		]
		public FlowControlUse Use
		{
			get { return this.m_use; }
			set { this.m_use = value; }
		}

		/// <summary>
		/// This creates a specific Flow Control Item List from a Flow Control's Item List Names.
		/// </summary>
		/// <param name="flowcontrolTypeId"></param>
		public void BuildItemLists(string flowcontrolTypeId)
		{
			this.TypeId = flowcontrolTypeId;
            Type flowcontrolType = SequenceDefinition.GetType(flowcontrolTypeId);
            if (flowcontrolType == null)
				return;
            // The result of this call is discarded; the property lookup below is what supplies the
            // list names.
            flowcontrolType.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            PropertyInfo pi = flowcontrolType.GetProperty(s_flowControlItemListNames, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            if (pi == null)
                return;
            // The flow control type exposes its list names through a public static property,
            // possibly inherited, named FlowControlItemListNames. One empty, change-monitored item
            // list is created for each name, in that order.
            string[] names = (string[])pi.GetValue(null, new object[0]);
            if (names == null)
                return;
            this.ItemLists = new NamedItemList[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                NamedItemList nil = new NamedItemList();
                this.ItemLists[i] = nil;
                this.AddChangeMonitoredChild(nil);
                this.ItemLists[i].Parent = this;
                this.ItemLists[i].Name = name;
                this.ItemLists[i].Items = new ItemList();
            }
		}
		/// <summary>
		/// This creates an actual Flow Control object from this FlowControlDefinition
		/// </summary>
		/// <returns></returns>
		public virtual Agilent.TMFramework.Sequencing.FlowControl CreateFlowControl()
		{
            Type flowcontrolType = SequenceDefinition.GetType(this.TypeId);
            if (flowcontrolType == null)
                throw new ArgumentException(SR.GetString("FlowControlNotFound", this.TypeId));
            Agilent.TMFramework.Sequencing.FlowControl fc = Activator.CreateInstance(flowcontrolType) as Agilent.TMFramework.Sequencing.FlowControl;
			// An empty policy leaves the flow control's own default in place, which matches the
			// "<default>" label in ToString.
			if (this.RunPolicy != String.Empty)
				fc.RunPolicy = this.RunPolicy;
			return fc;
		}

		/// <summary>
		/// This method serializes the data for this object.
		/// </summary>
        protected override void SerializeData(SequenceSerializer serializer)
        {
			serializer.SetDataVersion(typeof(FlowControlDefinition).FullName, s_flowControlDefinitionVersion);

			// Use is written only when it differs from Inline, its default value;
			// DeserializeAttributes reads it back when present.
			if (this.m_use != FlowControlUse.Inline)
				serializer.AddValue(s_useName, this.m_use, true);

			base.SerializeData(serializer);

			if (this.m_runPolicy != String.Empty)
				serializer.AddValue(s_runPolicyName, this.m_runPolicy, false);
			if (this.m_reportingName != null && this.m_reportingName.Length > 0)
				serializer.AddValue(s_reportingName, this.m_reportingName, false);

			if (this.m_itemLists != null)
			{
				foreach (NamedItemList il in this.m_itemLists)
				{
					serializer.AddValue(s_itemListName, il, false);
				}
			}
        }

		/// <summary>
		/// This method deserializes the data for this object.
		/// </summary>
        protected override void DeserializeData(SequenceSerializer serializer)
        {
			CheckVersion(serializer, s_flowControlDefinitionVersion, typeof(FlowControlDefinition).FullName);

			base.DeserializeData(serializer);

			// Ignored because obsolete
			if (serializer.Contains(s_stopOnFailName))
				serializer.GetInt32(s_stopOnFailName);
			if (serializer.Contains(s_logLevelName))
				serializer.GetValue(s_logLevelName, typeof(OutputLevel));
			if (serializer.Contains(s_reportingLevelName))
				serializer.GetValue(s_reportingLevelName, typeof(OutputLevel));
			
			if (serializer.Contains(s_runPolicyName))
				this.m_runPolicy = serializer.GetString(s_runPolicyName);
			if (serializer.Contains(s_reportingName))
				this.m_reportingName = serializer.GetString(s_reportingName);

			// The array grows by one slot for each list read. A definition with no saved
			// lists ends up with an empty array.
			int capacity = 0;
			int index = 0;
			this.m_itemLists = new NamedItemList[capacity];

            while (serializer.Contains(s_itemListName))
			{
				NamedItemList il = (NamedItemList)serializer.GetValue(s_itemListName, typeof(NamedItemList));
				il.Parent = this;
				if (index >= capacity)
				{
					capacity += 1;
					NamedItemList[] largerList = new NamedItemList[capacity];
					for (int i = 0; i < this.m_itemLists.Length; i++)
					{
						largerList[i] = this.m_itemLists[i];
					}
					this.m_itemLists = largerList;
				}
				// A child already held at this index stops being monitored before the loaded list
				// takes its place, so it is never monitored twice.
				if (this.m_itemLists[index] != null)
					this.RemoveChangeMonitoredChild(this.m_itemLists[index]);
				this.m_itemLists[index++] = il;
				this.AddChangeMonitoredChild(il);
			}
		}
		
		/// <summary>
        /// This method deserializes partial data for this object.
		/// </summary>
		/// <param name="serializer"></param>
        protected override void DeserializeAttributes(SequenceSerializer serializer)
        {
			CheckVersion(serializer, s_flowControlDefinitionVersion, typeof(FlowControlDefinition).FullName);

			if (serializer.Contains(s_useName))
				this.m_use = (FlowControlUse)serializer.GetValue(s_useName, typeof(FlowControlUse));

			base.DeserializeAttributes(serializer);
		}
		/// <summary>
		/// This method is called by the core sequence architecture to
		/// validate this definition, its item lists and its run policy.
		/// </summary>
		public override ProblemList Validate()
		{
			ProblemList problems = base.Validate();
			if (this.m_itemLists != null)
			{
				for (int i = 0; i < this.m_itemLists.Length; i++)
				{
					NamedItemList list = this.m_itemLists[i];
					ProblemList.Merge(ref problems, list.Validate(), "ItemLists", i);
				}
			}
			// Policy errors are turned into a problem on the RunPolicy property instead of being
			// thrown, so validation still returns every problem it found.
			try
			{
				this.ValidatePolicy(this.RunPolicy);
			}
			catch (Exception x)
			{
                Problem.Add(ref problems, new ProblemExceptionWrapper(new ProblemLocation(s_runPolicyName, ProblemIdKind.Property), x));
			}
			return problems;
		}
		private void ValidatePolicy(string policy)
		{
			if (policy == string.Empty)
				return;
			// A policy is accepted when a PolicyOverride can be built from it and reset without
			// throwing; the empty string skips this check.
			PolicyOverride po = new PolicyOverride(policy, false);
			po.Reset();
		}
	}
}
