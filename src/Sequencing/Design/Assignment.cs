using System;
using System.ComponentModel;
using System.Globalization;

namespace Agilent.TMFramework.Sequencing.Design
{
	/// <summary>
	/// The operations behind assignment steps and sequence expressions: computing a value from one
	/// or two operands and converting it to the type it is assigned to, and comparing two values.
	/// </summary>
	/// <remarks>
	/// The methods are static so that a method call step can call them without an object; the
	/// parameter names are the names of the step's parameters ("operator1", "value1", "operator2",
	/// "value2", "assignTypeId").
	/// <para>Numbers are computed in the widest type among the operands and the target: whole
	/// numbers as Int64, Single and Double as Double, Decimal as Decimal. A result without a numeric
	/// target keeps the widest operand type, at least Int32, so byte + byte gives an Int32 as in C#.</para>
	/// </remarks>
	public sealed class Assignment
	{
		#region Private Members

		// Ranks of the numeric types, from narrowest to widest. 0 is any type that is not a number.
		private const int c_notNumeric = 0;
		private const int c_int32Rank = 1;
		private const int c_int64Rank = 2;
		private const int c_singleRank = 3;
		private const int c_doubleRank = 4;
		private const int c_decimalRank = 5;

		#endregion

		#region Constructors

		private Assignment()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Computes operator1(value1 operator2 value2) and converts the result to the type named by
		/// assignTypeId.
		/// </summary>
		/// <param name="operator1">The unary operator applied to the result, or NA.</param>
		/// <param name="value1">The first operand, or the value itself when operator2 is NA.</param>
		/// <param name="operator2">The binary operator, or NA to use value1 alone.</param>
		/// <param name="value2">The second operand; not used when operator2 is NA.</param>
		/// <param name="assignTypeId">The full name of the type the result is assigned to. An empty
		/// or unknown name, or System.Object, leaves the result in the type it was computed in.</param>
		/// <returns>The converted result.</returns>
		/// <exception cref="ArgumentException">An operand is missing, or an operator does not apply
		/// to its operands.</exception>
		/// <exception cref="InvalidCastException">The result cannot be converted to the type.</exception>
		public static object Assign(UnaryExpressionOp operator1, object value1, BinaryExpressionOp operator2, object value2, string assignTypeId)
		{
			Type assignType = SequenceDefinition.GetType(assignTypeId);

			object result = value1;
			if (operator2 != BinaryExpressionOp.NA)
				result = ApplyBinaryOperator(value1, operator2, value2, assignType);

			if (operator1 != UnaryExpressionOp.NA)
				result = ApplyUnaryOperator(operator1, result);

			return ConvertValue(result, assignType);
		}

		/// <summary>
		/// Compares value1 with value2 and applies operator1 to the outcome, so Not with EQ gives
		/// "not equal".
		/// </summary>
		/// <param name="operator1">NA, or Not to negate the outcome.</param>
		/// <param name="value1">The left side of the comparison.</param>
		/// <param name="operator2">The comparison.</param>
		/// <param name="value2">The right side of the comparison.</param>
		/// <returns>The outcome of the comparison.</returns>
		/// <exception cref="ArgumentException">The values cannot be compared with this
		/// comparison.</exception>
		public static bool AssignBooleanComparison(UnaryExpressionOp operator1, object value1, CompareOp operator2, object value2)
		{
			bool result = CompareValues(value1, operator2, value2);

			if (operator1 != UnaryExpressionOp.NA)
				result = (bool)ApplyUnaryOperator(operator1, result);

			return result;
		}

