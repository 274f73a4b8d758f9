/*
 * Runs a sequence stored in an external file as one flow control step, and exposes that sequence's
 * public global properties for editing. The external sequence is known either by an
 * ExternalSequenceDefinition object or by a bare file name. The definition getter builds the
 * object from the file name on demand, and either path also loads the DLLs in the file's folder.
 * Assemble builds a SequenceRuntime for the external sequence, and Setup and Run rebuild it if it
 * was dropped. Clear, Setup, Run, Cleanup, Abort and Stop are forwarded to that runtime. Changing
 * the definition, its file, or the file name disposes the runtime so the next step reloads it.
 */
using System;
using System.ComponentModel;
using Agilent.TMFramework.ComponentModel;

using System.Data;

using System.Data.OleDb;

using Agilent.TMFramework.Configuration;

using Agilent.TMFramework.InstrumentIO.Configuration;

using Agilent.TMFramework.ResultsManagement;

using Agilent.TMFramework.Sequencing.Design;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;

namespace Agilent.TMFramework.Sequencing
{
    /// <summary>
    /// Flow control for executing external sequences
    /// </summary>
    public class ExternalSequenceFlowControl : FlowControl, ICustomTypeDescriptor
    {
        /// <summary>
        /// The FlowControlDefintion that is used to configure the external sequence to run.
        /// </summary>
        private ExternalSequenceDefinition m_flowControlDefinition;

        /// <summary>
        /// This is the SequenceRuntime Object
        /// </summary>
        private SequenceRuntime m_sequenceRuntime;

        /// <summary>
        /// This is the external sequence definition's file name and path
        /// </summary>
        private string m_definitionFileName;

