using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Lets a serialized value be read back only as its declared type: the type itself, the types
	/// its serialized fields declare (with their element and generic argument types), and simple
	/// values. Any other type named by the serialized text is refused.
	/// </summary>
	internal class DeclaredTypeBinder : SerializationBinder
	{
		private Hashtable m_types = new Hashtable();
		private Type m_declaredType;

		public DeclaredTypeBinder(Type declaredType)
		{
			m_declaredType = declaredType;
			Add(declaredType);
		}

		private void Add(Type type)
		{
			if (type == null)
				return;
			string name = type.FullName ?? type.Name;
			if (m_types.ContainsKey(name))
				return;
			m_types[name] = type;

			Add(type.GetElementType());
			if (type.IsGenericType)
				foreach (Type argument in type.GetGenericArguments())
					Add(argument);
			for (Type declaring = type; declaring != null; declaring = declaring.BaseType)
				foreach (FieldInfo field in declaring.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsNotSerialized)
						Add(field.FieldType);
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = (Type)m_types[typeName];
			if (type != null)
				return type;

			// Simple values may stand in fields declared as object.
			type = Type.GetType(typeName);
			Type element = type;
			while (element != null && element.HasElementType)
				element = element.GetElementType();
			if (element != null && (element.IsPrimitive || element.IsEnum || element == typeof(string) || element == typeof(decimal) || element == typeof(DateTime)))
				return type;

			throw new SerializationException(SR.GetString("SoapTypeNotAllowed", typeName, m_declaredType));
		}
	}
}
