using System;
using System.Xml.Serialization;
using System.Security.Policy;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.Serialization; 
using System.Text;
using System.Drawing.Drawing2D;
using System.IO;
using Agilent.TMFramework.Sequencing;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Internal definition of an external sequence flow control. 
	/// </summary>
	/// <remarks>
	///	<para>
	///		The ExternalSequenceDefinition class is for serialization
	///		and deserialization only and should not be directly used by
	///		TM applications.
	///	</para>
	///	</remarks>
	public class ExternalSequenceDefinition : FlowControlDefinition
	{
		// Default name
		private const string s_ExternalSequenceDefinitionDefaultName					= "ExternalSequence";

		/// <summary>
		/// Version written by SerializeData and checked by both deserialize overrides; a stream
		/// carrying another version is passed to CheckVersion.
		/// </summary>
		private const int s_ExternalSequenceDefinitionVersion							= 1;

		private const string s_fileNameName												= "filename";	

		/// <summary>
		/// Constructs an external sequence definition
		/// </summary>
		public ExternalSequenceDefinition() : base()
		{
			// Undo is off while the base lists are built so construction does not leave undo
			// actions behind; it is turned back on at the end.
			AllowUndo = false;
			TypeId = typeof( ExternalSequenceFlowControl ).FullName;
			BuildItemLists( TypeId );
			Use = FlowControlUse.External;
			AllowUndo = true;
		}

		private string m_fileName		= string.Empty;
		private SequenceDefinition m_externalDefinition;

		public string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				if ( m_fileName != value )
				{
					try
					{
						// The file is loaded before any state changes, so a failed load leaves the
						// old name, definition and undo history untouched.
						SequenceDefinition tempDef = LoadDefinition( value );

						// If the new value causes no exceptions
						// then it is safe to add the undo action
						if ( AllowUndo )
						{
							PropertyUndoAction undoAction = new PropertyUndoAction( this, "FileName" );
							RegisterUndoAction( undoAction );
						}

						// The name is assigned only after the undo action is registered, so the
						// undo action is registered before the change.
						m_fileName = value;
				

						// Delete the old definition
						if ( m_externalDefinition != null )
						{
							DeleteDefinition();
						}
						
						m_externalDefinition = tempDef;
						
						// Raise the definition change event
						this.RaiseDefinitionChangeEvent();
					
					}
					catch ( System.Exception e )
					{
						// Any load failure is rethrown as SerializationException naming the
						// requested file, with the original exception as the inner one.
						throw new SerializationException(
							SR.GetString( "FileLoadFailed", value ), e );
					}
				}
			}
		}


		/// <summary>
		///		Get access to the External Definition
		/// </summary>
		public SequenceDefinition ExternalDefinition
		{
			get
			{
				if ( m_externalDefinition != null )
				{
					return m_externalDefinition;
				}
				else if ( m_fileName == null || m_fileName.Length == 0 )
				{
					return null;
				}
				else
				{
					// Lazy load on first access; a failed load throws here and nothing is cached,
					// so the next access tries again.
					m_externalDefinition = LoadDefinition( m_fileName );
					return m_externalDefinition;
				}
			}
		}

		/// <summary>
		///		Loads the definition
		/// </summary>
		private SequenceDefinition LoadDefinition( string fileName )
		{
		
			TmComponentDefinition flowControlDefinition = null;
			SequenceSerializer serializer               = null;
			SequenceDefinition retVal                   = null;

			// Check to see if file exists, if not, look in other places
			string tempName = fileName;
			// A name starting with "Samples" is rebased onto SamplesDirectory; Substring(7) drops
			// exactly those seven characters, so "Samples\a.seq" becomes SamplesDirectory +
			// "\a.seq".
			if ( fileName.StartsWith( "Samples" ) )
			{
				tempName = SequenceHost.SamplesDirectory + fileName.Substring( 7 );
			}
			// If the file is not found at its own path, it is looked for under DefaultAssemblyDir;
			// a missing file there fails in the serializer.
			if ( !System.IO.File.Exists( tempName ) )
			{
				tempName = Path.Combine( SequenceHost.DefaultAssemblyDir, fileName );
			}

			try
			{
				serializer = new SequenceSerializer( tempName );
				
				flowControlDefinition = new TmComponentDefinition();

				flowControlDefinition.SetObjectData( serializer, new StreamingContext( StreamingContextStates.All ) );

				retVal = (SequenceDefinition)flowControlDefinition.Item;
				// Undo history built while reading the file is invalidated so loading cannot be
				// undone as an edit.
				retVal.UndoActionManager.Invalidate();
			}
			finally
			{
				// The serializer is closed even when reading or the cast fails, and the exception
				// still propagates.
				if ( serializer != null )
				{
					serializer.Close();
				}
			}
			
			return retVal;
		}


		/// <summary>
		///		Deletes the ExternalDefinition
		/// </summary>
		private void DeleteDefinition()
		{
			m_externalDefinition = null;
		}

		/// <summary>
		/// Returns a string representation of the definition
		/// </summary>
		public override string ToString()
		{
			string summary = string.Empty;
			
			if ( FileName != null && FileName.Length>0 )
			{
				summary = "Sequence '" + FileName +"'";
			}
			else
			{
				summary = "Sequence unspecified";
			}

			return TruncateSummary( summary );
		}

		/// <summary>
		/// Create a new ExternalSequenceFlowControl that is configured with this definition.
		/// </summary>
		/// <returns>The new ExternalSequenceFlowControl</returns>
		public override FlowControl CreateFlowControl()
		{
			ExternalSequenceFlowControl newFlowControl = new ExternalSequenceFlowControl();
			newFlowControl.FlowControlDefinition = this;

			return newFlowControl;
		}

			
		/// <summary>
		/// Overridden method for serialization.
		/// </summary>
		protected override void SerializeData( SequenceSerializer serializer )
		{
			// Write the version number
			serializer.SetDataVersion( typeof( ExternalSequenceDefinition ).FullName, ExternalSequenceDefinition.s_ExternalSequenceDefinitionVersion );
			
			serializer.AddValue( s_fileNameName,		m_fileName,			true );

			// Write out the baseClass
			base.SerializeData(serializer);
		}

		/// <summary>
		/// Overridden method for deserialization of the data.
		/// </summary>
		protected override void DeserializeData( SequenceSerializer serializer )
		{
			// Check the version number.
			CheckVersion( serializer, ExternalSequenceDefinition.s_ExternalSequenceDefinitionVersion, typeof( ExternalSequenceDefinition ).FullName );

			// DeSerialize the base class
			base.DeserializeData( serializer );
		}

		/// <summary>
		/// Overridden method for deserialization of the attributes.
		/// </summary>
		protected override void DeserializeAttributes( SequenceSerializer serializer )
		{
			// Check the version number.
			CheckVersion( serializer, ExternalSequenceDefinition.s_ExternalSequenceDefinitionVersion, typeof( ExternalSequenceDefinition ).FullName );

			if ( serializer.Contains( s_fileNameName ) )
			{
				// Only the name is restored here; the nested definition is loaded later on first
				// use of ExternalDefinition or Validate.
				m_fileName		= serializer.GetString(s_fileNameName);
			} 
			// If we don't have it,  keep the default

			// DeSerialize the base class
			base.DeserializeAttributes( serializer );
		}

		public override ProblemList Validate()
		{
			ProblemList list = base.Validate();

			// A definition already loaded is not checked again.
			if ( m_externalDefinition != null )
			{
				return list;
			}
			else if ( m_fileName != null && m_fileName.Length > 0 )
			{
				try 
				{
					// A load failure is reported as a problem against FileName instead of thrown;
					// an empty name adds no problem.
					m_externalDefinition = LoadDefinition( m_fileName );
				}
				catch ( Exception e )
				{
					Problem p = new ProblemExceptionWrapper( 
						new ProblemLocation( "FileName", ProblemIdKind.Property), e );
					p.LocationHint = FullName + ".FileName";
					Problem.Add(ref list,p);
				}
			}
			return list;
		}

	}
}
