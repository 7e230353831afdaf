using System;
using ODataProvider;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Callers must check for null, because an unsupported target type yields null rather than an
    /// exception.
    /// </summary>
    public interface IConvertibleObject
    {
        /// <summary>
        /// Convert this object to another data type
        /// </summary>
        /// <param name="dataType">the target data type to be converted to </param>
        /// <returns> the converted value, or null if not supported </returns>
        /// <exception cref="System.Data.Common.DbException"></exception>
        /// <since> 2.4 </since>
        object ConvertTo(int dataType, int scale);
    }
}
