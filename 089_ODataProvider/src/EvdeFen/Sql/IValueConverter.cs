using ODataProvider;
using System;

namespace EvdeFen.Sql
{
    /// <summary>
    /// The last argument of each typed getter is the result for a null input, so each caller
    /// chooses it per call. For example, GetValueAsInt(null, -1) gives -1.
    /// </summary>
    public interface IValueConverter
    {
            // GetValue as String
            string GetValueAsString(object objVal, string nullValue);
       
            // GetValue as Long
            long GetValueAsLong(object objVal, long nullVal);
          
            // GetValue as Int
            int GetValueAsInt(object objVal, int nullVal);
         
            // GetValue as Short
            short GetValueAsShort(object objVal, short nullVal);
          
            // GetValue as Byte
            byte GetValueAsByte(object objVal, byte nullVal);

            // GetValue as Boolean
            bool GetValueAsBoolean(object objVal, bool nullVal);
       
            // GetValue as Double
            double GetValueAsDouble(object objVal, double nullVal);

            // GetValue as Float
            float GetValueAsFloat(object objVal, float nullVal);

            // GetValue as Decimal
            Decimal GetValueAsDecimal(object objVal, Decimal nullVal);

            // GetValue as mirorel date/time
            DateTimeParts GetValueAsMIRORELDateTime(object objVal, DateTimeParts nullVal);

            /// <summary>
            /// Unlike the typed getters, the target type here is chosen at run time by dataType and
            /// scale.
            /// </summary>
            object GetValueAsObject(object objVal, int dataType, int scale, object nullValue);
    }
}
