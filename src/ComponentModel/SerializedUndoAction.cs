using System;
using System.IO;
using System.Runtime.Serialization;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.ComponentModel
{
	// used to undo changes to definition objects whose state is not held in a single property.
	// the whole object is written through the SequenceSerializer when the action is created, and
	// read back into the same object when the action is undone.
	public class SerializedUndoAction : UndoAction
	{
		#region private member variables

		private ISequenceSerializable	m_dataObject;
		private byte[]					m_serializedState;
		private string					m_serializedName;

		#endregion

		#region constructors

		/// <summary>
		/// Takes a snapshot of the object as it is now; undoing puts the object back into this state.
		/// </summary>
		/// <param name="dataObject">The object about to be changed.</param>
		/// <param name="name">What is changed, for the name of the action.</param>
		public SerializedUndoAction(object dataObject, string name)
		{
			// An object that cannot be serialized leaves every field null, so PerformUndo returns
			// null and the action does nothing.
			m_dataObject = dataObject as ISequenceSerializable;
			if (m_dataObject == null)
			{
				return;
			}

			// The object is always written and read back under the name it had here, so the
			// snapshot's root element matches when it is read. A state that cannot be written
			// (such as a runtime's App object, or a new value that has no type yet) invalidates
			// the action, which then is not kept.
			m_serializedName = m_dataObject.SerializedName;
			try
			{
				m_serializedState = Save();
			}
			catch (Exception)
			{
				Invalidate();
				return;
			}

			if (m_dataObject is NamedDefinition)
			{
				Name = string.Format("{0}.{1}", ((NamedDefinition) m_dataObject).Name, name);
			}
			else
			{
				Name = name;
			}
		}

		#endregion

		protected override UndoAction PerformUndo()
		{
			if (m_dataObject == null || m_serializedState == null)
			{
				return null;
			}

			// The current state is kept before restoring, so the same action redoes the change,
			// each call swapping the two states.
			byte[] currentState = Save();

			Restore(m_serializedState);

			m_serializedState = currentState;

			return this;
		}

		protected override void PerformInvalidate()
		{
			m_dataObject = null;
			m_serializedState = null;
			m_serializedName = null;
		}

		#region private methods

		/// <summary>
		/// Writes the object into memory and returns the bytes written.
		/// </summary>
		private byte[] Save()
		{
			MemoryStream stream = new MemoryStream();
			SequenceSerializer serializer = new SequenceSerializer(stream);
			string currentName = m_dataObject.SerializedName;

			try
			{
				m_dataObject.SerializedName = m_serializedName;
				m_dataObject.GetObjectData(serializer, new StreamingContext(StreamingContextStates.All));
				serializer.Flush();
			}
			finally
			{
				m_dataObject.SerializedName = currentName;
				serializer.Close();
			}

			// ToArray still works after the writer has closed the stream.
			return stream.ToArray();
		}

		/// <summary>
		/// Reads a state written by Save back into the object.
		/// </summary>
		private void Restore(byte[] state)
		{
			SequenceSerializer serializer = new SequenceSerializer(new MemoryStream(state));
			string currentName = m_dataObject.SerializedName;
			Definition definition = m_dataObject as Definition;

			// Undo and reference validation are switched off while reading, so the restore
			// registers no new undo action and skips reference checks.
			bool undoAllowed = false;
			bool referenceValidating = false;
			if (definition != null)
			{
				undoAllowed = definition.AllowUndo;
				definition.AllowUndo = false;

				referenceValidating = definition.AllowReferenceValidation;
				definition.AllowReferenceValidation = false;
			}

			try
			{
				m_dataObject.SerializedName = m_serializedName;
				m_dataObject.SetObjectData(serializer, new StreamingContext(StreamingContextStates.All));
			}
			finally
			{
				m_dataObject.SerializedName = currentName;
				serializer.Close();

				// Both flags go back to the values they had before.
				if (definition != null)
				{
					definition.AllowUndo = undoAllowed;
					definition.AllowReferenceValidation = referenceValidating;
				}
			}

			// Reading raises no change signals, so listeners never see a half-read state; they
			// hear of the restored state once it is complete.
			if (definition != null)
			{
				definition.OnChildChanged(definition, new DefinitionChangeEventArgs(definition, ChangeCode.ChildChange));
			}
		}

		#endregion
	}
}
