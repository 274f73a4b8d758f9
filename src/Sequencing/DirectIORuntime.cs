using System;
using Agilent.TMFramework.InstrumentIO; 
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing 
{
	/// <summary>
	/// Represents a use of a Step as part of a test program.
	/// Sequence item that allows reading and writing to an instrument.
	/// </summary>
	public class DirectIORuntime : SequenceItemRuntime
	{
        private DirectIO m_directIO;

		private string m_command = string.Empty;
		private bool m_sendCommand = true;
		private object m_response;	//	Stored response from the instrument
		private string m_responseTypeId = string.Empty;
		private Type m_responseType = null;	//	Type to store the response in
		private bool m_saveResponse;	//	Tells whether to save the response
        private string[] m_elementNames;
        private ReferenceValueAccessor[] m_elementAccessors;
        private object[] m_elementValues;
        private string m_convertedFormat = string.Empty;
        			
		/// <summary>
		/// Instatiates a DirectIORuntime sequence item.
		/// </summary>
		public DirectIORuntime() : base()
		{
		}
        
        /// <summary>
        /// Gets or sets the <see cref="DirectIO"/> instrument.
        /// </summary>
        public DirectIO DirectIO
        {
            get
            {
                return m_directIO;
            }
            set
            {
                m_directIO = value;
            }
        }

		/// <summary>
		/// Gets or sets the command to be sent to the instrument.
		/// </summary>
		public string Command
		{
			get
			{
				return m_command;
			}
			set
			{
				m_command = value;
			}
		}
        
        /// <summary>
        /// Gets or sets a value indiciating whether the <see cref="Command"/>
        /// should be sent to the instrument when run.
        /// </summary>
        public bool SendCommand
        {
            get
            {
                return m_sendCommand;
            }
            set
            {
                m_sendCommand = value;
            }
        }

		/// <summary>
		/// Gets the response returned to the method runtime.
		/// </summary>
		public object Response
		{
			get
			{
				return m_response;
			}
		}
		
		/// <summary>
		/// Gets or sets the <see cref="Type.FullName"/> of the type the
        /// instrument is expected to return as its response.
		/// </summary>
		public string ResponseTypeId
		{
			get
			{
				return m_responseTypeId;
			}
            set
			{
				//	Convert our type string to a type object
				m_responseTypeId = value;
				// The resolved type is cached here; DoRead tests it and reports a type that could
				// not be found.
				m_responseType = SequenceDefinition.GetType(m_responseTypeId);
			}
		}
        /// <summary>
        /// Gets or sets a value indicating whether to save the response
        /// returned from the instrument.
        /// </summary>
        public bool SaveResponse
        {
            get
			{
				return m_saveResponse;
			}
			set
			{
				m_saveResponse = value;
			}
		}

        /// <summary>
        /// Used as an override for <see cref="SequenceItemRuntime.UserAssemble"/>.
        /// </summary>
        /// <returns><see langword="true"/> if running the sequence item likely
        /// will be successful; otherwise <see langword="false"/>.</returns>
        /// <seealso cref="SequenceItemRuntime.UserAssemble"/>
        protected override bool UserAssemble()
		{
            if (!base.UserAssemble()) {
                return false;
            }

            if (MethodBinding != null) {
                MethodBinding.CopyInPropertyValues();
            }

            // The format is converted only once; a non-empty m_convertedFormat means an earlier
            // assemble already resolved the placeholders, so later edits to Command are not picked
            // up here.
            if (SendCommand && m_convertedFormat.Length == 0)
            {
                //	Convert the command to the .NET format
                m_convertedFormat = FormatParser.ConvertEnhancedFormat(m_command, out m_elementNames);
                
                // Each placeholder name gets a slot in m_elementValues and an accessor at the same
                // index, so the arrays must stay the same length and order as m_elementNames.
                if (m_elementNames != null && m_elementNames.Length > 0)
                {
                    m_elementValues = new object[m_elementNames.Length];
                    m_elementAccessors = new ReferenceValueAccessor[m_elementNames.Length];
                    for (int elementI = 0; elementI < m_elementNames.Length; elementI ++)
                    {
                        //	Find reference host object definition
                        NamedDefinition reference = Definition.Builder .FindReferenceHostObjectDefinition(Definition, m_elementNames[elementI]);
                        // A placeholder naming no reference host object stops assembly with an
                        // exception instead of returning false.
                        if (reference == null)
                        {
                            string exString = SR.GetString("HostObjectNotFound", m_elementNames[elementI]);
				            throw new ArgumentException(exString);
                        }
                    
                        //	Test ability to lookup host object and member value
                        m_elementAccessors[elementI] = new ReferenceValueAccessor(this.RuntimeRoot, reference, m_elementNames[elementI]);
                    }
                }
                else
                {
                    // With no placeholders the values array is empty but not null, so
                    // string.Format still receives a valid argument list.
                    m_elementAccessors = null;
                    m_elementValues = new object[0];
                }
            }
			// The base check runs a second time after the command has been converted.
			return base.UserAssemble();
		}

        /// <summary>
        /// Sends the command to the instrument and reads its response,
        /// copying bound property values in before and out afterwards.
        /// </summary>
        /// <remarks>The response is only read when <see cref="SaveResponse"/> is set.</remarks>
        protected override void UserRun()
		{
			// Bound values are copied in before writing so the command sees current inputs, and
			// copied out only after the read so outputs include the new response.
			if (MethodBinding != null)
			{
				MethodBinding.CopyInPropertyValues();
			}

            // SendCommand and SaveResponse are independent: a step may only write, only read, or
            // do both in that order.
            if (this.SendCommand)
            {
                //	Send the command(s) to the instrument
			    DoWrite();
            }

			if (this.SaveResponse)
			{
                //	Save the response from the contoller
				DoRead();
			}
			
			if (MethodBinding != null)
			{
				MethodBinding.CopyOutPropertyValues();
			}
		}


		/// <summary>
		/// Performs the write command for the InstrumentIO
		/// </summary>
		private void DoWrite()
		{
            // Placeholder values are read fresh on every run, so each send uses the current values
            // of the referenced items.
            if (m_elementAccessors != null) {
                for (int elementI = 0; elementI < m_elementAccessors.Length; elementI++)
                {
                    m_elementValues[elementI] = m_elementAccessors[elementI].GetReferenceValue();
                }
            }

			//	Add the variable data to the command string
            string command = string.Format(m_convertedFormat, m_elementValues);
            if (this.DirectIO != null)
            {
                this.DirectIO.WriteLine(command);
            }
            else
            {
                throw new ArgumentNullException("DirectIO");
            }
		}

		/// <summary>
		/// Performs the read command for the InstrumentIO
		/// </summary>
		private void DoRead()
		{
            if (this.DirectIO == null)
            {
                throw new ArgumentNullException("DirectIO");
            }

            // An empty type id is reported as a missing argument, while an id that does not
            // resolve to a type is reported further down.
            if (m_responseTypeId == null || m_responseTypeId.Length == 0)
            {
                throw new ArgumentNullException("ResponseTypeId");
            }

            if (m_responseType == null)
            {
                string exString = SR.GetString("TypeNotFound", m_responseTypeId, "Response");
                throw new ArgumentException(exString);
            }
            
			//	Figure out which response type to read
			if (m_responseType == typeof(System.String))
			{
				m_response = this.DirectIO.Read();
			}
			else if (m_responseType == typeof(System.Double))
			{
				m_response = this.DirectIO.ReadNumberAsDouble();
			}
			else if (m_responseType == typeof(System.Int32))
			{
				m_response = this.DirectIO.ReadNumberAsInt32();
			}
			else if (m_responseType == typeof(System.Byte))
			{
				m_response = this.DirectIO.ReadNumberAsByte();
			}
			else if (m_responseType == typeof(System.Int16))
			{
				m_response = this.DirectIO.ReadNumberAsInt16();
			}
			else if (m_responseType == typeof(System.Byte[]))
			{
				// Array types are read as IEEE binary blocks; every block read passes true to the
				// DirectIO call.
				m_response = this.DirectIO.ReadIeeeBlockAsByteArray(true);
			}
			else if (m_responseType == typeof(System.Double[]))
			{
				m_response = this.DirectIO.ReadIeeeBlockAsDoubleArray(true);
			}
			else if (m_responseType == typeof(System.Int32[]))
			{
				m_response = this.DirectIO.ReadIeeeBlockAsInt32Array(true);
			}
			else if (m_responseType == typeof(System.Int16[]))
			{
				m_response = this.DirectIO.ReadIeeeBlockAsInt16Array(true);
			}
            else 
            {
                // Any other resolved type falls back to a plain text read, so the response is then
                // a string and not the requested type.
                m_response = this.DirectIO.Read();
            }
		}
	}
}
