/*
 * Defines the two value converters that ConverterFactory hands out. PassThroughConverter returns
 * the value untouched, and BinaryToHexConverter turns a byte array into "0x" followed by the text
 * from ConverterEngine.CultureFormatter.NG.
 */
using System;
using System.Net.Sockets;

using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Nothing cast.
    /// </summary>
    internal sealed class PassThroughConverter : IValueConverter2 {
        /// <inheritdoc />
        public object Convert(object val, CacheOptions connProps) {
            return val;
        }

        /// <inheritdoc />
        public PassThroughConverter() {
        }
    }

    /// <summary>
    /// Binary to hexadecimal string cast.
    /// </summary>
    internal sealed class BinaryToHexConverter : IValueConverter2 {
        /// <inheritdoc />
        public object Convert(object val, CacheOptions connProps) {
            // Null becomes DBNull.Value. A failed format, or any value that is not a byte array,
            // raises a ConnectorException with code NumberValueCast.
            if (val == null) {
                return DBNull.Value;
            }

            object result;
            if (val is byte[]) {
                try {
                    result = "0x" + ConverterEngine.CultureFormatter.NG(val);
                }
                catch (Exception ex) {
                    throw new ConnectorException("NumberValueCast", ex.Message);
                }
            }
            else {
                throw new ConnectorException("NumberValueCast", "Could not cast the value to string with \"" + val.GetType().Name + "\".");
            }
            return result;
        }

        /// <inheritdoc />
        public BinaryToHexConverter() {
        }
    }
}