        /// <summary>
        /// Host assemblies
        /// </summary>
        private SequenceHost m_host;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExternalSequenceFlowControl(System.ComponentModel.IContainer container) : base(container)
        {
            // intentionally blank
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExternalSequenceFlowControl() : base()
        {
            // intentionally blank
        }

        /// <summary>
        /// Host object
        /// </summary>
        [Browsable(false)]
        public SequenceHost Host
        {
            get
            {
                return m_host;
            } 
            // When a host is set, LoadAssemblies hands the folder to it; when it is null, the
            // folder is crawled here instead.
            set
            {
                m_host = value;
            }
        }

        /// <summary>
        /// The definition object
        /// </summary>
        [Browsable(false)]
        public ExternalSequenceDefinition FlowControlDefinition
        {
            get
            {
                // The definition is built lazily, only when there is no definition object but a
                // non-empty file name, for example after DefinitionFileName was set. The handler
                // is attached before FileName is assigned, so the DefinitionChanged event raised
                // by the FileName setter after it loads the file already reaches
                // OnFlowControlDefinitionChanged. If the file cannot be loaded, the setter throws
                // SerializationException, and LoadAssemblies below is not reached.
                if ( m_flowControlDefinition == null &&
                    m_definitionFileName != null && m_definitionFileName.Length > 0 )
                {
                    m_flowControlDefinition = new ExternalSequenceDefinition();
                    m_flowControlDefinition.DefinitionChanged += new DefinitionChangeEventHandler( OnFlowControlDefinitionChanged );
                    m_flowControlDefinition.FileName = m_definitionFileName;

                    // persistence issue, load assemblies outside of the try catch
                    string dir = System.IO.Path.GetDirectoryName( m_definitionFileName );
                    // Loads the .dll files found in the folder that holds the sequence file,
                    // through Host when one is set.
                    LoadAssemblies( dir );
                }
                return  m_flowControlDefinition;
            }
            set 
            {
                // Assigning the same instance does nothing. For a different one,
                // DeleteFlowControlDefinition unhooks the old definition, empties the cached file
                // name and disposes the runtime, so the new definition never runs with a runtime
                // built from the old one.
                if ( m_flowControlDefinition != value )
                {
                    DeleteFlowControlDefinition();

                    m_flowControlDefinition = value;

                    if ( m_flowControlDefinition != null )
                    {
                        m_flowControlDefinition.DefinitionChanged += new DefinitionChangeEventHandler( OnFlowControlDefinitionChanged );

                        // The cached name is refreshed from the new definition, so
                        // DefinitionFileName and FlowControlDefinition agree afterwards.
                        m_definitionFileName = m_flowControlDefinition.FileName;

                        // persistence issue, load assemblies outside of the try catch
                        string dir = System.IO.Path.GetDirectoryName( m_flowControlDefinition.FileName );
                        LoadAssemblies( dir );
                    }
                }
            }
        }

        /// <summary>
        /// The definition name
        /// </summary>
        public string DefinitionFileName
        {            
            get 
            {
                // A non-empty cached name wins. Otherwise the name is read from the definition and
                // cached. With neither present, the stored value is returned as it is, which is an
                // empty string after DeleteFlowControlDefinition.
                if ( m_definitionFileName != null && m_definitionFileName.Length > 0 )
                {
                    return m_definitionFileName;
                }
                else if ( m_flowControlDefinition != null )
                {
                    m_definitionFileName = m_flowControlDefinition.FileName;
                }
                return m_definitionFileName;
            }
            set 
            {
                // A new name discards the current definition and runtime. The
                // FlowControlDefinition getter then rebuilds the definition from this name on its
                // next access.
                if ( m_definitionFileName != value )
                {
                    if ( m_flowControlDefinition != null )
                    {
                        DeleteFlowControlDefinition();
                    }

                    if ( m_sequenceRuntime != null )
                    {
                        DeleteSequenceRuntime();
                    }

                    // Assigned last because DeleteFlowControlDefinition resets
                    // m_definitionFileName to an empty string, which would overwrite an earlier
                    // assignment.
                    m_definitionFileName = value; 
                }
            }
        }

        /// <summary>
        /// The final outcome for the flow control.
        /// </summary>
        public override Outcome Outcome
        {
            get
            {
                // Once a runtime exists, the outcome reported is that of the external sequence's
                // run rather than this flow control's own.
                if ( m_sequenceRuntime != null )
                {
                    return m_sequenceRuntime.Outcome;
                }
                else
                {
                    return base.Outcome;
                }
            }
        }

        /// <summary>
        /// Creates a summary for a call to this flow control.  
        /// </summary>
        /// <param name="flowName">Name of the definition instance</param>
        /// <param name="properties">Collection of parameters for this flow control definition</param>
        public static string CallSummary(string flowName, PropertyDescriptorCollection properties)
        {
            return FlowControl.CallSummary( flowName, properties );
        }



        /// <summary>
        /// This is the user assemble method for the flow control
        /// </summary>
        protected override void UserAssemble()
        {
            // Assembling always yields a fresh runtime, because LoadSequenceRuntime first disposes
            // any existing one.
            LoadSequenceRuntime();
        }

        /// <summary>
        /// User clear
        /// </summary>
        protected override void UserClear(bool toUnassembled)
        {
            // The inner runtime is cleared before the base class clear. The runtime object itself
            // is kept; it is disposed only on a definition or file name change.
            if ( m_sequenceRuntime != null )
            {
                m_sequenceRuntime.Clear();
            }
            base.UserClear( toUnassembled );
        }

        /// <summary>
        /// User setup
        /// </summary>
        protected override void UserSetup()
        {
            // If a definition or file name change disposed the runtime after assembly, it is
            // rebuilt here. When there is still no definition or external sequence, the runtime
            // stays null and Setup does nothing further.
            if ( m_sequenceRuntime == null )
            {
                LoadSequenceRuntime();
            }
            if ( m_sequenceRuntime != null )
            {
                m_sequenceRuntime.Setup();
            }
        }

        /// <summary>
        /// User Publish Before Run
        /// </summary>
        protected override void UserPublishBeforeRun()
        {
            base.UserPublishBeforeRun();
        }

        /// <summary>
        /// User Run
        /// </summary>
        protected override void UserRun()
        {
            if ( m_sequenceRuntime == null )
            {
                LoadSequenceRuntime();
            }
            if ( m_sequenceRuntime != null )
            {
                // AutoCleanup is switched off before every run. The inner sequence's Cleanup is
                // called explicitly from UserCleanup when this flow control cleans up.
                m_sequenceRuntime.AutoCleanup = false;
                m_sequenceRuntime.Run();
            }
        }

        /// <summary>
        /// User Publish Result
        /// </summary>
        protected override void UserPublishResult()
        {
            base.UserPublishResult();
        }

        /// <summary>
        /// This method is called by Cleanup when a TmComponent transitions
        ///  to Set Up from either state.
        /// </summary>
        protected override void UserCleanup()
        {
            if ( m_sequenceRuntime != null )
            {
                m_sequenceRuntime.Cleanup();
            }
        }

        /// <summary>
        /// Abort
        /// </summary>
        public override void Abort()
        {
            // Abort and Stop reach the running external sequence first, then the base class
            // handles this flow control's own state.
            if ( m_sequenceRuntime != null )
            {
                m_sequenceRuntime.Abort();
            }

            base.Abort();
        }

        /// <summary>
        /// Stop
        /// </summary>
        public override void Stop()
        {
            if ( m_sequenceRuntime != null )
            {
                m_sequenceRuntime.Stop();
            }

            base.Stop();
        }


        /// <summary>
        /// Event handler for the sequence runtime OnChildStateChanged
        /// </summary>
        void OnSequenceRuntimeChildStateChanged( object sender, 
            ComponentModel.Utility.TmExecutableChildStateChangeEventArgs e )
        {
            // Item state changes inside the external sequence are passed to the base class
            // listener, as if they came from this flow control's own children.
            SequenceItemEventListener( sender, e ) ;
        }

        /// <summary>
        /// Event handler for the sequence runtime OnStateChanged
        /// </summary>
        void OnSequenceRuntimeStateChanged( object sender,
            TmExecutableStateChangeEventArgs e )
        {
            ChildFlowControlEventListener( sender, e ); 
        }

        /// <summary>
        /// Called when the flow control definition changes. 
        /// </summary>
        void OnFlowControlDefinitionChanged( object sender, 
            DefinitionChangeEventArgs e )
        {
            // Any change raised by the definition, such as its FileName setter loading a different
            // file, disposes the runtime. The next Setup or Run rebuilds it from the new contents.
            DeleteSequenceRuntime();
        }
							
        /// <summary>
        /// Deletes the Sequence Runtime
        /// </summary>
        private void DeleteSequenceRuntime()
        {
            if ( m_sequenceRuntime != null )
            {
                // Removing a newly constructed delegate works because delegate removal matches on
                // target and method, not on instance. The handlers are detached before Dispose and
                // the field is nulled in every case.
                m_sequenceRuntime.ChildStateChanged -= new ComponentModel.Utility.TmExecutableChildStateChangeEventHandler( OnSequenceRuntimeChildStateChanged );

                m_sequenceRuntime.StateChanged -= new TmExecutableStateChangeEventHandler( OnSequenceRuntimeStateChanged );

                m_sequenceRuntime.Dispose();
            }
            m_sequenceRuntime = null;
        }

        /// <summary>
        /// Deletes the Flow control definition
        /// </summary>
        private bool DeleteFlowControlDefinition()
        {
            // Even with no definition object, the cached file name is emptied and the runtime
            // disposed. Callers such as the DefinitionFileName setter rely on this and reassign
            // the name afterwards.
            if ( m_flowControlDefinition != null ) 
            {
                m_flowControlDefinition.DefinitionChanged -= new DefinitionChangeEventHandler( OnFlowControlDefinitionChanged );

                m_flowControlDefinition = null;
            }

            m_definitionFileName = string.Empty;

            DeleteSequenceRuntime();
            
            return true;
        }


        /// <summary>
        /// Loads the sequence runtime
        /// </summary>
        private void LoadSequenceRuntime()
        {
            // Need to Delete because maybe the definition has changed
            DeleteSequenceRuntime();

            // Going through the properties here may do file work. The FlowControlDefinition getter
            // can create the definition from the file name and load assemblies. ExternalDefinition
            // loads the sequence file if it is not loaded yet, and any load exception propagates
            // out of this method.
            if ( FlowControlDefinition == null ||
                FlowControlDefinition.ExternalDefinition == null )
            {
                // Nothing to do.
                return;
            }

            // Event handlers are attached before Assemble, so state changes raised while
            // assembling are already forwarded.
            m_sequenceRuntime = new SequenceRuntime();
            m_sequenceRuntime.ChildStateChanged +=
                new ComponentModel.Utility.TmExecutableChildStateChangeEventHandler(
                OnSequenceRuntimeChildStateChanged );

            m_sequenceRuntime.StateChanged +=
                new TmExecutableStateChangeEventHandler(
                OnSequenceRuntimeStateChanged );

            m_sequenceRuntime.Definition =
                FlowControlDefinition.ExternalDefinition;

            // The runtime's locator is this flow control's locator with the external sequence's
            // name appended. The field can be used directly here because the check above went
            // through the property, which populated it.
            m_sequenceRuntime.Locator =
                ResultsHelper.AppendFieldPath( this.Locator,
                m_flowControlDefinition.ExternalDefinition.Name );
			m_sequenceRuntime.ReportingName = 
				FlowControlDefinition.ExternalDefinition.Name; 
					
            // Assemble runs only after the definition, locator and reporting name are all set.
            m_sequenceRuntime.Assemble();

        }


        /// <summary>
        /// Loads assemblies in the specified directory
        /// </summary>
		public void LoadAssemblies( string assemblyDir )
        {
            if ( Host != null )
            {
                Host.LoadAssemblies( assemblyDir );
            }
            else
            {
                FileSystemCrawler crawler = new FileSystemCrawler();
                // Crawls only the given folder's files with the "dll" extension and calls
                // LoadUserAssembly once for each file found.
                crawler.Crawl(new string[]{assemblyDir}, new string[]{"dll"}, new FileSystemCrawler.CrawlerCallBack(LoadUserAssembly));
            }
        }

		private bool LoadUserAssembly(System.IO.FileInfo file)
		{
			// An exception from loading one assembly does not propagate; the callback returns
			// false for that file and true when the load succeeds.
			try
			{
				SequenceHost.LoadAssembly(file);
			}
			catch(Exception ex)
			{
				// Walks the InnerException chain until it runs out, leaving ex null; the caught
				// exception is then dropped.
				do
				{
					ex = ex.InnerException;
				}while (ex != null);

				return false;
			}

			return true;
		}
        #region ICustomTypeDescriptor implementation

        /// <summary>
        /// return the class name
        /// </summary>
        public string GetClassName()
        {
            // Each metadata lookup passes noCustomTypeDesc = true, so TypeDescriptor reads the
            // class's own metadata instead of calling back into these ICustomTypeDescriptor
            // methods, which would recurse.
            return TypeDescriptor.GetClassName( this, true );
        }

        /// <summary>
        /// Get the attributes
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes( this, true );
        }

