/*
 * Holds one query or procedure parameter: a name, a numeric data type code, a direction from the
 * DIR_ constants, a value, a sign flag and optional date-time patterns. GetValueAsString turns the
 * value into text through ConvertToString. That method picks a format by the value's runtime type
 * and, for DateTime, by the data type code. It falls back to DEFAULT_DATE_FORMAT whenever a
 * pattern is missing or empty. ReadValue instead copies a StreamWrapper value into a caller's
 * buffer, counting _length down as bytes are read.
 */
using System;
using System.Globalization;
using DataAccess;

namespace EvdeFen.Sql
{
    /// <summary>
    /// A query parameter or stored procedure parameter.
    /// </summary>
    public class QueryParameter {
        /// <summary>
        /// Lowercase hex digits indexed by a four-bit value; used by both hex encoders.
        /// </summary>
        private static char[] HEX_CODE = {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };
        public const int DIR_IN = 0 ;
        public const int DIR_OUT = 1 ;
        public const int DIR_INOUT = 2 ;
        public const int DIR_RETURN = 3 ;
        /// <summary>
        /// Fallback for every date, time and date-time branch below, so a time value with no
        /// TimeFormat is printed with this full date-time pattern.
        /// </summary>
        private const string DEFAULT_DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Sets only the query parameter date-time pattern, which ConvertToString reads for
        /// DateTimeValue kind 0.
        /// </summary>
        public static SourceDataTimeFormats DEFAULTDATETIMEFORMATS =
            new SourceDataTimeFormats(null, DEFAULT_DATE_FORMAT, null, null);

        private string _name ;
        private int _dataType ;
        private int _direction ;
        private object _value ;
        /// <summary>
        /// Stays null unless SetSourceDateTimeFormats is called; null makes every branch use the
        /// default pattern.
        /// </summary>
        private SourceDataTimeFormats _sourceDateTimeFormats;
        /// <summary>
        /// Bytes left to read from a stream value. It starts at 0 in the constructors that take no
        /// length, and a negative value turns the limit off.
        /// </summary>
        private int _length ;
        /// <summary>
        /// False marks the value as unsigned, which makes ConvertToString reinterpret negative
        /// signed integers.
        /// </summary>
        private bool _sign;

        public QueryParameter(string name, object value)
            : this(name, 16, DIR_IN, value)
        {
        }

        public QueryParameter(string name, int dataType, object value)
            : this(name, dataType, DIR_IN, value)
        {
        }

        public QueryParameter(string name, int dataType, int direction, object value)
            : this(name, dataType, direction, value, true)
        {
        }

        public QueryParameter(string name, int dataType, int direction, object value, bool sign)
        {
            _name = name ;
            _dataType = dataType ;
            _direction = direction ;
            _value = value ;
            _sign = sign;
        }

        /// <summary>
        /// Stores the stream as the value, with length as its byte budget for ReadValue; sign is
        /// true and no formats are set.
        /// </summary>
        public QueryParameter(
                string name,
                int dataType,
                int direction,
                StreamWrapper stream,
                int length)
        {
            _name = name ;
            _dataType = dataType ;
            _direction = direction ;
            _value = stream ;
            _length = length ;
            _sign = true;
        }

        public string GetName()
        {
            return _name ;
        }

        public void SetName(string val)
        {
            _name = val ;
        }

        public int GetDataType()
        {
            return _dataType ;
        }

        public void SetDataType(int val)
        {
            _dataType = val ;
        }

        public int GetDirection()
        {
            return _direction;
        }

        /// <summary>
        /// Get sign. Default is true. If this parameter has been an unsigned number,
        /// returns false otherwise returns true.
        /// </summary>
        public bool GetSign()
        {
            return _sign;
        }

        public object GetOriginalValue()
        {
            return _value ;
        }

        public void SetValue(object value)
        {
            _value = value ;
        }

        public void SetValue(StreamWrapper value, int length)
        {
            _value = value ;
            _length = length ;
        }

        public void SetDirection(int direction)
        {
            _direction = direction;
        }

