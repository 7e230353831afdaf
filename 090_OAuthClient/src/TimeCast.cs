using MelmeTro;
using System;

namespace OAuthClient
{
	/// <summary>
	/// CastTime casts time values to formatted time literals.
	/// </summary>
	internal sealed class TimeCast : ValueCast
	{
		/// <summary>
		/// TheCast object.
		/// </summary>
		/// <param name="obj">The value to cast.</param>
		/// <param name="se">The settings data relevant to the caster.</param>
		/// <returns>The cast value</returns>
        public object mv(object obj, CastContext se)
        {
        	
			if (obj == null){
                return System.DBNull.Value;
            }
			
			string timeFormat = "HH:mm:ss.fff";
       		if (!StringUtil2.Tk(se.aoz)) 
			{
         		timeFormat = se.aoz;
        	}
        	
        	if (obj is TimeSpan) {
        		DateParser d = new DateParser(((TimeSpan)obj).Ticks);
				return d.W(timeFormat, se.I);
        	} else if (obj is DateParser) {
        		return ((DateParser)obj).W(timeFormat, se.I);
        	} else if (obj is TimeValue) {
        		return obj.ToString();
        	}
        	throw new MIRORELException("TimeValueCast", "The column type() is not the same as the object type(" + obj.GetType().Name + ")");
        }
	}
}
