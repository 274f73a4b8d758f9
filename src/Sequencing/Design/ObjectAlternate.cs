/*
 * Looks up a type from the string in TypeId and lists what a sequence step could call on it: one
 * list for the methods GetMethods returns plus the accessors of indexed properties, and one for
 * public constructors, public static methods and static indexed accessors. Each list is a
 * SortedList built on first use by a Get…Count or Get…Info call and dropped when TypeId changes,
 * so a caller reads a count and then fetches entries by position in sorted order. Positions are
 * only meaningful until TypeId is next set. If the type id is empty or cannot be resolved, the
 * counts are 0 and the lookups return null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;

namespace Agilent.TMFramework.Sequencing.Design
{
	public class ObjectAlternate : MarshalByRefObject 
	{

		#region wrapper interface

		/// <summary>
		/// Returning null gives this remoted object an infinite lease, so it is not disconnected
		/// while a designer holds a proxy to it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion

		public ObjectAlternate() { }

		public string Name { get { return m_name; } set { m_name = value; } }
		private string m_name = string.Empty;

		public string TypeId 
		{
			get { return m_typeId; }
			set 
			{
				m_typeId = value;
				m_methods = null;	// force rebuild upon next use
				m_staticMethods = null;	// force rebuild upon next use
			}
		}
		private string m_typeId = string.Empty;

		private SortedList m_methods;
		private SortedList m_staticMethods;

		public string Label
		{
			get
			{
				if (m_typeId == string.Empty)
				{
					return Name;
				}
				else
				{
					if (Name == null || Name.Length == 0)
					{
						return string.Format("Class: {0}", SimpleName(m_typeId));
					}
					else
					{
						return string.Format("@{0} as {1}", Name, SimpleName(m_typeId));
					}
				}
			}
		}

		/// <summary>
		/// Builds a display signature from parameter type short names. A constructor of Foo taking
		/// (int, string) reports ".ctor" as its name, which is replaced by the declaring type's
		/// name to give "Foo(Int32, String)".
		/// </summary>
		public string MethodLabel(MethodBase methodInfo)
		{
			if (methodInfo == null)
			{
				return string.Empty;
			}

			ParameterInfo[] parameters = methodInfo.GetParameters();
			string methodLabel = methodInfo.Name;
			if (methodInfo.Name == ".ctor")
			{
                methodLabel = methodInfo.DeclaringType.Name;
			}

			methodLabel += "(";
			for (int i = 0; i < parameters.Length; i++)
			{
				if (i != 0)
				{
					methodLabel += ", ";
				}
				methodLabel += parameters[i].ParameterType.Name;
			}
			methodLabel += ")";

			return methodLabel;
		}

		/// <summary>
		/// Resets the cache first, so an unresolvable or empty type id leaves m_methods null and
		/// the callers report no methods.
		/// </summary>
		private void BuildMethodList()
		{
			m_methods = null;
			if (m_typeId == null || m_typeId == string.Empty)
			{
				return;
			}

			Type obj = SequenceDefinition.GetType(m_typeId);
			if (obj == null)
			{
				return;
			}

			m_methods = new SortedList();

			// get all the methods of this object in (alphabetic) order
			foreach (MethodInfo method in obj.GetMethods())
			{
				if (!ExcludeMethod(method))
				{
					// The key is the name, then the full signature, for example "Add Void
					// Add(Int32)". Overloads therefore sort together by name and stay distinct,
					// and a repeated key overwrites the earlier entry instead of throwing.
					m_methods[method.Name + " " + method.ToString()] = method;
				}
			}

			// also get all the indexied properties
			foreach (PropertyInfo propInfo in obj.GetProperties())
			{
				// get all the indexers
				ParameterInfo[] parameters = propInfo.GetIndexParameters();
				// Only properties with index parameters are added, and they are added as their get
				// and set accessors. Plain properties are left out here because ExcludeMethod
				// drops their special-name accessors above.
				if (parameters != null && parameters.Length > 0)
				{
					MethodInfo method = null;
					if (propInfo.CanRead)
					{
						method = ((PropertyInfo)propInfo).GetGetMethod();
						if (method != null)
						{
							m_methods[method.Name + " " + method.ToString()] = method;
						}
					}

					if (propInfo.CanWrite)
					{
						method = ((PropertyInfo)propInfo).GetSetMethod();
						if (method != null)
						{
							m_methods[method.Name + " " + method.ToString()] = method;
						}
					}
				}
					
			}
		}

		public int GetMethodCount()
		{
			if (m_methods == null)
			{
				BuildMethodList();
			}

			if (m_methods == null)
			{
				return 0;
			}

			return m_methods.Count;
		}

		public MethodInfo GetMethodInfo(int index)
		{
			if (m_methods == null)
			{
				BuildMethodList();
			}

			if (m_methods == null)
			{
				return null;
			}

			if (index < 0 || index >= m_methods.Count)
			{
				return null;
			}

			// Position in the sorted key order, not in reflection order.
			return (MethodInfo)m_methods.GetByIndex(index);
		}

		public Type GetMethodReturnType(int index)
		{
			MethodInfo methodInfo = GetMethodInfo(index);
			if (methodInfo == null)
			{
				return null;
			}

			return methodInfo.ReturnType;
		}

		/// <summary>
		/// Checks only for methods that ExcludeMethod keeps, stopping at the first one. Indexers
		/// are not considered here.
		/// </summary>
		public static bool HasMethods(Type objType)
		{
			if (objType == null)
			{
				return false;
			}

			foreach (MethodInfo method in objType.GetMethods())
			{
				if (!ExcludeMethod(method))
				{
					return true;
				}
			}

			return false;
		}

		private void BuildStaticMethodList()
		{
			m_staticMethods = null;
			if (m_typeId == null || m_typeId == string.Empty)
			{
				return;
			}

			Type obj = SequenceDefinition.GetType(m_typeId);
			if (obj == null)
			{
				return;
			}

			m_staticMethods = new SortedList();

			// get all the constructors of this object 
			foreach (ConstructorInfo constructor in obj.GetConstructors())
			{
				// Constructors are keyed by the type's name, as in "Foo Void .ctor(Int32)", so
				// they sort among static methods as if named after the type.
				m_staticMethods[obj.Name + " " + constructor.ToString()] = constructor;
			}

			// get all the public methods of this object in (alphabetic) order
			foreach (MethodInfo method in obj.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (!ExcludeMethod(method))
				{
					m_staticMethods[method.Name + " " + method.ToString()] = method;
				}
			}

			// get all the indexed properties
			foreach (PropertyInfo propInfo in obj.GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				// get all the indexers
				ParameterInfo[] parameters = propInfo.GetIndexParameters();
				if (parameters != null && parameters.Length > 0)
				{
					MethodInfo method = null;
					if (propInfo.CanRead)
					{
						method = ((PropertyInfo)propInfo).GetGetMethod();
						if (method != null)
						{
							m_staticMethods[method.Name + " " + method.ToString()] = method;
						}
					}

					if (propInfo.CanWrite)
					{
						method = ((PropertyInfo)propInfo).GetSetMethod();
						if (method != null)
						{
							m_staticMethods[method.Name + " " + method.ToString()] = method;
						}
					}
				}
					
			}
		}

		public int GetStaticMethodCount()
		{
			if (m_staticMethods == null)
			{
				BuildStaticMethodList();
			}

			if (m_staticMethods == null)
			{
				return 0;
			}

			return m_staticMethods.Count;
		}

		public MethodBase GetStaticMethodInfo(int index)
		{
			if (m_staticMethods == null)
			{
				BuildStaticMethodList();
			}

			if (m_staticMethods == null)
			{
				return null;
			}

			if (index < 0 || index >= m_staticMethods.Count)
			{
				return null;
			}

			return (MethodBase)m_staticMethods.GetByIndex(index);
		}

		public Type GetStaticMethodReturnType(int index)
		{
			MethodBase methodInfo = GetStaticMethodInfo(index);
			if (methodInfo == null)
			{
				return null;
			}

			// special case for constructors
			if (methodInfo is ConstructorInfo)
			{
				// A constructor's "return type" is the type it creates.
				return methodInfo.DeclaringType;
			}
			
			//inheritted methods
			if (methodInfo is MethodInfo)
			{
				return ((MethodInfo)methodInfo).ReturnType;
			}

			return null;
		}

		/// <summary>
		/// Any public constructor alone is enough to return true, before static methods are
		/// examined.
		/// </summary>
		public static bool HasStaticMethods(Type objType)
		{
			if (objType == null)
			{
				return false;
			}

			// first look for constructors
			if (objType.GetConstructors().Length > 0)
			{
				return true;
			}

			// then look for static methods
			foreach (MethodInfo method in objType.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (!ExcludeMethod(method))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Drops property and event accessors, operators, members declared on primitive types or on
		/// object, methods whose return type is neither public nor nested public, varargs methods,
		/// and generic methods, whose open parameter types no step can name.
		/// </summary>
		private static bool ExcludeMethod(MethodInfo mInfo)
		{
			// exclude some silly stuff
            if (mInfo.IsSpecialName)
			{
				return true;
			}
			if (mInfo.DeclaringType.IsPrimitive && mInfo.DeclaringType != typeof(string))
			{
				return true;
			}
			if (mInfo.DeclaringType == typeof(object))
			{
				return true;
			}

			// This is to exclude the constructor and symbol base classes in com object
			if (mInfo.ReturnType.IsNotPublic)
			{
				if (!mInfo.ReturnType.IsNestedPublic)
				{
					return true;
				}
			}
			if (mInfo.CallingConvention == CallingConventions.VarArgs)
			{
				return true;
			}
			if (mInfo.ContainsGenericParameters)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Strips an assembly qualifier and then the namespace. For example, "Ns.Sub.Foo, Asm"
		/// becomes "Ns.Sub.Foo" and then "Foo". A name with no dot is kept whole because
		/// LastIndexOf returns -1.
		/// </summary>
		private string SimpleName(string fullName)
		{
			// remove assembly qualifiers
			if (fullName.IndexOf(']') > 0)
			{
				fullName = fullName.Substring(0, fullName.IndexOf(']') + 1);
			}
			else if (fullName.IndexOf(',') > 0)
			{
				fullName = fullName.Substring(0, fullName.IndexOf(','));
			}

			// remove namespace qualifier
			return fullName.Substring(fullName.LastIndexOf(".") + 1);
		}
	}
}
