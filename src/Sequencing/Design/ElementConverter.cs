/*
 * Lets a property grid edit element values as text and offer drop-down choices for them. Every
 * member works on the ElementValue currently held by the edited property, fetched through the
 * descriptor context, rather than on the value argument. ConvertFrom writes parsed text into that
 * existing object and returns it, while ConvertTo reads its Text back. The standard-value methods
 * use the element's resolved data type to list enum names, True/False for bool, and, for named
 * values with a builder, reference alternates.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Globalization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// Converter class for converting between __Element and String
	/// </summary>
	public class ElementConverter : TypeConverter
	{
        private Type m_elementType;
		/// <summary>
		/// Constructor
		/// </summary>
        /// <param name="elementType"></param>
        public ElementConverter(Type elementType)
		{
            m_elementType = elementType;
		}
		/// <summary>
		/// Determines whether object can be converted to __Element
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
            // String input is accepted only when the context resolves to an ElementValue, because
            // ConvertFrom has nothing to write into otherwise.
            if (sourceType == typeof(string) && GetElementValue(context) != null)
                return true;
			return base.CanConvertFrom (context,sourceType);    
        }
		/// <summary>
		/// Converts value to __Element
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
            // The existing ElementValue is modified in place, so the returned object is the same
            // instance the property already holds.
            ElementValue ev = GetElementValue(context);
            if (value is string && ev != null)
            {
                try
                {
                    // Assigning Text is tried first; if that setter throws, the string is parsed
                    // as a primitive instead.
                    ev.Text = (string)value;
                    return ev;
                }
                catch (Exception)
                {
                    try
                    {
                        // This second attempt is the fallback for text that the Text setter
                        // rejects.
                        ev.SetValue(SequenceSerializer.ParsePrimitive((string)value));
                        return ev;
                    }
                    catch (Exception x)
                    {
                        // When both attempts fail, the exception from the primitive parse becomes
                        // the inner exception of the FormatException.
                        throw new FormatException(SR.GetString("ValueTextConversionError", value), x);
                    }
                }
            }
			// This is reached when there is no element value or the input is not a string.
			return null;
		}
		/// <summary>
		/// Converts __Element to other type
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
            if (destinationType == typeof(string) && value is ElementValue)
            {
                // Text is the same string that ConvertFrom assigns, so values round-trip through
                // the grid.
                return ((ElementValue)value).Text;
            }
            return base.ConvertTo(context, culture, value, destinationType);
		}
		/// <summary>
		/// Returns the standard values for the element
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
            ElementValue ev = GetElementValue(context);
            if (ev == null)
                return base.GetStandardValues(context);
			// The data type can be null when neither SequenceDefinition nor the builder knows the
			// TypeId, and then no enum or bool values are added.
			Type dataType = GetElementType(context);
            ArrayList list = new ArrayList();
            if (dataType != null)
            {
                // For an enum with members Low and High, the list starts with "Low" and "High".
                if (dataType == typeof(Enum) || dataType.IsSubclassOf(typeof(Enum)))
                {
                    string[] lookups = Enum.GetNames(dataType);
                    list.AddRange(lookups);
                }
            }
            if (dataType == typeof(bool))
            {
                list.Add("True");
                list.Add("False");
            }
            if (ev is NamedValue)
            {
                NamedValue nvalue = ev as NamedValue;
                if (nvalue != null && nvalue.Builder != null)
                {
                    // The current literal text is kept as a choice, so picking a reference does
                    // not hide the typed value, and it is added only once.
                    if (nvalue.Kind == TextKind.StringLiteral && !list.Contains(nvalue.Text))
                        list.Add(nvalue.Text);
                    ReferenceDirection direction = ReferenceDirection.In;
                    // A by-ref data type asks for references that can be both read and written.
                    if (dataType != null && dataType.IsByRef)
                    {
                        direction = ReferenceDirection.InOut;
                    }
                    // The name must end in "_Return" with something before it: "Result_Return"
                    // gives an index of 6, and 6 + 7 equals its length of 13, so the direction
                    // becomes Out, but a name of just "_Return" gives index 0 and stays In.
                    int mx = nvalue.Name.IndexOf("_Return");
                    if (mx > 0 && mx + "_Return".Length == nvalue.Name.Length)
                    {
                        direction = ReferenceDirection.Out;
                    }
                    // Reference alternates are appended after the enum, bool and literal entries.
                    ICollection myalternates = nvalue.Builder.Property.GetMergedReferenceAlternates(nvalue, true, direction);
                    list.AddRange(myalternates);
                }
            }
            return new StandardValuesCollection(list);
		}
		/// <summary>
		/// Returns a value indicating whether values are exclusive or not
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
            ElementValue ev = GetElementValue(context);
            // Returning false here lets the user type any text for types whose choices are only
            // suggestions.
            if (ev == null)
                return true;
            Type dataType = GetElementType(context);
			if (dataType == null)
				return true;
			if (dataType == typeof(bool) || dataType == typeof(Enum) || dataType.IsSubclassOf(typeof(Enum)))
				return true;
			else
                return false;
		}
		/// <summary>
		/// Returns a value indicating whether standard values are supported
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
            ElementValue ev = GetElementValue(context);
            if (ev == null)
                return false;
            // A named value with a builder always offers a list, even when its type cannot be
            // resolved, because reference alternates are available.
            if (ev is NamedValue && ev.Builder != null)
            {
                return true;
            }
            Type dataType = GetElementType(context);
            if (dataType == null)
                return false;
            if (dataType == typeof(bool) || dataType == typeof(Enum) || dataType.IsSubclassOf(typeof(Enum)))
                return true;
            else
                return false;
		}
        /// <summary>
        /// Returns true if the value is a valid element value
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool IsValid(ITypeDescriptorContext context, object value)
		{
            // Validate returns null when the element has no problems.
            return (value is ElementValue && value != null && ((ElementValue)value).Validate() == null);
        }

        private ElementValue GetElementValue(ITypeDescriptorContext context)
        {
            if (context == null)
                return null;
            if (context.PropertyDescriptor == null)
                return null;
            // The value comes from the property on context.Instance, not from any value passed to
            // the converter.
            ElementValue ev = context.PropertyDescriptor.GetValue(context.Instance) as ElementValue;
            return ev;
        }

        private Type GetElementType(ITypeDescriptorContext context)
        {
            ElementValue ev = GetElementValue(context);
            if (ev == null)
                return null;
            // Types registered with SequenceDefinition are tried first; the builder is asked only
            // when that lookup returns null.
            Type dataType = SequenceDefinition.GetType(ev.TypeId);
            if (dataType == null && ev.Builder != null)
            {
                try
                {
                    dataType = ev.Builder.GetType(ev.TypeId);
                }
                catch (Exception x)
                {
                    // A builder lookup that throws is treated as an unknown type, so callers see
                    // null instead of an exception.
                    if (x != null)
                        dataType = null;
                }
            }
            return dataType;
        }
    }
}
