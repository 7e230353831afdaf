/*
 * Turns DateTime or DateParser values into the text that W returns for se.aoz, or for the built-in
 * timestamp pattern when Tk rejects se.aoz, with se.I. Null becomes DBNull, and any other type
 * throws.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <summary>
	/// CastTimestamp casts timestamps to ensure the correct format.
	/// </summary>
	internal sealed class TimestampCast : ValueCast
	{		
        public object mv(object obj, CastContext se)
		{
			if (obj == null)
			{
                return System.DBNull.Value;
			}
			
			string timeStampFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
       		if (!StringUtil2.Tk(se.aoz)) 
			{
         		timeStampFormat = se.aoz;
        	}
        	
        	// A DateTime is wrapped in a DateParser from its Ticks, so both accepted types share
        	// one W call.
        	if (obj is DateTime) {
        		DateParser d = new DateParser(((DateTime)obj).Ticks);
				return d.W(timeStampFormat, se.I);
        	} else if (obj is DateParser) {
        		return ((DateParser)obj).W(timeStampFormat, se.I);
        	}
        	throw new MIRORELException("TimeStampValueCast", "The column type() is not the same as the object type(" + obj.GetType().Name + ")");
        }
	}
}
