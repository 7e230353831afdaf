/*
 * Converts a value to the numeric type code fixed in the constructor, using ValueConverter.
 * CastFactory creates it only when the source and target numeric codes differ.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <summary>
	/// CastNumeric converts across simple numeric values.
	/// </summary>
	internal sealed class NumericCast : ValueCast
	{
		/// <summary>
		/// Both fields are set once per instance, so one caster always targets one type.
		/// </summary>
		private ValueConverter converter;
		private int targetType;
		
		public NumericCast(int toDataType)
		{
			converter = new ValueConverter();
			targetType = toDataType;
		}
		
		/// <inheritdoc/>
        public object mv(object obj, CastContext se)
		{		
			// Null gives null here, not DBNull as in the other casters.
			if (obj == null){
				return null;
			}
			
			switch (targetType)
			{
				// Each conversion passes a zero of the target type as its second argument.
				case 11: //Integer 
        			return converter.GetValueAsInt(obj, 0);
        			
				case 12: //Long 
        			return converter.GetValueAsLong(obj, 0L);
        			
				case 2: //Byte 
        			return converter.GetValueAsByte(obj, 0);
        			        			
				case 10: //Short 
        			return converter.GetValueAsShort(obj, 0);

				case 15: //Float 
        			return converter.GetValueAsFloat(obj, 0.0F);
        		        			        			        			
				case 8: //Double 
        			return converter.GetValueAsDouble(obj, 0.0);

				case 7: //NumericVal 
				case 21: //Decimal 
        			return converter.GetValueAsDecimal(obj, 0.0M);
        		 // CastFactory passes only the codes listed above. Any other code reaching this
        		 // point throws.
        		 default:
        			throw new MIRORELException("NumericValueCast", "The column type() is not the same as the object type(" + obj.GetType().Name + ")");
			}
        }
	}
}
