/*
 * Stores one sequence property value tied to a type resolved from a type id, converting values as
 * they are set and, on request, as they are read. If the id resolves to no type, the first
 * non-null value set fixes both the type and the type id.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using System.Reflection;
using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.Sequencing;
using Agilent.TMFramework.Sequencing.Design;

namespace Agilent.TMFramework.Sequencing
{
	public class SequenceProperty
	{
		private System.Type m_propertyType;
		private object m_propertyValue;
		private string m_propertyTypeId = string.Empty;

		public SequenceProperty(string propertyTypeId)
		{
			m_propertyTypeId = propertyTypeId;
			m_propertyType = Agilent.TMFramework.Sequencing.Design.SequenceDefinition.GetType(propertyTypeId);
		}

		public string PropertyTypeId
		{
			get{return m_propertyTypeId;}
		}

		public object GetValue(Type desiredType)
		{
			if (m_propertyValue == null)
			{
				return null;
			}

			// A null desiredType returns the stored object unconverted.
			if (desiredType == null  || m_propertyValue.GetType().Equals(desiredType))
			{
				return m_propertyValue;
			}

			try
			{
				return Convert.ChangeType(m_propertyValue, desiredType);
			}
			catch
			{
				// Used when Convert.ChangeType throws; exceptions from the binder reach the
				// caller.
				return System.Type.DefaultBinder.ChangeType(m_propertyValue, desiredType, null);
			}
		}

		public void SetValue(object value)
		{
			object propertyValue = null;
			if (m_propertyType != null)
			{
				// Null is stored without conversion, even for value types.
				if (value == null)
				{
					propertyValue = value;
				}
				else
				{
				
					try 
					{
						propertyValue = Convert.ChangeType(value, m_propertyType);
					}
					catch
					{
						// Conversion goes Convert.ChangeType, then the default binder, then the
						// type's TypeConverter; only NotSupportedException from the binder reaches
						// the converter.
						try
						{
							propertyValue = Type.DefaultBinder.ChangeType(value, m_propertyType, null);
						}
						catch (NotSupportedException)
						{
							TypeConverter converter = TypeDescriptor.GetConverter(m_propertyType);
							if (converter != null)
							{
								try
								{
									propertyValue = converter.ConvertFrom(value);
								}
								catch
								{
									// Last resort: keep the value unchanged if assignable,
									// otherwise reject it.
									Type valueType = value.GetType();
									if (!m_propertyType.IsAssignableFrom(valueType))
									{
										throw new ArgumentException(SR.GetString("ElementValueNotAssignable", valueType.FullName, m_propertyType.FullName));
									}
									else
									{
										propertyValue = value;
									}
								}
							}

						}
					}
				}
			}
			else
			{
				propertyValue = value;
				if (value != null)
				{
					// Example: setting 5 fixes the type to System.Int32, so a later "7" is
					// converted to int.
					m_propertyType = value.GetType();
					m_propertyTypeId = m_propertyType.FullName;
				}
			}

			m_propertyValue = propertyValue;
		}

		public Type GetPropertyType()
		{
			return m_propertyType;
		}
	}
}
