using System;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>This class provides the methods for finding, adding and removing 
	/// flow controls to a SequenceDefinition object.</summary>
	public class FlowControlDefinitionBuilder : MarshalByRefObject
	{
		/// <summary>
		/// All methods work on this sequence's flow control list; a null root makes them no-ops.
		/// </summary>
		private SequenceDefinition m_root;	/// <summary>This SequenceDefinition contains the flow controls that this
											/// class operates on</summary>

		/// <summary>Default constructor</summary>
		/// <param name="root">The SequenceDefinition that contains the flow controls that
		/// this FlowControlDefinitionBuilder operates on</param>
		public FlowControlDefinitionBuilder(SequenceDefinition root)
		{
			m_root = root;
		}

		/// <summary>Overrides the base class method.  Returns null to disable the lifetime service.</summary>
		public override object InitializeLifetimeService() 
		{
			// Null keeps this remoted object alive instead of expiring on the default lease.
			return null;
		}

		/// <summary>Creates a FlowControlDefinition object for the given name and type and use</summary>
		/// <param name="flowcontrolName">Name of the FlowControlDefinition object to create</param>
		/// <param name="typeId">TypeId of the FlowControlDefinition object to create</param>
		/// <param name="use">Use of the FlowControlDefinition object to create</param>
		/// <returns>A FlowControlDefinition object for the given name and type and use</returns>
		[MtaThread]
		public FlowControlDefinition Create(string flowcontrolName, string typeId, FlowControlUse use)
		{
			// Returns null rather than throwing for a missing root, empty name or unknown type id.
			if (m_root == null)
				return null;

			Type objectType = SequenceDefinition.GetType(typeId);

			// The flow control name and the type must not be null or empty.
			if ((flowcontrolName == null) || (flowcontrolName == string.Empty) || (objectType == null))
				return null;

			// create a FlowControlDefinition object for the name and type and use
			FlowControlDefinition flowcontrol = new FlowControlDefinition();

			// When setting the values for the flow control definition, there is no need to add the Undos
			flowcontrol.AllowUndo = false;
			// Undo is off so that building the item lists adds no undo actions.
			flowcontrol.Name = flowcontrolName;

			// This method create the flow control instance with its itemlists and default sequence items.
			flowcontrol.BuildItemLists(typeId);

			// Use is set after BuildItemLists, so the lists are built the same way for every use.
			flowcontrol.Use = use;

			// Set the Undos back for the flow control definition
			// Adding the flow control definition to a sequence sets this automatically anyways,
			// but we also may create a flow control definition that will be discarded.
			flowcontrol.AllowUndo = true;

			return flowcontrol;		
		}
		
		/// <summary>Adds a new FlowControlDefinition object to the list of flow controls</summary>
		/// <param name="flowcontrol">The FlowControlDefinition object to add</param>
		internal void Add(FlowControlDefinition flowcontrol)
		{
			// Unlike the property Add, any duplicate name is an error regardless of type.
			if (m_root == null || flowcontrol == null)
				return;

			// Name already exists, bark here.
			if (Find(flowcontrol.Name) != null)
				throw new ArgumentException(SR.GetString("FlowControlRedefinitionError", flowcontrol.Name));

			// Add the flow control to the list of flow controls.
			// The sequence itself is attached to its parent when the sequence is added to the sequence library
			// or assigned to a sequence editor.
			m_root.FlowControls.Add(flowcontrol);
		}

		/// <summary>Adds the given flow control to the inline area of this builder's sequence for this NamedDefinition object
		/// (inline unnnamed flow control)</summary>
		/// <param name="requestor">The NamedDefinition object to add this inline flow control</param>
		/// <param name="flowcontrol">The flow control to add inline, i.e. to add its own itemlists for</param>
		[MtaThread]
		public void AddInline(NamedDefinition requestor, FlowControlDefinition flowcontrol)
		{
			if (m_root == null || requestor == null || flowcontrol == null)
				return;

			// An inline flow control takes the requester's full name, which is how it is found
			// again later.
			flowcontrol.Use = FlowControlUse.Inline;
			flowcontrol.Name = requestor.FullName;

			// Do special casing for SequenceItems here which allow the item to get the name of the host object
			if (requestor is SequenceItemDefinition)
			{
				// Do not perform reference validation when adding the reference, otherwise the sequence will not serialize
				m_root.Builder.AllowReferenceValidation = false;

				// Assign host object as the sequence item name itself
				((SequenceItemDefinition)requestor).HostObject = requestor.Name;
				
				// Turn on reference validation
				m_root.Builder.AllowReferenceValidation = true;
			}

			// A second inline flow control for the same requester throws here, since the name
			// already exists.
			Add(flowcontrol);
		}

		/// <summary>Adds the given flow control to the shared area of this builder's sequence</summary>
		/// <param name="flowcontrol">The flow control to add shared</param>
		[MtaThread]
		public void AddShared(FlowControlDefinition flowcontrol)
		{
			// A name is required because the namespace prefix is added to it.
			if (m_root == null || flowcontrol == null || flowcontrol.Name == null || flowcontrol.Name.Length == 0)
				return;

			// Set it as a shared flow control
			flowcontrol.Use = FlowControlUse.Shared;

			// Prepend the namespace as necessary
			if (flowcontrol.Name.IndexOf("Shared.") != 0)
				flowcontrol.Name = "Shared." + flowcontrol.Name;
			
			// Now add the flowcontrol
			Add(flowcontrol);
		}

		/// <summary>Adds the given flow control to the external area of this builder's sequence</summary>
		/// <param name="flowcontrol">The flow control to add external</param>
		[MtaThread]
		public void AddExternal(FlowControlDefinition flowcontrol)
		{
			// A name is required because the namespace prefix is added to it.
			if (m_root == null || flowcontrol == null || flowcontrol.Name == null || flowcontrol.Name.Length == 0)
				return;

			// Set it as an external flow control
			flowcontrol.Use = FlowControlUse.External;

			// Prepend the namespace as necessary
			if (flowcontrol.Name.IndexOf("External.") != 0)
				flowcontrol.Name = "External." + flowcontrol.Name;
			
			// Now add the flowcontrol
			Add(flowcontrol);
		}

		/// <summary>Removes the given flow control from the list of flow controls</summary>
		/// <param name="flowcontrolName">Name of the flow control object to remove</param>
		/// <returns>Returns the removed flow control</returns>
		[MtaThread]
		public FlowControlDefinition Remove(string flowcontrolName)
		{
			// Returns null when nothing matches.
			if (m_root == null || m_root.FlowControls == null)
				return null;

			FlowControlDefinition theFlowControl = null;
			
			for (int i=0; i < m_root.FlowControls.Count; i++)
			{
				// Only the first flow control with the name is removed.
				if (m_root.FlowControls[i].Name == flowcontrolName)
				{
					theFlowControl = m_root.FlowControls[i];
					m_root.FlowControls.RemoveAt(i);
					break;
				}
			}

			return theFlowControl;
		}

		/// <summary>Deletes the given flow control from the list of flow controls.
		/// Note that this has the same effect as calling the Remove method, except that this
		/// method does not return the removed flow control.</summary>
		/// <param name="flowcontrolName">Name of the flow control object to remove</param>
		[MtaThread]
		public void Delete(string flowcontrolName)
		{
			// Behaves like Remove but without returning the flow control.
			if (m_root == null || m_root.FlowControls == null)
				return;

			FlowControlDefinition theFlowControl = null;
			
			for (int i=0; i < m_root.FlowControls.Count; i++)
			{
				theFlowControl = m_root.FlowControls[i];

				if (theFlowControl.Name == flowcontrolName)
				{
					m_root.FlowControls.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>Searches through the list of flow controls by name and returns
		/// a reference to the FlowControlDefinition object</summary>
		/// <param name="flowcontrolName">Name of the flow control object to find</param>
		/// <returns>If found, a reference to the FlowControlDefinition object for the given flow control name.  Otherwise, returns null.</returns>
		[MtaThread]
		public FlowControlDefinition Find(string flowcontrolName)
		{
			// First match wins; Add prevents two flow controls with the same name.
			if (m_root == null || m_root.FlowControls == null)
				return null;

			foreach (FlowControlDefinition flowControl in m_root.FlowControls)
			{
				if (flowControl.Name == flowcontrolName)
					return flowControl;
			}
			return null;
		}

		/// <summary>Finds the NamedItemList object with the given list name for the flow controlname</summary>
		/// <param name="flowcontrolName">Name of the flow control object to find</param>
		/// <param name="itemListName">Name of the item list that must be held by the flow control definition for the given flow control name</param>
		/// <returns>If found, the NamedItemList object for the item list name for the flow control name. Otherwise, returns null.</returns>
		[MtaThread]
		public NamedItemList FindItemList(string flowcontrolName, string itemListName)
		{
			if (m_root == null)
				return null;

			// Goes through the builder's flow-control lookup, assumed to search the same list as
			// Find.
			FlowControlDefinition flowControl = m_root.Builder.FlowControl.Find(flowcontrolName);
			if (flowControl == null)
				return null;

			NamedItemList itemList = null;
			foreach (NamedItemList list in flowControl.ItemLists)
			{
				if (list.Name == itemListName)
				{
					// First list with the name wins.
					itemList = list;
					break;
				}
			}

			return itemList;
		}

		/// <summary>This returns the item list that contains the given Definition. </summary>
		/// <param name="definitionFullName">Definiton's full name</param>
		/// <returns>The item list containing the given Definiton, or null if none was found</returns>
		[MtaThread]
		public NamedItemList FindContainingItemList(string definitionFullName)
		{
			// Sanity check that the given definition name is in the form of "namespace.name"
			if ((definitionFullName == null) || (definitionFullName.Length == 0) || (definitionFullName.IndexOf('.') < 0))
				return null;

			// We will walk along the namespace string to find the known sequence object that 
			// actually holds this property.  Objects are found by walking back along the definition name
			// until we have found what we care about.  Clone the definition name and loop
			string searchString = definitionFullName;
			// A name without a dot is rejected above, since at least one segment must be stripped.
			string objectName = string.Empty;
			string restOfString = searchString;

			NamedItemList itemList = null;
			FlowControlDefinition flowControlDefinition = null;

			// While the search string is not short
			while((restOfString.Length > 0) && (restOfString.LastIndexOf('.') > 0))
			{
				// Splits off the last segment: "Seq.Loop.Items.Step1" tries list "Step1" in
				// "Seq.Loop.Items", then "Items" in "Seq.Loop".
				objectName = restOfString.Substring(restOfString.LastIndexOf('.') + 1);
				restOfString = restOfString.Substring(0, restOfString.LastIndexOf('.'));

				// A full name ending in a list name resolves straight to that list.
				itemList = FindItemList(restOfString, objectName);
				if(itemList != null)
					return itemList;

				flowControlDefinition = Find(restOfString);
				// A flow control with a single list is searched for the item by name; with several
				// lists nothing is picked at this step.
				if(flowControlDefinition != null && flowControlDefinition.ItemLists.Length == 1)
					itemList = flowControlDefinition.ItemLists[0];

				// If our itemList is not null then we have found the item for this full name
				if(itemList != null && itemList.Items.Find(objectName) != null)
					return itemList;
			}
			// The loop stops before the first dot, so a match needs a flow control name with at
			// least one character before its last dot.
			return null;
		}
	}
}