		/// <summary>
		/// Determines whether a binary operator gives a result that can be assigned to the given
		/// type: arithmetic for numbers, '+' also for strings, logical operators for bool.
		/// </summary>
		/// <param name="op">The operator.</param>
		/// <param name="type">The type of the result; null or System.Object accepts every operator.</param>
		public static bool IsBinaryOperatorTypeCompatible(BinaryExpressionOp op, Type type)
		{
			if (type == null || type == typeof(object))
				return true;

			switch (op)
			{
				case BinaryExpressionOp.NA:
				case BinaryExpressionOp.Index:
					// no operator, or an element of an array, which can be of any type
					return true;
				case BinaryExpressionOp.Plus:
					return NumericRank(type) != c_notNumeric || type == typeof(string);
				case BinaryExpressionOp.Minus:
				case BinaryExpressionOp.Multiply:
				case BinaryExpressionOp.Divide:
				case BinaryExpressionOp.Modulo:
					return NumericRank(type) != c_notNumeric;
				case BinaryExpressionOp.And:
				case BinaryExpressionOp.Or:
				case BinaryExpressionOp.Xor:
					return type == typeof(bool);
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines whether a unary operator gives a result that can be assigned to the given type:
		/// Minus for signed numbers, Not for bool.
		/// </summary>
		/// <param name="op">The operator.</param>
		/// <param name="type">The type of the result; null or System.Object accepts every operator.</param>
		public static bool IsUnaryOperatorTypeCompatible(UnaryExpressionOp op, Type type)
		{
			if (type == null || type == typeof(object))
				return true;

			switch (op)
			{
				case UnaryExpressionOp.NA:
					return true;
				case UnaryExpressionOp.Minus:
					// a negated value does not fit an unsigned type
					return NumericRank(type) != c_notNumeric &&
						type != typeof(byte) && type != typeof(ushort) &&
						type != typeof(uint) && type != typeof(ulong);
				case UnaryExpressionOp.Not:
					return type == typeof(bool);
				default:
					return false;
			}
		}

		#endregion

		#region Operators

		private static object ApplyBinaryOperator(object value1, BinaryExpressionOp op, object value2, Type assignType)
		{
			switch (op)
			{
				case BinaryExpressionOp.And:
					return ToBoolean(value1, op) && ToBoolean(value2, op);
				case BinaryExpressionOp.Or:
					return ToBoolean(value1, op) || ToBoolean(value2, op);
				case BinaryExpressionOp.Xor:
					return ToBoolean(value1, op) ^ ToBoolean(value2, op);
				case BinaryExpressionOp.Index:
					return GetElement(value1, value2);
				case BinaryExpressionOp.Plus:
					// Text is joined unless the target is a number: "a" + 1 gives "a1".
					if (assignType == typeof(string) ||
						(NumericRank(assignType) == c_notNumeric && (IsText(value1) || IsText(value2))))
					{
						return Convert.ToString(value1, CultureInfo.InvariantCulture) +
							Convert.ToString(value2, CultureInfo.InvariantCulture);
					}
					return Arithmetic(value1, op, value2, assignType);
				case BinaryExpressionOp.Minus:
				case BinaryExpressionOp.Multiply:
				case BinaryExpressionOp.Divide:
				case BinaryExpressionOp.Modulo:
					return Arithmetic(value1, op, value2, assignType);
				default:
					throw new ArgumentException(SR.GetString("AssignmentOperatorUnsupported", op));
			}
		}

		private static object ApplyUnaryOperator(UnaryExpressionOp op, object value)
		{
			switch (op)
			{
				case UnaryExpressionOp.Not:
					return !ToBoolean(value, op);
				case UnaryExpressionOp.Minus:
				{
					if (value == null)
						throw new ArgumentException(SR.GetString("AssignmentOperandMissing", op));
					if (value is bool)
						throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, value.GetType().FullName));

					int rank = NumericRank(value.GetType());
					if (rank == c_notNumeric)
						rank = c_doubleRank;	// text is read as a number

					object result;
					try
					{
						if (rank == c_decimalRank)
							result = -Convert.ToDecimal(value, CultureInfo.InvariantCulture);
						else if (rank >= c_singleRank)
							result = -Convert.ToDouble(value, CultureInfo.InvariantCulture);
						else
							result = -Convert.ToInt64(value, CultureInfo.InvariantCulture);

						return Convert.ChangeType(result, NumericType(rank), CultureInfo.InvariantCulture);
					}
					catch (Exception e)
					{
						throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, value.GetType().FullName), e);
					}
				}
				default:
					throw new ArgumentException(SR.GetString("AssignmentOperatorUnsupported", op));
			}
		}

		/// <summary>
		/// Computes value1 op value2 for the arithmetic operators.
		/// </summary>
		private static object Arithmetic(object value1, BinaryExpressionOp op, object value2, Type assignType)
		{
			if (value1 == null || value2 == null)
				throw new ArgumentException(SR.GetString("AssignmentOperandMissing", op));
			if (value1 is bool)
				throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, value1.GetType().FullName));
			if (value2 is bool)
				throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, value2.GetType().FullName));

			// The operands decide the type of the result; a wider numeric target widens the
			// computation too, so 7 / 2 assigned to a Double gives 3.5.
			int rank = Math.Max(NumericRank(value1.GetType()), NumericRank(value2.GetType()));
			rank = Math.Max(rank, NumericRank(assignType));
			if (rank == c_notNumeric)
				rank = c_doubleRank;	// only text operands: they are read as numbers

			object result;
			try
			{
				if (rank == c_decimalRank)
				{
					decimal left = Convert.ToDecimal(value1, CultureInfo.InvariantCulture);
					decimal right = Convert.ToDecimal(value2, CultureInfo.InvariantCulture);
					switch (op)
					{
						case BinaryExpressionOp.Plus: result = left + right; break;
						case BinaryExpressionOp.Minus: result = left - right; break;
						case BinaryExpressionOp.Multiply: result = left * right; break;
						case BinaryExpressionOp.Divide: result = left / right; break;
						default: result = left % right; break;
					}
				}
				else if (rank >= c_singleRank)
				{
					double left = Convert.ToDouble(value1, CultureInfo.InvariantCulture);
					double right = Convert.ToDouble(value2, CultureInfo.InvariantCulture);
					switch (op)
					{
						case BinaryExpressionOp.Plus: result = left + right; break;
						case BinaryExpressionOp.Minus: result = left - right; break;
						case BinaryExpressionOp.Multiply: result = left * right; break;
						case BinaryExpressionOp.Divide: result = left / right; break;
						default: result = left % right; break;
					}
				}
				else
				{
					// Whole numbers divide as whole numbers: 7 / 2 gives 3.
					long left = Convert.ToInt64(value1, CultureInfo.InvariantCulture);
					long right = Convert.ToInt64(value2, CultureInfo.InvariantCulture);
					switch (op)
					{
						case BinaryExpressionOp.Plus: result = left + right; break;
						case BinaryExpressionOp.Minus: result = left - right; break;
						case BinaryExpressionOp.Multiply: result = left * right; break;
						case BinaryExpressionOp.Divide: result = left / right; break;
						default: result = left % right; break;
					}
				}
			}
			catch (DivideByZeroException)
			{
				throw;
			}
			catch (Exception e)
			{
				// An operand that is not a number, nor text that reads as one.
				object offending = NumericRank(value1.GetType()) == c_notNumeric ? value1 : value2;
				throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, offending.GetType().FullName), e);
			}

			return Convert.ChangeType(result, NumericType(rank), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the element of an array at the given index, or at the given indices for an array
		/// of more than one dimension.
		/// </summary>
		private static object GetElement(object array, object index)
		{
			Array workingArray = array as Array;
			if (workingArray == null)
				throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", BinaryExpressionOp.Index,
					array == null ? "null" : array.GetType().FullName));

			int[] indices = index as int[];
			if (indices != null)
				return workingArray.GetValue(indices);

			return workingArray.GetValue(Convert.ToInt32(index, CultureInfo.InvariantCulture));
		}

		#endregion

		#region Comparison

		private static bool CompareValues(object value1, CompareOp op, object value2)
		{
			if (op == CompareOp.NA)
				throw new ArgumentException(SR.GetString("AssignmentOperatorUnsupported", op));

			// Missing values are only equal to each other; they have no order.
			if (value1 == null || value2 == null)
			{
				if (op == CompareOp.EQ)
					return value1 == null && value2 == null;
				if (op == CompareOp.NEQ)
					return !(value1 == null && value2 == null);
				throw new ArgumentException(SR.GetString("AssignmentOperandMissing", op));
			}

			int comparison;
			int rank1 = NumericRank(value1.GetType());
			int rank2 = NumericRank(value2.GetType());

			if (rank1 != c_notNumeric && rank2 != c_notNumeric)
			{
				// Numbers compare by value whatever their types, so 2 == 2.0.
				if (rank1 == c_singleRank || rank1 == c_doubleRank || rank2 == c_singleRank || rank2 == c_doubleRank)
					comparison = Convert.ToDouble(value1, CultureInfo.InvariantCulture).CompareTo(
						Convert.ToDouble(value2, CultureInfo.InvariantCulture));
				else
					comparison = Convert.ToDecimal(value1, CultureInfo.InvariantCulture).CompareTo(
						Convert.ToDecimal(value2, CultureInfo.InvariantCulture));
			}
			else if (value1 is string && value2 is string)
			{
				comparison = string.CompareOrdinal((string)value1, (string)value2);
			}
			else if (value1 is IComparable)
			{
				// The right side is read as a value of the left side's type, so an enum compares
				// with its name and a number with its text.
				object converted;
				try
				{
					converted = ConvertValue(value2, value1.GetType());
				}
				catch (InvalidCastException)
				{
					if (op == CompareOp.EQ)
						return false;
					if (op == CompareOp.NEQ)
						return true;
					throw new ArgumentException(SR.GetString("AssignmentComparisonIncompatible",
						value1.GetType().FullName, value2.GetType().FullName));
				}
				comparison = ((IComparable)value1).CompareTo(converted);
			}
			else if (op == CompareOp.EQ || op == CompareOp.NEQ)
			{
				comparison = value1.Equals(value2) ? 0 : 1;
			}
			else
			{
				throw new ArgumentException(SR.GetString("AssignmentComparisonIncompatible",
					value1.GetType().FullName, value2.GetType().FullName));
			}

			switch (op)
			{
				case CompareOp.EQ: return comparison == 0;
				case CompareOp.NEQ: return comparison != 0;
				case CompareOp.LT: return comparison < 0;
				case CompareOp.LE: return comparison <= 0;
				case CompareOp.GT: return comparison > 0;
				default: return comparison >= 0;
			}
		}

		#endregion

		#region Conversion

		/// <summary>
		/// Converts a value to the type it is assigned to. A null type or System.Object keeps the
		/// value as it is.
		/// </summary>
		private static object ConvertValue(object value, Type type)
		{
			if (value == null || type == null || type == typeof(object) || type.IsInstanceOfType(value))
				return value;

			try
			{
				if (type == typeof(string))
					return Convert.ToString(value, CultureInfo.InvariantCulture);

				if (type.IsEnum)
				{
					if (value is string)
						return Enum.Parse(type, (string)value, true);
					return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}

				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
					return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

				TypeConverter converter = TypeDescriptor.GetConverter(type);
				if (converter.CanConvertFrom(value.GetType()))
					return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);

				converter = TypeDescriptor.GetConverter(value);
				if (converter.CanConvertTo(type))
					return converter.ConvertTo(null, CultureInfo.InvariantCulture, value, type);
			}
			catch (Exception e)
			{
				throw new InvalidCastException(SR.GetString("AssignmentValueConversionError", value, type.FullName), e);
			}

			throw new InvalidCastException(SR.GetString("AssignmentValueConversionError", value, type.FullName));
		}

		private static bool ToBoolean(object value, object op)
		{
			if (value is bool)
				return (bool)value;

			// A missing value counts as false; text reads as "true" or "false".
			try
			{
				return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				throw new ArgumentException(SR.GetString("AssignmentOperatorTypeIncompatible", op, value.GetType().FullName), e);
			}
		}

		private static bool IsText(object value)
		{
			return value is string || value is char;
		}

		/// <summary>
		/// The rank of a numeric type; c_notNumeric for a null type or any other type.
		/// </summary>
		private static int NumericRank(Type type)
		{
			if (type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) ||
				type == typeof(ushort) || type == typeof(int))
				return c_int32Rank;
			if (type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
				return c_int64Rank;
			if (type == typeof(float))
				return c_singleRank;
			if (type == typeof(double))
				return c_doubleRank;
			if (type == typeof(decimal))
				return c_decimalRank;
			return c_notNumeric;
		}

		/// <summary>
		/// The type a result of the given rank is returned in.
		/// </summary>
		private static Type NumericType(int rank)
		{
			switch (rank)
			{
				case c_int32Rank: return typeof(int);
				case c_int64Rank: return typeof(long);
				case c_singleRank: return typeof(float);
				case c_decimalRank: return typeof(decimal);
				default: return typeof(double);
			}
		}

		#endregion
	}
}
