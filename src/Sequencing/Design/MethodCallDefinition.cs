/*
 * Describes one call in a sequence: an interface type id, a method name and an ordered parameter
 * list whose first entry may stand for the return value. Each setter trims or checks its input,
 * registers an undo action when allowed and raises a change event; the Parameters setter also
 * moves the child change subscription to the new list. Checking resolves each parameter's type id
 * and then looks up a matching method by reflection on the interface type, falling back to a
 * constructor. Out-parameters bound to references go to the builder for data-flow checks.
 * Serialization writes a versioned record, and reading maps the element names and namespaces of
 * older versions.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

using Agilent.TMFramework.ComponentModel;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Summary description for MethodCallDefinition.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class MethodCallDefinition : NamedDefinition, ISequenceSerializable
	{
		private const string s_methodCallDefaultName = "Undefined";
		/// <summary>
		/// Version written by SerializeData; DeserializeData also reads versions 1 to 3, which use
		/// other element names or interface namespaces.
		/// </summary>
		private const int s_methodCallVersion = 4;
		private const string s_interfaceIdName = "InterfaceId";
		private const string s_methodNameName = "Method";
		private const string s_parameterDefinitionName = "Parameter";

		private string m_interfaceId = null;
		private string m_methodName = null;
		/// <summary>
		/// Parameters in call order; when HasReturnValue holds, entry 0 is the return value and the
		/// method's own parameters start at index 1.
		/// </summary>
		private NamedValueList m_parameters = null;

		public MethodCallDefinition()
		{
			m_serializedName = s_methodCallDefaultName;
		}

		/// <summary>
		/// Builds a one-line summary. Example: entry 0 named "Measure_Return" with text "x", plus
		/// entries a and b, gives "x = Measure( a, b)"; an empty or null list gives "Measure()".
		/// </summary>
		public override string ToString()
		{ 
            string methodCall = string.Empty;

            try
            {
                int i = 0; // starting parameter
                if ((Parameters == null) || (Parameters.Count == 0))
                {
                    methodCall = MethodName + "()";
                }
                else
                {
                    // Treats entry 0 as the return value whenever "_Return" appears in its name
                    // after the first character, and prints its text as the assignment target.
                    if (Parameters[0].Name.IndexOf("_Return") > 0)
				    {
					    methodCall = Parameters[0].Text + " = ";
					    i++; // skip first parameter
				    }
				    methodCall += MethodName + "( ";
                    string separator = "";
                    // Starts at 1 when the return entry was printed as the target, so it is not
                    // listed again as an argument.
                    for ( ; i < Parameters.Count; i++)
				    {
					    NamedValue val = Parameters[i];
					    methodCall += separator + val.ToString();
					    separator = ", ";
				    }
				    methodCall += ")";
                }
            }
            catch 
            {
                // Any failure while formatting, such as a null entry or name, yields this fixed
                // text instead of an exception.
                methodCall = "Invalid Method Call";
            }

			return TruncateSummary(methodCall);
		}

		/// <summary>
		/// Overridden to hide the name from property browsers; get and set pass straight to the
		/// base.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		[System.ComponentModel.DefaultValue("")]
		public string InterfaceId
		{
			get
			{
				return m_interfaceId;
			}
			set
			{
				// Compares the raw value before trimming, so " A" against a stored "A" still goes
				// through, stores "A" and registers an undo action.
				if (m_interfaceId == value)
				{
					return;
				}

				// A null value is stored as an empty string.
				string newInterfaceId = string.Empty;
				if (value != null) 
				{
					newInterfaceId = value.Trim();
				}

				// Throws before any field changes, so an invalid id keeps the old value and no
				// undo action is registered.
				Validation.ValidateTypeId(newInterfaceId);

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, s_interfaceIdName));
				}

				m_interfaceId = newInterfaceId;
				RaiseDefinitionChangeEvent();
			}
		}

		[System.ComponentModel.DefaultValue("")]
		[XmlElement(s_methodNameName)]
		public string MethodName
		{
			get
			{
				return m_methodName;
			}
			set
			{
				// An unchanged name returns early, with no checking, undo action or change event.
				if (m_methodName == value)
				{
					return;
				}

				string newMethodName = string.Empty;
				if (value != null)
				{
					newMethodName = value.Trim();
				}

				// Validate method if all the argument types are already defined.
				ValidateMethodName(newMethodName);

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, "MethodName"));
				}
				m_methodName = newMethodName;
				RaiseDefinitionChangeEvent();
			}
		}

		[
			System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter)),
			System.ComponentModel.Description("Define what to do with the method's parameters, including the return value, if any."),
			XmlElement(s_parameterDefinitionName)
		]
		public NamedValueList Parameters
		{
			get
			{
				return m_parameters;
			}
			set
			{
				// Setting null over null, or a list that Equals the current one, is a no-op.
				if (value == null && m_parameters == null)
				{
					return;
				}
				if (m_parameters != null && m_parameters.Equals(value))
				{
					return;
				}

				// Checks the new list against the current method name and interface before
				// anything changes; a null or empty list passes unchecked, and a mismatch throws.
				ValidateMethodCall(m_methodName, value);

				if (AllowUndo)
				{
					RegisterUndoAction(new PropertyUndoAction(this, "Parameters"));
				}
				// The OnChildChanged handler moves from the old list to the new one, so edits
				// inside the new list are reported as changes of this call and the old list no
				// longer reports.
				if (m_parameters != null)
				{
					m_parameters.DefinitionChanged -= new DefinitionChangeEventHandler(OnChildChanged);
				}
				m_parameters = value;
				if (m_parameters != null)
				{
					m_parameters.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
				}
				RaiseDefinitionChangeEvent();
			}
		}

		#region Serialization (ISequenceSerializable)
		/// <summary>
		/// Writes the version, base data, interface id and method name, then one Parameter element
		/// per entry in order. A null list writes no Parameter elements, and DeserializeData reads
		/// that back as an empty list.
		/// </summary>
		protected override void SerializeData(SequenceSerializer serializer)
		{
			serializer.SetDataVersion(typeof(MethodCallDefinition).FullName, s_methodCallVersion);
			base.SerializeData(serializer);
			serializer.AddValue(s_interfaceIdName, m_interfaceId, false);
			serializer.AddValue(s_methodNameName, m_methodName, false);

			if (m_parameters != null)
			{
				foreach (NamedValue p in m_parameters)
				{
					serializer.AddValue(s_parameterDefinitionName, p, false);
				}
			}
		
		}

		protected override void DeserializeData(SequenceSerializer serializer)
		{
			// The returned version picks which element names and which namespace mapping apply
			// below.
			int version = CheckVersion(serializer, s_methodCallVersion, typeof(MethodCallDefinition).FullName);

			base.DeserializeData(serializer);
			m_interfaceId = serializer.GetString(s_interfaceIdName);
			if (version == 3 && m_interfaceId != null)
			{
				// Version 3 interface ids use the old TMComponentModel namespaces;
				// map them to the current namespaces.

				string oldNamespace = "Agilent.TMFramework.TMComponentModel.Design";
				string newNamespace = "Agilent.TMFramework.Sequencing.Design";
				if (m_interfaceId.IndexOf(oldNamespace) == 0)
				{
					// Substring skips the old namespace and its dot. Example:
					// "Agilent.TMFramework.TMComponentModel.Design.IFoo" becomes
					// "Agilent.TMFramework.Sequencing.Design.IFoo".
					m_interfaceId = string.Format("{0}.{1}", newNamespace, m_interfaceId.Substring(oldNamespace.Length + 1));
				}
				else
				{
					oldNamespace = "Agilent.TMFramework.TMComponentModel.Sequencing";
					if (m_interfaceId.IndexOf(oldNamespace) == 0)
					{
						m_interfaceId = string.Format("{0}.{1}", "Agilent.TMFramework.Sequencing", m_interfaceId.Substring(oldNamespace.Length + 1));
					}
				}
			}

			if (version == 1)
			{
                // Version 1 stores the method name under "Routine".
                m_methodName = serializer.GetString("Routine");
			}
			else
			{
                m_methodName = serializer.GetString(s_methodNameName);
			}
			// Always builds a fresh list parented to this call, even when there are no parameters.
			// The fields are assigned directly, so no checking, undo action or change event runs
			// while reading.
			m_parameters = new NamedValueList();
			m_parameters.Parent = this;
			string parameterName = s_parameterDefinitionName;
			if (version == 2)
			{
				parameterName = "Argument";
			}
			// Reads Parameter elements, or Argument elements in version 2, until none remain; the
			// loop depends on GetValue moving past the element it reads.
			while (serializer.Contains(parameterName))
			{
				NamedValue namedValue = (NamedValue) serializer.GetValue(parameterName, typeof(NamedValue));
				m_parameters.Add(namedValue);
			}
			m_parameters.DefinitionChanged += new DefinitionChangeEventHandler(OnChildChanged);
		}

		protected override void DeserializeAttributes(SequenceSerializer serializer)
		{
			CheckVersion(serializer, s_methodCallVersion, typeof(MethodCallDefinition).FullName);

			base.DeserializeAttributes(serializer);
		}
		#endregion

		/// <summary>
		/// Collects problems instead of throwing. Each check runs in its own try, so a bad
		/// interface id still lets the method call be checked, and each failure is wrapped with a
		/// property location and a hint built from FullName.
		/// </summary>
		public override ProblemList Validate()
		{
			ProblemList problems = base.Validate();

			try
			{
				Validation.ValidateTypeId(m_interfaceId);
			}
			catch (Exception e)
			{
				Problem problem = new ProblemExceptionWrapper(new ProblemLocation(s_interfaceIdName,
					ProblemIdKind.Property), e);
				problem.LocationHint = FullName + ".InterfaceId";
				Problem.Add(ref problems, problem);
			}

			try
			{
				ValidateMethodCall(m_methodName, m_parameters);
			}
			catch (Exception e)
			{
				Problem problem = new ProblemExceptionWrapper(new ProblemLocation("MethodCall",
					ProblemIdKind.Property), e);
				problem.LocationHint = FullName + ".MethodCall";
				Problem.Add(ref problems, problem);
			}

			return problems;
		}

		private void ValidateMethodName(string name)
		{
			// Don't validate if we only have the method name, but not all the arguments yet.
			ValidateMethodCall(name, m_parameters);
		}

		/// <summary>
		/// Resolves the parameter types and finds the matching method or constructor on the
		/// interface type, letting exceptions from the helpers carry any mismatch. Only when the
		/// builder allows it are reference-bound out-parameters reported.
		/// </summary>
		private void ValidateMethodCall(string methodName, NamedValueList parameters)
		{
			// Don't validate if we don't have all the arguments yet.
			if (parameters == null || parameters.Count == 0)
			{
				return;
			}

			// Check all returned arguments in order to find the actual method signature.
			Type[] parameterTypes = GetParameterTypes(methodName, parameters);

			// Stays empty when there is no return entry; GetMethodBase then skips the return-type
			// test for constructors.
			string returnTypeId = string.Empty;
			if (HasReturnValue(methodName, parameters))
			{
				returnTypeId = parameters[0].TypeId;
			}

			// Validate that the method exists in the interface.
			Type t = SequenceDefinition.GetType(m_interfaceId);
			MethodBase method = MethodCallDefinition.GetMethodBase(t, returnTypeId, methodName, parameterTypes);

			// Validate out-parameter references to reference-value text.
			if (method != null && Builder != null && Builder.AllowReferenceValidation)
			{
				// Maps reflection parameter i to list entry i + offset, because a return entry
				// occupies index 0. Example: with a return entry, parms[0] pairs with
				// parameters[1].
				int offset = 0;
				if (returnTypeId != string.Empty)
				{
					offset = 1;
				}

				ParameterInfo[] parms = method.GetParameters();
				for (int i=0; i<parms.Length; i++)
				{
					// Send out-parameters and reference values to the builder so that it can validate data-flow.
					if (parms[i].IsOut && parameters[i + offset].Kind == TextKind.Reference)
					{
						// A parameter marked both in and out is reported as InOut; a plain out
						// parameter is reported as Out.
						ReferenceDirection direction = ReferenceDirection.In;
						if (parms[i].IsIn && parms[i].IsOut)
						{
							direction = ReferenceDirection.InOut;
						}
						else if (parms[i].IsOut || parms[i].IsRetval)
						{
							direction = ReferenceDirection.Out;
						}
						Builder.ValidateReference(this, parameters[i + offset].Text, parms[i].ParameterType, direction);
					}
				}
			}
		}

		/// <summary>
		/// Maps each non-return entry's TypeId to a Type through SequenceDefinition.GetType, in
		/// order. The return entry's type must resolve too but is left out of the array. Example: a
		/// return entry plus two arguments gives an array of length 2. An unresolved id throws
		/// ArgumentException, and a null entry throws ArgumentNullException.
		/// </summary>
		private static Type[] GetParameterTypes(string methodName, NamedValueList parameters)
		{
			int start = 0;
			NamedValue named = null;
			if (HasReturnValue(methodName, parameters))
			{
				start = 1;
				named = parameters[0];
				if (SequenceDefinition.GetType(named.TypeId) == null)
				{
					throw new ArgumentException(SR.GetString("TypeIdInvalid", named.TypeId));
				}
			}

			Type[] parameterTypes = new Type[parameters.Count - start];
			for (int i=start; i<parameters.Count; i++)
			{
				named = parameters[i];
				if (named == null)
				{
					throw new ArgumentNullException(string.Format("Parameters[{0}]", i));
				}
				Type t = SequenceDefinition.GetType(named.TypeId);
				if (t == null)
				{
					throw new ArgumentException(SR.GetString("TypeIdInvalid", named.TypeId));
				}
				parameterTypes[i - start] = t;
			}
			return parameterTypes;
		}

		/// <summary>
		/// Prefers a method found by GetMethodInfo. If none is found, it takes a public constructor
		/// with exactly these parameter types, and it rejects that constructor when a declared
		/// return type resolves but cannot accept the constructed type.
		/// </summary>
		private static MethodBase GetMethodBase(Type type, string returnTypeId, string methodName, Type[] parameterTypes)
		{
			MethodInfo methodInfo = MethodCallDefinition.GetMethodInfo(type, methodName, parameterTypes);
			if (methodInfo == null)
			{
				// method name wasn't found with parameters, but try constructor
				ConstructorInfo ctorInfo = type.GetConstructor(parameterTypes);
				if (ctorInfo == null)
				{
					throw new ArgumentException(SR.GetString("MethodNotFoundOnInterface", methodName, type.FullName));
				}
				// A constructor yields the type itself, so the declared return type must accept it.
				Type returnType = SequenceDefinition.GetType(returnTypeId);
				if (returnType != null && !returnType.IsAssignableFrom(type))
				{
					throw new ArgumentException(SR.GetString("MethodLookupError", methodName, type.FullName));
				}
				return ctorInfo;
			}

			return methodInfo;
		}

		/// <summary>
		/// Runs the same lookup as ValidateMethodCall against a caller-supplied type, without
		/// reference checks. A null type or call returns silently, and a mismatch throws. An empty
		/// list is not skipped here: it yields an empty type array and must match a method with no
		/// parameters.
		/// </summary>
		internal static void ValidateMethodSignature(Type type, MethodCallDefinition methodCall)
		{
			if (type == null || methodCall == null)
			{
				return;
			}

			// Check all returned arguments in order to find the actual method signature.
			Type[] parameterTypes = GetParameterTypes(methodCall.MethodName, methodCall.Parameters);

			string returnTypeId = string.Empty;
			if (MethodCallDefinition.HasReturnValue(methodCall))
			{
				returnTypeId = methodCall.Parameters[0].TypeId;
			}

			GetMethodBase(type, returnTypeId, methodCall.MethodName, parameterTypes);
		}


		/// <summary>
		/// Finds a public method by name alone. For an interface it first searches the interfaces
		/// that type inherits, then walks the type and its base types. The method found must have
		/// exactly paramTypes.Length parameters, each accepting the supplied type, and an out
		/// parameter's type must also be assignable to the supplied type. Example: an object
		/// parameter accepts an int entry, but an out object parameter rejects it.
		/// </summary>
		internal static MethodInfo GetMethodInfo(Type type, string methodName, Type[] paramTypes)
		{
			Type parentType = type;
			MethodInfo methodInfo = null;
			try
			{
				if (type.IsInterface)
				{
					Type[] interfaces = type.GetInterfaces();
					foreach (Type t in interfaces)
					{
						// parentType records which type was being searched, so the ambiguous-match
						// retry below asks that same type.
						parentType = t;
						methodInfo = t.GetMethod(methodName);
						if (methodInfo != null)
						{
							parentType = t;
							break;
						}
					}
				}

				if (methodInfo == null)
				{
					parentType = type;
					while (methodInfo == null && parentType != null)
					{
						methodInfo = parentType.GetMethod(methodName);
						if (methodInfo == null)
						{
							parentType = parentType.BaseType;
						}
					}
				}

				if (methodInfo != null && paramTypes != null)
				{
					ParameterInfo[] paramInfos = methodInfo.GetParameters();
					if (paramInfos.Length != paramTypes.Length)
					{
						throw new ArgumentException(SR.GetString("ParameterCountMismatch", paramTypes.Length, methodName));
					}
					// ok, we have a parameter count match.. check the types
					for (int i = 0; i < paramInfos.Length; i++)
					{
						if (!paramInfos[i].ParameterType.IsAssignableFrom(paramTypes[i])  ||
							(paramInfos[i].IsOut && !paramTypes[i].IsAssignableFrom(paramInfos[i].ParameterType)))
						{
							throw new ArgumentException(SR.GetString("ParameterValueTypeMismatch", i.ToString(), paramInfos[i].ParameterType.FullName, paramTypes[i].FullName));
						}
					}
				}

			}
			catch (System.Reflection.AmbiguousMatchException)
			{
				// GetMethod by name alone throws this when overloads share the name. With null
				// paramTypes this returns null; otherwise it retries on parentType with the exact
				// parameter types.
				if (paramTypes == null)
				{
					return null;
				}
				// The name alone is ambiguous (overloads), so try again,
				// this time with the parameter types.
				try
				{
					methodInfo = parentType.GetMethod(methodName, paramTypes);
				}
				catch (Exception e)
				{
					throw new ArgumentException(SR.GetString("MethodLookupError", methodName, parentType.FullName), e);
				}
			}
			catch (Exception e)
			{
				// Also catches the count and type mismatch exceptions thrown above, and rewraps
				// each as a lookup error with the original as inner exception.
				throw new ArgumentException(SR.GetString("MethodLookupError", methodName, type.FullName), e);
			}
			return methodInfo;
		}

		/// <summary>
		/// Requires an exact name match: for method "Measure", entry 0 must be named
		/// "Measure_Return". An empty or null name or list gives false.
		/// </summary>
		public static bool HasReturnValue(string methodName, NamedValueList parameters)
		{
			if (methodName == null || methodName.Length == 0 ||
				parameters == null || parameters.Count == 0)
			{
				return false;
			}
			return (parameters[0].Name == methodName + "_Return");
		}

		/// <summary>
		/// Null-safe overload that reads the name and list from the call.
		/// </summary>
		public static bool HasReturnValue(MethodCallDefinition methodCall)
		{
			if (methodCall == null)
			{
				return false;
			}
			return HasReturnValue(methodCall.MethodName, methodCall.Parameters);
		}

	}
}
