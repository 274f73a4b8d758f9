using System;
using System.Reflection;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.ComponentModel
{
	// used to undo changes to properties for definition objects or objects contained in the definition.
	// uses the reflection APIs to get or set the new value for the property.
	public class PropertyUndoAction : UndoAction
	{
		// used to undo changes to property values.

		#region private member variables

		private object					m_dataObject;
		private object					m_propertyValue;
		private string					m_propertyName;
            		
		#endregion

		#region constructors

		public PropertyUndoAction(object dataObject, string propertyName)
		{
			// A null or empty argument leaves every field null, so PerformUndo later returns null
			// and the action does nothing.
			if (dataObject == null || propertyName == null || propertyName.Length == 0)
			{
				return;
			}

			Type dataObjectType = dataObject.GetType();

            PropertyInfo object_PropertyInfo = dataObjectType.GetProperty(propertyName);

			// The value captured here is the one restored by the first undo; GetProperty returns
			// null for an unknown name, which throws here.
			m_propertyValue = object_PropertyInfo.GetValue(dataObject, null);
			m_dataObject = dataObject;
			m_propertyName = propertyName;

			if (m_dataObject is NamedDefinition)
			{
				Name = string.Format("{0}.{1}", ((NamedDefinition) dataObject).Name, propertyName);
			}
			else
			{
				Name = propertyName;
			}
		}

		#endregion

		protected override UndoAction PerformUndo()
		{
			// these are all guards to check for validity

			if (m_dataObject == null || m_propertyName == null || m_propertyName.Length == 0)
			{
				return null;
			}

			Type dataObjectType = m_dataObject.GetType();

            PropertyInfo object_PropertyInfo = dataObjectType.GetProperty(m_propertyName);

			// get the current value for the property
			object propertyValue = object_PropertyInfo.GetValue(m_dataObject, null);

			//Set ALl the flags off before assigning new value
			bool undoAllowed = false;
			bool referenceValidating = false;
			// Undo and reference validation are switched off during the reflective set so the
			// restore registers no new undo action and skips reference checks.
			if (m_dataObject is Definition)
			{
				// don't let the undo affect the undo stack
				undoAllowed = ((Definition) m_dataObject).AllowUndo;
				((Definition) m_dataObject).AllowUndo = false;

				referenceValidating = ((Definition) m_dataObject).AllowReferenceValidation;
				((Definition) m_dataObject).AllowReferenceValidation = false;
			}

			// set the value for the property

			object_PropertyInfo.SetValue(m_dataObject, m_propertyValue, null);

			// Both flags go back to the values they had before, so a definition that already had
			// undo off stays off.
			if (m_dataObject is Definition)
			{
				((Definition) m_dataObject).AllowUndo = undoAllowed;

				((Definition) m_dataObject).AllowReferenceValidation = referenceValidating;
			}

			// Keeping the value that was just replaced lets the same action redo the change, each
			// call swapping old and new.
			m_propertyValue = propertyValue;

			return this;
		}

		protected override void PerformInvalidate()
		{
			// After invalidation the guard in PerformUndo sees a null object and returns null.
			m_dataObject = null;
			m_propertyValue = null;
			m_propertyName = string.Empty;
		}
	}
}