        public void SetSourceDateTimeFormats(SourceDataTimeFormats val)
        {
            _sourceDateTimeFormats = val ;
        }

        /// <summary>
        /// Reads only when the data type code is 1 and the value is a StreamWrapper; otherwise it
        /// returns -1 without reading. With a limit of 100 and a 64-byte request, up to 64 bytes
        /// are read. If all 64 arrive, the limit drops to 36 for the next call, and a limit of 0
        /// caps each read at 0 bytes.
        /// </summary>
        public int ReadValue(byte[] buff, int offset, int length)
        {
            int result = -1 ;
            if (_dataType == 1 || _dataType == 1
                || _dataType == 1) {

                if (_value is StreamWrapper) {
                    StreamWrapper stream = (StreamWrapper)_value ;
                    if (_length >= 0) {
                        int len = Math.Min(length, _length) ;
                        result = ReadValue(stream, buff, offset, len) ;
                        _length -= result ;
                        return result ;
                    } else {
                        // A negative limit reads the full request and leaves _length as it is.
                        result = ReadValue(stream, buff, offset, length) ;
                    }
                }
            }
            return result ;
        }

        public string GetValueAsString()
        {
            return GetValueAsString(CultureInfo.InvariantCulture) ;
        }

        /// <summary>
        /// Strings are returned unconverted, and null stays null rather than becoming the empty
        /// string that ConvertToString would give.
        /// </summary>
        public string GetValueAsString(CultureInfo culture)
        {
            return (_value == null) ? null
                    : (_value is string) ? (string)_value
                    : ConvertToString(_value, culture, _sourceDateTimeFormats, _dataType, _sign) ;
        }

        /// <summary>
        /// Copies only the name, type, direction, value and sign. The clone shares the value
        /// object, has _length 0 and has no date-time formats.
        /// </summary>
        public object Clone()
        {
            return new QueryParameter(_name, _dataType, _direction, _value, _sign);
        }

        private static int ReadValue(
                StreamWrapper stream,
                byte[] buff,
                int offset,
                int length)
        {
            return stream.Read(buff, offset, length) ;
        }

