using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// A shared helper class for sequence editing.
    /// </summary>
    /// <remarks>
    /// <b>Thread Affinity:</b> This class is NOT free-threaded. 
    /// Please contact support if this class is going to be used from multiple threads.</remarks>
    public class SequenceGuiHelper : MarshalByRefObject, System.Runtime.Remoting.Lifetime.ISponsor
    {
        /// <summary>
        /// These constants are positions in m_typeImageList and depend on the order in which
        /// BuildTypeImageList adds the fixed bitmaps.
        /// </summary>
        const int ImageIndexSequence = 0;   // This is the Sequence Image in the image list
        const int ImageIndexGlobalVariables = 1;
        const int ImageIndexLocalVariables = 2;
        const int ImageIndexPrimitive = 3;
        const int ImageIndexObject = 4;
        const int ImageIndexMain = 5;
        const int ImageIndexEnd = 6;
        const int ImageIndexRoutines = 7;
        const int ImageIndexRoutinesDisabled = 8;
        const int ImageIndexShared = 9;
        const int ImageIndexExternal = 10;
        const int ImageIndexItemList = 11;
        const int ImageIndexDefaultItem = 12;
        const int ImageIndexDefaultItemDisabled = 13;

        private string m_registrySubKeyName = string.Empty;               // Registry key for storing non-environment-compatible settings in the registry
        SequenceHost m_host = null;                                     // The sequence host/factory.
        event EventHandler _hostCreated;
        event EventHandler _hostRemoving;
        event EventHandler _definitionLoaded;
        event EventHandler _definitionUnloading;
        event DefinitionChangeEventHandler _definitionChanged;
        object m_tag = null;
        System.AppDomain m_userAppDomain = null;
        bool m_inSeparateDomain = false;
        Agilent.TMFramework.ComponentModel.UndoManager m_undoManager = null;
        event EventHandler _onUndoManagerCreated;
        event EventHandler _onUndoManagerRemoving;
        SequenceNodes m_nodes;
        ImageList m_typeImageList = null;
        Hashtable m_imageIndexes;

        /// <summary>
        /// Gets the name of the Global Variables category.
        /// </summary>
        public static string GlobalVariables { 
            get { return SR.GetString("GlobalVariables"); }
        }
        /// <summary>
        /// Gets the name of the Local Variables category.
        /// </summary>
        public static string LocalVariables { 
            get { return SR.GetString("LocalVariables"); }
        }
        /// <summary>
        /// Gets the name of the Routines category.
        /// </summary>
        public static string Routines { 
            get { return SR.GetString("Routines"); }
        }
        /// <summary>
        /// Constructs a new SequenceGuiHelper object. 
        /// </summary>
        public SequenceGuiHelper()
        {
            BuildTypeImageList();
        }

        /// <summary>
        /// Controls the lifetime of the object
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives this object an infinite lease, so it is not disconnected while
            // it is used across the user domain.
            return null;
        }

        /// <summary>
        /// Gets the sequence debug host object that is being used by the SequenceHelper.
        /// </summary>
        [Browsable(false)]
        public SequenceHost Host
        {
            // The getter creates the host the first time, so reading Host can create a domain and
            // raise HostCreated.
            get 
            { 
                // Note: The m_host object is set to null when a user domain is refreshed.
                // However, there is a case where a consumer requests the host object and
                // the user domain has not been refreshed.  Therefore, we must check for
                // null here and refresh the user domain if necessary.
                if (m_host == null)
                    RefreshUserDomain();
                return m_host; 
            }
        }
        /// <summary>
        /// Event that is raised when the host is created.
        /// </summary>
        public event EventHandler HostCreated
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _hostCreated += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _hostCreated -= value; }
        }
        /// <summary>
        /// Event that is raised when the host is being removed.
        /// </summary>
        public event EventHandler HostRemoving
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _hostRemoving += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _hostRemoving -= value; }
        }
        /// <summary>
        /// Event that is raised when the a new sequence definition has been loaded.
        /// </summary>
        public event EventHandler DefinitionLoaded
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _definitionLoaded += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _definitionLoaded -= value; }
        }
        /// <summary>
        /// Event that is raised when the current sequence definition has been unloaded.
        /// </summary>
        public event EventHandler DefinitionUnloading
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _definitionUnloading += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _definitionUnloading -= value; }
        }
        /// <summary>
        /// Event that is raised when the current sequence definition has changed.
        /// </summary>
        public event DefinitionChangeEventHandler DefinitionChanged
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _definitionChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _definitionChanged -= value; }
        }

        /// <summary>
        /// Raises the HostCreated event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnHostCreated(EventArgs e)
        {
            // The helper subscribes to definition load and unload on every new host.
            // OnHostRemoving unsubscribes the same handlers, and every host must pass through it
            // before it is dropped.
            Host.DefinitionLoaded += new EventHandler(Host_DefinitionLoaded);
            Host.DefinitionUnloading += new EventHandler(Host_DefinitionUnloading);
            if (_hostCreated != null) _hostCreated(this, e);
        }

        /// <summary>
        /// Raises the HostRemoving event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnHostRemoving(EventArgs e)
        {
            Host.DefinitionLoaded -= new EventHandler(Host_DefinitionLoaded);
            Host.DefinitionUnloading -= new EventHandler(Host_DefinitionUnloading);
            // A host with no loaded definition has no DefinitionChanged subscription to remove.
            if (Host.Definition != null)
            {
                Host.Definition.DefinitionChanged -= new DefinitionChangeEventHandler(Definition_DefinitionChanged);
            }

            if (_hostRemoving != null) _hostRemoving(this, e);
        }

        /// <summary>
        /// Be sure to have the sequence builder add an undo action when the definition has been changed.
        /// </summary>
        public void Host_DefinitionLoaded(object sender, EventArgs e)
        {
            // Every loaded definition gets a new UndoManager built on its own action manager. Undo
            // history is not carried over between definitions.
            Host.Definition.DefinitionChanged += new DefinitionChangeEventHandler(Definition_DefinitionChanged);
            SetUndoManager(new Agilent.TMFramework.ComponentModel.UndoManager(Host.Definition.UndoActionManager));
            if (_definitionLoaded != null) _definitionLoaded(this, e);
        }

        /// <summary>
        /// Releases builder handler when the host is unloading.
        /// </summary>
        public void Host_DefinitionUnloading(object sender, EventArgs e)
        {
            // This assumes the definition is still loaded at this point. The undo manager is
            // cleared before subscribers are told about the unload.
            Host.Definition.DefinitionChanged -= new DefinitionChangeEventHandler(Definition_DefinitionChanged);
            SetUndoManager(null);
            if (_definitionUnloading != null) _definitionUnloading(this, e);
        }

        /// <summary>
        /// Raises the DefinitionChanged event if the definition changes.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        public void Definition_DefinitionChanged(object sender, DefinitionChangeEventArgs e)
        {
            if (_definitionChanged != null) _definitionChanged(this, e);
        }
        /// <summary>
        /// Gets or sets the tag that can contain consumer-specific information about this object.
        /// </summary>
        /// <remarks>
        /// The Tag object is not stored or used by the helper object.
        /// </remarks>
        public object Tag
        {
            get { return m_tag; }
            set { m_tag = value; }
        }
        /// <summary>
        /// Gets or sets the registry sub key for storing non-environment-compatible settings in the registry
        /// </summary>
        public string RegistrySubKeyName
        {
            // Note: These methods are stored in a SequenceGuiHelper object solely because 
            // they are used simultaneously by both the main window and the variables floating window.
            // No conscious decision was made to put this is in this class.

            get { return m_registrySubKeyName; }
            set { m_registrySubKeyName = value; }
        }
        /// <summary>
        ///  Indicates if this object is in a runtime that is not OK for edits.
        /// </summary>
        public bool IsRuntimeStateOkForEdits
        {
            // Note: This is one of the last methods added because of the need to have edits go into
            // ReadOnly mode prior to the host starting, while the host is running, and after the host ends.
            // This is method is stored in a SequenceGuiHelper object solely because it is used 
            // simultaneously by both the main window and the variables floating window.
            // No conscious decision was made to put this is in this class.
            get
            {
                // With no host, editing is always disallowed. Every running, starting, stopping,
                // paused or simulation state also blocks edits; the remaining states allow them.
                if (Host == null)
                    return false;

                switch (Host.SequenceRuntimeState)
                {
                    case TmExecutableState.Initializing:
                    case TmExecutableState.Running:
                    case TmExecutableState.Pausing:
                    case TmExecutableState.Paused:
                    case TmExecutableState.Stopping:
                    case TmExecutableState.Starting:
                    case TmExecutableState.Simulation:
                    case TmExecutableState.SimulationPaused:
                        return false;
                }
                
                return true;
            }
        }

        /// <summary>
        /// Renames sequence item that has a Name property.
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="newName">The new name</param>
        /// <returns>True if the rename was successful.</returns>
        public bool Rename(SequenceNode node, string newName)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            if (newName == null)
                throw new ArgumentNullException("newName");
            if (!(node.SeqItem is NamedDefinition))
                throw new ArgumentException("Cannot rename.  Item is not a NamedDefinition");

            NamedDefinition seqItem = (NamedDefinition)node.SeqItem;
            string oldName = seqItem.Name;
            string oldFullName = seqItem.FullName;
            string newFull;

            // in case someone is attempting to rename something like
            // 'Location' to 'Global.Location'.
            if (oldName.IndexOf('.') >= 0)
            {
                newFull = oldFullName.Substring(0, oldFullName.LastIndexOf('.') + 1);
                if (!newName.StartsWith(newFull))
                    newName = newFull + newName;
            }
            if (newName == seqItem.Name)
                return true;
            // Rename refuses rather than picking a different name. Any collision makes it return
            // false without changing anything.
            if (GetUniqueName(node, newName) != newName)
                return false;
            seqItem.Name = newName;
            if (seqItem is SequenceItemDefinition)
            {
                SequenceItemDefinition item = seqItem as SequenceItemDefinition;
                // ReportingName is kept equal to Name for both item and flow control definitions.
                if (newName != item.ReportingName)
                    item.ReportingName = newName;
            }
            else if (seqItem is FlowControlDefinition)
            {
                FlowControlDefinition item = seqItem as FlowControlDefinition;
                if (newName != item.ReportingName)
                    item.ReportingName = newName;
            }

            // This updates all the references to the new name when a SequenceItem is renamed. 
            if (seqItem is PropertyDefinition || seqItem is FlowControlDefinition)
            {
                this.Host.Definition.Builder.UpdateReferenceNames(seqItem, oldName, oldFullName, newName);
            }
            return true;
        }
        /// <summary>
        /// Gets a unique name for the specified node given a proposed name.
        /// </summary>
        /// <param name="node">The node</param>
        /// <param name="proposedName">The proposed name</param>
        /// <returns>The unique name given the proposed name</returns>
        private string GetUniqueName(SequenceNode node, string proposedName)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            if (proposedName == null)
                throw new ArgumentNullException("proposedName");
            if (!(node.SeqItem is NamedDefinition))
                throw new ArgumentException("Cannot get a unique name for a sequence item that is " +
                    " not a NamedDefintion.");

            NamedDefinition seqItem = node.SeqItem as NamedDefinition;
            if (proposedName == seqItem.Name)
                return proposedName;

            // Routine names are checked for uniqueness against every flow control. Properties are
            // checked against the whole property list. Items are checked within their own item
            // list.
            if (seqItem.Name.StartsWith("External.") || seqItem.Name.StartsWith("Shared."))
            {
                return Host.Definition.Builder.FindUniqueName(Host.Definition.FlowControls, proposedName);
            }
            if (node.SeqItem is PropertyDefinition)
            {
                return Host.Definition.Builder.FindUniqueName(Host.Definition.Properties, proposedName);
            }
            else if (node.ParentID < 0)
            {
                return proposedName;
            }
            SequenceNode p = m_nodes[node.ParentID];
            if (p == null)
                return proposedName;

            NamedItemList namedItemList = GetNamedItemList(p);
            if (namedItemList == null)
                return proposedName;

            return Host.Definition.Builder.FindUniqueName(namedItemList.Items, proposedName);
        }
        /// <summary>
        /// Determines whether the sequence item is an inline flowcontrol.
        /// </summary>
        /// <param name="node">The node</param>
        /// <returns>True if the item is an inline flowcontrol</returns>
        public static bool IsInlineFlowControl(SequenceNode node)
        {
            if (node == null)
                return false;
            return IsInlineFlowControl(node.SeqItem);
        }
        /// <summary>
        /// Determines whether the sequence item is an inline flowcontrol.
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>True if the item is an inline flowcontrol</returns>
        public static bool IsInlineFlowControl(object item)
        {
            if (item == null)
                return false;

            if (!(item is FlowControlItemDefinition))
                return false;
            SequenceContentKind kind = ((FlowControlItemDefinition)item).ContentKind;
            if (kind == null)
                return false;
            // Any flow control item that is not a plain call to a routine counts as inline. A
            // missing ContentKind counts as not inline.
            return kind.RuntimeTypeId != typeof(FlowControlCallRuntime).FullName;
        }
        /// <summary>
        /// Find the parent for a new item.
        /// </summary>
        /// <param name="insertIndex">The location to find the parent.</param>
        /// <returns>The parent for a new item.</returns>
        public NamedDefinition FindParent(int insertIndex)
        {
            if (insertIndex < 0)
                throw new ArgumentOutOfRangeException("insertIndex", insertIndex, 
                    "insertIndex must be not be negative and less than the number of nodes.");
            if (insertIndex >= m_nodes.Count)
                throw new ArgumentOutOfRangeException("insertIndex", insertIndex, 
                    "insertIndex must be not be negative and less than the number of nodes.");

            SequenceNode node = m_nodes[insertIndex];
            NamedDefinition list = GetNamedItemList(node);

            // Nodes that are not lists themselves fall back to the parent node's list. The result
            // is null if the node is the root or has no usable parent.
            if (list == null)
            {
                if (node.ParentID < 0 || node.ParentID >= m_nodes.Count)
                    return null;
                node = m_nodes[node.ParentID];
                list = GetNamedItemList(node);
            }
            return list;
        }
        /// <summary>
        /// Determines whether the specifed SequenceContentKind is a Serial or Parallel group.
        /// </summary>
        /// <param name="kind">The kind</param>
        /// <returns>True if the defintion is a Serial or Parallel group</returns>
        public bool IsGroup(SequenceContentKind kind)
        {
            // All four type ids must match. A kind that shares the definition type but has another
            // host object is not a group.
            return (kind.DefinitionTypeId == typeof(FlowControlItemDefinition).FullName &&
                kind.EditorTypeId == typeof(FlowControlItemEditor).FullName &&
                kind.RuntimeTypeId == typeof(FlowControlItemRuntime).FullName &&
                kind.HostObjectTypeId == typeof(SerialFlowControl).FullName);
        }

        /// <summary>
        /// Attempts to improve a problem description.
        /// </summary>
        /// <param name="description">The original problem description.</param>
        /// <param name="newDescription">The new problem description.</param>
        /// <remarks>If either description is empty then the other description will be returned without 
        /// ant additions.</remarks>
        /// <returns>The concatenated and formatted problem description.</returns>
        public static string AddProblemDescription(string description, string newDescription)
        {
            if (description == null || description == string.Empty)
                return newDescription;
            if (newDescription == null || newDescription == string.Empty)
                return description;

            string prefix = string.Empty;
            // A description that already starts with the localized "Problems" heading is not
            // prefixed again. The heading added here is the literal English text, so localized and
            // English headings can differ.
            if (!description.StartsWith(SR.GetString("Problems")))
                prefix = "Problems:\r\n  > ";

            // Each description gets its own "  > " bullet. For example, "a" and "b" give
            // "Problems:\r\n  > a\r\n  > b".
            return prefix + description + "\r\n  > " + newDescription;
        }

        /// <summary>
        /// Gets or sets whether domain management management software is supported. 
        /// </summary>
        /// <remarks>Must be set before UserDomain is built.</remarks>
        public bool InSeparateDomain
        {
            get { return m_inSeparateDomain; }
            set { m_inSeparateDomain = value; }
        }
        /// <summary>
        /// Unloads the sequence debug host domain.
        /// </summary>
        public void UnloadUserDomain()
        {
            // Removal is announced while the host is still reachable, before the domain is
            // unloaded. The global default service provider is cleared too, so nothing keeps
            // calling into the unloaded domain.
            if (m_userAppDomain != null)
            {
                if (m_host != null)
                {
                    OnHostRemoving(new EventArgs());
                }

                m_host = null;
                System.AppDomain.Unload(m_userAppDomain);
                m_userAppDomain = null;
                Agilent.TMFramework.ComponentModel.Utility.TmDefaultServiceProvider.DefaultServiceProvider = null;
            }
        }
        /// <summary>
        /// Builds the sequence debug host.
        /// </summary>
        public bool RefreshUserDomain()
        {
            // The old host is always announced as removing first, so that handlers are detached
            // before it is replaced.
            if (m_host != null)
            {
                OnHostRemoving(new EventArgs());
            }
            m_host = null;

            // In-process mode creates the host directly and never unloads a domain. A previously
            // created separate domain is left as it is.
            if (!m_inSeparateDomain)
            {
                // build the user domain without using the another domain.
                // build the host now
                m_host = new SequenceHost();
                Agilent.TMFramework.ComponentModel.Utility.TmDefaultServiceProvider.DefaultServiceProvider = m_host;
            }
            else
            {
                // The old domain is unloaded before a new one is created. OnHostRemoving has
                // already run, and m_host is null, so the unload does not announce the removal
                // again.
                UnloadUserDomain();

                // Create User Domain
                AppDomainSetup domainSetup = new AppDomainSetup();
                Type typeOfHost = typeof(SequenceHost);
                string appBase = System.AppDomain.CurrentDomain.BaseDirectory;
                // The new domain uses this domain's base directory, so the host assembly is loaded
                // from the same folder.
                domainSetup.ApplicationBase = appBase;
                m_userAppDomain = AppDomain.CreateDomain("AgilentSequence", null, domainSetup);
                m_host = (SequenceHost)m_userAppDomain.CreateInstanceAndUnwrap(
                    typeOfHost.Assembly.FullName, 
                    typeOfHost.FullName, false, 
                    System.Reflection.BindingFlags.Default, null, null, null, null, null);

                Agilent.TMFramework.ComponentModel.Utility.TmDefaultServiceProvider.DefaultServiceProvider = m_host;
            }


            // HostCreated fires only after m_host and the default service provider are set, so
            // handlers can use Host without creating it again.
            OnHostCreated(new EventArgs());
            return true;
        }

        /// <summary>
        /// Returns the initial lease for this object.
        /// </summary>
        /// <param name="lease">The initial lease.</param>
        /// <returns>The renewal time for the lease.</returns>
        /// <remarks>This implementation renews the lease until this object is garbage collected.</remarks>
        public TimeSpan Renewal(System.Runtime.Remoting.Lifetime.ILease lease)
        {
            // Each renewal extends the lease by 30 seconds. This keeps the remote objects that
            // have this sponsor registered alive for as long as this helper keeps answering.
            lease.Renew(TimeSpan.FromMinutes(0.5));
            return TimeSpan.FromMinutes(0.5);
        }

        /// <summary>
        /// Gets the undo manager representing the current sequence being edited.
        /// </summary>
        /// <value>The UndoManager</value>
        [Browsable(false)]
        public virtual Agilent.TMFramework.ComponentModel.UndoManager UndoManager
        {
            get { return m_undoManager; }
        }

        private void SetUndoManager(Agilent.TMFramework.ComponentModel.UndoManager value)
        {
            // Setting the same manager again does nothing. The old manager is announced as
            // removing before it is invalidated, so listeners can still use it while they detach.
            if (value == m_undoManager)
                return;
            if (m_undoManager != null)
            {
                OnUndoManagerRemoving(new EventArgs());
                m_undoManager.Invalidate();
            }
            m_undoManager = value;
            if (m_undoManager != null)
            {
                OnUndoManagerCreated(new EventArgs());
            }
        }

        /// <summary>
        /// Event that is raised when a new undo manager is created.
        /// </summary>
        public event EventHandler UndoManagerCreated
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _onUndoManagerCreated += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _onUndoManagerCreated -= value; }
        }
        /// <summary>
        /// Event that is raised when the current undo manager is creing removed.
        /// </summary>
        public event EventHandler UndoManagerRemoving
        {
            //member implementation
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { _onUndoManagerRemoving += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { _onUndoManagerRemoving -= value; }
        }

        /// <summary>
        /// Raises the OnUndoManagerCreated event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnUndoManagerCreated(EventArgs e)
        {
            if (_onUndoManagerCreated != null) _onUndoManagerCreated(this, e);
        }
        /// <summary>
        /// Raises the OnUndoManagerRemoving event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected virtual void OnUndoManagerRemoving(EventArgs e)
        {
            if (_onUndoManagerRemoving != null) _onUndoManagerRemoving(this, e);
        }

        /// <summary>
        /// Registers an undo action that is to be added.
        /// </summary>
        /// <param name="undoAction">Undo action.</param>
        public void RegisterUndo(Agilent.TMFramework.ComponentModel.UndoAction undoAction)
        {
            if (m_undoManager == null)
                return;
            // Undo registration does nothing while no definition is loaded.
            m_undoManager.RegisterOnDeckCheckpointUndoAction(undoAction);
        }

        /// <summary>
        /// Registers an undo action that is to be added.
        /// </summary>
        /// <param name="name">Name for undo action.</param>
        public void RegisterUndo(string name)
        {
            if (m_undoManager == null)
                return;

            Agilent.TMFramework.ComponentModel.UndoAction u = new Agilent.TMFramework.ComponentModel.UndoAction();
            u.Name = name;
            m_undoManager.RegisterOnDeckCheckpointUndoAction(u);
        }

        /// <summary>
        /// Clears the current registered undo action.
        /// </summary>
        public void ClearUndo()
        {
            if (m_undoManager == null)
                return;
            m_undoManager.ClearOnDeckCheckpointUndoAction();
        }

        #region Image List Support
        /// <summary>
        /// Gets the ImageList that provides images representing the current sequence items.
        /// </summary>
        public ImageList TypeImageList { get { return m_typeImageList; }}
        
        /// <summary>
        /// Gets the Image representing node.
        /// </summary>
        /// <param name="node">A SequenceNode</param>
        /// <returns>Image representing the node.</returns>
        public Image GetImage(SequenceNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // Negative and too-large indexes both throw instead of returning a blank image.
            if (node.ImageIndex >= m_typeImageList.Images.Count)
                throw new IndexOutOfRangeException("Index is greater than the number of images in the TypeImageList.");
            if (node.ImageIndex < 0)
                throw new IndexOutOfRangeException("Index must be than 0 and less than the number of images in the " +
                    "TypeImageList.");

            return m_typeImageList.Images[node.ImageIndex];
        }
        /// <summary>
        /// Gets the Image representing the specifed SequenceContentKind.
        /// </summary>
        /// <param name="kind">The SequenceContentKind</param>
        /// <returns>Image representing the kind.</returns>
        public Image GetImage(SequenceContentKind kind)
        {
            if (kind == null)
                return null;
            return m_typeImageList.Images[GetImageIndex(kind)];
        }
        private void BuildTypeImageList()
        {
            m_typeImageList = new ImageList();
            // Magenta-like (0xfe, 0, 0xfe) is treated as transparent for images that are added
            // without an explicit colour.
            m_typeImageList.TransparentColor = Color.FromArgb(0xfe, 0, 0xfe);
            m_typeImageList.ColorDepth = ColorDepth.Depth24Bit;
            string baseResourceName = this.GetType().Namespace + ".Images.";
            // The order of these Add calls must match the ImageIndex constants above: the image
            // added first is index 0 (Sequence) and the last is 13 (DefaultItemDisabled). Content
            // kind images are appended from index 14 onward.
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Sequence.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "GlobalVariables.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "LocalVariables.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Primitive.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Object.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Main.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "End.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Routines.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "RoutinesDisabled.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "Shared.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "External.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "ItemList.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "DefaultItem.bmp"));
            m_typeImageList.Images.Add(GetBitmap(baseResourceName + "DefaultItemDisabled.bmp"));

            // create a hashtable of indexes for sequence languages, this will drastically make this method faster
            m_imageIndexes = new Hashtable();
            SequenceContentKind[] kinds = SequenceHost.SequenceContentKinds;
            Bitmap bitmap;
            Color color;
            int i;

            foreach (SequenceContentKind kind in kinds)
            {
                // Kinds labelled "-" get no image and no hashtable entry, so GetImageIndex returns
                // the default item image for them.
                if (kind.Label != "-")
                {
                    bitmap = GetBitmap(kind.ImageResourceName);
                    if (bitmap == null)
                    {
                        // Kinds whose bitmap is missing share the default item image and add
                        // nothing to the list, so they take no slot of their own.
                        m_imageIndexes.Add(kind.Label, ImageIndexDefaultItem);
                    }
                    else
                    {
                        // The bottom-right pixel of each bitmap is taken as its transparent
                        // colour. The list-wide TransparentColor is not used for images added this
                        // way.
                        color = bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1);
                        i = m_typeImageList.Images.Add(bitmap, color);
                        // Hashtable.Add throws on a duplicate key, so two content kinds with the
                        // same Label would make the constructor throw.
                        m_imageIndexes.Add(kind.Label, i);

                        // Not all items have disabled images.
                        if (kind.SectionName != string.Empty)
                        {
                            // If the configuration gives no disabled entry, the enabled
                            // ImageResourceName is used as the fallback. In that case the same
                            // bitmap is loaded a second time.
                            string disabledResourceName = ConfigurationData.GetData(null,
                                kind.SectionName + "/disabledImageResourceName",
                                kind.ImageResourceName) as string;
                            Bitmap disabledBitmap = GetBitmap(disabledResourceName);
                            if (disabledBitmap == null)
                                m_typeImageList.Images.Add(bitmap, color);
                            else
                            {
                                color = disabledBitmap.GetPixel(disabledBitmap.Width - 1, disabledBitmap.Height - 1);
                                m_typeImageList.Images.Add(disabledBitmap, color);
                            }
                        }
                    }
                }
            }
        }
        private Bitmap GetBitmap(string imageResourceName)
        {
            if (imageResourceName == string.Empty)
                return null;

            Stream s = this.GetType().Module.Assembly.GetManifestResourceStream(imageResourceName);
            if (s == null)
            {
                return null;
            }
            return new Bitmap(s);
        }

        private int GetImageIndex(SequenceContentKind kind)
        {
            if (kind == null)
                return ImageIndexDefaultItem;
            return GetImageIndex(kind.Label);
        }

        // This assumes that case-sensitive label names are used
        private int GetImageIndex(string label)
        {
            if (m_imageIndexes.Contains(label))
                return (int)m_imageIndexes[label];
            return ImageIndexDefaultItem;
        }
        #endregion

        /// <summary>
        /// Gets the display name for the specified item name.
        /// </summary>
        /// <param name="itemName">The item name.</param>
        /// <returns>External and Shared names stripped of the prefix ('External.' or 'Shared.'). 
        /// Otherwise returns unchanged itemName. </returns>
        public static string GetDisplayName(string itemName)
        {
            if (itemName.StartsWith("External."))
                return itemName.Remove(0, 9);  // remove 9 characters ('External.' = 9 characters)
            else if (itemName.StartsWith("Shared."))
                return itemName.Remove(0, 7);  // remove 7 characters ('Shared.' = 7 characters)
            else
                return itemName;
        }

        /// <summary>
        /// Get the nodes showing the sequence heirarchy
        /// </summary>
        /// <returns>The nodes object</returns>
        public SequenceNodes GetSequenceNodes()
        {
            // Nodes are built lazily. The result is still null if the host has no definition.
            if (m_nodes == null)
                UpdateSequenceNodes();
            return m_nodes;
        }
        /// <summary>
        /// Clears the Selected state of each node.
        /// </summary>
        public void ClearSelectedNodes()
        {
            if (m_nodes == null)
                return;
            foreach (object o in m_nodes)
            {
                SequenceNode node = o as SequenceNode;
                if (node != null)
                    node.Selected = false;
            }
        }
        private void AddNode(SequenceNode node)
        {
            // Nodes are dropped when m_nodes is null, so UpdateSequenceNodes must create the
            // collection before the first AddNode.
            if (m_nodes != null)
            {
                m_nodes.Add(node);
                // The node carries its item's own problems, joined as the editor joins them for
                // its summary.
                IValidatable validatable = node.SeqItem as IValidatable;
                ProblemList problems = (validatable != null) ? validatable.Validate() : null;
                if (problems != null)
                    foreach (Problem problem in problems)
                        node.ProblemDescription = AddProblemDescription(node.ProblemDescription, problem.FullDescription);
                MarshalByRefObject r = node.SeqItem as MarshalByRefObject;
                if (r != null)
                {
                    // A sponsor is registered on every remote sequence item that gets a node.
                    // Without it, items living in the separate domain could be disconnected while
                    // the tree still refers to them. Items that are not MarshalByRefObject, or
                    // that have no lease, are skipped.
                    System.Runtime.Remoting.Lifetime.ILease lease = 
                        (System.Runtime.Remoting.Lifetime.ILease)r.GetLifetimeService();
                    if (lease != null)
                        lease.Register(this);
                }
            }
        }
        
        /// <summary>
        /// Updates the sequence node helper to match the current node list in the host.
        /// </summary>
        /// <remarks>If the host does not have a sequence definition, the nodes will be null. </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
             Justification="We may not need to be revisting this once we get the tree replacement in place")]
        public void UpdateSequenceNodes()
        {
            SequenceDefinition sequenceDef = this.Host.Definition;

            //If we don't have a sequence defintion, just return - clear out sequence nodes
            if (sequenceDef == null)
            {
                // Without a definition, the tree is cleared and the lookups that index m_nodes
                // cannot be used.
                m_nodes = null;
                return;
            }

            //Create the sequenceNodes      
            m_nodes = new SequenceNodes();

            //  Sequence
            SequenceNode node = new SequenceNode();
            // Node IDs are handed out in the order nodes are added, so a node's ID equals its
            // position in m_nodes. Code elsewhere relies on this when it indexes m_nodes by ID or
            // ParentID. Every builder must increment curID exactly once for each node it adds.
            int curID = 0;
            node.ID = curID;
            curID++;
            // The root is the only node with ParentID -1 and always has ID 0. Walks up the tree
            // stop at ID 0 or at a negative ParentID.
            node.ParentID = -1;
            node.Name = sequenceDef.Name;
            node.SeqItem = sequenceDef;
            node.ImageIndex = ImageIndexSequence;

            AddNode(node);

            //  Variables
            BuildVariablesNodes(ref curID, node.ID, string.Empty);

            //  Initialize (if one exists)
            foreach (FlowControlDefinition flowCtrl in sequenceDef.FlowControls)
            {
                // Only the first non-inline flow control named "Initialize" is shown, and it is
                // placed under the root before Main. If a sequence has no Initialize, no node is
                // added for it.
                if (flowCtrl.Use != FlowControlUse.Inline && flowCtrl.Name == "Initialize")
                {
                    // Build the flow control nodes for Initialize
                    BuildFlowControlNodes(ref curID, 0, sequenceDef, flowCtrl, ImageIndexMain);
                    break;
                }
            }
						
            //  Main (if one exists)
            foreach (FlowControlDefinition flowCtrl in sequenceDef.FlowControls)
            {
                // Main is found the same way as Initialize, and only its first non-inline match is
                // used.
                if (flowCtrl.Use != FlowControlUse.Inline && flowCtrl.Name == "Main")
                {
                    // Build the flow control nodes for Main
                    BuildFlowControlNodes(ref curID, 0, sequenceDef, flowCtrl, ImageIndexMain);
                    break;
                }
            }
						
            //  Routines

            // add routines category as a child to the sequence definiton
            SequenceNode routineCategory = new SequenceNode();
            routineCategory.ID = curID;
            curID++;
            routineCategory.ParentID = 0; // ID for the sequence node
            routineCategory.Name = Routines;
            routineCategory.ImageIndex = ImageIndexRoutines;

            AddNode(routineCategory);

            // cycle through the flowctrl's.  if its a routine that is not inline then
            // it is a child of routines category.
            foreach (FlowControlDefinition flowCtrl in sequenceDef.FlowControls)
            {
                // Only Shared and External flow controls become routine nodes. Standard and Inline
                // flow controls are not listed under Routines.
                switch (flowCtrl.Use)
                {
                    case FlowControlUse.Shared:
                        BuildFlowControlNodes(ref curID, routineCategory.ID, sequenceDef, flowCtrl, ImageIndexShared);
                        // At this point routineCategory.ResultsUsed is only Yes if an earlier
                        // External routine has already marked a call path up to it. External
                        // routines always mark their callers.
                        if (routineCategory.ResultsUsed == ResultsUsed.Yes)
                            SetResultsUsedYesForRoutineCalls(flowCtrl.FullName);
                        break;
                    case FlowControlUse.External:
                        BuildFlowControlNodes(ref curID, routineCategory.ID, sequenceDef, flowCtrl, ImageIndexExternal);
                        SetResultsUsedYesForRoutineCalls(flowCtrl.FullName);
                        break;
                }
            }
        }

        private void SetResultsUsedYesForRoutineCalls(string routineName)
        {
            foreach (SequenceNode seqNode in m_nodes)
            {
                if (seqNode.SeqItem is FlowControlItemDefinition)
                {
                    FlowControlItemDefinition item = seqNode.SeqItem as FlowControlItemDefinition;

                    // the reference object name ends with the flowcontrol name
                    if (routineName.EndsWith(item.HostObject))
                    {
                        NamedDefinition def = Host.Definition.Builder.FindReferenceDefinition(
                            (NamedDefinition)seqNode.SeqItem, item.HostObject);

                        // the routine name matches, so this call calls the routine
                        if (def != null && def.FullName == routineName)
                        {
                            seqNode.ResultsUsed = ResultsUsed.Yes;
                            // set all parents up until we get to the root node or we reach a marked node
                            SequenceNode parent = m_nodes[seqNode.ParentID];
                            // The walk stops at the root (ID 0) or at a parent that is already
                            // marked. Ancestors above a marked node are assumed to be marked
                            // already, which keeps repeated calls cheap.
                            while (parent != null && parent.ID != 0)
                            {
                                if (parent.ResultsUsed == ResultsUsed.Yes)
                                    break;
                                parent.ResultsUsed = ResultsUsed.Yes;
                                parent = m_nodes[parent.ParentID];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the variables category node and a node for each variable in the specified view.
        /// </summary>
        /// <param name="curID">The next free node ID.</param>
        /// <param name="parentID">The ID of the parent node.</param>
        /// <param name="viewFilter">The view filter; empty for global variables.</param>
        /// <remarks>
        /// <para>A seq defintion with global and local properties will generate a tree node hierarchy like this:</para>
        /// <para>    n0 = seqdef.Properties (SequenceNode.SeqItem)</para>	 
        /// <para>       n1 = global vars</para>
        /// <para>          n2 = prop2  (could be a group if the property being named included a period)</para>	
        /// <para>          n2 = prop3  (could be a group if the property being named included a period)</para>
        /// <para>       n4 = local vars</para>
        /// <para>          n5 = prop4</para>	
        /// <para>          n5 = prop5</para>		
        /// </remarks>
        private void BuildVariablesNodes(ref int curID, int parentID, string viewFilter)
        {
            // add variables category as a child to the sequence definiton

            SequenceNode node = new SequenceNode();
            node.ID = curID;
            node.ParentID = parentID;
            
            // An empty viewFilter means global variables. Any other value is the full name of a
            // Shared flow control whose local variables are listed.
            if(viewFilter == string.Empty)
            {
                node.Name = GlobalVariables;
                node.ImageIndex = ImageIndexGlobalVariables;
            }
            else
            {
                node.Name = LocalVariables;
                node.ImageIndex = ImageIndexLocalVariables;
            }
            node.SeqItem = Host.Definition.Properties;
            node.ItemSummary = viewFilter;
            AddNode(node);

            curID++;

            //Add each variable as a child node to the category.
            int catID = node.ID;
            // The shared PropertyList's ViewFilter is changed temporarily so that it enumerates
            // only this scope. It is restored afterwards. An exception inside the loop would leave
            // the filter changed.
            string ov = Host.Definition.Properties.ViewFilter;
            Host.Definition.Properties.ViewFilter = viewFilter;

            foreach (PropertyDefinition prop in Host.Definition.Properties)
            {
                // The user does not add global variables under the Shared subcategory, only local.
                // So, Global vars never have Shared in name.
                string txt = Host.Definition.Properties.FilteredRelativeName(prop);
                // FilteredRelativeName returns an empty string for properties hidden by the
                // current filter, so those get no node and use no ID.
                if (txt == string.Empty) // Skip this one since its hidden
                    continue;

                //Add a node for it, with the appropriate image
                node = new SequenceNode();
                node.ID = curID;
                node.ParentID = catID; 
                node.Name = txt;
                node.SeqItem = prop;
                node.ItemSummary = prop.ToString();
            
                string typeId = prop.TypeId;
                // Type.GetType returns null for type names it cannot resolve from here. Those
                // properties get the object image, as do non-primitive types other than string.
                Type t = Type.GetType(typeId);
                if (t != null && (t.IsPrimitive || t == typeof(string)))
                    node.ImageIndex = ImageIndexPrimitive;
                else
                    node.ImageIndex = ImageIndexObject;		//that is we should display the package image for it.
                AddNode(node);
                curID++;
            }
            Host.Definition.Properties.ViewFilter = ov;
        }

        /// <summary>
        /// Builds the node for a flow control and the nodes for its variables and item lists.
        /// </summary>
        /// <param name="curID">The next free node ID.</param>
        /// <param name="parentID">The ID of the parent node.</param>
        /// <param name="sequenceDef">The sequence definition.</param>
        /// <param name="flowcontrol">The flow control.</param>
        /// <param name="imageIndex">The image index for the flow control node.</param>
        private void BuildFlowControlNodes(ref int curID, int parentID, SequenceDefinition sequenceDef,
            FlowControlDefinition flowcontrol, int imageIndex)
        {

            // add flow control node as a child to the parent node
            SequenceNode node = new SequenceNode();
            node.ID = curID;
            node.ParentID = parentID;
            node.Name = GetDisplayName (flowcontrol.Name);
            node.ImageIndex = imageIndex;
            node.SeqItem = flowcontrol;
            node.ItemSummary = flowcontrol.ToString();

            AddNode(node);
            curID++;

            // add local variables node as a child to flow control node
            if (flowcontrol.Use == FlowControlUse.Shared)
                BuildVariablesNodes(ref curID, node.ID, flowcontrol.FullName);

            // build items of flowcontrol node
            foreach (NamedItemList seqItems in flowcontrol.ItemLists)
                BuildItemListNodes(ref curID, sequenceDef, node.ID, seqItems);
        }
        /// <summary>
        /// The recursive method to build, sequence item nodes for a flow control node.
        /// </summary>
        /// <param name="curID">The next free node ID.</param>
        /// <param name="seqDef">The sequence definition.</param>
        /// <param name="flowcontrolID">The ID of the flow control node.</param>
        /// <param name="seqItems">The item list.</param>
        /// <remarks>
        /// <para>The recursion comes in when they add a flowcontrol node to the definition as a sequence item. We have to come back to this 
        /// method to build up that sequence items list.</para>
        /// </remarks>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
             Justification="We may not need to be revisting this once we get the tree replacement in place")]
        private void BuildItemListNodes(ref int curID, SequenceDefinition seqDef, int flowcontrolID, NamedItemList seqItems)
        {
            SequenceNode node = null;
            int parentID = flowcontrolID;
            // The default list named "Items" gets no node of its own, and its items hang directly
            // under the flow control. Lists with any other name get an item-list node that becomes
            // the parent of their items.
            if (seqItems.Name != "Items")
            {
                parentID = curID;

                node = new SequenceNode();
                node.ID = curID;
                node.ParentID = flowcontrolID;
                node.Name = seqItems.Name;
                node.ImageIndex = ImageIndexItemList;
                node.SeqItem = seqItems;
                AddNode(node);
                curID++;
            }

            // add each sequence item as a child node to flow control node
            foreach (SequenceItemDefinition seqItem in seqItems.Items)
            {
                node = new SequenceNode();
                node.ID = curID;
                node.ParentID = parentID;
                node.Name = seqItem.Name;
                node.ItemSummary = seqItem.ToString();
                
                node.ImageIndex = GetImageIndex(seqItem.ContentKind);
                // The ID is reserved before any recursion, so that nested children numbered after
                // it still keep ID equal to position once this node is added ahead of them.
                curID++;

                // Calls through ISequenceControl to an Inline flow control are expanded in place:
                // the call node is added first, and the inline routine's item lists are built
                // beneath it recursively. That is why this node is added before its children here,
                // while other nodes are added at the end.
                if (seqItem.MethodCall != null && seqItem.MethodCall.InterfaceId == "Agilent.TMFramework.Sequencing.ISequenceControl")
                {
                    FlowControlDefinition flowControl = null;

                    NamedDefinition hostObjRef = this.Host.Definition.Builder.FindReferenceDefinition(
                        seqItem, seqItem.HostObject);

                    flowControl = hostObjRef as FlowControlDefinition;

                    if(flowControl != null)
                    {
                        if(flowControl.Use == FlowControlUse.Inline)
                        {
                            node.SeqItem = seqItem;
                            node.ItemSummary = seqItem.ToString();
                            AddNode(node);

                            foreach(NamedItemList itemList in flowControl.ItemLists)
                            {
                                BuildItemListNodes(ref curID, seqDef, node.ID, itemList);
                            }

                            continue;
                        }
                    }
                }

                if(seqItem.MethodCall != null)
                    node.ItemSummary = seqItem.MethodCall.ToString();
                else
                    node.ItemSummary = seqItem.ToString();

                // A limit check marks itself and each ancestor below the root as having its
                // results used. The walk stops at the first ancestor whose ResultsUsed is already
                // non-zero.
                if (seqItem.ContentKind != null && 
                    seqItem.ContentKind.RuntimeTypeId == typeof(LimitCheckItemRuntime).FullName)
                {
                    // set the parent nodes until we get to the root node'
                    node.ResultsUsed = ResultsUsed.Yes;
                    // m_nodes[node.ParentID] works here because the parent node was added before
                    // this item was built.
                    SequenceNode parent = m_nodes[node.ParentID];
                    while (parent != null && parent.ID != 0)
                    {
                        if (parent.ResultsUsed != 0)
                            break;
                        parent.ResultsUsed = ResultsUsed.Yes;
                        parent = m_nodes[parent.ParentID];
                    }
                }

                node.SeqItem = seqItem;
                AddNode(node);
            }
        }
        /// <summary>
        /// Get the index of a sequence item in relation to the node passed in.
        /// </summary>
        /// <param name="itemList">The collection of NamedDefinition's.</param>
        /// <param name="node">The SequenceNode associated with the sequenceitem.</param>
        /// <returns>The index if found.</returns>
        private int getSequenceItemIndex(NamedItemList itemList, SequenceNode node)
        {
            // The search is by reference identity, not by name. The result is -1 when the node's
            // item is not in the list.
            if (itemList == null || node == null)
                throw new Exception(@"Cannot search for node.  Parameters set to null.");
            int index = 0;
            foreach (NamedDefinition item in itemList.Items)
            {
                // The row count comes from ImageIndexItemList, which is 11, so the initializer
                // must hold exactly 11 pairs or the array will not compile. Adding a symbol means
                // changing that size expression as well. Column 0 holds the text name and column 1
                // the displayed symbol.
                if (item == node.SeqItem)
                    return index;
                index++;
            }

            return -1;
        }
        /// <summary>
        /// Determines whether a sequence node may be moved up in index.
        /// </summary>
        /// <param name="ID">The sequence node index.</param>
        /// <returns>True if the item may be moved up in index.</returns>
        public bool CanMoveNodeUp(int ID)
        {
            return CanMoveNode(ID, false);
        }
        /// <summary>
        /// Determines whether a sequence node may be moved down in index.
        /// </summary>
        /// <param name="ID">The sequence node index.</param>
        /// <returns>True if the item may be moved down in index.</returns>
        public bool CanMoveNodeDown(int ID)
        {
            return CanMoveNode(ID, true);
        }
        private bool CanMoveNode(int ID, bool moveDown)
        {
            if (ID < 0 || ID >= m_nodes.Count)
                return false;
            if (moveDown & ID == m_nodes.Count)
                return false;
            if (!moveDown && ID == 0)
                return false;

            SequenceNode node = m_nodes[ID];
            if (node == null)
                return false;

            // you cannot move the Sequence or 'Global', 'Local' or 'RoutinesCategory' node.
            if (node.ParentID == -1)
                return false;
            if (node.ParentID == 0)
                return false;

            // we cannot use item lists with this code
            if (node.SeqItem is NamedItemList)
                return false;

            // we cannot move the variables list
            if (node.SeqItem is PropertyList)
                return false;

            if (node.SeqItem is PropertyDefinition)
            {
                PropertyDefinition item = (PropertyDefinition)node.SeqItem;
                int index = Host.Definition.Properties.IndexOf(item);
                if (index < 0)
                    return false;
                if (moveDown && index == Host.Definition.Properties.Count - 1)
                    return false;
                if (!moveDown && index == 0)
                    return false;

                // check to see if there is another item in the same property 'scope'
                // where scope is as defined by a property's statement like abc.def
                // where abc is the scope and def is the name.  So we will check to see
                // if there is another abc item in this direction when trying to disallow
                // moving this item before another abc item.
                string scope = string.Empty;
                if (!IsPropertySameScope(item, string.Empty))
                {
                    scope = item.FullName.Substring(0, item.FullName.LastIndexOf('.'));
                }

                int start = 0;
                int end = 0;
                if (moveDown)
                {
                    start = index + 1;
                    end = Host.Definition.Properties.Count - 1;
                }
                else
                {
                    start = 0;
                    end = index - 1;
                }
                for (int i = start; i <= end; i++)
                {
                    if (IsPropertySameScope(Host.Definition.Properties[i], scope))
                        return true;
                }

                return false;
            }

            FlowControlDefinition fcDef = null;
            
            // Flow controls are considered sequence items, so we need to determine whether this sequence item
            // is a big flow control.
            if (node.SeqItem is FlowControlDefinition && !IsInlineFlowControl(node))
            {
                fcDef = node.SeqItem as FlowControlDefinition;
                int index = Host.Definition.FlowControls.IndexOf(fcDef);
                if (index < 0)
                    return false;
                if (!moveDown && index == 0)
                    return false;
                if (moveDown && index == Host.Definition.FlowControls.Count - 1)
                    return false;

                int start = 0;
                int end = 0;
                if (moveDown)
                {
                    start = index + 1;
                    end = Host.Definition.FlowControls.Count - 1;
                }
                else
                {
                    start = 0;
                    end = index - 1;
                }
                // A routine can move only if some Shared or External flow control exists in that
                // direction, so it can swap past routines but never past Main or Initialize alone.
                for (int i = start; i <= end; i++)
                {
                    fcDef = Host.Definition.FlowControls[i];
                    if (fcDef.Use == FlowControlUse.Shared || fcDef.Use == FlowControlUse.External)
                        return true;
                }

                return false;
            }

            // try to move the item's index in the list of sequence items for itemList
            // if its at the bottom, then we have to look at the parent to see if we can
            // move down to a below group
            SequenceNode sn = m_nodes[node.ParentID];
            // Inside a non-inline routine, items cannot leave their list by moving up or down. In
            // every other case the item may move, and MoveNode resolves whether it goes into a
            // neighbouring list.
            if (sn.SeqItem is FlowControlDefinition &&
                ((FlowControlDefinition)sn.SeqItem).Use != FlowControlUse.Inline)
            {
                NamedItemList itemList = GetNamedItemList(sn);
                if (itemList == null)
                    return false;
                int curIndex = getSequenceItemIndex(itemList, node);
                if (moveDown)
                {
                    if (curIndex == itemList.Items.Count - 1)
                        return false;
                }
                else if (curIndex == 0)
                    return false;
                return true;
            }
            return true;
        }
        /// <summary>
        /// Moves the sequence node index up.
        /// </summary>
        /// <param name="ID">The sequence node index.</param>
        public void MoveNodeUp(int ID)
        {
            MoveNode(ID, false);
        }
        /// <summary>
        /// Moves the sequence node index down.
        /// </summary>
        /// <param name="ID">The sequence node index.</param>
        public void MoveNodeDown(int ID)
        {
            MoveNode(ID, true);
        }
        private bool IsPropertySameScope(PropertyDefinition property, string scope)
        {
            if (scope == string.Empty)
            {
                // An empty scope selects global properties, meaning any full name not starting
                // with "Shared.". A non-empty scope is a prefix match, so "Shared.R1" also matches
                // "Shared.R10.x".
                return (!property.FullName.StartsWith("Shared."));
            }
            else
            {
                return property.FullName.StartsWith(scope);
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
             Justification="We may not need to be revisting this once we get the tree replacement in place")]
        private void MoveNode(int ID, bool moveDown)
        {
            if (!CanMoveNode(ID, moveDown))
                return;

            SequenceNode node = m_nodes[ID];
            if (node.SeqItem is PropertyDefinition)
            {
                PropertyDefinition property = (PropertyDefinition)node.SeqItem;
                int propIndex = Host.Definition.Properties.IndexOf(property);
                // The property is removed before the target is searched, so the indexes that
                // follow refer to the shortened list. Stepping by one from the old index skips any
                // properties of other scopes until a same-scope one is found, and the property is
                // inserted at that position.
                Host.Definition.Properties.RemoveAt(propIndex);

                string scope = string.Empty;
                if (!IsPropertySameScope(property, string.Empty))
                {
                    scope = property.FullName.Substring(0, property.FullName.LastIndexOf('.'));
                }

                int step = 1;
                if (!moveDown)
                    step = -1;
                do
                {
                    propIndex += step;
                } while (
                    propIndex < Host.Definition.Properties.Count &&
                    !IsPropertySameScope(Host.Definition.Properties[propIndex], scope)
                    );
                Host.Definition.Properties.Insert(propIndex, property);
                return;
            }

            FlowControlDefinition flowControl;
            if (node.SeqItem is FlowControlDefinition &&
                !IsInlineFlowControl(node))
            {
                // get the current flow control object.  use this to identify the sequence above or below
                // this one that is a Main, Shared, or External flow control.
                flowControl = node.SeqItem as FlowControlDefinition;
                int fcIndex = Host.Definition.FlowControls.IndexOf(flowControl);
                if (fcIndex < 0)
                    throw new ArgumentException("Routine can not be found in the current definition.");

                if (Host.Definition.FlowControls.Count <= 1)
                    return;

                if (moveDown && (fcIndex >= Host.Definition.FlowControls.Count - 1))
                    return;
                if (!moveDown && fcIndex <= 0)
                    return;

                // check to see if there is another Shared or External flow control in the desired direction
                int descIndex = fcIndex;
                FlowControlDefinition desc = null;
                if (moveDown)
                {
                    do {
                        descIndex++;
                        desc = (FlowControlDefinition)Host.Definition.FlowControls[descIndex];
                        if (desc.Use != FlowControlUse.Inline)
                            break;
                    } while (descIndex < Host.Definition.FlowControls.Count);
                }
                else
                {
                    do
                    {
                        descIndex--;
                        desc = (FlowControlDefinition)Host.Definition.FlowControls[descIndex];
                    } while (desc.Use == FlowControlUse.Inline && descIndex > 0);
                }
                // The item is removed before it is inserted at descIndex. When moving down, this
                // lands it after the target, because the target shifts up by one position.
                Host.Definition.FlowControls.RemoveAt(fcIndex);
                Host.Definition.FlowControls.Insert(descIndex, flowControl);
                return;
            }
 
            SequenceNode parentNode = m_nodes[node.ParentID];

            NamedItemList namedItemList = GetNamedItemList(parentNode);
            if (namedItemList == null)
                throw new ArgumentException("Node does not have an ItemList.");

            int curIndex = getSequenceItemIndex(namedItemList, node);

            NamedItemList destNamedItemList = namedItemList;
            // default insert point to one past or below the current item.
            int destInsertPoint = curIndex;
            if (moveDown)
                destInsertPoint++;
            else
                destInsertPoint--;
            
            // if the item is at the end (or beginning) of the items collection,
            // find the "Next" sequenceitem.  it must be above or below its
            // parent, and the parent may be a flow control.
            if ((moveDown && curIndex == namedItemList.Items.Count - 1) ||
                (!moveDown && curIndex == 0))
            {
                SequenceNode grandParentNode = m_nodes[parentNode.ParentID];
                if (!(parentNode.SeqItem is NamedItemList))
                {
                    destNamedItemList = GetNamedItemList(grandParentNode);
                    // Here the item lands beside its parent item in the grandparent's list: just
                    // before it when moving up, or just after it when moving down.
                    destInsertPoint = getSequenceItemIndex(destNamedItemList, parentNode);
                    if (moveDown)
                        destInsertPoint++;
                }
                else // the parent node is a flowcontrol
                {
                    // type should be inline
                    if (!(grandParentNode.SeqItem is FlowControlItemDefinition))
                        throw new ArgumentException("Invalid Sequence.");
                    FlowControlItemDefinition flowcontrolItemDef = (FlowControlItemDefinition)grandParentNode.SeqItem;
                    
                    FlowControlDefinition referencedFlowControl = 
                        this.Host.Definition.Builder.FindReferenceDefinition
                        (flowcontrolItemDef, flowcontrolItemDef.HostObject) as FlowControlDefinition;
                    
                    if (referencedFlowControl == null)
                        throw new ArgumentException("The current definition is invalid.");
                    int index = -1;
                    foreach (NamedItemList itemList in referencedFlowControl.ItemLists)
                    {
                        index++;
                        destInsertPoint = getSequenceItemIndex(itemList, node);
                        if (destInsertPoint != -1)
                            break;
                    }
                    if ((moveDown && index == referencedFlowControl.ItemLists.Length - 1) ||
                        (!moveDown && index == 0))
                    {
                        // the flowcontrol was the last item in the list.  move to its parent.
                        SequenceNode ggp = m_nodes[grandParentNode.ParentID];
                        if (ggp == null)
                            throw new ArgumentException("Node can not be moved.");

                        destNamedItemList = GetNamedItemList(ggp);
                        destInsertPoint = getSequenceItemIndex(destNamedItemList, grandParentNode);
                        if (moveDown)
                            destInsertPoint++;
                    }
                    else // try to move to the next or previous flowcontrol list
                    {
                        if (moveDown)
                        {
                            destNamedItemList = referencedFlowControl.ItemLists[index+1];
                            destInsertPoint = 0;
                        }
                        else
                        {
                            destNamedItemList = referencedFlowControl.ItemLists[index-1];
                            destInsertPoint = destNamedItemList.Items.Count;
                        }
                    }
                }
            }
            else
            {
                // its ok to move in the list.

                SequenceNode newParentNode = null;
                if (moveDown)
                {
                    // This finds the nearest sibling in tree order. If that sibling is an inline
                    // call, the item moves into that call's lists rather than simply swapping:
                    // into the first list at the top when moving down, or into the last list at
                    // the end when moving up.
                    for (int i = ID + 1; i < m_nodes.Count; i++)
                    {
                        newParentNode = m_nodes[i];
                        if (newParentNode.ParentID == node.ParentID)
                            break;
                    }
                }
                else
                {
                    for (int i = ID - 1; i >= 0; i--)
                    {
                        newParentNode = m_nodes[i];
                        if (newParentNode.ParentID == node.ParentID)
                            break;
                    }
                }
                if (newParentNode == null || newParentNode.ParentID != node.ParentID)
                    throw new ArgumentException("Node can not be moved.");
                // if its an inline call, change the itemlist according to the new parent node
                if (newParentNode.SeqItem is FlowControlItemDefinition &&
                    IsInlineFlowControl(newParentNode))
                {
                    if (moveDown)
                    {
                        destNamedItemList = GetNamedItemList(newParentNode);
                        destInsertPoint = 0;
                    }
                    else
                    {
                        FlowControlItemDefinition item = (FlowControlItemDefinition)
                            newParentNode.SeqItem;
                        FlowControlDefinition referencedFlowControl = 
                            this.Host.Definition.Builder.FindReferenceDefinition
                                (item, item.HostObject) as FlowControlDefinition;

                        destNamedItemList = referencedFlowControl.ItemLists[referencedFlowControl.ItemLists.Length - 1];
                        destInsertPoint = destNamedItemList.Items.Count;
                    }
                }
            }

            // Make sure we ended up with a valid insert list node and a valid insert point.
            if (destNamedItemList == null)
                throw new ArgumentException("The current definition is invalid.");
            if (destInsertPoint < 0 || destInsertPoint > destNamedItemList.Items.Count)
                throw new ArgumentException("Node can not be moved.");

            // finally we have a destination
            SequenceItemDefinition seqItem = namedItemList.Items[curIndex];

            FlowControlDefinition oldSaved=null;
            // The flow control that an inline call refers to is looked up by the call's full name
            // before the item is moved. Its name is then rebuilt from the new location, so the
            // pair stays linked.
            if (IsInlineFlowControl(seqItem))
            {
                oldSaved = this.Host.Definition.Builder.FlowControl.Find(seqItem.FullName);
            }
            

            // The item is removed before the name check, so that it does not collide with itself
            // when it stays in the same list. Renaming keeps ReportingName equal to Name.
            namedItemList.RemoveItem(curIndex);
            string uniqueName = Host.Definition.Builder.FindUniqueName(destNamedItemList.Items, seqItem.Name);
            if (seqItem.Name != uniqueName)
            {
                seqItem.ReportingName = uniqueName;
                seqItem.Name = uniqueName;
            }

            if(oldSaved != null)
            {
                string n = destNamedItemList.FullName;
                
                // For the default "Items" list, the list segment is dropped from the path, because
                // that list adds nothing to the name. For example, "Main.Items" plus "Loop1" gives
                // "Main.Loop1".
                if (n.EndsWith( ("." + "Items")))
                {
                    n = n.Substring(0,n.LastIndexOf('.'));
                }

                n = n + "." + uniqueName;

                if(n != oldSaved.Name)
                    oldSaved.Name = n;
            }
                
            destNamedItemList.InsertItem(seqItem, destInsertPoint);
        }

        /// <summary>
        /// Insert a sequence item before the sequence node.
        /// </summary>
        /// <param name="item">The sequence item to insert</param>
        /// <param name="insertPointTreeIndex">The index for a SequenceNode in the SequenceNodes collection.</param>
        public void InsertSequenceItemBefore(
            SequenceItemDefinition item, int insertPointTreeIndex)
        {
            InsertSequenceItem(item, insertPointTreeIndex, false);
        }
        /// <summary>
        /// Adds a sequence item after a sequence node.
        /// </summary>
        /// <param name="item">The sequence item to insert.</param>
        /// <param name="addPointTreeIndex">The index for a SequenceNode in the SequenceNodes collection.</param>
        public void AddSequenceItemAfter(
            SequenceItemDefinition item, int addPointTreeIndex)
        {
            InsertSequenceItem(item, addPointTreeIndex, true);
        }

        private void InsertSequenceItem(
            SequenceItemDefinition item, int insertPointTreeIndex, bool doAddAfter)
        {
            SequenceNode node = m_nodes[insertPointTreeIndex];
            if (node == null)
                throw new ArgumentException("Cannot locate an item at insertPoint.");
            if (node.ParentID == -1)
                throw new ArgumentException("Cannot insert items at the current insert point.");

            NamedItemList itemList = null;
            int insertPoint = -1;

            // for normal sequence items and standard flow control items
            // the immediate predecessor is the insert point's parent.
            // for inline flowcontrol's, there is no parent to this sequence item, our
            // only reference to the itemlist is this listitem object.  so if this is a sequenceItem,
            // get the item list straight from the parent.
            if (doAddAfter)
            {
                if (node.SeqItem is FlowControlItemDefinition) 
                {
                    if (IsInlineFlowControl(node))
                        itemList = GetNamedItemList(node);
                }
                else
                    itemList = GetNamedItemList(node);
            }

            if (itemList != null)
            {
                insertPoint = 0;
            }
            else // get the default itemlist
            {
                SequenceNode parentNode = m_nodes[node.ParentID];
                itemList = GetNamedItemList(parentNode);
                if (itemList == null)
                    throw new ArgumentException(
                        "Cannot insert item because node is not an item list.");

                // A node without a SeqItem appends to the end of the parent list.
                if(node.SeqItem == null)
                    insertPoint = itemList.Items.Count;
                else
                    // figure out where in the item list items collection to put the new item.
                    for (int i = 0; i < itemList.Items.Count; i++)
                    {
                        if (itemList.Items[i] == node.SeqItem)
                        {
                            insertPoint = i;
                            if (!doAddAfter)
                                break;
                            insertPoint++;
                            break;
                        }
                    }
            }
            // If the node's item is not in the parent list, insertPoint stays at -1 and the insert
            // is rejected.
            if (insertPoint == -1)
                throw new ArgumentException(
                    "Cannot insert item because insert point is out of range");

            // The name is made unique within the target list before inserting. This changes the
            // caller's item, but not its ReportingName.
            string uniqueName = Host.Definition.Builder.FindUniqueName(itemList.Items, item.Name);
            if (uniqueName != item.Name)
            {
                item.Name = uniqueName;
            }
            itemList.InsertItem(item, insertPoint);
        }

        /// <summary>
        /// Resolves the scope of the ItemList for the specified sequence node.
        /// </summary>
        /// <returns>NamedItemList for the specified sequence node.</returns>
        public NamedItemList GetNamedItemList(SequenceNode forNode)
        {
            if (forNode.SeqItem is NamedItemList)
                return (NamedItemList)forNode.SeqItem;

            if (forNode.SeqItem is FlowControlDefinition)
            {
                FlowControlDefinition routine = (FlowControlDefinition)forNode.SeqItem;
                // A routine's first item list, index 0, is its default list. A routine with no
                // lists throws here.
                return (NamedItemList)routine.ItemLists[0];
            }
            else if (forNode.SeqItem is FlowControlItemDefinition)
            {
                FlowControlItemDefinition item = (FlowControlItemDefinition)forNode.SeqItem;
                // Only a call item whose TypeId is not FlowControlCallRuntime resolves to the
                // referenced routine's list. Other items return null. A reference that cannot be
                // resolved throws rather than returning null.
                if (item.TypeId != typeof(FlowControlCallRuntime).FullName)
                {
                    FlowControlDefinition routine = this.Host.Definition.Builder.FindReferenceDefinition(
                        item, item.HostObject) as FlowControlDefinition;

                    if (routine != null)
                        return (NamedItemList)routine.ItemLists[0];
                    throw new ArgumentException(
                        "Cannot insert item because flowcontrol was not found.");
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the node index where a new variable should be added.
        /// </summary>
        /// <param name="focusedNode">The currently selected node.</param>
        /// <returns>The node index.</returns>
        public int GetIndexForNewVariable(SequenceNode focusedNode)
        {
            if (focusedNode == null)
                throw new ArgumentNullException("focusedNode");

            // the variables list is a good place to add something
            if (focusedNode.SeqItem is PropertyList)
                return focusedNode.ID;

            // a variable can be added after another variable
            if (focusedNode.SeqItem is PropertyDefinition)
                return focusedNode.ID;

            // use the flowcontrol for this new var.
            SequenceNode n = GetParentFlowControl(focusedNode);
            // Outside any Shared routine, new variables go under the root node, which is ID 0, so
            // they become globals.
            if (n == null) // Add it to the Sequence node
                return 0;
                
            return n.ID;
        }
        /// <summary>
        /// Gets the node index where a new instance variable should be added.
        /// </summary>
        /// <param name="focusedNode">Currently selected node.</param>
        /// <returns>The node index.</returns>
        public int GetIndexForNewInstVariable(SequenceNode focusedNode)
        {
            if (focusedNode == null)
                throw new ArgumentNullException("focusedNode");

            // the variables list is a good place to add something
            if (focusedNode.SeqItem is PropertyList)
                return focusedNode.ID;

            // an instance variable can be added after another variable
            if (focusedNode.SeqItem is PropertyDefinition)
                return focusedNode.ID;

            return 0;
        }
        /// <summary>
        /// Gets the scope for a new variable for the specifed index.
        /// </summary>
        /// <param name="index">The specifed index.</param>
        /// <returns>Scope that identifies what flowcontrol (if any) needs to be added to the front of the name</returns>
        public string GetScopeForNewVariable(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index", index,
                    "Index must be not be negative and less than the number of nodes.");
            if (index > m_nodes.Count)
                throw new ArgumentOutOfRangeException("index", index,
                    "Index must be not be negative and less than the number of nodes.");

            SequenceNode node = m_nodes[index];
            SequenceNode flowControl = GetParentFlowControl(node);
            if (flowControl == null)
                return string.Empty;

            return ((FlowControlDefinition)flowControl.SeqItem).FullName;
        }

        private SequenceNode GetParentFlowControl(SequenceNode node)
        {
            while (node != null)
            {
                // look for a shared flowcontrol node
                if (node.SeqItem is FlowControlDefinition)
                {
                    // Only Shared routines define a scope for variables. The walk goes up until it
                    // reaches one, or passes the root and returns null.
                    if (((FlowControlDefinition)node.SeqItem).Use == FlowControlUse.Shared)
                        return node;
                }
                if (node.ParentID < 0)
                    return null;
                node = m_nodes[node.ParentID];

            }
            return null;
        }

        /// <summary>
        /// Gets the symbol that represents the specifed text.
        /// </summary>
        /// <param name="forText">The text to represent with the symbol.</param>
        /// <returns>Empty string for NA.</returns>
        public static string GetSymbol(string forText)
        {
            // This is a linear scan over the symbol table, and the first row whose text matches
            // wins. Text with no match is returned unchanged; for example "Foo" returns "Foo",
            // while "GE" returns ">=".
            for (int i = 0; i < symbols.GetLength(0); i++)
            {
                if (symbols[i, 0] == forText)
                    return symbols[i, 1];
            }
            return forText;
        }
        /// <summary>
        /// Gets the text that represents the specifed symbol.
        /// </summary>
        /// <param name="forSymbol">The symbol to represent with the text.</param>
        /// <returns></returns>
        public static string GetText(string forSymbol)
        {
            // This is the reverse lookup of GetSymbol: it matches on column 1 and returns column
            // 0. An unknown symbol is returned unchanged, so the two calls round-trip only for
            // entries in the table.
            for (int i = 0; i < symbols.GetLength(0); i++)
            {
                if (symbols[i, 1] == forSymbol)
                    return symbols[i, 0];
            }
            return forSymbol;
        }
        /// <summary>
        /// Gets whether the serialized sequence definition is present in the data object.
        /// </summary>
        /// <param name="obj">Data object.</param>
        /// <param name="treeIndex">A SequenceNodeindex.</param>
        /// <returns>True if data is present and appropriate for provided index.</returns>
        public bool IsDataObjectDataPresent(IDataObject obj, int treeIndex)
        {
            if (obj == null || !obj.GetDataPresent("Agilent.TMFramework.Sequencing.Design.SequenceDefinition"))
                return false;
            string serializedDef = GetDataObjectSerializedSequenceDefinition(obj);

            SequenceNode node = m_nodes[treeIndex];
            // Pasting onto Routines accepts only routine material. That means Shared or External
            // routines, inline flow controls named "Shared.", only Shared-scoped properties, and
            // Standard flow controls with empty lists. At least one Shared or External routine or
            // Shared property must be present.
            if (node.SeqItem == null && node.Name == Routines)
            {
                SequenceDefinition sd = this.Host.Definition.Builder.DeserializeSequenceDefinition(serializedDef);
                if (sd == null || sd.FlowControls == null)
                    return false;
                bool isRoutine = false;
                foreach (FlowControlDefinition fc in sd.FlowControls)
                {
                    switch (fc.Use)
                    {
                        case FlowControlUse.Inline:
                            if (!fc.Name.StartsWith("Shared."))
                                return false;
                            break;
                        case FlowControlUse.Shared:
                        case FlowControlUse.External:
                            isRoutine = true;
                            break;
                        case FlowControlUse.Standard:
                            foreach (NamedItemList seqItems in fc.ItemLists)
                                if (seqItems.Items.Count > 0)
                                    return false;
                            break;
                    }
                }
                foreach (PropertyDefinition prop in sd.Properties)
                {
                    if (prop.FullName.StartsWith("Shared."))
                        isRoutine = true;
                    else
                        return false;
                }
                if (isRoutine)
                    return true;
            }
            else if (node.SeqItem is SequenceDefinition)
                return true;
            else if (node.SeqItem is SequenceItemDefinition ||
                node.SeqItem is FlowControlDefinition ||
                node.SeqItem is NamedItemList)
                return this.Host.Definition.Builder.SequenceItem.IsSerializedDefinitionDataPresent(serializedDef);
            else if (node.SeqItem is PropertyDefinition ||
                node.SeqItem is PropertyList)
                return this.Host.Definition.Builder.Property.IsSerializedDefinitionDataPresent(serializedDef);
            return false;
        }
        /// <summary>
        /// Gets whether data is present in the clipboard.
        /// </summary>
        /// <param name="treeIndex">The SequenceNode index.</param>
        /// <returns>True if data is present on the clipboard.</returns>
        public bool IsClipboardDataPresent(int treeIndex)
        {
            try
            {
                // Clipboard access can throw, for example when another process holds the
                // clipboard, and any such failure is reported as no data.
                return IsDataObjectDataPresent(Clipboard.GetDataObject(), treeIndex);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clones the definition while respecting the sequence nodes that have been selected.
        /// </summary>
        /// <returns>SequenceDefinition</returns>
        /// <remarks>
        /// <para>This method is used by the SequenceGui to create a SequenceDefinition that only contains the selected sequence nodes.  To use
        /// this method, pass the NodeSelector.SelectedNodes to this GuiHelper instance, and then call this method to create a SequenceDefinition
        /// that only has the selected nodes.</para>
        /// </remarks>
        public SequenceDefinition BuildSelectedSequenceDefinitionSubset()
        {
            if (m_nodes == null)
                return null;

            // Create empty subsetDef
            this.Host.Definition.Builder.DefinitionSubset.InitializeSubsetDefinition();

            foreach(SequenceNode n in m_nodes)
            {
                if(n.Selected)
                {
                    // If the root is selected, the whole definition is copied and the other
                    // selections are ignored.
                    if(n.SeqItem is SequenceDefinition)
                    {
                        // They copied the sequence, so copy all vars and flow controls 
                        this.Host.Definition.Builder.DefinitionSubset.CopyAllProperties();
                        this.Host.Definition.Builder.DefinitionSubset.CopyAllFlowControls();
                        return this.Host.Definition.Builder.DefinitionSubset.Definition;
                    }
                    else if(n.SeqItem is FlowControlDefinition)
                    {
                        this.Host.Definition.Builder.DefinitionSubset.CopyFlowControl(
                            (FlowControlDefinition)n.SeqItem);
                    }
                    else if(n.SeqItem is NamedItemList)
                    {
                        // These are the items in the flow control
                        NamedItemList seqItems = (NamedItemList)n.SeqItem;
                        foreach(SequenceItemDefinition item in seqItems.Items)
                        {
                            this.Host.Definition.Builder.DefinitionSubset.CopySequenceItem(item);
                        }
                    }
                    else if(n.SeqItem is SequenceItemDefinition)
                    {
                        // Copy just the item
                        this.Host.Definition.Builder.DefinitionSubset.CopySequenceItem((SequenceItemDefinition)n.SeqItem);
                    }
                    else if(n.SeqItem is PropertyDefinition)
                    {
                        this.Host.Definition.Builder.DefinitionSubset.CopyProperty((PropertyDefinition)n.SeqItem);
                    }
                }
            }

            return this.Host.Definition.Builder.DefinitionSubset.Definition;
        }

        /// <summary>
        /// Merges to data object.
        /// </summary>
        /// <param name="obj">Data object.</param>
        /// <param name="treeIndex">The SequenceNode index.</param>
        /// <param name="doAddAfter">True to add after the treeIndex item.</param>
        public void MergeDataObject(IDataObject obj, int treeIndex, bool doAddAfter)
        {
            string obj1Def = GetDataObjectSerializedSequenceDefinition(obj);
            // An empty payload, a missing format or a null data object merges nothing.
            if (obj1Def.Length == 0)
                return;
            SequenceNode destNode = m_nodes[treeIndex];

            if (destNode.SeqItem == null && destNode.Name == Routines)
            {
                // routine category
                while (destNode.ParentID >= 0)
                    destNode = m_nodes[destNode.ParentID];

                this.Host.Definition.Builder.DefinitionSubset.MergeSubsetIntoParent(obj1Def);
            }
            else if (destNode.SeqItem is SequenceDefinition) // root
            {
                while (destNode.ParentID >= 0)
                    destNode = m_nodes[destNode.ParentID];

                this.Host.Definition.Builder.DefinitionSubset.MergeSubsetIntoParent(obj1Def);
            }
            else if (destNode.SeqItem == null) // detail item
            {
                // Detail nodes without an item are dropped onto the node just above them, as an
                // add-after.
                treeIndex = treeIndex - 1;
                doAddAfter = true;
                destNode = m_nodes[treeIndex];
                if (destNode.SeqItem == null) // main, init, commondeclarations, or end
                {
                    while (destNode.ParentID != -1)
                    {
                        treeIndex = destNode.ParentID;
                        destNode = m_nodes[treeIndex];
                        if (destNode.SeqItem is FlowControlItemDefinition)
                            return; // cannot find place to drop anything, must have been some kind of item added to a flow control node
                    }
                }
            }
            else // sequence item or property
            {
                // Dropping on a routine inserts at the start of its default list, and dropping on
                // an item list appends to its end.
                if (destNode.SeqItem is FlowControlDefinition) // main, routine or init, commondeclarations or end - on category
                {
                    FlowControlDefinition flowControl = destNode.SeqItem as FlowControlDefinition;
                    this.Host.Definition.Builder.SequenceItem.InsertSequenceItems(
                        flowControl.Name, flowControl.ItemLists[0].Name, 0, obj1Def);
                }
                else if (destNode.SeqItem is NamedItemList)
                {
                    NamedItemList namedItemList = destNode.SeqItem as NamedItemList;
                    this.Host.Definition.Builder.SequenceItem.InsertSequenceItems(
                        namedItemList.Parent.Name, namedItemList.Name, namedItemList.Items.Count, obj1Def);
                }
                else if (destNode.SeqItem is SequenceItemDefinition)
                {
                    if (IsInlineFlowControl(destNode))
                    {
                        if (doAddAfter)
                        {
                            // special case, if its an inline flowcontrol node, add to start of 
                            // its default itemlist
                            NamedItemList itemList = GetNamedItemList(destNode);
                            this.Host.Definition.Builder.SequenceItem.InsertSequenceItems(
                                itemList.Parent.Name, itemList.Name, 0, obj1Def);
                            return;
                        }
                    }

                    string flowcontrolName = string.Empty;
                    string listName = string.Empty;
                    int index = -1;
                    if (GetItemLocation(treeIndex, out flowcontrolName, out listName, out index))
                    {
                        if (doAddAfter)
                            index++;
                        this.Host.Definition.Builder.SequenceItem.InsertSequenceItems(
                            flowcontrolName, listName, index, obj1Def);
                    }
                }
                else if (destNode.SeqItem is PropertyList)
                {
                    PropertyList properties = destNode.SeqItem as PropertyList;
                    this.Host.Definition.Builder.Property.InsertProperties(0, obj1Def, properties.ViewFilter);
                }
                else if (destNode.SeqItem is PropertyDefinition)
                {
                    PropertyDefinition prop = destNode.SeqItem as PropertyDefinition;
                    string viewFilter = string.Empty;
                    // The pasted properties take the scope of the target property. For example,
                    // "Shared.R1.x" gives the filter "Shared.R1", while undotted globals get an
                    // empty filter.
                    if (prop.FullName.IndexOf('.') > 0)
                        viewFilter = prop.FullName.Substring(0, prop.FullName.LastIndexOf('.'));
                    // The position is taken in the full, unfiltered property list.
                    int insertPoint = Host.Definition.Properties.IndexOf(prop);
                    if (doAddAfter)
                        insertPoint++;
                    this.Host.Definition.Builder.Property.InsertProperties(insertPoint, obj1Def, viewFilter);
                }
            }
        }

        private bool GetItemLocation(int treeIndex, out string flowcontrolName, 
            out string listName, out int index)
        {
            flowcontrolName = string.Empty;
            listName = string.Empty;
            index = -1;

            SequenceNode node = m_nodes[treeIndex];
            if (node.ParentID == -1)
                return false;

            NamedItemList list=null;
            SequenceNode parent = m_nodes[node.ParentID];
            if (parent.SeqItem is FlowControlDefinition)
            {
                flowcontrolName = ((FlowControlDefinition)parent.SeqItem).Name;
                list = ((FlowControlDefinition)parent.SeqItem).ItemLists[0];
                listName = list.Name;
            }
            else if (parent.SeqItem is NamedItemList)
            {
                list = parent.SeqItem as NamedItemList;
                flowcontrolName = list.Parent.Name;
                listName = list.Name;
            }
            else if (parent.SeqItem is FlowControlItemDefinition)
            {
                FlowControlItemDefinition flowcontrolItemDef = (FlowControlItemDefinition)parent.SeqItem;
                FlowControlDefinition fc = 
                    this.Host.Definition.Builder.FindReferenceDefinition
                    (flowcontrolItemDef, flowcontrolItemDef.HostObject) as FlowControlDefinition;
                    
                if (fc != null)
                {
                    list = fc.ItemLists[0];
                    flowcontrolName = fc.Name;
                    listName = list.Name;
                }
                else
                    return false;
            }

            if (list == null)
                return false;

            int count = 0;
            // The item's index comes from reference identity. It returns false if the item is not
            // in the resolved list.
            foreach (var item in list.Items)
            {
                if (item == node.SeqItem)
                {
                    index = count;
                    return true;
                }
                count ++;
            }
            
            return false;
        }

        private string GetDataObjectSerializedSequenceDefinition(IDataObject obj)
        {
            if (obj == null || !obj.GetDataPresent("Agilent.TMFramework.Sequencing.Design.SequenceDefinition"))
                return string.Empty;

            string serializedDef = (string)obj.GetData("Agilent.TMFramework.Sequencing.Design.SequenceDefinition");

            return serializedDef;
        }

        [System.Runtime.InteropServices.DllImport("hhctrl.ocx", EntryPoint="HtmlHelpW", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int HtmlHelp( int caller, String file, int command, string str);
        [System.Runtime.InteropServices.DllImport("hhctrl.ocx", EntryPoint="HtmlHelpW", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int HtmlHelp( int caller, String file, int command, int data);
        /// <summary>
        /// Shows the help.
        /// </summary>
        /// <param name="helpFile">The path to the help file</param>
        public static void ShowHelp(string helpFile)
        {
            // The HTML Help window opens with no owner window. A missing file shows an error box
            // instead.
            if (File.Exists(helpFile))
                HtmlHelp(0, helpFile, 0, 0);
            else
            {
                MessageBox.Show(helpFile + " can not be found.\r\nPlease reinstall the product.",
                    "Show Help Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Shows the help and navigates to an html file in the help file.
        /// </summary>
        /// <param name="helpFile">The path to the help file</param>
        /// <param name="htmlName">The html file to navigate</param>
        public static void ShowHelp(string helpFile, string htmlName)
        {
            // htmlName is passed as the topic string to open inside the help file.
            if (File.Exists(helpFile))
                HtmlHelp(0, helpFile, 0, htmlName);
            else
            {
                MessageBox.Show(helpFile + " can not be found.\r\nPlease reinstall the product.",
                    "Show Help Error", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #region SymbolChart

        static string[,] symbols = new string[ImageIndexItemList, 2] { 
            {"NA", "(none)"},
            {"Minus", "-"},
            {"Plus", "+"},
            {"Multiply", "*"},
            {"Divide", "/"},
            {"GE", ">="},
            {"GT", ">"},
            {"LE", "<="},
            {"LT", "<"},
            {"EQ", "="},
            {"NEQ", "<>"}
		};
        #endregion
    }
}
