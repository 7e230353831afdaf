using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// Chooses the converter between two data types.
    /// </summary>
    internal sealed class ConverterFactory {
        /// <summary>
        /// Gets the converter from the source type to the target type.
        /// </summary>
        /// <param name="type">the source type.</param>
        /// <param name="dataType">the target type.</param>
        /// <returns>the converter.</returns>
        public static IValueConverter2 ConverterFor(int type, int dataType) {
            // The only real conversion is from type 1 to type 16. Every other pair gets the
            // pass-through converter.
            if (type == 1) {
                if (dataType == 16) {
                    return new BinaryToHexConverter();
                }
                return DefaultConverter;
            }
            return DefaultConverter;
        }

        /// <summary>
        /// The converter that returns the value unchanged.
        /// </summary>
        public static IValueConverter2 DefaultConverter = new PassThroughConverter();

        /// <inheritdoc/>
        public ConverterFactory() {
        }
    }

    /// <summary>
    /// This ResultSet returns null for infinite or NaN floating-point values.
    /// </summary>
    internal sealed class NonFiniteToNullResultSet : IResultSet {
        private IResultSet resultSet;

        /// <inheritdoc />
        public NonFiniteToNullResultSet(IResultSet resultSet) {
            this.resultSet = resultSet;
        }

        /// <inheritdoc />
        public bool Previous() {
            return resultSet.Previous();
        }

        /// <inheritdoc />
        public bool Next() {
            return resultSet.Next();
        }

        /// <inheritdoc />
        public bool Absolute(int row) {
            return resultSet.Absolute(row);
        }

        /// <inheritdoc />
        public void Close() {
            resultSet.Close();
        }

        /// <inheritdoc />
        public ColumnInfo[] GetMetadata() {
            return resultSet.GetMetadata();
        }

        /// <inheritdoc />
        public Object GetValue(int index) {
            object val = resultSet.GetValue(index);

            return rangeCheck(val);
        }

        /// <inheritdoc />
        public Object GetValue(int index, int dataType) {
            object val = resultSet.GetValue(index, dataType);

            return rangeCheck(val);
        }

        /// <inheritdoc />
        public int GetColumnCount() {
            return resultSet.GetColumnCount();
        }

        /// <inheritdoc />
        public int GetRowsAffected() {
            return resultSet.GetRowsAffected();
        }

        /// <inheritdoc />
        public void AddNextPageWatcher(INextPageWatcher watcher) {
            resultSet.AddNextPageWatcher(watcher);
        }

        /// <summary>
        ///  Checks the range and returns null if the value exceeds the range. 
        /// </summary>
        /// <param name="val">the value.</param>
        /// <returns>the value, or null.</returns>
        private object rangeCheck(Object val) {
            // Only boxed double and float are checked. Other numeric types are passed through
            // unchanged.
            if (val is double) {
                double dVal = (double)val;
                if (double.IsInfinity(dVal) || double.IsNaN(dVal)) {
                    return null;
                }
            }
            else if (val is float) {
                float dVal = (float)val;
                if (float.IsInfinity(dVal) || float.IsNaN(dVal)) {
                    return null;
                }
            }
            return val;
        }
    }
}
