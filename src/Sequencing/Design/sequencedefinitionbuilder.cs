#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Windows.Forms;
using Agilent.TMFramework.Sequencing;

#endregion Using Directives

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// Provides the design-time abstract API for building and modifying
    /// a sequence definition.
    /// </summary>
    public class SequenceDefinitionBuilder : MarshalByRefObject
    {
        #region Constructor - SequenceDefinitionBuilder(SequenceDefinition)

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceDefinitionBuilder"/> class
        /// on the given sequence definition.
        /// </summary>
        /// <param name="root">
        /// A <see cref="SequenceDefinition"/> object, one that will be edited by
        /// this builder.
        /// </param>
        public SequenceDefinitionBuilder(
            SequenceDefinition root)
        {
            // Validate.
            //
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            // Store root definition.
            //
            m_root = root;

            // Create the builders.
            //
            m_flowControl = new FlowControlDefinitionBuilder(root);
            m_sequenceItem = new SequenceItemDefinitionBuilder(root);
            m_property = new PropertyDefinitionBuilder(root);
        }

        #endregion Constructor - SequenceDefinitionBuilder(SequenceDefinition)

        #region Methods

        /// <summary>
        /// Overrides <see cref="MarshalByRefObject.InitializeLifetimeService"/> so
        /// that the builder does not expire.
        /// </summary>
        /// <returns><b>null</b>.</returns>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Returns the root sequence definition object.
        /// </summary>
        /// <returns>An instance of a <see cref="SequenceDefinition"/> object.</returns>
        /// <remarks>This is the same as the <see cref="SequenceDefinition"/> that was
        /// passed in to the constructor, <see cref="SequenceDefinitionBuilder(SequenceDefinition)"/>.
        /// </remarks>
        public SequenceDefinition GetRootSequenceDefinition()
        {
            return m_root;
        }

        /// <summary>
        /// Returns the flow control definition builder.
        /// </summary>
        /// <value>A <see cref="FlowControlDefinitionBuilder"/>.</value>
        public FlowControlDefinitionBuilder FlowControl
        {
            get
            {
                return m_flowControl;
            }
        }

        /// <summary>
        /// Returns the sequence item definition builder.
        /// </summary>
        /// <value>A <see cref="SequenceItemDefinitionBuilder"/>.</value>
        public SequenceItemDefinitionBuilder SequenceItem
        {
            get
            {
                return m_sequenceItem;
            }
        }

        /// <summary>
        /// Returns the property definition builder.
        /// </summary>
        /// <value>A <see cref="PropertyDefinitionBuilder"/>.</value>
        public PropertyDefinitionBuilder Property
        {
            get
            {
                return m_property;
            }
        }

        /// <summary>
        /// Returns the builder for sequence definition subsets.
        /// </summary>
        /// <value>A <see cref="SequenceDefinitionSubsetBuilder"/>.</value>
        public SequenceDefinitionSubsetBuilder DefinitionSubset
        {
            get
            {
                if (m_definitionSubset == null)
                {
                    m_definitionSubset = new SequenceDefinitionSubsetBuilder(
                        m_root);
                }
                return m_definitionSubset;
            }
        }

        #endregion Methods

        #region Methods used by the NamedDefinition Classes

        //
        // These methods are used by the "model" object (NamedDefinition
        // Subclasses). The "model" implementation uses these methods
        // to handle more complex actions in response to property
        // changes, etc, that occur on model objects.
        //

        internal void UpdateLocalizedNames(
            string oldFullName,
            string newFullName)
        {
            // Update names in properties if a flow control definition
            // or another property has changed.
            //
            if ( m_root != null &&
                 m_root.Properties != null )
            {
                foreach ( PropertyDefinition property in m_root.Properties )
                {
                    if ( SequenceDefinitionSubsetBuilder.IsRelatedName(
                        oldFullName, property.Name ) )
                    {
                        // Rewrites only the leading oldFullName part and keeps the suffix. For
                        // example, with old "Seq.A" and new "Seq.B", the property "Seq.A.X"
                        // becomes "Seq.B.X".
                        string newName = String.Format("{0}{1}",
                            newFullName,
                            property.Name.Substring( oldFullName.Length ) );
                        property.Name = newName;
                    }
                }
            }

            // Update names of 'ancestors' of the renamed flow control item, whose
            // relative names can be references from sequence item arguments.
            //
            if ( m_root != null &&
                 m_root.FlowControls != null &&
                 ! m_updatingFlowControlNames )
            {
                try
                {
                    m_updatingFlowControlNames = true;

                    // The fullName of a FlowControlDefinition contained within the
                    // item that has been renamed starts with oldFullName , followed
                    // by the rest of the name. This can be used to generate the
                    // current name of this FlowControlDefinition.
                    //
                    // The currentName can then be used to generate the newName of
                    // this flow control definition.
                    //
                    foreach ( FlowControlDefinition flowControlOuter in
                        m_root.FlowControls )
                    {
                        // Skips the definition already carrying the new name, so the item that
                        // triggered the rename is not prefixed a second time.
                        if ( flowControlOuter.Name != newFullName &&
                             SequenceDefinitionSubsetBuilder.IsRelatedName(
                                 oldFullName, flowControlOuter.Name ) )
                        {
                            string flowControlNewName = String.Format( "{0}{1}",
                                newFullName,
                                flowControlOuter.Name.Substring( oldFullName.Length ) );

                            // Updating the name of the flow control definition will result
                            // in cascaded SequenceItemDefinition and FlowControlDefinition
                            // name changes through the builders.
                            //
                            flowControlOuter.Name = flowControlNewName;
                        }
                    }
                }
                finally
                {
                    // Reset in finally so that an exception thrown by a cascaded rename cannot
                    // leave later renames permanently suppressed.
                    m_updatingFlowControlNames = false;
                }
            }
        }

        internal void UpdateReferenceNames(
            NamedDefinition definition,
            string oldFullName,
            string oldName,
            string newName )
        {
            // Validate.
            //
            if (
                    m_root == null    ||
                    definition == null ||
                    definition.Parent == null ||
                    oldName == newName ||
                    oldName == null ||
                    oldName.Length == 0 ||
                    oldFullName == null ||
                    oldFullName.Length == 0 ||
                    newName == null ||
                    newName.Length == 0
                )
            {
                return;
            }

            //
            // If renaming:
            // a flow control definition, we update the spec for that flow control
            // everywhere it is referenced in a sequence item argument list.
            //
            // a sequence item definition, we update the reference in all
            // items in the same list that follow this one. We do not update
            // argument values that reference a sequence item outside the
            // item list (since these would be variables).
            //

            // Note that this is a shallow implementation, and does not
            // do full scope resolution, resulting in some minor
            // differences in behavior versus the engine when it comes to resolving
            // name collisions. We wait for the run-time verification step to
            // reveal any errors, which will require authors to eliminate any
            // cases where the engine takes a different behavior than the
            // exploration tool when it comes to name collisions.

            // Get the host prefix if the new name is a shared name.
            //
            string hostPrefix = string.Empty;
            // A shared name keeps its first two segments as the host prefix. For example,
            // "Shared.Bus.Addr" gives "Shared.Bus". Only flow controls under that prefix are then
            // updated.
            if (newName.StartsWith( "Shared." ))
            {
                string[] names = newName.Split( '.' );
                if (names.Length >= 2)
                {
                    hostPrefix = String.Format( "{0}.{1}",
                        names[0],
                        names[1] );
                }
            }

            FlowControlDefinition definitionOuter = null;
            if (hostPrefix.Length > 0)
            {
                // Find referenced flow control for a shared property.
                //
                definitionOuter = FlowControl.Find( hostPrefix );
            }

            // Update flow control references.
            //
            if (m_root.FlowControls != null)
            {
                // Shorten names to omit host.
                //
                string oldHostName = oldName;
                if (oldHostName.IndexOf('.') > 0 )
                {
                    // Keeps only the segment after the last '.', so a shared or nested name such
                    // as "Shared.Host.Item" is compared as "Item". References inside items are
                    // written by this short host name, not by the full name.
                    oldHostName = oldHostName.Substring(oldHostName.LastIndexOf('.') + 1);
                }
                string newHostName = newName;
                if (newHostName.IndexOf('.') > 0 )
                {
                    newHostName = newHostName.Substring(newHostName.LastIndexOf('.') + 1);
                }

                foreach ( FlowControlDefinition flowControlDefinition in
                    m_root.FlowControls )
                {
                    // Update in flow control if outer flow control matches (if specified).
                    //
                    if ( definitionOuter == null ||
                        flowControlDefinition.FullName.StartsWith( definitionOuter.FullName ) )
                    {
                        // Do not update at this level if the referenced host object
                        // (property or flow control) exists at current flow control level.
                        //
                        string proposedName = flowControlDefinition.FullName + '.' + oldHostName;
                        // Skips a flow control whose own scope already defines a property or flow
                        // control named oldHostName. References there resolve to that local
                        // definition and must keep the old name. The shared host itself
                        // (definitionOuter) is always updated.
                        if ( flowControlDefinition == definitionOuter ||
                           ( Property.Find( proposedName ) == null &&
                             FlowControl.Find( proposedName ) == null ) )
                        {
                            foreach (NamedItemList itemList in flowControlDefinition.ItemLists)
                            {
                                foreach (SequenceItemDefinition item in itemList.Items)
                                {
                                    // Must fully qualify references to items in the Initialize
                                    // method.
                                    //
                                    if ( flowControlDefinition.Name == "Initialize" &&
                                         item.Name.EndsWith( oldName ) )
                                    {
                                        // Rename creation items.
                                        //
                                        if ( item.Name.StartsWith( SequenceDefinition.CreationItemPrefix ) &&
                                             item.Name.Length ==
                                                  SequenceDefinition.CreationItemPrefix.Length + oldName.Length )
                                        {
                                            // Replaces only the last occurrence of oldName. This
                                            // keeps the prefix intact even when the prefix itself
                                            // contains oldName.
                                            item.Name = item.Name.Substring( 0,
                                                item.Name.LastIndexOf( oldName ) ) + newName;
                                        }

                                        // Rename creation timeout items.
                                        //
                                        if ( item.Name.StartsWith( SequenceDefinition.CreateTimeoutPrefix ) &&
                                             item.Name.Length ==
                                                  SequenceDefinition.CreateTimeoutPrefix.Length + oldName.Length )
                                        {
                                            item.Name = item.Name.Substring( 0,
                                                item.Name.LastIndexOf( oldName ) ) + newName;
                                        }
                                    }

                                    // Update in item if host matches.
                                    //
                                    if (item.HostObject == oldHostName)
                                    {
                                        item.HostObject = newHostName;
                                    }

                                    // Update in arguments if host matches.
                                    //
                                    if (item.MethodCall != null &&
                                        item.MethodCall.Parameters != null)
                                    {
                                        foreach(NamedValue argument in
                                            item.MethodCall.Parameters)
                                        {
                                            UpdateElementValueReference(argument, oldHostName, newHostName);
                                        }
                                    }

                                    // Update in properties if flow control matches.
                                    //
                                    if (item.Properties != null)
                                    {
                                        // A copy: an editor showing the item may change its
                                        // overrides when a reference in them changes.
                                        foreach(NamedValue property in
                                            new System.Collections.ArrayList(item.Properties))
                                        {
                                            UpdateElementValueReference(property, oldHostName, newHostName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the given element value is a reference, then its reference is
        /// resolved to see if it relates to a sequence item name change.
        /// </summary>
        /// <param name="element">
        /// A <see cref="ElementValue"/> object.
        /// </param>
        /// <param name="oldName">
        /// An old item name, local to the scope of the containing item that the
        /// given element resides in.
        /// </param>
        /// <param name="newName">
        /// A new item name, local to the scope of the containing item that the
        /// given element resides in.
        /// </param>
        private void UpdateElementValueReference(
            ElementValue element,
            string oldName,
            string newName )
        {
            // Validate.
            //
            if (element == null || element.Kind != TextKind.Reference )
            {
                return;
            }

            // Resolve reference if it deals with property in another sequence
            // definition.
            //
            string value = (string) element.GetValue();
            if (value == null || value.Length == 0)
            {
                return;
            }

            string baseReference = value;
            // Only the first segment is compared with oldName. For example, "Meas.Value" has base
            // "Meas" and matches oldName "Meas"; "Measure.Value" does not.
            if (baseReference.IndexOf('.') > 0)
            {
                baseReference = baseReference.Substring(0, baseReference.IndexOf('.'));
            }

            if (baseReference != oldName)
            {
                return;
            }

            // Otherwise, can replace. Retain any property path, if any.
            //
            if (value != oldName)
            {
                // Keeps the property path after the old name. For example, with oldName "Meas",
                // newName "M2" and value "Meas.Value", the result is "M2.Value".
                newName += value.Remove(0, oldName.Length);
            }

            // The reference has changed. Use builder to
            // set the new reference since this involves capturing
            // the value type, as well.
            //
            bool priorValidationState = element.AllowReferenceValidation;
            // Validation is suspended for the duration of SetReference and the prior state
            // restored afterwards. During a rename cascade the new name may not resolve yet, and
            // validation would throw.
            element.AllowReferenceValidation = false;
            element.SetReference( m_root, newName, ReferenceDirection.InOut );
            element.AllowReferenceValidation = priorValidationState;
        }

        internal void UpdateSequenceItemReferences(
            SequenceItemDefinition renamedItem,
            string oldFullName,
            string oldName,
            string newName )
        {
            // Validate.
            //
            if ( renamedItem == null ||
                 oldFullName == null ||
                 oldFullName.Length == 0 ||
                 oldName == null ||
                 oldName.Length == 0 ||
                 newName == null ||
                 newName.Length == 0 )
            {
                return;
            }

            // Build reference path as needed to allow for containing flow
            // control properties.
            //
            NamedItemList containingList = renamedItem.Parent as NamedItemList;
            if ( containingList == null )
            {
                return;
            }

            // Find the remaining items in the list.
            //
            int renamedItemIndex = 0;
            // If renamedItem is not in its parent's list, the index ends at Count. The following
            // check then skips all updates.
            for (; renamedItemIndex < containingList.Items.Count; ++renamedItemIndex )
            {
                if ( containingList.Items[renamedItemIndex] == renamedItem )
                {
                    break;
                }
            }

            // Update the remaining items within this list.
            // Note that we do not search for references in larger list of are in an iteration
            // or error control, because we cannot know for sure that a sequence item argument
            // that starts with @xxx in one location is a reference rather than an external
            // sequenceitem variable defined in a surrounding scope.
            //
            // Note that the above statement is only valid for a procedure call or flow
            // control-defining sequence item.
            //
            if ( renamedItemIndex < containingList.Items.Count - 1 )
            {
                SetSequenceItemSubReferences(
                    containingList,
                    renamedItemIndex + 1,
                    oldName,
                    newName );
            }
        }

        /// <summary>
        /// Handles updating of local sequence item names when sub-branches of the
        /// execution graph are renamed.
        /// </summary>
        /// <param name="items">
        /// A item list to search for name updates.
        /// </param>
        /// <param name="startIndex">
        /// The index of the item in the list at which to start searching for matches.
        /// </param>
        /// <param name="oldName">
        /// An old item name to search for.
        /// </param>
        /// <param name="newName">
        /// A new item name to search for.
        /// </param>
        private void SetSequenceItemSubReferences(
            NamedItemList items,
            int startIndex,
            string oldName,
            string newName )
        {
            // Matches only argument texts of the form "@oldName." with a property path. A bare
            // "@oldName" does not pass this prefix test.
            string prefix = string.Concat('@', oldName, '.');
            for ( int itemIndex = startIndex; itemIndex < items.Items.Count; ++itemIndex )
            {
                SequenceItemDefinition currentItem = items.Items[itemIndex];

                // If the name has been shadowed, can stop updating references from
                // a larger scope. Note that we always update at the top-level call to
                // this method (startIndex) on all lists to reflect appropriate renaming
                // scenarios.
                //
                if (currentItem.Name == oldName)
                {
                    return;
                }

                // Update argument name.
                //
                NamedValueList arguments =
                    items.Builder.SequenceItem.GetArgumentList( currentItem );
                if ( arguments != null )
                {
                    foreach (NamedValue argument in arguments)
                    {
                        if ( argument.Kind == TextKind.Reference &&
                             argument.Text.StartsWith( prefix ) )
                        {
                            UpdateElementValueReference( argument, oldName, newName );
                        }
                    }
                }

                // Update local name for any sequence items in a FlowControlDefinition.
                //
                if ( ( currentItem is FlowControlItemDefinition ||
                       currentItem.TypeId == typeof(ISequenceControl).FullName ) )
                {
                    FlowControlDefinition flowControl =
                        items.Builder.FindReferenceHostObjectDefinition(
                            currentItem,
                            currentItem.HostObject ) as FlowControlDefinition;
                    if ( flowControl != null )
                    {
                        foreach ( NamedItemList list in flowControl.ItemLists )
                        {
                            SetSequenceItemSubReferences( list, 0, oldName, newName );
                        }
                    }
                }
            }
        }

        #endregion Methods used by the NamedDefinition Classes

        #region Static Methods

        /// <summary>
        /// Returns the sequence definition builder for the given definition
        /// object.
        /// </summary>
        /// <param name="definition">A <see cref="NamedDefinitionBase"/> object.</param>
        /// <returns>
        /// The corresponding <see cref="SequenceDefinitionBuilder"/> object,
        /// or <b>null</b> if there is no builder.
        /// </returns>
        internal static SequenceDefinitionBuilder GetBuilder( NamedDefinition definition )
        {
            // Walks the Parent chain to the enclosing SequenceDefinition. Returns null if the
            // chain ends without one, including for a null definition.
            lock ( m_synchLock )
            {
                // Traverse up the definition tree until we find the root definition.
                //
                NamedDefinition tmp = definition;
                while ( tmp != null && ! ( tmp is SequenceDefinition ) )
                {
                    tmp = tmp.Parent;
                }

                // Return the builder from the root definition.
                //
                if ( tmp is SequenceDefinition )
                {
                    return ( (SequenceDefinition) tmp ).GetBuilder();
                }

                return null;
            }
        }

        /// <summary>
        /// Returns <b>true</b> for sequence definition and <b>false</b> otherwise.
        /// </summary>
        /// <param name="definition">A <see cref="NamedDefinitionBase"/> object.</param>
        /// <returns>
        /// <b>true</b> for a sequence definition, <b>false</b> otherwise.
        /// </returns>
        internal static bool IsSequenceDefinition( NamedDefinition definition )
        {
            lock ( m_synchLock )
            {
                return definition is SequenceDefinition;
            }
        }

        /// <summary>
        /// Returns the root sequence undo action manager for the given definition
        /// object.
        /// </summary>
        /// <param name="definition">A <see cref="NamedDefinitionBase"/> object.</param>
        /// <returns>
        /// The corresponding <see cref="ComponentModel.UndoActionManager"/> object,
        /// or <bold>null</bold> if there is no manager.
        /// </returns>
        internal static ComponentModel.UndoActionManager GetRootUndoActionManager(
            NamedDefinition definition )
        {
            lock ( m_synchLock )
            {
                // Traverse up the definition tree until we find the root definition.
                //
                NamedDefinition tmp = definition;
                while ( tmp != null && ! ( tmp is SequenceDefinition ) )
                {
                    tmp = tmp.Parent;
                }

                // Return the manager from the root definition, if any.
                //
                if ( tmp is SequenceDefinition )
                {
                    return tmp.UndoActionManager;
                }

                return null;
            }
        }

        #endregion Static Methods

        #region Methods

        /// <summary>
        /// Creates a new sequence definition object with the standard required properties.
        /// </summary>
        /// <param name="name">The root-level name of the sequence definition.</param>
        /// <param name="creator">The creator's name.</param>
        /// <param name="description">A description of the sequence definition</param>
        /// <param name="keywords">One or more applicable keywords to associate with the sequence.</param>
        /// <param name="docUrl">A URL to associate with this sequence.</param>
        /// <remarks>The <paramref name="description"/>, <paramref name="keywords"/>, and
        /// <paramref name="docUrl"/> parameters can be <b>null</b> or empty.
        /// </remarks>
        /// <returns>
        /// A valid <see cref="SequenceDefinition"/> with required properties provided.
        /// </returns>
        public SequenceDefinition CreateSequenceDefinition(
            string name,
            string creator,
            string description,
            string[] keywords,
            string docUrl )
        {
            // The order matters: Name must be set before the other members, as noted below.
            SequenceDefinition definition = new SequenceDefinition();

            // Add name (must be first set when constructing a sequence definition).
            //
            definition.Name = name;

            // All sequences are TMFW sequences.
            //
            definition.TypeId = typeof ( Sequence ).FullName;

            // Add creator.
            //
            definition.Header.Creator = creator;

            // Add description (optional).
            //
            definition.Header.Description = description;

            // Add keywords (optional).
            //
            definition.Header.Keywords = keywords;

            // Add document URL (optional).
            //
            definition.Header.DocumentURL = docUrl;

            // Add required sequence properties.
            //
            definition.Builder.Property.Add(
                "App",
                typeof ( SequenceApplication ).FullName,
                null,
                Access.Private );

            return definition;
        }

        /// <summary>
        /// Serializes the given sequence definition to a string.
        /// </summary>
        /// <param name="sourceDefinition">
        /// A <see cref="SequenceDefinition"/> to convert to a string.
        /// </param>
        /// <returns>
        /// The string representation of the sequence definition. This string
        /// can be used to copy sequence definition objects between systems
        /// and applications. Can be de-serialized using
        /// <see cref="DeserializeSequenceDefinition"/> method.
        /// </returns>
        public string SerializeSequenceDefinition( SequenceDefinition sourceDefinition )
        {
            if ( sourceDefinition == null )
            {
                return string.Empty;
            }
            return this.GetSerializedDefinition( sourceDefinition );
        }

        /// <summary>
        /// De-serializes the given string to a sequence definition object.
        /// </summary>
        /// <param name="serializedSequenceDefinition">
        /// A serialized sequence definition string that was originally serialized
        /// using <see cref="SerializeSequenceDefinition"/>.
        /// </param>
        /// <returns>
        /// The sequence definition object created from the serialized string.
        /// </returns>
        public SequenceDefinition DeserializeSequenceDefinition(
            string serializedSequenceDefinition )
        {
            return
                (SequenceDefinition) GetDefinitionFromSerializedValue(
                    serializedSequenceDefinition,
                    typeof(SequenceDefinition));
        }

        /// <summary>
        /// Creates a data object to pass to the clipboard.
        /// </summary>
        /// <returns>
        /// A data object with the sequence definition in a clipboard-ready format,
        /// or <b>null</b> if there is no sequence definition.
        /// </returns>
        public DataObject CreateDataObject()
        {
            string serializedSequenceDefinition =
                GetSerializedDefinition( this.m_root );
            if ( serializedSequenceDefinition == null ||
                 serializedSequenceDefinition.Length == 0 )
            {
                return null;
            }

            // Create a clipboard object.
            //
            DataObject dataObject = new DataObject(
                SequenceDefinitionBuilder.SequenceDefinitionFormatName,
                serializedSequenceDefinition );

            return dataObject;
        }

        /// <summary>
        /// Puts a data object representing the sequence definition on the clipboard.
        /// </summary>
        public void SetClipboardDataObject()
        {
            DataObject dataObject = CreateDataObject();
            if ( dataObject == null )
            {
                return;
            }

            // Set the data on the clipboard.
            //
            Clipboard.SetDataObject( dataObject );
        }

        /// <summary>
        /// Returns the current clipboard object.
        /// </summary>
        /// <returns>
        /// An <see cref="IDataObject"/>, or <b>null</b> if the clipboard object
        /// cannot be read or does not exist.
        /// </returns>
        private IDataObject GetClipboardDataObject()
        {
            try
            {
                return Clipboard.GetDataObject();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the sequence definition in the data object.
        /// </summary>
        /// <param name="obj">An <see cref="IDataObject"/> object.</param>
        /// <returns>
        /// A <see cref="SequenceDefinition"/> object, or <b>null</b>.
        /// </returns>
        private SequenceDefinition GetDataObjectSequenceDefinition(IDataObject obj)
        {
            if ( ! this.IsDataObjectDataPresent( obj ) )
            {
                return null;
            }
            string serializedSequenceDefinition =
                (string) obj.GetData( SequenceDefinitionBuilder.SequenceDefinitionFormatName );
            return this.DeserializeSequenceDefinition( serializedSequenceDefinition );
        }

        /// <summary>
        /// Returns the sequence definition on the clipboard.
        /// </summary>
        /// <returns>
        /// A <see cref="SequenceDefinition"/> object, or <b>null</b>.
        /// </returns>
        public SequenceDefinition GetClipboardSequenceDefinition()
        {
            return this.GetDataObjectSequenceDefinition(
                this.GetClipboardDataObject() );
        }

        /// <summary>
        /// Returns <b>true</b> if there is a valid sequence definition
        /// object on the clipboard, and <b>false</b> otherwise.
        /// </summary>
        /// <returns>
        /// A Boolean indicating if there is a valid sequence definition
        /// object on the clipboard.
        /// </returns>
        public bool IsClipboardDataPresent()
        {
            return this.IsDataObjectDataPresent(
                this.GetClipboardDataObject() );
        }

        /// <summary>
        /// Returns <b>true</b> if the given data object has a valid
        /// sequence definition object on it, and <b>false</b> otherwise.
        /// </summary>
        /// <param name="obj">An <see cref="IDataObject"/>.</param>
        /// <returns>
        /// A Boolean indicating if the given data object has a valid
        /// sequence definition object on it.
        /// </returns>
        private bool IsDataObjectDataPresent(IDataObject obj)
        {
            if ( obj == null )
            {
                return false;
            }
            return
                obj.GetDataPresent(
                    SequenceDefinitionBuilder.SequenceDefinitionFormatName );
        }

        /// <summary>
        /// Returns the serialized definition for a given <see cref="NamedDefinitionBase"/> object.
        /// </summary>
        /// <param name="definition">A <see cref="NamedDefinitionBase"/> object to serialize.</param>
        /// <returns>
        /// A serialized representation of the given definition, or <b>null</b>.
        /// </returns>
        internal string GetSerializedDefinition( NamedDefinition definition )
        {
            // The definition is wrapped in a TmComponentDefinition, serialized to memory and
            // decoded as UTF-8. GetDefinitionFromSerializedValue relies on that same encoding.
            Stream s = new MemoryStream();
            SequenceSerializer serializer = new SequenceSerializer( s );

            try
            {
                // Create a new TMComponentDefinition containing only the given definition.
                //
                TmComponentDefinition tmComponentDefinition =
                    new TmComponentDefinition();

                // Add to definition item.
                //
                tmComponentDefinition.Item = definition;

                // Serialize to stream.
                //
                tmComponentDefinition.GetObjectData( serializer, new StreamingContext(StreamingContextStates.All) );

                // Flush serializer.
                //
                serializer.Flush();

                // Copy stream to string.
                //
                int length = (int)s.Length;
                byte[] toEncode = new byte[ length ];
                s.Seek( 0, SeekOrigin.Begin );
                s.Read( toEncode, 0, length );

                // Convert to a string.
                //
                string serializedDefinition = System.Text.Encoding.UTF8.GetString( toEncode );

                // Close serializer.
                //
                serializer.Close();

                return serializedDefinition;
            }
            finally
            {
                serializer.Close();
            }
        }

        /// <summary>
        /// Returns a new sequence definition object created from the given
        /// serialized value string.
        /// </summary>
        /// <param name="serializedValue">
        /// A serialized value that was previously serialized by calling <see cref="GetSerializedDefinition"/>.
        /// </param>
        /// <param name="definitionType">The type of definition that the serialized definition represents.</param>
        /// <returns>
        /// A <see cref="NamedDefinition"/> object, or <b>null</b>.
        /// </returns>
        internal NamedDefinition GetDefinitionFromSerializedValue(
            string serializedValue,
            Type definitionType)
        {
            // Validate the value and the definition type.
            //
            if ( serializedValue == null ||
                 serializedValue.Length == 0 ||
                 definitionType == null ||
                 ( definitionType != typeof( NamedDefinition ) &&
                   ! definitionType.IsSubclassOf( typeof( NamedDefinition ) ) ) )
            {
                return null;
            }

            // Place in a memory stream.
            //
            Stream s = new MemoryStream( System.Text.Encoding.UTF8.GetBytes( serializedValue ) );
            SequenceSerializer serializer = new SequenceSerializer( s );

            try
            {
                // Create a sequence definition.
                //
                TmComponentDefinition tmComponentDefinition =
                    new TmComponentDefinition();

                // Create an empty "sibling" type-compatible definition.
                //
                tmComponentDefinition.Item = (NamedDefinition) Activator.CreateInstance( definitionType );

                // Serialize from the string to a sequence definition.
                //
                tmComponentDefinition.SetObjectData( serializer, new StreamingContext(StreamingContextStates.All) );

                // Close serializer.
                //
                serializer.Close();

                // Return serialized definition.
                //
                return tmComponentDefinition.Item;
            }
            catch (Exception)
            {
                // Close serializer.
                //
                serializer.Close();
            }

            // No sequence could be created.
            //
            return null;
        }

        /// <summary>
        /// Specifies whether to allow reference validation when setting
        /// property values.
        /// </summary>
        /// <value>
        /// A Boolean on whether to allow reference validation.
        /// </value>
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

        /// <summary>
        /// Validates a reference name against existing definitions in the scope
        /// of the referencing definition and the types of the names referenced.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="referenceName">The name of the definition being referenced.</param>
        /// <param name="expectedType">The type that the referencing definition expects the definition to have.</param>
        /// <param name="referenceDirection">Specifies the direction of the reference, if any.</param>
        /// <exception cref="ArgumentException">
        /// <ui>
        /// <li>message:
        /// A referenced name is invalid or not found in the scope of the referencing definition.
        /// param: Reference name.</li>
        /// <li>message:
        /// The referenced type the given type is not compatible with the expected type.
        /// params: Reference name, referenced type, expected type.</li>
        /// <li>message:
        /// The referenced item is disabled.
        /// param: Reference name, referencing definition name.</li>
        /// </ui></exception>
        internal void ValidateReference(
            NamedDefinition referencingDefinition,
            string referenceName,
            Type expectedType,
            ReferenceDirection referenceDirection )
        {
            // Do not validate when in loading mode. This is because after
            // loading the sequence definition, children definitions can be
            // added before the parents are loaded. This allows for
            // partial validation until the sequence is loaded.
            //
            if ( m_root == null || m_allowReferenceValidation == false )
            {
                return;
            }

            // Validate name.
            //
            if (referenceName == null || referenceName.Length == 0)
            {
                return;
            }

            // Find the referenced type.
            //
            Type referenceType = this.FindReferenceType( referencingDefinition, referenceName );

            // Verify reference type.
            //
            if ( referenceType == null )
            {
                throw ( new ArgumentException(
                    SR.GetString( "ReferenceNotFound", referenceName ) ) );
            }

            // Verify assignment compatibility
            //
            if ( ! this.IsAssignmentCompatible( expectedType, referenceType, referenceDirection ) )
            {
                throw ( new ArgumentException(
                    SR.GetString( "ReferenceTypeInvalid",
                    referenceName,
                    referenceType.FullName,
                    expectedType.FullName ) ) );
            }

            // Verify the referenced type is not disabled.
            //
            int separator = referenceName.IndexOf('.');
            // A reference through a host, such as "Item.Prop", is rejected when the host is a
            // disabled sequence item, even if the type matches.
            if ( separator > 0 )
            {
                NamedDefinition hostDefinition = this.FindReferenceDefinition(
                    referencingDefinition,
                    referenceName.Substring(0, separator) );
                if ( hostDefinition is SequenceItemDefinition &&
                    ! ((SequenceItemDefinition)hostDefinition).Enabled )
                {
                    throw ( new ArgumentException(
                        SR.GetString( "ReferenceInvalidValue", referenceName, referencingDefinition.Name ) ) );
                }
            }
        }

        /// <summary>
        /// Returns <b>true</b> if the given type can be assigned to the given expected type,
        /// given a reference direction. This is used to ensure backwards-run-time
        /// compatibility in a sequence.
        /// </summary>
        /// <param name="expectedType">The expected <see cref="Type"/>.</param>
        /// <param name="referenceType">The reference <see cref="Type"/>.</param>
        /// <param name="referenceDirection">Specifies the direction of the reference, if any.</param>
        /// <returns>
        /// <b>true</b> if the reference type is assignable to the expected type, <b>false</b> otherwise.
        /// </returns>
        public bool IsAssignmentCompatible(
            Type expectedType,
            Type referenceType,
            ReferenceDirection referenceDirection )
        {
            // A missing type is never compatible.
            //
            if ( referenceType == null || expectedType == null )
            {
                return false;
            }

            // If of the same type, return true.
            //
            if ( referenceType == expectedType )
            {
                return true;
            }

            // Remove out and ref. They are treated the same as the
            // sub-types.
            //
            if ( expectedType.IsByRef )
            {
                expectedType = expectedType.GetElementType();
            }

            // ElementValue columns accept anything since they
            // are usually just a reference.
            //
            if ( expectedType == typeof(object) )
            {
                return true;
            }

            // In direction: Referenced type must be a sub-type of the expected type.
            //
            if ( referenceDirection == ReferenceDirection.InOut ||
                 referenceDirection == ReferenceDirection.In )
            {
                if ( ! expectedType.IsAssignableFrom( referenceType ) )
                {
                    return false;
                }
            }

            // Out direction: Expected type must be a sub-type of the referenced type.
            //
            if ( referenceDirection == ReferenceDirection.InOut ||
                 referenceDirection == ReferenceDirection.Out )
            {
                if ( ! referenceType.IsAssignableFrom( expectedType ) )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the reference type of the given reference name based on
        /// the context of the referencing definition object.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="referenceName">The name of the reference.</param>
        /// <returns>
        /// The <see cref="Type"/> of the reference name, or <b>null</b>
        /// if the type cannot be determined.
        /// </returns>
        public Type FindReferenceType(
            NamedDefinition referencingDefinition,
            string referenceName )
        {
            // Validate input.
            //
            if ( referencingDefinition == null ||
                 referenceName == null ||
                 referenceName.Length == 0 )
            {
                return null;
            }

            // Handle leading '@'.
            //
            if ( referenceName.IndexOf( "@" ) == 0 )
            {
                referenceName = referenceName.Substring( 1 );
            }

            // If there is no '.', try to find the reference at the scope of definition.
            //
            NamedDefinition definition = FindReferenceDefinition(
                referencingDefinition, referenceName );
            if ( definition != null )
            {
                // Note that we can return null if the reference name represents
                // a flow control definition (since these types do not have their
                // types defined).
                //
                return SequenceDefinition.GetType( definition.TypeId );
            }

            // Otherwise, treat like as host object. Note that in cases where
            // names are ambiguous, the parent name will take precedence.
            //
            definition = FindReferenceHostObjectDefinition(
                referencingDefinition, referenceName );
            if ( definition == null )
            {
                return null;
            }

            string hostName = definition.Name;

            string[] parts = referenceName.Split('.');

            // Special case - a flow control whose name ends with the host part
            // of the reference is resolved through the sequence item of that name.
            //
            if (definition is FlowControlDefinition && parts.Length > 1 &&
                definition.Name.EndsWith( '.' + parts[0] ))
            {
                // Create a reference to the control that this flow control
                // sequence item will reference.
                //
                definition = FindSequenceItemReferenceDefinition(
                    referencingDefinition, parts[0] );
                if ( definition == null )
                {
                    return null;
                }
            }

            // Resolve references to sequence item arguments.
            //
            if ( definition is SequenceItemDefinition )
            {
                NamedValueList arguments =
                    m_root.Builder.SequenceItem.GetArgumentList( definition as SequenceItemDefinition );
                if ( arguments == null || arguments.Count == 0 )
                {
                    return null;
                }

                // parts[1] exists here only when the reference had a dot. An undotted name
                // reaching this point with a sequence item would index past the array.
                definition = arguments.Find( parts[1] );
                if ( definition == null )
                {
                    return null;
                }

                if ( parts.Length == 2 )
                {
                    return SequenceDefinition.GetType( definition.TypeId );
                }

                // For longer paths such as "Item.Arg.Sub", the type of the argument is resolved.
                // The host name is extended so that the recursive resolver skips the item segment.
                hostName = hostName + '.' + parts[0];
            }

            // Else find the property's reference type.
            //
            System.Type definitionType = SequenceDefinition.GetType( definition.TypeId );
            if ( definitionType == null )
            {
                return null;
            }

            System.Type referenceType = null;
            this.FindReferenceType(
                definitionType, hostName, referenceName, out referenceType );
            return referenceType;
        }

        /// <summary>
        /// Returns the type on which the given partial name resolves, given a start
        /// object type and its name, or <b>null</b> if the given name is invalid
        /// for the given type.
        /// </summary>
        /// <param name="hostObjectType">The <see cref="Type"/> to resolve to.</param>
        /// <param name="hostName">The name of the host object.</param>
        /// <param name="referenceName">The unresolved reference name.</param>
        /// <param name="referenceType">The reference <see cref="Type"/> found, if any.</param>
        /// <returns>
        /// <b>true</b> if the name is successfully resolved, <b>false</b> otherwise.
        /// </returns>
        private bool FindReferenceType( Type hostObjectType, string hostName, string referenceName, out Type referenceType )
        {
            referenceType = null;
            if ( hostObjectType == null || referenceName == null || referenceName.Length == 0 )
            {
                return false;
            }
            referenceType = hostObjectType;

            // Handle leading '@'.
            //
            if ( referenceName.IndexOf( "@" ) == 0 )
            {
                referenceName = referenceName.Substring( 1 );
            }

            // Handle exact items.
            //
            if ( hostName == referenceName )
            {
                return true;
            }

            string[] resolveName = referenceName.Split( '.' );

            // Strip off host name prefix, if it is contained within the name.
            //
            int nameIndex = 0;
            // Compares only the last segment of the host name with the first segment of the
            // reference. For example, host "Seq.Dmm" and reference "Dmm.Range" resolve "Range" on
            // the host type.
            string hostNameWithoutPrefix = hostName;
            if ( hostNameWithoutPrefix.IndexOf('.') > 0 )
            {
                hostNameWithoutPrefix = hostNameWithoutPrefix.Substring( hostNameWithoutPrefix.LastIndexOf('.') + 1 );
            }
            if ( hostNameWithoutPrefix == resolveName[0] )
            {
                nameIndex = 1;
            }

            // Otherwise, resolve the remaining items.
            //
            PropertyInfo pi = null;
            // Each segment is resolved as a public property first and then as a field. Any
            // unresolved segment gives false and a null type.
            for ( ; nameIndex < resolveName.Length; ++nameIndex )
            {
                pi = referenceType.GetProperty( resolveName[nameIndex] );
                if ( pi != null )
                {
                    referenceType = pi.PropertyType;
                    if ( nameIndex == resolveName.Length-1 )
                    {
                        return true;
                    }
                    continue;
                }

                FieldInfo fi = referenceType.GetField( resolveName[nameIndex] );
                if ( fi != null )
                {
                    referenceType = fi.FieldType;
                    if ( nameIndex == resolveName.Length-1 )
                    {
                        return true;
                    }
                    continue;
                }

                referenceType = null;
                return false;
            }
            // Reached when no segment remains after skipping the host, for example a reference
            // equal to the host's short name with a different prefix.
            referenceType = null;
            return false;
        }

        /// <summary>
        /// Finds a name that does not exist on the given definition list, based
        /// on the proposed name.
        /// </summary>
        /// <param name="list">A <see cref="DefinitionCollection"/> object.</param>
        /// <param name="proposedName">The name to modify as needed</param>
        /// <returns>
        /// The unique name. The proposed name if there is no list, or the
        /// proposed name was unique.
        /// </returns>
        /// <remarks>If not unique, increasing integers
        /// are appended to the name until it is unique, with no intervening space.</remarks>
        public string FindUniqueName(
            DefinitionCollectionBase list,
            string proposedName )
        {
            if ( list == null )
            {
                return proposedName;
            }

            // Update the name.
            //
            string uniqueName = proposedName;
            int i = 1;
            // Suffixes start at 1 and are appended to the original proposed name. For example,
            // "Step", "Step1" and "Step2" are tried in turn. Loops as long as the list finds a
            // match.
            while ( list.Find( uniqueName ) != null )
            {
                uniqueName = String.Format("{0}{1}", proposedName, i++);
            }
            return uniqueName;
        }

        /// <summary>
        /// Validates a property host object name again existing definitions in the scope
        /// of the referencing definition and the types of the names referenced.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="hostObjectName">The host object name (i.e. in 'HostObjectName.PropertyPath').</param>
        /// <exception cref="ArgumentException">
        /// Thrown when a reference host object has a name that is not valid within the
        /// scope of the referencing definition, as follows:
        /// <ui>
        /// <li>message: A referenced name is invalid or not found in the scope of the referencing definition.
        /// param: Reference name.</li>
        /// </ui>
        /// </exception>
        internal void ValidateHostObject(
            NamedDefinition referencingDefinition,
            string hostObjectName )
        {
            // Do not validate when in loading mode. This is because after
            // loading the sequence definition, children definitions can be
            // added before the parents are loaded. This allows for
            // partial validation until the sequence is loaded.
            //
            if ( m_root == null || m_allowReferenceValidation == false )
            {
                return;
            }

            // Validate host name.
            //
            if (hostObjectName == null || hostObjectName.Length == 0)
            {
                return;
            }

            // Find the referenced type.
            //
            NamedDefinition hostDefinition =
                this.FindReferenceDefinition( referencingDefinition, hostObjectName );

            // Verify host object.
            //
            if ( hostDefinition == null )
            {
                throw ( new ArgumentException(
                    SR.GetString( "ReferenceNotFound", hostObjectName ) ) );
            }
        }

        /// <summary>
        /// Finds the sequence definition reference that corresponds to the given
        /// name, based on the given context reference definition.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="referenceName">
        /// The reference name of the sequence definition to find.
        /// </param>
        /// <returns>
        /// A sequence definition with that reference, or <b>null</b>.
        /// </returns>
        /// <remarks>This is a shallow method, so that only definition references
        /// on the <paramref name="referencingDefinition"/> object and its immediate
        /// parent are considered.</remarks>
        public NamedDefinition FindReferenceDefinition(
            NamedDefinition referencingDefinition,
            string referenceName )
        {
            // Validate.
            //
            if (
                ( referenceName == null || referenceName.Length == 0 ) ||
                ( referenceName.IndexOf( '.' ) >= 0 ) )
            {
                return null;
            }

            // Handle '@' reference prefix.
            //
            if ( referenceName.IndexOf( "@" ) == 0 )
            {
                referenceName = referenceName.Substring( 1 );
            }

            string proposedName = string.Empty;

            // Find the containing flow control relative to referencing definition.
            //
            NamedDefinition containingFlowControl = referencingDefinition;
            NamedDefinition currentItem = null;
            for ( ; containingFlowControl != null;
                 containingFlowControl = containingFlowControl.Parent )
            {
                if ( containingFlowControl is FlowControlDefinition )
                {
                    break;
                }

                // Track the closest sequence item for repeat items to find
                // the closest, and then the outer one as well, for the Run
                // items.
                //
                if ( containingFlowControl is
                    FlowControlItemDefinition && currentItem == null )
                {
                    currentItem = containingFlowControl as
                        FlowControlItemDefinition;

                }
            }

            // Looks first for a property local to the containing flow control, such as
            // "Flow.FullName.Name". At root scope it looks for the bare name.
            if ( containingFlowControl != null )
            {
                proposedName = String.Format( "{0}.{1}",
                    containingFlowControl.FullName,
                    referenceName );
            }
            else
            {
                proposedName = referenceName;
            }

            // Search for properties.
            //
            PropertyDefinition property = this.m_root.Builder.Property.Find( proposedName );
            if ( null != property )
            {
                return property;
            }

            // Search for localized shared references.
            //
            if ( proposedName.StartsWith( "Shared." ) )
            {
                string[] parts = proposedName.Split('.');
                if ( parts.Length >= 2 )
                {
                    // Locate named shared type.
                    //
                    proposedName = String.Format("{0}.{1}.{2}",
                        parts[0],
                        parts[1],
                        referenceName );

                    property = m_root.Builder.Property.Find( proposedName );
                    if ( null != property )
                    {
                        return property;
                    }
                }
            }

            // First Priority
            // Search for flow controls with the same name as the current
            // sequence item (repeat repeates, even if it is a control).
            //
            FlowControlDefinition flowControlDefinition = null;
            if ( currentItem != null && currentItem.Name == referenceName )
            {
                proposedName = currentItem.FullName;
                flowControlDefinition =
                    this.m_root.Builder.FlowControl.Find( proposedName );
                if ( flowControlDefinition != null )
                {
                    return flowControlDefinition;
                }
            }

            // Second Priority
            // Search for shared flow controls.
            //
            proposedName = string.Format("{0}{1}", "Shared", '.' + referenceName );

            flowControlDefinition = this.m_root.Builder.FlowControl.Find( proposedName );
            if ( null != flowControlDefinition )
            {
                return flowControlDefinition;
            }

            // Third Priority
            // Search for external flow controls.
            //
            proposedName = string.Format("{0}{1}", "External", '.' + referenceName );

            flowControlDefinition = this.m_root.Builder.FlowControl.Find( proposedName );
            if ( null != flowControlDefinition )
            {
                return flowControlDefinition;
            }

            // Fourth Priority
            // Search for any property system wide.
            //
            property = this.m_root.Builder.Property.Find( referenceName );
            if ( null != property )
            {
                return property;
            }

            // Search for any global flow control item system wide.
            //
            flowControlDefinition = this.m_root.Builder.FlowControl.Find( referenceName );
            if ( null != flowControlDefinition )
            {
                return flowControlDefinition;
            }

            // Fifth Priority
            // Search for a sequence item having the given name in scope
            // of the referencing definition.
            //
            SequenceItemDefinition sequenceItemDefinition =
                FindSequenceItemReferenceDefinition(
                    referencingDefinition, referenceName );
            if ( sequenceItemDefinition != null )
            {
                return sequenceItemDefinition;
            }

            return null;
        }

        /// <summary>
        /// Finds the sequence item definition reference that corresponds to the given
        /// name, based on the given context reference definition.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="referenceName">
        /// The reference name of the sequence definition to find.
        /// </param>
        /// <returns>
        /// A sequence item definition with that reference, or <b>null</b>.
        /// </returns>
        /// <remarks>This is a shallow method, so that only definition references
        /// on the <paramref name="referencingDefinition"/> object and its immediate
        /// parent are considered.</remarks>
        public SequenceItemDefinition FindSequenceItemReferenceDefinition(
            NamedDefinition referencingDefinition,
            string referenceName )
        {
            // Validate.
            //
            if (
                ( referenceName == null || referenceName.Length == 0 ) ||
                ( referenceName.IndexOf( '.' ) >= 0 ) )
            {
                return null;
            }

            // Handle '@' reference prefix.
            //
            if ( referenceName.IndexOf( "@" ) == 0 )
            {
                referenceName = referenceName.Substring( 1 );
            }

            // Search the current list, and then all parent item lists,
            // for the item. Allow for recursion, and repeat loops.
            //
            NamedDefinition containingItem = referencingDefinition;
            for ( ; containingItem != null; containingItem = containingItem.Parent )
            {
                if ( containingItem is SequenceItemDefinition )
                {
                    break;
                }
            }

            // For scope outside of sequence item, return null.
            //
            if ( containingItem == null )
            {
                return null;
            }

            // Handle found in initial list, and then up to its parent,
            // for the outer list, at a flow controller item.
            //
            string containingFlowControlName = containingItem.Name;
            NamedItemList itemList =
                this.m_root.Builder.FlowControl.FindContainingItemList(
                containingItem.FullName );

            // Specify the index of the lowest item in the given item's list,
            // above which references are valid. All references
            // below this list (i.e. to a parent list), are found.
            //
            SequenceItemDefinition lowestItem = containingItem as SequenceItemDefinition ;
            // An item proposed for insertion searches from its proposed predecessor's list and
            // position. This lets references be checked before the item is placed.
            if ( lowestItem != null && lowestItem.ProposedPreviousItem != null )
            {
                containingFlowControlName = lowestItem.ProposedPreviousItem.Name;
                itemList =
                    lowestItem.ProposedPreviousItem.Parent as NamedItemList;
            }

            // Iterate over all lists having scope.
            //
            while ( itemList != null )
            {
                foreach ( SequenceItemDefinition itemDefinition in
                    itemList.Items )
                {
                    // Find first match.
                    //
                    if ( itemDefinition.Name == referenceName &&
                        itemDefinition != containingItem )
                    {
                        return itemDefinition;
                    }

                    // Do not go beyond now.
                    //
                    if ( containingFlowControlName == itemDefinition.Name )
                    {
                        break;
                    }
                }

                // Scope check previous list in queue of those having scope.
                //
                string containingFlowControlNameTmp = itemList.Parent.FullName;
                containingFlowControlName = containingFlowControlNameTmp.Substring(
                    containingFlowControlNameTmp.LastIndexOf( '.' ) + 1);
                itemList = this.m_root.Builder.FlowControl.FindContainingItemList(
                    containingFlowControlNameTmp );
            }

            return null;
        }

        /// <summary>
        /// Finds the reference host object that corresponds to the given
        /// reference name, based on the given context reference definition.
        /// </summary>
        /// <param name="referencingDefinition">
        /// The referencing <see cref="NamedDefinition"/> object.
        /// </param>
        /// <param name="referenceName">
        /// The reference name of the sequence definition to find.
        /// </param>
        /// <returns>
        /// A <see cref="NamedDefinition"/> that is a host for the reference,
        /// or <b>null</b>.
        /// </returns>
        /// <remarks>Because this method only deals with hosts, the minimum reference
        /// name to be found has at least one '.'.</remarks>
        public NamedDefinition FindReferenceHostObjectDefinition(
            NamedDefinition referencingDefinition,
            string referenceName )
        {
            // Validate.
            //
            if (
                ( referenceName == null || referenceName.Length == 0 ) )
            {
                return null;
            }

            // Handle '@' reference prefix.
            //
            if ( referenceName.IndexOf( "@" ) == 0 )
            {
                referenceName = referenceName.Substring( 1 );
            }

            // Find the host name.
            //
            string[] parts = referenceName.Split( '.' );
            string hostName = parts[0];

            // The scope is only within the containing flow control.
            //
            NamedDefinition containingFlowControl = referencingDefinition;
            for ( ; containingFlowControl != null;
                  containingFlowControl = containingFlowControl.Parent )
            {
                if ( containingFlowControl is FlowControlDefinition )
                {
                    break;
                }
            }

            // Test for a property host.
            //
            System.Type containingFlowControlType = null;
            if ( containingFlowControl != null )
            {
                containingFlowControlType = SequenceDefinition.GetType(
                   containingFlowControl.TypeId );
            }

            // A name that is a property of the containing flow control's own type makes that flow
            // control the host.
            if ( containingFlowControlType != null &&
                 containingFlowControlType.GetProperty(hostName) != null )
            {
                return containingFlowControl;
            }

            // Test for a host that is other than the containing definition.
            // This could be another contained flow control.
            //
            bool containingSequenceIsExternal =
                containingFlowControl is ExternalSequenceDefinition;
            if (  containingSequenceIsExternal &&
                  ( (ExternalSequenceDefinition) containingFlowControl).ExternalDefinition != null )
            {
                SequenceDefinition externalDefinition =
                    ( (ExternalSequenceDefinition) containingFlowControl).ExternalDefinition;

                // Internal sequences can access external properties.
                //
                PropertyDefinition property =
                    externalDefinition.Builder.Property.Find( hostName );
                // From inside an external sequence, only public properties of the external
                // definition can act as hosts.
                if ( property != null && property.Access == Access.Public )
                {
                    return containingFlowControl;
                }
            }

            // Non-local search for the host.
            //
            NamedDefinition hostDefinition = FindReferenceDefinition(
                referencingDefinition, hostName );
            return hostDefinition;
        }

        /// <summary>
        /// Creates a new <see cref="ElementValue"/> object of the given definition
        /// type, and sets its value using the given value and type string.
        /// </summary>
        /// <param name="valueDefinitionType">The <see cref="ElementValue"/> derived
        /// <see cref="Type"/>.</param>
        /// <param name="value">The value to use when creating the <see cref="ElementValue"/> object.</param>
        /// <param name="valueTypeId">The type identifier of the value.</param>
        /// <returns>
        /// A new <see cref="ElementValue"/> object of the given derived type,
        /// or <b>null</b>.
        /// </returns>
        public ElementValue CreateElementValue(
            Type valueDefinitionType,
            object value,
            string valueTypeId)
        {
            // Throws if valueDefinitionType is null. A type that is not an ElementValue yields
            // null.
            if ( valueDefinitionType == typeof(ElementValue) ||
                 valueDefinitionType.IsSubclassOf(typeof(ElementValue)) )
            {
                ElementValue elementValue =
                    (ElementValue) Activator.CreateInstance( valueDefinitionType );
                elementValue.TypeId = valueTypeId;
                elementValue.SetValue( value );
                return elementValue;
            }
            return null;
        }

        /// <summary>
        /// A helper method that returns the type, given a type identifier,
        /// from the more specific <see cref="SequenceDefinition.GetType"/>
        /// method.
        /// </summary>
        /// <param name="typeId">A type identifier to get the type for.</param>
        /// <returns>
        /// The <see cref="System.Type"/>, or <b>null</b>.
        /// </returns>
        public System.Type GetType( string typeId )
        {
            return SequenceDefinition.GetType( typeId );
        }

        #endregion Methods

        #region Constants and Fields

        /// <summary>
        /// An identifier that describes the sequence definition format passed during
        /// a clipboard operation.
        /// </summary>
        public const string SequenceDefinitionFormatName = "Agilent.TMFramework.Sequencing.Design.SequenceDefinition";

        // A synchrnonization object.
        private static Object m_synchLock = new Object();

        private SequenceDefinition m_root;
        private FlowControlDefinitionBuilder m_flowControl;
        private SequenceItemDefinitionBuilder m_sequenceItem;
        private PropertyDefinitionBuilder m_property;
        private SequenceDefinitionSubsetBuilder m_definitionSubset;

        private bool m_updatingFlowControlNames;

        private bool m_allowReferenceValidation = true;

        #endregion Constants and Fields
    }
}
