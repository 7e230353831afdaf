/*
 * Turns DateTime or DateParser values into the text that W returns for the chosen format and se.I.
 * The format is se.aoz when Tk rejects it and yyyy-MM-dd otherwise. Null becomes DBNull, and any
 * other type throws.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	/// <summary>
	/// CastDate casts dates to formatted date literals.
	/// </summary>
	internal sealed class DateCast : ValueCast
	{	
        public object mv(object obj, CastContext se)
		{

			if (obj == null){
				return System.DBNull.Value;
			}

			string dateFormat = "yyyy-MM-dd";
       		if (!StringUtil2.Tk(se.aoz)) 
			{
         		dateFormat = se.aoz;
        	}
        	
        	// A DateTime is first wrapped in a DateParser built from its Ticks, so both accepted
        	// types end in the same W call.
        	if (obj is DateTime) {
        		DateParser d = new DateParser(((DateTime)obj).Ticks);
				return d.W(dateFormat, se.I);
        	} else if (obj is DateParser) {
        		return ((DateParser)obj).W(dateFormat, se.I);
        	}
        	throw new MIRORELException("DateValueCast", "The column type() is not the same as the object type(" + obj.GetType().Name + ")");
        }
	}
}