        /// <summary>
        /// Get the component name
        /// </summary>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        /// <summary>
        /// Get the type converter
        /// </summary>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        /// <summary>
        /// Get the default event
        /// </summary>
        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        /// <summary>
        /// Get the default property
        /// </summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        /// <summary>
        /// Get the editor type
        /// </summary>
        public object GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        /// <summary>
        /// Get all the events
        /// </summary>
        public EventDescriptorCollection GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        /// <summary>
        /// Get all the events
        /// </summary>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        /// <summary>
        /// Get the target instance object
        /// </summary>
        public object GetPropertyOwner( PropertyDescriptor propertyDescriptor )
        {
            // Always return this instance object
            return this;
        }

        /// <summary>
        /// Get all the properties
        /// </summary>
        public PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            // The attribute filter is ignored; the same property set is returned with or without
            // attributes.
            return GetProperties();
        }

        /// <summary>
        /// Get all the properties
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            // An empty collection is returned when the definition, the external sequence or its
            // property list is missing. These property reads may load the definition and its file
            // first.
            PropertyDescriptorCollection descriptors = new PropertyDescriptorCollection( null );

            if ( this.FlowControlDefinition == null ||
                this.FlowControlDefinition.ExternalDefinition == null ||
                this.FlowControlDefinition.ExternalDefinition.Properties == null )
            {
                return descriptors;
            }

