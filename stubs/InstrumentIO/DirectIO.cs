// Stand-in for the instrument I/O library's device session: no instrument is attached here, so the
// session is an echo instrument that answers each read with what was written to it.
using System;
using System.Globalization;
using System.Text;

namespace Agilent.TMFramework.InstrumentIO
{
	/// <summary>
	/// A session with an instrument, driven by text commands. This session is an echo instrument:
	/// every line written is appended to its output, and reads take their response from there.
	/// </summary>
	/// <remarks>
	/// Text reads end at the line terminator; number reads end at a comma or the terminator, so
	/// "1,2,3" written once gives three numbers. Block reads take an IEEE 488.2 definite-length
	/// block ("#" digit count, length, bytes; numbers big-endian) or, when the response does not
	/// start with "#", a comma-separated list of numbers. Characters stand for the bytes 0 to 255.
	/// </remarks>
	public class DirectIO
	{
		private const char c_terminator = '\n';
		private const char c_separator = ',';

		private string m_sessionName;
		private StringBuilder m_output = new StringBuilder();

		#region construction

		/// <summary>
		/// Opens a session with the instrument of the given name.
		/// </summary>
		/// <param name="sessionName">The name (address or alias) of the instrument.</param>
		public DirectIO(string sessionName)
		{
			m_sessionName = sessionName;
		}

		#endregion

		#region write

		/// <summary>
		/// Writes a command followed by the line terminator.
		/// </summary>
		/// <param name="command">The command text.</param>
		public void WriteLine(string command)
		{
			m_output.Append(command);
			m_output.Append(c_terminator);
		}

		#endregion

		#region text and number reads

		/// <summary>
		/// Reads the response up to the line terminator, which is consumed but not returned.
		/// </summary>
		/// <returns>The response text.</returns>
		public string Read()
		{
			CheckResponsePending();
			string output = m_output.ToString();
			int end = output.IndexOf(c_terminator);
			if (end < 0)
			{
				m_output.Length = 0;
				return output;
			}
			m_output.Remove(0, end + 1);
			return output.Substring(0, end);
		}

		/// <summary>
		/// Reads the next number of the response as a Double.
		/// </summary>
		public double ReadNumberAsDouble()
		{
			return ParseNumber(ReadField());
		}

		/// <summary>
		/// Reads the next number of the response as an Int32, rounding a real number.
		/// </summary>
		public int ReadNumberAsInt32()
		{
			return Convert.ToInt32(ParseNumber(ReadField()));
		}

		/// <summary>
		/// Reads the next number of the response as a Byte, rounding a real number.
		/// </summary>
		public byte ReadNumberAsByte()
		{
			return Convert.ToByte(ParseNumber(ReadField()));
		}

		/// <summary>
		/// Reads the next number of the response as an Int16, rounding a real number.
		/// </summary>
		public short ReadNumberAsInt16()
		{
			return Convert.ToInt16(ParseNumber(ReadField()));
		}

		#endregion

		#region block reads

		/// <summary>
		/// Reads a block of bytes.
		/// </summary>
		/// <param name="flushToEnd">Whether to discard the rest of the response line after the block.</param>
		public byte[] ReadIeeeBlockAsByteArray(bool flushToEnd)
		{
			string[] fields;
			byte[] block = ReadBlock(flushToEnd, out fields);
			if (block != null)
			{
				return block;
			}
			byte[] values = new byte[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = Convert.ToByte(ParseNumber(fields[i]));
			}
			return values;
		}

		/// <summary>
		/// Reads a block of Doubles (8 bytes each in a binary block).
		/// </summary>
		/// <param name="flushToEnd">Whether to discard the rest of the response line after the block.</param>
		public double[] ReadIeeeBlockAsDoubleArray(bool flushToEnd)
		{
			string[] fields;
			byte[] block = ReadBlock(flushToEnd, out fields);
			if (block != null)
			{
				double[] numbers = new double[CountElements(block, 8)];
				for (int i = 0; i < numbers.Length; i++)
				{
					numbers[i] = BitConverter.ToDouble(ElementBytes(block, i, 8), 0);
				}
				return numbers;
			}
			double[] values = new double[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = ParseNumber(fields[i]);
			}
			return values;
		}

