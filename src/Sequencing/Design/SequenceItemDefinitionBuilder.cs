using System;
using System.Reflection;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.InstrumentIO;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Class that provides services to assist during the creation of sequence item definitions.
	/// </summary>
	public class SequenceItemDefinitionBuilder: System.MarshalByRefObject
	{
        /// <summary>
        /// Constructor for the SequenceItemDefinitionBuilder class.
        /// </summary>
        /// <param name="root">The sequence that will parent the various sequence elements... whether they are added to it or not.</param>
		public SequenceItemDefinitionBuilder(SequenceDefinition root)
        {
            m_root = root;
        }

        /// <summary>
        /// Prevents the remoting infrastructure from terminating a remote object.
        /// </summary>
        /// <returns>Always returns null.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lease means this object never expires while it is used across remoting
            // boundaries.
            return null;
        }

        /// <summary>
        /// Creates one or more <see cref="MethodCallDefinition"/> definitions by using reflection
        /// on a specified interface.  This choice of method calls may also be filtered by specifying
        /// a return type.
        /// </summary>
        /// <param name="interfaceId">The interface id to be assigned to the created method call definition.</param>
        /// <param name="mInfo">The method base provided by reflection against the interface.</param>
        /// <param name="returnType">The desired return type for the method call, if null then there 
        /// are no restrictions and the method may have any return value or be a void method.</param>
        /// <returns>Returns null if no methods match the criteria that are found.  Otherwise one or 
        /// more method call definitions is returned, one for each method in the interface that matches the criteria.</returns>
        public MethodCallDefinition CreateMethodCallDefinition(string interfaceId, MethodBase mInfo, Type returnType)
        {
            if (m_root == null)
            {
                return null;
            }

            if (interfaceId == null || interfaceId == string.Empty || mInfo == null)
            {
                return null;
            }

            MethodCallDefinition m = new MethodCallDefinition();

            m.InterfaceId = interfaceId;

            // Constructors come through reflection named ".ctor", so the declaring type's name is
            // used instead. If Validation rejects that name, the fixed name "Constructor" is used.
            if (mInfo.Name == ".ctor")
            {
                m.MethodName = mInfo.DeclaringType.Name;

                try
                {
                    Validation.ValidateName(m.MethodName);
                }
                catch
                {
                    m.MethodName = "Constructor";
                }
            }
            else
            {
                m.MethodName = mInfo.Name;
            }

            ParameterInfo[] pInfos = mInfo.GetParameters();

            // count only decides whether Parameters is assigned. With no return value and no
            // parameters, Parameters is left unset and stays null rather than being an empty list.
            int count = 0;

            if (returnType != null && returnType != typeof(void))
            {
                count = 1;
            }

            if (pInfos != null)
            {
                count = count + pInfos.Length;
            }

            NamedValueList nameValues = new NamedValueList();
            nameValues.Parent = m;

            NamedValue value = null;

            //Add the return result first, because it may be used as a parameter
            //and I want the literal dependent arguments to be last if any exist
            if (returnType != null && returnType != typeof(void))
            {
                value = new NamedValue();
                
                value.Name = m.MethodName + "_Return";
                
                value.TypeId = returnType.FullName;

                value.Direction = ReferenceDirection.Out;

                nameValues.Add(value);
            }

            if (pInfos != null && pInfos.Length > 0)
            {
                for(int i=0;i<pInfos.Length;i++)
                {
                    ParameterInfo pInfo = pInfos[i];

                    value = new NamedValue();
                    
                    string name = pInfo.Name;

                    //there are valid cases where Name will return empty-string from GetParameters()
                    //(examples include some method calls with attached attributes), so to avoid name duplication
                    //we use an internally generated index-based name in such cases
                    if (name == null || name.Length == 0)
                    {
                        name = "Parameter" + i.ToString();
                    }

                    if (pInfo.IsRetval)
                    {
                        value.Name = name + "_Return";
                    }
                    else
                    {
                        value.Name = name;
                    }

                    value.TypeId = pInfo.ParameterType.FullName;

                    // A reflected default of null, DBNull or Missing means the parameter has no
                    // default value, so nothing is stored.
                    if(pInfo.DefaultValue != null && pInfo.DefaultValue != System.DBNull.Value && pInfo.DefaultValue.GetType() != typeof(System.Reflection.Missing))
                    {
                        try
                        {
                            value.SetValue(pInfo.DefaultValue);
                        }
                        catch(Exception ex)
                        {
                            Exception cur = ex;

                            // If the default value cannot be stored, the error is dropped and the
                            // parameter stays without a value. The loop only walks the inner
                            // exceptions.
                            while(cur != null)
                            {
                                cur = cur.InnerException;
                            }
                        }
                    }

                    // By-ref is checked first, and a C# out parameter is also by-ref. So both ref
                    // and out parameters become InOut, and the IsOut branch is only reached for
                    // out parameters that are not by-ref.
                    if (pInfo.ParameterType.IsByRef)
                    {
                        value.Direction = ReferenceDirection.InOut;
                    }
                    else if(pInfo.IsOut)
                    {
                        value.Direction = ReferenceDirection.Out;
                    }

                    nameValues.Add(value);
                }
            }

            if (count > 0)
            {
                m.Parameters = nameValues;
            }

            return m;
        }

        /// <summary>
        /// This method is used to construct a correct default list of overriden properties for a sequence item definition.
        /// </summary>
        /// <param name="typeId">The type to use for constructing the list of properties.</param>
        /// <returns>A valid <see cref="NamedValueList"/> instance containing the default properties for the supplied type.</returns>
        public NamedValueList BuildDefaultOverrides(string typeId)
        {
            if (typeId == null || typeId.Length == 0)
            {
                return null;
            }

            Type t = SequenceDefinition.GetType(typeId);
            
            if (t == null)
            {
                return null;
            }

            object instance = null;

            try
            {
                // The type needs a public parameterless constructor. Its fresh property values
                // become the defaults, and any failure while creating it gives null.
                instance = Activator.CreateInstance(t);
            }
            catch 
            {
                return null;
            }

            if (instance == null)
            {
                return null;
            }

            // DeclaredOnly leaves out inherited properties, so only the ones declared by this type
            // itself get overrides.
            PropertyInfo[] pInfos = t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

            NamedValueList values = new NamedValueList();

            foreach(PropertyInfo pInfo in pInfos)
            {
                //Check if the browsable attribute is present
                object[] attribs = pInfo.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), true);

                // A property without a BrowsableAttribute counts as browsable, and only an
                // explicit Browsable(false) hides it.
                bool browsable = true;

                if(attribs.Length > 0)
                {
                    foreach(object o in attribs)
                    {
                        if (o is System.ComponentModel.BrowsableAttribute)
                        {
                            browsable = ((System.ComponentModel.BrowsableAttribute)o).Browsable;

                            break;
                        }
                    }
                }

                if(!browsable)
                {
                    continue;
                }

                object value = null;

                if (pInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                if (pInfo.CanRead)
                {
                    // Indexed properties are skipped above, so no index arguments are needed.
                    value = pInfo.GetValue(instance, null);
                }

                NamedValue nameValue = new NamedValue();

                nameValue.Name = pInfo.Name;

                nameValue.TypeId = pInfo.PropertyType.FullName;

                // A value that cannot be serialized is left unset, but the entry is still added
                // with its name, type and direction.
                if (SequenceSerializer.IsSerializable(value))
                {
                    nameValue.SetValue(value);
                }

                // Direction comes from the accessors: read and write gives InOut, write only gives
                // In, read only gives Out. A property with neither accessor is skipped.
                if (pInfo.CanWrite)
                {
                    if (pInfo.CanRead)
                    {
                        nameValue.Direction = ReferenceDirection.InOut;
                    }
                    else
                    {
                        nameValue.Direction = ReferenceDirection.In;
                    }
                }
                else
                {
                    if (!pInfo.CanRead)
                    {
                        continue;
                    }

                    nameValue.Direction = ReferenceDirection.Out;
                }

                values.Add(nameValue);
            }

            return values;
        }

        /// <summary>
        /// Creates up a sequence item definition with the specified parameters.
        /// </summary>
        /// <param name="name">The name of the sequence item.</param>
        /// <param name="hostObject">The host object name for the sequence item.</param>
        /// <param name="methodCall">The method call definition for the item... this will be an instance of <see cref="MethodCallDefinition"/>.</param>
        /// <param name="overrides">Overriden properties for the method call should be passed in as a named value list.</param>
        /// <returns>A newly created sequence item definition instance.</returns>
        public SequenceItemDefinition CreateSequenceItem(string name, string hostObject, MethodCallDefinition methodCall, NamedValueList overrides)
        {
            if (m_root == null)
            {
                return null;
            }

            SequenceItemDefinition item = new SequenceItemDefinition();

            item.Name = name;
            item.ReportingName = name;

            // Reference validation is turned off while the host, method call and properties are
            // assigned, and turned back on afterwards. If any of these setters throws, validation
            // stays off.
            m_root.Builder.AllowReferenceValidation = false;

            item.HostObject = hostObject;
            item.MethodCall = methodCall;
            item.Properties = overrides;

            m_root.Builder.AllowReferenceValidation = true;

            return item;
        }

        /// <summary>
        /// A helper routine that will check to see if the specified type is derived from <see cref="SequenceItemDefinition"/> at any
        /// point in its inheritance hierarchy.
        /// </summary>
        /// <param name="derivedItemType">The type to check.</param>
        /// <param name="name">The name of the sequence item.</param>
        /// <param name="hostObject">The host object name for the sequence item.</param>
        /// <param name="methodCall">The method call definition for the item... this will be an instance of <see cref="MethodCallDefinition"/>.</param>
        /// <param name="overrides">Overriden properties for the method call should be passed in as a named value list.</param>
        /// <returns>Null if there is a failure creating the sequence item, or if the type isn't derived from <see cref="SequenceItemDefinition"/> at any point in its hierarchy... otherwise a new instance of the derived SequenceItemDefinition.</returns>
        public SequenceItemDefinition CreateDerivedSequenceItem(Type derivedItemType, string name, string hostObject, MethodCallDefinition methodCall, NamedValueList overrides)
        {
            // The type must be SequenceItemDefinition itself or a subclass of it. A type that
            // merely shares the name is refused.
            if (m_root == null || derivedItemType == null || (derivedItemType != typeof(SequenceItemDefinition) && derivedItemType.IsSubclassOf(typeof(SequenceItemDefinition)) == false))
            {
                return null;
            }

            SequenceItemDefinition item = null;
            
            try
            {
                // The type must have a public parameterless constructor, and any failure while
                // creating it gives null. Unlike CreateSequenceItem, reference validation stays on
                // while the members are assigned.
                item = (SequenceItemDefinition)Activator.CreateInstance(derivedItemType);
            }
            catch(Exception)
            {
                return null;
            }

            item.Name = name;
            item.ReportingName = name;

            item.HostObject = hostObject;
            item.MethodCall = methodCall;
            item.Properties = overrides;

            return item;
        }

        /// <summary>
        /// This helper method will add a creation item for the specified property (the &quot;variable&quot;) to the Sequence Item's
        /// InitializeStep Item List.  If the variable has a non-null default value then it won't be added.  If the variable is a string
        /// it will NOT be created via a creation item... its simply assigned String.Empty instead.  Otherwise it will try to match the
        /// first parameter of the constructor matching the given signature to the type of the variable.  If a constructor is found that
        /// matches then a creation item will be inserted into the Initialize Step item list.
        /// </summary>
        /// <param name="variable">The property (the variable) that needs to "be variabled".</param>
        /// <param name="constructorTypeId">The type id of the type used for constructing the "variable".</param>
        /// <returns>Null if there isn't any need to construct up a creation item (because of the properties type or if it already has a default value), otherwise the newly created sequence item definition.</returns>
        public SequenceItemDefinition AddCreationItem(PropertyDefinition variable, string constructorTypeId)
        {
            // variable must not be null. It is used before any check.
            string name = variable.Name;

            string typeId = variable.TypeId;

            //If the type HOSTED by this property, has a default constructor then add a creation item
            //for it

            Type type = SequenceDefinition.GetType(typeId);

            if (type == null)
            {
                return null;
            }

            Type constructorType = SequenceDefinition.GetType(constructorTypeId);

            // If the constructor type cannot be resolved, the variable's own type is used to find
            // a constructor.
            if (constructorType == null)
            {
                constructorTypeId = typeId;
                constructorType = type;
            }

            if (type.IsPrimitive)
            {
                //No creation item for primitive types... its overkill
                return null;
            }

            if (type.Equals(typeof(string)) == true)
            {
                //No creation item for strings... just set their value to string.Empty
                if (variable.DefaultValue != null && variable.DefaultValue.GetValue() == null)
                {
                    variable.DefaultValue.SetValue(string.Empty);
                }

                return null;
            }

            //If the variable already has an assigned value, don't provide a creation item...
            if (variable.DefaultValue != null && variable.DefaultValue.GetValue() != null)
            {
                return null;
            }

            SequenceItemDefinition initItem = null;

            MethodBase constructorInfo = null;

            //First check if the type has a constructor matching the typeId of the param_def, perferring ones without parameter
            //lists (ie default constructors)
            if (type == constructorType || constructorType.IsSubclassOf(type) || constructorType.GetInterface(typeId) != null)
            {
                ConstructorInfo[] infos = constructorType.GetConstructors();

                foreach (ConstructorInfo info in infos)
                {
                    if (info.GetParameters().Length == 0)
                    {
                        constructorInfo = info;
                        break;
                    }
                }

                if (constructorInfo == null && infos.Length > 0)
                {
                    constructorInfo = infos[0];
                }
            }

            if (constructorInfo == null)
            {
                // If no constructor fits, the first public static method whose return type fits
                // the variable type is used as a factory.
                MethodInfo[] infos = constructorType.GetMethods(BindingFlags.Public | BindingFlags.Static);

                foreach (MethodInfo info in infos)
                {
                    // see if the return type matches the property
                    // if so, mark this as a creation method
                    Type returnType = info.ReturnType;
                    if (returnType != null)
                    {
                        if (type == returnType || returnType.IsSubclassOf(type) || returnType.GetInterface(typeId) != null)
                        {
                            constructorInfo = info;
                            break;
                        }
                    }
                }
            }

            if (constructorInfo == null)
            {
                return null;
            }

            {
                // type is passed as the return type, so Parameters[0] is always the return slot
                // that gets bound to the variable as an Out reference.
                MethodCallDefinition m = CreateMethodCallDefinition(constructorTypeId, constructorInfo, type);

                //take care of the output parameter
                m.Parameters[0].SetReference(m_root, name, ReferenceDirection.Out);

                //Identify this method call an init type, such that the sequence's override UI can display the Init section
                initItem = CreateSequenceItem(SequenceDefinition.CreationItemPrefix + name, string.Empty, m, null);

                // A public variable may be supplied by a calling sequence, so its creation item is
                // added disabled and only runs when it is enabled by hand.
                if (variable.Access == Access.Public)
                {
                    initItem.Enabled = false;
                    initItem.Comment = "Enable this item to run the sequence standalone. Leave it disabled if the sequence will be called from another sequence.";
                }

                // The creation item goes into the first item list of the second flow control,
                // which is taken to be the Initialize step. The root must already hold that flow
                // control and list.
                NamedItemList initStepItems = m_root.FlowControls[1].ItemLists[0];
                
                initStepItems.Items.Add(initItem);

                return initItem;
            }
        }

        /// <summary>
        /// Appends a sequence item definition to the end of a specified item list.
        /// </summary>
        /// <param name="flowcontrolName">This cannot be null or empty string, it is the name of a flowcontrol containing the specified item list to be processed.</param>
        /// <param name="itemListName">This cannot be null or empty-string.  If flowcontrolname specifies a flowcontrol that is found, and the item list is found or is null then the item is appended to the list.  If the item list is null then a NamedItemList instance is automatically created and added to the flow control if its found.</param>
        /// <param name="item">A valid sequence item definition that should be inserted at the specified position, the item will be added to the end of the list.</param>
        public void AddSequenceItem(string flowcontrolName , string itemListName, SequenceItemDefinition item)
        {
            if (m_root == null)
            {
                return;
            }

            // An item list that cannot be found is reported as an ArgumentException with a
            // localized message. The other list operations below handle it the same way.
            NamedItemList itemList = m_root.Builder.FlowControl.FindItemList(flowcontrolName, itemListName);

            if (itemList == null)                
            {
                string msg = "ItemListNotFound"; 
                string formatted = SR.GetString(msg, new object[] { itemListName, flowcontrolName });
                throw new ArgumentException(formatted);
            }

            itemList.AddItem(item);
        }

        /// <summary>
        /// Inserts an item into the specified item-list at the given index position.
        /// </summary>
        /// <param name="flowcontrolName">This cannot be null or empty string, it is the name of a flowcontrol containing the specified item list to be processed.</param>
        /// <param name="itemListName">This cannot be null or empty-string.  If flowcontrolname specifies a flowcontrol that is found, and the item list is found or is null then the item is appended to the list.  If the item list is null then a NamedItemList instance is automatically created and added to the flow control if its found.</param>
        /// <param name="itemIndex">The position where the new item should be inserted at.  The next item after the inserted one is by virtue the item that was at the given index before the insert operation.</param>
        /// <param name="item">A valid sequence item definition that should be inserted at the specified position.</param>
        public void InsertSequenceItem(string flowcontrolName, string itemListName, int itemIndex, SequenceItemDefinition item)
        {
            if (m_root == null)
            {
                return;
            }

            NamedItemList itemList = m_root.Builder.FlowControl.FindItemList(flowcontrolName, itemListName);

            if (itemList == null)                
            {
                string msg = "ItemListNotFound"; 
                string formatted = SR.GetString(msg, new object[] { itemListName, flowcontrolName });
                throw new ArgumentException(formatted);
            }

            itemList.InsertItem(item, itemIndex);
        }

        /// <summary>
        /// Deletes an item at the specified index position from the given item list.
        /// </summary>
        /// <param name="flowcontrolName">This cannot be null or empty string, it is the name of a flowcontrol containing the specified item list to be processed.</param>
        /// <param name="itemListName">This cannot be null or empty-string.  If flowcontrolname specifies a flowcontrol that is found, and the item list is found or is null then the item is appended to the list.  If the item list is null then a NamedItemList instance is automatically created and added to the flow control if its found.</param>
        /// <param name="itemIndex">The index of the item to delete from the item list.</param>
        public void DeleteSequenceItem(string flowcontrolName, string itemListName, int itemIndex)
        {
            if (m_root == null)
            {
                return;
            }

            NamedItemList itemList = m_root.Builder.FlowControl.FindItemList(flowcontrolName, itemListName);

            if (itemList == null)                
            {
                string msg = "ItemListNotFound"; 
                string formatted = SR.GetString(msg, new object[] { itemListName, flowcontrolName });
                throw new ArgumentException(formatted);
            }

            itemList.DeleteItem(itemIndex);
        }

        /// <summary>
        /// Removes an item at the specified index position from the given item list, and returns it.
        /// </summary>
        /// <param name="flowcontrolName">This cannot be null or empty string, it is the name of a flowcontrol containing the specified item list to be processed.</param>
        /// <param name="itemListName">This cannot be null or empty-string.  If flowcontrolname specifies a flowcontrol that is found, and the item list is found or is null then the item is appended to the list.  If the item list is null then a NamedItemList instance is automatically created and added to the flow control if its found.</param>
        /// <param name="itemIndex">The index of the item to remove from the item list.</param>
        public SequenceItemDefinition RemoveSequenceItem(string flowcontrolName, string itemListName, int itemIndex)
        {
            if (m_root == null)
            {
                return null;
            }

            NamedItemList itemList = m_root.Builder.FlowControl.FindItemList(flowcontrolName, itemListName);

            if (itemList == null)                
            {
                string msg = "ItemListNotFound"; 
                string formatted = SR.GetString(msg, new object[] { itemListName, flowcontrolName });
                throw new ArgumentException(formatted);
            }

            return itemList.RemoveItem(itemIndex);
        }

        /// <summary>
        /// Finds a sequence item definition by name, within a sequence item list within an existing flow control.
        /// </summary>
        /// <param name="flowcontrolName">This cannot be null or empty string, it is the name of a flowcontrol containing the specified item list to be processed.</param>
        /// <param name="itemListName">This cannot be null or empty-string.  If flowcontrolname specifies a flowcontrol that is found, and the item list is found or is null then the item is appended to the list.  If the item list is null then a NamedItemList instance is automatically created and added to the flow control if its found.</param>
        /// <param name="itemName">The name of the item to find.</param>
        public SequenceItemDefinition Find(string flowcontrolName, string itemListName, string itemName)
        {
            // Unlike the other list operations, this lookup does not check m_root for null.
            NamedItemList itemList = m_root.Builder.FlowControl.FindItemList(flowcontrolName, itemListName);

            if (itemList == null)
            {
                return null;
            }

            foreach(SequenceItemDefinition item in itemList.Items)
            {
                if (item.Name == itemName)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a sequence item definition by its full, dot-separated name.
        /// </summary>
        /// <param name="itemFullName">The full name of the item to find.</param>
        /// <returns>The matching item, or null if it is not found.</returns>
        public SequenceItemDefinition Find(string itemFullName)
        {
            // The full name must contain a dot. The part after the last dot is the item's own
            // name, so "Main.Steps.Measure" looks for "Measure".
            if (itemFullName == null || itemFullName.Length == 0 || itemFullName.IndexOf('.') < 0)
            {
                return null;
            }

            string name = itemFullName.Substring(itemFullName.LastIndexOf('.') + 1);

            NamedItemList itemList = m_root.Builder.FlowControl.FindContainingItemList(itemFullName);

            if (itemList != null)
            {
                return (itemList.Items.Find(name) as SequenceItemDefinition);
            }

            return null;
        }

        internal NamedValueList GetArgumentList(SequenceItemDefinition item)
        {

            if (item == null)
            {
                return null;
            }

            // Properties that are set and not empty take priority over the method call's
            // parameters.
            if (item.Properties != null && item.Properties.Count > 0)
            {
                return item.Properties;
            }

            if (item.MethodCall != null)
            {
                return item.MethodCall.Parameters;
            }

            return null;
        }





        /// <summary>
        /// This function will take a serialized sequence definition, and check to see if it has any item definitions.
        /// It ignores the built-in flow controls that every sequence is born with.
        /// </summary>
        /// <param name="serializedSequenceDefinition">A serialized copy of the sequence definition.</param>
        /// <returns>True if one or more item definitions exist, false otherwise.</returns>
        public bool IsSerializedDefinitionDataPresent(string serializedSequenceDefinition)
        {
            // m_root is not checked here. The sequence counts as holding data when any item list
            // in any of its flow controls has at least one item.
            SequenceDefinition definition = m_root.Builder.DeserializeSequenceDefinition(serializedSequenceDefinition);

            if (definition != null && definition.FlowControls != null)
            {
                foreach(FlowControlDefinition fcDef in definition.FlowControls)
                {
                    foreach(NamedItemList itemList in fcDef.ItemLists)
                    {
                        if (itemList.Items.Count > 0)
                        {
                            //means theirs data that they want to import
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool IsDataObjectDataPresent(System.Windows.Forms.IDataObject obj)
        {
            if (m_root == null || obj == null)
            {
                return false;
            }

            // The data is read under the full type name used as the clipboard format. Data that is
            // not a string makes the cast throw.
            return IsSerializedDefinitionDataPresent((string)obj.GetData("Agilent.TMFramework.Sequencing.Design.SequenceDefinition"));
        }


        /// <summary>
        /// Signals whether the system clipboard has what looks like a serialized sequence definition.
        /// </summary>
        public bool IsClipBoardDataPresent()
        {
            try
            {
                // Clipboard access can throw, for example outside an STA thread or while another
                // process holds the clipboard. Any failure counts as no data.
                return IsDataObjectDataPresent(System.Windows.Forms.Clipboard.GetDataObject());
            }
            catch
            {
            }

            return false;
        }



        /// <summary>
        /// Takes a serialized sequence definition and inserts item definition from that fragment into the a sequence.
        /// </summary>
        /// <param name="flowcontrolName">The name of the flow control to insert the items into.</param>
        /// <param name="listName">The name of the item list to insert the items into.</param>
        /// <param name="serializedSequenceDefinition">A serialized copy of the source sequence definition.</param>
        /// <param name="index">The index at which to insert the created clones.</param>
        public void InsertSequenceItems(string flowcontrolName, string listName, int index, string serializedSequenceDefinition)
        {
            if (m_root == null)
            {
                return;
            }

            SequenceDefinition definition = m_root.Builder.DeserializeSequenceDefinition(serializedSequenceDefinition);
            
            if (definition == null || definition.FlowControls == null)
            {
                return;
            }

            // The target list is not checked for null, and an index past its end is passed
            // straight to Items.Insert.
            NamedItemList items = m_root.Builder.FlowControl.FindItemList(flowcontrolName, listName);
            FlowControlDefinition flowControl = definition.Builder.FlowControl.Find(flowcontrolName);

            NamedItemList sources = null;

            if (flowControl != null)
            {
                sources = definition.Builder.FlowControl.FindItemList(flowcontrolName, listName);
            }


            //Step 1 in preventing insert of item-list into item list
            if (sources != null)
            {
                FlowControlDefinition current =  m_root.Builder.FlowControl.Find(flowcontrolName);

                // This test reads flowControl.TypeId, which is never null here, because sources is
                // only set when flowControl was found.
                if (current != null && current.TypeId == flowControl.TypeId)
                {
                    //we are looking at similar flow controls so block the insert of the item list into the item list
                    //because users usually want to copy items not copy item lists

                    //but this does allow users to copy if?do/for?do looping structures... because they are entire sequences 
                    //as item lists within sequences
                    bool same = true;

                    // The loop walks current's item lists and indexes flowControl's lists at the
                    // same position, so both must have at least as many lists as current has. The
                    // two are treated as the same only if every list has the same item count.
                    for(int i=0;i<current.ItemLists.Length;i++)
                    {
                        if (current.ItemLists[i].Items.Count != flowControl.ItemLists[i].Items.Count)
                        {
                            same = false;

                            break;
                        }
                    }

                    // When the pasted flow control matches the target in type and in per-list item
                    // counts, the whole list is dropped as a source. Items are then taken from
                    // another flow control by the search below.
                    if (same)
                    {
                        sources = null;
                    }
                }
            }


            // An empty named list is treated the same as no list, so the search moves on to lists
            // that hold items.
            if (sources == null || sources.Items.Count == 0)
            {
                sources = null;

                //if item not found then try to stop imports of initialize items, but only do that if Initailize is not the explicit
                //list requested
                foreach(FlowControlDefinition fcDef in definition.FlowControls)
                {
                    //check if it is an initialize page, and if it is flag to avoid this algorithm
                    if (fcDef.Name != "Initialize")
                    {
                        foreach(NamedItemList itemList in fcDef.ItemLists)
                        {
                            if (itemList.Items.Count > 0)
                            {
                                flowControl = fcDef;
                                sources = itemList;

                                //found an item so break out and "import" it
                                break;
                            }
                        }
                    }

                    // The inner break only leaves the item-list loop, so this second check is
                    // needed to stop at the first flow control with a non-empty list.
                    if (sources != null)
                    {
                        break;
                    }
                }
            }


            if (sources == null)
            {
                //fallback just in case

                flowControl = definition.FlowControls[1];

                sources = flowControl.ItemLists[0];
            }
            

            if (sources != null)
            {
                // The insert name map has to be built for the source flow control and list before
                // any item is cloned, because MapNames below reads that map for each clone.
                m_root.Builder.DefinitionSubset.BuildItemsInsertNameMap(definition, flowControl.Name, sources.Name, flowcontrolName, listName);

                //order of execution

                //(1) mapNames ... so that dependent items are updated correctly
                //(2) merge serialized dependents ... so that these dependents merge into memory

                foreach (SequenceItemDefinition item in sources.Items)
                {
                    SequenceItemDefinition clone = m_root.Builder.DefinitionSubset.CloneSerializableObject(item) as SequenceItemDefinition;

                    //this call must respect the filter-fc and filter-il parameters passed to BuildItemsInsertNameMap() above... hence the extra parameters
                    //needed for this method call
                    m_root.Builder.DefinitionSubset.MapNames(clone, flowControl.Name, sources.Name);

                    // Insertion order follows the source order: the index advances after each
                    // clone, so with index 3 and sources A, B, C they land at 3, 4 and 5. Each
                    // clone is name-mapped before it is inserted, and the source item's related
                    // definitions are merged only after that insert.
                    items.Items.Insert(index++, clone);

                    m_root.Builder.DefinitionSubset.MergeRelatedDefinitions(definition, item.FullName, true);
                }
            }
        }



        /// <summary>
        /// Shared synchronization object.
        /// </summary>
        private static object m_synchLock = new object();

        /// <summary>
        /// The parental sequence to all sequence elements.
        /// </summary>
        private SequenceDefinition m_root;
	}
}
