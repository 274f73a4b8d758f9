using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections;
using System.ComponentModel;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing
	{
	/// <summary>
    /// Base class for sequence items that execute at run-time.
    /// </summary>
	public class SequenceItemRuntime : SequenceItem
		{
        #region public & protected

        // Public Properties

        /// <summary>
        /// Gets or sets the sequence root for this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        public SequenceRuntime RuntimeRoot
            {
            get { return m_runtimeRoot; }
            set { m_runtimeRoot = value; }
            }

        /// <summary>
        /// Gets or sets the sequence item definition for this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        public SequenceItemDefinition Definition
            {
            get { return m_definition; }
            set 
                {
                // Any definition swap invalidates the existing binding, so the item must be
                // assembled again before it runs.
                AssemblyNeeded = true;

                if ( m_definition != null )
                    {
                    // The handler is detached from the old definition first, so edits made to that
                    // definition no longer reach this item or keep it alive through the event.
                    m_definition.DefinitionChanged -= new DefinitionChangeEventHandler(DefinitionChangedEventHandler);
                    }
                m_definition = value; 
                if ( m_definition != null )
                    {
                    m_definition.DefinitionChanged += new DefinitionChangeEventHandler(DefinitionChangedEventHandler);

                    // Enabled and break state are copied once here and refreshed again whenever
                    // the definition raises DefinitionChanged.
                    m_enabled = m_definition.Enabled;
                    BreakEnabled = m_definition.BreakEnabled;
                    }
                }
            }

        /// <summary>
        /// Gets the method call binding for this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        protected MethodCallBinding MethodBinding
            { get { return m_methodBinding; } }

        /// <summary>
        /// Any edit to the definition marks the item for reassembly and re-reads its enabled and
        /// break flags, so runtime state follows the design.
        /// </summary>
        private void DefinitionChangedEventHandler ( object sender , DefinitionChangeEventArgs e )
            {
            AssemblyNeeded = true;

            m_enabled = m_definition.Enabled;
            BreakEnabled = m_definition.BreakEnabled;
            }

        /// <summary>
        /// Gets the value from the method configuration.  This allows invoking
        /// the method with a subset of the total configuration of the object.
        /// </summary>
        /// <param name="parameterIndex"> The index of the parameter to retrieve. </param>
        /// <returns> The value in the configuration list object. </returns>
        internal object GetArgumentValue ( int parameterIndex )
            {
            if ( MethodBinding != null )
                {
                // With no property overrides bound, indices address the method call itself, with
                // the return value at 0 when there is one.
                if ( ( MethodBinding.PropertyValues == null ) || ( MethodBinding.PropertyValues.Length == 0 ) )
                    {
                    return MethodBinding.GetParameterValue ( parameterIndex );
                    }
                }

            // If there is a property configuration, use it
            if ( MethodBinding != null && MethodBinding.PropertyValues != null && MethodBinding.PropertyValues.Length > parameterIndex )
                {
                return MethodBinding.PropertyValues[parameterIndex];
                }

            return null;
            }


        /// <summary>
        /// Gets the count of config arguments.
        /// </summary>
        /// <returns> The count of arguments in the configuration. </returns>
        internal int GetArgumentCount ( )
            {
            // If neither constructor nor method then assume no arguments.
            if ( MethodBinding != null )
                {
                // Without overrides the count is the parameters plus one slot for a return value,
                // so two parameters and a return value give 3.
                if ( ( MethodBinding.PropertyValues == null ) || ( MethodBinding.PropertyValues.Length == 0 ) )
                    {
                    int length = 0;

                    if ( MethodBinding.Params != null )
                        length = MethodBinding.Params.Length;

                    if ( MethodBinding.HasReturnValue )
                        length++;

                    return length;
                    }
                }

            // If there is a property configuration, use it
            if ( MethodBinding != null && MethodBinding.PropertyValues != null )
                {
                return MethodBinding.PropertyValues.Length;
                }

            return 0;
            }



        /// <summary>
        /// Assembles this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        /// <returns>True if assembled.</returns>
        protected override bool UserAssemble ( )
            {
            // Without a root or a definition nothing can be resolved, so the item reports that it
            // is not assembled.
            if ( m_runtimeRoot == null || m_definition == null )
                return false;
			
            // get an object reference to the object reference by "HostObject"
            m_hostAccessor = null;

            // The run object is cleared first so that a host object left over from an earlier
            // assembly is never invoked.
            SetRunObject ( null );
            
            if ( m_definition.HostObject != null && m_definition.HostObject.Length > 0 )
                {
                // Flow-control hosts are taken from the root's FlowControls table by full name
                // instead of being read through a reference accessor.
                if ( m_definition.MethodCall != null && m_definition.MethodCall.InterfaceId == typeof ( ISequenceControl ).FullName )
                    {
                    NamedDefinition namedDef = null;
                    if ( m_definition.Builder != null )
                        {
                        namedDef = m_definition.Builder.FindReferenceDefinition ( m_definition , m_definition.HostObject );
                        }

                    if ( namedDef == null )
                        {
                        // A flow-control host name that cannot be resolved fails assembly at once
                        // rather than leaving a null run object.
                        throw new ArgumentException ( Design.SR.GetString ( "HostObjectNotFound" , m_definition.HostObject ) );
                        }
					
                    // Only the flow-control path leaves m_hostAccessor null, so UserRun never
                    // re-reads this host.
                    SetRunObject ( m_runtimeRoot.FlowControls [ namedDef.FullName ] );
                    }
                else
                    {
                    // creates a ReferenceValueAccessor for the CollectionBase object for later use.
                    m_hostAccessor = new ReferenceValueAccessor ( m_runtimeRoot , m_definition , m_definition.HostObject );

                    // get a copy of the object to be accessed
                    SetRunObject ( m_hostAccessor.GetReferenceValue ( ) );
                    }
                }

            // Assemble children.
            base.UserAssemble();

            // Look up binding with matching ids and build binding.
            return BuildMethodBinding(m_definition.MethodCall , m_definition.HostObject );
            }


        
        /// <summary>
        /// Runs this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        protected override void UserRun ( )
            {
			
            // synchronize parameters
            m_methodBinding.CopyInPropertyValues();

            object result = null;

            // invoke constructor or method
            if ( m_methodBinding.Constructor != null )
                {
                m_methodBinding.CopyInParameterReferences();
                // A constructor step's result is the new instance, and it flows to
                // ReturnDestination like a method's return value.
                result = m_methodBinding.Constructor.Invoke (m_methodBinding.Params);
                // Out and ref arguments written during the call are pushed back to their
                // referenced values.
                m_methodBinding.CopyOutParameterReferences();
                }
            else if (RunObject != null && RunObject is TmExecutable && m_methodBinding.Method == null )
                {
                // A nested sequence inherits the pending step request, and this item's own request
                // is cleared so the step is not acted on twice.
                if (RunObject is SequenceExecutable)
                    {
                    ((SequenceExecutable)RunObject).StepRequested = StepRequested ;
                    }

                // Tell item runtime not to do anything about this
                StepRequested = StepKind.None ;

                ((TmExecutable)RunObject).Run ();
                }
            else if ( m_methodBinding.Method != null )
                {
                // The host value is re-read on every run because the referenced object may have
                // been replaced since assembly.
                if ( m_hostAccessor != null )
                    {
                    object temp = m_hostAccessor.GetReferenceValue ( );
                    if ( temp != RunObject )
                        SetRunObject ( temp );
                    }
                m_methodBinding.CopyInParameterReferences();
                // RunObject is null for a static method, which binding enforces, so Invoke gets a
                // null target.
                result = m_methodBinding.Method.Invoke ( RunObject , m_methodBinding.Params );
                m_methodBinding.CopyOutParameterReferences();
                }
            else
                {
                // A bound call of "Run" on an executable host has neither a method nor a
                // constructor, so nothing runs and no results are copied out.
                return;
                }

            // synchronize results with the binding
            m_methodBinding.ReturnDestination = result;			
            // Property overrides are read back after the call so that Out and InOut references see
            // values the call changed.
            m_methodBinding.CopyOutPropertyValues();
            }


        
        /// <summary>
        /// Handles the state changed event as defined by a child <see cref="TmExecutable"/>.
        /// </summary>
        /// <param name="sender">Sending <see cref="TmExecutable" />.</param>
        /// <param name="e">The <see cref="TmExecutableStateChangeEventArgs"/>.</param>
        protected override void TmExecutableStateChanged ( object sender , TmExecutableStateChangeEventArgs e )
            {
            // On abort the overrides are still copied out so that referenced values reflect the
            // partial run.
            if ( e.State == TmExecutableState.Aborting )
                m_methodBinding.CopyOutPropertyValues();

            base.TmExecutableStateChanged (sender, e);
            }

        #endregion

		
        #region private

        /// <summary>
        /// Constructs the binding list for this <see cref="SequenceItemRuntime"/>.
        /// </summary>
        /// <param name="methodCall">The method call to bind.</param>
        /// <param name="hostObjectName">The host object name of this <see cref="SequenceItemRuntime"/>.</param>
        /// <returns>True if assembled.</returns>
        private bool BuildMethodBinding ( MethodCallDefinition methodCall , string hostObjectName )
            {
            // Each assembly builds a new binding, which drops accessors and parameter values from
            // any earlier one.
            m_methodBinding = new MethodCallBinding();
            m_methodBinding.RuntimeRoot = m_runtimeRoot;
            m_methodBinding.ItemRuntime = this;

            if ( m_definition.Properties != null )
                {
                // Overrides are bound before the method, so even an item with no method call keeps
                // its property overrides.
                m_methodBinding.BindOverrides ( hostObjectName , m_definition.Properties );
                }

            if ( methodCall != null )
                {
                Type type = null;
                Type[] parameterTypes = ParameterTypes ( methodCall );

                // Special condition to swing to the parent object for a composite method.
                // AssemblExecutables via an AssemblyReferenceGroup will call "Run" on itself over
                // and over with each method configuration it has.  It doesn't call any method
                // on the actual JemRunExecutables.

                // We could probably call getType on the RunObject and get the actual type but because
                // we're delivering a String representation of the interface and creating the type from 
                // that it doesn't seem we can get the attributes loaded from the string so the types
                // created would not be the same as the actual types and some things in the base class 
                // (attributes) would be lost.  So this exception seems the only way to support this
                // pattern.

                if ( RunObject != null )
                    {
                    if ( RunObject is TmExecutable )
                        {
                        // A "Run" call on an executable host through ITmExecutable or
                        // ISequenceControl binds no method, and UserRun then runs the executable
                        // directly.
                        if ( methodCall.InterfaceId == typeof ( ITmExecutable ).FullName || methodCall.InterfaceId == typeof ( ISequenceControl ).FullName )
                            {
                            if ( methodCall.MethodName == "Run" )
                                return true;
                            }
                        }


                    // Get the types for the method signature.
                    type = RunObject.GetType ( );

                    // When the declared interface id differs from the concrete type, a base class
                    // with that name is preferred, and otherwise an interface with that name is
                    // looked up.
                    if ( type.FullName != methodCall.InterfaceId )
                        {
                        Type interfaceType = SequenceDefinition.GetType ( methodCall.InterfaceId );

                        if (interfaceType != null && type.IsSubclassOf(interfaceType))
                            {
                            type = interfaceType;
                            }
                        else
                            {
                            // GetInterface returns null when the name does not match, and the type
                            // check below turns that into an error.
                            type = RunObject.GetType().GetInterface(methodCall.InterfaceId);
                            }
                        }

                    if ( type != null )
                        m_methodBinding.Method = MethodCallDefinition.GetMethodInfo ( type , methodCall.MethodName , parameterTypes );
                    }
                else
                    {
                    // Without a run object only a static method or a constructor can be bound, and
                    // the error wording depends on whether a host name was given.
                    bool hostObjectSet = ( m_definition.HostObject != null && m_definition.HostObject != String.Empty );

                    type = SequenceDefinition.GetType ( methodCall.InterfaceId ); 
                    if ( type == null )
                        {
                        if ( hostObjectSet )
                            {
                            throw new ArgumentException ( Design.SR.GetString ( "HostObjectNotFound" , m_definition.HostObject ) );
                            }
                        else
                            {
                            throw new ArgumentException ( Design.SR.GetString ( "InterfaceIdTypeCreationError" , methodCall.InterfaceId ) );
                            }
                        }

                    m_methodBinding.Method = MethodCallDefinition.GetMethodInfo ( type , methodCall.MethodName , parameterTypes );

                    if ( m_methodBinding.Method != null )
                        {
                        // Without a host instance, an instance method cannot be invoked.
                        if ( m_methodBinding.Method.IsStatic == false )
                            {
                            if ( hostObjectSet )
                                {
                                throw new ArgumentException ( Design.SR.GetString ( "HostObjectNotFound" , m_definition.HostObject ) );
                                }
                            else
                                {
                                throw new ArgumentException ( Design.SR.GetString ( "MethodNotStatic" , methodCall.MethodName , methodCall.InterfaceId ) );
                                }
                            }
                        }
                    else
                        {
                        // The constructor fallback applies only when the call defines a return
                        // value, since the new instance has to go somewhere.
                        if ( MethodCallDefinition.HasReturnValue ( methodCall ) == false )
                            {
                            throw new ArgumentException ( Design.SR.GetString ( "MethodNotFoundOnInterface" , methodCall.MethodName , methodCall.InterfaceId ) );
                            }
						
                        // The constructor is matched on the same parameter types that the method
                        // lookup used.
                        ConstructorInfo constructorInfo = type.GetConstructor ( parameterTypes );
						
                        if ( constructorInfo == null )
                            {
                            if ( hostObjectSet )
                                {
                                throw new ArgumentException ( Design.SR.GetString ( "HostObjectNotFound" , m_definition.HostObject ) );
                                }
                            else
                                {
                                throw new ArgumentException ( Design.SR.GetString ( "MethodNotFoundOnInterface" , methodCall.MethodName , methodCall.InterfaceId ) );
                                }
                            }

                        m_methodBinding.Constructor = constructorInfo;

                        }
                    }

                if ( type == null )
                    throw new ArgumentException ( Design.SR.GetString ( "InterfaceNotFoundOnObject" , methodCall.InterfaceId , m_definition.HostObject ) );

                // Every path reaching here has a method or a constructor, otherwise assembly fails
                // with a descriptive error.
                if ( m_methodBinding.Method == null && m_methodBinding.Constructor == null )
                    throw new ArgumentException ( Design.SR.GetString ( "MethodNotFoundOnInterfaceOfObject" , methodCall.MethodName , methodCall.InterfaceId , m_definition.HostObject ) );

                // Create the bindings for the method.

                ParameterInfo[] parameterInfos;

                if ( m_methodBinding.Method != null )
                    {
                    parameterInfos = m_methodBinding.Method.GetParameters();
                    }
                else
                    {
                    parameterInfos = m_methodBinding.Constructor.GetParameters();
                    }

                // The return value, when present, is definition entry 0, so BindParameters offsets
                // the entries by one.
                m_methodBinding.BindParameters ( parameterInfos , methodCall.Parameters , MethodCallDefinition.HasReturnValue ( methodCall ) );
                }

            return true;
            }

        /// <summary>
        /// Retrieves the Type associated with the optional method call definition.
        /// </summary>
        /// <param name="methodCall">The method call to evaluate the type on.</param>
        /// <returns>Array of <see cref="Type"/> for method parameters.</returns>
        private Type[] ParameterTypes ( MethodCallDefinition methodCall )
            {
            // A missing definition or parameter list means a parameterless signature.
            if ( methodCall == null || methodCall.Parameters == null )
                {
                return new Type[0];
                }

            int startParameter = 0;

            // Entry 0 holds the return value destination and is not part of the signature, so
            // three entries with a return value give two types.
            if ( MethodCallDefinition.HasReturnValue( methodCall ))
                {
                startParameter = 1;
                }

            Type[] parameterTypes = new Type[methodCall.Parameters.Count - startParameter ];
            if ( methodCall.Parameters.Count > 0 )
                {
                for ( int i = startParameter; i < methodCall.Parameters.Count ; i++ )
                    {
                    NamedValue parameterValue = methodCall.Parameters[i];
                    Type type = SequenceDefinition.GetType ( parameterValue.TypeId );
                    // When the TypeId cannot be resolved, the type is taken from the current
                    // value, and the result is written back into TypeId for later lookups.
                    if ( type == null )
                        {
                        object val = null;
                        if ( parameterValue.Kind == TextKind.Reference )
                            {
                            ReferenceValueAccessor refer = new ReferenceValueAccessor ( m_runtimeRoot , parameterValue , parameterValue.Text );
                            val = refer.GetReferenceValue ( );
                            }
                        else
                            {
                            val = parameterValue.GetValue();
                            }

                        if (val != null)
                            {
                            type = val.GetType();
                            parameterValue.TypeId = type.FullName;
                            }
                        else
                            {
                            // A null value gives no type, so string is assumed for the lookup.
                            type = typeof(string);
                            }
                        }

                    parameterTypes[i - startParameter] = type;
                    }
                }

            return parameterTypes;
            }

        private bool AssignmentCompatible(Type destType, Type sourceType)
            {
            return true;
            }


        /// <summary>
        /// Retrieves a value override, either as a literal or protperty.
        /// </summary>
        /// <param name="name">The <see cref="System.Type.Name"/> of the type to retrieve.</param>
        /// <param name="valueDef">The <see cref="ElementValue"/> definition to evaluate.</param>
        /// <param name="valueType">The <see cref="System.Type"/> of the value.</param>
        /// <param name="isOut">True if this is an out parameter.</param>
        /// <returns>The <see cref="Object"/> override instance.</returns>
        protected object GetValue( string name, ElementValue valueDef, Type valueType, bool isOut )
            {
            object val = null;


            if ( valueDef.Kind != TextKind.Reference )
                {
                // get the value for the literal and then convert it into an object
                val = valueDef.GetValue();

                // A literal is checked against the expected type, while a null literal passes for
                // any type.
                if ( val != null && valueType != null && ! valueType.IsAssignableFrom( val.GetType() ) )
                    {
                    throw new ArgumentException (Design.SR.GetString ( "ValueInvalidForType" , valueDef.Text , name , valueType.FullName ));
                    }

                return val;
                }


            try
                {
                ReferenceValueAccessor refer = new ReferenceValueAccessor ( m_runtimeRoot , valueDef , valueDef.Text );
                val = refer.GetReferenceValue ( );

                if (isOut)
                    {
                    if (!AssignmentCompatible(val.GetType(), valueType))
                        {
                        throw new ArgumentException ( Design.SR.GetString ( "AssignmentConversionError" , valueType.FullName , val.GetType().FullName ) );
                        }
                    }
                else
                    {
                    if (!AssignmentCompatible(valueType, val.GetType()))
                        {
                        throw new ArgumentException ( Design.SR.GetString ( "AssignmentConversionError" , name, val.GetType().FullName, valueType.FullName ) );
                        }
                    }
                return val;
                }
            catch ( Exception err )
                {
                // Every failure, including the compatibility checks inside the try, is rethrown as
                // a reference error naming the reference text and the target.
                throw new ArgumentException ( Design.SR.GetString ( "ReferenceInvalidValue" , valueDef.Text , name ) ,err );
                }
            }

        ReferenceValueAccessor m_hostAccessor = null;

        SequenceRuntime m_runtimeRoot = null;
        SequenceItemDefinition m_definition = null;

        MethodCallBinding m_methodBinding = null;

        #endregion

        #region MethodCallBinding Class.

        /// <summary>
        /// The <see cref="MethodCallBinding"/> class wraps the 
        /// configuration of method and parameters, informs between the <see cref="SequenceItemDefinition"/>
        /// and the method call.
        /// </summary>
        /// <seealso cref="Sequencing.SequenceItemRuntime.MethodCallBinding"/>
        public class MethodCallBinding
            {
            /// <summary>
            /// Constructor for <see cref="MethodCallBinding"/>.
            /// </summary>
            public MethodCallBinding ( )
                {
                }

            /// <summary>
            /// Gets or sets the <see cref="SequenceRuntime"/> for this <see cref="MethodCallBinding"/>.
            /// </summary>
            public SequenceRuntime RuntimeRoot
                {
                get { return m_runtimeRoot; }
                set { m_runtimeRoot = value; }
                }

            /// <summary>
            /// Gets or sets the <see cref="SequenceItemRuntime"/> for this <see cref="MethodCallBinding"/>.
            /// </summary>
            public SequenceItemRuntime ItemRuntime
                {
                get { return m_itemRuntime; }
                set { m_itemRuntime = value; }
                }

            /// <summary>
            /// Gets or sets the <see cref="MethodInfo"/> for this <see cref="MethodCallBinding"/>.
            /// </summary>
            /// <remarks> Setting this will cause the parameter list to be recreated from the method. </remarks>
            public MethodInfo Method
                {
                get { return m_method; }
                set 
                    {
                    // Setting the method rebuilds Params from the signature defaults, so any
                    // values bound earlier are lost.
                    m_method = value;
                    if ( m_method != null )
                        {
                        ParameterInfo[] parameterInfoList = m_method.GetParameters();
                        m_params = new object[parameterInfoList.Length];
                        foreach ( ParameterInfo parameterInfo in parameterInfoList )
                            {
                            // Parameters without a default receive the DBNull-like DefaultValue
                            // that reflection reports, until binding or copy-in replaces them.
                            m_params[parameterInfo.Position] = parameterInfo.DefaultValue;
                            }
                        }
                    else
                        {
                        m_params = null;
                        }
                    }
                }

            /// <summary>
            /// Gets or sets the <see cref="ConstructorInfo"/> for this <see cref="MethodCallBinding"/>.
            /// </summary>
            public ConstructorInfo Constructor
                {
                get { return m_constructor; }
                set 
                    {
                    // A constructor resets Params the same way a method does, and the last one set
                    // decides the array size.
                    m_constructor = value;
                    if ( m_constructor != null )
                        {
                        ParameterInfo[] parameterInfoList = m_constructor.GetParameters();
                        m_params = new object[parameterInfoList.Length];
                        foreach ( ParameterInfo parameterInfo in parameterInfoList )
                            {
                            m_params[parameterInfo.Position] = parameterInfo.DefaultValue;
                            }
                        }
                    else
                        {
                        m_params = null;
                        }
                    }
                }

            /// <summary>
            /// Gets or sets the return value destination.
            /// </summary>
            public object ReturnDestination
                {
                get
                    {
                    if ( m_returnAccessor == null )
                        return m_returnValue;
                    else
                        return m_returnAccessor.GetReferenceValue ( );
                    }
                set
                    {
                    // The value is always cached, so reads without a reference accessor return the
                    // last assigned result.
                    m_returnValue = value;
                    if ( m_returnAccessor == null )
                        return;
                    m_returnAccessor.SetReferenceValue ( value );
                    }
                }

            /// <summary>
            /// Gets whether the method binding has a return value.
            /// </summary>
            public bool HasReturnValue
                {
                get { return m_hasReturnValue; }
                }


            #region internal methods for use by SequenceItemRuntime

            /// <summary>
            /// Binds the <see cref="NamedValue"/> list of parameters to the existing <see cref="MethodInfo"/>.
            /// </summary>
            /// <param name="parameters">The <see cref="ParameterInfo"/>array to bind.</param>
            /// <param name="parameterDefs">The <see cref="NamedValueList"/> to bind.</param>
            /// <param name="hasReturnValue">True if the first parameter definition holds the return value.</param>
            public void BindParameters ( ParameterInfo[] parameters, NamedValueList parameterDefs, bool hasReturnValue )
                {
                int parameterCount = 0;

                m_hasReturnValue = hasReturnValue;
				
                if ( hasReturnValue )
                    {
                    // A declared return value requires entry 0 to exist as its destination.
                    if ( parameterDefs == null || parameterDefs.Count == 0 )
                        {
                        throw new ArgumentException ( Design.SR.GetString( "CallReturnParameterExpected" ) );
                        }

                    NamedValue returnDef = parameterDefs[0];

                    m_returnAccessor = null;
                    if ( returnDef.Kind == TextKind.Reference )
                        {
                        m_returnAccessor = new ReferenceValueAccessor( m_runtimeRoot , returnDef , returnDef.Text );
                        }

                    // there are cases in which edits leave the TypeId blank if the type is still under
                    // construction.  in this case fix it here.
                    if ( m_returnAccessor != null && ( returnDef.TypeId == null || returnDef.TypeId.Length == 0 ) )
                        {
                        // When entry 0 is a literal, m_returnAccessor stays null here, so a blank
                        // TypeId is repaired only for references.
                        returnDef.TypeId = m_returnAccessor.ReferenceTypeId;
                        }

                    parameterCount = 1;
                    }

                //
                // Count the parameters in the SequenceDefinition including the return if configured.
                //
                int definedParameters = 0;

                if ( parameterDefs != null )
                        definedParameters = parameterDefs.Count;

                // The defined entries minus the return slot must equal the signature length, so
                // four entries with a return value fit a method with three parameters.
                if ( parameters.Length != ( definedParameters - parameterCount ) )
                    {
                    int countDefinedParameters = ( definedParameters - parameterCount );
                    throw new ArgumentException ( Design.SR.GetString ( "CallParameterCountWrong" , parameters.Length , countDefinedParameters ) );
                    }

                // With no parameters the default-filled Params from the Method or Constructor
                // setter are kept.
                if ( parameters.Length == 0 )
                    return;

                // The arrays are rebuilt here, which replaces the defaults that the Method setter
                // filled in.
                m_params = new object[parameters.Length];
                m_paramValueAccessors = new ReferenceValueAccessor[parameters.Length];
				
                //
                // Bind in the parameters
                //

                for ( int x = parameterCount ; x < definedParameters ; x++ )
                    {
                    NamedValue parameterDef = parameterDefs [ x ];
                    ParameterInfo paramInfo = parameters [ x - parameterCount ];

                    try
                        {
                        if ( parameterDef.Kind == TextKind.Reference )
                            {
                            // Reference parameters get an accessor, and their slot is filled from
                            // it on each run by CopyInParameterReferences.
                            m_paramValueAccessors [ x - parameterCount ] = new ReferenceValueAccessor ( m_runtimeRoot , parameterDef , parameterDef.Text );

                            // there are cases in which edits leave the TypeId blank if the type is still under
                            // construction.  in this case fix it here.
                            if ( parameterDef.TypeId == null || parameterDef.TypeId.Length == 0 )
                                {
                                parameterDef.TypeId = m_paramValueAccessors [ x - parameterCount ].ReferenceTypeId;
                                }
                            }
                        else
                            {
                            // Literal parameters are read once at bind time and keep that value
                            // for every run.
                            m_params [ x - parameterCount ] = parameterDef.GetValue ( );
                            }
                        }
                    catch ( Exception err )
                        {
                        // A failed bind clears the method so the item is left without a callable
                        // target.
                        m_method = null;
                        throw err;
                        }
                    }
                }

            /// <summary>
            /// Binds the <see cref="NamedValue"/> list of property overrides.
            /// </summary>
            /// <param name="hostObjectName">Host object name of the item runtime.</param>
            /// <param name="overrides">The overrides to bind.</param>
            public void BindOverrides ( string hostObjectName , NamedValueList overrides )
                {
                // The three arrays are indexed in parallel with the definition's Properties list,
                // and the copy methods rely on that order.
                m_overrideAccessors = new ReferenceValueAccessor [ overrides.Count ];
                m_overrideValueAccessors = new ReferenceValueAccessor [ overrides.Count ];
                m_propertyValues = new object [ overrides.Count ];

                for ( int x = 0 ; x < overrides.Count ; x ++ )
                    {
                    NamedValue overrideDef = overrides [ x ];

                    // With a host name, each override targets that host's property, and without
                    // one it targets a property of this item runtime.
                    if ( hostObjectName != null && hostObjectName.Length > 0 )
                        {
                        NamedDefinition instanceDef = m_runtimeRoot.Definition.Builder.FindReferenceHostObjectDefinition ( overrideDef , hostObjectName );

                        if ( instanceDef == null )
                            {
                            throw new ArgumentException ( Design.SR.GetString ( "HostObjectNotFound" , hostObjectName ) );
                            }

                        m_overrideAccessors [ x ] = new ReferenceValueAccessor ( m_runtimeRoot , instanceDef , overrideDef.Name );
                        }
                    else
                        { 
                        m_overrideAccessors [ x ] = new ReferenceValueAccessor ( ItemRuntime , overrideDef.Name );
                        }

                    if ( overrideDef.Kind == TextKind.Reference )
                        {
                        m_overrideValueAccessors [ x ] = new ReferenceValueAccessor ( m_runtimeRoot , overrideDef , overrideDef.Text );

                        // there are cases in which edits leave the TypeId blank if the type is still under
                        // construction.  in this case fix it here.
                        if ( overrideDef.TypeId == null || overrideDef.TypeId.Length == 0 )
                            {
                            overrideDef.TypeId = m_overrideValueAccessors [ x ].ReferenceTypeId;
                            }
                        }
                    }
                }

            /// <summary>
            /// Copy the value of the property override <see cref="SequenceItemDefinition.Properties"/>
            /// into its bound value.
            /// </summary>
            public void CopyInPropertyValues ( )
                {
                if ( ItemRuntime == null || ItemRuntime.Definition == null || ItemRuntime.Definition.Properties == null || m_overrideAccessors == null )
                    return;
				
                NamedValueList overrideDefs = ItemRuntime.Definition.Properties;
				
                for ( int x = 0 ; x < overrideDefs.Count ; x ++ )
                    {
                    NamedValue overrideDef = overrideDefs [ x ];
                    ReferenceValueAccessor overrideAccessor = m_overrideAccessors [ x ];
					
                    if ( overrideDef.Kind == TextKind.Reference )
                        {
                        ReferenceValueAccessor valueAccessor = m_overrideValueAccessors [ x ];
						
                        if ( valueAccessor != null )
                            {
                            // The new value is written to the target property and also kept in
                            // PropertyValues, which GetArgumentValue then reads by index.
                            overrideAccessor.SetReferenceValue ( valueAccessor.GetReferenceValue ( ) );

                            m_propertyValues [ x ] = valueAccessor.GetReferenceValue ( );
                            }
                        }
                    else
                        {
                        overrideAccessor.SetReferenceValue ( overrideDef.GetValue ( ) );
					
                        m_propertyValues [ x ] = overrideDef.GetValue ( );
                        }
                    }
                }

            /// <summary>
            /// Copy the value of the property override <see cref="SequenceItemDefinition.Properties"/>
            /// out from its bound value.
            /// </summary>
            public void CopyOutPropertyValues ( )
                {
                CopyOutPropertyValues ( true , false , false );
                }

            /// <summary>
            /// Copy the value of the property override <see cref="SequenceItemDefinition.Properties"/>
            /// out from its bound value.
            /// </summary>
            /// <param name="copyReferences"> Copy the references based on direction. </param>
            /// <param name="copyOutLiterals"> Copy Out Literals based on direction. </param>
            /// <param name="copyInOutLiterals"> Copy InOut Literals based on direction. </param>
            internal void CopyOutPropertyValues ( bool copyReferences , bool copyOutLiterals , bool copyInOutLiterals )
                {
                if ( ItemRuntime == null || ItemRuntime.Definition == null || ItemRuntime.Definition.Properties == null || m_overrideAccessors == null )
                    return;
				
                NamedValueList overrideDefs = ItemRuntime.Definition.Properties;
				
                for ( int x = 0 ; x < overrideDefs.Count ; x ++ )
                    {
                    NamedValue overrideDef = overrideDefs [ x ];
                    ReferenceValueAccessor overrideAccessor = m_overrideAccessors [ x ];

                    if ( overrideAccessor != null )
                        {
                        // PropertyValues is refreshed from every target property, whatever the
                        // direction and kind of the override.
                        m_propertyValues [ x ] = overrideAccessor.GetReferenceValue ( );
                        }
					
                    if ( copyReferences )
                        {
                        if ( overrideDef.Kind == TextKind.Reference && ( overrideDef.Direction == ReferenceDirection.Out || overrideDef.Direction == ReferenceDirection.InOut ) )
                            {
                            ReferenceValueAccessor valueAccessor = m_overrideValueAccessors [ x ];
							
                            if ( valueAccessor != null )
                                {
                                valueAccessor.SetReferenceValue ( overrideAccessor.GetReferenceValue ( ) );
                                }
                            // Reference overrides written back here skip the literal handling
                            // below.
                            continue; 
                            }
                        }


                    if ( overrideDef.Kind == TextKind.StringLiteral )
                        {
                        if ( ( overrideDef.Direction == ReferenceDirection.Out && copyOutLiterals )
                            || ( overrideDef.Direction == ReferenceDirection.InOut && copyInOutLiterals ) )
                            {
                            object val = overrideAccessor.GetReferenceValue ( );
                            if ( val != null )
                                {
                                Type type = val.GetType ( );

                                TypeConverter converter = TypeDescriptor.GetConverter ( type );
                                // A literal is written back only when its type converts to and
                                // from string, so the value can persist as text.
                                if ( converter.CanConvertFrom( typeof( string ) ) && converter.CanConvertTo( typeof( string ) ) )
                                    {
                                    overrideDef.SetValue ( val );
                                    }
                                }
                            }
                        }
                    }
                }

            /// <summary>
            /// Retrieves the <see cref="NamedValue"/>.GetValue for the requested parameter.
            /// </summary>
            /// <param name="index">The index of the parameter to retrieve.</param>
            /// <returns>The value currently at the requested parameter.</returns>
            public object GetParameterValue ( int index )
                {
                // With a return value, index 0 is the return slot and the parameter indices shift
                // down by one.
                if ( m_hasReturnValue )
                    {
                    if ( index == 0 )
                        {
                        return m_returnValue;
                        }
                    index --;
                    }

                // Any index out of range, or a binding without parameters, yields null instead of
                // throwing.
                if ( m_params == null || index < 0 || index >= m_params.Length || m_paramValueAccessors == null )
                    {
                    return null;
                    }

                ReferenceValueAccessor valueAccessor = m_paramValueAccessors [ index ];

                if ( valueAccessor == null )
                    {
                    return m_params [ index ];
                    }

                return valueAccessor.GetReferenceValue ( );
                }

            /// <summary>
            /// Sets the <see cref="NamedValue"/>.GetValue for the requested parameter.
            /// </summary>
            /// <param name="index">The index of the parameter to set.</param>
            /// <param name="value">The value to assign to the parameter.</param>
            public void SetParamValue ( int index , object value )
                {
                if ( m_hasReturnValue )
                    {
                    if ( index == 0 )
                        {
                        ReturnDestination = value;
                        return;
                        }
                    index --;
                    }

                // An out-of-range index is ignored silently, just as GetParameterValue returns
                // null for one.
                if ( m_params == null || index < 0 || index >= m_params.Length || m_paramValueAccessors == null )
                    {
                    return;
                    }

                ReferenceValueAccessor valueAccessor = m_paramValueAccessors [ index ];

                if ( valueAccessor == null )
                    {
                    m_params [ index ] = value;
                    return;
                    }

                valueAccessor.SetReferenceValue ( value );
                }

            /// <summary>
            /// Loads the <see cref="NamedValue"/> references into the method parameter array.
            /// </summary>
            public void CopyInParameterReferences ( )
                {
                if ( m_paramValueAccessors == null || m_params == null )
                    return;

                // Only reference slots are refreshed, and literal slots keep their bound values.
                for ( int x = 0 ; x < m_params.Length ; x ++ )
                    {
                    ReferenceValueAccessor valueAccessor = m_paramValueAccessors [ x ];
				
                    if ( valueAccessor != null )
                        {
                        m_params [ x ] = valueAccessor.GetReferenceValue ( );
                        }
                    }
                }

            /// <summary>
            /// Stores the method parameter array into the <see cref="NamedValue"/> references.
            /// </summary>
            public void CopyOutParameterReferences ( )
                {
                if ( m_paramValueAccessors == null || m_params == null )
                    return;

                for ( int x = 0 ; x < m_params.Length ; x ++ )
                    {
                    ReferenceValueAccessor valueAccessor = m_paramValueAccessors [ x ];
				
                    if ( valueAccessor != null )
                        {
                        valueAccessor.SetReferenceValue ( m_params [ x ] );
                        }
                    }
                }

            /// <summary>
            /// Gets or sets the method parameter array.
            /// </summary>
            public object[] Params
                {
                get { return m_params; }
                set { m_params = value; }
                }

            /// <summary>
            /// Gets the property override array.
            /// </summary>
            public object[] PropertyValues
                {
                get { return m_propertyValues; }
                }

            #endregion

            #region private

            SequenceRuntime m_runtimeRoot = null;
            SequenceItemRuntime m_itemRuntime = null;
			
            MethodInfo m_method = null;
            ConstructorInfo m_constructor = null;

            object m_returnValue = null;
            ReferenceValueAccessor m_returnAccessor = null;

            bool m_hasReturnValue = false;

            ReferenceValueAccessor[] m_overrideAccessors = null;
            ReferenceValueAccessor[] m_overrideValueAccessors = null;
            object[] m_params = null;
            ReferenceValueAccessor[] m_paramValueAccessors = null;

            object[] m_propertyValues = null;
            #endregion
            }
		
            #endregion
		}
	}