            // Return our collection
            PropertyList propertyList = this.FlowControlDefinition.ExternalDefinition.Properties;
            for ( int i=0; i < propertyList.Count; i++ )
            {
                PropertyDefinition propDef = propertyList[i];
                // Only properties that are both global and public are exposed. Each descriptor
                // keeps index i into the full list, not its position among the exposed ones. For
                // example, with a list [a private, b global public], b's descriptor holds index 1.
                if ( propDef.IsGlobal() &&
                    propDef.Access == Access.Public )
                {
                    SequencePropertyDescriptor propertyDescriptor
                        = new SequencePropertyDescriptor( propertyList,
                        i, propDef.Name );
                    descriptors.Add( propertyDescriptor );
                }
            }

            return descriptors;
        }

        /// <summary>
        ///		Property descriptor for ExternalSequence definition
        ///		for sequence property bag access
        /// </summary>
        public class SequencePropertyDescriptor : PropertyDescriptor
        {
            private PropertyList m_propertyList;
            /// <summary>
            /// The -1 initial value is always replaced by the constructor's index.
            /// </summary>
            private int m_index = -1;

            /// <summary>
            /// Initializes a new instance of SequencePropertyDescriptor
            /// </summary>
            public SequencePropertyDescriptor( PropertyList propertyList,
                int index, string name ) : base( name, null )
            {
                m_propertyList = propertyList;
                m_index = index;

            }

            /// <summary>
            /// No attributes are supplied, so grids show the property without category or other
            /// attribute metadata.
            /// </summary>
            public override AttributeCollection Attributes
            {
                get
                {
                    return new AttributeCollection( null );
                }
            }

            public override bool CanResetValue( object component )
            {
                return true;
            }

            public override Type ComponentType
            {
                get
                {
                    return typeof( ExternalSequenceFlowControl );
                }
            }

            public override string DisplayName
            {
                get
                {
                    // Guards against the list shrinking after this descriptor was built. With
                    // index 3 and Count now 3, the property reports "<Deleted>". Only the upper
                    // bound is checked, since the index comes from a valid loop position.
                    if ( m_index >= m_propertyList.Count )
                    {
                        return "<Deleted>";
                    }

                    PropertyDefinition definition = m_propertyList[m_index];

                    return definition.Name;
                }
            }

            public override string Description
            {
                get
                {
                    if ( m_index >= m_propertyList.Count )
                    {
                        return "<Deleted>";
                    }

                    PropertyDefinition definition = m_propertyList[m_index];
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    builder.Append( "Value = " );
                    // Builds a two-line text: the current value's ToString on the first line, then
                    // the type id in quotes on the second.
                    builder.Append( definition.CurrentValue.ToString() );
                    builder.Append( "\r\nTypeId = '" );
                    builder.Append( definition.TypeId );
                    builder.Append( "'" );

                    return builder.ToString();
                }
            }

            /// <summary>
            /// The component argument is ignored. Values are read from the property list captured
            /// at construction, and a stale index yields null.
            /// </summary>
            public override object GetValue( object component )
            {
                if ( m_index >= m_propertyList.Count )
                {
                    return null;
                }
                return m_propertyList[m_index].CurrentValue.GetValue();
            }

            public override bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }

            public override string Name
            {
                get
                {
                    if ( m_index >= m_propertyList.Count )
                    {
                        return "<Deleted>";
                    }

                    return m_propertyList[m_index].Name;
                }
            }

            public override Type PropertyType
            {
                get
                {
                    if ( m_index >= m_propertyList.Count )
                    {
                        return null;
                    }

                    // The property's Type is resolved from its stored TypeId through
                    // SequenceDefinition.GetType; a stale index yields null.
                    return SequenceDefinition.GetType( m_propertyList[m_index].TypeId );
                }
            }

            public override void ResetValue( object component )
            {
                if ( m_index >= m_propertyList.Count )
                {
                    return;
                }

                // Resetting copies the definition's DefaultValue into its CurrentValue, and does
                // nothing for a stale index.
                PropertyDefinition definition = m_propertyList[m_index];

                // Reset the current value with the default value
                definition.DefaultValue.CopyTo( definition.CurrentValue );
            }

            public override bool ShouldSerializeValue( object component )
            {
                return true;
            }

            /// <summary>
            /// Writes straight into the CurrentValue of the external sequence's property, ignoring
            /// component. A stale index is skipped without error.
            /// </summary>
            public override void SetValue( object component,
                object value )
            {
                if ( m_index >= m_propertyList.Count )
                {
                    return;
                }

                PropertyDefinition definition = m_propertyList[m_index];

                definition.CurrentValue.SetValue( value );
            }
        }

        #endregion //ICustomTypeDescriptor implementation
    }
}