        /// <summary>
        /// The order of the type tests decides the format, since a value is handled by the first
        /// branch it matches. culture is used only for DateTime and IFormattable values.
        /// </summary>
        private static string ConvertToString(
                object obj,
                CultureInfo culture,
                SourceDataTimeFormats sourceDataTimeFormats,
                int dataType,
                bool sign)
        {
            if (obj == null) {
                return "" ;
            }
            // Kind 0 uses the query parameter pattern, 1 the date pattern and 2 the time pattern;
            // any other kind falls through to the checks below.
            if (obj is DateTimeValue) {
                int type = ((DateTimeValue)obj).GetKind();
                if (type == 0) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.DateTimeFormatForQueryParameter)) {
                        return ((DateTimeValue)obj).Format(sourceDataTimeFormats.DateTimeFormatForQueryParameter);
                    } else {
                        return ((DateTimeValue)obj).Format(DEFAULT_DATE_FORMAT);
                    }
                } else if (type == 1) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.DateFormat)) {
                        return ((DateTimeValue)obj).Format(sourceDataTimeFormats.DateFormat);
                    } else {
                        return ((DateTimeValue)obj).Format(DEFAULT_DATE_FORMAT);
                    }
                } else if (type == 2) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.TimeFormat)) {
                        return ((DateTimeValue)obj).Format(sourceDataTimeFormats.TimeFormat);
                    } else {
                        return ((DateTimeValue)obj).Format(DEFAULT_DATE_FORMAT);
                    }
                }
            }
            if (obj is DateValue) {
                if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.DateFormat)) {
                    return ((DateValue)obj).Format(sourceDataTimeFormats.DateFormat);
                } else {
                    return ((DateValue)obj).Format(DEFAULT_DATE_FORMAT);
                }
            }
            if (obj is TimeValue) {
                TimeValue.FormatOptions fmtData = TimeValue.CreateFormatOptions();
                if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.TimeFormat)) {
                    fmtData.Pattern = sourceDataTimeFormats.TimeFormat;
                } else {
                    fmtData.Pattern = DEFAULT_DATE_FORMAT;
                }
                return ((TimeValue)obj).Format(fmtData);
            }
            // For DateTime the parameter's data type picks the pattern: 6 the date-time pattern, 5
            // the date pattern, 17 the time pattern, and any other code the default.
            if (obj is DateTime) {
                string format ;
                if (6 == dataType) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.DateTimeFormat)) {
                        format = sourceDataTimeFormats.DateTimeFormat;
                    } else {
                        format = DEFAULT_DATE_FORMAT;
                    }
                } else if (5 == dataType) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.DateFormat)) {
                        format = sourceDataTimeFormats.DateFormat;
                    } else {
                        format = DEFAULT_DATE_FORMAT;
                    }
                } else if (17 == dataType) {
                    if (sourceDataTimeFormats != null && !StringUtil.IsNullOrEmpty(sourceDataTimeFormats.TimeFormat)) {
                        format = sourceDataTimeFormats.TimeFormat;
                    } else {
                        format = DEFAULT_DATE_FORMAT;
                    }
                } else {
                    format = DEFAULT_DATE_FORMAT;
                }

                return ((DateTime)obj).ToString(format, culture);
            }
            // Signed integers skip this branch when sign is false, so they reach the unsigned
            // conversion below. Everything else that is IFormattable uses the culture's general
            // format.
            if (obj is IFormattable
                && (sign || !(obj is sbyte || obj is short || obj is int || obj is long))) {
                return ((IFormattable)obj).ToString(null, culture);
            }
            // On a read error the exception is swallowed and the result becomes the
            // StreamWrapper's own ToString text.
            if (obj is StreamWrapper) {
                try {
                    return GetHex((StreamWrapper)obj);
                } catch (Exception) { }
            }

            if (obj is byte[]) {
                return BytesToHex((byte[])obj);
            }

            // Negative values are reinterpreted as unsigned of the same width: sbyte -1 gives 255,
            // short -2 gives 65534, int -1 gives 4294967295, and a negative long becomes a ulong.
            if (!sign) {
                if (obj is sbyte && (sbyte)obj < 0) {
                    obj = (sbyte)obj & 0xFF;
                } else if (obj is short && (short)obj < 0) {
                    obj = (short)obj & 0xFFFF;
                } else if (obj is int && (int)obj < 0) {
                    obj = (int)obj & 0xFFFFffffL;
                } else if (obj is long && (long)obj < 0) {
                    obj = (ulong)(long)obj;
                }
            }

            // Non-negative integers flagged unsigned also print here, with a ToString that does
            // not take the culture argument.
            return obj.ToString();
        }

        /// <summary>
        /// Reads the stream in 1024-byte chunks until Read returns 0 or less, writing two lowercase
        /// hex digits per byte. For example, 175 has high nibble 10 and low nibble 15, so it
        /// becomes af.
        /// </summary>
        private static string GetHex(StreamWrapper stream)
        {
            TextBuffer buffer = new TextBuffer();
            byte[] cbuff = new byte[1024];
            int n = 0;
            while ((n = stream.Read(cbuff, 0, cbuff.Length)) > 0) {
                for (int i = 0; i < n; i++) {
                    buffer.Append(HEX_CODE[(cbuff[i]  & 0xF0) >> 4]);
                    buffer.Append(HEX_CODE[cbuff[i] & 0xF]);
                }
            }
            return buffer.ToString();
        }

        private static string BytesToHex(byte[] data)
        {
            if (data == null) {
                return "";
            }
            TextBuffer buffer = new TextBuffer();
            for (int i = 0; i < data.Length; i++) {
                // The mask keeps the value in 0 to 255, so byte 10 becomes 0a.
                int d = 0xFF & (short) data[i];
                buffer.Append(HEX_CODE[(d & 0xF0) >> 4]);
                buffer.Append(HEX_CODE[d & 0xF]);
            }
            return buffer.ToString() ;
        }
    }
}
