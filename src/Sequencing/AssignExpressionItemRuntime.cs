using System;

using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing
	{
    /// <summary>
    /// Runtime <see cref="SequenceItemRuntime"/> object for assigning results to a <see cref="NamedValue"/>. 
    /// <seealso cref="Agilent.TMFramework.Sequencing.SequenceItemRuntime"/>
    /// </summary>
	public class AssignExpressionItemRuntime : SequenceItemRuntime
        {
        private string m_expression = String.Empty;
		SequenceExpression m_expressionHandler = null;
		
		object[] m_identifierValues = null;
		ReferenceValueAccessor[] m_identifierAccessors = null;

        object m_result = null;

        /// <summary>
        /// Constructor for <see cref="AssignExpressionItemRuntime"/>.
        /// </summary>
        public AssignExpressionItemRuntime()
            {
            }


        /// <summary>
        /// Gets or sets the runtime result of the expression.
        /// </summary>
        public object Result
            {
            get { return m_result; }
            set { m_result = value; }
            }

        /// <summary>
        /// Gets or sets the string form of the expression.
        /// </summary>
        /// <remarks> Setting this will cause the internal expression solver to be updated. </remarks>
        public string Expression
            {
            get { return m_expression; }
            set 
                {
                // A null or empty expression clears the solver, so UserRun evaluates nothing and
                // m_result keeps its previous value.
                if ( value == null || value.Length == 0 )
                    {
                    m_expressionHandler = null;
                    m_expression = String.Empty;
                    return;
                    }

                // The expression is parsed here, so parse errors surface when the property is set
                // rather than at run time.
                m_expressionHandler = new SequenceExpression ( value );
                m_expression = value;
                }
            }

        /// <summary>
        /// Assembles this <see cref="AssignExpressionItemRuntime"/>.
        /// </summary>
        /// <returns>True if assembled successfully.</returns>
        protected override bool UserAssemble ( )
            {
            // The base assembly resolves the host and binds the overrides, which the expression
            // setup below depends on.
            if ( base.UserAssemble ( ) == false )
                {
                return false;
                }

            // before we go further need to copy in the property overrides otherwise the expression result below
            // could be calculated in terms of a variable whose value had not yet been copied in.
            if ( MethodBinding != null )
                {
                MethodBinding.CopyInPropertyValues ( );
                }
			
            // Create handler to resolve "names" in parameter values.
            if ( m_expressionHandler != null )
                {
                // Parse identifiers from the expression.
                string[] identifiers = m_expressionHandler.Identifiers;

                //
                // Marshall the identifiers into value accessors so we have
                // a list for the solver to use (called only on Run to make
                // sure idntifiers are loaded).
                //

                if ( identifiers != null && identifiers.Length > 0 )
                    {
                    // Each identifier gets an accessor resolved against this item's definition,
                    // and identifier values are read only at run time.
                    m_identifierValues = new object [ identifiers.Length ];
                    m_identifierAccessors = new ReferenceValueAccessor [ identifiers.Length ];
                    for ( int x = 0 ; x < identifiers.Length ; x ++ )
                        {
                        m_identifierAccessors [ x ] = new ReferenceValueAccessor ( RuntimeRoot , Definition , identifiers [ x ] );
                        }
                    }
                else
                    {
                    m_identifierAccessors = null;
                    // An empty value array lets Evaluate run even when the expression has no
                    // identifiers.
                    m_identifierValues = new object [ 0 ];
                    }
                }

            return true;
            }


        /// <summary>
        /// Runs this <see cref="AssignExpressionItemRuntime"/>.
        /// </summary>
        protected override void UserRun ( )
            {
			
            // Solve expression.	
            if ( m_expressionHandler != null )
                {
                if ( m_identifierAccessors != null )
                    {
                    for ( int x = 0 ; x < m_identifierAccessors.Length ; x ++ )
                        {
                        // Identifier values are read just before evaluation, so the latest
                        // referenced values are used.
                        m_identifierValues[x] = m_identifierAccessors[x].GetReferenceValue();
                        }
                    }

                m_result = m_expressionHandler.Evaluate ( m_identifierValues );
                }

            // Synchronize results out of property overrides.
            if ( MethodBinding != null )
                {
                // Besides references, InOut literals are also written back, so a literal override
                // bound to Result can record the computed value.
                MethodBinding.CopyOutPropertyValues ( true , false , true );
                }
            }

        /// <summary>
        /// Called when a child <see cref="TmExecutable"/> changes its state.
        /// </summary>
        /// <param name="sender">The sending <see cref="TmExecutable"/> object.</param>
        /// <param name="e">The event args <see cref="TmExecutableStateChangeEventArgs"/> of the event.</param>
        protected override void TmExecutableStateChanged ( object sender , TmExecutableStateChangeEventArgs e )
            {
            if ( e.State == TmExecutableState.Aborting )
                {
                if ( MethodBinding != null )
                    MethodBinding.CopyOutPropertyValues ( true , false , true );
                }
            // Unlike the base item, this handler forwards the event as a child state change with
            // this item as the sender.
            base.TmExecutableChildStateChanged (this, new TmExecutableChildStateChangeEventArgs((TmExecutable)sender,e.PreviousState, e.State));
            }
		}
	}
