/*
 * Holds one named query parameter: a type code, a direction, a value, a sign flag and, for stream
 * values, a remaining byte count. Callers either pull stream bytes in chunks through ReadValue,
 * which counts that byte budget down, or render the value as text through GetValueAsString.
 * Non-string values go to ConvertToString, which formats dates, prints signed integers as unsigned
 * when sign is false, and turns streams and byte arrays into lowercase hex. Clone builds a new
 * instance from the name, type, direction, value, sign and length.
 */
using System;
using System.Globalization;
using SqlFunctions;

namespace EvdeFen.Sql {
	public partial class QueryParameter
	{
		/// <summary>
		/// Used by GetValueAsString whenever SetDatetimeFormat has not supplied a format.
		/// </summary>
		private const string DEFAULT_SOURCE_TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss";
		
        public const int DIR_IN = 0;
		
        public const int DIR_OUT = 1;
		
        public const int DIR_INOUT = 2;

        public const int DIR_RETURN = 3;

		private string _name;
		private int _dataType;
		private int _direction;
		private object _value;
		private string _sourceDatetimeFormat;
		private int _length;
		private bool _sign;


		/// <summary>
		/// Delegates with type code 16 and DIR_IN; the chain ends in the five-argument constructor
		/// with sign true.
		/// </summary>
		public QueryParameter(string name, object value) : this(name, 16, DIR_IN, value)
		{
		}


		public QueryParameter(string name, int dataType, object value) : this(name, dataType, DIR_IN, value)
		{
		}


		public QueryParameter(string name, int dataType, int direction, object value) : this(name, dataType, direction, value, true)
		{
		}

		public QueryParameter(string name, int dataType, int direction, object value, bool sign)
		{
			_name = name;
			_dataType = dataType;
			_direction = direction;
			_value = value;
			_sign = sign;
		}


		/// <summary>
		/// A stream value carries a byte budget for ReadValue; a negative length lets reads
		/// continue until the stream itself runs out.
		/// </summary>
		public QueryParameter(string name, int dataType, int direction, DataStream stream, int length)
		{
			_name = name;
			_dataType = dataType;
			_direction = direction;
			_value = stream;
			_length = length;
			_sign = true;
		}


		public string GetName()
		{
			return _name;
		}

		public void SetName(string val)
		{
			_name = val;
		}

		public int GetDataType()
		{
			return _dataType;
		}

		public void SetDataType(int val)
		{
			_dataType = val;
		}
		
		public int GetDirection()
		{
			return _direction;
		}

		public bool GetSign()
		{
			return _sign;
		}
		
		public object GetOriginalValue()
		{
			return _value;
		}

		public void SetValue(object value)
		{
			_value = value;
		}
		

		public void SetValue(DataStream value, int length)
		{
			_value = value;
			_length = length;
		}


		public void SetDirection(int direction)
		{
			_direction = direction;
		}


		public void SetDatetimeFormat(string val)
		{
			_sourceDatetimeFormat = val;
		}


		/// <summary>
		/// Only type code 1 with a DataStream value is read; every other case returns -1 without
		/// touching buff.
		/// </summary>
		public int ReadValue(byte[] buff, int offset, int length)
		{
            int ret = -1;
			switch (_dataType) {
				case 1:
					if (_value is DataStream) {
						DataStream stream = (DataStream)_value;
						// With a budget, each call asks for at most what is left and subtracts
						// what was read: a budget of 100 and a 64-byte request read up to 64,
						// leaving 36, so the next request is capped at 36.
						if (_length >= 0) {
							int count = Math.Min(length, _length);
							ret = ReadValue(stream, buff, offset, count);
							_length -= ret;
							return ret;
						} else {
							ret = ReadValue(stream, buff, offset, length);
						}
					}
					break;
				default:
					break;
			}
			return ret;
		}
		
		public string GetValueAsString()
		{
			return GetValueAsString(CultureInfo.InvariantCulture);
		}

		public string GetValueAsString(CultureInfo culture)
		{
			// A null value yields null here, whereas ConvertToString would return an empty string.
			if (_value == null) {
				return null;
			} else if (_value is string) {
				return (string) _value;
			} else {
				return ConvertToString(_value, culture, _sourceDatetimeFormat != null ? _sourceDatetimeFormat : DEFAULT_SOURCE_TIMESTAMP_FORMAT, _sign);
			}
		}

		/// <summary>
		/// The stream length is carried over, so a clone holding a stream keeps the same length.
		/// </summary>
		public object Clone()
		{
			QueryParameter clone = new QueryParameter(_name, _dataType, _direction, _value,_sign);
			clone._length = _length;
			return clone;
		}

		static private int ReadValue(DataStream stream, byte[] buff, int offset, int length)
		{
			return stream.Read(buff, offset, length);
		}

		static private char[] HEX_CODE = new char[]
		          {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'};

		/// <summary>
		/// Branch order matters: dates use the given format and formattable numbers use the
		/// culture. Signed integers with sign false skip the culture branch and fall through to the
		/// unsigned rendering below.
		/// </summary>
		static private string ConvertToString(object obj, CultureInfo culture, string dateFormats, bool sign)
		{
			if (obj == null) {
				return "";
            } else if (obj is DateValue) {
                return ((DateValue) obj).Format(dateFormats);
			} else if (obj is DateTime) {
				return ((DateTime) obj).ToString(dateFormats, culture);
			} else if (obj is IFormattable && (sign || !(obj is sbyte || obj is short || obj is int || obj is long))) {
				return ((IFormattable) obj).ToString((string) null, culture);
			} else if (obj is DataStream) {
				// If reading the stream throws, control falls through to the final obj.ToString().
				try {
					return GetHex((DataStream) obj);
				} catch (Exception) {
					//noop
				}
			} else if (obj is byte[]) {
				return BytesToHex((byte[]) obj);
			}

			// Negative signed integers are shifted into the unsigned range of their width: sbyte
			// -1 becomes 0x100 - 1 = 255, short -2 becomes 65534 and int -1 becomes 4294967295;
			// non-negative values print unchanged.
			if (!sign) {
				if (obj is sbyte && (sbyte)obj < 0) {
					obj = (0x100 + ((sbyte)obj));
				} else if (obj is short && (short)obj < 0) {
					obj = (0x10000 + ((short)obj));
				} else if (obj is int && (int)obj < 0) {
					obj = (0x100000000L + ((int)obj));
				 } else if (obj is long && (long)obj < 0) {
					obj = (System.UInt64)(long)obj;
				}
			}
			return obj.ToString();
		}


		/// <summary>
		/// Reads the stream to its end in 1024-byte chunks, so the stream is consumed; each byte
		/// becomes two lowercase hex digits, high nibble first, so 0xAB gives "ab".
		/// </summary>
		static private string GetHex(DataStream stream)
		{
			TextBuilder result = new TextBuilder();
			byte[] buff = new byte[1024];
			int length = 0;
			while ((length = stream.Read(buff, 0, buff.Length)) > 0) {
				for (int i = 0; i < length; i++) {
					result.Append(HEX_CODE[(buff[i] & 0xf0) >> 4]);
					result.Append(HEX_CODE[buff[i] & 0x0f]);
				}
			}
			return result.ToString();
		}


		static private string BytesToHex(byte[] data)
		{
			if (data == null)
			{
				return "";
			}
			TextBuilder sb = new TextBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(HEX_CODE[(data[i] & 0xf0) >> 4]);
				sb.Append(HEX_CODE[data[i] & 0x0f]);
			}
			return sb.ToString();
		}
	}
}