		/// <summary>
		/// Reads a block of Int32s (4 bytes each in a binary block).
		/// </summary>
		/// <param name="flushToEnd">Whether to discard the rest of the response line after the block.</param>
		public int[] ReadIeeeBlockAsInt32Array(bool flushToEnd)
		{
			string[] fields;
			byte[] block = ReadBlock(flushToEnd, out fields);
			if (block != null)
			{
				int[] numbers = new int[CountElements(block, 4)];
				for (int i = 0; i < numbers.Length; i++)
				{
					numbers[i] = BitConverter.ToInt32(ElementBytes(block, i, 4), 0);
				}
				return numbers;
			}
			int[] values = new int[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = Convert.ToInt32(ParseNumber(fields[i]));
			}
			return values;
		}

		/// <summary>
		/// Reads a block of Int16s (2 bytes each in a binary block).
		/// </summary>
		/// <param name="flushToEnd">Whether to discard the rest of the response line after the block.</param>
		public short[] ReadIeeeBlockAsInt16Array(bool flushToEnd)
		{
			string[] fields;
			byte[] block = ReadBlock(flushToEnd, out fields);
			if (block != null)
			{
				short[] numbers = new short[CountElements(block, 2)];
				for (int i = 0; i < numbers.Length; i++)
				{
					numbers[i] = BitConverter.ToInt16(ElementBytes(block, i, 2), 0);
				}
				return numbers;
			}
			short[] values = new short[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				values[i] = Convert.ToInt16(ParseNumber(fields[i]));
			}
			return values;
		}

		#endregion

		#region private

		/// <summary>
		/// An instrument with nothing to say lets the read time out.
		/// </summary>
		private void CheckResponsePending()
		{
			if (m_output.Length == 0)
			{
				throw new TimeoutException(string.Format(
					"The read from '{0}' timed out: no response is pending.", m_sessionName));
			}
		}

		/// <summary>
		/// Reads up to the next comma or line terminator, consuming that delimiter.
		/// </summary>
		private string ReadField()
		{
			CheckResponsePending();
			string output = m_output.ToString();
			int end = output.IndexOfAny(new char[] { c_separator, c_terminator });
			if (end < 0)
			{
				m_output.Length = 0;
				return output;
			}
			m_output.Remove(0, end + 1);
			return output.Substring(0, end);
		}

		private static double ParseNumber(string text)
		{
			return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads a block. Returns its bytes for a definite-length block ("#0" reads to the line
		/// terminator); otherwise returns null and gives the comma-separated fields of the line.
		/// </summary>
		private byte[] ReadBlock(bool flushToEnd, out string[] fields)
		{
			CheckResponsePending();
			string output = m_output.ToString();
			fields = null;

			if (output[0] != '#')
			{
				int lineEnd = output.IndexOf(c_terminator);
				string line = (lineEnd < 0) ? output : output.Substring(0, lineEnd);
				m_output.Remove(0, (lineEnd < 0) ? output.Length : lineEnd + 1);
				fields = (line.Trim().Length == 0) ? new string[0] : line.Split(c_separator);
				return null;
			}

			int digitCount = (int)char.GetNumericValue(output[1]);
			if (digitCount < 0)
			{
				throw new FormatException("The response holds no valid block header: " + output);
			}
			int start;
			int length;
			if (digitCount == 0)
			{
				start = 2;
				length = output.IndexOf(c_terminator, start);
				length = (length < 0) ? output.Length - start : length - start;
			}
			else
			{
				start = 2 + digitCount;
				length = int.Parse(output.Substring(2, digitCount), NumberStyles.None, CultureInfo.InvariantCulture);
			}
			if (start + length > output.Length)
			{
				throw new FormatException(string.Format(
					"The block holds {0} bytes but only {1} were received.", length, output.Length - start));
			}

			byte[] block = new byte[length];
			for (int i = 0; i < length; i++)
			{
				block[i] = (byte)output[start + i];
			}

			int consumed = start + length;
			if (flushToEnd)
			{
				int lineEnd = output.IndexOf(c_terminator, consumed);
				consumed = (lineEnd < 0) ? output.Length : lineEnd + 1;
			}
			m_output.Remove(0, consumed);
			return block;
		}

		private static int CountElements(byte[] block, int elementSize)
		{
			if (block.Length % elementSize != 0)
			{
				throw new FormatException(string.Format(
					"The block's {0} bytes are not a whole number of {1}-byte values.", block.Length, elementSize));
			}
			return block.Length / elementSize;
		}

		/// <summary>
		/// The bytes of one element, turned from the block's big-endian order into this machine's.
		/// </summary>
		private static byte[] ElementBytes(byte[] block, int index, int elementSize)
		{
			byte[] element = new byte[elementSize];
			Array.Copy(block, index * elementSize, element, 0, elementSize);
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(element);
			}
			return element;
		}

		#endregion
	}
}
